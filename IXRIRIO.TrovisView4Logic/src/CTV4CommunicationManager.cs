/*
 * Coordinates all device and server traffic by turning requests into command objects and queuing
 * them on one CTV4CommunicationThread; that thread's completion event feeds back into
 * doCommunication. Going online, going offline, waiting for a device to reconnect, an online write
 * and the connection and addressing dialogs are small state machines. Each call runs one step and
 * queues one command, and the completion of that command calls the same operation again to run the
 * next step. An error instead queues a disconnect and resets every step field. While online, a
 * list of watched directories (slot 0 follows the current directory) is polled by a one-shot cycle
 * timer. Changes to that list or to dependent parameters set a reactivation time, and
 * onlineTimerTick restarts online mode once that time has passed.
 */
using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using System.Threading;
using IXRIRIO.CoreDatabaseLogic;
using System.ComponentModel;

namespace IXRIRIO.TrovisView4Logic
{
	/// <summary>
	/// Creates and owns its communication thread; Dispose releases that thread.
	/// </summary>
	public class CTV4CommunicationManager : IDisposable
	{
        public delegate void ConvertVersionEventHandler(object a_Sender, CConverVersionEventArgs a_args);
        public delegate void communicationCommandDoneEventHandler(object a_sender, CCommandDoneEventArgs a_args);
        public delegate void progressEventHandler(object a_sender, CProgressEventArgs a_args);
        /// <summary>
        /// Lets onlineTimerTick pass fireEvents to invokeObject.invoke when the call must be
        /// marshalled.
        /// </summary>
        private delegate void methodInvoker();
        
        internal CTV4ApplicationControlManager applicationControlManager { get; private set; }
        /// <summary>
        /// Set only in the constructor. Every queued command and most status properties go through
        /// this object.
        /// </summary>
        internal CTV4CommunicationThread communicationThread { get; private set; }
        /// <summary>
        /// Used only as a one-shot timer: it starts disarmed, startOnlineMode arms it at 0 ms and
        /// onlineCycleTimer re-arms it. Every Change call passes Timeout.Infinite as the period, so
        /// it never repeats on its own.
        /// </summary>
        private Timer m_onlineCycleTimer;
        /// <summary>
        /// Becomes true at the second goOnline step and false at goOffline's first step or on an
        /// error reset. It stays true during the reconnect wait, so isOnlineMode reports online
        /// mode while the device is away.
        /// </summary>
        private bool m_bOnline;
        /// <summary>
        /// Set by the last step of onlineWaitForDeviceReconnect. While it is set, onlineTimerTick
        /// polls isDeviceConnected instead of handling reactivation, and currentDirectoryChanged
        /// leaves slot 0 alone.
        /// </summary>
        private bool m_bOnlineWaitForDeviceReconnect;
        /// <summary>
        /// Pause, in milliseconds taken from the provider, between a change that needs online mode
        /// restarted and the restart itself.
        /// </summary>
        private readonly TimeSpan REACTIVATE_ONLINE_DELAY = TimeSpan.FromMilliseconds(CTV4ApplicationControlManager.provider.onlineReactivationTime);
        /// <summary>
        /// DateTime.MinValue means no restart is pending. Any other value is the moment after which
        /// onlineTimerTick restarts online mode, and while it is set onlineCycleTimer skips its
        /// cyclic action.
        /// </summary>
        private DateTime m_ReactivateOnlineTime = DateTime.MinValue;
        /// <summary>
        /// Guards m_ReactivateOnlineTime together with the start and stop steps that depend on it.
        /// Monitor locks are reentrant: startOnlineMode runs under this lock and triggers
        /// CollectionChanged, whose handler takes the same lock again on the same thread.
        /// </summary>
        private object m_ReactivateOnlineTimeLockObject = new object();
		/// <summary>
		/// Slot 0 is reserved for the current directory and starts as null. Slots 1 and up hold
		/// directories added with addDirectoryToOnlineMode. Any assignment, add or removal raises
		/// CollectionChanged, which schedules a restart while online.
		/// </summary>
		private ObservableCollection<IBaseTreeNode> m_OnlineDirectoriesList = new ObservableCollection<IBaseTreeNode>() { null };
        /// <summary>
        /// The same Guid is passed to every connect and disconnect queued by goOnline, goOffline
        /// and onlineWaitForDeviceReconnect.
        /// </summary>
        private Guid m_onlineModeConnectGuid = Guid.NewGuid();
        private List<IBaseTreeNode> m_autoReadOrgTreeNodeList;
        /// <summary>
        /// Parameters whose parameterValueChangedEvent is currently handled by
        /// autoTreeDepParameterValueChangedEvent; null after unregistering.
        /// </summary>
        private HashSet<IBaseParameter> m_autoReadTreeParameters;

        /// <summary>
        /// The step methods advance these fields with ++, so the order of the members is the order
        /// the steps run in.
        /// </summary>
        private enum GoOnlineStep { CONNECT_TO_DEVICE, GO_ONLINE };
        private enum GoOfflineStep { GO_OFFLINE, DISCONNECT_FROM_DEVICE, GO_ONLINE_AGAIN };
        private enum OnlineWaitStep { STOP_ONLINE, DISCONNECT, CONNECT, WAIT_FOR_DEVICE };
        private enum ShowConnectionDlgStep { CONNECT_TO_SERVER, SHOW_DIALOG };
        private enum ShowAddressingDlgStep { CONNECT_TO_SERVER, SHOW_DIALOG };
        /// <summary>
        /// Each of these fields holds the next step its operation will run. It goes back to the
        /// first member when its sequence ends, and the completion handler resets it when a command
        /// fails.
        /// </summary>
        private GoOnlineStep m_GoOnlineStep = GoOnlineStep.CONNECT_TO_DEVICE;
        private GoOfflineStep m_GoOfflineStep = GoOfflineStep.GO_OFFLINE;
        private OnlineWaitStep m_OnlineWaitForDeviceStep = OnlineWaitStep.STOP_ONLINE;
        private ShowConnectionDlgStep m_ShowConnectionDlgStep = ShowConnectionDlgStep.CONNECT_TO_SERVER;
        private ShowAddressingDlgStep m_ShowAddressingDlgStep = ShowAddressingDlgStep.CONNECT_TO_SERVER;
        /// <summary>
        /// Parameter node waiting to be written in online mode. A non-null value means a write is
        /// pending, and writeParameterNodeInOnlineMode refuses a second one until onlineWrite has
        /// taken this one.
        /// </summary>
        private IBaseTreeNode m_onlineWriteNode;

		public CTV4CommunicationManager(CTV4ApplicationControlManager a_applicationControlManager)
		{
            applicationControlManager = a_applicationControlManager;
            // The thread receives this manager so it can reach applicationControlManager and call
            // back into the invoke* methods.
            communicationThread = new CTV4CommunicationThread(this);
            // This subscription drives every multi-step operation. Without it, no sequence would
            // move past its first step.
            communicationThread.communicationCommandDoneEvent += new communicationCommandDoneEventHandler(communicationThread_communicationCommandDoneEvent);
            communicationThread.onlineModeProblemEvent += communicationThread_onlineModeProblemEvent;

            // Created disarmed; nothing is polled until startOnlineMode arms it.
            m_onlineCycleTimer = new Timer(onlineCycleTimer, null, Timeout.Infinite, Timeout.Infinite);
            // The initial null slot is added by the field initializer before this subscription
            // exists, so no restart is scheduled at construction.
            m_OnlineDirectoriesList.CollectionChanged += new NotifyCollectionChangedEventHandler(m_OnlineDirectoriesList_CollectionChanged);
		}

