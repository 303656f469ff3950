/*
 * Code-behind for a dialog window whose constructor only loads the layout defined in its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.Trovis5007_TV4.Views
{
    /// <summary>
    /// Interaktionslogik für CDifferentialPressureEvaluationDialogView.xaml
    /// </summary>
    public partial class CDifferentialPressureEvaluationDialogView : Window
    {
        public CDifferentialPressureEvaluationDialogView()
        {
            InitializeComponent();
        }
    }
}
