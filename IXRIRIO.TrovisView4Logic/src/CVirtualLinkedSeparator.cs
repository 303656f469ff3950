using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.TrovisView4Logic
{
    /// <summary>
    /// A link in a virtual tree to a separator of the database; it has a name of its own only
    /// where the user gave one.
    /// </summary>
    public class CVirtualLinkedSeparator : CVirtualSeparator
    {
        public CVirtualLinkedSeparator(CBaseDatabase a_database, CTV4Separator a_linkedSeparator)
            : base(a_database)
        {
            linkedSeparator = a_linkedSeparator;
        }

        public CTV4Separator linkedSeparator { get; private set; }

        public override string name
        {
            get { return CVirtualItemNames.getName(languageDict, m_database.language, linkedSeparator.name); }
        }

        public override TSeparatorFlags separatorFlags
        {
            get { return linkedSeparator.separatorFlags; }
            set { linkedSeparator.separatorFlags = value; }
        }
    }
}
