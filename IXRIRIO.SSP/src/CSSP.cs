/*
 * Runs a framed serial request/answer protocol. It owns a hardware connection taken from a static
 * provider, and a command database loaded from XML plus built-in parameters. A read or write call
 * checks each CReadWriteParameter request against the database. It then splits the requests into
 * one list of normal parameters and one list per parameter whose id carries a "$[write:...]$"
 * token, and asks the database for a command plan. Each planned command goes through
 * executeCommand with busy and error retries, and the values or errors are written back into the
 * requests; a write first reads the extra parameters the database names. executeCommand keeps the
 * spacing between commands, syncs on the answer prefix, checks the answer header and reports
 * traffic to an optional monitor, which updateSSPSettings informs of every settings change.
 * openConnection must run before any read or write, because it creates the sleep helper and sets
 * the open flag.
 */
using IXRIRIO.BasicSerialComm;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CommunicationDatabase;
using IXRIRIO.CommunicationDatabase.SSP;
using IXRIRIO.GenericSCM2;
using IXRIRIO.PureBaseTools;
using IXRIRIO.SSPMonitor;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace IXRIRIO.SSP
{
  /// <summary>
  /// Implements both the monitor's settings view and the serial layer's protocol interface, so this
  /// same instance is passed to createNewConnectionInstance and to the monitor's updateSSPSettings.
  /// </summary>
  public class CSSP : IXRIRIO.SSPMonitor.ISSPSettings, IXRIRIO.BasicSerialComm.ISerialProtocol
  {
    /// <summary>
    /// Factory for the hardware connection; openConnection dereferences it, so it must be assigned
    /// before the first open.
    /// </summary>
    public static IXRIRIO.BasicSerialComm.IBasicSerialCommPlatformProvider provider { get; set; }

    /// <summary>
    /// Optional factory for the monitor; while it is null, startMonitor creates nothing and every
    /// monitor hook below does nothing.
    /// </summary>
    public static ISSPMonitorPlattformProvider sspMonitorProvider { get; set; }

    /// <summary>
    /// Ids of the built-in parameters that addStandartParameters registers; callers pass them as
    /// CReadWriteParameter.id. None contains "$[" or "]$", so getPlainParameterID and the token
    /// parsers leave them unchanged.
    /// </summary>
    public const string INTERNAL_ERROR_WORD_ID = "$$INTERNAL_ERROR_WORD";
    public const string SSP5_DEVICE_INFO_ID = "$$DEVICE_INFO";
    public const string SSP5_DEVICE_FIRMWARE_ID = "$$DEVICE_FIRMWARE";
    public const string SSP5_DEVICE_TEXT_ID = "$$DEVICE_TEXT";
    public const string SSP5_DEVICE_COMM_TIMEOUT_ID = "$$DEVICE_COMM_TIMEOUT";
    public const string SSP5_DEVICE_COMM_BUSYRETRY_ID = "$$DEVICE_COMM_BUSYRETRY";
    public const string SSP5_DEVICE_COMM_COMMANDDIST_ID = "$$DEVICE_COMM_COMMANDDIST";
    public const string SSP5_DEVICE_COMM_MAXBAUD_ID = "$$DEVICE_COMM_MAXBAUD";
    public const string SSP5_DEVICE_COMM_BUSYWAIT_ID = "$$DEVICE_COMM_BUSYWAIT";
    public const string SSP5_DEVICE_COMM_VERSION_ID = "$$DEVICE_COMM_VERSION";
    public const string SSP4_SERIAL_NUMBER_ID = "$$SERIAL_NUMBER";
    public const string SSP5_WRITE_SERIAL_NUMBER_ID = "$$WRITE_SERIAL_NUMBER";
    public const string SSP5_CHANGE_BAUD_ID = "$$DEVICE_CHANGE_BAUD";
    public const string SSP5_SHOW_SERIAL_NUMBER_ID = "$$SHOW_SERIAL_NUMBER";
    public const string SSP51_DEVICE_RESET_ID = "$$DEVICE_RESET";
    public const string SSP52_PERSISTENT_MEMORY_COUNT_ID = "$$PERSISTENT_MEMORY_COUNT";
    public const string SSP52_PERSISTENT_MEMORY_SIZE_ID = "$$PERSISTENT_MEMORY_SIZE";
    public const string SSP52_PERSISTENT_MEMORY_INDEX_ID = "$$PERSISTENT_MEMORY_INDEX";
    public const string SSP52_PERSISTENT_MEMORY_DATA_COUNT_ID = "$$PERSISTENT_MEMORY_DATA_COUNT";
    public const string SSP52_PERSISTENT_MEMORY_DATA_ADDR_ID = "$$PERSISTENT_MEMORY_DATA_ADDR";
    public const string SSP52_PERSISTENT_MEMORY_DATA_ID = "$$PERSISTENT_MEMORY_DATA";
    public const string SSP52_CONTROL_CENTER_TELEFONNUMMER_ID = "$$CONTROL_CENTER_PHONE_NUMBER";
    public const string CELSSP_METADATA_OBJECT_INDEX_ID = "$$CELSSP_METADATA_OBJECT_INDEX_ID";
    public const string CELSSP_METADATA_PARAMETER_INDEX_ID = "$$CELSSP_METADATA_PARAMETER_INDEX_ID";
    public const string CELSSP_METADATA_LOWER_LIMIT_ID = "$$CELSSP_METADATA_LOWER_LIMIT_ID";
    public const string CELSSP_METADATA_UPPER_LIMIT_ID = "$$CELSSP_METADATA_UPPER_LIMIT_ID";
    public const string CELSSP_METADATA_DEFAULT_VALUE_ID = "$$CELSSP_METADATA_DEFAULT_VALUE_ID";
    public const string CELSSP_METADATA_DECIMAL_PLACES_ID = "$$CELSSP_METADATA_DECIMAL_PLACES_ID";
    public const string CELSSP_METADATA_CONVERSION_FACTOR_ID = "$$CELSSP_METADATA_CONVERSION_FACTOR_ID";
    public const string CELSSP_METADATA_DATA_TYPE_ID = "$$CELSSP_METADATA_DATA_TYPE_ID";
    public const string CELSSP_METADATA_DATA_TYPE_SIZE_ID = "$$CELSSP_METADATA_DATA_TYPE_SIZE_ID";
    public const string CELSSP_METADATA_PERSISTENT_INFO_ID = "$$CELSSP_METADATA_PERSISTENT_INFO_ID";

    /// <summary>
    /// Replaced on each openConnection and kept, closed, after closeConnection, so the reopen
    /// property can still query it.
    /// </summary>
    private CSerialConnection m_hardwareSSP;
    /// <summary>
    /// Created in openConnection and disposed in closeConnection, so the delays in executeCommand
    /// need an open connection.
    /// </summary>
    private CMMSleep m_sleep;
    /// <summary>
    /// Cheapest plain read command chosen by findFastestReadCommand after a database load; null
    /// before any load.
    /// </summary>
    private CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand> m_FastestReadCommand;
    private string m_strDatabaseFileName;

    /// <summary>
    /// Directories separated by ';' that loadDatabase(string) searches recursively when the given
    /// file does not exist; the empty default still gives one attempt.
    /// </summary>
    public string additionalCommDBSearchPath { get; set; } = "";
    private string m_strConnection;
    private CBaseLanguageResourceManager m_rm;
    private ISSPMonitor m_sspMonitor;
    /// <summary>
    /// Extra per-command delays in milliseconds that setDuartionParams adds to the database's
    /// duration estimates.
    /// </summary>
    private int m_nAddReadCommandDelay;
    private int m_nAddWriteCommandDelay;
    /// <summary>
    /// Device type placed into every outgoing request by getSSPCommand.
    /// </summary>
    private ushort m_nDeviceType;
    private bool m_bOpen;
    /// <summary>
    /// False after open or after a failed exchange; it makes the next executeCommand clear the line
    /// before sending.
    /// </summary>
    private bool m_bLastCommandSuccessful;

    /// <summary>
    /// Upper limit in milliseconds for timeout times maxErrorRetries. A command over it fails
    /// without being sent: 1500 * 2 = 3000 passes, 8000 * 2 = 16000 does not.
    /// </summary>
    private int MAX_COMMAND_DURATION = 14000;
    private CCELSSPCommunicationDatabaseManager m_database = new CCELSSPCommunicationDatabaseManager();
    private List<CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand>> m_standardCommands = new List<CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand>>();
    /// <summary>
    /// Restarted when a connection opens and when an exchange ends; executeCommand reads the
    /// elapsed microseconds to keep the spacing between commands.
    /// </summary>
    private CPerformanceCounter m_commandDistPC = new CPerformanceCounter();
    private ILogging m_logging = new CNullLogging();
    private int m_nBaud = 9600;
    private bool m_bEnableManualCommandDelay = true;
    /// <summary>
    /// Spacing in milliseconds while manual delay is enabled; at 0, executeCommand falls back to
    /// four character times.
    /// </summary>
    private int m_nManualCommandDelay = 10;
    private int m_nStandardCommandsTimeout = 1500;
    private int m_nOpenWaitTime = 20;
    /// <summary>
    /// True until a first answer with command code 1 that is not an echo of the request;
    /// openConnection sets it again.
    /// </summary>
    private bool m_bFirstReadCommand = true;
    /// <summary>
    /// -1 is the default; -2 makes executeCommand return right after sending, without waiting for
    /// an answer.
    /// </summary>
    private int m_nSerialNumber = -1;
    /// <summary>
    /// Address and device type from the header of the latest answer; they stay -1 and
    /// ushort.MaxValue until one arrives.
    /// </summary>
    private int m_nLastAnswerSerialNumber = -1;
    private ushort m_nLastAnswerDeviceType = ushort.MaxValue;
    /// <summary>
    /// Busy answers are retried up to this many times, with m_nBusyWait ms between tries; failed
    /// exchanges are retried up to m_nMaxErrorRetries times after a reopen. With the defaults, a
    /// command that only gets busy answers is sent at most 6 times, one that only fails at most 3
    /// times.
    /// </summary>
    private int m_nMaxBusyRetries = 5;
    private int m_nBusyWait = 200;
    private int m_nMaxErrorRetries = 2;

    /// <summary>
    /// Loads the localized texts from SSPLanguages.xml, a relative path resolved against the
    /// working directory. Then registers the built-in parameters, so they are known before any
    /// loadDatabase.
    /// </summary>
    public CSSP()
    {
      m_rm = new CBaseLanguageResourceManager();
      m_rm.loadFromXMLFile("SSPLanguages.xml");
      addStandartParameters();
    }

    public CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand> fastestReadCommand { get { return m_FastestReadCommand; } }
    public string databaseFileName { get { return m_strDatabaseFileName; } }
    public string connection
    {
      get { return m_strConnection; }
      set
      {
        m_strConnection = value;
      }
    }
    public CBaseLanguageResourceManager rm
    {
      get { return m_rm; }
      private set { m_rm = value; }
    }

    /// <summary>
    /// Switching the language affects every localized error text produced afterwards; texts already
    /// stored in parameters keep their old language.
    /// </summary>
    public string language
    {
      get { return m_rm.getLanguage(); }
      set
      {
        m_rm.setLanguage(value);
        updateSSPSettings();
      }
    }

    /// <summary>
    /// A null assignment installs CNullLogging, so addLogLine never needs a null check.
    /// </summary>
    public ILogging log
    {
      get { return m_logging; }
      set
      {
        if (value == null)
          m_logging = new CNullLogging();
        else
          m_logging = value;
      }
    }

    /// <summary>
    /// Forwards only while a monitor exists, as do the other monitor hooks below.
    /// </summary>
    public void onMonitorTimeout()
    {
      if (m_sspMonitor != null)
        m_sspMonitor.onTimeout();
    }

    /// <summary>
    /// Reports to the monitor through the same onTimeout call as onMonitorTimeout; a_strError is
    /// not passed on.
    /// </summary>
    public void onMonitorError(string a_strError)
    {
      if (m_sspMonitor != null)
        m_sspMonitor.onTimeout();
    }

    /// <summary>
    /// Creates and starts a monitor only once; later calls keep that monitor and only hand it the
    /// current database again.
    /// </summary>
    public void startMonitor()
    {
      if (m_sspMonitor == null)
      {
        m_sspMonitor = sspMonitorProvider?.createSSPMonitor();
        if (m_sspMonitor != null)
          m_sspMonitor.start();
      }
      if (m_sspMonitor != null)
        m_sspMonitor.database = m_database;
    }

    private void updateSSPSettings()
    {
      if (m_sspMonitor != null)
        m_sspMonitor.updateSSPSettings(this);
    }

    /// <summary>
    /// Clearing the field makes isSSPMonitorRunning false and turns every monitor hook into a
    /// no-op.
    /// </summary>
    public void stopMonitor()
    {
      if (m_sspMonitor != null)
        m_sspMonitor.stop();
      m_sspMonitor = null;
    }

    public void setCommunicationParameter(string a_strName, string a_strValue)
    {
      if (m_sspMonitor != null)
        m_sspMonitor.setCommunicationParameter(a_strName, a_strValue);
    }

    /// <summary>
    /// executeCommand calls this with bytes that do not fit an expected answer.
    /// </summary>
    public void onNoiseData(byte[] a_nBytes)
    {
      if (m_sspMonitor != null)
        m_sspMonitor.onNoiseData(a_nBytes);
    }
    /// <summary>
    /// Setting the current value again does nothing and raises no event. A new value raises
    /// baudChanged, then recomputes the duration estimates, then updates the monitor.
    /// </summary>
    public int baud
    {
      get
      {
        return m_nBaud;
      }
      set
      {
        if (m_nBaud == value)
          return;

        m_nBaud = value;
        baudChanged?.Invoke(this, EventArgs.Empty);
        setDuartionParams();
        updateSSPSettings();
      }
    }
    public event EventHandler baudChanged;
    public DateTime lastAswerReceived { get { return m_lastAswerReceived; } }
    /// <summary>
    /// Every baud value maps to NONE, because the switch has only a default branch.
    /// </summary>
    public ParityType parity
    {
      get
      {
        switch (m_nBaud)
        {
          case 0:
          default:
            return ParityType.NONE;
        }
      }
    }
    /// <summary>
    /// Like parity, this is NONE for every baud value.
    /// </summary>
    public FlowControl flowControl
    {
      get
      {
        switch (m_nBaud)
        {
          case 0:
          default:
            return FlowControl.NONE;
        }
      }
    }
    /// <summary>
    /// Each of the delay setters below recomputes the database's duration estimates through
    /// setDuartionParams.
    /// </summary>
    public bool enableManualCommandDelay
    {
      get
      {
        return m_bEnableManualCommandDelay;
      }
      set
      {
        m_bEnableManualCommandDelay = value;
        setDuartionParams();
      }
    }
    public int manualCommandDelay
    {
      get
      {
        return m_nManualCommandDelay;
      }
      set
      {
        m_nManualCommandDelay = value;
        setDuartionParams();
      }
    }
    public int addReadCommandDelay
    {
      get { return m_nAddReadCommandDelay; }
      set
      {
        m_nAddReadCommandDelay = value;
        setDuartionParams();
      }
    }
    public int addWriteCommandDelay
    {
      get { return m_nAddWriteCommandDelay; }
      set
      {
        m_nAddWriteCommandDelay = value;
        setDuartionParams();
      }
    }
    /// <summary>
    /// Applies the new value as both read and write timeout to every command that
    /// addStandartParameters generated.
    /// </summary>
    public int standardCommandsTimeout
    {
      get { return m_nStandardCommandsTimeout; }
      set
      {
        m_nStandardCommandsTimeout = value;
        foreach (CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand> command in m_standardCommands)
        {
          command.readTimeout = m_nStandardCommandsTimeout;
          command.writeTimeout = m_nStandardCommandsTimeout;
        }
        updateSSPSettings();
      }
    }
    public int openWaitTime
    {
      get { return m_nOpenWaitTime; }
      set
      {
        m_nOpenWaitTime = value;
        updateSSPSettings();
      }
    }
    /// <summary>
    /// False before the first open; after that, the hardware's own reopen flag, which
    /// reopenConnection checks.
    /// </summary>
    public bool reopen
    {
      get
      {
        if (m_hardwareSSP == null)
          return false;
        else
          return m_hardwareSSP.isReopenRequired;
      }
    }
    public ushort deviceType
    {
      get { return m_nDeviceType; }
      set
      {
        m_nDeviceType = value;
        updateSSPSettings();
      }
    }
    public int serialNumber
    {
      get { return m_nSerialNumber; }
      set
      {
        m_nSerialNumber = value;
        updateSSPSettings();
      }
    }
    public int lastAnswerSerialNumber { get { return m_nLastAnswerSerialNumber; } }
    public ushort lastAnswerDeviceType { get { return m_nLastAnswerDeviceType; } }
    public bool isOpen { get { return m_bOpen; } }
    public int maxBusyRetries
    {
      get { return m_nMaxBusyRetries; }
      set
      {
        m_nMaxBusyRetries = value;
        updateSSPSettings();
      }
    }
    public int busyWait
    {
      get { return m_nBusyWait; }
      set
      {
        m_nBusyWait = value;
        updateSSPSettings();
      }
    }
    public int maxErrorRetries
    {
      get { return m_nMaxErrorRetries; }
      set
      {
        m_nMaxErrorRetries = value;
        updateSSPSettings();
      }
    }
    /// <summary>
    /// Stored in the database itself; the monitor is updated afterwards.
    /// </summary>
    public bool enableCELOptimization
    {
      get { return m_database.enableCELOptimization; }
      set
      {
        m_database.enableCELOptimization = value;
        updateSSPSettings();
      }
    }
    /// <summary>
    /// Stored only in the database; the monitor is not updated.
    /// </summary>
    public int maxCELReadStructSize
    {
      get { return m_database.maxCELStructSize; }
      set { m_database.maxCELStructSize = value; }
    }
    public bool isSSPMonitorRunning { get { return m_sspMonitor != null; } }
    public IEnumerable<int> celObjectParameterIndexes { get { return m_database.celObjectParameterIndexes; } }
    public IDictionary<string, int> celNameDict { get { return m_database.celNameDict; } }

    public void openConnection()
    {
      // Takes the same lock as executeCommand, so an open cannot interleave with an exchange in
      // flight. The lock is reentrant, which lets executeCommand call this method when a
      // subcommand does not match.
      lock (this)
      {
        addLogLine("CSSP::openConnection() Connection:" + m_strConnection, 1);
        // An open connection is closed first, so calling openConnection twice acts as a reopen.
        if (m_bOpen)
          closeConnection();
        if (m_hardwareSSP != null)
          if (m_hardwareSSP.isOpen)
            m_hardwareSSP.closeConnection();
        // A fresh connection instance for each open; the provider receives this object as its
        // protocol settings.
        m_hardwareSSP = provider.createNewConnectionInstance(this);
        if (m_hardwareSSP == null)
          throw new Exception(m_rm.getString("strNotConnectedToDeviceException"));
        m_hardwareSSP.openConnection();
        m_bOpen = true;
        if (m_sleep != null)
        {
          m_sleep.Dispose();
          m_sleep = null;
        }
        // A new sleep helper for each open; any old one was disposed just above.
        m_sleep = new CMMSleep();

        if (m_nOpenWaitTime > 0)
          m_sleep.sleep(m_nOpenWaitTime);
        // Arms the echo check in executeCommand for the first read after this open.
        m_bFirstReadCommand = true;

        setDuartionParams();

        // Started after the open wait, so the first command's spacing counts from here.
        m_commandDistPC.start();

        updateSSPSettings();

        // Forces the first executeCommand to clear the line before sending.
        m_bLastCommandSuccessful = false;
      }
    }

    public void closeConnection()
    {
      lock (this)
      {
        addLogLine("CSSP::closeConnection()", 1);
        // Does nothing when not open; the hardware instance is kept for the next open.
        if (!m_bOpen)
          return;

        m_hardwareSSP.closeConnection();
        m_bOpen = false;
        if (m_sleep != null)
        {
          m_sleep.Dispose();
          m_sleep = null;
        }

        updateSSPSettings();
      }
    }

    public void loadDatabase(Stream a_stream)
    {
      lock (this)
      {
        addLogLine("CSSP::loadDatabase() via Stream.", 1);
        try
        {
          // The stream is parsed as XML into a data set and handed to the database; the file name
          // is recorded as the literal "Stream".
          TurboDataSet.CTurboDataSet set = new TurboDataSet.CTurboDataSet();
          set.readXml(a_stream);
          m_database.loadXML(set);

          m_strDatabaseFileName = "Stream";
          initAfterDatabaseLoad();
          return;
        }
        catch (Exception ex)
        {
          // Every failure, including one from initAfterDatabaseLoad, surfaces as one localized
          // exception with the cause as its inner exception.
          throw new Exception(m_rm.getString("strDeviceFileLoadErrorException"), ex);
        }
      }
    }

    public void loadDatabase(string a_strFilename)
    {
      lock (this)
      {
        addLogLine("CSSP::loadDatabase() " + a_strFilename, 1);
        try
        {
          bool bLoaded = false;
          // Each entry is one attempt. If a file exists at the given name, the first attempt loads
          // it. Otherwise the entry is searched recursively for the bare file name, and the first
          // match is taken. For example, with "dev.xml" missing and entries "x;y", x is searched,
          // then y.
          foreach (var additionalDBPath in additionalCommDBSearchPath.Split(';'))
          {
            string realFilename = a_strFilename;
            if (!File.Exists(realFilename))
            {
              string[] files = Directory.GetFiles(additionalDBPath, Path.GetFileName(realFilename), SearchOption.AllDirectories);
              if (files.Length == 0)
                continue;
              realFilename = files[0];
            }
            m_database.loadXML(realFilename);

            // Stored as a full path, so databaseFileName does not depend on the working directory.
            m_strDatabaseFileName = Path.GetFullPath(realFilename);
            initAfterDatabaseLoad();

            bLoaded = true;
            break;
          }

          // No attempt found a file; the catch below wraps this FileNotFoundException like any
          // other failure.
          if (!bLoaded)
            throw new FileNotFoundException(a_strFilename);
          return;
        }
        catch (Exception ex)
        {
          throw new Exception(m_rm.getString("strDeviceFileLoadErrorException"), ex);
        }
      }
    }

    /// <summary>
    /// Runs after every load, in this order: register the built-in parameters, choose the fastest
    /// plain read command (which throws if none qualifies), recompute the duration estimates for
    /// the current baud, and give the monitor the new database.
    /// </summary>
    private void initAfterDatabaseLoad()
    {
      addStandartParameters();
      findFastestReadCommand();
      setDuartionParams();
      if (m_sspMonitor != null)
        m_sspMonitor.database = m_database;
      updateSSPSettings();
    }

    /// <summary>
    /// Reads the given parameters. In loop mode it repeats until the progress delegate cancels, and
    /// it uses fast struct analysis instead of exact. Unknown or unreadable parameters get an
    /// error and are left out of the work list. Results and errors are written into the passed
    /// CReadWriteParameter objects.
    /// </summary>
    public void readParametersFromDevice(IList<CReadWriteParameter> a_ParameterList, bool a_bLoop, ProgressDelegate a_progessDelegate = null)
    {
      addLogLine("CSSP::readParametersFromDevice() Count:" + a_ParameterList.Count + " Loop:" + a_bLoop.ToString(), 1);
      // When not open, every requested parameter is marked NOT_CONNECTED and nothing is sent.
      if (!checkOpen(a_ParameterList))
        return;


      // Unknown and unreadable parameters already carry their error at this point and are left
      // out. If none remain, progress is reported once and the call ends.
      IList<CReadWriteParameter> allParameterList = createWorkingParameterList(a_ParameterList, true);
      if (allParameterList.Count == 0)
      {
        onProgress(a_progessDelegate, a_ParameterList);
        return;
      }

      List<CReadWriteParameter> normalParameters;
      List<CReadWriteParameter> complexWriteParameters;
      // The split is by a case-insensitive "$[write:" token; buildReadCommandsLists plans each
      // part.
      buildComplexWriteParametersSeperatedLists(allParameterList, out normalParameters, out complexWriteParameters);

      // A one-off read uses exact analysis. A loop read uses fast.
      TStructAnalyseQuality quality = TStructAnalyseQuality.exact;
      if (a_bLoop)
        quality = TStructAnalyseQuality.fast;

      List<IList<CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand>>> commandsListList;
      Dictionary<IList<CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand>>, Dictionary<string, CReadWriteParameter>> commandsListParametersDict;

      // On a planning error every parameter already carries the optimize error, so the method just
      // returns.
      if (!buildReadCommandsLists(quality, allParameterList, normalParameters, complexWriteParameters, out commandsListList, out commandsListParametersDict))
        return;


      // Loop mode runs the whole plan again until a progress call returns false; one-off mode runs
      // it once.
      do
      {
        // Reset on each pass and set after the first list, which is always the normal parameters,
        // so only the lists for complex parameters get pre-writes.
        bool bNotFirstCommand = false;
        foreach (IList<CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand>> commands in commandsListList)
        {
          // Maps plain ids to the caller's objects for this list only. Struct parameters that
          // nobody requested find no entry and are ignored.
          Dictionary<string, CReadWriteParameter> parameterDict = commandsListParametersDict[commands];
          foreach (CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand> command in commands)
          {
            // Write-only commands have no read part and are skipped.
            if (command.readCommand == null)
              continue;
            // Virtual commands send nothing; the values already held in their struct are copied
            // out with a current timestamp.
            if (command.readCommand.isVirtualCommand)
            {
              addLogLine("CSSP::readParametersFromDevice() virtual Command :" + command.id, 1);

              assignValues(parameterDict, command, a_bLoop, CPerformanceCounter.getAbsoluteMS());
              continue;
            }

            // The connection can drop during a loop. Each command then reports NOT_CONNECTED, and
            // processing goes on unless progress cancels.
            if (!m_bOpen)
            {
              setCommandParametersError(parameterDict, command, TParameterErrorInfo.NOT_CONNECTED, CPerformanceCounter.getAbsoluteMS());
              if (onProgress(a_progessDelegate, a_ParameterList))
                continue;
              return;
            }

            // Worst-case duration check; a command over MAX_COMMAND_DURATION is failed without
            // sending.
            if (command.readTimeout * maxErrorRetries > MAX_COMMAND_DURATION)
            {
              setCommandParametersError(parameterDict, command, new TParameterErrorInfo() { errorEnum = RWParameterErrorEnum.OTHER_ERROR, errorText = "Max. Command Duration (readTimeout*maxErrorRetries) >" + MAX_COMMAND_DURATION + "ms" }, CPerformanceCounter.getAbsoluteMS());
              if (onProgress(a_progessDelegate, a_ParameterList))
                continue;
              return;
            }

            //NOTE: there are some devices which requires state streaming between normal commands
            if (bNotFirstCommand)
            {
              // A complex list holds exactly one parameter, so First() is that parameter, and its
              // write pairs are written before each of its commands. A failed pre-write leaves its
              // error on the parameter and skips the command.
              if (!doPreWriteCommands(parameterDict.First().Value, getWriteParametersList(parameterDict.First().Value.id)))
              {
                addLogLine("CSSP::readParametersFromDevice() doPreWriteCommands() failed for command :" + command.id, 0);
                continue;
              }
            }

            int nCompleteTries = 0;//for errors
            int nBusyRetries = 0;//for busy
            //NOTE: breaks are after a successful command
            bool bRetryCommand = false;//for while
            bool bHaserror = false;
            byte[] commandBytes;
            long nTime;
            // Each pass builds the request, sends it and sorts the answer into one of three cases.
            // A busy answer retries after m_nBusyWait. A failed or CRC-broken exchange retries
            // after reopenConnection. A non-busy error answer ends the loop at once.
            do
            {
              bool bError = false;
              bool bBusy = false;

              bHaserror = false;
              // Built again on every pass, because executeCommand replaces commandBytes with the
              // answer.
              commandBytes = command.readCommand.getSSPCommand(m_nDeviceType, m_nSerialNumber);
              if (!executeCommand(ref commandBytes, false, command.readTimeout, command))
              {
                bError = true;
                bHaserror = true;
              }

              // Timestamp of this pass, used for every value or error this command produces.
              nTime = CPerformanceCounter.getAbsoluteMS();
              // A CRC failure counts the same as a failed exchange.
              if (!CSSPCommand.checkCRC(commandBytes))
              {
                bError = true;
                bHaserror = true;
              }
              // Remembered for the next executeCommand, which clears the line first after a
              // failure.
              m_bLastCommandSuccessful = !bHaserror;

              // Busy is checked before the generic error test, because a busy answer is also an
              // error answer with code byte 0.
              if (isBusyResponse(commandBytes))
                bBusy = true;
              else if (isErrorResponse(commandBytes))
                break;

              bRetryCommand = false;
              // Once the busy retries are used up, the loop ends without the error flag. The
              // answer is then handled below as an error response, for example as BUSY.
              if (bBusy)
              {
                nBusyRetries++;
                if (nBusyRetries <= m_nMaxBusyRetries)
                {
                  if (!onProgress(a_progessDelegate, a_ParameterList))
                    return;
                  bRetryCommand = true;
                  Thread.Sleep(m_nBusyWait);
                }
              }
              else if (bError)
              {
                // If reopenConnection throws, bRetryCommand stays false and the command ends with
                // TIMEOUT.
                nCompleteTries++;
                if (nCompleteTries <= m_nMaxErrorRetries)
                {
                  try
                  {
                    reopenConnection();
                    if (!onProgress(a_progessDelegate, a_ParameterList))
                      return;
                    bRetryCommand = true;
                  }
                  catch
                  {
                  }

                }
              }
            } while (bRetryCommand);

            // Only the last pass decides: a transport or CRC failure there gives TIMEOUT, whatever
            // happened on earlier passes.
            if (bHaserror)
            {
              setCommandParametersError(parameterDict, command, TParameterErrorInfo.TIMEOUT, nTime);
            }
            else
            {
              if (isErrorResponse(commandBytes))
              {
                processErrorResponse(parameterDict, command, commandBytes, nTime);
              }
              else
              {
                // The data lies between the 9 header bytes and the 2 CRC bytes; a 13-byte answer
                // gives 2 data bytes from offset 9.
                if (!command.Struct.setParameterValuesFromByteArray(commandBytes, 9, commandBytes.Length - (9 + 2), false))
                {
                  addLogLine("CSSP::readParametersFromDevice() not fitting response from device for Command :" + command.id, 0);
                  setCommandParametersError(parameterDict, command, new TParameterErrorInfo() { errorEnum = RWParameterErrorEnum.OTHER_ERROR, errorText = m_rm.getString("strIllegalAnswerFromDevice") }, nTime);
                }
                else
                {
                  assignValues(parameterDict, command, a_bLoop, nTime);
                }
              }
            }
            // No progress callback when the first requested id is the internal error word, as in
            // the nested read that processErrorResponse starts.
            if (a_ParameterList[0].id != INTERNAL_ERROR_WORD_ID)
              if (!onProgress(a_progessDelegate, a_ParameterList))
                return;
          }
          bNotFirstCommand = true;
        }
        // While disconnected in loop mode, a pass ends quickly with NOT_CONNECTED errors; the 100
        // ms pause keeps the loop from spinning.
        if (a_bLoop && !m_bOpen)
          Thread.Sleep(100);
      } while (a_bLoop);
    }

    /// <summary>
    /// Writes the given values. Requests are checked and split as in readParametersFromDevice. The
    /// database then plans write commands and names extra parameters to read first, because each
    /// write command sends its whole struct. Each struct is filled from the requests and those
    /// reads, then sent with the same busy and error retry scheme. Success timestamps a request
    /// without changing its data.
    /// </summary>
    public void writeParametersToDevice(IList<CReadWriteParameter> a_ParameterList, ProgressDelegate a_progessDelegate)
    {
      addLogLine("CSSP::writeParametersToDevice() Count:" + a_ParameterList.Count, 1);
      if (!checkOpen(a_ParameterList))
        return;

      IList<CReadWriteParameter> allParameterList = createWorkingParameterList(a_ParameterList, false);
      if (allParameterList.Count == 0)
      {
        onProgress(a_progessDelegate, a_ParameterList);
        return;
      }

      List<CReadWriteParameter> normalParameters;
      List<CReadWriteParameter> complexWriteParameters;
      buildComplexWriteParametersSeperatedLists(allParameterList, out normalParameters, out complexWriteParameters);

      List<IList<CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand>>> commandsListList;
      Dictionary<IList<CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand>>, Dictionary<string, CReadWriteParameter>> commandsListParametersDict;
      IList<string> strAddReadParameterIDs;

      if (!buildWriteCommandsLists(allParameterList, normalParameters, complexWriteParameters, out commandsListList, out commandsListParametersDict, out strAddReadParameterIDs))
        return;

      Dictionary<string, CReadWriteParameter> addReadParameterDict;
      // Read once up front with the caller's progress delegate. A cancel there leaves those reads
      // without a timestamp, which turns into read-before-write errors below.
      readAdditionalParameters(a_progessDelegate, strAddReadParameterIDs, out addReadParameterDict);
        
      // Same rule as in the read: only the lists after the first, one per complex parameter, get
      // pre-writes.
      bool bNotFirstCommand = false;
      foreach (IList<CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand>> commands in commandsListList)
      {
        Dictionary<string, CReadWriteParameter> parameterDict = commandsListParametersDict[commands];
        foreach (CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand> command in commands)
        {
          // Any exception while handling one command marks that command's requested parameters
          // with the exception text, and processing moves on to the next command.
          try
          {
            bool bHaveToContinue = false;

            //Copy all values from parameter list to structure list
            foreach (CParameter<CSSPReadCommand, CSSPWriteCommand> parameter in command.Struct.parameters)
            {
              if (parameterDict.ContainsKey(parameter.id)) //parameter was explicitly writen
              {
                // If two commands share an explicit parameter and the first write already failed,
                // the second command fails with the same error.
                TParameterErrorInfo error = parameterDict[parameter.id].error;
                if (error.hasError)
                {
                  addLogLine("CSSP::writeParametersToDevice() error. Parameter will be written twice and the first one had an error. ParameterID:" + parameter.id, 0);
                  setCommandParametersError(parameterDict, command, parameterDict[parameter.id].error, CPerformanceCounter.getAbsoluteMS());
                  bHaveToContinue = true;
                  break;
                }
                parameter.parameterValue = parameterDict[parameter.id].data;
              }
              else if (!parameter.isDummyValue || !parameter.isConstParameter)//it was used to comunicate, but not explicitly writen 
              {
                if (!addReadParameterDict.ContainsKey(parameter.id))
                {
                  addLogLine("CSSP::writeParametersToDevice() optimize error. Required parameter was not readed before. ParameterID:" + parameter.id, 0);
                  // A missing extra read fails the whole request list, not only this command, yet
                  // the loop still continues.
                  setParametersError(a_ParameterList, new TParameterErrorInfo() { errorEnum = RWParameterErrorEnum.OTHER_ERROR, errorText = m_rm.getString("strOptimizeErrorException") }, CPerformanceCounter.getAbsoluteMS());
                  bHaveToContinue = true;
                  break;
                }
                CReadWriteParameter tmpRW = addReadParameterDict[parameter.id];
                // A zero timestamp means the extra read never produced a value.
                if (tmpRW.timeStamp == 0 || tmpRW.error.hasError)
                {
                  addLogLine("CSSP::writeParametersToDevice() Required parameter was not readed successfully before. ParameterID:" + tmpRW.id, 0);
                  setCommandParametersError(parameterDict, command, new TParameterErrorInfo() { errorEnum = RWParameterErrorEnum.OTHER_ERROR, errorText = m_rm.getString("strReadBeforeWriteError") }, CPerformanceCounter.getAbsoluteMS());
                  bHaveToContinue = true;
                  break;
                }
                parameter.parameterValue = tmpRW.data;
              }
            }

            if (bHaveToContinue)
              continue;

            if(bNotFirstCommand)
            {
              // The pre-writes are themselves writes that run through this method with no progress
              // delegate.
              if (!doPreWriteCommands(parameterDict.First().Value, getWriteParametersList(parameterDict.First().Value.id)))
              {
                addLogLine("CSSP::readParametersFromDevice() doPreWriteCommands() failed for command :" + command.id, 0);
                continue;
              }
            }

            // Read-only commands are skipped here, after their struct was filled.
            if (command.writeCommand == null)
              continue;

            // Virtual writes send nothing; the requests only get a timestamp.
            if (command.writeCommand.isVirtualCommand)
            {
              addLogLine("CSSP::writeParametersToDevice() virtual Command :" + command.id, 1);
              setParametersWritten(parameterDict, command, CPerformanceCounter.getAbsoluteMS());
              if (!onProgress(a_progessDelegate, a_ParameterList))
                return;
              continue;
            }
            if (!m_bOpen)
            {

              setCommandParametersError(parameterDict, command, TParameterErrorInfo.NOT_CONNECTED, CPerformanceCounter.getAbsoluteMS());
              if (!onProgress(a_progessDelegate, a_ParameterList))
                return;
              continue;
            }
            // The flag says open but the hardware connection has closed. It is reopened in place,
            // and the monitor is told of both the closed and the open state.
            if (m_bOpen && !m_hardwareSSP.isOpen)
            {
              m_bOpen = false;
              updateSSPSettings();
              m_hardwareSSP.openConnection();
              m_bOpen = true;
              updateSSPSettings();
            }


            if (command.writeTimeout * maxErrorRetries > MAX_COMMAND_DURATION)
            {
              setCommandParametersError(parameterDict, command, new TParameterErrorInfo() { errorEnum = RWParameterErrorEnum.OTHER_ERROR, errorText = "Max. Command Duration (writeTimeout*maxErrorRetries) >" + MAX_COMMAND_DURATION + "ms" }, CPerformanceCounter.getAbsoluteMS());
              if (!onProgress(a_progessDelegate, a_ParameterList))
                return;
              continue;
            }

            // Serialized once from the filled struct; each retry wraps a new frame around the same
            // data.
            byte[] data = command.Struct.getByteArrayFromParameterValues();

            int nCompleteTries = 0;//for errors
            int nBusyRetries = 0;//for busy
            //NOTE: breaks are after a successful command
            bool bRetryCommand = false;//for while
            bool bHaserror = false;
            byte[] commandBytes;
            long nTime;
            do
            {
              bool bError = false;
              bool bBusy = false;

              bHaserror = false;
              commandBytes = command.writeCommand.getSSPCommand(m_nDeviceType, m_nSerialNumber, data);
              // With noWriteResponse set, executeCommand returns right after sending and no answer
              // is awaited.
              if (!executeCommand(ref commandBytes, command.writeCommand.noWriteResponse, command.writeTimeout, command))
              {
                bError = true;
                bHaserror = true;
              }

              nTime = CPerformanceCounter.getAbsoluteMS();
              if (!CSSPCommand.checkCRC(commandBytes))
              {
                bError = true;
                bHaserror = true;
              }
              m_bLastCommandSuccessful = !bHaserror;

              if (isBusyResponse(commandBytes))
                bBusy = true;
              else if (isErrorResponse(commandBytes))
                break;

              bRetryCommand = false;
              if (bBusy)
              {
                nBusyRetries++;
                if (nBusyRetries <= m_nMaxBusyRetries)
                {
                  bRetryCommand = true;
                  if (!onProgress(a_progessDelegate, a_ParameterList))
                    return;
                  Thread.Sleep(m_nBusyWait);
                }
              }
              else if (bError)
              {
                nCompleteTries++;
                if (nCompleteTries <= m_nMaxErrorRetries)
                {
                  try
                  {
                    reopenConnection();
                    if (!onProgress(a_progessDelegate, a_ParameterList))
                      return;
                    bRetryCommand = true;
                  }
                  catch
                  {
                  }
                }
              }
            } while (bRetryCommand);

            if (bHaserror)
            {
              setCommandParametersError(parameterDict, command, TParameterErrorInfo.TIMEOUT, nTime);
            }
            else
            {
              if (isErrorResponse(commandBytes))
              {
                processErrorResponse(parameterDict, command, commandBytes, nTime);
              }
              else
              {
                // Written values are not copied back; success only clears the error and sets the
                // timestamp.
                setParametersWritten(parameterDict, command, nTime);
              }
            }
            if (!onProgress(a_progessDelegate, a_ParameterList))
              return;
          }
          catch (Exception ex)
          {
            foreach (CParameter<CSSPReadCommand, CSSPWriteCommand> parameter in command.Struct.parameters)
            {
              if (parameterDict.ContainsKey(parameter.id))
                setParameterError(parameterDict[parameter.id], new TParameterErrorInfo() { errorEnum = RWParameterErrorEnum.OTHER_ERROR, errorText = ex.Message }, CPerformanceCounter.getAbsoluteMS());
            }
          }
        }
        bNotFirstCommand = true;
      }
    }

    #region privat functions - Reading
    /// <summary>
    /// Returns whether processing may go on: always true without a delegate, otherwise the inverse
    /// of the cancel flag the delegate sets. A cancel while closed marks every parameter in the
    /// list NOT_CONNECTED; a cancel while open leaves them as they are.
    /// </summary>
    protected virtual bool onProgress(ProgressDelegate a_progessDelegate, IList<CReadWriteParameter> a_ParameterList)
    {
      if (a_progessDelegate != null)
      {
        CProgressEventArgs eventArgs = new CProgressEventArgs(true);
        a_progessDelegate.Invoke(this, eventArgs);
        if (eventArgs.cancel)
        {
          addLogLine("CSSP::onProgress() canceld by onProgress-Event.", 0);
          if (!isOpen)
            setParametersError(a_ParameterList, TParameterErrorInfo.NOT_CONNECTED, CPerformanceCounter.getAbsoluteMS());
        }
        return !eventArgs.cancel;
      }
      else
        return true;
    }

    /// <summary>
    /// Writes the pre-write pairs. It copies the first error found among them onto the parameter
    /// being read or written and returns false, so the caller skips that command. An empty list
    /// writes nothing and returns true.
    /// </summary>
    private bool doPreWriteCommands(CReadWriteParameter a_rwParameter, IList<CReadWriteParameter> a_writeList)
    {
      writeParametersToDevice(a_writeList, null);
      foreach (CReadWriteParameter parameter in a_writeList)
      {
        if (parameter.error.hasError)
        {
          setParameterError(a_rwParameter, parameter.error, CPerformanceCounter.getAbsoluteMS());
          return false;
        }
      }
      return true;
    }

    /// <summary>
    /// Builds one fresh request per id, keyed by id in the output dictionary, and reads them all in
    /// one one-off call, so the dictionary entries hold the results afterwards.
    /// </summary>
    private void readAdditionalParameters(ProgressDelegate a_progessDelegate, IList<string> strReadParameterIds, out Dictionary<string, CReadWriteParameter> a_readParametersDict)
    {
      CReadWriteParameter[] addReadRWP = new CReadWriteParameter[strReadParameterIds.Count];
      a_readParametersDict = new Dictionary<string, CReadWriteParameter>(strReadParameterIds.Count);
      for (int i = 0; i < addReadRWP.Length; i++)
      {
        addReadRWP[i] = new CReadWriteParameter();
        addReadRWP[i].id = strReadParameterIds[i];
        a_readParametersDict.Add(strReadParameterIds[i], addReadRWP[i]);
      }

      readParametersFromDevice(addReadRWP, false, a_progessDelegate);
    }

    /// <summary>
    /// Strips the leading tokens by keeping the text after the last "]$". For example,
    /// "$[command:C1]$$[write:P=5]$Temp" gives "Temp"; an id without "]$" comes back unchanged.
    /// </summary>
    private static string getPlainParameterID(string a_strComplexParameterID)
    {
      if (!a_strComplexParameterID.Contains("]$"))
        return a_strComplexParameterID;
      int pos = a_strComplexParameterID.LastIndexOf("]$");
      return a_strComplexParameterID.Substring(pos + 2);
    }
    #endregion

    #region privat functions - Reading and Writing

    /// <summary>
    /// Builds one command list for all normal parameters, then one separate exact list per
    /// complex-write parameter, so each complex parameter's pre-writes run only around its own
    /// commands. Any exception, including a duplicate id in createParameterDict, marks the whole
    /// request as an optimize error and returns false.
    /// </summary>
    private bool buildReadCommandsLists(TStructAnalyseQuality a_quality, IList<CReadWriteParameter> a_parameterList, List<CReadWriteParameter> a_normalParameters, List<CReadWriteParameter> a_complexWriteParameters, out List<IList<CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand>>> a_commandsListList, out Dictionary<IList<CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand>>, Dictionary<string, CReadWriteParameter>> a_commandsListParametersDict)
    {
      List<string> normalParameterIDs = new List<string>(a_normalParameters.Count);
      foreach (CReadWriteParameter parameter in a_normalParameters)
        normalParameterIDs.Add(getPlainParameterID(parameter.id));

      a_commandsListList = new List<IList<CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand>>>();
      a_commandsListParametersDict = new Dictionary<IList<CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand>>, Dictionary<string, CReadWriteParameter>>();
      try
      {
        IList<CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand>> forcedCommands = getForcedCommands(a_normalParameters);
        IList<CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand>> commands = m_database.getReadCommands(normalParameterIDs, a_quality, forcedCommands);
        a_commandsListList.Add(commands);
        a_commandsListParametersDict.Add(commands, createParameterDict(a_normalParameters));

        foreach (CReadWriteParameter parameter in a_complexWriteParameters)
        {
          IList<CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand>> forcedComplexCommands = getForcedCommands(new CReadWriteParameter[] { parameter });
          IList<CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand>> complextCommands = m_database.getReadCommands(new string[] { getPlainParameterID(parameter.id) }, TStructAnalyseQuality.exact, forcedComplexCommands);
          a_commandsListList.Add(complextCommands);
          a_commandsListParametersDict.Add(complextCommands, createParameterDict(new CReadWriteParameter[] { parameter }));
        }
      }
      catch (Exception ex)
      {
        addLogLine("CSSP::readParametersFromDevice() optimize error :" + ex.ToString(), 0);
        setParametersError(a_parameterList, new TParameterErrorInfo() { errorEnum = RWParameterErrorEnum.OTHER_ERROR, errorText = m_rm.getString("strOptimizeErrorException") }, CPerformanceCounter.getAbsoluteMS());
        return false;
      }
      return true;
    }

    /// <summary>
    /// Same layout as buildReadCommandsLists, but asks for write commands and gathers every list's
    /// extra read ids into one list. That list is assigned before the try, so the caller gets it
    /// even when planning fails.
    /// </summary>
    private bool buildWriteCommandsLists(IList<CReadWriteParameter> a_parameterList, List<CReadWriteParameter> a_normalParameters, List<CReadWriteParameter> a_complexWriteParameters, out List<IList<CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand>>> a_commandsListList, out Dictionary<IList<CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand>>, Dictionary<string, CReadWriteParameter>> a_commandsListParametersDict, out IList<string> a_strAddReadParameterIDs)
    {
      List<string> addReadIDs = new List<string>();
      a_strAddReadParameterIDs = addReadIDs;

      List<string> normalParameterIDs = new List<string>(a_normalParameters.Count);
      foreach (CReadWriteParameter parameter in a_normalParameters)
        normalParameterIDs.Add(getPlainParameterID(parameter.id));

      a_commandsListList = new List<IList<CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand>>>();
      a_commandsListParametersDict = new Dictionary<IList<CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand>>, Dictionary<string, CReadWriteParameter>>();
      try
      {
        IList<CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand>> forcedCommands = getForcedCommands(a_normalParameters);
        IList<string> strAddReadParameterIDs;
        IList<CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand>> commands = m_database.getWriteCommands(normalParameterIDs, out strAddReadParameterIDs, forcedCommands);
        addReadIDs.AddRange(strAddReadParameterIDs);
        a_commandsListList.Add(commands);
        a_commandsListParametersDict.Add(commands, createParameterDict(a_normalParameters));

        foreach (CReadWriteParameter parameter in a_complexWriteParameters)
        {
          IList<CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand>> forcedComplexCommands = getForcedCommands(new CReadWriteParameter[] { parameter });
          IList<CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand>> complexWriteCommands = m_database.getWriteCommands(new string[] { getPlainParameterID(parameter.id) }, out strAddReadParameterIDs, forcedComplexCommands);
          addReadIDs.AddRange(strAddReadParameterIDs);
          a_commandsListList.Add(complexWriteCommands);
          a_commandsListParametersDict.Add(complexWriteCommands, createParameterDict(new CReadWriteParameter[] { parameter }));
        }
      }
      catch (Exception ex)
      {
        addLogLine("CSSP::writeParametersFromDevice() optimize error :" + ex.ToString(), 0);
        setParametersError(a_parameterList, new TParameterErrorInfo() { errorEnum = RWParameterErrorEnum.OTHER_ERROR, errorText = m_rm.getString("strOptimizeErrorException") }, CPerformanceCounter.getAbsoluteMS());
        return false;
      }
      return true;
    }

    /// <summary>
    /// Keeps the caller's order within each of the two lists.
    /// </summary>
    private void buildComplexWriteParametersSeperatedLists(IList<CReadWriteParameter> a_parameterList, out List<CReadWriteParameter> a_normalParameters, out List<CReadWriteParameter> a_complexWriteParameters)
    {
      a_normalParameters = new List<CReadWriteParameter>(a_parameterList.Count);
      a_complexWriteParameters = new List<CReadWriteParameter>();
      foreach (CReadWriteParameter parameter in a_parameterList)
      {
        string pureID = getPlainParameterID(parameter.id);
        if (isComplexWriteParameter(parameter.id))
          a_complexWriteParameters.Add(parameter);
        else
          a_normalParameters.Add(parameter);
      }
    }

    private IList<CReadWriteParameter> createWorkingParameterList(IList<CReadWriteParameter> a_ParameterList, bool a_bRead)
    {
      List<CReadWriteParameter> readWriteList = new List<CReadWriteParameter>(a_ParameterList.Count);
      foreach (CReadWriteParameter parameter in a_ParameterList)
      {
        string pureID = getPlainParameterID(parameter.id);
        // Lookups use the plain id. Unknown ids get strUnknownCommand. On a read, unreadable ids
        // get strNotAllowedCommand, and on a write, unwritable ones do; neither kind enters the
        // returned list.
        if (!m_database.parameterDict.ContainsKey(pureID))//not available in database
          setParameterError(parameter, new TParameterErrorInfo() { errorEnum = RWParameterErrorEnum.OTHER_ERROR, errorText = m_rm.getString("strUnknownCommand") }, CPerformanceCounter.getAbsoluteMS());
        else if (a_bRead && !m_database.isParameterReadable(pureID) || !a_bRead && !m_database.isParameterWriteable(pureID))//not allowed
          setParameterError(parameter, new TParameterErrorInfo() { errorEnum = RWParameterErrorEnum.OTHER_ERROR, errorText = m_rm.getString("strNotAllowedCommand") }, CPerformanceCounter.getAbsoluteMS());
        else
          readWriteList.Add(parameter);
      }
      return readWriteList;
    }

    /// <summary>
    /// Walks the "$[...]$" tokens left to right and removes each one after use. Only "write"
    /// tokens, in any case, add entries: "write:P=5:Q=7" adds requests P=5 and Q=7. Pairs added
    /// before a parse stop stay in the result.
    /// </summary>
    private IList<CReadWriteParameter> getWriteParametersList(string a_strComplextWriteID)
    {
      List<CReadWriteParameter> result = new List<CReadWriteParameter>();
      while (a_strComplextWriteID.Contains("$["))
      {
        int nStartPos = a_strComplextWriteID.IndexOf("$[");
        int nEndPos = a_strComplextWriteID.IndexOf("]$", nStartPos);
        // IndexOf returns -1 when no "]$" follows, which is below nStartPos, so parsing stops.
        if (nEndPos < nStartPos)
          break;
        string strTolkenInner = a_strComplextWriteID.Substring(nStartPos + 2, nEndPos - nStartPos - 2);
        int nColonPos = strTolkenInner.IndexOf(':');
        // Also stops on a token that begins with ':', as in "$[:x]$", and on one with no colon at
        // all.
        if (nColonPos <= 0)
          break;
        string strTolkenFirstPart = strTolkenInner.Substring(0, nColonPos);
        string strTolkenSecondPart = strTolkenInner.Substring(nColonPos + 1);

        if (strTolkenFirstPart.ToLowerInvariant() == "write" && !processWriteTolken(strTolkenSecondPart, result))
          break;
        a_strComplextWriteID = a_strComplextWriteID.Remove(nStartPos, nEndPos - nStartPos + 2);
      }
      return result;
    }

    /// <summary>
    /// Keyed by plain id, so the struct parameter ids from the database match in lookups.
    /// </summary>
    private Dictionary<string, CReadWriteParameter> createParameterDict(IList<CReadWriteParameter> a_parameters)
    {
      Dictionary<string, CReadWriteParameter> result = new Dictionary<string, CReadWriteParameter>();
      foreach (CReadWriteParameter parameter in a_parameters)
      {
        result.Add(getPlainParameterID(parameter.id), parameter);
      }
      return result;
    }

    /// <summary>
    /// Case-insensitive, so "$[WRITE:" counts too.
    /// </summary>
    private bool isComplexWriteParameter(string a_strParameterID)
    {
      return a_strParameterID.ToLowerInvariant().Contains("$[write:");
    }

    /// <summary>
    /// Collects the commands named in "$[command:ID1:ID2]$" tokens of all given ids, each command
    /// once. An unknown id stops that token's list at that point, and the commands named before it
    /// are kept. Other token kinds are skipped.
    /// </summary>
    private IList<CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand>> getForcedCommands(IList<CReadWriteParameter> a_parameterList)
    {
      List<CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand>> forcedCommands = new List<CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand>>();
      foreach (CReadWriteParameter parameter in a_parameterList)
      {
        string strParameterID = parameter.id;
        while (strParameterID.Contains("$["))
        {
          int nStartPos = strParameterID.IndexOf("$[");
          int nEndPos = strParameterID.IndexOf("]$", nStartPos);
          if (nEndPos < nStartPos)
            break;
          string strTolkenInner = strParameterID.Substring(nStartPos + 2, nEndPos - nStartPos - 2);
          int nColonPos = strTolkenInner.IndexOf(':');
          if (nColonPos <= 0)
            break;
          string strTolkenFirstPart = strTolkenInner.Substring(0, nColonPos);
          string strTolkenSecondPart = strTolkenInner.Substring(nColonPos + 1);


          if (strTolkenFirstPart.ToLowerInvariant() == "command")
            processForcedCommandToken(strTolkenSecondPart, forcedCommands);
          strParameterID = strParameterID.Remove(nStartPos, nEndPos - nStartPos + 2);
        }
      }
      return forcedCommands;
    }

    /// <summary>
    /// Used as the first gate of both read and write; when closed it marks every request
    /// NOT_CONNECTED.
    /// </summary>
    private bool checkOpen(IList<CReadWriteParameter> a_ParameterList)
    {
      if (!m_bOpen)
      {
        addLogLine("CSSP::readParametersFromDevice() not open!", 0);
        setParametersError(a_ParameterList, TParameterErrorInfo.NOT_CONNECTED, CPerformanceCounter.getAbsoluteMS());
        return false;
      }
      return true;
    }

    #endregion
    #region privat functions - Reading
    /// <summary>
    /// Copies struct values into the requests that asked for them. In one-off mode, a request that
    /// already carries an error is left untouched, so a later command does not mask an earlier
    /// failure. Loop mode overwrites errors with each fresh value.
    /// </summary>
    private static void assignValues(Dictionary<string, CReadWriteParameter> a_parameterDict, CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand> a_command, bool a_bLoop, long a_nTimeStamp)
    {
      foreach (CParameter<CSSPReadCommand, CSSPWriteCommand> parameter in a_command.Struct.parameters)
      {
        if (a_parameterDict.ContainsKey(parameter.id))
        {
          string strData = parameter.parameterValue;
          CReadWriteParameter rwParameter = a_parameterDict[parameter.id];
          if (!a_bLoop)
            if (rwParameter.error.hasError)//Error from previous read Command
              continue;
          rwParameter.data = strData;
          rwParameter.error = TParameterErrorInfo.NO_ERROR;
          rwParameter.timeStamp = a_nTimeStamp;
        }
      }
    }

    /// <summary>
    /// Only requests present in the dictionary are touched; their data stays as the caller set it.
    /// </summary>
    private static void setParametersWritten(Dictionary<string, CReadWriteParameter> a_parameterDict, CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand> a_command, long a_nTimeStamp)
    {
      foreach (CParameter<CSSPReadCommand, CSSPWriteCommand> parameter in a_command.Struct.parameters)
      {
        if (a_parameterDict.ContainsKey(parameter.id))
        {
          CReadWriteParameter rwParameter = a_parameterDict[parameter.id];
          rwParameter.error = TParameterErrorInfo.NO_ERROR;
          rwParameter.timeStamp = a_nTimeStamp;
        }
      }
    }

    private static void assignSingleValue(CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand> a_command, CReadWriteParameter a_rwParameter, long a_nTimeStamp)
    {
      foreach (CParameter<CSSPReadCommand, CSSPWriteCommand> parameter in a_command.Struct.parameters)
      {
        if (parameter.id == getPlainParameterID(a_rwParameter.id))
        {
          a_rwParameter.error = TParameterErrorInfo.NO_ERROR;
          a_rwParameter.data = parameter.parameterValue;
          a_rwParameter.timeStamp = a_nTimeStamp;
        }
      }
    }
    #endregion

    /// <summary>
    /// Does nothing unless the hardware reports that a reopen is required. It then cycles the
    /// connection in place, keeping the same instance and sleep helper, waits openWaitTime, and
    /// restores m_bFirstReadCommand so the echo check state is kept.
    /// </summary>
    private void reopenConnection()
    {
      if (reopen)
      {
        bool bFirst = m_bFirstReadCommand;
        lock (this)
        {
          if (m_bOpen)
          {
            m_bOpen = false;
            m_hardwareSSP.closeConnection();
            updateSSPSettings();
            m_hardwareSSP.openConnection();
            m_bOpen = true;
            updateSSPSettings();
            if (m_nOpenWaitTime > 0)
              m_sleep.sleep(m_nOpenWaitTime);
          }
        }
        m_bFirstReadCommand = bFirst;
      }
    }

    /// <summary>
    /// Maps the status bits in byte 8 of an error answer to one error, checked in a fixed order: 1
    /// unknown command, 2 not allowed, 4 internal error, 8 write protected, 0x10 busy, otherwise
    /// illegal answer. For example, 0x12 has bits 2 and 0x10 set and reports not allowed.
    /// </summary>
    private void processErrorResponse(Dictionary<string, CReadWriteParameter> a_parameterDict, CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand> a_command, byte[] a_commandBytes, long a_nTimeStamp)
    {
      bool bHandled = false;
      if ((a_commandBytes[8] & 1) == 1)
      {
        setCommandParametersError(a_parameterDict, a_command, new TParameterErrorInfo() { errorEnum = RWParameterErrorEnum.OTHER_ERROR, errorText = m_rm.getString("strUnknownCommand") }, a_nTimeStamp);
        bHandled = true;
      }
      if (!bHandled && (a_commandBytes[8] & 2) == 2)
      {
        setCommandParametersError(a_parameterDict, a_command, new TParameterErrorInfo() { errorEnum = RWParameterErrorEnum.OTHER_ERROR, errorText = m_rm.getString("strNotAllowedCommand") }, a_nTimeStamp);
        bHandled = true;
      }
      if (!bHandled && (a_commandBytes[8] & 4) == 4)
      {
        TParameterErrorInfo errorResult;
        string strInternalError = m_rm.getString("strInternalErrorWord");
        // Only with a response code table is the device asked for its error word, through a nested
        // one-off read. The number is matched against the table, and on a match its text in the
        // current language replaces the generic text.
        if (a_command.respCodeTable != null)
        {
          addLogLine("CSSP::processErrorResponse() reading INTERNAL_ERROR_WORD_ID", 1);
          CReadWriteParameter rwParameter = new CReadWriteParameter();
          rwParameter.id = INTERNAL_ERROR_WORD_ID;
          readParametersFromDevice(new CReadWriteParameter[] { rwParameter }, false, null);
          errorResult = rwParameter.error;
          if (!errorResult.hasError)
          {
            CResponseCode responseCode = a_command.respCodeTable.getMatchingResponseCode(new int[] { Int32.Parse(rwParameter.data) });
            if (responseCode != null)
              strInternalError = responseCode.getText(m_rm.getLanguage());
          }
        }
        setCommandParametersError(a_parameterDict, a_command, new TParameterErrorInfo() { errorEnum = RWParameterErrorEnum.OTHER_ERROR, errorText = strInternalError }, a_nTimeStamp);
        bHandled = true;
      }
      if (!bHandled && (a_commandBytes[8] & 8) == 8)
      {
        setCommandParametersError(a_parameterDict, a_command, TParameterErrorInfo.WRITE_PROTECTED, a_nTimeStamp);
        bHandled = true;
      }
      if (!bHandled && (a_commandBytes[8] & 0x10) == 0x10)
      {
        setCommandParametersError(a_parameterDict, a_command, TParameterErrorInfo.BUSY, a_nTimeStamp);
        bHandled = true;
      }
      if (!bHandled)
      {
        setCommandParametersError(a_parameterDict, a_command, new TParameterErrorInfo() { errorEnum = RWParameterErrorEnum.OTHER_ERROR, errorText = m_rm.getString("strIllegalAnswerFromDevice") }, a_nTimeStamp);
      }
    }

    /// <summary>
    /// Clears the data along with setting the error, so a failed parameter never keeps a stale
    /// value.
    /// </summary>
    private static void setParameterError(CReadWriteParameter a_Parameter, TParameterErrorInfo a_error, long a_nTimeStamp)
    {
      a_Parameter.data = null;
      a_Parameter.error = a_error;
      a_Parameter.timeStamp = a_nTimeStamp;
    }
    private static void setParametersError(IList<CReadWriteParameter> a_ParameterList, TParameterErrorInfo a_error, long a_nTimeStamp)
    {
      foreach (CReadWriteParameter parameter in a_ParameterList)
        setParameterError(parameter, a_error, a_nTimeStamp);
    }
    /// <summary>
    /// Only the requested parameters of the command's struct get the error.
    /// </summary>
    private static void setCommandParametersError(Dictionary<string, CReadWriteParameter> a_parameterDict, CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand> a_command, TParameterErrorInfo a_error, long a_nTimeStamp)
    {
      foreach (CParameter<CSSPReadCommand, CSSPWriteCommand> parameter in a_command.Struct.parameters)
      {
        if (a_parameterDict.ContainsKey(parameter.id))
          setParameterError(a_parameterDict[parameter.id], a_error, a_nTimeStamp);
      }
    }
    /// <summary>
    /// Busy means an error answer, with code byte 0, that has bit 0x10 set in status byte 8.
    /// </summary>
    private bool isBusyResponse(byte[] a_nCommandBytes)
    {
      return (isErrorResponse(a_nCommandBytes) && ((a_nCommandBytes[8] & 0x10) == 0x10));
    }
    private bool isErrorResponse(byte[] a_nCommandBytes)
    {
      return a_nCommandBytes[7] == 0;
    }

    /// <summary>
    /// Gives the database m_nBaud / 10 (960 at 9600, matching the ten bit times per byte that
    /// executeCommand uses) and the per-command delays. With manual delay on, each delay is the
    /// manual delay plus the additional one, for example 10 + 5 = 15 ms for reads; with it off,
    /// only the additional delays are used.
    /// </summary>
    private void setDuartionParams()
    {
      if (enableManualCommandDelay)
        m_database.setDurationParams(m_nBaud / 10, 9, m_nManualCommandDelay + m_nAddReadCommandDelay, m_nManualCommandDelay + m_nAddWriteCommandDelay);
      else
        m_database.setDurationParams(m_nBaud / 10, 9, m_nAddReadCommandDelay, m_nAddWriteCommandDelay);

      updateSSPSettings();
    }

    /// <summary>
    /// Sends one frame and, unless no answer is expected, receives the answer into a_Command.
    /// Frames are 2 prefix bytes, 4 address bytes, a length byte counting the rest, a command byte,
    /// a subcommand or status byte, data and 2 CRC bytes. Returns false on a transport failure, a
    /// timeout or a mismatching answer; the caller checks the CRC.
    /// </summary>
    private bool executeCommand(ref byte[] a_Command, bool a_bNoResponse, int a_nTimeout, CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand> a_commandForMonitoring)
    {
      // Holds the instance lock for the whole exchange, so concurrent callers cannot interleave
      // frames.
      lock (this)
      {
        //1 Senden
        //2 Receive(n)
        //3&4 wenn synced - checken wenn n<>Soll
        // else 2 bis 2bytes = 0xFF - resync
        //ende

        //5 wenn cmd ungleich OK dann EXIT
        //6&7 Aus gegebener anfrage bestätigung prüfen - wenn soll = 255xx , dann nimmt soll zb. 255B2 (Modem Connect)
        //also FF als casentscheidung für bestätigung grössen
        if (a_Command.Length < 10)
          throw new Exception("Die Kommandolänge war <10, was bei SSP nicht zulässig ist.");


        // Command code of the request, compared with the answer's code byte after receiving.
        byte nCommand = a_Command[7];
        m_hardwareSSP.setTimeout(a_nTimeout);

        if (m_bEnableManualCommandDelay)
        {
          // The default spacing is four character times. At 9600 baud that is 960 characters per
          // second, 1041.67 µs each, so about 4166 µs. A manual delay overrides this: 10 ms
          // becomes 10000 µs.
          double nOneCharTime = m_nBaud / 10.0 / 1000000;
          nOneCharTime = 1.0 / (nOneCharTime / 4.0);
          if (m_nManualCommandDelay > 0)
            nOneCharTime = m_nManualCommandDelay * 1000;
          // Microseconds since the previous exchange ended; only the shortfall is slept. With 3000
          // µs elapsed against 10000 µs, the sleep is 7000 µs.
          long nNeededSleeptime = m_commandDistPC.endus();
          if (nOneCharTime > nNeededSleeptime)
          {
            long nSleepTime = (int)(nOneCharTime - nNeededSleeptime);
            m_sleep.sleepUs(nSleepTime);
          }
        }
        // A copy of the request, kept because a_Command is replaced by the answer, and the
        // subcommand and echo checks need the original.
        byte[] command2 = new byte[a_Command.Length];
        a_Command.CopyTo(command2, 0);


        // After a failed command, or right after an open, the line is cleared first; if clearing
        // fails, the exchange fails without sending.
        if (!m_bLastCommandSuccessful)
        {
          if (!m_hardwareSSP.clearCommunication())
          {
            m_commandDistPC.start();
            return false;
          }
        }



        // A request that starts with 255, 255 accepts any two answer prefix bytes, so the device
        // type is learned from the answer.
        bool bResynced = (a_Command[0] == 255) && (a_Command[1] == 255);
        //senden
        long m_nSendStart = CPerformanceCounter.getAbsoluteUS();
        if (!m_hardwareSSP.sendData(a_Command))
        {
          m_commandDistPC.start();
          return false;
        }

        long m_nSendFinished = CPerformanceCounter.getAbsoluteUS();
        // Despite its name, this is the wire time in microseconds: 12 bytes at 9600 baud take 12 *
        // 10 * 1000000 / 9600 = 12500 µs. If sendData returned sooner, the rest is slept and the
        // end time advanced, so the monitor sees the full transmit window.
        double dBytesPerUSec = a_Command.Length * 10.0 * 1000000 / m_nBaud;


        //checking for noise (not important if it's wrong)
        if (m_nSendFinished - m_nSendStart < dBytesPerUSec)
        {
          m_sleep.sleepUs((long)dBytesPerUSec - (m_nSendFinished - m_nSendStart));
          m_nSendFinished = m_nSendStart + (long)dBytesPerUSec;
        }
        if (m_sspMonitor != null)
          m_sspMonitor.onSendData(a_Command, m_nSendStart, m_nSendFinished, a_commandForMonitoring);

        if (a_bNoResponse)
          return true;

        // Serial number -2 means no answer is awaited, the same as a_bNoResponse.
        if (m_nSerialNumber == -2)
          return true;//no response

        //answer wenn nicht FF = 12,m_nSerialNumber + Checksumm
        //Empfangen

        //empfangen
        byte[] a_AnswerPrefix = new byte[2];
        // The answer must start with the same two prefix bytes as the request, unless bResynced is
        // set.
        a_AnswerPrefix[0] = a_Command[0];
        a_AnswerPrefix[1] = a_Command[1];

        // The sync state counts matched prefix bytes; a wrong byte resets it to 0 and is reported
        // as noise. Before each byte, the elapsed wall-clock time is checked against the timeout.
        int nSyncState = 0;
        DateTime nTime = DateTime.Now;
        long nFirstCharRecTime = 0;
        while (nSyncState < 2)
        {
          if ((DateTime.Now - nTime).TotalMilliseconds > a_nTimeout)
          {
            m_commandDistPC.start();
            onMonitorTimeout();
            addLogLine("CSSP::executeCommand() timeout !", 1);
            return false;
          }

          byte[] singleAnswerByte = new byte[1];
          if (!m_hardwareSSP.receiveData(singleAnswerByte, 1))
          {
            m_commandDistPC.start();
            return false;
          }
          if (nSyncState == 0)
          {
            nFirstCharRecTime = CPerformanceCounter.getAbsoluteUS();
            // The byte had fully arrived when it was read, so its start lies one character time
            // earlier: 10 * 1000000 / 9600 = 1041 µs.
            nFirstCharRecTime -= 10 * 1000000 / m_nBaud;
          }



          if ((singleAnswerByte[0] == a_AnswerPrefix[nSyncState]) | bResynced)
          {
            a_AnswerPrefix[nSyncState] = singleAnswerByte[0];
            nSyncState++;
          }
          else
          {
            nSyncState = 0;
            nFirstCharRecTime = 0;
            onNoiseData(singleAnswerByte);
            addLogLine("CSSP::executeCommand() Noise received. Trying resync...", 1);
          }
        }//while not synced

        // Reversed so that BitConverter reads the first byte as the high byte on little-endian
        // hosts, then restored; 0x01, 0x02 gives 258.
        Array.Reverse(a_AnswerPrefix);
        m_nLastAnswerDeviceType = BitConverter.ToUInt16(a_AnswerPrefix, 0);
        Array.Reverse(a_AnswerPrefix);
        byte[] addrByteArr = new byte[4];
        if (!m_hardwareSSP.receiveData(addrByteArr, 4))
        {
          onNoiseData(a_AnswerPrefix);
          m_commandDistPC.start();
          return false;
        }
        // Same big-endian read for the 4-byte address; 0, 0, 1, 0 gives 256.
        Array.Reverse(addrByteArr);
        m_nLastAnswerSerialNumber = BitConverter.ToInt32(addrByteArr, 0);
        Array.Reverse(addrByteArr);
        byte[] addrByteLens = new byte[1];
        if (!m_hardwareSSP.receiveData(addrByteLens, 1))
        {
          onNoiseData(a_AnswerPrefix);
          onNoiseData(addrByteArr);
          m_commandDistPC.start();
          return false;
        }
        if (addrByteLens[0] < 4)//1 byte commando-code, at least 1 byte data, 2 bytes crc
        {
          onNoiseData(a_AnswerPrefix);
          onNoiseData(addrByteArr);
          onNoiseData(addrByteLens);
          m_commandDistPC.start();
          onMonitorTimeout();
          addLogLine("CSSP::executeCommand() read from device FAILED !", 1);
          return false;
        }
        // For example, length 6 gives a 13-byte answer: 7 header bytes, command, status, 2 data
        // bytes and 2 CRC bytes.
        a_Command = new byte[7 + addrByteLens[0]];
        a_Command[0] = a_AnswerPrefix[0];
        a_Command[1] = a_AnswerPrefix[1];
        a_Command[2] = addrByteArr[0];
        a_Command[3] = addrByteArr[1];
        a_Command[4] = addrByteArr[2];
        a_Command[5] = addrByteArr[3];
        a_Command[6] = addrByteLens[0];
        // addrByteArr is reused as the body buffer, sized to exactly the announced length.
        addrByteArr = new byte[addrByteLens[0]];
        if (!m_hardwareSSP.receiveData(addrByteArr, addrByteLens[0]))
        {
          byte[] noiseArray = new byte[7];
          Array.Copy(a_Command, noiseArray, 7);
          onNoiseData(noiseArray);
          m_commandDistPC.start();
          return false;
        }
        for (int i = 0; i < addrByteLens[0]; i++)
        {
          a_Command[i + 7] = addrByteArr[i];
        }

        long nLastCharRecTime = CPerformanceCounter.getAbsoluteUS();
        // Restarted once the answer is in, so the next command's spacing counts from here.
        m_commandDistPC.start();


        // Expected wire time of the whole answer: 13 bytes at 9600 baud take 13 * 10000000 / 9600
        // = 13541 µs. If the measured span is shorter, the first-character time moves back so the
        // monitor gets at least that span.
        long dExpBytesPerTimePeriod = a_Command.Length * 10000000 / m_nBaud;
        if (nLastCharRecTime - nFirstCharRecTime < dExpBytesPerTimePeriod)
        {
          nFirstCharRecTime = nLastCharRecTime - dExpBytesPerTimePeriod;
        }

        if (m_sspMonitor != null)
          m_sspMonitor.onReceivedData(a_Command, nFirstCharRecTime, nLastCharRecTime);




        // Code 0 marks an error answer and is accepted for any request; any other code must match
        // the request's command code.
        if ((a_Command[7] != 0) && (a_Command[7] != nCommand))
        {
          addLogLine("CSSP::executeCommand() Answer to wrong Command !!!!!!!!!", 0);
          return false;
        }

        // A non-error answer with the wrong subcommand means request and answer are out of step.
        // The connection is closed and reopened with a 2500 ms pause on each side, and the command
        // fails; the reentrant lock allows these calls inside it.
        if ((a_Command[7] != 0) && (a_Command[8] != command2[8]))
        {
          addLogLine("CSSP::executeCommand() Answer to wrong subcommand !!!!!!!!! Resync with 5 Sec. sleep!", 0);
          Thread.Sleep(2500);
          closeConnection();
          Thread.Sleep(2500);
          openConnection();
          return false;
        }

        // For code 1 on the first read since open, an answer identical to the request byte for
        // byte (bSame stays false) counts as an echo. Three fixed bytes are then sent and three
        // read back, and the command fails after logging a suspected modem; if that send or
        // receive fails, it returns true instead. Any other code-1 answer ends the first-read
        // phase.
        if (a_Command[7] == 1)
        {

          if (m_bFirstReadCommand && command2.Length == a_Command.Length)
          {
            bool bSame = false;
            for (int i = 0; i < command2.Length; i++)
            {
              if (command2[i] != a_Command[i])
              {
                bSame = true;
                break;
              }
            }
            if (!bSame)
            {
              byte[] modemCom = new byte[] { 65, 66, 67 };
              m_nSendStart = CPerformanceCounter.getAbsoluteUS();
              if (!m_hardwareSSP.sendData(modemCom))
                return true;

              m_nSendFinished = CPerformanceCounter.getAbsoluteUS();
              if (m_sspMonitor != null)
                m_sspMonitor.onSendData(modemCom, m_nSendStart, m_nSendFinished, null);

              byte[] modemCheck = new byte[3];
              nFirstCharRecTime = CPerformanceCounter.getAbsoluteUS();
              if (!m_hardwareSSP.receiveData(modemCheck, 3))
                return true;
              nLastCharRecTime = CPerformanceCounter.getAbsoluteUS();
              if (m_sspMonitor != null)
                m_sspMonitor.onReceivedData(modemCheck, nFirstCharRecTime, nLastCharRecTime);
              addLogLine("CSSP::executeCommand() Modem connected ???? It seems so !", 0);
              return false;
            }
          }
          m_bFirstReadCommand = false;
        }
      }



      // Reached only by a complete, matching exchange; the early returns for commands without an
      // answer skip it.
      m_lastAswerReceived = DateTime.Now;

      return true;
    }

    /// <summary>
    /// DateTime.MinValue until the first complete answer.
    /// </summary>
    private DateTime m_lastAswerReceived = DateTime.MinValue;

    #region addparameter
    /// <summary>
    /// Registers the built-in parameters, each with its own generated command. Command strings that
    /// name a parameter as "$[id]$" are parsed against parameterDict, so such parameters are
    /// registered before the strings that use them.
    /// </summary>
    private void addStandartParameters()
    {
      addParameterInternal("200", null, INTERNAL_ERROR_WORD_ID, "MOTOROLA WORD", "Interal error word");
      addParameterInternal("204", null, SSP5_DEVICE_INFO_ID, "ASCII STRING", "Device info");
      addParameterInternal("213", null, SSP5_DEVICE_FIRMWARE_ID, "MOTOROLA WORD", "Device Firmware");
      addParameterInternal("214", null, SSP5_DEVICE_TEXT_ID, "ASCII STRING", "Device Text");
      addParameterInternal("215,0", null, SSP5_DEVICE_COMM_TIMEOUT_ID, "MOTOROLA INT4", "Timeout");
      addParameterInternal("215,1", null, SSP5_DEVICE_COMM_BUSYRETRY_ID, "MOTOROLA INT4", "Busy retry");
      addParameterInternal("215,2", null, SSP5_DEVICE_COMM_COMMANDDIST_ID, "MOTOROLA INT4", "Command dist.");
      addParameterInternal("215,3", null, SSP5_DEVICE_COMM_MAXBAUD_ID, "MOTOROLA INT4", "Max. baud");
      addParameterInternal("215,4", null, SSP5_DEVICE_COMM_BUSYWAIT_ID, "MOTOROLA INT4", "Busy wait");
      addParameterInternal("215,5", null, SSP5_DEVICE_COMM_VERSION_ID, "MOTOROLA INT4", "SSP Version");
      addParameterInternal("212", null, SSP4_SERIAL_NUMBER_ID, "MOTOROLA INT4", "Serial Number");

      addPersistentMemoryCommands();

      addCelCommands();

      // A null read string makes these parameters write-only.
      addParameterInternal(null, "208", SSP5_WRITE_SERIAL_NUMBER_ID, "MOTOROLA INT4", "Write Serial Number");
      addParameterInternal(null, "209", SSP5_SHOW_SERIAL_NUMBER_ID, "VOID", "Show Serial Number");
      addParameterInternal(null, "210", SSP5_CHANGE_BAUD_ID, "MOTOROLA INT4", "Change baud");
      addParameterInternal(null, "220", SSP51_DEVICE_RESET_ID, "VOID", "Device Reset");

      // Read and write use different byte strings for this one parameter.
      addParameterInternal("220,0", "221,0", SSP52_CONTROL_CENTER_TELEFONNUMMER_ID, "ASCII STRING AZ", "Control Center Phone Number");
    }

    /// <summary>
    /// Adds two virtual index parameters and one read-only command whose request is byte 2 followed
    /// by the two index values. Its answer fills an eight-parameter struct. Unlike
    /// addParameterInternal, this is one general CStruct shared by all eight parameters, each
    /// registered in parameterDict with its structs list pointing at it.
    /// </summary>
    private void addCelCommands()
    {
      addParameterInternal("$[Virtual]$", "$[Virtual]$", CELSSP_METADATA_OBJECT_INDEX_ID, "INTEL WORD", "CEL Object Index");
      addParameterInternal("$[Virtual]$", "$[Virtual]$", CELSSP_METADATA_PARAMETER_INDEX_ID, "INTEL WORD", "CEL Parameter Index");

      CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand> command = new CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand>();
      command.id = Guid.NewGuid().ToString("N");
      command.isGenerated = true;
      command.readCommand = new CSSPReadCommand();
      command.isReadable = true;
      command.readTimeout = standardCommandsTimeout;
      command.readCommand.parseByteArray("2,$[" + CELSSP_METADATA_OBJECT_INDEX_ID + "]$,$[" + CELSSP_METADATA_PARAMETER_INDEX_ID + "]$", m_database.parameterDict);

      CParameter<CSSPReadCommand, CSSPWriteCommand> paramLowerLimit = new CParameter<CSSPReadCommand, CSSPWriteCommand>(CELSSP_METADATA_LOWER_LIMIT_ID, "INTEL INT32");
      paramLowerLimit.isGenerated = true;
      paramLowerLimit.nameD = CELSSP_METADATA_LOWER_LIMIT_ID;

      CParameter<CSSPReadCommand, CSSPWriteCommand> paramUpperLimit = new CParameter<CSSPReadCommand, CSSPWriteCommand>(CELSSP_METADATA_UPPER_LIMIT_ID, "INTEL INT32");
      paramUpperLimit.isGenerated = true;
      paramUpperLimit.nameD = CELSSP_METADATA_UPPER_LIMIT_ID;

      CParameter<CSSPReadCommand, CSSPWriteCommand> paramDefaultValue = new CParameter<CSSPReadCommand, CSSPWriteCommand>(CELSSP_METADATA_DEFAULT_VALUE_ID, "INTEL INT32");
      paramDefaultValue.isGenerated = true;
      paramDefaultValue.nameD = CELSSP_METADATA_DEFAULT_VALUE_ID;

      CParameter<CSSPReadCommand, CSSPWriteCommand> paramDecimalPlaces = new CParameter<CSSPReadCommand, CSSPWriteCommand>(CELSSP_METADATA_DECIMAL_PLACES_ID, "BYTE");
      paramDecimalPlaces.isGenerated = true;
      paramDecimalPlaces.nameD = CELSSP_METADATA_DECIMAL_PLACES_ID;

      CParameter<CSSPReadCommand, CSSPWriteCommand> paramConversionFactor = new CParameter<CSSPReadCommand, CSSPWriteCommand>(CELSSP_METADATA_CONVERSION_FACTOR_ID, "INTEL INT32");
      paramConversionFactor.isGenerated = true;
      paramConversionFactor.nameD = CELSSP_METADATA_CONVERSION_FACTOR_ID;

      CParameter<CSSPReadCommand, CSSPWriteCommand> paramDataType = new CParameter<CSSPReadCommand, CSSPWriteCommand>(CELSSP_METADATA_DATA_TYPE_ID, "BYTE");
      paramDataType.isGenerated = true;
      paramDataType.nameD = CELSSP_METADATA_DATA_TYPE_ID;

      CParameter<CSSPReadCommand, CSSPWriteCommand> paramDataTypeSize = new CParameter<CSSPReadCommand, CSSPWriteCommand>(CELSSP_METADATA_DATA_TYPE_SIZE_ID, "INTEL INT16");
      paramDataTypeSize.isGenerated = true;
      paramDataTypeSize.nameD = CELSSP_METADATA_DATA_TYPE_SIZE_ID;

      CParameter<CSSPReadCommand, CSSPWriteCommand> paramPersistentInfo = new CParameter<CSSPReadCommand, CSSPWriteCommand>(CELSSP_METADATA_PERSISTENT_INFO_ID, "BYTE");
      paramPersistentInfo.isGenerated = true;
      paramPersistentInfo.nameD = CELSSP_METADATA_PERSISTENT_INFO_ID;

      m_database.parameterDict.Add(paramLowerLimit.id, paramLowerLimit);
      m_database.parameterDict.Add(paramUpperLimit.id, paramUpperLimit);
      m_database.parameterDict.Add(paramDefaultValue.id, paramDefaultValue);
      m_database.parameterDict.Add(paramDecimalPlaces.id, paramDecimalPlaces);
      m_database.parameterDict.Add(paramConversionFactor.id, paramConversionFactor);
      m_database.parameterDict.Add(paramDataType.id, paramDataType);
      m_database.parameterDict.Add(paramDataTypeSize.id, paramDataTypeSize);
      m_database.parameterDict.Add(paramPersistentInfo.id, paramPersistentInfo);

      command.Struct = new CStruct<CSSPReadCommand, CSSPWriteCommand>();
      command.Struct.name = Guid.NewGuid().ToString("N");
      command.Struct.addParameter(paramLowerLimit);
      command.Struct.addParameter(paramUpperLimit);
      command.Struct.addParameter(paramDefaultValue);
      command.Struct.addParameter(paramDecimalPlaces);
      command.Struct.addParameter(paramConversionFactor);
      command.Struct.addParameter(paramDataType);
      command.Struct.addParameter(paramDataTypeSize);
      command.Struct.addParameter(paramPersistentInfo);

      command.Struct.command = command;
      paramLowerLimit.structs = new List<CStruct<CSSPReadCommand, CSSPWriteCommand>>() { command.Struct };
      paramUpperLimit.structs = new List<CStruct<CSSPReadCommand, CSSPWriteCommand>>() { command.Struct };
      paramDefaultValue.structs = new List<CStruct<CSSPReadCommand, CSSPWriteCommand>>() { command.Struct };
      paramDecimalPlaces.structs = new List<CStruct<CSSPReadCommand, CSSPWriteCommand>>() { command.Struct };
      paramConversionFactor.structs = new List<CStruct<CSSPReadCommand, CSSPWriteCommand>>() { command.Struct };
      paramDataType.structs = new List<CStruct<CSSPReadCommand, CSSPWriteCommand>>() { command.Struct };
      paramDataTypeSize.structs = new List<CStruct<CSSPReadCommand, CSSPWriteCommand>>() { command.Struct };
      paramPersistentInfo.structs = new List<CStruct<CSSPReadCommand, CSSPWriteCommand>>() { command.Struct };

      m_database.structDict.Add(command.Struct.name, command.Struct);
      m_database.commandsDict.Add(command.id, command);
      m_standardCommands.Add(command);
    }

    private void addPersistentMemoryCommands()
    {
      // The three virtual parameters hold the index, address and count values that the memory
      // command strings embed; they are added before those strings are parsed.
      addParameterInternal("$[Virtual]$", "$[Virtual]$", SSP52_PERSISTENT_MEMORY_INDEX_ID, "BYTE", "Persistent Memory Index");
      addParameterInternal("$[Virtual]$", "$[Virtual]$", SSP52_PERSISTENT_MEMORY_DATA_ADDR_ID, "MOTOROLA INT4", "Persistent Memory Data Address");
      addParameterInternal("$[Virtual]$", "$[Virtual]$", SSP52_PERSISTENT_MEMORY_DATA_COUNT_ID, "BYTE", "Persistent Memory Data Count");
      addParameterInternal("221,0", null, SSP52_PERSISTENT_MEMORY_COUNT_ID, "BYTE", "Persistent Memory Count");
      addParameterInternal("221, 1,$[" + SSP52_PERSISTENT_MEMORY_INDEX_ID + "]$", null, SSP52_PERSISTENT_MEMORY_SIZE_ID, "MOTOROLA INT4", "Persistent Memory Size");
      addParameterInternal("221, 2,$[" + SSP52_PERSISTENT_MEMORY_INDEX_ID + "]$,$[" + SSP52_PERSISTENT_MEMORY_DATA_ADDR_ID + "]$,$[" + SSP52_PERSISTENT_MEMORY_DATA_COUNT_ID + "]$", "222, 0,$[" + SSP52_PERSISTENT_MEMORY_INDEX_ID + "]$,$[" + SSP52_PERSISTENT_MEMORY_DATA_ADDR_ID + "]$", SSP52_PERSISTENT_MEMORY_DATA_ID, "BYTEARRAY", "Persistent Memory Data");
    }

    /// <summary>
    /// Picks, among readable, non-generated, fixed-size and non-virtual commands without index
    /// parameters, the one with the smallest readDuration. It excludes commands whose struct size
    /// equals the request's payload, which is the request length minus 11 header and CRC bytes. A
    /// 13-byte request has payload 2, so a 2-byte struct is skipped and a 4-byte one qualifies.
    /// Throws when none qualifies, which fails the database load.
    /// </summary>
    private void findFastestReadCommand()
    {
      m_FastestReadCommand = null;
      foreach (CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand> command in m_database.commandsDict.Values)
      {
        if (command.isReadable && !command.isGenerated && command.Struct.isFixedSize && !command.readCommand.isVirtualCommand && !command.readCommand.hasIndexParameters)
        {
          //NOTE: of the devicetype and the serialnumber is part of the command not only the command has to be readable also the answer has to be big enough (> header size)
          if (command.Struct.size.totalBytes != command.readCommand.getSSPCommand(0, 0).Length - 2/*pre*/ - 4/*addr*/ - 1/*len*/ - 1/*cmd*/ - 1/*subcmd*/ - 2/*crc*/)
            if (m_FastestReadCommand == null || command.Struct.readDuration < m_FastestReadCommand.Struct.readDuration)
              m_FastestReadCommand = command;
        }
      }

      if (m_FastestReadCommand == null)
        throw new Exception("There is no read command for IsDeviceConnected functionality in the database.");
    }

    /// <summary>
    /// Creates a generated command around a single-parameter item struct. A null string leaves that
    /// direction out, making the command read-only or write-only. A virtual direction gets timeout
    /// 0, a real one standardCommandsTimeout.
    /// </summary>
    private void addParameterInternal(string a_strReadCommand, string a_strWriteCommand, string a_strID, string a_strType, string a_strNameD)
    {
      CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand> command = new CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand>();
      command.id = Guid.NewGuid().ToString("N");
      command.isGenerated = true;
      if (a_strReadCommand != null)
      {
        command.readCommand = new CSSPReadCommand();
        command.isReadable = true;
        command.readTimeout = standardCommandsTimeout;
        // Placeholders in the string are resolved against parameterDict, so the parameters they
        // name must already be registered.
        command.readCommand.parseByteArray(a_strReadCommand, m_database.parameterDict);
        if (command.readCommand.isVirtualCommand)
          command.readTimeout = 0;
      }
      if (a_strWriteCommand != null)
      {
        command.writeCommand = new CSSPWriteCommand();
        command.isWriteable = true;
        command.writeTimeout = standardCommandsTimeout;
        command.writeCommand.parseByteArray(a_strWriteCommand, m_database.parameterDict);
        if (command.writeCommand.isVirtualCommand)
          command.writeTimeout = 0;
      }
      CParameter<CSSPReadCommand, CSSPWriteCommand> parameter = new CParameter<CSSPReadCommand, CSSPWriteCommand>(a_strID, a_strType);
      parameter.isGenerated = true;
      parameter.nameD = a_strNameD;

      m_database.parameterDict.Add(parameter.id, parameter);

      command.Struct = new CItemStruct<CSSPReadCommand, CSSPWriteCommand>(parameter);
      command.Struct.command = command;
      parameter.structs = new List<CStruct<CSSPReadCommand, CSSPWriteCommand>>() { command.Struct };

      m_database.structDict.Add(command.Struct.name, command.Struct);
      m_database.commandsDict.Add(command.id, command);
      m_standardCommands.Add(command);
    }

    private bool processForcedCommandToken(string a_strTolkenSecondPart, IList<CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand>> a_forcedCommands)
    {
      string[] forcedCommands = a_strTolkenSecondPart.Split(':');
      foreach (string forcedCommand in forcedCommands)
      {
        if (!m_database.commandsDict.ContainsKey(forcedCommand))
          return false;
        CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand> command = m_database.commandsDict[forcedCommand];
        if (!a_forcedCommands.Contains(command))
          a_forcedCommands.Add(command);
      }
      return true;
    }

    private bool processWriteTolken(string a_strTolkenSecondPart, List<CReadWriteParameter> a_writeParameterActionsList)
    {
      string[] forcedWrites = a_strTolkenSecondPart.Split(':');
      foreach (string forcedWrite in forcedWrites)
      {
        string[] tolkens = forcedWrite.Split('=');
        if (tolkens.Length != 2)
          return false;
        CReadWriteParameter data = new CReadWriteParameter();
        data.id = tolkens[0];
        data.data = tolkens[1];
        a_writeParameterActionsList.Add(data);
      }
      return true;
    }
    #endregion
    /// <summary>
    /// Every line is logged under the "SSP" category; this class uses priority 0 for failures and 1
    /// for routine steps.
    /// </summary>
    public void addLogLine(string a_strMessage, int a_nPriority)
    {
      log.addLogLine("SSP", a_strMessage, a_nPriority);
    }

  }
}
