using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;
using IXRIRIO.Common;
using IXRIRIO.Common.Collections;
using IXRIRIO.Common.Expressions;
using IXRIRIO.Common.Languages;
using IXRIRIO.Common.Security;
using IXRIRIO.Common.Tools;
using IXRIRIO.TurboDataSet;
using Xunit;

namespace View4.Tests
{
    public class CommonTests : IDisposable
    {
        private readonly string m_strDir = Path.Combine(Path.GetTempPath(), "common_" + Guid.NewGuid().ToString("N"));

        public CommonTests()
        {
            Directory.CreateDirectory(m_strDir);
        }

        public void Dispose()
        {
            Directory.Delete(m_strDir, true);
        }

        private string writeFile(string a_strName, string a_strContent)
        {
            string strPath = Path.Combine(m_strDir, a_strName);
            Directory.CreateDirectory(Path.GetDirectoryName(strPath));
            File.WriteAllText(strPath, a_strContent);
            return strPath;
        }

        [Fact]
        public void zipBuilderAndStreamTools_RoundTripAFile()
        {
            string strContent = string.Concat(Enumerable.Repeat("parameter file line\r\n", 200));
            string strFile = writeFile("device.xml", strContent);

            CZipBuilder zipBuilder = new CZipBuilder();
            zipBuilder.addFile(strFile, "data/device.xml");
            MemoryStream zipStream = new MemoryStream();
            zipBuilder.zipToStream(zipStream);
            zipStream.Position = 0;
            using (ZipFile zipFile = new ZipFile(zipStream))
            {
                ZipEntry entry = zipFile.GetEntry("data/device.xml");
                Assert.NotNull(entry);
                using (StreamReader reader = new StreamReader(zipFile.GetInputStream(entry)))
                {
                    Assert.Equal(strContent, reader.ReadToEnd());
                }
            }

            MemoryStream plain = new MemoryStream();
            CStreamTool.loadFileContentToStream(strFile, plain);
            MemoryStream encrypted = new MemoryStream();
            CStreamTool.encryptStreamContentToStream(plain, encrypted);
            byte[] encryptedBytes = encrypted.ToArray();
            Assert.NotEqual(Encoding.UTF8.GetBytes(strContent), encryptedBytes);
            MemoryStream decrypted = new MemoryStream();
            CStreamTool.decryptStreamContentToStream(new MemoryStream(encryptedBytes), decrypted);
            Assert.Equal(strContent, new StreamReader(decrypted).ReadToEnd());
        }

        private class CSensorResolver : CBooleanExpressionResolver
        {
            public bool? m_bValue;

            public override string key
            {
                get { return "sensor.ok"; }
            }

            public override void resolve(CBooleanExpression a_booleanExpression)
            {
                if (m_bValue != null)
                {
                    setBoolValue(a_booleanExpression, m_bValue.Value);
                }
            }
        }

        [Theory]
        [InlineData("3<5 && (true || false)", true)]
        [InlineData("(2>=3) || false", false)]
        [InlineData("true && false == false", true)]
        [InlineData("(1<2) && false || true", true)]
        public void booleanExpression_ResolvesLiteralsAndComparisons(string a_strExpression, bool a_bExpected)
        {
            CBooleanExpression expression = CBooleanExpression.parse(a_strExpression);
            expression.resolve();
            Assert.Equal(a_bExpected, expression.boolValue);
        }

        [Fact]
        public void booleanExpression_AsksTheResolverOfItsKey()
        {
            CSensorResolver resolver = new CSensorResolver { m_bValue = true };
            CBooleanExpression expression = CBooleanExpression.parse("sensor.ok && 2>1");
            expression.resolve(new List<IBooleanExpressionResolver> { resolver });
            Assert.True(expression.boolValue);

            resolver.m_bValue = false;
            expression = CBooleanExpression.parse("sensor.ok && 2>1");
            expression.resolve(new List<IBooleanExpressionResolver> { resolver });
            Assert.False(expression.boolValue);

            Assert.Throws<ArgumentException>(() => CBooleanExpression.parse("a&&()"));
        }

