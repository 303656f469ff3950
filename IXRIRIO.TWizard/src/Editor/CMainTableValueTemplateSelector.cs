/*
 * Chooses a template for a main table row from the item's own type, not from a Value property.
 * Language string entries get languageStringDataTemplate and page table link entries get
 * pageLinkDataTemplate. Everything else, null items included, gets defaultDataTemplate.
 */
#define PORTABLE

using IXRIRIO; 
using System.ComponentModel; 
using IXRIRIO.BaseLayoutEngine.DataModel; 
using IXRIRIO.TWizard.DataModel; 
using IXRIRIO.TurboDataSet; 
using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.TWizard.Editor
{
    public class CMainTableValueTemplateSelector : DataTemplateSelector
    {
        public DataTemplate defaultDataTemplate { get; set; }
        public DataTemplate languageStringDataTemplate { get; set; }
        public DataTemplate pageLinkDataTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is CLanguageStringMainTableEntry)
                return languageStringDataTemplate;

            if (item is CPageTableLinkMainTableEntry)
                return pageLinkDataTemplate;
            return defaultDataTemplate;
        }
    }
}