        /// <summary>
        /// Loss of the server or the communication device ends online mode completely through
        /// goOffline. A disconnected device starts the reconnect wait instead, but only when that
        /// sequence is idle: STOP_ONLINE is both its first step and its resting value, so a wait
        /// already under way is not started twice.
        /// </summary>
        void communicationThread_onlineModeProblemEvent(object a_sender, COnlineProblemEventArgs a_args)
        {
            if (a_args.onlineModeProblem == COnlineProblemEventArgs.OnlineModeProblemType.NO_SERVER_CONNECTION ||
                a_args.onlineModeProblem == COnlineProblemEventArgs.OnlineModeProblemType.NO_COMM_DEVICE)
            {
                doCommunication(TCommunicationCommand.goOffline);
            }
            if (a_args.onlineModeProblem == COnlineProblemEventArgs.OnlineModeProblemType.DEVICE_NOT_CONNECTED &&
                m_OnlineWaitForDeviceStep == OnlineWaitStep.STOP_ONLINE)
            {
                doCommunication(TCommunicationCommand.onlineWaitForDeviceReconnect);
            }
        }
        /// <summary>
        /// Clearing slot 0 raises CollectionChanged, which schedules a restart while online. The
        /// restart, through startOnlineMode, then stores the new current directory in slot 0.
        /// Nothing happens when slot 0 already matches, when offline, or during the reconnect wait.
        /// </summary>
        internal void currentDirectoryChanged()
        {
            if (m_bOnline && !m_bOnlineWaitForDeviceReconnect && applicationControlManager.currentDirectory != m_OnlineDirectoriesList[0])
            {
                m_OnlineDirectoriesList[0] = null;
            }
        }
        /// <summary>
        /// Runs for every finished command. It moves the multi-step operations to their next step
        /// and refreshes the UI when the command asks for it.
        /// </summary>
        private void communicationThread_communicationCommandDoneEvent(object a_sender, CCommandDoneEventArgs a_args)
        {
            // The sender is the finished command, which carries its command type, stored
            // arguments, guid, callback and tag.
            CTV4BaseCommunicationCommand command = (CTV4BaseCommunicationCommand)a_sender;

            // On success, each of these is dispatched again with its stored arguments, and the
            // matching step field tells the target method which step to run next. Commands outside
            // this list end with their own completion.
            if (command.command == TCommunicationCommand.goOnline ||
                command.command == TCommunicationCommand.goOffline ||
                command.command == TCommunicationCommand.goOfflineAndOnline ||
                command.command == TCommunicationCommand.onlineWaitForDeviceReconnect ||
                command.command == TCommunicationCommand.onlineWrite ||
                command.command == TCommunicationCommand.showConnectionDlg ||
                command.command == TCommunicationCommand.showAddressingDlg)
            {
                if (a_args.resultType != CommunicationResultType.ERROR)
                {
                    doCommunication(command.command, command.commandArgs);
                }
                else
                {
                    // onlineWrite is dispatched again even after an error. The second call finds
                    // m_onlineWriteNode null and resumes database processing, so processing does
                    // not stay suspended after a failed write.
                    if (command.command == TCommunicationCommand.onlineWrite)
                    {
                        doCommunication(command.command, command.commandArgs);
                    }
                    else
                    {
                        // Queues a disconnect at the end of the queue, reusing the failed
                        // command's guid, callback and tag. All step fields and both online flags
                        // are then reset, so the next request starts each sequence from its first
                        // step.
                        doCommunication(TCommunicationCommand.disconnect,
                                        ((CTV4BaseCommunicationCommand)a_sender).guid,
                                        ((CTV4BaseCommunicationCommand)a_sender).callback,
                                        ((CTV4BaseCommunicationCommand)a_sender).tag);
                        //abort
                        m_GoOnlineStep = GoOnlineStep.CONNECT_TO_DEVICE;
                        m_OnlineWaitForDeviceStep = OnlineWaitStep.STOP_ONLINE;
                        m_bOnlineWaitForDeviceReconnect = false;
                        m_bOnline = false;
                        // Raised on every failure of these commands, even when online mode was
                        // never reached.
                        applicationControlManager.onIsOnlineChanged();
                        m_GoOfflineStep = GoOfflineStep.GO_OFFLINE;
                        m_ShowConnectionDlgStep = ShowConnectionDlgStep.CONNECT_TO_SERVER;
                        m_ShowAddressingDlgStep = ShowAddressingDlgStep.CONNECT_TO_SERVER;
                    }
                }
            }
            // Runs for every finished command, including those not advanced above.
            if (a_args.isRefreshRequired)
            {
                applicationControlManager.fireEvents();
            }
        }
        /// <summary>
        /// Also true during the reconnect wait, because that sequence never clears m_bOnline.
        /// </summary>
        public bool isOnlineMode
        {
            get
            {
                return m_bOnline;
            }
        }
        public bool isServerConnected
        {
            get
            {
                return communicationThread.isServerConnected;
            }
        }
        public bool isDeviceConnectionOpen
        {
            get
            {
                return communicationThread.isDeviceConnectionOpen;
            }
        }
        public bool isDeviceConnected
        {
            get
            {
                return communicationThread.isDeviceConnected;
            }
        }
        public string serverName
        {
            get
            {
                return communicationThread.serverName;
            }
        }
        /// <summary>
        /// Only sets a flag on the thread and returns without waiting.
        /// </summary>
        public void stopCommunication()
        {
            communicationThread.stopCommunication = true;
        }
        public string serverDialogName
        {
            get
            {
                return communicationThread.serverDialogName;
            }
        }
        public string connectionDialogName
        {
            get
            {
                return communicationThread.connectionDialogName;
            }
        }
        public bool hasConnectionDialog
        {
            get
            {
                return communicationThread.hasConnectionDialog;
            }
        }
        public bool hasAddressingDialog
        {
            get
            {
                return communicationThread.hasAddressingDialog;
            }
        }
        public string addressingDialogName
        {
            get
            {
                return communicationThread.addressingDialogName;
            }
        }
		/// <summary>
		/// These events only forward subscriptions to the thread's events, so handlers are stored
		/// on the thread object and receive the same completions the constructor's handler
		/// receives.
		/// </summary>
		public event progressEventHandler progressChangedEvent
		{
			add { communicationThread.progressChangedEvent += value; }
			remove { communicationThread.progressChangedEvent -= value; }
		}
        public event communicationCommandDoneEventHandler communicationCommandDoneEvent
        {
            add { communicationThread.communicationCommandDoneEvent += value; }
            remove { communicationThread.communicationCommandDoneEvent -= value; }
        }
        public event EventHandler isDeviceConnectionOpenChangedEvent
        {
            add { communicationThread.isDeviceConnectionOpenChangedEvent += value; }
            remove { communicationThread.isDeviceConnectionOpenChangedEvent -= value; }
        }

