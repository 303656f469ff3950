using IXRIRIO.BaseResourceManager;
using IXRIRIO.Common.Languages;

namespace IXRIRIO.FLoad2RenrozoLib
{
	/// <summary>
	/// Gives the device functions access to the strings in F-Load2RenrozoLibLanguages.xml.
	/// </summary>
	internal static class CRenrozoLibLanguageManager
	{
		private static CBaseLanguageResourceManager m_languageMan = LanguageManager.GetLanguageResourceManager("F-Load2RenrozoLibLanguages.xml");

		public static string getString(string a_strKey)
		{
			return m_languageMan.getString(a_strKey);
		}
	}
}
