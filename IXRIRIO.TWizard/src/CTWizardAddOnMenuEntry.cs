/*
 * Provides the wizard's checkable entry in the host's device menu and keeps its check mark in step
 * with the wizard. Checking or unchecking the entry opens or closes the wizard through the
 * manager, and the manager's show and close events set the check mark back. The header and tooltip
 * are bound to the manager's title and toolBarToolTip properties, so they follow any changes to
 * those properties.
 */
using System.Windows.Controls;
using IXRIRIO.TV4Interfaces;
using System;
using System.Windows;

namespace IXRIRIO.TWizard
{
    /// <summary/>
    public class CTWizardAddOnMenuEntry : IAddOnMenuItem
    {
        internal void init(CTWizardManager a_manager)
        {
            m_manager = a_manager;
            m_menuItem = new MenuItem();
            Image l_image = new Image()
            {
                Height = 16,
                Source = m_manager.toolBarImageSource
            };
            m_menuItem.Icon = l_image;
            // A random GUID in "N" format gives each instance a distinct control name.
            m_menuItem.Name = "m_ctrl" + Guid.NewGuid().ToString("N");
            m_menuItem.IsCheckable = true;
            m_menuItem.Checked += m_ctrlMenuItem_Checked;
            m_menuItem.Unchecked += m_ctrlMenuItem_Unchecked;

            System.Windows.Data.Binding l_tipBinding = new System.Windows.Data.Binding()
            {
                Source = m_manager,
                Path = new System.Windows.PropertyPath("toolBarToolTip")
            };
            m_menuItem.SetBinding(MenuItem.ToolTipProperty, l_tipBinding);

            System.Windows.Data.Binding l_titleBinding = new System.Windows.Data.Binding()
            {
                Source = m_manager,
                Path = new System.Windows.PropertyPath("title")
            };
            m_menuItem.SetBinding(MenuItem.HeaderProperty, l_titleBinding);


            m_manager.closeEvent += m_manager_closeEvent;
            m_manager.showEvent += m_manager_showEvent;

            // Sorts one slot after the separator, which uses order * 2 + 1000: manager order 3
            // gives the separator 1006 and the entry 1007, and the next order starts at 1008.
            order = m_manager.order * 2 + 1001;
        }

        /// <summary/>
        public string parentMenuItemName
        {
            get { return "m_ctrlDeviceMenuItem"; }
        }

        /// <summary/>
        public string nextName
        {
            get { return null; }
        }

        /// <summary/>
        public int nextOffset
        {
            get { return 0; }
        }

        /// <summary/>
        public int order
        {
            get;
            internal set;
        }

        /// <summary/>
        public object menuItem
        {
            get { return m_menuItem; }
        }

        private void m_ctrlMenuItem_Unchecked(object sender, RoutedEventArgs e)
        {
            // Unchecking by the user closes the wizard; the close event then queues an uncheck of
            // an item that is already unchecked.
            m_manager.closeWizard();
        }

        private void m_ctrlMenuItem_Checked(object sender, RoutedEventArgs e)
        {
            m_manager.showWizard();
        }

        private void m_manager_showEvent(object sender, EventArgs e)
        {
            m_menuItem.IsChecked = true;
        }

        private void m_manager_closeEvent(object sender, EventArgs e)
        {
            // Unlike the show handler, the uncheck is posted through a wrapper bound to the menu
            // item instead of being set directly.
            CommonWPFControls.CWPFInvokeWrapper l_invoker = new CommonWPFControls.CWPFInvokeWrapper(m_menuItem);
            PureBaseTools.MethodInvoker l_d = delegate()
            {
                m_menuItem.IsChecked = false;
            };
            l_invoker.beginInvoke(l_d);
        }

        private MenuItem m_menuItem = null;
        private CTWizardManager m_manager = null;
    }
}
