using System.Linq;

namespace IXRIRIO.CoreObjects
{
	/// <summary>
	/// This interface provides methods that you may want to implement if you have to deal with different versions of your data structure/ database tables.
	/// </summary>
	public interface IBaseVersionTable
	{
		#region properties

		/// <summary>
		/// returns the version number of current version.
		/// </summary>
		int currentVersionNr { get; }
		/// <summary>
		/// returns the index of current version.
		/// </summary>
		int currentVersionIndex { get; }
		/// <summary>
		/// returns the compatible version number range of current version.
		/// </summary>
		string currentVersionRange { get; }
		/// <summary>
		/// returns the smallest compatible version number of current version.
		/// </summary>
		int currentVersionRangeMin { get; }
		/// <summary>
		/// returns the largest compatible version number of current version.
		/// </summary>
		int currentVersionRangeMax { get; }
		/// <summary>
		/// returns the name of current version.
		/// </summary>
		string currentVersionName { get; }
		#endregion properties
		/// <summary>
		/// returns the supported version count of the device.
		/// </summary>
		/// <returns>the counted version count.</returns>
		int getVersionCount();
		/// <summary>
		/// returns the version number of the given index.
		/// </summary>
		/// <param name="a_nIndex">the given index.</param>
		/// <returns>version number of given index.</returns>
		int getVersionNr(int a_nIndex);
		/// <summary>
		/// returns the name of the given index.
		/// </summary>
		/// <param name="a_nIndex">the given index.</param>
		/// <returns>name of given index.</returns>
		string getVersionName(int a_nIndex);
		/// <summary>
		/// returns the index of the given version number.
		/// </summary>
		/// <param name="a_nVersionNr">the given version number.</param>
		/// <returns>index of the given version number.</returns>
		int getVersionIndexForVersionNr(int a_nVersionNr);
		/// <summary>
		/// Returns the compatible version number range of the version at the given index, as text;
		/// the numeric bounds come from the two methods below.
		/// </summary>
		string getVersionRange(int a_nIndex);
		/// <summary>
		/// Returns the smallest compatible version number of the version at the given index, the
		/// per-index counterpart of currentVersionRangeMin.
		/// </summary>
		int getVersionRangeMin(int a_nIndex);
		/// <summary>
		/// Returns the largest compatible version number of the version at the given index, the
		/// per-index counterpart of currentVersionRangeMax.
		/// </summary>
		int getVersionRangeMax(int a_nIndex);
		/// <summary>
		/// Tells whether the version at the given index is released; the fitting and compatible
		/// lookups take a flag to include versions that are not.
		/// </summary>
		bool isVersionReleased(int a_nIndex);
		/// <summary>
		/// Checks whether the current version may be converted to the version at the given index;
		/// the force flag asks for the check to be relaxed.
		/// </summary>
		bool isVersionCompatible(int a_nToVersionIndex, bool a_bForce);

		/// <summary>
		/// checks if current version is compatible to a version from the device.
		/// </summary>
		/// <param name="a_nVersionFromDevice">version number of the device.</param>
		/// <returns>true if current version is compatible to the device's version.</returns>
		bool isVersionInCurrentVersionRange(int a_nVersionFromDevice);
		/// <summary>
		/// checks if current version is compatible to the device's version to add the possible value, range limits and/or default value.
		/// </summary>
		/// <param name="a_nVersionFromDevice">version number of the device.</param>
		/// <returns>true if current versions is compatible to the device's version for possible values, range limits and/or default value of all parameters.</returns>
		bool isVersionInCurrentVersionCompatibilityRange(int a_nVersionFromDevice);
		/// <summary>
		/// returns the version index fitting the given version number of the device.
		/// </summary>
		/// <param name="a_nDeviceVersion"> the version number of the device.</param>
		/// <param name="a_bIncludeNonReleased">behavior if version is forced.</param>
		/// <returns>the version index fitting the given version number of the device, or -1 if not found.</returns>
		int getFittingVersionIndex(int a_nDeviceVersion, bool a_bIncludeNonReleased);
		/// <summary>
		/// returns the version index compatible the given version number of the device.
		/// </summary>
		/// <param name="a_nDeviceVersion">the version number of the device.</param>
		/// <param name="a_bIncludeNonReleased">behavior if version is forced.</param>
		/// <returns>the version index compatible the given version number of the device, or -1 if not compatible.</returns>
		int getCompatibleVersionIndex(int a_nDeviceVersion, bool a_bIncludeNonReleased);
		/// <summary>
		/// This method is called when a database with a different version is loaded.
		/// <para>
		/// You should remove all UserLevels from parameters that are not available in this higher
		/// version because there is no chance to keep compatibility if we remove UserLevels and add it
		/// again later.
		/// </para>
		/// </summary>
		void updateUserLevelInNewVersion();
	}
}
