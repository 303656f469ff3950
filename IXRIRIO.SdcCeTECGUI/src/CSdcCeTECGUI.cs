/*
 * Provides a device connection GUI on top of the base GUI: the constructor loads a language
 * resource table, and setupConnection points the remote client connection at a fixed server type
 * and restores the last saved connection string. showConnectionDialog offers the connection's
 * possible connections in a COM dialog and then saves the current connection string under the same
 * section and key that setupConnection reads, so the choice carries over. Language changes reach
 * both the base and the resource manager, so dialog names and error texts follow. Only the
 * connection dialog is offered; the addressing name and other-device dialog throw
 * NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using IXRIRIO.SdcBaseGUI;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CommonWPFControls;


namespace IXRIRIO.SdcCeTECGUI {


	/// <summary>
	/// Interface to show a communication GUI to choose the right server (software module or port).
	/// </summary>
    public class CSdcCeTECGUI : CSdcBaseGUI {

        /// <summary>
        /// Source of localized strings, created in the constructor and switched to the current
        /// language by the language setter.
        /// </summary>
        private IXRIRIO.CommonWPFControls.CWPFLanguageResourceManager m_rm;

        /// <summary>
        /// Constuctor
        /// </summary>
        public CSdcCeTECGUI()
            :
            base()
        {
            m_rm = new IXRIRIO.CommonWPFControls.CWPFLanguageResourceManager("SdcSSP5GUILanguages.xml");
        }

        public override void showConnectionDialog() {
            if (this.remoteClientConnection == null) {
                throw new InvalidOperationException("It is not allowed to call the connectionDialog when there is no connection.");
            }

            // Both arrays are projected from this one list in the same order, so index i in the
            // value array and the display-name array describe the same connection.
            IList<CConnectionInfo> connections = this.remoteClientConnection.getPossibleConnections();
            showCOMConnectionDialog(
                connections.Select(delegate(CConnectionInfo ci) {
                    return ci.connectionString;
                }).ToArray(),
                connections.Select(delegate(CConnectionInfo ci) {
                    return ci.connectionDisplayName;
                }).ToArray(),
                connections.Count, false, null, 0
            );
            // Section "SdcCeTECGUI" and key "Connection" must match the loadStringParam call in
            // setupConnection, or the saved choice is not restored.
            saveStringParam("SdcCeTECGUI", "Connection", this.remoteClientConnection.connection);
        }

        public override string language {
            get {
                return base.language;
            }
            set {
                base.language = value;
                // Without this the localized texts would stay in the previous language after
                // base.language changes.
                m_rm.setLanguage(value);
            }
        }

        public override void showOtherDeviceDialog(int a_nIndex) {
            throw new NotSupportedException();
        }

        public override bool hasConnectionDialog {
            get { return true; }
        }

        public override string connectionDialogName {
            get { return m_rm.getString("CCOMConnectionForm"); }
        }

        public override string addressingDialogName {
            get { throw new NotSupportedException(); }
        }

        public override string[] otherDialogNames {
            get { return new string[0]; }
        }

        public override bool hasAddressingDialog {
            get { return false; }
        }


        /// <summary>
        /// Returns the text of a given parameter read/write error
        /// </summary>
        public override string getParameterErrorEnumText(RWParameterErrorEnum a_error) {
            switch (a_error) {
                ////Operation succeeded
                case RWParameterErrorEnum.NO_ERROR: return "";

                case RWParameterErrorEnum.BUSY: return m_rm.getString("strBusy");

                case RWParameterErrorEnum.NOT_CONNECTED: return m_rm.getString("strNotConnected");

                case RWParameterErrorEnum.OTHER_ERROR: return "An other error occured!";

                ////Response was not received in time
                case RWParameterErrorEnum.TIMEOUT:
                    // The match ignores case, so a connection string "USB0" gives strUSBTimeout
                    // while "COM3" gives strCOMTimeout.
                    if (remoteClientConnection.connection.ToLowerInvariant().Contains("usb")) {
                        return m_rm.getString("strUSBTimeout");
                    } else {
                        return m_rm.getString("strCOMTimeout");
                    }

                ////Write protected parameter
                case RWParameterErrorEnum.WRITE_PROTECTED: return m_rm.getString("strWriteProtected");

                ////unknown error
                default:
                    // Unlisted error values give an empty string, the same text as NO_ERROR.
                    return "";
            }
        }



        protected override void setupConnection() {
            remoteClientConnection.setScmTypeName("IXRIRIO.IxriVel.CIxriVel, IxriVel");
            // "COM1" is used when no connection string has been saved yet.
            remoteClientConnection.connection = loadStringParam("SdcCeTECGUI", "Connection", "COM1");
        }


    }


}
