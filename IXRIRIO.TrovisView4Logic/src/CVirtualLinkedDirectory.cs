using System.Collections.Generic;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.TrovisView4Logic
{
    /// <summary>
    /// A link in a virtual tree to a directory of the database: it behaves as that directory (its
    /// device module, flags and actions) and has a name of its own only where the user gave one.
    /// </summary>
    public class CVirtualLinkedDirectory : CVirtualDirectory
    {
        public CVirtualLinkedDirectory(CBaseDatabase a_database, CTV4Directory a_linkedDirectory)
            : base(a_database)
        {
            linkedDirectory = a_linkedDirectory;
        }

        public CTV4Directory linkedDirectory { get; private set; }

        public override string name
        {
            get { return CVirtualItemNames.getName(languageDict, m_database.language, linkedDirectory.name); }
        }

        public override ISIFDataCoreWrapper sif
        {
            get { return linkedDirectory.sif; }
        }

        public override CGUI_SIFWrapper sifGUI
        {
            get { return linkedDirectory.sifGUI; }
        }

        public override TDirectoryFlags directoryFlags
        {
            get { return linkedDirectory.directoryFlags; }
            set { linkedDirectory.directoryFlags = value; }
        }

        public override IActionResult preRead(IList<IDelayedOperation> a_delayedOperations)
        {
            return linkedDirectory.preRead(a_delayedOperations);
        }

        public override IActionResult preEdit(IList<IDelayedOperation> a_delayedOperations)
        {
            return linkedDirectory.preEdit(a_delayedOperations);
        }

        public override IActionResult preWrite(IList<IDelayedOperation> a_delayedOperations)
        {
            return linkedDirectory.preWrite(a_delayedOperations);
        }

        public override IActionResult postRead(IList<IDelayedOperation> a_delayedOperations)
        {
            return linkedDirectory.postRead(a_delayedOperations);
        }

        public override IActionResult postEdit(IList<IDelayedOperation> a_delayedOperations)
        {
            return linkedDirectory.postEdit(a_delayedOperations);
        }

        public override IActionResult postWrite(IList<IDelayedOperation> a_delayedOperations)
        {
            return linkedDirectory.postWrite(a_delayedOperations);
        }

        public override void view()
        {
            linkedDirectory.view();
        }

        public override IActionResult cyclicAction(IList<IDelayedOperation> a_delayedOperations)
        {
            return linkedDirectory.cyclicAction(a_delayedOperations);
        }

        public override int cyclicTime
        {
            get { return linkedDirectory.cyclicTime; }
        }
    }
}
