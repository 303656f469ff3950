using Microsoft.Xaml.Behaviors;
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.Common.Controls.Behaviours
{
    /// <summary>
    /// Use the enumeration values as data source.
    /// </summary>
    public class ComboBoxUseEnumAsItemsSourceBehavior : Behavior<ComboBox>
    {
        #region Public Fields

        /// <summary>
        /// The CurrentEnumValue property represents the currently assigned value or the current "offer" of its type (enumeration).
        /// </summary>
        public static readonly DependencyProperty CurrentEnumValueProperty =
            DependencyProperty.Register(nameof(CurrentEnumValue),
            typeof(object),
            typeof(ComboBoxUseEnumAsItemsSourceBehavior));

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the value of the CurrentEnumValue property.
        /// </summary>
        /// <value>The value of the CurrentEnumValue property.</value>
        public object CurrentEnumValue
        {
            get => GetValue(CurrentEnumValueProperty);
            set => SetValue(CurrentEnumValueProperty, value);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Event handler for the behavior SelectionChanged event.
        /// </summary>
        /// <param name="sender">The object that triggered this event handler.</param>
        /// <param name="e">The event parameters.</param>
        private void AssociatedObject_SelectionChanged(object sender,
            SelectionChangedEventArgs e)
        {
            // Clearing the selection writes null back to CurrentEnumValue.
            CurrentEnumValue = AssociatedObject.SelectedItem;
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Event handler of the behavior Attached event.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            if (CurrentEnumValue == null)
            {
                // CurrentEnumValue must already be bound or set when the behaviour attaches,
                // because its type decides the item list.
                throw new NullReferenceException("The 'CurrentEnumValue' property may not be null!");
            }

            var currentEnumType = CurrentEnumValue.GetType();

            if (!currentEnumType.IsEnum)
            {
                throw new InvalidOperationException("The current value does not belong to an enumeration!");
            }



            // The item list is every value of the enum type. It is fixed at attach time and does
            // not change if a value of another enum type is assigned later.
            AssociatedObject.ItemsSource =
                Enum.GetValues(currentEnumType);

            // The initial selection is applied before subscribing, so it is not written back to
            // CurrentEnumValue.
            AssociatedObject.SelectedItem = CurrentEnumValue;
            AssociatedObject.SelectionChanged += AssociatedObject_SelectionChanged;
        }

        /// <summary>
        /// Event handler of the behavior Detaching event.
        /// </summary>
        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.SelectionChanged -= AssociatedObject_SelectionChanged;
        }

        #endregion
    }
}