        public event ConvertVersionEventHandler convertVersionEvent;
        /// <summary>
        /// Passes the event to applicationControlManager.invokeObject. With no subscriber, nothing
        /// is invoked.
        /// </summary>
        internal void invokeConvertVersionEvent(object a_sender, CConverVersionEventArgs a_args)
        {
            if(convertVersionEvent != null)
            {
                applicationControlManager.invokeObject.invoke(convertVersionEvent, a_sender, a_args);
            }
        }
        public event CancelEventHandler invalidWriteParametersEvent;
		/// <summary>
		/// Handlers can set Cancel on the shared CancelEventArgs, which the caller still holds
		/// after this returns.
		/// </summary>
		internal void invokeInvalidWriteParametersEvent (object a_sender, CancelEventArgs a_args)
		{
			if (invalidWriteParametersEvent != null)
			{
                applicationControlManager.invokeObject.invoke(invalidWriteParametersEvent, a_sender, a_args);
			}
		}
        public event CancelEventHandler actionWriteDeviceConfirmedEvent;
        internal void invokeActionWriteDeviceConfirmedEvent(object a_sender, CancelEventArgs a_args)
        {
            if (actionWriteDeviceConfirmedEvent != null)
            {
                applicationControlManager.invokeObject.invoke(actionWriteDeviceConfirmedEvent, a_sender, a_args);
            }
        }
        public event EventHandler<CCommunicationCommandStartEventArgs> communicationCommandStartEvent;
        /// <summary>
        /// Starts the handlers through beginInvoke and then blocks on signalReady with no timeout,
        /// so a subscriber must signal it or the calling thread waits forever. With no subscriber
        /// the call returns at once without waiting.
        /// </summary>
        internal void invokeCommunicationCommandStartEvent(object a_sender, CCommunicationCommandStartEventArgs a_args)
        {
            if (communicationCommandStartEvent != null)
            {
                applicationControlManager.invokeObject.beginInvoke(communicationCommandStartEvent, a_sender, a_args);
                a_args.signalReady.WaitOne();
            }
        }
        public void startupCommunication()
        {
            communicationThread.startThread();
        }

        /// <summary>
        /// Asks the thread to stop, then waits for it to end, so the thread is no longer running
        /// when this returns.
        /// </summary>
        public void shutDownCommunication()
        {
            communicationThread.stopThread();
            communicationThread.waitForTerminate(true);
        }

		/// <summary>
		/// Central dispatcher and the target of every re-dispatch from the completion handler. Each
		/// case expects a fixed argument layout, and the commandArgs arrays built by the private
		/// methods below use that same layout, so a stored command can be replayed through here
		/// unchanged.
		/// </summary>
		internal void doCommunication(TCommunicationCommand a_CommunicationCommand, params object[] a_arguments)
		{
			switch (a_CommunicationCommand)
			{
                case TCommunicationCommand.readDevice:
                    readFromDevice((asyncCommunicationDelegate)a_arguments[0], a_arguments[1]);
					break;
                case TCommunicationCommand.readSelectedListViewNodes:
                    readListView((asyncCommunicationDelegate)a_arguments[0], a_arguments[1]);
					break;
                // Layout: [0] nodes, [1] includeChildren, [2] showProgress, [3] checkStatus, [4]
                // ignoreCommExceptions, [5] callback, [6] tag. Index 4 and index 5 appear in the
                // opposite order to the method's parameters.
                case TCommunicationCommand.readTreeNodes:
                    readTreeNodes((IList<IBaseTreeNode>)a_arguments[0], (bool)a_arguments[1], (bool)a_arguments[2], (bool)a_arguments[3],
                                  (asyncCommunicationDelegate)a_arguments[5], (bool)a_arguments[4], TCommunicationCommand.readTreeNodes, a_arguments[6]);
					break;
                case TCommunicationCommand.readCurrentDirectory:
                    readCurrentDirectory((asyncCommunicationDelegate)a_arguments[0], a_arguments[1]);
					break;
                case TCommunicationCommand.writeDevice:
                    writeToDevice((asyncCommunicationDelegate)a_arguments[0], a_arguments[1], (bool)a_arguments[2]);
					break;
                case TCommunicationCommand.writeSelectedListViewNodes:
                    writeListView((asyncCommunicationDelegate)a_arguments[0], a_arguments[1]);
					break;
                // Same layout as readTreeNodes, plus [6] checkInvalidValues and [7] tag.
                case TCommunicationCommand.writeTreeNodes:
                    writeTreeNodes((IList<IBaseTreeNode>)a_arguments[0], (bool)a_arguments[1], (bool)a_arguments[2], (bool)a_arguments[3],
                                  (asyncCommunicationDelegate)a_arguments[5], (bool)a_arguments[4], TCommunicationCommand.writeTreeNodes, (bool)a_arguments[6], a_arguments[7]);
					break;
                case TCommunicationCommand.writeCurrentDirectory:
                    writeCurrentDirectory((asyncCommunicationDelegate)a_arguments[0], a_arguments[1]);
            		break;
                // Three forms are accepted: {guid}; {guid, callback, tag}; {guid, callback,
                // checkVersionAndStatus, tag}. Only the last form can turn the version and status
                // check off. Any other length throws.
                case TCommunicationCommand.connect:
                    if (a_arguments.Length == 1)
                    {
                        connect(true, (Guid)a_arguments[0], null, TCommunicationCommand.connect, false, null);
                    }
                    else if (a_arguments.Length == 3)
                    {
                        connect(true, (Guid)a_arguments[0], (asyncCommunicationDelegate)a_arguments[1], TCommunicationCommand.connect, false, a_arguments[2]);
                    }
                    else if (a_arguments.Length == 4)
                    {
                        connect((bool)a_arguments[2], (Guid)a_arguments[0], (asyncCommunicationDelegate)a_arguments[1], TCommunicationCommand.connect, false, a_arguments[3]);
                    }
                    else
                    {
                        throw new ArgumentException();
                    }
					break;
                // Layout {guid, callback, tag}. It is queued at the end, not at the top.
                case TCommunicationCommand.disconnect:
                    disconnect((Guid)a_arguments[0], (asyncCommunicationDelegate)a_arguments[1], TCommunicationCommand.disconnect, false, a_arguments[2]);
                    break;
                // The online, offline, wait and write cases ignore the arguments; their state is
                // held in the step fields.
                case TCommunicationCommand.goOnline:
                    goOnline();
					break;
                case TCommunicationCommand.goOffline:
                    goOffline(TCommunicationCommand.goOffline);
					break;
                case TCommunicationCommand.goOfflineAndOnline:
                    goOffline(TCommunicationCommand.goOfflineAndOnline);
					break;
                case TCommunicationCommand.onlineWaitForDeviceReconnect:
                    onlineWaitForDeviceReconnect();
                    break;
                case TCommunicationCommand.onlineWrite:
                    onlineWrite();
                    break;
                // Layout {delegate, object[] args}. When the caller passes an object[] to this
                // params parameter, that array is used directly.
                case TCommunicationCommand.executeDelegate:
                    executeDelegate((Delegate)a_arguments[0], (object[])a_arguments[1]);
					break;
                case TCommunicationCommand.showConnectionDlg:
                    showConnectionDlg((asyncCommunicationDelegate)a_arguments[0], a_arguments[1]);
					break;
                case TCommunicationCommand.showServerDlg:
					showServerDlg ((asyncCommunicationDelegate)a_arguments[0], a_arguments[1]);
                    break;
                case TCommunicationCommand.showAddressingDlg:
                    showAddressingDlg((asyncCommunicationDelegate)a_arguments[0], a_arguments[1]);
					break;
                // Deliberately does nothing; any value without a case throws below.
                case TCommunicationCommand.none:
                    break;
				default:
                    throw new Exception("Unknown communicationCommand!");
			}
		}

