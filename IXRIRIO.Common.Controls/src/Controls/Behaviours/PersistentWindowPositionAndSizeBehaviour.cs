/*
 * Restores a window's position and size from application settings on attach and stores them again
 * when the window closes. Both are keyed by the Guid from a GuidAttribute on the window's own
 * class.
 */
using Microsoft.Xaml.Behaviors;
using IXRIRIO.Common;
using IXRIRIO.Common.TypeExtensions;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows;

namespace IXRIRIO.Common.Controls.Behaviours
{
    public class PersistentWindowPositionAndSizeBehaviour : Behavior<Window>
    {
        #region Private Methods

        private void Window_Closed(object sender, EventArgs e)
        {
            if (m_windowGuid == Guid.Empty)
                return;

            AssociatedObject.savePositionAndSizeToAppConfig(m_windowGuid);

        }

        #endregion

        #region Protected Methods

        protected override void OnAttached()
        {
            base.OnAttached();

            // Passing false ignores attributes on base classes, so the GuidAttribute must sit on
            // the window's concrete type.
            object[] guidAttributes = AssociatedObject.GetType().GetCustomAttributes(typeof(GuidAttribute), false);

            if (guidAttributes == null || guidAttributes.Length < 1)
            {
                Trace.WriteLine("ERROR: The associated window must provide a GuidAttribute! Source: IXRIRIO.Common.Controls.Behaviors.PersistentWindowPositionAndSizeBehaviour");
                // Returning here leaves m_windowGuid empty and Closed unsubscribed, so nothing is
                // loaded or saved for this window.
                return;
            }


            GuidAttribute guidAttribute = guidAttributes[0] as GuidAttribute;
            m_windowGuid = new Guid(guidAttribute.Value);

            AssociatedObject.loadPositionAndSizeFromAppConfig(m_windowGuid);

            AssociatedObject.Closed += Window_Closed;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.Closed -= Window_Closed;
        }

        #endregion

        #region Private Fields

        /// <summary>
        /// Guid.Empty marks that no key was found; Window_Closed checks for it before saving.
        /// </summary>
        private Guid m_windowGuid = Guid.Empty;

        #endregion
    }
}
