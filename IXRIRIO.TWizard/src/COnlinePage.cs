/*
 * Drives one wizard step that requires the host application to be in a configured online or
 * offline mode. init reads the target mode and the optional auto-change entry and subscribes to
 * mode changes for the page's whole lifetime; Dispose removes that subscription. update allows
 * moving on only while the current mode matches the target, switching modes first when auto-change
 * is configured and its condition holds. Once the target mode has been reached, recorded in
 * m_bWasInTarget by autoSkipPage or onLeavePage, any later change away from it reports an error.
 */
using System;
using IXRIRIO.BaseLayoutEngine;
using IXRIRIO.BaseLayoutEngine.DataModel;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.TWizard.DataModel;

namespace IXRIRIO.TWizard
{
    /// <summary/>			
    public class COnlinePage : CTWizardPage
    {
        /// <summary/>		
        public override void init(CPageTable a_PageTable, string a_strDirectory, CTWizardWindow a_wizardWindow)
        {
            base.init(a_PageTable, a_strDirectory, a_wizardWindow);

            m_applicationRemoteControl = m_wizardWindow.database.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl;

            // The Online entry's value is cast to bool and is the mode this page requires: true
            // for online, false for offline.
            m_bTargetOnlineMode = (bool)a_PageTable.getLayoutEntryByType((CLayoutEntryType)CTWizardLayoutEntryType.Online).Value.entryValue;

            // Optional entry; the evaluator and the flag are set together, so without it
            // m_bAutoOnlineModeChange stays false and the evaluator stays null.
            if (a_PageTable.containsLayoutEntry((CLayoutEntryType)CTWizardLayoutEntryType.AutoOnlineModeChange))
            {
                CLayoutTableEntry l_layoutTableEntry = a_PageTable.getLayoutEntryByType((CLayoutEntryType)CTWizardLayoutEntryType.AutoOnlineModeChange);
                m_AutoOnlineModeCondition = new CConditionEvaluator(l_layoutTableEntry.condition, m_wizardWindow.valueResolver);

                m_bAutoOnlineModeChange = (bool)l_layoutTableEntry.Value.entryValue;
            }

            // Subscribed here rather than in onEnterPage so that mode changes are still seen after
            // the page is left, which the m_bWasInTarget check in the handler depends on.
            m_applicationRemoteControl.isOnlineModeChangedEvent += m_applicationRemoteControl_isOnlineModeChangedEvent;

            Content = new System.Windows.Controls.TextBlock();
            Resources = new System.Windows.ResourceDictionary()
            {
                Source = new Uri(@"pack://application:,,,/TWizard;Component/images/Online.xaml")
            };
        }

        private void m_applicationRemoteControl_isOnlineModeChangedEvent(object sender, EventArgs e)
        {
            PureBaseTools.MethodInvoker l_d = delegate()
            {
                // Once the target mode was reached, leaving it is reported whether or not this
                // page is shown: with target online, reaching online and later going offline
                // raises the error.
                if (m_bWasInTarget &&
                    m_applicationRemoteControl.isOnlineMode != m_bTargetOnlineMode)
                {
                    m_wizardWindow.reportError("$$$strOnlineOfflineWizardError", "$$$strOnlineOfflineWizardErrorDesc", true);
                }

                // Only the page currently shown re-evaluates and advances the wizard on its own.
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

        internal override void rebuildContent()
        {
            ((System.Windows.Controls.TextBlock)Content).Text = m_wizardWindow.valueResolver.parseText("$$$strOnlinePageContent", true);
        }

        internal override System.Windows.Media.ImageSource logoImageSource
        {
            get 
            {
                return FindResource("OnlineImage") as System.Windows.Media.ImageSource;
            }
        }

        internal override string titleText
        {
            get 
            {
                return "$$$strOnlinePageTitle";
            }
        }

        internal override string bottomText
        {
            get 
            {
                return "$$$strOnlinePageBottom";
            }
        }

        internal override void update()
        {
            base.update();

            CommonWPFControls.Wizard.CWizardPage l_tmpPage = m_wizardWindow.getWizardPageByName(Name);
            // Returns without changing anything when the window has no page by this name.
            if (l_tmpPage == null)
                return;
            if (l_tmpPage.allowMoveNext)
            {
                // The condition is re-evaluated on every update so the test below uses current
                // values.
                if (m_bAutoOnlineModeChange)
                    m_AutoOnlineModeCondition.updateResult();

                if (m_bAutoOnlineModeChange &&
                    m_AutoOnlineModeCondition.currentValue)
                {
                    // Switches to the target mode when the current mode differs from it; moving
                    // on is then allowed only once the target mode is reached.
                    if (m_bTargetOnlineMode != m_applicationRemoteControl.isOnlineMode)
                    {
                        if (m_bTargetOnlineMode)
                            m_applicationRemoteControl.goOnline();
                        else
                            m_applicationRemoteControl.goOffline();
                    }
                    // If the mode has not changed by the time goOnline or goOffline returns,
                    // moving on stays blocked; a later mode-changed event reruns update while the
                    // page is active.
                    l_tmpPage.allowMoveNext = m_applicationRemoteControl.isOnlineMode == m_bTargetOnlineMode;
                }
                else
                {
                    l_tmpPage.allowMoveNext = m_applicationRemoteControl.isOnlineMode == m_bTargetOnlineMode;
                }
            }
        }

        internal override bool autoSkipPage()
        {
            update();
            if (m_wizardWindow.getWizardPageByName(Name).allowMoveNext)
            {
                // Skipping the page counts as reaching the target, so later changes away from that
                // mode are reported.
                m_bWasInTarget = true;
                return true;
            }

            return false;
        }

        internal override void onEnterPage()
        {
            base.onEnterPage();

            // The toolbar button is addressed by its full control name, and the same name gives
            // the rectangle that the wizard window is moved out of.
            m_applicationRemoteControl.flashGUIElements(new string[] { "IXRIRIO.View4.CMainWindow.m_ctrlOnlineModeToolbarButton" });
            m_wizardWindow.moveOutOfRect(m_applicationRemoteControl.getGUIElementRect("IXRIRIO.View4.CMainWindow.m_ctrlOnlineModeToolbarButton"), false);
            rebuildContent();
        }

        internal override void onLeavePage()
        {
            base.onLeavePage();
            // Leaving while in the target mode arms the error check in the mode-changed handler;
            // leaving in the other mode does not.
            if (m_applicationRemoteControl.isOnlineMode == m_bTargetOnlineMode)
                m_bWasInTarget = true;

            // An empty array stops the flashing started in onEnterPage.
            m_applicationRemoteControl.flashGUIElements(new string[0]);
        }

        /// <summary/>		
        public override void Dispose()
        {
            base.Dispose();

            // Removes the handler added in init, which otherwise stays attached after the page is
            // left.
            m_applicationRemoteControl.isOnlineModeChangedEvent -= m_applicationRemoteControl_isOnlineModeChangedEvent;
        }

        #region Member Variables
        private IApplicationRemoteControl m_applicationRemoteControl = null;
        private bool m_bTargetOnlineMode = false;
        private bool m_bWasInTarget = false;

        private bool m_bAutoOnlineModeChange = false;
        private CConditionEvaluator m_AutoOnlineModeCondition = null;
        #endregion
    }
}