		/// <summary>
		/// Replays a command after conversion, using the flags to decide whether the data it refers
		/// to is still usable. Commands not listed here are dropped.
		/// </summary>
		internal void redoLastCommunication(CTV4BaseCommunicationCommand a_command, bool a_bCurrentDirectoryConverted, bool a_bSelectedTreeNodesConverted, bool a_bCurrentCommTreeNodesConverted)
		{
			switch (a_command.command)
			{
				// These work on the whole device or connection. goOnline is put back to its
				// connect step so the replay starts from the beginning.
				case TCommunicationCommand.readDevice:
                case TCommunicationCommand.writeDevice:
				case TCommunicationCommand.connect:
				case TCommunicationCommand.goOnline:
					//start over
					m_GoOnlineStep = GoOnlineStep.CONNECT_TO_DEVICE;
					doCommunication(a_command.command, a_command.commandArgs);
					break;
                case TCommunicationCommand.readCurrentDirectory:
                case TCommunicationCommand.writeCurrentDirectory:
					// Replayed only when the current directory was converted; otherwise the
					// command is dropped.
					if (a_bCurrentDirectoryConverted)
					{
						doCommunication(a_command.command, a_command.commandArgs);
					}
					break;
                case TCommunicationCommand.readSelectedListViewNodes:
                case TCommunicationCommand.writeSelectedListViewNodes:
					if (a_bSelectedTreeNodesConverted)
					{
						doCommunication(a_command.command, a_command.commandArgs);					
					}
					break;
                case TCommunicationCommand.readTreeNodes:
				case TCommunicationCommand.writeTreeNodes:
					if (a_bCurrentCommTreeNodesConverted)	
					{
						// Swaps the stored node list for the current contents of
						// currentCommunicationTreeNodes before replaying. readTreeNodes and
						// writeTreeNodes refill that collection, so the replay updates it again.
						a_command.commandArgs[0] = applicationControlManager.currentCommunicationTreeNodes.ToArray();
						doCommunication(a_command.command, a_command.commandArgs);					
					}
					break;
				default:
					break;
			}
		}

