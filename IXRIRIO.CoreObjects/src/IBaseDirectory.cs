/*
 * Directory in the tree. It has visible, read, write, lock and individual flags with a change
 * event, and dependency lookup by source column. Pre and post hooks for read, write and edit take
 * the pending delayed operations and return an IActionResult. An optional SIF binding is named by
 * assembly and class, with a cyclic action, its period, and parameter lists for create, read,
 * write and each update direction.
 */
using System.Collections.Generic;

namespace IXRIRIO.CoreObjects
{
	public interface IBaseDirectory : ITreeItem
	{
		event TDirectoryFlagsChangedDelegate directoryFlagsChangedEvent;

		IEnumerable<IBaseParameter> getDependentParameters(string a_strSourceCol, TDependencyResolveFlags a_resolveFlags);

		bool individualFlag { get; set; }

		void loadDefaultFlags();

		bool lockedFlag { get; set; }

		IActionResult postEdit(IList<IDelayedOperation> a_delayedOperations);

		IActionResult postRead(IList<IDelayedOperation> a_delayedOperations);

		IActionResult postWrite(IList<IDelayedOperation> a_delayedOperations);

		IActionResult preEdit(IList<IDelayedOperation> a_delayedOperations);

		IActionResult preRead(IList<IDelayedOperation> a_delayedOperations);

		IActionResult preWrite(IList<IDelayedOperation> a_delayedOperations);

		bool readFlag { get; set; }

		void view();

		bool visibleFlag { get; set; }

		bool writeFlag { get; set; }

		// SIF
		IActionResult cyclicAction(IList<IDelayedOperation> a_delayedOperations);

		int cyclicTime { get; }

		bool hasSIF { get; }

		string SIFAssemblyName { get; }

		string SIFClassName { get; }

		IList<ITreeItem> getSIFCreateParams();

		IList<ITreeItem> getSIFUpdateFromSIFParams();

		IList<ITreeItem> getSIFUpdateToSIFParams();

		IList<ITreeItem> getSIFReadParams();

		IList<ITreeItem> getSIFWriteParams();

		IBaseTreeNode currentTreeNode { get; }
	}
}
