using IXRIRIO.View4;
using Xunit;

namespace View4.Tests
{
	/// <summary>
	/// The program's start: the command line as App reads it.
	/// </summary>
	public class View4StartTests
	{
		[Fact]
		public void commandLine_givesFileModuleUserAndJobs()
		{
			CCommandLineParser parser = new CCommandLineParser(new[] { "/DB", "Mod:3", "/u", "admin:pa:ss", "/l", "deu", "/r", "/w", "/save", "Out.tro", "/export", "Out.xml", "/s", "/im", "In.tro" });
			Assert.Equal("In.tro", parser.fileName);
			Assert.Equal("Mod", parser.moduleKey);
			Assert.Equal("3", parser.version);
			Assert.Equal("admin", parser.userLevel);
			Assert.Equal("pa:ss", parser.userLevelPassword);
			Assert.Equal("deu", parser.language);
			Assert.True(parser.read && parser.write && parser.invisible && parser.invisibleMessages);
			Assert.Equal("Out.tro", parser.saveFileName);
			Assert.Equal("Out.xml", parser.exportFileName);
			Assert.False(parser.print);
		}

		[Fact]
		public void commandLine_rulesOfSwitches()
		{
			// a value switch at the end has no value; /im counts only with /s or /e; /pdlg prints too
			CCommandLineParser parser = new CCommandLineParser(new[] { "/im", "/pdlg", "/converttoversion", "x", "/db" });
			Assert.Null(parser.moduleKey);
			Assert.False(parser.invisibleMessages);
			Assert.True(parser.print && parser.printWithDialog);
			Assert.Equal(0, parser.convertToVersion);
			Assert.Null(parser.version);
			Assert.Null(parser.fileName);
		}
	}
}