        /// <summary>
        /// Reads the whole tree by queuing the root node of the current tree table. The stored
        /// {callback, tag} matches the dispatcher layout for replay.
        /// </summary>
        private void readFromDevice(asyncCommunicationDelegate a_callback, object a_tag)
        {
            IList<IBaseTreeNode> treeNodes = new List<IBaseTreeNode> { applicationControlManager.database.currentTreeTable.rootNode };
            communicationThread.addNewCommunicationCommand(
                 new CTV4ReadCommunicationCommand(a_callback, treeNodes, TCommunicationCommand.readDevice, new object[] { a_callback, a_tag }, true, a_tag));
        }
        /// <summary>
        /// The confirmation flag is stored as the third argument so a replay keeps it.
        /// </summary>
        private void writeToDevice(asyncCommunicationDelegate a_callback, object a_tag, bool a_bAlwaysConfirmCompleteWrite)
        {
            IList<IBaseTreeNode> treeNodes = new List<IBaseTreeNode> { applicationControlManager.database.currentTreeTable.rootNode };
            communicationThread.addNewCommunicationCommand(
                 new CTV4WriteCommunicationCommand(a_callback, treeNodes, TCommunicationCommand.writeDevice, new object[] { a_callback, a_tag, a_bAlwaysConfirmCompleteWrite }, true, true, a_bAlwaysConfirmCompleteWrite, a_tag));
        }
        /// <summary>
        /// Returns without queuing anything and without calling the callback when there is no
        /// current directory.
        /// </summary>
        private void readCurrentDirectory(asyncCommunicationDelegate a_callback, object a_tag)
        {
            if (applicationControlManager.currentDirectory == null)
            {
                return;
            }
            List<IBaseTreeNode> treeNodes = new List<IBaseTreeNode>();
            IBaseTreeNode treeNode = applicationControlManager.currentDirectory;
            treeNodes.Add(treeNode);
            communicationThread.addNewCommunicationCommand(
                 new CTV4ReadCommunicationCommand(a_callback, treeNodes, TCommunicationCommand.readCurrentDirectory, new object[] { a_callback, a_tag }, true, a_tag));
        }
        /// <summary>
        /// Unlike writeToDevice, the confirmation flag is always passed as true here.
        /// </summary>
        private void writeCurrentDirectory(asyncCommunicationDelegate a_callback, object a_tag)
        {
            if (applicationControlManager.currentDirectory == null)
            {
                return;
            }
            List<IBaseTreeNode> treeNodes = new List<IBaseTreeNode>();
            IBaseTreeNode treeNode = applicationControlManager.currentDirectory;
            treeNodes.Add(treeNode);
            communicationThread.addNewCommunicationCommand(
                 new CTV4WriteCommunicationCommand(a_callback, treeNodes, TCommunicationCommand.writeCurrentDirectory, new object[] { a_callback, a_tag }, true, true, true, a_tag));
        }
        /// <summary>
        /// With no selection it returns without queuing anything and without calling the callback.
        /// </summary>
        private void readListView(asyncCommunicationDelegate a_callback, object a_tag)
        {
            if (applicationControlManager.currentSelectedTreeNodes.Count == 0)
            {
                return;
            }
            communicationThread.addNewCommunicationCommand(
                 new CTV4ReadCommunicationCommand(a_callback, applicationControlManager.currentSelectedTreeNodes, TCommunicationCommand.readSelectedListViewNodes, new object[] { a_callback, a_tag }, true, a_tag));
        }
        private void writeListView(asyncCommunicationDelegate a_callback, object a_tag)
        {
            if (applicationControlManager.currentSelectedTreeNodes.Count == 0)
            {
                return;
            }
            communicationThread.addNewCommunicationCommand(
                 new CTV4WriteCommunicationCommand(a_callback, applicationControlManager.currentSelectedTreeNodes, TCommunicationCommand.writeSelectedListViewNodes, new object[] { a_callback, a_tag }, true, true, true, a_tag));
        }
        /// <summary>
        /// Records the nodes in currentCommunicationTreeNodes before queuing; redoLastCommunication
        /// reads that collection back. The stored argument array follows the dispatcher layout, not
        /// this parameter order.
        /// </summary>
        private void readTreeNodes(IList<IBaseTreeNode> a_treeNodes, bool a_bIncludeChildren, bool a_bShowProgress, bool a_bCheckStatus, asyncCommunicationDelegate a_callback, bool a_bIgnoreCommExceptions, TCommunicationCommand a_command, object a_tag)
        {
            applicationControlManager.currentCommunicationTreeNodes.Clear();
            applicationControlManager.currentCommunicationTreeNodes.AddRange(a_treeNodes);
            communicationThread.addNewCommunicationCommand(
                 new CTV4ReadCommunicationCommand(a_treeNodes, a_bCheckStatus, a_bIncludeChildren, a_bIgnoreCommExceptions, a_callback, a_bShowProgress, a_command,
                                                  new object[] { a_treeNodes, a_bIncludeChildren, a_bShowProgress, a_bCheckStatus, a_bIgnoreCommExceptions, a_callback, a_tag },
                                                  true, a_tag));
        }
        /// <summary>
        /// Same as readTreeNodes, with checkInvalidValues stored at index 6.
        /// </summary>
        private void writeTreeNodes(IList<IBaseTreeNode> a_treeNodes, bool a_bIncludeChildren, bool a_bShowProgress, bool a_bCheckStatus, asyncCommunicationDelegate a_callback, bool a_bIgnoreCommExceptions, TCommunicationCommand a_command, bool a_bCheckInvalidValues, object a_tag)
        {
            applicationControlManager.currentCommunicationTreeNodes.Clear();
            applicationControlManager.currentCommunicationTreeNodes.AddRange(a_treeNodes);
            communicationThread.addNewCommunicationCommand(
                 new CTV4WriteCommunicationCommand(a_treeNodes, a_bCheckStatus, a_bIncludeChildren, a_callback, a_bShowProgress, a_bIgnoreCommExceptions, a_command,
                                                   new object[] { a_treeNodes, a_bIncludeChildren, a_bShowProgress, a_bCheckStatus, a_bIgnoreCommExceptions, a_callback, a_bCheckInvalidValues, a_tag },
                                                   true, a_bCheckInvalidValues, a_tag));
        }
        /// <summary>
        /// Always stores the four-argument form, so a replay through doCommunication takes the
        /// branch that keeps the check flag.
        /// </summary>
        private void connect(bool a_bCheckVersionAndStatusParams, Guid a_guid, asyncCommunicationDelegate a_callback, TCommunicationCommand a_command, bool a_bInsertAtTopOfQueue, object a_tag)
        {
            communicationThread.addNewCommunicationCommand(
                new CTV4ConnectToDeviceCommunicationCommand(a_bCheckVersionAndStatusParams, a_guid, a_callback, a_command,
                                                            new object[] { a_guid, a_callback, a_bCheckVersionAndStatusParams, a_tag },
                                                             true, a_tag), a_bInsertAtTopOfQueue);
        }
        /// <summary>
        /// Online-mode sequences pass true for a_bInsertAtTopOfQueue so the disconnect runs ahead
        /// of queued work.
        /// </summary>
        private void disconnect(Guid a_guid, asyncCommunicationDelegate a_callback, TCommunicationCommand a_command, bool a_bInsertAtTopOfQueue, object a_tag)
        {
            communicationThread.addNewCommunicationCommand(
                new CTV4DisconnectFromDeviceCommunicationCommand(a_guid, a_callback, a_command, new object[] { a_guid, a_callback, a_tag }, true, a_tag), a_bInsertAtTopOfQueue);
        }
        /// <summary>
        /// Two steps. The first queues a connect tagged goOnline; its completion calls back here
        /// for the second step, which starts online mode. The start-online command is also tagged
        /// goOnline. If its completion comes back here, this check turns it into a no-op.
        /// </summary>
        private void goOnline()
        {
            if (m_bOnline)
            {
                return;
            }
            if (m_GoOnlineStep == GoOnlineStep.CONNECT_TO_DEVICE)
            {
                m_bOnlineWaitForDeviceReconnect = false;
                // Advanced before queuing, so the completion handler's call lands in the second
                // step.
                m_GoOnlineStep++;
                connect(true, m_onlineModeConnectGuid, null, TCommunicationCommand.goOnline, false, null);
            }
            else
            {
                //reset
                m_GoOnlineStep = GoOnlineStep.CONNECT_TO_DEVICE;
                lock (m_ReactivateOnlineTimeLockObject)
                {
                    //start online mode
                    startOnlineMode(true);
                    // startOnlineMode assigns slot 0, and that raises CollectionChanged. While
                    // online this would schedule a restart; clearing the time afterwards cancels
                    // any such request. Here m_bOnline is still false, so the order also keeps the
                    // restart logic out of this start.
                    m_ReactivateOnlineTime = DateTime.MinValue;
                }
                m_bOnline = true;
                applicationControlManager.onIsOnlineChanged();
            }
        }
        /// <summary>
        /// Three steps, each advanced by the completion of the previous one: stop online mode,
        /// disconnect at the top of the queue, then finish. goOfflineAndOnline finishes by going
        /// online again. The online-changed notice is raised outside the lock.
        /// </summary>
        private void goOffline(TCommunicationCommand a_command)
        {
            bool bOnlineChanged = false;
            lock (m_ReactivateOnlineTimeLockObject)
            {
                if (m_GoOfflineStep == GoOfflineStep.GO_OFFLINE)
                {
                    // Cancels any pending restart so onlineTimerTick cannot start online mode
                    // again while it is being stopped.
                    m_ReactivateOnlineTime = DateTime.MinValue;
                    m_GoOfflineStep++;
                    stopOnlineMode(a_command);
                    m_bOnline = false;
                    m_bOnlineWaitForDeviceReconnect = false;
                    bOnlineChanged = true;
                }
                else if (m_GoOfflineStep == GoOfflineStep.DISCONNECT_FROM_DEVICE)
                {
                    m_GoOfflineStep++;
                    disconnect(m_onlineModeConnectGuid, null, a_command, true, null);
                }
                else if (m_GoOfflineStep == GoOfflineStep.GO_ONLINE_AGAIN)
                {
                    //reset
                    m_GoOfflineStep = GoOfflineStep.GO_OFFLINE;
                    if (a_command == TCommunicationCommand.goOfflineAndOnline)
                    {
                        doCommunication(TCommunicationCommand.goOnline);
                    }
                }
            }
            if (bOnlineChanged)
            {
                applicationControlManager.onIsOnlineChanged();
            }
        }
        /// <summary>
        /// Four steps, each advanced by the completion of the previous command: stop online mode,
        /// disconnect, reconnect, then mark the wait. m_bOnline is never touched, so the
        /// application stays in online mode. Example: after a DEVICE_NOT_CONNECTED report, three
        /// commands run and then m_bOnlineWaitForDeviceReconnect becomes true. onlineTimerTick
        /// watches for the device and then runs goOfflineAndOnline.
        /// </summary>
        private void onlineWaitForDeviceReconnect()
        {
            switch (m_OnlineWaitForDeviceStep)
            {
                case OnlineWaitStep.STOP_ONLINE:
                    stopOnlineMode(TCommunicationCommand.onlineWaitForDeviceReconnect);
                    m_OnlineWaitForDeviceStep++;
                    break;
                case OnlineWaitStep.DISCONNECT:
                    disconnect(m_onlineModeConnectGuid, null, TCommunicationCommand.onlineWaitForDeviceReconnect, true, null);
                    m_OnlineWaitForDeviceStep++;
                    break;
                case OnlineWaitStep.CONNECT:
                    //connect without verifying parameters
                    connect(false, m_onlineModeConnectGuid, null, TCommunicationCommand.onlineWaitForDeviceReconnect, true, null);
                    m_OnlineWaitForDeviceStep++;
                    break;
                case OnlineWaitStep.WAIT_FOR_DEVICE:
                    m_bOnlineWaitForDeviceReconnect = true;
                    // Returns to the idle value, which onlineModeProblem also uses to tell that no
                    // wait is under way.
                    m_OnlineWaitForDeviceStep = OnlineWaitStep.STOP_ONLINE;
                    break;
                default:
                    throw new Exception("Unknown m_OnlineWaitForDeviceStep value!");
            }
        }
        /// <summary>
        /// Two calls per write. The first takes the pending node, detaches the before-change
        /// handler and queues the write. The completion, successful or not, calls back here with
        /// the node now null, which resumes database processing.
        /// </summary>
        private void onlineWrite()
        {
            if (m_onlineWriteNode != null)
            {
                m_onlineWriteNode.treeItemParameter.beforeParameterValueChangedEvent -= currentEditParameter_beforeParameterValueChangedEvent;
                List<IBaseTreeNode> treeNodes = new List<IBaseTreeNode>() { m_onlineWriteNode };
                // Cleared before queuing so the completion's call takes the resume branch, and so
                // writeParameterNodeInOnlineMode accepts the next write.
                m_onlineWriteNode = null;
                communicationThread.addNewCommunicationCommand(
                    new CTV4WriteCommunicationCommand(treeNodes, false, false, null, true, false, TCommunicationCommand.onlineWrite, null, false, true, null));
            }
            else
            {
                communicationThread.resumeDatabaseProcessing();
            }
        }
        private void executeDelegate (Delegate a_delegate, object[] a_args)
        {
            // The delegate and its arguments travel as one state array, which
            // executeDelegateCallback unpacks on the communication thread's side.
            communicationThread.addNewCommunicationCommand(
                new CTV4ExecuteDelegateCommand(new CTV4ExecuteDelegateCommandDelegate(executeDelegateCallback), new object[] { a_delegate, a_args }, TCommunicationCommand.executeDelegate, null, true));
        }
        /// <summary>
        /// Two steps. When the server is not connected, the first call queues a server connect and
        /// returns, and its completion calls back here to show the dialog. When the server is
        /// already connected, the dialog is queued in the same call. The step is reset after
        /// queuing the dialog.
        /// </summary>
        private void showConnectionDlg(asyncCommunicationDelegate a_callback, object a_tag)
        {
            if (m_ShowConnectionDlgStep == ShowConnectionDlgStep.CONNECT_TO_SERVER)
            {
                m_ShowConnectionDlgStep++;
                if (!communicationThread.isServerConnected)
                {
                    CTV4ConnectToServerCommunicationCommand cc = new CTV4ConnectToServerCommunicationCommand(TCommunicationCommand.showConnectionDlg, a_callback, new object[] { a_callback, a_tag }, false, a_tag);
                    communicationThread.addNewCommunicationCommand(cc);
                    return;
                }
            }
            CTV4ShowDialogCommunicationCommand command =
                new CTV4ShowDialogCommunicationCommand(CTV4ShowDialogCommunicationCommand.TComunicationDialogType.connectionDialog, a_callback, new object[] { a_callback, a_tag }, true, a_tag);
            communicationThread.addNewCommunicationCommand(command);
            
            m_ShowConnectionDlgStep = ShowConnectionDlgStep.CONNECT_TO_SERVER;
        }
        /// <summary>
        /// Same two-step pattern as showConnectionDlg, for the addressing dialog.
        /// </summary>
        private void showAddressingDlg(asyncCommunicationDelegate a_callback, object a_tag)
        {
            if (m_ShowAddressingDlgStep == ShowAddressingDlgStep.CONNECT_TO_SERVER)
            {
                m_ShowAddressingDlgStep++;
                if (!communicationThread.isServerConnected)
                {
                    CTV4ConnectToServerCommunicationCommand cc = new CTV4ConnectToServerCommunicationCommand(TCommunicationCommand.showAddressingDlg, a_callback, new object[] { a_callback, a_tag }, false, a_tag);
                    communicationThread.addNewCommunicationCommand(cc);
                    return;
                }
            }
            CTV4ShowDialogCommunicationCommand command =
                new CTV4ShowDialogCommunicationCommand(CTV4ShowDialogCommunicationCommand.TComunicationDialogType.addressingDialog, a_callback, new object[] { a_callback, a_tag }, true, a_tag);
            communicationThread.addNewCommunicationCommand(command);

            m_ShowAddressingDlgStep = ShowAddressingDlgStep.CONNECT_TO_SERVER;
        }
		/// <summary>
		/// Single step: the dialog is queued without connecting to the server first.
		/// </summary>
		private void showServerDlg(asyncCommunicationDelegate a_callback, object a_tag)
		{
			CTV4ShowDialogCommunicationCommand command = 
				new CTV4ShowDialogCommunicationCommand (CTV4ShowDialogCommunicationCommand.TComunicationDialogType.serverDialog, a_callback, new object [] {a_callback, a_tag}, true, a_tag);
			communicationThread.addNewCommunicationCommand (command);
		}
        /// <summary>
        /// Cancels a parameter change that arrives off the UI thread (invoke required) or while the
        /// communication thread is inside an online invoke. Only changes made directly on the UI
        /// thread outside such an invoke go through.
        /// </summary>
        private void currentEditParameter_beforeParameterValueChangedEvent(IBaseParameter a_sender, CancelEventArgs a_args)
        {
            if (communicationThread.communicationManager.applicationControlManager.invokeObject.isInvokeRequired)
            {
                a_args.Cancel = true;
                return;
            }
            if (communicationThread.isInOnlineInvoke)
            {
                a_args.Cancel = true;
                return;
            }
        }

