/*
 * Code-behind for the standalone export window; the constructor loads its XAML, and
 * OpenAddOnWindow sets the content, icon, owner and title.
 */
using System.Runtime.InteropServices;
using System.Windows;

namespace IXRIRIO.View4.LorraVia.Views
{
    /// <summary>
    /// Interaction logic for RenvirexExportWindowView.xaml
    /// </summary>
    [Guid("B6466C44-C4E7-4080-92B5-70A78964D071")]
    public partial class RenvirexExportWindowView : Window
    {
        public RenvirexExportWindowView()
        {
            InitializeComponent();
        }
    }
}
