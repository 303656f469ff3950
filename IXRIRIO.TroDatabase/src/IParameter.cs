/*
 * Declares contracts for a parameter table and a single parameter, with no behavior of their own.
 * A table belongs to a CVersionTable and exposes its parameters in a SortedList with integer keys,
 * and each parameter refers back to its table through a read-only parent.
 */
using IXRIRIO.TurboDataSet;
using System.Collections.Generic;

namespace IXRIRIO.TroDatabase
{
	public interface IParameterTable
	{
		CVersionTable parent { get; set; }
		string name { get; set; }
		/// <summary>
		/// Only a getter, so implementers own the list and callers add or remove entries instead of
		/// replacing it; the SortedList keeps entries ordered by key.
		/// </summary>
		SortedList<int, IParameter> parameters { get; }
	}
	public interface IParameter
	{
		bool baseDataStorage { get; set; }
		bool changeInfoParam { get; set; }
		CClass Class { get; set; }
		CFunctionLinkedString comment { get; set; }
		CFunctionLinkedString help { get; set; }
		bool configParam { get; set; }
		string consultation { get; set; }
		string aspects { get; set; }
		/// <summary>
		/// Get-only like the other column lists; controller columns hold ControllerColumnType
		/// values instead of strings.
		/// </summary>
		List<ControllerColumnType> controllerColumns { get; }
		CConversion conversion { get; set; }
		int dataAccessTime { get; set; }
		CParameterDataType dataType { get; set; }
		CFunctionLinkedString Default { get; set; }
		bool delayedTransfer { get; set; }
		CFunctionLinkedString dependencyDefault { get; set; }
		CLinkCollection dependencyParams { get; set; }
		CRange dependencyRange { get; set; }
		lstring deviceName { get; set; }
		CFunctionLinkedString edit { get; set; }
		int id { get; set; }
		List<string> mappingColumns { get; }
		CFunctionLinkedString name { get; set; }
		List<string> otherColumns { get; }
		string paramIndexDescription { get; set; }
		IParameterTable parent { get; }
		PersistenceType persistence { get; set; }
		int persistentControllerIndex { get; set; }

		CFunctionDesc postEdit { get; set; }
		CFunctionDesc postRead { get; set; }
		CFunctionDesc postWrite { get; set; }
		CFunctionDesc preEdit { get; set; }
		CFunctionDesc preRead { get; set; }
		CFunctionDesc preWrite { get; set; }
		CRange range { get; set; }
		CLink referenceParam { get; set; }
		CLinkedString shortName { get; set; }
		CState state { get; set; }
		CFunctionLinkedString unit { get; set; }

		/// <summary>
		/// Each lookup takes a column name and returns an int index for that column.
		/// </summary>
		int getControllerColumnIndex(string a_strControllerColumn);
		int getMappingColumnIndex(string a_strMappingColumn);
		int getOtherColumnIndex(string a_strOtherColumn);
		bool isInDevice { get; }
	}
}
