using IXRIRIO.BaseResourceManager;

namespace IXRIRIO.TrovisCommonPositionerSIF
{
    /// <summary>
    /// The language resources of the positioner SIFs (histograms and dynamic test reports).
    /// </summary>
    public class CStaticLanguage
    {
        static CStaticLanguage()
        {
            rm = new CBaseLanguageResourceManager("TrovisCommonPositionerSIFLanguages.xml");
        }

        /// <summary>Global access to the resource manager.</summary>
        public static CBaseLanguageResourceManager rm { get; private set; }
    }
}
