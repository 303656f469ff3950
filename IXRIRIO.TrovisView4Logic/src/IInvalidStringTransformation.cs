namespace IXRIRIO.TrovisView4Logic
{
	/// <summary>
	/// Turns a string that may hold forbidden characters into a valid one (e.g. a file name).
	/// </summary>
	public interface IInvalidStringTransformation
	{
		string getValidString(string a_strPossibleInvalidString);
	}
}
