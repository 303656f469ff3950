/*
 * Edits a shared CZoomFactor and CTextOption live: slider and combo box changes are written to
 * these objects at once, the starting values are captured on Loaded, and the cancel button's
 * handler restores them. The caller must assign zoomFactor and textOption before the window loads,
 * since Window_Loaded reads both. The two settings exclude each other: any zoom other than 100%
 * forces normal text, and choosing sharper or sharpest resets the zoom to 100%.
 */
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace IXRIRIO.CommonWPF4Controls
{
  /// <summary>
  /// Interaction logic for CZoomDlgEx.xaml
  /// </summary>
  public partial class CZoomDlgEx : Window
  {
    double m_fStartZoomFactor;
    TTextOption m_StartTextOption;

    public CZoomDlgEx()
    {
      InitializeComponent();
      IXRIRIO.CommonWPFControls.CWPFCommonLanguages.rm.translateControl(this);

      if (Application.Current != null && Application.Current.MainWindow != null)
      {
        this.Icon = Application.Current.MainWindow.Icon;
      }

      Title = IXRIRIO.CommonWPFControls.CWPFCommonLanguages.rm.getString("CZoomDlg.Title");

      // Each entry previews its mode by rendering its own label with those text options; the add
      // order must follow TTextOption, since the selected index is cast to that enum.
      TextBlock ctrlNormalTextOptions = new TextBlock();
      ctrlNormalTextOptions.Text = IXRIRIO.CommonWPFControls.CWPFCommonLanguages.rm.getString("strNormalTextOption");

      TextBlock ctrlSharperTextOptions = new TextBlock();
      ctrlSharperTextOptions.Text = IXRIRIO.CommonWPFControls.CWPFCommonLanguages.rm.getString("strSharperTextOption");
      ctrlSharperTextOptions.SetValue(TextOptions.TextFormattingModeProperty, System.Windows.Media.TextFormattingMode.Display);

      TextBlock ctrlSharpestTextOptions = new TextBlock();
      ctrlSharpestTextOptions.Text = IXRIRIO.CommonWPFControls.CWPFCommonLanguages.rm.getString("strSharpestTextOption");
      ctrlSharpestTextOptions.SetValue(TextOptions.TextFormattingModeProperty, System.Windows.Media.TextFormattingMode.Display);
      ctrlSharpestTextOptions.SetValue(TextOptions.TextRenderingModeProperty, System.Windows.Media.TextRenderingMode.Aliased);

      m_ctrlTextOptionsCombobox.Items.Add(new ComboBoxItem() { Content = ctrlNormalTextOptions });
      m_ctrlTextOptionsCombobox.Items.Add(new ComboBoxItem() { Content = ctrlSharperTextOptions });
      m_ctrlTextOptionsCombobox.Items.Add(new ComboBoxItem() { Content = ctrlSharpestTextOptions });
    }

    IXRIRIO.CommonWPFControls.CZoomFactor m_zoomFactor;

    public IXRIRIO.CommonWPFControls.CZoomFactor zoomFactor
    {
      get
      {
        return m_zoomFactor;
      }
      set
      {
        m_zoomFactor = value;
        // The slider works in percent, e.g. a factor of 1.25 shows as 125; it is disabled when the
        // zoom factor reports per-monitor DPI awareness.
        m_ctrlSlider.Value = m_zoomFactor.zoomFactor * 100;
        m_ctrlSlider.IsEnabled = !m_zoomFactor.isPerMonitorDPIAware;
      }
    }

    CTextOption m_textOption;

    public CTextOption textOption
    {
      get
      {
        return m_textOption;
      }
      set
      {
        m_textOption = value;
        // Setting SelectedIndex fires the selection handler, which writes the same option back
        // and, for sharper or sharpest, resets the zoom to 1.
        m_ctrlTextOptionsCombobox.SelectedIndex = (int)m_textOption.textOption;
      }
    }

    private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
      if (m_zoomFactor != null)
      {
        m_zoomFactor.zoomFactor = e.NewValue / 100;

        // Forcing normal makes the selection handler run with normal, which leaves the zoom alone,
        // so the two handlers do not keep triggering each other.
        if (m_zoomFactor.zoomFactor != 1 && m_textOption != null)
        {
          m_textOption.textOption = TTextOption.normal;
          m_ctrlTextOptionsCombobox.SelectedIndex = (int)m_textOption.textOption;
        }
      }
    }

    private void CCancelButton_Click(object sender, RoutedEventArgs e)
    {
      m_zoomFactor.zoomFactor = m_fStartZoomFactor;
      m_textOption.textOption = m_StartTextOption;
    }

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
      m_fStartZoomFactor = m_zoomFactor.zoomFactor;
      m_StartTextOption = m_textOption.textOption;
    }

    private void m_ctrlTextOptionsCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      m_textOption.textOption = (TTextOption)m_ctrlTextOptionsCombobox.SelectedIndex;

      if (m_textOption.textOption != TTextOption.normal && m_zoomFactor != null)
      {
        m_zoomFactor.zoomFactor = 1;
        m_ctrlSlider.Value = m_zoomFactor.zoomFactor * 100;
      }
    }
  }
}
