using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisView4Logic
{
    public partial class CTV4ApplicationControlManager
    {
        /// <summary>
        /// Runs the function of the database's menu entry a_nIndex. An entry that talks to the
        /// device first connects when there is no connection; the done event calls back here once
        /// connected (the entry is found again by its name), and the connection opened for it is
        /// closed afterwards, as for editCurrentSelectedTreeNodes.
        /// </summary>
        public void executeMENUEntryFunction(int a_nIndex)
        {
            m_strLastMENUEntryFunctionName = database.currentMenuTable.names[a_nIndex];
            if (database.currentMenuTable.deviceCommunication(a_nIndex) &&
                (!communicationManager.communicationThread.isServerConnected ||
                 !communicationManager.communicationThread.isDeviceConnectionOpen))
            {
                m_currentOperation = TOperation.connectAndExecuteMENUEntryFunction;
                communicationManager.doCommunication(TCommunicationCommand.connect, m_EditConnectGuid);
                return;
            }
            m_Database.delayMethodInvoker.invokeActionMethod(database.currentMenuTable.doMenuAction, a_nIndex);
            if (m_currentOperation == TOperation.connectAndExecuteMENUEntryFunction)
            {
                m_currentOperation = TOperation.none;
                beginDisconnectFromDevice(m_EditConnectGuid, null, null);
            }
        }
    }
}
