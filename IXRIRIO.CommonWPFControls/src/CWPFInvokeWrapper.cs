using System;
using System.Windows.Threading;
using IXRIRIO.PureBaseTools;

namespace IXRIRIO.CommonWPFControls
{
    /// <summary>
    /// Adapts a WPF dispatcher object (a window or control) to IInvokeObject, so callers can
    /// marshal work onto the thread that owns it.
    /// </summary>
    public class CWPFInvokeWrapper : IInvokeObject
    {
        private DispatcherObject m_invokeObject;

        public static explicit operator CWPFInvokeWrapper(DispatcherObject a_dispatcherObject)
        {
            return new CWPFInvokeWrapper(a_dispatcherObject);
        }

        public CWPFInvokeWrapper(DispatcherObject a_invokeObject)
        {
            m_invokeObject = a_invokeObject;
        }

        public DispatcherObject invokeObject
        {
            get
            {
                return m_invokeObject;
            }
        }

        public object invoke(Delegate a_method)
        {
            if (isInvokeRequired)
                return m_invokeObject.Dispatcher.Invoke(a_method);
            return a_method.DynamicInvoke();
        }

        public object invoke(Delegate a_method, params object[] a_args)
        {
            if (isInvokeRequired)
                return m_invokeObject.Dispatcher.Invoke(a_method, a_args);
            return a_method.DynamicInvoke(a_args);
        }

        /// <summary>
        /// Always posts to the dispatcher queue, even from its own thread.
        /// </summary>
        public void beginInvoke(Delegate a_method)
        {
            m_invokeObject.Dispatcher.BeginInvoke(a_method);
        }

        public void beginInvoke(Delegate a_method, params object[] a_args)
        {
            m_invokeObject.Dispatcher.BeginInvoke(a_method, a_args);
        }

        public bool isInvokeRequired
        {
            get
            {
                return !m_invokeObject.CheckAccess();
            }
        }

        /// <summary>
        /// Runs every queued dispatcher operation down to background priority before returning.
        /// </summary>
        public void pumpInvokes()
        {
            m_invokeObject.Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate { }));
        }
    }
}
