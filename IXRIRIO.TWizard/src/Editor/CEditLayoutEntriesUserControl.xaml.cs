/*
 * A WPF user control edits the entries of a layout table shown in a ListView. It inserts, deletes
 * and reorders entries, keeps their ids ordered, and switches the grid's columns between a choice
 * layout and a conditional layout. Dragging starts with a preview mouse-down that checks the press
 * landed on a ListViewItem. A mouse-move then starts DoDragDrop past the system drag distance,
 * drag-over tints the rows beside the gap, and the drop moves the entry. The ListView selection is
 * mirrored into each entry's highlight property, which is stripped when the table changes or the
 * list hides.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Data;
using IXRIRIO.BaseLayoutEngine.DataModel;
using System.Windows.Media.Effects;
using System.Threading;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.TWizard.DataModel;
using IXRIRIO.BaseLayoutEngine;

namespace IXRIRIO.TWizard.Editor
{
	public partial class CEditLayoutEntriesUserControl : UserControl
	{
		/// <summary>
		/// Set true only when a left press lands on a ListViewItem; reset on mouse-up and when the
		/// properties popup opens. Mouse-move and drop both check it, so a drag that started
		/// anywhere else is ignored.
		/// </summary>
		private bool							m_bDragValid;
		/// <summary>
		/// Press position in ListView coordinates, used for the drag threshold and to find which
		/// row is dragged.
		/// </summary>
		private Point							m_dragStartPoint;
		/// <summary>
		/// Rows tinted during drag-over: the top row sits at the target index and the bottom row is
		/// the one just above it. removeHoverItem restores both rows.
		/// </summary>
		private ListViewItem					m_dragHoverItemTop;
		private ListViewItem					m_dragHoverItemBottom;

		// *** DEPENDENCY PROPERTIES ***
		public static readonly DependencyProperty currentLayoutTablePropery =
			DependencyProperty.Register("currentLayoutTable", typeof(CLayoutTable), typeof(CEditLayoutEntriesUserControl),
			  new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None, new PropertyChangedCallback(currentLayoutTablePropertyChanged)));

		public CLayoutTable	currentLayoutTable
		{
			get { return (CLayoutTable)GetValue(currentLayoutTablePropery); }
			set { SetValue(currentLayoutTablePropery, value); }
		}

		public static readonly DependencyProperty choiceModeProperty =
			DependencyProperty.Register("choiceMode", typeof(bool), typeof(CEditLayoutEntriesUserControl),
			  new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None, new PropertyChangedCallback(choiceModePropertyChanged)));

		public bool choiceMode
		{
			get { return (bool)GetValue(choiceModeProperty); }
			set { SetValue(choiceModeProperty, value); }
		}

		/// <summary>
		/// Strips the highlight properties from the table being replaced so they don't stay on it,
		/// then scrolls the list back to the top.
		/// </summary>
		private static void currentLayoutTablePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((CEditLayoutEntriesUserControl)d).removeAllHighlights(e.OldValue as CLayoutTable);
			((CEditLayoutEntriesUserControl)d).scrollToFirstItem();
		}

		private static void choiceModePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((CEditLayoutEntriesUserControl)d).onChoiceModeChanged();
		}

		/// <summary>
		/// The column set is cleared and rebuilt each time. Choice mode shows ID, type, properties,
		/// value, default and button columns; otherwise it shows condition, type, properties, else,
		/// value and button columns.
		/// </summary>
		private void onChoiceModeChanged()
		{
			m_ctrlGridView.Columns.Clear();
			
			if (choiceMode)
			{
				m_ctrlGridView.Columns.Add(m_ctrlIDGridViewColumn);
				m_ctrlGridView.Columns.Add(m_ctrlTypeGridViewColumn);
				m_ctrlGridView.Columns.Add(m_ctrlPropertiesGridViewColumn);
				m_ctrlGridView.Columns.Add(m_ctrlValueGridViewColumn);
				m_ctrlGridView.Columns.Add(m_ctrlDefaultGridViewColumn);
				m_ctrlGridView.Columns.Add(m_ctrlButtonGridViewColumn); 
			}
			else
			{
				m_ctrlGridView.Columns.Add(m_ctrlConditionGridViewColumn);
				m_ctrlGridView.Columns.Add(m_ctrlTypeGridViewColumn);
				m_ctrlGridView.Columns.Add(m_ctrlPropertiesGridViewColumn);
				m_ctrlGridView.Columns.Add(m_ctrlElseGridViewColumn);
				m_ctrlGridView.Columns.Add(m_ctrlValueGridViewColumn); 
				m_ctrlGridView.Columns.Add(m_ctrlButtonGridViewColumn); 
			}
		}

		public CEditLayoutEntriesUserControl()
		{
			this.InitializeComponent();
			// Needed because the property callback fires only on a change, so the default value of
			// false would otherwise leave the grid without columns.
			onChoiceModeChanged();
		}

		/// <summary>
		/// Walks down through child 0 at each level and scrolls the first ScrollViewer it meets; a
		/// ScrollViewer on another branch is not found.
		/// </summary>
		private void scrollToFirstItem()
		{
			DependencyObject dobj = m_ctrlLayoutEntriesListView;

			while (dobj != null && VisualTreeHelper.GetChildrenCount(dobj) > 0)
			{
				dobj = VisualTreeHelper.GetChild(dobj, 0);
				if (dobj is ScrollViewer)
				{
					(dobj as ScrollViewer).ScrollToTop();
					break;
				}
			}
		}

		private void m_ctrlLayoutTypeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			ComboBox comboBox = (ComboBox)sender;
			// A null selection is ignored, so clearing the combo box never writes a type into the
			// entry.
			if (comboBox.SelectedItem == null)
				return;

			CLayoutEntryType selectedType = (CLayoutEntryType)comboBox.SelectedItem;
			CLayoutTableEntry entry = (CLayoutTableEntry)comboBox.DataContext;

			entry.layoutEntryType = selectedType;
			// Refreshing the default view makes rows that depend on the entry type render again.
			CollectionViewSource.GetDefaultView(currentLayoutTable.layoutEntries).Refresh();
		}

		private void m_ctrlInserBeforeButton_Click(object sender, RoutedEventArgs e)
		{
			CLayoutTableEntry entry = ((FrameworkElement)sender).DataContext as CLayoutTableEntry;
			int index = currentLayoutTable.layoutEntries.IndexOf(entry);
			// New entries always take the first type the table allows.
			CLayoutEntryType type = currentLayoutTable.getPossibleLayoutEntryTypes()[0];
			// Inserting at the clicked row's index places the new entry above it; the handler
			// below uses index + 1 to place it underneath.
			currentLayoutTable.layoutEntries.Insert(index, new CLayoutTableEntry(type, currentLayoutTable));
			checkIDs();
		}

		private void m_ctrlAfterBeforeButton_Click(object sender, RoutedEventArgs e)
		{
			CLayoutTableEntry entry = ((FrameworkElement)sender).DataContext as CLayoutTableEntry;
			int index = currentLayoutTable.layoutEntries.IndexOf(entry);
			CLayoutEntryType type = currentLayoutTable.getPossibleLayoutEntryTypes()[0];
			currentLayoutTable.layoutEntries.Insert(index + 1, new CLayoutTableEntry(type, currentLayoutTable));
			checkIDs();
		}

		/// <summary>
		/// In choice mode, ids are renumbered 0, 1, 2 in list order. Otherwise an id that is
		/// already greater than the previous one is kept, and any other id is bumped to the next
		/// multiple of ten above the previous one. Example: ids 10, 20, 15 give 15 &lt;= 20, so it
		/// becomes (20 / 10) * 10 + 10 = 30.
		/// </summary>
		private void checkIDs()
		{
			int lastID = -1;
			foreach (CLayoutTableEntry entry in currentLayoutTable.layoutEntries)
			{
				if (choiceMode)
				{
					entry.id = lastID + 1;
				}
				else
				{
					if (entry.id <= lastID)
						entry.id = (lastID / 10) * 10 + 10;
				}
				lastID = entry.id;
			}
		}

		private void m_ctrlDeleteButton_Click(object sender, RoutedEventArgs e)
		{
			// The last remaining entry can't be deleted, so the table always keeps at least one
			// row.
			if (currentLayoutTable.layoutEntries.Count == 1)
				return;

			CLayoutTableEntry entry = ((FrameworkElement)sender).DataContext as CLayoutTableEntry;
			currentLayoutTable.layoutEntries.Remove(entry);
		}

		private void m_ctrlPropertiesButton_Click(object sender, RoutedEventArgs e)
		{
			// The press on this button also began inside a row, so the flag is cleared to stop
			// later mouse movement from starting a drag.
			m_bDragValid = false;

			m_ctrlLayoutEntriesListView.SelectedItem = ((FrameworkElement)sender).DataContext;
			
			removeAllHighlights(currentLayoutTable);

			Popup popup = new Popup();
			popup.PopupAnimation = PopupAnimation.Fade;
			popup.AllowsTransparency = true;
			popup.Placement = PlacementMode.Right;
			popup.PlacementTarget = (Button)sender;
			// With StaysOpen false, the popup closes on a click outside it.
			popup.StaysOpen = false;

			Border border = new Border();
			border.Background = SystemColors.WindowBrush;
			border.BorderBrush = SystemColors.ControlDarkBrush;
			border.BorderThickness = new System.Windows.Thickness(1.0);

			CPropertyEditUserControl m_editPropertyUC = new CPropertyEditUserControl();
			// The editor works on the entry bound to the clicked button's row.
			m_editPropertyUC.layoutTableEntry = (CLayoutTableEntry)((Button)sender).DataContext;
			border.Child = m_editPropertyUC;

			popup.Child = border as UIElement;
			popup.IsOpen = true;
		}

		private void m_ctrlMoveNextPage_Click(object sender, RoutedEventArgs e)
		{
			// The linked page is reached through the nearest ancestor editor dialog, and only when
			// the link is set.
			CPageTableLink pageLink = (CPageTableLink)((sender as Button).DataContext as CLayoutTableEntry).Value.entryValue;
			if (pageLink.link != null)
				(CVisualExtention.getVisualParentByType(this, typeof(CTWizardEditorDlg)) as CTWizardEditorDlg).gotoPage(pageLink.link);
		}

		private void m_ctrlMoveToPanel_Click(object sender, RoutedEventArgs e)
		{
			CPanelTable panel = ((sender as Button).DataContext as CLayoutTableEntry).Value.entryValue as CPanelTable;
			if (panel != null)
				(CVisualExtention.getVisualParentByType(this, typeof(CTWizardEditorDlg)) as CTWizardEditorDlg).gotoPanel(panel);
		}

		private void m_ctrlMoveToChoice_Click(object sender, RoutedEventArgs e)
		{
			CChoiceTable choice = (CChoiceTable)((sender as Button).DataContext as CLayoutTableEntry).Value.entryValue;
			if (choice != null)
				(CVisualExtention.getVisualParentByType(this, typeof(CTWizardEditorDlg)) as CTWizardEditorDlg).gotoChoice(choice);
		}

		// DRAGGING ITEMS

		private void m_ctrlLayoutEntriesListView_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// Walks from the hit visual up toward the ListView. Meeting a ContentPresenter first
			// leaves the drag invalid, while meeting a ListViewItem first arms it.
			m_bDragValid = false;

			m_dragStartPoint = e.GetPosition(m_ctrlLayoutEntriesListView);

			HitTestResult result = VisualTreeHelper.HitTest(m_ctrlLayoutEntriesListView, m_dragStartPoint);
			if(result != null)
			{
				for(DependencyObject dobj = result.VisualHit; dobj != null; dobj = VisualTreeHelper.GetParent(dobj))
				{
					if(dobj is ContentPresenter)
						return;	// Inside Scrollbar

					if (dobj is ListViewItem)
					{
						m_bDragValid = true;
						return;
					}
				}
			}
		}

		private void m_ctrlLayoutEntriesListView_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			m_bDragValid = false;
		}

		private void m_ctrlLayoutEntriesListView_PreviewMouseMove(object sender, MouseEventArgs e)
		{
			if (m_bDragValid == false)
				return;

			// Moves that start on a TextBox, Button or Image never begin a drag, so editing and
			// clicking inside rows still work.
			if (e.OriginalSource is TextBox)
				return;

			if (e.OriginalSource is Button)
				return;

			if (e.OriginalSource is Image)
				return;

			// The drag starts only while the left button is held and the pointer has moved past
			// the system minimum on either axis.
			if (e.LeftButton == MouseButtonState.Pressed &&
					(Math.Abs(m_dragStartPoint.X - e.GetPosition(m_ctrlLayoutEntriesListView).X) >
										SystemParameters.MinimumHorizontalDragDistance ||
					Math.Abs(m_dragStartPoint.Y - e.GetPosition(m_ctrlLayoutEntriesListView).Y) >
										SystemParameters.MinimumVerticalDragDistance))
			{
				// Get the dragged ListViewItem
				object itemData = getObjectDataFromPoint(m_dragStartPoint);
				if (itemData != null)
				{
					// DoDragDrop blocks until the drop ends, so the hover tint is removed only
					// after the move is finished.
					m_ctrlLayoutEntriesListView.SelectedItem = null;
					DragDrop.DoDragDrop(m_ctrlLayoutEntriesListView, itemData, DragDropEffects.Move);

					removeHoverItem();
				}
			}
		}

		/// <summary>
		/// Climbs from the hit element until the item container generator recognises a container
		/// and returns its bound item. It returns null when the climb reaches the ListView itself.
		/// </summary>
		private object getObjectDataFromPoint(Point a_point)
		{
			UIElement element = m_ctrlLayoutEntriesListView.InputHitTest(a_point) as UIElement;

			if (element != null)
			{
				object data = DependencyProperty.UnsetValue;
				while (data == DependencyProperty.UnsetValue)
				{
					data = m_ctrlLayoutEntriesListView.ItemContainerGenerator.ItemFromContainer(element);

					if (data == DependencyProperty.UnsetValue)
						element = VisualTreeHelper.GetParent(element) as UIElement;

					if (element == m_ctrlLayoutEntriesListView)
						return null;
				}

				return data;
			}

			return null;
		}

		private void removeHoverItem()
		{
			if (m_dragHoverItemTop != null)
			{
				m_dragHoverItemTop.ClearValue(Control.BackgroundProperty);
				m_dragHoverItemTop = null;
			}

			if (m_dragHoverItemBottom != null)
			{
				m_dragHoverItemBottom.ClearValue(Control.BackgroundProperty);
				m_dragHoverItemBottom = null;
			}
		}

		private void m_ctrlLayoutEntriesListView_DragOverPreview(object sender, DragEventArgs e)
		{
			removeHoverItem();

			int newIndex = getTargetIndex(e);
			ListViewItem itemTop = m_ctrlLayoutEntriesListView.ItemContainerGenerator.ContainerFromIndex(newIndex) as ListViewItem;
			if (itemTop != null)
			{
				// The brush is cloned before its first gradient stop is darkened. This needs the
				// row background to be a LinearGradientBrush with at least three stops, since the
				// bottom row uses stop 2.
				LinearGradientBrush brush = (itemTop.Background as LinearGradientBrush).Clone();
				brush.GradientStops[0].Color = Colors.DarkGray;
				itemTop.Background = brush;
				m_dragHoverItemTop = itemTop;
			}

			--newIndex;

			ListViewItem itemBottom = (newIndex >= 0) ? m_ctrlLayoutEntriesListView.ItemContainerGenerator.ContainerFromIndex(newIndex) as ListViewItem : null;
			if (itemBottom != null)
			{
				LinearGradientBrush brush = (itemBottom.Background as LinearGradientBrush).Clone();
				brush.GradientStops[2].Color = Colors.DarkGray;
				itemBottom.Background = brush;
				m_dragHoverItemBottom = itemBottom;

				Point location = itemBottom.TransformToVisual(m_ctrlLayoutEntriesListView).Transform(new Point(0, itemBottom.ActualHeight));

				// Auto-scroll: when the bottom edge of the row above the gap is within 30 units of
				// the list's bottom, or less than 40 from its top, the list scrolls one unit. The
				// UI thread then sleeps 50 ms, which throttles repeated drag-over events.
				if (location.Y > m_ctrlLayoutEntriesListView.ActualHeight - 30.0f)
				{
					DependencyObject dobj = CVisualExtention.getVisualChildByType(m_ctrlLayoutEntriesListView, typeof(ScrollViewer));
					ScrollViewer scrollViewer = dobj as ScrollViewer;
					if (scrollViewer != null)
					{
						scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset + 1.0f);
						Thread.Sleep(50);
					}
				}

				if (location.Y < 40.0f)
				{
					DependencyObject dobj = CVisualExtention.getVisualChildByType(m_ctrlLayoutEntriesListView, typeof(ScrollViewer));
					ScrollViewer scrollViewer = dobj as ScrollViewer;
					if (scrollViewer != null)
					{
						scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - 1.0f);
						Thread.Sleep(50);
					}
				}
			}

			e.Handled = true;
		}

		/// <summary>
		/// Returns the index of the first realised row whose bottom edge lies below the pointer, or
		/// the entry count when the pointer is past them all. Rows without a container are counted
		/// but not measured. Example: with bottoms at 20, 40 and 60 and the pointer at y 45, it
		/// returns 2.
		/// </summary>
		private int getTargetIndex(DragEventArgs a_dragEventArgs)
		{
			Point point = a_dragEventArgs.GetPosition(m_ctrlLayoutEntriesListView);

			int i = 0;
			foreach (CLayoutTableEntry item in currentLayoutTable.layoutEntries)
			{
				ListViewItem elem = m_ctrlLayoutEntriesListView.ItemContainerGenerator.ContainerFromItem(item) as ListViewItem;
				if (elem == null)
				{
					++i;
					continue;
				}

				Point location = elem.TransformToVisual(m_ctrlLayoutEntriesListView).Transform(new Point(0, elem.ActualHeight));
				if (location.Y > point.Y)
					return i;

				++i;
			}

			return i;
		}

		private void m_ctrlLayoutEntriesListView_Drop(object sender, DragEventArgs e)
		{
			if (m_bDragValid == false)
				return;

			// The dragged object is read as either entry type.
			CLayoutTableEntry item = (e.Data.GetData(typeof(CTWizardLayoutTableEntry)) ?? e.Data.GetData(typeof(CLayoutTableEntry))) as CLayoutTableEntry;

			int startIndex = currentLayoutTable.layoutEntries.IndexOf(item);
			int endIndex = getTargetIndex(e);

			// The target index is counted while the item is still in the list, so moving down
			// needs one subtracted. Example: moving index 1 to target 4 removes it first, then
			// inserts at 3, placing it before the former index 4.
			if(startIndex < endIndex)
				--endIndex;

			if (endIndex != startIndex)
			{
				currentLayoutTable.layoutEntries.RemoveAt(startIndex);
				currentLayoutTable.layoutEntries.Insert(endIndex, item);
			}

			checkIDs();
			CollectionViewSource.GetDefaultView(currentLayoutTable.layoutEntries).Refresh();

			e.Handled = true;
		}

		private void m_ctrlDefaultRadioButton_Checked(object sender, RoutedEventArgs e)
		{
			CLayoutTableEntry entry = (CLayoutTableEntry)((RadioButton)sender).DataContext;
			// The current table must be a choice table here. The view is refreshed only on a real
			// change, so the other default radio buttons update without repeating the refresh.
			CChoiceTable table = (CChoiceTable)currentLayoutTable;
			if (table.defaultValue != entry.id)
			{
				table.defaultValue = entry.id;
				CollectionViewSource.GetDefaultView(currentLayoutTable.layoutEntries).Refresh();
			}
		}

		private void m_ctrlLayoutEntriesListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			setHighlights();
		}

		/// <summary>
		/// Every entry gets a highlight property of "True" or "False" matching the ListView
		/// selection; it is added if missing. Only the first highlight property of an entry is
		/// updated.
		/// </summary>
		private void setHighlights()
		{
			if (currentLayoutTable == null)
				return;

			foreach (CLayoutTableEntry entry in currentLayoutTable.layoutEntries)
			{
				bool isHighlight = m_ctrlLayoutEntriesListView.SelectedItems.Contains(entry);
				bool isFound = false;
				foreach (CProperty property in entry.properties)
				{
					if (property.propertyType == CPropertyType.highlight)
					{
						if (isHighlight == true)
							property.Value = "True";
						else
							property.Value = "False";

						isFound = true;
						break;
					}
				}

				if (isFound == false)
					entry.properties.Add(new CProperty() { propertyType = CPropertyType.highlight, Value = isHighlight.ToString() });
			}
		}

		private void m_ctrlLayoutEntriesListView_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Highlights are applied again when the list shows and stripped when it hides.
			if (IsVisible == true)
				setHighlights();
			else
				removeAllHighlights(currentLayoutTable);
		}

		/// <summary>
		/// Removes only the first highlight property of each entry; a null table does nothing.
		/// </summary>
		private void removeAllHighlights(CLayoutTable a_table)
		{
			if (a_table == null)
				return;

			foreach (CLayoutTableEntry entry in a_table.layoutEntries)
			{
				for (int i = 0; i < entry.properties.Count; ++i)
				{
					if (entry.properties[i].propertyType == CPropertyType.highlight)
					{
						entry.properties.RemoveAt(i);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Filter handlers that each accept only items of one table type.
		/// </summary>
		private void pageTables_Filter(object sender, FilterEventArgs e)
		{
			e.Accepted = e.Item is CPageTable;
		}

		private void choiceTables_Filter(object sender, FilterEventArgs e)
		{
			e.Accepted = e.Item is CChoiceTable;
		}

		private void panelTables_Filter(object sender, FilterEventArgs e)
		{
			e.Accepted = e.Item is CPanelTable;
		}

		/// <summary>
		/// Checking the toggle turns the entry's panel value into a number value, and unchecking
		/// turns it back into a panel value.
		/// </summary>
		private void m_ctrlNumberToggleButton_Checked(object sender, RoutedEventArgs e)
		{
			(((sender as ToggleButton).DataContext as CLayoutTableEntry).Value as CLayoutTableEntryPanelValue).convertToNumberValue();
		}

		private void m_ctrlNumberToggleButton_Unchecked(object sender, RoutedEventArgs e)
		{
			(((sender as ToggleButton).DataContext as CLayoutTableEntry).Value as CLayoutTableEntryPanelValue).convertToPanelValue();
		}
	}
}
