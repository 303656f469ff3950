using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.CommonWPFControls
{
    public enum MessageBoxButtons
    {
        OK,
        OKCancel,
        AbortRetryIgnore,
        YesNoCancel,
        YesNo,
        RetryCancel
    }

    public enum MessageBoxIcon
    {
        None,
        Error,
        Question,
        Warning,
        Information
    }

    public enum MessageBoxDefaultButton
    {
        Button1,
        Button2,
        Button3
    }

    /// <summary>
    /// The answer of a CMessageBox; with own button texts the pressed one is CustomButton1..3.
    /// Closing the box without a button gives Cancel.
    /// </summary>
    public enum MessageBoxResultEx
    {
        None,
        OK,
        Cancel,
        Abort,
        Retry,
        Ignore,
        Yes,
        No,
        CustomButton1,
        CustomButton2,
        CustomButton3
    }

    /// <summary>
    /// A message box with a main text, an optional description below it and either the usual
    /// button sets or own button texts.
    /// </summary>
    public static class CMessageBox
    {
        public static MessageBoxResultEx Show(string a_strText)
        {
            return Show(a_strText, null, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
        }

        public static MessageBoxResultEx Show(string a_strText, string a_strCaption, MessageBoxButtons a_buttons, MessageBoxIcon a_icon)
        {
            return Show(a_strText, null, a_strCaption, a_buttons, a_icon, MessageBoxDefaultButton.Button1);
        }

        public static MessageBoxResultEx ShowErrorText(string a_strText, string a_strCaption)
        {
            return Show(a_strText, null, a_strCaption, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
        }

        public static MessageBoxResultEx Show(string a_strText, string a_strDescText, string a_strCaption, MessageBoxButtons a_buttons, MessageBoxIcon a_icon, MessageBoxDefaultButton a_defaultButton)
        {
            List<KeyValuePair<string, MessageBoxResultEx>> buttons = new List<KeyValuePair<string, MessageBoxResultEx>>();
            switch (a_buttons)
            {
                case MessageBoxButtons.OK: addButtons(buttons, MessageBoxResultEx.OK); break;
                case MessageBoxButtons.OKCancel: addButtons(buttons, MessageBoxResultEx.OK, MessageBoxResultEx.Cancel); break;
                case MessageBoxButtons.AbortRetryIgnore: addButtons(buttons, MessageBoxResultEx.Abort, MessageBoxResultEx.Retry, MessageBoxResultEx.Ignore); break;
                case MessageBoxButtons.YesNoCancel: addButtons(buttons, MessageBoxResultEx.Yes, MessageBoxResultEx.No, MessageBoxResultEx.Cancel); break;
                case MessageBoxButtons.YesNo: addButtons(buttons, MessageBoxResultEx.Yes, MessageBoxResultEx.No); break;
                case MessageBoxButtons.RetryCancel: addButtons(buttons, MessageBoxResultEx.Retry, MessageBoxResultEx.Cancel); break;
            }
            return show(a_strText, a_strDescText, a_strCaption, buttons, a_icon, a_defaultButton);
        }

        public static MessageBoxResultEx Show(string a_strText, string a_strDescText, string a_strCaption, string[] a_strButtonTexts, MessageBoxIcon a_icon, MessageBoxDefaultButton a_defaultButton)
        {
            List<KeyValuePair<string, MessageBoxResultEx>> buttons = new List<KeyValuePair<string, MessageBoxResultEx>>();
            for (int i = 0; i < a_strButtonTexts.Length && i < 3; i++)
                buttons.Add(new KeyValuePair<string, MessageBoxResultEx>(a_strButtonTexts[i], MessageBoxResultEx.CustomButton1 + i));
            return show(a_strText, a_strDescText, a_strCaption, buttons, a_icon, a_defaultButton);
        }

        private static void addButtons(List<KeyValuePair<string, MessageBoxResultEx>> a_buttons, params MessageBoxResultEx[] a_results)
        {
            foreach (MessageBoxResultEx result in a_results)
                a_buttons.Add(new KeyValuePair<string, MessageBoxResultEx>(CWPFCommonLanguages.rm.getString("str" + result), result));
        }

        private static MessageBoxResultEx show(string a_strText, string a_strDescText, string a_strCaption, List<KeyValuePair<string, MessageBoxResultEx>> a_buttons, MessageBoxIcon a_icon, MessageBoxDefaultButton a_defaultButton)
        {
            MessageBoxResultEx result = MessageBoxResultEx.Cancel;
            Window window = new Window()
            {
                Title = a_strCaption ?? string.Empty,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                MaxWidth = 600
            };
            if (Application.Current != null && Application.Current.MainWindow != null && Application.Current.MainWindow != window && Application.Current.MainWindow.IsVisible)
                window.Owner = Application.Current.MainWindow;

            StackPanel panel = new StackPanel() { Margin = new Thickness(12) };
            DockPanel textPanel = new DockPanel();
            if (a_icon != MessageBoxIcon.None)
            {
                Image image = new Image() { Width = 32, Height = 32, Margin = new Thickness(0, 0, 12, 0), VerticalAlignment = VerticalAlignment.Top };
                image.Source = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(getIcon(a_icon).Handle, Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                textPanel.Children.Add(image);
            }
            StackPanel texts = new StackPanel();
            texts.Children.Add(new TextBlock() { Text = a_strText ?? string.Empty, TextWrapping = TextWrapping.Wrap });
            if (!string.IsNullOrEmpty(a_strDescText))
                texts.Children.Add(new TextBlock() { Text = a_strDescText, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 8, 0, 0) });
            textPanel.Children.Add(texts);
            panel.Children.Add(textPanel);

            StackPanel buttonPanel = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 12, 0, 0) };
            for (int i = 0; i < a_buttons.Count; i++)
            {
                MessageBoxResultEx buttonResult = a_buttons[i].Value;
                Button button = new Button() { Content = a_buttons[i].Key, MinWidth = 75, Margin = new Thickness(4, 0, 0, 0), IsDefault = i == (int)a_defaultButton };
                button.Click += delegate { result = buttonResult; window.Close(); };
                buttonPanel.Children.Add(button);
            }
            panel.Children.Add(buttonPanel);
            window.Content = panel;

            window.ShowDialog();
            return result;
        }

        private static System.Drawing.Icon getIcon(MessageBoxIcon a_icon)
        {
            switch (a_icon)
            {
                case MessageBoxIcon.Error: return System.Drawing.SystemIcons.Error;
                case MessageBoxIcon.Question: return System.Drawing.SystemIcons.Question;
                case MessageBoxIcon.Warning: return System.Drawing.SystemIcons.Warning;
                default: return System.Drawing.SystemIcons.Information;
            }
        }
    }
}
