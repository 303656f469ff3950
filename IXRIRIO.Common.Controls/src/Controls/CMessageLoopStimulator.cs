/*
 * Runs queued dispatcher work on the calling thread: a nested frame is pushed and ends when a
 * Background-priority callback, which runs after all higher-priority work, clears its Continue
 * flag.
 */
using System.Windows.Threading;


namespace IXRIRIO.Common.Controls
{
    public sealed class CMessageLoopStimulator
    {
        public void doEvents()
        {
            if (Dispatcher.CurrentDispatcher != m_creatorDispatcher)
            {
                m_creatorDispatcher = Dispatcher.CurrentDispatcher;
                m_dispatcherFrame = new DispatcherFrame();
            }

            m_creatorDispatcher.BeginInvoke(DispatcherPriority.Background, (DispatcherOperationCallback)delegate(object a_obj) { ((DispatcherFrame)a_obj).Continue = false; return null; }, m_dispatcherFrame);

            // This reset is needed because the reused frame was left false by the previous call's
            // callback.
            m_dispatcherFrame.Continue = true;

            Dispatcher.PushFrame(m_dispatcherFrame);
        }

        private DispatcherFrame m_dispatcherFrame = new DispatcherFrame();
        private Dispatcher     m_creatorDispatcher;
    }
}
