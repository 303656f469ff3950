/*
 * Drives the device side of addressing: while this page is shown, it overrides three connection
 * parameters, connects to the device and sends a request to it, either writing the configured data
 * or reading the configured parameter. The user meanwhile types the serial number. Entering the
 * page starts a one-second timer and the communication. Leaving the page stops both and restores
 * the saved parameter values. Each tick polls the async group state, disconnects once the request
 * is finished, and reconnects and sends the request again when the cycle time is nearly reached.
 * The tick also swaps two grids to make them blink. Input is limited to digits, copied into the
 * wizard's serialNr, and controls whether Next is enabled.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using IXRIRIO.CommonWPFControls.Wizard;
using IXRIRIO.BaseInterfacesAndTypes;

namespace IXRIRIO.SdcSSP5GUI
{
  /// <summary>
  /// SubPage serialnumber input. Shows the serialnumber on the selected device.
  /// </summary>
  public partial class CAddressingEnterNumberPage : CWizardPage
  {
    #region Properties

    /// <summary>
    /// Shared wizard dialog: supplies the connection, parameter id, optional write data and cycle
    /// time, and holds the serial number this page edits.
    /// </summary>
    private CAddressingWizardDlg m_addressingWizardDlg;
    /// <summary>
    /// Time the last request was issued; the tick measures the cycle time from here, not from
    /// completion.
    /// </summary>
    private DateTime m_lastCommunicationTime;

    /// <summary>
    /// Every read, write and clear on this page uses this one group, so clearGroup removes only
    /// requests issued here.
    /// </summary>
    private const string GROUP_NAME = "showNumberGroup";
    /// <summary>
    /// These three values are saved by startCommunication and written back by stopCommunication.
    /// </summary>
    private string m_strOldSerialNumber;
    private string m_strOldAutoDisableValue;
    private string m_strOldSerialNumberLockValue;

    private CReadWriteParameter m_showSerialNumberParameter;

    /// <summary>
    /// True between connectToDevice and the matching disconnect, so the tick and stopCommunication
    /// never disconnect twice.
    /// </summary>
    private bool m_bConnected;
    private System.Windows.Threading.DispatcherTimer m_timer;


    #endregion

    #region Constructors

    public CAddressingEnterNumberPage(CAddressingWizardDlg a_addressingWizardDlg)
    {
      InitializeComponent();
      CSdcSSP5GUI.rm.translateControl(this);

      m_addressingWizardDlg = a_addressingWizardDlg;

      // This page always leads to the finish page, which reads serialNr only when it loads.
      nextPage = new CAddressingFinishPage(m_addressingWizardDlg);
      nextPage.prevPage = this;
      m_ctrlSerialNumberTextBox.Text = m_addressingWizardDlg.serialNr;

      m_timer = new System.Windows.Threading.DispatcherTimer();
      m_timer.Interval = TimeSpan.FromSeconds(1);
      m_timer.Tick += new EventHandler(m_timer_Tick);

      // Next starts enabled only if a serial number was passed in, for example the current
      // address.
      this.allowMoveNext = (m_ctrlSerialNumberTextBox.Text != "");

      this.enterPageEvent += new System.EventHandler(CAddressingEnterNumberPage_enterPageEvent);
      this.leavePageEvent += new System.EventHandler(CAddressingEnterNumberPage_leavePageEvent);
    }

    void CAddressingEnterNumberPage_enterPageEvent(object sender, EventArgs e)
    {
      // Both handlers check the server connection; when it is down, no timer runs and no
      // parameters are saved, overridden or restored.
      if (m_addressingWizardDlg.clientConnection.isServerConnected)
      {
        m_timer.Start();
        startCommunication();
      }
    }

    void CAddressingEnterNumberPage_leavePageEvent(object sender, EventArgs e)
    {
      if (m_addressingWizardDlg.clientConnection.isServerConnected)
      {
        m_timer.Stop();
        stopCommunication();
      }
    }

    private void startCommunication()
    {
      // The current values must be read before the override below, or stopCommunication would
      // restore the overridden ones.
      m_strOldSerialNumber = m_addressingWizardDlg.clientConnection.getCommunicationParameter("SerialNumber");
      m_strOldAutoDisableValue = m_addressingWizardDlg.clientConnection.getCommunicationParameter("DisableAutoCommunicationParameterDetection");
      m_strOldSerialNumberLockValue = m_addressingWizardDlg.clientConnection.getCommunicationParameter("DisableSerialNumberLock");
      SortedList<string, string> sl = new SortedList<string, string>();
      sl.Add("SerialNumber", "-2");
      sl.Add("DisableAutoCommunicationParameterDetection", "true");
      sl.Add("DisableSerialNumberLock", "true");
      m_addressingWizardDlg.clientConnection.setCommunicationParameters(sl);

      m_addressingWizardDlg.clientConnection.connectToDevice();
      m_bConnected = true;

      // Built once per page entry and reused each time the request is sent again.
      m_showSerialNumberParameter = new CReadWriteParameter();
      m_showSerialNumberParameter.id = m_addressingWizardDlg.addressingDataParameter;
      m_showSerialNumberParameter.data = m_addressingWizardDlg.addressingWriteData;

      executeShowSerialNumberCommand();
    }

    private void executeShowSerialNumberCommand()
    {
      // Write data decides the mode: non-null writes it to the parameter, null reads the parameter
      // instead.
      if (m_addressingWizardDlg.addressingWriteData != null)
      {
        // Write a command to the device to show the serialnumber
        m_addressingWizardDlg.clientConnection.writeGroupAsync(GROUP_NAME, new CReadWriteParameter[] { m_showSerialNumberParameter });
      }
      else
      {
        // Read a parameter from the device to show the serialnumber
        m_addressingWizardDlg.clientConnection.readGroupAsync(GROUP_NAME, new CReadWriteParameter[] { m_showSerialNumberParameter });
      }

      m_lastCommunicationTime = System.DateTime.Now;
    }

    private void stopCommunication()
    {
      // Pending requests are dropped before disconnecting; the parameters are restored last, after
      // the device is released.
      m_addressingWizardDlg.clientConnection.clearGroup(GROUP_NAME);

      if (m_bConnected)
      {
        m_addressingWizardDlg.clientConnection.disconnectFromDevice();
        m_bConnected = false;
      }

      SortedList<string, string> sl = new SortedList<string, string>();
      sl.Add("SerialNumber", m_strOldSerialNumber);
      sl.Add("DisableAutoCommunicationParameterDetection", m_strOldAutoDisableValue);
      sl.Add("DisableSerialNumberLock", m_strOldSerialNumberLockValue);
      m_addressingWizardDlg.clientConnection.setCommunicationParameters(sl);
    }

    private void m_timer_Tick(object sender, EventArgs e)
    {
      byte state;
      RWParameterErrorEnum rwError;
      // rwError is not inspected; only the state byte decides, with 100 or more meaning finished.
      m_addressingWizardDlg.clientConnection.getAsyncGroupState(GROUP_NAME, out rwError, out state);
      if (state >= 100)
      {
        // Command execution finished; start waiting until the connection should be reloaded
        if (m_bConnected)
        {
          m_addressingWizardDlg.clientConnection.disconnectFromDevice();
          m_bConnected = false;
        }

        // With the default cycle time of 4, a tick at about 3.5 s already passes (3.5 + 0.5 >= 4),
        // so the request is not held back until the next tick near 4.5 s.
        if (((DateTime.Now - m_lastCommunicationTime).TotalSeconds + 0.5) >= m_addressingWizardDlg.addressingDataCycleTime)
        {
          // Connection time reached; reconnect, read parameter and restart all
          m_addressingWizardDlg.clientConnection.clearGroup(GROUP_NAME);
          m_addressingWizardDlg.clientConnection.connectToDevice();
          m_bConnected = true;

          executeShowSerialNumberCommand();
        }
      }

      // Runs on every tick whatever the communication state, so the two grids alternate once per
      // second.
      if (m_ctrlSerialNrGrid1.Visibility == Visibility.Visible)
      {
        m_ctrlSerialNrGrid1.Visibility = Visibility.Hidden;
        m_ctrlSerialNrGrid2.Visibility = Visibility.Visible;
      }
      else
      {
        m_ctrlSerialNrGrid1.Visibility = Visibility.Visible;
        m_ctrlSerialNrGrid2.Visibility = Visibility.Hidden;
      }
    }

    #endregion

    #region Event-Functions

    /// <summary>
    /// Checks the whole text, which also covers text that arrives without PreviewTextInput, such as
    /// a paste. Any non-digit clears the entire box instead of stripping it. Clearing raises this
    /// event again, and the empty text then passes, sets serialNr to "" and disables Next.
    /// </summary>
    private void m_ctrlSerialNumberTextBlock_TextChanged(object sender, TextChangedEventArgs e)
    {
      bool bOK = true;
      string strText = m_ctrlSerialNumberTextBox.Text;
      for (int n = 0; n < strText.Length; n++)
      {
        // Char.IsDigit accepts any Unicode decimal digit, not only 0-9.
        if (!Char.IsDigit(strText[n]))
        {
          bOK = false;
          break;
        }
      }

      if (bOK)
        m_addressingWizardDlg.serialNr = m_ctrlSerialNumberTextBox.Text;
      else
        m_ctrlSerialNumberTextBox.Text = "";

      this.allowMoveNext = (m_ctrlSerialNumberTextBox.Text != "");
    }

    /// <summary>
    /// Blocks typed input that has any non-digit by marking it handled, so it never reaches the
    /// text box; input already handled elsewhere is left alone.
    /// </summary>
    private void m_ctrlSerialNumberTextBlock_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
    {
      if (e.Handled)
        return;

      bool bOK = true;
      string strText = e.Text;
      for (int n = 0; n < strText.Length; n++)
      {
        if (!Char.IsDigit(strText[n]))
        {
          bOK = false;
          break;
        }
      }

      if (!bOK)
        e.Handled = true;
    }

    #endregion

  }
}
