/*
 * A tree node standing for one entry of the database's directory table, found by its directory ID.
 * Its visible, readable, writeable and locked answers come from that directory's flags. A missing
 * entry reads as hidden, unreadable, unwriteable and locked. On databases with isVersion42OrNewer
 * set, the node is always readable and writeable. It keeps running counts of invalid parameters
 * and of parameters with error messages below it. The add and remove methods change this node's
 * count and pass the same change to each parent in turn, while the rebuild methods recount the
 * whole subtree from scratch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIO.CoreObjects;
using IXRIRIO.CoreDatabaseLogic.LinkResolver;
using System.ComponentModel;

namespace IXRIRIO.CoreDatabaseLogic
{
  public class CDirectoryTreeNode : CBaseTreeNode, IBaseDirectoryTreeNode
  {
    /// <summary>
    /// Key into directoryTable.directories; the flag properties check ContainsKey first, but
    /// treeItemDirectory indexes it directly.
    /// </summary>
    private int m_nDirectoryID;
    /// <summary>
    /// Count of invalid parameters anywhere in this subtree; isInvalid is true for any nonzero
    /// value, including a negative one.
    /// </summary>
    private int m_nInvalidCount;
    /// <summary>
    /// Count of parameters with error messages in this subtree; while it is zero, hasErrorMessage
    /// returns without scanning.
    /// </summary>
    private int m_nErrorCount;

    public CDirectoryTreeNode(int a_nID, int a_nParentID, int a_nDirectoryID, String a_strRead, String a_strWrite, String a_strLockedOrEdit, String a_strVisible, CBaseLinkResolver a_Help, int a_nChildCount, CBaseDatabase a_database)
      : base(a_nID, a_nParentID, a_strRead, a_strWrite, a_strLockedOrEdit, a_strVisible, a_Help, a_nChildCount, a_database)
    {
      this.m_nDirectoryID = a_nDirectoryID;
    }
    public CDirectoryTreeNode(int a_nID, int a_nParentID, int a_nDirectoryID, String a_strRead, String a_strWrite, String a_strLockedOrEdit, String a_strVisible, CBaseLinkResolver a_Help, int a_nChildCount, CBaseDatabase a_database, TTreePermissionDelegate a_isItemReadablePermissionCallback, TTreePermissionDelegate a_isItemWriteablePermissionCallback, TTreePermissionDelegate a_isItemEditablePermissionCallback, TTreePermissionDelegate a_isItemVisiblePermissionCallback)
      : base(a_nID, a_nParentID, a_strRead, a_strWrite, a_strLockedOrEdit, a_strVisible, a_Help, a_nChildCount, a_database, a_isItemReadablePermissionCallback, a_isItemWriteablePermissionCallback, a_isItemEditablePermissionCallback, a_isItemVisiblePermissionCallback)
    {
      this.m_nDirectoryID = a_nDirectoryID;
    }

    public override TTreeItemTypes treeItemType { get { return TTreeItemTypes.Directory; } }
    public override IBaseParameter treeItemParameter { get { return null; } }
    public override IBaseDirectory treeItemDirectory { get { return this.m_database.directoryTable.directories[this.m_nDirectoryID]; } }
    public override IBaseSeparator treeItemSeparator { get { return null; } }
    /// <summary>
    /// A directory node offers no parameter list, so this always throws; callers must check
    /// treeItemType first.
    /// </summary>
    public override IEnumerable<IBaseParameter> treeItemParameters { get { throw new InvalidOperationException(); } }

    protected override bool isLinktedItemVisible
    {
      get
      {
        if (!this.m_database.directoryTable.directories.ContainsKey(this.m_nDirectoryID))
          return false;
        return (this.m_database.directoryTable.directories[this.m_nDirectoryID].visibleFlag);
      }
    }

    protected override bool isLinktedItemReadable
    {
      get
      {
        // On these databases a directory's readFlag is not consulted at all.
        if (this.m_database.isVersion42OrNewer)
          return true;
        if (!this.m_database.directoryTable.directories.ContainsKey(this.m_nDirectoryID))
          return false;
        return (this.m_database.directoryTable.directories[this.m_nDirectoryID].readFlag);
      }
    }

    protected override bool isLinktedItemWriteable
    {
      get
      {
        if (m_database.isVersion42OrNewer)
          return true;
        if (!this.m_database.directoryTable.directories.ContainsKey(this.m_nDirectoryID))
          return false;
        return m_database.directoryTable.directories[m_nDirectoryID].writeFlag;
      }
    }

    protected override bool isLinkedItemLocked
    {
      get
      {
        // A directory missing from the table counts as locked, while the other flag properties
        // answer false in that case.
        if (!this.m_database.directoryTable.directories.ContainsKey(this.m_nDirectoryID))
          return true;
        return (this.m_database.directoryTable.directories[this.m_nDirectoryID].lockedFlag);
      }
    }

    public override bool isInvalid
    {
      get
      {
        if (m_nInvalidCount == 0)
          return false;
        return true;
      }
    }

    public override bool hasErrorMessage
    {
      get
      {
        // A hidden directory never reports errors, whatever its count holds.
        if (!this.isItemVisible)
          return false;
        if (m_nErrorCount == 0)
          return false;
        // A nonzero count is only a hint: the result is confirmed by asking every descendant.
        // Hidden parameters answer false, so a subtree whose only errors are hidden reports none.
        foreach (var node in getAllTreeNodesInDirectory(true))
          if (node.hasErrorMessage)
            return true;
        return false;
      }
    }

    /// <summary>
    /// Each call walks up to the root, so every ancestor's count drops by one as well. The parent
    /// must implement IBaseDirectoryTreeNode or the cast throws.
    /// </summary>
    public void removeInvalid()
    {
      m_nInvalidCount--;
      if (parentTreeNode != null)
        ((IBaseDirectoryTreeNode)parentTreeNode).removeInvalid();
    }

    public void addInvalid()
    {
      m_nInvalidCount++;
      if (this.parentTreeNode != null)
        ((IBaseDirectoryTreeNode)this.parentTreeNode).addInvalid();
    }

    public void removeErrorMessage()
    {
      m_nErrorCount--;
      if (parentTreeNode != null)
        ((IBaseDirectoryTreeNode)parentTreeNode).removeErrorMessage();
    }

    public void addErrorMessage()
    {
      m_nErrorCount++;
      if (this.parentTreeNode != null)
        ((IBaseDirectoryTreeNode)this.parentTreeNode).addErrorMessage();
    }

    /// <summary>
    /// Post-order recount: each subdirectory is rebuilt before its total is added here. Example:
    /// two invalid parameter children plus a subdirectory holding one invalid parameter gives 3.
    /// </summary>
    public void rebuildInvalidCounter()
    {
      m_nInvalidCount = 0;
      foreach (var node in this.childNodes)
      {
        if (node.treeItemType == TTreeItemTypes.Directory)
        {
          ((CDirectoryTreeNode)node).rebuildInvalidCounter();
          m_nInvalidCount = m_nInvalidCount + ((CDirectoryTreeNode)node).m_nInvalidCount;
        }
        if (node.treeItemType == TTreeItemTypes.Parameter && node.treeItemParameter.invalidFlag)
          m_nInvalidCount++;
      }
    }

    public void rebuildErrorMessageCounter()
    {
      m_nErrorCount = 0;
      foreach (var node in this.childNodes)
      {
        if (node.treeItemType == TTreeItemTypes.Directory)
        {
          ((CDirectoryTreeNode)node).rebuildErrorMessageCounter();
          m_nErrorCount = m_nErrorCount + ((CDirectoryTreeNode)node).m_nErrorCount;
        }
        // A null or empty error message is not counted.
        if (node.treeItemType == TTreeItemTypes.Parameter && node.treeItemParameter.errorMessage != null && node.treeItemParameter.errorMessage != "")
          m_nErrorCount++;
      }
    }

    /// <summary>
    /// With a_bRekursivOnDirectories true, every descendant is returned in depth-first pre-order.
    /// With false, a non-parameter child is added alone without descending, while a parameter child
    /// comes with its parameter-only descendants. Example: children P (with parameter child Q) and
    /// D (with child R) give P, Q, D, R for true and P, Q, D for false.
    /// </summary>
    public IList<IBaseTreeNode> getAllTreeNodesInDirectory(bool a_bRekursivOnDirectories)
    {
      List<IBaseTreeNode> allNodes = new List<IBaseTreeNode>(childNodes.Count);
      foreach (IBaseTreeNode child in childNodes)
      {
        if (!a_bRekursivOnDirectories && child.treeItemType != TTreeItemTypes.Parameter)
          allNodes.Add(child);
        else
          addNodeAndChildNodes(allNodes, child, a_bRekursivOnDirectories);
      }
      return allNodes;
    }

    /// <summary>
    /// Adds the node before its children, which gives pre-order. A non-parameter child is followed
    /// only when recursion over directories is requested.
    /// </summary>
    private static void addNodeAndChildNodes(List<IBaseTreeNode> a_allNodes, IBaseTreeNode a_node, bool a_bRekursivOnDirectories)
    {
      a_allNodes.Add(a_node);
      foreach (IBaseTreeNode child in a_node.childNodes)
      {
        if (a_bRekursivOnDirectories || child.treeItemType == TTreeItemTypes.Parameter)
          addNodeAndChildNodes(a_allNodes, child, a_bRekursivOnDirectories);
      }
    }

    /// <summary>
    /// Hidden from editor completion but still public.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public int directoryID { get { return this.m_nDirectoryID; } }
  }
}
