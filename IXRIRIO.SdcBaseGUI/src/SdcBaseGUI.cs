/*
 * Abstract base from which device-specific GUIs supply dialogs for choosing a communication server
 * and a device connection. showServerDialog reads the last server address, port and connection
 * method from the current user's registry, optionally shows the server dialog and saves the
 * result. It then replaces the remote client connection and calls the derived class's
 * setupConnection. The connection is either an in-process wrapper or a TCP client; for a local
 * server, the TCP path may first start a server process and wait on a named mutex. The connection
 * dialogs, parameter accessors and Dispose all use that one connection field, which stays null
 * until a server dialog has completed.
 */
using System;
using System.Collections.Generic;
using System.Windows;

using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CommonWPFControls;
using Microsoft.Win32;
using System.Threading;
using System.IO;
using System.Diagnostics;

using IXRIRIO.CoreSCS;
using IXRIRIO.SbcSCSClient;

using IXRIRIO.BaseResourceManager;

namespace IXRIRIO.SdcBaseGUI
{
    /// <summary>
    /// .Net WPF implementation of ISdcBaseGUI
    /// </summary>
    public abstract class CSdcBaseGUI : ISdcBaseGUI, IDisposable
    {
        /// <summary>
        /// When true and the stored method is 0, showServerDialog builds an in-process wrapper
        /// instead of a TCP client.
        /// </summary>
        protected bool useInProcessLocalServer { get; set; }

        /// <summary>
        /// Null before the first successful server dialog and after Dispose; the parameter
        /// accessors check for null and a connected server before using it.
        /// </summary>
        private IRemoteClientConnection m_remoteClientConnection;
        /// <summary>
        /// Upper bound, 15 seconds, on waiting for a freshly started server process.
        /// </summary>
        private TimeSpan SERVER_START_TIME = new TimeSpan(0, 0, 15);

        private CWPFLanguageResourceManager m_rm;


        /// <summary>
        /// Runs once, before any instance or static member is used, and sets the provider on
        /// CCoreSCS.
        /// </summary>
        static CSdcBaseGUI()
        {
            CCoreSCS.provider = new CWindowsCoreSCSProvider();
        }


        public CSdcBaseGUI()
        {
            // Loads the dialog texts from the named language file.
            m_rm = new CWPFLanguageResourceManager("SdcBaseGUILanguages.xml");
        }

        abstract public void showConnectionDialog();

        abstract public void showOtherDeviceDialog(int a_nIndex);

        abstract public bool hasConnectionDialog { get; }

        abstract public String connectionDialogName { get; }

        abstract public bool hasAddressingDialog { get; }

        abstract public string[] otherDialogNames { get; }

        abstract public string getParameterErrorEnumText(RWParameterErrorEnum a_error);

        abstract protected void setupConnection();


        /// <summary>
        /// Event, welches das Passwort anfordert.
        /// </summary>
        /// <param name="a_sender"></param>
        /// <param name="a_args"></param>
        private void m_remoteClientConnection_requestPasswordEvent(object a_sender, CPasswordRequestEventArgs a_args)
        {
            // Password request from the TCP client: a confirmed dialog returns its password, and
            // any other result returns null.
            CPasswordDlg dlg = new CPasswordDlg();
            Boolean? ret = dlg.ShowDialog();
            if (ret == true)
            {
                a_args.password = dlg.password;
            }
            else
            {              
                a_args.password = null;
            }
        }



        #region --- ISdcBaseGUI ---

        public IRemoteClientConnection remoteClientConnection
        {
            get
            {
                return m_remoteClientConnection;
            }
        }


        /// <summary>
        /// OPEN FORM: ServerForm ("Server", "ServerIP", "ServerPort")
        /// </summary>
        public void showServerDialog(bool a_bShowAlways)
        {
            showServerDialog(a_bShowAlways, "");
        }

