using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace IXRIRIO.CommonWPFControls
{
    /// <summary>
    /// A slider with a text box beside it, both showing decimalPlaces decimals (a dragged value is
    /// rounded to them). The value may be dragged or typed; typed text that is no
    /// number or lies outside Minimum..Maximum leaves the value unchanged and makes hasValidValue
    /// false until valid text is entered or the value is set again.
    /// </summary>
    public class CNumericSlider : UserControl
    {
        public static readonly DependencyProperty ValueProperty = RangeBase.ValueProperty.AddOwner(
            typeof(CNumericSlider),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, valuePropertyChanged));
        public static readonly DependencyProperty MinimumProperty = RangeBase.MinimumProperty.AddOwner(
            typeof(CNumericSlider),
            new FrameworkPropertyMetadata(0.0, rangePropertyChanged));
        public static readonly DependencyProperty MaximumProperty = RangeBase.MaximumProperty.AddOwner(
            typeof(CNumericSlider),
            new FrameworkPropertyMetadata(100.0, rangePropertyChanged));
        public static readonly DependencyProperty decimalPlacesProperty = DependencyProperty.Register(
            "decimalPlaces",
            typeof(int),
            typeof(CNumericSlider),
            new FrameworkPropertyMetadata(0, decimalPlacesPropertyChanged));

        private Slider m_ctrlSlider = new Slider();
        private TextBox m_ctrlTextBox = new TextBox();
        private bool m_bHasValidValue = true;
        private bool m_bUpdatingText;

        public event EventHandler valueChangedEvent;
        public event EventHandler hasValidValueChangedEvent;

        public CNumericSlider()
        {
            DockPanel panel = new DockPanel();
            m_ctrlTextBox.MinWidth = 50;
            m_ctrlTextBox.Margin = new Thickness(4, 0, 0, 0);
            DockPanel.SetDock(m_ctrlTextBox, Dock.Right);
            m_ctrlSlider.VerticalAlignment = VerticalAlignment.Center;
            m_ctrlSlider.Minimum = Minimum;
            m_ctrlSlider.Maximum = Maximum;
            panel.Children.Add(m_ctrlTextBox);
            panel.Children.Add(m_ctrlSlider);
            Content = panel;

            m_ctrlSlider.ValueChanged += (s, e) => Value = Math.Round(e.NewValue, decimalPlaces);
            m_ctrlTextBox.TextChanged += m_ctrlTextBox_TextChanged;
            updateText();
        }

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public int decimalPlaces
        {
            get { return (int)GetValue(decimalPlacesProperty); }
            set { SetValue(decimalPlacesProperty, value); }
        }

        public bool hasValidValue
        {
            get
            {
                return m_bHasValidValue;
            }
            private set
            {
                if (m_bHasValidValue != value)
                {
                    m_bHasValidValue = value;
                    hasValidValueChangedEvent?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        private static void valuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CNumericSlider slider = (CNumericSlider)d;
            slider.m_ctrlSlider.Value = (double)e.NewValue;
            if (!slider.m_bUpdatingText)
            {
                slider.updateText();
                slider.hasValidValue = true;
            }
            slider.valueChangedEvent?.Invoke(slider, EventArgs.Empty);
        }

        private static void rangePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CNumericSlider slider = (CNumericSlider)d;
            slider.m_ctrlSlider.Minimum = slider.Minimum;
            slider.m_ctrlSlider.Maximum = slider.Maximum;
        }

        private static void decimalPlacesPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CNumericSlider slider = (CNumericSlider)d;
            slider.m_ctrlSlider.SmallChange = Math.Pow(10.0, -slider.decimalPlaces);
            slider.updateText();
        }

        private void updateText()
        {
            m_bUpdatingText = true;
            m_ctrlTextBox.Text = Value.ToString("F" + Math.Max(0, decimalPlaces), CultureInfo.CurrentCulture);
            m_bUpdatingText = false;
        }

        private void m_ctrlTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (m_bUpdatingText)
                return;

            double fValue;
            if (double.TryParse(m_ctrlTextBox.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out fValue)
                && fValue >= Minimum && fValue <= Maximum)
            {
                m_bUpdatingText = true;
                Value = fValue;
                m_bUpdatingText = false;
                hasValidValue = true;
            }
            else
            {
                hasValidValue = false;
            }
        }
    }
}
