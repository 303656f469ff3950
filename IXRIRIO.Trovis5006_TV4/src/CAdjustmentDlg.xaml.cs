/*
 * This dialog reads one value from the device when it loads and sends zero or span adjustment
 * commands when buttons are clicked, all through an asynchronous communication adapter. The
 * adapter's result and error events update the bound value or report failures. A single flag marks
 * a pending request, and a close attempt made while it is set is cancelled and remembered. The
 * next result or error event then closes the window again. Only a close with nothing pending
 * unsubscribes the handlers, clears the invoke object and disposes the adapter.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using IXRIRIO;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.PureBaseTools;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.StandardTrovisCommonTools3;

//***********************************************************************************************************************************

namespace IXRIRIO.Trovis5006_TV4
{
    /// <summary>
    /// Interaction logic for CAdjustmentDlg.xaml
    /// </summary>
    public partial class CAdjustmentDlg : Window
    {
        /// <summary>
        /// Supplied by the creator but disposed by this dialog in Window_Closing, so it cannot be
        /// used after the dialog has closed.
        /// </summary>
        private IEasyCommunicationAdapter   m_communication = null;
        /// <summary>
        /// Set on the first close attempt so that the result and error handlers know to call Close
        /// once the pending request has finished.
        /// </summary>
        private bool                        m_bClosing = false;
        /// <summary>
        /// True from sending a read or write until its result or error event arrives; while it is
        /// true, Window_Closing cancels the close.
        /// </summary>
        private bool                        m_bCommandInQueue = false;
        private IApplicationInfo            m_appInfo = null;
        private string                      m_strApplicationTitle = "";


        //*******************************************************************************************************************************

        public CAdjustmentDlg (IEasyCommunicationAdapter a_communication, IApplicationInfo a_appInfo)

        {
            InitializeComponent();
            // Reads the icon from the application's main window, so a main window must already
            // exist.
            this.Icon = System.Windows.Application.Current.MainWindow.Icon;

            CStaticLanguage.rm.translateControl(this);

            // Binding to the window itself lets the XAML use isDeviceRead and dp100Value.
            DataContext = this;

            m_communication = a_communication;

            m_appInfo = a_appInfo;
            // Cached for the title of the error message box.
            m_strApplicationTitle = m_appInfo.applicationTitle;

            isDeviceRead = false;

            m_bClosing = false;
            m_bCommandInQueue = false;
        }


        //*******************************************************************************************************************************

        private void Window_Loaded (object sender, RoutedEventArgs e)
        {
            // The window is cast to CWPFInvokeWrapper and handed to the adapter; Window_Closing
            // sets this back to null before disposing the adapter.
            m_communication.invokeObject = (CWPFInvokeWrapper)this;
            // Handlers are attached on load and detached in Window_Closing; removing a new
            // delegate instance works because delegates compare equal by target and method.
            m_communication.readAsyncResultEvent += new ReadResultEventHandler(m_communication_readAsyncResultEvent);
            m_communication.writeAsyncResultEvent += new WriteResultEventHandler(m_communication_writeAsyncResultEvent);
            m_communication.errorResultEvent += new IXRIRIO.TV4Interfaces.ErrorEventHandler(m_communication_errorResultEvent);

            // The flag is set before the read starts, so a close during the read is deferred.
            m_bCommandInQueue = true;
            m_communication.readAsync(commandDP100);
        }


        
        //*******************************************************************************************************************************

        private void m_communication_readAsyncResultEvent (object a_Sender, IReadItemEventArg a_ReadEventArgs)
        {
            m_bCommandInQueue = false;

            // Only commandDP100 is ever read, so every read result is taken as the value to
            // display.
            dp100Value = a_ReadEventArgs.doubleValue;
            isDeviceRead = true;

            // A close was cancelled earlier while this read was pending; calling Close now passes
            // through Window_Closing and runs the cleanup.
            if (m_bClosing == true)
            {
                this.Close();
                return;
            }
        }


        //*******************************************************************************************************************************

        private void m_communication_errorResultEvent (object a_Sender, IXRIRIO.TV4Interfaces.IErrorEventArg a_EventArgs)
        {
            // An error also ends the pending request.
            m_bCommandInQueue = false;

            // While closing, the error is not shown and the window simply closes.
            if (m_bClosing == true)
            {
                this.Close();
                return;
            }

            string  strFirstMessageBoxText = "";
            string  strSecondMessageBoxText = "";
            // The error text is split into two parts for the message box provider, which is looked
            // up in the application info under "MessageBoxProvider".
            CEdit.splitMessageBoxText(a_EventArgs.error, out strFirstMessageBoxText, out strSecondMessageBoxText);
            ((IMessageBoxProvider)m_appInfo.getAdditionalValue("MessageBoxProvider")).Show(strFirstMessageBoxText, strSecondMessageBoxText, m_strApplicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Information, ProviderMessageBoxDefaultButton.Button1);
        }


        //*******************************************************************************************************************************

        private void m_communication_writeAsyncResultEvent (object a_Sender, IXRIRIO.TV4Interfaces.IWriteItemEventArg a_EventArgs)
        {
            m_bCommandInQueue = false;

            if (m_bClosing == true)
            {
                this.Close();
                return;
            }
        }


        //*******************************************************************************************************************************

        private void m_ctrlAdjustmentZeroSendButton_Click (object sender, RoutedEventArgs e)
        {
            m_bCommandInQueue = true;
            // The zero command is written with the value 0; the flag is set first so that closing
            // waits for the reply.
            m_communication.writeAsync(commandZero, 0);
        }


        //*******************************************************************************************************************************

        private void m_ctrlAdjustmentSpanSendButton_Click (object sender, RoutedEventArgs e)
        {
            m_bCommandInQueue = true;
            // Same as the zero button, but writes commandSpan.
            m_communication.writeAsync(commandSpan, 0);
        }


        //*******************************************************************************************************************************

        private void Window_Closing (object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The flag stays set on the repeated Close call made by a handler.
            if (m_bClosing == false)
            {
                m_bClosing = true;
            }

            // Cancelling here keeps the adapter alive until its reply arrives; the handler then
            // closes the window.
            if (m_bCommandInQueue == true)
            {
                e.Cancel = true;
                return;
            }

            m_communication.readAsyncResultEvent -= new ReadResultEventHandler(m_communication_readAsyncResultEvent);
            m_communication.writeAsyncResultEvent -= new WriteResultEventHandler(m_communication_writeAsyncResultEvent);
            m_communication.errorResultEvent -= new IXRIRIO.TV4Interfaces.ErrorEventHandler(m_communication_errorResultEvent);
            m_communication.invokeObject = null;
            // After disposal the adapter cannot be handed to another dialog.
            m_communication.Dispose();
        }


        //*******************************************************************************************************************************

        public string commandZero
        {
            get;
            set;
        }

        //*******************************************************************************************************************************

        public string commandSpan
        {
            get;
            set;
        }

        //*******************************************************************************************************************************

        public string commandDP100
        {
            get;
            set;
        }

        //*******************************************************************************************************************************

        #region depency properties

        public bool isDeviceRead
        {
            get { return (bool)GetValue(isDeviceReadProperty); }
            set { SetValue(isDeviceReadProperty, value); }
        }
        /// <summary>
        /// Defaults to false, so controls bound to it stay in the unread state until the first read
        /// result.
        /// </summary>
        public static DependencyProperty isDeviceReadProperty = DependencyProperty.Register("isDeviceRead",
                typeof(bool), typeof(CAdjustmentDlg), new FrameworkPropertyMetadata(false));
        //*******************************************************************************************************************************

        public double dp100Value
        {
            get { return (double)GetValue(dp100ValueProperty); }
            set { SetValue(dp100ValueProperty, value); }
        }
        /// <summary>
        /// Shows 0.0 until the first read result replaces it.
        /// </summary>
        public static DependencyProperty dp100ValueProperty = DependencyProperty.Register("dp100Value",
        typeof(double), typeof(CAdjustmentDlg), new FrameworkPropertyMetadata(0.0));

        #endregion
    }
}
