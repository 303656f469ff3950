using System;
using System.Linq;

namespace IXRIRIO.CoreObjects
{
	/// <summary>
	/// Common view of a parameter, directory or separator. Only the flag property matching the
	/// item's kind is expected to be meaningful, and the text value and the double and int values
	/// are alternative views of the item's value.
	/// </summary>
	public interface ITreeItem
	{
		/// <summary>
		/// Each kind has its own flag enum, yet shared bits use the same number in all of them
		/// (Visible 0x08, Locked 0x10, Read 0x20, Write 0x40), so a bit keeps its meaning when read
		/// across kinds.
		/// </summary>
		string name { get; }
		string shortName { get; }
		string comment { get; }
		string help { get; }
		/// <summary>
		/// Range text for display; minValue and maxValue hold the numeric limits that the
		/// LowerLimit and UpperLimit parameter flags refer to.
		/// </summary>
		string rangeString { get; }
		string defaultValue { get; }
		string unit { get; }
		/// <summary>
		/// Name under which the item is exchanged with the device.
		/// </summary>
		string communicationItem { get; }
		string Value { get; set; }
		/// <summary>
		/// TParameterFlags is a bit set whose values are not in numeric order (UpperLimit is
		/// 0x4000, listed after LowerLimit 4), so test members by name rather than by position or
		/// range. Info, written as 0x00001000000, is 0x01000000. Visible documents the item as not
		/// displayed when set. Read must stay unset on databases that did not come from a device,
		/// or loading the default database fails and the database cannot be edited without a
		/// device.
		/// </summary>
		TDirectoryFlags directoryFlags { get; set; }
		TParameterFlags parameterFlags { get; set; }
		TSeparatorFlags separatorFlags { get; set; }
		/// <summary>
		/// Carries the bits common to all three item kinds, using the same values as the
		/// kind-specific enums.
		/// </summary>
		TTreeItemFlags treeItemFlags { get; set; }
		/// <summary>
		/// The double and int values read and write the same value as the text Value in another
		/// type; which conversion and rounding apply is up to the implementation.
		/// </summary>
		double doubleValue { get; set; }
		int intValue { get; set; }
		/// <summary>
		/// Changing the icon index or the error message is announced through the matching
		/// changed-event delegates.
		/// </summary>
		int iconIndex { get; set; }
		string errorMessage { get; set; }
		double minValue { get; }
		double maxValue { get; }
		/// <summary>
		/// The database that owns this item.
		/// </summary>
		IBaseDatabase database { get; }
	}
	/// <summary>
	/// Defines the result the operation of an item, including OK, Abort and Delayed.
	/// </summary>
	public enum TResult
	{
		/// <summary>
		/// Indicates the operation succeeded.
		/// </summary>
		OK,
		/// <summary>
		/// Indicates the operation aborted, whether it was intended by a user or an underlying item.
		/// </summary>
		Abort,
		/// <summary>
		/// Indicates the opeartion requested to delay, and upper level request to do so at the beginning.
		/// </summary>
		Delayed,
	};

	/// <summary>
	/// Describes the various types of items in a tree, for which CoreObjects provides specific classes.
	/// </summary>
	public enum TTreeItemTypes
	{
		/// <summary>
		/// Indicates the item is a <see cref="IBaseParameter">parameter</see>.
		/// </summary>
		Parameter,
		/// <summary>
		/// Indicates the item is a <see cref="IBaseDirectory">directory</see>.
		/// </summary>
		Directory,
		/// <summary>
		/// Indicates the item is a <see cref="IBaseSeparator">separator</see>.
		/// </summary>
		Separator,
		PARAMETER = Parameter,
		Ordner = Directory,
		DIRECTORY = Directory,
	};

