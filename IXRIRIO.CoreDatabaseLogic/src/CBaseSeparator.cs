/*
 * Models a separator in the parameter tree. It keeps its own separator flags and a reference to
 * the tree node that carries its tree item flags. The flags are zero until loadDefaultFlags copies
 * the defaults in. Changes through separatorFlags or visibleFlag go through the overridable
 * onSeparatorFlagsChanged, which raises separatorFlagsChangedEvent only when the stored value
 * really differs. treeItemFlags forwards to the current tree node, which must be set first, and
 * whether its setter works depends on the database version.
 */
using System;
using IXRIRIO.CoreObjects;
using System.ComponentModel;

namespace IXRIRIO.CoreDatabaseLogic
{
    /// <summary>
    /// Tree separator: a labelled, non-editable tree item. Most parameter-style members throw
    /// NotSupportedException.
    /// </summary>
    public abstract class CBaseSeparator : IBaseSeparator, ITreeItem
    {
        /// <summary>
        /// Kept as CBaseDatabase so that the treeItemFlags setter can read isVersion42OrNewer, and
        /// exposed to callers only as IBaseDatabase.
        /// </summary>
        protected CBaseDatabase m_database;
        public abstract string name { get; }
        /// <summary>
        /// New separators default to visible, but m_flags stays empty until loadDefaultFlags is
        /// called.
        /// </summary>
        protected TSeparatorFlags m_defaultFlags = TSeparatorFlags.Visible;

        #region IBaseSeparator Members

        [EditorBrowsable(EditorBrowsableState.Never)]
        public CBaseSeparator(CBaseDatabase a_database)
        {
            m_database = a_database;
        }

        public IBaseDatabase database
        {
            get { return m_database; }
        }

        /// <summary>
        /// Subclasses can change m_defaultFlags before calling this. A later call overwrites any
        /// flags set since then.
        /// </summary>
        public void loadDefaultFlags()
        {
            // This assigns directly and raises no change event.
            m_flags = m_defaultFlags;
        }

        /// <summary>
        /// Read and written directly by visibleFlag and separatorFlags. It is zero until
        /// loadDefaultFlags or a setter assigns it.
        /// </summary>
        protected TSeparatorFlags m_flags;
        /// <summary>
        /// Assigned only through currentTreeNode, with no checks, and null until then.
        /// </summary>
        private IBaseTreeNode m_currentTreeNode;

        /// <summary>
        /// Raised with the separator as sender and EventArgs.Empty.
        /// </summary>
        public event TSeparatorFlagsChangedDelegate separatorFlagsChangedEvent;

        /// <summary>
        /// Subclasses may extend this but should call the base so that subscribers are still
        /// notified.
        /// </summary>
        protected virtual void onSeparatorFlagsChanged() //Extended!
        {
            // The event is null while nobody subscribes, and invoking it then would throw
            // NullReferenceException.
            if (separatorFlagsChangedEvent != null)
                separatorFlagsChangedEvent(this,EventArgs.Empty);
        }
        #region Not supported
        /// <summary>
        /// Every accessor in this region throws, so callers must know an item is a separator before
        /// reading parameter-style text from it.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string shortName
        {
            get { throw new NotSupportedException(); }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public string comment
        {
            get { throw new NotSupportedException(); }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public string help
        {
            get { throw new NotSupportedException(); }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public string rangeString
        {
            get { throw new NotSupportedException(); }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public string defaultValue
        {
            get { throw new NotSupportedException(); }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public string unit
        {
            get { throw new NotSupportedException(); }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public string edit
        {
            get { throw new NotSupportedException(); }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public string communicationItem
        {
            get { throw new NotSupportedException(); }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public int iconIndex
        {
            get{ throw new NotSupportedException(); }
            set{ throw new NotSupportedException(); }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public string errorMessage
        {
            get{ throw new NotSupportedException(); }
            set{ throw new NotSupportedException(); }
        }
        #endregion
        public string Value
        {
            // A separator's value is its display name. It cannot be set.
            get { return name; }
            set { throw new NotSupportedException(); }
        }

        /// <summary>
        /// The whole flag value is compared, so a change to any bit raises the event once.
        /// </summary>
        public virtual TSeparatorFlags separatorFlags
        {
            get { return m_flags; }
            set 
            { 
                // The event is raised only on a real change, so setting the same flags again is
                // silent.
                if (m_flags != value)
                {
                    m_flags = value; 
                    onSeparatorFlagsChanged();
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public TParameterFlags parameterFlags
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public TDirectoryFlags directoryFlags
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public double minValue
        {
            get { throw new NotSupportedException(); }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public double maxValue
        {
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Assigning raises no event. Assigning null makes treeItemFlags throw again.
        /// </summary>
        public IBaseTreeNode currentTreeNode
        {
            get
            {
                return m_currentTreeNode;
            }

            set
            {
                m_currentTreeNode = value;
            }
        }

        /// <summary>
        /// Flags live on the tree node, so currentTreeNode must be assigned first, or this throws
        /// NullReferenceException.
        /// </summary>
        public TTreeItemFlags treeItemFlags
        {
            get
            {
                return m_currentTreeNode.treeItemFlags;
            }
            set
            {
                // From version 4.2 on, tree item flags are read-only through the separator.
                if (m_database.isVersion42OrNewer)
                    throw new NotSupportedException();
                // Before version 4.2 the write goes straight to the node's own flags.
                m_currentTreeNode.treeItemFlags = value;
            }
        }

        /// <summary>
        /// Both accessors of doubleValue and intValue throw, so a separator has no numeric value.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public double doubleValue
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public int intValue
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }
        #endregion

        #region Extended (+)
        /// <summary>
        /// This works on m_flags directly, not through separatorFlags, so an override of that
        /// property's setter is bypassed here. For example, with flags Visible, setting false
        /// clears the bit and raises the event once. Setting false again changes nothing and stays
        /// silent.
        /// </summary>
        public virtual bool visibleFlag //(+)
        {
            get
            {
                return (m_flags & TSeparatorFlags.Visible) == TSeparatorFlags.Visible;
            }
            set
            {
                // The old flags are compared so that the event fires only when the visible bit
                // actually changes.
                TSeparatorFlags oldFlags = m_flags;
                if (value)
                {
                    m_flags |= TSeparatorFlags.Visible;
                }
                else
                {
                    m_flags = m_flags & ~TSeparatorFlags.Visible;
                }
                if (oldFlags != m_flags)
                    onSeparatorFlagsChanged();
            }
        }
        #endregion
    }
}
