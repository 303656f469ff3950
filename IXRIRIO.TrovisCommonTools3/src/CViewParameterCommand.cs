using System.Windows;
using System.Windows.Input;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisCommonTools3
{
	public partial class CView
	{
		/// <summary>
		/// A click on a view parameter's icon opens the directory its Tag names, or executes the
		/// command its Tag holds, through the remote control of the last view built.
		/// </summary>
		private static void viewParameter_MouseDown(object sender, MouseButtonEventArgs e)
		{
			object command = ((FrameworkElement)sender).Tag;
			if (command is ITV4DirectoryTreeNode)
				m_applicationRemoteControl.openDirectory((ITV4DirectoryTreeNode)command);
			else
				m_applicationRemoteControl.executeCommand((string)command);
		}
	}
}
