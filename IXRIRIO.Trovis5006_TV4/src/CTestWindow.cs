/*
 * Drives a test dialog that polls a device through an asynchronous communication adapter, showing
 * an analog current value and two limit states and letting the user write them back. A one-second
 * dispatcher timer starts each exchange, and the read, write and error result handlers continue a
 * chain of commands, so only one request is outstanding at a time: m_bCommandInQueue marks it and
 * m_nCommand says which step the next result belongs to. A read runs current, then min limit, then
 * max limit, and a write after the send button runs the same three steps. When no read or write is
 * due, a trigger-on write goes out every few seconds. Closing sends a trigger-off write and
 * cancels itself until pending results have come back, then detaches the handlers and disposes the
 * adapter.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.StandardTrovisCommonTools3;

namespace IXRIRIO.Trovis5006_TV4
{
    // *****************************************************************************
    // class CTestWindow
    // -----------------
    //
    // Methods
    // Name
    // Window_Loaded
    // m_communication_readAsyncResultEvent
    // m_communication_errorResultEvent
    //
    // *****************************************************************************
    public partial class CTestWindow : Window
    {
        /// <summary>
        /// Registered as dependency properties so the limit states, the read flag and the current
        /// value can take part in WPF binding and change notification; they default to false and
        /// 0.0.
        /// </summary>
        public static DependencyProperty isMinLimitOnProperty = DependencyProperty.Register("isMinLimitOn", typeof(bool), typeof(CTestWindow), new FrameworkPropertyMetadata(false));
        public static DependencyProperty isMaxLimitOnProperty = DependencyProperty.Register("isMaxLimitOn", typeof(bool), typeof(CTestWindow), new FrameworkPropertyMetadata(false));
        public static DependencyProperty isDeviceReadProperty = DependencyProperty.Register("isDeviceRead", typeof(bool), typeof(CTestWindow), new FrameworkPropertyMetadata(false));
        public static DependencyProperty currentValueProperty = DependencyProperty.Register("currentValue", typeof(double), typeof(CTestWindow), new FrameworkPropertyMetadata(0.0));

        // Define commands for talking with device
        internal enum TCommunicationCommand
        {
            /// <summary>
            /// CMD_NONE means no chain step is active; a read or write result that arrives while it
            /// is set falls into the handler's default case and throws NotSupportedException.
            /// </summary>
            CMD_NONE = 0,
            /// <summary>
            /// CMD_MIN_LIMIT, CMD_MAX_LIMIT and CMD_CURRENT each name both a read step and a write
            /// step; which handler receives the result decides which chain continues.
            /// </summary>
            CMD_MIN_LIMIT = 1,
            CMD_MAX_LIMIT = 2,
            CMD_CURRENT = 3,
            /// <summary>
            /// The trigger commands are single writes whose result ends the chain at once in the
            /// write result handler.
            /// </summary>
            CMD_TRIGGER_ON = 4,
            CMD_TRIGGER_OFF = 5
        }

        // Define values sent to device
        private const int TRIGGER_OFF = 0;
        /// <summary>
        /// Trigger values written to commandTrigger: on is sent from the timer, off once while
        /// closing.
        /// </summary>
        private const int TRIGGER_ON = 1;
        /// <summary>
        /// Raw limit values as the device reports them: LIMIT_STATE_OFF (0) makes a limit show as
        /// on, and LIMIT_STATE_ON (1) makes it show as off.
        /// </summary>
        private const int LIMIT_STATE_OFF = 0;
        private const int LIMIT_STATE_ON = 1;
       
        // Define internal TrovisCommunicationVariables
        private IEasyCommunicationAdapter m_communication;
        /// <summary>
        /// Set in Window_Closing; after that every result or error closes the window instead
        /// of continuing.
        /// </summary>
        private bool m_bClosing;
        /// <summary>
        /// Step whose result is expected next; the result handlers switch on it to choose the
        /// following request, and Window_Closing compares it with CMD_TRIGGER_OFF to tell whether
        /// the final write has already been sent.
        /// </summary>
        private TCommunicationCommand m_nCommand;
        /// <summary>
        /// True from the moment a request is issued until its result or an error arrives; while it
        /// is set the timer skips its tick and Window_Closing cancels the close, which keeps
        /// requests strictly one at a time.
        /// </summary>
        private bool m_bCommandInQueue;
        /// <summary>
        /// Set by the send button and consumed by the next free timer tick, so a click during a
        /// pending request is delayed rather than lost, and several clicks collapse into one write.
        /// </summary>
        private bool m_bWriteData;
        /// <summary>
        /// Never cleared once an error sets it, so a later close skips the trigger-off write and
        /// closes at once.
        /// </summary>
        private bool m_bCommunicationError;

        // Variables for general communication
        private IApplicationInfo m_appInfo;
        private string m_strApplicationTitle;

        //Cyclic triggering of device
        private static System.Windows.Threading.DispatcherTimer m_timer;
        /// <summary>
        /// Counts timer ticks; it keeps counting while a request is pending and is reset only when
        /// a trigger-on write is sent.
        /// </summary>
        private uint m_nSeconds;

        // Localisation
        public string minLimitGroup { get; set; }
        public string maxLimitGroup { get; set; }
        /// <summary>
        /// commandTrigger and the three command strings below are the item names passed to
        /// readAsync and writeAsync, one for each device value.
        /// </summary>
        public string commandTrigger { get; set; }
        public string commandMinLimit { get; set; }
        public string commandMaxLimit { get; set; }
        public string commandCurrent { get; set; }

        public bool isMinLimitOn
        {
            get { return (bool)this.GetValue(isMinLimitOnProperty); }
            set { this.SetValue(isMinLimitOnProperty, value); }
        }
        public bool isMaxLimitOn
        {
            get { return (bool)this.GetValue(isMaxLimitOnProperty); }
            set { this.SetValue(isMaxLimitOnProperty, value); }
        }
        public bool isDeviceRead
        {
            get { return (bool)this.GetValue(isDeviceReadProperty); }
            set { this.SetValue(isDeviceReadProperty, value); }
        }
        /// <summary>
        /// Current on a 4 to 20 scale: the device exchanges a 0 to 1 fraction, so 0.5 from the
        /// device shows as 0.5 * 16 + 4 = 12, and 20 is written back as (20 - 4) / 16 = 1.
        /// </summary>
        public double currentValue
        {
            get { return (double)this.GetValue(currentValueProperty); }
            set { this.SetValue(currentValueProperty, value); }
        }

        // *****************************************************************************
        // Method: CTestWindow (constructor)
        //
        // ****************************************************************************/
        public CTestWindow(IEasyCommunicationAdapter a_communication, IApplicationInfo a_appInfo)
        {
            // InitializeComponent must run first so the named controls exist; the icon is copied
            // from the application's main window, which must already be set.
            this.InitializeComponent();
            this.Icon = Application.Current.MainWindow.Icon;
            CStaticLanguage.rm.translateControl(this);

            // Set control values from localized srings
            this.DataContext = this;
            m_communication = a_communication;
            m_appInfo = a_appInfo;
            m_strApplicationTitle = m_appInfo.applicationTitle;
            
            // All state starts idle: no request queued, no write pending, no error, tick count
            // zero; isDeviceRead stays false until the first read chain reaches its max limit
            // step.
            isDeviceRead = false;
            m_bClosing = false;
            m_nCommand = TCommunicationCommand.CMD_NONE;
            m_bCommandInQueue = false;
            m_bWriteData = false;
            m_bCommunicationError = false;
            m_nSeconds = 0;
        }

        // *****************************************************************************
        // Method: Window_Loaded
        //
        // *****************************************************************************
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Reset event handlers and dispatcher
            // needed so to handle communication from the main thread
            m_ctrlTestMinLimitGroupBox.Header = minLimitGroup;
            m_ctrlTestMaxLimitGroupBox.Header = maxLimitGroup;
            m_ctrlTestCurrentValueTextBox.Text = "???";
            // Results come back through this invoke object; the three handlers attached here are
            // removed again in Window_Closing.
            m_communication.invokeObject = (CWPFInvokeWrapper)this;
            m_communication.readAsyncResultEvent += new ReadResultEventHandler(m_communication_readAsyncResultEvent);
            m_communication.writeAsyncResultEvent += new WriteResultEventHandler(m_communication_writeAsyncResultEvent);
            m_communication.errorResultEvent += new ErrorEventHandler(m_communication_errorResultEvent);

            //create a timer
            m_timer = new System.Windows.Threading.DispatcherTimer();
            // attach event handler first
            m_timer.Tick += new EventHandler(OnTimedEvent);
            //set timer interval in seconds 
            m_timer.Interval = new TimeSpan(0, 0, 1);
            //start timer
            m_timer.Start();
        }
       
        // *****************************************************************************
        // Method: OnTimedEvent
        //
        // *****************************************************************************
        private void OnTimedEvent(Object sender, EventArgs e)
        {
            // Every second
            m_nSeconds++;

            // A pending request blocks every action, but the tick counter has already advanced, so
            // a trigger can fall due on the first free tick.
            if (m_bCommandInQueue == true)
            {
                return;
            }
            else if (isDeviceRead == false
                && m_nSeconds > 1)
            {
                // First read when starting window
                m_bCommandInQueue = true;
                // The earliest this read goes out is the second tick, and it keeps priority over
                // writes and triggers until isDeviceRead becomes true.
                m_nCommand = TCommunicationCommand.CMD_CURRENT;
                // Read data from target device - call-by-reference
                m_communication.readAsync(commandCurrent);
            }
            else if (m_bWriteData == true)
            {
                // The flag is cleared before sending so one click yields one write chain (current,
                // then min limit, then max limit), with each later step started by the previous
                // write result.
                m_bWriteData = false;
                m_bCommandInQueue = true;
                m_nCommand = TCommunicationCommand.CMD_CURRENT;
                // Write data to target device - call-by-reference
                m_communication.writeAsync(commandCurrent, (currentValue - 4.0) / 16.0);
            }
            else if(m_nSeconds >= 5)
            {
                // Reached only when no read or write is due; because the counter resets here,
                // successive trigger-on writes are at least five ticks apart, plus any ticks spent
                // waiting on other requests.
                m_nSeconds = 0;
                m_bCommandInQueue = true;
                m_nCommand = TCommunicationCommand.CMD_TRIGGER_ON;
                // Write data to target device - call-by-reference
                m_communication.writeAsync(commandTrigger, TRIGGER_ON);
            }
        }

        // *****************************************************************************
        // Method: Async Read Result Event
        //
        // *****************************************************************************
        private void m_communication_readAsyncResultEvent(object a_Sender, IReadItemEventArg a_ReadEventArgs)
        {
            // Cleared first so that a following Close() or the next request in the chain is not
            // blocked by the result just received.
            m_bCommandInQueue = false;
            // While closing, the chain is not continued; Close() re-enters Window_Closing, which
            // then either sends the trigger-off write or finishes closing.
            if (m_bClosing)
            {
                Close();
                return;
            }

            // Handle values sent by device
            switch (m_nCommand)
            {
                case TCommunicationCommand.CMD_CURRENT:
                    // Scale incoming signal
                    currentValue = (double)a_ReadEventArgs.doubleValue * 16.0 + 4.0;
                    // Each read result issues the next read itself and marks it queued, so the
                    // timer stays idle until the max limit read ends the chain.
                    m_nCommand = TCommunicationCommand.CMD_MIN_LIMIT;
                    m_bCommandInQueue = true;
                    m_communication.readAsync(commandMinLimit);
                    break;
                case TCommunicationCommand.CMD_MIN_LIMIT:
                    if (a_ReadEventArgs.intValue == LIMIT_STATE_OFF)
                    {
                        // Min limit is on if signal is 0
                        isMinLimitOn = true;
                    }
                    else
                    {
                        // Min limit is off if signal is 1
                        isMinLimitOn = false;
                    }
                    m_nCommand = TCommunicationCommand.CMD_MAX_LIMIT;
                    m_bCommandInQueue = true;
                    m_communication.readAsync(commandMaxLimit);
                    break;
                case TCommunicationCommand.CMD_MAX_LIMIT:
                    if (a_ReadEventArgs.intValue == LIMIT_STATE_OFF)
                    {
                        // Max limit is on if signal is 0
                        isMaxLimitOn = true;
                    }
                    else
                    {
                        // Max limit is off if signal is 1
                        isMaxLimitOn = false;
                    }
                    // The chain ends without a new request, leaving m_bCommandInQueue false so the
                    // timer can trigger or write again; isDeviceRead set to true stops the startup
                    // read from repeating.
                    m_nCommand = TCommunicationCommand.CMD_NONE;
                    isDeviceRead = true;
                    break;
                default:
                    throw new NotSupportedException();
            }
        }

        // *****************************************************************************
        // Method: Async Error Result Event
        //
        // ****************************************************************************/
        private void m_communication_errorResultEvent(object a_Sender, IErrorEventArg a_EventArgs)
        {
            // With the error flag set and the queue flag cleared, a later close completes at once
            // without sending trigger off.
            m_bCommunicationError = true;
            m_bCommandInQueue = false;
            // Stop cyclic communication
            m_timer.Stop();
            // An error during closing ends the close sequence at once instead of waiting for the
            // trigger-off result.
            if (m_bClosing)
            {
                Close();
                return;
            }

            // Show error message
            string strLine1, strLine2;
            // The error text is split into the two lines the message box provider takes; the
            // provider is fetched from the application info by name each time an error arrives.
            CEdit.splitMessageBoxText(a_EventArgs.error, out strLine1, out strLine2);
            IMessageBoxProvider msgBox;
            msgBox = (IMessageBoxProvider)m_appInfo.getAdditionalValue("MessageBoxProvider");
            msgBox.Show(strLine1, strLine2, m_strApplicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Stop, ProviderMessageBoxDefaultButton.Button1);
        }

        // *****************************************************************************
        // Method: m_communication_writeAsyncResultEvent
        //
        // *****************************************************************************
        private void m_communication_writeAsyncResultEvent(object a_Sender, IWriteItemEventArg a_EventArgs)
        {
            m_bCommandInQueue = false;
            // As with reads, a result during closing skips the rest of the write chain.
            if (m_bClosing)
            {
                Close();
                return;
            }

            // Send next command to device
            switch (m_nCommand)
            {
                case TCommunicationCommand.CMD_CURRENT:
                    m_nCommand = TCommunicationCommand.CMD_MIN_LIMIT;
                    m_bCommandInQueue = true;
                    // The limit states are written in the same inverted form as they are read: on
                    // sends 0 and off sends 1.
                    if (isMinLimitOn == true)
                    {
                        m_communication.writeAsync(commandMinLimit, LIMIT_STATE_OFF);
                    }
                    else
                    {
                        m_communication.writeAsync(commandMinLimit, LIMIT_STATE_ON);
                    }
                    break;
                case TCommunicationCommand.CMD_MIN_LIMIT:
                    m_nCommand = TCommunicationCommand.CMD_MAX_LIMIT;
                    m_bCommandInQueue = true;
                    if (isMaxLimitOn == true)
                    {
                        m_communication.writeAsync(commandMaxLimit, LIMIT_STATE_OFF);
                    }
                    else
                    {
                        m_communication.writeAsync(commandMaxLimit, LIMIT_STATE_ON);
                    }
                    break;
                case TCommunicationCommand.CMD_MAX_LIMIT:
                    // The max limit write ends the write chain; the trigger writes below likewise
                    // only return to idle.
                    m_nCommand = TCommunicationCommand.CMD_NONE;
                    break;
                case TCommunicationCommand.CMD_TRIGGER_ON:
                    m_nCommand = TCommunicationCommand.CMD_NONE;
                    break;
                case TCommunicationCommand.CMD_TRIGGER_OFF:
                    m_nCommand = TCommunicationCommand.CMD_NONE;
                    break;
                default:
                    throw new NotSupportedException();
            }
        }
    
        // *****************************************************************************
        // Method: m_ctrlTestSendButton_Click
        //
        // *****************************************************************************
        private void m_ctrlTestSendButton_Click(object sender, RoutedEventArgs e)
        {
            // Only a flag is set here; the actual write waits for the next timer tick with no
            // pending request, and once an error has stopped the timer it is never sent.
            m_bWriteData = true;
        }

        // *****************************************************************************
        // Method: Window_Closing
        //
        // *****************************************************************************
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Stop cyclic communication
            m_timer.Stop();
            // Closing is entered first from the user, and again through Close() in a result
            // handler: once for a command still pending at the user's close, and once the
            // trigger-off write has returned.
            if (m_nCommand != TCommunicationCommand.CMD_TRIGGER_OFF)
            {
                m_bClosing = true;
                // After a communication error no further command is sent and the window closes at
                // once. While another command is pending, the trigger-off write waits for its result.
                if (m_bCommunicationError == false && m_bCommandInQueue == false)
                {
                    // Trigger medium level device and set to measure mode
                    m_bCommandInQueue = true;
                    m_nCommand = TCommunicationCommand.CMD_TRIGGER_OFF;
                    m_communication.writeAsync(commandTrigger, TRIGGER_OFF);
                }
            }
            // Test if communication is ongoing
            if (m_bCommandInQueue == true)
            {
                // Communication is incoming - do not close window yet
                e.Cancel = true;
            }
            else
            {
                // Deactivate event handling
                m_communication.readAsyncResultEvent -= new ReadResultEventHandler(m_communication_readAsyncResultEvent);
                // Removing with new delegate instances detaches the handlers, because delegates
                // compare equal by target and method.
                m_communication.writeAsyncResultEvent -= new WriteResultEventHandler(m_communication_writeAsyncResultEvent);
                m_communication.errorResultEvent -= new ErrorEventHandler(m_communication_errorResultEvent);
                // The invoke object is cleared and the adapter disposed last, once no request is
                // still pending.
                m_communication.invokeObject = null;
                m_communication.Dispose();
            }
        }
    }
}
