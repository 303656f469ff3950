/*
 * Attaches to a TextBox and, on every text change, copies its text into the user database
 * service's media or tank filter, chosen by the bound DataMode. Both values come through
 * dependency properties so they can be set by binding in XAML. The text handler is hooked when the
 * behavior attaches and unhooked when it detaches.
 */
using Microsoft.Xaml.Behaviors;
using System;
using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.Trovis5007_TV4.UserDatabase.Views.Behaviors
{
    public class TextBoxFilterDataBehavior : Behavior<TextBox>
    {
        #region attributes

        /// <summary>
        /// Registered without metadata, so each property holds its type's default value until it is
        /// bound or set.
        /// </summary>
        public static readonly DependencyProperty DataModeProperty = DependencyProperty.Register(nameof(DataMode), typeof(StandardTrovis5007_TV4.UserDatabase.EUserDatabaseDataModes), typeof(TextBoxFilterDataBehavior));
        public static readonly DependencyProperty UserDatabaseServiceProperty = DependencyProperty.Register(nameof(UserDatabaseService), typeof(StandardTrovis5007_TV4.UserDatabase.Services.IUserDatabaseService), typeof(TextBoxFilterDataBehavior));

        public StandardTrovis5007_TV4.UserDatabase.EUserDatabaseDataModes DataMode
        {
            get => (StandardTrovis5007_TV4.UserDatabase.EUserDatabaseDataModes)this.GetValue(DataModeProperty);

            set => this.SetValue(TextBoxFilterDataBehavior.DataModeProperty, value);
        }

        public StandardTrovis5007_TV4.UserDatabase.Services.IUserDatabaseService UserDatabaseService
        {
            get => (StandardTrovis5007_TV4.UserDatabase.Services.IUserDatabaseService)this.GetValue(UserDatabaseServiceProperty);

            set => this.SetValue(TextBoxFilterDataBehavior.UserDatabaseServiceProperty, value);
        }

        #endregion attributes

        #region constructors

        public TextBoxFilterDataBehavior()
        {
        }

        #endregion constructors

        #region methods

        /// <summary>
        /// Runs on every text change, and UserDatabaseService must already be bound. For Medium the
        /// text becomes MediumInfoFilter, which the media list reads when filtering. Any DataMode
        /// other than Medium or Tank throws.
        /// </summary>
        private void SearchTextBox_TextChanged(Object sender, EventArgs e)
        {
            var vTextBox = (TextBox)sender;
            switch (this.DataMode)
            {
                case StandardTrovis5007_TV4.UserDatabase.EUserDatabaseDataModes.Medium:
                {
                    this.UserDatabaseService.MediumInfoFilter = vTextBox.Text;
                    break;
                }
                case StandardTrovis5007_TV4.UserDatabase.EUserDatabaseDataModes.Tank:
                {
                    this.UserDatabaseService.TanksInfoFilter = vTextBox.Text;
                    break;
                }
                default:
                {
                    throw new NotSupportedException();
                }
            }
        }

        #endregion methods

        #region overrides

        protected override void OnAttached()
        {
            base.OnAttached();

            this.AssociatedObject.TextChanged += this.SearchTextBox_TextChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            // Unhooking stops the TextBox from calling back into a behavior that is no longer
            // attached to it.
            this.AssociatedObject.TextChanged -= this.SearchTextBox_TextChanged;
        }

        #endregion overrides
    }
}
