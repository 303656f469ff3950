using Microsoft.Xaml.Behaviors;
using IXRIRIO.Common.TypeExtensions;
using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.Common.Controls.Behaviours
{
    /// <summary>
    /// On focus, selects ItemThatShouldBeSelected in the nearest ancestor ListView. For example,
    /// focusing an editor inside a row selects that row's item.
    /// </summary>
    public class SelectListViewItemOnGotFocusBehaviour : Behavior<FrameworkElement>
    {
        #region Public Fields

        /// <summary>
        /// The ItemThatShouldBeSelected property represents the item that should be selected in the ListView.
        /// This item will be reverted to the ListView when the associated object gets the focus.
        /// </summary>
        public static readonly DependencyProperty ItemThatShouldBeSelectedProperty =
            DependencyProperty.Register(nameof(ItemThatShouldBeSelected),
            typeof(object),
            typeof(SelectListViewItemOnGotFocusBehaviour));

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the value of the ItemThatShouldBeSelected property.
        /// </summary>
        /// <value>The value of the ItemThatShouldBeSelected property.</value>
        public object ItemThatShouldBeSelected
        {
            get => GetValue(ItemThatShouldBeSelectedProperty);
            set => SetValue(ItemThatShouldBeSelectedProperty, value);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// GotFocus is routed, so focus moving into any descendant of the associated element also
        /// triggers this.
        /// </summary>
        private void AssociatedObject_GotFocus(object sender, RoutedEventArgs e)
        {
            // A null item leaves the ListView's current selection unchanged.
            if (ItemThatShouldBeSelected != null)
            {
                AssociatedObject.GetNextParentOfType<ListView>().SelectedItem = ItemThatShouldBeSelected;
            }
        }

        #endregion

        #region Protected Methods

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.GotFocus += AssociatedObject_GotFocus;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.GotFocus -= AssociatedObject_GotFocus;
        }

        #endregion
    }
}
