/*
 * Directory node: adds and removes invalid and error marks, gives its directory id, and lists the
 * nodes inside it, optionally recursing into subdirectories.
 */
using System.Collections.Generic;

namespace IXRIRIO.CoreObjects
{
	public interface IBaseDirectoryTreeNode : IBaseTreeNode
	{
		void removeInvalid();

		void addInvalid();

		void removeErrorMessage();

		void addErrorMessage();

		int directoryID { get; }

		IList<IBaseTreeNode> getAllTreeNodesInDirectory(bool a_bRekursivOnDirectories);
	}
}
