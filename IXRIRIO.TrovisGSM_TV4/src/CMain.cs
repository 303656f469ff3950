/*
 * Sets the shared language resource manager to the host application's language, then shows the
 * upload window modally over the host's main window and turns its dialog result into a
 * CSimpleActionResult. The language must be set first because the window's constructor translates
 * itself through the same manager.
 */
using System.Collections.Generic;
using System.Windows;

using IXRIRIO.BaseResourceManager;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

// Addin
namespace IXRIRIO.TrovisGSM_TV4
{
  public class CMain
  {
    //
    // external methods
    //
    public static CSimpleActionResult uploadFile(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
    {
      // set language
      CStaticLanguage.rm.setLanguage(a_applicationInfo.language);

      // run dialog
      bool? dialogResult = new CUploadFileWindow((IEasyCommunicationAdapter)a_applicationInfo.getAdditionalValue("EasyCommunicationAdapter"), a_applicationInfo) { Owner = Application.Current.MainWindow }.ShowDialog();
      return (CSimpleActionResult)dialogResult.Value;
    }

  }

  internal class CStaticLanguage
  {
    static CStaticLanguage()
    {
      // Runs once, before the first use of rm, so every caller shares this one manager and its
      // current language.
      m_rm = new CWPFLanguageResourceManager("TrovisGSM_TV4_Languages.xml");
    }

    public static CWPFLanguageResourceManager rm
    {
      get { return m_rm; }
    }

    //
    // members
    //
    private static CWPFLanguageResourceManager m_rm;
  }
}
