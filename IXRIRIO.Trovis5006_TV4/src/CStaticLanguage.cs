/*
 * Holds a single static language resource manager, loaded from the languages XML file and shared
 * by the windows and the validation rule.
 */
using IXRIRIO.CommonWPFControls;

namespace IXRIRIO.Trovis5006_TV4
{
    class CStaticLanguage
    {
        static private CWPFLanguageResourceManager m_rm = new CWPFLanguageResourceManager("Trovis5006_TV4_Languages.xml");
        static public CWPFLanguageResourceManager rm { get { return m_rm; } }
    }

}
