/*
 * Base separator that exposes its name as a read-only name for the current language and reports
 * separator flag changes to the database's view change manager when one is set.
 */
using System;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.TrovisView4Logic
{
    public abstract class CTV4Separator : CBaseSeparator
    {
        public CTV4Separator(CBaseDatabase a_database) : base(a_database)
        {
        }

        /// <summary>
        /// Setting it throws InvalidOperationException unless a subclass overrides it, matching
        /// isNameEditable returning false.
        /// </summary>
        public virtual string currentLanguageName
        {
            get { return name; }
            set { throw new InvalidOperationException(); }
        }

        public virtual bool isNameEditable
        {
            get { return false; }
        }

        protected override void onSeparatorFlagsChanged()
        {
            base.onSeparatorFlagsChanged();
            ((CTV4BaseDatabase) m_database).viewChangeManager?.singalChangedSeparatorFlags(this);
        }
    }
}
