/*
 * SSP device GUI built on CSdcBaseGUI. It supplies translated dialog names and error texts, and
 * sets up the connection from saved settings. It keeps the addressing settings found in the
 * communication parameters and opens the addressing wizard with them. These settings stay at their
 * defaults (null, null, 4) until setCommunicationParameters supplies them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CommonWPFControls;

namespace IXRIRIO.SdcSSP5GUI
{
  public class CSdcSSP5GUI : SdcBaseGUI.CSdcBaseGUI
  {
    #region Properties

    /// <summary>
    /// Static, so one resource manager serves every instance and all wizard pages; the language
    /// setter switches it.
    /// </summary>
    public static CWPFLanguageResourceManager rm { get; } = new CWPFLanguageResourceManager("SdcSSP5GUILanguages.xml");

    private string m_strAddressingDataParameter;
    private string m_strAddressingWriteData;
    /// <summary>
    /// Default cycle time in seconds, used by the number page's timer to decide when to send again.
    /// </summary>
    private int m_nAddressingDataCycleTime = 4;

    #endregion
    #region Constructors

    public CSdcSSP5GUI()
    {
      base.useInProcessLocalServer = true;
    }

    #endregion

    #region Functions

    public override void showConnectionDialog()
    {
      if (remoteClientConnection == null)
      {
        throw new InvalidOperationException("It is not allowed to call the connectionDialog when there is no connection.");
      }
      // The connection string is saved under the same section and key that setupConnection loads,
      // so the choice survives a restart.
      base.showConnectionDialog(true, null, 0, null);
      saveStringParam("SdcSSP5GUI", "Connection", remoteClientConnection.connection);
    }

    public override string language
    {
      get
      {
        return base.language;
      }
      set
      {
        base.language = value;
        // Because rm is static, switching the language here affects all later lookups of every
        // instance.
        rm.setLanguage(value);
      }
    }

    public override void showOtherDeviceDialog(int a_nIndex)
    {
    }

    public override bool hasConnectionDialog
    {
      get { return true; }
    }

    public override string connectionDialogName
    {
      get { return rm.getString("CCOMConnectionForm"); }
    }

    public override string addressingDialogName
    {
      get { return rm.getString("strSSPAdressing"); }
    }

    public override string[] otherDialogNames
    {
      get { return new string[] { }; }
    }

    public override bool hasAddressingDialog
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// Returns the wizard's serial number only when it finished; for example, current "123" with
    /// cancel returns "123", and choosing one-and-only then finishing returns "".
    /// </summary>
    public override string showAddressingDialog(string a_strCurrentAddress)
    {
      if (remoteClientConnection == null)
      {
        throw new InvalidOperationException("It is not allowed to call the connectionDialog when there is no connection.");
      }
      CAddressingWizardDlg am = new CAddressingWizardDlg(a_strCurrentAddress, remoteClientConnection, m_strAddressingDataParameter, m_strAddressingWriteData, m_nAddressingDataCycleTime);
      if (am.ShowDialog() == true)
      {
        return am.serialNr;
      }
      else
      {
        return a_strCurrentAddress;
      }
    }

    /// <summary>
    /// NO_ERROR and any value not listed give "", so callers can treat an empty text as nothing to
    /// show.
    /// </summary>
    public override string getParameterErrorEnumText(RWParameterErrorEnum a_error)
    {
      switch (a_error)
      {
        case RWParameterErrorEnum.NO_ERROR:
          {
            return "";
          }
        case RWParameterErrorEnum.BUSY:
          {
            return rm.getString("strBusy");
          }
        case RWParameterErrorEnum.NOT_CONNECTED:
          {
            return rm.getString("strNotConnected");
          }
        case RWParameterErrorEnum.OTHER_ERROR:
          {
            return "An other error occured!";
          }
        case RWParameterErrorEnum.TIMEOUT:
          {
            // The timeout text depends on whether the connection string contains "usb" in any
            // case; for example "COM1" yields the COM text.
            if (remoteClientConnection.connection.ToLowerInvariant().Contains("usb"))
            {
              return rm.getString("strUSBTimeout");
            }
            else
            {
              return rm.getString("strCOMTimeout");
            }
          }
        case RWParameterErrorEnum.WRITE_PROTECTED:
          {
            return rm.getString("strWriteProtected");
          }
        default:
          {
            return "";
          }
      }
    }

    protected override void setupConnection()
    {
      // setup connection parameters
      remoteClientConnection.setScmTypeName("SSP");
      // Uses "COM1" when no connection has been saved yet.
      remoteClientConnection.connection = loadStringParam("SdcSSP5GUI", "Connection", "COM1");

      // define more communication dll search path for local dlls
      string[] pathes = loadMultiStringParam("SdcSSP5GUI", "DatabasePathes");
      // Joins the configured paths with ';' and appends the assembly directory; for example
      // ["A","B"] gives "A;B;dir", and none gives just "dir".
      string strPath = "";
      foreach (string p in pathes)
      {
        if (strPath != "")
          strPath += ";";
        strPath += p;
      }
      if (strPath != "")
        strPath += ";";
      strPath += Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
      const string PATH1 = "View4\\bin\\Debug";
      // If a build folder marker appears after position 0, the path is cut at the marker and a
      // fixed subfolder is appended; for example "root\View4\bin\Debug" becomes "root\" plus that
      // folder. Any configured paths before the marker are kept.
      int nPos1 = strPath.IndexOf(PATH1);
      if (nPos1 > 0)
      {
        strPath = strPath.Substring(0, nPos1);
        strPath = Path.Combine(strPath, "TrovisViewModules");
      }
      const string PATH2 = "View4\\bin\\Release";
      int nPos2 = strPath.IndexOf(PATH2);
      if (nPos2 > 0)
      {
        strPath = strPath.Substring(0, nPos2);
        strPath = Path.Combine(strPath, "TrovisViewModules");
      }

      SortedList<string, string> sl = new SortedList<string, string>();
      sl.Add("additionalCommDBSearchPath", strPath);
      remoteClientConnection.setCommunicationParameters(sl);
    }

    public override void setCommunicationParameters(SortedList<string, string> a_communicationParameters)
    {
      foreach (KeyValuePair<string, string> kvp in a_communicationParameters)
      {
        // Keys match after trimming and ignoring case, so two keys differing only in case or
        // spaces both match and the later one in sorted order wins. The parameter id loses
        // surrounding quotes, write data is kept as given, and Int32.Parse throws on a non-numeric
        // cycle time.
        if (kvp.Key.Trim().ToLowerInvariant() == "addressingdataparameter")
        {
          m_strAddressingDataParameter = kvp.Value.Trim(new char[] { '"' });
        }

        if (kvp.Key.Trim().ToLowerInvariant() == "addressingwritedata")
        {
          m_strAddressingWriteData = kvp.Value;
        }

        if (kvp.Key.Trim().ToLowerInvariant() == "addressingdatacycletime")
        {
          m_nAddressingDataCycleTime = Int32.Parse(kvp.Value);
        }
      }

      // Every parameter, including the three read here, is passed on to the base class.
      base.setCommunicationParameters(a_communicationParameters);
    }

    #endregion
  }
}
