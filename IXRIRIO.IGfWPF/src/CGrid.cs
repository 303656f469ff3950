using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;
using IXRIRIO.IGfAllBase;
using IXRIRIO.CommonWPFControls;
using System.Windows.Media.Animation;

namespace IXRIRIO.IGfWPF
{
	/// <summary>
	/// Grid is a data less panel element that draw grasks in this panel. It contains a <see cref="gridMetaData"/> from which you can set X- and Y-axis's grid colors and put a X- or Y-grid to disappear.
	/// </summary>
	public class CGrid : CAxeBoundGraphPanelContent
	{
		/// <summary>
		/// This dependency property is used to specify the visibility of the vertical grids whose value is set by the <see cref="showXGrid"/> property.
		/// </summary>
		public static readonly DependencyProperty showXGridProperty = DependencyProperty.Register("showXGrid", typeof(bool), 
			typeof(CGrid), new FrameworkPropertyMetadata(true,
			FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender,
			new PropertyChangedCallback(gridDepPropertyChanged)));

		/// <summary>
		/// This dependency property is used to specify the visibility of the horizontal grids whose value is set by the <see cref="showYGrid"/> property.
		/// </summary>
		public static readonly DependencyProperty showYGridProperty = DependencyProperty.Register("showYGrid", typeof(bool), 
			typeof(CGrid), new FrameworkPropertyMetadata(true, 
			FrameworkPropertyMetadataOptions.AffectsRender,
			new PropertyChangedCallback(gridDepPropertyChanged)));

		/// <summary>
		/// This dependency property is used to specify the color used to draw the grids which is associated with the <see cref="foreground"/> property.
		/// </summary>
		public static readonly DependencyProperty foregroundProperty = DependencyProperty.Register("foreground", typeof(Brush), typeof(CGrid), 
			new FrameworkPropertyMetadata(Brushes.LightGray, FrameworkPropertyMetadataOptions.AffectsRender,
			new PropertyChangedCallback(gridDepPropertyChanged)));

		/// <summary>
		/// Holts the grid meta data for this instance of grid.
		/// </summary>
		private CGridMetaData m_gridMetaData;


		/// <summary>
		/// The meta data structure used to store grid properties.
		/// </summary>
		public CGridMetaData gridMetaData
		{
			get
			{
				return m_gridMetaData;
			}
			set
			{
				// Only the old metadata is unsubscribed; initGridMetaDataDepPropertyBindings
				// subscribes to the new one and pushes its values into the dependency properties.
				if (m_gridMetaData != null)
					m_gridMetaData.PropertyChanged -= new PropertyChangedEventHandler(gridMetaDataPropertyChanged);
				m_gridMetaData = value;
				initGridMetaDataDepPropertyBindings();
			}
		}

		/// <summary>
		/// These two flags stop the two-way sync between gridMetaData and the dependency properties
		/// from echoing a change back to where it came from.
		/// </summary>
		private bool m_bInGridMetaDataChanged;
		private bool m_bInGridMetaDataDepPropertyChanged;

		/// <summary>
		/// The static initializer of CGrid.
		/// </summary>
		static CGrid()
		{
			
		}

		/// <summary>
		/// Create a default grid whose settings come from a new <see cref="CGridMetaData"/>.
		/// </summary>
		public CGrid()
		{
			m_gridMetaData = new CGridMetaData();
			initGridMetaDataDepPropertyBindings();
		}

		private void initGridMetaDataDepPropertyBindings()
		{
			// Each SetValue here runs gridDepPropertyChanged with no guard flag set, so the values
			// are written straight back into the same metadata.
			this.SetValue(showXGridProperty, m_gridMetaData.showXGrid);
			this.SetValue(showYGridProperty, m_gridMetaData.showYGrid);
			this.SetValue(foregroundProperty, new SolidColorBrush(CColorHelper.colorFromString(m_gridMetaData.color)));
			m_gridMetaData.PropertyChanged += new PropertyChangedEventHandler(gridMetaDataPropertyChanged);
		}

