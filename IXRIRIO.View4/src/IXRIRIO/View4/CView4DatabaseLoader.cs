using System;
using System.IO;
using System.Linq;
using System.Reflection;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TroDatabaseCompiler;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TrovisView4SettingsManager;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.View4
{
	/// <summary>
	/// Loads the chosen module's database for the program; the kernel's messages go to the
	/// program's message boxes.
	/// </summary>
	class CView4DatabaseLoader<TDatabase> : CDatabaseLoader<TDatabase>
		where TDatabase : CTV4BaseDatabase, new()
	{
		private readonly bool m_bInvisibleMessages;
		private readonly IInvokeObject m_invokeObject;

		public CView4DatabaseLoader(string a_strModuleKey, string a_strLanguage, int a_nVersionIndex, int a_nSdcProtocolIndex, int a_nUserLevel, bool a_bInvisibleMessages, IInvokeObject a_invokeObject)
			: base(a_strModuleKey, a_strLanguage, a_nVersionIndex, a_nSdcProtocolIndex, a_nUserLevel)
		{
			m_bInvisibleMessages = a_bInvisibleMessages;
			m_invokeObject = a_invokeObject;
		}

		/// <summary>
		/// With a window the kernel runs on the window's thread (it calls the window's callbacks
		/// through its invoke object), without one on the loader's own logic thread.
		/// </summary>
		protected override IInvokeObject createLogicInvokeObject()
		{
			return m_invokeObject ?? base.createLogicInvokeObject();
		}

		protected override IMessageBoxProvider createMessageboxProvider()
		{
			return m_bInvisibleMessages ? (IMessageBoxProvider)new CHiddenMessageBoxProvider() : new CView4MessageBoxProvider();
		}
	}

	static class CView4DatabaseLoader
	{
		/// <summary>
		/// The loader of the module's database (its short key is the loader's module key): the
		/// class CDatabase of the module's compiled database, named as its database in the
		/// settings.
		/// </summary>
		public static ITrovisView4DatabaseLoader create(string a_strModuleFullKey, string a_strLanguage, int a_nVersionIndex, bool a_bInvisibleMessages, IInvokeObject a_invokeObject = null)
		{
			Type databaseType = loadDatabaseAssembly(a_strModuleFullKey).GetTypes().Single(t => t.Name == "CDatabase");
			Type loaderType = typeof(CView4DatabaseLoader<>).MakeGenericType(databaseType);
			return (ITrovisView4DatabaseLoader)Activator.CreateInstance(loaderType, a_strModuleFullKey.Split('\\')[1], a_strLanguage, a_nVersionIndex, 0, 0, a_bInvisibleMessages, a_invokeObject);
		}

		/// <summary>
		/// The module ships its database as an assembly or as its XML definition; the definition
		/// is compiled (its classes derive from the kernel's) into the module's local files, once
		/// for each change of the definition, as a second program of the module may have it loaded.
		/// </summary>
		private static Assembly loadDatabaseAssembly(string a_strModuleFullKey)
		{
			string strDatabaseName = CSettingsManager.getModuleDatabaseName(a_strModuleFullKey);
			string strModuleDirectory = CSettingsManager.getModuleDirectory(a_strModuleFullKey, true);
			// A compiled database ships in the module's folder or in the program's.
			string strAssemblyPath = Path.Combine(strModuleDirectory, strDatabaseName + ".dll");
			if (!File.Exists(strAssemblyPath))
			{
				strAssemblyPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, strDatabaseName + ".dll");
			}
			if (File.Exists(strAssemblyPath))
			{
				return Assembly.LoadFrom(strAssemblyPath);
			}
			string strDefinitionPath = Path.Combine(strModuleDirectory, strDatabaseName + ".xml");
			strAssemblyPath = Path.Combine(CTV4ApplicationControlManager.provider.getLocalModuleFilesPath(a_strModuleFullKey), strDatabaseName + ".dll");
			if (!File.Exists(strAssemblyPath) || File.GetLastWriteTimeUtc(strDefinitionPath) > File.GetLastWriteTimeUtc(strAssemblyPath))
			{
				CCompiler compiler = new CCompiler(CCompiler.TargetPlatform.TROVIS_VIEW);
				compiler.loadXml(strDefinitionPath);
				compiler.generateSourceCode(Path.ChangeExtension(strAssemblyPath, ".cs"), new[] { "TrovisView4Logic" }, "1.0.0.0");
				compiler.compileToFile(false);
			}
			return Assembly.LoadFrom(strAssemblyPath);
		}

		/// <summary>
		/// The index of a version number in the module's version list, -1 (the newest) for none.
		/// </summary>
		public static int getVersionIndex(string a_strModuleFullKey, string a_strLanguage, string a_strVersionNr)
		{
			int nVersionNr;
			if (a_strVersionNr == null || !int.TryParse(a_strVersionNr, out nVersionNr))
			{
				return -1;
			}
			CVersionXMLParser versions = new CVersionXMLParser(a_strModuleFullKey, a_strLanguage);
			int nIndex = versions.versionInfos.ToList().FindIndex(v => v.version == nVersionNr);
			return nIndex;
		}
	}
}
