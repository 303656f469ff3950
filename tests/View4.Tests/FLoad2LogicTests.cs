using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.FLoad2BaseLib;
using IXRIRIO.FLoad2BaseLib.HexDataComponents;
using IXRIRIO.FLoad2BootloaderDevice;
using IXRIRIO.FLoad2Logic;
using IXRIRIO.FLoad2RenrozoLib;
using IXRIRIO.FLoad2SspLib;
using SerialDevice;
using Xunit;

namespace View4.Tests
{
    [Collection("SerialDevices")]
    public class FLoad2LogicTests : IDisposable
    {
        private readonly string m_strFolder = Path.Combine(Path.GetTempPath(), "fload2logic_" + Guid.NewGuid().ToString("N"));
        private readonly CFLoad2ControlManager m_manager = new CFLoad2ControlManager() { initialConnection = "FAKE1" };

        public FLoad2LogicTests()
        {
            CBaseLanguageResourceManager.provider = new CWindowsBaseResourceManagerProvider();
            CBaseLanguageResourceManager.addLanguagePath(AppDomain.CurrentDomain.BaseDirectory);
            Directory.CreateDirectory(m_strFolder);
        }

        public void Dispose()
        {
            m_manager.Dispose();
            Directory.Delete(m_strFolder, true);
        }

        private string writeSam(string a_strName, string a_strProtocol, byte[] a_data)
        {
            string strFile = Path.Combine(m_strFolder, a_strName);
            File.WriteAllBytes(strFile, FLoad2BaseLibTests.buildSamFile(a_strProtocol, new CHexDataBlock(0x8000, a_data)));
            return strFile;
        }

        [Fact]
        public void loadedFileChoosesTheProtocolAndItsDeviceManager()
        {
            List<string> events = new List<string>();
            m_manager.protocolChanging += (s, e) => events.Add("changing");
            m_manager.protocolChanged += (s, e) => events.Add("changed:" + e.deviceManager.GetType().Name);

            m_manager.loadFirmwareFiles(new[] { writeSam("a.sam", "ssp5.2", new byte[] { 1 }) });
            Assert.Equal(CBootloaderProtocol.Variants.SSP_5_2, m_manager.currentProtocol);
            Assert.IsType<CSspBootloaderManager>(m_manager.currentDeviceManager);

            m_manager.loadFirmwareFiles(new[] { writeSam("b.sam", "renrozo", new byte[] { 2 }) });
            Assert.Equal(CBootloaderProtocol.Variants.Renrozo, m_manager.currentProtocol);
            Assert.IsType<CRenrozoDeviceManager>(m_manager.currentDeviceManager);
            Assert.Equal(new byte[] { 2 }, Assert.Single(m_manager.loadedFirmwareFiles).hexDataBlocks[0].data);
            Assert.Equal(new[] { "changing", "changed:CSspBootloaderManager", "changing", "changed:CRenrozoDeviceManager" }, events);
        }

        /// <summary>
        /// The update page's steps (CUpdateFirmwarePage): the shipped file loaded, the device's own
        /// connection as the kernel opens it and the wizard admits it (the port, the serial device
        /// named after it), the reboot into that device's bootloader, the update once it is there and
        /// its status at the end; a port without a driver is refused.
        /// </summary>
        [Fact]
        public void updatePageStepsFlashTheDeviceOnTheWizardsConnection()
        {
            m_manager.loadFirmwareFiles(new[] { Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Trovis379x", "Trovis379x_101.sam") });
            IBaseDeviceManager deviceManager = m_manager.currentDeviceManager;
            deviceManager.ignoreWrongBootloaders = true;
            ManualResetEvent finished = new ManualResetEvent(false);
            deviceManager.deviceChangedEvent += (s, e) => { if (deviceManager.isBootloaderConnected) deviceManager.startFirmwareUpdate(); };
            deviceManager.firmwareUpdateFinishedEvent += (s, e) => finished.Set();

            deviceManager.changeCommunication("COM1;ReflectionLoad:SerialDevice:CSSPDeviceConnection");
            deviceManager.startDeviceRebooting();

            Assert.True(finished.WaitOne(20000));
            Assert.Equal(EDeviceFunctionErrorEnum.NO_ERROR, deviceManager.getDeviceFunctionStatus().errorEnum);
            CHexDataBlock block = Assert.Single(m_manager.loadedFirmwareFiles[0].hexDataBlocks);
            Assert.Equal(block.data, CDeviceBootloader.flash.read(block.startAddress, block.data.Length));
            Assert.Throws<NotSupportedException>(() => deviceManager.changeCommunication("USB1"));
        }

        [Fact]
        public void automaticModeRebootsTheApplicationIntoTheBootloaderAndUpdatesIt()
        {
            byte[] firmware = new byte[] { 7, 7, 7 };
            m_manager.isAutomaticModeEnabled = true;
            m_manager.isAutomaticBootloaderPollingEnabled = false;
            m_manager.loadFirmwareFiles(new[] { writeSam("fw.sam", "ssp5.2", firmware) });
            ManualResetEvent finished = new ManualResetEvent(false);
            m_manager.FirmwareUpdateFinished += (s, e) => finished.Set();
            IBaseDeviceManager deviceManager = m_manager.currentDeviceManager;
            deviceManager.changeCommunication("ReflectionLoad:FLoad2BootloaderDevice:CBootloaderDevice");
            CBootloaderDevice device = (CBootloaderDevice)((CSspBootloaderManager)deviceManager).clientDeviceCommunication;
            device.isInBootloader = false;

            deviceManager.startService();

            Assert.True(finished.WaitOne(20000));
            Assert.True(m_manager.wasLastFirmwareUpdateSuccessful);
            Assert.Equal(firmware, device.read(0x8000, 3));
            Assert.False(device.isInBootloader);
        }
    }
}
