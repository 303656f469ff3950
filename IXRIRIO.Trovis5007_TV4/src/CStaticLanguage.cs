using System.Windows.Interop;
using System.Windows.Threading;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CommonWPFControls;

namespace IXRIRIO.Trovis5007_TV4
{
    /// <summary>
    /// Defines functions used to access the resource manager and obtain global resources.
    /// </summary>
    public class CStaticLanguage
    {
        #region Constructors
        static CStaticLanguage()
        {
            // The static constructor runs before the first access to rm, so the media resources
            // are always bound to this manager before use.
            CStaticLanguage.rm = new CWPFLanguageResourceManager("Trovis500x_TV4_Languages.xml");
            StandardTrovis5007_TV4.CMediaResources.init(CStaticLanguage.rm);
        }
        #endregion

        #region Properties
        //-ININT_BEGIN

        /// <summary>
        /// Global access to the resource manager.
        /// </summary>
        public static CWPFLanguageResourceManager rm
        {
            get;
            private set;
        }

        //-ININT_END
        #endregion
    }
}
