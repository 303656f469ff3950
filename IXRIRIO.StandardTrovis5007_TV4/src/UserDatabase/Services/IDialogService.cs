using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.StandardTrovis5007_TV4.UserDatabase.Services
{
    /// <summary>
    /// Service interface for the dialog service.
    /// </summary>
    public interface IDialogService
    {
        /// <summary>
        /// Shows an error dialog in a modal way.
        /// </summary>
        /// <param name="a_errorMessage">The error message.</param>
        /// <param name="a_errorHeader">The error header.</param>
        void ShowError(string a_errorMessage, string a_errorHeader = null);

        /// <summary>
        /// Shows an information dialog in a modal way.
        /// </summary>
        /// <param name="a_information">The information.</param>
        /// <param name="a_informationHeader">The information header.</param>
        void ShowInformation(string a_information, string a_informationHeader = null);

        /// <summary>
        /// Shows the message box.
        /// </summary>
        /// <param name="a_message">The message.</param>
        /// <param name="a_title">The windows title.</param>
        /// <param name="a_buttons">The buttons</param>
        /// <param name="a_icon">The message icon.</param>
        /// <param name="a_defaultButton">The default button.</param>
        /// <returns><see cref="ProviderMessageBoxResultEx">ProviderMessageBoxResultEx</see></returns>
        ProviderMessageBoxResultEx ShowMessageBox(string a_message, string a_title = null, ProviderMessageBoxButtons a_buttons = ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon a_icon = ProviderMessageBoxIcon.Information, ProviderMessageBoxDefaultButton a_defaultButton = ProviderMessageBoxDefaultButton.Button1);

        /// <summary>
        /// Shows the message box.
        /// </summary>
        /// <param name="a_message">The message.</param>
        /// <param name="a_title">The windows title.</param>
        /// <param name="a_messageHeader">The header message.</param>
        /// <param name="a_buttons">The buttons</param>
        /// <param name="a_icon">The message icon.</param>
        /// <param name="a_defaultButton">The default button.</param>
        /// <returns><see cref="ProviderMessageBoxResultEx">ProviderMessageBoxResultEx</see></returns>
        ProviderMessageBoxResultEx ShowMessageBox(string a_message, string a_title, string a_messageHeader, ProviderMessageBoxButtons a_buttons = ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon a_icon = ProviderMessageBoxIcon.Information, ProviderMessageBoxDefaultButton a_defaultButton = ProviderMessageBoxDefaultButton.Button1);
    }
}
