using System.Windows;
using System.Windows.Controls;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CommonWPFControls.Wizard;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.FirmwareUpdateAddOn
{
    /// <summary>
    /// Last page of the update wizard: tells that the firmware was updated, or the error that
    /// ended the update.
    /// </summary>
    public class CFinishPage : CWizardPage
    {
        private CWPFLanguageResourceManager m_rm;
        private TextBlock m_ctrlResultTextBlock = new TextBlock() { TextWrapping = TextWrapping.Wrap };

        public CFinishPage(CWPFLanguageResourceManager a_rm, IBaseDatabase a_database)
        {
            m_rm = a_rm;
            innerContent = m_ctrlResultTextBlock;
            allowMovePrev = false;
            m_ctrlResultTextBlock.Text = m_rm.getString("strUpdateSuccessful");
        }

        public void setErrorText(string a_strErrorText)
        {
            m_ctrlResultTextBlock.Text = m_rm.getString("strUpdateFailed") + "\n" + a_strErrorText;
        }
    }
}
