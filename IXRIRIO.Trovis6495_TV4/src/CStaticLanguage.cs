/*
 * Holds a single language resource manager, created from Trovis6495_TV4_Languages.xml in the
 * static constructor, and hands it out through rm.
 */
using IXRIRIO.CommonWPFControls;

namespace IXRIRIO.Trovis6495_TV4
{
    internal class CStaticLanguage
    {
        private static CWPFLanguageResourceManager m_rm;
        static CStaticLanguage()
        {
            m_rm = new CWPFLanguageResourceManager("Trovis6495_TV4_Languages.xml");
        }

        public static CWPFLanguageResourceManager rm
        {
            get { return m_rm; }
        }

    }


}
