/*
 * Window hosting the addressing wizard. Its internal properties carry the state that all pages
 * read and write: serial number, connection and addressing settings. Finishing sets DialogResult
 * so the caller can take serialNr; cancelling closes without it, and ShowDialog returns false.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using IXRIRIO.CommonWPFControls.Wizard;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.BaseResourceManager;

namespace IXRIRIO.SdcSSP5GUI
{
  /// <summary>
  /// This wizard dialog assigns a serialnumber to the device used for communication.
  /// </summary>
  public partial class CAddressingWizardDlg : Window
  {
    #region Properties

    internal string serialNr { get; set; }
    internal IRemoteClientConnection clientConnection { get; set; } 
    internal string addressingDataParameter { get; set; }
    internal string addressingWriteData { get; set; }
    internal int addressingDataCycleTime { get; set; }

    #endregion

    #region Constructors

    public CAddressingWizardDlg(string a_strSerialNr, IRemoteClientConnection a_clientConnection, string a_strAddressingDataParameter, string a_strAddressingWriteData, int a_nAddressingDataCycleTime)
    {
      InitializeComponent();

      // All values must be stored before the welcome page is created, because its constructor
      // already reads serialNr.
      addressingDataParameter = a_strAddressingDataParameter;
      addressingWriteData = a_strAddressingWriteData;
      addressingDataCycleTime = a_nAddressingDataCycleTime;

      serialNr = a_strSerialNr;
      clientConnection = a_clientConnection;

      m_ctrlWizard.currentPage = new CAddressingWelcomePage(this);

      // Takes the icon from the application's main window, so a main window must exist.
      this.Icon = Application.Current.MainWindow.Icon;
      CSdcSSP5GUI.rm.translateControl(this);

      // Page transitions last one second and ease out with a slight overshoot (BackEase, amplitude
      // 0.3).
      m_ctrlWizard.animationPrototype = new DoubleAnimation()
      {
        Duration = TimeSpan.FromSeconds(1),
        EasingFunction = new BackEase()
        {
          EasingMode = EasingMode.EaseOut,
          Amplitude = .3
        }
      };
    }

    private void m_ctrlWizard_finishedEvent(object sender, EventArgs e)
    {
      // Setting true makes ShowDialog return true, which the caller checks before using serialNr.
      DialogResult = true;
      Close();
    }

    private void m_ctrlWizard_cancelEvent(object sender, EventArgs e)
    {
      Close();
    }

    #endregion
  }
}
