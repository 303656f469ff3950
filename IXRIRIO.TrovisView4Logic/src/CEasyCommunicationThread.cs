using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CoreObjects;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisView4Logic
{
    /// <summary>
    /// Worker thread of CEasyCommunicationAdapter: runs the queued item reads and writes one after
    /// the other over the device connection and reports results and errors through the invoke
    /// object.
    /// </summary>
    internal class CEasyCommunicationThread : CMyWorkerThread
    {
        private ISdcBaseGUI m_SdcBaseGUI;
        private IInvokeObject m_defaultInvokeObject;
        private IInvokeObject m_invokeObject;
        private ErrorEventHandler m_errorEventHandler;
        private Queue<CEasyCommunicationCommand> m_commandQueue = new Queue<CEasyCommunicationCommand>();
        private AutoResetEvent m_commandEvent = new AutoResetEvent(false);
        private volatile bool m_bAbort;
        private string m_strGroupName;

        /// <param name="a_strLanguage">Language of the caller; the error texts come from the
        /// connection in its own language.</param>
        public CEasyCommunicationThread(ISdcBaseGUI a_SdcBaseGUI, string a_strLanguage, IInvokeObject a_defaultInvokeObject)
            : base(a_defaultInvokeObject)
        {
            m_SdcBaseGUI = a_SdcBaseGUI;
            m_defaultInvokeObject = a_defaultInvokeObject;
            m_invokeObject = a_defaultInvokeObject;
            m_strGroupName = "EASY_COMMUNICATION_" + m_nThreadNr;
        }

        /// <summary>
        /// Pause in milliseconds after each read command.
        /// </summary>
        public int readCommandDistance { get; set; }

        /// <summary>
        /// Results are raised on this invoke object; null goes back to the default one.
        /// </summary>
        public void setInvokeObject(IInvokeObject a_invokeObject)
        {
            m_invokeObject = a_invokeObject ?? m_defaultInvokeObject;
            m_IInvokeObject = m_invokeObject;
        }

        public void setErrorEventHandler(ErrorEventHandler a_errorEventHandler)
        {
            m_errorEventHandler = a_errorEventHandler;
        }

        public void readItemAsync(string a_strItem, ReadResultEventHandler a_resultEventHandler)
        {
            addCommand(new CEasyReadCommand(this, a_strItem, a_resultEventHandler));
        }

        public void writeItemAsync(string a_strItem, string a_strValue, WriteResultEventHandler a_resultEventHandler)
        {
            addCommand(new CEasyWriteCommand(this, a_strItem, a_strValue, a_resultEventHandler));
        }

        /// <summary>
        /// Waits for the read while the invoke object's queue is pumped; null when it failed (the
        /// error is reported as for an asynchronous read).
        /// </summary>
        public string readItemSyncWithMessageQueue(string a_strItem)
        {
            CEasyReadCommand command = new CEasyReadCommand(this, a_strItem, null);
            runSync(command);
            return (command.getErrorText() == null) ? command.value : null;
        }

        public bool writeItemSyncWithMessageQueue(string a_strItem, string a_strValue)
        {
            CEasyWriteCommand command = new CEasyWriteCommand(this, a_strItem, a_strValue, null);
            runSync(command);
            return command.getErrorText() == null;
        }

        public bool isDeviceConnected()
        {
            CEasyIsConnectedCommand command = new CEasyIsConnectedCommand();
            runSync(command);
            return command.isConnected;
        }

        /// <summary>
        /// Drops the queued commands, stops the running one and waits until it has ended.
        /// </summary>
        public void abortAll()
        {
            abortAllAsync();
            runSync(new CEasyIsConnectedCommand());
        }

        public void abortAllAsync()
        {
            lock (m_commandQueue)
            {
                m_commandQueue.Clear();
                m_bAbort = true;
            }
        }

        public override void stopThread()
        {
            base.stopThread();
            m_commandEvent.Set();
        }

        protected override int workerMain()
        {
            while (!m_bTerminate)
            {
                CEasyCommunicationCommand command = null;
                lock (m_commandQueue)
                {
                    if (m_commandQueue.Count > 0)
                    {
                        command = m_commandQueue.Dequeue();
                    }
                }
                if (command == null)
                {
                    m_commandEvent.WaitOne();
                    continue;
                }
                command.executeCommand(m_SdcBaseGUI);
                if (command.getErrorText() != null)
                {
                    reportError(command);
                }
                else
                {
                    command.reportResults();
                }
                if (command is CEasySyncCommand)
                {
                    ((CEasySyncCommand)command).done.Set();
                }
                // An abort ends with the command that was running when it came.
                m_bAbort = false;
                if ((command is CEasyReadCommand) && (readCommandDistance > 0))
                {
                    Thread.Sleep(readCommandDistance);
                }
            }
            return 0;
        }

        private void addCommand(CEasyCommunicationCommand a_command)
        {
            lock (m_commandQueue)
            {
                m_commandQueue.Enqueue(a_command);
            }
            m_commandEvent.Set();
        }

        private void runSync(CEasyCommunicationCommand a_command)
        {
            CEasySyncCommand syncCommand = new CEasySyncCommand(a_command);
            addCommand(syncCommand);
            while (!syncCommand.done.WaitOne(10))
            {
                if (!isRunning)
                {
                    return;
                }
                if (m_invokeObject != null)
                {
                    m_invokeObject.pumpInvokes();
                }
            }
        }

        private void reportError(CEasyCommunicationCommand a_command)
        {
            ErrorEventHandler errorEventHandler = m_errorEventHandler;
            if (errorEventHandler != null)
            {
                raise(errorEventHandler, new CErrorEventArg(a_command.getErrorItem(), a_command.getErrorText()));
            }
        }

        private void raise(Delegate a_handler, EventArgs a_args)
        {
            if (m_invokeObject != null)
            {
                m_invokeObject.invoke(a_handler, this, a_args);
            }
            else
            {
                a_handler.DynamicInvoke(this, a_args);
            }
        }

        /// <summary>
        /// Runs one group read or write over the connection and waits for its end; an abort
        /// request stops it as cancelled.
        /// </summary>
        private CReadWriteParameter runGroup(ISdcBaseGUI a_SdcBaseGUI, CReadWriteParameter a_parameter, bool a_bWrite)
        {
            IRemoteClientConnection connection = a_SdcBaseGUI.remoteClientConnection;
            List<CReadWriteParameter> parameters = new List<CReadWriteParameter>() { a_parameter };
            if (a_bWrite)
            {
                connection.writeGroupAsync(m_strGroupName, parameters);
            }
            else
            {
                connection.readGroupAsync(m_strGroupName, parameters);
            }
            byte nProgress = 0;
            do
            {
                if (m_bAbort || m_bTerminate)
                {
                    connection.abortAsyncGroupAction(m_strGroupName);
                    a_parameter.error = TParameterErrorInfo.CANCELED;
                    break;
                }
                Thread.Sleep(10);
                RWParameterErrorEnum error;
                connection.getAsyncGroupState(m_strGroupName, out error, out nProgress);
            }
            while (nProgress < 100);
            connection.clearGroup(m_strGroupName);
            return a_parameter;
        }

        private string getErrorText(ISdcBaseGUI a_SdcBaseGUI, CReadWriteParameter a_parameter)
        {
            if (!a_parameter.error.hasError)
            {
                return null;
            }
            return a_SdcBaseGUI.getParameterErrorText(a_parameter) ?? a_parameter.getErrorText();
        }

        private class CEasyReadCommand : CEasyCommunicationCommand
        {
            private CEasyCommunicationThread m_thread;
            private string m_strItem;
            private ReadResultEventHandler m_resultEventHandler;
            private string m_strError;

            public CEasyReadCommand(CEasyCommunicationThread a_thread, string a_strItem, ReadResultEventHandler a_resultEventHandler)
            {
                m_thread = a_thread;
                m_strItem = a_strItem;
                m_resultEventHandler = a_resultEventHandler;
            }

            public string value { get; private set; }

            public override void executeCommand(ISdcBaseGUI a_sdcBaseGUI)
            {
                CReadWriteParameter parameter = m_thread.runGroup(a_sdcBaseGUI, new CReadWriteParameter() { id = m_strItem }, false);
                m_strError = m_thread.getErrorText(a_sdcBaseGUI, parameter);
                value = parameter.data;
            }

            public override string getErrorText() { return m_strError; }
            public override string getErrorItem() { return m_strItem; }

            public override void reportResults()
            {
                if (m_resultEventHandler != null)
                {
                    m_thread.raise(m_resultEventHandler, new CReadItemEventArg(m_strItem, value));
                }
            }
        }

        private class CEasyWriteCommand : CEasyCommunicationCommand
        {
            private CEasyCommunicationThread m_thread;
            private string m_strItem;
            private string m_strValue;
            private WriteResultEventHandler m_resultEventHandler;
            private string m_strError;

            public CEasyWriteCommand(CEasyCommunicationThread a_thread, string a_strItem, string a_strValue, WriteResultEventHandler a_resultEventHandler)
            {
                m_thread = a_thread;
                m_strItem = a_strItem;
                m_strValue = a_strValue;
                m_resultEventHandler = a_resultEventHandler;
            }

            public override void executeCommand(ISdcBaseGUI a_sdcBaseGUI)
            {
                CReadWriteParameter parameter = m_thread.runGroup(a_sdcBaseGUI, new CReadWriteParameter() { id = m_strItem, data = m_strValue }, true);
                m_strError = m_thread.getErrorText(a_sdcBaseGUI, parameter);
            }

            public override string getErrorText() { return m_strError; }
            public override string getErrorItem() { return m_strItem; }

            public override void reportResults()
            {
                if (m_resultEventHandler != null)
                {
                    m_thread.raise(m_resultEventHandler, new CWriteItemEventArg(m_strItem, m_strValue));
                }
            }
        }

        private class CEasyIsConnectedCommand : CEasyCommunicationCommand
        {
            public bool isConnected { get; private set; }

            public override void executeCommand(ISdcBaseGUI a_sdcBaseGUI)
            {
                isConnected = a_sdcBaseGUI.remoteClientConnection.isDeviceConnected;
            }

            public override string getErrorText() { return null; }
            public override string getErrorItem() { return null; }
            public override void reportResults() { }
        }

        /// <summary>
        /// Runs a command for a caller that waits on done.
        /// </summary>
        private class CEasySyncCommand : CEasyCommunicationCommand
        {
            private CEasyCommunicationCommand m_command;

            public CEasySyncCommand(CEasyCommunicationCommand a_command)
            {
                m_command = a_command;
            }

            public ManualResetEvent done { get; } = new ManualResetEvent(false);

            public override void executeCommand(ISdcBaseGUI a_sdcBaseGUI) { m_command.executeCommand(a_sdcBaseGUI); }
            public override string getErrorText() { return m_command.getErrorText(); }
            public override string getErrorItem() { return m_command.getErrorItem(); }
            public override void reportResults() { }
        }
    }

    /// <summary>
    /// The value of an item that the easy communication has read.
    /// </summary>
    public class CReadItemEventArg : EventArgs, IReadItemEventArg
    {
        internal CReadItemEventArg(string a_strItem, string a_strValue)
        {
            item = a_strItem;
            Value = a_strValue;
        }

        public string item { get; private set; }
        public string Value { get; private set; }

        public double doubleValue
        {
            get
            {
                double fValue;
                CMathHelper.tryParseDouble(Value, out fValue);
                return fValue;
            }
        }

        public int intValue
        {
            get
            {
                int nValue;
                int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out nValue);
                return nValue;
            }
        }
    }

    /// <summary>
    /// An item that the easy communication has written.
    /// </summary>
    public class CWriteItemEventArg : EventArgs, IWriteItemEventArg
    {
        internal CWriteItemEventArg(string a_strItem, string a_strValue)
        {
            item = a_strItem;
            Value = a_strValue;
        }

        public string item { get; private set; }
        public string Value { get; private set; }
    }
}
