/*
 * Base for objects whose function-call parameters and direct dependencies are held as link
 * resolvers, answering which parameters depend on a given source column and ID. The three resolver
 * properties are set from outside and read by subclasses. With fewer than ten resolvers each query
 * scans them all. From ten upward, a cache keyed by ID is built once, and later queries only check
 * the resolvers filed under the requested ID. Results are gathered in a SortedDictionary keyed by
 * int, so each key appears once and values come back in key order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using IXRIRIO.CoreDatabaseLogic.LinkResolver;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.CoreDatabaseLogic
{
  public abstract class CFunctionEnabled
  {
    protected CBaseDatabase m_database;
    /// <summary>
    /// Built on the first query that finds ten or more resolvers, and never rebuilt afterwards. How
    /// each resolver files itself under IDs is up to its addToCacheDict.
    /// </summary>
    private Dictionary<int, IEnumerable<CBaseLinkResolver>> m_dependentParametersCacheDict;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public CBaseLinkResolver[][] functionCallParameters { protected get; set; }
    
    [EditorBrowsable(EditorBrowsableState.Never)]
    public int[] functionIDs { protected get; set; }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public CBaseLinkResolver[] directDependencies { protected get; set; }

    /// <summary>
    /// Passed to every resolver when dependents are added; the base value is -1 unless a subclass
    /// overrides it.
    /// </summary>
    public virtual int callerID { get { return -1; } }

    protected virtual IEnumerable<IBaseParameter> getDependentParametersInternal(String a_strSourceCol, int a_nID, TDependencyResolveFlags a_resolveFlags)
    {
      if (m_dependentParametersCacheDict == null)
      {
        // Counting stops once it reaches ten, since only the threshold matters. Example: 4 direct
        // dependencies plus lists of 3 and 5 gives 7, then 12, then break, and the cache is built.
        int nCount = 0;
        if (directDependencies != null)
          nCount += directDependencies.Count();
        if (functionCallParameters != null)
          foreach (var parameterList in functionCallParameters)
            if (parameterList != null)
            {
              nCount += parameterList.Length;
              if (nCount >= 10)
                break;
            }
        // Nothing to resolve, so an empty sequence is returned and no dictionary is allocated.
        if (nCount == 0)
          return Enumerable.Empty<IBaseParameter>();
        if (nCount < 10)
          return getDependetParametersInternalWithoutCache(a_strSourceCol, a_nID, a_resolveFlags);
        createDependentParametersCacheDict();
      }

      SortedDictionary<int, IBaseParameter> parameters = new SortedDictionary<int, IBaseParameter>();
      // An ID absent from the cache yields an empty result. hasSource is still checked per
      // resolver, because the cache groups by ID only, not by column.
      if (m_dependentParametersCacheDict.ContainsKey(a_nID))
        foreach (var resolver in m_dependentParametersCacheDict[a_nID])
          if (resolver.hasSource(a_strSourceCol, a_nID))
            resolver.addDependentParametersToDict(parameters, callerID, a_resolveFlags);
      return parameters.Values;
    }

    /// <summary>
    /// Same answer as the cached path, found by testing every resolver, direct dependencies first.
    /// </summary>
    private IEnumerable<IBaseParameter> getDependetParametersInternalWithoutCache(String a_strSourceCol, int a_nID, TDependencyResolveFlags a_resolveFlags)
    {
      SortedDictionary<int, IBaseParameter> parameters = new SortedDictionary<int, IBaseParameter>();
      if (directDependencies != null)
        foreach (var resolver in directDependencies)
          if (resolver.hasSource(a_strSourceCol, a_nID))
            resolver.addDependentParametersToDict(parameters, callerID, a_resolveFlags);
      if (functionCallParameters != null)
        for (int i = 0; i < functionCallParameters.Length; i++)
          if (functionCallParameters[i] != null)
            foreach (var resolver in functionCallParameters[i])
              if (resolver.hasSource(a_strSourceCol, a_nID))
                resolver.addDependentParametersToDict(parameters, callerID, a_resolveFlags);
      return parameters.Values;
    }

    /// <summary>
    /// Called once, from getDependentParametersInternal, when the resolver count reaches ten.
    /// </summary>
    private void createDependentParametersCacheDict()
    {
      m_dependentParametersCacheDict = new Dictionary<int, IEnumerable<CBaseLinkResolver>>();
      if (directDependencies != null)
        foreach (var resolver in directDependencies)
          resolver.addToCacheDict(m_dependentParametersCacheDict);
      if (functionCallParameters != null)
        for (int i = 0; i < functionCallParameters.Length; i++)
          if (functionCallParameters[i] != null)
            foreach (var resolver in functionCallParameters[i])
              resolver.addToCacheDict(m_dependentParametersCacheDict);
    }
    public IBaseDatabase database { get { return this.m_database; } }
  }
}
