/*
 * A WPF dialog that lets the user pick a file, reads up to 8192 bytes of it and sends them to a
 * device through the communication adapter as a chain of asynchronous text commands. The chain is
 * a LOAD_SYMTAB header, then 128 packets of 64 bytes each encoded as hex, then a RESULT read. Each
 * completion event starts the next command, so only one command is pending at a time, and
 * m_bCommandInQueue tracks it. Every command line is also logged to m_sb, and that log is written
 * to a text file beside the chosen file on completion or on error. Closing while a command is
 * pending is put off until that command's event arrives.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.ComponentModel;
using Microsoft.Win32;
using System.IO;

using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using ErrorEventHandler = IXRIRIO.TV4Interfaces.ErrorEventHandler;

// Addin
namespace IXRIRIO.TrovisGSM_TV4
{
  /// <summary>
  /// Interaction logic for CUploadFileWindow.xaml
  /// </summary>
  public partial class CUploadFileWindow : Window
  {
    //
    // construction / destruction
    //
    public CUploadFileWindow(IEasyCommunicationAdapter a_communication,
                              IApplicationInfo a_applicationInfo)
    {
      // initialize components
      InitializeComponent();

      // application icon
      Icon = Application.Current.MainWindow.Icon;

      // translate application shell
      CStaticLanguage.rm.translateControl(this);

      // construct data context
      DataContext = this;

      // set member
      m_applicationInfo = a_applicationInfo;

      // update GUI
      isProgressVisible = false;
      // Stays false until the browse handler succeeds in reading the chosen path's attributes.
      isFileNameValid = false;

      // communication adapter
      m_communication = a_communication;

      // control flags
      m_bClosing = false;
      m_bCommandInQueue = false;
    }

    /// <summary>
    /// The handlers are attached here and detached in Window_Closing. The adapter also gets this
    /// window as its invoke object, which is cleared again on close.
    /// </summary>
    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
      // passing WPF invoke object to interface
      m_communication.invokeObject = (CWPFInvokeWrapper)this;

      // connect event handler to communication adapter
      m_communication.readAsyncResultEvent += new ReadResultEventHandler(m_communication_readAsyncResultEvent);
      m_communication.errorResultEvent += new ErrorEventHandler(m_communication_errorResultEvent);
      m_communication.writeAsyncResultEvent += new WriteResultEventHandler(m_communication_writeAsyncResultEvent);
    }

    /// <summary>
    /// Each write completion sends the next command. After the header write m_nCommand is 0, so
    /// packet 0 goes next.
    /// </summary>
    private void m_communication_writeAsyncResultEvent(object a_Sender, IWriteItemEventArg a_EventArgs)
    {
      // reset control flag
      m_bCommandInQueue = false;

      // closing window?
      if (m_bClosing)
      {
        Close();
        return;
      }

      // next command and update progress bar
      progressState = 5 + (int)(m_nCommand * 90.0 / CCOMMAND_PACKETS);
      if (m_nCommand < CCOMMAND_PACKETS)
      {
        StringBuilder sbHex = new StringBuilder(2 * CCOMMAND_PAYLOAD + 32);
        for (int i = 0; i < CCOMMAND_PAYLOAD; i++)
        {
          // Packet n covers bytes n*64 to n*64+63, and packet 127 ends exactly at byte 8191.
          byte b = m_byteArray[m_nCommand * CCOMMAND_PAYLOAD + i];
          // The high nibble is written first, so each byte becomes two uppercase hex characters
          // and each packet carries 128 of them.
          sbHex.Append(HEX_TABLE[b >> 4]);
          sbHex.Append(HEX_TABLE[b & 0x0f]);
        }
        // The packet number is sent as two digits that wrap at 100, so packet 105 is sent as
        // "SSPMSG=05," followed by its hex.
        int nPacket = m_nCommand % 100;
        string writeString = SSP_COMMAND + nPacket.ToString("00") + "," + sbHex.ToString();
        // The counter is incremented before the write so that the next completion event picks the
        // following packet.
        ++m_nCommand;
        m_sb.AppendLine(writeString);
        m_bCommandInQueue = true;
        m_communication.writeAsync(writeString, "");
      }

      // all commands sent, read result and update progress bar (done in success event handler m_communication_readAsyncResultEvent)
      else
      {
        // This branch is reached after packet 127 has completed and m_nCommand equals 128.
        m_sb.AppendLine(SSP_COMMAND_RESULT);
        m_bCommandInQueue = true;
        m_communication.readAsync(SSP_COMMAND_RESULT);
      }
    }

    /// <summary>
    /// On any error the log so far is saved and the message shows m_nCommand, which is the number
    /// of packets already issued (0 if the header failed).
    /// </summary>
    private void m_communication_errorResultEvent(object a_Sender, IErrorEventArg a_EventArgs)
    {
      // reset control flag
      m_bCommandInQueue = false;

      // closing window?
      if (m_bClosing)
      {
        Close();
        return;
      }

      // file name without ending
      int nSeparator = fileName.LastIndexOf('.');
      string baseFileName = fileName.Remove(nSeparator);
      using (StreamWriter textWriter = new StreamWriter(baseFileName + _ASCII + ".txt"))
      {
        textWriter.Write(m_sb.ToString());
      }

      // show error message
      ((IMessageBoxProvider)m_applicationInfo.getAdditionalValue("MessageBoxProvider")).Show("CMain::uploadFile(), " + m_nCommand.ToString(), m_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Error, ProviderMessageBoxDefaultButton.Button1);
    }

    /// <summary>
    /// The read result itself is not examined. Its completion only finishes the progress display
    /// and writes the log.
    /// </summary>
    private void m_communication_readAsyncResultEvent(object sender, IReadItemEventArg a_ReadEventArgs)
    {
      // reset control flag
      m_bCommandInQueue = false;

      // closing window?
      if (m_bClosing)
      {
        Close();
        return;
      }

      // finish up
      progressState = 100;
      isProgressVisible = false;

      // file name without ending
      int nSeparator = fileName.LastIndexOf('.');
      string baseFileName = fileName.Remove(nSeparator);
      using (StreamWriter textWriter = new StreamWriter(baseFileName + _ASCII + ".txt"))
      {
        textWriter.Write(m_sb.ToString());
      }
    }

    /// <summary>
    /// If a command is pending, the close is cancelled. That command's handler sees m_bClosing and
    /// calls Close again, which then passes through here with nothing pending.
    /// </summary>
    private void Window_Closing(object sender, CancelEventArgs e)
    {
      // set flag for async called functions
      m_bClosing = true;
      if (m_bCommandInQueue)
      {
        // delete at end of command sequence
        e.Cancel = true;
        return;
      }

      // disconnect event handler from communication adapter
      m_communication.readAsyncResultEvent -= new ReadResultEventHandler(m_communication_readAsyncResultEvent);
      m_communication.errorResultEvent -= new ErrorEventHandler(m_communication_errorResultEvent);
      m_communication.writeAsyncResultEvent -= new WriteResultEventHandler(m_communication_writeAsyncResultEvent);
      m_communication.invokeObject = null;

      // dispose communication adapter
      m_communication.Dispose();
    }

    private void m_ctrlUploadFileBrowseButton_Click(object sender, RoutedEventArgs e)
    {
      OpenFileDialog dlg = new OpenFileDialog();
      dlg.DefaultExt = _DAT;
      // The default file name and the filter come from the language resources by key.
      dlg.FileName = CStaticLanguage.rm.getString(_strTableFile);
      dlg.Filter = CStaticLanguage.rm.getString(_strTableFilters);

      // show open file dialog box
      bool? result = dlg.ShowDialog();

      // process open file dialog box results
      if (result == true)
      {
        fileName = dlg.FileName;
        // check file destination
        try
        {
          // GetAttributes throws for a missing or inaccessible path, and that is the only check
          // made here.
          FileAttributes attr = File.GetAttributes(fileName);
          isFileNameValid = true;
        }
        catch (Exception)
        {
          isFileNameValid = false;
        }
      }
    }

    private void m_ctrlUploadFileStartButton_Click(object sender, RoutedEventArgs e)
    {
      // read symbol table file
      using (FileStream fileStream = File.OpenRead(fileName))
      {
        // A file shorter than 8192 bytes leaves the rest of the buffer with its earlier contents
        // (zeros on first use). A longer file is cut at 8192 bytes.
        fileStream.Read(m_byteArray, 0, m_byteArray.Length);
      }

      // update progress bar
      progressState = 0;
      isProgressVisible = true;

      // upload command string
      m_nCommand = 0;
      // The header announces the 8192-byte size. Its write completion then starts packet 0, since
      // m_nCommand was just reset.
      m_sb.AppendLine(SSP_COMMAND_LOAD_SYMTAB + ",8192,0");
      m_bCommandInQueue = true;
      m_communication.writeAsync(SSP_COMMAND_LOAD_SYMTAB + ",8192,0", "");
    }

    //
    // members
    //
    public string fileName
    {
      // Holds the chosen path. Before any choice it holds the default text from the property
      // metadata.
      get { return (string)GetValue(fileNameProperty); }
      set { SetValue(fileNameProperty, value); }
    }
    // dependency property
    public static DependencyProperty fileNameProperty = DependencyProperty.Register("fileName", typeof(string), typeof(CUploadFileWindow), new FrameworkPropertyMetadata(
      @"Zieldatei suchen..."));

    public int progressState
    {
      get { return (int)GetValue(progressStateProperty); }
      set { SetValue(progressStateProperty, value); }
    }
    // dependency property
    public static DependencyProperty progressStateProperty = DependencyProperty.Register("progressState", typeof(int), typeof(CUploadFileWindow), new FrameworkPropertyMetadata(
      0));

    public bool isProgressVisible
    {
      get { return (bool)GetValue(isProgressVisibleProperty); }
      set { SetValue(isProgressVisibleProperty, value); }
    }
    // dependency property
    public static DependencyProperty isProgressVisibleProperty = DependencyProperty.Register("isProgressVisible", typeof(bool), typeof(CUploadFileWindow), new FrameworkPropertyMetadata(
      (PropertyChangedCallback)null));

    public bool isFileNameValid
    {
      get { return (bool)GetValue(isFileNameValidProperty); }
      set { SetValue(isFileNameValidProperty, value); }
    }
    // dependency property
    public static DependencyProperty isFileNameValidProperty = DependencyProperty.Register("isFileNameValid", typeof(bool), typeof(CUploadFileWindow), new FrameworkPropertyMetadata(
      (PropertyChangedCallback)null));

    // symbol table (8k)
    private byte[] m_byteArray = new byte[8192];

    // communication
    private IApplicationInfo m_applicationInfo;
    private IEasyCommunicationAdapter m_communication;
    // control flags
    private bool m_bClosing;
    /// <summary>
    /// Set true just before each async call and cleared at the start of every completion and error
    /// handler.
    /// </summary>
    private bool m_bCommandInQueue;
    // command states
    private int m_nCommand;

    // protocoll
    private StringBuilder m_sb = new StringBuilder();

    // SSP strings
    private const string SSP_COMMAND = "SSPMSG=";
    private const string SSP_COMMAND_LOAD_SYMTAB = @"SSPMSG=LOAD_SYMTAB";
    private const string SSP_COMMAND_RESULT = @"SSPMSG=RESULT";

    // packets
    private const int CCOMMAND_PACKETS = 128;
    /// <summary>
    /// 128 packets × 64 bytes = 8192, matching both the buffer and the size in the header.
    /// </summary>
    private const int CCOMMAND_PAYLOAD = 64;

    // hack for language file translation
    private const string _ASCII = "_ASCII";
    private const string _DAT = ".dat";
    private const string _strTableFile = "strTableFile";
    private const string _strTableFilters = "strTableFilters";
    /// <summary>
    /// Maps a nibble 0–15 to its uppercase hex digit.
    /// </summary>
    private static readonly char[] HEX_TABLE = new char[16] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };
  }
}
