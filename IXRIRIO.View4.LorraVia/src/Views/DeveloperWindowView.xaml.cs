/*
 * Code-behind for the developer window; the constructor only loads its XAML, and LorraViaItem sets
 * the owner, title and view model.
 */
using System.Runtime.InteropServices;
using System.Windows;

namespace IXRIRIO.View4.LorraVia.Views
{
    /// <summary>
    /// Interaction logic for DeveloperWindowView.xaml
    /// </summary>
    [Guid("7C1923ED-DAC3-451C-9913-5AA013D44544")]
    public partial class DeveloperWindowView : Window
    {
        public DeveloperWindowView()
        {
            InitializeComponent();
        }
    }
}
