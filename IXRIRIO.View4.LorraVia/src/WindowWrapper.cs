using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;

namespace IXRIRIO.View4.LorraVia
{
    /// <summary>
    /// A helper class that allows us to pass the parent window to a DialogBox
    /// </summary>
    internal class WindowWrapper : System.Windows.Forms.IWin32Window
    {
        /// <summary>
        /// Returns the window handle.
        /// </summary>
        public System.IntPtr Handle { get; }

        /// <summary>
        /// Initializes a new WindowWrapper for the given window.
        /// </summary>
        /// <param name="a_window">Window we wish to wrap.</param>
        public WindowWrapper(Window a_window)
        {
            // The handle is read once here; if the window has not been shown or had its handle
            // created yet, this stays IntPtr.Zero and dialogs get no owner.
            Handle = new WindowInteropHelper(a_window).Handle;
        }
    }
}
