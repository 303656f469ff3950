/*
 * Binds a tree node to one entry of the separator table through the separator ID given to the
 * constructor. The separator entry and its visibility are looked up again in
 * m_database.separatorTable on every access. The parameter, directory and parameter-list accessors
 * throw InvalidOperationException. The readable, writeable, locked, invalid and error answers are
 * constants.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.CoreObjects;
using IXRIRIO.CoreDatabaseLogic.LinkResolver;

namespace IXRIRIO.CoreDatabaseLogic
{
  /// <summary>
  /// Tree node bound to the separator table. Only visibility comes from the separator; it is never
  /// readable, writeable, locked, invalid or in error.
  /// </summary>
  public class CSeparatorTreeNode : CBaseTreeNode
  {
    /// <summary>
    /// Key into separatorTable.separators. It is set once by the constructor and never changed.
    /// </summary>
    private int m_nSeparatorID;

    /// <summary>
    /// Whatever a_nChildCount holds, the base constructor receives 0 as the child count.
    /// </summary>
    public CSeparatorTreeNode(int a_nID, int a_nParentID, int a_nSeparatorID, String a_strRead, String a_strWrite, String a_strLockedOrEdit, String a_strVisible, CBaseLinkResolver a_Help, int a_nChildCount, CBaseDatabase a_database)
      : base(a_nID, a_nParentID, a_strRead, a_strWrite, a_strLockedOrEdit, a_strVisible, a_Help, 0, a_database)
    {
      this.m_nSeparatorID = a_nSeparatorID;
    }

    /// <summary>
    /// Adds the four permission callbacks, passed unchanged to the base. The child count is again
    /// replaced by 0.
    /// </summary>
    public CSeparatorTreeNode(int a_nID, int a_nParentID, int a_nSeparatorID, String a_strRead, String a_strWrite, String a_strLockedOrEdit, String a_strVisible, CBaseLinkResolver a_Help, int a_nChildCount, CBaseDatabase a_database, TTreePermissionDelegate a_isItemReadablePermissionCallback, TTreePermissionDelegate a_isItemWriteablePermissionCallback, TTreePermissionDelegate a_isItemEditablePermissionCallback, TTreePermissionDelegate a_isItemVisiblePermissionCallback)
      : base(a_nID, a_nParentID, a_strRead, a_strWrite, a_strLockedOrEdit, a_strVisible, a_Help, 0, a_database, a_isItemReadablePermissionCallback, a_isItemWriteablePermissionCallback, a_isItemEditablePermissionCallback, a_isItemVisiblePermissionCallback)
    {
      this.m_nSeparatorID = a_nSeparatorID;
    }

    public override TTreeItemTypes treeItemType { get { return TTreeItemTypes.Separator; } }
    /// <summary>
    /// Only treeItemSeparator is valid for this node type, so check treeItemType before using these
    /// accessors.
    /// </summary>
    public override IBaseParameter treeItemParameter { get { throw new InvalidOperationException(); } }
    public override IBaseDirectory treeItemDirectory { get { throw new InvalidOperationException(); } }
    /// <summary>
    /// The lookup runs on each access, so the result follows the table's current contents.
    /// </summary>
    public override IBaseSeparator treeItemSeparator { get { return this.m_database.separatorTable.separators[this.m_nSeparatorID]; } }
    public override IEnumerable<IBaseParameter> treeItemParameters { get { throw new InvalidOperationException(); } }

    protected override bool isLinktedItemVisible
    {
      get
      {
        // Unlike the directory node, there is no existence check before the lookup.
        return (this.m_database.separatorTable.separators[this.m_nSeparatorID].visibleFlag);
      }
    }

    /// <summary>
    /// Fixed at false without consulting the separator entry. The writeable, locked, invalid and
    /// error answers below behave the same way.
    /// </summary>
    protected override bool isLinktedItemReadable
    {
      get
      {
        return (false);
      }
    }

    protected override bool isLinktedItemWriteable
    {
      get
      {
        return (false);
      }
    }

    protected override bool isLinkedItemLocked
    {
      get
      {
        return false;
      }
    }

    public override bool isInvalid
    {
      get
      {
        return (false);
      }
    }

    public override bool hasErrorMessage
    {
      get
      {
        return false;
      }
    }
  }
}
