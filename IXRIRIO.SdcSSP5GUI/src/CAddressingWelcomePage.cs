/*
 * Welcome page where a radio choice decides the path: one-and-only clears the serial number and
 * goes straight to the finish page, and the other choice goes through number entry.
 */
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.CommonWPFControls.Wizard;

namespace IXRIRIO.SdcSSP5GUI
{
  /// <summary>
  /// SubPage of the addressing dialog. This is the welcomepage.
  /// </summary>
  public partial class CAddressingWelcomePage : CWizardPage
  {
    #region Properties

    private CAddressingWizardDlg m_addressingWizardDlg;

    #endregion

    #region Constructors

    public CAddressingWelcomePage(CAddressingWizardDlg a_addressingWizardDlg)
    {
      InitializeComponent();
      CSdcSSP5GUI.rm.translateControl(this);

      m_addressingWizardDlg = a_addressingWizardDlg;
      updateRadioCheck();
    }

    /// <summary>
    /// An empty serial number preselects one-and-only; any other value preselects the other option.
    /// </summary>
    private void updateRadioCheck()
    {
      if (m_addressingWizardDlg.serialNr == "")
        m_ctrlOneAndOnlyRadioButton.IsChecked = true;
      else
        m_ctrlMoreRadioButton.IsChecked = true;
    }

    #endregion

    #region Event-Functions

    /// <summary>
    /// Each change builds a fresh next page. Picking one-and-only sets serialNr to "", which the
    /// finish page and the caller's returned address then reflect.
    /// </summary>
    private void checkedChangedEvent(object sender, RoutedEventArgs e)
    {
      if (m_ctrlOneAndOnlyRadioButton.IsChecked == true)
      {
        m_addressingWizardDlg.serialNr = "";
        nextPage = new CAddressingFinishPage(m_addressingWizardDlg);

      }
      else
      {
        nextPage = new CAddressingEnterNumberPage(m_addressingWizardDlg);
      }

      // Linked back here so the wizard's Back returns to this page.
      nextPage.prevPage = this;

    }

    #endregion
  }
}
