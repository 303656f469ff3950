/*
 * Last wizard page: when loaded, it shows one of two translated texts, depending on whether the
 * wizard's serial number is empty, and puts the number in the "$SerNr$" placeholder.
 */
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.CommonWPFControls.Wizard;

namespace IXRIRIO.SdcSSP5GUI
{
  /// <summary>
  /// SubPage of the addressing dialog. This page shows the status of the addressing process.
  /// </summary>
  public partial class CAddressingFinishPage : CWizardPage
  {
    #region Properties

    private CAddressingWizardDlg m_addressingWizardDlg;

    #endregion

    #region Constructors
    public CAddressingFinishPage(CAddressingWizardDlg a_addressingWizardDlg)
    {
      InitializeComponent();
      CSdcSSP5GUI.rm.translateControl(this);

      m_addressingWizardDlg = a_addressingWizardDlg;
    }

    #endregion

    #region Event-Functions

    /// <summary>
    /// The text is set on Loaded and not in the constructor, because this page is built before the
    /// serial number is entered.
    /// </summary>
    private void CWizardPage_Loaded(object sender, RoutedEventArgs e)
    {
      if (m_addressingWizardDlg.serialNr == "")
        m_ctrlFinishTextBlock.Text = CSdcSSP5GUI.rm.getString("strFinish2");
      else
        m_ctrlFinishTextBlock.Text = CSdcSSP5GUI.rm.getString("strFinish3").Replace("$SerNr$", m_addressingWizardDlg.serialNr);
    }

    #endregion
  }
}
