/*
 * Edits an integer bit field with one checkbox per CBitFieldEntry, each tied to its bit number.
 * The constructor builds the checkboxes from the initial value. Every check or uncheck rebuilds
 * the value and enables OK only when it equals one of the allowed combinations. getValue returns
 * the last value built.
 */
using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.TrovisCommonTools3
{
    /// <summary>
    /// Interaction logic for CBitFieldDialog.xaml
    /// </summary>
    public partial class CBitFieldDialog : Window
    {
        int m_nValue;
        CBitFieldEntry[] m_Entries;
        /// <summary>
        /// Whole values for which OK may be pressed, compared exactly against the rebuilt value.
        /// </summary>
        int []m_nAllowedCombinations;
        CheckBox[] m_ctrlCheckBoxes;

        public CBitFieldDialog(CBitFieldEntry[] a_Entries, int[] a_nAllowedCombinations, int a_nInitValue, string a_strName)
        {
            InitializeComponent();
            CStaticLanguage.rm.translateControl(this);
            Title = CStaticLanguage.rm.getString("CBitFieldDialog");

            m_ctrlNameTextBox.Text = a_strName;
            this.Owner = Application.Current.MainWindow;
            Icon = Application.Current.MainWindow.Icon;

            m_nAllowedCombinations = a_nAllowedCombinations;
            m_Entries = a_Entries;
            m_ctrlCheckBoxes = new CheckBox[m_Entries.Length];
            for (int i = 0; i < m_ctrlCheckBoxes.Length; i++)
            {
                m_ctrlCheckBoxes[i] = new CheckBox();
                m_ctrlCheckBoxes[i].Content = m_Entries[i].name;
                // A box is checked when its bit is set in the initial value; 5 (binary 101) checks
                // the entries for bits 0 and 2.
                m_ctrlCheckBoxes[i].IsChecked = ((a_nInitValue >> m_Entries[i].bitNr) & 1) == 1;
                m_ctrlCheckBoxes[i].Margin = new Thickness(5, 10, 5, 10);
                m_ctrlCheckBoxes[i].Checked += new RoutedEventHandler(CBitFieldDialog_CheckedChanged);
                m_ctrlCheckBoxes[i].Unchecked += new RoutedEventHandler(CBitFieldDialog_CheckedChanged);
                m_ctrlCheckBoxesPanel.Children.Add(m_ctrlCheckBoxes[i]);
            }
            // Checks the initial state once. Bits with no entry are dropped when the value is
            // rebuilt.
            checkValid();
        }

        void CBitFieldDialog_CheckedChanged(object sender, RoutedEventArgs e)
        {
            checkValid();
        }

        void checkValid()
        {
            // Entries sharing a bit number OR into the same bit.
            m_nValue = 0;
            for (int i = 0; i < m_ctrlCheckBoxes.Length; i++)
                if (m_ctrlCheckBoxes[i].IsChecked == true)
                    m_nValue |= 1 << m_Entries[i].bitNr;

            bool enable = false;
            foreach (int item in m_nAllowedCombinations)
                if (item == m_nValue)
                {
                    enable = true;
                    break;
                }
            m_ctrlOKButton.IsEnabled = enable;
        }

        /// <summary>
        /// Holds the value as of the last checkbox change, so it reflects the boxes as they were
        /// when the window closed.
        /// </summary>
        public int getValue() { return m_nValue; }

    }

    /// <summary>
    /// Pairs a bit position with the label shown on its checkbox.
    /// </summary>
    public class CBitFieldEntry
    {
        private int m_nBitNr;
        private string m_strName;

        public CBitFieldEntry(int a_nBitNr, string a_strName)
        {
            m_nBitNr = a_nBitNr;
            m_strName = a_strName;
        }

        public string name { get { return m_strName; } }
        public int bitNr { get { return m_nBitNr; } }
    }
}
