/*
 * Code-behind for the toolbar tray view: it loads its XAML and empties the search box when the box
 * is clicked.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.Trovis5007_TV4.UserDatabase.Views
{
    /// <summary>
    /// Interaction logic for CUserDatabaseToolBarTrayView.xaml.
    /// </summary>
    public partial class CUserDatabaseToolBarTrayView : UserControl
    {
        #region constructors

        public CUserDatabaseToolBarTrayView()
        {
            this.InitializeComponent();
        }

        #endregion constructors

        #region methods

        /// <summary>
        /// Setting Text raises the box's TextChanged event whenever the text actually changes, so
        /// anything filtering on that event sees the empty text.
        /// </summary>
        private void ToolBarSearchTextBox_Click(object sender, RoutedEventArgs e)
        {
            this.ToolBarSearchTextBox.Text = String.Empty;
        }

        #endregion methods
    }
}
