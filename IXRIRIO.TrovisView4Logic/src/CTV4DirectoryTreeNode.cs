/*
 * Directory tree node for the view layer. Its readable, writeable, visible and locked states
 * combine the node's own check with its parent's item state, and an optional override event may
 * then replace the result. Adding or removing an override handler calls onTreeFlagsChanged, which
 * passes the change on to the database's view change manager. The node counts as invalid only
 * together with a visible invalid child, and invalid writeable nodes are forced visible.
 */
using System;
using IXRIRIO.CoreObjects;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreDatabaseLogic.LinkResolver;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisView4Logic
{
    public class CTV4DirectoryTreeNode : CDirectoryTreeNode, ITV4DirectoryTreeNode
    {
        public CTV4DirectoryTreeNode(int a_nID, int a_nParentID, int a_nDirectoryID,
            string a_strRead, string a_strWrite, string a_strLockedOrEdit, string a_strVisible,
            CBaseLinkResolver a_Help, int a_nChildCount, CBaseDatabase a_database,
            TTreePermissionDelegate a_isItemReadablePermissionCallback = null,
            TTreePermissionDelegate a_isItemWriteablePermissionCallback = null,
            TTreePermissionDelegate a_isItemEditablePermissionCallback = null,
            TTreePermissionDelegate a_isItemVisiblePermissionCallback = null)
            : base(a_nID, a_nParentID, a_nDirectoryID, a_strRead, a_strWrite, a_strLockedOrEdit, a_strVisible, a_Help, a_nChildCount, a_database,
                   a_isItemReadablePermissionCallback, a_isItemWriteablePermissionCallback, a_isItemEditablePermissionCallback, a_isItemVisiblePermissionCallback)
        { }

        /// <summary>
        /// Returns the nodes full name (excluding rootnode)
        /// </summary>
        public string fullName
        {
            get
            {
                // Builds a backslash path through the parents. Example: a parent fullName "Root"
                // and a directory named "Pump" give "Root\Pump_" followed by
                // directoryType.ToString(); a node without a parent returns only its name.
                if (parentTreeNode != null)
                {
                    ITV4TreeNode parent = parentTreeNode as ITV4TreeNode;
                    return parent.fullName + "\\" + treeItemDirectory.name + "_" + directoryType.ToString();
                }
                return treeItemDirectory.name;
            }
        }

        public virtual IDirectoryType directoryType
        {
            // Plain directories report the shared normal type; a derived node that overrides this
            // also changes fullName.
            get { return CNormalDirectoryType.singelton; }
        }

        protected override void onTreeFlagsChanged()
        {
            // After the base handling, the view change manager is notified if one is set.
            base.onTreeFlagsChanged();

            (m_database as CTV4BaseDatabase).viewChangeManager?.singalChangedTreeFlags(this);
        }

        /// <summary>
        /// Determines if the current treenode is generally locked by an external source OR by an underlying item.
        /// </summary>
        public override bool isTreeNodeLocked
        {
            get
            {
                // Locked when the base says so, otherwise when the parent item is locked; a node
                // without a parent falls back to unlocked.
                bool result = base.isTreeNodeLocked;

                if (!result)
                {
                    if (parentTreeNode == null)
                    {
                        result = false;
                    }
                    else
                    {
                        result = parentTreeNode.isItemLocked;
                    }
                }

                // Handlers receive the computed result and may overwrite arg.result. With several
                // handlers, each sees the previous one's value and the last write wins.
                if (m_isItemLockedOverrideEvent != null)
                {
                    CIsItemOverrideEventArgs arg = new CIsItemOverrideEventArgs(result);
                    m_isItemLockedOverrideEvent(this, arg);

                    result = arg.result;
                }

                return result;
            }
        }

        /// <summary>
        /// Returns if the current treenode is generally visible.
        /// (checks own visibility and visibility of parent items)
        /// </summary>
        public override bool isTreeNodeVisible
        {
            get
            {
                bool result;

                // A node hidden by its own rules stays hidden whatever the parent says. Otherwise
                // a node without a parent is visible and a child follows its parent's
                // isItemVisible.
                if (!base.isTreeNodeVisible)
                {
                    result = false;
                }
                else if (parentTreeNode == null)
                {
                    result = true;
                }
                else
                {
                    result = parentTreeNode.isItemVisible;
                }

                if (m_isItemVisibleOverrideEvent != null)
                {
                    CIsItemOverrideEventArgs arg = new CIsItemOverrideEventArgs(result);
                    m_isItemVisibleOverrideEvent(this, arg);

                    result = arg.result;
                }

                return result;
            }
        }

        /// <summary>
        /// Return true if the item is visible.
        /// If the item is invalid and it is also writeable its visibility will always return true.
        /// </summary>
        public override bool isItemVisible
        {
            get
            {
                // Invalid writeable nodes are shown regardless of their visibility flags, ahead of
                // the base result.
                if (isItemInvalidAndWriteable)
                { return true; }

                return base.isItemVisible;
            }
        }

        /// <summary>
        /// Determines if the current treenode is generally readable.
        /// (checks own readability and readability of parent items)
        /// </summary>
        public override bool isTreeNodeReadable
        {
            get
            {
                bool result;

                // Same order as visibility: the node's own rule first, then the parent's
                // isItemReadable, then the override handlers.
                if (!base.isTreeNodeReadable)
                {
                    result = false;
                }
                else if (parentTreeNode == null)
                {
                    result = true;
                }
                else
                {
                    result = parentTreeNode.isItemReadable;
                }

                if (m_isItemReadableOverrideEvent != null)
                {
                    CIsItemOverrideEventArgs arg = new CIsItemOverrideEventArgs(result);
                    m_isItemReadableOverrideEvent(this, arg);

                    result = arg.result;
                }

                return result;
            }
        }

        /// <summary>
        /// Determines if the current treenode is generally writeable.
        /// (checks own writeability and writeability of parent items)
        /// </summary>
        public override bool isTreeNodeWriteable
        {
            get
            {
                bool result;

                // Same order as readability, using the parent's isItemWriteable.
                if (!base.isTreeNodeWriteable)
                {
                    result = false;
                }
                else if (parentTreeNode == null)
                {
                    result = true;
                }
                else
                {
                    result = parentTreeNode.isItemWriteable;
                }

                if (m_isItemWriteableOverrideEvent != null)
                {
                    CIsItemOverrideEventArgs arg = new CIsItemOverrideEventArgs(result);
                    m_isItemWriteableOverrideEvent(this, arg);

                    result = arg.result;
                }

                return result;
            }
        }

        #region dynamic tree node properties

        private event EventHandler<CIsItemOverrideEventArgs>    m_isItemVisibleOverrideEvent;
        public event EventHandler<CIsItemOverrideEventArgs>     isItemVisibleOverrideEvent
        {
            add
            {
                m_isItemVisibleOverrideEvent    += value;
                // Adding or removing a handler changes the computed flags, so the tree is notified
                // each time; the other override events below follow the same pattern.
                onTreeFlagsChanged();
            }
            remove
            {
                m_isItemVisibleOverrideEvent    -= value;
                onTreeFlagsChanged();
            }
        }

        private event EventHandler<CIsItemOverrideEventArgs>    m_isItemReadableOverrideEvent;
        public event EventHandler<CIsItemOverrideEventArgs>     isItemReadableOverrideEvent
        {
            add
            {
                m_isItemReadableOverrideEvent   += value;
                onTreeFlagsChanged();
            }
            remove
            {
                m_isItemReadableOverrideEvent   -= value;
                onTreeFlagsChanged();
            }
        }

        private event EventHandler<CIsItemOverrideEventArgs>    m_isItemWriteableOverrideEvent;
        public event EventHandler<CIsItemOverrideEventArgs>     isItemWriteableOverrideEvent
        {
            add
            {
                m_isItemWriteableOverrideEvent  += value;
                onTreeFlagsChanged();
            }
            remove
            {
                m_isItemWriteableOverrideEvent  -= value;
                onTreeFlagsChanged();
            }
        }

        public event EventHandler<CIsItemOverrideEventArgs>     m_isItemLockedOverrideEvent;
        public event EventHandler<CIsItemOverrideEventArgs>     isItemLockedOverrideEvent
        {
            add
            {
                m_isItemLockedOverrideEvent  += value;
                onTreeFlagsChanged();
            }
            remove
            {
                m_isItemLockedOverrideEvent  -= value;
                onTreeFlagsChanged();
            }
        }
        #endregion

        /// <summary>
        /// Determines if the current treenode and any visible underlying item contain invalid values.
        /// </summary>
        public override bool isInvalid
        {
            get
            {
                // Needs both the node's own invalid flag and at least one visible invalid node
                // among getAllTreeNodesInDirectory(false). Without such a child the node reads as
                // valid, even if its own flag is set.
                if (base.isInvalid)
                {
                    foreach (IBaseTreeNode child in getAllTreeNodesInDirectory(false))
                    {
                        if (child.isItemVisible && child.isInvalid)
                        { return true; }
                    }
                }

                return false;
            }
        }

        public virtual bool isItemVisibleForChildren
        {
            get
            {
                // Uses base.isItemVisible and walks up through all parents, so unlike
                // isItemVisible it ignores the invalid-and-writeable forcing.
                if (!base.isItemVisible) { return false; }
                if (parentTreeNode == null) { return true; }

                return (parentTreeNode as CTV4DirectoryTreeNode).isItemVisibleForChildren;
            }
        }

        public virtual bool isItemInvalidAndWriteable
        {
            get
            {
                // Recurses through the children: true only when this node is invalid and writeable
                // and some child reports the same.
                if (base.isInvalid && isItemWriteable)
                {
                    foreach (IBaseTreeNode child in getAllTreeNodesInDirectory(false))
                    {
                        if ((child as ITV4TreeNode).isItemInvalidAndWriteable)
                        { return true; }
                    }
                }

                return false;
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public void updateDataBinding()
        {
            // Raises three notifications so bindings on validity, the error message and the
            // directory refresh together; nothing happens without subscribers.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("isInvalid"));
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("hasErrorMessage"));
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("treeItemDirectory"));
            }
        }

        /// <summary>
        /// Returns the node id; derived nodes can report a different tree id.
        /// </summary>
        public virtual int realTreeID
        { get { return id; } }
    }
}