	/// <summary>
	/// Defines all apparent properties a parameter can have.
	/// </summary>
	[Flags]
	public enum TParameterFlags
	{
		/// <summary>
		/// None.
		/// </summary>
		None = 0,
		/// <summary>
		/// The parameter's value never crosses its borders or belongs to a valid list.
		/// </summary>
		Invalid = 1,
		/// <summary>
		/// The parameter is modified after loading the value from database, used for setting new loaded parameters active.
		/// </summary>
		Modified = 2,
		/// <summary>
		/// The value has been adjusted to its lower limit.
		/// </summary>
		LowerLimit = 4,
		/// <summary>
		/// The value has been adjusted to its upper limit.
		/// </summary>
		UpperLimit = 0x4000,
		/// <summary>
		/// The parameter will not be displayed in tables, trees, etc.
		/// </summary>
		Visible = 8,
		/// <summary>
		/// The parameter's value will not be changed automatically, e.g. by the <see cref="IBaseBinder">binder</see>.
		/// </summary>
		Locked = 0x0010,
		/// <summary>
		/// The parameter's value is transmittable to a physical device. This bit is used to note if a value
		/// from this device has been read. A database read from file or other not device transferred database
		/// must have this bit unset or the loading of default database will fail or it won't be possible to
		/// edit the database without any device.
		/// </summary>
		Read = 0x0020,
		/// <summary>
		/// The parameter's value has been written to a physical device.
		/// </summary>
		Write = 0x0040,
		/// <summary>
		/// The parameter's value will not be changed internally.
		/// </summary>
		Status = 0x0080,
		/// <summary>
		/// The parameter is marked as being in execution, to notify the device and the device to write data in and to handle these parameters in a special way.
		/// </summary>
		Execute = 0x0100,
		/// <summary>
		/// The parameter needs asynchronous communication...
		/// So <see cref="IBaseDatabaseProvider.writeDatabaseRoot"/> is no wasted time.
		/// </summary>
		Communication = 0x040000,
		/// <summary>
		/// The parameter will not be loaded from default source or device, keeping its value, except in the database file or the database memopen.
		/// </summary>
		KeepUnchangedByLoadingDefault = 0x080000,
		/// <summary>
		/// This parameter is an action parameter.
		/// </summary>
		Action = 0x00800000,
		/// <summary>
		/// The parameter is displayed as a tooltip when the mouse hovers over it (e.g. a <see cref="System.Windows.Forms.TreeNode"/>).
		/// </summary>
		Info = 0x00001000000,
		/// <summary>
		/// The parameter is only directly evaluated wite writing observers.
		/// </summary>
		Direct = 0x02000000,
		/// <summary>
		/// The parameter's dialog only shows the value.
		/// </summary>
		CmgReadOnly = 0x0200,
		/// <summary>
		/// The parameter's dialog lets the value be edited.
		/// </summary>
		CmgReadWrite = 0x0400,
		/// <summary>
		/// The parameter's dialog requires a value.
		/// </summary>
		CmgRequired = 0x0800,
		// The names of the first 5006 versions: shown, greyed out, marked.
		PARAMETERFLAG_VISIBLE = Visible,
		PARAMETERFLAG_DISABLED = Locked,
		PARAMETERFLAG_WARNING = Invalid
	}

	/// <summary>
	/// Defines all apparent properties a separator can have.
	/// </summary>
	[Flags]
	public enum TSeparatorFlags
	{
		/// <summary>
		/// None.
		/// </summary>
		None,
		/// <summary>
		/// The separator will not be displayed in tables, trees, etc.
		/// </summary>
		Visible = 0x00000008
	};
	/// <summary>
	/// Defines all apparent properties a directory can have.
	/// </summary>
	[Flags]
	public enum TDirectoryFlags
	{
		/// <summary>
		/// None.
		/// </summary>
		None,
		/// <summary>
		/// The directory will not be displayed in tables, trees, etc.
		/// </summary>
		Visible = 0x00000008,
		/// <summary>
		/// All children of directory will not be changed automatically, e.g. by the <see cref="IBaseBinder">binder</see>.
		/// </summary>
		Locked = 0x00000010,
		/// <summary>
		/// All children of directory have been read from a physical device.
		/// </summary>
		Read = 0x00000020,
		/// <summary>
		/// All children of directory have been written from a physical device to memory.
		/// </summary>
		Write = 0x00000040,
		/// <summary>
		/// Values of all children will be read from a physical device the first time this directory is accessed.
		/// </summary>
		Individual = 0x00000400,
	};

