using IXRIRIO.BaseResourceManager;
using IXRIRIO.Common.Languages;

namespace IXRIRIO.FLoad2BaseLib
{
  /// <summary>
  /// Strings of F-Load2BaseLibLanguages.xml.
  /// </summary>
  internal static class CFLoad2BaseLibResources
  {
    public static readonly CBaseLanguageResourceManager LANGUAGE_MANAGER = LanguageManager.GetLanguageResourceManager ("F-Load2BaseLibLanguages.xml");
  }
}
