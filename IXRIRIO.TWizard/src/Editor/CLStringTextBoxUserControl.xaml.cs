/*
 * Edits a CLString exposed as a bindable dependency property and offers two menu actions on it.
 * The invariant action calls makeInvariant directly. The variant action opens the token dialog
 * over the string's resource manager and applies the chosen token.
 */
#define PORTABLE

using IXRIRIO; 
using System.ComponentModel; 
using System.Windows; 
using System.Windows.Controls; 
using IXRIRIO.BaseLayoutEngine; 
using IXRIRIO.BaseLayoutEngine.DataModel; 
using IXRIRIO.CommonWPFControls; 
using IXRIRIO.TurboDataSet;


namespace IXRIRIO.TWizard.Editor
{
    public partial class CLStringTextBoxUserControl : UserControl
    {
        /// <summary>
        /// Registered with a null default, so lstring has to be bound or set before either menu
        /// handler runs.
        /// </summary>
        public static readonly DependencyProperty lstringProperty =
                                               DependencyProperty.Register("lstring", typeof(CLString), typeof(CLStringTextBoxUserControl),
                                               new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None));

        public CLString lstring
        {
            get
            {
                return (CLString)this.GetValue(lstringProperty);
            }
            set
            {
                this.SetValue(lstringProperty, value);
            }
        }

        public CLStringTextBoxUserControl()
        {
            InitializeComponent();
        }

        private void m_ctrlMakeInvariantMenuItem_Click(object sender, RoutedEventArgs e)
        {
            lstring.makeInvariant();
        }

        private void m_ctrlMakeVariantMenuItem_Click(object sender, RoutedEventArgs e)
        {
            CEditLStringTokenDlg dlg = new CEditLStringTokenDlg(lstring.rm);
            // ShowDialog returns a nullable bool, and comparing it with true treats both false and
            // null as a cancel, which leaves the string unchanged.
            if (true == dlg.ShowDialog() )
            {
                lstring.makeVariant(dlg.token);
            }
            
        }


    }
}
