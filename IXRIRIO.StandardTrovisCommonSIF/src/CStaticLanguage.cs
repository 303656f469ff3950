using IXRIRIO.BaseResourceManager;

namespace IXRIRIO.StandardTrovisCommonSIF
{
    /// <summary>
    /// The language resources of the common SIFs.
    /// </summary>
    public class CStaticLanguage
    {
        static CStaticLanguage()
        {
            rm = new CBaseLanguageResourceManager("StandardTrovisCommonSIFLanguages.xml");
        }

        /// <summary>Global access to the resource manager.</summary>
        public static CBaseLanguageResourceManager rm { get; private set; }
    }
}
