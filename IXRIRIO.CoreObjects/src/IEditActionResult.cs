/*
 * Action result that also carries an edit object, as returned by invokeEditActionMethod.
 */
namespace IXRIRIO.CoreObjects
{
	public interface IEditActionResult : IActionResult
	{
		object editObject { get; }
	}
}
