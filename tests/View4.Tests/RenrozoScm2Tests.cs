using System;
using System.IO;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.Communication;
using IXRIRIO.RenrozoCommunicationDatabase;
using IXRIRIO.RenrozoScm2;
using IXRIRIO.TurboDataSet;
using SerialDevice;
using Xunit;

namespace View4.Tests
{
    [Collection("SerialDevices")]
    public class RenrozoScm2Tests
    {
        [Fact]
        public void requestTelegramCarriesLengthTwiceAndByteSum()
        {
            CRenrozoWriteCommand write = new CRenrozoWriteCommand() { commandBytes = new byte[] { 5 }, dataBytes = new byte[] { 0x7F, 0x02 } };
            Assert.Equal(new byte[] { 0x68, 2, 2, 0x68, 0x00, 0x80, 5, 0x7F, 0x02, 0x06, 0x16 }, write.convertToByteArray());
        }

        /// <summary>
        /// A value is read by sending the request (a write without data) and then reading the
        /// device's reply; it is written with one telegram.
        /// </summary>
        [Fact]
        public void parameterIsWrittenAndReadThroughRenrozoScm2OverTheDevice()
        {
            CDeviceTestTools.useLanguageFilesOf(typeof(CManagedSerialConnection));
            CManagedSerialConnection.enabledSerialConnectionTypes |= CManagedSerialConnection.SerialConnectionTypes.Emulator;
            CRenrozoDevice device = new CRenrozoDevice();
            device.setCommandData(5, new byte[] { 0x01, 0x2C });
            CTurboDataSet ds = new CTurboDataSet("RENROZO");
            ds.addTable(CDeviceTestTools.table("PARAM_TYPE", new[] { "ID", "Type", "Conversion" },
                new[] { "VALUE", "MOTOROLA WORD", "" }, new[] { "REQUEST", "VOID", "" }));
            ds.addTable(CDeviceTestTools.table("STRUCT_VALUE", new[] { "ID", "Parameter" }, new[] { "0", "VALUE" }));
            ds.addTable(CDeviceTestTools.table("COMMANDS", new[] { "ID", "CommandRead", "CommandWrite", "CmdType", "Details", "ReadTimeout", "WriteTimeout" },
                new[] { "VALUE", "5", "5", "RW", "STRUCT_VALUE", "500", "500" },
                new[] { "REQUEST", "", "5", "W", "REQUEST", "500", "500" }));
            string strDatabase = Path.Combine(Path.GetTempPath(), "renrozo_" + Guid.NewGuid().ToString("N") + ".xml");
            ds.saveXml(strDatabase);
            try
            {
                using (CDeviceEmulator emulator = new CDeviceEmulator(11, device.answer))
                using (CRenrozoScm2 scm = new CRenrozoScm2())
                {
                    scm.connection = "EMULATOR11";
                    scm.setCommunicationParameter("databasefilename", strDatabase);
                    scm.connectToDevice();

                    CReadWriteParameter request = new CReadWriteParameter { id = "REQUEST", data = "" };
                    scm.writeParametersToDeviceAsync("request", new[] { request }, null);
                    CDeviceTestTools.waitFor(request);
                    Assert.False(request.error.hasError, request.error.errorText);
                    CReadWriteParameter read = new CReadWriteParameter { id = "VALUE" };
                    scm.readParametersFromDeviceAsync("read", new[] { read }, null);
                    CDeviceTestTools.waitFor(read);
                    Assert.False(read.error.hasError, read.error.errorText);
                    Assert.Equal("300", read.data);

                    // Without a request the device sends nothing, and the read times out.
                    CReadWriteParameter unanswered = new CReadWriteParameter { id = "VALUE" };
                    scm.readParametersFromDeviceAsync("read", new[] { unanswered }, null);
                    CDeviceTestTools.waitFor(unanswered);
                    Assert.Equal(RWParameterErrorEnum.TIMEOUT, unanswered.error.errorEnum);

                    CReadWriteParameter write = new CReadWriteParameter { id = "VALUE", data = "512" };
                    scm.writeParametersToDeviceAsync("write", new[] { write }, null);
                    CDeviceTestTools.waitFor(write);
                    Assert.False(write.error.hasError, write.error.errorText);
                    // The telegram is on its way once the write is done; the device stores it when it arrives.
                    DateTime end = DateTime.Now.AddSeconds(10);
                    while (device.getCommandData(5)[0] != 0x02 && DateTime.Now < end)
                        System.Threading.Thread.Sleep(10);
                    Assert.Equal(new byte[] { 0x02, 0x00 }, device.getCommandData(5));

                    scm.disconnectFromDevice();
                }
            }
            finally
            {
                File.Delete(strDatabase);
            }
        }
    }
}
