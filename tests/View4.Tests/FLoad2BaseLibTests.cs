using System;
using System.IO;
using System.Linq;
using System.Text;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.Common.Security;
using IXRIRIO.FLoad2BaseLib;
using IXRIRIO.FLoad2BaseLib.HexDataComponents;
using Xunit;

namespace View4.Tests
{
    public class FLoad2BaseLibTests : IDisposable
    {
        private readonly string m_strFolder = Path.Combine(Path.GetTempPath(), "fload_" + Guid.NewGuid().ToString("N"));

        public FLoad2BaseLibTests()
        {
            CBaseLanguageResourceManager.provider = new CWindowsBaseResourceManagerProvider();
            CBaseLanguageResourceManager.addLanguagePath(AppDomain.CurrentDomain.BaseDirectory);
            Directory.CreateDirectory(m_strFolder);
        }

        public void Dispose()
        {
            Directory.Delete(m_strFolder, true);
        }

        /// <summary>
        /// A .sam file: meta data string, the blocks, and the CRC16 over all of it.
        /// </summary>
        internal static byte[] buildSamFile(string a_strProtocol, params CHexDataBlock[] a_blocks)
        {
            MemoryStream stream = new MemoryStream();
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write("APP_DESC=Test device|pwd\r\nBAUD_RATE=9600\r\nFW_VER=123\r\nHEX_BLOCKS_COUNT=" + a_blocks.Length + "\r\nPROT_TYPE=" + a_strProtocol + "\r\n");
                foreach (CHexDataBlock block in a_blocks)
                {
                    writer.Write(block.startAddress);
                    writer.Write(block.data.Length);
                    writer.Write(block.data);
                }
            }
            byte[] content = stream.ToArray();
            return content.Concat(BitConverter.GetBytes(CCrc16.calculateCrc(content))).ToArray();
        }

        private string write(string a_strName, byte[] a_content)
        {
            string strFile = Path.Combine(m_strFolder, a_strName);
            File.WriteAllBytes(strFile, a_content);
            return strFile;
        }

