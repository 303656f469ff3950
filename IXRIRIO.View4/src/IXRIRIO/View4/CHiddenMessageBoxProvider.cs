using System;
using System.Collections.Generic;
using System.Diagnostics;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.View4
{
	/// <summary>
	/// The message boxes when messages are hidden (/im with /s or /e): none is shown, the text is
	/// traced and the default button is the answer.
	/// </summary>
	class CHiddenMessageBoxProvider : IMessageBoxProvider
	{
		public ProviderMessageBoxResultEx Show(string a_strText)
		{
			return Show(a_strText, null, string.Empty, ProviderMessageBoxButtons.Ok, ProviderMessageBoxIcon.None, ProviderMessageBoxDefaultButton.Button1);
		}

		public ProviderMessageBoxResultEx Show(string a_strText, string a_strCaption)
		{
			return Show(a_strText, null, a_strCaption, ProviderMessageBoxButtons.Ok, ProviderMessageBoxIcon.None, ProviderMessageBoxDefaultButton.Button1);
		}

		public ProviderMessageBoxResultEx Show(string a_strText, string a_strCaption, ProviderMessageBoxButtons a_buttons)
		{
			return Show(a_strText, null, a_strCaption, a_buttons, ProviderMessageBoxIcon.None, ProviderMessageBoxDefaultButton.Button1);
		}

		public ProviderMessageBoxResultEx Show(string a_strText, string a_strCaption, ProviderMessageBoxButtons a_buttons, ProviderMessageBoxIcon a_icon)
		{
			return Show(a_strText, null, a_strCaption, a_buttons, a_icon, ProviderMessageBoxDefaultButton.Button1);
		}

		public ProviderMessageBoxResultEx Show(string a_strText, string a_strCaption, ProviderMessageBoxButtons a_buttons, ProviderMessageBoxIcon a_icon, ProviderMessageBoxDefaultButton a_defaultButton)
		{
			return Show(a_strText, null, a_strCaption, a_buttons, a_icon, a_defaultButton);
		}

		public ProviderMessageBoxResultEx Show(string a_strText, string a_strDescText, string a_strCaption, ProviderMessageBoxButtons a_buttons, ProviderMessageBoxIcon a_icon, ProviderMessageBoxDefaultButton a_defaultButton)
		{
			Trace.WriteLine(a_strCaption + ": " + a_strText);
			// The first button of each set: OK or Yes, the second: Cancel or No.
			bool bSecond = a_defaultButton == ProviderMessageBoxDefaultButton.Button2;
			switch (a_buttons)
			{
				case ProviderMessageBoxButtons.OKCancel:
					// 2 is the answer Cancel of the program's message box
					return bSecond ? (ProviderMessageBoxResultEx)2 : ProviderMessageBoxResultEx.OK;
				case ProviderMessageBoxButtons.YesNo:
				case ProviderMessageBoxButtons.YesNoCancel:
					return bSecond ? ProviderMessageBoxResultEx.No : ProviderMessageBoxResultEx.Yes;
				default:
					return ProviderMessageBoxResultEx.OK;
			}
		}

		public ProviderMessageBoxResultEx Show(string a_strText, string a_strDescText, string a_strCaption, string[] a_strButtonText, ProviderMessageBoxIcon a_icon, ProviderMessageBoxDefaultButton a_defaultButton, string a_strNotShowAgainDesc = null, ICollection<KeyValuePair<string, string>> a_translatedDesc = null)
		{
			Trace.WriteLine(a_strCaption + ": " + a_strText);
			return a_defaultButton == ProviderMessageBoxDefaultButton.Button2 ? ProviderMessageBoxResultEx.Button2 : ProviderMessageBoxResultEx.Button1;
		}

		public void Show(Exception a_exception)
		{
			Trace.WriteLine(a_exception.ToString());
		}

		public void Show(string a_strError, Exception a_exception)
		{
			Show(new Exception(a_strError, a_exception));
		}

		public void setLanguage(string a_strLanguage)
		{
		}
	}
}
