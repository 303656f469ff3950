/*
 * Routes error, information and general message requests to an injected message box provider.
 * ShowError and ShowInformation choose a localized caption and icon and pass an optional header.
 * The shorter ShowMessageBox overload fills in a fallback caption and no header. Every path ends
 * in the overload that takes a header, and only that overload calls the provider.
 */
using IXRIRIO.StandardTrovis5007_TV4;
using IXRIRIO.StandardTrovis5007_TV4.UserDatabase.Services;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.Trovis5007_TV4.UserDatabase.Services
{
	public class CDialogService : IDialogService
	{
		/// <summary>
		/// Set only by the constructor and not checked for null, so a null provider first fails
		/// when a message is shown.
		/// </summary>
		private IMessageBoxProvider m_messageBoxProvider;

		public CDialogService(IMessageBoxProvider a_messageBoxProvider) =>
			m_messageBoxProvider = a_messageBoxProvider;

		/// <summary>
		/// The caption is always the localized error caption, and the header may be null.
		/// </summary>
		public void ShowError(string a_errorMessage, string a_errorHeader = null) =>
			ShowMessageBox(a_errorMessage, CMediaResources.languageStrings["strMessageBoxErrorCaption"],
				a_errorHeader, ProviderMessageBoxButtons.Ok, ProviderMessageBoxIcon.Error);

		/// <summary>
		/// Uses the same caption key as the title fallback in the shorter ShowMessageBox overload.
		/// </summary>
		public void ShowInformation(string a_information, string a_informationHeader = null) =>
			ShowMessageBox(a_information,
				CMediaResources.languageStrings["InformationCaption"], a_informationHeader,
				ProviderMessageBoxButtons.Ok, ProviderMessageBoxIcon.Information);

		/// <summary>
		/// A null title falls back to the localized information caption, and no header is shown.
		/// </summary>
		public ProviderMessageBoxResultEx ShowMessageBox(string a_message, string a_title = null,
			ProviderMessageBoxButtons a_buttons = ProviderMessageBoxButtons.Ok,
			ProviderMessageBoxIcon a_icon = ProviderMessageBoxIcon.Information,
			ProviderMessageBoxDefaultButton a_defaultButton = ProviderMessageBoxDefaultButton.Button1) =>
			ShowMessageBox(a_message, a_title ?? CMediaResources.languageStrings["InformationCaption"],
				null, a_buttons, a_icon, a_defaultButton);

		/// <summary>
		/// The provider takes the header first, then the message and then the title, so the
		/// arguments are reordered here.
		/// </summary>
		public ProviderMessageBoxResultEx ShowMessageBox(string a_message, string a_title, string a_messageHeader,
			ProviderMessageBoxButtons a_buttons = ProviderMessageBoxButtons.Ok,
			ProviderMessageBoxIcon a_icon = ProviderMessageBoxIcon.Information,
			ProviderMessageBoxDefaultButton a_defaultButton = ProviderMessageBoxDefaultButton.Button1) =>
			m_messageBoxProvider.Show(a_messageHeader, a_message, a_title, a_buttons, a_icon, a_defaultButton);
	}
}