        [Fact]
        public void motorolaFileIsReadIntoBlocks_BadChecksumIsRejected()
        {
            string strFile = write("fw.mot", Encoding.ASCII.GetBytes(
                "S00600004844521B\r\nS107100001020304DE\r\nS10510040506DB\r\nS1072000112233442E\r\nS9030000FC\r\n"));

            CFirmwareFileStorage storage = CFirmwareFileStorage.loadFromFirmwareFiles(new[] { strFile });

            CBaseHexFile file = Assert.Single(storage.firmwareFiles);
            Assert.Equal(2, file.hexDataBlocks.Count);
            Assert.Equal(0x1000u, file.hexDataBlocks[0].startAddress);
            Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6 }, file.hexDataBlocks[0].data);
            Assert.Equal(0x2000u, file.hexDataBlocks[1].startAddress);
            Assert.Equal(0x2003u, file.range.endAddress);
            Assert.Equal(CBootloaderProtocol.Variants.Unknown, CBootloaderProtocol.getProtocolTypeOfFile(file));

            string strBad = write("bad.mot", Encoding.ASCII.GetBytes("S107100001020304DF\r\n"));
            Assert.Throws<FormatException>(() => CFirmwareFileStorage.loadFromFirmwareFiles(new[] { strBad }));
        }

        [Fact]
        public void motorolaFileSavedIsReadBackEqual()
        {
            CMotorolaHexFile file = new CMotorolaHexFile();
            file.loadHexFile(new MemoryStream(Encoding.ASCII.GetBytes("S2080100000A0B0C0DC8\r\n")));
            MemoryStream saved = new MemoryStream();
            file.saveHexFile(saved);

            CMotorolaHexFile reloaded = new CMotorolaHexFile();
            reloaded.loadHexFile(new MemoryStream(saved.ToArray()));
            Assert.Equal(0x010000u, reloaded.hexDataBlocks[0].startAddress);
            Assert.Equal(new byte[] { 0x0A, 0x0B, 0x0C, 0x0D }, reloaded.hexDataBlocks[0].data);
        }

        [Fact]
        public void samFileIsReadWithMetaData_SavedAgainEqual_CorruptedByteIsRejected()
        {
            byte[] content = buildSamFile("ssp5.2", new CHexDataBlock(0x8000, new byte[] { 9, 8, 7 }));
            string strFile = write("fw.sam", content);

            CBaseHexFile file = Assert.Single(CFirmwareFileStorage.loadFromFirmwareFiles(new[] { strFile }).firmwareFiles);
            Assert.IsType<CIxririoHexFile>(file);
            Assert.Equal(new byte[] { 9, 8, 7 }, file.hexDataBlocks[0].data);
            Assert.Equal(CBootloaderProtocol.Variants.SSP_5_2, CBootloaderProtocol.getProtocolTypeOfFile(file));

            MemoryStream saved = new MemoryStream();
            file.saveHexFile(saved);
            Assert.Equal(content, saved.ToArray());

            content[content.Length - 5] ^= 0xFF;
            CIxririoHexFile corrupted = new CIxririoHexFile();
            Assert.Throws<InvalidDataException>(() => corrupted.loadHexFile(new MemoryStream(content)));
        }

        [Fact]
        public void binaryFileIsReadIntoBlocks()
        {
            MemoryStream stream = new MemoryStream();
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write(0x400u); writer.Write(2); writer.Write(new byte[] { 1, 2 });
                writer.Write(0x402u); writer.Write(1); writer.Write(new byte[] { 3 });
                writer.Write(0x500u); writer.Write(1); writer.Write(new byte[] { 4 });
            }
            string strFile = write("fw.bin", stream.ToArray());

            CBaseHexFile file = Assert.Single(CFirmwareFileStorage.loadFromFirmwareFiles(new[] { strFile }).firmwareFiles);
            Assert.Equal(2, file.hexDataBlocks.Count);
            Assert.Equal(new byte[] { 1, 2, 3 }, file.hexDataBlocks[0].data);
            Assert.Equal(4, file.getDataBytesCount());
        }

        [Fact]
        public void libraryFilePacksSamFilesAndUnpacksThem_OverlappingFilesAreRefused()
        {
            string strFile1 = write("a.sam", buildSamFile("renrozo", new CHexDataBlock(0x100, new byte[] { 1, 2 })));
            string strFile2 = write("b.sam", buildSamFile("renrozo", new CHexDataBlock(0x200, new byte[] { 3 })));
            string strLibrary = Path.Combine(m_strFolder, "lib");

            CIxririoHexLibraryFile.samlFirmwareFiles(strLibrary, new[] { strFile1, strFile2 });
            CFirmwareFileStorage storage = CFirmwareFileStorage.loadFromFirmwareFiles(new[] { strLibrary + ".saml" });

            Assert.Equal(2, storage.firmwareFiles.Length);
            Assert.Equal(new uint[] { 0x100, 0x200 }, storage.firmwareFiles.Select(f => f.range.startAddress).OrderBy(a => a).ToArray());
            Assert.Equal(CBootloaderProtocol.Variants.Renrozo, CBootloaderProtocol.getProtocolTypeOfFile(storage.firmwareFiles[0]));

            string strOverlap = write("c.sam", buildSamFile("renrozo", new CHexDataBlock(0x101, new byte[] { 5 })));
            Assert.ThrowsAny<ArgumentException>(() => CIxririoHexLibraryFile.samlFirmwareFiles(strLibrary, new[] { strFile1, strOverlap }));
        }

        [Fact]
        public void unknownProtocolNameInSamFileIsRejected()
        {
            CIxririoHexFile file = new CIxririoHexFile();
            ArgumentException ex = Assert.Throws<ArgumentException>(() => file.loadHexFile(new MemoryStream(buildSamFile("xmodem"))));
            Assert.Contains("xmodem", ex.Message);
        }

        [Fact]
        public void splitDataAlignsToPagesAndFillsGaps()
        {
            CBinaryHexFile file = new CBinaryHexFile();
            MemoryStream stream = new MemoryStream();
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write(0x1002u); writer.Write(4); writer.Write(new byte[] { 1, 2, 3, 4 });
                writer.Write(0x1006u + 4); writer.Write(1); writer.Write(new byte[] { 5 });
                writer.Write(0x1020u); writer.Write(1); writer.Write(new byte[] { 6 });
            }
            file.loadHexFile(new MemoryStream(stream.ToArray()));

            CHexDataBlock[] portions = file.splitData(8, 16, 0xFF);

            Assert.Equal(new uint[] { 0x1000, 0x1008, 0x1020, 0x1028 }, portions.Select(p => p.startAddress).ToArray());
            Assert.Equal(new byte[] { 0xFF, 0xFF, 1, 2, 3, 4, 0xFF, 0xFF }, portions[0].data);
            Assert.Equal(new byte[] { 0xFF, 0xFF, 5, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF }, portions[1].data);
            Assert.Equal(6, portions[2].data[0]);
        }
    }
}
