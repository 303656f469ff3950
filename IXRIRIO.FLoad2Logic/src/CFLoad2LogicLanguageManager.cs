/*
 * Forwards string lookups and object translation to one shared language resource manager.
 */
using IXRIRIO.Common.Languages;
using IXRIRIO.BaseResourceManager;

namespace IXRIRIO.FLoad2Logic
{
    internal static class CFLoad2LogicLanguageManager
    {
        /// <summary>
        /// Built once at type initialization from the named XML file and shared by both methods.
        /// </summary>
        private static CBaseLanguageResourceManager m_languageMan =
                IXRIRIO.Common.Languages.LanguageManager.GetLanguageResourceManager(@"F-Load2LogicLanguages.xml");

        //Methods
        public static string getString(string a_strKey) { return m_languageMan.getString(a_strKey); }
        public static void translateObject(object a_object) { m_languageMan.translateObject(a_object); }
    }
}
