using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IXRIRIO.CommonWPFControls
{
    /// <summary>
    /// A text block that turns into a text box while isInEditMode is set. Enter or leaving the box
    /// takes the new text, Escape keeps the old one; either way edit mode ends and endEdit is
    /// raised (it bubbles, so a tree can handle it for all its items).
    /// </summary>
    public class CEditableTextBlock : UserControl
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text",
            typeof(string),
            typeof(CEditableTextBlock),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, textPropertyChanged));

        public static readonly DependencyProperty isInEditModeProperty = DependencyProperty.Register(
            "isInEditMode",
            typeof(bool),
            typeof(CEditableTextBlock),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, isInEditModePropertyChanged));

        public static readonly RoutedEvent endEditEvent = EventManager.RegisterRoutedEvent(
            "endEdit", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CEditableTextBlock));

        /// <summary>
        /// The command that menus bind to for renaming; its handlers belong to the hosting control.
        /// </summary>
        public static readonly RoutedUICommand renameCommand = new RoutedUICommand("Rename", "renameCommand", typeof(CEditableTextBlock),
            new InputGestureCollection() { new KeyGesture(Key.F2) });

        private TextBlock m_ctrlTextBlock = new TextBlock();
        private TextBox m_ctrlTextBox = new TextBox();

        public CEditableTextBlock()
        {
            Grid grid = new Grid();
            m_ctrlTextBox.Visibility = Visibility.Collapsed;
            grid.Children.Add(m_ctrlTextBlock);
            grid.Children.Add(m_ctrlTextBox);
            Content = grid;

            m_ctrlTextBox.KeyDown += m_ctrlTextBox_KeyDown;
            m_ctrlTextBox.LostKeyboardFocus += (s, e) => { if (isInEditMode) finishEdit(true); };
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public bool isInEditMode
        {
            get { return (bool)GetValue(isInEditModeProperty); }
            set { SetValue(isInEditModeProperty, value); }
        }

        public event RoutedEventHandler endEdit
        {
            add { AddHandler(endEditEvent, value); }
            remove { RemoveHandler(endEditEvent, value); }
        }

        public static void AddendEditHandler(DependencyObject a_element, RoutedEventHandler a_handler)
        {
            (a_element as UIElement)?.AddHandler(endEditEvent, a_handler);
        }

        public static void RemoveendEditHandler(DependencyObject a_element, RoutedEventHandler a_handler)
        {
            (a_element as UIElement)?.RemoveHandler(endEditEvent, a_handler);
        }

        private static void textPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((CEditableTextBlock)d).m_ctrlTextBlock.Text = (string)e.NewValue;
        }

        private static void isInEditModePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CEditableTextBlock editableTextBlock = (CEditableTextBlock)d;
            if ((bool)e.NewValue)
            {
                editableTextBlock.m_ctrlTextBox.Text = editableTextBlock.Text;
                editableTextBlock.m_ctrlTextBlock.Visibility = Visibility.Collapsed;
                editableTextBlock.m_ctrlTextBox.Visibility = Visibility.Visible;
                // The box can take the focus only once it is laid out.
                editableTextBlock.Dispatcher.BeginInvoke(new System.Action(delegate
                {
                    editableTextBlock.m_ctrlTextBox.Focus();
                    editableTextBlock.m_ctrlTextBox.SelectAll();
                }), System.Windows.Threading.DispatcherPriority.Input);
            }
            else
            {
                editableTextBlock.m_ctrlTextBox.Visibility = Visibility.Collapsed;
                editableTextBlock.m_ctrlTextBlock.Visibility = Visibility.Visible;
            }
        }

        private void m_ctrlTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                finishEdit(true);
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                finishEdit(false);
                e.Handled = true;
            }
        }

        private void finishEdit(bool a_bTakeText)
        {
            if (a_bTakeText)
                Text = m_ctrlTextBox.Text;
            isInEditMode = false;
            RaiseEvent(new RoutedEventArgs(endEditEvent, this));
        }
    }
}
