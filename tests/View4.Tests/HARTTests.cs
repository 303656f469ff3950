using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.BasicSerialComm;
using IXRIRIO.HART;
using IXRIRIO.HARTMonitor;
using IXRIRIO.HARTSCM2;
using IXRIRIO.HartCommunicationDatabase;
using IXRIRIO.TurboDataSet;
using SerialDevice;
using Xunit;

namespace View4.Tests
{
    [Collection("SerialDevices")]
    public class HARTTests
    {
        [Fact]
        public void commandFrameCarriesAddressCountAndCheckByteAndADamagedFrameIsRejected()
        {
            CHartReadCommand read = new CHartReadCommand() { commandColumnBytes = new byte[] { 20 } };
            byte[] shortFrame = read.getHARTCommand(5, 3);
            Assert.Equal(new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0x02, 0x83, 20, 0 }, shortFrame.Take(9).ToArray());
            Assert.True(CHartCommandBase.checkChecksum(shortFrame.Skip(5).ToArray()));

            CHartWriteCommand write = new CHartWriteCommand() { commandColumnBytes = new byte[] { 130 } };
            byte[] longFrame = write.getHARTCommand(0, 0x1A2B, 0xC0DE01, new byte[] { 0x12, 0x34 });
            Assert.Equal(new byte[] { 0x82, 0x80 | 0x1A, 0x2B, 0xC0, 0xDE, 0x01, 130, 2, 0x12, 0x34 }, longFrame.Take(10).ToArray());
            Assert.True(CHartCommandBase.checkChecksum(longFrame));

            longFrame[8] ^= 0x40;
            Assert.False(CHartCommandBase.checkChecksum(longFrame));
        }

        private static CHARTSCM2 connect(CHARTDevice a_device, string a_strDatabase)
        {
            CDeviceTestTools.useLanguageFilesOf(typeof(CHART));
            CHART.provider = new CDeviceLinkProvider(p => new CHARTDeviceConnection(p));
            CHARTDeviceConnection.device = a_device;
            CHARTSCM2 scm = new CHARTSCM2();
            scm.connection = "DEVICE0";
            scm.setCommunicationParameter("databasefilename", a_strDatabase);
            return scm;
        }

        [Fact]
        public void parameterIsWrittenAndReadThroughCHARTSCM2OverTheDevice()
        {
            CHARTDevice device = new CHARTDevice();
            device.setCommandData(130, new byte[] { 0x01, 0x2C });
            string strDatabase = CDeviceTestTools.writeDatabase("130", "140");
            try
            {
                using (CHARTSCM2 scm = connect(device, strDatabase))
                {
                    scm.connectToDevice();

                    CReadWriteParameter setpoint = new CReadWriteParameter { id = "SETPOINT" };
                    CReadWriteParameter unknown = new CReadWriteParameter { id = "UNKNOWN" };
                    scm.readParametersFromDeviceAsync("read", new[] { setpoint, unknown }, null);
                    CDeviceTestTools.waitFor(setpoint, unknown);
                    Assert.False(setpoint.error.hasError, setpoint.error.errorText);
                    Assert.Equal("300", setpoint.data);
                    // Command 140 is not implemented by the device: response code 64.
                    Assert.True(unknown.error.hasError);
                    Assert.Null(unknown.data);

                    CReadWriteParameter write = new CReadWriteParameter { id = "SETPOINT", data = "512" };
                    scm.writeParametersToDeviceAsync("write", new[] { write }, null);
                    CDeviceTestTools.waitFor(write);
                    Assert.False(write.error.hasError, write.error.errorText);
                    Assert.Equal(new byte[] { 0x02, 0x00 }, device.getCommandData(130));

                    scm.disconnectFromDevice();
                }
            }
            finally
            {
                File.Delete(strDatabase);
            }
        }

        /// <summary>
        /// A line on which the answers to command 140 arrive with a damaged delimiter.
        /// </summary>
        private class CNoisyLink : CHARTDeviceConnection
        {
            public CNoisyLink(ISerialProtocol a_protocol) : base(a_protocol) { }

