/*
 * Advances the wizard when the application reports a layout reset. init takes the remote control
 * from the database's additional values, subscribes to its reset-layout event and loads the page's
 * image resources. onEnterPage fills the text, flashes the View menu item and moves the window
 * aside, and onLeavePage stops the flashing. The event handler queues its work through m_invoker,
 * and it moves next only when the page is active and update() allows it. Dispose removes the
 * subscription made in init.
 */
using System;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.TWizard.DataModel;

namespace IXRIRIO.TWizard
{
    /// <summary/>		
    public class CResetLayoutPage : CTWizardPage
    {
        /// <summary/>		
        public override void init(CPageTable a_PageTable, string a_strDirectory, CTWizardWindow a_wizardWindow)
        {
            base.init(a_PageTable, a_strDirectory, a_wizardWindow);

            // The "as" cast yields null if the value is missing or of another type; every later
            // member uses it directly, so it must be present.
            m_applicationRemoteControl = m_wizardWindow.database.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl;

            // Subscribed for the page's whole lifetime and removed in Dispose; the handler acts
            // only while the page is active.
            m_applicationRemoteControl.resetLayoutEvent += m_applicationRemoteControl_resetLayoutEvent;

            // Content must stay a TextBlock because rebuildContent casts it to one.
            Content = new System.Windows.Controls.TextBlock();
            // This dictionary supplies the "startupImage" key that logoImageSource looks up.
            Resources = new System.Windows.ResourceDictionary()
            {
                Source = new Uri(@"pack://application:,,,/TWizard;Component/images/Startup.xaml")
            };
        }

        private void m_applicationRemoteControl_resetLayoutEvent(object sender, EventArgs e)
        {
            PureBaseTools.MethodInvoker l_d = delegate()
            {
                // A reset layout event advances the wizard only when this page is showing and
                // update() allows it.
                if (m_bActivePage)
                {
                    update();

                    if (m_wizardWindow.getWizardPageByName(Name).allowMoveNext)
                    {
                        m_wizardWindow.moveNext();
                    }
                }
            };
            // The delegate is handed to beginInvoke, so m_bActivePage is read when the delegate
            // runs, not when the event fires.
            m_invoker.beginInvoke(l_d);
        }

        internal override System.Windows.Media.ImageSource logoImageSource
        {
            get 
            {
                return FindResource("startupImage") as System.Windows.Media.ImageSource;
            }
        }

        internal override void onEnterPage()
        {
            base.onEnterPage();

            rebuildContent();

            // Highlights the View menu item and moves the wizard away from it so the item stays
            // visible.
            m_applicationRemoteControl.flashGUIElements(new string[] { "IXRIRIO.View4.CMainWindow.m_ctrlViewMenuItem" });
            m_wizardWindow.moveOutOfRect(m_applicationRemoteControl.getGUIElementRect("IXRIRIO.View4.CMainWindow.m_ctrlViewMenuItem"), false);

        }

        internal override void onLeavePage()
        {
            base.onLeavePage();

            // An empty array clears the flashing started in onEnterPage.
            m_applicationRemoteControl.flashGUIElements(new string[0]);
        }

        internal override void rebuildContent()
        {
            ((System.Windows.Controls.TextBlock)Content).Text = m_wizardWindow.valueResolver.parseText("$$$strResetLayoutPageContent", true);
        }

        internal override string titleText
        {
            get 
            {
                return "$$$strResetLayoutPageTitle";
            }
        }

        internal override string bottomText
        {
            get 
            {
                return "$$$strResetLayoutPageBottom";
            }
        }

        /// <summary/>		
        public override void Dispose()
        {
            base.Dispose();

            // This matches the subscription in init; without it the remote control would keep this
            // disposed page reachable and keep calling its handler.
            m_applicationRemoteControl.resetLayoutEvent -= m_applicationRemoteControl_resetLayoutEvent;
        }

        #region Member Variables
        private IApplicationRemoteControl m_applicationRemoteControl = null;
        #endregion
    }
}
