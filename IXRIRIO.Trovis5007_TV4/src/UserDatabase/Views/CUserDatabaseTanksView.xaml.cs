/*
 * Code-behind for the tanks view; it only loads the layout defined in its XAML.
 */
using System.Windows.Controls;

namespace IXRIRIO.Trovis5007_TV4.UserDatabase.Views
{
    /// <summary>
    /// Interaction logic for CUserDatabaseTanksView.xaml.
    /// </summary>
    public partial class CUserDatabaseTanksView : UserControl
    {
        public CUserDatabaseTanksView()
        {
            this.InitializeComponent();
        }
    }
}
