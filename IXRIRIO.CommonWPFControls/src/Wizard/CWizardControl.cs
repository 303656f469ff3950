using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace IXRIRIO.CommonWPFControls.Wizard
{
    /// <summary>
    /// Shows one CWizardPage at a time with Back, Next (Finish on the last page) and Cancel below
    /// it. Moving to another page slides the new page in with animationPrototype when one is set.
    /// </summary>
    public class CWizardControl : UserControl
    {
        private ContentControl m_ctrlPageHost = new ContentControl();
        private TranslateTransform m_pageTransform = new TranslateTransform();
        private Button m_ctrlBackButton = new Button() { Name = "m_ctrlBackButton", MinWidth = 75, Margin = new Thickness(0, 0, 4, 0) };
        private Button m_ctrlNextButton = new Button() { Name = "m_ctrlNextButton", MinWidth = 75, Margin = new Thickness(0, 0, 4, 0), IsDefault = true };
        private Button m_ctrlCancelButton = new Button() { Name = "m_ctrlCancelButton", MinWidth = 75, IsCancel = true };
        private Image m_ctrlLogoImage = new Image() { Name = "m_ctrlLogoImage", MaxWidth = 120, Margin = new Thickness(0, 0, 8, 0), VerticalAlignment = VerticalAlignment.Top };
        private TextBlock m_ctrlBottomTextBlock = new TextBlock() { Name = "m_ctrlBottomTextBlock", TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 8, 0, 0) };
        private CWizardBasePage m_currentPage;

        public event EventHandler finishedEvent;
        public event EventHandler cancelEvent;

        public CWizardControl()
        {
            StackPanel buttonPanel = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 8, 0, 0) };
            buttonPanel.Children.Add(m_ctrlBackButton);
            buttonPanel.Children.Add(m_ctrlNextButton);
            buttonPanel.Children.Add(m_ctrlCancelButton);
            DockPanel.SetDock(buttonPanel, Dock.Bottom);

            m_ctrlPageHost.RenderTransform = m_pageTransform;
            m_ctrlPageHost.ClipToBounds = true;

            DockPanel.SetDock(m_ctrlBottomTextBlock, Dock.Bottom);
            DockPanel.SetDock(m_ctrlLogoImage, Dock.Left);

            DockPanel panel = new DockPanel() { Margin = new Thickness(8) };
            panel.Children.Add(buttonPanel);
            panel.Children.Add(m_ctrlBottomTextBlock);
            panel.Children.Add(m_ctrlLogoImage);
            panel.Children.Add(m_ctrlPageHost);
            Content = panel;

            m_ctrlBackButton.Click += (s, e) => movePrev();
            m_ctrlNextButton.Click += (s, e) => moveNext();
            m_ctrlCancelButton.Click += (s, e) => cancelEvent?.Invoke(this, EventArgs.Empty);

            translate();
            updateButtons();
        }

        /// <summary>
        /// The animation of the page change; its From and To are set for each change. Null changes
        /// pages at once.
        /// </summary>
        public DoubleAnimation animationPrototype { get; set; }

        /// <summary>
        /// The page shown. Setting it leaves the old page and enters the new one.
        /// </summary>
        public CWizardBasePage currentPage
        {
            get
            {
                return m_currentPage;
            }
            set
            {
                showPage(value, 1);
            }
        }

        /// <summary>
        /// Goes to the next page, or finishes on the last one; does nothing while the page does not
        /// allow it.
        /// </summary>
        public void moveNext()
        {
            if (m_currentPage == null || !m_currentPage.allowMoveNext)
                return;

            m_currentPage.onPreviewLeavePage();
            if (m_currentPage.nextPage == null)
            {
                m_currentPage.onLeavePage();
                finishedEvent?.Invoke(this, EventArgs.Empty);
                return;
            }

            showPage(m_currentPage.nextPage, 1);
        }

        public void movePrev()
        {
            if (m_currentPage == null || !m_currentPage.allowMovePrev || m_currentPage.prevPage == null)
                return;

            showPage(m_currentPage.prevPage, -1);
        }

        /// <summary>
        /// Sets the button texts in the current language of the common strings.
        /// </summary>
        public void translate()
        {
            m_ctrlBackButton.Content = CWPFCommonLanguages.rm.getString("strBack");
            m_ctrlCancelButton.Content = CWPFCommonLanguages.rm.getString("strCancel");
            updateButtons();
        }

        private void showPage(CWizardBasePage a_page, int a_nDirection)
        {
            if (a_page == m_currentPage)
                return;

            if (m_currentPage != null)
            {
                m_currentPage.navigationChanged -= currentPage_navigationChanged;
                m_currentPage.onLeavePage();
            }

            m_currentPage = a_page;
            m_ctrlPageHost.Content = a_page;
            // a page's logo and bottom text follow the page while it is shown
            m_ctrlLogoImage.SetBinding(Image.SourceProperty, new System.Windows.Data.Binding("logoImageSource") { Source = a_page as CWizardPage });
            m_ctrlBottomTextBlock.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("bottomText") { Source = a_page as CWizardPage });

            if (m_currentPage != null)
            {
                m_currentPage.navigationChanged += currentPage_navigationChanged;
                m_currentPage.onEnterPage();
            }
            updateButtons();

            if (animationPrototype != null && ActualWidth > 0)
            {
                DoubleAnimation animation = animationPrototype.Clone();
                animation.From = a_nDirection * ActualWidth;
                animation.To = 0;
                m_pageTransform.BeginAnimation(TranslateTransform.XProperty, animation);
            }
        }

        private void currentPage_navigationChanged(object sender, EventArgs e)
        {
            updateButtons();
        }

        private void updateButtons()
        {
            bool bLastPage = m_currentPage == null || m_currentPage.nextPage == null;
            m_ctrlNextButton.Content = CWPFCommonLanguages.rm.getString(bLastPage ? "strFinish" : "strNext");
            m_ctrlNextButton.IsEnabled = m_currentPage != null && m_currentPage.allowMoveNext;
            m_ctrlBackButton.IsEnabled = m_currentPage != null && m_currentPage.allowMovePrev && m_currentPage.prevPage != null;
        }
    }
}
