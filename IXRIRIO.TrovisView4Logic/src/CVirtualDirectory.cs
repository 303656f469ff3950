using System.Collections.Generic;
using IXRIRIO.CoreDatabaseLogic;

namespace IXRIRIO.TrovisView4Logic
{
    /// <summary>
    /// Directory that the user adds to a virtual tree. It has no database definition, so its name
    /// is kept per language in languageDict and may be edited.
    /// </summary>
    public class CVirtualDirectory : CTV4Directory
    {
        public CVirtualDirectory(CBaseDatabase a_database, string a_strName)
            : base(a_database)
        {
            languageDict[m_database.language] = a_strName;
        }

        protected CVirtualDirectory(CBaseDatabase a_database)
            : base(a_database)
        { }

        /// <summary>
        /// Name per language key (for example "ger", "eng").
        /// </summary>
        public Dictionary<string, string> languageDict { get; } = new Dictionary<string, string>();

        public override string name
        {
            get { return CVirtualItemNames.getName(languageDict, m_database.language, null); }
        }

        public override string currentLanguageName
        {
            get { return name; }
            set { languageDict[m_database.language] = value; }
        }

        public override bool isNameEditable
        {
            get { return true; }
        }
    }
}
