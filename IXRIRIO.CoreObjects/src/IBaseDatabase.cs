/*
 * Entry point to the loaded database. It exposes the current tree, main, level and parameter
 * tables and the directory, separator and version tables. It also gives the user level and
 * language with their events, a keyed store of extra values, and the database version.
 */
using System;

namespace IXRIRIO.CoreObjects
{
	public interface IBaseDatabase
	{
		IBaseTreeTable currentTreeTable { get; }

		IBaseDirectoryTable directoryTable { get; }

		IBaseMainTable currentMainTable { get; }

		IBaseLevelTable currentLevelTable { get; }

		string moduleName { get; }

		IBaseSeparatorTable separatorTable { get; }

		int userLevel { get; set; }

		event EventHandler userLevelChangedEvent;

		IBaseVersionTable versionTable { get; }

		IBaseParameterTable currentParameterTable { get; }

		object getAdditionalValue(string a_strTolken);

		void setAdditionalValue(string a_strTolken, object a_object);

		string language { get; }

		event EventHandler languageChangedEvent;

		Version databaseVersion { get; }
	}
}