	/// <summary>
	/// Defines all apparent properties an item (parameter, directory or separator) can have.
	/// </summary>
	[Flags]
	public enum TTreeItemFlags
	{
		/// <summary>
		/// None.
		/// </summary>
		None,
		/// <summary>
		/// The object will not be displayed in tables, trees, etc.
		/// </summary>
		Visible = 0x00000008,
		/// <summary>
		/// The object's value will not be changed automatically, e.g. by the <see cref="IBaseBinder">binder</see>.
		/// </summary>
		Locked = 0x00000010,
		// The name the device modules' edit functions use: a disabled item cannot be edited.
		TIF_DISABLED = Locked,
		/// <summary>
		/// The object's value has been read from a physical device.
		/// </summary>
		Read = 0x00000020,
		/// <summary>
		/// The object's value has been written from a physical device to memory.
		/// </summary>
		Write = 0x00000040,
		// The names of the first 5006 versions: shown, greyed out.
		TREEITEMFLAG_VISIBLE = Visible,
		TREEITEMFLAG_DISABLED = Locked,
		// The names that the emulator IO add-on gives the same rights: every IO shown, inputs
		// written, outputs read, outputs without an input locked.
		MessWertArchivNichtLoeschen = Visible,
		BenutzerSchreibschutz = Write,
		Versteckt = Read,
		ProgrammSchreibschutz = Locked,
		// The names of the database developer's test parameters: shown, read and written; where
		// they appear in a picture is no right of the tree.
		NONVITAL = Visible,
		COMMUNICATION = Read | Write,
		IS_DISPLAYED_IN_PICTURE = None,
		IS_NOT_DISPLAYED_IN_PICTURE = None,
	};

	/// <summary>
	/// Defines parameters types of data source for individual creating of this parameter.
	/// </summary>
	[Flags]
	public enum TParameterDataSource
	{
		/// <summary>
		/// None.
		/// </summary>
		None = 0x00000000,
		/// <summary>
		/// Default source as database default memopen.
		/// </summary>
		Default = 0x00000001,
		/// <summary>
		/// Device source.
		/// </summary>
		Device = 0x00000002,
		DEVICE = Device,
		/// <summary>
		/// memopen, needed to save/load memopen but initiate database objects.
		/// </summary>
		Memopen = 0x00000004,
		/// <summary>
		/// edit memopen for individual editing.
		/// </summary>
		Edit = 0x00000008,
		/// <summary>
		/// IO source.
		/// </summary>
		IO = 0x00000010,
		/// <summary>
		/// file source.
		/// </summary>
		File = 0x00000080,
		/// <summary>
		/// Only viewed while the device was accessed (view access or configuration mode).
		/// </summary>
		eViewAccess = 0x00000020,
		/// <summary>
		/// An upload or a download reported an error for the parameter.
		/// </summary>
		eError = 0x00000040,
		/// <summary>
		/// Changed online (set to its default, minimum or maximum), not yet saved.
		/// </summary>
		onlineButNotSaved = 0x00000100,
		/// <summary>
		/// Read from the device's memory (the device source).
		/// </summary>
		PARAMETER_SOURCE_RAM = Device,
		/// <summary>
		/// Read from the device, consistent with it.
		/// </summary>
		REMOTE_N_CONSISTENT = Device,
		/// <summary>
		/// Loaded from a file that holds what was read from the device.
		/// </summary>
		FILE_N_REMOTE_N_CONSISTENT = File | Device,
		/// <summary>
		/// Set back to the database default (the tree node's own value).
		/// </summary>
		TDS_NODE = Default,
		/// <summary>
		/// Read from the device over its interface.
		/// </summary>
		TDS_SERIAL_INTERFACE = Device,
		/// <summary>
		/// Loaded from a file in the GUI.
		/// </summary>
		GUI_o_CS = File,
	}

	/// <summary>
	/// Defines how dependencies are resolved.
	/// </summary>
	public enum TDependencyResolveFlags
	{
		/// <summary>
		/// only dependencies of the current values
		/// </summary>
		DependentOfCurrentValues,
		/// <summary>
		/// all possible dependencies
		/// </summary>
		AllPossibleDependencies,
		NONE = DependentOfCurrentValues,
		resolveNone = DependentOfCurrentValues,
		REFERENCED = AllPossibleDependencies,
		resolveAll = AllPossibleDependencies,
	}

	/// <summary>
	/// Defines parameter types of string types.
	/// </summary>
	public enum StringType
	{
		/// <summary>
		/// ascii strings
		/// </summary>
		ASCII,
		/// <summary>
		/// unicode with 1 byte
		/// </summary>
		UTF8,
		/// <summary>
		/// unicode with 2 bytes
		/// </summary>
		UTF16, 
	} ;
}
