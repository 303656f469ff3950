using System.Runtime.InteropServices;
using System.Windows.Controls;

namespace IXRIRIO.View4.LorraVia.Views
{
    /// <summary>
    /// Interaction logic for RenvirexExportView.xaml
    /// </summary>
    [Guid("E220FE75-111D-4F37-B123-7C499E7B0CD8")]
    public partial class RenvirexExportView : UserControl
    {
        /// <summary>
        /// Its Guid attribute carries the same value as LORRAVIA_WINDOW_GUID.
        /// </summary>
        public RenvirexExportView()
        {
            InitializeComponent();
        }
    }
}
