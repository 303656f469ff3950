/*
 * Scans a HART bus for devices on a background worker and exposes snapshots of what it has found.
 * CBusScan owns one CHART object and hands it to CBusScanThread, which polls short addresses 0 to
 * 63 with Command 0 and reads each device's long tag. For a bridge device it also walks its
 * sub-devices via Command 84. The worker appends devices to a CBusScanResult while holding a lock
 * on that object, and getCurrentResult returns a clone taken under the same lock. The shared
 * CHART's addressing properties are reset before every request, so each read method sets them
 * before calling readParametersFromDevice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.HART
{
    /// <summary>
    /// This class search HART device on the bus
    /// </summary>
    public class CBusScan
    {
        /// <summary>
        /// This propety identify the connection string.
        /// Format: {HART Connection Type};{Serial Port Connection String} 
        /// or {HART Connection Type};{Modem/Multiplexer Connection String};{Multiplexer/Modem Connection String}
        /// ex: "TCP/IP (standard connection);COM1,(9600, n, 8, 1);None"
        /// ex: "Modem + Dedicated Multiplexer (proprietary); ;COM1,(9600, n, 8, 1);COM2,(9600, n, 8, 1);0
        /// </summary>
        public string connection
        {
            get
            {
                // The worker copies this value into each new CBusScanResult when a scan begins, so
                // a change shows in results from the next start() onward.
                return m_hart.connection;
            }

            set
            {
                m_hart.connection = value;
            }
        }


        /// <summary>
        /// This function start the thread which search the HART device on the bus.
        /// </summary>
        public void start()
        {
            // Stopping first ends any earlier scan before a new worker run uses the same CHART
            // object.
            stop();

            // CBusScanThread.startThread clears errorMessage before starting, so the wait below
            // cannot exit on a message left over from a previous run.
            m_busScanThread.startThread();

            //Wait for establishing HART Connection or getting an error
            while (m_busScanThread.isConnected == false && String.IsNullOrEmpty(m_busScanThread.errorMessage))
            {
                // The loop ends once the worker sets isConnected after openConnection succeeds, or
                // sets errorMessage when opening throws; it polls every 50 ms.
                System.Threading.Thread.Sleep(50);
            }

            if (!String.IsNullOrEmpty(m_busScanThread.errorMessage))
            {
                // Only the message text of the worker's exception is rethrown; its original type
                // is not kept.
                throw new Exception(m_busScanThread.errorMessage);
            }
        }

        /// <summary>
        /// This function stops the thread which search the HART device on the bus.
        /// </summary>
        public void stop()
        {
            // The worker loop checks its termination flag only between polling addresses, after
            // any sub-device walk of a bridge, so waiting for termination can take that long.
            m_busScanThread.stopThread();
            m_busScanThread.waitForTerminate();
        }

        /// <summary>
        /// This property identify if the scan thread is running.
        /// </summary>
        public bool isRunning
        {
            get
            {
                return m_busScanThread.isRunning;
            }
        }

        /// <summary>
        /// This CHART object is shared with the worker, which switches it between short and long
        /// addressing for each request.
        /// </summary>
        private CHART m_hart = new CHART();
        private CBusScanThread m_busScanThread;
        public CBusScan()
        {
            m_busScanThread = new CBusScanThread(m_hart);
            // With no error retries, a silent polling address fails after one attempt. The 32 busy
            // retries apply to normal requests; readCmd0Short sets them to 0 while polling and
            // restores them afterwards.
            m_hart.maxErrorRetries = 0;
            m_hart.maxBusyRetries = 32;
        }
        /// <summary>
        /// This function return the currently found device on the bus.
        /// </summary>
        /// <returns></returns>
        public CBusScanResult getCurrentResult()
        {
            // This is a clone, or an empty result before any scan, so the caller's copy does not
            // change while the worker adds devices.
            return m_busScanThread.getCurrentResult();
        }
    }


    /// <summary>
    /// This class contains the device found on the bus.
    /// </summary>
    public class CBusScanResult : ICloneable
    {
        /// <summary>
        /// The worker changes this list only while it holds a lock on this result object.
        /// </summary>
        private List<CDeviceInfo> m_devices = new List<CDeviceInfo>();
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="a_strConnection">Used hart connection</param>
        internal CBusScanResult(string a_strConnection)
        {
            connection = a_strConnection;
        }

        /// <summary>
        /// This function clone the current device list.
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // The clone gets its own copy of the device list, so it stays stable while the worker
            // keeps adding devices.
            CBusScanResult clone = (CBusScanResult)MemberwiseClone();
            clone.m_devices = new List<CDeviceInfo>(m_devices);
            return clone;
        }
        /// <summary>
        /// This property return the current progress in %.
        /// </summary>
        public int progress { get; set; }
        /// <summary>
        /// This property return the used connection string.
        /// </summary>
        public string connection { get; private set; }
        /// <summary>
        /// This property return if the scan is running.
        /// </summary>
        public bool isRunning { get; set; }
        /// <summary>
        /// This properry return the devices found on the bus.
        /// </summary>
        public IEnumerable<CDeviceInfo> devices
        {
            get
            {
                // A new read-only list is built on each call, so later additions do not appear in
                // a list already handed out.
                return new List<CDeviceInfo>(m_devices).AsReadOnly();
            }
        }

        /// <summary>
        /// The worker calls this only inside lock(m_busScanResult).
        /// </summary>
        internal void addDevice(CDeviceInfo a_deviceInfo)
        {
            m_devices.Add(a_deviceInfo);
        }

        /// <summary>
        /// This function exports the found devices as turbodataset.
        /// </summary>
        /// <returns></returns>
        public CTurboDataSet createTurboDataSet()
        {
            CTurboDataSet turboDataset = new CTurboDataSet();

            CTurboDataTable turboDataTable = new CTurboDataTable("_Devices");
            turboDataset.addTable(turboDataTable);

            turboDataTable.addColumn("ID");
            turboDataTable.addColumn("ParentID");
            turboDataTable.addColumn("Address");
            turboDataTable.addColumn("LongTag");
            turboDataTable.addColumn("HARTRev");
            turboDataTable.addColumn("ExpandedDeviceType");
            turboDataTable.addColumn("DeviceRev");
            turboDataTable.addColumn("DeviceID");
            turboDataTable.addColumn("Error");

            foreach (CDeviceInfo deviceInfo in m_devices)
            {
                // ID is the device's position in m_devices, and ParentID is the parent's position,
                // or -1 for a device found by polling. For example, a bridge at position 0 with
                // two sub-devices gives the ParentIDs -1, 0, 0. A parent is always added before
                // its sub-devices, so its ID is lower than theirs. IndexOf compares by reference
                // and scans the list for every lookup.
                turboDataTable.addRow(new string[] {
                    m_devices.IndexOf(deviceInfo).ToString(),
                    deviceInfo.parentDevice == null ? "-1" : m_devices.IndexOf(deviceInfo.parentDevice).ToString(),
                    deviceInfo.address,
                    deviceInfo.longTag,
                    deviceInfo.HARTRev.ToString(),
                    deviceInfo.expandedDeviceType.ToString(),
                    deviceInfo.deviceRev.ToString(),
                    deviceInfo.deviceID.ToString(),
                    deviceInfo.error });
            }

            CTurboDataTable busScanInfoTable = new CTurboDataTable("_Info");
            turboDataset.addTable(busScanInfoTable);

            busScanInfoTable.addColumn("Connection");
            busScanInfoTable.addColumn("Progress");
            busScanInfoTable.addColumn("IsRunning");

            // The _Info table always holds exactly one row describing the scan state of this
            // result.
            busScanInfoTable.addRow(new string[] {
                connection,
                progress.ToString(),
                isRunning.ToString() });

            return turboDataset;
        }
    }

    /// <summary>
    /// This is the worker thread of the HART device scan
    /// </summary>
    internal class CBusScanThread : CMyWorkerThread
    {
        private CHART m_hart;

        /// <summary>
        /// A new result is created on every worker run and also serves as the lock object shared
        /// with getCurrentResult.
        /// </summary>
        private CBusScanResult m_busScanResult;
        /// <summary>
        /// This property return the currently error of the busscan.
        /// </summary>
        public string errorMessage { get; private set; } = "";
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="a_hart">The used hart object</param>
        public CBusScanThread(CHART a_hart)
        {
            m_hart = a_hart;
        }
        /// <summary>
        /// This property indentify wether the scan and connection is running.
        /// </summary>
        public bool isConnected { get; private set; }

        protected override int workerMain()
        {
            try
            {
                // The result is created before openConnection, so it exists when the catch block
                // marks it as not running after a failed open.
                m_busScanResult = new CBusScanResult(m_hart.connection);
                m_busScanResult.isRunning = true;

                m_hart.openConnection();
                // Setting this flag releases the wait loop in CBusScan.start().
                isConnected = true;
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                m_busScanResult.isRunning = false;

                // An open failure ends the run here without entering the scan loop or its finally
                // block.
                return 0;
            }

            try
            {
                int addressIndex = 0;
                // getPollingAddresses yields 64 addresses in the order 0, 63, then 1 to 62.
                foreach (byte pollingAddress in getPollingAddresses())
                {
                    addressIndex += 1;
                    // Bus reads happen outside the lock, so getCurrentResult is not held up while
                    // devices are queried.
                    IEnumerable<CDeviceInfo> deviceInfos = readDeviceInfos(pollingAddress);

                    lock (m_busScanResult)
                    {
                        foreach (CDeviceInfo deviceInfo in deviceInfos)
                        {
                            m_busScanResult.addDevice(deviceInfo);
                        }
                        //Progress is set calc by the search order
                        m_busScanResult.progress = (addressIndex * 100) / 64;
                    }

                    // Termination is checked only after the devices of a whole address have been
                    // recorded.
                    if (m_bTerminate)
                    {
                        return 0;
                    }
                }
            }
            finally
            {
                // This runs on normal completion, on an early return after termination and on an
                // exception, so the flags are cleared and the connection is closed in each case.
                isConnected = false;
                m_busScanResult.isRunning = false;

                m_hart.closeConnection();
            }

            return 0;
        }
        /// <summary>
        /// This function start the thread and set the error property to empty string
        /// </summary>
        public override void startThread()
        {
            errorMessage = "";
            base.startThread();
        }
        /// <summary>
        /// This function return the current found device.
        /// </summary>
        /// <returns></returns>
        internal CBusScanResult getCurrentResult()
        {
            // Before the first run this returns a fresh result with progress 0 and isRunning
            // false.
            if (m_busScanResult == null)
            {
                return new CBusScanResult(m_hart.connection);
            }

            lock (m_busScanResult)
            {
                return (CBusScanResult)m_busScanResult.Clone();
            }
        }

        private IEnumerable<CDeviceInfo> readDeviceInfos(byte a_nPollingAddress)
        {
            CDeviceInfo deviceInfo = null;
            try
            {
                // A null or throwing Command 0 read means no usable device at this address, and an
                // empty sequence is returned so the scan moves on.
                deviceInfo = readCmd0Short(a_nPollingAddress);
                if (deviceInfo == null)
                {
                    return (new CDeviceInfo[] { });
                }
            }
            catch
            {
                return (new CDeviceInfo[] { });
            }

            // A failed tag read only sets deviceInfo.error; the device is still returned.
            readLongTag(deviceInfo);

            if (deviceInfo.isBridgeDevice)
            {
                List<CDeviceInfo> deviceInfos = new List<CDeviceInfo>();
                deviceInfos.Add(deviceInfo);
                // The bridge is placed before its sub-devices, which the ParentID export depends
                // on.
                deviceInfos.AddRange(scanSubDevicesInfos(deviceInfo));
                return deviceInfos;
            }
            else
            {
                return (new CDeviceInfo[] { deviceInfo });
            }
        }

        private IEnumerable<CDeviceInfo> scanSubDevicesInfos(CDeviceInfo a_parentDeviceInfo)
        {
            List<CDeviceInfo> subDevices = new List<CDeviceInfo>();
            // Sub-device indices are tried from 1 upward, and the walk stops at the first index
            // that cannot be read, so a gap ends it. At most 0xFFFE indices are tried.
            for (ushort i = 1; i < 0xFFFF; ++i)
            {
                CDeviceInfo subDevice = readSubDeviceInfos(i, a_parentDeviceInfo);
                if (subDevice == null)
                {
                    break;
                }
                subDevices.Add(subDevice);
            }

            return subDevices;
        }

        private CDeviceInfo readSubDeviceInfos(ushort a_nSubDeviceIndex, CDeviceInfo a_parentDeviceInfo)
        {
            // Command 84 requests go to the bridge itself, so long-frame addressing is set up with
            // the parent's expanded device type and device ID.
            m_hart.useShortAddressing = false;
            m_hart.useRemoteIO = false;
            //Do the Read op with Normal Addressing
            m_hart.expandedDeviceType = a_parentDeviceInfo.expandedDeviceType;

            m_hart.deviceID = a_parentDeviceInfo.deviceID;

            var cmd84SubDeviceIndex = new CReadWriteParameter();
            cmd84SubDeviceIndex.id = "$$COMMAND84_SUB_DEVICE_INDEX";
            cmd84SubDeviceIndex.data = a_nSubDeviceIndex.ToString();

            // The sub-device index is written before the Command 84 fields are read.
            m_hart.writeParametersToDevice(new CReadWriteParameter[] { cmd84SubDeviceIndex }, null);

            var cmd84DeviceID = new CReadWriteParameter();
            cmd84DeviceID.id = "$$COMMAND84_DEVICE_ID";

            var cmd84ExpandedDeviceType = new CReadWriteParameter();
            cmd84ExpandedDeviceType.id = "$$COMMAND84_EXPANDED_DEVICE_TYPE";

            var cmd84IOCard = new CReadWriteParameter();
            cmd84IOCard.id = "$$COMMAND84_IO_CARD";

            var cmd84Channel = new CReadWriteParameter();
            cmd84Channel.id = "$$COMMAND84_CHANNEL";

            var cmd84UniversalCommandRev = new CReadWriteParameter();
            cmd84UniversalCommandRev.id = "$$COMMAND84_UNIVERSAL_COMMAND_REV";

            var cmd84LongTag = new CReadWriteParameter();
            cmd84LongTag.id = "$$COMMAND84_LONG_TAG";

            var parameters = new CReadWriteParameter[]
            {
                cmd84DeviceID,
                cmd84ExpandedDeviceType,
                cmd84IOCard,
                cmd84Channel,
                cmd84UniversalCommandRev,
                cmd84LongTag
            };

            m_hart.readParametersFromDevice(parameters, false, null);

            // All six fields must read without error; any error returns null, which ends the walk
            // in scanSubDevicesInfos.
            if (parameters.All(p => !p.error.hasError))
            {
                var deviceInfo = new CDeviceInfo();
                deviceInfo.parentDevice = a_parentDeviceInfo;
                deviceInfo.ioCard = byte.Parse(cmd84IOCard.data);
                deviceInfo.channel = byte.Parse(cmd84Channel.data);
                deviceInfo.expandedDeviceType = UInt16.Parse(cmd84ExpandedDeviceType.data);
                // The device ID is parsed as hex, while the other numeric fields are parsed as
                // decimal.
                deviceInfo.deviceID = Int32.Parse(cmd84DeviceID.data, System.Globalization.NumberStyles.HexNumber);
                deviceInfo.HARTRev = byte.Parse(cmd84UniversalCommandRev.data);
                deviceInfo.longTag = cmd84LongTag.data.TrimEnd();

                // The sub-device is then queried directly with Command 0 to confirm its identity
                // and to fill deviceRev and the bridge flag.
                readCmd0SubDevice(deviceInfo);

                return deviceInfo;
            }
            return null;
        }

        private void readCmd0SubDevice(CDeviceInfo a_subDeviceInfo)
        {
            try
            {
                // The address has the form parentUnique[ioCard/channel]\subUnique, built by
                // CDeviceInfo.address.
                m_hart.setAddressString(a_subDeviceInfo.address);
                var cmd0ExpandedDeviceType = new CReadWriteParameter();
                cmd0ExpandedDeviceType.id = "$$COMMAND0_EXPANDED_DEVICE_TYPE";

                var cmd0HartRev = new CReadWriteParameter();
                cmd0HartRev.id = "$$COMMAND0_HART_REV";

                var cmd0DeviceRev = new CReadWriteParameter();
                cmd0DeviceRev.id = "$$COMMAND0_DEVICE_REV";

                var cmd0Flags = new CReadWriteParameter();
                cmd0Flags.id = "$$COMMAND0_FLAGS";

                var cmd0DeviceID = new CReadWriteParameter();
                cmd0DeviceID.id = "$$COMMAND0_DEVICE_ID";

                CReadWriteParameter[] parameters = new CReadWriteParameter[]
                {
                cmd0ExpandedDeviceType,
                cmd0HartRev,
                cmd0DeviceRev,
                cmd0Flags,
                cmd0DeviceID
                };

                m_hart.readParametersFromDevice(parameters, false, null);
                if (parameters.All(p => !p.error.hasError))
                {
                    // On a mismatch the error is recorded, and deviceRev and isBridgeDevice keep
                    // their defaults; the sub-device is still kept in the list.
                    if (UInt16.Parse(cmd0ExpandedDeviceType.data) != a_subDeviceInfo.expandedDeviceType)
                    {
                        a_subDeviceInfo.error = "Expanded device type missmatch Cmd84 and Cmd0";
                        return;
                    }
                    if (Int32.Parse(cmd0DeviceID.data, System.Globalization.NumberStyles.HexNumber) != a_subDeviceInfo.deviceID)
                    {
                        a_subDeviceInfo.error = "Device ID missmatch Cmd84 and Cmd0";
                        return;
                    }
                    a_subDeviceInfo.deviceRev = byte.Parse(cmd0DeviceRev.data);
                    // The bit with value 4 in the flags byte marks a bridge, for example 0x05 & 4
                    // = 4. A sub-device flagged this way is not walked further.
                    a_subDeviceInfo.isBridgeDevice = (byte.Parse(cmd0Flags.data) & 4) == 4;
                }
                else
                {
                    // Only the first failing parameter's error text is kept.
                    a_subDeviceInfo.error = parameters.First(f => f.error.hasError).getErrorText();
                }

            }
            catch (Exception ex)
            {
                // Exceptions here, including parse failures, become the device's error text
                // instead of stopping the scan.
                a_subDeviceInfo.error = ex.Message;
            }
        }

        private void readLongTag(CDeviceInfo a_deviceInfo)
        {
            try
            {
                m_hart.useShortAddressing = false;
                m_hart.useRemoteIO = false;
                m_hart.expandedDeviceType = a_deviceInfo.expandedDeviceType;
                m_hart.deviceID = a_deviceInfo.deviceID;

                var message = new CReadWriteParameter();
                // HART revision 7 devices are read with Command 20; all other revisions use
                // Command 12, and its message is stored as longTag.
                if (a_deviceInfo.HARTRev == 7)
                {
                    message.id = "$$COMMAND20_LONG_TAG_ID";
                }
                else
                {
                    message.id = "$$COMMAND12_MESSAGE_ID";
                }
                m_hart.readParametersFromDevice(new CReadWriteParameter[] { message }, false, null);
                if (!message.error.hasError)
                {
                    a_deviceInfo.longTag = message.data.TrimEnd();
                }
                else
                {
                    a_deviceInfo.error = message.getErrorText();
                }
            }
            catch (Exception ex)
            {
                a_deviceInfo.error = ex.Message;
            }
        }

        private CDeviceInfo readCmd0Short(byte a_nPollingAddress)
        {
            m_hart.useShortAddressing = true;
            m_hart.useRemoteIO = false;
            // Short-frame polling sends Command 0 to the polling address rather than to a unique
            // ID.
            m_hart.pollingAddress = a_nPollingAddress;

            int nMaxBusyRetries = m_hart.maxBusyRetries;
            try
            {
                // Busy retries are switched off only for this poll and restored in the finally
                // block, even when a parse throws.
                m_hart.maxBusyRetries = 0;
                var cmd0ExpandedDeviceType = new CReadWriteParameter();
                cmd0ExpandedDeviceType.id = "$$COMMAND0_EXPANDED_DEVICE_TYPE";

                var cmd0HartRev = new CReadWriteParameter();
                cmd0HartRev.id = "$$COMMAND0_HART_REV";

                var cmd0DeviceRev = new CReadWriteParameter();
                cmd0DeviceRev.id = "$$COMMAND0_DEVICE_REV";

                var cmd0Flags = new CReadWriteParameter();
                cmd0Flags.id = "$$COMMAND0_FLAGS";

                var cmd0DeviceID = new CReadWriteParameter();
                cmd0DeviceID.id = "$$COMMAND0_DEVICE_ID";

                var parameters = new CReadWriteParameter[]
               {
                cmd0ExpandedDeviceType,
                cmd0HartRev,
                cmd0DeviceRev,
                cmd0Flags,
                cmd0DeviceID
               };

                m_hart.readParametersFromDevice(parameters, false, null);
                if (parameters.All(p => !p.error.hasError))
                {
                    return new CDeviceInfo()
                    {
                        expandedDeviceType = UInt16.Parse(cmd0ExpandedDeviceType.data),
                        HARTRev = byte.Parse(cmd0HartRev.data),
                        deviceRev = byte.Parse(cmd0DeviceRev.data),
                        deviceID = Int32.Parse(cmd0DeviceID.data, System.Globalization.NumberStyles.HexNumber),
                        isBridgeDevice = (byte.Parse(cmd0Flags.data) & 4) == 4
                    };
                }
                else
                {
                    if (parameters.Any(p => p.error.errorEnum == RWParameterErrorEnum.BUSY))
                    {
                        // When a device answers busy, a Command 106 write is sent, and the address
                        // still yields null without being polled again.
                        m_hart.writeParametersToDevice(new CReadWriteParameter[] {new CReadWriteParameter() { id = "$$COMMAND106_FLUSH_DELAYED_RESPONSE_ID"} }, null);
                    }
                }

                // Null means no device was identified at this polling address.
                return null;
            }
            finally
            {
                m_hart.maxBusyRetries = nMaxBusyRetries;
            }
        }

        private IEnumerable<byte> getPollingAddresses()
        {
            // address 0 has to have the first precendency, for masters who think himself to be primary masters who actually are secondary
            yield return 0;

            //address 63 also special
            yield return 63;

            // The loop stops before 63 because that address was already yielded, and the byte
            // counter never reaches the point where it would wrap.
            for (byte i = 1; i < 63; i++)
                yield return i;
        }
    }
}
