using System;
using System.IO;
using System.Linq;

namespace IXRIRIO.TroDatabaseCompiler
{
	/// <summary>
	/// Command line of the compiler, run by the build for every database definition the program ships:
	/// TroDatabaseCompiler definition.xml outputFolder [ownLogicAssembly ...]. The database assembly
	/// (named as the definition) and its source are written to the output folder; the assemblies whose
	/// functions the definition links are looked up next to the compiler.
	/// </summary>
	static class CProgram
	{
		static int Main(string[] a_strArgs)
		{
			if (a_strArgs.Length < 2)
			{
				Console.Error.WriteLine("usage: TroDatabaseCompiler definition.xml outputFolder [ownLogicAssembly ...]");
				return 2;
			}
			try
			{
				Directory.CreateDirectory(a_strArgs[1]);
				CCompiler compiler = new CCompiler(CCompiler.TargetPlatform.TROVIS_VIEW);
				compiler.loadXml(a_strArgs[0]);
				compiler.generateSourceCode(Path.Combine(a_strArgs[1], Path.GetFileNameWithoutExtension(a_strArgs[0]) + ".cs"), a_strArgs.Skip(2).ToArray(), "1.0.0.0");
				compiler.compileToFile(false);
				return 0;
			}
			catch (Exception e)
			{
				Console.Error.WriteLine(a_strArgs[0] + ": error: " + e.Message);
				return 1;
			}
		}
	}
}
