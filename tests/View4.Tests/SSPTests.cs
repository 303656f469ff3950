using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.BasicSerialComm;
using IXRIRIO.CommunicationDatabase;
using IXRIRIO.CommunicationDatabase.SSP;
using IXRIRIO.SSP;
using IXRIRIO.SSPMonitor;
using IXRIRIO.SSPSCM2;
using IXRIRIO.TurboDataSet;
using SerialDevice;
using Xunit;

namespace View4.Tests
{
    /// <summary>
    /// Hands a protocol a line to a device stand-in of this process.
    /// </summary>
    internal class CDeviceLinkProvider : IBasicSerialCommPlatformProvider
    {
        private readonly Func<ISerialProtocol, CSerialConnection> m_create;

        public CDeviceLinkProvider(Func<ISerialProtocol, CSerialConnection> a_create)
        {
            m_create = a_create;
        }

        public CSerialConnection createNewConnectionInstance(ISerialProtocol a_protocol)
        {
            return m_create(a_protocol);
        }

        public IList<CConnectionInfo> getPossibleConnections()
        {
            return new[] { new CConnectionInfo("DEVICE0") };
        }
    }

    internal static class CDeviceTestTools
    {
        internal static void useLanguageFilesOf(Type a_type)
        {
            CBaseLanguageResourceManager.provider = new CWindowsBaseResourceManagerProvider();
            CBaseLanguageResourceManager.addLanguagePath(Path.GetDirectoryName(a_type.Assembly.Location));
        }

        internal static CTurboDataTable table(string a_strName, string[] a_columns, params string[][] a_rows)
        {
            CTurboDataTable t = new CTurboDataTable(a_strName);
            foreach (string column in a_columns)
                t.addColumn(column);
            foreach (string[] row in a_rows)
                t.addRow(row);
            return t;
        }

        /// <summary>
        /// A device file with one word parameter read and written by the given command bytes, and
        /// one that the device does not know.
        /// </summary>
        internal static string writeDatabase(string a_strCommand, string a_strUnknownCommand)
        {
            CTurboDataSet ds = new CTurboDataSet("DEVICE");
            ds.addTable(table("PARAM_TYPE", new[] { "ID", "Type", "Conversion" },
                new[] { "SETPOINT", "MOTOROLA WORD", "" }, new[] { "UNKNOWN", "MOTOROLA WORD", "" }));
            ds.addTable(table("STRUCT_SETPOINT", new[] { "ID", "Parameter" }, new[] { "0", "SETPOINT" }));
            ds.addTable(table("STRUCT_UNKNOWN", new[] { "ID", "Parameter" }, new[] { "0", "UNKNOWN" }));
            ds.addTable(table("COMMANDS", new[] { "ID", "CommandRead", "CommandWrite", "CmdType", "Details", "ReadTimeout", "WriteTimeout" },
                new[] { "SETPOINT", a_strCommand, a_strCommand, "RW", "STRUCT_SETPOINT", "500", "500" },
                new[] { "UNKNOWN", a_strUnknownCommand, a_strUnknownCommand, "RW", "STRUCT_UNKNOWN", "500", "500" }));
            string strFile = Path.Combine(Path.GetTempPath(), "device_" + Guid.NewGuid().ToString("N") + ".xml");
            ds.saveXml(strFile);
            return strFile;
        }

        internal static void waitFor(params CReadWriteParameter[] a_parameters)
        {
            DateTime end = DateTime.Now.AddSeconds(20);
            while (a_parameters.Any(p => p.timeStamp == 0) && DateTime.Now < end)
                Thread.Sleep(10);
            Assert.All(a_parameters, p => Assert.NotEqual(0, p.timeStamp));
        }

        internal static Form waitForForm(Type a_formType)
        {
            DateTime end = DateTime.Now.AddSeconds(20);
            while (DateTime.Now < end)
            {
                Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType() == a_formType);
                if (form != null && form.IsHandleCreated)
                    return form;
                Thread.Sleep(20);
            }
            throw new TimeoutException(a_formType.Name + " did not open");
        }

        internal static void setLogging(Form a_form, bool a_bOn)
        {
            CheckBox logging = (CheckBox)a_form.Controls.Find("m_ctrlLoggingCheckBox", true)[0];
            a_form.Invoke(new Action(() => logging.Checked = a_bOn));
        }