        /// <summary>
        /// OPEN FORM: ServerForm ("Server", "ServerIP", "ServerPort")
        /// </summary>
        public void showServerDialog(bool a_bShowAlways, String a_strLocalStartReg)
        {
            // Default-Werte
            String strServerIP = loadStringParam("SdcBaseGUI", "ServerAddr", "127.0.0.1");
            // The defaults apply only while nothing is stored under the current user.
            int nServerPort = loadIntParam("SdcBaseGUI", "ServerPort", 56000);
            // Method 0 means a local server; any other value connects to the stored address and
            // port.
            CServerDlg.TConnectionMethod radio =
                (CServerDlg.TConnectionMethod)loadIntParam("SdcBaseGUI", "ServerCombo", 0);

            bool bOK = true;

            // Server-Formular anzeigen
            if (a_bShowAlways || radio != 0)
            {
                // The dialog is skipped only when a_bShowAlways is false and the stored method is
                // 0; the stored values are then used unchanged.
                CServerDlg serverDlg = new CServerDlg(m_rm);

                serverDlg.Owner = Application.Current.MainWindow;

                // bisherige Werte 
                serverDlg.serverAddress = strServerIP;
                serverDlg.serverPort = nServerPort;
                serverDlg.connectionMethod = radio;

                // Cancelling leaves bOK false, so nothing is saved and the existing connection is
                // kept.
                bOK = serverDlg.ShowDialog() == true;

                // Neue Werte einlesen
                if (bOK)
                {
                    strServerIP = serverDlg.serverAddress;
                    nServerPort = serverDlg.serverPort;
                    radio = serverDlg.connectionMethod;
                }
            }
            // This step also runs when the dialog was skipped: values are saved again and the
            // connection is rebuilt.
            if (bOK)
            {
                // Geänderte Werte speichern
                saveStringParam("SdcBaseGUI", "ServerAddr", strServerIP);
                saveIntParam("SdcBaseGUI", "ServerPort", nServerPort);
                saveIntParam("SdcBaseGUI", "ServerCombo", (int)radio);

                // An existing connection is disconnected from its server and dropped before the
                // new one is created.
                if (m_remoteClientConnection != null)
                {
                    if (m_remoteClientConnection.isServerConnected)
                    {
                        m_remoteClientConnection.disconnectFromServer();
                    }
                    m_remoteClientConnection = null;
                }

                // In-process mode skips the TCP client, the password handler and the server start.
                if (radio == 0 && this.useInProcessLocalServer == true)
                {
                    m_remoteClientConnection =
                        new CDirectConnectionWrapper(2);
                    m_remoteClientConnection.connectToServer(null);
                }

                else
                {

                    connectToExternalServer(a_strLocalStartReg, strServerIP, nServerPort, radio);
                }

                // The new connection receives the current language before the derived class
                // configures it.
                m_remoteClientConnection.language = m_rm.getLanguage();

                // Hook in which the derived class configures the fresh connection.
                setupConnection();


            }

        }

        private void connectToExternalServer(String a_strLocalStartReg,
            String a_strAddress, int a_nServerPort, CServerDlg.TConnectionMethod a_radio)
        {
            m_remoteClientConnection = new CTCPClientConnection();
            m_remoteClientConnection.requestPasswordEvent += new RequestPasswordDelegate(m_remoteClientConnection_requestPasswordEvent);

            // Port für Standard Server
            int nServerPort = 56000;

            if (a_radio == 0)
            {
                // Serveradresse auslesen
                if (!String.IsNullOrEmpty(a_strLocalStartReg))
                {
                    // The key under the local machine hive gives the server executable and its
                    // port; without the key, no server is started and port 56000 is used.
                    RegistryKey regIP = Registry.LocalMachine.OpenSubKey(a_strLocalStartReg);
                    if (regIP != null)
                    {
                        nServerPort = (int)regIP.GetValue("SCS2Port");
                        String strServer = regIP.GetValue("SCS2Path").ToString();

                        Mutex mustart;

                        bool bCreatedNew;
                        // The mutex name is built per port. A server is started only when this
                        // call creates the mutex; if it already exists, the code goes straight to
                        // connecting.
                        mustart = new Mutex(false, "SCS2_BA35E009-84E1-4992-B3F6-DE52838DD93D_Port:" + nServerPort.ToString(), out bCreatedNew);
                        if (bCreatedNew == true)
                        {
                            try
                            {
                                Process serverProc = new Process();
                                // The server receives the port on its command line and runs in the
                                // directory of its executable.
                                serverProc.StartInfo = new ProcessStartInfo(strServer, "/onlyLocal /selfterminate /port:" + nServerPort.ToString());
                                serverProc.StartInfo.WorkingDirectory = Path.GetDirectoryName(strServer);
                                serverProc.Start();
                            }
                            catch (Exception)
                            {
                                // On a failed start, the mutex is closed and a localized error
                                // replaces the original exception.
                                mustart.Close();
                                throw new Exception(m_rm.getString("strServerStartError"));
                            }

                            // Polls every 100 ms for up to SERVER_START_TIME. WaitOne(0) succeeds
                            // while the mutex is free and is then released again, so the loop ends
                            // as soon as another holder owns the mutex or 15 seconds have passed.
                            DateTime startTime = DateTime.Now;
                            while (DateTime.Now < startTime + SERVER_START_TIME)
                            {
                                if (mustart.WaitOne(0) == false) break;
                                mustart.ReleaseMutex();
                                Thread.Sleep(100);
                            }
                        }
                        // The mutex handle is closed on every path through the key branch, whether
                        // a server was started or not.
                        mustart.Close();
                    }
                }

                // The arguments are address, port and 0, in that order.
                m_remoteClientConnection.connectToServer(new object[] { "127.0.0.1", nServerPort, 0 });
            }
            else
            {

                m_remoteClientConnection.connectToServer(new object[] { a_strAddress, a_nServerPort, 0 });
            }
        }




