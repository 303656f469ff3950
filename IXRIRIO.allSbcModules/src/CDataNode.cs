/*
 * Holds one named value in an untyped field and turns it into little-endian bytes or a size
 * figure; subclasses supply decode and encode. The typed properties all read and write the same
 * field, so whichever setter ran last decides the node's type. getSize, getBytes and objectType
 * each branch on or read that field's runtime type, so a value must be set before any of them is
 * called. Otherwise they throw on the null field. getBytes output is what a containing collection
 * concatenates when it builds a byte stream.
 */
using System;
using System.Text;

namespace IXRIRIO.allSbcModules
{
    /// <summary>
    /// Named value of one of eight supported types (byte, Int16, Int32, string and arrays of
    /// these), serialised to little-endian bytes.
    /// </summary>
    public abstract class CDataNode
    {
        /// <summary>
        /// Neither getSize nor getBytes reads this field, so the name never appears in the
        /// serialised bytes.
        /// </summary>
        protected string m_strName;
        /// <summary>
        /// This is the single store behind every typed property. Its runtime type picks the branch
        /// in getSize and getBytes, and setting any property replaces the previous value whatever
        /// its type.
        /// </summary>
        protected object m_object;

        /// <summary>
        /// The base class gives this no body, so each concrete node must implement it.
        /// </summary>
        public abstract void decode( object a_Value, Type a_Type );

        public abstract object encode();

        public string name
        {
            get
            {
                return m_strName;
            }
            set
            {
                m_strName = value;
            }
        }

        /// <summary>
        /// gibt die Größe eines Objektes zurück
        /// </summary>
        public int getSize()
        {
            // Starting at zero lets the String[] branch add up lengths. An empty array, or one
            // holding only nulls, therefore yields 0.
            int nSize = 0;

            // The switch goes by the runtime type name; any other type throws, and a null value
            // throws before the switch is reached.
            switch (m_object.GetType().Name)
            {
                case "Byte":
                    {
                        nSize = 1;
                        break;
                    }
                case "Int16":
                    {
                        nSize = 2;
                        break;
                    }
                case "Int32":
                    {
                        nSize = 4;
                        break;
                    }
                case "String":
                    {
                        // Counts characters, not UTF-8 bytes, so it differs from getBytes for
                        // non-ASCII text.
                        nSize = ((string)m_object).Length;
                        break;
                    }
                case "Byte[]":
                    {
                        nSize = ((byte[])m_object).Length;
                        break;
                    }
                case "Int16[]":
                    {
                        // For example, three Int16 values give 6, the same length getBytes
                        // produces for them.
                        nSize = ((short[])m_object).Length * 2;
                        break;
                    }
                case "Int32[]":
                    {
                        // For example, two Int32 values give 8, which matches the getBytes output.
                        nSize = ((int[])m_object).Length * 4;
                        break;
                    }
                // Null entries count as zero. The 4-byte length prefixes written by getBytes are
                // not included.
                case "String[]" :
                    {
                        foreach (string a_strHelp in (string[])m_object)
                        {
                            if (a_strHelp != null)
                            {
                                nSize += a_strHelp.Length;
                            }
                        }
                        break;
                    }
                default :
                    {
                        // The message is German and the exception is a plain Exception, so callers
                        // cannot catch a more specific type.
                        throw new Exception("Unbekannter Datentyp");
                    }
            }
            return nSize;
        }

        public byte objectByte
        {
            get
            {
                // Unboxing needs the exact stored type. A stored Int16 read here throws
                // InvalidCastException, and a null field throws NullReferenceException. The Int16
                // and Int32 getters follow the same rule.
                return (byte)m_object;
            }
            set
            {
                m_object = value;
            }
        }
        public Int16 objectInt16
        {
            get
            {
                return (Int16)m_object;
            }
            set
            {
                m_object = value;
            }
        }
        public Int32 objectInt32
        {
            get
            {
                return (Int32)m_object;
            }
            set
            {
                m_object = value;
            }
        }

        public string objectString
        {
            get
            {
                // This is a reference cast, so a null field comes back as null. Any other stored
                // type, such as a boxed Int32, throws InvalidCastException. The array getters
                // behave the same way.
                return (string)m_object;
            }
            set
            {
                m_object = value;
            }
        }

        public byte[] objectByteArray
        {
            get
            {
                return (byte[])m_object;
            }
            set
            {
                m_object = value;
            }
        }
        public Int16[] objectInt16Array
        {
            get
            {
                return (Int16[])m_object;
            }
            set
            {
                m_object = value;
            }
        }
        public Int32[] objectInt32Array
        {
            get
            {
                return (Int32[])m_object;
            }
            set
            {
                m_object = value;
            }
        }
        public string[] objectStringArray
        {
            get
            {
                return (string[])m_object;
            }
            set
            {
                m_object = value;
            }
        }


