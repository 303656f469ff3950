using System.Collections.Generic;

namespace IXRIRIO.TroDatabase
{
	/// <summary>
	/// A parameter of an object: the parameter of the object's parameter table seen under the
	/// object, with the absolute ID (object ID | parameter ID). Everything else is the parameter's
	/// own.
	/// </summary>
	public class CAbsolutObjectParameter : CTroDBObject, IParameter
	{
		public CAbsolutObjectParameter(CObjectParameterEntry a_objectParameterEntry, CParameter a_orgParameter)
		{
			objectParameterEntry = a_objectParameterEntry;
			orgParameter = a_orgParameter;
		}

		public CObjectParameterEntry objectParameterEntry { get; private set; }

		public CParameter orgParameter { get; private set; }

		public override CTroDatabase database
		{
			get { return objectParameterEntry.database; }
		}

		public IParameterTable parent
		{
			get { return objectParameterEntry.parent; }
		}

		public int id
		{
			get { return (int)((uint)objectParameterEntry.id | (uint)orgParameter.id); }
			set { orgParameter.id = (int)((uint)value & ~(uint)objectParameterEntry.id); }
		}

		/// <summary>
		/// The communication address of the object parameter: its absolute ID in hex.
		/// </summary>
		public string commID
		{
			get { return "0x" + id.ToString("x8"); }
		}

		public bool baseDataStorage
		{
			get { return orgParameter.baseDataStorage; }
			set { orgParameter.baseDataStorage = value; }
		}

		public bool changeInfoParam
		{
			get { return orgParameter.changeInfoParam; }
			set { orgParameter.changeInfoParam = value; }
		}

		public CClass Class
		{
			get { return orgParameter.Class; }
			set { orgParameter.Class = value; }
		}

		public CFunctionLinkedString comment
		{
			get { return orgParameter.comment; }
			set { orgParameter.comment = value; }
		}

		public CFunctionLinkedString help
		{
			get { return orgParameter.help; }
			set { orgParameter.help = value; }
		}

		public bool configParam
		{
			get { return orgParameter.configParam; }
			set { orgParameter.configParam = value; }
		}

		public string consultation
		{
			get { return orgParameter.consultation; }
			set { orgParameter.consultation = value; }
		}

		public string aspects
		{
			get { return orgParameter.aspects; }
			set { orgParameter.aspects = value; }
		}

		public CConversion conversion
		{
			get { return orgParameter.conversion; }
			set { orgParameter.conversion = value; }
		}

		public int dataAccessTime
		{
			get { return orgParameter.dataAccessTime; }
			set { orgParameter.dataAccessTime = value; }
		}

		public CParameterDataType dataType
		{
			get { return orgParameter.dataType; }
			set { orgParameter.dataType = value; }
		}

		public CFunctionLinkedString Default
		{
			get { return orgParameter.Default; }
			set { orgParameter.Default = value; }
		}

		public bool delayedTransfer
		{
			get { return orgParameter.delayedTransfer; }
			set { orgParameter.delayedTransfer = value; }
		}

		public CFunctionLinkedString dependencyDefault
		{
			get { return orgParameter.dependencyDefault; }
			set { orgParameter.dependencyDefault = value; }
		}

		public CLinkCollection dependencyParams
		{
			get { return orgParameter.dependencyParams; }
			set { orgParameter.dependencyParams = value; }
		}

		public CRange dependencyRange
		{
			get { return orgParameter.dependencyRange; }
			set { orgParameter.dependencyRange = value; }
		}

		public lstring deviceName
		{
			get { return orgParameter.deviceName; }
			set { orgParameter.deviceName = value; }
		}

		public CFunctionLinkedString edit
		{
			get { return orgParameter.edit; }
			set { orgParameter.edit = value; }
		}

		public CFunctionLinkedString name
		{
			get { return orgParameter.name; }
			set { orgParameter.name = value; }
		}

		public string paramIndexDescription
		{
			get { return orgParameter.paramIndexDescription; }
			set { orgParameter.paramIndexDescription = value; }
		}

		public PersistenceType persistence
		{
			get { return orgParameter.persistence; }
			set { orgParameter.persistence = value; }
		}

		public int persistentControllerIndex
		{
			get { return orgParameter.persistentControllerIndex; }
			set { orgParameter.persistentControllerIndex = value; }
		}

		public CFunctionDesc postEdit
		{
			get { return orgParameter.postEdit; }
			set { orgParameter.postEdit = value; }
		}

		public CFunctionDesc postRead
		{
			get { return orgParameter.postRead; }
			set { orgParameter.postRead = value; }
		}

		public CFunctionDesc postWrite
		{
			get { return orgParameter.postWrite; }
			set { orgParameter.postWrite = value; }
		}

		public CFunctionDesc preEdit
		{
			get { return orgParameter.preEdit; }
			set { orgParameter.preEdit = value; }
		}

		public CFunctionDesc preRead
		{
			get { return orgParameter.preRead; }
			set { orgParameter.preRead = value; }
		}

		public CFunctionDesc preWrite
		{
			get { return orgParameter.preWrite; }
			set { orgParameter.preWrite = value; }
		}

		public CRange range
		{
			get { return orgParameter.range; }
			set { orgParameter.range = value; }
		}

		public CLink referenceParam
		{
			get { return orgParameter.referenceParam; }
			set { orgParameter.referenceParam = value; }
		}

		public CLinkedString shortName
		{
			get { return orgParameter.shortName; }
			set { orgParameter.shortName = value; }
		}

		public CState state
		{
			get { return orgParameter.state; }
			set { orgParameter.state = value; }
		}

		public CFunctionLinkedString unit
		{
			get { return orgParameter.unit; }
			set { orgParameter.unit = value; }
		}

		public List<ControllerColumnType> controllerColumns
		{
			get { return orgParameter.controllerColumns; }
		}

		public List<string> mappingColumns
		{
			get { return orgParameter.mappingColumns; }
		}

		public List<string> otherColumns
		{
			get { return orgParameter.otherColumns; }
		}

		public int getControllerColumnIndex(string a_strControllerColumn)
		{
			return orgParameter.getControllerColumnIndex(a_strControllerColumn);
		}

		public int getMappingColumnIndex(string a_strMappingColumn)
		{
			return orgParameter.getMappingColumnIndex(a_strMappingColumn);
		}

		public int getOtherColumnIndex(string a_strOtherColumn)
		{
			return orgParameter.getOtherColumnIndex(a_strOtherColumn);
		}

		public bool isInDevice
		{
			get { return orgParameter.isInDevice; }
		}
	}
}
