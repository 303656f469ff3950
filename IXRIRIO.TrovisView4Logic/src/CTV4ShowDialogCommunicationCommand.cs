/*
 * Shows one communication dialog from the communication thread, with the dialog type fixed at
 * construction. The enum constructor accepts the server, connection and addressing dialogs, while
 * other dialogs can only be built through the id constructor. Around the dialog, execute sets the
 * thread's communication parameters from databaseFunctions both before it opens and after it
 * returns.
 */
using System;
using System.Diagnostics;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisView4Logic
{
    class CTV4ShowDialogCommunicationCommand : CTV4BaseCommunicationCommand
    {
        public enum TComunicationDialogType { serverDialog, connectionDialog, addressingDialog, otherDialog }
        private TComunicationDialogType m_CommunicationType;
        /// <summary>
        /// Set only by the id constructor; for the other dialog types it keeps its default 0 and is
        /// not read.
        /// </summary>
        private Int32 m_nOtherDialogID;

        public CTV4ShowDialogCommunicationCommand(TComunicationDialogType a_CommunicationType, asyncCommunicationDelegate a_callback, Object[] a_commandArgs, Boolean a_bIsFinalStep, Object a_tag)
            : base(a_callback, TCommunicationCommand.none, a_commandArgs, a_bIsFinalStep, a_tag)
        {
            // otherDialog is refused here because this constructor has no dialog id to pass to
            // threadShowOtherDialog.
            if (a_CommunicationType == TComunicationDialogType.otherDialog)
            {
                throw new ArgumentException();
            }
            m_CommunicationType = a_CommunicationType;
        }

        public CTV4ShowDialogCommunicationCommand(Int32 a_nOtherDialogID, asyncCommunicationDelegate a_callback, Object[] a_commandArgs, Boolean a_bIsFinalStep, Object a_tag)
            : base(a_callback, TCommunicationCommand.none, a_commandArgs, a_bIsFinalStep, a_tag)
        {
            Trace.WriteLine("CTV4ShowDialogCommunicationCommand::CTV4ShowDialogCommunicationCommand()");
            m_nOtherDialogID = a_nOtherDialogID;
            m_CommunicationType = TComunicationDialogType.otherDialog;
        }

        internal override bool execute(out bool a_bVersionConverted, out bool a_bRequeue)
        {
            a_bVersionConverted = false;
            a_bRequeue = false;
            communicationThread.threadSetCommunicationParameters(databaseFunctions);
            switch (m_CommunicationType)
            {
                case TComunicationDialogType.serverDialog:
                    // The server dialog must not open while a device connection exists, so execute
                    // throws instead of showing it.
                    if (communicationThread.isDeviceConnectionOpen)
                    {
                        throw new InvalidOperationException("Dieser Dialog darf nicht bei bestehender Geräteverbindung aufgerufen werden.");
                    }
                    communicationThread.threadShowServerDialog(databaseFunctions, true);
                    break;

                case TComunicationDialogType.connectionDialog:
                    communicationThread.threadShowConnectionDialog();
                    break;

                case TComunicationDialogType.addressingDialog:
                    communicationThread.threadShowAddressingDialog();
                    break;

                case TComunicationDialogType.otherDialog:
                    communicationThread.threadShowOtherDialog(m_nOtherDialogID);
                    break;

                default:
                    break;
            }
            // Repeated after the switch so the thread is set from databaseFunctions again once the
            // dialog has returned.
            communicationThread.threadSetCommunicationParameters(databaseFunctions);
            return false;
        }
    }
}
