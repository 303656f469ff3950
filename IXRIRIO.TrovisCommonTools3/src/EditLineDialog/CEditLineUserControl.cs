using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using IXRIRIO.IG;
using IXRIRIO.IGfAllBase;
using IXRIRIO.IGfWPF;

namespace IXRIRIO.TrovisCommonTools3.EditLineDialog
{
	/// <summary>Which limits of the axes the user may change.</summary>
	[Flags]
	public enum EEditXYLineFlags
	{
		None = 0,
		EditMinX = 0x01,
		EditMaxX = 0x02,
		EditMinY = 0x04,
		EditMaxY = 0x08
	}

	/// <summary>
	/// Edits the points of a characteristic line: the line drawn over its axes and a table of its
	/// points (x of a locked point is read-only).
	/// </summary>
	public class CEditLineUserControl : UserControl
	{
		public CEditLineUserControl()
		{
			CIGfWPF ctrlGraphPanel = new CIGfWPF() { MinWidth = 300, MinHeight = 300 };
			ctrlGraphPanel.toolbar.Visibility = Visibility.Collapsed;
			ctrlGraphPanel.legendAreaWidth = new GridLength(0);
			ctrlGraphPanel.isLegendAreaVisible = false;
			ctrlGraphPanel.XAxes.Add(xAxe);
			ctrlGraphPanel.YAxes.Add(yAxe);
			graph = new CPointLineGraph { xAxeCore = xAxe.axeCore, yAxeCore = yAxe.axeCore };
			ctrlGraphPanel.foregroundMainGraphPanel.Children.Add(graph);

			DataGrid ctrlPoints = new DataGrid() { ItemsSource = graphData, AutoGenerateColumns = false, CanUserAddRows = false, Margin = new Thickness(5) };
			ctrlPoints.Columns.Add(new DataGridTextColumn() { Header = "X", Binding = new Binding("x") });
			ctrlPoints.Columns.Add(new DataGridTextColumn() { Header = "Y", Binding = new Binding("y") });
			ctrlPoints.BeginningEdit += (s, e) => e.Cancel = e.Column.DisplayIndex == 0 && ((CCharacteristicGraphPoint)e.Row.Item).isXLocked;
			ctrlPoints.CellEditEnding += (s, e) => Dispatcher.BeginInvoke(new Action(updateGraph));

			DockPanel panel = new DockPanel();
			DockPanel.SetDock(ctrlPoints, Dock.Right);
			panel.Children.Add(ctrlPoints);
			panel.Children.Add(ctrlGraphPanel);
			Content = panel;

			graphData.CollectionChanged += (s, e) => updateGraph();
		}

		public string filename { get; set; }
		public bool showArrows { get; set; }
		public bool squareSize { get; set; }
		public bool showGridX { get; set; }
		public bool showGridY { get; set; }
		public bool increasing { get; set; }
		public bool decreasing { get; set; }
		public int minPoints { get; set; }
		public int maxPoints { get; set; }
		public double deltaX { get; set; }
		public double deltaY { get; set; }
		public EEditXYLineFlags editFlags { get; set; }

		public CXAxe xAxe { get; } = new CXAxe();
		public CYAxe yAxe { get; } = new CYAxe();
		public CPointLineGraph graph { get; private set; }
		public ObservableCollection<CCharacteristicGraphPoint> graphData { get; } = new ObservableCollection<CCharacteristicGraphPoint>();

		private void updateGraph()
		{
			graph.dataCore.graphPoints.Clear();
			foreach (CCharacteristicGraphPoint point in graphData)
				graph.dataCore.graphPoints.Add(new TGraphPoint() { x = point.x, y = point.y, isVisible = true });
			graph.dataCore.dataUpdated();
		}
	}
}
