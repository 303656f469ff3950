namespace IXRIRIO.PureBaseTools
{
	/// <summary>
	/// A table of strings that stand in for others. The TWizard links editor names it by an
	/// alias and calls none of its members.
	/// </summary>
	public class CReplacedStringTable
	{
	}
}
