using System.Windows;
using System.Windows.Controls;


namespace IXRIRIO.Common.TypeExtensions
{
	///	<summary>
	///		Provides type extensions for simple tasks directly related to the <see cref="ContextMenu" /> type.
	///	</summary>
	public static class CContextMenuTypeExtensions
	{
		///	<summary>
		///		If the context menu has no items, this will set the <see cref="Visibility" /> property to <see cref="Visibility.Collapsed" />.
		///		
		///		When the context menu is closed, the <see cref="Visibility" /> property is reset to <see cref="Visibility.Visible" />. This is
		///		to allow the context menu to re-open when new items are added (otherwise it would never show at all).
		///	</summary>
		public static void MakeEmptyContextMenuInvisible(this ContextMenu a_ctrlContextMenu)
		{
			// Only an empty menu is hidden; a menu that has items is left untouched and gets no
			// handler.
			if(a_ctrlContextMenu.Items.Count < 1)
			{
				// The handler is attached before collapsing so that the next close restores
				// visibility.
				a_ctrlContextMenu.Closed += ContextMenu_Closed;
				a_ctrlContextMenu.Visibility = Visibility.Collapsed;
			}
		}


		private static void ContextMenu_Closed(object a_sender, RoutedEventArgs a_routedEventArgs)
		{
			ContextMenu ctrl = (ContextMenu)a_sender;

			// Visibility is restored here, otherwise the menu would stay collapsed after items are
			// added later.
			ctrl.Visibility = Visibility.Visible;
			// The handler removes itself, so every empty check attaches exactly one handler.
			ctrl.Closed -= ContextMenu_Closed;
		}
	}
}
