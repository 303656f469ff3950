/*
 * Watches a single file and raises fileChanged once a burst of change notifications has quieted
 * down. Each Changed notification records the time and, if no timer exists, starts a 250 ms
 * DispatcherTimer on the application's dispatcher. A tick raises the event once more than 500 ms
 * have passed with no further change, then drops the timer so the next change starts a new one.
 */
using System;

using System.Windows.Threading;
using System.IO;

namespace IXRIRIO.CommonAddOn.FileWatcher
{
    public class CFileWatcher:IDisposable
    {
        private DispatcherTimer m_fileWatcherTimer;
        private FileSystemWatcher m_fileSystemWatcher;
        /// <summary>
        /// DateTime.MaxValue means no change is pending: subtracting it from now gives a negative
        /// span, so a tick never fires while it is set.
        /// </summary>
        private DateTime m_lastFileChangedTime = DateTime.MaxValue;

        public CFileWatcher(string a_strFileName)
        {
            m_fileSystemWatcher = new FileSystemWatcher(Path.GetDirectoryName(a_strFileName), Path.GetFileName(a_strFileName));
            m_fileSystemWatcher.Changed += m_fileSystemWatcher_Changed;
            m_fileSystemWatcher.EnableRaisingEvents = true;
            
        }

        private void m_fileSystemWatcher_Changed(object sender, FileSystemEventArgs e)
        {
            if (m_fileWatcherTimer == null)
            {
                // This DispatcherTimer constructor starts the timer at once; later changes only
                // move the timestamp forward.
                m_fileWatcherTimer = new DispatcherTimer(new TimeSpan(0, 0, 0, 0, 250), DispatcherPriority.Background, fileWatchterTimer_tick, System.Windows.Application.Current.Dispatcher);
            }
            m_lastFileChangedTime = DateTime.Now;


        }

        private void fileWatchterTimer_tick(object sender, EventArgs args)
        {
            // Example: changes at 0 and 300 ms; the tick at 750 ms sees 450 ms of quiet and waits,
            // and the tick at 1000 ms sees 700 ms and raises the event.
            if ((DateTime.Now - m_lastFileChangedTime).TotalMilliseconds > 500)
            {
                m_lastFileChangedTime = DateTime.MaxValue;
                m_fileWatcherTimer.Stop();
                m_fileWatcherTimer = null;

                if (fileChanged != null) { fileChanged(this, EventArgs.Empty); }
            }
        }
        #region IDisposable Members

        public void Dispose()
        {
            m_fileWatcherTimer?.Stop();
            m_fileSystemWatcher?.Dispose();
        }
        #endregion

        public event EventHandler fileChanged;
    }
}
