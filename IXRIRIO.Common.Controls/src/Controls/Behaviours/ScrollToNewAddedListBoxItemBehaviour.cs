/*
 * Scrolls a ListBox to items added to its ItemsSource, provided that source raises
 * collection-change notifications; any other source is ignored without error.
 */
using Microsoft.Xaml.Behaviors;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.Common.Controls.Behaviours
{
    public class ScrollToNewAddedListBoxItemBehaviour : Behavior<ListBox>
    {
        #region Private Methods

        private void NotifyCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                // Only the first added item is scrolled to, so an Add carrying several new items
                // brings just its first into view; Remove, Replace, Move and Reset do nothing.
                AssociatedObject.ScrollIntoView(e.NewItems[0]);
            }
        }

        #endregion

        #region Protected Methods

        protected override void OnAttached()
        {
            base.OnAttached();

            // The collection is read once here, so the subscription follows the ItemsSource that
            // is set at attach time.
            var notifyCollection = AssociatedObject.ItemsSource as INotifyCollectionChanged;

            if (notifyCollection != null)
            {
                notifyCollection.CollectionChanged += NotifyCollection_CollectionChanged;
            }
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            var notifyCollection = AssociatedObject.ItemsSource as INotifyCollectionChanged;

            if (notifyCollection != null)
            {
                notifyCollection.CollectionChanged -= NotifyCollection_CollectionChanged;
            }
        }

        #endregion
    }
}
