/*
 * Edits an axis's visible window with two sliders, one for its minimum and one for its maximum.
 * Each slider change is written to the axe at once, so anything bound to it updates live. Closing
 * without a true DialogResult restores the currentMin and currentRange saved at construction.
 */
using IXRIRIO.CommonWPFControls;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.IGfWPF
{
  /// <summary>
  /// Interaktionslogik für CEditAxeCoreDlg.xaml
  /// </summary>
  public partial class CEditAxeCoreDlg : Window
  {
    public CAxeCore axeCore { get; private set; }

    public CEditAxeCoreDlg(CWPFLanguageResourceManager a_rm, CAxeCore a_axeCore) {
      InitializeComponent();
      this.axeCore = a_axeCore;
      a_rm.translateControl(this);

      m_fOldMin = axeCore.currentMin;
      m_fOldRange = axeCore.currentRange;
      // Decimal places follow the smallest allowed range: minimumRange 0.05 gives ceil(1.30) = 2,
      // while 10 gives -1, which is clamped to 0.
      int nDecimalPlaces = (int)Math.Ceiling( -Math.Log10( axeCore.minimumRange ) );
      if (nDecimalPlaces < 0)
        nDecimalPlaces = 0;

      this.m_ctrlMinSlider.decimalPlaces = nDecimalPlaces;
      this.m_ctrlMaxSlider.decimalPlaces = nDecimalPlaces;

      m_ctrlMinSlider.Minimum = axeCore.absoluteMin;
      m_ctrlMinSlider.Maximum = axeCore.absoluteMax;
      m_ctrlMaxSlider.Minimum = axeCore.absoluteMin;
      m_ctrlMaxSlider.Maximum = axeCore.absoluteMax;
      m_ctrlMinSlider.Value = axeCore.currentMin;
      m_ctrlMaxSlider.Value = axeCore.currentMax;
      updateRanges();
      // Set last, so any valueChangedEvent fired while the constructor fills the sliders is
      // ignored by updateAxeValues.
      m_bInit = true;
    }

    private void m_ctrlMinSlider_valueChangedEvent(object sender, EventArgs e) {
      updateAxeValues();
    }

    private void m_ctrlMaxSlider_valueChangedEvent(object sender, EventArgs e) {
      updateAxeValues();
    }

    /// <summary>
    /// Example: with absoluteMin 0, absoluteMax 100, minimumRange 1 and sliders at 30 and 80, the
    /// limits become [0, 79] and [31, 100], then currentMin is 30 and currentRange is 50.
    /// currentMin is set first because the range is computed from it.
    /// </summary>
    private void updateAxeValues() {
      if (!m_bInit)
        return;

      updateRanges();

      double fNewMin = m_ctrlMinSlider.Value;
      if (fNewMin > m_ctrlMinSlider.Maximum)
        fNewMin = m_ctrlMinSlider.Maximum;
      axeCore.currentMin = Math.Max( fNewMin, axeCore.absoluteMin );

      double fNewMax = m_ctrlMaxSlider.Value;
      if (fNewMax < m_ctrlMaxSlider.Minimum)
        fNewMax = m_ctrlMaxSlider.Minimum;
      axeCore.currentRange = Math.Min( fNewMax - axeCore.currentMin, axeCore.absoluteRange );
    }

    /// <summary>
    /// Keeps the two sliders at least minimumRange apart by making each one's limit depend on the
    /// other's value.
    /// </summary>
    private void updateRanges() {
      // setze ranges neu
      m_ctrlMinSlider.Minimum = axeCore.absoluteMin;
      m_ctrlMinSlider.Maximum = m_ctrlMaxSlider.Value - axeCore.minimumRange;

      m_ctrlMaxSlider.Minimum = m_ctrlMinSlider.Value + axeCore.minimumRange;
      m_ctrlMaxSlider.Maximum = axeCore.absoluteMax;
    }

    private bool m_bInit = false;
    private double m_fOldMin, m_fOldRange;
    private void Window_Closed(object sender, EventArgs e) {
      if (!(DialogResult == true)) {
        axeCore.currentMin = m_fOldMin;
        axeCore.currentRange = m_fOldRange;
      }
    }
  }
}
