/*
 * Holds one entry of a reset table: a numeric id, a name that ToString returns, and two aspect
 * strings, all plain values. The copy constructor sets the new owner first, then copyFrom takes
 * the data fields from the source entry.
 */
namespace IXRIRIO.TroDatabase
{
    public class CResetEntry : CTroDBObject
    {
        #region ITroDBObject Methods

        /// <summary>
        /// The database is two levels up, reached through the owning reset table.
        /// </summary>
        public override CTroDatabase database
        {
            get
            {
                return parent.parent;
            }
        }

        #endregion

        private string m_strAllTargetAspects;

        #region Constructor / CopyConstructor

        /// <summary>
        /// A fresh entry has an empty name, an id of 0 and both aspect strings null.
        /// </summary>
        public CResetEntry(CResetTable a_parent)
        {
            parent = a_parent;
            name = "";
        }

        /// <summary>
        /// copyFrom does not touch parent, so the copy belongs to the table passed here rather than
        /// to the source's table.
        /// </summary>
        public CResetEntry(CResetTable a_parent, CResetEntry a_ItemToCopy)
        {
            parent = a_parent;
            copyFrom(a_ItemToCopy);
        }

        #endregion

        #region CopyConstructor Helper Methods

        /// <summary>
        /// Copies the id, the name and the aspects.
        /// </summary>
        public void copyFrom(CResetEntry a_ItemToCopy)
        {
            id = a_ItemToCopy.id;
            name = a_ItemToCopy.name;
            m_strAllTargetAspects = a_ItemToCopy.m_strAllTargetAspects;
            anyTargetAspects = a_ItemToCopy.anyTargetAspects;
        }

        #endregion

        #region Load / Save

        public CResetTable parent
        {
            get;
            set;
        }

        public int id
        {
            get;
            set;
        }

        public string name
        {
            get;
            set;
        }

        public string allTargetAspects
        {
            get
            {
                return m_strAllTargetAspects;
            }
            set
            {
                m_strAllTargetAspects = value;
            }
        }

        public string anyTargetAspects
        {
            get;
            set;
        }


        public override string ToString()
        {
            return name;
        }

        #endregion
    }

}
