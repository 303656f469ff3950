using System;
using System.IO;
using System.Threading;

namespace IXRIRIO.Common
{
  /// <summary>
  /// This class represents an advanced file system watcher.
  /// It is basically a wrapper class for FileSystemWatcher that adds the capability 
  /// to suppress double events of it, since whenever writing to a file triggers a 
  /// FileSystemWatcher.Changed event, the file might be changed many times while a 
  /// file is being saved (meta data, etc...).
  /// </summary>
  public sealed class CAdvancedFileSystemWatcher : IDisposable
  {
    #region constructors

    ///<summary>
    /// Creates a new file watcher object for a specific file.
    /// An exception is thrown if the file that shall be watched does not exist.
    ///</summary>
    public CAdvancedFileSystemWatcher(string a_fileName)
    {
      if (string.IsNullOrEmpty(a_fileName))
      {
        throw new ArgumentNullException("The file name may not be null or empty!");
      }

      if (!File.Exists(a_fileName))
      {
        throw new FileNotFoundException("The file '" + a_fileName + "' does not exist!");
      }
      
      watchedFileName = a_fileName;

      this.m_fileSystemWatcher = new FileSystemWatcher();
      // Events stay off until the filter, path and handlers are all set.
      this.m_fileSystemWatcher.EnableRaisingEvents = false;
      // The watcher covers the file's directory, filtered down to the file name.
      this.m_fileSystemWatcher.Filter = new FileInfo(a_fileName).Name;
      this.m_fileSystemWatcher.NotifyFilter = NotifyFilters.CreationTime | NotifyFilters.LastWrite;
      this.m_fileSystemWatcher.Path = Path.GetDirectoryName(Path.GetFullPath(a_fileName));
      this.m_fileSystemWatcher.Changed += new FileSystemEventHandler(m_fileSystemWatcher_FileChanged);
      // A created event counts as a change, so replacing the file by delete and create is reported
      // too.
      this.m_fileSystemWatcher.Created += new FileSystemEventHandler(m_fileSystemWatcher_FileChanged);
      this.m_fileSystemWatcher.EnableRaisingEvents = true;
    }
    #endregion

    #region methods

    /// <summary>
    /// This handler is called when the currently watched file has been changed. Subsequent
    /// events are supressed until there hasn't been any changed event for the specified
    /// amount of "suppressionTimeInMs" milliseconds.
    /// </summary>
    private void m_fileSystemWatcher_FileChanged(object a_sender, FileSystemEventArgs a_fileSystemEventArgs)
    {
      // trigger timer if not already done
      if (m_threadingTimer == null)
      {
        // One timer covers a whole burst of events; later events only refresh the time stamp.
        this.m_threadingTimer = new Timer(this.TimerCallback);
        // Polls every 250 ms, so a report comes roughly the suppression time plus up to 250 ms
        // after the last event.
        this.m_threadingTimer.Change(250, 250);
      }

      // refresh time stamp when last filesystem event occured
      this.m_lastFileSystemWatcherEventOccurence = DateTime.Now;
    }

    /// <summary>
    /// Implementation of IDisposable
    /// </summary>
    public void Dispose()
    {
      this.m_fileSystemWatcher.Changed -= new FileSystemEventHandler(m_fileSystemWatcher_FileChanged);
      this.m_fileSystemWatcher.Created -= new FileSystemEventHandler(m_fileSystemWatcher_FileChanged);
      this.m_fileSystemWatcher.Dispose();
      this.m_fileSystemWatcher = null;

      this.m_threadingTimer?.Dispose();
      this.m_threadingTimer = null;
    }

    /// <summary>
    /// This callback is executed by the timer when it triggers periodically.
    /// 
    /// A suppression is done here, since it is not possible to determine the 
    /// exact end of a change action. However, the check should be realiable 
    /// for our applications
    /// </summary>
    private void TimerCallback(object state)
    {
      // Fires once per burst, after no event has arrived for longer than suppressionTimeInMs; the
      // timer is then dropped and the next event starts a new one.
      if ((DateTime.Now - this.m_lastFileSystemWatcherEventOccurence).TotalMilliseconds > this.m_suppressionTime)
      {
        this.m_threadingTimer?.Dispose();
        this.m_threadingTimer = null;

        // Raised on a thread-pool timer thread, not on the thread that created the watcher.
        this.FileChanged?.Invoke(this, EventArgs.Empty);
      }
    }
    #endregion

    #region properties

    /// <summary>
    /// This event is triggered when the filesystem entry has changed.
    /// </summary>
    public event EventHandler FileChanged;

    /// <summary>
    /// This property defines the time that needs to pass until the next file change 
    /// event may occur. It is automatically reset to the current date time when an 
    /// event occured.
    /// </summary>
    public int suppressionTimeInMs
    {
      get
      {
        return this.m_suppressionTime;
      }
      set
      {
        // Zero is allowed and reports on the first timer tick after an event.
        if (value < 0)
        {
          throw new ArgumentOutOfRangeException("The supression time may not be negative!");
        }
        this.m_suppressionTime = value;
      }
    }

    /// <summary>
    /// The file that is currently being watched.
    /// </summary>
    public string watchedFileName
    {
      get;
    }
    #endregion
    #region fields

    /// <summary>
    /// This object is used for notifying when a file in the specified file search path
    /// has changed.
    /// </summary>
    private FileSystemWatcher m_fileSystemWatcher = null;

    private DateTime m_lastFileSystemWatcherEventOccurence = DateTime.MinValue;

    private int m_suppressionTime = 500;

    private Timer m_threadingTimer = null;
    #endregion
  }
}
