using System.IO;
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.CommonWPFControls
{
    /// <summary>
    /// The WPF face of the language resource manager: translateControl sets the texts of an
    /// element and of all its logical children from the language table, the key being the
    /// element's name.
    /// </summary>
    public class CWPFLanguageResourceManager : CBaseLanguageResourceManager
    {
        public CWPFLanguageResourceManager(CTurboDataTable a_languageTable) : base(a_languageTable)
        {
        }

        /// <summary>
        /// Only a missing file is caught and reported; construction still completes and every
        /// string then reads as its ID.
        /// </summary>
        public CWPFLanguageResourceManager(string a_strXMLFile)
        {
            try
            {
                loadFromXMLFile(a_strXMLFile);
            }
            catch (FileNotFoundException lExc)
            {
                MessageBox.Show(lExc.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Named elements with an entry get their text; unnamed ones and those without an entry
        /// keep the text from the XAML. A tool tip is looked up as name + "_ToolTip" when the
        /// element already has one. The children are translated in any case.
        /// </summary>
        public void translateControl(DependencyObject a_element)
        {
            FrameworkElement element = a_element as FrameworkElement;
            if (element != null && element.Name != "")
            {
                string strText = getString(element.Name, true);
                if (strText != null)
                    setText(element, strText);

                if (element.ToolTip is string)
                {
                    string strToolTip = getString(element.Name + "_ToolTip", true);
                    if (strToolTip != null)
                        element.ToolTip = strToolTip;
                }
            }

            foreach (object child in LogicalTreeHelper.GetChildren(a_element))
            {
                if (child is DependencyObject)
                    translateControl((DependencyObject)child);
            }
        }

        private static void setText(FrameworkElement a_element, string a_strText)
        {
            if (a_element is Window)
                ((Window)a_element).Title = a_strText;
            else if (a_element is TextBlock)
                ((TextBlock)a_element).Text = a_strText;
            else if (a_element is HeaderedContentControl)
                ((HeaderedContentControl)a_element).Header = a_strText;
            else if (a_element is HeaderedItemsControl)
                ((HeaderedItemsControl)a_element).Header = a_strText;
            // A content control holding other elements keeps them; only text content is replaced.
            else if (a_element is ContentControl && (((ContentControl)a_element).Content == null || ((ContentControl)a_element).Content is string))
                ((ContentControl)a_element).Content = a_strText;
        }
    }
}
