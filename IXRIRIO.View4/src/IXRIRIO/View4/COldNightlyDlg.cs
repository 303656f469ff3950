/*
 * Shows a dialog that counts down a wait time and offers to launch a nightly-update script. When
 * the window becomes visible, an animation runs the waitTime dependency property down to zero. The
 * update button is enabled only if a setup file exists on a fixed network share. Clicking it
 * starts a batch file from the program's folder and then kills this process.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Diagnostics;
using System.Reflection;
using System.IO;
using IXRIRIO.CoreDatabaseLogic;
using System.Windows.Media.Animation;
using IXRIRIO.CommonWPF4Controls;

namespace IXRIRIO.View4
{
    /// <summary>
    /// Interaction logic for COldNightlyDlg.xaml
    /// </summary>
    public partial class COldNightlyDlg : Window
    {

        public static readonly DependencyProperty waitTimeProperty = DependencyProperty.Register("waitTime", typeof(int), typeof(COldNightlyDlg), new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.None));


        public COldNightlyDlg()
        {
                        InitializeComponent();

                        m_ctrlUpdateButton.IsEnabled = File.Exists(@"\\buildshare.example\TROVIS-VIEW 4 Nightly\TROVIS-VIEW 4 Nightly Installation\AllNightly\Setup.exe");

            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(COldNightlyDlg_IsVisibleChanged);
        }

        void COldNightlyDlg_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.IsVisible == true)
            {
                // The duration is read from waitTime when the window becomes visible, so waitTime
                // must be set before showing. For example, 10 counts from 10 to 0 between seconds
                // 2 and 12, then holds at 0.
                Int32Animation da = new Int32Animation
                {
                    To = 0,
                    Duration = new Duration(new TimeSpan(0, 0, waitTime)),
                    BeginTime = new TimeSpan(0, 0, 2)
                };
                this.BeginAnimation(waitTimeProperty, da);
            }
        }


        public int waitTime
        {
            get { return (int)this.GetValue(waitTimeProperty); }
            set { this.SetValue(waitTimeProperty, value); }
        }

        private void m_ctrlOKWaitButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void m_ctrlUpdateButton_Click(object sender, RoutedEventArgs e)
        {
            ProcessStartInfo info = new ProcessStartInfo("updateNightly.bat");
            // The argument has the form moduleKey:currentVersionNr, joined with a colon.
            info.Arguments = CProgramm.database.moduleKey + ":" + CProgramm.database.versionTable.currentVersionNr.ToString();
            info.WorkingDirectory = System.IO.Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            info.UseShellExecute = true;
            Process.Start(info);

            // Kill ends the process at once, skipping normal window closing and application
            // shutdown.
            Process.GetCurrentProcess().Kill();
        }
    }
}
