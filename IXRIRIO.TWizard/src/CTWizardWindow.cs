using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using IXRIRIO.BaseLayoutEngine.DataModel;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CommonWPFControls.Wizard;
using IXRIRIO.CoreObjects;
using IXRIRIO.TermResolver;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TWizard.DataModel;

namespace IXRIRIO.TWizard
{
    /// <summary>
    /// The window that runs a wizard definition: one wizard page a page table, each showing the
    /// CTWizardPage of its class under the page's title and logo. The pages resolve links and
    /// conditions through the window's resolvers; the links table is the one of the module's
    /// family (the module key before its first backslash).
    /// </summary>
    public class CTWizardWindow : Window
    {
        private CWizardControl m_wizardControl = new CWizardControl();
        private Image m_ctrlLogoImage = new Image() { Width = 48, Height = 48, Margin = new Thickness(0, 0, 8, 0) };
        private TextBlock m_ctrlTitleText = new TextBlock() { FontWeight = FontWeights.Bold, FontSize = 14 };
        private TextBlock m_ctrlTitleDescText = new TextBlock() { TextWrapping = TextWrapping.Wrap };
        private TextBlock m_ctrlBottomText = new TextBlock() { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(8, 0, 8, 8) };
        private Dictionary<string, CWizardPage> m_wizardPages = new Dictionary<string, CWizardPage>();
        /// <summary>
        /// The pages in the order they were entered; going back returns along it.
        /// </summary>
        private List<CWizardPage> m_visitedPages = new List<CWizardPage>();
        private AnimationType m_animationType;

        public CTWizardWindow()
        {
            Width = 500;
            Height = 400;
            Topmost = true;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;

            StackPanel titlePanel = new StackPanel() { VerticalAlignment = VerticalAlignment.Center };
            titlePanel.Children.Add(m_ctrlTitleText);
            titlePanel.Children.Add(m_ctrlTitleDescText);
            DockPanel headerPanel = new DockPanel() { Margin = new Thickness(8) };
            headerPanel.Children.Add(m_ctrlLogoImage);
            headerPanel.Children.Add(titlePanel);
            DockPanel.SetDock(headerPanel, Dock.Top);
            DockPanel.SetDock(m_ctrlBottomText, Dock.Bottom);

            DockPanel panel = new DockPanel();
            panel.Children.Add(headerPanel);
            panel.Children.Add(m_ctrlBottomText);
            panel.Children.Add(m_wizardControl);
            Content = panel;

            animationType = AnimationType.Slide;
            m_wizardControl.finishedEvent += (s, e) => Close();
            m_wizardControl.cancelEvent += (s, e) => Close();
            Closed += (s, e) => disposePages();
        }

        public IBaseDatabase database { get; private set; }
        public CTurboDataSet dataset { get; set; }
        public string xmlFileName { get; private set; }
        public IValueResolver valueResolver { get; private set; }
        public CTWizardLinkResolver linkResolver { get; private set; }
        /// <summary>
        /// Identifies this window's highlights among those of others.
        /// </summary>
        public Guid flashGUID { get; } = Guid.NewGuid();

        public AnimationType animationType
        {
            get { return m_animationType; }
            set
            {
                m_animationType = value;
                m_wizardControl.animationPrototype = value == AnimationType.None ? null : new DoubleAnimation() { Duration = new Duration(TimeSpan.FromMilliseconds(300)) };
            }
        }

        /// <summary>
        /// Reads the wizard definition and starts it at its start page.
        /// </summary>
        public void setDatabase(IBaseDatabase a_database, string a_strXMLFile)
        {
            database = a_database;
            xmlFileName = a_strXMLFile;
            dataset = new CTurboDataSet();
            dataset.readXml(a_strXMLFile);
            processDataset();
        }

