using System;
using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.CommonWPFControls.Wizard
{
    /// <summary>
    /// A page of a CWizardControl. The page decides where Next and Back lead (nextPage, prevPage)
    /// and whether they may be used now (allowMoveNext, allowMovePrev). A page without nextPage is
    /// the last one: Next then finishes the wizard.
    /// </summary>
    public class CWizardBasePage : UserControl
    {
        public static readonly DependencyProperty allowMoveNextProperty = DependencyProperty.Register(
            "allowMoveNext", typeof(bool), typeof(CWizardBasePage), new FrameworkPropertyMetadata(true, navigationPropertyChanged));
        public static readonly DependencyProperty allowMovePrevProperty = DependencyProperty.Register(
            "allowMovePrev", typeof(bool), typeof(CWizardBasePage), new FrameworkPropertyMetadata(true, navigationPropertyChanged));

        private CWizardBasePage m_nextPage;
        private CWizardBasePage m_prevPage;

        public bool allowMoveNext
        {
            get { return (bool)GetValue(allowMoveNextProperty); }
            set { SetValue(allowMoveNextProperty, value); }
        }

        public bool allowMovePrev
        {
            get { return (bool)GetValue(allowMovePrevProperty); }
            set { SetValue(allowMovePrevProperty, value); }
        }

        public CWizardBasePage nextPage
        {
            get { return m_nextPage; }
            set { m_nextPage = value; onNavigationChanged(); }
        }

        public CWizardBasePage prevPage
        {
            get { return m_prevPage; }
            set { m_prevPage = value; onNavigationChanged(); }
        }

        /// <summary>
        /// Raised when the wizard shows this page.
        /// </summary>
        public event EventHandler enterPageEvent;

        /// <summary>
        /// Raised when the wizard moves away from this page, before the next one is entered.
        /// </summary>
        public event EventHandler leavePageEvent;

        /// <summary>
        /// Raised when the user moves on, before the next page is read, so a page can still
        /// change where Next leads.
        /// </summary>
        public event EventHandler previewLeavePageEvent;

        /// <summary>
        /// Raised whenever the navigation of the page changes, so the wizard updates its buttons.
        /// </summary>
        internal event EventHandler navigationChanged;

        internal void onEnterPage()
        {
            enterPageEvent?.Invoke(this, EventArgs.Empty);
        }

        internal void onPreviewLeavePage()
        {
            previewLeavePageEvent?.Invoke(this, EventArgs.Empty);
        }

        internal void onLeavePage()
        {
            leavePageEvent?.Invoke(this, EventArgs.Empty);
        }

        private void onNavigationChanged()
        {
            navigationChanged?.Invoke(this, EventArgs.Empty);
        }

        private static void navigationPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((CWizardBasePage)d).onNavigationChanged();
        }
    }
}
