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

        public object innerContent
        {
            get { return Content; }
            set { Content = value; }
        }
    }
}
