/*
 * Keeps key/value pairs in the order they were added or inserted while still giving dictionary
 * lookup by key. A Dictionary answers key lookups, and two parallel lists hold the keys and values
 * by position, so index i in m_keys and m_values belongs to the same entry. Each mutating method
 * updates all three stores together, while positional access (Insert, GetValueAt, Keys, Values)
 * works on the lists.
 */
using System;
using System.Collections.Generic;


namespace IXRIRIO.TrovisView4Logic {
    public class COrderdDictionary<TKey, TValue> : IDictionary<TKey, TValue> {
        /// <summary>
        /// Answers lookups by key and holds the same entries as the two lists.
        /// </summary>
        private Dictionary<TKey, TValue> m_dict;
        /// <summary>
        /// Keys in order of addition or insertion; m_values is indexed in step with this list.
        /// </summary>
        private List<TKey> m_keys;
        private List<TValue> m_values;

        public COrderdDictionary() {
            m_dict = new Dictionary<TKey, TValue>();
            m_keys = new List<TKey>();
            m_values = new List<TValue>();
        }

        public COrderdDictionary(int a_nCapacity) {
            m_dict = new Dictionary<TKey, TValue>(a_nCapacity);
            m_keys = new List<TKey>(a_nCapacity);
            m_values = new List<TValue>(a_nCapacity);
        }


        #region IDictionary<TKey,TValue> Members

        /// <summary>
        /// Dictionary.Add runs first, so a duplicate key throws ArgumentException before either
        /// list changes.
        /// </summary>
        public void Add(TKey key, TValue value) {
            m_dict.Add(key, value);
            m_keys.Add(key);
            m_values.Add(value);
        }

        public bool ContainsKey(TKey key) {
            return m_dict.ContainsKey(key);
        }

        public ICollection<TKey> Keys {
            // Returns a read-only wrapper over the live list, so it reflects later changes but
            // cannot be used to alter the order.
            get { return m_keys.AsReadOnly(); }
        }

        /// <summary>
        /// Example: with keys a,b,c, Remove(b) finds index 1 and drops it from both lists, leaving
        /// a,c with their values still paired; an unknown key returns false and changes nothing.
        /// </summary>
        public bool Remove(TKey key) {
            if (!m_dict.ContainsKey(key)) {
                return false;
            }

            // Removes the value at the key's position so the value list stays in step with the key list.
            int i = m_keys.IndexOf(key);
            m_values.RemoveAt(i);
            m_dict.Remove(key);
            m_keys.RemoveAt(i);

            return true;
        }

        public bool TryGetValue(TKey key, out TValue value) {
            value = default(TValue);
            if (m_dict.ContainsKey(key)) {
                value = m_dict[key];
                return true;
            }
            return false;
        }

        public ICollection<TValue> Values {
            get { return m_values.AsReadOnly(); }
        }

        public TValue this[TKey key] {
            get { return m_dict[key]; }
            set {
                // Setting a new key this way appends it to the lists as well.
                m_dict[key] = value;
                // An existing key keeps its position and only its value changes. With keys a,b,c,
                // setting this[b] replaces the value at index 1, while setting this[d] appends d
                // at index 3.
                int i = m_keys.IndexOf(key);
                if (i < 0) {
                    m_keys.Add(key);
                    m_values.Add(value);
                } else {
                    m_values[i] = value;
                }
            }
        }

        #endregion

        #region ICollection<KeyValuePair<TKey,TValue>> Members

        public void Add(KeyValuePair<TKey, TValue> item) {
            Add(item.Key, item.Value);
        }

        public void Clear() {
            m_dict.Clear();
            m_keys.Clear();
            m_values.Clear();
        }

        public bool Contains(KeyValuePair<TKey, TValue> item) {
            throw new NotSupportedException();
        }

        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex) {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The count comes from the key list, which matches the dictionary as long as all three
        /// stores change together.
        /// </summary>
        public int Count {
            get { return m_keys.Count; }
        }

        public bool IsReadOnly {
            get { return false; }
        }

        public bool Remove(KeyValuePair<TKey, TValue> item) {
            throw new NotSupportedException();
        }

        #endregion

        #region IEnumerable<KeyValuePair<TKey,TValue>> Members

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() {
            throw new NotSupportedException();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            throw new NotSupportedException();
        }

        #endregion

        /// <summary>
        /// Places the entry at a_nIndex in the order: with keys a,b,c, Insert(1, x, v) gives
        /// a,x,b,c and GetValueAt(1) returns v. A duplicate key throws from the dictionary before
        /// the lists change.
        /// </summary>
        internal void Insert(int a_nIndex, TKey a_key, TValue a_value) {
            m_dict.Add(a_key, a_value);
            m_keys.Insert(a_nIndex, a_key);
            m_values.Insert(a_nIndex, a_value);
        }

        /// <summary>
        /// Reads by position, not by key; an index outside 0..Count-1 throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        internal TValue GetValueAt(int a_nIndex) {
            return m_values[a_nIndex];
        }

    }
}
