namespace IXRIRIO.GARNOTEC
{
	/// <summary>
	/// Provides the GUI factory service. The factory may be provided some time during run-time. Before the factory is present, null is returned.
	/// </summary>
	public interface IGUIElementFactoryProvider
	{
		/// <summary>
		/// Gets the GUI factory. May be null when the factory is not yet present.
		/// </summary>
		IGUIElementFactory guiFactory { get; }

		/// <summary>
		/// Occurs when the GUI factory is made available.
		/// </summary>
		event System.EventHandler guiFactoryAvailable;
	}
}
