/*
 * Base class for wizard page content that derives navigation from layout entries. init stores the
 * window and parses each entry into one of three things: next-page conditions with their targets,
 * back-navigation conditions, or the page ID. update runs on entering the page. It evaluates those
 * conditions and sets the next and previous targets and permissions on the wizard wrapper found
 * through this control's Name. Before the page is left, the chosen next page is advanced past
 * pages whose autoSkipPage returns true.
 */
using IXRIRIO.BaseLayoutEngine;
using IXRIRIO.BaseLayoutEngine.DataModel;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CommonWPFControls.Wizard;
using IXRIRIO.TermResolver;
using IXRIRIO.TWizard.DataModel;
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace IXRIRIO.TWizard
{
    public abstract class CTWizardPage : System.Windows.Controls.UserControl, IDisposable
    {
        protected CTWizardWindow m_wizardWindow;
        /// <summary>
        /// Parallel to m_nextPages: index i pairs a condition with its target page.
        /// </summary>
        List<CConditionEvaluator> m_nextPageConditions = new List<CConditionEvaluator>();
        List<CPageTable> m_nextPages = new List<CPageTable>();

        List<CConditionEvaluator> m_prevPageConditions = new List<CConditionEvaluator>();

        internal abstract string titleText { get; }
        internal virtual string titleDesc
        {
            get { return string.Empty; }
        }
        internal virtual string bottomText
        {
            get { return string.Empty; }
        }
        internal virtual ImageSource logoImageSource
        {
            get { return null; }
        }

        protected CWPFInvokeWrapper m_invoker;
        protected string m_strDirectory;
        public int pageID { get; private set; }
        protected bool m_bActivePage;

        public virtual void init(CPageTable a_PageTable, string a_strDirectory,  CTWizardWindow a_wizardWindow)
        {
            // The page table name becomes the control's Name, which is the key used to find this
            // page's wrapper in the window.
            this.Name = a_PageTable.name;
            m_strDirectory = a_strDirectory;
            m_wizardWindow = a_wizardWindow;
            m_invoker = new CWPFInvokeWrapper(this);

            foreach (CLayoutTableEntry entry in a_PageTable.layoutEntries)
            {
                parseEntry(entry);
            }
        }
        
        private void parseEntry(CLayoutTableEntry a_entry)
        {
            CConditionEvaluator conditionEvaluator = new CConditionEvaluator(a_entry.condition, m_wizardWindow.valueResolver);

            if (a_entry.layoutEntryType == CTWizardLayoutEntryType.NextPage)
            {
                m_nextPageConditions.Add(conditionEvaluator);
                m_nextPages.Add(((CPageTableLink)a_entry.Value.entryValue).link);
            }
            else if(a_entry.layoutEntryType == CTWizardLayoutEntryType.PrevPage)
            {
                // A PrevPage entry whose value is false adds no condition, so it never enables
                // going back.
                if ((bool)a_entry.Value.entryValue)
                {
                    m_prevPageConditions.Add(conditionEvaluator);
                }
            }

            if (a_entry.layoutEntryType == CTWizardLayoutEntryType.PageID)
            {
                pageID = (Int32)a_entry.Value.entryValue;
            }
        }

        internal abstract void rebuildContent();
        internal virtual void update()
        {
            CWizardPage wizardPage = m_wizardWindow.getWizardPageByName(Name);

            if (wizardPage == null)
                return;

            // Starts from "stay here, no next". The first NextPage entry in layout order whose
            // condition is true and whose target exists wins. With results false, true, true, the
            // second entry's page is chosen.
            wizardPage.allowMoveNext = false;
            wizardPage.nextPage = wizardPage;

            for (int i = 0; i < m_nextPageConditions.Count; i++)
            {
                CConditionEvaluator conditionEvaluator = m_nextPageConditions[i];
                conditionEvaluator.updateResult();

                if (conditionEvaluator.currentValue && m_nextPages[i] != null)
                {
                    string strNextPage = m_nextPages[i].name;

                    CWizardPage nextWizardPage = m_wizardWindow.getWizardPageByName(strNextPage);

                    if (nextWizardPage != null)
                    {
                        wizardPage.nextPage = nextWizardPage;
                        wizardPage.allowMoveNext = true;
                        break;
                    }
                }
            }

            wizardPage.allowMovePrev = false;
            wizardPage.prevPage = wizardPage;

            foreach (CConditionEvaluator conditionEvaluator in m_prevPageConditions)
            {
                conditionEvaluator.updateResult();
                if (conditionEvaluator.currentValue)
                {
                    wizardPage.allowMovePrev = true;
                    // Back goes to whatever the window reports as its last page, not to a fixed
                    // page.
                    wizardPage.prevPage = m_wizardWindow.getLastWindow();
                    break;
                }
            }
        }

        CWizardBasePage autoSkipNextPages(CWizardPage a_page)
        {
            CTWizardPage tWizardPage = (CTWizardPage) a_page.innerContent;
            // Follows the next chain while each page asks to be skipped. For A -> B -> C with B
            // skipping, starting at B returns C. Every page's content must be a CTWizardPage.
            while (tWizardPage.autoSkipPage())
            {
                a_page = (CWizardPage)a_page.nextPage;
                tWizardPage = (CTWizardPage)a_page.innerContent;
            }

            return a_page;
        }

        internal virtual void onEnterPage()
        {
            m_bActivePage = true;
            update();
        }

        internal virtual void onLeavePage()
        {
            m_bActivePage = false;
        }

        internal virtual void onPreviewLeavePage()
        {
            processNextPageToAutoSkipPages();
        }

        private void processNextPageToAutoSkipPages()
        {
            CWizardPage wizardPage = m_wizardWindow.getWizardPageByName(Name);
            // The target is rewritten only when moving next is allowed.
            if (wizardPage.nextPage == null)
                return;

            if (wizardPage.allowMoveNext == false)
                return;

            wizardPage.nextPage = autoSkipNextPages((CWizardPage)wizardPage.nextPage);
        }

        internal virtual bool autoSkipPage()
        {
            return false;
        }

        public virtual void Dispose()
        {
        }
    }
}
