/*
 * Extends the base histogram view with a bottom row for picking an archive and a set within it.
 * createGuiObject wraps the base control in a DockPanel, fills the combobox with archive names and
 * wires both controls. Picking an archive pushes its index to the data core and resizes the slider
 * to that archive's set count. Moving the slider pushes the set index and shows the set's name.
 */
using IXRIRIO.StandardTrovisCommonSIF;
using IXRIRIO.CoreObjects;
using System.Windows.Controls;
using System.Windows;
using System.Xml.XPath;
using IXRIRIO.IGfAllBase;
using IXRIRIO.IGfWPF;
using IXRIRIO.TrovisCommonSIF;
using System.Windows.Threading;


namespace IXRIRIO.TrovisCommonPositionerSIF.Histogram
{
    public class CHistogramSIF_WPFGUI : CHistogramSIF_BaseWPFGUI
    {
        #region fields

        private Slider m_ctrlSelectionSlider = null;
        private ComboBox m_ctrlArchivCombobox = null;
        private DockPanel m_panel = null;
        private TextBlock m_ctrlArchivSetNameTextBlock = null;
        #endregion

        #region properties
        #endregion

        #region visual_elements_creation

        /// <summary>
        /// Direct cast, so it throws InvalidCastException when the base data core does not
        /// implement the archive interface.
        /// </summary>
        private IHistogramArchivSIF_DataCore histogramArchivDataCore
        {
            get { return (IHistogramArchivSIF_DataCore)base.IGfDataCore; }
        }

        protected override FrameworkElement createGuiObject()
        {
            FrameworkElement ctrl = base.createGuiObject();
            m_ctrlArchivCombobox = new ComboBox()
            {
                Margin = new Thickness(5),
            };
            for (int i = 0; i < histogramArchivDataCore.archivCount; i++)
            {
                this.m_ctrlArchivCombobox.Items.Add(histogramArchivDataCore.getArchivName(i));
            }

            // This Maximum is only a starting value; the combobox handler replaces it with the set
            // count minus one.
            m_ctrlSelectionSlider = new Slider()
            {
                Margin = new Thickness(5),
                Minimum = 0,
                Maximum = 11,
                TickFrequency = 1,
                LargeChange = 1,
                SmallChange = 1,
                MinWidth = 100,
                VerticalAlignment = VerticalAlignment.Center
            };

            m_ctrlSelectionSlider.ValueChanged += new System.Windows.RoutedPropertyChangedEventHandler<double>(m_ctrlSelectionSlider_ValueChanged);

            m_ctrlArchivSetNameTextBlock = new TextBlock()
            {
                Margin = new Thickness(5),
                VerticalAlignment = VerticalAlignment.Center
            };


            // The handler is attached before SelectedIndex is set, so selecting the first archive
            // already runs it when archives exist. The slider and the name text block must exist
            // by then, since the handler writes to both.
            m_ctrlArchivCombobox.SelectionChanged += m_ctrlArchivCombobox_SelectionChanged;
            m_ctrlArchivCombobox.SelectedIndex = 0;

            StackPanel headerPanel = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
                Margin = new Thickness(7, 0, 0, 0)
            };
            // The header is docked at the bottom and the base control is added last, so it fills
            // the remaining space, as a DockPanel fills with its last child by default.
            headerPanel.SetValue(DockPanel.DockProperty, Dock.Bottom);
            headerPanel.Children.Add(m_ctrlArchivCombobox);
            headerPanel.Children.Add(m_ctrlSelectionSlider);
            headerPanel.Children.Add(m_ctrlArchivSetNameTextBlock);

            m_panel = new DockPanel();
            m_panel.Children.Add(headerPanel);
            m_panel.Children.Add(ctrl);

            this.updateCurrentHistoramSet();

            return m_panel;
        }

        public override void onLanguageChanged()
        {
            base.onLanguageChanged();
            // Both indexes are saved because the archive names are rewritten in place. The
            // combobox is restored first: if its selection changes, its handler resets the slider
            // to 0, so the slider value is reapplied after it.
            int currentArchivIdx = this.m_ctrlArchivCombobox.SelectedIndex;
            int currentArchivSetIdx = (int)this.m_ctrlSelectionSlider.Value;

            for (int i = 0; i < histogramArchivDataCore.archivCount; i++)
            {
                this.m_ctrlArchivCombobox.Items[i] = histogramArchivDataCore.getArchivName(i);
            }
            this.m_ctrlArchivCombobox.SelectedIndex = currentArchivIdx;
            this.m_ctrlSelectionSlider.Value = currentArchivSetIdx;
        }


        #endregion

        #region GUI Events (e.g. user actions)

        private void m_ctrlArchivCombobox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // No selection (-1) leaves the data core and slider untouched.
            if (m_ctrlArchivCombobox.SelectedIndex < 0)
            {
                return;
            }

            histogramArchivDataCore.setArchivIndex(m_ctrlArchivCombobox.SelectedIndex);
            // The slider is reset before its maximum changes, keeping the value inside the new
            // range. For example, 4 sets give maximum 3, while a single set gives 0 and hides both
            // the slider and the name.
            this.m_ctrlSelectionSlider.Value = 0;
            this.m_ctrlSelectionSlider.Maximum = histogramArchivDataCore.archivSetCount - 1;
            if (this.m_ctrlSelectionSlider.Maximum == 0)
            {
                m_ctrlSelectionSlider.Visibility = Visibility.Hidden;
                m_ctrlArchivSetNameTextBlock.Visibility = Visibility.Hidden;
            }
            else
            {
                m_ctrlSelectionSlider.Visibility = Visibility.Visible;
                m_ctrlArchivSetNameTextBlock.Visibility = Visibility.Visible;
            }
            this.updateCurrentHistoramSet();
        }

        void m_ctrlSelectionSlider_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e)
        {
            this.updateCurrentHistoramSet();
        }

        /// <summary>
        /// The slider value is cast to int, dropping any fraction, and the same index is pushed to
        /// the data core and used to fetch the displayed name.
        /// </summary>
        private void updateCurrentHistoramSet()
        {
            this.histogramArchivDataCore.setArchivSetIndex((int)m_ctrlSelectionSlider.Value);
            m_ctrlArchivSetNameTextBlock.Text = this.histogramArchivDataCore.getArchivSetName((int)m_ctrlSelectionSlider.Value);
        }
        #endregion
    }
}
