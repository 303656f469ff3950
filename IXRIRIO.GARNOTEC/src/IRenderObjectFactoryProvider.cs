namespace IXRIRIO.GARNOTEC
{
	/// <summary>
	/// A service that provides render object factory.
	/// </summary>
	public interface IRenderObjectFactoryProvider
	{
		/// <summary>
		/// Gets the render factory. May be null when the factory is not yet present.
		/// </summary>
		IRenderObjectFactory renderFactory { get;}
	}
}
