using System;
using System.IO;

namespace IXRIRIO.LittleTools
{
    /// <summary>
    /// This class allows watching file changes easily with a temporal event suppression.
    /// </summary>
    public sealed class CAdvancedFileSystemWatcher : IDisposable
    {
        #region Events

        /// <summary>
        /// File change watcher event, delivers neither EventArgs nor object Sender
        /// </summary>
        public event EventHandler fileChangedEvent;

        #endregion Events

        #region Properties

        /// <summary>
        /// Suppression time in milliseconds. This is a timespan in which
        /// subsequent file change events are ignored.
        /// </summary>
        public int suppressionTime
        {
            get { return this.m_nSuppressionTime; }
            set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException(
                        "The supression time may not be negative!");
                }

                this.m_nSuppressionTime = value;
            }
        }

        /// <summary>
        /// Full file name of the watched file.
        /// </summary>
        public string watchedFullFileName { get; private set; }

#endregion Properties

        #region Members

        private FileSystemWatcher m_watcher;

#endregion Members

        #region Constructor

        public CAdvancedFileSystemWatcher()
        {
            this.m_watcher = new FileSystemWatcher
            {
                EnableRaisingEvents = false,
                NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.CreationTime
            };

            this.m_watcher.Changed += this.m_watcher_FileChanged;
            this.m_watcher.Created += this.m_watcher_FileChanged;
        }

#endregion Constructor

        #region Fields

        private DateTime m_lastFileWatcherEvent = DateTime.MinValue;

        private int m_nSuppressionTime = 1000;

#endregion Fields

        #region Methods

        /// <summary>
        /// Events may arrive on a thread-pool thread, so fileChangedEvent subscribers run off the
        /// GUI thread.
        /// </summary>
        private void m_watcher_FileChanged(object a_sender, FileSystemEventArgs a_fileSystemEventArgs)
        {
            // this code block guards against multiple file change events
            // raised in quick succession for a single change
            if (((DateTime.Now - this.m_lastFileWatcherEvent)
                    .TotalMilliseconds > this.m_nSuppressionTime) &&
                    (this.fileChangedEvent != null))
            {
                this.fileChangedEvent(this, EventArgs.Empty);
            }

            // DateTime.Now follows local time; a clock change can shorten or lengthen the
            // suppression window.
            this.m_lastFileWatcherEvent = DateTime.Now;
        }

        /// <summary>
        /// IDisposable interface
        /// </summary>
        public void Dispose()
        {
            if (this.m_watcher != null)
            {
                this.m_watcher.Changed -= this.m_watcher_FileChanged;
                this.m_watcher.Created -= this.m_watcher_FileChanged;

                this.m_watcher.Dispose();
                // Nulled so a second Dispose is a no-op; calling startFileWatching afterwards
                // throws NullReferenceException.
                this.m_watcher = null;
            }
        }

        /// <summary>
        /// Switches the watchdog into active mode and watches the desired file.
        /// </summary>
        /// <param name="a_strFullFileName">Full file name of the file to be watched.</param>
        // ReSharper disable once InconsistentNaming
        public void startFileWatching(string a_strFullFileName)
        {
            // Raising is disabled while Path and Filter change so no event fires for a
            // half-updated target.
            this.m_watcher.EnableRaisingEvents = false;

            // The file name is split into directory and filter; a bare file name is taken from the
            // current directory.
            this.m_watcher.Path = Path.GetDirectoryName(Path.GetFullPath(a_strFullFileName));
            this.m_watcher.Filter = new FileInfo(a_strFullFileName).Name;

            this.watchedFullFileName = a_strFullFileName;

            this.m_watcher.EnableRaisingEvents = true;
        }
        #endregion Methods
    }
}