        /// <summary>
        /// gibt den Type zurück.
        /// Der Type wird für das Rückführen der Bytestreams in Nodes benötigt.
        /// </summary>
        public Type objectType
        {
            get
            {
                // When no value has been set, this throws instead of returning null.
                return m_object.GetType();
            }
        }

        /// <summary>
        /// Erzeugt ein ByteArray.
        /// Sollte mehr als ein Byteoktett erzeugt werden, so ist den Bytestream auf little-Endian umzubauen
        /// (müste mit BitConverter.getBytes() gehen).
        /// </summary>
        public byte[] getBytes()
        {
            byte[] abBytes;

            // The branches match getSize. For Byte, Int16, Int32 and their arrays the output
            // length equals getSize, but for strings it can be larger.
            switch (m_object.GetType().Name)
            {
                case "Byte":
                    {
                        abBytes = new byte[1] { (byte)m_object };
                        break;
                    }
                case "Int16":
                    {
                        Int16 nTemp = (Int16)m_object;
                        // Low byte first. For example, 0x1234 becomes 34 12.
                        abBytes = new byte[2] { (byte)(nTemp & 0xFF), (byte)((nTemp >> 8) & 0xFF) };
                        break;
                    }
                case "Int32":
                    {
                        Int32 nTemp = (Int32)m_object;
                        // Little-endian order. For example, 0x01020304 becomes 04 03 02 01.
                        abBytes = new byte[4] { (byte)(nTemp & 0xFF), 
                                                (byte)((nTemp >> 8) & 0xFF), 
                                                (byte)((nTemp >> 16) & 0xFF),  
                                                (byte)((nTemp >> 24) & 0xFF) };
                        break;
                    }

                case "String":
                    {
                            // No length prefix is written here, unlike for String[] entries. Once
                            // nodes are concatenated, a single string's end cannot be found from
                            // the bytes alone.
                            abBytes = System.Text.Encoding.UTF8.GetBytes(m_object.ToString());
                            break;
                    }
                case "Byte[]":
                    {
                            // The stored array itself is returned, not a copy.
                            abBytes = (byte[])m_object;
                            break;
                    }
                case "Int16[]":
                    {
                        Int16[] anBytes = (Int16[])m_object;
                        // Each element takes two bytes at offset i*2, low byte first. For example,
                        // {0x0102, -1} becomes 02 01 FF FF.
                        abBytes = new byte[anBytes.Length * 2];
                        for (int i = 0; i < anBytes.Length; i++)
                        {
                            abBytes[i * 2] = (byte)(anBytes[i] & 0xFF);
                            abBytes[i * 2 + 1] = (byte)((anBytes[i] >> 8) & 0xFF);
                        }
                        break;
                    }
                case "Int32[]":
                    {
                        Int32[] anBytes = (Int32[])m_object;
                        // Each element takes four bytes starting at offset i*4. For example, {1}
                        // becomes 01 00 00 00.
                        abBytes = new byte[anBytes.Length * 4];
                        for (int i = 0; i < anBytes.Length; i++)
                        {
                            abBytes[i * 4] = (byte)(anBytes[i] & 0xFF);
                            abBytes[i * 4 + 1] = (byte)((anBytes[i] >> 8) & 0xFF);
                            abBytes[i * 4 + 2] = (byte)((anBytes[i] >> 16) & 0xFF);
                            abBytes[i * 4 + 3] = (byte)((anBytes[i] >> 24) & 0xFF);
                        }
                        break;
                    }
                // Each entry is written as a 4-byte little-endian byte count followed by its UTF-8
                // bytes. A null entry becomes length 0, and "ab" becomes 02 00 00 00 61 62.
                case "String[]":
                    {
                        // This gathers the prefix and bytes of every entry in array order. An
                        // empty array produces no bytes.
                        CByteArray abHelper = new CByteArray();

                        foreach (string a_strHelp in (string[])m_object)
                        {
                            byte[] abHelpBytes;
                            if (a_strHelp == null)
                            {
                                // An empty array here writes a zero prefix with no payload. After
                                // serialising, a null entry and an empty string therefore cannot
                                // be told apart.
                                abHelpBytes = new byte[0];
                            }
                            else
                            {
                                abHelpBytes = System.Text.Encoding.UTF8.GetBytes(a_strHelp);
                            }
                            // The prefix counts UTF-8 bytes, not characters, and uses the same
                            // low-byte-first order as the Int32 branch.
                            abHelper.add((byte)(abHelpBytes.Length & 0xFF));
                            abHelper.add((byte)((abHelpBytes.Length >> 8) & 0xFF));
                            abHelper.add((byte)((abHelpBytes.Length >> 16) & 0xFF));
                            abHelper.add((byte)((abHelpBytes.Length >> 24) & 0xFF));
                            abHelper.add(abHelpBytes);
                        }
                        abBytes = abHelper.getData();
                        break;
                    }
                default:
                    {
                        // The message ends with the runtime type name, for example Int64 for a
                        // stored long value.
                        throw new Exception("Unbekannter Type:" + m_object.GetType().Name);
                    }
            }
            return abBytes;
        }


    }


}
