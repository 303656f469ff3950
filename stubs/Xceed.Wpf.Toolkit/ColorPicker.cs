// Stand-in for Xceed.Wpf.Toolkit's ColorPicker and ColorItem: only the members CommonWPF4Controls' CColorPickerEx and its users call.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// A named color of the picker's lists.
    /// </summary>
    public class ColorItem
    {
        public ColorItem(Color color, string name)
        {
            Color = color;
            Name = name;
        }

        public Color Color { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// A button showing the selected color; it opens a drop-down with the standard colors and the
    /// recent colors, and a click on one selects it and closes the drop-down.
    /// </summary>
    public class ColorPicker : ContentControl
    {
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register(
            "SelectedColor", typeof(Color), typeof(ColorPicker),
            new FrameworkPropertyMetadata(Colors.Black, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, selectedColorChanged));

        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register(
            "IsOpen", typeof(bool), typeof(ColorPicker), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly RoutedEvent SelectedColorChangedEvent = EventManager.RegisterRoutedEvent(
            "SelectedColorChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<Color>), typeof(ColorPicker));

        private Border m_colorBox = new Border() { Width = 24, Height = 14, BorderBrush = Brushes.Gray, BorderThickness = new Thickness(1) };
        private WrapPanel m_standardPanel = new WrapPanel() { Width = 160 };
        private WrapPanel m_recentPanel = new WrapPanel() { Width = 160 };

        public ColorPicker()
        {
            foreach (PropertyInfoColor c in standardColors())
                m_standardPanel.Children.Add(createColorButton(new ColorItem(c.color, c.name)));

            StackPanel dropDown = new StackPanel() { Background = SystemColors.ControlBrush, Margin = new Thickness(0) };
            dropDown.Children.Add(m_standardPanel);
            dropDown.Children.Add(new Separator());
            dropDown.Children.Add(m_recentPanel);

            ToggleButton button = new ToggleButton() { Content = m_colorBox, Padding = new Thickness(2) };
            button.SetBinding(ToggleButton.IsCheckedProperty, new System.Windows.Data.Binding("IsOpen") { Source = this, Mode = System.Windows.Data.BindingMode.TwoWay });
            Popup popup = new Popup() { Child = new Border() { Child = dropDown, BorderBrush = Brushes.Gray, BorderThickness = new Thickness(1) }, PlacementTarget = button, StaysOpen = false };
            popup.SetBinding(Popup.IsOpenProperty, new System.Windows.Data.Binding("IsOpen") { Source = this, Mode = System.Windows.Data.BindingMode.TwoWay });

            Grid grid = new Grid();
            grid.Children.Add(button);
            grid.Children.Add(popup);
            Content = grid;

            RecentColors.CollectionChanged += (s, e) => updateRecentPanel();
            m_colorBox.Background = new SolidColorBrush(SelectedColor);
        }

        public ObservableCollection<ColorItem> RecentColors { get; } = new ObservableCollection<ColorItem>();

        public Color SelectedColor
        {
            get { return (Color)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }

        public event RoutedPropertyChangedEventHandler<Color> SelectedColorChanged
        {
            add { AddHandler(SelectedColorChangedEvent, value); }
            remove { RemoveHandler(SelectedColorChangedEvent, value); }
        }

        private static void selectedColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ColorPicker picker = (ColorPicker)d;
            picker.m_colorBox.Background = new SolidColorBrush((Color)e.NewValue);
            picker.RaiseEvent(new RoutedPropertyChangedEventArgs<Color>((Color)e.OldValue, (Color)e.NewValue, SelectedColorChangedEvent));
        }

        private void updateRecentPanel()
        {
            m_recentPanel.Children.Clear();
            foreach (ColorItem item in RecentColors)
                m_recentPanel.Children.Add(createColorButton(item));
        }

        private Button createColorButton(ColorItem a_item)
        {
            Button button = new Button() { Width = 18, Height = 18, Margin = new Thickness(1), Background = new SolidColorBrush(a_item.Color), ToolTip = a_item.Name };
            button.Click += delegate
            {
                SelectedColor = a_item.Color;
                IsOpen = false;
            };
            return button;
        }

        private struct PropertyInfoColor
        {
            public Color color;
            public string name;
        }

        /// <summary>
        /// The named colors of System.Windows.Media.Colors, in their declaration order.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<PropertyInfoColor> standardColors()
        {
            foreach (System.Reflection.PropertyInfo property in typeof(Colors).GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static))
            {
                Color color = (Color)property.GetValue(null, null);
                if (color.A == 255)
                    yield return new PropertyInfoColor() { color = color, name = property.Name };
            }
        }
    }
}
