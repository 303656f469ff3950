using System;
using System.Collections.Generic;

namespace IXRIRIO.Common.MessageBoxProviders
{
    /// <summary>
    /// Shows message boxes (implemented by IXRIRIO.Common.Controls' CMessageBoxProvider).
    /// </summary>
    public interface IMessageBoxProvider2
    {
        ProviderMessageBoxResultEx2 Show(string a_strText);

        ProviderMessageBoxResultEx2 Show(string a_strText, string a_strCaption);

        ProviderMessageBoxResultEx2 Show(string a_strText, string a_strCaption, ProviderMessageBoxButtons2 a_buttons);

        ProviderMessageBoxResultEx2 Show(string a_strText, string a_strCaption, ProviderMessageBoxButtons2 a_buttons, ProviderMessageBoxIcon2 a_icon);

        ProviderMessageBoxResultEx2 Show(string a_strText, string a_strCaption, ProviderMessageBoxButtons2 a_buttons, ProviderMessageBoxIcon2 a_icon, ProviderMessageBoxDefaultButton2 a_defaultButton);

        ProviderMessageBoxResultEx2 Show(string a_strText, string a_strDescText, string a_strCaption, ProviderMessageBoxButtons2 a_buttons, ProviderMessageBoxIcon2 a_icon, ProviderMessageBoxDefaultButton2 a_defaultButton);

        ProviderMessageBoxResultEx2 Show(string a_strText, string a_strDescText, string a_strCaption, string[] a_strButtonText, ProviderMessageBoxIcon2 a_icon, ProviderMessageBoxDefaultButton2 a_defaultButton, string a_strNotShowAgainDesc, ICollection<KeyValuePair<string, string>> a_translatedDesc);

        void Show(Exception a_exception);

        void Show(string a_strError, Exception a_exception);
    }
}
