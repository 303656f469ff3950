using System;
using System.ComponentModel;
using System.Linq;

namespace IXRIRIO.CoreObjects
{
	/// <summary>
	/// Defines the method signature of a parameter value not changed event handler.
	/// </summary>
	/// <param name="a_sender">The parameter that calle the event handler.</param>
	/// <param name="a_args">Arguments from the event.</param>
	public delegate void TParameterValueNotChangedDelegate(IBaseParameter a_sender, EventArgs a_args);

	/// <summary>
	/// Defines the method signature of a parameter value changed event handler.
	/// </summary>
	/// <param name="a_sender">The parameter that calle the event handler.</param>
	/// <param name="a_args">Arguments from the event.</param>
	public delegate void TParameterValueChangedDelegate(IBaseParameter a_sender, EventArgs a_args);

	/// <summary>
	/// Defines the method signature of a parameter flags changed event handler.
	/// </summary>
	/// <param name="a_sender">The parameter that calle the event handler.</param>
	/// <param name="a_args">Arguments from the event.</param>
	public delegate void TParameterFlagsChangedDelegate(IBaseParameter a_sender, EventArgs a_args);

	/// <summary>
	/// Defines the method signature of a directory flagss changed event handler.
	/// </summary>
	/// <param name="a_sender">The directory that calle the event handler.</param>
	/// <param name="a_args">Arguments from the event.</param>
	public delegate void TDirectoryFlagsChangedDelegate(IBaseDirectory a_sender, EventArgs a_args);

	/// <summary>
	/// Defines the method signature of a separator flags changed event handler.
	/// </summary>
	/// <param name="a_sender">The separator that calle the event handler.</param>
	/// <param name="a_args">Arguments from the event.</param>
	public delegate void TSeparatorFlagsChangedDelegate(IBaseSeparator a_sender, EventArgs a_args);

	/// <summary>
	/// Defines the method signature of a tree item flags changed event handler.
	/// </summary>
	/// <param name="a_sender">The tree item that calle the event handler.</param>
	/// <param name="a_args">Arguments from the event.</param>
	public delegate void TTreeFlagsChangedDelegate(IBaseTreeNode a_sender, EventArgs a_args);


	/// <summary>
	/// Defines the method signature of the tree item "about to change value" event handler.
	/// </summary>
	/// <param name="a_sender">The tree item that calle the event handler.</param>
	/// <param name="a_args">Arguments from the event.</param>
	public delegate void TBeforeParameterValueChangedDelegate(IBaseParameter a_sender, CancelEventArgs a_args);

	/// <summary>
	/// Defines the method signature of the tree item "icon index changed" event handler.
	/// </summary>
	/// <param name="a_sender">The tree item that calle the event handler.</param>
	/// <param name="a_args">Arguments from the event.</param>
	public delegate void TIconIndexChangedDelegate(IBaseParameter a_sender, EventArgs a_args);

	/// <summary>
	/// Defines the method signature of the tree item "error message changed" event handler.
	/// </summary>
	/// <param name="a_sender">The tree item that calle the event handler.</param>
	/// <param name="a_args">Arguments from the event.</param>
	public delegate void TErrorMessageChangedDelegate(IBaseParameter a_sender, EventArgs a_args);

}
