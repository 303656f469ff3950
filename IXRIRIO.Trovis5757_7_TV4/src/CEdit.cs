using System.Windows.Forms;
using System.Collections.Generic;
using IXRIRIO.CoreObjects;



namespace IXRIRIO.Trovis5757_7_TV4 {
/// <summary>
/// Class for displaying dialogs to edit Trovis5757_7_TV4 data.
/// </summary>
public class CEdit
{

	/// <summary>
	/// Reports that editing binary output assignments is not available on this platform
	/// </summary>
	/// <param name="a_data">The devices to be edited.</param>
	/// <param name="a_applicationInfo">Interface for additional application info</param>
	public static bool EditBinaryOutput( IList< ITreeItem > a_data, IApplicationInfo a_applicationInfo)
	{
		// The message box is modal, so the call returns only after the user dismisses it.
		System.Windows.Forms.MessageBox.Show("Not available on PocketPC.");
		// False tells the caller nothing was changed; the arguments are never read, so any list,
		// including an empty one or null, gets the same result.
		return false;
	}

	/// <summary>
	/// Reports that editing the measured medium travel time is not available on this platform
	/// </summary>
	/// <param name="a_data">The devices to be edited.</param>
	/// <param name="a_applicationInfo">Interface for additional application info</param>
	public static bool EditTravelTime( IList< ITreeItem > a_data, IApplicationInfo a_applicationInfo)
	{
		System.Windows.Forms.MessageBox.Show("Not available on PocketPC.");
		// Same contract as EditBinaryOutput: always false, arguments unused.
		return false;
	}
}



}
