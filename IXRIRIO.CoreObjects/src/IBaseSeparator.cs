namespace IXRIRIO.CoreObjects
{
	/// <summary>
	/// Separator element of the tree; only its visibility can be changed.
	/// </summary>
	public interface IBaseSeparator : ITreeItem
	{
		/// <summary>
		/// Writes the default flags from the database into the instance of the separator
		/// </summary>
		void loadDefaultFlags();

		event TSeparatorFlagsChangedDelegate separatorFlagsChangedEvent;

		bool visibleFlag { get; set; }

		IBaseTreeNode currentTreeNode { get; }
	}
}
