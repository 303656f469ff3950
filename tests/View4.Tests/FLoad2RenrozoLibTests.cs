using System;
using System.IO;
using System.Linq;
using System.Threading;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.FLoad2BaseLib;
using IXRIRIO.FLoad2BaseLib.HexDataComponents;
using IXRIRIO.FLoad2BootloaderDevice;
using IXRIRIO.FLoad2RenrozoLib;
using IXRIRIO.FLoad2RenrozoLib.DeviceFunctions;
using Xunit;

namespace View4.Tests
{
    public class FLoad2RenrozoLibTests
    {
        private readonly CBootloaderDevice m_device = new CBootloaderDevice(0x8000, 0x87FF);

        public FLoad2RenrozoLibTests()
        {
            CBaseLanguageResourceManager.provider = new CWindowsBaseResourceManagerProvider();
            CBaseLanguageResourceManager.addLanguagePath(AppDomain.CurrentDomain.BaseDirectory);
        }

        private T run<T>(T a_function) where T : CBaseDeviceFunction
        {
            a_function.setClientDeviceCommunication(m_device);
            a_function.run();
            return a_function;
        }

        [Fact]
        public void blanknessCheckTellsBlankFromWrittenFlash()
        {
            Assert.Equal(EDeviceFunctionErrorEnum.DF_NONE, run(new CRenrozoCheckBlanknessDeviceFunction()).statusInfo.errorEnum);

            m_device.write(0x8400, new byte[] { 0 });

            Assert.Equal(EDeviceFunctionErrorEnum.DF_FLASH_NOT_BLANK, run(new CRenrozoCheckBlanknessDeviceFunction()).statusInfo.errorEnum);
        }

        [Fact]
        public void firmwareVersionIsReadAsText_SilentDeviceGivesCommunicationError()
        {
            m_device.firmwareVersion = 123;
            m_device.firmwareSubVersion = 4;

            Assert.Equal("1.23.4", run(new CRenrozoReadFirmwareVersionDeviceFunction()).result);

            m_device.remainingAnswers = 0;
            CRenrozoReadFirmwareVersionDeviceFunction silent = run(new CRenrozoReadFirmwareVersionDeviceFunction());
            Assert.Null(silent.result);
            Assert.Equal(EDeviceFunctionErrorEnum.communicationErrorEnum, silent.statusInfo.errorEnum);
            Assert.Equal("TIMEOUT", silent.statusInfo.errorText);
        }

        [Fact]
        public void firmwareDataIsReadInChunksAndCheckedAgainstTheDeviceChecksum()
        {
            byte[] firmware = Enumerable.Range(0, 300).Select(i => (byte)(i * 3)).ToArray();
            m_device.write(0x8000, firmware);

            CRenrozoReadFirmwareDataDeviceFunction read = run(new CRenrozoReadFirmwareDataDeviceFunction(0x8000, 0x812B));

            Assert.Equal(EDeviceFunctionErrorEnum.DF_NONE, read.statusInfo.errorEnum);
            Assert.Equal(0x8000u, read.result.startAddress);
            Assert.Equal(firmware, read.result.data);
            Assert.Equal(100, read.statusInfo.progress);
        }

        [Fact]
        public void managerUpdatesTheBootloaderWithTheLoadedFileAndStartsTheApplication()
        {
            string strFile = Path.Combine(Path.GetTempPath(), "renrozo_" + Guid.NewGuid().ToString("N") + ".sam");
            byte[] firmware = Enumerable.Range(0, 500).Select(i => (byte)i).ToArray();
            File.WriteAllBytes(strFile, FLoad2BaseLibTests.buildSamFile("renrozo", new CHexDataBlock(0x8100, firmware)));
            m_device.write(0x8000, new byte[] { 1 });
            CRenrozoDeviceManager manager = new CRenrozoDeviceManager();
            try
            {
                manager.setFirmwareFiles(CFirmwareFileStorage.loadFromFirmwareFiles(new[] { strFile }));
                manager.changeCommunication("ReflectionLoad:FLoad2BootloaderDevice:CBootloaderDevice");
                CBootloaderDevice device = (CBootloaderDevice)manager.clientDeviceCommunication;
                ManualResetEvent finished = new ManualResetEvent(false);
                manager.deviceChangedEvent += (s, e) => manager.startFirmwareUpdate();
                manager.firmwareUpdateFinishedEvent += (s, e) => finished.Set();

                manager.startDeviceRebooting();

                Assert.True(finished.WaitOne(20000));
                Assert.True(manager.wasLastFirmwareUpdateSuccessful);
                Assert.Equal(firmware, device.read(0x8100, firmware.Length));
                Assert.Equal(0xFF, device.read(0x80FF, 1)[0]);
                Assert.Equal(123, device.firmwareVersion);
                Assert.False(device.isInBootloader);
            }
            finally
            {
                manager.Dispose();
                File.Delete(strFile);
            }
        }
    }
}
