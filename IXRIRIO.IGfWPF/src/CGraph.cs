using System;
using System.Windows;
using System.Windows.Media;
using IXRIRIO.IGfAllBase;
using System.Windows.Threading;
using IXRIRIO.CommonWPFControls;

namespace IXRIRIO.IGfWPF
{
	/// <summary>
	/// A abstract graph layer class for a CGraphMainPanel. It has a graph type, and properties assigned by the Graph meta data classes.
	/// </summary>
	public abstract class CGraph : CAxeBoundGraphPanelContent
	{
		public static readonly DependencyProperty foregroundProperty;
		/// <summary>
		/// Registration of dependency property "toggleRender".
		/// </summary>
		private static readonly DependencyProperty toggleRenderProperty;

		/// <summary>
		/// Registration of dependency property "graphName".
		/// </summary>
		public static readonly DependencyProperty graphNameProperty;
		/// <summary>
		/// Registration of dependency property "graphShortName".
		/// </summary>
		public static readonly DependencyProperty graphShortNameProperty;

		/// <summary>
		/// Registration of dependency property "fixedXFormatStringProperty".
		/// </summary>
		public static readonly DependencyProperty fixedXFormatStringProperty;
		/// <summary>
		/// Registration of dependency property "fixedYFormatStringProperty".
		/// </summary>
		public static readonly DependencyProperty fixedYFormatStringProperty;

		private bool m_bIsPreview;
		private bool m_bRenderIsPreviewChange;
		private DateTime m_lastPreviewTime = DateTime.MinValue;
		/// <summary>
		/// 100 ms is both the timer interval and the quiet time after the last render before
		/// preview mode ends.
		/// </summary>
		private static readonly TimeSpan PREVIEW_TIMESPAN = new TimeSpan(0, 0, 0, 0, 100);

		private IGraphMetaData m_graphMetaData;
		/// <summary>
		/// The next two flags are re-entry guards. Each sync direction sets its own flag, so a
		/// change written back to the other side does not echo back again.
		/// </summary>
		bool m_bInGraphMetaDataChanged;
		bool m_bInGraphMetaDataDepPropertyChanged;
		System.Windows.FrameworkElement m_ctrlLegendItem;

		private DispatcherTimer m_previewTimer;

		public IGraphMetaData graphMetaData
		{
			get { return m_graphMetaData; }
			set { 
				// Only the old handler is detached here. The call below sets the dependency
				// properties from the new metadata and subscribes to it.
				if (m_graphMetaData != null)
				{
					((System.ComponentModel.INotifyPropertyChanged)m_graphMetaData).PropertyChanged -= graphMetaDataPropertyChanged;
				}
				m_graphMetaData = value;
				initGraphMetaDataDepPropertyBindings ();
			}
		}

		static CGraph()
		{
			// A private dummy property. Flipping it is the only way invalidateRender forces a new
			// OnRender.
			toggleRenderProperty = DependencyProperty.Register("toggleRender", typeof(bool),
				typeof(CGraph),
				new FrameworkPropertyMetadata(false, 
					FrameworkPropertyMetadataOptions.AffectsRender));
			
			foregroundProperty = DependencyProperty.Register("foreground", typeof(System.Windows.Media.Brush),
				typeof(CGraph), 
				new FrameworkPropertyMetadata(System.Windows.Media.Brushes.Black, 
					FrameworkPropertyMetadataOptions.AffectsRender));
			graphNameProperty = DependencyProperty.Register ("graphName",
				typeof(string),
				typeof(CGraph), 
				new FrameworkPropertyMetadata("", 
					FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(depPropertyChanged)));

			graphShortNameProperty = DependencyProperty.Register ("graphShortName",
				typeof(string),
				typeof(CGraph), 
				new FrameworkPropertyMetadata("", 
					FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(depPropertyChanged)));

			// The format strings use FrameworkPropertyMetadataOptions.None, so changing them alone
			// starts no layout or render.
			fixedXFormatStringProperty = DependencyProperty.Register("fixedXFormatString", typeof(string), 
				typeof(CGraph),
				new FrameworkPropertyMetadata("0.0",
					FrameworkPropertyMetadataOptions.None, new PropertyChangedCallback(depPropertyChanged)));

			fixedYFormatStringProperty = DependencyProperty.Register("fixedYFormatString", typeof(string), 
				typeof(CGraph),
				new FrameworkPropertyMetadata("0.0",
					FrameworkPropertyMetadataOptions.None, new PropertyChangedCallback(depPropertyChanged)));
		}

