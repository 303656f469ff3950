/*
 * Base for view-side directories: it creates its process-interface wrapper lazily through the
 * provider, forwards directory flag changes to the view change manager and reports whether a
 * derived class replaced preWrite.
 */
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using System;
using System.Collections.Generic;

namespace IXRIRIO.TrovisView4Logic
{
    public abstract class CTV4Directory : CBaseDirectory, IDirectoryLayout, ITV4Directory
    {
        private CSIFWrapper         m_sif = null;
        private bool                m_bPreWriteOverwritten = true;

        public CTV4Directory(CBaseDatabase a_database)
            : base(a_database)
        { }

        private void createSifWrapper()
        {
            m_sif = CTV4ApplicationControlManager.provider.createSIFWrapper(this, m_database);
        }

        /// <summary>
        /// Get process-interface
        /// </summary>
        public virtual ISIFDataCoreWrapper sif
        {
            get 
            {
                // Created on first access through the provider and then reused; sif and sifGUI
                // share the same instance.
                if (m_sif == null)
                {
                    createSifWrapper();
                }

                return m_sif; 
            }
        }

        /// <summary>
        /// Get process-interface with GUI functionalities
        /// </summary>
        public virtual CGUI_SIFWrapper sifGUI
        {
            get
            {
                if (m_sif == null)
                {
                    createSifWrapper();
                }

                // Casts the shared wrapper, so this throws InvalidCastException if the provider
                // produced a different wrapper type.
                return (CGUI_SIFWrapper)m_sif; 
            }
        }

        /// <summary>
        /// Directory.preWrite was overwritten
        /// </summary>
        public bool isPreWriteOverwritten
        {
            get { return m_bPreWriteOverwritten; }
        }

        /// <summary>
        /// Return column width
        /// </summary>
        public int[] columnWidth
        { get; set; }

        protected override void onDirectoryFlagsChanged()
        {
 	        // After the base handling, the view change manager is notified only if the database
 	        // has one.
 	        base.onDirectoryFlagsChanged();

            (m_database as CTV4BaseDatabase).viewChangeManager?.singalChangedDirectoryFlags(this);
        }

        public override IActionResult preWrite(IList<IDelayedOperation> a_delayedOperations)
        {
            // The flag stays true unless this base implementation runs, so an override that does
            // not call it keeps reporting true.
            m_bPreWriteOverwritten = false;
            return (CSimpleActionResult)true;
        }

        public virtual string currentLanguageName
        {
            get { return name; }
            // The setter always throws, which matches isNameEditable returning false.
            set { throw new InvalidOperationException(); }
        }

        public virtual bool isNameEditable
        {
            get { return false; }
        }
    }
}
