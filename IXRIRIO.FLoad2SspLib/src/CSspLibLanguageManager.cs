/*
 * A static wrapper around the resource manager for this library's language file, used for all
 * localized texts.
 */
using IXRIRIO.BaseResourceManager;
using IXRIRIO.Common.Languages;

namespace IXRIRIO.FLoad2SspLib
{
    internal static class CSspLibLanguageManager
    {
        /// <summary>
        /// Loaded once, during static initialization before first use.
        /// </summary>
        private static CBaseLanguageResourceManager m_languageMan = LanguageManager.GetLanguageResourceManager("F-Load2SspLibLanguages.xml");

        public static string getString(string a_strKey)
        {
            return m_languageMan.getString(a_strKey);
        }

        public static void translateObject(object a_object)
        {
            m_languageMan.translateObject(a_object);
        }
    }
}
