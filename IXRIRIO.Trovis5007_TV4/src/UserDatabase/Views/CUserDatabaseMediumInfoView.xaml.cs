/*
 * Code-behind for the medium info view, whose layout and bindings are defined in XAML.
 */
using System.Windows;
using System.Windows.Controls;


namespace IXRIRIO.Trovis5007_TV4.UserDatabase.Views
{
    /// <summary>
    /// Interaction logic for CUserDatabaseMediumInfoView.xaml
    /// </summary>
    public partial class CUserDatabaseMediumInfoView : UserControl
    {
        public CUserDatabaseMediumInfoView()
        {
            // Loads the markup from the XAML file into this control instance.
            InitializeComponent();
        }
    }
}
