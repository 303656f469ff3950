/*
 * Dispatches function calls by integer ID to delegates that subclasses register in typed
 * dictionaries, one dictionary per return kind. Each dispatch first checks that the ID is
 * registered, then builds the argument list from link resolvers and invokes the delegate with the
 * database as application info. Argument building prepends implicit parameters, falls back to
 * per-function default parameters when no explicit ones are given, and expands struct-template
 * links into the links of the named struct table.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using IXRIRIO.CoreObjects;
using IXRIRIO.CoreDatabaseLogic.LinkResolver;


namespace IXRIRIO.CoreDatabaseLogic {
  [EditorBrowsable(EditorBrowsableState.Never)]
  public abstract class CBaseFunctionTable {

    /// <summary>
    /// Delegate shapes for registered functions: each receives the resolved tree item list and the
    /// database as IApplicationInfo, and the action and edit kinds also get the delayed operation
    /// list.
    /// </summary>
    protected delegate IActionResult TActionDelegate(IList<ITreeItem> a_params, IApplicationInfo a_appInfo, IList<IDelayedOperation> a_delayedOperations);
    protected delegate bool TBoolDelegate(IList<ITreeItem> a_params, IApplicationInfo a_appInfo);
    protected delegate string TReturnOneDelegate(IList<ITreeItem> a_params, IApplicationInfo a_appInfo);
    protected delegate void TViewDelegate(IList<ITreeItem> a_params, IApplicationInfo a_appInfo);
    protected delegate TConvertInResult TConnvertInDelegate(IList<ITreeItem> a_params, IApplicationInfo a_appInfo);
    protected delegate IEditActionResult TEditReturnDelegate(IList<ITreeItem> a_params, IApplicationInfo a_appInfo, IList<IDelayedOperation> a_delayedOperations);
    
    protected CBaseDatabase m_database;
    /// <summary>
    /// Keyed by function ID and filled by subclasses; a dispatch on an unregistered ID throws
    /// NotImplementedException.
    /// </summary>
    protected Dictionary<int, TActionDelegate> m_actionMethods;
    protected Dictionary<int, TBoolDelegate> m_boolMethods;
    protected Dictionary<int, TReturnOneDelegate> m_returnOneMethods;
    protected Dictionary<int, TViewDelegate> m_viewMethods;
    protected Dictionary<int, TConnvertInDelegate> m_convertInMethods;
    protected Dictionary<int, TReturnOneDelegate> m_convertInStringMethods;
    protected Dictionary<int, TReturnOneDelegate> m_convertOutMethods;
    protected Dictionary<int, TEditReturnDelegate> m_editReturnMethods;

    /// <summary>
    /// Default parameter resolvers per function ID, used by buildParamList when a call supplies no
    /// explicit parameters.
    /// </summary>
    protected Dictionary<int, CBaseLinkResolver[]> m_defaultParams;

    #region Properties

    public abstract string name {
      get;
    }

    #endregion

    #region Methods

    #region Construction

    public CBaseFunctionTable(CBaseDatabase a_database) {
      this.m_database = a_database;
    }

    #endregion

    /// <summary>
    /// Each dispatch method checks its own dictionary, builds the arguments with buildParamList and
    /// calls the delegate; the same ID may be registered in several dictionaries, and the caller
    /// chooses which kind to dispatch.
    /// </summary>
    public IActionResult dispatchActionCall(Int32 a_nFunctionID, CBaseLinkResolver[] a_parameterList, Int32 a_nParameterID, CBaseLinkResolver[] a_implizitParams, IList<IDelayedOperation> a_delayedOperations) {
      if (!this.m_actionMethods.ContainsKey(a_nFunctionID)) {
        throw new NotImplementedException("Missing method with ID " + a_nFunctionID.ToString());
      }
      return this.m_actionMethods[a_nFunctionID](this.buildParamList(a_nFunctionID, a_parameterList, a_nParameterID, a_implizitParams), this.m_database, a_delayedOperations);
    }

    public bool dispatchBoolCall(Int32 a_nFunctionID, CBaseLinkResolver[] a_parameterList, Int32 a_nParameterID, CBaseLinkResolver[] a_implizitParams) {
      if (!this.m_boolMethods.ContainsKey(a_nFunctionID)) {
        throw new NotImplementedException("Missing method with ID " + a_nFunctionID.ToString());
      }
      return this.m_boolMethods[a_nFunctionID](this.buildParamList(a_nFunctionID, a_parameterList, a_nParameterID, a_implizitParams), this.m_database);
    }

    public String dispatchReturnOneCall(Int32 a_nFunctionID, CBaseLinkResolver[] a_parameterList, Int32 a_nParameterID, CBaseLinkResolver[] a_implizitParams) {
      if (!this.m_returnOneMethods.ContainsKey(a_nFunctionID)) {
        throw new NotImplementedException("Missing method with ID " + a_nFunctionID.ToString());
      }
      return this.m_returnOneMethods[a_nFunctionID](this.buildParamList(a_nFunctionID, a_parameterList, a_nParameterID, a_implizitParams), this.m_database);
    }

    public void dispatchViewCall(Int32 a_nFunctionID, CBaseLinkResolver[] a_parameterList, Int32 a_nParameterID, CBaseLinkResolver[] a_implizitParams) {
      if (!this.m_viewMethods.ContainsKey(a_nFunctionID)) {
        throw new NotImplementedException("Missing method with ID " + a_nFunctionID.ToString());
      }
      this.m_viewMethods[a_nFunctionID](this.buildParamList(a_nFunctionID, a_parameterList, a_nParameterID, a_implizitParams), this.m_database);
    }

    /// <summary>
    /// Prefers a typed convert-in delegate; if none is registered for the ID, it falls back to a
    /// string delegate and wraps its string in a TConvertInResult. It throws only when neither
    /// dictionary has the ID.
    /// </summary>
    public TConvertInResult dispatchConvertInCall(Int32 a_nFunctionID, CBaseLinkResolver[] a_parameterList, Int32 a_nParameterID, CBaseLinkResolver[] a_implizitParams) {
      if (this.m_convertInMethods.ContainsKey(a_nFunctionID)) {
        return this.m_convertInMethods[a_nFunctionID](this.buildParamList(a_nFunctionID, a_parameterList, a_nParameterID, a_implizitParams), this.m_database);
      }
      if (this.m_convertInStringMethods.ContainsKey(a_nFunctionID)) {
        return new TConvertInResult(this.m_convertInStringMethods[a_nFunctionID](this.buildParamList(a_nFunctionID, a_parameterList, a_nParameterID, a_implizitParams), this.m_database));
      }
      throw new NotImplementedException("Missing method with ID " + a_nFunctionID.ToString());
    }

    public String dispatchConvertOutCall(Int32 a_nFunctionID, CBaseLinkResolver[] a_parameterList, Int32 a_nParameterID, CBaseLinkResolver[] a_implizitParams) {
      if (!this.m_convertOutMethods.ContainsKey(a_nFunctionID)) {
        throw new NotImplementedException("Missing method with ID " + a_nFunctionID.ToString());
      }
      return this.m_convertOutMethods[a_nFunctionID](this.buildParamList(a_nFunctionID, a_parameterList, a_nParameterID, a_implizitParams), this.m_database);
    }

    public IEditActionResult dispatchEditReturnCall(Int32 a_nFunctionID, CBaseLinkResolver[] a_parameterList, Int32 a_nParameterID, CBaseLinkResolver[] a_implizitParams, IList<IDelayedOperation> a_delayedOperations) {
      if (!this.m_editReturnMethods.ContainsKey(a_nFunctionID)) {
        throw new NotImplementedException("Missing method with ID " + a_nFunctionID.ToString());
      }
      return this.m_editReturnMethods[a_nFunctionID](this.buildParamList(a_nFunctionID, a_parameterList, a_nParameterID, a_implizitParams), this.m_database, a_delayedOperations);
    }

    /// <summary>
    /// Passes -1 as the function ID so no default parameters are looked up, together with no
    /// implicit parameters and parameter ID -1.
    /// </summary>
    public IList<ITreeItem> buildParamList(CBaseLinkResolver[] a_parameterList) {
      return this.buildParamList(-1, a_parameterList, -1, null);
    }

    /// <summary>
    /// Builds the argument list with implicit items first, then explicit items. For example, 2
    /// implicit and 3 explicit links give an initial capacity of 5, but the list can grow because
    /// one link may resolve to several items or expand a struct.
    /// </summary>
    public IList<ITreeItem> buildParamList(Int32 a_nFunctionID, CBaseLinkResolver[] a_parameterList, Int32 a_nParameterID, CBaseLinkResolver[] a_implizitParams) {
      if (a_nFunctionID >= 0) {
        // Only for a real function ID (0 or more) does a null or empty list get replaced by that
        // function's defaults; the dictionary indexer throws KeyNotFoundException if the ID has no
        // defaults.
        if ((a_parameterList == null) || (a_parameterList.Length == 0)) {
          a_parameterList = this.m_defaultParams[a_nFunctionID];
        }
      }
      List<ITreeItem> params_list;
      if (a_implizitParams != null) {
        params_list = new List<ITreeItem>(a_parameterList.Length + a_implizitParams.Length);
        foreach (CBaseLinkResolver link in a_implizitParams) {
          this.addAndResolveLink(link, params_list, a_nParameterID);
        }
      } else {
        params_list = new List<ITreeItem>(a_parameterList.Length);
      }
      foreach (CBaseLinkResolver link in a_parameterList) {
        this.addAndResolveLink(link, params_list, a_nParameterID);
      }
      return params_list;
    }

    /// <summary>
    /// Adds the tree items of one link to the list. A link that can be a struct and whose current
    /// value starts with STRUCT_ is treated as the name of a struct table, and that table's links
    /// are added instead, recursively and in table order.
    /// </summary>
    private void addAndResolveLink(CBaseLinkResolver a_link, List<ITreeItem> a_list, int a_nParameterID) {
      if (a_link.canBeStruct) {
        string strInstanceOfTemplate = a_link.getCurrentValue(a_nParameterID);
        if (strInstanceOfTemplate != null) {
          if (strInstanceOfTemplate.StartsWith("STRUCT_")) {
            // A STRUCT_ value that names no registered struct table throws ArgumentException
            // instead of falling back to the link's own items.
            if (!this.m_database.structTables.ContainsKey(strInstanceOfTemplate)) {
              throw new ArgumentException("Missing Table: " + strInstanceOfTemplate);
            }
            foreach (CBaseLinkResolver link in this.m_database.structTables[strInstanceOfTemplate].links) {
              addAndResolveLink(link, a_list, a_nParameterID);
            }
            return;
          }
        }
        // Struct-capable links whose value is null or lacks the prefix resolve like ordinary
        // links.
        a_list.AddRange(a_link.getITreeItems(a_nParameterID));
        return;
      }
      a_list.AddRange(a_link.getITreeItems(a_nParameterID));
    }
    #endregion

    #region Static

    /// <summary>
    /// Static, so it is shared by every function table in the process.
    /// </summary>
    public static string assemblyLoadPath { get; set; }

    #endregion
  }
}