        /// <summary>
        /// Timer callback. It first moves itself to the UI thread, with the timer disarmed while
        /// the call is passed across. It then runs slot 0's cyclic action and re-arms for the next
        /// cycle.
        /// </summary>
        private void onlineCycleTimer(object o)
        {
            if (communicationThread.communicationManager.applicationControlManager.invokeObject.isInvokeRequired)
            {
                m_onlineCycleTimer.Change(Timeout.Infinite, Timeout.Infinite);
                communicationThread.communicationManager.applicationControlManager.invokeObject.invoke(new TimerCallback(onlineCycleTimer), o);
                return;
            }
            lock (m_ReactivateOnlineTimeLockObject)
            {
                // A pending restart, offline mode or an empty slot 0 each end the cycle without
                // re-arming; startOnlineMode arms the timer again later.
                if (m_ReactivateOnlineTime != DateTime.MinValue)
                {
                    return;
                }
                if (!isOnlineMode)
                {
                    return;
                }
                if (m_OnlineDirectoriesList[0] == null)
                {
                    return;
                }
                // A false result from the cyclic action takes the application out of online mode
                // entirely.
                if (!applicationControlManager.database.delayMethodInvoker.invokeActionMethod(m_OnlineDirectoriesList[0].treeItemDirectory.cyclicAction))
                {
                    doCommunication(TCommunicationCommand.goOffline);
                    return;
                }
                // cyclicTime is in seconds; for example, 5 re-arms the timer to fire once after
                // 5000 ms.
                m_onlineCycleTimer.Change(m_OnlineDirectoriesList[0].treeItemDirectory.cyclicTime * 1000, Timeout.Infinite);
            }
        }
        /// <summary>
        /// Reads slot 0 from the current directory, which may be null. The timer fires at once
        /// only when slot 0 is set and its cyclicTime is greater than 0. The command receives a copy of the list,
        /// so later changes to the list do not affect a command already queued.
        /// </summary>
        private void startOnlineMode(bool a_bInsertAtTopOfQueue)
        {
            m_OnlineDirectoriesList[0] = applicationControlManager.currentDirectory;
            if (m_OnlineDirectoriesList[0] != null && m_OnlineDirectoriesList[0].treeItemDirectory.cyclicTime > 0)
            {
                m_onlineCycleTimer.Change(0, Timeout.Infinite);
            }
            IBaseTreeNode[] directoryListCopy = new IBaseTreeNode[m_OnlineDirectoriesList.Count];
            m_OnlineDirectoriesList.CopyTo(directoryListCopy, 0);
            CTV4StartOnlineModeCommand command = new CTV4StartOnlineModeCommand(callbackHandlerGoOnline, directoryListCopy, TCommunicationCommand.goOnline, null, true);
            communicationThread.addNewCommunicationCommand(command, a_bInsertAtTopOfQueue);
            applicationControlManager.setInconsistentDeviceDataset();
        }
        /// <summary>
        /// A COPY_ACTION result while online schedules a restart after the reactivation delay
        /// instead of restarting at once.
        /// </summary>
        private void callbackHandlerGoOnline(AsyncCommResult a_result, bool a_bVersionConverted, object a_tag)
        {
            if (m_bOnline && a_result == AsyncCommResult.COPY_ACTION)
            {
                restartOnlineMode();
            }
        }
        /// <summary>
        /// Disarms the cycle timer and queues the stop. Neither m_bOnline nor
        /// m_ReactivateOnlineTime is changed, so callers that stay online can bring it back through
        /// restartOnlineMode.
        /// </summary>
        private void stopOnlineMode(TCommunicationCommand a_command)
        {
            m_onlineCycleTimer.Change(Timeout.Infinite, Timeout.Infinite);
            communicationThread.addNewCommunicationCommand(new CTV4StopOnlineModeCommand(a_command, null, true));
        }
        /// <summary>
        /// Skips a tick that arrives while the previous one is still running.
        /// </summary>
        private volatile bool m_bInOnlineTick = false;
        /// <summary>
        /// Called per tick by unshown code. It returns when invokeObject is null, refreshes the UI
        /// while online, and then either ends the reconnect wait or carries out a due restart.
        /// </summary>
        internal void onlineTimerTick()
        {
            if (communicationThread.communicationManager.applicationControlManager.invokeObject == null)
            {
                return;
            }
            if (m_bInOnlineTick)
            {
                return;
            }
            m_bInOnlineTick = true;
            try
            {
                if (m_bOnline)
                {
                    if (communicationThread.communicationManager.applicationControlManager.invokeObject.isInvokeRequired)
                    {
                        // fireEvents is passed to invokeObject.invoke when called off the UI
                        // thread, and called directly otherwise.
                        communicationThread.communicationManager.applicationControlManager.invokeObject.invoke(new methodInvoker(applicationControlManager.fireEvents));
                    }
                    else
                    {
                        applicationControlManager.fireEvents();
                    }
                    if (m_bOnlineWaitForDeviceReconnect)
                    {
                        if (communicationThread.isDeviceConnected)
                        {
                            m_bOnlineWaitForDeviceReconnect = false;
                            // The flag is cleared first so the next tick does not start a second
                            // goOfflineAndOnline while this one runs its three offline steps and
                            // then goOnline.
                            doCommunication(TCommunicationCommand.goOfflineAndOnline);
                        }
                    }
                    else
                    {
                        lock (m_ReactivateOnlineTimeLockObject)
                        {
                            if (m_ReactivateOnlineTime != DateTime.MinValue && (DateTime.Now > m_ReactivateOnlineTime))
                            {
                                // Appended rather than inserted at the top, unlike the first start
                                // in goOnline. Assigning slot 0 inside startOnlineMode schedules a
                                // new restart through CollectionChanged, so the time is cleared
                                // after the call, not before it.
                                startOnlineMode(false);
                                m_ReactivateOnlineTime = DateTime.MinValue;
                            }
                        }
                    }
                }
            }
            catch (IXRIRIO.CommunicationUtils.CGetLastErrorException)
            {
                // A failed call while the server is gone is reported as NO_SERVER_CONNECTION,
                // which communicationThread_onlineModeProblemEvent answers with goOffline. When
                // the server is still connected, the exception is ignored for this tick.
                if (!communicationThread.isServerConnected)
                {
                    communicationThread.onOnlineModeProblem(COnlineProblemEventArgs.OnlineModeProblemType.NO_SERVER_CONNECTION);
                }
                return;
            }
            finally
            {
                m_bInOnlineTick = false;
            }
        }

