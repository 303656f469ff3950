/*
 * Calls the enrichTitle extension on the window once, when the behaviour attaches; detaching
 * neither undoes nor repeats it.
 */
using Microsoft.Xaml.Behaviors;
using IXRIRIO.Common.TypeExtensions;
using System.Windows;

namespace IXRIRIO.Common.Controls.Behaviours
{
    public class EnrichWindowTitleBehaviour : Behavior<Window>
    {
        #region Protected Methods

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.enrichTitle();
        }

        #endregion
    }
}
