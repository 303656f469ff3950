using System;

namespace IXRIRIO.CoreObjects
{
	/// <summary>
	/// String parameter with a byte length limit and a per-character check.
	/// </summary>
	public interface IBaseStringParameter : IBaseParameter, ITreeItem
	{
		StringType stringType { get; }

		/// <summary>
		/// The limit is in bytes, not characters.
		/// </summary>
		int maxStringByteLength { get; }

		/// <summary>
		/// This method returns true if the CHAR is allowed
		/// </summary>
		/// <param name="a_Char">Char</param>
		/// <returns>Result</returns>
		bool isCharInRange(Char a_Char);
	}
}
