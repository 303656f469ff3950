/*
 * Shows a modal dialog that reports a caught exception. The static show method builds the window.
 * setException fills it from a generated error report and captures a screenshot file. The title
 * and owner come from the application's main window when it can be reached. The send-mail button
 * collects extra text and a screenshot choice, then starts sendMailThread on a separate STA
 * thread, which mails the report as an HTML attachment through MAPI and reports the outcome in a
 * message box. Closing the window deletes the screenshot file.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Reflection;

namespace IXRIRIO.CommonWPFControls
{
    /// <summary>
    /// Interaction logic for HandledExceptionDlg.xaml
    /// </summary>
    public partial class CHandledExceptionDlg : Window
    {
        // private members
        private string m_strScreenShotFile;
        /// <summary>
        /// The full report, shown in the text box and reused later as the mail text.
        /// </summary>
        private string m_strErrorMessage;

        /// <summary>
        /// Set from the email form in the button handler before the mail thread starts, which then
        /// reads it.
        /// </summary>
        private bool m_bSendScreenShot;
        private string m_strAddEmailText = "";

        // private constructor
        private CHandledExceptionDlg()
        {
            // The constructor is private, so show is the only way to create this dialog.
            InitializeComponent();

            // Hooking Closed here ties screenshot cleanup to every instance.
            Closed += new EventHandler(CHandledExceptionDlg_Closed);
        }

        // event handler
        private void CHandledExceptionDlg_Closed(object sender, EventArgs e)
        {
            if (m_strScreenShotFile != null && File.Exists(m_strScreenShotFile))
            {
                // The empty catch keeps a failed delete from propagating out of the Closed
                // handler.
                try
                {
                    // delete
                    File.Delete(m_strScreenShotFile);
                }
                catch
                {
                }
            }
        }

        // private functions
        private void setException(Exception a_exception)
        {
            // parent exceptions
            if (a_exception is TargetInvocationException)
            {
                // get inner exceptions
                a_exception = a_exception.InnerException;
            }

            // generate error report
            m_strErrorMessage = BaseTools.CErrorReportHelper.generateErrorReport(a_exception);

            // set error message, screenshot
            m_ctrlErrorMessageTextBox.Text = m_strErrorMessage;
            // The screenshot stays on disk until the window closes, so a mail started from the
            // dialog can attach it.
            m_strScreenShotFile = IXRIRIO.BaseTools.CErrorReportHelper.generateScreenShotFile();

            // set error message
            m_ctrlMainMessageTextBlock.Text = a_exception.Message;
        }

        // static public functions
        public static void show(Exception a_exception)
        {
            CHandledExceptionDlg l_dlg = new CHandledExceptionDlg();

            // set exception
            l_dlg.setException(a_exception);

            // get current module name
            string l_strModuleName = System.Diagnostics.Process.GetCurrentProcess().MainModule.ModuleName;

            // check application
            if (Application.Current != null && Application.Current.CheckAccess() && Application.Current.MainWindow != l_dlg)
            {
                // get main window title
                if (Application.Current.MainWindow != null)
                {
                    // The main window title replaces the process module name as the dialog title,
                    // but only on the application's thread and when the dialog is not itself the
                    // main window.
                    l_strModuleName = Application.Current.MainWindow.Title;
                }

                // check if set
                if (Application.Current.MainWindow != null && Application.Current.MainWindow.IsInitialized)
                {
                    // An owner is assigned only once that window is initialized; otherwise the
                    // dialog has no owner.
                    l_dlg.Owner = Application.Current.MainWindow;
                }
            }

            // set title
            l_dlg.Title = l_strModuleName;

            // show dialog
            try
            {
                // Blocks until the dialog closes.
                l_dlg.ShowDialog();
            }
            catch (Exception)
            {
                // do show dialog
                l_dlg.Owner = null;
                // If showing with an owner throws, the dialog is shown once more without one; a
                // second failure propagates to the caller.
                l_dlg.ShowDialog();
            }
        }

        // event handler
        private void m_ctrlSendEMailButton_Click(object sender, RoutedEventArgs e)
        {
            // show send mail dlg
            IXRIRIO.BaseTools.CEmailForm l_form = new IXRIRIO.BaseTools.CEmailForm();
            // Nothing is sent unless the form returns OK.
            if (l_form.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // get add text
                m_strAddEmailText = l_form.addText;
                m_bSendScreenShot = l_form.screenShoot;

                // start send mail thread
                System.Threading.Thread l_thread = new System.Threading.Thread(sendMailThread);

                // set thread state
                l_thread.SetApartmentState(System.Threading.ApartmentState.STA);

                // start thread
                l_thread.Start();
            }
        }

        /// <summary>
        /// The thread's apartment comes from SetApartmentState, called before Start in the button
        /// handler.
        /// </summary>
        [STAThread]
        private void sendMailThread()
        {
            // create mapi interface
            IXRIRIO.Win32Mapi.CMapi l_mapi = new IXRIRIO.Win32Mapi.CMapi();
            l_mapi.AddRecip("software_feedback@vendor.example", null, false);

            // create a temporary file
            string l_strTmpFile = Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) +
                "\\exception" + Guid.NewGuid().ToString("N") + ".html";

            // create mail text
            string l_strMailText = "User Description of the problem:\r\n" + m_strAddEmailText;
            // Example text: "User Description of the problem:\r\nIt froze\r\n\r\n" followed by the
            // report.
            l_strMailText += "\r\n\r\n" + m_strErrorMessage;

            // create html mail body
            string l_strMailBody = "<!DOCTYPE html PUBLIC \"-//W3C//DTD HTML 4.01 Transitional//EN\"><html><head></head><body>";
            // The plain text is converted to HTML so it can serve as the body of the attached
            // .html file.
            l_strMailBody += IXRIRIO.Win32Mapi.CMapi.convertToHTMLString(l_strMailText);
            l_strMailBody += "</body></html>";

            // write file
            StreamWriter l_writer = File.CreateText(l_strTmpFile);
            l_writer.Write(l_strMailBody);
            // The writer is closed before attaching, so the file holds all of its content.
            l_writer.Close();

            // add attachment
            l_mapi.Attach(l_strTmpFile);

            // add screenshot
            if (m_bSendScreenShot)
            {
                // Attached only when the user chose the screenshot option in the form.
                l_mapi.Attach(m_strScreenShotFile);
            }
            
            // send mail
            if (l_mapi.Send("Handled Exception Message Report:" + System.Windows.Forms.Application.ProductName, null) == false)
            {
                // The MAPI error text is appended directly after the sentence, with no separator.
                System.Windows.Forms.MessageBox.Show("Unable to send the e-mail." + l_mapi.Error(),
                    "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
            }
            else
            {
                // show message
                System.Windows.Forms.MessageBox.Show("Thank you for helping us improve our applications.\r\n" +
                            "\r\n" +
                            "An e-mail was generated using your default e-mail client.\r\n" +
                            "Check that the e-mail has been sent and is no longer saved in the client's outbox.",
                            "Thank You", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
            }

            // remove temporary file
            File.Delete(l_strTmpFile);
        }
    }
}
