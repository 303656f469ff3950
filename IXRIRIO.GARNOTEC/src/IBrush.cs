namespace IXRIRIO.GARNOTEC
{
	/// <summary>
	/// A brush made by the render object factory, used for filling areas and drawing text.
	/// </summary>
	public interface IBrush
	{
	}
}
