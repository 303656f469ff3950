/*
 * Builds and processes sets of communication parameters for reads and writes.
 * generateCommParametersDict turns selected tree nodes into an ordered dictionary of parameters,
 * and addAllAPsToCommParametersDict adds their APs. executeParameterPrePostFunctions and
 * executeDirectoryPrePostFunctions run the pre and post functions, which change each parameter's
 * state. generateCommStringsDict groups parameters by communication item, and
 * setPmAErrorMessagesOnAPErrors passes transfer failures on to dependent parameters. Instance
 * methods work through the database held in the database property. Most of them push a TV4 action
 * before calling into it and pop it in a finally block, so every push is matched by a pop even
 * when a call throws.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.CoreObjects;
using IXRIRIO.TrovisView4SettingsManager;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.TrovisView4Logic
{
#region internal classes
  /// <summary>
  /// Static helpers work only on their arguments; instance helpers need database to be set first,
  /// because each one dereferences m_Database without a null check.
  /// </summary>
  internal class CTV4DatabaseFunctions
  {
    #region Fields, Properties
    /// <summary>
    /// Shared by every instance method; the push/pop pairs in the methods below keep its action
    /// stack balanced.
    /// </summary>
    CTV4BaseDatabase m_Database;
    internal CTV4BaseDatabase database
    {
      get { return m_Database; }
      set { m_Database = value; }
    }
    #endregion

    #region Methods
    /// <summary>
    /// Runs one phase for the parameter of a tree node and reports whether that parameter reached
    /// the matching succeeded state. A node whose parameter is not in the dictionary returns true,
    /// so it counts as nothing to do, not as a failure. Pre phases handle the parameter before its
    /// APs; post phases handle the APs first.
    /// </summary>
    static bool executeParameterPrePostFunctionInternal(IBaseTreeNode a_Node, COrderdDictionary<IBaseParameter, CTV4CommunicationParameter> a_commParameters,
      TPrePostFunction a_prePostFunction, bool a_bAbortOnError)
    {
      if (!a_commParameters.ContainsKey(a_Node.treeItemParameter))
      {
        return true;
      }
      CTV4CommunicationParameter comParameter = a_commParameters[a_Node.treeItemParameter];
      if (a_prePostFunction == TPrePostFunction.preReadAction || a_prePostFunction == TPrePostFunction.preWriteAction)
      {
        executeParameterPreFunctionInternal(comParameter, a_commParameters, a_prePostFunction);
        if (comParameter.state != CTV4CommunicationParameter.TStateCommunication.PRE_FUNCTION_SUCCEEDED)
        {
          return false;
        }
      }
      else
      {
        // A fresh visited set is made for each node, so an AP reachable from two different nodes
        // is walked again in the second call; within one call it is walked once.
        Dictionary<CTV4CommunicationParameter, CTV4CommunicationParameter> visitedDict = new Dictionary<CTV4CommunicationParameter, CTV4CommunicationParameter>();
        executeParameterPostFunctionInternal(comParameter, a_commParameters, a_prePostFunction, a_bAbortOnError, visitedDict);
        if (comParameter.state != CTV4CommunicationParameter.TStateCommunication.POST_FUNCTION_SUCCEEDED)
        {
          return false;
        }
      }
      return true;
    }
    /// <summary>
    /// Runs the parameter's own pre function first and only then descends into its APs. Because the
    /// state becomes PRE_FUNCTION_SUCCEEDED before the recursion, a cycle of APs leading back here
    /// hits the early return below and stops. APs missing from the dictionary are skipped.
    /// </summary>
    static void executeParameterPreFunctionInternal(CTV4CommunicationParameter a_commParameter, COrderdDictionary<IBaseParameter, CTV4CommunicationParameter> a_commParameters, 
      TPrePostFunction a_prePostFunction)
    {
      // Keeps a parameter that already succeeded from running its pre function again when it is
      // reached as the AP of several parameters.
      if (a_commParameter.state == CTV4CommunicationParameter.TStateCommunication.PRE_FUNCTION_SUCCEEDED)
      {
        return;
      }
      a_commParameter.executePrePost(a_prePostFunction);
      if ((a_commParameter.state == CTV4CommunicationParameter.TStateCommunication.PRE_FUNCTION_SUCCEEDED) && (a_commParameter.getAPs() != null))
      {
        foreach (IBaseParameter tmpParameter in a_commParameter.getAPs())
        {
          if (a_commParameters.ContainsKey(tmpParameter))
          {
            CTV4CommunicationParameter tmpCommParameter = a_commParameters[tmpParameter];
            executeParameterPreFunctionInternal(tmpCommParameter, a_commParameters, a_prePostFunction);
            // The first failing AP marks this parameter through preFunctionOfAPFailed and ends the
            // loop, so the remaining APs are not visited.
            if (tmpCommParameter.state == CTV4CommunicationParameter.TStateCommunication.PRE_FUNCTION_FAILED)
            {
              a_commParameter.preFunctionOfAPFailed();
              return;
            }
          }
        }
      }
    }
    /// <summary>
    /// Post order: every AP in the dictionary is processed depth-first before the parameter itself.
    /// Example: A has AP B; B runs, then A. If a_bAbortOnError is true and B ends in
    /// POST_FUNCTION_FAILED, the method returns before A runs, so A does not reach
    /// POST_FUNCTION_SUCCEEDED.
    /// </summary>
    static void executeParameterPostFunctionInternal(CTV4CommunicationParameter a_commParameter, COrderdDictionary<IBaseParameter, CTV4CommunicationParameter> a_commParameters,
      TPrePostFunction a_prePostFunction, bool a_bAbortOnError, Dictionary<CTV4CommunicationParameter, CTV4CommunicationParameter> a_visitedDict)
    {
      if (a_visitedDict.ContainsKey(a_commParameter))
      {
        return;
      }
      // The mark is set before the APs are visited, so a cycle that leads back to this parameter
      // returns at the check above.
      a_visitedDict.Add(a_commParameter, a_commParameter); //prevents recursion in a loop

      if (a_commParameter.getAPs() != null)
      {
        foreach (IBaseParameter tmpParameter in a_commParameter.getAPs())
        {
          if (a_commParameters.ContainsKey(tmpParameter))
          {
            CTV4CommunicationParameter tmpCommParameter = a_commParameters[tmpParameter];
            executeParameterPostFunctionInternal(tmpCommParameter, a_commParameters, a_prePostFunction, a_bAbortOnError, a_visitedDict);
            if (a_bAbortOnError && (tmpCommParameter.state == CTV4CommunicationParameter.TStateCommunication.POST_FUNCTION_FAILED))
            {
              return;
            }
          }
        }
      }
      a_commParameter.executePrePost(a_prePostFunction);
    }
    /// <summary>
    /// Adds directories in pre-order: a directory comes before its subdirectories. A directory that
    /// fails the read or write check is skipped together with its whole subtree. With dontCare
    /// every directory is added. The cast requires treeItemDirectory to be a CTV4Directory.
    /// </summary>
    static void addDirectoryWithSubDirsInternal(IBaseTreeNode a_Node, List<CTV4Directory> a_dirs, TCommunicationType a_commType)
    {
      if ((a_commType == TCommunicationType.read) && (!a_Node.isItemReadable))
      {
        return;
      }
      if ((a_commType == TCommunicationType.write) && (!a_Node.isItemWriteable))
      {
        return;
      }
      a_dirs.Add((CTV4Directory) a_Node.treeItemDirectory);
      foreach (IBaseTreeNode tmpNode in a_Node.childNodes)
      {
        if (tmpNode.treeItemType == TTreeItemTypes.Directory)
        {
          addDirectoryWithSubDirsInternal(tmpNode, a_dirs, a_commType);
        }
      }
    }
    /// <summary>
    /// Returns every parameter in the list that names a_Parameter among its APs. The comparison is
    /// by reference, since == on an interface type is not overloaded. A parameter that lists the
    /// same AP twice appears twice. If nothing matches, an empty array is returned instead of null.
    /// </summary>
    internal static IList<CTV4CommunicationParameter> getPmAs(CTV4CommunicationParameter a_Parameter, ICollection<CTV4CommunicationParameter> a_ParameterList)
    {
      List<CTV4CommunicationParameter> pmAList = null;
      foreach (CTV4CommunicationParameter tmpParameter in a_ParameterList)
      {
        IEnumerable<IBaseParameter> aps = tmpParameter.getAPs();
        if (aps != null)
        {
          foreach (IBaseParameter tmpAP in aps)
          {
            if (tmpAP == a_Parameter.parameter)
            {
              if (pmAList == null)
              {
                pmAList = new List<CTV4CommunicationParameter>();
              }
              pmAList.Add(tmpParameter);
            }
          }
        }
      }
      if (pmAList == null)
      {
        return new CTV4CommunicationParameter[0];
      }
      return pmAList;
    }
    internal static bool hasInvalidWriteableParameters(IBaseTreeNode a_Node)
    {
      // Directories are searched recursively through all their nodes. Separators never count. Any
      // other item type throws.
      switch (a_Node.treeItemType)
      {
        case TTreeItemTypes.Directory:
          foreach (IBaseTreeNode tmpNode in ((CTV4DirectoryTreeNode) a_Node).getAllTreeNodesInDirectory(true))
          {
            if ((tmpNode.treeItemType == TTreeItemTypes.Parameter) && tmpNode.isInvalid && tmpNode.isItemWriteable)
            {
              return true;
            }
          }
          return false;
        case TTreeItemTypes.Parameter:
          return a_Node.isInvalid && a_Node.isItemWriteable;
        case TTreeItemTypes.Separator:
          return false;
        default:
          throw new Exception("Unknown TTreeItemType");
      }
    }
    /// <summary>
    /// Reads every communication setting of the current SDC protocol table into a list sorted by
    /// name. SortedList.Add throws on a duplicate name.
    /// </summary>
    internal SortedList<string, string> getCommunicationParameters()
    {
      string[] tmpParameterNames = m_Database.currentMainTable.currentSdcProtocolTable.getCommunicationParameterNames();
      SortedList<string, string> tmpList = new SortedList<string, string>(tmpParameterNames.Length);
      foreach (string tmpName in tmpParameterNames)
      {
        tmpList.Add(tmpName, m_Database.currentMainTable.currentSdcProtocolTable.getCommunicationParameterValue(tmpName));
      }
      return tmpList;
    }
    /// <summary>
    /// Collects the tree nodes of all status parameters in order of first appearance. A node shared
    /// by several status parameters is kept once; the Contains check scans the list each time.
    /// </summary>
    internal List<IBaseTreeNode> getStatusTreeNodes()
    {
      List<IBaseTreeNode> tmpNodeList = new List<IBaseTreeNode>();
      foreach (IBaseParameter tmpParameter in m_Database.currentParameterTable.statusParameters)
      {
        IList<IBaseTreeNode> tmpNodes = m_Database.currentTreeTable.getParameterTreeNodes(tmpParameter);
        if (tmpNodes != null)
        {
          foreach (IBaseTreeNode tmpNode in tmpNodes)
          {
            if (!tmpNodeList.Contains(tmpNode))
            {
              tmpNodeList.Add(tmpNode);
            }
          }
        }
      }
      return tmpNodeList;
    }
    internal void pushTV4Action(TTV4Action a_tv4Action)
    {
      m_Database.pushTV4Action(a_tv4Action);
    }
    internal void popTV4Action()
    {
      m_Database.popTV4Action();
    }
    internal string getSdcLibrary()
    {
      return m_Database.currentMainTable.currentSdcProtocolTable.library;
    }
    /// <summary>
    /// The data source is compared case-sensitively. Any value other than "MEMORYMODULE", including
    /// null, maps to the device. The two methods below use the same test.
    /// </summary>
    internal TParameterDataSource getCommunicationDataSource()
    {
      if (m_Database.currentMainTable.currentSdcProtocolTable.dataSource == "MEMORYMODULE")
      {
        return TParameterDataSource.Memopen;
      }
      return TParameterDataSource.Device;
    }
    internal TTV4Action getCommunicationTV4Action()
    {
      if (m_Database.currentMainTable.currentSdcProtocolTable.dataSource == "MEMORYMODULE")
      {
        return TTV4Action.MEMORYMODULE;
      }
      return TTV4Action.READ;
    }
    internal TTV4Action getCommunicationWriteTV4Action()
    {
      if (m_Database.currentMainTable.currentSdcProtocolTable.dataSource == "MEMORYMODULE")
      {
        return TTV4Action.MEMORYMODULE_WRITE;
      }
      return TTV4Action.WRITE;
    }
    /// <summary>
    /// Visible only if the parameter's own flag is set and at least one of its tree nodes is
    /// visible. A parameter with no tree nodes is never visible.
    /// </summary>
    internal bool isParameterVisible(IBaseParameter a_Parameter)
    {
      IList<IBaseTreeNode> nodes = m_Database.currentTreeTable.getParameterTreeNodes(a_Parameter);
      if (!a_Parameter.visibleFlag || nodes == null)
      {
        return false;
      }
      foreach (IBaseTreeNode node in nodes)
      {
        if (node.visibleFlag)
        {
          return true;
        }
      }
      return false;
    }
    #endregion

    #region static methods for global functions (e.g. PmLogic)
    /// <summary>
    /// The loop reads Count on each pass, so APs inserted here are scanned too, and APs of APs are
    /// pulled in transitively. Each new AP is inserted at i + 1, straight after the parameter that
    /// named it, so several APs of one parameter end up in reverse order. Example: [P] with APs X,
    /// Y becomes [P, X] and then [P, Y, X], and Y is scanned next. The ContainsKey check keeps each
    /// parameter unique and stops the loop on cycles of APs.
    /// </summary>
    internal static void addAllAPsToCommParametersDict(COrderdDictionary<IBaseParameter, CTV4CommunicationParameter> a_commParametersDict, TCommunicationType a_commType,
      TParameterDataSource a_dataSource)
    {
      for (int i = 0; i < a_commParametersDict.Count; i++)
      {
        IEnumerable<IBaseParameter> aps = a_commParametersDict.GetValueAt(i).getAPs();
        if (aps != null)
        {
          foreach (IBaseParameter tmpParameter in aps)
          {
            // An AP is added only if it has communication entries. A read also needs its read flag
            // and a write its write flag; dontCare ignores both flags.
            if (tmpParameter.hasCommunicationEntries)
            {
              if (tmpParameter.readFlag || a_commType != TCommunicationType.read)
              {
                if (tmpParameter.writeFlag || a_commType != TCommunicationType.write)
                {
                  if (!a_commParametersDict.ContainsKey(tmpParameter))
                  {
                    CTV4CommunicationParameter tmpCommParameter = new CTV4CommunicationParameter(tmpParameter, a_dataSource);
                    a_commParametersDict.Insert(i + 1, tmpParameter, tmpCommParameter);
                  }
                }
              }
            }
          }
        }
      }
    }
    /// <summary>
    /// Runs one pre or post phase for the selected nodes. An empty list returns before the push.
    /// With a_bAbortOnError, the first parameter that fails ends the whole run, and the finally
    /// block still pops the action. Directories are expanded one level or fully, depending on
    /// a_bRekursivOnDirectories.
    /// </summary>
    internal void executeParameterPrePostFunctions(ICollection<IBaseTreeNode> a_NodeList, COrderdDictionary<IBaseParameter, CTV4CommunicationParameter> a_commParameters, 
      TPrePostFunction a_prePostFunction,
      bool a_bAbortOnError, bool a_bRekursivOnDirectories, TTV4Action a_tv4Action)
    {
      if (a_NodeList.Count == 0)
      {
        return;
      }
      m_Database.pushTV4Action(a_tv4Action);
      try
      {
        foreach (IBaseTreeNode tmpNode in a_NodeList)
        {
          switch (tmpNode.treeItemType)
          {
            case TTreeItemTypes.Parameter:
              // Executable parameters are left out of write phases when more than one node is
              // selected. This matches generateCommParametersDict, so a single selected executable
              // parameter still gets its functions.
              if (((a_prePostFunction == TPrePostFunction.preWriteAction) || (a_prePostFunction == TPrePostFunction.postWriteAction))
                && (a_NodeList.Count > 1) && (tmpNode.treeItemParameter.executeFlag))
              {
                // This break leaves only the switch, so just this node is skipped and the foreach
                // goes on.
                break;
              }
              bool bRet = executeParameterPrePostFunctionInternal(tmpNode, a_commParameters, a_prePostFunction, a_bAbortOnError);
              if (a_bAbortOnError && !bRet)
              {
                return;
              }
              break;
            case TTreeItemTypes.Directory:
              foreach (IBaseTreeNode tmpTreeNode in ((CTV4DirectoryTreeNode) tmpNode).getAllTreeNodesInDirectory(a_bRekursivOnDirectories))
              {
                if (tmpTreeNode.treeItemType == TTreeItemTypes.Parameter)
                {
                  // Inside a directory, executable parameters are always skipped for write phases,
                  // however many nodes are selected.
                  if (((a_prePostFunction == TPrePostFunction.preWriteAction) || (a_prePostFunction == TPrePostFunction.postWriteAction))
                    && (tmpTreeNode.treeItemParameter.executeFlag))
                  {
                    continue;
                  }
                  bRet = executeParameterPrePostFunctionInternal(tmpTreeNode, a_commParameters, a_prePostFunction, a_bAbortOnError);
                  if (a_bAbortOnError && !bRet)
                  {
                    return;
                  }
                }
              }
              break;
            case TTreeItemTypes.Separator:
              break;
            default:
              throw new Exception("Unknown treeItemType");
          }
        }
      }
      finally
      {
        m_Database.popTV4Action();
      }
    }
    /// <summary>
    /// Groups parameters by communication item. Items keep the order in which they are first seen,
    /// and each list keeps the input order. Example: A("x"), B("y"), C("x") gives x:[A, C], y:[B].
    /// Parameters with a null or empty item are left out. With a_bCheckPreFunction, only parameters
    /// in PRE_FUNCTION_SUCCEEDED are kept.
    /// </summary>
    internal static COrderdDictionary<string, List<CTV4CommunicationParameter>> generateCommStringsDict(ICollection<CTV4CommunicationParameter> a_commParameters, bool a_bCheckPreFunction)
    {
      COrderdDictionary<string, List<CTV4CommunicationParameter>> tmpDict = new COrderdDictionary<string,List<CTV4CommunicationParameter>>(a_commParameters.Count);
      foreach (CTV4CommunicationParameter tmpCommParameter in a_commParameters)
      {
        if (!String.IsNullOrEmpty(tmpCommParameter.communicationItem))
        {
          if (!a_bCheckPreFunction || (tmpCommParameter.state == CTV4CommunicationParameter.TStateCommunication.PRE_FUNCTION_SUCCEEDED))
          {
            if (tmpDict.ContainsKey(tmpCommParameter.communicationItem))
            {
              tmpDict[tmpCommParameter.communicationItem].Add(tmpCommParameter);
            }
            else
            {
              tmpDict.Add(tmpCommParameter.communicationItem, new List<CTV4CommunicationParameter> { tmpCommParameter });
            }
          }
        }
      }
      return tmpDict;
    }
    /// <summary>
    /// Each top-level node is first checked for readability or writeability. Its directory contents
    /// are then checked again one by one, so a readable directory can still contribute only part of
    /// its parameters. For writes, invalid parameters are dropped unless a_bWriteInvalidValues is
    /// set. A parameter reachable through several nodes is added once, at its first position.
    /// </summary>
    internal static COrderdDictionary<IBaseParameter, CTV4CommunicationParameter> generateCommParametersDict(ICollection<IBaseTreeNode> a_Nodes, 
      TCommunicationType a_commType, bool a_bRekursivOnDirectories, TParameterDataSource a_dataSource, bool a_bWriteInvalidValues)
    {
      COrderdDictionary<IBaseParameter, CTV4CommunicationParameter> tmpCOrderdDictionary = new COrderdDictionary<IBaseParameter,CTV4CommunicationParameter>();
      foreach (IBaseTreeNode tmpNode in a_Nodes)
      {
        if ((a_commType == TCommunicationType.read) && (!tmpNode.isItemReadable))
        {
          continue;
        }
        if ((a_commType == TCommunicationType.write) && (!tmpNode.isItemWriteable))
        {
          continue;
        }
        switch (tmpNode.treeItemType)
        {
          case TTreeItemTypes.Separator:
            break;
          case TTreeItemTypes.Directory:
            foreach (IBaseTreeNode tmpTreeNode in ((CTV4DirectoryTreeNode) tmpNode).getAllTreeNodesInDirectory(a_bRekursivOnDirectories))
            {
              if ((a_commType == TCommunicationType.read) && (!tmpTreeNode.isItemReadable))
              {
                continue;
              }
              if ((a_commType == TCommunicationType.write) && (!tmpTreeNode.isItemWriteable))
              {
                continue;
              }
              if (tmpTreeNode.treeItemType == TTreeItemTypes.Parameter)
              {
                if ((a_commType == TCommunicationType.write) && (tmpTreeNode.treeItemParameter.executeFlag))
                {
                  continue;
                }
                if (!a_bWriteInvalidValues && (a_commType == TCommunicationType.write) && (tmpTreeNode.isInvalid))
                {
                  continue;
                }
                if (tmpCOrderdDictionary.ContainsKey(tmpTreeNode.treeItemParameter))
                {
                  continue;
                }
                tmpCOrderdDictionary.Add(tmpTreeNode.treeItemParameter, new CTV4CommunicationParameter(tmpTreeNode.treeItemParameter, a_dataSource));
              }
            }
            break;
          case TTreeItemTypes.Parameter:
            // An executable parameter is written only when it is the single selected node; inside
            // directories it is never written.
            if ((a_commType == TCommunicationType.write) && (tmpNode.treeItemParameter.executeFlag) && (a_Nodes.Count > 1))
            {
              continue;
            }
            if (!a_bWriteInvalidValues && (a_commType == TCommunicationType.write) && (tmpNode.isInvalid))
            {
              continue;
            }
            if (tmpCOrderdDictionary.ContainsKey(tmpNode.treeItemParameter))
            {
              continue;
            }
            tmpCOrderdDictionary.Add(tmpNode.treeItemParameter, new CTV4CommunicationParameter(tmpNode.treeItemParameter, a_dataSource));
            break;
          default:
            throw new Exception("Unknown TreeItemType!");
        }
      }
      return tmpCOrderdDictionary;
    }
    /// <summary>
    /// Repeats full passes until one pass assigns no error. A parameter in a succeeded or post
    /// state gets the error if any of its direct dependencies in the dictionary ended in
    /// TRANSFER_FAILED. The loop only ends if assignTransferError moves the parameter out of the
    /// three states checked here. Otherwise the same parameter would match again on every pass.
    /// </summary>
    internal static void setPmAErrorMessagesOnAPErrors(COrderdDictionary<IBaseParameter, CTV4CommunicationParameter> a_commParametersDict, DateTime a_lastDeviceTime)
    {
      bool bLoop = false;
      do
      {
        bLoop = false;
        foreach (IBaseParameter tmpParameter in a_commParametersDict.Keys)
        {
          CTV4CommunicationParameter tmpCommParameter = a_commParametersDict[tmpParameter];
          if ((tmpCommParameter.state == CTV4CommunicationParameter.TStateCommunication.TRANSFER_SUCCEEDED)
            || (tmpCommParameter.state == CTV4CommunicationParameter.TStateCommunication.POST_FUNCTION_SUCCEEDED)
            || (tmpCommParameter.state == CTV4CommunicationParameter.TStateCommunication.POST_FUNCTION_FAILED))
          {
            IEnumerable<IBaseParameter> deps = tmpParameter.getDirectCommunicationDependetParameters();
            if (deps != null)
            {
              foreach (IBaseParameter tmpDependedParameter in deps)
              {
                if (a_commParametersDict.ContainsKey(tmpDependedParameter)
                  && (a_commParametersDict[tmpDependedParameter].state == CTV4CommunicationParameter.TStateCommunication.TRANSFER_FAILED))
                {
                  tmpCommParameter.assignTransferError(CTV4LanguageManager.languageManager.getString("error_PmAErrorBecauseOfAP"), a_lastDeviceTime);
                  bLoop = true;
                }
              }
            }
          }
        }
      } while (bLoop);
    }
    /// <summary>
    /// Wraps the database's global validation in a push and pop of the given action.
    /// </summary>
    internal void executeGlobalValidate(TTV4Action a_tv4Action)
    {
      m_Database.pushTV4Action(a_tv4Action);
      try
      {
        m_Database.currentMainTable.globalValidate();
      }
      finally
      {
        popTV4Action();
      }
    }
    /// <summary>
    /// The database's global pre-write function over the parameters of a write; false vetoes the
    /// write.
    /// </summary>
    internal bool executeGlobalPreWrite(IList<CTV4CommunicationParameter> a_parameterList, TTV4Action a_tv4Action)
    {
      // The database function's result is returned unchanged. The finally block pops the action
      // after the return value has been computed.
      m_Database.pushTV4Action(a_tv4Action);
      try
      {
        return m_Database.delayMethodInvoker.invokeActionMethod(m_Database.currentMainTable.globalPreWrite, makeIBaseParameterListFromCommParameterList(a_parameterList));
      }
      finally
      {
        popTV4Action();
      }
    }
    /// <summary>
    /// Same wrapping as the global pre-write, but the invoker's result is ignored, so a post-write
    /// cannot stop anything.
    /// </summary>
    internal void executeGlobalPostWrite(IList<CTV4CommunicationParameter> a_parameterList, TTV4Action a_tv4Action)
    {
      m_Database.pushTV4Action(a_tv4Action);
      try
      {
        m_Database.delayMethodInvoker.invokeActionMethod(m_Database.currentMainTable.globalPostWrite, makeIBaseParameterListFromCommParameterList(a_parameterList));
      }
      finally
      {
        popTV4Action();
      }
    }
    /// <summary>
    /// Only parameters in PRE_FUNCTION_SUCCEEDED or in a TRANSFER state (succeeded, failed or
    /// aborted) are passed on, in their original order. Parameters whose pre function failed, and
    /// all other states, are left out.
    /// </summary>
    static List<IBaseParameter> makeIBaseParameterListFromCommParameterList(IList<CTV4CommunicationParameter> a_parameterList)
    {
      List<IBaseParameter> tmpList = new List<IBaseParameter>(a_parameterList.Count);
      foreach (CTV4CommunicationParameter tmpCommParameter in a_parameterList)
      {
        if ((tmpCommParameter.state == CTV4CommunicationParameter.TStateCommunication.PRE_FUNCTION_SUCCEEDED)
          || (tmpCommParameter.state == CTV4CommunicationParameter.TStateCommunication.TRANSFER_SUCCEEDED)
          || (tmpCommParameter.state == CTV4CommunicationParameter.TStateCommunication.TRANSFER_FAILED)
          || (tmpCommParameter.state == CTV4CommunicationParameter.TStateCommunication.TRANSFER_ABORTED))
        {
          tmpList.Add(tmpCommParameter.parameter);
        }
      }
      return tmpList;
    }
    /// <summary>
    /// Changes the caller's list: a directory is removed when its pre-read or pre-write function
    /// returns false, or when it is not readable or writeable for that pre phase. Later steps then
    /// see only the accepted directories. Post phases never remove anything, and nodes that are not
    /// directories are left alone.
    /// </summary>
    internal void executeDirectoryPrePostFunctions(IList<IBaseTreeNode> a_NodeList, TPrePostFunction a_PrePostFunction, TTV4Action a_tv4Action)
    {
      m_Database.pushTV4Action(a_tv4Action);
      try
      {
        for (int i = 0; i < a_NodeList.Count; i++)
        {
          IBaseTreeNode tmpTreeNode = a_NodeList[i];
          if (tmpTreeNode.treeItemType == TTreeItemTypes.Directory)
          {
            IBaseDirectory tmpDir = tmpTreeNode.treeItemDirectory;
            bool bExecutePrePost = true;
            switch (a_PrePostFunction)
            {
              case TPrePostFunction.preReadAction:
                if (tmpTreeNode.isItemReadable)
                {
                  bExecutePrePost = m_Database.delayMethodInvoker.invokeActionMethod(tmpDir.preRead);
                }
                else
                {
                  bExecutePrePost = false;
                }
                break;
              case TPrePostFunction.preWriteAction:
                if (tmpTreeNode.isItemWriteable)
                {
                  bExecutePrePost = m_Database.delayMethodInvoker.invokeActionMethod(tmpDir.preWrite);
                }
                else
                {
                  bExecutePrePost = false;
                }
                break;
              case TPrePostFunction.postReadAction:
                if (tmpTreeNode.isItemReadable)
                {
                  m_Database.delayMethodInvoker.invokeActionMethod(tmpDir.postRead);
                }
                break;
              case TPrePostFunction.postWriteAction:
                if (tmpTreeNode.isItemWriteable)
                {
                  m_Database.delayMethodInvoker.invokeActionMethod(tmpDir.postWrite);
                }
                break;
              default:
                throw new Exception("Unknown PrePost function type");
            }
            if (!bExecutePrePost)
            {
              // i-- keeps the index on the element that moved into slot i. Example: in [D1, D2,
              // P], removing D1 makes i -1, and the loop then resumes at 0 with D2.
              a_NodeList.RemoveAt(i);
              i--;
            }
          }
        }
      }
      finally
      {
        m_Database.popTV4Action();
      }
    }
    /// <summary>
    /// Only directory nodes from the list are expanded, each together with its subdirectories.
    /// There is no de-duplication, so a directory selected both on its own and under a selected
    /// parent appears twice.
    /// </summary>
    internal static ICollection<CTV4Directory> getDirectoriesWithSubDirs(ICollection<IBaseTreeNode> a_NodeList, TCommunicationType a_commType)
    {
      List<CTV4Directory> tmpList = new List<CTV4Directory>();
      foreach (IBaseTreeNode tmpNode in a_NodeList)
      {
        if (tmpNode.treeItemType == TTreeItemTypes.Directory)
        {
          addDirectoryWithSubDirsInternal(tmpNode, tmpList, a_commType);
        }
      }
      return tmpList;
    }

    #endregion

    #region enums
    /// <summary>
    /// dontCare turns off the readability and writeability checks in the methods above; only read
    /// and write are tested against.
    /// </summary>
    internal enum TCommunicationType
    {
      read = 0,
      write = 1,
      dontCare = 2,
    }
    /// <summary>
    /// Pre phases run a parameter before its APs and post phases run the APs first; the four values
    /// are also mapped onto the directory functions.
    /// </summary>
    internal enum TPrePostFunction
    {
      preReadAction = 0,
      postReadAction = 1,
      preWriteAction = 2,
      postWriteAction = 3,
    }
    #endregion
  }
#endregion
}