		/// <summary>
		/// Standard constructor.
		/// </summary>
		public CGraph()
		{
			this.IsVisibleChanged += CGraph_IsVisibleChanged;
			// Every graph starts with default metadata, so m_graphMetaData is never null unless a
			// caller sets null through graphMetaData.
			m_graphMetaData = new CGraphMetaData ();
			initGraphMetaDataDepPropertyBindings ();
		}

		private void initGraphMetaDataDepPropertyBindings()
		{
			this.SetValue(graphNameProperty, m_graphMetaData.graphName);
			this.SetValue(graphShortNameProperty, m_graphMetaData.graphShortName);

			this.SetValue (fixedXFormatStringProperty, m_graphMetaData.fixedXFormatString);
			this.SetValue (fixedYFormatStringProperty, m_graphMetaData.fixedYFormatString);
			this.SetValue(foregroundProperty, new System.Windows.Media.SolidColorBrush(CColorHelper.colorFromString (m_graphMetaData.color)));
			this.SetValue (UIElement.VisibilityProperty, m_graphMetaData.isVisible ? Visibility.Visible : Visibility.Collapsed);

			((System.ComponentModel.INotifyPropertyChanged)m_graphMetaData).PropertyChanged += graphMetaDataPropertyChanged;

		}

		private void graphMetaDataPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// A metadata change caused by depPropertyChanged is ignored here, which stops the two
			// handlers from calling each other.
			if (m_bInGraphMetaDataDepPropertyChanged)
				return;

			m_bInGraphMetaDataChanged = true;

			switch (e.PropertyName)
			{
			case "graphName":
				graphName = m_graphMetaData.graphName;
				break;
			case "graphShortName":
				graphShortName = m_graphMetaData.graphShortName;
				break;
			case "fixedXFormatString":
				fixedXFormatString = m_graphMetaData.fixedXFormatString;
				break;
			case "fixedYFormatString":
				fixedYFormatString = m_graphMetaData.fixedYFormatString;
				break;
			case "color":
				foreground = new System.Windows.Media.SolidColorBrush (CColorHelper.colorFromString (m_graphMetaData.color));
				break;
			case "isVisible":
				this.Visibility = m_graphMetaData.isVisible ? Visibility.Visible : Visibility.Collapsed;
				break;
			}

			m_bInGraphMetaDataChanged = false;
		}

		static void depPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			CGraph graph = (CGraph)d;

			if (graph.m_bInGraphMetaDataChanged)
				return;

			graph.m_bInGraphMetaDataDepPropertyChanged = true;
			switch (e.Property.Name)
			{
			case "graphName":
				graph.m_graphMetaData.graphName = (string)e.NewValue;
				break;
			case "graphShortName":
				graph.m_graphMetaData.graphShortName = (string)e.NewValue;
				break;
			case "fixedXFormatString":
				graph.m_graphMetaData.fixedXFormatString = (string)e.NewValue;
				break;
			case "fixedYFormatString":
				graph.m_graphMetaData.fixedYFormatString = (string)e.NewValue;
				break;
			// No registered dependency property is named "color"; foreground is registered as
			// "foreground". So this branch is never taken, and changing foreground does not write
			// a color back to the metadata.
			case "color":
            {
                if (e.NewValue is System.Windows.Media.SolidColorBrush)
                {
                    Color brushColor = ((System.Windows.Media.SolidColorBrush)e.NewValue).Color;
                    graph.m_graphMetaData.color = CColorHelper.getStringFromColor(brushColor);
                }
                else
                {
                    // Non-solid brushes have no single color, so black is stored instead.
                    graph.m_graphMetaData.color = "0xFF000000";     // for example gradient brush, just default to black
                }
                break;
            }
        }

