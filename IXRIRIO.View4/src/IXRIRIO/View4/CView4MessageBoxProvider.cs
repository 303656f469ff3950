using System;
using System.Collections.Generic;
using System.Windows;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.View4
{
	/// <summary>
	/// The program's message boxes for the kernel and the modules.
	/// </summary>
	class CView4MessageBoxProvider : IMessageBoxProvider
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
			// The box enums hold the same buttons, icons and answers under other numbers.
			return toProviderResult(CMessageBox.Show(a_strText, a_strDescText, a_strCaption, (MessageBoxButtons)(int)a_buttons, (MessageBoxIcon)((int)a_icon / 16), (MessageBoxDefaultButton)((int)a_defaultButton / 256)));
		}

		public ProviderMessageBoxResultEx Show(string a_strText, string a_strDescText, string a_strCaption, string[] a_strButtonText, ProviderMessageBoxIcon a_icon, ProviderMessageBoxDefaultButton a_defaultButton, string a_strNotShowAgainDesc = null, ICollection<KeyValuePair<string, string>> a_translatedDesc = null)
		{
			return toProviderResult(CMessageBox.Show(a_strText, a_strDescText, a_strCaption, a_strButtonText, (MessageBoxIcon)((int)a_icon / 16), (MessageBoxDefaultButton)((int)a_defaultButton / 256)));
		}

		public void Show(Exception a_exception)
		{
			CHandledExceptionDlg.show(a_exception);
		}

		public void Show(string a_strError, Exception a_exception)
		{
			Show(new Exception(a_strError, a_exception));
		}

		public void setLanguage(string a_strLanguage)
		{
			CWPFCommonLanguages.rm.setLanguage(a_strLanguage);
		}

		private static ProviderMessageBoxResultEx toProviderResult(MessageBoxResultEx a_result)
		{
			if (a_result >= MessageBoxResultEx.CustomButton1)
			{
				return ProviderMessageBoxResultEx.Button1 + (a_result - MessageBoxResultEx.CustomButton1);
			}
			return (ProviderMessageBoxResultEx)(int)a_result;
		}
	}
}
