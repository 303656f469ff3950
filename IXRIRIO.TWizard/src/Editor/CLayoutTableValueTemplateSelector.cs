/*
 * Picks the data template for a layout table row from the runtime type of the row's Value. It
 * casts every item to CLayoutTableEntry, tests the value types in a fixed order and returns the
 * first matching template property. It falls back to defaultDataTemplate when nothing matches,
 * which includes a null Value. The templates are plain settable properties, so any template left
 * unset yields null for its value type.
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
    public class CLayoutTableValueTemplateSelector : DataTemplateSelector
    {
        public DataTemplate defaultDataTemplate { get; set; }
        public DataTemplate boolDataTemplate { get; set; }
        public DataTemplate lstringDataTemplate { get; set; }
        public DataTemplate pageLinkDataTemplate { get; set; }
        public DataTemplate choiceLinkDataTemplate { get; set; }
        public DataTemplate panelLinkDataTemplate { get; set; }
        public DataTemplate dummyDataTemplate { get; set; }
        public DataTemplate nextModeTemplate { get; set; }
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            CLayoutTableEntry lte = (CLayoutTableEntry)item;
            // The checks use is, so a value whose type derives from several of these classes gets
            // the template of the first one tested; reordering the checks can change which
            // template is chosen.
            if (lte.Value is CLayoutTableEntryBoolValue)
                return boolDataTemplate;
            if (lte.Value is CLayoutTableEntryLStringValue)
                return lstringDataTemplate;
            if (lte.Value is CLayoutTableEntryPageLinkValue)
                return pageLinkDataTemplate;
            if (lte.Value is CLayoutTableEntryChoiceValue)
                return choiceLinkDataTemplate;
            if (lte.Value is CLayoutTableEntryPanelValue)
                return panelLinkDataTemplate;
            if (lte.Value is CLayoutTableEntryDummyValue)
                return dummyDataTemplate;
            if (lte.Value is CLayoutTableEntryNextModeValue)
                return nextModeTemplate;

            return defaultDataTemplate;
        }
    }
}
