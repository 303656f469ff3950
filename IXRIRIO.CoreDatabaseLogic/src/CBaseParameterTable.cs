/*
 * Provides the shared base of a parameter table: the owning database, the status parameter array,
 * and a map of parameters keyed by ID that subclasses fill. Callers reach that map only through a
 * dictionary view, built on first use, that layers array-element link parameters over the real
 * entries. The view keeps a second map of element entries and keeps it in step when entries are
 * set, added or removed through the view. Lookups try real parameters first and then elements, and
 * enumeration puts each array's elements right after their base. The key and value collections are
 * live, read-only views on that same dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIO.CoreObjects;
using System.ComponentModel;

namespace IXRIRIO.CoreDatabaseLogic
{
    /// <summary>
    /// The parameters property exposes each array parameter as several entries: the base ID plus
    /// one synthetic entry per extra element.
    /// </summary>
    public abstract class CBaseParameterTable : IBaseParameterTable
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        public abstract string name { get; }
        /// <summary>
        /// Set once in the constructor and shared with subclasses.
        /// </summary>
        protected CBaseDatabase m_database;
        /// <summary>
        /// Real parameters keyed by ID, filled by subclasses. The view wraps this same instance, so
        /// writes through parameters land here, while direct writes here do not update the element
        /// map.
        /// </summary>
        protected Dictionary<int, IBaseParameter> m_parameters;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public CBaseParameterTable(CBaseDatabase a_database)
        {
            m_database = a_database;
        }

        #region IBaseParameterTable Members
        /// <summary>
        /// Assigned by subclasses. statusParameters hands out this array reference itself, and it
        /// is null until a subclass assigns it.
        /// </summary>
        protected IBaseParameter[] m_statusParameters;

        public IBaseParameter[] statusParameters
        {
            get { return m_statusParameters; }
        }

        /// <summary>
        /// Null until parameters is first read, then reused for the table's lifetime.
        /// </summary>
        private CVirtualParameterDictionary m_virtParametersDict;

        /// <summary>
        /// Callers get the view through the IDictionary interface, so every edit made through it
        /// keeps the element entries in step with their base parameters.
        /// </summary>
        public IDictionary<int, IBaseParameter> parameters
        {
            get
            {
                // The view is built lazily, once. Array entries are derived from m_parameters at
                // that moment, so m_parameters must be filled first.
                if (m_virtParametersDict == null)
                    m_virtParametersDict = new CVirtualParameterDictionary(m_parameters);
                return m_virtParametersDict;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public CBaseDatabase database
        {
            get { return m_database; }
        }

        /// <summary>
        /// This wraps the real parameter dictionary and adds array-element parameters as extra
        /// keys. Every value is expected to be a CBaseParameter.
        /// </summary>
        private class CVirtualParameterDictionary : IDictionary<int, IBaseParameter>
        {
            /// <summary>
            /// The same dictionary instance as the owning table's field, not a copy.
            /// </summary>
            private Dictionary<int, IBaseParameter> m_parameters;
            /// <summary>
            /// Holds only element entries, for indexes 1 to dimension minus 1 of each array
            /// parameter.
            /// </summary>
            private Dictionary<int, IBaseParameter> m_arrayParameters;

            public CVirtualParameterDictionary(Dictionary<int, IBaseParameter> m_parameters)
            {
                // The parameter name matches the field, so the qualifier is needed to store into
                // the field.
                this.m_parameters = m_parameters;
                m_arrayParameters = new Dictionary<int, IBaseParameter>();
                // A value that is not a CBaseParameter gives null from the cast and throws here.
                foreach (var p in m_parameters.Values.Where(p => (p as CBaseParameter).dimension > 1).Cast<CBaseParameter>())
                {
                    for (int ai = 1; ai < p.dimension; ++ai)
                    {
                        // Element IDs are spaced by dimensionIDInc. For example, id 100 with
                        // dimension 3 and increment 10 gives keys 110 and 120; element 0 keeps key
                        // 100 itself.
                        int arrayID = p.id + ai * p.dimensionIDInc;
                        // Each element gets its own link object, created once here when the view
                        // is built.
                        var arrayParameter = p.createArrayLinkParameter(ai);

                        // Add throws when two arrays produce the same element ID.
                        m_arrayParameters.Add(arrayID, arrayParameter);
                    }
                }
            }
            /// <summary>
            /// Used by the setter and Add. It assigns with the indexer, so an existing element key
            /// is overwritten instead of throwing as in the constructor. Values that are not
            /// CBaseParameter, or have dimension 1, add nothing.
            /// </summary>
            private void addArrayElements(IBaseParameter a_value)
            {
                var p = a_value as CBaseParameter;
                if (p == null)
                    return;
                for (int ai = 1; ai < p.dimension; ++ai)
                    m_arrayParameters[p.id + ai * p.dimensionIDInc] = p.createArrayLinkParameter(ai);
            }

            /// <summary>
            /// Recomputes the keys from the old parameter's id, dimension and increment, so they
            /// must be unchanged since the elements were added. Keys that are already gone are
            /// ignored.
            /// </summary>
            private void removeArrayElements(IBaseParameter a_value)
            {
                var p = a_value as CBaseParameter;
                if (p == null)
                    return;
                for (int ai = 1; ai < p.dimension; ++ai)
                    m_arrayParameters.Remove(p.id + ai * p.dimensionIDInc);
            }

            #region IDictionary<int,IBaseParameter> Members

            /// <summary>
            /// A key found in neither map throws KeyNotFoundException from the element map.
            /// </summary>
            public IBaseParameter this[int key]
            {
                get
                {
                    // Real parameters take precedence over array elements with the same key.
                    if (m_parameters.ContainsKey(key))
                        return m_parameters[key];
                    else
                        return m_arrayParameters[key];
                }
                // The order matters: the replaced parameter's elements are dropped first, then any
                // element entry with the same key, so that the key lives only in the real map. For
                // example, setting key 110 while it is element 1 of parameter 100 makes 110 a real
                // parameter, and enumeration then skips it under 100.
                set
                {
                    IBaseParameter old;
                    if (m_parameters.TryGetValue(key, out old))
                        removeArrayElements(old);
                    if (m_arrayParameters.ContainsKey(key))
                        m_arrayParameters.Remove(key);
                    m_parameters[key] = value;
                    // This stores one link entry per extra element in the array map.
                    addArrayElements(value);
                }
            }
            /// <summary>
            /// Only Count, Contains and enumeration work. They all forward to the parent, so the
            /// collection shows later changes.
            /// </summary>
            private class CKeyCollection : ICollection<int>
            {
                private CVirtualParameterDictionary m_parent;

                public CKeyCollection(CVirtualParameterDictionary a_parent)
                {
                    m_parent = a_parent;
                }
                #region ICollection<int> Members

                public int Count
                {
                    get { return m_parent.Count; }
                }

                public bool IsReadOnly
                {
                    get { return true; }
                }

                public void Add(int item)
                {
                    throw new NotImplementedException();
                }

                public void Clear()
                {
                    throw new NotImplementedException();
                }

                public bool Contains(int a_nKey)
                {
                    return m_parent.ContainsKey(a_nKey);
                }

                public void CopyTo(int[] array, int arrayIndex)
                {
                    throw new NotImplementedException();
                }

                public bool Remove(int item)
                {
                    throw new NotImplementedException();
                }

                #endregion

                #region IEnumerable<int> Members

                public IEnumerator<int> GetEnumerator()
                {
                    // The key view is live and read-only, and it enumerates the parent in the
                    // parent's order.
                    foreach (var p in m_parent.Select(kvp => kvp.Key))
                        yield return p;
                }

                #endregion

                #region IEnumerable Members

                /// <summary>
                /// This yields the same keys in the same order as the generic enumerator.
                /// </summary>
                System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
                {
                    foreach (var p in m_parent.Select(kvp => kvp.Key))
                        yield return p;
                }
                #endregion
            }
            /// <summary>
            /// Like the key collection, this forwards Count and enumeration to the parent and
            /// allows no edits.
            /// </summary>
            private class CValuesCollection : ICollection<IBaseParameter>
            {
                private CVirtualParameterDictionary m_parent;

                public CValuesCollection(CVirtualParameterDictionary a_parent)
                {
                    m_parent = a_parent;
                }
                #region ICollection<IBaseParameter> Members

                public int Count
                {
                    get { return m_parent.Count; }
                }

                public bool IsReadOnly
                {
                    get { return true; }
                }

                public void Add(IBaseParameter item)
                {
                    throw new NotImplementedException();
                }

                public void Clear()
                {
                    throw new NotImplementedException();
                }

                public bool Contains(IBaseParameter a_value)
                {
                    // Only the ID is matched, so a different object with the same ID counts as
                    // contained.
                    return m_parent.ContainsKey(a_value.id);
                }

                public void CopyTo(IBaseParameter[] array, int arrayIndex)
                {
                    throw new NotImplementedException();
                }

                public bool Remove(IBaseParameter item)
                {
                    throw new NotImplementedException();
                }

                #endregion

                #region IEnumerable<IBaseParameter> Members

                /// <summary>
                /// Values come in the parent's enumeration order, so element links follow their
                /// base parameter.
                /// </summary>
                public IEnumerator<IBaseParameter> GetEnumerator()
                {
                    foreach (var p in m_parent.Select(kvp => kvp.Value))
                        yield return p;
                }

                #endregion

                #region IEnumerable Members

                System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
                {
                    foreach (var p in m_parent.Select(kvp => kvp.Value))
                        yield return p;
                }
                #endregion
            }
            /// <summary>
            /// A new wrapper is made on each call. It is a view, not a snapshot.
            /// </summary>
            public ICollection<int> Keys
            {
                get
                {
                    return new CKeyCollection(this);
                }
            }
            public ICollection<IBaseParameter> Values
            {
                get
                {
                    return new CValuesCollection(this);
                }
            }
            #endregion

            #region ICollection<KeyValuePair<int,IBaseParameter>> Members

            public int Count
            {
                get
                {
                    // This is the sum of both maps. It matches enumeration only when the array map
                    // holds just the generated element entries.
                    int mc = m_parameters.Count;
                    int ac = m_arrayParameters.Count;

                    return mc + ac;
                }
            }

            public bool IsReadOnly
            {
                get { return false; }
            }

            /// <summary>
            /// The Add on the real map throws on a duplicate real key before any elements are
            /// added, so a failed call leaves the element map unchanged.
            /// </summary>
            public void Add(int a_nKey, IBaseParameter a_value)
            {
                m_parameters.Add(a_nKey, a_value);
                addArrayElements(a_value);
            }

            public void Add(KeyValuePair<int, IBaseParameter> a_item)
            {
                Add(a_item.Key, a_item.Value);
            }

            /// <summary>
            /// This empties the table's shared parameter map as well, not just the view.
            /// </summary>
            public void Clear()
            {
                m_parameters.Clear();
                m_arrayParameters.Clear();
            }

            /// <summary>
            /// The value must also match under the default equality comparer, so unlike the values
            /// collection a different object with the same ID is not found.
            /// </summary>
            public bool Contains(KeyValuePair<int, IBaseParameter> a_item)
            {
                if (m_parameters.Contains(a_item))
                    return true;
                return m_arrayParameters.Contains(a_item);
            }

            public bool ContainsKey(int a_nKey)
            {
                if (m_parameters.ContainsKey(a_nKey))
                    return true;
                return m_arrayParameters.ContainsKey(a_nKey);
            }

            public void CopyTo(KeyValuePair<int, IBaseParameter>[] array, int arrayIndex)
            {
                throw new NotImplementedException();
            }

            public bool Remove(int a_nKey)
            {
                // Removing a real parameter also removes its element entries; otherwise the key
                // is removed from the array map.
                IBaseParameter old;
                if (m_parameters.TryGetValue(a_nKey, out old))
                {
                    m_parameters.Remove(a_nKey);
                    removeArrayElements(old);
                    return true;
                }
                return m_arrayParameters.Remove(a_nKey);
            }

            /// <summary>
            /// The value in the pair is ignored. Removal goes by key alone.
            /// </summary>
            public bool Remove(KeyValuePair<int, IBaseParameter> a_item)
            {
                return Remove(a_item.Key);
            }

            /// <summary>
            /// On a miss in both maps, a_value is left at null.
            /// </summary>
            public bool TryGetValue(int a_nKey, out IBaseParameter a_value)
            {
                if (m_parameters.TryGetValue(a_nKey, out a_value))
                    return true;
                return m_arrayParameters.TryGetValue(a_nKey, out a_value);
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return getEnumeratorInternal();
            }
            #endregion
            #region IEnumerable<KeyValuePair<int,IBaseParameter>> Members

            public IEnumerator<KeyValuePair<int, IBaseParameter>> GetEnumerator()
            {
                return getEnumeratorInternal();
            }
            /// <summary>
            /// For example, id 100 with dimension 3 and increment 10 yields keys 100, 110 and 120
            /// before the next real parameter. Element entries not reachable from a current base
            /// parameter are never yielded.
            /// </summary>
            private IEnumerator<KeyValuePair<int, IBaseParameter>> getEnumeratorInternal()
            {
                // Enumeration keeps each array's elements right after their base parameter, in
                // element order.
                foreach (var kvp in m_parameters)
                {
                    var p = kvp.Value as CBaseParameter;

                    // Every value must be a CBaseParameter, or p is null and this throws.
                    if (p.dimension > 1)
                    {
                        yield return kvp;
                        for (int ai = 1; ai < p.dimension; ++ai)
                        {
                            int arrayID = p.id + ai * p.dimensionIDInc;

                            // Element entries that were removed are skipped.
                            IBaseParameter element;
                            if (m_arrayParameters.TryGetValue(arrayID, out element))
                                yield return new KeyValuePair<int, IBaseParameter>(arrayID, element);
                        }
                    }
                    else
                        yield return kvp;
                }
            }
            #endregion
        }

        #endregion
    }
}
