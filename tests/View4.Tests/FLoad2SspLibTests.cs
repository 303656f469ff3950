using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.FLoad2BaseLib;
using IXRIRIO.FLoad2BaseLib.HexDataComponents;
using IXRIRIO.FLoad2BootloaderDevice;
using IXRIRIO.FLoad2SspLib;
using IXRIRIO.FLoad2SspLib.BootloaderCommands;
using Xunit;

namespace View4.Tests
{
    public class FLoad2SspLibTests : IDisposable
    {
        private const string DEVICE_CONNECTION = "ReflectionLoad:FLoad2BootloaderDevice:CBootloaderDevice";

        private readonly string m_strFile = Path.Combine(Path.GetTempPath(), "ssp_" + Guid.NewGuid().ToString("N") + ".sam");
        private readonly byte[] m_firmware = Enumerable.Range(0, 300).Select(i => (byte)(i * 7)).ToArray();
        private readonly CSspBootloaderManager m_manager = new CSspBootloaderManager();
        private readonly CBootloaderDevice m_device;

        public FLoad2SspLibTests()
        {
            CBaseLanguageResourceManager.provider = new CWindowsBaseResourceManagerProvider();
            CBaseLanguageResourceManager.addLanguagePath(AppDomain.CurrentDomain.BaseDirectory);
            File.WriteAllBytes(m_strFile, FLoad2BaseLibTests.buildSamFile("ssp5.2", new CHexDataBlock(0x8010, m_firmware)));
            m_manager.setFirmwareFiles(CFirmwareFileStorage.loadFromFirmwareFiles(new[] { m_strFile }));
            m_manager.changeCommunication(DEVICE_CONNECTION);
            m_device = (CBootloaderDevice)m_manager.clientDeviceCommunication;
            m_device.isInBootloader = false;
        }

        public void Dispose()
        {
            m_manager.Dispose();
            File.Delete(m_strFile);
        }

        /// <summary>
        /// As the update page does it: reboot into the bootloader, update once it is connected,
        /// wait for the end.
        /// </summary>
        private bool runUpdate()
        {
            ManualResetEvent finished = new ManualResetEvent(false);
            m_manager.deviceChangedEvent += (s, e) => { if (m_manager.isBootloaderConnected) m_manager.startFirmwareUpdate(); };
            m_manager.firmwareUpdateFinishedEvent += (s, e) => finished.Set();
            m_manager.startDeviceRebooting();
            return finished.WaitOne(20000);
        }

        [Fact]
        public void updateEntersBootloaderErasesWritesVerifiesAndLeaves()
        {
            m_device.write(0xF000, new byte[] { 1, 2, 3 });

            Assert.True(runUpdate());

            Assert.True(m_manager.wasLastFirmwareUpdateSuccessful);
            Assert.Equal(EDeviceFunctionErrorEnum.NO_ERROR, m_manager.getDeviceFunctionStatus().errorEnum);
            Assert.Equal(100, m_manager.getDeviceFunctionStatus().progress);
            Assert.Equal(m_firmware, m_device.read(0x8010, m_firmware.Length));
            Assert.Equal(0xFF, m_device.read(0x800F, 1)[0]);
            Assert.Equal(0xFF, m_device.read(0xF000, 1)[0]);
            Assert.False(m_device.isInBootloader);
            Assert.False(m_manager.isBootloaderConnected);
        }

        [Fact]
        public void updateCommandReportsRisingProgressUpTo100()
        {
            m_device.isInBootloader = true;
            CSspBootloaderIdentificationCommand identification = new CSspBootloaderIdentificationCommand(m_manager);
            identification.process();
            Assert.True(m_manager.isBootloaderDataAvailable);

            List<int> progress = new List<int>();
            CSspFirmwareUpdateCommand update = new CSsp52FirmwareUpdateCommand(m_manager, null);
            update.ProgressChanged += (s, e) => progress.Add(e.progress);
            update.process();

            Assert.False(update.isFailed);
            Assert.Equal(100, progress.Last());
            Assert.Contains(progress, p => p > 0 && p < 100);
            Assert.Equal(progress.OrderBy(p => p), progress);
            Assert.Equal(m_firmware, m_device.read(0x8010, m_firmware.Length));
        }

        [Fact]
        public void identificationOfTheKnownBootloaderEndsAfterTheScanTime()
        {
            m_device.isInBootloader = true;
            new CSspBootloaderIdentificationCommand(m_manager).process();
            Assert.True(m_manager.isBootloaderDataAvailable);

            CSspBootloaderIdentificationCommand identification = new CSspBootloaderIdentificationCommand(m_manager) { scanTimeInMs = 300 };
            Thread run = new Thread(identification.process);
            run.Start();
            bool bEnded = run.Join(5000);
            identification.isCancelled = true;
            run.Join();
            Assert.True(bEnded);
        }

        [Fact]
        public void deviceThatStopsAnsweringFailsTheUpdateWithTimeout()
        {
            m_device.remainingAnswers = 40;

            Assert.True(runUpdate());

            Assert.False(m_manager.wasLastFirmwareUpdateSuccessful);
            CDeviceFunctionStatusInfo status = m_manager.getDeviceFunctionStatus();
            Assert.Equal(EDeviceFunctionErrorEnum.Timeout, status.errorEnum);
            Assert.False(string.IsNullOrEmpty(status.errorText));
        }

        [Fact]
        public void noBootloaderAfterRebootRequestIsReported()
        {
            m_device.remainingAnswers = 0;
            m_manager.bootloaderScanTimeAfterRebootingInSeconds = 1;

            m_manager.startDeviceRebooting();

            DateTime end = DateTime.Now.AddSeconds(10);
            while (DateTime.Now < end && (m_manager.getDeviceFunctionStatus() == null || m_manager.getDeviceFunctionStatus().errorEnum == EDeviceFunctionErrorEnum.NO_ERROR))
                Thread.Sleep(50);
            Assert.Equal(EDeviceFunctionErrorEnum.BOOTLOADER_NOT_CONNECTED_ERROR, m_manager.getDeviceFunctionStatus().errorEnum);
            Assert.False(m_manager.isBootloaderConnected);
        }

        [Fact]
        public void fileOutsideTheBootloaderRangeIsRefusedBeforeWriting()
        {
            File.WriteAllBytes(m_strFile, FLoad2BaseLibTests.buildSamFile("ssp5.2", new CHexDataBlock(0x7FF0, new byte[] { 1, 2 })));
            m_manager.setFirmwareFiles(CFirmwareFileStorage.loadFromFirmwareFiles(new[] { m_strFile }));
            m_manager.ignoreWrongBootloaders = true;
            m_device.write(0x9000, new byte[] { 5 });

            Assert.True(runUpdate());

            Assert.Equal(5, m_device.read(0x9000, 1)[0]);
            Assert.False(m_manager.wasLastFirmwareUpdateSuccessful);
            Assert.Equal(EDeviceFunctionErrorEnum.DOWNLOADDATA_DEVICERANGE_VIOLATION_ERROR, m_manager.getDeviceFunctionStatus().errorEnum);
        }
    }
}
