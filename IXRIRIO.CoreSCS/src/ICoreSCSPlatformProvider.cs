using IXRIRIO.GenericSCM2;

namespace IXRIRIO.CoreSCS
{
	/// <summary>
	/// interface implemented by the callling program. used to get access to all accessible SCMs (src: COM interop objects; tgt: .NET object creation)
	/// </summary>
    public interface ICoreSCSPlatformProvider
	{
		/// <summary>
		/// creates a new instance of a scm sorce code based module
		/// </summary>
		/// <param name="a_strTypeName">type name of SCM to instantiate</param>
		/// <returns>SCM interface for the created module</returns>
		ISCM createNewSCMInstance(string a_strTypeName);
	}
}
