/*
 * Code-behind for the tank info view; everything beyond loading the XAML lives in markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.Trovis5007_TV4.UserDatabase.Views
{
    /// <summary>
    /// Interaction logic for CUserDatabaseTankInfoView.xaml
    /// </summary>
    public partial class CUserDatabaseTankInfoView : UserControl
    {
        public CUserDatabaseTankInfoView()
        {
            // Builds the element tree described by the XAML file.
            InitializeComponent();
        }
    }
}