			graph.m_bInGraphMetaDataDepPropertyChanged = false;
		}

		public string color
		{
			get { return m_graphMetaData.color; }
			// Writes only to the metadata. Its PropertyChanged for "color" then updates
			// foreground.
			set { m_graphMetaData.color = value; }
		}

		/// <summary>
		/// "fixedXFormatString" Fixed X format string property accessor.
		/// </summary>
		public string fixedXFormatString
		{
			get { return (string)GetValue(fixedXFormatStringProperty); }
			set { SetValue(fixedXFormatStringProperty, value); }
		}
		/// <summary>
		/// "fixedYFormatString" Fixed Y format string property accessor.
		/// </summary>
		public string fixedYFormatString
		{
			get { return (string)GetValue(fixedYFormatStringProperty); }
			set { SetValue(fixedYFormatStringProperty, value); }
		}

		public Type legendItemType { get; set; }

		protected override void onHostingPanelChanged (CMainGraphPanel a_oldPanel)
		{
			if (a_oldPanel != null
				&& a_oldPanel.hostingIGfWPF != null) {
				// The legend item moves with the graph. It is removed from the old host's legend
				// before the base class switches panels.
				a_oldPanel.hostingIGfWPF.legendAreaStackPanel.Children.Remove (m_ctrlLegendItem);
			}
			base.onHostingPanelChanged (a_oldPanel);
			if (legendItemType == null)
				return;
			if (hostingGraphPanel != null && hostingGraphPanel.hostingIGfWPF != null) {
				if (m_ctrlLegendItem == null)
					m_ctrlLegendItem = (System.Windows.FrameworkElement)Activator.CreateInstance (legendItemType, this);
				hostingGraphPanel.hostingIGfWPF.legendAreaStackPanel.Children.Add (m_ctrlLegendItem);
			}
		}

		/// <summary>
		/// "foreground" property accessor.
		/// </summary>
		public System.Windows.Media.Brush foreground
		{
			get { return (System.Windows.Media.Brush)GetValue(foregroundProperty); }
			set { SetValue(foregroundProperty, value); }
		}

		/// <summary>
		/// "graphName" Make the graph name accessable.
		/// </summary>
		public string graphName
		{
			get { return (string)GetValue(graphNameProperty); }
			set { SetValue(graphNameProperty, value); }
		}

		/// <summary>
		/// "graphShortName" Make the graph short name accessable.
		/// </summary>
		public string graphShortName
		{
			get { return (string)GetValue(graphShortNameProperty); }
			set { SetValue(graphShortNameProperty, value); }
		}


		/// <summary>
		/// Calls when a dependency property changes so that the panel
		/// can rebuild its visual elements depending on their settings.
		/// </summary>
		protected void invalidateRender()
		{
			// Toggling the value forces AffectsRender whatever its current state.
			this.SetValue(toggleRenderProperty, !(bool)this.GetValue(toggleRenderProperty));
		}

		private void CGraph_IsVisibleChanged (object sender, DependencyPropertyChangedEventArgs e)
		{
			if (IsVisible)
			{
				// A new timer is created on every transition to visible. The earlier one was
				// stopped when the graph was hidden.
				m_previewTimer = new DispatcherTimer (PREVIEW_TIMESPAN, DispatcherPriority.Render, previewTimerTick, Dispatcher);
				m_previewTimer.Start ();
			}
			else
			{
				if (m_previewTimer != null)
					m_previewTimer.Stop ();
			}
			
		}

		private void previewTimerTick(object a_sender, EventArgs a_args)
		{
			// Preview mode ends only after 100 ms with no render. The render that follows is
			// flagged so renderingOccured does not put it back into preview mode.
			if (m_bIsPreview
				&& (DateTime.Now - m_lastPreviewTime) > PREVIEW_TIMESPAN)
			{
				m_bIsPreview = false;
				m_bRenderIsPreviewChange = true;
				invalidateRender();
			}
		}

		/// <summary>
		/// For graph panels which can fast reassamble there graph structure there are two modes rendering mode, preview mode
		/// You can use this to remove unneccecary things in preview mode like cutting lines, or aggregation markers.
		/// </summary>
		/// <value><c>true</c> if is preview; otherwise, <c>false</c>.</value>
		protected bool isPreview
		{
			get
			{
				return m_bIsPreview;
			}
		}

		/// <summary>
		/// This is to be called by the graph class which has implemented preview mode when the rendering code has been called.
		/// </summary>
		protected void renderingOccured()
		{
			// The render started by the timer finishes in full mode. Any later render marks
			// preview again and restarts the quiet period.
			if (m_bRenderIsPreviewChange)
			{
				m_bRenderIsPreviewChange = false;
				return;
			}
			m_lastPreviewTime = DateTime.Now;
			m_bIsPreview = true;
		}

		public bool isVisible
		{
			get { return graphMetaData.isVisible; }
			set { graphMetaData.isVisible = value; }
		}
	}
}
