using System;
using System.Threading;
using IXRIRIO.PureBaseTools;

namespace IXRIRIO.TrovisView4Logic
{
    /// <summary>
    /// Runs delegates on the thread of a synchronisation context (for example the logic thread of
    /// CDatabaseLoader); it must be created on that thread.
    /// </summary>
    public class CSyncronisationContextInvokeWrapper : IInvokeObject
    {
        private SynchronizationContext m_context;
        private Thread m_contextThread;

        public CSyncronisationContextInvokeWrapper(SynchronizationContext a_context)
        {
            m_context = a_context;
            m_contextThread = Thread.CurrentThread;
        }

        public object invoke(Delegate a_method)
        {
            return invoke(a_method, null);
        }

        /// <summary>
        /// Waits for the delegate on the context's thread; an exception it throws is thrown here
        /// again.
        /// </summary>
        public object invoke(Delegate a_method, params object[] a_args)
        {
            if (!isInvokeRequired)
            {
                return a_method.DynamicInvoke(a_args);
            }
            object ret = null;
            Exception exception = null;
            m_context.Send(delegate (object a_state)
                           {
                               try
                               {
                                   ret = a_method.DynamicInvoke(a_args);
                               }
                               catch (Exception ex)
                               {
                                   exception = ex;
                               }
                           }, null);
            if (exception != null)
            {
                throw exception;
            }
            return ret;
        }

        public void beginInvoke(Delegate a_method)
        {
            beginInvoke(a_method, null);
        }

        public void beginInvoke(Delegate a_method, params object[] a_args)
        {
            m_context.Post(delegate (object a_state) { a_method.DynamicInvoke(a_args); }, null);
        }

        public bool isInvokeRequired
        {
            get { return Thread.CurrentThread != m_contextThread; }
        }

        /// <summary>
        /// The context's own thread runs its queue; there is nothing to pump from outside.
        /// </summary>
        public void pumpInvokes() { }
    }
}