        /// <summary>
        /// Dialogname für Server ("Server")
        /// </summary>
        public String serverDialogName
        {
            get
            {
                // Localized title of the server dialog.
                return m_rm.getString("CServerForm");
            }
        }


        /// <summary>
        /// Dialogname für Addressbearbeitung ("AddrDlgTitle")
        /// </summary>
        virtual public String addressingDialogName
        {
            get
            {
                // The base class has no addressing support; derived classes that offer it override
                // this.
                throw new NotSupportedException();
            }
        }


        /// <summary>
        /// Eine Dialog zur Adressänderung anzeigen. Bzw. von der Gerätekommunikation
        /// aufrufen lassen ("AddrDlgTitle",CAddressingDlg)
        /// </summary>
        /// <param name="a_strCurrentAddress">Aktuelle Adresse</param>
        /// <returns>Neue gewählte Adresse</returns>
        virtual public String showAddressingDialog(String a_strCurrentAddress)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Aktuelle Sprache setzen oder abfragen (de,en,...)
        /// </summary>
        virtual public String language
        {
            get
            {
                return m_rm.getLanguage();
            }
            set
            {
                // A language change also reaches an existing connection.
                m_rm.setLanguage(value);
                if (m_remoteClientConnection != null)
                {
                    m_remoteClientConnection.language = value;
                }
            }
        }

        /// <summary>
        /// Anzeige des COM-Port Dialog. Wenn a_bDetectAvailable false ist, ist .Detect nicht sichtbar, ansonsten schon.
        /// a_nBaudRateIndex bestimmt den anfangs zu selektierenden Baudrate Eintrag
        /// </summary>
        protected String showCOMConnectionDialog(String[] a_strConnections, String[] a_strConnectionsDisplayName, int a_nShowCount,
            bool a_bDetectAvailable, String[] a_strBaudRates, int a_nBaudRateIndex, CIPSettings a_ipSettings = null)
        {
            // Returns the chosen baud rate text when the dialog ends with true, otherwise null.
            // The connection string itself is written into the shared connection by the dialog's
            // OK handler.
            CCOMConnectionDlg dlg = new CCOMConnectionDlg(m_remoteClientConnection, m_rm,
                a_strConnections, a_strConnectionsDisplayName, a_nShowCount,
                a_bDetectAvailable, a_strBaudRates, a_nBaudRateIndex, a_ipSettings);

            dlg.Owner = Application.Current.MainWindow;
            bool? ret = dlg.ShowDialog();
            if (ret == true)
            {
                return dlg.baudRate;
            }
            return null;
        }

