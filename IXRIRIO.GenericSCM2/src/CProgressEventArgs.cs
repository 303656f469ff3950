using System;

namespace IXRIRIO.GenericSCM2
{
	/// <summary>
	/// Called by a communication module while it reads or writes a parameter list.
	/// </summary>
	public delegate void ProgressDelegate(object a_sender, CProgressEventArgs a_args);

	/// <summary>
	/// One progress report of a read or write. The receiver sets cancel to stop the action;
	/// a module honours it at a safe point, where stopping leaves the device consistent.
	/// </summary>
	public class CProgressEventArgs : EventArgs
	{
		public CProgressEventArgs()
			: this(true)
		{
		}

		public CProgressEventArgs(bool a_bIsSafePoint)
		{
			isSafePoint = a_bIsSafePoint;
		}

		/// <summary>
		/// The action name handed to readParametersFromDeviceAsync or writeParametersToDeviceAsync
		/// </summary>
		public string actionName { get; set; }

		/// <summary>
		/// Set by the receiver to stop the action
		/// </summary>
		public bool cancel { get; set; }

		/// <summary>
		/// True where the action may be stopped
		/// </summary>
		public bool isSafePoint { get; private set; }
	}
}
