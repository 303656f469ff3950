/*
 * Defines the user-interface side of a device connection. It reports which dialogs exist and what
 * they are called, shows them, and exposes the remote connection it works with. It also passes
 * communication parameters by name and turns parameter errors into text.
 */
namespace IXRIRIO.BaseInterfacesAndTypes
{
    using System;
    using System.Collections.Generic;
    public interface ISdcBaseGUI
    {
        bool hasAddressingDialog { get; }
        bool hasConnectionDialog { get; }
        String addressingDialogName { get; }
        String connectionDialogName { get; }
        String[] otherDialogNames { get; }
        IRemoteClientConnection remoteClientConnection { get; }
        String serverDialogName { get; }


        String language { get; set; }


        void showServerDialog(bool a_bShowAlways);
        /// <param name="a_strLocalStartReg">Registerkartenname welche beim Oeffnen zurzeit gewählt werden soll.</param>
        void showServerDialog(bool a_bShowAlways, String a_strLocalStartReg);
        void showConnectionDialog();
        String showAddressingDialog(String a_strCurrentAddress);
        void showOtherDeviceDialog(int a_nIndex);
        void setCommunicationParameters(SortedList<String, String> a_communicationParameters);
        String getCommunicationParameter(String a_strParameterName);
        IList<String> getCommunicationParameterNames();
        /// <summary>
        /// The first method works on an error code alone. The second takes a whole parameter, whose
        /// error record can also carry free text.
        /// </summary>
        String getParameterErrorEnumText(RWParameterErrorEnum a_error);
        String getParameterErrorText(CReadWriteParameter a_readWriteParameter);
    }
}
