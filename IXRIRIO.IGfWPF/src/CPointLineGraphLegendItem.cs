using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using IXRIRIO.IGfAllBase;
using IXRIRIO.CommonWPF4Controls;
using DashStyle = IXRIRIO.IGfAllBase.DashStyle;

namespace IXRIRIO.IGfWPF
{

	/// <summary>
	/// Interaction logic for CPointLineGraphLegendItem.xaml
	/// </summary>
	public partial class CPointLineGraphLegendItem : UserControl
	{
		/// <summary>
		/// Changing the graph goes through pointLineGraphChanged, which moves the language
		/// subscription to the new graph and translates this control again.
		/// </summary>
		public static readonly DependencyProperty pointLineGraphProperty = DependencyProperty.Register("pointLineGraph", typeof(CPointLineGraph), /* owner class type */ typeof(CPointLineGraphLegendItem),
			new FrameworkPropertyMetadata(null, /* property metadata */ FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(pointLineGraphChanged)));

		public static readonly DependencyProperty isAlwaysExpandedProperty = DependencyProperty.Register("isAlwaysExpanded", typeof(bool), /* owner class type */ typeof(CPointLineGraphLegendItem),
			new FrameworkPropertyMetadata(false));

		public CPointLineGraphLegendItem()
		{
			init();
		}

		private void init()
		{
			this.InitializeComponent();
			// The combo boxes are filled in code, so their item order is the order shown to the
			// user; the XAML declares them empty.
			m_ctrlDrawPointStyleComboBox.Items.Add(TDrawPointStyles.DPS_circle);
			m_ctrlDrawPointStyleComboBox.Items.Add(TDrawPointStyles.DPS_upTriangle);
			m_ctrlDrawPointStyleComboBox.Items.Add(TDrawPointStyles.DPS_rightTriangle);
			m_ctrlDrawPointStyleComboBox.Items.Add(TDrawPointStyles.DPS_diamond);
			m_ctrlDrawPointStyleComboBox.Items.Add(TDrawPointStyles.DPS_downTriangle);
			m_ctrlDrawPointStyleComboBox.Items.Add(TDrawPointStyles.DPS_rect);
			m_ctrlDrawPointStyleComboBox.Items.Add(TDrawPointStyles.DPS_leftTriangle);
			m_ctrlDrawPointStyleComboBox.Items.Add(TDrawPointStyles.DPS_plus);
			m_ctrlDrawPointStyleComboBox.Items.Add(TDrawPointStyles.DPS_x);
			m_ctrlDrawPointStyleComboBox.Items.Add(TDrawPointStyles.DPS_star);
			m_ctrlDashStyleComboBox.Items.Add(DashStyle.solid);
			m_ctrlDashStyleComboBox.Items.Add(DashStyle.dashes);
			m_ctrlDashStyleComboBox.Items.Add(DashStyle.dots);
			m_ctrlDashStyleComboBox.Items.Add(DashStyle.dashes_dots);
		}

		/// <summary>
		/// Assigning after init() matters: the change callback translates controls that
		/// InitializeComponent creates.
		/// </summary>
		public CPointLineGraphLegendItem(CPointLineGraph a_pointLineGraph)
		{
			init();
			pointLineGraph = a_pointLineGraph;
		}

		/// <summary>
		/// This event is triggered when <see cref="pointLineGraphProperty"/> is modified.
		/// </summary>
		/// <param name="d">The dependency object whose dependency property has been changed.</param>
		/// <param name="e">The event arguments.</param>
		private static void pointLineGraphChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(d as CPointLineGraphLegendItem).onPointLineGraphChanged(e.OldValue as CPointLineGraph);
		}

		/// <summary>
		/// Called when the value of <see cref="pointLineGraph"/> has changed.
		/// </summary>
		/// <param name="a_oldGraph">The previous value of pointLineGraph.</param>
		protected virtual void onPointLineGraphChanged(CPointLineGraph a_oldGraph)
		{
			// Without this unsubscribe, a replaced graph would keep this control alive and keep
			// translating it on its language changes.
			if (a_oldGraph != null)
			{
				a_oldGraph.updateLanguageEvent -= new EventHandler(pointLineGraph_updateLanguageEvent);
			}
			// This dereferences the new graph and its host chain, so it is skipped when
			// pointLineGraph is null.
			if (pointLineGraph != null)
			{
				pointLineGraph.hostingGraphPanel.hostingIGfWPF.rm.translateControl(this);
				pointLineGraph.updateLanguageEvent += new EventHandler(pointLineGraph_updateLanguageEvent);
			}
		}

		private void pointLineGraph_updateLanguageEvent(object sender, EventArgs e)
		{
			pointLineGraph.hostingGraphPanel.hostingIGfWPF.rm.translateControl(this);
		}

		/// <summary>
		/// The graph whose information and properties is shown in this control.
		/// </summary>
		public CPointLineGraph pointLineGraph
		{
			get { return (CPointLineGraph) GetValue(pointLineGraphProperty); }
			set { SetValue(pointLineGraphProperty, value); }
		}

		/// <summary>
		/// True if this expander control should always be shown expanded. False to let the control expand and collapse as its mouse behaviors.
		/// </summary>
		public bool isAlwaysExpanded
		{
			get { return (bool) GetValue(isAlwaysExpandedProperty); }
			set { SetValue(isAlwaysExpandedProperty, value); }
		}

		/// <summary>
		/// Only the line colour picker is wired in the markup; the point colour picker raises
		/// nothing this file handles.
		/// </summary>
		private void m_ctrlForegroundColorPicker_colorChangedEvent(object sender, RoutedPropertyChangedEventArgs<System.Windows.Media.Color> e)
		{
            // The brush is frozen before it is handed to the graph, so it can be shared and never
            // changes afterwards.
            System.Windows.Media.Brush brush = new SolidColorBrush(m_ctrlForegroundColorPicker.SelectedColor);
            brush.Freeze();
            pointLineGraph.foreground = brush;
		}
	}
}