		private void gridMetaDataPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// A metadata change that this grid itself caused from a dependency property callback
			// is ignored.
			if (m_bInGridMetaDataDepPropertyChanged)
				return;
			m_bInGridMetaDataChanged = true;
			switch (e.PropertyName)
			{
			case "showXGrid":
				this.showXGrid = m_gridMetaData.showXGrid;
				break;
			case "showYGrid":
				this.showYGrid = m_gridMetaData.showYGrid;
				break;
			// The string colour is parsed into a new brush on each change; the brush is not frozen
			// here.
			case "color":
				this.foreground = new SolidColorBrush(CColorHelper.colorFromString(m_gridMetaData.color));
				break;
			}
			m_bInGridMetaDataChanged = false;
		}

        private static void gridDepPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			CGrid mySelf = d as CGrid;
			if (mySelf.m_bInGridMetaDataChanged)
				return;
			mySelf.m_bInGridMetaDataDepPropertyChanged = true;
			switch (e.Property.Name)
			{
			case "showXGrid":
				mySelf.m_gridMetaData.showXGrid = (bool)e.NewValue;
				break;
			case "showYGrid":
				mySelf.m_gridMetaData.showYGrid = (bool)e.NewValue;
				break;
			// Only a SolidColorBrush has a single colour to store; any other brush, or null, is
			// stored as opaque black.
			case "foreground":
				if (e.NewValue is SolidColorBrush)
				{
					Color c = (e.NewValue as SolidColorBrush).Color;
					mySelf.m_gridMetaData.color = CColorHelper.getStringFromColor(c);
					break;
				}
                // Fallback colour string for brushes that do not carry a single colour.
                mySelf.m_gridMetaData.color = "0xFF000000";
				break;
			}
			mySelf.m_bInGridMetaDataDepPropertyChanged = false;
		}

		/// <summary>
		/// This property is the proxy property for <see cref="gridMetaData"/>.color.
		/// </summary>
		public string color
		{
			get
			{
				return this.m_gridMetaData.color;
			}
			set
			{
				this.m_gridMetaData.color = value;
			}
		}

		/// <summary>
		/// Wether or not show vertical grids, this property is the proxy property for <see cref="gridMetaData"/>.showXGrid.
		/// </summary>
		public bool showXGrid
		{
			get
			{
				return (bool)GetValue(showXGridProperty);
			}
			set
			{
				SetValue(showXGridProperty, value);
			}
		}

		/// <summary>
		/// Indicates if X grid line should be visible or not.
		/// </summary>
		public bool isXGridVisisble
		{
			// A grid is drawn only when it is switched on and its axis exists, so OnRender can use
			// xAxeCore without a null check.
			get
			{
				return showXGrid && xAxeCore != null;
			}
		}

		/// <summary>
		/// wether or not show horizontal grids, this property is the proxy property for <see cref="gridMetaData"/>.showYGrid.
		/// </summary>
		public bool showYGrid
		{
			get
			{
				return (bool)GetValue(showYGridProperty);
			}
			set
			{
				SetValue(showYGridProperty, value);
			}
		}

		/// <summary>
		/// Indicates if Y grid line should be visible or not.
		/// </summary>
		public bool isYGridVisisble
		{
			get
			{
				return showYGrid && yAxeCore != null;
			}
		}

		/// <summary>
		/// The brush used to draw the grids. This property is the proxy property for <see cref="gridMetaData"/>.color.
		/// </summary>
		public Brush foreground
		{
			get
			{
				return (Brush)GetValue(foregroundProperty);
			}
			set
			{
				SetValue(foregroundProperty, value);
			}
		}

		private void zoomAnimationStarted()
        {
	        // The grid fades to transparent over 500 ms while an axis zooms.
	        DoubleAnimation transparentAnimation = new DoubleAnimation(0.0, new Duration(new TimeSpan(0, 0, 0, 0, 500)));
	        this.BeginAnimation(OpacityProperty, transparentAnimation);
	        // The scales from the start of the zoom are kept, so the lines do not jump as the axis
	        // scales change during the fade.
	        if (xAxeCore != null)
		        m_fAnimatingXScales = xAxeCore.calculatedScales;
	        if (yAxeCore != null)
		        m_fAnimatingYScales = yAxeCore.calculatedScales;
        }

		private void zoomAnimationFinished()
		{
			// Clearing the saved scales first means the fade back in draws the scales of the new
			// zoom.
			m_fAnimatingXScales = null;
			m_fAnimatingYScales = null;
			DoubleAnimation opaqueAnimation = new DoubleAnimation(1.0, new Duration(new TimeSpan(0, 0, 0, 0, 500)));
			this.BeginAnimation(OpacityProperty, opaqueAnimation);
		}

        private IList<Double> m_fAnimatingXScales = null; // hold the scales in X axe used in opacity animation
        private IList<Double> m_fAnimatingYScales = null; // hold the scales in Y axe used in opacity animation
        /// <summary>
        /// Only the change from zero to a nonzero count starts the fade out, so later frames of the
        /// same zoom do not restart it.
        /// </summary>
        private int m_nZoomAxeCount = 0;// number of axes animated at the last render; the fade out starts when this rises from zero.

		/// <summary>
		/// Show horizontal and vertical grid marks.
		/// </summary>
		/// <param name="a_drawingContext">The context that is used to draw the grids.</param>
		protected override void OnRender(DrawingContext a_drawingContext)
		{
            // Runs before drawing so that the saved scales used below match the animation state of
            // this frame.
            checkAnimationState();
			// Lines are drawn across the whole height or width, so the clip keeps them inside the
			// panel.
			a_drawingContext.PushClip(new RectangleGeometry(new Rect(this.RenderSize)));

			Pen pen = new Pen(this.foreground, 1);
			// Both pens are frozen once per render.
			Pen pen_black = new Pen(Brushes.Black, 1.0); pen.Freeze();
			pen_black.Freeze();

			double width = this.ActualWidth;
			double height = this.ActualHeight;
			IList<double> scales;

			if (isXGridVisisble)
			{
                if (m_fAnimatingXScales != null)
	                scales = m_fAnimatingXScales;
                else
	                scales = this.xAxeCore.calculatedScales;
				foreach (double x in scales)
				{
					// Values within the axis precision of zero are skipped here, because the
					// origin gets its own black line below.
					if (Math.Abs(x) < this.xAxeCore.currentPrecition)
						continue;
					double screenX = this.xAxeCore.convertValueToScreenValue(x, width);
					/// draw a vertical line.
                    a_drawingContext.DrawLine(pen, new Point(screenX, 0), new Point(screenX, ActualHeight));
				}
			    double originSX = this.xAxeCore.convertValueToScreenValue(0, width);
			    // The black origin line is drawn only when zero falls inside the panel, from 0 up
			    // to but not including the width.
			    if (originSX >= 0 && originSX < width)
			     	a_drawingContext.DrawLine(pen_black, new Point(originSX, 0), new Point(originSX, ActualHeight));
			}
			
			if (isYGridVisisble)
			{
                if (m_fAnimatingYScales != null)
	                scales = m_fAnimatingYScales;
                else
	                scales = this.yAxeCore.calculatedScales;
				foreach (double y in scales) 
				{
					if (Math.Abs(y) < this.yAxeCore.currentPrecition)
						continue;
					double screenY = this.yAxeCore.convertValueToScreenValue(y, height);
					/// draw a horizontal line.
                    a_drawingContext.DrawLine(pen, new Point(0, screenY), new Point(ActualWidth, screenY));
				}
			    double originSY = this.yAxeCore.convertValueToScreenValue(0, height);
			    // Same rule for the horizontal origin line, checked against the height.
			    if (originSY >= 0 && originSY < height)
			     	a_drawingContext.DrawLine(pen_black, new Point(0, originSY), new Point(ActualWidth, originSY));
			}
			a_drawingContext.Pop();
		}

		private void checkAnimationState()
        {
	        int nAnimatingcount = 0;
	        if (xAxeCore != null && xAxeCore.isAnimated)
		        ++nAnimatingcount;
	        if (yAxeCore  != null && yAxeCore.isAnimated)
		        ++nAnimatingcount;
	        if (nAnimatingcount > 0 && m_nZoomAxeCount == 0)
	        {
		        zoomAnimationStarted();
	        }
	        // This runs on every render without zoom, so the opacity animation to 1.0 is begun
	        // each time; it also clears the saved scales.
	        if (nAnimatingcount == 0)
	        {
		        zoomAnimationFinished();
	        }
	        m_nZoomAxeCount = nAnimatingcount;
        }
	}
}
