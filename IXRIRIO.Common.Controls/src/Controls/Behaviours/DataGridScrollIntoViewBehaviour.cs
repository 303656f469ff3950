/*
 * Keeps a DataGrid's selected row visible: on each selection change with a non-null selected item,
 * it scrolls to that item and then focuses the row's first-column cell.
 */
using Microsoft.Xaml.Behaviors;
using System.Windows.Controls;

namespace IXRIRIO.Common.Controls.Behaviours
{
    public class DataGridScrollIntoViewBehaviour : Behavior<DataGrid>
    {
        private void AssociatedObject_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!(sender is DataGrid senderDataGrid))
                return;

            if (senderDataGrid.SelectedItem == null)
                return;

            senderDataGrid.ScrollIntoView(senderDataGrid.SelectedItem);
            // The cell lookup needs at least one column and a generated row; every step is
            // null-conditional, so a missing column, content or cell just skips the focusing.
            if (senderDataGrid.Columns?.Count > 0)
                (senderDataGrid.Columns[0]?.GetCellContent(senderDataGrid.SelectedItem)?.Parent as DataGridCell)?.Focus();    // Focus the selected Row to make DataGridColumn's visible. If it is not set, the DataGridColumn's are hidden.
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.SelectionChanged += AssociatedObject_SelectionChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.SelectionChanged -= AssociatedObject_SelectionChanged;
        }
    }
}
