/*
 * Adapts a CZalneLix device link to the ISCM interface, and each instance owns a single CZalneLix
 * object that all calls share. Connecting and disconnecting open and close that object and keep a
 * connected flag in step with it. The async read and write calls queue a worker on the thread pool
 * and return at once. Each worker sends a start progress event, which the caller can cancel, and
 * then hands the parameter list to CZalneLix. getPossibleConnections lists the FTDI devices whose
 * description matches and names them USB0, USB1 and so on, in the order they are found.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using Microsoft.Win32;
using IXRIRIO.GenericSCM2;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.ZalneLix;
using static IXRIRIO.ZalneLix.CFT232RPInvoke;
using System.Linq;

namespace IXRIRIO.IxriVel
{
    public class CIxriVel : ISCM, IDisposable
    {
        /// <summary>
        /// Becomes true only after openConnection returns, so if opening throws the flag stays
        /// false and disconnectFromDevice will not try to close.
        /// </summary>
        private bool m_bConnected = false;
        private ILogging m_log = null;

        /// <summary>
        /// Created with the object and shared by connect, disconnect and both async workers, so
        /// reads and writes all go through this one link.
        /// </summary>
        private CZalneLix m_ZalneLix = new CZalneLix();

        public CIxriVel()
        {
            System.Diagnostics.Trace.WriteLine("CIxriVel::CIxriVel()");
        }

        internal CZalneLix ZalneLix
        {
            get { return m_ZalneLix; }
        }

        public String moduleName
        {
            get { return "IxriVel"; }
        }

        public void connectToDevice()
        {
            System.Diagnostics.Trace.WriteLine("IxriVel::connectToDevice()");
            m_ZalneLix.openConnection();
            // Set after openConnection so a failed open never leaves the object marked as
            // connected.
            this.m_bConnected = true;
        }

        public void disconnectFromDevice()
        {
            System.Diagnostics.Trace.WriteLine("IxriVel::disconnectFromDevice()");
            // The guard means a second disconnect, or one without a connect before it, does
            // nothing.
            if (this.m_bConnected)
            {
                m_ZalneLix.closeConnection();
                this.m_bConnected = false;
            }
        }

        public String connection
        {
            get { return "ZalneLix"; }
            set {}
        }

        public String language
        {
            get { return "eng"; }
            set {}
        }

        public ILogging log
        {
            get { return m_log; }
            set { m_log = value; }
        }

        public void readParametersFromDeviceAsync(string a_strActionName, IList<CReadWriteParameter> a_ParameterList, ProgressDelegate a_progressDelegate)
        {
            // The arguments are packed in the order name, list, delegate, and readAsync reads them
            // back by those indexes, so both sides must change together.
            ThreadPool.QueueUserWorkItem(readAsync, new object[] { a_strActionName, a_ParameterList, a_progressDelegate });
        }

        public void writeParametersToDeviceAsync(string a_strActionName, IList<CReadWriteParameter> a_ParameterList, ProgressDelegate a_progressDelegate)
        {
            ThreadPool.QueueUserWorkItem(writeAsync, new object[] { a_strActionName, a_ParameterList, a_progressDelegate });
        }

        public void readParametersCyclic(IList<CReadWriteParameter> a_ParameterList)
        {
        }

        public bool isDeviceConnected()
        {
            // Reports only the flag kept by connect and disconnect; the device itself is not
            // queried.
            if (this.m_bConnected == false)
            {
                return false;
            }
            return true;
        }

        public IList<CConnectionInfo> getPossibleConnections()
        {
            System.Diagnostics.Trace.WriteLine("CIxriVel::getPossibleConnections()");
            List<String> nameList = new List<string>();

            RegistryKey key = Registry.LocalMachine.OpenSubKey(@"HARDWARE\DEVICEMAP\SERIALCOMM");

            // add generic USB connections
            for (int i = 0; i < 256; i++)
            {
                // These 256 generic names are returned only if an exception escapes before the
                // list is cleared further down.
                nameList.Add("USB" + i.ToString());
            }

            try
            {
                List<String> ftdiPortName = new List<string>();

                // add FTDI devices so they using our preferred naming
                try
                {
                    uint numDevs = 0;
                    // Counts matching devices only, so the names stay gap-free: if devices 0, 1
                    // and 2 are found and only 0 and 2 match, they become USB0 and USB1.
                    int usbIndex = 0;
                    // create the device information list
                    FT_STATUS status = FT_CreateDeviceInfoList(out numDevs);
                    if (status == FT_STATUS.FT_OK)
                    {
                        for (uint i = 0; i < numDevs; i++)
                        {
                            StringBuilder descriptionBuilder = new StringBuilder(128);
                            uint flags = 0;
                            uint type = 0;
                            uint id = 0;
                            uint locId = 0;
                            IntPtr ftHandle = IntPtr.Zero;
                            StringBuilder serialNumberBuilder = new StringBuilder(128);

                            // get information for particular device
                            status = FT_GetDeviceInfoDetail(i, out flags, out type, out id, out locId, serialNumberBuilder, descriptionBuilder, out ftHandle);

                            if (status == FT_STATUS.FT_OK)
                            {
                                // ToUpper makes the match ignore case, but the whole description
                                // must still be equal.
                                if (descriptionBuilder.ToString().ToUpper() == "IXRIRIO GSM USB DEVICE")
                                {
                                    ftdiPortName.Add("USB" + usbIndex);
                                    usbIndex++;
                                }
                            }
                        }
                    }
                }
                catch (Exception exc)
                {
                    // Enumeration errors are logged and not rethrown, so the names matched before
                    // the failure, possibly none, are still returned.
                    addLogLine("getPossibleConnection Exception with FTDI Devices: " + exc.ToString(), 0);
                }

                // Replaces the generic names, so on a normal run only the matching FTDI devices
                // are offered.
                nameList.Clear();
                foreach (String item in ftdiPortName)
                {
                    nameList.Add(item);
                }

            }
            catch (Exception exc)
            {
                addLogLine("getPossibleConnection Exception: " + exc.ToString(), 0);
            }

            // Each name becomes a CConnectionInfo with null as its second argument.
            return nameList.Select(s => new CConnectionInfo(s, null)).ToList();
        }


        internal void addLogLine(String a_strMessage, int a_nPriority)
        {

        }

        public void setCommunicationParameter(String a_strParameterName, String a_strParameterValue)
        {
            System.Diagnostics.Trace.WriteLine("CIxriVel::setCommunicationParameter()");
        }

        public String getCommunicationParameter(String a_strParameterName)
        {
            System.Diagnostics.Trace.WriteLine("CIxriVel::getCommunicationParameter()");
            return "";
        }

        public IList<String> getCommunicationParameterNames()
        {
            // No communication parameters are exposed, so callers get an empty list.
            return new String[0];
        }

        public bool isCommunicationParameterSetCompatible(SortedList<string, string> a_ParameterSet)
        {
            System.Diagnostics.Trace.WriteLine("CIxriVel::isCommunicationParameterSetCompatible()");

            // Returns false for every parameter set, including an empty one.
            return false;
        }

        private void writeItem(string a_strItem, string a_strData)
        {
            // Only "IPCONFIG" is accepted, and it changes nothing; any other item name throws.
            switch (a_strItem)
            {
                case "IPCONFIG":
                    break;

                default:
                    throw new Exception("Unknown item");
            }
        }

        private void readItem(string a_strItem, out string a_pData)
        {
            // The out value is assigned first because the default branch throws before any other
            // assignment.
            a_pData = "";

            switch (a_strItem)
            {
                case "IPCONFIG":
                    a_pData = "123.45.67.89";
                    break;

                default:
                    throw new Exception("Unknown item.");
            }

        }

        /// <summary>
        /// Runs on a thread-pool thread, so the progress delegate is also called on that thread and
        /// not on the caller's.
        /// </summary>
        private void readAsync(object a_state)
        {
            object[] args = (object[])a_state;
            string actionName = (String)args[0];
            IList<CReadWriteParameter> parameterList = (IList<CReadWriteParameter>)args[1];
            ProgressDelegate progressDelegate = (ProgressDelegate)args[2];

            // send a message to start
            if (progressDelegate != null)
            {
                CProgressEventArgs e = new CProgressEventArgs();
                e.actionName = actionName;
                progressDelegate(this, e);

                // A handler that sets cancel on the start event stops the worker before any device
                // read.
                if (e.cancel)
                {
                    // We're done.
                    return;
                }
            }

            // do the dirty work in CZalneLix
            ZalneLix.readParametersFromDevice(parameterList, false, progressDelegate);

            return;
        }

        private void writeAsync(object a_state)
        {
            object[] args = (object[])a_state;
            string actionName = (String)args[0];
            IList<CReadWriteParameter> parameterList = (IList<CReadWriteParameter>)args[1];
            ProgressDelegate progressDelegate = (ProgressDelegate)args[2];

            // send a message to start
            if (progressDelegate != null)
            {
                CProgressEventArgs e = new CProgressEventArgs();
                e.actionName = actionName;
                progressDelegate(this, e);

                // As in readAsync, cancelling the start event skips the whole write.
                if (e.cancel)
                {
                    // We're done.
                    return;
                }
            }

            // CZalneLix decides from the list which path to take: the plain write when this
            // returns true, otherwise the optimized write.
            if (ZalneLix.isCommandToUpdate(parameterList))
            {
                // do the dirty work in CZalneLix
                ZalneLix.writeParametersToDevice(parameterList, progressDelegate);
            }
            else
            {
                ZalneLix.writeParametersToDeviceWithOptimization(parameterList, progressDelegate);
            }

            return;
        }

        /// <summary>
        /// Leaves the CZalneLix connection and the connected flag unchanged, so the connection is
        /// closed only through disconnectFromDevice.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
