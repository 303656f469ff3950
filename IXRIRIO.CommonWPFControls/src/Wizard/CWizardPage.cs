namespace IXRIRIO.CommonWPFControls.Wizard
{
    /// <summary>
    /// A wizard page with any content: a page written in XAML derives from it, a page made at run
    /// time gets its content through innerContent.
    /// </summary>
    public class CWizardPage : CWizardBasePage
    {
        public CWizardPage()
        {
        }

        public CWizardPage(object a_innerContent)
        {
            innerContent = a_innerContent;
        }

        public static readonly System.Windows.DependencyProperty logoImageSourceProperty = System.Windows.DependencyProperty.Register(
            "logoImageSource", typeof(System.Windows.Media.ImageSource), typeof(CWizardPage));
        public static readonly System.Windows.DependencyProperty bottomTextProperty = System.Windows.DependencyProperty.Register(
            "bottomText", typeof(string), typeof(CWizardPage));

        /// <summary>
        /// The logo the wizard shows beside the page.
        /// </summary>
        public System.Windows.Media.ImageSource logoImageSource
        {
            get { return (System.Windows.Media.ImageSource)GetValue(logoImageSourceProperty); }
            set { SetValue(logoImageSourceProperty, value); }
        }

        /// <summary>
        /// The text the wizard shows below the page.
        /// </summary>
        public string bottomText
        {
            get { return (string)GetValue(bottomTextProperty); }
            set { SetValue(bottomTextProperty, value); }
        }

        public object innerContent
        {
            get { return Content; }
            set { Content = value; }
        }
    }
}
