using System.Collections.Generic;
namespace IXRIRIO.CoreObjects
{
	/// <summary>
	/// A tree made of nodes over parameters, directories and separators, kept in a dictionary by ID
	/// and in a list.
	/// </summary>
	public interface IBaseTreeTable
	{
		void clearModified();

		bool isModified();

		/// <summary>
		/// Load the defaults of the parameters in the tree.
		/// </summary>
		/// <param name="a_bForce">If true, all parameter loads the
		/// unconditionally their default. If false, only parameters whose
		/// keepUnchangedByLoadingDefaultFlag flag is not set, load the
		/// defaults.</param>
		void loadDefaults(bool a_bForce);

		string name { get; }

		Dictionary<int, IBaseTreeNode> nodeDictionary { get; }

		IRemoveSetList<IBaseTreeNode> nodeList { get; }

		/// <summary>
		/// Returns the ID of the node that follows the given node.
		/// </summary>
		int getNextIDOfNode(IBaseTreeNode a_node);

		void reassignAllValues();

		/// <summary>
		/// One parameter can show up at several nodes, so a list is returned.
		/// </summary>
		IList<IBaseTreeNode> getParameterTreeNodes(IBaseParameter a_parameter);

		IBaseDirectoryTreeNode rootNode { get; }

		/// <summary>
		/// Get all parameters that match the dependency conditions. With the resolve flags the conditions are specified.
		/// </summary>		
		IEnumerable<IBaseParameter> getDependentParameters(string a_strSourceCol, int a_nTID, TDependencyResolveFlags a_resolveFlags);
	}
}
