/*
 * Provides a growable byte buffer in which m_pData is the storage and m_nSize the number of valid
 * bytes, with any remaining capacity unused. The add overloads append bytes and, when space runs
 * out, call setCapacity to copy into a larger array. removeFirst drops leading bytes and shrinks
 * the storage once it is mostly empty. getData trims the array to exactly the valid bytes and
 * returns it, and the class enumerates itself over those bytes.
 */
using System;
using System.Collections.Generic;

namespace IXRIRIO.allSbcModules
{
    public class CByteArray : System.Collections.IEnumerable, System.Collections.IEnumerator
    {
            // MemberVariablen
            int m_nSize;
            /// <summary>
            /// Capacity is m_pData.Length; only the first m_nSize bytes are content.
            /// </summary>
            byte[] m_pData;
            /// <summary>
            /// The cursor is kept on the object itself, so GetEnumerator resets it and two
            /// enumerations of one instance share it.
            /// </summary>
            int m_nEnumeratorPos = -1;
            // KonstruktorMethoden
            public CByteArray()
            {
                m_pData = new byte[0];
            }
            /// <summary>
            /// Only reserves capacity; Length stays 0 until bytes are added.
            /// </summary>
            public CByteArray(int a_nCapacity)
            {
                m_pData = new byte[a_nCapacity];
            }

            // Lese- und SchreibMethoden
            public byte getAt(int a_nIndex)
            {
                return m_pData[a_nIndex];
            }
            /// <summary>
            /// Shifts the remaining bytes to the front. Example: with size 100 and capacity 512,
            /// removeFirst(90) leaves 10 bytes; since 10 + 16 &lt; 128, capacity shrinks to 10 +
            /// (16 - 10) = 16, the smallest multiple of 16 greater than the size.
            /// </summary>
            public void removeFirst( int a_nCount)
            {
                // Removing exactly m_nSize bytes is allowed and empties the buffer.
                if ( a_nCount > m_nSize)
                {
                    throw new IndexOutOfRangeException("Count darf nicht größer als die Größe sein");
                }
                System.Array.Copy( m_pData, a_nCount , m_pData, 0, m_nSize - a_nCount);
                m_nSize -= a_nCount;
                if (m_nSize + 16 < m_pData.Length / 4)
                {
                    setCapacity( m_nSize + (16 - m_nSize % 16), true);
                }
            }
            public void setAt(int a_nIndex, byte a_nByte)
            {
                m_pData[a_nIndex] = a_nByte;
            }

            public byte this[int a_nIndex]
            {
                get
                {
                    return m_pData[a_nIndex];
                }
                set
                {
                    m_pData[a_nIndex] = value;
                }
            }
            
            public void add(byte a_nByte)
            {
                if (m_nSize < m_pData.Length)
                {
                    m_pData[m_nSize] = a_nByte;
                    m_nSize++;
                }
                else
                {
                    // Grows to twice the size plus 16, e.g. from capacity 0 to 16 on the first add
                    // to an empty buffer.
                    setCapacity( 16 + m_nSize * 2, true);
                    m_pData[m_nSize] = a_nByte;
                    m_nSize++;
                }
            }
                public int Length
                {
                    get
                    {
                        return m_nSize;
                    }
                }
            public void add(byte[] a_nBytes)
            {
                // The strict comparison sends a block that would exactly fill the array through
                // the growth branch.
                if (m_nSize + a_nBytes.Length < m_pData.Length)
                {
                    a_nBytes.CopyTo(m_pData, m_nSize);
                    m_nSize += a_nBytes.Length;
                }
                else
                { 
                    // Example: with size 20, adding 30 bytes gives capacity 16 + 30 + 40 = 86.
                    setCapacity( 16 + a_nBytes.Length + m_nSize * 2, true);
                    a_nBytes.CopyTo(m_pData, m_nSize);
                    m_nSize += a_nBytes.Length;
                }
            }
            public void add(CByteArray a_ByteArray)
            {
                if (m_nSize + a_ByteArray.Length < m_pData.Length)
                {
                    System.Array.Copy(a_ByteArray.m_pData, 0, m_pData, m_nSize, a_ByteArray.Length);
                    m_nSize += a_ByteArray.Length;
                }
                else
                {
                    // Grows to the combined size plus 16 without doubling; only the source's first
                    // Length bytes are copied out of its storage.
                    setCapacity( 16 + a_ByteArray.Length + m_nSize, true);
                    System.Array.Copy(a_ByteArray.m_pData, 0, m_pData, m_nSize, a_ByteArray.Length);
                    m_nSize += a_ByteArray.Length;
                }
            }
            /// <summary>
            /// Each call allocates a new array of exactly Length bytes and returns that same array
            /// that the object now stores.
            /// </summary>
            public byte[] getData()
            {
                // Überflüssige Bytes rauswerfen wenn möglich
                setCapacity(m_nSize, true);
                return m_pData;
            }
            public void clear()
            {
                // Discards the content and leaves 16 bytes of capacity.
                setCapacity(16, false);
                m_nSize = 0;
            }

            public void setSize(int a_nNewSize)
            {
                // Replaces the storage with a zeroed array, so earlier bytes are lost and every
                // position up to the new Length reads as 0.
                setCapacity(a_nNewSize, false);
                m_nSize = a_nNewSize;
            }

            /// <summary>
            /// When keeping content, the first m_nSize bytes are copied, so a_nNewSize must be at
            /// least m_nSize or Array.Copy throws. Otherwise the array is zeroed and m_nSize is
            /// left for the caller to set.
            /// </summary>
            public void setCapacity(int a_nNewSize, bool a_bKeepContent)
            {
                if (a_bKeepContent)
                {
                    byte[] buffer = new byte[a_nNewSize];
                    System.Array.Copy(m_pData, 0, buffer, 0, m_nSize);
                    m_pData = buffer;
                }
                else
                {
                    m_pData = new byte[a_nNewSize];
                }
            }
            [System.Diagnostics.Conditional("DEBUG")]
            void checkIndex(int a_nIndex)
            {
                if (a_nIndex >= m_nSize)
                {
                    throw new ArgumentOutOfRangeException("a_nIndex", a_nIndex, "Index war außerhalb des Wertebereichs.");
                }
            }
            [System.Diagnostics.Conditional("DEBUG")]
            void checkNewSize(int a_nNewSize)
            {
                if (a_nNewSize < m_nSize)
                {
                    throw new ArgumentOutOfRangeException("a_nNewSize", a_nNewSize, "Die neue Größe darf nicht kleiner als die bisherige sein.");
                }
            }
    #region IEnumeratorMethoden

        public System.Collections.IEnumerator GetEnumerator()
        {
            this.Reset();
            return (System.Collections.IEnumerator)this;
        }

        public void Reset()
        {
            m_nEnumeratorPos = -1;
        }
        /// <summary>
        /// Boxes the byte at the cursor; reading it before the first MoveNext indexes -1 and
        /// throws.
        /// </summary>
        public object Current
        {
            get
            {
                return m_pData[m_nEnumeratorPos];
            }
        }

        /// <summary>
        /// Advances first, then tests against Length, so an empty buffer returns false on the first
        /// call.
        /// </summary>
        public bool MoveNext()
        {
            m_nEnumeratorPos++;
            if (m_nEnumeratorPos < m_nSize)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        #endregion
    }


}
