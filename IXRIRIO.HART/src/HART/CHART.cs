/*
 * Implements a HART master over a serial link: callers pass lists of parameter requests, and the
 * class maps them through its command database to device commands, frames and sends each command,
 * reads the reply byte by byte, and writes values, timestamps or errors back into the requests.
 * openConnection must run before reads or writes; until then each request is marked not connected.
 * loadDatabase adds the device-specific commands and picks fastestReadCommand, while built-in
 * commands 0, 12, 20, 77, 84 and 106 are registered at construction and again after each load.
 * When remote IO is on, each request is wrapped in command 77 and the embedded answer is unpacked
 * before parsing. Settings changes and connection transitions are forwarded to an optional
 * monitor, which also receives sent frames, received replies and noise.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.BasicSerialComm;
using IXRIRIO.GenericSCM2;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CommunicationDatabase;
using IXRIRIO.HartCommunicationDatabase;
using System.IO;
using IXRIRIO.PureBaseTools;
using System.Text;
using IXRIRIO.BaseResourceManager;
using System.Linq;
using System.Threading;
using IXRIRIO.HARTMonitor;

namespace IXRIRIO.HART
{
    /// <summary>
    /// Holds one device's address, serial settings and retry limits plus its own command database;
    /// instances share the static providers, and all bus traffic goes through executeCommand, whose
    /// exchange runs under lock(this).
    /// </summary>
    public class CHART : IHARTSettings, ISerialProtocol
    {

        /// <summary>
        /// Factory openConnection uses to create the serial connection; being static it is shared
        /// by every instance and has to be set before the first openConnection.
        /// </summary>
        public static IBasicSerialCommPlatformProvider provider { get; set; }
        /// <summary>
        /// Optional source of a monitor; startMonitor asks it for one on its first call.
        /// </summary>
        public static IHARTMonitorPlattformProvider hartMonitorProvider { get; set; }

        /// <summary>
        /// Null until a database load runs findFastestReadCommand; after a successful load it holds
        /// the qualifying command with the lowest struct readDuration.
        /// </summary>
        public IXRIRIO.CommunicationDatabase.CCommunicationCommand<CHartReadCommand,
            CHartWriteCommand> fastestReadCommand
        {
            get
            {
                return m_FastestReadCommand;
            }
        }
        /// <summary>
        /// Semicolon-separated directories that loadDatabase searches recursively when the given
        /// file name does not exist; the empty default makes loadDatabase try only the name as
        /// given.
        /// </summary>
        public string additionalCommDBSearchPath { get; set; } = "";

        /// <summary>
        /// Full path of the file the last successful loadDatabase read; null before any load.
        /// </summary>
        public string databaseFileName
        {
            get
            {
                return m_strDatabaseFileName;
            }
        }

        /// <summary>
        /// Stored only; openConnection logs it and hands this whole instance to the connection
        /// provider.
        /// </summary>
        public string connection
        {
            get
            {
                return m_strConnection;
            }
            set
            {
                m_strConnection = value;
            }
        }

        /// <summary>
        /// Text form built by getAddressString; setAddressString parses the same layout back.
        /// </summary>
        public string address
        {
            get
            {
                return getAddressString();
            }
        }

        /// <summary>
        /// Parses "0x" followed by 4 hex digits of expanded device type and 6 of device ID, e.g.
        /// "0x1A2B00C0FF" gives type 0x1A2B and ID 0xC0FF. A remote IO address continues at index
        /// 12 with "[card/channel]\" and the field device's own address, e.g.
        /// "0x1A2B00C0FF[3/7]\0x5C6D000123": the first part becomes the remote IO device with card
        /// 3 and channel 7, the second the field device. A string not starting with "0x" throws
        /// ArgumentException.
        /// </summary>
        public void setAddressString(string a_strAddress)
        {
            // Every parsed address is a long one (type plus ID), so short polling-address mode is
            // switched off first; like the other setters used here, this also notifies the
            // monitor.
            useShortAddressing = false;
            if (a_strAddress.StartsWith("0x"))
            {
                useRemoteIO = false;
                expandedDeviceType = UInt16.Parse(a_strAddress.Substring(2, 4), System.Globalization.NumberStyles.HexNumber);
                deviceID = Int32.Parse(a_strAddress.Substring(6, 6), System.Globalization.NumberStyles.HexNumber);
                if (a_strAddress.Contains("\\"))
                {
                    // The part before the brackets names the remote IO device itself, so its
                    // values are copied to the remoteIO fields before the field device's part
                    // overwrites expandedDeviceType and deviceID.
                    useRemoteIO = true;
                    remoteIODeviceID = deviceID;
                    remoteIOExpandedDeviceType = expandedDeviceType;

                    if (a_strAddress[12] != '[') { throw new ArgumentException(); }
                    // Card and channel are decimal numbers separated by '/'; anything other than
                    // exactly two parts throws ArgumentException.
                    String[] iocc = a_strAddress.Substring(13, a_strAddress.IndexOf("]") - 13).Split('/');
                    if (iocc.Length != 2) { throw new ArgumentException(); }
                    remoteIOIOCard = Byte.Parse(iocc[0]);
                    remoteIOChannel = Byte.Parse(iocc[1]);

                    // The field device's address starts three characters after the backslash,
                    // skipping the backslash and its "0x".
                    expandedDeviceType = UInt16.Parse(a_strAddress.Substring(a_strAddress.IndexOf("\\") + 3, 4), System.Globalization.NumberStyles.HexNumber);
                    deviceID = Int32.Parse(a_strAddress.Substring(a_strAddress.IndexOf("\\") + 7, 6), System.Globalization.NumberStyles.HexNumber);
                }
                return;
            }
            else { throw new ArgumentException(); }

        }

        /// <summary>
        /// Rebuilds the setAddressString layout with lowercase hex; with remote IO the remote
        /// device part and "[card/channel]\" come first. Hex parsing ignores case, so the result
        /// parses back to the same values as long as each device ID fits in six hex digits.
        /// </summary>
        public String getAddressString()
        {
            String ret = "";
            if (useRemoteIO)
            {
                ret += "0x" + remoteIOExpandedDeviceType.ToString("x4") + remoteIODeviceID.ToString("x6") + "[" +
                    remoteIOIOCard.ToString() + "/" + remoteIOChannel.ToString() + "]" + @"\";
            }
            ret += "0x" + expandedDeviceType.ToString("x4") + deviceID.ToString("x6");
            return ret;
        }

        /// <summary>
        /// Passed straight through to the database manager; unlike the two size limits below,
        /// changing it does not notify the monitor.
        /// </summary>
        public bool enableCELOptimization
        {
            get
            {
                return m_database.enableCELOptimization;
            }
            set
            {
                m_database.enableCELOptimization = value;
            }
        }

        /// <summary>
        /// Stored in the database manager, then pushed to the monitor so its copy of the settings
        /// matches.
        /// </summary>
        public Int32 maxCELReadStructSize
        {
            get
            {
                return m_database.maxCELStructSize;
            }
            set
            {
                m_database.maxCELStructSize = value;
                updateHARTSettings();
            }
        }
        public Int32 maxCELCommandSize
        {
            get
            {
                return m_database.maxCELCommandSize;
            }
            set
            {
                m_database.maxCELCommandSize = value;
                    updateHARTSettings();
            }
        }
        /// <summary>
        /// Language resource manager created in the constructor from HARTLanguages.xml; every
        /// localized error text and exception message in this class comes from it.
        /// </summary>
        public CBaseLanguageResourceManager rm
        {
            get
            {
                return m_rm;
            }
            private set
            {
                m_rm = value;
            }
        }

        /// <summary>
        /// Switches the resource manager's language; texts fetched afterwards use it, and the
        /// monitor is told about the change.
        /// </summary>
        public String language
        {
            get
            {
                return m_rm.getLanguage();
            }
            set
            {
                m_rm.setLanguage(value);
                updateHARTSettings();
            }
                

        }
        /// <summary>
        /// Assigning null installs a CNullLogging, so addLogLine can always call through without a
        /// null check.
        /// </summary>
        public ILogging log
        {
            get
            {
                return m_logging;
            }
            set
            {
                if (value == null)
                {
                    m_logging = new CNullLogging();
                }
                else
                {
                    m_logging = value;
                }
            }
        }
        /// <summary>
        /// These forwarders do nothing until startMonitor has created a monitor.
        /// </summary>
        public void onMonitorTimeout()
        {
            if (m_hartMonitor != null) { m_hartMonitor.onTimeout(); }
        }
        public void onMonitorError(string a_strError)
        {
            if (m_hartMonitor != null) { m_hartMonitor.onError(a_strError); }
        }
        /// <summary>
        /// Creates and starts a monitor only on the first call; later calls reuse it. On every call
        /// the monitor is pointed at this instance's database.
        /// </summary>
        public void startMonitor()
        {
            if (m_hartMonitor == null)
            {
                m_hartMonitor = hartMonitorProvider?.createHARTMonitor();
                if (m_hartMonitor != null) { m_hartMonitor.start(); }
            }
            m_hartMonitor.database = m_database;
        }

        /// <summary>
        /// Sends this instance, as IHARTSettings, to the monitor; the setters for addressing,
        /// remote IO, preambles, retries, CEL limits and language call it, as do the connection
        /// open and close paths.
        /// </summary>
        private void updateHARTSettings()
        {
            if (m_hartMonitor != null) { m_hartMonitor.updateHARTSettings(this); }
        }

        public void stopMonitor()
        {
            if (m_hartMonitor != null) { m_hartMonitor.stop();}
        }
        public void onNoiseData(byte[] a_nBytes)
        {
            if (m_hartMonitor != null) { m_hartMonitor.onNoiseData(a_nBytes); }
        }



        #region ISerialProtocol Members
        /// <summary>
        /// Raised by the baud setter only when the value actually changes.
        /// </summary>
        public event EventHandler baudChanged;

        /// <summary>
        /// Defaults to 1200. Setting the current value returns early with no event and no
        /// exception; a different value while open throws NotSupportedException, since
        /// setDuartionParams computed the database's parameters from the rate at open time.
        /// </summary>
        public int baud {
            get { return m_nBaud; }
            set
            {
                if (m_nBaud == value) { return; }
                if (m_bOpen)
                {
                    throw new NotSupportedException("HART can not change the baudrate while the communication is active.");                   
                }
                m_nBaud = value;
                if (baudChanged != null)
                {
                    baudChanged(this, EventArgs.Empty);
                }
            }
        }
        /// <summary>
        /// Serial framing is fixed: odd parity and no flow control.
        /// </summary>
        public ParityType parity { get { return ParityType.ODD; } }
        public FlowControl flowControl { get { return FlowControl.NONE; } }
        #endregion ISerialProtocol Members

        

        private static readonly char[] HEX_TABLE = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };
        /// <summary>
        /// Renders bytes as uppercase hex, two characters each, high nibble first; e.g. { 0x0A,
        /// 0xF3 } gives "0AF3". executeCommand uses it to pass an embedded request as a command 77
        /// parameter value.
        /// </summary>
        private static String getStringForBytes(IEnumerable<byte> a_bytes)
        {
            StringBuilder sb = new StringBuilder(256);
            foreach (byte b in a_bytes)
            {
                sb.Append(HEX_TABLE[(b >> 4) % 16]);
                sb.Append(HEX_TABLE[(b & 0x0F)]);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Inverse of getStringForBytes: reads hex pairs, so "0AF3" gives { 0x0A, 0xF3 }; an odd
        /// trailing character is ignored, and a non-hex pair makes Convert.ToByte throw
        /// FormatException.
        /// </summary>
        private static Byte[] getBytesFromString(String a_strHexString)
        {
            Byte[] ret = new Byte[a_strHexString.Length / 2];
            for (int i = 0; i < ret.Length; ++i)
            {
                ret[i] = Convert.ToByte(a_strHexString.Substring(i * 2, 2), 16);
            }
            return ret;
        }

        /// <summary>
        /// Picks, among database commands that are readable, loaded rather than generated,
        /// fixed-size, not virtual and without index parameters, the one with the smallest struct
        /// readDuration. Throws when none qualifies; as this runs inside loadDatabase, such a file
        /// fails to load. The built-in commands are all generated and never qualify.
        /// </summary>
        private void findFastestReadCommand()
        {
            m_FastestReadCommand = null;
            foreach (CCommunicationCommand<CHartReadCommand, CHartWriteCommand> cmd in m_database.commandsDict.Values)
            {
                if (cmd.isReadable && !cmd.isGenerated && cmd.Struct.isFixedSize &&
                    !cmd.readCommand.isVirtualCommand && !cmd.readCommand.hasIndexParameters)
                {
                    // Strict less-than keeps the first command found when two have the same
                    // readDuration.
                    if (m_FastestReadCommand == null || cmd.Struct.readDuration < m_FastestReadCommand.Struct.readDuration)
                    {
                        m_FastestReadCommand = cmd;
                    }
                }
            }
            if (m_FastestReadCommand == null)
            {
                throw new Exception("There is no read command for IsDeviceConnected functionality in the database.");
            }
        }

        

        /// <summary>
        /// Takes the colon-separated command IDs of a "command:" token, e.g. "C1:C2", and appends
        /// each database command once. Stops at the first unknown ID and returns false, leaving the
        /// IDs before it already added; getForcedCommands does not check the result.
        /// </summary>
        private bool processForcedCommandToken(string a_strTolkenSecondPart, IList<CCommunicationCommand<CHartReadCommand, CHartWriteCommand>> a_forcedCommands)
        {
            foreach (string strCommandID in a_strTolkenSecondPart.Split(new char[] { ':' }))
            {
                if (!m_database.commandsDict.ContainsKey(strCommandID))
                {
                    return false;
                }
                CCommunicationCommand<CHartReadCommand, CHartWriteCommand> command = m_database.commandsDict[strCommandID];
                if (!a_forcedCommands.Contains(command))
                {
                    a_forcedCommands.Add(command);
                }
            }

            return true;
        }
        /// <summary>
        /// Turns "P1=5:P2=7" into two write requests, P1 with data "5" and P2 with "7". A piece
        /// without exactly one '=' returns false, and the pairs parsed before it stay in the list;
        /// values therefore cannot contain ':' or '='.
        /// </summary>
        private bool processWriteTolken(string a_strTolkenSecondPart, List<CReadWriteParameter> a_writeParameterActionsList)
        {            
            foreach (string paramAction in a_strTolkenSecondPart.Split(new char[] { ':' }))
            {
                string[] paramInfo = paramAction.Split(new char[] { '=' });
                if (paramInfo.Length != 2)
                {
                    return false;
                }
                a_writeParameterActionsList.Add(new CReadWriteParameter() { id = paramInfo[0], data = paramInfo[1] });
            }
            return true;
        }

        #region private implementation
        private CCommunicationCommand<CHartReadCommand, CHartWriteCommand> m_FastestReadCommand;
        private string m_strDatabaseFileName;
        private string m_strConnection;
        /// <summary>
        /// Command database of this instance; it is filled by addStandartParameters in the
        /// constructor and by loadXML in loadDatabase.
        /// </summary>
        private CCELHARTCommunicationDatabaseManager m_database = new CCELHARTCommunicationDatabaseManager();
        private ILogging m_logging = new CNullLogging();
        private List<CCommunicationCommand<CHartReadCommand, CHartWriteCommand>> m_standardCommands =
            new List<CCommunicationCommand<CHartReadCommand, CHartWriteCommand>>();


        private CBaseLanguageResourceManager m_rm;
        private IHARTMonitor m_hartMonitor;

        /// <summary>
        /// True between openConnection and closeConnection, and false while a connection is being
        /// reopened; reads and writes check it before each command.
        /// </summary>
        private bool m_bOpen;
        private int m_nBaud = 1200;
        /// <summary>
        /// Defaults: up to 100 busy retries 300 ms apart, so a device that keeps answering busy is
        /// waited on for about 30 s per command, and 2 error retries, i.e. up to 3 attempts.
        /// </summary>
        private int m_nMaxBusyRetries = 100;
        private int m_nBusyWait = 300;
        private int m_nMaxErrorRetries = 2;
        /// <summary>
        /// Set after every completed receive in executeCommand; MinValue means no answer has
        /// arrived yet.
        /// </summary>
        private DateTime m_lastAswerReceived = DateTime.MinValue;

        private bool m_BuseRemoteIO;
        private byte m_nRemoteIOPollingAddress;
        private byte m_nRemoteIOIOCard;
        private byte m_nRemoteIOChannel;
        private UInt16 m_nRemoteIOExpandedDeviceType;
        private int m_nRemoteIODeviceID;
        /// <summary>
        /// Both the field device and the remote IO device start with 5 preambles.
        /// </summary>
        private byte m_nRemoteIOPreambles = 5;
        private byte m_nPreambles = 5;
        private bool m_bUseShortAddressing;

        /// <summary>
        /// Upper limit in ms for timeout times error retries; commands above it are refused before
        /// any bus traffic. E.g. a timeout of 300 with 2 retries gives 600 and passes, 7500 with 2
        /// gives 15000 and is refused.
        /// </summary>
        private int MAX_COMMAND_DURATION = 14000;


        /// <summary>
        /// IDs of the parameters the built-in commands expose; callers can use them as request IDs,
        /// and executeCommand sets the command 77 ones directly in the parameter dictionary.
        /// </summary>
        public const String COMMAND0_EXPANDED_DEVICE_TYPE_ID = "$$COMMAND0_EXPANDED_DEVICE_TYPE";
        public const String COMMAND0_HART_REV = "$$COMMAND0_HART_REV";
        public const String COMMAND0_DEVICE_REV = "$$COMMAND0_DEVICE_REV";
        public const String COMMAND0_SOFTWARE_REV = "$$COMMAND0_SOFTWARE_REV";
        public const String COMMAND0_FLAGS = "$$COMMAND0_FLAGS";
        public const String COMMAND0_DEVICE_ID = "$$COMMAND0_DEVICE_ID";
        public const String COMMAND12_MESSAGE_ID = "$$COMMAND12_MESSAGE_ID";
        public const String COMMAND20_LONG_TAG_ID = "$$COMMAND20_LONG_TAG_ID";
        public const String COMMAND77_IO_CARD_ID = "$$COMMAND77_IO_CARD";
        public const String COMMAND77_IO_CHANNEL_ID = "$$COMMAND77_IO_CHANNEL";
        public const String COMMAND77_TRANSMIT_PREAMBLE_COUNT_ID = "$$COMMAND77_TRANSMIT_PREAMBLE_COUNT";
        public const String COMMAND77_EMBEDDED_COMMAND_REQUEST_ID = "$$COMMAND77_EMBEDDED_COMMAND_REQUEST";
        public const String COMMAND77_EMBEDDED_COMMAND_RESPONSE_ID = "$$COMMAND77_EMBEDDED_COMMAND_RESPONSE";
        public const String COMMAND84_SUB_DEVICE_INDEX_ID = "$$COMMAND84_SUB_DEVICE_INDEX"; 
        public const String COMMAND84_IO_CARD_ID = "$$COMMAND84_IO_CARD";
        public const String COMMAND84_CHANNEL_ID = "$$COMMAND84_CHANNEL";
        public const String COMMAND84_MANUFACTURER_ID_ID = "$$COMMAND84_MANUFACTURER_ID";
        public const String COMMAND84_EXPANDED_DEVICE_TYPE_ID = "$$COMMAND84_EXPANDED_DEVICE_TYPE"; 
        public const String COMMAND84_DEVICE_ID = "$$COMMAND84_DEVICE_ID";
        public const String COMMAND84_UNIVERSAL_COMMAND_REV_ID = "$$COMMAND84_UNIVERSAL_COMMAND_REV";
        public const String COMMAND84_LONG_TAG_ID = "$$COMMAND84_LONG_TAG"; 
        public const String COMMAND106_FLUSH_DELAYED_RESPONSE_ID = "$$COMMAND106_FLUSH_DELAYED_RESPONSE_ID";

        /// <summary>
        /// Serial connection from the provider; replaced on each openConnection and null before the
        /// first.
        /// </summary>
        private CSerialConnection m_hardwareHART;
        /// <summary>
        /// Microsecond sleeper used to stretch a send to its on-wire duration; recreated on each
        /// open.
        /// </summary>
        private CMMSleep m_sleep;
        /// <summary>
        /// Restarted when a connection opens and on each return inside executeCommand's locked
        /// section.
        /// </summary>
        protected CPerformanceCounter m_commandDistPC = new CPerformanceCounter();


        /// <summary>
        /// Loads the language resources before building the built-in commands; no connection and no
        /// device file yet.
        /// </summary>
        public CHART()
        {

            m_rm = new CBaseLanguageResourceManager();
            m_rm.loadFromXMLFile("HARTLanguages.xml");

            addStandartParameters();
        }

        /// <summary>
        /// Registers the built-in commands, their structs and parameters in the database.
        /// initAfterDatabaseLoad calls it again after every load, so these fixed IDs are expected
        /// to be absent from the dictionaries at that point.
        /// </summary>
        private void addStandartParameters()
        {
            createCommand0();
            createCommand12();
            createCommand20();
            createCommand77();
            createCommand84();
            createCommand106();
        }

        /// <summary>
        /// Builds command 0 as a read with command byte 0 and a 300 ms timeout. Its response struct
        /// is laid out in order: a constant byte, a two-byte word, a skipped byte, three single
        /// revision bytes, another skipped byte, a flags byte and a three-byte device ID. Skipped
        /// and constant slots are dummies, so only the named pieces can be requested.
        /// </summary>
        private void createCommand0()
        {
            CCommunicationCommand<CHartReadCommand, CHartWriteCommand> command0 =
                new CCommunicationCommand<CHartReadCommand, CHartWriteCommand>() { id = "$$Command_0", 
                    isGenerated = true, readCommand = new CHartReadCommand(),isReadable = true, readTimeout = 300 };
            command0.readCommand.commandColumnBytes = new byte[] { 0x00 };
            // A constant dummy: the write path skips such parameters when it fills a struct, so no
            // caller or prior read has to supply it.
            CParameter<CHartReadCommand, CHartWriteCommand> preambles = createDummyParameter("BYTE");
            preambles.parameterValue = "254";
            preambles.isConstParameter = true;
            CParameter<CHartReadCommand, CHartWriteCommand> command0ExpandedDeviceType=createParameter(COMMAND0_EXPANDED_DEVICE_TYPE_ID, "MOTOROLA WORD");
            CParameter<CHartReadCommand, CHartWriteCommand> command0reply = createDummyParameter("BYTEARRAY:1");
            CParameter<CHartReadCommand, CHartWriteCommand> command0HartRev = createParameter(COMMAND0_HART_REV, "BYTE");
            CParameter<CHartReadCommand, CHartWriteCommand> command0DeviceRev = createParameter(COMMAND0_DEVICE_REV, "BYTE");
            CParameter<CHartReadCommand, CHartWriteCommand> command0SoftwareRev = createParameter(COMMAND0_SOFTWARE_REV, "BYTE");
            CParameter<CHartReadCommand, CHartWriteCommand> command0Flags = createDummyParameter("BYTEARRAY:1");
            CParameter<CHartReadCommand, CHartWriteCommand> command0Flags2 = createParameter(COMMAND0_FLAGS, "BYTE");
            CParameter<CHartReadCommand, CHartWriteCommand> command0DeviceId = createParameter(COMMAND0_DEVICE_ID, "BYTEARRAY:3");
            // Struct names derive from the command ID, giving unique keys in structDict.
            command0.Struct = (new CStruct<CHartReadCommand, CHartWriteCommand>() { name = "STRUCT_" + command0.id });
            addParameterToStruct(command0.Struct, preambles);            
            addParameterToStruct(command0.Struct, command0ExpandedDeviceType);
            addParameterToStruct(command0.Struct, command0reply);
            addParameterToStruct(command0.Struct, command0HartRev);
            addParameterToStruct(command0.Struct, command0DeviceRev);
            addParameterToStruct(command0.Struct, command0SoftwareRev);
            addParameterToStruct(command0.Struct, command0Flags);
            addParameterToStruct(command0.Struct, command0Flags2);
            addParameterToStruct(command0.Struct, command0DeviceId);
            command0.Struct.command = command0;
            m_database.structDict.Add(command0.Struct.name, command0.Struct);
            m_database.commandsDict.Add(command0.id, command0);
            m_standardCommands.Add(command0);
        }
        /// <summary>
        /// Command 12 read with a 300 ms timeout and one string parameter, COMMAND12_MESSAGE_ID.
        /// </summary>
        private void createCommand12()
        {
            CCommunicationCommand<CHartReadCommand, CHartWriteCommand> command12 =
                new CCommunicationCommand<CHartReadCommand, CHartWriteCommand>()
                {
                    id = "$$Command_12",
                    isGenerated = true,
                    readCommand = new CHartReadCommand(),
                    isReadable = true,
                    readTimeout = 300
                };
            command12.readCommand.commandColumnBytes = new byte[] { 12 };
            CParameter<CHartReadCommand, CHartWriteCommand> command20MessageID = createParameter(COMMAND12_MESSAGE_ID, "PACKED ASCII STRING:24 FS");
            command12.Struct = new CStruct<CHartReadCommand, CHartWriteCommand>() { name = "STRUCT_" + command12.id };
            addParameterToStruct(command12.Struct, command20MessageID);
            command12.Struct.command = command12;
            m_database.structDict.Add(command12.Struct.name, command12.Struct);
            m_database.commandsDict.Add(command12.id, command12);
            m_standardCommands.Add(command12);
        }


        /// <summary>
        /// Command 20 read with the same shape as command 12 and one string parameter,
        /// COMMAND20_LONG_TAG_ID.
        /// </summary>
        private void createCommand20()
        {
            CCommunicationCommand<CHartReadCommand, CHartWriteCommand> command0 =
                new CCommunicationCommand<CHartReadCommand, CHartWriteCommand>()
                {
                    id = "$$Command_20",
                    isGenerated = true,
                    readCommand = new CHartReadCommand(),
                    isReadable = true,
                    readTimeout = 300
                };
            command0.readCommand.commandColumnBytes = new byte[] { 20 };
            CParameter<CHartReadCommand, CHartWriteCommand> command20LongTag = createParameter(COMMAND20_LONG_TAG_ID, "ASCII STRING:32 FZ");
            command0.Struct = new CStruct<CHartReadCommand, CHartWriteCommand>() { name = "STRUCT_" + command0.id };
            addParameterToStruct(command0.Struct, command20LongTag);
            command0.Struct.command = command0;
            m_database.structDict.Add(command0.Struct.name, command0.Struct);
            m_database.commandsDict.Add(command0.id, command0);
            m_standardCommands.Add(command0);
        }
        /// <summary>
        /// Builds the wrapper command executeCommand uses for every exchange while remote IO is on;
        /// it is a read with command byte 77 and a 300 ms timeout.
        /// </summary>
        private void createCommand77()
        {
            CCommunicationCommand<CHartReadCommand, CHartWriteCommand> command77 =
                new CCommunicationCommand<CHartReadCommand, CHartWriteCommand>()
                {
                    id = "$$Command_77",
                    isGenerated = true,
                    readCommand = new CHartReadCommand(),
                    isReadable = true,
                    readTimeout = 300
                };
            command77.readCommand.commandColumnBytes = new byte[] { 77 };
            CParameter<CHartReadCommand, CHartWriteCommand> IO_Card = createParameter(COMMAND77_IO_CARD_ID, "BYTE");
            CParameter<CHartReadCommand, CHartWriteCommand> Channel = createParameter(COMMAND77_IO_CHANNEL_ID, "BYTE");
            CParameter<CHartReadCommand, CHartWriteCommand> PremableCount = createParameter(COMMAND77_TRANSMIT_PREAMBLE_COUNT_ID, "BYTE");
            CParameter<CHartReadCommand, CHartWriteCommand> EmbeddedCommand = createParameter(COMMAND77_EMBEDDED_COMMAND_REQUEST_ID, "BYTEARRAY");
            CParameter<CHartReadCommand, CHartWriteCommand> EmbeddedResponse = createParameter(COMMAND77_EMBEDDED_COMMAND_RESPONSE_ID, "BYTEARRAY");

            // Keys 1 to 4 of the replace list carry card, channel, preamble count and embedded
            // request into the command 77 request; only card, channel and the embedded response
            // are in the struct, so those are what replies are parsed into.
            command77.readCommand.paramsReplaceList.Add(1, IO_Card);
            command77.readCommand.paramsReplaceList.Add(2, Channel);
            command77.readCommand.paramsReplaceList.Add(3, PremableCount);
            command77.readCommand.paramsReplaceList.Add(4, EmbeddedCommand);
            command77.Struct = new CStruct<CHartReadCommand, CHartWriteCommand>() { name = "STRUCT_" + command77.id };
            addParameterToStruct(command77.Struct, IO_Card);
            addParameterToStruct(command77.Struct, Channel);
            addParameterToStruct(command77.Struct, EmbeddedResponse);            
            command77.Struct.command = command77;
            m_database.structDict.Add(command77.Struct.name, command77.Struct);
            m_database.commandsDict.Add(command77.id, command77);
            m_standardCommands.Add(command77);
        }
        /// <summary>
        /// Command 84 read: the sub-device index goes out as request data and the reply gives
        /// index, card, channel, manufacturer, expanded type, device ID, command revision and tag.
        /// </summary>
        private void createCommand84()
        {
            CCommunicationCommand<CHartReadCommand, CHartWriteCommand> command84 =
                new CCommunicationCommand<CHartReadCommand, CHartWriteCommand>()
                {
                    id = "$$Command_84",
                    isGenerated = true,
                    readCommand = new CHartReadCommand(),
                    isReadable = true,
                    readTimeout = 300
                };
            command84.readCommand.commandColumnBytes = new byte[] { 84 };
            CParameter<CHartReadCommand, CHartWriteCommand> SubIndex = createParameter(COMMAND84_SUB_DEVICE_INDEX_ID, "MOTOROLA WORD");
            CParameter<CHartReadCommand, CHartWriteCommand> IO_Card = createParameter(COMMAND84_IO_CARD_ID, "BYTE");
            CParameter<CHartReadCommand, CHartWriteCommand> Channel = createParameter(COMMAND84_CHANNEL_ID, "BYTE");
            CParameter<CHartReadCommand, CHartWriteCommand> ManufacturerID = createParameter(COMMAND84_MANUFACTURER_ID_ID, "MOTOROLA WORD");
            CParameter<CHartReadCommand, CHartWriteCommand> ExpandedDeviceType = createParameter(COMMAND84_EXPANDED_DEVICE_TYPE_ID, "MOTOROLA WORD");
            CParameter<CHartReadCommand, CHartWriteCommand> DevieID = createParameter(COMMAND84_DEVICE_ID, "BYTEARRAY:3");
            CParameter<CHartReadCommand, CHartWriteCommand> UniversalCommandRev = createParameter(COMMAND84_UNIVERSAL_COMMAND_REV_ID, "BYTE");
            CParameter<CHartReadCommand, CHartWriteCommand> LongTag = createParameter(COMMAND84_LONG_TAG_ID, "ASCII STRING:32 FZ");
            
            // Key 1 puts the current sub-device index into each command 84 request, the same
            // mechanism command 77 uses.
            command84.readCommand.paramsReplaceList.Add(1, SubIndex);

            command84.Struct = new CStruct<CHartReadCommand, CHartWriteCommand>() { name = "STRUCT_" + command84.id };
            addParameterToStruct(command84.Struct, SubIndex);
            addParameterToStruct(command84.Struct, IO_Card);
            addParameterToStruct(command84.Struct, Channel);
            addParameterToStruct(command84.Struct, ManufacturerID);            
            addParameterToStruct(command84.Struct, ExpandedDeviceType);
            addParameterToStruct(command84.Struct, DevieID);
            addParameterToStruct(command84.Struct, UniversalCommandRev);
            addParameterToStruct(command84.Struct, LongTag);            
            
            command84.Struct.command = command84;
            m_database.structDict.Add(command84.Struct.name, command84.Struct);
            m_database.commandsDict.Add(command84.id, command84);
            m_standardCommands.Add(command84);

            // A second, virtual write command whose struct holds only SubIndex; writing the index
            // stores it in the parameter without bus traffic, and the next command 84 read sends
            // it.
            CCommunicationCommand<CHartReadCommand, CHartWriteCommand> command84WriteSubindex =
                new CCommunicationCommand<CHartReadCommand, CHartWriteCommand>()
                {
                    id = "$$Command_84_WriteSubIndex",
                    isGenerated = true,
                    writeCommand = new CHartWriteCommand(),
                    isWriteable = true
                };
            command84WriteSubindex.writeCommand.isVirtualCommand = true;
            command84WriteSubindex.Struct = new CStruct<CHartReadCommand, CHartWriteCommand>() { name = "STRUCT_" + command84WriteSubindex.id };
            // addParameter is called directly here, so the back-link from SubIndex to this struct
            // is added by hand on the next line.
            command84WriteSubindex.Struct.addParameter(SubIndex);
            SubIndex.structs.Add(command84WriteSubindex.Struct);
            command84WriteSubindex.Struct.command = command84WriteSubindex;
            m_database.structDict.Add(command84WriteSubindex.Struct.name, command84WriteSubindex.Struct);
            m_database.commandsDict.Add(command84WriteSubindex.id, command84WriteSubindex);
            m_standardCommands.Add(command84WriteSubindex);
            }
        
        /// <summary>
        /// Write-only command 106 with a single VOID parameter and a 300 ms write timeout;
        /// writeDelayedResponseFlushToRemoteIO sends it by writing
        /// COMMAND106_FLUSH_DELAYED_RESPONSE_ID.
        /// </summary>
        private void createCommand106()
        {
            CCommunicationCommand<CHartReadCommand, CHartWriteCommand> command106 =
                new CCommunicationCommand<CHartReadCommand, CHartWriteCommand>()
                {
                    id = "$$Command_106",
                    isGenerated = true,
                    writeCommand = new CHartWriteCommand(),
                    isWriteable = true,
                    writeTimeout = 300
                };
            command106.writeCommand.commandColumnBytes = new byte[] { 106 };
            CParameter<CHartReadCommand, CHartWriteCommand> command106FlushDelayedResponse = 
                createParameter(COMMAND106_FLUSH_DELAYED_RESPONSE_ID, "VOID");
            // CItemStruct wraps the one parameter, and the parameter's struct list is set
            // explicitly because addParameterToStruct is not used.
            command106.Struct = new CItemStruct<CHartReadCommand, CHartWriteCommand>(command106FlushDelayedResponse);
            command106FlushDelayedResponse.structs = new List<CStruct<CHartReadCommand, CHartWriteCommand>>() { command106.Struct };
            command106.Struct.command = command106;
            m_database.structDict.Add(command106.Struct.name, command106.Struct);
            m_database.commandsDict.Add(command106.id, command106);
            m_standardCommands.Add(command106);
        }

        /// <summary>
        /// Creates a generated parameter whose display name equals its ID and registers it, so
        /// createWorkingParameterList accepts requests for it.
        /// </summary>
        private CParameter<CHartReadCommand, CHartWriteCommand> createParameter(String a_strCommandID, String a_strType)
        {
            CParameter<CHartReadCommand, CHartWriteCommand> parameter =
                new CParameter<CHartReadCommand, CHartWriteCommand>(a_strCommandID, a_strType) { isGenerated = true };
            parameter.nameD = parameter.id;

            m_database.parameterDict.Add(parameter.id, parameter);
            return parameter;
        }




        /// <summary>
        /// Dummy parameters get a GUID-based ID and are not registered in parameterDict, so no
        /// request can name them; they only occupy bytes in a struct.
        /// </summary>
        private CParameter<CHartReadCommand, CHartWriteCommand> createDummyParameter(String a_strType)
        {
            return new CParameter<CHartReadCommand, CHartWriteCommand>("$$dummy_" + Guid.NewGuid().ToString(), a_strType) { isDummyValue = true };
        }
        /// <summary>
        /// Adds the parameter to the struct and, for non-dummies, records the struct in the
        /// parameter's structs list, creating the list on first use, so each real parameter knows
        /// which structs carry it.
        /// </summary>
        private void addParameterToStruct(CStruct<CHartReadCommand, CHartWriteCommand> a_struct, CParameter<CHartReadCommand, CHartWriteCommand> a_parameter)
        {
            a_struct.addParameter(a_parameter);
            if (a_parameter.isDummyValue)
            {
                return;
            }
            if (a_parameter.structs == null)
            {
                a_parameter.structs = new List<CStruct<CHartReadCommand, CHartWriteCommand>>();
            }
            a_parameter.structs.Add(a_struct);
        }
        /// <summary>
        /// Calls the progress delegate and returns false when the handler set cancel, logging the
        /// cancel; with no delegate it returns true. Busy retries pass false for a_bIsSafePoint,
        /// every other call uses the default true.
        /// </summary>
        protected virtual bool onProgress(ProgressDelegate a_progessDelegate, bool a_bIsSafePoint = true)
        {
            if (a_progessDelegate != null)
            {
                CProgressEventArgs progEvtArgs = new CProgressEventArgs(a_bIsSafePoint);
                a_progessDelegate(this, progEvtArgs);
                if (progEvtArgs.cancel)
                {
                    addLogLine("CHART::onProgress() canceld by onProgress-Event.", 0);
                }
                return !progEvtArgs.cancel;
            }
            return true;
        }

        /// <summary>
        /// Writes the list without progress reporting, then copies the first failing entry's error
        /// onto a_rwParameter and returns false. Used before each command of a complex-write list
        /// so the device receives the "write:" values first.
        /// </summary>
        private bool doPreWriteCommands(CReadWriteParameter a_rwParameter, IList<CReadWriteParameter> a_writeList)
        {
            writeParametersToDevice(a_writeList, null);
            foreach (CReadWriteParameter writeRWParameter in a_writeList)
            {
                if (writeRWParameter.error.hasError)
                {
                    setParameterError(a_rwParameter, writeRWParameter.error, CPerformanceCounter.getAbsoluteMS());
                    return false;
                }
            }

            return true;

        }

        /// <summary>
        /// Creates one request per ID, reads them once in non-loop mode and returns them keyed by
        /// ID; writeParametersToDevice uses these values for struct parameters the caller did not
        /// supply.
        /// </summary>
        private void readAdditionalParameters(ProgressDelegate a_progessDelegate, IList<string> strReadParameterIds, out Dictionary<string, CReadWriteParameter> a_readParametersDict)
        {
            CReadWriteParameter[] readAdditionalParameters = new CReadWriteParameter[strReadParameterIds.Count];
            a_readParametersDict = new Dictionary<string, CReadWriteParameter>(strReadParameterIds.Count);
            for (int i = 0; i < readAdditionalParameters.Length; ++i)
            {
                readAdditionalParameters[i] = new CReadWriteParameter() { id = strReadParameterIds[i] };
                a_readParametersDict.Add(strReadParameterIds[i], readAdditionalParameters[i]);
            }
            readParametersFromDevice(readAdditionalParameters, false, a_progessDelegate);
        }

        /// <summary>
        /// Takes everything after the last "]$", which drops leading "$[...]$" tokens; e.g.
        /// "$[write:A=1]$$[command:C5]$Temp" gives "Temp". IDs without "]$" are returned unchanged.
        /// </summary>
        private static String getPlainParameterID(String a_strComplexParameterID)
        {
            if (!a_strComplexParameterID.Contains("]$")) { return a_strComplexParameterID; }
            int idx = a_strComplexParameterID.LastIndexOf("]$");
            return a_strComplexParameterID.Substring(idx + 2);
        }

        /// <summary>
        /// Asks the database for read commands: one list covers all normal requests at the given
        /// quality, and each complex-write request gets its own list at exact quality with only its
        /// own forced commands. Each list maps to a dictionary of its requests by plain ID. Any
        /// exception, including a duplicate plain ID in createParameterDict, marks every request
        /// with the optimize error and returns false.
        /// </summary>
        private bool buildReadCommandsLists(CommunicationDatabase.TStructAnalyseQuality a_quality,
            IList<CReadWriteParameter> a_parameterList,
            List<CReadWriteParameter> a_normalParameters,
            List<CReadWriteParameter> a_complexWriteParameters,
            out List<IList<CCommunicationCommand<CHartReadCommand, CHartWriteCommand>>> a_commandsListList,
            out Dictionary<IList<CCommunicationCommand<CHartReadCommand, CHartWriteCommand>>, Dictionary<String, CReadWriteParameter>> a_commandsListParametersDict)
        {
            List<String> strParameterIDs = new List<string>(a_normalParameters.Count);
            foreach (CReadWriteParameter rwParameter in a_normalParameters)
            {
                strParameterIDs.Add(getPlainParameterID(rwParameter.id));
            }
            a_commandsListList = new List<IList<CCommunicationCommand<CHartReadCommand, CHartWriteCommand>>>();
            a_commandsListParametersDict = new Dictionary<IList<CCommunicationCommand<CHartReadCommand, CHartWriteCommand>>, Dictionary<String, CReadWriteParameter>>();
            try
            {
                IList<CCommunicationCommand<CHartReadCommand, CHartWriteCommand>> forcedCommands =
                    getForcedCommands(a_normalParameters);
                IList<CCommunicationCommand<CHartReadCommand, CHartWriteCommand>> cmdList =
                    m_database.getReadCommands(strParameterIDs, a_quality, forcedCommands);
                a_commandsListList.Add(cmdList);
                a_commandsListParametersDict.Add(cmdList, createParameterDict(a_normalParameters));

                foreach (CReadWriteParameter rwParameter in a_complexWriteParameters)
                {
                    IList<CCommunicationCommand<CHartReadCommand, CHartWriteCommand>> complexForcedCommands =
                        getForcedCommands(new CReadWriteParameter[] { rwParameter });
                    // A complex request is planned on its own so its pre-writes apply only to the
                    // commands that serve it.
                    IList<CCommunicationCommand<CHartReadCommand, CHartWriteCommand>> subCmdList =
                        m_database.getReadCommands(new String[] { getPlainParameterID(rwParameter.id) },
                        CommunicationDatabase.TStructAnalyseQuality.exact, complexForcedCommands);
                    a_commandsListList.Add(subCmdList);
                    a_commandsListParametersDict.Add(subCmdList,
                        createParameterDict(new CReadWriteParameter[] { rwParameter }));
                }

            }
            catch (Exception ex)
            {
                addLogLine("CHART::readParametersFromDevice() optimize error :" + ex.ToString(), 0);
                setParametersError(a_parameterList, new TParameterErrorInfo { errorEnum = RWParameterErrorEnum.OTHER_ERROR, errorText = m_rm.getString("strOptimizeErrorException") }, CPerformanceCounter.getAbsoluteMS());
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same structure as buildReadCommandsLists but with getWriteCommands, which also reports
        /// parameter IDs that must be read before writing; each report is appended to
        /// addReadParameterIDs as its list is built.
        /// </summary>
        private bool buildWriteCommandsLists(IList<CReadWriteParameter> a_parameterList,
            List<CReadWriteParameter> a_normalParameters,
            List<CReadWriteParameter> a_complexWriteParameters,
            out List<IList<CCommunicationCommand<CHartReadCommand, CHartWriteCommand>>> a_commandsListList,
            out Dictionary<IList<CCommunicationCommand<CHartReadCommand, CHartWriteCommand>>, Dictionary<String, CReadWriteParameter>> a_commandsListParametersDict,
            out IList<String> a_strAddReadParameterIDs)
        {
            List<string> addReadParameterIDs = new List<string>();
            a_strAddReadParameterIDs = addReadParameterIDs;
            List<String> strParameterIDs = new List<string>(a_normalParameters.Count);
            foreach (CReadWriteParameter rwParameter in a_normalParameters)
            {
                strParameterIDs.Add(getPlainParameterID(rwParameter.id));
            }
            a_commandsListList = new List<IList<CCommunicationCommand<CHartReadCommand, CHartWriteCommand>>>();
            a_commandsListParametersDict = new Dictionary<IList<CCommunicationCommand<CHartReadCommand, CHartWriteCommand>>, Dictionary<String, CReadWriteParameter>>();
            try
            {
                IList<CCommunicationCommand<CHartReadCommand, CHartWriteCommand>> forcedCommands =
                    getForcedCommands(a_normalParameters);
                IList<CCommunicationCommand<CHartReadCommand, CHartWriteCommand>> cmdList =
                    m_database.getWriteCommands(strParameterIDs, out a_strAddReadParameterIDs, forcedCommands);
                addReadParameterIDs.AddRange(a_strAddReadParameterIDs);
                a_commandsListList.Add(cmdList);
                a_commandsListParametersDict.Add(cmdList, createParameterDict(a_normalParameters));

                foreach (CReadWriteParameter rwParameter in a_complexWriteParameters)
                {
                    IList<CCommunicationCommand<CHartReadCommand, CHartWriteCommand>> complexForcedCommands =
                        getForcedCommands(new CReadWriteParameter[] { rwParameter });
                    IList<CCommunicationCommand<CHartReadCommand, CHartWriteCommand>> subCmdList =
                        m_database.getWriteCommands(new String[] { getPlainParameterID(rwParameter.id) },
                        out a_strAddReadParameterIDs, complexForcedCommands);
                    addReadParameterIDs.AddRange(a_strAddReadParameterIDs);
                    a_commandsListList.Add(subCmdList);
                    a_commandsListParametersDict.Add(subCmdList,
                        createParameterDict(new CReadWriteParameter[] { rwParameter }));
                }

            }
            catch (Exception ex)
            {
                addLogLine("CHART::writeParametersFromDevice() optimize error :" + ex.ToString(), 0);
                setParametersError(a_parameterList, new TParameterErrorInfo { errorEnum = RWParameterErrorEnum.OTHER_ERROR, errorText = m_rm.getString("strOptimizeErrorException") }, CPerformanceCounter.getAbsoluteMS());
                return false;
            }
            return true;
        }


        /// <summary>
        /// Splits requests by whether the ID holds a "$[write:" token, ignoring case; order within
        /// each list follows the input.
        /// </summary>
        private void buildComplexWriteParametersSeperatedLists(IList<CReadWriteParameter> a_parameterList,
            out List<CReadWriteParameter> a_normalParameters,
            out List<CReadWriteParameter> a_complexWriteParameters)
        {
            a_normalParameters = new List<CReadWriteParameter>(a_parameterList.Count);
            a_complexWriteParameters = new List<CReadWriteParameter>();
            foreach (CReadWriteParameter rwParameter in a_parameterList)
            {
                String strParameterID = getPlainParameterID(rwParameter.id);
                if (isComplexWriteParameter(rwParameter.id))
                {
                    a_complexWriteParameters.Add(rwParameter);
                }
                else
                {
                    a_normalParameters.Add(rwParameter);
                }
            }
        }
        /// <summary>
        /// Drops requests whose plain ID is unknown, or not readable for reads or not writeable for
        /// writes, giving each a localized error right away; the rest pass unchanged and in order.
        /// An empty result means nothing reaches the device.
        /// </summary>
        private IList<CReadWriteParameter> createWorkingParameterList(IList<CReadWriteParameter> a_ParameterList, Boolean a_bRead)
        {
            List<CReadWriteParameter> workingRWParameters = new List<CReadWriteParameter>(a_ParameterList.Count);
            foreach (CReadWriteParameter rwParameter in a_ParameterList)
            {
                String strParameterID = getPlainParameterID(rwParameter.id);
                if (!m_database.parameterDict.ContainsKey(strParameterID))
                {
                    setParameterError(rwParameter, new TParameterErrorInfo { errorEnum = RWParameterErrorEnum.OTHER_ERROR, errorText = m_rm.getString("strUnknownCommand") }, CPerformanceCounter.getAbsoluteMS());
                    continue;
                }
                if ((a_bRead && !m_database.isParameterReadable(strParameterID))
                    || (!a_bRead && !m_database.isParameterWriteable(strParameterID)))
                {
                    setParameterError(rwParameter, new TParameterErrorInfo { errorEnum = RWParameterErrorEnum.OTHER_ERROR, errorText = m_rm.getString("strNotAllowedCommand") }, CPerformanceCounter.getAbsoluteMS());
                    continue;
                }
                workingRWParameters.Add(rwParameter);
            }
            return workingRWParameters;

        }

        /// <summary>
        /// Collects write requests from every "$[write:...]$" token in the ID, skipping other token
        /// kinds. Each pass handles the first token and removes it from the working string, so the
        /// next pass sees the following one. The scan stops at a token without a closing "]$",
        /// without a colon, with an empty kind, or with a bad pair list.
        /// </summary>
        private IList<CReadWriteParameter> getWriteParametersList(String a_strComplextWriteID)
        {
            List<CReadWriteParameter> ret = new List<CReadWriteParameter>();

            while (a_strComplextWriteID.Contains("$["))
            {
                int iTolkenStart = a_strComplextWriteID.IndexOf("$[");
                int iTolkenEnd = a_strComplextWriteID.IndexOf("]$", iTolkenStart);
                // IndexOf returns -1 when no "]$" follows, which is below the start and ends the
                // scan.
                if (iTolkenEnd < iTolkenStart) { break; }
                String strTolkenValue = a_strComplextWriteID.Substring(iTolkenStart + 2, iTolkenEnd - iTolkenStart - 2);
                int iDoublepoint = strTolkenValue.IndexOf(':');
                if (iDoublepoint <= 0) { break; }
                String strTolkenFirstPart = strTolkenValue.Substring(0, iDoublepoint);
                String strTolkenSecondPart = strTolkenValue.Substring(iDoublepoint + 1);
                if (strTolkenFirstPart.ToLowerInvariant() == "write")
                {
                    if (!processWriteTolken(strTolkenSecondPart, ret))
                    {
                        break;
                    }
                }
                //entferne den Tolken
                a_strComplextWriteID = a_strComplextWriteID.Remove(iTolkenStart, iTolkenEnd - iTolkenStart + 2);
            }
            return ret;
        }
        /// <summary>
        /// Maps plain IDs to requests; two requests with the same plain ID make Dictionary.Add
        /// throw, which the build methods turn into the optimize error.
        /// </summary>
        private Dictionary<String, CReadWriteParameter> createParameterDict(IList<CReadWriteParameter> a_parameters)
        {
            Dictionary<String, CReadWriteParameter> readParameterDict = new Dictionary<string, CReadWriteParameter>();
            foreach (CReadWriteParameter rwParameter in a_parameters)
            {
                readParameterDict.Add(getPlainParameterID(rwParameter.id), rwParameter);
            }
            return readParameterDict;
        }


        /// <summary>
        /// Lowercases first, so "$[WRITE:" counts as well.
        /// </summary>
        private bool isComplexWriteParameter(String a_strParameterID)
        {
            return (a_strParameterID.ToLowerInvariant().Contains("$[write:"));
        }

        /// <summary>
        /// Gathers the commands named in "$[command:...]$" tokens across all requests, each at most
        /// once, for the database to include when it chooses commands. Uses the same token scan as
        /// getWriteParametersList and skips "write" tokens.
        /// </summary>
        private IList<CCommunicationCommand<CHartReadCommand, CHartWriteCommand>> getForcedCommands(IList<CReadWriteParameter> a_parameterList)
        {
            List<CCommunicationCommand<CHartReadCommand, CHartWriteCommand>> forcedCommands = new List<CCommunicationCommand<CHartReadCommand, CHartWriteCommand>>();
            foreach (CReadWriteParameter rwParameter in a_parameterList)
            {
                String strParameterID = rwParameter.id;
                while (strParameterID.Contains("$["))
                {
                    int iTolkenStart = strParameterID.IndexOf("$[");
                    int iTolkenEnd = strParameterID.IndexOf("]$", iTolkenStart);
                    if (iTolkenEnd < iTolkenStart) { break; }
                    String strTolkenValue = strParameterID.Substring(iTolkenStart + 2, iTolkenEnd - iTolkenStart - 2);
                    int iDoublepoint = strTolkenValue.IndexOf(':');
                    if (iDoublepoint <= 0) { break; }
                    String strTolkenFirstPart = strTolkenValue.Substring(0, iDoublepoint);
                    String strTolkenSecondPart = strTolkenValue.Substring(iDoublepoint + 1);
                    if (strTolkenFirstPart.ToLowerInvariant() == "command")
                    {
                        processForcedCommandToken(strTolkenSecondPart, forcedCommands);
                    }
                    //entferne den Tolken
                    strParameterID = strParameterID.Remove(iTolkenStart, iTolkenEnd - iTolkenStart + 2);
                }

            }
            return forcedCommands;
        }

        /// <summary>
        /// Marks every request NOT_CONNECTED and returns false when the connection is not open.
        /// </summary>
        private bool checkOpen(IList<CReadWriteParameter> a_ParameterList)
        {
            if (!m_bOpen)
            {
                addLogLine("CHART::readParametersFromDevice() not open!", 0);
                setParametersError(a_ParameterList, TParameterErrorInfo.NOT_CONNECTED, CPerformanceCounter.getAbsoluteMS());

                return false;
            }
            return true;
        }

        /// <summary>
        /// Copies the struct's current parameter values into the requests that asked for them and
        /// stamps them. In non-loop mode a request already holding an error is left alone, so an
        /// earlier failure for that parameter from another command is kept; in loop mode each fresh
        /// value clears old errors.
        /// </summary>
        private static void assignValues(Dictionary<String, CReadWriteParameter> a_parameterDict, CCommunicationCommand<CHartReadCommand, CHartWriteCommand> a_command, Boolean a_bLoop, Int64 a_nTimeStamp)
        {
            foreach (CParameter<CHartReadCommand, CHartWriteCommand> parameter in a_command.Struct.parameters)
            {
                if (a_parameterDict.ContainsKey(parameter.id))
                {
                    // Only include parameters in our original list.
                    String strValue = parameter.parameterValue;
                    CReadWriteParameter rwParameter = a_parameterDict[parameter.id];
                    if (!a_bLoop)
                    {
                        if (rwParameter.error.hasError)
                        {
                            continue;
                        }
                    }
                    rwParameter.data = strValue;
                    rwParameter.error = TParameterErrorInfo.NO_ERROR;
                    rwParameter.timeStamp = a_nTimeStamp;

                }
            }
        }

        /// <summary>
        /// Marks matching requests as written: error cleared and time stamped, data left as the
        /// caller gave it.
        /// </summary>
        private static void setParametersWritten(Dictionary<String, CReadWriteParameter> a_parameterDict, CCommunicationCommand<CHartReadCommand, CHartWriteCommand> a_command, Int64 a_nTimeStamp)
        {
            foreach (CParameter<CHartReadCommand, CHartWriteCommand> parameter in a_command.Struct.parameters)
            {
                if (a_parameterDict.ContainsKey(parameter.id))
                {
                    // Only include parameters in our original list.
                    CReadWriteParameter rwParameter = a_parameterDict[parameter.id];
                    
                    rwParameter.error = TParameterErrorInfo.NO_ERROR;
                    rwParameter.timeStamp = a_nTimeStamp;

                }
            }


        }
        private static void assignSingleValue(CCommunicationCommand<CHartReadCommand, CHartWriteCommand> a_command, CReadWriteParameter a_rwParameter, Int64 a_nTimeStamp)
        {
            foreach (CParameter<CHartReadCommand, CHartWriteCommand> parameter in a_command.Struct.parameters)
            {
                if (parameter.id == getPlainParameterID(a_rwParameter.id))
                {
                    a_rwParameter.error = TParameterErrorInfo.NO_ERROR;
                    a_rwParameter.data = parameter.parameterValue;
                    a_rwParameter.timeStamp = a_nTimeStamp;

                }
            }

        }

        /// <summary>
        /// Runs only when the connection reports that a reopen is needed and this instance is open.
        /// m_bOpen is false while the link is closed and reopened, and the monitor hears of both
        /// states; if reopening throws, m_bOpen stays false and the caller's retry loop swallows
        /// the exception and stops retrying.
        /// </summary>
        private void reopenConnection()
        {
            if (reopen)
            {
                lock (this)
                {
                    if (m_bOpen)
                    {
                        m_bOpen = false;
                        m_hardwareHART.closeConnection();
                        updateHARTSettings();
                        m_hardwareHART.openConnection();
                        m_bOpen = true;
                        updateHARTSettings();
                    }
                }
            }
        }

        /// <summary>
        /// Finds the response-code byte of a frame. Leading 0xFF preambles are skipped; the
        /// delimiter's high bit selects the long layout, with the code 8 bytes after the delimiter,
        /// or the short one, 4 bytes after. E.g. with 5 preambles and a short frame the code is at
        /// index 9. A frame of only preambles, or one too short to reach the code, yields a
        /// response byte of 0x80.
        /// </summary>
        public static CHARTResponseByte getHARTResponseByte(Byte[] a_Command)
        {
            int iRespCodeIndex = 0;
            while (a_Command[iRespCodeIndex] == 0xFF)
            {
                ++iRespCodeIndex;
                if (iRespCodeIndex >= a_Command.Length)
                {
                    return new CHARTResponseByte() { responseByte = 0x80 };
                }
            }
            if ((a_Command[iRespCodeIndex] & 0x80) == 0x80)
            {
                if (iRespCodeIndex + 8 >= a_Command.Length)
                {
                    return new CHARTResponseByte() { responseByte = 0x80 };
                }
                return new CHARTResponseByte() { responseByte = a_Command[iRespCodeIndex + 8] };
            }
            else
            {
                if (iRespCodeIndex + 4 >= a_Command.Length)
                {
                    return new CHARTResponseByte() { responseByte = 0x80 };
                }
                return new CHARTResponseByte() { responseByte = a_Command[iRespCodeIndex + 4] };
            }
        }

        /// <summary>
        /// Chooses the error for a command's requests from the response code: not implemented gives
        /// the unknown-command text, busy gives BUSY, anything else the illegal-answer text. If the
        /// response byte reports both of the first two, BUSY is written last and stays.
        /// </summary>
        private void processErrorResponse(Dictionary<String, CReadWriteParameter> a_parameterDict,
            CCommunicationCommand<CHartReadCommand, CHartWriteCommand> a_command, Byte[] a_commandBytes, Int64 a_nTimeStamp)
        {
            CHARTResponseByte respByte = getHARTResponseByte(a_commandBytes);
            bool bNoPRocessOfError = false;

            if (respByte.isCommandNotImplementedError)
            {
                setCommandParametersError(a_parameterDict, a_command,
                    new TParameterErrorInfo() { errorEnum = RWParameterErrorEnum.OTHER_ERROR, errorText = m_rm.getString("strUnknownCommand") }, a_nTimeStamp);
                bNoPRocessOfError = true;
            }

            if (respByte.isBusyResponse)
            {
                setCommandParametersError(a_parameterDict, a_command, TParameterErrorInfo.BUSY, a_nTimeStamp);
                bNoPRocessOfError = true;
            }

            if (!bNoPRocessOfError)
            {
                setCommandParametersError(a_parameterDict, a_command, new TParameterErrorInfo(){
                    errorEnum = RWParameterErrorEnum.OTHER_ERROR, errorText = m_rm.getString("strIllegalAnswerFromDevice")},a_nTimeStamp);
            }
        }

        /// <summary>
        /// Clears data so a failed request never carries a stale value.
        /// </summary>
        private static void setParameterError(CReadWriteParameter a_Parameter, TParameterErrorInfo a_error, Int64 a_nTimeStamp)
        {
            a_Parameter.data = null;
            a_Parameter.error = a_error;
            a_Parameter.timeStamp = a_nTimeStamp;
        }

        private static void setParametersError(IList<CReadWriteParameter> a_ParameterList, TParameterErrorInfo a_error, Int64 a_nTimeStamp)
        {
            foreach (CReadWriteParameter rwParameter in a_ParameterList)
            {
                setParameterError(rwParameter, a_error, a_nTimeStamp);
            }
        }
        /// <summary>
        /// Only requests whose IDs appear in the command's struct are touched; the other requests
        /// in the dictionary keep their state.
        /// </summary>
        private static void setCommandParametersError(Dictionary<String, CReadWriteParameter> a_parameterDict, CCommunicationCommand<CHartReadCommand, CHartWriteCommand> a_command, TParameterErrorInfo a_error, Int64 a_nTimeStamp)
        {
            foreach (CParameter<CHartReadCommand, CHartWriteCommand> parameter in a_command.Struct.parameters)
            {
                if (a_parameterDict.ContainsKey(parameter.id))
                {
                    setParameterError(a_parameterDict[parameter.id], a_error, a_nTimeStamp);
                }
            }
        }
        /// <summary>
        /// Delayed-transfer responses count as busy too, so both are retried after busyWait.
        /// </summary>
        public static bool isBusyResponse(Byte[] a_nCommandBytes)
        {
            CHARTResponseByte respByte = getHARTResponseByte(a_nCommandBytes);
            return (respByte.isBusyResponse || respByte.isDelayedTransferResponse);
        }
        /// <summary>
        /// Either a high-level or a low-level error flag in the response byte makes the reply an
        /// error.
        /// </summary>
        public static bool isErrorResponse(Byte[] a_nCommandBytes)
        {
            CHARTResponseByte respByte = getHARTResponseByte(a_nCommandBytes);
            return (respByte.isHighLevelError || respByte.isLowLevelError);
        }
        public bool isOpen { get { return m_bOpen; } }




        #endregion private implementation

        /// <summary>
        /// Gives the database the rate in bytes per second as its first duration parameter, baud/10
        /// since each byte takes ten bit times (1200 baud gives 120); runs on open and after each
        /// load.
        /// </summary>
        private void setDuartionParams()
        {
            m_database.setDurationParams(m_nBaud / 10, 9, 100, 100);
            updateHARTSettings();
        }

        public int maxBusyRetries
        {
            get { return m_nMaxBusyRetries; }
            set
            {
                m_nMaxBusyRetries = value;
                updateHARTSettings();
            }
        }

        public int busyWait
        {
            get { return m_nBusyWait; }
            set
            {
                m_nBusyWait = value;
                updateHARTSettings();
            }
        }

        public int maxErrorRetries
        {
            get { return m_nMaxErrorRetries; }
            set
            {
                m_nMaxErrorRetries = value;
                updateHARTSettings();
            }
        }

        /// <summary>
        /// False before the first openConnection; afterwards whatever the connection reports.
        /// </summary>
        public bool reopen
        {
            get 
            {
                if (m_hardwareHART == null) { return false; }
                return m_hardwareHART.isReopenRequired; 
            }
        }
        /// <summary>
        /// pollingAddress is used only with short addressing. These three are plain properties and,
        /// unlike the other settings, do not notify the monitor.
        /// </summary>
        public Byte pollingAddress { get; set; }
        public int deviceID { get; set; }
        public UInt16 expandedDeviceType { get; set; }

        public DateTime lastAswerReceived { get { return m_lastAswerReceived; } }

        public bool useRemoteIO
        {
            get { return m_BuseRemoteIO; }
            set { 
                m_BuseRemoteIO = value;
                updateHARTSettings();
            }
        }
        public Byte remoteIOPollingAddress
        {
            get { return m_nRemoteIOPollingAddress; }
            set {
                m_nRemoteIOPollingAddress = value;
                updateHARTSettings();
            }
        }
        public Byte remoteIOIOCard
        {
            get { return m_nRemoteIOIOCard; }
            set {
                m_nRemoteIOIOCard = value;
                updateHARTSettings();
            }
        }
        public Byte remoteIOChannel
        {
            get { return m_nRemoteIOChannel; }
            set {
                m_nRemoteIOChannel = value;
                updateHARTSettings();
            }
        }
        public UInt16 remoteIOExpandedDeviceType
        {
            get { return m_nRemoteIOExpandedDeviceType; }
            set {
                m_nRemoteIOExpandedDeviceType = value;
                updateHARTSettings();
            }
        }
        public int remoteIODeviceID
        {
            get { return m_nRemoteIODeviceID; }
            set {
                m_nRemoteIODeviceID = value;
                updateHARTSettings();
            }
        }
        public Byte remoteIOPreambles
        {
            get { return m_nRemoteIOPreambles; }
            set {
                m_nRemoteIOPreambles = value;
                updateHARTSettings();
            }
        }
        public Byte preambles
        {
            get { return m_nPreambles; }
            set {
                m_nPreambles = value;
                updateHARTSettings();
            }
        }
        public bool useShortAddressing
        {
            get { return m_bUseShortAddressing; }
            set { 
                m_bUseShortAddressing = value;
                updateHARTSettings();
            }
        }

        /// <summary>
        /// Always builds a fresh connection: a logically open one is closed first. The new
        /// connection is opened, the sleeper recreated, duration parameters reset for the current
        /// baud and the monitor told last, all under the instance lock, which executeCommand's
        /// exchange also takes.
        /// </summary>
        public void openConnection()
        {
            lock (this)
            {
                addLogLine("CHART::openConnection() Connection:" + m_strConnection, 1);
                if (m_bOpen)
                {
                    closeConnection();
                }
                
                // The previous connection object is closed if it still reports open, before the
                // provider creates a replacement; a null result from the provider throws a
                // localized exception.
                if (m_hardwareHART != null && m_hardwareHART.isOpen)
                {
                    m_hardwareHART.closeConnection(); 
                }
                m_hardwareHART = provider.createNewConnectionInstance(this);
                if (m_hardwareHART == null)
                {
                    throw new Exception(m_rm.getString("strNotConnectedToDeviceException"));
                }
                m_hardwareHART.openConnection();
                if (m_sleep != null)
                {
                    m_sleep.Dispose(); 
                    m_sleep = null;
                }
                m_sleep = new CMMSleep();
                m_bOpen = true;
                setDuartionParams();
                m_commandDistPC.start();

                updateHARTSettings();
            }
        }

        /// <summary>
        /// Once closed, later calls only log. The connection object is kept, so reopen still reads
        /// from it.
        /// </summary>
        public void closeConnection()
        {
            lock (this)
            {
                addLogLine("CHART::closeConnection()", 1);
                if (!m_bOpen) { return; }
                m_hardwareHART.closeConnection();
                m_bOpen = false;
                updateHARTSettings();
            }
        }


        /// <summary>
        /// Tries the search-path entries in order: if the name exists as given it is loaded at
        /// once; otherwise a non-empty entry is searched recursively for the same file name and the
        /// first hit loaded. An entry with no hit is skipped, while an empty entry loads the name
        /// as given even if missing. Every failure, including file not found, is rethrown wrapped
        /// in a localized exception with the original as inner exception.
        /// </summary>
        public void loadDatabase(string a_strFilename)
        {
            lock (this)
            {
                addLogLine("CHART::loadDatabase() " + a_strFilename, 1);
                try
                {
                    Boolean bLoaded = false;
                    foreach (String s in additionalCommDBSearchPath.Split(';'))
                    {
                        String path = a_strFilename;
                        // A file that exists under the given name wins over every search
                        // directory.
                        if (!File.Exists(path) && s != "")
                        {
                            String[] filesfound = Directory.GetFiles(s, Path.GetFileName(path), SearchOption.AllDirectories);
                            if (filesfound.Length == 0) { continue; }
                            path = filesfound[0];
                        }
                        m_database.loadXML(path);
                        m_strDatabaseFileName = Path.GetFullPath(path);
                        initAfterDatabaseLoad();
                        bLoaded = true;
                        break;
                    }
                    // Reached only when every entry was non-empty and none held the file.
                    if (!bLoaded)
                    {
                        throw new FileNotFoundException(a_strFilename);
                    }

                }
                catch (Exception ex)
                {
                    throw new Exception(m_rm.getString("strDeviceFileLoadErrorException"), ex);
                }
            }
        }

        /// <summary>
        /// Runs after loadXML: re-adds the built-ins, picks fastestReadCommand, which throws if the
        /// loaded file has no suitable command, resets the duration parameters and points an
        /// existing monitor at the database.
        /// </summary>
        private void initAfterDatabaseLoad()
        {
            addStandartParameters();
            findFastestReadCommand();
            setDuartionParams();
            if (m_hartMonitor != null) { m_hartMonitor.database = m_database; }
            updateHARTSettings();
        }


        /// <summary>
        /// Reads each request's value or sets its error in place. With a_bLoop the whole command
        /// set repeats at fast quality until the progress delegate cancels; otherwise it runs once
        /// at exact quality. The first command list serves the normal requests, each later list a
        /// single complex-write request whose "write:" values are written before each of its
        /// commands.
        /// </summary>
        public void readParametersFromDevice(IList<CReadWriteParameter> a_ParameterList, Boolean a_bLoop,
            ProgressDelegate a_progessDelegate)
        {

            addLogLine("CHART::readParametersFromDevice() Count:" + a_ParameterList.Count.ToString() + " Loop:" + a_bLoop.ToString(), 1);

            if (!checkOpen(a_ParameterList)) { return; }

            IList<CReadWriteParameter> workingParameters = createWorkingParameterList(a_ParameterList, true);
            // Nothing valid to read: report progress once so the caller still gets a callback,
            // then return.
            if (workingParameters.Count == 0)
            {
                onProgress(a_progessDelegate);
                return;
            } 

            List<CReadWriteParameter> normalParameters;
            List<CReadWriteParameter> complexWriteParameters;
            buildComplexWriteParametersSeperatedLists(workingParameters, out normalParameters, out complexWriteParameters);


            CommunicationDatabase.TStructAnalyseQuality quality = 
                CommunicationDatabase.TStructAnalyseQuality.exact;

            // Loop mode trades the exact command choice for speed, as it repeats the whole set.
            if (a_bLoop)
            {
                quality = CommunicationDatabase.TStructAnalyseQuality.fast;
            }

            List<IList<CCommunicationCommand<CHartReadCommand, CHartWriteCommand>>> listOfReadCommandsList;
            Dictionary<IList<CCommunicationCommand<CHartReadCommand, CHartWriteCommand>>, Dictionary<String, CReadWriteParameter>> cmdListParameterDictDict;
            if (!buildReadCommandsLists(quality, workingParameters, normalParameters, complexWriteParameters,
                out listOfReadCommandsList, out cmdListParameterDictDict))
            {
                return;
            }
            
            do
            {
                // Reset on each loop pass and set after each list, so the first list runs without
                // pre-writes and every later list, one per complex-write request, runs them.
                bool bWriteException = false;
                foreach (IList<CCommunicationCommand<CHartReadCommand, CHartWriteCommand>> cmdList in listOfReadCommandsList)
                {
                    Dictionary<String, CReadWriteParameter> parameterDict = cmdListParameterDictDict[cmdList];
                    foreach (CCommunicationCommand<CHartReadCommand, CHartWriteCommand> command in cmdList)
                    {
                        if (command.readCommand != null)
                        {

                            // Virtual commands have no frame; the struct's current values, e.g.
                            // one stored by a virtual write, are handed out directly.
                            if (command.readCommand.isVirtualCommand)
                            {
                                addLogLine("CHART::readParametersFromDevice() virtual Command :" + command.id, 1);
                                assignValues(parameterDict, command, a_bLoop, CPerformanceCounter.getAbsoluteMS());
                                continue;
                            }
                            // The link can close during the run, e.g. after a failed reopen; each
                            // remaining command is then marked not connected, still with a
                            // progress callback.
                            if (!m_bOpen)
                            {
                                setCommandParametersError(parameterDict, command, TParameterErrorInfo.NOT_CONNECTED, CPerformanceCounter.getAbsoluteMS());
                                if (!onProgress(a_progessDelegate))
                                {
                                    return;
                                }
                                continue;
                            }
                            // The instance counts as open but the physical link closed: reopen it,
                            // telling the monitor about the closed and the open state.
                            if (m_bOpen && !m_hardwareHART.isOpen)
                            {
                                m_bOpen = false;
                                updateHARTSettings();
                                m_hardwareHART.openConnection(); m_bOpen = true;
                                updateHARTSettings();
                            }
                            // Refuse commands whose worst-case retry time exceeds
                            // MAX_COMMAND_DURATION, with a progress callback, before touching the
                            // bus.
                            if (command.readTimeout * maxErrorRetries > MAX_COMMAND_DURATION)
                            {
                                setCommandParametersError(parameterDict, command, 
                                    new TParameterErrorInfo() { errorEnum = RWParameterErrorEnum.OTHER_ERROR, 
                                        errorText = "Max. Command Duration (readTimeout*maxErrorRetries) >" + MAX_COMMAND_DURATION.ToString() + "ms" }
                                        , CPerformanceCounter.getAbsoluteMS());
                                if (!onProgress(a_progessDelegate)) {
                                    return;
                                }                           
                                continue;
                            }
                            Int32 iReadErrors;
                            Int32 iBusyRetries;
                            bool bRetry;
                            bool bRetryOnError;
                            Int64 nTimeStamp;
                            Byte[] responseBytes;
                            // A complex list holds exactly one request, so the first dictionary
                            // entry is that request; its "write:" values go to the device before
                            // this command, and on failure the command is skipped with the request
                            // already marked by doPreWriteCommands.
                            if (bWriteException)
                            {
                                IEnumerator<KeyValuePair<String, CReadWriteParameter>> enumerator = parameterDict.GetEnumerator();
                                enumerator.MoveNext();
                                CReadWriteParameter readRWParameter = enumerator.Current.Value;
                                if (!doPreWriteCommands(readRWParameter, getWriteParametersList(readRWParameter.id)))
                                {
                                    addLogLine("CHART::readParametersFromDevice() doPreWriteCommands() failed for command :" + command.id, 0);
                                    continue;
                                }
                            }


                            iReadErrors = 0;
                            iBusyRetries = 0;
                            bRetry = false;
                            bRetryOnError = false;
                            responseBytes = null;

                            Byte[] embededRequest;
                            // Short addressing uses only the polling address; otherwise the long
                            // address is built from expandedDeviceType and deviceID.
                            if (useShortAddressing)
                            {
                                embededRequest = command.readCommand.getHARTCommand(preambles, pollingAddress);
                            }
                            else
                            {
                                embededRequest = command.readCommand.getHARTCommand(preambles, expandedDeviceType, deviceID);
                            }
                            // Per-command retry loop: transport failures and bad checksums count
                            // as read errors and retry up to maxErrorRetries after a reopen check,
                            // busy or delayed replies retry up to maxBusyRetries after busyWait,
                            // an error reply ends the loop at once, and an exception ends it as a
                            // timeout.
                            do
                            {
                                bool bReadError = false;
                                bool bBusyError = false;

                                try
                                {
                                    // executeCommand returns false when the exchange produced no
                                    // usable reply.
                                    bRetryOnError = !executeCommand(embededRequest, out responseBytes, command.readTimeout, command);
                                }
                                catch (Exception ex)
                                {
                                    addLogLine("CHART::readParametersFromDevice() exception for Command :" + command.id + " " + ex.Message, 0);
                                    bRetryOnError = true;
                                    nTimeStamp = CPerformanceCounter.getAbsoluteMS();
                                    break;
                                }
                                nTimeStamp = CPerformanceCounter.getAbsoluteMS();
                                if (bRetryOnError)
                                {
                                    bReadError = true;
                                }
                                else
                                {
                                    // Checksum first, then busy before error, so a busy reply is
                                    // retried rather than taken as final.
                                    if (!CHartCommandBase.checkChecksum(responseBytes)){
                                        bReadError = true;
                                        bRetryOnError = true;
                                    }
                                    else if (isBusyResponse(responseBytes))
                                    {
                                        bBusyError = true;
                                    }
                                    else if (isErrorResponse(responseBytes))
                                    {
                                        break;
                                    }

                                }
                                // bRetry resets on each pass; only a retry still within its limit
                                // sets it again.
                                bRetry = false;
                                if (bBusyError)
                                {
                                    ++iBusyRetries;
                                    // Once iBusyRetries passes maxBusyRetries, the last busy reply
                                    // leaves the loop and is judged below like any other reply.
                                    if (iBusyRetries <= m_nMaxBusyRetries)
                                    {
                                        if (!onProgress(a_progessDelegate, false)) { return; }
                                        bRetry = true;
                                        // Wait busyWait ms before asking the device again.
                                        Thread.Sleep(m_nBusyWait);
                                    }
                                }
                                else if (bReadError)
                                {
                                    ++iReadErrors;
                                    // With the default maxErrorRetries of 2 a command gets 3
                                    // attempts before TIMEOUT.
                                    if (iReadErrors <= m_nMaxErrorRetries)
                                    {
                                        try
                                        {
                                            reopenConnection();
                                            if (!onProgress(a_progessDelegate)) { return; }
                                            bRetry = true;
                                        }
                                        catch
                                        {
                                        }
                                    }
                                }
                            } while (bRetry);

                            // Still flagged after the loop means every attempt failed or an
                            // exception ended it: report TIMEOUT.
                            if (bRetryOnError)
                            {
                                //Read Error for This Command
                                setCommandParametersError(parameterDict, command, TParameterErrorInfo.TIMEOUT, nTimeStamp);
                            }
                            else
                            {
                                if (isErrorResponse(responseBytes)) // Error Response
                                {
                                    processErrorResponse(parameterDict, command, responseBytes, nTimeStamp);
                                }
                                else
                                {
                                    // The data length excludes the header and the trailing
                                    // checksum; e.g. a 10-byte short reply gives offset 6 and 10 -
                                    // 6 - 1 = 3 data bytes.
                                    Int32 iDataStartOffset = getDataStartOffset(responseBytes);
                                    //Successful Read of This Command
                                    if (!command.Struct.setParameterValuesFromByteArray(responseBytes, iDataStartOffset, responseBytes.Length - iDataStartOffset - 1, true))
                                    {
                                        addLogLine("CHART::readParametersFromDevice() not fitting response from device for Command :" + command.id, 0);
                                        setCommandParametersError(parameterDict, command, 
                                            new TParameterErrorInfo() { errorEnum = RWParameterErrorEnum.OTHER_ERROR, 
                                                errorText =m_rm.getString("strIllegalAnswerFromDevice") }, nTimeStamp);
                                    }
                                    else
                                    {
                                        assignValues(parameterDict, command, a_bLoop, nTimeStamp);
                                    }
                                }
                            }
                            if (!onProgress(a_progessDelegate))
                            {
                                return;
                            }
                        }
                    }
                    // Every list after this one runs the pre-write step.
                    bWriteException = true;
                }
                // In loop mode with the link closed, each pass sleeps 100 ms so the loop does not
                // spin through error marking.
                if (a_bLoop)
                {
                    if (!m_bOpen)
                    {
                        Thread.Sleep(100);
                    }
                }
            } while (a_bLoop);
            return;
        }

        /// <summary>
        /// Data begins after the header plus two status bytes: index 6 for a short frame
        /// (delimiter, address, command, count, two status bytes) and 10 for a long one with a
        /// five-byte address. Byte 0 has to be the delimiter, as in the preamble-free replies
        /// executeCommand returns.
        /// </summary>
        private static int getDataStartOffset(Byte[] a_responseBytes)
        {
            Boolean bExtendedFieldDevice = ((a_responseBytes[0] & 0x80) == 0x80);
            Int32 iDataStartOffset = 6;
            if (bExtendedFieldDevice)
            {
                iDataStartOffset = 10;
            }

            return iDataStartOffset;
        }

        /// <summary>
        /// Writes requests in place, setting each one's error and timestamp. Parameters that a
        /// write struct needs but the caller did not give are read from the device first. Command
        /// lists are built as for reads, complex-write lists run their pre-writes before each
        /// command, and the retry rules match the read path.
        /// </summary>
        public void writeParametersToDevice(IList<CReadWriteParameter> a_ParameterList, ProgressDelegate a_progessDelegate)
        {

            addLogLine("CHART::writeParametersToDevice() Count:" + a_ParameterList.Count.ToString() , 1);

            if (!checkOpen(a_ParameterList)) { return; }

            IList<CReadWriteParameter> workingParameters = createWorkingParameterList(a_ParameterList, false);
            if (workingParameters.Count == 0)
            {
                onProgress(a_progessDelegate);
                return;
            }

            List<CReadWriteParameter> normalParameters;
            List<CReadWriteParameter> complexWriteParameters;
            buildComplexWriteParametersSeperatedLists(workingParameters, out normalParameters, out complexWriteParameters);

            List<IList<CCommunicationCommand<CHartReadCommand, CHartWriteCommand>>> listOfWriteCommandsList;
            Dictionary<IList<CCommunicationCommand<CHartReadCommand, CHartWriteCommand>>, Dictionary<String, CReadWriteParameter>> cmdListParameterDictDict;
            IList<String> strReadParameterIDs;
            if (!buildWriteCommandsLists(workingParameters, normalParameters, complexWriteParameters,
                out listOfWriteCommandsList, out cmdListParameterDictDict, out strReadParameterIDs))
            {
                return;
            }
            Dictionary<string, CReadWriteParameter> readParameterDict;
            // Runs before any write with the same progress delegate; with no IDs it still calls
            // readParametersFromDevice, which then only reports progress once. Failures show up
            // per parameter in the fill step below.
            readAdditionalParameters(a_progessDelegate, strReadParameterIDs, out readParameterDict);

            Boolean bWriteException = false;

            foreach (IList<CCommunicationCommand<CHartReadCommand, CHartWriteCommand>> cmdList in listOfWriteCommandsList)
            {
                Dictionary<String, CReadWriteParameter> parameterDict = cmdListParameterDictDict[cmdList];
                foreach (CCommunicationCommand<CHartReadCommand, CHartWriteCommand> command in cmdList)
                {
                    try
                    {
                        //assemble Parameters:
                        Boolean bError = false;
                        // Fill every struct parameter before encoding: caller data where given,
                        // otherwise the value read just before; constant dummies keep their own
                        // value.
                        foreach (CParameter<CHartReadCommand, CHartWriteCommand> parameter in command.Struct.parameters)
                        {
                            if (parameterDict.ContainsKey(parameter.id))
                            {
                                // The same parameter can appear in more than one command; once an
                                // earlier command failed for it, later commands carrying it fail
                                // with the same error.
                                if (parameterDict[parameter.id].error.hasError)
                                {
                                    addLogLine("CHART::writeParametersToDevice() error. Parameter will be written twice and the first one had an error. ParameterID:" + parameter.id, 0);
                                    setCommandParametersError(parameterDict, command, parameterDict[parameter.id].error, CPerformanceCounter.getAbsoluteMS());
                                    bError = true;
                                    break;
                                }
                                parameter.parameterValue = parameterDict[parameter.id].data;
                            }
                            else
                            {
                                // A needed parameter the planning step did not list for reading
                                // fails the whole original request list with the optimize error.
                                if (!(parameter.isDummyValue && parameter.isConstParameter))
                                {
                                    if (!readParameterDict.ContainsKey(parameter.id))
                                    {
                                        addLogLine("CHART::writeParametersToDevice() optimize error. Required parameter was not readed before. ParameterID:" + parameter.id, 0);
                                        setParametersError(a_ParameterList,
                                            new TParameterErrorInfo { errorEnum = RWParameterErrorEnum.OTHER_ERROR, errorText = m_rm.getString("strOptimizeErrorException") }, CPerformanceCounter.getAbsoluteMS());
                                        bError = true;
                                        break;
                                    }
                                    CReadWriteParameter rwParameter = readParameterDict[parameter.id];
                                    // A zero timestamp or an error means the prior read delivered
                                    // no value, so the command's requests fail instead of writing
                                    // an unknown value.
                                    if (rwParameter.timeStamp == 0 || rwParameter.error.hasError)
                                    {
                                        addLogLine("CHART::writeParametersToDevice() Required parameter was not readed successfully before. ParameterID:" + rwParameter.id, 0);
                                        setCommandParametersError(parameterDict, command,
                                            new TParameterErrorInfo { errorEnum = RWParameterErrorEnum.OTHER_ERROR, errorText = m_rm.getString("strReadBeforeWriteError") }, CPerformanceCounter.getAbsoluteMS());
                                        bError = true;
                                        break;
                                    }
                                    parameter.parameterValue = rwParameter.data;
                                }
                            }
                        }
                        if (bError)
                        {
                            continue;
                        }
                        // Same pre-write step as the read path, run after the fill step; a failed
                        // pre-write skips the command without sending anything.
                        if (bWriteException)
                        {
                            IEnumerator<KeyValuePair<String, CReadWriteParameter>> enumerator = parameterDict.GetEnumerator();
                            enumerator.MoveNext();
                            CReadWriteParameter readRWParameter = enumerator.Current.Value;
                            if (!doPreWriteCommands(readRWParameter, getWriteParametersList(readRWParameter.id)))
                            {
                                addLogLine("CHART::readParametersFromDevice() doPreWriteCommands() failed for command :" + command.id, 0);
                                continue;
                            }
                        }
                        if (command.writeCommand != null)
                        {
                            // Virtual write: the fill step already stored the values in the struct
                            // parameters, so the requests are only marked written.
                            if (command.writeCommand.isVirtualCommand)
                            {
                                addLogLine("CHART::writeParametersToDevice() virtual Command :" + command.id, 1);
                                setParametersWritten(parameterDict, command, CPerformanceCounter.getAbsoluteMS());
                                if (!onProgress(a_progessDelegate))
                                {
                                    return;
                                }
                                continue;
                            }
                            if (!m_bOpen)
                            {
                                setCommandParametersError(parameterDict, command, TParameterErrorInfo.NOT_CONNECTED,
                                    CPerformanceCounter.getAbsoluteMS());
                                if (!onProgress(a_progessDelegate))
                                {
                                    return;
                                }
                                continue;
                            }

                            // Same worst-case duration guard as the read path, using writeTimeout.
                            if (command.writeTimeout * maxErrorRetries > MAX_COMMAND_DURATION)
                            {
                                setCommandParametersError(parameterDict, command,
                                    new TParameterErrorInfo()
                                    {
                                        errorEnum = RWParameterErrorEnum.OTHER_ERROR,
                                        errorText = "Max. Command Duration (writeTimeout*maxErrorRetries) >" + MAX_COMMAND_DURATION.ToString() + "ms"
                                    }
                                        , CPerformanceCounter.getAbsoluteMS());
                                if (!onProgress(a_progessDelegate))
                                {
                                    return;
                                }
                                continue;
                            }



                            // Encodes all struct parameters once; each retry reuses these bytes.
                            Byte[] writeBytes = command.Struct.getByteArrayFromParameterValues();



                            Int32 iWriteErrors = 0;
                            Int32 iBusyRetries = 0;
                            bool bRetry = false;
                            bool bRetryOnError = false;
                            Byte[] responseBytes = null;
                            Int64 nTimeStamp;
                            do
                            {
                                bool bWriteError = false;
                                bool bBusyError = false;
                                bRetryOnError = false;

                                // The frame is rebuilt on every attempt from the same encoded
                                // bytes.
                                Byte[] embededRequest;
                                if (useShortAddressing)
                                {
                                    embededRequest = command.writeCommand.getHARTCommand(preambles, pollingAddress, writeBytes);
                                }
                                else
                                {
                                    embededRequest = command.writeCommand.getHARTCommand(preambles, expandedDeviceType, deviceID, writeBytes);
                                }


                                if (!executeCommand(embededRequest, out responseBytes, command.writeTimeout, command))
                                {
                                    bWriteError = true;
                                    bRetryOnError = true;
                                }
                                nTimeStamp = CPerformanceCounter.getAbsoluteMS();
                                // This only runs when executeCommand returned a response.
                                if (!bRetryOnError && !CHartCommandBase.checkChecksum(responseBytes))
                                {
                                    bWriteError = true;
                                    bRetryOnError = true;
                                }


                                // Busy before error, as in the read path, and neither is checked
                                // after a transport or checksum failure.
                                if (!bRetryOnError && isBusyResponse(responseBytes))
                                {
                                    bBusyError = true;
                                }
                                else if (!bRetryOnError && isErrorResponse(responseBytes))
                                {
                                    break;
                                }

                                bRetry = false;
                                if (bBusyError)
                                {
                                    ++iBusyRetries;
                                    if (iBusyRetries <= m_nMaxBusyRetries)
                                    {
                                        bRetry = true;
                                        if (!onProgress(a_progessDelegate, false))
                                        {
                                            return;
                                        }
                                        Thread.Sleep(m_nBusyWait);
                                    }
                                }
                                else if (bWriteError)
                                {
                                    ++iWriteErrors;
                                    if (iWriteErrors <= m_nMaxErrorRetries)
                                    {
                                        try 
                                        {
                                            reopenConnection();
                                            if (!onProgress(a_progessDelegate))
                                            {
                                                return;
                                            }
                                            bRetry = true;
                                        }
                                        catch
                                        {
                                        }
                                    }
                                }
                            } while (bRetry);

                            // A transport or checksum failure still flagged after the loop gives
                            // TIMEOUT for the command's requests.
                            if (bRetryOnError)
                            {
                                //Write Error for This Command
                                setCommandParametersError(parameterDict, command,
                                    TParameterErrorInfo.TIMEOUT, nTimeStamp);
                            }
                            else
                            {
                                if (isErrorResponse(responseBytes)) // Error Response
                                {
                                    processErrorResponse(parameterDict, command, responseBytes, nTimeStamp);
                                }
                                else
                                {
                                    //Successful Write of This Command
                                    setParametersWritten(parameterDict, command, nTimeStamp);
                                }

                            }
                            if (!onProgress(a_progessDelegate))
                            {
                                return;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception for this command, e.g. an invalid delimiter thrown by
                        // executeCommand, marks its requests with the exception message; the next
                        // command still runs.
                        foreach (CParameter<CHartReadCommand, CHartWriteCommand> parameter in command.Struct.parameters)
                        {
                            if (parameterDict.ContainsKey(parameter.id))
                            {
                                setParameterError(parameterDict[parameter.id], new TParameterErrorInfo() { errorEnum = RWParameterErrorEnum.OTHER_ERROR, errorText = ex.Message }, CPerformanceCounter.getAbsoluteMS());
                            }
                        }
                    }
                }
                bWriteException = true;
            }
        }

        /// <summary>
        /// Performs one request/reply exchange and returns the reply in a_Response starting at the
        /// delimiter. False means no usable reply: clear, send or receive failed, or the timeout
        /// passed. An invalid delimiter or a request under 6 bytes throws. With remote IO the
        /// request goes out wrapped in command 77 and, if the wrapper reply parses, a_Response
        /// becomes the embedded reply with a freshly computed checksum.
        /// </summary>
        private bool executeCommand(Byte[] a_Reqeust, out Byte[] a_Response, int a_nTimeout, 
            CCommunicationCommand<CHartReadCommand, CHartWriteCommand> a_commandForMonitoring)
        {


            a_Response = null;
            // Command 77's request placeholders are filled through the shared parameter
            // dictionary, so the card, channel and preamble count in force at this moment are
            // used.
            if (useRemoteIO)
            {
                Byte[] eBytes = a_Reqeust;
                m_database.parameterDict[COMMAND77_IO_CARD_ID].parameterValue = remoteIOIOCard.ToString();
                m_database.parameterDict[COMMAND77_IO_CHANNEL_ID].parameterValue = remoteIOChannel.ToString();
                m_database.parameterDict[COMMAND77_TRANSMIT_PREAMBLE_COUNT_ID].parameterValue = preambles.ToString();
                // Strips the preambles at the front and the checksum at the end; e.g. a 14-byte
                // request with 5 preambles embeds 8 bytes. More than 252 embedded bytes throws
                // NotSupportedException.
                int iLen = eBytes.Length - preambles - 1;
                if (iLen > 252)
                {
                    throw new NotSupportedException("Request for Command77 too long.");
                }
                
                m_database.parameterDict[COMMAND77_EMBEDDED_COMMAND_REQUEST_ID].parameterValue =
                    getStringForBytes(eBytes.Skip(preambles).Take(iLen));
                // The wrapper goes to the remote IO device with its own preamble count and long
                // address, whatever useShortAddressing says.
                a_Reqeust = m_database.commandsDict["$$Command_77"].readCommand.getHARTCommand(remoteIOPreambles, remoteIOExpandedDeviceType, remoteIODeviceID);

            }

            // The connection's timeoutDelay is added to the command timeout; the sum is set on the
            // port and also used for the wall-clock check while waiting for the delimiter.
            a_nTimeout += m_hardwareHART.timeoutDelay;
            lock (this)
            {
                // A request shorter than 6 bytes is rejected with an exception before anything is
                // sent.
                if (a_Reqeust.Length < 6) { throw new Exception("Die Kommandolänge war <6, was bei HART nicht zulässig ist."); }
                m_hardwareHART.setTimeout(a_nTimeout);
                // Each failure path restarts m_commandDistPC before returning false.
                if (!m_hardwareHART.clearCommunication()) { m_commandDistPC.start(); return false; }

                Int64 nRequestStart = CPerformanceCounter.getAbsoluteUS();
                if (!m_hardwareHART.sendData(a_Reqeust)) { m_commandDistPC.start(); return false; }
                Int64 nRequestEnd = CPerformanceCounter.getAbsoluteUS();
                // Time the request needs on the wire in µs, 10 bit times per byte: e.g. 14 bytes
                // at 1200 baud is 14 × 10 × 1,000,000 / 1200 ≈ 116,667 µs. If sendData returned
                // sooner, the rest is slept off so the recorded end time covers the whole
                // transmission.
                double dblR = a_Reqeust.Length*10d * 1000000 / m_hardwareHART.getEffectiveBaud();
                if (nRequestEnd - nRequestStart < dblR)
                {
                    m_sleep.sleepUs((long)dblR - nRequestEnd + nRequestStart);
                    nRequestEnd = nRequestStart + (long)dblR;
                }

                if (m_hartMonitor != null)
                {
                    m_hartMonitor.onSendData(a_Reqeust, nRequestStart, nRequestEnd, a_commandForMonitoring);
                }

                DateTime fromTime = System.DateTime.Now;
                Int64 nFirstReceived = 0;

                Int32 iPreambleCount = 0;
                byte[] oneByte = new byte[1];
                byte delimiter;
                bool longMsg = false;
                // Reads byte by byte until a delimiter: 0xFF counts as a preamble, and any other
                // byte seen after fewer than three preambles is discarded with the count reset, so
                // a delimiter is accepted only after at least three 0xFF bytes in a row. The
                // elapsed-time check runs after each byte.
                do
                {
                    if (!m_hardwareHART.receiveData(oneByte, 1)) { m_commandDistPC.start(); return false; }
                    if ((System.DateTime.Now-fromTime).TotalMilliseconds > a_nTimeout) { m_commandDistPC.start(); return false; }

                    if (oneByte[0] == 0xff) { ++iPreambleCount; continue; }
                    if (iPreambleCount <= 2) { iPreambleCount = 0; continue; }
                    delimiter = oneByte[0];
                    longMsg = (delimiter & 0x80) == 0x80;
                    // The delimiter must have bits 0x78 clear and its low three bits equal to 6;
                    // otherwise the byte goes to the monitor as noise and an exception ends the
                    // exchange, releasing the lock.
                    if ((delimiter & 0x78) != 0) { onNoiseData(oneByte); throw new Exception("Ungültiger Delimiter"); }
                    if ((delimiter & 0x07) != 0x06) { onNoiseData(oneByte); throw new Exception("Delimiter nicht Slave->Master ?!?"); }
                    break;
                } while (true);

                nFirstReceived = CPerformanceCounter.getAbsoluteUS();
                // Backdates the receive start by the preambles plus the delimiter, one byte time
                // each, 10,000,000 / baud µs or about 8,333 µs at 1200 baud, since they arrived
                // before this timestamp.
                nFirstReceived -= (long)((iPreambleCount + 1)*(10000000d / m_hardwareHART.getEffectiveBaud()));
                // Rebuilds the preambles seen, for the monitor only; they are not part of
                // a_Response.
                Byte[] eBytes = Enumerable.Range(0, iPreambleCount).Select(n => (Byte)0xff).ToArray();

                // Long frame: five bytes after the delimiter, one more byte and the byte count,
                // then count data bytes plus the checksum. a_Response holds 9 + count bytes, e.g.
                // 13 for a count of 4.
                if (longMsg)
                {
                    byte[] slaveAndCommandBytes = new byte[5];
                    // On any partial read, every byte received so far goes to the monitor as noise
                    // before returning false.
                    if (!m_hardwareHART.receiveData(slaveAndCommandBytes, 5)) { onNoiseData(eBytes); onNoiseData(new byte[] { delimiter }); m_commandDistPC.start(); return false; }

                    if (!m_hardwareHART.receiveData(oneByte, 1)) { onNoiseData(eBytes); onNoiseData(new byte[] { delimiter }); onNoiseData(slaveAndCommandBytes); m_commandDistPC.start(); return false; }
                    byte statusByte = oneByte[0];
                    if (!m_hardwareHART.receiveData(oneByte, 1)) { onNoiseData(eBytes); onNoiseData(new byte[] { delimiter }); onNoiseData(slaveAndCommandBytes); onNoiseData(new byte[] { statusByte }); m_commandDistPC.start(); return false; }
                    byte ByteCount = oneByte[0];
                    byte[] remainingResp = new byte[ByteCount + 1];

                    if (!m_hardwareHART.receiveData(remainingResp, ByteCount + 1u)) { onNoiseData(eBytes); onNoiseData(new byte[] { delimiter }); onNoiseData(slaveAndCommandBytes); onNoiseData(new byte[] { statusByte }); onNoiseData(new byte[] { ByteCount }); m_commandDistPC.start(); return false; }

                    a_Response = new byte[9 + ByteCount];
                    a_Response[0] = delimiter;
                    a_Response[1] = slaveAndCommandBytes[0];
                    a_Response[2] = slaveAndCommandBytes[1];
                    a_Response[3] = slaveAndCommandBytes[2];
                    a_Response[4] = slaveAndCommandBytes[3];
                    a_Response[5] = slaveAndCommandBytes[4];
                    a_Response[6] = statusByte;
                    a_Response[7] = ByteCount;
                    remainingResp.CopyTo(a_Response, 8);
                }
                else
                {

                    // Short frame: one address byte, the command byte and the byte count, then
                    // count data bytes and the checksum, 5 + count bytes in all.
                    if (!m_hardwareHART.receiveData(oneByte, 1)) { onNoiseData(eBytes); onNoiseData(new byte[] { delimiter }); m_commandDistPC.start(); return false; }
                    byte slaveByte = oneByte[0];
                    if (!m_hardwareHART.receiveData(oneByte, 1)) { onNoiseData(eBytes); onNoiseData(new byte[] { delimiter }); onNoiseData(new byte[] { slaveByte }); m_commandDistPC.start(); return false; }
                    byte commandByte = oneByte[0];
                    if (!m_hardwareHART.receiveData(oneByte, 1)) { onNoiseData(eBytes); onNoiseData(new byte[] { delimiter }); onNoiseData(new byte[] { slaveByte }); onNoiseData(new byte[] { commandByte }); m_commandDistPC.start(); return false; }
                    byte ByteCount = oneByte[0];
                    byte[] remainingResp = new byte[ByteCount + 1];

                    if (!m_hardwareHART.receiveData(remainingResp, ByteCount + 1u)) { onNoiseData(eBytes); onNoiseData(new byte[] { delimiter }); onNoiseData(new byte[] { slaveByte }); onNoiseData(new byte[] { commandByte }); onNoiseData(new byte[] { ByteCount }); m_commandDistPC.start(); return false; }

                    a_Response = new byte[5 + ByteCount];
                    a_Response[0] = delimiter;
                    a_Response[1] = slaveByte;
                    a_Response[2] = commandByte;
                    a_Response[3] = ByteCount;
                    remainingResp.CopyTo(a_Response, 4);
                }
                Int64 nSecondReceived = CPerformanceCounter.getAbsoluteUS();
                m_commandDistPC.start();
                // Shortest time the reply could have taken on the wire, 10 bit times per byte; if
                // the measured span is shorter, the start is moved back so the monitor gets a
                // window at least that long.
                Int64 nResponseDur = (Int64)(a_Response.Length * 10000000 / m_hardwareHART.getEffectiveBaud());
                if (nSecondReceived - nFirstReceived < nResponseDur)
                {
                    nFirstReceived = nSecondReceived - nResponseDur;
                }
                if (m_hartMonitor != null)
                {
                    m_hartMonitor.onReceivedData(eBytes.Concat(a_Response).ToArray(), nFirstReceived, nSecondReceived);
                }

            }

            // Set as soon as a complete reply has arrived, before any remote IO checks.
            m_lastAswerReceived = DateTime.Now;
            // Unwraps command 77: a bad checksum returns false so the caller retries it as a read
            // error; an error reply returns true only if it is busy or delayed, so the caller's
            // busy retry applies; a reply the struct cannot parse is returned as it is. Otherwise
            // the embedded response becomes the reply.
            if (useRemoteIO)
            {
                if (!CHartCommandBase.checkChecksum(a_Response))
                {
                    return false;
                }
                if (isErrorResponse(a_Response))
                {
                    return isBusyResponse(a_Response);
                }

                int iDataStartOffset = getDataStartOffset(a_Response);
                if (!m_database.commandsDict["$$Command_77"].Struct.setParameterValuesFromByteArray(a_Response, iDataStartOffset, a_Response.Length - iDataStartOffset - 1 , true))
                {
                    return true;
                }
                // parameterCommunicationValue holds the embedded response as a hex string; a
                // checksum over its bytes is appended so the caller's checkChecksum passes on an
                // intact embedded reply.
                Byte[] ioCardResponse = getBytesFromString(m_database.parameterDict[COMMAND77_EMBEDDED_COMMAND_RESPONSE_ID].parameterCommunicationValue);
                a_Response = new byte[ioCardResponse.Length + 1];
                ioCardResponse.CopyTo(a_Response, 0);
                a_Response[a_Response.Length - 1] = CHartCommandBase.makeCheckSum(a_Response, 0, a_Response.Length - 1);


            }
            return true;

        }

        private void correctUniqueID(byte[] a_embeddedRequest)
        {
            if ((a_embeddedRequest[preambles] & 0x80) == 0x80)
            {
                a_embeddedRequest[preambles + 1] =
                    (byte)((expandedDeviceType >> 8) & 0xFF);
            }
        }



        /// <summary>
        /// Sends command 106 to the remote IO device itself: remote IO is switched off and the long
        /// address swapped to the remote device for one plain write, then both are restored in
        /// finally even when the write throws. Does nothing when remote IO is off.
        /// useShortAddressing is left as it is, so with short addressing on the frame goes to
        /// pollingAddress instead.
        /// </summary>
        public void writeDelayedResponseFlushToRemoteIO()
        {
            if (useRemoteIO)
            {
                useRemoteIO = false;
                UInt16 expandedDeviceTypeBackup = expandedDeviceType;
                Int32 deviceIDBackup = deviceID;
                expandedDeviceType = remoteIOExpandedDeviceType;
                deviceID = remoteIODeviceID;
                try
                {
                    writeParametersToDevice(new CReadWriteParameter[] {
                        new CReadWriteParameter() { id = COMMAND106_FLUSH_DELAYED_RESPONSE_ID }
                    } , null);
                }
                finally
                {
                    useRemoteIO = true;
                    expandedDeviceType = expandedDeviceTypeBackup;
                    deviceID = deviceIDBackup;
                }
                
            }
        }

        /// <summary>
        /// Tags every message with "HART"; in this class priority 0 marks errors and cancels, 1
        /// routine tracing.
        /// </summary>
        public void addLogLine(string a_strMessage, int a_nPriority)
        {
            log.addLogLine("HART", a_strMessage, a_nPriority);
        }
    }
}
