/*
 * Parameter node of the tree that builds a backslash-joined display path and makes its readable,
 * writeable, locked and visible state depend on its parent directory node. Each of these getters
 * first takes the base result and combines it with the matching flag of the parent directory. It
 * then hands that value to an optional override event, whose args.result is returned. Adding or
 * removing any override handler raises onTreeFlagsChanged, which also notifies the database's view
 * change manager when one is set, so views learn that the flags may differ.
 */
using System;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreDatabaseLogic.LinkResolver;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisView4Logic
{
    public class CTV4ParameterTreeNode : CParameterTreeNode,ITV4TreeNode
    {
        public CTV4ParameterTreeNode(int a_nID, int a_nParentID, int a_nParameterID,
            string a_strRead, string a_strWrite, string a_strLockedOrEdit, string a_strVisible,
            CBaseLinkResolver a_Help, int a_nChildCount,
            CBaseDatabase a_database, CBaseTreeNode.TTreePermissionDelegate a_isItemReadablePermissionCallback = null,
            CBaseTreeNode.TTreePermissionDelegate a_isItemWriteablePermissionCallback = null,
            CBaseTreeNode.TTreePermissionDelegate a_isItemEditablePermissionCallback = null,
            CBaseTreeNode.TTreePermissionDelegate a_isItemVisiblePermissionCallback = null) :
            base(a_nID, a_nParentID, a_nParameterID,
            a_strRead, a_strWrite, a_strLockedOrEdit, a_strVisible,
            a_Help, a_nChildCount, a_database,a_isItemReadablePermissionCallback,a_isItemWriteablePermissionCallback,
            a_isItemEditablePermissionCallback,a_isItemVisiblePermissionCallback)
        {
        }

        /// <summary>
        /// Prefixes the parent's fullName and a backslash, so every parent node must implement
        /// ITV4TreeNode or the cast throws. Example: parent path "A" and a parameter named "Temp"
        /// with unit "K" and comment "x" give "A\Temp[K]C:x".
        /// </summary>
        public string fullName
        {
            get
            {
                if (parentTreeNode!=null)
                    return ((ITV4TreeNode)parentTreeNode).fullName + "\\" + getParameterFullName();
                else
                {
                    return treeItemParameter.name+getParameterFullName();
                }
            }
        }

        /// <summary>
        /// Joins name, unit in square brackets and comment after "C:". It then walks backwards
        /// through the siblings before this node and appends the name of the nearest visible
        /// separator after ",Sep:". Example: with siblings [visible separator "Heating", P1, this],
        /// ",Sep:Heating" is appended. If this node is not in childNodes, IndexOf gives -1, the
        /// loop starts at -2 and nothing is appended.
        /// </summary>
        private string getParameterFullName()
        {
            string strName = treeItemParameter.name + "[" + treeItemParameter.unit + "]" + "C:" + treeItemParameter.comment;
            if (parentDirectoryTreeNode != null)
            {
                for (int i=parentDirectoryTreeNode.childNodes.IndexOf(this) - 1;i>=0;i--)
                {
                    if (parentDirectoryTreeNode.childNodes[i].isItemVisible && parentDirectoryTreeNode.childNodes[i].treeItemType == TTreeItemTypes.Separator)
                    {
                        strName = strName+",Sep:" + parentDirectoryTreeNode.childNodes[i].treeItemSeparator.name;
                        break;
                    }
                }
            }
            return strName;
        }

        /// <summary>
        /// Runs the base handling first, then forwards the change; the null-conditional call skips
        /// the notice when the database has no view change manager. m_database must be a
        /// CTV4BaseDatabase or the cast throws.
        /// </summary>
        protected override void onTreeFlagsChanged()
        {
            base.onTreeFlagsChanged();
            ((CTV4BaseDatabase)m_database).viewChangeManager?.singalChangedTreeFlags(this);
        }


        /// <summary>
        /// Locked if the base says so or, failing that, if the parent directory is locked; a
        /// handler can still turn either result around through args.result.
        /// </summary>
        public override bool isTreeNodeLocked
        {
            get
            {
                bool locked = base.isTreeNodeLocked;
                if (!locked)
                    locked = parentDirectoryTreeNode.isItemLocked;
                if (this.m_isItemLockedOverrideEvent != null)
                {
                    CIsItemOverrideEventArgs args = new CIsItemOverrideEventArgs(locked);
                    m_isItemLockedOverrideEvent(this, args);
                    locked = args.result;
                }

                return locked;
            }
        }

        /// <summary>
        /// Visible only when both the base rule and the parent directory say visible; the override
        /// handler may change the result either way.
        /// </summary>
        public override bool isTreeNodeVisible
        {
            get
            {
                bool visible;
                if (!base.isTreeNodeVisible)
                    visible = false;
                else
                {
                    visible = parentDirectoryTreeNode.isItemVisible;

                }
                if (this.m_isItemVisibleOverrideEvent != null)
                {
                    CIsItemOverrideEventArgs args = new CIsItemOverrideEventArgs(visible);
                    m_isItemVisibleOverrideEvent(this, args);
                    visible = args.result;
                }
                return visible;
            }
        }

        /// <summary>
        /// An invalid parameter that is still writeable is reported visible before any base rule is
        /// consulted.
        /// </summary>
        public override bool isItemVisible
        {
            get
            {
                if (isItemInvalidAndWriteable)
                    return true;

                return base.isItemVisible;
            }
        }

        /// <summary>
        /// True only when the parameter is flagged invalid and is writeable; virtual so a subclass
        /// can change the rule.
        /// </summary>
        public virtual bool isItemInvalidAndWriteable
        {
            get
            {
                return isInvalid && isItemWriteable;
            }
        }


        /// <summary>
        /// Same pattern as visibility: base rule, then parent directory readability, then the
        /// optional override.
        /// </summary>
        public override bool isTreeNodeReadable
        {
            get
            {
                bool isReadable;
                if (!base.isTreeNodeReadable)
                    isReadable=false;
                else
                    isReadable = parentDirectoryTreeNode.isItemReadable;

                if (this.m_isItemReadableOverrideEvent!=null)
                {
                    CIsItemOverrideEventArgs args = new CIsItemOverrideEventArgs(isReadable);
                    m_isItemReadableOverrideEvent(this, args);
                    isReadable = args.result;
                }
                return isReadable;

            }
        }

        /// <summary>
        /// Writeable needs both the base rule and the parent directory to allow writing before the
        /// override handler sees the value.
        /// </summary>
        public override bool isTreeNodeWriteable
        {
            get
            {
                bool isWriteable;
                if (!base.isTreeNodeWriteable)
                    isWriteable = false;
                else
                        isWriteable = parentDirectoryTreeNode.isItemWriteable;


                if (this.m_isItemWriteableOverrideEvent!=null)
                {
                    CIsItemOverrideEventArgs args = new CIsItemOverrideEventArgs(isWriteable);
                    m_isItemWriteableOverrideEvent(this, args);
                    isWriteable = args.result;
                }

                return isWriteable;
            }
        }

        /// <summary>
        /// The private delegate is what the getter invokes; the public event wraps it so each
        /// subscription change raises onTreeFlagsChanged.
        /// </summary>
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

        private event EventHandler<CIsItemOverrideEventArgs> m_isItemReadableOverrideEvent;
        public event EventHandler<CIsItemOverrideEventArgs> isItemReadableOverrideEvent
        {
            add
            {
                m_isItemReadableOverrideEvent += value;
                onTreeFlagsChanged();
            }
            remove
            {
                m_isItemReadableOverrideEvent -= value;
                onTreeFlagsChanged();
            }
        }

        private event EventHandler<CIsItemOverrideEventArgs> m_isItemWriteableOverrideEvent;
        public event EventHandler<CIsItemOverrideEventArgs> isItemWriteableOverrideEvent
        {
            add
            {
                m_isItemWriteableOverrideEvent += value;
                onTreeFlagsChanged();
            }
            remove
            {
                m_isItemWriteableOverrideEvent -= value;
                onTreeFlagsChanged();
            }
        }

        /// <summary>
        /// Backing delegate read by isTreeNodeLocked; the wrapping event below raises
        /// onTreeFlagsChanged on each change.
        /// </summary>
        public event EventHandler<CIsItemOverrideEventArgs> m_isItemLockedOverrideEvent;

        public event EventHandler<CIsItemOverrideEventArgs> isItemLockedOverrideEvent
        {
            add
            {
                m_isItemLockedOverrideEvent += value;
                onTreeFlagsChanged();
            }
            remove
            {
                m_isItemLockedOverrideEvent -= value;
                onTreeFlagsChanged();
            }
        }

        /// <summary>
        /// Returns this node's own id; CTV4TreeTable uses this value when resolving dependent
        /// parameters, so a subclass may map to another tree id.
        /// </summary>
        public virtual int realTreeID
        {
            get { return id; }
        }
    }
}
