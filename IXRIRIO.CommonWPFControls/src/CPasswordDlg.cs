using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.CommonWPFControls
{
    /// <summary>
    /// Asks for a password. ShowDialog gives true when the user confirmed with OK; password then
    /// holds what was typed.
    /// </summary>
    public class CPasswordDlg : Window
    {
        private PasswordBox m_ctrlPasswordBox = new PasswordBox() { Name = "m_ctrlPasswordBox", MinWidth = 200, Margin = new Thickness(0, 4, 0, 0) };

        public CPasswordDlg()
        {
            Name = "CPasswordDlg";
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            if (Application.Current != null && Application.Current.MainWindow != null && Application.Current.MainWindow.IsVisible)
                Owner = Application.Current.MainWindow;

            StackPanel buttons = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 8, 0, 0) };
            buttons.Children.Add(new COKButton() { Margin = new Thickness(0, 0, 4, 0) });
            buttons.Children.Add(new CCancelButton());

            StackPanel panel = new StackPanel() { Margin = new Thickness(10) };
            panel.Children.Add(new TextBlock() { Name = "m_ctrlPasswordTextBlock", Text = "Password:" });
            panel.Children.Add(m_ctrlPasswordBox);
            panel.Children.Add(buttons);
            Content = panel;

            CWPFCommonLanguages.rm.translateControl(this);
            Loaded += (s, e) => m_ctrlPasswordBox.Focus();
        }

        public string password
        {
            get { return m_ctrlPasswordBox.Password; }
        }
    }
}
