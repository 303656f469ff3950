/*
 * Code-behind for a dialog window; its constructor only builds the XAML-defined layout and adds no
 * logic of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.Trovis5007_TV4.Views
{
    /// <summary>
    /// Interaktionslogik für CFillingLevelEvaluationDialogView.xaml
    /// </summary>
    public partial class CFillingLevelEvaluationDialogView : Window
    {
        public CFillingLevelEvaluationDialogView()
        {
            InitializeComponent();
        }
    }
}
