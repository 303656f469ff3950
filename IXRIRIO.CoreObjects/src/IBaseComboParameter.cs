/*
 * Parameter whose entries come from a linked user table, read through a value column and a name
 * column.
 */
namespace IXRIRIO.CoreObjects
{
	public interface IBaseComboParameter : IBaseParameter, ITreeItem
	{
		bool isToggle { get; }

		IBaseUserTable getLinkedTable();

		string getValueColumn();

		string getNameColumn();
	}
}