        [Theory]
        [InlineData("sensor.ok && x", false, "(sensor.ok&&x)")]
        [InlineData("sensor.ok || x", true, "(sensor.ok||x)")]
        public void booleanExpression_ResolvedAgainWithTheValueGoneRebuildsTheText(string a_strExpression, bool a_bFirstValue, string a_strExpected)
        {
            CSensorResolver resolver = new CSensorResolver { m_bValue = a_bFirstValue };
            List<IBooleanExpressionResolver> resolvers = new List<IBooleanExpressionResolver> { resolver };
            CBooleanExpression expression = CBooleanExpression.parse(a_strExpression);
            expression.resolve(resolvers);
            Assert.Equal(a_bFirstValue, expression.boolValue);

            resolver.m_bValue = null;
            expression.resolve(resolvers);
            Assert.Null(expression.boolValue);
            Assert.Equal(a_strExpected, expression.resolvedStringValue);
        }

        [Fact]
        public void booleanExpression_ResolvedTwiceGivesTheSameResult()
        {
            List<IBooleanExpressionResolver> resolvers = new List<IBooleanExpressionResolver> { new CSensorResolver { m_bValue = true } };
            CBooleanExpression expression = CBooleanExpression.parse("sensor.ok && x");
            expression.resolve(resolvers);
            expression.resolve(resolvers);
            Assert.Null(expression.boolValue);
            Assert.Equal("x", expression.stringValue);
        }

        [Fact]
        public void booleanExpression_RightToLeftKeepsTheOperatorBeforeABracedOperand()
        {
            CBooleanExpression expression = CBooleanExpression.parse("false || false || (true)", CBooleanExpression.EEvaluationDirection.RightToLeft);
            expression.resolve();
            Assert.True(expression.boolValue);
        }

        [Fact]
        public void booleanExpression_MergeKeepsTheExpressionThatHoldsTheOther()
        {
            Assert.Equal("(a||b)", CBooleanExpression.parse("a||b").merge(CBooleanExpression.parse("a")).stringValue);
        }

        [Fact]
        public void booleanExpression_MergeLeavesTheReceiverAsItWas()
        {
            CBooleanExpression first = CBooleanExpression.parse("a");
            Assert.Equal("(a||b)", first.merge(CBooleanExpression.parse("b")).stringValue);
            Assert.Equal("a", first.stringValue);
        }

