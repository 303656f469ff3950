/*
 * Code-behind for the user database media view; its content comes from the matching XAML.
 */
using IXRIRIO.Trovis5007_TV4.UserDatabase.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.Trovis5007_TV4.UserDatabase.Views
{
    /// <summary>
    /// Interaction logic for CUserDatabaseMediaView.xaml
    /// </summary>
    public partial class CUserDatabaseMediaView : UserControl
    {
        public CUserDatabaseMediaView()
        {
            // InitializeComponent loads the XAML markup and must run before the control is used.
            InitializeComponent();
        }
    }
}
