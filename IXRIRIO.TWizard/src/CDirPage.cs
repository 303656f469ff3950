/*
 * Drives one wizard step that asks the user to switch the host application to a configured
 * directory tree node. init resolves the remote-control interface, the optional auto-change entry
 * and the target node. onEnterPage then subscribes to directory changes and highlights the node.
 * Each change runs update, which allows moving on only while the current directory is the target.
 * autoSkipPage may open the directory itself when the auto-change condition holds, and onLeavePage
 * and Dispose undo the subscription, with m_bWatchingDirChangedEvent recording whether it is in
 * place.
 */
using System;
using IXRIRIO.BaseLayoutEngine.DataModel;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.TWizard.DataModel;
using IXRIRIO.CoreObjects;
using IXRIRIO.BaseLayoutEngine;

namespace IXRIRIO.TWizard
{
    /// <summary/>
    public class CDirPage : CTWizardPage
    {
        /// <summary/>
        public override void init(CPageTable a_PageTable, string a_strDirectory, CTWizardWindow a_wizardWindow)
        {
            base.init(a_PageTable, a_strDirectory, a_wizardWindow);

            m_applicationRemoteControl = m_wizardWindow.database.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl;

            // The auto-change entry is optional; the condition evaluator and the flag are set
            // together, so without the entry m_bAutoChangeDir stays false and the evaluator stays
            // null.
            if (a_PageTable.containsLayoutEntry((CLayoutEntryType)CTWizardLayoutEntryType.AutoChangeDir))
            {
                CLayoutTableEntry l_layoutTableEntry = a_PageTable.getLayoutEntryByType((CLayoutEntryType)CTWizardLayoutEntryType.AutoChangeDir);
                m_autoChangeDirCondition = new CConditionEvaluator(l_layoutTableEntry.condition, m_wizardWindow.valueResolver);
                m_bAutoChangeDir = (bool)l_layoutTableEntry.Value.entryValue;
            }

            string l_DirTreeName = (string)a_PageTable.getLayoutEntryByType((CLayoutEntryType)CTWizardLayoutEntryType.DirTreeID).Value.entryValue;
            // The entry must be a link: for "&Docs" the leading ampersand is dropped and the node
            // named "Docs" is looked up; any other value, or a name that resolves to no node,
            // aborts init with an ArgumentException.
            if (!l_DirTreeName.StartsWith("&"))
                throw new ArgumentException("DirTreeID Entry in CDirPage-Table:" + a_PageTable.name + " is not a link!");
            m_targetTreeNode = m_wizardWindow.linkResolver.getTreeNodeByName(l_DirTreeName.Substring(1));
            if (m_targetTreeNode == null)
                throw new ArgumentException("DirTreeID Entry in CDirPage-Table:" + a_PageTable.name + " is not a valid!");

            // rebuildContent casts Content to TextBlock and logoImageSource looks up a key in this
            // dictionary, so both rely on init having run first.
            Content = new System.Windows.Controls.TextBlock();
            Resources = new System.Windows.ResourceDictionary()
            {
                Source = new Uri(@"pack://application:,,,/TWizard;Component/images/Folder.xaml")
            };
        }

        internal override System.Windows.Media.ImageSource logoImageSource
        {
            get 
            {
                return FindResource("openFolderImage") as System.Windows.Media.ImageSource;
            }
        }

        internal override void onEnterPage()
        {
            base.onEnterPage();
            m_applicationRemoteControl.currentDirectoryChangedEvent += m_applicationRemoteControl_currentDirectoryChangedEvent;
            m_bWatchingDirChangedEvent = true;

            // Flashing is tied to the window's flash GUID; onLeavePage passes an empty array with
            // the same GUID to stop it.
            m_applicationRemoteControl.flashTreeNodes(
                    new CFlashInfo[] { new CFlashInfo(m_targetTreeNode) },
                    m_wizardWindow.flashGUID
                );

            m_wizardWindow.moveOutOfRect(m_applicationRemoteControl.getTreeNodeRect(m_targetTreeNode), false);
            rebuildContent();
        }

