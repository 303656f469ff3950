using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace IXRIRIO.CommonWPFControls
{
    /// <summary>
    /// Wraps the content of a list view cell template: the cell that holds it (the content
    /// presenter of a GridViewRowPresenter) loses the margin the row presenter gives every cell,
    /// so the content fills its column.
    /// </summary>
    public class CRemoveParentListViewMargin : Decorator
    {
        protected override void OnVisualParentChanged(DependencyObject a_oldParent)
        {
            base.OnVisualParentChanged(a_oldParent);
            FrameworkElement cell = VisualTreeHelper.GetParent(this) as FrameworkElement;
            if (cell != null && VisualTreeHelper.GetParent(cell) is GridViewRowPresenter)
                cell.Margin = new Thickness(0);
        }
    }
}
