/*
 * Wraps CollectionBase's untyped List as a list of CDataNode, with a typed indexer and add,
 * search, insert and remove methods that cast on access. getCompleteSize and getByteArray walk the
 * nodes in list order. One sums each node's getSize, and the other appends each node's getBytes
 * into one CByteArray. The nested enumerator reads the collection by index on every step, so it
 * sees changes made during enumeration.
 */
using System;
using System.Collections.Generic;

namespace IXRIRIO.allSbcModules
{
    public class CDataNodeCollection : System.Collections.CollectionBase
    {
        public CDataNodeCollection()
        {
        }

        public CDataNode this[int index]
        {
            get { return (CDataNode)List[index]; }
            set { List[index] = value; }
        }

        public int Add(CDataNode value)
        {
            return (List.Add(value));
        }

        public bool Contains(CDataNode value)
        {
            return (List.Contains(value));
        }

        public int IndexOf(CDataNode value)
        {
            return (List.IndexOf(value));
        }

        public void Remove(CDataNode value)
        {
            List.Remove(value);
        }

        /// <summary>
        /// Sum of getSize over all nodes; it inherits getSize's character counts for strings rather
        /// than byte counts.
        /// </summary>
        public int getCompleteSize()
        {
            int nMemorySize = 0;
            foreach ( CDataNode oDataNode in this.List)
            {
                nMemorySize += oDataNode.getSize();
            }
            return nMemorySize;
        }

        /// <summary>
        /// Node bytes are concatenated in list order; an empty collection yields an empty
        /// CByteArray.
        /// </summary>
        internal CByteArray getByteArray()
        {
            CByteArray oArray = new CByteArray();
            foreach (CDataNode oDataNode in this.List)
            {
                oArray.add(oDataNode.getBytes());
            }
            return oArray;
        }

		/// <summary>
		/// Hides CollectionBase's enumerator so that foreach over this type uses the typed
		/// enumerator below.
		/// </summary>
		public CDataNodeCollectionEnumerator GetEnumerator()
		{
			return new CDataNodeCollectionEnumerator( this );
		}

		public void Insert(int index, CDataNode value)
		{
			List.Insert(index, value);
		}

        /// <summary>
        /// Typsichere Enumerator-Klasse.
        /// </summary>
        public class CDataNodeCollectionEnumerator : System.Collections.IEnumerator
        {
            int _index;
            CDataNode _currentElement;
            CDataNodeCollection _collection;

            internal CDataNodeCollectionEnumerator( CDataNodeCollection collection )
            {
                _index = -1;
                _collection = collection;
            }

            public CDataNode Current
            {
                get
                {
                    // Returns null, rather than throwing, before the first MoveNext and after the
                    // end.
                    if( -1 == _index || _collection.Count <= _index )
                        return null;
                    return _currentElement;
                }
            }
            object System.Collections.IEnumerator.Current
            {
                get
                {
                    if( -1 == _index || _collection.Count <= _index )
                        return null;
                    return _currentElement;
                }
            }
            public void Reset()
            {
                _index = -1;
                _currentElement = null;
            }

            public bool MoveNext()
            {
                // Count is read anew on each call, so nodes added during enumeration are reached.
                if( _index < _collection.Count - 1 )
                {
                    ++_index;
                    _currentElement = _collection[_index];
                    return true;
                }
                // Parks the index at Count so that Current returns null from then on, until Reset.
                _index = _collection.Count;
                return false;
            }
        }

    }
}