        internal override void onLeavePage()
        {
            base.onLeavePage();

            m_applicationRemoteControl.currentDirectoryChangedEvent -= m_applicationRemoteControl_currentDirectoryChangedEvent;
            m_bWatchingDirChangedEvent = false;

            m_applicationRemoteControl.flashTreeNodes(
                    new CFlashInfo[0],
                    m_wizardWindow.flashGUID
                );
        }

        private void m_applicationRemoteControl_currentDirectoryChangedEvent(object sender, EventArgs e)
        {
            // The event can arrive while another page is shown, so the queued delegate checks
            // m_bActivePage first and only then refreshes allowMoveNext and advances the wizard
            // once the target directory is current.
            PureBaseTools.MethodInvoker l_d = delegate()
            {
                if (m_bActivePage)
                {
                    update();

                    if (m_wizardWindow.getWizardPageByName(Name).allowMoveNext)
                    {
                        m_wizardWindow.moveNext();
                    }
                }
            };
            m_invoker.beginInvoke(l_d);
        }

        internal override void update()
        {
            base.update();

            CommonWPFControls.Wizard.CWizardPage l_tmpPage = m_wizardWindow.getWizardPageByName(Name);
            // update only ever narrows the flag: if base.update left it false it stays false,
            // otherwise it stays true only when the current directory is the same object as the
            // target node.
            if (l_tmpPage.allowMoveNext)
            {
                l_tmpPage.allowMoveNext = m_applicationRemoteControl.currentDirectory == m_targetTreeNode;
            }
        }

        internal override bool autoSkipPage()
        {
            // The condition is re-evaluated and the directory opened synchronously on the
            // application's dispatcher, so if openDirectory changes the current directory before
            // returning, the update below already sees it.
            if (m_bAutoChangeDir)
            {
                CommonWPFControls.CWPFInvokeWrapper l_wpfInvoker = new CommonWPFControls.CWPFInvokeWrapper(System.Windows.Application.Current);
                PureBaseTools.MethodInvoker l_d = delegate()
                {
                    m_autoChangeDirCondition.updateResult();
                    if (m_autoChangeDirCondition.currentValue)
                    {
                        m_applicationRemoteControl.openDirectory((IBaseDirectoryTreeNode)m_targetTreeNode);
                    }
                };
                l_wpfInvoker.invoke(l_d);
            }

            update();

            // The page is skipped only when update leaves moving on allowed, that is, when the
            // target directory is already current.
            return m_wizardWindow.getWizardPageByName(Name).allowMoveNext;
        }

        internal override string titleText
        {
            get 
            {
                return "$$$strDirPageTitle";
            }
        }

        internal override string bottomText
        {
            get 
            {
                return "$$$strDirPageBottom";
            }
        }

        /// <summary>
        /// Replaces the $targetDir$ placeholder in the resolved content text with the target node's
        /// directory name.
        /// </summary>
        internal override void rebuildContent()
        {
            ((System.Windows.Controls.TextBlock)Content).Text = m_wizardWindow.valueResolver.parseText("$$$strDirPageContent", true).Replace("$targetDir$", m_targetTreeNode.treeItemDirectory.name);
        }

        /// <summary/>		
        public override void Dispose()
        {
            base.Dispose();

            // Unsubscribes only when onEnterPage subscribed without a matching onLeavePage, so
            // disposing a page that is still shown detaches the handler from the remote control.
            if (m_bWatchingDirChangedEvent)
            {
                m_applicationRemoteControl.currentDirectoryChangedEvent -= m_applicationRemoteControl_currentDirectoryChangedEvent;
                m_bWatchingDirChangedEvent = false;
            }
        }

        #region Member Variables
        private IBaseTreeNode m_targetTreeNode = null;
        private IApplicationRemoteControl m_applicationRemoteControl = null;

        private bool m_bWatchingDirChangedEvent = false;

        private bool m_bAutoChangeDir = false;
        private CConditionEvaluator m_autoChangeDirCondition = null;
        #endregion
    }
}
