namespace IXRIRIO.GARNOTEC
{
	/// <summary>
	/// Runs its tick action with a specified interval on the main thread of the UI.
	/// </summary>
	public interface IDispatcherTimer
	{
		/// <summary>
		/// Handler that is called periodically with the specified interval.
		/// </summary>
		event System.EventHandler tick;

		/// <summary>
		/// Starts the animation tick.
		/// </summary>
		void startAnimationTick();

		/// <summary>
		/// Starts calling the Tick no matter how heavy the system is loaded.
		/// </summary>
		void startTick(System.TimeSpan a_interval);

		/// <summary>
		/// Returns true when the timer is active.
		/// </summary>
		bool isActive { get; }

		/// <summary>
		/// Stops this instance.
		/// </summary>
		void stop();
	}
}
