/*
 * Writes one address/value pair to the device, either before or after the rest of the
 * communication, and only when the current protocol library is "SdcSSP5GUI". With any other
 * library, both methods return true at once. The adapter writes asynchronously, so each method
 * subscribes handlers, starts the write, and blocks on a shared AutoResetEvent until a handler
 * reports success or error through a shared static flag. Because the event and the flag are
 * static, only one such write may be in progress at a time.
 */
using System.Collections.Generic;
using System.Threading;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.Trovis5007_TV4
{
    ///<summary>The Communication class of the media. Contains all do-operations (communication) of this media.</summary>
    public class CMainCommunication
    {
        #region Fields

        /// <summary>
        /// Auto-reset event: each Set releases one WaitOne and then returns to the unsignalled
        /// state.
        /// </summary>
        private static AutoResetEvent       m_commEvent = new AutoResetEvent(false);
        /// <summary>
        /// Set by the two handlers and read after the wait. It is true only when the write result
        /// event fired.
        /// </summary>
        private static bool                 m_bCommResult = false;

        #endregion

        #region Methods

        //-ININT_BEGIN

        ///<summary>Executed when a global parameter needs to be written prior all other communication takes place.</summary>
        ///<param name="a_data"></param>
        ///<param name="a_info"></param>
        ///<param name="a_delayedOperations"></param>
        ///<returns></returns>
        public static CSimpleActionResult globalPreWrite(
            IList<ITreeItem> a_data,
            IApplicationInfo a_info,
            IList<IDelayedOperation> a_delayedOperations)
        {
            TV4Interfaces.IEasyCommunicationAdapter communication = null;

            if (a_info.getDatabase().currentMainTable.currentSdcProtocolTable.library != "SdcSSP5GUI")
            {
                return true;
            }

            try
            {
                // The last two items are the address and the value. With 5 items, nDataSize is 3,
                // the address is a_data[3] and the value is a_data[4]. With 2 or fewer items
                // nothing is written and true is returned.
                int nDataSize = a_data.Count - 2;

                communication = (TV4Interfaces.IEasyCommunicationAdapter)a_info.getAdditionalValue("EasyCommunicationAdapter");

                m_bCommResult = false;
                // Subscribed before the write starts, so an immediate error still releases the
                // wait below.
                communication.errorResultEvent += new TV4Interfaces.ErrorEventHandler(communication_errorResultEvent);

                if (nDataSize > 0)
                {

                    string writeAddress = a_data[nDataSize].Value;
                    string writeValue = a_data[nDataSize + 1].Value; // will be recalculated by communication
                    m_bCommResult = false;
                    communication.writeAsyncResultEvent += new TV4Interfaces.WriteResultEventHandler(communication_writeAsyncResultEvent);
                    // Blockwrite
                    communication.writeAsync(writeAddress, writeValue);
                    // Blocks the calling thread until a handler calls Set; the wait has no
                    // timeout.
                    m_commEvent.WaitOne();
                    // Unsubscribed so that later writes on the same adapter do not reach this
                    // handler.
                    communication.writeAsyncResultEvent -= new TV4Interfaces.WriteResultEventHandler(communication_writeAsyncResultEvent);
                    return m_bCommResult;
                }
                return true;
            }
            finally
            {
                // Removal sits in finally, so it also runs on the early return when there is no
                // data to write.
                communication.errorResultEvent -= new TV4Interfaces.ErrorEventHandler(communication_errorResultEvent);
                communication?.Dispose();
            }
        }

        ///<summary>Executed when a global parameterization has to be written after all other communication has taken place.</summary>
        ///<param name="a_data"></param>
        ///<param name="a_info"></param>
        ///<param name="a_delayedOperations"></param>
        ///<returns></returns>
        public static CSimpleActionResult globalPostWrite(
            IList<ITreeItem> a_data,
            IApplicationInfo a_info,
            IList<IDelayedOperation> a_delayedOperations)
        {
            TV4Interfaces.IEasyCommunicationAdapter communication = null;

            if (a_info.getDatabase().currentMainTable.currentSdcProtocolTable.library != "SdcSSP5GUI")
            {
                return true;
            }

            try
            {
                // Unlike the pre-write, the adapter is obtained only when there is data to write,
                // and the outcome is reported as true when nothing is written.
                int nDataSize = a_data.Count - 2;
                if (nDataSize > 0)
                {
                    string writeAddress = a_data[nDataSize].Value;
                    string writeValue = a_data[nDataSize + 1].Value; // will be recalculated by communication

                    communication = (TV4Interfaces.IEasyCommunicationAdapter)a_info.getAdditionalValue("EasyCommunicationAdapter");
                    m_bCommResult = false;
                    communication.writeAsyncResultEvent += new TV4Interfaces.WriteResultEventHandler(communication_writeAsyncResultEvent);
                    communication.errorResultEvent += new TV4Interfaces.ErrorEventHandler(communication_errorResultEvent);
                    // Blockwrite
                    communication.writeAsync(writeAddress, writeValue);
                    // Same wait without a timeout as in globalPreWrite.
                    m_commEvent.WaitOne();
                    communication.errorResultEvent -= new TV4Interfaces.ErrorEventHandler(communication_errorResultEvent);
                    communication.writeAsyncResultEvent -= new TV4Interfaces.WriteResultEventHandler(communication_writeAsyncResultEvent);
                    return m_bCommResult;
                }
            }
            finally
            {
                communication?.Dispose();

            }
            // Reached when there are too few items to hold both an address and a value.
            return true;

        }

        #endregion

        #region Event
        /// <summary>
        /// Either handler ends the blocking wait; this one marks the write as failed.
        /// </summary>
        private static void communication_errorResultEvent(object a_Sender, TV4Interfaces.IErrorEventArg a_EventArgs)
        {
            m_bCommResult = false;
            m_commEvent.Set();
        }

        /// <summary>
        /// The flag is set before the event, so the waiting thread reads true.
        /// </summary>
        private static void communication_writeAsyncResultEvent(object a_Sender, TV4Interfaces.IWriteItemEventArg a_EventArgs)
        {
            m_bCommResult = true;
            m_commEvent.Set();
        }

        //-ININT_END
        #endregion
    }
}