        /// <summary>
        /// Builds the pages anew from dataset and shows the start page. A definition that cannot
        /// be read throws, leaving the previous pages removed.
        /// </summary>
        public void processDataset()
        {
            disposePages();

            string strFullKey = (string)database.getAdditionalValue("ModuleFullKey");
            CTWizardDataModel dataModel = new CTWizardDataModel();
            dataModel.loadFromDataset(dataset, strFullKey.Substring(0, strFullKey.IndexOf("\\")));
            dataModel.rm?.setLanguage(database.language);

            linkResolver = new CTWizardLinkResolver(database, dataModel.linksTable);
            foreach (CChoiceTable choiceTable in dataModel.layoutTables.OfType<CChoiceTable>())
            {
                linkResolver.choiseTableDict.Add(choiceTable.name, choiceTable);
            }
            valueResolver = new CBaseValueResolver(dataModel.rm, linkResolver);

            string strDirectory = Path.GetDirectoryName(xmlFileName);
            List<CTWizardPage> tWizardPages = new List<CTWizardPage>();
            foreach (CPageTable pageTable in dataModel.layoutTables.OfType<CPageTable>())
            {
                CTWizardPage tWizardPage = createPage(pageTable);
                CWizardPage wizardPage = new CWizardPage(tWizardPage);
                m_wizardPages.Add(pageTable.name, wizardPage);
                tWizardPages.Add(tWizardPage);

                wizardPage.enterPageEvent += wizardPage_enterPageEvent;
                wizardPage.previewLeavePageEvent += (s, e) => tWizardPage.onPreviewLeavePage();
                wizardPage.leavePageEvent += (s, e) => tWizardPage.onLeavePage();
            }
            // All pages exist before any is initialised, as a page looks up the pages it leads to.
            for (int i = 0; i < tWizardPages.Count; i++)
            {
                tWizardPages[i].init(dataModel.layoutTables.OfType<CPageTable>().ElementAt(i), strDirectory, this);
            }
            foreach (CTWizardPage tWizardPage in tWizardPages)
            {
                tWizardPage.rebuildContent();
            }

            CPageTable startPage = dataModel.mainTable.startPage.link;
            if (startPage == null)
            {
                throw new FileFormatException("Missing start page in " + xmlFileName);
            }
            m_wizardControl.currentPage = m_wizardPages[startPage.name];
        }

        private static CTWizardPage createPage(CPageTable a_pageTable)
        {
            switch (a_pageTable.pageClassName)
            {
                case "COnlinePage": return new COnlinePage();
                case "CDirPage": return new CDirPage();
                case "CResetLayoutPage": return new CResetLayoutPage();
                default: return new CUserPage();
            }
        }

        private void wizardPage_enterPageEvent(object sender, EventArgs e)
        {
            CWizardPage wizardPage = (CWizardPage)sender;
            int nVisited = m_visitedPages.IndexOf(wizardPage);
            if (nVisited >= 0)
            {
                m_visitedPages.RemoveRange(nVisited + 1, m_visitedPages.Count - nVisited - 1);
            }
            else
            {
                m_visitedPages.Add(wizardPage);
            }

            CTWizardPage tWizardPage = (CTWizardPage)wizardPage.innerContent;
            m_ctrlTitleText.Text = valueResolver.parseText(tWizardPage.titleText, true);
            m_ctrlTitleDescText.Text = valueResolver.parseText(tWizardPage.titleDesc, true);
            m_ctrlBottomText.Text = valueResolver.parseText(tWizardPage.bottomText, true);
            m_ctrlLogoImage.Source = tWizardPage.logoImageSource;
            tWizardPage.onEnterPage();
        }

        private void disposePages()
        {
            m_wizardControl.currentPage = null;
            foreach (CWizardPage wizardPage in m_wizardPages.Values)
            {
                ((CTWizardPage)wizardPage.innerContent).Dispose();
            }
            m_wizardPages.Clear();
            m_visitedPages.Clear();
        }

        /// <summary>
        /// null when the definition has no page of the name.
        /// </summary>
        public CWizardPage getWizardPageByName(string a_strName)
        {
            CWizardPage wizardPage;
            m_wizardPages.TryGetValue(a_strName, out wizardPage);
            return wizardPage;
        }

        /// <summary>
        /// The page entered before the current one, or null on the first page.
        /// </summary>
        public CWizardPage getLastWindow()
        {
            return m_visitedPages.Count > 1 ? m_visitedPages[m_visitedPages.Count - 2] : null;
        }

        public void moveNext()
        {
            m_wizardControl.moveNext();
        }

        /// <summary>
        /// Moves the window beside a rectangle of the main window (screen coordinates, as the
        /// application hands them) so that it does not hide it: to its right when there is room
        /// on the screen, else to its left, else below it. Without a_bForce the window stays
        /// where it is when it does not cover the rectangle; without a rectangle nothing moves.
        /// </summary>
        public void moveOutOfRect(object a_rect, bool a_bForce)
        {
            if (!(a_rect is Rect)) { return; }
            Rect rect = (Rect)a_rect;
            if (!a_bForce && !rect.IntersectsWith(new Rect(Left, Top, ActualWidth, ActualHeight))) { return; }

            if (rect.Right + ActualWidth <= SystemParameters.VirtualScreenLeft + SystemParameters.VirtualScreenWidth)
            {
                Left = rect.Right;
            }
            else if (rect.Left - ActualWidth >= SystemParameters.VirtualScreenLeft)
            {
                Left = rect.Left - ActualWidth;
            }
            else
            {
                Top = rect.Bottom;
            }
        }

        /// <summary>
        /// Shows the error; with a_bCloseWizard the wizard ends afterwards.
        /// </summary>
        public void reportError(string a_strText, string a_strDescText, bool a_bCloseWizard)
        {
            CMessageBox.Show(valueResolver.parseText(a_strText, true), valueResolver.parseText(a_strDescText, true), Title, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
            if (a_bCloseWizard)
            {
                Close();
            }
        }
    }
}
