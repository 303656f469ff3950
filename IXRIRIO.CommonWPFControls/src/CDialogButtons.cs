using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.CommonWPFControls
{
    /// <summary>
    /// The OK button of a dialog: the default button, which closes its window with DialogResult
    /// true after the Click handlers have run.
    /// </summary>
    public class COKButton : Button
    {
        public COKButton()
        {
            IsDefault = true;
            MinWidth = 75;
            translate();
        }

        /// <summary>
        /// Sets the text in the current language of the common strings.
        /// </summary>
        public void translate()
        {
            Content = CWPFCommonLanguages.rm.getString("strOK");
        }

        protected override void OnClick()
        {
            base.OnClick();
            Window window = Window.GetWindow(this);
            // Only a modal dialog has a DialogResult; a handler may already have closed it.
            if (window != null && window.IsVisible && System.Windows.Interop.ComponentDispatcher.IsThreadModal)
                window.DialogResult = true;
        }
    }

    /// <summary>
    /// The Cancel button of a dialog: Escape presses it and it closes the dialog with DialogResult
    /// false.
    /// </summary>
    public class CCancelButton : Button
    {
        public CCancelButton()
        {
            IsCancel = true;
            MinWidth = 75;
            translate();
        }

        public void translate()
        {
            Content = CWPFCommonLanguages.rm.getString("strCancel");
        }
    }
}
