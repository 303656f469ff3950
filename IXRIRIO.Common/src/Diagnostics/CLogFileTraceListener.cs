/*
 * Writes trace messages to a per-run log file under a per-application folder on the desktop, rolls
 * to a new file when the current one passes a byte limit, and trims old logs in the background.
 * The static setEnabling builds the main folder from the entry assembly name, creates a
 * timestamped folder for this run, and opens the first file. It then registers the single instance
 * with Trace.Listeners through the base class, and disabling disposes the writer and unregisters
 * it. Messages reach processTracerMessage after the base-class category filtering, and that method
 * writes, checks the stream length and rolls over. Disk trimming runs on a thread-pool worker
 * behind a flag that is tested and set under a lock, so a second pass is not queued while one is
 * pending.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace IXRIRIO.Common.Diagnostics
{
    //***********************************************************************
    /// <summary>
    /// The CLogFileTraceListener is a log file specific implemetation of the 
    /// CTraceListenerBase class.
    /// </summary>
    /// <remarks>
    /// This class implements a singleton pattern based on the 
    /// CTraceListenerBase implementation.    
    /// This implements creates a log file for each program instance
    /// inside the folder "IXRIRIO LogFiles" in the users desktop folder.
    /// This implementation automatically deletes old log files to avoid
    /// harddrive space issues.
    /// </remarks>
    //***********************************************************************
    public class CLogFileTraceListener : CTraceListenerBase<CLogFileTraceListener>
    {
        #region Members        

        /// <summary>
        /// Byte form of the file size limit, which the rollover check uses. The maxLogFileSizeInMB
        /// setter recomputes it from the megabyte value, so the default 10 MB gives 10485760 bytes.
        /// </summary>
        private long m_nMaxLogFileSizeInBytes = 10 * 1024 * 1024;
        /// <summary>
        /// Limit for the combined size of all files under the main log folder, earlier runs'
        /// folders included. The trimming pass deletes until the total is at or below it.
        /// </summary>
        private int m_nMaxLogDirectorySizeInMB = 50;
        /// <summary>
        /// Megabyte value reported by maxLogFileSizeInMB; the rollover compares against the byte
        /// field, not this one.
        /// </summary>
        private int m_nMaxLogFileSizeInMB = 10;
        /// <summary>
        /// Set under m_optimizationThreadLock when a trimming pass is queued, and cleared by the
        /// worker after its try/catch.
        /// </summary>
        private bool m_bIsOptimizationThreadRunning;
        /// <summary>
        /// Guards the test-and-set of m_bIsOptimizationThreadRunning.
        /// </summary>
        private object m_optimizationThreadLock = new object();

        /// <summary>
        /// Entry assembly name, or a braced GUID when there is no entry assembly; it names the main
        /// folder, the run folders and each file.
        /// </summary>
        private string m_strAppName;
        /// <summary>
        /// This run's folder, named after the app and the enable timestamp; every rolled file of
        /// the run is created here.
        /// </summary>
        private string m_strLogDirectoryName;        
        /// <summary>
        /// Per-application folder under "IXRIRIO LogFiles" on the desktop; it holds one folder per
        /// run, and the trimming pass measures it.
        /// </summary>
        private string m_strMainLogDirectoryName;
        /// <summary>
        /// Writer for the current file; null means disabled, which is what isEnabled reports.
        /// </summary>
        private StreamWriter m_logFileStreamWriter;

        #endregion Members

        #region Constructors

        //***********************************************************************
        private CLogFileTraceListener()
        //***********************************************************************
        {        
        }

        #endregion Constructors

        #region Methods

        //***********************************************************************
        public override void processTracerMessage(string a_strMessage, string a_strCategory)
        //***********************************************************************
        {
            // With AutoFlush on, the line reaches the stream at once, so BaseStream.Length below
            // already counts it.
            m_logFileStreamWriter.WriteLine(CTracerMessageBuilder.buildTracerMessageString(a_strCategory, a_strMessage));

            // The check runs after each write, so a file may exceed the limit by the last message.
            // The new file name has a one-second timestamp, so a rollover within the same second
            // reopens and appends to a file with the same name.
            if (m_logFileStreamWriter.BaseStream.Length > m_nMaxLogFileSizeInBytes)
            {
                // Flush and Close release the full file before the next one is opened.
                m_logFileStreamWriter.Flush();
                m_logFileStreamWriter.Close();
                // The new file goes into the same run folder with a fresh timestamp, and opening
                // in append mode continues a same-named file rather than truncating it.
                m_logFileStreamWriter = new StreamWriter(m_instance.generateNewLogFileName(), true);
                m_logFileStreamWriter.AutoFlush = true;
                // Every file, rolled ones included, starts with the tracer header line.
                m_logFileStreamWriter.WriteLine(CTracerMessageBuilder.getTracerHeader());

                // Each rollover adds about one file's worth of data, so trimming is requested
                // here; the call returns at once if a pass is already pending.
                optimizeLogFileDiskSpace();
            }
        }

        //***********************************************************************
        private string generateDateTimeSuffix()
        //***********************************************************************
        {
            // An underscore plus local time in yyyyMMdd_HHmmss form; two calls within the same
            // second return the same text.
            return "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss");
        }

        //***********************************************************************
        private string generateNewLogFileName()
        //***********************************************************************
        {
            // For an app named App this is the run folder plus App_yyyyMMdd_HHmmss.log.
            return Path.Combine(m_strLogDirectoryName, string.Format(@"{0}{1}.log", m_strAppName, generateDateTimeSuffix()));
        }

        //***********************************************************************
        private void optimizeLogFileDiskSpace()
        //***********************************************************************
        {
            // Holding the lock makes the flag test and set one step, so two callers cannot both
            // queue a pass.
            lock (m_optimizationThreadLock)
            {
                if (m_bIsOptimizationThreadRunning == true) return;
                m_bIsOptimizationThreadRunning = true;

                // The scan and the deletions run on a pool thread, so the writing thread does not
                // wait for directory I/O.
                ThreadPool.QueueUserWorkItem(
                    new WaitCallback(
                        a_obj =>
                        {
                            try 
                            {
                                DirectoryInfo mainLogDirectory = new DirectoryInfo(m_strMainLogDirectoryName);
                                // Total bytes of every file at any depth under the main folder,
                                // including the file still being written.
                                long nSize = mainLogDirectory.GetFiles("*.*", SearchOption.AllDirectories).Sum(file => file.Length);

                                // maxLogDirectorySizeInMB is read on each test and widened to
                                // long; the default 50 gives 52428800 bytes.
                                while (nSize > maxLogDirectorySizeInMB * 1024L * 1024L)
                                {
                                    // Whole run folders are removed while more than one exists;
                                    // only when one or none is left are single files deleted.
                                    if (mainLogDirectory.GetDirectories("*.*", SearchOption.TopDirectoryOnly).Length > 1)
                                    {
                                        // Picks the folder with the earliest creation time and
                                        // deletes it together with its contents.
                                        DirectoryInfo oldestDirectory = null;
                                        foreach (DirectoryInfo temp in mainLogDirectory.GetDirectories("*.*", SearchOption.TopDirectoryOnly))
                                        {
                                            if (oldestDirectory == null || temp.CreationTime < oldestDirectory.CreationTime)
                                            {
                                                oldestDirectory = temp;
                                            }
                                        }
                                        Directory.Delete(oldestDirectory.FullName, true);
                                    }
                                    else
                                    {
                                        // Deletes the single file with the earliest creation time
                                        // anywhere under the main folder, one per loop turn.
                                        FileInfo oldestFile = null;
                                        foreach (FileInfo temp in mainLogDirectory.GetFiles("*.*", SearchOption.AllDirectories))
                                        {
                                            if (oldestFile == null || temp.CreationTime < oldestFile.CreationTime)
                                            {
                                                oldestFile = temp;
                                            }
                                        }
                                        File.Delete(oldestFile.FullName);
                                    }
                                    // Measures again after each deletion, so the loop stops as
                                    // soon as the total fits.
                                    nSize = mainLogDirectory.GetFiles("*.*", SearchOption.AllDirectories).Sum(file => file.Length);
                                }
                            }
                            catch (Exception e)
                            {
                                // Any exception, such as one from deleting a file that is still
                                // open, ends the pass and is reported through CTracer instead of
                                // escaping the pool thread.
                                CTracer.traceException("CLogFileTraceListener.[OptimizationThread]", e);
                            }
                            // Cleared after the catch, so a later rollover or enable can queue a
                            // new pass.
                            m_bIsOptimizationThreadRunning = false;
                        }
                    )
                );
            }

        }

        //***********************************************************************
        [Conditional("TRACE")]
        public static void setEnabling(bool a_bIsEnabled)
        //***********************************************************************
        {
            // Being marked Conditional("TRACE"), calls to this method are dropped from builds
            // without TRACE; the empty catch below swallows any failure and keeps whatever state
            // was reached.
            try
            {
                if (a_bIsEnabled)
                {
                    // Only the first enable, or one after a disable, creates folders and a file;
                    // enabling while a file is open only re-registers.
                    if (m_instance.m_logFileStreamWriter == null)
                    {
                        // The app name is set once and then reused, so every run folder of this
                        // process sits under the same main folder.
                        if (string.IsNullOrEmpty(m_instance.m_strAppName))
                        {
                            Assembly entryAssembly = Assembly.GetEntryAssembly();
                            m_instance.m_strAppName = entryAssembly != null ? entryAssembly.GetName().Name : Guid.NewGuid().ToString("B");
                        }
                        // Desktop, then "IXRIRIO LogFiles", then the app name.
                        m_instance.m_strMainLogDirectoryName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), Path.Combine("IXRIRIO LogFiles", m_instance.m_strAppName));
                        // An existing main folder may hold earlier runs, so trimming is queued
                        // before this run adds to it; a missing one is just created.
                        if (Directory.Exists(m_instance.m_strMainLogDirectoryName))
                        {
                            m_instance.optimizeLogFileDiskSpace();
                        }
                        else
                        {
                            Directory.CreateDirectory(m_instance.m_strMainLogDirectoryName);
                        }
                        // Each enable gets its own timestamped run folder.
                        m_instance.m_strLogDirectoryName = Path.Combine(m_instance.m_strMainLogDirectoryName, m_instance.m_strAppName + m_instance.generateDateTimeSuffix());
                        Directory.CreateDirectory(m_instance.m_strLogDirectoryName);
                        
                        // This writer opens without the append flag, unlike the rollover writer,
                        // and AutoFlush keeps the stream length current for the size check.
                        m_instance.m_logFileStreamWriter = new StreamWriter(m_instance.generateNewLogFileName());
                        m_instance.m_logFileStreamWriter.AutoFlush = true;
                        m_instance.m_logFileStreamWriter.WriteLine(CTracerMessageBuilder.getTracerHeader());
                    }
                    // The base class adds the instance to Trace.Listeners unless a listener of
                    // this type is already there.
                    m_instance.setEnabling(m_instance, true);
                }
                else
                {
                    // Nulling the writer makes isEnabled false and lets the next enable start a
                    // new run folder.
                    if (m_instance.m_logFileStreamWriter != null)
                    {
                        m_instance.m_logFileStreamWriter.Dispose();
                        m_instance.m_logFileStreamWriter = null;
                    }
                    m_instance.setEnabling(m_instance, false);
                }
            }
            catch { }
        }

        #endregion Methods

        #region Properties

        //***********************************************************************
        /// <summary>
        /// This member holds the single instance of the Singleton
        /// </summary>
        //***********************************************************************
        private static CLogFileTraceListener m_instance = new CLogFileTraceListener() 
        { 
            Name = "CLogFileTraceListener" 
        };

        //***********************************************************************
        /// <summary>
        /// Property gets the single instance of the Singleton
        /// </summary>
        //***********************************************************************
        public static CLogFileTraceListener instance
        //***********************************************************************
        {
            get { return m_instance; }
        }

        //***********************************************************************
        /// <summary>
        /// Property checks whether this Trace Listener is enabled
        /// </summary>
        //***********************************************************************
        public static bool isEnabled
        //***********************************************************************
        {
            // True while a file is open, which the code ties to enabling but does not check
            // against Trace.Listeners.
            get { return m_instance.m_logFileStreamWriter != null; }
        }

        //***********************************************************************
        /// <summary>
        /// Property gets the maximum log directory size in megabytes - the size 
        /// includes all created log folders.
        /// Optimization deletes the oldest log folder if the combined size 
        /// exceeds this value
        /// </summary>
        //***********************************************************************
        public int maxLogDirectorySizeInMB
        //***********************************************************************
        {
            // The trimming worker reads this property on each loop test, so a new value applies to
            // the next comparison.
            get { return m_nMaxLogDirectorySizeInMB; }
            set
            {
                m_nMaxLogDirectorySizeInMB = value;
            }
        }

        //***********************************************************************
        /// <summary>
        /// Property gets the maximum log file size in megabytes
        /// </summary>
        //***********************************************************************
        public int maxLogFileSizeInMB
        //***********************************************************************
        {
            get { return m_nMaxLogFileSizeInMB; }
            set
            {
                // The new value is range-checked before it is stored.
                if (value < 1)
                {
                    // Zero or negative sizes are refused.
                    throw new ArgumentOutOfRangeException("The maximum log file size must be greater than zero!");
                }
                if (value > maxLogDirectorySizeInMB)
                {
                    // Compared with the directory limit in force now; with the default 50 MB, a
                    // value of 60 is refused and 20 is accepted.
                    throw new ArgumentException("The maximum log file size may not be greater than the maximum log directory size!");
                }
                m_nMaxLogFileSizeInMB = value;
                // Computed in long arithmetic, so 20 MB gives 20971520 bytes; the next
                // processTracerMessage call uses it.
                m_nMaxLogFileSizeInBytes = m_nMaxLogFileSizeInMB * 1024L * 1024L;
            }
        }
 
        #endregion Properties
    }
}
