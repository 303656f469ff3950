using System;
using IXRIRIO.BaseLayoutEngine.DataModel;
using IXRIRIO.TWizard.DataModel;

namespace IXRIRIO.TWizard
{
    /// <summary>
    /// A page laid out by its own entries (CUserPageTable). A changed choice updates where the
    /// wizard may go; with AutoNext Yes the page moves on by itself once it may.
    /// </summary>
    public class CUserPage : CTWizardPage
    {
        private CTWizardUserPageControl m_userPageControl = new CTWizardUserPageControl();
        private CLayoutTableEntry m_autoNextEntry;

        public override void init(CPageTable a_PageTable, string a_strDirectory, CTWizardWindow a_wizardWindow)
        {
            base.init(a_PageTable, a_strDirectory, a_wizardWindow);

            m_autoNextEntry = a_PageTable.getLayoutEntryByType(CTWizardLayoutEntryType.AutoNext);
            m_userPageControl.loadFromDataModel(a_PageTable, m_wizardWindow.valueResolver, m_wizardWindow.linkResolver, a_strDirectory);
            m_userPageControl.choiceChangedEvent += userPageControl_choiceChangedEvent;
            Content = m_userPageControl;
        }

        private void userPageControl_choiceChangedEvent(object sender, EventArgs e)
        {
            update();
        }

        internal override string titleText
        {
            get { return string.Empty; }
        }

        internal override void rebuildContent()
        {
            m_userPageControl.rebuildContent();
        }

        internal override void update()
        {
            base.update();
            m_userPageControl.updateContent();

            if (m_bActivePage && m_autoNextEntry != null && (NextMode)m_autoNextEntry.Value.entryValue == NextMode.Yes
                && m_wizardWindow.getWizardPageByName(Name).allowMoveNext)
            {
                m_wizardWindow.moveNext();
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            m_userPageControl.choiceChangedEvent -= userPageControl_choiceChangedEvent;
        }
    }
}
