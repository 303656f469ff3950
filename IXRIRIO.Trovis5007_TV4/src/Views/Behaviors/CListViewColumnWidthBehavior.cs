using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.Trovis5007_TV4.Views.Behaviors
{
    /// <summary>
    /// For first initialization of auto column width it is necessary to set a zero column width before setting it to NaN.
    /// </summary>
    public class CListViewColumnWidthBehavior : Microsoft.Xaml.Behaviors.Behavior<ListView>
    {
        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            ListView list = sender as ListView;
            if (list != null)
            {
                GridView grid = list.View as GridView;
                if (grid != null)
                {
                    // Only auto-sized columns are touched; columns with a fixed width keep it.
                    foreach (var ColumnItem in grid.Columns)
                    {
                        // Firstly reset non-digit width to 0
                        if (double.IsNaN(ColumnItem.Width))
                        {
                            // Setting NaN again alone does not change the value, so no new
                            // measurement happens; the detour through 0 forces auto width to be
                            // recomputed after the content is loaded.
                            ColumnItem.Width = 0;
                            ColumnItem.Width = double.NaN;
                        }
                    }
                }
            }            
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            // Sizing waits for Loaded, when the items and headers exist.
            this.AssociatedObject.Loaded += AssociatedObject_Loaded;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            // Unhooking on detach keeps the ListView from holding a handler of a removed behavior.
            this.AssociatedObject.Loaded -= AssociatedObject_Loaded;
        }
    }
}
