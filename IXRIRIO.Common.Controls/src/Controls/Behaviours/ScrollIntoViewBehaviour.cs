/*
 * Scrolls a ListBox so that its newly selected item is visible, handling every SelectionChanged
 * from attach until detach.
 */
using Microsoft.Xaml.Behaviors;
using System.Windows.Controls;

namespace IXRIRIO.Common.Controls.Behaviours
{
    public class ScrollIntoViewBehaviour : Behavior<ListBox>
    {
        private void AssociatedObject_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!(sender is ListBox senderListBox))
                return;

            // Clearing the selection raises SelectionChanged with no selected item; there is
            // nothing to scroll to then, so the handler returns.
            if (senderListBox.SelectedItem == null)
                return;

            senderListBox.ScrollIntoView(senderListBox.SelectedItem);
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
