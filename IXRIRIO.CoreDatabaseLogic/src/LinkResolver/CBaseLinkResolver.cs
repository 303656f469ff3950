/*
 * Defines the common base for objects that produce a value for a calling parameter, given by an
 * integer caller ID, from some source such as a constant, another parameter, a tree node or a
 * function. Subclasses supply the string, double, int and tree-item views of that value. The base
 * adds two things: a dependency walk that follows struct tables when a value names one, and a
 * reverse index from source parameter IDs to the resolvers that read them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.CoreDatabaseLogic.LinkResolver
{ 
    [EditorBrowsable(EditorBrowsableState.Never)]
    public abstract class CBaseLinkResolver
    {
        protected CBaseDatabase m_database;

        public CBaseLinkResolver(CBaseDatabase a_database)
        {
            m_database = a_database;
        }

        /// <summary>
        /// Maps a source parameter ID to the column names this resolver reads from it. It may stay
        /// null, which hasSource and addToCacheDict both treat as having no sources.
        /// </summary>
        public SortedList<int, string[]> linkSource { get; set; } 

        /// <summary>
        /// Returns false when the map is null, lacks the ID or holds a null array. Otherwise the
        /// column must match exactly, case included, because LINQ Contains uses the default string
        /// comparer.
        /// </summary>
        internal bool hasSource(string a_strSourceCol, int  a_nID)
        {
            if (linkSource == null)
                return false;
            if (!linkSource.ContainsKey(a_nID))
                return false;
            string[] cols = linkSource[a_nID];
            if (cols == null)
                return false;
            return cols.Contains(a_strSourceCol);
        }

        public abstract string getCurrentValue(int a_nCallerParameterID);

        public abstract double getCurrentDoubleValue(int a_nCallerParameterID);

        public abstract int getCurrentIntValue(int a_nCallerParameterID);

        public abstract IEnumerable<ITreeItem> getITreeItems(int a_nCallerParameterID);


        public abstract bool canBeStruct { get; }

        /// <summary>
        /// Default dependency walk. When the current value starts with STRUCT_, that value is the
        /// key of a struct table, and each link of that table adds its own dependencies for the
        /// same caller ID, so nested structs recurse. Resolvers that cannot be structs add nothing.
        /// </summary>
        internal virtual void addDependentParametersToDict(SortedDictionary<int, IBaseParameter> a_Dict, int a_nCallerParameterID, TDependencyResolveFlags a_resolveFLags)
        {
            if (!this.canBeStruct)
                return;
            string strValue = this.getCurrentValue(a_nCallerParameterID);
            if (strValue.StartsWith("STRUCT_"))
            {
                CBaseStructTable structTable = m_database.structTables[strValue];
                foreach (CBaseLinkResolver linkResolver in structTable.links)
                {
                    linkResolver.addDependentParametersToDict(a_Dict, a_nCallerParameterID, a_resolveFLags);
                }
            }
        }


        /// <summary>
        /// An empty or null column, or proc, makes the parameter itself the dependency. Proc also
        /// pulls in what its Conversion and Edit columns depend on. Any other column adds only what
        /// that column depends on, not the parameter itself.
        /// </summary>
        protected void addDependenParametersToDictInternal(SortedDictionary<int, IBaseParameter> a_Dict, IBaseParameter a_parameter, string a_strColumn, TDependencyResolveFlags a_resolveFlags)
        {  
            if ( string.IsNullOrEmpty(a_strColumn) || a_strColumn == "proc")
            {
                if (!a_Dict.ContainsKey(a_parameter.id))
                    a_Dict.Add(a_parameter.id, a_parameter);
                if (a_strColumn == "proc")
                {
                    addParameterDepsToDictIfNew(a_Dict, a_parameter, "Conversion", a_resolveFlags);
                    addParameterDepsToDictIfNew(a_Dict, a_parameter, "Edit", a_resolveFlags);
                }
            }
            else
            {
                addParameterDepsToDictIfNew(a_Dict, a_parameter, a_strColumn, a_resolveFlags);
            }
        }

        /// <summary>
        /// Keys are parameter IDs, so an entry already present is kept and later duplicates are
        /// dropped.
        /// </summary>
        private void addParameterDepsToDictIfNew(SortedDictionary<int, IBaseParameter> a_Dict, IBaseParameter a_parameter, string a_strColumn, TDependencyResolveFlags a_resolveFlags)
        {
            foreach (IBaseParameter depParam in a_parameter.getDependentParameters(a_strColumn, a_resolveFlags))
            {
                if (!a_Dict.ContainsKey(depParam.id))
                    a_Dict.Add(depParam.id, depParam);
            }
        }

        internal virtual CBaseLinkResolver getResolveTarget(int a_nCallerParameterID)
        {
            return this;
        }


        /// <summary>
        /// Builds the reverse index by adding this resolver to the set under each source ID in
        /// linkSource. Existing entries are cast to HashSet, so every value in the dictionary must
        /// have been created as one, as this method does.
        /// </summary>
        internal void addToCacheDict(Dictionary<int, IEnumerable<CBaseLinkResolver>> a_dependentParametersCacheDict)
        {
            if (linkSource == null)
                return;
            foreach (KeyValuePair<int, string[]> kvp in linkSource)
            {
                if (!a_dependentParametersCacheDict.ContainsKey(kvp.Key))
                    a_dependentParametersCacheDict.Add(kvp.Key, new HashSet<CBaseLinkResolver>() { this });
                else
                {
                    var hashSet = (HashSet<CBaseLinkResolver>)a_dependentParametersCacheDict[kvp.Key];
                    if (!hashSet.Contains(this))
                        hashSet.Add(this);
                }

            }
        }
    }


}