        /// <summary>
        /// Only one online write may be pending; a second call before onlineWrite has taken the
        /// first throws InvalidOperationException.
        /// </summary>
        internal void writeParameterNodeInOnlineMode(IBaseTreeNode a_ParameterTreeNode)
        {
            if (m_onlineWriteNode != null)
            {
                throw new InvalidOperationException();
            }
            m_onlineWriteNode = a_ParameterTreeNode;
            doCommunication(TCommunicationCommand.onlineWrite);
        }

        /// <summary>
        /// The search starts at 1 so slot 0 is never compared. Adding the same directory twice
        /// throws ArgumentException; the add itself schedules a restart while online.
        /// </summary>
        internal void addDirectoryToOnlineMode(IBaseDirectoryTreeNode a_directoryTreeNode)
        {
            for (int i = 1; i < m_OnlineDirectoriesList.Count; i++)
            {
                if (m_OnlineDirectoriesList[i] == a_directoryTreeNode)
                {
                    throw new ArgumentException("Directory is already added to the online-list!");
                }
            }
            m_OnlineDirectoriesList.Add(a_directoryTreeNode);
        }
        /// <summary>
        /// Removes the first match from slot 1 onward, so slot 0 can never be removed. Throws
        /// ArgumentException when the directory is not in the list.
        /// </summary>
        internal void removeDirectoryFromOnlineMode(IBaseDirectoryTreeNode a_directoryTreeNode)
        {
            for (int i = 1; i < m_OnlineDirectoriesList.Count; i++)
            {
                if (m_OnlineDirectoriesList[i] == a_directoryTreeNode)
                {
                    m_OnlineDirectoriesList.RemoveAt(i);
                    return;
                }
            }
            throw new ArgumentException("Directory is not in the online-list!");
        }

        /// <summary>
        /// Any change to the directory list, including writes to slot 0, schedules a restart while
        /// online and does nothing offline.
        /// </summary>
        void m_OnlineDirectoriesList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (m_bOnline)
            {
                restartOnlineMode();
            }
        }
        /// <summary>
        /// Each call moves the deadline forward instead of keeping the earlier one. Example: with a
        /// 2000 ms delay and changes at 0 s and 1.5 s, the restart runs on the first tick after 3.5
        /// s.
        /// </summary>
        private void restartOnlineMode()
        {
            lock (m_ReactivateOnlineTimeLockObject)
            {
                if (m_bOnline)
                {
                    m_ReactivateOnlineTime = DateTime.Now + REACTIVATE_ONLINE_DELAY;
                }
            }
        }

        /// <summary>
        /// Online polling is stopped first, so that stop command is queued ahead of the delegate.
        /// m_bOnline stays true, so executeDelegateCallback can schedule the restart.
        /// </summary>
        internal void beginExecuteDelegateInCommunicationThread(Delegate a_method, object[] a_args)
        {
            if (m_bOnline)
            {
                stopOnlineMode(TCommunicationCommand.executeDelegate);
            }
            doCommunication(TCommunicationCommand.executeDelegate, new object[] { a_method, a_args });
        }

        /// <summary>
        /// Unpacks the {delegate, args} state built by executeDelegate and runs it through
        /// reflection. If the delegate throws, the restart below is not scheduled.
        /// </summary>
        private void executeDelegateCallback(object a_state)
        {
            object[] commandArgs = (object[])a_state;
            Delegate dg = (Delegate)commandArgs[0];
            object[] args = (object[])commandArgs[1];
            dg.Method.Invoke(dg.Target, args);
            if (m_bOnline)
            {
                restartOnlineMode();
            }
        }


        internal event EventHandler<CParameterCommunicationEventArgs> readParametersEvent;
        internal event EventHandler<CParameterCommunicationEventArgs> writeParametersEvent;
        internal event EventHandler<CParameterCommunicationEventArgs> readOnlineParametersEvent;