        /// <summary>
        /// Anzeige des COM und IP Port Dialog. Wenn a_bDetectAvailable false ist, ist .Detect nicht sichtbar, ansonsten schon.
        /// </summary>
        protected String showConnectionDialog
            (
            bool a_bDetectAvailable,
            String[] a_strBaudRates = null, int a_nBaudRateIndex = 0,
            CIPSettings a_ipSettings = null
            )
        {
            // Variant without a connection list: the dialog asks the connection for its possible
            // connections in the background.
            CCOMConnectionDlg dlg = new CCOMConnectionDlg(m_remoteClientConnection, m_rm,
                a_bDetectAvailable, a_strBaudRates, a_nBaudRateIndex, a_ipSettings);
            dlg.Owner = Application.Current.MainWindow;
            bool? ret = dlg.ShowDialog();
            if(ret == true)
            {
                return dlg.baudRate;
            }
            return null;
        }

        /// <summary>
        /// Fehlertext für einen fehlgeschlagenen Kommunikationszugriff.
        /// Sie wird zuerst in der Geräteklasse angefordert und wenn diese leer ist,
        /// muss die Fehlermeldung für den jeweiligen Fehler generiert werden
        /// (Wird von der Geräteschnittstelle aufgerufen)
        /// </summary>
        /// <param name="a_readWriteParameter">Der fehlgeschlagene Kommunikationsvorgang</param>
        /// <returns>Fehlertext für den fehlgeschlagenen Kommunikationsvorgang</returns>
        public virtual String getParameterErrorText(CReadWriteParameter a_readWriteParameter)
        {
            // OTHER_ERROR carries its own text; the derived class turns every other code into
            // text.
            if (a_readWriteParameter.error.errorEnum == RWParameterErrorEnum.OTHER_ERROR)
            {
                return a_readWriteParameter.error.errorText;
            }
            return getParameterErrorEnumText(a_readWriteParameter.error.errorEnum);
        }

        /// <summary>
        /// Setzt Kommunikationsparameter anhand einer sortierten Liste
        /// </summary>
        /// <param name="a_communicationParameters">SortedList die alle setzbaren Parameter enthält</param>
        public virtual void setCommunicationParameters(SortedList<String, String> a_communicationParameters)
        {
            // Without a connected server, the call is ignored.
            if (m_remoteClientConnection != null)
            {
                if (m_remoteClientConnection.isServerConnected == true)
                {
                    m_remoteClientConnection.setCommunicationParameters(a_communicationParameters);
                }
            }

        }

        /// <summary>
        /// Fragt einen Kommunikationsparameter anhand eines Namens ab
        /// </summary>
        /// <param name="a_strParameterName">Der Name des Parameters der abgefragt werden soll</param>
        /// <returns>
        /// Wert des Parameters als String. 
        /// Leerstring falls keine Serververbindung besteht.
        /// </returns>
        public virtual String getCommunicationParameter(String a_strParameterName)
        {
            if (m_remoteClientConnection != null)
            {
                if (m_remoteClientConnection.isServerConnected == true)
                {
                    return m_remoteClientConnection.getCommunicationParameter(a_strParameterName);
                }
            }
            return String.Empty;
        }



        /// <summary>
        /// Gibt die Namen der Kommunikationsparameter als KeyList zurück
        /// </summary>
        /// <returns>
        /// KeyList die die Namen der Kommunikationsparameter beinhaltet
        /// </returns>
        public virtual IList<String> getCommunicationParameterNames()
        {
            if (m_remoteClientConnection != null)
            {
                if (m_remoteClientConnection.isServerConnected == true)
                {
                    return m_remoteClientConnection.getCommunicationParameterNames();
                }
            }
            // Returns an empty array rather than null when no server is connected.
            return new String[0];
        }

        #endregion




        #region --- protected helper functions for derived classes ---

        /// <summary>
        /// Wert null(0) bedeutet false, jeder andere Wert bedeutet true
        /// </summary>
        /// <param name="a_strName"></param>
        /// <param name="a_strKeyName"></param>
        /// <param name="a_bDefault"></param>
        /// <returns></returns>
        protected bool loadBoolParam(string a_strName, string a_strKeyName, bool a_bDefault)
        {
            // CreateSubKey opens the per-name key under the current user and creates it if absent,
            // so even a read leaves the key behind. The finally block closes it on every path.
            RegistryKey key = Registry.CurrentUser.CreateSubKey("SOFTWARE\\IXRIRIO AG\\" + a_strName);
            try
            {
                if (key.GetValue(a_strKeyName) == null)
                {
                    return a_bDefault;
                }
                // The value must be a registry integer; any nonzero value reads as true, for
                // example 2.
                return ((int)key.GetValue(a_strKeyName)) != 0;
            }
            finally
            {
                key.Close();
            }
        }

