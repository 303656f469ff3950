/*
 * Adapts the shared device GUI base to HART communication. It switches to the in-process local
 * server and keeps one static language resource manager, which the addressing dialog also uses. It
 * also supplies the connection, addressing and error-text parts the base class asks for.
 * setupConnection loads the saved connection, with COM1 as the default, and builds the search path
 * for communication databases. showConnectionDialog saves the chosen connection under the same
 * key, and both dialogs require an existing remote connection.
 */
using System;
using System.IO;
using System.Reflection;

using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.SdcBaseGUI;
using IXRIRIO.TurboDataSet;
using IXRIRIO.BaseResourceManager;
using System.Linq;

namespace IXRIRIO.SdcHARTGUI
{
    public class CSdcHARTGUI : CSdcBaseGUI
    {
        /// <summary>
        /// Static, so every instance and the addressing dialog share one language state, which the
        /// language setter keeps in step.
        /// </summary>
        private static CWPFLanguageResourceManager m_rm = new CWPFLanguageResourceManager("SdcHARTGUILanguages.xml");

        public CSdcHARTGUI()
        {
            useInProcessLocalServer = true;
        }
        
        public static CWPFLanguageResourceManager rm
        {
            get
            {
                return m_rm;
            }
        }

        /// <summary>
        /// Offers the connections the remote side reports, plus a HART-IP network option on default
        /// port 5094. It then saves the current connection string, so setupConnection restores it
        /// next time.
        /// </summary>
        public override void showConnectionDialog()
        {
            if (remoteClientConnection == null)
                throw new InvalidOperationException("It is not allowed to call the connectionDialog when there is no connection.");
            var connectionInfos = remoteClientConnection.getPossibleConnections();
            showCOMConnectionDialog( connectionInfos.Select(ci => { return ci.connectionString; }).ToArray(), 
                                     connectionInfos.Select(ci => { return ci.connectionDisplayName; }).ToArray(),
                                     connectionInfos.Count,
                                     false, null, 0, new CIPSettings() { defaultPort = 5094, ipHeader = "HART-IP:", name="HART-IP" });
            saveStringParam("SdcHARTGUI", "Connection", remoteClientConnection.connection);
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
                m_rm.setLanguage(value);
            }
        }

        /// <summary>
        /// otherDialogNames is empty, which matches this method always throwing.
        /// </summary>
        public override void showOtherDeviceDialog(int a_nIndex)
        {
            throw new NotSupportedException();
        }

        public override bool hasConnectionDialog
        {
            get
            {
                return true;
            }
        }

        public override string connectionDialogName
        {
            get
            {
                return m_rm.getString("CCOMConnectionForm");
            }
        }

        public override string[] otherDialogNames
        {
            get
            {
                return new string[] { };
            }
        }

        public override bool hasAddressingDialog
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Returns the address picked in the dialog, which is empty for no addressing, or the
        /// unchanged input if the dialog ends without a true result.
        /// </summary>
        public override string showAddressingDialog(string a_strCurrentAddress)
        {
            if (remoteClientConnection == null)
                throw new InvalidOperationException("It is not allowed to call the connectionDialog when there is no connection.");

            CHARTAddressingDlg dlg = new CHARTAddressingDlg(this, a_strCurrentAddress, remoteClientConnection);
            if (dlg.ShowDialog() == true)
            {
                return dlg.address;
            }
            else
            {
                return a_strCurrentAddress;
            }
        }

        public override string addressingDialogName
        {
            get 
            {
                return m_rm.getString("strHARTAdressing");
            }
        }

        /// <summary>
        /// Maps a parameter error code to user text; no error and unknown codes both give an empty
        /// string.
        /// </summary>
        public override string getParameterErrorEnumText(RWParameterErrorEnum a_error)
        {
            switch (a_error)
            {
                case RWParameterErrorEnum.NO_ERROR:
                    return "";
                case RWParameterErrorEnum.BUSY:
                    return m_rm.getString("strBusy");
                case RWParameterErrorEnum.NOT_CONNECTED:
                    return m_rm.getString("strNotConnected");
                case RWParameterErrorEnum.OTHER_ERROR:
                    return "An other error occured!";
                case RWParameterErrorEnum.TIMEOUT:
                    // The timeout text depends on whether the connection string contains "usb" in
                    // any letter case: "USB1" gives the USB text and "COM3" the COM text.
                    if (remoteClientConnection.connection.ToLowerInvariant().Contains("usb"))
                    {
                        return m_rm.getString("strUSBTimeout");
                    }
                    else
                    {
                        return m_rm.getString("strCOMTimeout");
                    }
                case RWParameterErrorEnum.WRITE_PROTECTED:
                    return m_rm.getString("strWriteProtected");
                default:
                    return "";
            }
        }

        /// <summary>
        /// Builds the database search path from the configured paths joined by semicolons, followed
        /// by the assembly directory. Paths A and B give "A;B;&lt;dir&gt;", and no paths give just
        /// "&lt;dir&gt;".
        /// </summary>
        protected override void setupConnection()
        {
            remoteClientConnection.setScmTypeName("HART");
            remoteClientConnection.connection = loadStringParam("SdcHARTGUI", "Connection", "COM1");

            string[] databasePathes = loadMultiStringParam("SdcHARTGUI", "DatabasePathes");
            string strAdditionalCommDBSearchPath = "";
            foreach (var p in databasePathes)
            {
                if (strAdditionalCommDBSearchPath != "")
                    strAdditionalCommDBSearchPath += ";";
                strAdditionalCommDBSearchPath += p;
            }
            if (strAdditionalCommDBSearchPath != "")
            {
                strAdditionalCommDBSearchPath += ";";
            }
            strAdditionalCommDBSearchPath += Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            // Use the dlls from a TrovisView4 binary and adjust the path
            int debugPos = strAdditionalCommDBSearchPath.IndexOf("View4\\bin\\Debug");
            // If a debug or release build folder marker appears after the start of the path,
            // everything from the marker on is cut and the modules folder name is joined to what
            // is left. The configured paths stay, but the assembly directory part is replaced.
            if (debugPos > 0)
            {
                strAdditionalCommDBSearchPath = strAdditionalCommDBSearchPath.Substring(0, debugPos);
                strAdditionalCommDBSearchPath = Path.Combine(strAdditionalCommDBSearchPath, "TrovisViewModules");
            }
            int releasePos = strAdditionalCommDBSearchPath.IndexOf("View4\\bin\\Release");
            if (releasePos > 0)
            {
                strAdditionalCommDBSearchPath = strAdditionalCommDBSearchPath.Substring(0, releasePos);
                strAdditionalCommDBSearchPath = Path.Combine(strAdditionalCommDBSearchPath, "TrovisViewModules");
            }

            // Hands the finished search path to the connection; it is the only communication
            // parameter set here.
            remoteClientConnection.setCommunicationParameters(new System.Collections.Generic.SortedList<string, string>()
            {
                { "additionalCommDBSearchPath", strAdditionalCommDBSearchPath },
            });
        }

    }
}
