using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IXRIRIO.CommonWPFControls;

namespace IXRIRIO.IGfWPF
{
	/// <summary>
	/// The graph control: a tool bar, the plot with its axes (laid out by CIGfWPFLayoutManager)
	/// and a legend area beside it that the graphs fill with their legend items. A double click on
	/// an axis opens the dialog to edit its window, unless allowEditAxeDialog is off.
	/// </summary>
	public class CIGfWPF : UserControl
	{
		private CIGfWPFLayoutManager m_layoutManager = new CIGfWPFLayoutManager();
		private ColumnDefinition m_legendColumn = new ColumnDefinition() { Width = GridLength.Auto };
		private GridSplitter m_legendSplitter = new GridSplitter() { Width = 4, HorizontalAlignment = HorizontalAlignment.Stretch };
		private ScrollViewer m_legendScrollViewer = new ScrollViewer() { VerticalScrollBarVisibility = ScrollBarVisibility.Auto };

		public CIGfWPF()
		{
			graphAspectRatio = double.NaN;
			allowEditAxeDialog = true;
			rm = CWPFCommonLanguages.rm;

			Grid grid = new Grid();
			grid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
			grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
			grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
			grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
			grid.ColumnDefinitions.Add(m_legendColumn);

			toolbar = new CIGfToolBar(this);
			Grid.SetColumnSpan(toolbar, 3);
			grid.Children.Add(toolbar);

			Grid.SetRow(m_layoutManager, 1);
			grid.Children.Add(m_layoutManager);

			Grid.SetRow(m_legendSplitter, 1);
			Grid.SetColumn(m_legendSplitter, 1);
			grid.Children.Add(m_legendSplitter);

			legendAreaStackPanel = new StackPanel();
			m_legendScrollViewer.Content = legendAreaStackPanel;
			Grid.SetRow(m_legendScrollViewer, 1);
			Grid.SetColumn(m_legendScrollViewer, 2);
			grid.Children.Add(m_legendScrollViewer);

			Content = grid;
			MouseDoubleClick += layoutManager_MouseDoubleClick;
		}

		public CIGfToolBar toolbar { get; private set; }

		/// <summary>
		/// The panel the graphs' legend items are put into.
		/// </summary>
		public StackPanel legendAreaStackPanel { get; private set; }

		public GridLength legendAreaWidth
		{
			get { return m_legendColumn.Width; }
			set { m_legendColumn.Width = value; }
		}

		public bool isLegendAreaResizeable
		{
			get { return m_legendSplitter.Visibility == Visibility.Visible; }
			set { m_legendSplitter.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
		}

		public bool isLegendAreaVisible
		{
			get { return m_legendScrollViewer.Visibility == Visibility.Visible; }
			set { m_legendScrollViewer.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
		}

		public bool allowEditAxeDialog { get; set; }

		/// <summary>
		/// Width / height of the plot area; NaN lets the plot take all the room.
		/// </summary>
		public double graphAspectRatio { get; set; }

		/// <summary>
		/// True gives all axes the same number of scales.
		/// </summary>
		public bool isIsotrope { get; set; }

		/// <summary>
		/// The strings of the legend items and dialogs.
		/// </summary>
		public CWPFLanguageResourceManager rm { get; set; }

		public UIElement titleElement
		{
			get { return m_layoutManager.titleElement; }
			set { m_layoutManager.titleElement = value; }
		}

		public IList<CXAxe> XAxes
		{
			get { return m_layoutManager.XAxes; }
		}

		public IList<CYAxe> YAxes
		{
			get { return m_layoutManager.YAxes; }
		}

		public CMainGraphPanel backgroundMainGraphPanel
		{
			get { return m_layoutManager.backgroundMainGraphPanel; }
			set { m_layoutManager.backgroundMainGraphPanel = value; }
		}

		public CMainGraphPanel foregroundMainGraphPanel
		{
			get { return m_layoutManager.foregroundMainGraphPanel; }
			set { m_layoutManager.foregroundMainGraphPanel = value; }
		}

		/// <summary>
		/// The language of rm; setting it translates the legend items.
		/// </summary>
		public string language
		{
			get { return rm.currentLanguage; }
			set
			{
				rm.setLanguage(value);
				updateLanguage();
			}
		}

		/// <summary>
		/// Translates the legend items again, after rm changed its language.
		/// </summary>
		public void updateLanguage()
		{
			m_layoutManager.updateLanguage();
		}

		internal void invalidateLayout()
		{
			m_layoutManager.InvalidateMeasure();
			m_layoutManager.InvalidateArrange();
		}

		private void layoutManager_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			if (!allowEditAxeDialog)
				return;
			CAxeBase axe = e.OriginalSource as CAxeBase ?? (e.OriginalSource as DependencyObject)?.getVisualParentByType(typeof(CAxeBase)) as CAxeBase;
			if (axe == null)
				return;
			CEditAxeCoreDlg dlg = new CEditAxeCoreDlg(rm, axe.axeCore) { Owner = Window.GetWindow(this) };
			dlg.ShowDialog();
			e.Handled = true;
		}
	}
}
