using System;
using System.Collections.Generic;

namespace IXRIRIO.TV4Interfaces
{
	/// <summary>
	/// Shows the application's message boxes; the database holds it as the additional value
	/// "MessageBoxProvider".
	/// </summary>
	public interface IMessageBoxProvider
	{
		ProviderMessageBoxResultEx Show(string a_strText);
		ProviderMessageBoxResultEx Show(string a_strText, string a_strCaption);
		ProviderMessageBoxResultEx Show(string a_strText, string a_strCaption, ProviderMessageBoxButtons a_buttons);
		ProviderMessageBoxResultEx Show(string a_strText, string a_strCaption, ProviderMessageBoxButtons a_buttons, ProviderMessageBoxIcon a_icon);
		ProviderMessageBoxResultEx Show(string a_strText, string a_strCaption, ProviderMessageBoxButtons a_buttons, ProviderMessageBoxIcon a_icon, ProviderMessageBoxDefaultButton a_defaultButton);
		ProviderMessageBoxResultEx Show(string a_strText, string a_strDescText, string a_strCaption, ProviderMessageBoxButtons a_buttons, ProviderMessageBoxIcon a_icon, ProviderMessageBoxDefaultButton a_defaultButton);
		ProviderMessageBoxResultEx Show(string a_strText, string a_strDescText, string a_strCaption, string[] a_strButtonText, ProviderMessageBoxIcon a_icon, ProviderMessageBoxDefaultButton a_defaultButton, string a_strNotShowAgainDesc = null, ICollection<KeyValuePair<string, string>> a_translatedDesc = null);
		void Show(Exception a_exception);
		void Show(string a_strError, Exception a_exception);
		void setLanguage(string a_strLanguage);
	}
}
