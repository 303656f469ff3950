using System.IO;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.BasicSerialComm;
using IXRIRIO.CoreSCS;
using IXRIRIO.GenericSCM2;
using IXRIRIO.HART;
using IXRIRIO.HARTSCM2;
using IXRIRIO.SSP;
using IXRIRIO.SSPSCM2;
using SerialDevice;
using Xunit;

namespace View4.Tests
{
    [Collection("SerialDevices")]
    public class CoreSCSTests
    {
        /// <summary>
        /// The Windows provider builds the SSP module on the Windows serial connections; its
        /// EMULATOR connection reaches the device through the emulator on 127.0.0.1.
        /// </summary>
        [Fact]
        public void sspModuleFromTheWindowsProviderReadsTheDeviceOverTheEmulatorConnection()
        {
            CDeviceTestTools.useLanguageFilesOf(typeof(CSSP));
            CSSPDevice device = new CSSPDevice();
            device.setValue(new byte[] { 0x00, 0x05, 0x00, 0x01, 0x03, 0x00 }, new byte[] { 0x01, 0x2C });
            string strDatabase = CDeviceTestTools.writeDatabase("0,5,0,1,3,0", "0,9,0,1,1,0");
            try
            {
                using (CDeviceEmulator emulator = new CDeviceEmulator(12, device.answer))
                {
                    ISCM scm = new CWindowsCoreSCSProvider().createNewSCMInstance("SSP");
                    Assert.IsType<SspScm2Controller>(scm);
                    Assert.IsType<CWindowsBasicSerialCommProvider>(CSSP.provider);
                    try
                    {
                        scm.connection = "EMULATOR12";
                        scm.setCommunicationParameter("databasefilename", strDatabase);
                        scm.connectToDevice();
                        CReadWriteParameter setpoint = new CReadWriteParameter { id = "SETPOINT" };
                        scm.readParametersFromDeviceAsync("read", new[] { setpoint }, null);
                        CDeviceTestTools.waitFor(setpoint);
                        Assert.False(setpoint.error.hasError, setpoint.error.errorText);
                        Assert.Equal("300", setpoint.data);
                        scm.disconnectFromDevice();
                    }
                    finally
                    {
                        ((SspScm2Controller)scm).Dispose();
                    }
                }
            }
            finally
            {
                File.Delete(strDatabase);
            }
        }

        [Fact]
        public void hartModuleFromTheWindowsProviderUsesTheHartConnections()
        {
            CDeviceTestTools.useLanguageFilesOf(typeof(CHART));
            ISCM scm = new CWindowsCoreSCSProvider().createNewSCMInstance("HART");
            try
            {
                Assert.IsType<CHARTSCM2>(scm);
                Assert.IsType<CHARTWindowsSerialCommProvider>(CHART.provider);
                Assert.IsType<CHARTIPConnection>(CHART.provider.createNewConnectionInstance(new CHART() { connection = "HART-IP:127.0.0.1:5094" }));
            }
            finally
            {
                ((CHARTSCM2)scm).Dispose();
            }
        }
    }
}
