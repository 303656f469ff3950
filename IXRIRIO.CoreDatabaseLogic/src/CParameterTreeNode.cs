/*
 * Tree node for one parameter of the database's current parameter table, looked up by parameter ID
 * on each access. Its permissions and state come straight from that parameter. Readable and
 * writeable also need communication entries, and an error message only counts while the node is
 * visible. Directory and separator accessors throw, since this node only wraps a parameter.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.CoreObjects;
using IXRIRIO.CoreDatabaseLogic.LinkResolver;

namespace IXRIRIO.CoreDatabaseLogic
{
  public class CParameterTreeNode : CBaseTreeNode
  {
    /// <summary>
    /// Key into currentParameterTable.parameters; each read looks it up again, so the node follows
    /// whatever table is current.
    /// </summary>
    private int m_nParameterID;

    public CParameterTreeNode(int a_nID, int a_nParentID, int a_nParameterID, String a_strRead, String a_strWrite, String a_strEditOrLocked, String a_strVisible, CBaseLinkResolver a_Help, int a_nChildCount, CBaseDatabase a_database)
      : base(a_nID, a_nParentID, a_strRead, a_strWrite, a_strEditOrLocked, a_strVisible, a_Help, a_nChildCount, a_database)
    {
      this.m_nParameterID = a_nParameterID;
    }

    public CParameterTreeNode(int a_nID, int a_nParentID, int a_nParameterID, String a_strRead, String a_strWrite, String a_strEditOrLocked, String a_strVisible, CBaseLinkResolver a_Help, int a_nChildCount, CBaseDatabase a_database, TTreePermissionDelegate a_isItemReadablePermissionCallback, TTreePermissionDelegate a_isItemWriteablePermissionCallback, TTreePermissionDelegate a_isItemEditablePermissionCallback, TTreePermissionDelegate a_isItemVisiblePermissionCallback)
      : base(a_nID, a_nParentID, a_strRead, a_strWrite, a_strEditOrLocked, a_strVisible, a_Help, a_nChildCount, a_database, a_isItemReadablePermissionCallback, a_isItemWriteablePermissionCallback, a_isItemEditablePermissionCallback, a_isItemVisiblePermissionCallback)
    {
      this.m_nParameterID = a_nParameterID;
    }

    public override TTreeItemTypes treeItemType { get { return TTreeItemTypes.Parameter; } }
    public override IBaseParameter treeItemParameter { get { return this.m_database.currentParameterTable.parameters[this.m_nParameterID]; } }

    public override IBaseDirectory treeItemDirectory { get { throw new InvalidOperationException(); } }

    public override IBaseSeparator treeItemSeparator { get { throw new InvalidOperationException(); } }

    /// <summary>
    /// A dimension-1 parameter yields itself. Any other dimension yields one link parameter per
    /// element, freshly created on each enumeration; example: dimension 3 yields elements 0, 1 and
    /// 2, and dimension 0 yields nothing. The parameter must be a CBaseParameter or the cast
    /// throws.
    /// </summary>
    public override IEnumerable<IBaseParameter> treeItemParameters
    {
      get
      {
        CBaseParameter param = (CBaseParameter)treeItemParameter;
        if (param.dimension == 1)
          yield return treeItemParameter;
        else
          for (int i = 0; i < param.dimension; i++)
            yield return param.createArrayLinkParameter(i);
      }
    }

    protected override bool isLinktedItemVisible
    {
      get { return treeItemParameter.visibleFlag; }
    }

    protected override bool isLinktedItemReadable
    {
      // A parameter with readFlag set but no communication entries is not readable; writeable
      // follows the same rule.
      get { return treeItemParameter.readFlag && treeItemParameter.hasCommunicationEntries; }
    }

    protected override bool isLinktedItemWriteable
    {
      get { return treeItemParameter.writeFlag && treeItemParameter.hasCommunicationEntries; }
    }

    protected override bool isLinkedItemLocked
    {
      get { return treeItemParameter.lockedFlag; }
    }

    public override bool isInvalid
    {
      get { return (treeItemParameter.invalidFlag); }
    }

    public override bool hasErrorMessage
    {
      get
      {
        // Visibility is checked first, so a hidden parameter never reports an error even when its
        // message is set.
        if (isItemVisible && !String.IsNullOrEmpty(treeItemParameter.errorMessage))
          return true;
        return false;
      }
    }
  }
}