        internal static ListViewItem[] shownTelegrams(Form a_form)
        {
            ListView list = (ListView)a_form.Controls.Find("m_ctrlCommunicationListView", true)[0];
            return (ListViewItem[])a_form.Invoke(new Func<ListViewItem[]>(() => list.Items.Cast<ListViewItem>().ToArray()));
        }
    }

    [Collection("SerialDevices")]
    public class SSPTests
    {
        private static readonly byte[] SETPOINT_ADDRESS = { 0x00, 0x05, 0x00, 0x01, 0x03, 0x00 };

        [Fact]
        public void frameCarriesAddressLengthAndCrcAndADamagedFrameIsRejected()
        {
            CSSPReadCommand read = new CSSPReadCommand();
            read.parseByteArray("0,5,0,1,3,0", new Dictionary<string, CParameter<CSSPReadCommand, CSSPWriteCommand>>());
            byte[] frame = read.getSSPCommand(0x1234, 4711);

            Assert.Equal(new byte[] { 0x12, 0x34, 0, 0, 0x12, 0x67, 9, 1 }, frame.Take(8).ToArray());
            Assert.Equal(SETPOINT_ADDRESS, frame.Skip(8).Take(6).ToArray());
            Assert.True(CSSPCommand.checkCRC(frame));

            frame[9] ^= 0x01;
            Assert.False(CSSPCommand.checkCRC(frame));
        }

        [Fact]
        public void parameterIsWrittenAndReadThroughTheControllerOverTheDevice()
        {
            CDeviceTestTools.useLanguageFilesOf(typeof(CSSP));
            CSSP.provider = new CDeviceLinkProvider(p => new CSSPDeviceConnection(p));
            CSSPDevice device = new CSSPDevice();
            device.setValue(SETPOINT_ADDRESS, new byte[] { 0x01, 0x2C });
            CSSPDeviceConnection.device = device;
            string strDatabase = CDeviceTestTools.writeDatabase("0,5,0,1,3,0", "0,9,0,1,1,0");
            try
            {
                using (SspScm2Controller scm = new SspScm2Controller())
                {
                    scm.connection = "DEVICE0";
                    scm.setCommunicationParameter("databasefilename", strDatabase);
                    scm.connectToDevice();

                    CReadWriteParameter setpoint = new CReadWriteParameter { id = "SETPOINT" };
                    CReadWriteParameter unknown = new CReadWriteParameter { id = "UNKNOWN" };
                    scm.readParametersFromDeviceAsync("read", new[] { setpoint, unknown }, null);
                    CDeviceTestTools.waitFor(setpoint, unknown);
                    Assert.False(setpoint.error.hasError, setpoint.error.errorText);
                    Assert.Equal("300", setpoint.data);
                    // The device answers an address it does not hold with an error telegram.
                    Assert.True(unknown.error.hasError);
                    Assert.Null(unknown.data);

                    CReadWriteParameter write = new CReadWriteParameter { id = "SETPOINT", data = "512" };
                    scm.writeParametersToDeviceAsync("write", new[] { write }, null);
                    CDeviceTestTools.waitFor(write);
                    Assert.False(write.error.hasError, write.error.errorText);
                    Assert.Equal(new byte[] { 0x02, 0x00 }, device.getValue(SETPOINT_ADDRESS));

                    scm.disconnectFromDevice();
                }
            }
            finally
            {
                File.Delete(strDatabase);
            }
        }

        [Fact]
        public void monitorWindowShowsTheTelegramsOfOneExchange()
        {
            CDeviceTestTools.useLanguageFilesOf(typeof(CSSP));
            CSSP.provider = new CDeviceLinkProvider(p => new CSSPDeviceConnection(p));
            CSSP.sspMonitorProvider = new CWindowsSSPMonitorProvider();
            CSSPDevice device = new CSSPDevice();
            device.setValue(SETPOINT_ADDRESS, new byte[] { 0x01, 0x2C });
            CSSPDeviceConnection.device = device;
            string strDatabase = CDeviceTestTools.writeDatabase("0,5,0,1,3,0", "0,9,0,1,1,0");
            try
            {
                using (SspScm2Controller scm = new SspScm2Controller())
                {
                    scm.startSSPMonitor();
                    Form dlg = CDeviceTestTools.waitForForm(typeof(CSSPMonitorDlg));

                    scm.connection = "DEVICE0";
                    scm.setCommunicationParameter("databasefilename", strDatabase);
                    scm.connectToDevice();
                    CReadWriteParameter first = new CReadWriteParameter { id = "SETPOINT" };
                    scm.readParametersFromDeviceAsync("read", new[] { first }, null);
                    CDeviceTestTools.waitFor(first);

                    CDeviceTestTools.setLogging(dlg, true);
                    CReadWriteParameter setpoint = new CReadWriteParameter { id = "SETPOINT" };
                    scm.readParametersFromDeviceAsync("read", new[] { setpoint }, null);
                    CDeviceTestTools.waitFor(setpoint);
                    CDeviceTestTools.setLogging(dlg, false);

                    ListViewItem[] rows = CDeviceTestTools.shownTelegrams(dlg);
                    Assert.Equal(new[] { 0, 1 }, rows.Select(r => r.ImageIndex).ToArray());
                    // No device type was set, so the request carries 0; the serial number is the one the device gave.
                    Assert.StartsWith("00 00 00 00 12 67 09 01 00 05 00 01 03 00", rows[0].SubItems[5].Text);
                    Assert.StartsWith("SETPOINT", rows[0].SubItems[6].Text);
                    Assert.Contains("01 00 01 2C", rows[1].SubItems[5].Text);
                }
                Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), f => f is CSSPMonitorDlg);
            }
            finally
            {
                CSSP.sspMonitorProvider = null;
                File.Delete(strDatabase);
            }
        }
    }
}
