/*
 * Separator node of the tree that builds its backslash path from the parent path and its own name.
 * It computes visibility from the base rule, the parent directory's isItemVisibleForChildren and
 * an optional override handler. Only the visibility override is supported: the readable, writeable
 * and locked override events throw NotSupportedException on add or remove. Subscribing or
 * unsubscribing the visibility handler raises onTreeFlagsChanged, which also notifies the view
 * change manager.
 */
using System;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreDatabaseLogic.LinkResolver;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisView4Logic
{
    public class CTV4SeparatorTreeNode : CSeparatorTreeNode,ITV4TreeNode
    {

        public CTV4SeparatorTreeNode(int a_nID, int a_nParentID, int a_nSeparatorID,
            string a_strRead, string a_strWrite, string a_strLockedOrEdit, string a_strVisible, 
            CBaseLinkResolver a_Help, int a_nChildCount, CBaseDatabase a_database, CBaseTreeNode.TTreePermissionDelegate
            a_isItemReadablePermissionCallback = null,
            CBaseTreeNode.TTreePermissionDelegate a_isItemWriteablePermissionCallback = null,
            CBaseTreeNode.TTreePermissionDelegate a_isItemEditablePermissionCallback = null,
            CBaseTreeNode.TTreePermissionDelegate a_isItemVisiblePermissionCallback = null)
            : base(a_nID, a_nParentID, a_nSeparatorID, a_strRead, a_strWrite, a_strLockedOrEdit, a_strVisible, a_Help, a_nChildCount, a_database,a_isItemReadablePermissionCallback,a_isItemWriteablePermissionCallback,
            a_isItemEditablePermissionCallback,a_isItemVisiblePermissionCallback)
        {
        }

        /// <summary>
        /// Example: parent path "Root\Heating" and separator "Limits" give "Root\Heating\Limits";
        /// at the root only the separator name is returned.
        /// </summary>
        public string fullName
        {
            get
            {
                if (parentTreeNode != null)
                    return ((ITV4TreeNode)parentTreeNode).fullName + "\\" + treeItemSeparator.name;
                else
                {
                    return treeItemSeparator.name;
                }
            }
        }
        /// <summary>
        /// Always false, so separators never get the forced visibility that invalid but writeable
        /// parameter nodes get.
        /// </summary>
        public bool isItemInvalidAndWriteable => false;

        /// <summary>
        /// The parent directory node must be a CTV4DirectoryTreeNode or the cast throws; the
        /// override handler receives the combined value and its result is returned.
        /// </summary>
        public override bool isItemVisible
        {
            get
            {
                bool r = base.isItemVisible;
                if (r)
                    r = ((CTV4DirectoryTreeNode) parentDirectoryTreeNode).isItemVisibleForChildren;
                if (m_isItemVisibleOverrideEvent != null)
                {
                    CIsItemOverrideEventArgs args = new CIsItemOverrideEventArgs(r);
                    m_isItemVisibleOverrideEvent(this, args);
                    r = args.result;
                }
                return r;
            }
        }

        private event EventHandler<CIsItemOverrideEventArgs> m_isItemVisibleOverrideEvent;
        public event EventHandler<CIsItemOverrideEventArgs> isItemVisibleOverrideEvent
        {
            add
            {
                m_isItemVisibleOverrideEvent += value;
                onTreeFlagsChanged();
            }
            remove
            { 
                m_isItemVisibleOverrideEvent -= value;
                onTreeFlagsChanged();
            }
        }

        /// <summary>
        /// Any attempt to subscribe or unsubscribe fails at once, as with the writeable and locked
        /// events below.
        /// </summary>
        public event EventHandler<CIsItemOverrideEventArgs> isItemReadableOverrideEvent
        {
            add { throw new NotSupportedException(); }
            remove { throw new NotSupportedException(); }
        }

        public event EventHandler<CIsItemOverrideEventArgs> isItemWriteableOverrideEvent
        {
            add { throw new NotSupportedException(); }
            remove { throw new NotSupportedException(); }
        }

        public event EventHandler<CIsItemOverrideEventArgs> isItemLockedOverrideEvent
        {
            add { throw new NotSupportedException(); }
            remove { throw new NotSupportedException(); }
        }

        public virtual int realTreeID
        {
            get { return id; }
        }

        /// <summary>
        /// Runs the base handling first, then tells the view change manager, when the database has
        /// one, that this separator's flags changed.
        /// </summary>
        protected override void onTreeFlagsChanged()
        {
            base.onTreeFlagsChanged();
            ((CTV4BaseDatabase)m_database).viewChangeManager?.singalChangedTreeFlags(this);
        }


    }
}
