using IXRIRIO.CommonWPFControls;

namespace IXRIRIO.TrovisCommonTools3
{
	/// <summary>
	/// The language resources of the common tools' dialogs.
	/// </summary>
	public class CStaticLanguage
	{
		static CStaticLanguage()
		{
			rm = new CWPFLanguageResourceManager("TrovisCommonTools3Languages.xml");
		}

		/// <summary>Global access to the resource manager.</summary>
		public static CWPFLanguageResourceManager rm { get; private set; }
	}
}
