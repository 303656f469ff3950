using IXRIRIO.BaseLayoutEngine.DataModel;
using IXRIRIO.BaseResourceManager;

namespace IXRIRIO.TWizard.DataModel
{
    /// <summary>
    /// A _MAIN setting shown to the user (title, tool bar title, tool tip): a language string.
    /// </summary>
    public class CLanguageStringMainTableEntry : CMainTableEntry
    {
        public CLanguageStringMainTableEntry(string a_strID, string a_strValue, CBaseLanguageResourceManager a_rm) : base(a_strID, a_strValue)
        {
            lstring = new CLString(a_strValue, a_rm);
        }

        public CLString lstring { get; private set; }

        public override string value
        {
            get { return lstring.rawValue; }
        }
    }
}
