using System;
using System.IO;
using System.Linq;
using System.Reflection;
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

		public CView4DatabaseLoader(string a_strModuleKey, string a_strLanguage, int a_nVersionIndex, int a_nSdcProtocolIndex, int a_nUserLevel, bool a_bInvisibleMessages)
			: base(a_strModuleKey, a_strLanguage, a_nVersionIndex, a_nSdcProtocolIndex, a_nUserLevel)
		{
			m_bInvisibleMessages = a_bInvisibleMessages;
		}

		protected override IMessageBoxProvider createMessageboxProvider()
		{
			return new CView4MessageBoxProvider(m_bInvisibleMessages);
		}
	}

	static class CView4DatabaseLoader
	{
		/// <summary>
		/// The loader of the module's database: the database class is the one of the module's
		/// database assembly (named as its database in the settings) that the kernel can load.
		/// </summary>
		public static ITrovisView4DatabaseLoader create(string a_strModuleFullKey, string a_strLanguage, int a_nVersionIndex, bool a_bInvisibleMessages)
		{
			CTV4ApplicationControlManager.provider = new CWindowsTrovisView4LogicProvider();
			Assembly databaseAssembly = Assembly.Load(CSettingsManager.getModuleDatabaseName(a_strModuleFullKey));
			Type databaseType = databaseAssembly.GetTypes().First(t => !t.IsAbstract && typeof(CTV4BaseDatabase).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null);
			Type loaderType = typeof(CView4DatabaseLoader<>).MakeGenericType(databaseType);
			return (ITrovisView4DatabaseLoader)Activator.CreateInstance(loaderType, a_strModuleFullKey, a_strLanguage, a_nVersionIndex, 0, 0, a_bInvisibleMessages);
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
