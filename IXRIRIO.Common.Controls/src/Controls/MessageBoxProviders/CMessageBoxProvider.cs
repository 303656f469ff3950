/*
 * Implements IMessageBoxProvider2 on top of the WPF MessageBox. The shorter Show overloads fill in
 * defaults and pass everything to the six-argument overload. That overload maps the provider icon
 * to a MessageBoxImage, casts the buttons value numerically to MessageBoxButton, shows the box and
 * maps the result back. The default-button argument is accepted but never used, and the overload
 * taking custom button texts always throws.
 */
using IXRIRIO.Common.MessageBoxProviders;
using System;
using System.Collections.Generic;
using System.Windows;

namespace IXRIRIO.Common.Controls.MessageBoxProviders
{
    public sealed class CMessageBoxProvider : IMessageBoxProvider2
    {
        #region Public Methods

        public ProviderMessageBoxResultEx2 Show(string a_strText)
        {
            // The caller's text is passed as the description, with null as the main text; since
            // null concatenates as empty, the box shows a line break followed by the text. The
            // next four overloads work the same way.
            return Show(null, a_strText, string.Empty, ProviderMessageBoxButtons2.OK, ProviderMessageBoxIcon2.None, ProviderMessageBoxDefaultButton2.Button1);
        }

        public ProviderMessageBoxResultEx2 Show(string a_strText, string a_strCaption)
        {
            return Show(null, a_strText, a_strCaption, ProviderMessageBoxButtons2.OK, ProviderMessageBoxIcon2.None, ProviderMessageBoxDefaultButton2.Button1);
        }

        public ProviderMessageBoxResultEx2 Show(string a_strText, string a_strCaption, ProviderMessageBoxButtons2 a_buttons)
        {
            return Show(null, a_strText, a_strCaption, a_buttons, ProviderMessageBoxIcon2.None, ProviderMessageBoxDefaultButton2.Button1);
        }

        public ProviderMessageBoxResultEx2 Show(string a_strText, string a_strCaption, ProviderMessageBoxButtons2 a_buttons, ProviderMessageBoxIcon2 a_icon)
        {
            return Show(null, a_strText, a_strCaption, a_buttons, a_icon, ProviderMessageBoxDefaultButton2.Button1);
        }

        public ProviderMessageBoxResultEx2 Show(string a_strText, string a_strCaption, ProviderMessageBoxButtons2 a_buttons, ProviderMessageBoxIcon2 a_icon, ProviderMessageBoxDefaultButton2 a_defaultButton)
        {
            return Show(null, a_strText, a_strCaption, a_buttons, a_icon, a_defaultButton);
        }

        public ProviderMessageBoxResultEx2 Show(string a_strText, string a_strDescText, string a_strCaption, ProviderMessageBoxButtons2 a_buttons, ProviderMessageBoxIcon2 a_icon, ProviderMessageBoxDefaultButton2 a_defaultButton)
        {
            // NOTE default button not supported

            // convert icon
            MessageBoxImage messageBoxImage = MessageBoxImage.None;
            // Only Asterisk, Error, Question and Warning are mapped; every other icon value leaves
            // MessageBoxImage.None.
            switch (a_icon)
            {
                case ProviderMessageBoxIcon2.Asterisk:
                    messageBoxImage = MessageBoxImage.Asterisk;
                    break;
                case ProviderMessageBoxIcon2.Error:
                    messageBoxImage = MessageBoxImage.Error;
                    break;
                case ProviderMessageBoxIcon2.Question:
                    messageBoxImage = MessageBoxImage.Question;
                    break;
                case ProviderMessageBoxIcon2.Warning:
                    messageBoxImage = MessageBoxImage.Warning;
                    break;
            }

            // show

            MessageBoxResult messageBoxResult = MessageBox.Show(a_strText + System.Environment.NewLine + a_strDescText, a_strCaption, (MessageBoxButton)a_buttons, messageBoxImage);

            // convert result

            switch (messageBoxResult)
            {
                case MessageBoxResult.OK: return ProviderMessageBoxResultEx2.OK;
                case MessageBoxResult.Yes: return ProviderMessageBoxResultEx2.Yes;
            }

            // Any result other than OK, Yes or No, including Cancel and None, is reported as
            // Cancel.
            if (messageBoxResult == MessageBoxResult.No)
                return ProviderMessageBoxResultEx2.No;

            return ProviderMessageBoxResultEx2.Cancel;
        }

        public ProviderMessageBoxResultEx2 Show(string a_strText, string a_strDescText, string a_strCaption, string[] a_strButtonText, ProviderMessageBoxIcon2 a_icon, ProviderMessageBoxDefaultButton2 a_defaultButton, string a_strNotShowAgainDesc, ICollection<KeyValuePair<string, string>> a_translatedDesc)
        {
            // This overload is not implemented and throws for every call, whatever its arguments.
            throw new NotSupportedException();
        }

        public void Show(Exception a_exception)
        {
            string textOfExceptinon = a_exception.Message;

            // Walks the inner-exception chain to its end, one message per line; for example, an
            // outer "A" wrapping "B", which wraps "C", yields "A", "B" and "C" on three lines
            // under the caption Error.
            while (a_exception.InnerException != null)
            {
                textOfExceptinon += System.Environment.NewLine + a_exception.InnerException.Message;

                a_exception = a_exception.InnerException;
            }

            Show(textOfExceptinon, "Error", ProviderMessageBoxButtons2.OK, ProviderMessageBoxIcon2.Error, ProviderMessageBoxDefaultButton2.Button1);
        }

        public void Show(string a_strError, Exception a_exception)
        {
            // Only the outer exception's message is shown, with a_strError as the second line;
            // unlike the single-argument overload, inner exceptions are not listed.
            Show(a_exception.Message, a_strError, "Error", ProviderMessageBoxButtons2.OK, ProviderMessageBoxIcon2.Error, ProviderMessageBoxDefaultButton2.Button1);
        }

        #endregion
    }
}