        /// <summary>
        /// Lets subscribers narrow the set of parameters to read. They get the key list through
        /// invokeObject, and the dictionary is then trimmed to what they left.
        /// </summary>
        internal void invokeReadParametersEvent(COrderdDictionary<IBaseParameter, CTV4CommunicationParameter> a_commParametersDict)
        {
            if (readParametersEvent != null)
            {
                CParameterCommunicationEventArgs args = new CParameterCommunicationEventArgs(new List<IBaseParameter>(a_commParametersDict.Keys));
                applicationControlManager.invokeObject.invoke(readParametersEvent, applicationControlManager, args);
                updateCommParametersDict(a_commParametersDict, args);
            }
        }

        /// <summary>
        /// Same narrowing for parameters about to be written.
        /// </summary>
        internal void invokeWriteParametersEvent(COrderdDictionary<IBaseParameter, CTV4CommunicationParameter> a_commParametersDict)
        {
            if (writeParametersEvent != null)
            {
                CParameterCommunicationEventArgs args = new CParameterCommunicationEventArgs(new List<IBaseParameter>(a_commParametersDict.Keys));
                applicationControlManager.invokeObject.invoke(writeParametersEvent, applicationControlManager, args);
                updateCommParametersDict(a_commParametersDict, args);
            }
        }
        
        /// <summary>
        /// Same narrowing for parameters read in online mode.
        /// </summary>
        internal void invokeOnlineReadParametersEvent(COrderdDictionary<IBaseParameter, CTV4CommunicationParameter> a_commParametersDict)
        {
            if (readOnlineParametersEvent != null)
            {
                CParameterCommunicationEventArgs args = new CParameterCommunicationEventArgs(new List<IBaseParameter>(a_commParametersDict.Keys));
                applicationControlManager.invokeObject.invoke(readOnlineParametersEvent, applicationControlManager, args);
                updateCommParametersDict(a_commParametersDict, args);
            }
        }

        /// <summary>
        /// Keys missing from the handler's list are removed. The keys are copied with ToArray
        /// first, so the dictionary is not changed while it is being enumerated. A handler can only
        /// remove: adding a parameter that was not a key throws NotSupportedException. Example:
        /// keys {A, B, C}; the handler leaves [A, C], so B is removed; leaving [A, D] throws.
        /// </summary>
        private static void updateCommParametersDict(COrderdDictionary<IBaseParameter, CTV4CommunicationParameter> a_commParametersDict, CParameterCommunicationEventArgs a_args)
        {
            foreach (IBaseParameter parameter in a_commParametersDict.Keys.Where(parameter => !a_args.communicationParameters.Contains(parameter)).ToArray())
            {
                a_commParametersDict.Remove(parameter);
            }
            if (a_args.communicationParameters.Where(parameter => !a_commParametersDict.ContainsKey(parameter)).Any())
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Stores the node list, collects the dependent parameters and subscribes to their value
        /// changes so any change schedules an online restart. Returns the same set it keeps.
        /// </summary>
        internal HashSet<IBaseParameter> registerAutoReadOnlineTreeParameters(List<IBaseTreeNode> a_nodeList)
        {
            m_autoReadOrgTreeNodeList = a_nodeList;
            m_autoReadTreeParameters = findAutoReadOnlineTreeParameters(a_nodeList);
            foreach (IBaseParameter parameter in m_autoReadTreeParameters)
            {
                parameter.parameterValueChangedEvent += autoTreeDepParameterValueChangedEvent;
            }
            return m_autoReadTreeParameters;
        }

        /// <summary>
        /// Detaches the handlers and drops the set; a call with nothing registered returns at once.
        /// </summary>
        internal void unregsiterAutoReadOnlineTreeParameters()
        {
            if (m_autoReadTreeParameters == null)
                return;
            foreach (IBaseParameter parameter in m_autoReadTreeParameters)
            {
                parameter.parameterValueChangedEvent -= autoTreeDepParameterValueChangedEvent;
            }
            m_autoReadTreeParameters = null;
        }

        /// <summary>
        /// For each given node, it gathers the node itself, every node inside it when it is a
        /// directory, and every ancestor directory. For each of those it collects the parameters
        /// that the node's READ, WRITE, VISIBLE and LOCKED attributes depend on. Example: a
        /// parameter node P whose parent directory D has no parent yields {P, D}, and the
        /// dependencies of both are collected.
        /// </summary>
        private HashSet<IBaseParameter> findAutoReadOnlineTreeParameters(List<IBaseTreeNode> a_nodeList)
        {
            HashSet<IBaseParameter> resultList = new HashSet<IBaseParameter>();
            foreach (IBaseTreeNode treeNode in a_nodeList)
            {
                HashSet<IBaseTreeNode> nodes = new HashSet<IBaseTreeNode> { treeNode };
                if (treeNode.treeItemType == TTreeItemTypes.Directory)
                {
                    foreach (IBaseTreeNode node in ((CTV4DirectoryTreeNode)treeNode).getAllTreeNodesInDirectory(false))
                    {
                        if (!nodes.Contains(node))
                        {
                            nodes.Add(node);
                        }
                    }
                }
                // Walks parentDirectoryTreeNode until it is null, so every ancestor is included.
                for (IBaseDirectoryTreeNode parentNode = treeNode.parentDirectoryTreeNode; parentNode != null; parentNode = parentNode.parentDirectoryTreeNode)
                {
                    nodes.Add(parentNode);
                }

                foreach (IBaseTreeNode node in nodes)
                {
                    IEnumerable<IBaseParameter> readDepParameters = applicationControlManager.database.currentTreeTable.getDependentParameters("READ", node.id, TDependencyResolveFlags.DependentOfCurrentValues);
                    IEnumerable<IBaseParameter> writeDepParameters = applicationControlManager.database.currentTreeTable.getDependentParameters("WRITE", node.id, TDependencyResolveFlags.DependentOfCurrentValues);
                    IEnumerable<IBaseParameter> visibleDepParameters = applicationControlManager.database.currentTreeTable.getDependentParameters("VISIBLE", node.id, TDependencyResolveFlags.DependentOfCurrentValues);
                    IEnumerable<IBaseParameter> lockedDepParameters = applicationControlManager.database.currentTreeTable.getDependentParameters("LOCKED", node.id, TDependencyResolveFlags.DependentOfCurrentValues);
                    foreach (IBaseParameter parameter in readDepParameters.Concat(writeDepParameters.Concat(visibleDepParameters.Concat(lockedDepParameters))))
                    {
                        if (!resultList.Contains(parameter))
                        {
                            resultList.Add(parameter);
                        }
                    }
                }
            }
            // Adds the VISIBLE dependencies of every directory in the tree table, whether or not
            // it was among the given nodes.
            foreach (IBaseTreeNode node in applicationControlManager.database.currentTreeTable.nodeList.Where(tn => tn.treeItemType == TTreeItemTypes.Directory))
            {
                foreach (IBaseParameter parameter in applicationControlManager.database.currentTreeTable.getDependentParameters("VISIBLE", node.id, TDependencyResolveFlags.DependentOfCurrentValues))
                {
                    if (!resultList.Contains(parameter))
                    {
                        resultList.Add(parameter);
                    }
                }
            }
            return resultList;
        }

        /// <summary>
        /// Any change to a tracked dependent parameter schedules an online restart after the
        /// reactivation delay.
        /// </summary>
        private void autoTreeDepParameterValueChangedEvent(IBaseParameter a_sender, EventArgs a_args)
        {
            restartOnlineMode();
        }

        public void Dispose()
        {
            communicationThread.Dispose();
        }
    }
}
