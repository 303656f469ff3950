/*
 * Provides two language resource managers, each created once from its own XML file when the class
 * is first used; the managed serial connection takes its exception messages from the second.
 */
using IXRIRIO.BaseResourceManager;
using IXRIRIO.Common.Languages;

namespace IXRIRIO.Communication
{
    internal static class CCommunicationResources
    {
        #region Fields

        internal static readonly CBaseLanguageResourceManager LANGUAGE_MANAGER = LanguageManager.GetLanguageResourceManager("CommunicationLanguages.xml");
        internal static readonly CBaseLanguageResourceManager SSP_LANGUAGE_MANAGER = LanguageManager.GetLanguageResourceManager("SSPLanguages.xml");

        #endregion
    }
}