        [Fact]
        public void booleanExpression_ComparesDecimalsWithADotInACommaCulture()
        {
            System.Globalization.CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
                CBooleanExpression expression = CBooleanExpression.parse("2.5<3");
                expression.resolve();
                Assert.True(expression.boolValue);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void fileFilterExpression_SelectsTheMatchingFiles()
        {
            writeFile("a.txt", "a");
            writeFile("skip_b.txt", "b");
            writeFile("c.log", "c");
            string strSubFile = writeFile(Path.Combine("sub", "d.txt"), "d");

            string strFilter = Path.Combine(m_strDir, "*.txt") + ";TopDirectoryOnly|skip*";
            CFileFilterExpression filter = CFileFilterExpression.parse(strFilter);
            Assert.False(filter.expressesSingleFile);
            Assert.Equal(SearchOption.TopDirectoryOnly, filter.searchOption);
            Assert.Equal(new[] { "skip*" }, filter.fileBlackList);

            string[] files = CDirectoryTool.getFilteredFiles(strFilter).Select(Path.GetFileName).ToArray();
            Assert.Equal(new[] { "a.txt" }, files);

            files = CDirectoryTool.getFilteredFiles(Path.Combine(m_strDir, "*.txt")).Select(Path.GetFileName).OrderBy(f => f).ToArray();
            Assert.Equal(new[] { "a.txt", "d.txt", "skip_b.txt" }, files);

            Assert.True(CFileFilterExpression.parse(strSubFile).expressesSingleFile);
            Assert.True(CAsteriskFilterExpression.isMatch("Device.XML", "*.xml"));
            Assert.False(CAsteriskFilterExpression.isMatch("device.xml.bak", "*.xml"));
        }

        [Fact]
        public void directoryTool_CopiesASingleFileIntoTheTargetDirectory()
        {
            string strFile = writeFile("device.xml", "device");
            string strTarget = Path.Combine(m_strDir, "target");
            CDirectoryTool.copy(strFile, strTarget);
            Assert.Equal("device", File.ReadAllText(Path.Combine(strTarget, "device.xml")));
        }

        [Fact]
        public void tripleDesCryptography_RoundTripsNonAsciiText()
        {
            string strText = "Passwort für Müller";
            Assert.Equal(strText, CTripleDesCryptography.decryptString(CTripleDesCryptography.encryptString(strText)));
        }

        [Fact]
        public void stateMachine_SetsAndRemovesStatesOnItsEvents()
        {
            CStateMachine stateMachine = new CStateMachine();
            List<string> events = new List<string>();
            stateMachine.StateSet += (s, e) => events.Add("set " + e.state);
            stateMachine.StateRemoved += (s, e) => events.Add("removed " + e.state);

            stateMachine.setState(1);
            stateMachine.setState(4);
            Assert.True(stateMachine.isStateSet(1 | 4));
            stateMachine.removeState(1);
            Assert.False(stateMachine.isStateSet(1));
            Assert.True(stateMachine.isStateSet(4));
            stateMachine.reset();
            Assert.False(stateMachine.isStateSet(4));

            Assert.Equal(new[] { "set 1", "set 4", "removed 1", "removed 4" }, events);
        }

        [Fact]
        public void crc16AndSha1PasswordManager_GiveTheirKnownValues()
        {
            // CRC-16 with the reversed polynomial 0xA001 and start value 0xFFFF
            Assert.Equal(0x4B37, CCrc16.calculateCrc(Encoding.ASCII.GetBytes("123456789")));
            string strFile = writeFile("crc.bin", string.Concat(Enumerable.Repeat("123456789", 100)));
            Assert.Equal(CCrc16.calculateCrc(File.ReadAllBytes(strFile)), CCrc16.calculateFileCrc(strFile));

            Assert.Equal("DA00EC2E6FF9ED4D", Sha1PasswordManager.EncryptPassword("secret", "salt"));
            Assert.Equal("DA39A3EE5E6B4B0D", Sha1PasswordManager.EncryptPassword(null, ""));
        }

        [Fact]
        public void languageFiles_ReadTheirTerms()
        {
            CTurboDataSet single = new CTurboDataSet("Texts");
            CTurboDataTable languageTable = new CTurboDataTable("_LANGUAGE");
            languageTable.addColumn("ID");
            languageTable.addColumn("Name");
            languageTable.addRow(new[] { "Title", "Titel" });
            languageTable.addRow(new[] { "Close", "Schließen" });
            single.addTable(languageTable);
            string strSingleFile = Path.Combine(m_strDir, "Texts_deu.xml");
            single.saveXml(strSingleFile);

            SingleLanguageFile singleFile = new SingleLanguageFile();
            singleFile.Load(strSingleFile);
            Assert.Equal("Titel", singleFile.GetLanguageTerm("$Title").GetLanguageString("deu"));
            Assert.Equal("Schließen", singleFile.GetLanguageTerm("Close").GetLanguageString("deu"));
            Assert.Null(singleFile.GetLanguageTerm("Missing"));

            CTurboDataSet multiple = new CTurboDataSet("Texts");
            CTurboDataTable stringsTable = new CTurboDataTable("Strings");
            stringsTable.addColumn("ID");
            stringsTable.addColumn("deu");
            stringsTable.addColumn("eng");
            stringsTable.addRow(new[] { "Title", "Titel", "Title" });
            multiple.addTable(stringsTable);
            string strMultipleFile = Path.Combine(m_strDir, "Texts.xml");
            multiple.saveXml(strMultipleFile);

            MultipleLanguagesFile multipleFile = new MultipleLanguagesFile();
            multipleFile.Load(strMultipleFile);
            LanguageTerm term = multipleFile.GetLanguageTerm("Title");
            Assert.Equal("Titel", term.GetLanguageString("deu"));
            Assert.Equal("Title", term.GetLanguageString("eng"));
            Assert.Equal(2, multipleFile.GetSupportedLanguages().Count());
        }

        [Fact]
        public void asyncActionQueue_RunsQueuedActionsInOrderOnItsThread()
        {
            List<int> order = new List<int>();
            HashSet<int> threadIds = new HashSet<int>();
            IAsyncResult last = null;
            using (CAsyncActionQueue<CAsyncActionQueueThread> queue = new CAsyncActionQueue<CAsyncActionQueueThread>("test queue"))
            {
                for (int i = 0; i < 20; i++)
                {
                    int n = i;
                    last = queue.enqueueAction(new Func<int>(() =>
                    {
                        threadIds.Add(Thread.CurrentThread.ManagedThreadId);
                        order.Add(n);
                        return n * 2;
                    }));
                }
                Assert.True(last.AsyncWaitHandle.WaitOne(5000));
                Assert.Equal(38, last.AsyncState);
            }
            Assert.Equal(Enumerable.Range(0, 20), order);
            Assert.Single(threadIds);
            Assert.DoesNotContain(Thread.CurrentThread.ManagedThreadId, threadIds);
        }
    }
}