            protected override byte[] answer(byte[] a_frame)
            {
                byte[] answer = base.answer(a_frame);
                if (answer != null && answer[11] == 140)
                    answer[5] = 0x7E;
                return answer;
            }
        }

        [Fact]
        public void lineNoiseOnOneCommandFailsOnlyItsOwnParameters()
        {
            CHARTDevice device = new CHARTDevice();
            device.setCommandData(130, new byte[] { 0x01, 0x2C });
            string strDatabase = CDeviceTestTools.writeDatabase("130", "140");
            try
            {
                using (CHARTSCM2 scm = connect(device, strDatabase))
                {
                    CHART.provider = new CDeviceLinkProvider(p => new CNoisyLink(p));
                    scm.connectToDevice();

                    CReadWriteParameter setpoint = new CReadWriteParameter { id = "SETPOINT" };
                    CReadWriteParameter noisy = new CReadWriteParameter { id = "UNKNOWN" };
                    scm.readParametersFromDeviceAsync("read", new[] { noisy, setpoint }, null);
                    CDeviceTestTools.waitFor(setpoint, noisy);
                    Assert.False(setpoint.error.hasError, setpoint.error.errorText);
                    Assert.Equal("300", setpoint.data);
                    Assert.True(noisy.error.hasError);
                }
            }
            finally
            {
                File.Delete(strDatabase);
            }
        }

        [Fact]
        public void busScanFindsTheDeviceAtItsPollingAddress()
        {
            CHARTDevice device = new CHARTDevice() { pollingAddress = 5 };
            string strDatabase = CDeviceTestTools.writeDatabase("130", "140");
            try
            {
                using (CHARTSCM2 scm = connect(device, strDatabase))
                {
                    CReadWriteParameter start = new CReadWriteParameter { id = "$$BUSSCAN", data = "1" };
                    scm.writeParametersToDeviceAsync("scan", new[] { start }, null);
                    Assert.False(start.error.hasError, start.error.errorText);

                    CTurboDataSet result = null;
                    DateTime end = DateTime.Now.AddSeconds(30);
                    do
                    {
                        System.Threading.Thread.Sleep(50);
                        CReadWriteParameter scan = new CReadWriteParameter { id = "$$BUSSCAN_RESULT" };
                        scm.readParametersFromDeviceAsync("scan", new[] { scan }, null);
                        result = new CTurboDataSet();
                        result.readXml(new StringReader(scan.data));
                    } while (result.getTable("_Info").getItem("IsRunning", 0) == "True" && DateTime.Now < end);

                    CTurboDataTable devices = result.getTable("_Devices");
                    Assert.Equal("100", result.getTable("_Info").getItem("Progress", 0));
                    Assert.Equal(1, devices.rowCount);
                    Assert.Equal("0x1a2bc0de01", devices.getItem("Address", 0).ToLowerInvariant());
                    Assert.Equal("STAND-IN DEVICE", devices.getItem("LongTag", 0));
                    Assert.Equal(((int)0x1A2B).ToString(), devices.getItem("ExpandedDeviceType", 0));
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
            CHARTDevice device = new CHARTDevice();
            device.setCommandData(130, new byte[] { 0x01, 0x2C });
            string strDatabase = CDeviceTestTools.writeDatabase("130", "140");
            try
            {
                using (CHARTSCM2 scm = connect(device, strDatabase))
                {
                    CHART.hartMonitorProvider = new CWindowsHARTMonitorProvider();
                    scm.startHARTMonitor();
                    Form dlg = CDeviceTestTools.waitForForm(typeof(CHARTMonitorDlg));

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
                    Assert.Equal(2, rows.Length);
                    Assert.Contains("82 9A 2B C0 DE 01 82 00", string.Join("|", rows[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text)));
                    Assert.Contains("86 9A 2B C0 DE 01 82 04 00 00 01 2C", string.Join("|", rows[1].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text)));
                }
                Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), f => f is CHARTMonitorDlg);
            }
            finally
            {
                CHART.hartMonitorProvider = null;
                File.Delete(strDatabase);
            }
        }
    }
}
