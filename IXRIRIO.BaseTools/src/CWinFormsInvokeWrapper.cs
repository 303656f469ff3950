/*
 * Adapts a WinForms Control to IInvokeObject so callers can run delegates on the thread that owns
 * the control. The invoke overloads marshal through Control.Invoke only when InvokeRequired is
 * true and otherwise call the delegate directly. The beginInvoke overloads always queue through
 * BeginInvoke. Each call first checks IsDisposed and returns null or does nothing for a disposed
 * control.
 */
using System;
using System.Windows.Forms;
using IXRIRIO.PureBaseTools;

namespace IXRIRIO.BaseTools
{
    public class CWinFormsInvokeWrapper : IInvokeObject
    {
        private Control m_invokeControl;

        public static explicit operator Control(CWinFormsInvokeWrapper a_wrapper)
        {
            return a_wrapper.m_invokeControl;
        }

        /// <summary>
        /// Each cast builds a new wrapper, so casting one control twice gives two distinct wrapper
        /// objects.
        /// </summary>
        public static explicit operator CWinFormsInvokeWrapper(Control a_control)
        {
            return new CWinFormsInvokeWrapper(a_control);
        }

        public CWinFormsInvokeWrapper(Control a_invokeControl)
        {
            m_invokeControl = a_invokeControl;
        }

        public Control invokeControl
        {
            get
            {
                return m_invokeControl;
            }
        }

        //helper functions to ease calling of relevant functions
        public object invoke(Delegate a_method)
        {
            // A disposed control yields null, which looks the same as a delegate that returned
            // null.
            if (m_invokeControl.IsDisposed)
            {
                return null;
            }
            //check if invoke is required
            if (isInvokeRequired)
            {
                return m_invokeControl.Invoke(a_method);
            }
            else
            {
                // On the owning thread the delegate runs inline, and DynamicInvoke wraps anything
                // it throws in a TargetInvocationException.
                return a_method.DynamicInvoke();
            }
        }

        public object invoke(Delegate a_method, params Object[] a_args)
        {
            if (m_invokeControl.IsDisposed)
            {
                return null;
            }

            //check if invoke is required
            if (isInvokeRequired)
            {
                return m_invokeControl.Invoke(a_method, a_args);
            }
            else
            {
                return a_method.DynamicInvoke(a_args);
            }
        }

        public void beginInvoke(Delegate a_method)
        {
            if (m_invokeControl.IsDisposed)
            {
                return;
            }

            // BeginInvoke is used even on the owning thread, so the delegate runs later from the
            // message queue.
            m_invokeControl.BeginInvoke(a_method);
        }

        public void beginInvoke(Delegate a_method, params Object[] a_args)
        {
            if (m_invokeControl.IsDisposed)
            {
                return;
            }

            m_invokeControl.BeginInvoke(a_method, a_args);
        }

        public bool isInvokeRequired
        {
            get
            {
                return m_invokeControl.InvokeRequired;
            }
        }

        public void pumpInvokes()
        {
            // When called on the owning thread, processing pending messages lets delegates queued
            // by beginInvoke run.
            Application.DoEvents();
        }

    }
}
