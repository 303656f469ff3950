/*
 * Code-behind for an overview window that fills its eight column headers from the language string
 * table when it is built. It also refuses to close while its view model reports a queued read
 * command.
 */
using IXRIRIO.StandardTrovis5007_TV4;
using IXRIRIO.Trovis5007_TV4.ViewModels;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.Trovis5007_TV4.Views
{
    public partial class COverviewWindowView : Window
    {
        public COverviewWindowView(IXRIRIO.CoreObjects.IApplicationInfo a_applicationInfo)
        {
            this.InitializeComponent();

            // Header 0 falls back to an empty string when the lookup yields null, and it gets no
            // leading padding. Headers 1 to 7 are prefixed with two spaces.
            this.m_ctrlNameGridViewColumnHeader0.Content =
                CMediaResources.languageStrings["strOverviewGridViewColumnHeader0"] ?? "";
            this.m_ctrlNameGridViewColumnHeader1.Content = "  " +
                CMediaResources.languageStrings["strOverviewGridViewColumnHeader1"];
            this.m_ctrlNameGridViewColumnHeader2.Content = "  " +
                CMediaResources.languageStrings["strOverviewGridViewColumnHeader2"];
            this.m_ctrlNameGridViewColumnHeader3.Content = "  " + 
                CMediaResources.languageStrings["strOverviewGridViewColumnHeader3"];
            this.m_ctrlNameGridViewColumnHeader4.Content = "  " +
                CMediaResources.languageStrings["strOverviewGridViewColumnHeader4"];
            this.m_ctrlNameGridViewColumnHeader5.Content = "  " +
                CMediaResources.languageStrings["strOverviewGridViewColumnHeader5"];
            this.m_ctrlNameGridViewColumnHeader6.Content = "  " +
                CMediaResources.languageStrings["strOverviewGridViewColumnHeader6"];
            this.m_ctrlNameGridViewColumnHeader7.Content = "  " +
                CMediaResources.languageStrings["strOverviewGridViewColumnHeader7"];

            CStaticLanguage.rm.translateControl(this);
        }

        private void OverViewWindow_Closing(object a_sender, CancelEventArgs a_cancelEventArgs)
        {
            // The DataContext must be a COverviewWindowViewModel. If it is null or of another
            // type, this cast throws. Setting Cancel keeps the window open until the queue flag
            // clears.
            if (((COverviewWindowViewModel)this.DataContext).IsReadCommandInQueue)
                a_cancelEventArgs.Cancel = true;
        }
    }
}
