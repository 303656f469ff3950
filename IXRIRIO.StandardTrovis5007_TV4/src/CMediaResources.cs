/*
 * Holds the language resource manager and its string wrapper as static state that init sets once.
 */
using IXRIRIO.BaseResourceManager;
using IXRIRIO.Common.Languages;

namespace IXRIRIO.StandardTrovis5007_TV4 {
  public static class CMediaResources {
    public static CBaseLanguageResourceManager languageResourceManager { get; private set; }

    public static LanguageResourceManagerStrings languageStrings { get; private set; }

    public static void init(CBaseLanguageResourceManager a_languageResourceManager) {
      // Only the first non-null call takes effect and later calls are ignored; a null argument
      // leaves the guard open.
      if (languageResourceManager == null) {
        languageResourceManager = a_languageResourceManager;
        languageStrings = new LanguageResourceManagerStrings(a_languageResourceManager);
      }
    }
  }
}
