using System;
using System.ComponentModel;
using System.Windows;

namespace IXRIRIO.IGfWPF
{
	/// <summary>
	/// A layer of a CMainGraphPanel drawn against an x and a y axis. It draws itself again whenever
	/// one of its axes changes, and learns its panel when it is added to one.
	/// </summary>
	public abstract class CAxeBoundGraphPanelContent : FrameworkElement
	{
		public static readonly DependencyProperty xAxeCoreProperty = DependencyProperty.Register("xAxeCore", typeof(CAxeCore),
			typeof(CAxeBoundGraphPanelContent), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, axeCoreChanged));
		public static readonly DependencyProperty yAxeCoreProperty = DependencyProperty.Register("yAxeCore", typeof(CAxeCore),
			typeof(CAxeBoundGraphPanelContent), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, axeCoreChanged));

		private CMainGraphPanel m_hostingGraphPanel;

		public CAxeCore xAxeCore
		{
			get { return (CAxeCore)GetValue(xAxeCoreProperty); }
			set { SetValue(xAxeCoreProperty, value); }
		}

		public CAxeCore yAxeCore
		{
			get { return (CAxeCore)GetValue(yAxeCoreProperty); }
			set { SetValue(yAxeCoreProperty, value); }
		}

		/// <summary>
		/// The panel this layer is a child of, or null.
		/// </summary>
		public CMainGraphPanel hostingGraphPanel
		{
			get { return m_hostingGraphPanel; }
		}

		/// <summary>
		/// Called after hostingGraphPanel changed.
		/// </summary>
		protected virtual void onHostingPanelChanged(CMainGraphPanel a_oldPanel)
		{
		}

		protected override void OnVisualParentChanged(DependencyObject oldParent)
		{
			base.OnVisualParentChanged(oldParent);
			CMainGraphPanel oldPanel = m_hostingGraphPanel;
			m_hostingGraphPanel = VisualParent as CMainGraphPanel;
			if (oldPanel != m_hostingGraphPanel)
				onHostingPanelChanged(oldPanel);
		}

		private static void axeCoreChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			CAxeBoundGraphPanelContent content = (CAxeBoundGraphPanelContent)d;
			if (e.OldValue != null)
				((CAxeCore)e.OldValue).axePropertyChanged -= content.axeCore_axePropertyChanged;
			if (e.NewValue != null)
				((CAxeCore)e.NewValue).axePropertyChanged += content.axeCore_axePropertyChanged;
		}

		private void axeCore_axePropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			InvalidateVisual();
		}
	}
}
