/*
 * User levels as id and name arrays, with a visibility test per level.
 */
namespace IXRIRIO.CoreObjects
{
	public interface IBaseLevelTable
	{
		int[] ids { get; }

		bool isVisible(int a_nLevel);

		string[] names { get; }
	}
}