        protected string loadStringParam(string a_strName, string a_strKeyName, string a_strDefault)
        {
            RegistryKey key = Registry.CurrentUser.CreateSubKey("SOFTWARE\\IXRIRIO AG\\" + a_strName);
            try
            {
                if (key.GetValue(a_strKeyName) == null)
                {
                    return a_strDefault;
                }
                // A stored value of another type makes this cast throw.
                return (string)key.GetValue(a_strKeyName);
            }
            finally
            {
                key.Close();
            }
        }

        protected string[] loadMultiStringParam(string a_strName, string a_strKeyName)
        {
            RegistryKey key = Registry.CurrentUser.CreateSubKey("SOFTWARE\\IXRIRIO AG\\" + a_strName);
            try
            {
                if (key.GetValue(a_strKeyName) == null)
                {
                    return new string[0];
                }
                // A missing value gives an empty array; a multi-string value comes back as
                // string[].
                return (string[])key.GetValue(a_strKeyName);
            }
            finally
            {
                key.Close();
            }
        }

        protected int loadIntParam(string a_strName, string a_strKeyName, int a_nDefault)
        {
            RegistryKey key = Registry.CurrentUser.CreateSubKey("SOFTWARE\\IXRIRIO AG\\" + a_strName);
            try
            {
                if (key.GetValue(a_strKeyName) == null)
                {
                    return a_nDefault;
                }
                // Works with values written by saveIntParam, which stores an int as a registry
                // integer.
                return (int)key.GetValue(a_strKeyName);
            }
            finally
            {
                key.Close();
            }
        }

        protected void saveBoolParam(string a_strName, string a_strKeyName, bool a_bValue)
        {
            RegistryKey key = Registry.CurrentUser.CreateSubKey("SOFTWARE\\IXRIRIO AG\\" + a_strName);
            try
            {
                // true is stored as 1 and false as 0, which loadBoolParam reads back through its
                // nonzero test.
                int nValue = 0;
                if (a_bValue)
                {
                    nValue = 1;
                }
                key.SetValue(a_strKeyName, nValue);
            }
            finally
            {
                key.Close();
            }
        }

        protected void saveStringParam(string a_strName, string a_strKeyName, string a_strValue)
        {
            RegistryKey key = Registry.CurrentUser.CreateSubKey("SOFTWARE\\IXRIRIO AG\\" + a_strName);
            try
            {
                // Overwrites any earlier value under the same name.
                key.SetValue(a_strKeyName, a_strValue);
            }
            finally
            {
                key.Close();
            }

        }

        protected void saveIntParam(string a_strName, string a_strKeyName, int a_nValue)
        {
            RegistryKey key = Registry.CurrentUser.CreateSubKey("SOFTWARE\\IXRIRIO AG\\" + a_strName);
            try
            {
                key.SetValue(a_strKeyName, a_nValue);
            }
            finally
            {
                key.Close();
            }
        }

        #endregion





        #region --- IDisposable ---
        /// <summary>
        /// Disconnects a connected server, disposes the connection if it implements IDisposable and
        /// clears the field, so a second call does nothing.
        /// </summary>
        public void Dispose()
        {
            if (m_remoteClientConnection != null)
            {
                if (m_remoteClientConnection.isServerConnected)
                {
                    m_remoteClientConnection.disconnectFromServer();
                }
                if (m_remoteClientConnection is IDisposable)
                {
                    ((IDisposable)m_remoteClientConnection).Dispose();
                }
                m_remoteClientConnection = null;
            }
        }
        #endregion ---- IDisposable ----


    }



    /// <summary>
    /// IP options for the connection dialog: ipHeader prefixes IP connection strings, name labels
    /// the IP radio button, and defaultPort sets the port slider's starting value.
    /// </summary>
    public class CIPSettings
    {
        public String ipHeader { get; set; }
        public String name { get; set; }
        public int defaultPort { get; set; }
    }
}
