using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.CommonWPFControls
{
    /// <summary>
    /// TextBox with an information display for empty boxes
    /// </summary>
    public class CInfoTextBox : TextBox
    {
        #region Member variables

        /// <summary>
        /// Property for the test that is shown if the text is empty
        /// </summary>
        public static readonly DependencyProperty textBoxInfoProperty = DependencyProperty.Register(
            "textBoxInfo",
            typeof(string),
            typeof(CInfoTextBox),
            new PropertyMetadata(string.Empty)
        );

        /// <summary>
        /// The key used to change hasText
        /// </summary>
        private static readonly DependencyPropertyKey hasTextPropertyKey = DependencyProperty.RegisterReadOnly(
            "hasText",
            typeof(bool),
            typeof(CInfoTextBox),
            new FrameworkPropertyMetadata(false)
            );

        /// <summary>
        /// Property to specify if text is available
        /// </summary>
        public static readonly DependencyProperty hasTextProperty = hasTextPropertyKey.DependencyProperty;

        #endregion

        #region Member functions
        /// <summary>
        /// Static constructor initializing the default style key
        /// </summary>
        static CInfoTextBox()
        {
            // initialize default style key
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CInfoTextBox), new FrameworkPropertyMetadata(typeof(CInfoTextBox)));

            // register dependency callback when text changes
            TextProperty.OverrideMetadata(typeof(CInfoTextBox), new FrameworkPropertyMetadata(textPropertyChanged));
        }

        /// <summary>
        /// Callback for changing the text
        /// </summary>
        static private void textPropertyChanged(DependencyObject a_sender, DependencyPropertyChangedEventArgs a_args)
        {
            // Any other sender gives null and a NullReferenceException on the next line; the
            // metadata is registered only for this type.
            CInfoTextBox l_textBox = a_sender as CInfoTextBox;

            // determine if box has text
            bool l_bHasText = l_textBox.Text.Length > 0;

            // set hasText property if required
            if (l_bHasText != l_textBox.hasText)
                l_textBox.SetValue(hasTextPropertyKey, l_bHasText);
        }
        #endregion

        #region Member properties
        /// <summary>
        /// The text that is shown when there is no text
        /// </summary>
        public string textBoxInfo
        {
            // Defaults to an empty string, so no hint shows until one is set.
            get { return (string)GetValue(textBoxInfoProperty); }
            set { SetValue(textBoxInfoProperty, value); }
        }

        /// <summary>
        /// Shows if the text box contains text (read only)
        /// </summary>
        public bool hasText
        {
            // Updated only by the text-changed callback through the private key, so it cannot be
            // set from outside.
            get { return (bool)GetValue(hasTextProperty); }
        }
        #endregion
    }
}
