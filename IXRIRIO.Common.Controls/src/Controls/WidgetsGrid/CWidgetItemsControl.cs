/*
 * Wraps every item that is not already a CWidgetItem in a new CWidgetItem, the type CWidgetsGrid
 * casts each of its children to during arrange.
 */
namespace IXRIRIO.Common.Controls.WidgetsGrid
{
    using System;
    using System.Windows;
    using System.Windows.Controls;

    public class CWidgetItemsControl : ItemsControl
    {
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new CWidgetItem();
        }

        protected override Boolean IsItemItsOwnContainerOverride(Object item)
        {
            return item is CWidgetItem;
        }
    }
}
