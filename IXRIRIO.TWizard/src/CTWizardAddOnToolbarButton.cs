/*
 * Turns a wizard manager into a toolbar toggle button and keeps the two in step. init must run
 * first, because every property reads m_manager and toolBarItem returns the button that init
 * creates. Checking the button calls showWizard and unchecking it calls closeWizard. The manager's
 * show and close events then set IsChecked back. WPF raises Checked and Unchecked only when the
 * value actually changes, so these echoes do not call the manager a second time. Language changes
 * from the manager are raised again here as a toolBarTitle change.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.TurboDataSet;
using System.ComponentModel;
using System.Windows.Controls.Primitives;
using System.Windows;
using IXRIRIO.PureBaseTools;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.TWizard.DataModel;

namespace IXRIRIO.TWizard
{
    public class CTWizardAddOnToolbarButton : IAddOnToolBarItem, INotifyPropertyChanged
    {
        public string toolBarName
        {
            get { return m_manager.toolBarName; }
        }

        public string toolBarTitle
        {
            get { return m_manager.toolBarTitle; }
        }

        public string nextName
        {
            get { return null; }
        }

        public int nextOffset
        {
            get { return 0; }
        }

        /// <summary>
        /// Offsets the manager's order by 1001, so an order of 5 becomes 1006.
        /// </summary>
        public int order
        {
            get { return m_manager.order + 1001; }
        }

        CTWizardManager m_manager;
        ToggleButton m_ctrlToggleButton;

        internal void init(CTWizardManager a_manager)
        {
            m_manager = a_manager;

            m_ctrlToggleButton = new ToggleButton();
            m_ctrlToggleButton.Content = new Image() { Source = m_manager.toolBarImageSource, Height = 24};
            // The "N" format gives 32 hex digits with no hyphens, so the generated name stays a
            // valid WPF element name and differs for each button.
            m_ctrlToggleButton.Name = "m_ctrl" + System.Guid.NewGuid().ToString("N");
            m_ctrlToggleButton.Checked += new RoutedEventHandler(m_ctrlToggleButton_Checked);
            m_ctrlToggleButton.Unchecked += new RoutedEventHandler(m_ctrlToggleButton_Unchecked);

            // The manager raises PropertyChanged for toolBarToolTip when the language changes, so
            // this binding refreshes the tooltip text.
            var binding = new Binding() { Source = m_manager, Path = new PropertyPath(nameof(m_manager.toolBarToolTip))};
            m_ctrlToggleButton.SetBinding(ToggleButton.ToolTipProperty, binding);

            m_manager.closeEvent += m_manager_closeEvent;
            m_manager.showEvent += m_manager_showEvent;
            m_manager.languageChangedEvent += m_manager_languageChangedEvent;
        }

        private void m_manager_languageChangedEvent(object sender, EventArgs e)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(toolBarTitle)));
        }

        private void m_manager_showEvent(object sender, EventArgs e)
        {
            m_ctrlToggleButton.IsChecked = true;
        }

        private void m_manager_closeEvent(object sender, EventArgs e)
        {
            // Unlike the show handler, which sets IsChecked directly, the uncheck is queued
            // through a wrapper bound to the button.
            CWPFInvokeWrapper invoker = new CWPFInvokeWrapper(m_ctrlToggleButton);
            MethodInvoker delegateMethod = delegate { m_ctrlToggleButton.IsChecked = false;};
            invoker.beginInvoke(delegateMethod);
        }

        public object toolBarItem
        {
            get { return m_ctrlToggleButton;}
        }

        public event PropertyChangedEventHandler PropertyChanged;

        void m_ctrlToggleButton_Unchecked(object sender, RoutedEventArgs e)
        {
            m_manager.closeWizard();
        }

        void m_ctrlToggleButton_Checked(object sender, RoutedEventArgs e)
        {
            m_manager.showWizard();
        }
    }
}
