using System;
using System.Windows;
using System.Windows.Media;
using IXRIRIO.IGfAllBase;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Collections;

namespace IXRIRIO.IGfWPF
{
	/// <summary>
	/// A helper control which encapsulates layouting handling for the IGFWPF control, so
	/// that this class is not cluttered with layout stuff and just handles non-layouting stuff.
	/// </summary>
	public class CIGfWPFLayoutManager : FrameworkElement
	{
		/// <summary>
		/// The title element which CIGfWPFLayoutManager can layout, or not in the future
		/// </summary>
		private UIElement m_ctrlTitleElement;
		/// <summary>
		/// The main graph panel of CIGfWPFLayout Manager the bottom graph panel in the z-order that is used for the background color.
		/// </summary>
		private CMainGraphPanel m_ctrlBackgroundMainGraphPanel;
		/// <summary>
		/// The main graph panel of CIGfWPFLayout Manager the topmst pane, above every other graph, element that is within here.
		/// </summary>
		private CMainGraphPanel m_ctrlForegroundMainGraphPanel;

		ObservableCollection<CYAxe> m_YAxes = new ObservableCollection<CYAxe>();
		ObservableCollection<CXAxe> m_XAxes = new ObservableCollection<CXAxe>();

		/// <summary>
		/// Visual child and logical child conllection of this class. This contains a reserved ordering and which are layed out and rendered
		/// childs of this control.
		/// </summary>
		private UIElementCollection m_UIElements;

		private double m_fInnerBottom;
		private double m_fInnerTop;
		private double m_fInnerLeft;
		private double m_fInnerRight;

		public CIGfWPFLayoutManager ()
		{
			m_XAxes.CollectionChanged += m_XAxes_CollectionChanged;
			m_YAxes.CollectionChanged += m_YAxes_CollectionChanged;
			m_ctrlBackgroundMainGraphPanel = new CMainGraphPanel ();
			m_ctrlForegroundMainGraphPanel = new CMainGraphPanel ();
			m_ctrlBackgroundMainGraphPanel.Background = Brushes.White;

			m_UIElements = new UIElementCollection (this, this);
		}

		public UIElement titleElement {
			get { return m_ctrlTitleElement; }
			set { 
				if (m_ctrlTitleElement != value) {
					m_ctrlTitleElement = value; 
					rebuildUIElementCollection ();
				}
			}
		}

		private void rebuildUIElementCollection ()
		{
			m_UIElements.Clear ();
			m_UIElements.Add (m_ctrlBackgroundMainGraphPanel);
			// The order added here is the z-order: background panel at the bottom, then title, X
			// axes, Y axes, and the foreground panel on top.
			m_ctrlBackgroundMainGraphPanel.hostingIGfWPF = hostingIGfWPF;
			if (m_ctrlTitleElement != null)
				m_UIElements.Add (m_ctrlTitleElement);
			foreach (CXAxe item in m_XAxes) {
				m_UIElements.Add (item);
				item.hostingIGfWPF = hostingIGfWPF;
				item.avoidAxeTextCollision = false;
			}
			bool first = true;
			bool fisrtRight = true;
			foreach (CYAxe item in m_YAxes) {
				m_UIElements.Add (item);
				item.hostingIGfWPF = hostingIGfWPF;
				if (item.yAxePlacement == TYAxePlacement.Left){
					// Only the first left and first right Y axis are inner, meaning they touch the
					// plot area. The others stack outwards.
					item.isInner = first;
					first = false;
				} else {
					item.isInner = fisrtRight;
					fisrtRight = false;
				}
			}
			// if there are any y axes to the right let the first x axe avoid a collision of its labels with
			// the y axe scales
			if (!fisrtRight &&
                 m_XAxes.Count > 0) {
				// Only the innermost X axis sits next to the right Y axis labels, so it alone
				// avoids colliding with them.
				m_XAxes [0].avoidAxeTextCollision = true;
			}
			m_UIElements.Add (m_ctrlForegroundMainGraphPanel);
			m_ctrlForegroundMainGraphPanel.hostingIGfWPF = hostingIGfWPF;
		}

		protected override System.Collections.IEnumerator LogicalChildren {
			get {
				return m_UIElements.GetEnumerator ();
			}
		}

		protected override int VisualChildrenCount {
			get {
				return m_UIElements.Count;
			}
		}

		protected override System.Windows.Media.Visual GetVisualChild (int index)
		{
			return m_UIElements [index];
		}

		private CIGfWPF hostingIGfWPF {
			get { 
				// The host is found by walking logical parents. It is null until this control sits
				// inside a CIGfWPF, so it is re-propagated on parent changes.
				for (FrameworkElement curParent = this; curParent != null; curParent = curParent.Parent as FrameworkElement) {
					if (curParent is CIGfWPF)
						return curParent as CIGfWPF;
				}
				return null;
			}
		}


		protected override void OnVisualParentChanged (DependencyObject oldParent)
		{
			base.OnVisualParentChanged (oldParent);
			m_ctrlBackgroundMainGraphPanel.hostingIGfWPF = hostingIGfWPF;
			m_ctrlForegroundMainGraphPanel.hostingIGfWPF = hostingIGfWPF;

			foreach (var item in m_XAxes) {
				item.hostingIGfWPF = hostingIGfWPF;
			}
			foreach (var item in m_YAxes) {
				item.hostingIGfWPF = hostingIGfWPF;
			}
		}



		void m_XAxes_CollectionChanged (object sender, NotifyCollectionChangedEventArgs e)
		{
			rebuildUIElementCollection ();
		}

		void m_YAxes_CollectionChanged (object sender, NotifyCollectionChangedEventArgs e)
		{
			rebuildUIElementCollection ();
		}

		internal void updateLanguage ()
		{
			m_ctrlBackgroundMainGraphPanel.updatedLanguage ();
			m_ctrlForegroundMainGraphPanel.updatedLanguage ();
		}

		internal IList<CYAxe> YAxes {
			get {
				return m_YAxes;
			}
		}

		internal IList<CXAxe> XAxes {
			get {
				return m_XAxes;
			}
		}

		internal CMainGraphPanel backgroundMainGraphPanel {
			get {
				return m_ctrlBackgroundMainGraphPanel;
			}
			set {
				if (m_ctrlBackgroundMainGraphPanel != value) {
					m_ctrlBackgroundMainGraphPanel = value;
					if (m_ctrlBackgroundMainGraphPanel != null)
						m_ctrlBackgroundMainGraphPanel.hostingIGfWPF = hostingIGfWPF;
					rebuildUIElementCollection ();
				}
			}
		}

		internal CMainGraphPanel foregroundMainGraphPanel {
			get {
				return m_ctrlForegroundMainGraphPanel;
			}
			set {
				if (m_ctrlForegroundMainGraphPanel != value) {
					m_ctrlForegroundMainGraphPanel = value;
					if (m_ctrlForegroundMainGraphPanel != null)
						m_ctrlForegroundMainGraphPanel.hostingIGfWPF = hostingIGfWPF;
					rebuildUIElementCollection ();
				}
			}
		}


		protected override Size MeasureOverride (Size a_availableSize)
		{
			foreach (var item in m_XAxes) {
				item.Measure (a_availableSize);
			}
			foreach (var item in m_YAxes) {
				item.Measure (a_availableSize);
			}

			if (m_ctrlTitleElement != null)
				m_ctrlTitleElement.Measure (a_availableSize);

			m_ctrlBackgroundMainGraphPanel.Measure(a_availableSize);
			m_ctrlForegroundMainGraphPanel.Measure(a_availableSize);

			// can not measure the panels now start with the default size and try to fit at a pass in arrange
			if (Double.IsInfinity (a_availableSize.Height)) {
				if (hostingIGfWPF == null)
					a_availableSize = new Size (a_availableSize.Width, 300.0);
				else
					a_availableSize = new Size (a_availableSize.Width, hostingIGfWPF.MinHeight);
			}
			if (Double.IsInfinity (a_availableSize.Width)) {
				if (hostingIGfWPF == null)
					a_availableSize = new Size (300.0, a_availableSize.Height);
				else
					a_availableSize = new Size (hostingIGfWPF.MinWidth, a_availableSize.Height);
			}
			return a_availableSize;
		}

		protected override Size ArrangeOverride (Size a_finalSize)
		{
			foreach (var item in XAxes) {
				// The scale limits are reset before every arrange. Otherwise the isotrope limit
				// from the previous pass would prevent the counts from ever growing again.
				item.axeCore.maxScalesCount = Int32.MaxValue;
			}
			foreach (var item in YAxes) {
				item.axeCore.maxScalesCount = Int32.MaxValue;
			}
			preArrange (a_finalSize);

			if (hostingIGfWPF != null) {
				
				if (!Double.IsNaN (hostingIGfWPF.graphAspectRatio)) {
					double width = m_fInnerRight - m_fInnerLeft;
					double height = m_fInnerBottom - m_fInnerTop;
					// Whichever side is too long is cut by the surplus and layout is recomputed.
					// For example, a 400x200 inner area at ratio 1 trims 200 px of width.
					if (width / height > hostingIGfWPF.graphAspectRatio) {
						// adjust width
						double widthNeed = width - height * hostingIGfWPF.graphAspectRatio;
						// This is overwritten when preArrange recomputes the inner bounds from the
						// reduced size.
						m_fInnerRight -= widthNeed; // ignore the y axes
						a_finalSize = new Size (a_finalSize.Width - widthNeed, a_finalSize.Height);
						preArrange (a_finalSize);
					} else {
						// adjust height
						double heightNeed = height - width / hostingIGfWPF.graphAspectRatio;

						m_fInnerBottom -= heightNeed;
						a_finalSize = new Size (a_finalSize.Width, a_finalSize.Height - heightNeed);
						preArrange (a_finalSize);
					}
				}

				if (hostingIGfWPF.isIsotrope) {
					int minScaleCount = Int32.MaxValue;
					// adjust the scale count for the y axes between 0 and the arrangeSize.Height
					foreach (var item in XAxes)
						minScaleCount = Math.Min (item.axeCore.currentScalesCount, minScaleCount);
					foreach (var item in YAxes)
						minScaleCount = Math.Min (item.axeCore.currentScalesCount, minScaleCount);

					foreach (var item in XAxes) {
						item.axeCore.maxScalesCount = minScaleCount;
					}
					foreach (var item in YAxes) {
						item.axeCore.maxScalesCount = minScaleCount;
					}
					preArrange (a_finalSize);
				}
			}

			// Shrinking can invert the bounds. They are collapsed to zero size so no Rect gets a
			// negative extent.
			if (m_fInnerTop > m_fInnerBottom) {
				m_fInnerBottom = m_fInnerTop;
			}
			if (m_fInnerLeft > m_fInnerRight) {
				m_fInnerRight = m_fInnerLeft;
			}
			arrangeChilds (a_finalSize);
			return a_finalSize;
		}


		private void arrangeChilds (Size a_finalSize)
		{

			double left = m_fInnerLeft;
			bool firstLeft = true;
			double right = m_fInnerRight;
			bool firstRight = true;
			foreach (CYAxe yAxe in m_YAxes) {
				if (yAxe.yAxePlacement == TYAxePlacement.Left) {
					if (firstLeft) {
						// The first left axis is placed so that its XMiddle lies on m_fInnerLeft.
						// Each further axis sits directly to the left of the previous one.
						left += yAxe.arrangeSize.Width - yAxe.XMiddle;
						firstLeft = false;
					}
					Rect r = new Rect (
						         new Point (left - yAxe.arrangeSize.Width, m_fInnerTop - yAxe.innerTop),
						         yAxe.arrangeSize
					         );
					yAxe.Arrange (r);
					left -= yAxe.arrangeSize.Width;
				} else {
					
					if (firstRight) {
						right -= yAxe.XMiddle;
						firstRight = false;
					}
					// The first right axis is shifted by its XMiddle so that its tick line lies on
					// m_fInnerRight.
					yAxe.Arrange (new Rect (new Point (right, m_fInnerTop - yAxe.innerTop), yAxe.arrangeSize));
					right += yAxe.arrangeSize.Width;
				}
			}
			double bottom = m_fInnerBottom;
			if (m_XAxes.Count > 0) {
				// The first X axis is shifted up by YMiddle so its axis line lies on the inner
				// bottom. The others follow below it.
				bottom -= m_XAxes [0].YMiddle;
				foreach (CXAxe xAxe in m_XAxes) {
					xAxe.Arrange (new Rect (new Point (0, bottom), new Size (a_finalSize.Width, xAxe.measureHeight)));
					bottom += xAxe.measureHeight;
				}
			}
			if (m_ctrlTitleElement != null) {
				m_ctrlTitleElement.Arrange (new Rect (new Point (m_fInnerLeft, 0), new Size (m_fInnerRight - m_fInnerLeft, m_fInnerTop)));
			}
			m_ctrlBackgroundMainGraphPanel.Arrange (
				new Rect (
					new Point (m_fInnerLeft, m_fInnerTop),
					new Point (m_fInnerRight, m_fInnerBottom)
				)
			);
			m_ctrlForegroundMainGraphPanel.Arrange (
				new Rect (
					new Point (m_fInnerLeft, m_fInnerTop),
					new Point (m_fInnerRight, m_fInnerBottom)
				)
			);
		}

		private void preArrange (Size a_finalSize)
		{
			double height = 0.0;
			foreach (CXAxe item in m_XAxes) {	// only the first will reuturn NaN as Y middle see CAxeBase for detail
				height += item.measureHeight;
			}
			if (m_XAxes.Count > 0)
				height -= m_XAxes [0].YMiddle;	// correct the height since only the first axe touches the bottom, the middle axe does not
			m_fInnerTop = 0;
			if (m_ctrlTitleElement != null)
				m_fInnerTop = m_ctrlTitleElement.DesiredSize.Height;
			foreach (CYAxe yAxe in m_YAxes) {
				// The plot top is the largest of the title height and every Y axis innerTop, so
				// every axis label fits above the plot.
				m_fInnerTop = Math.Max (m_fInnerTop, yAxe.innerTop);
			}
			double calculatedHeight = a_finalSize.Height - m_fInnerTop - height;
			m_fInnerBottom = calculatedHeight + m_fInnerTop;
			if (m_fInnerTop > m_fInnerBottom) {
				m_fInnerBottom = m_fInnerTop;
			}
			// The bottom was already clamped. A negative height is also raised to 0 before it is
			// passed to the Y axes.
			if (calculatedHeight < 0.0)
				calculatedHeight = 0.0;

			foreach (CYAxe yAxe in m_YAxes) {
				yAxe.preArrangeSetHeight (calculatedHeight + yAxe.innerTop + yAxe.bottomSpace);
			}

			double left = 0.0;
			double right = a_finalSize.Width;
			bool firstLeft = true;
			bool firstRight = true;
			foreach (CYAxe yAxe in m_YAxes) {
				if (yAxe.yAxePlacement == TYAxePlacement.Left) {
					if (firstLeft) {
						// The first left axis reserves only up to its middle line. Outer axes
						// reserve their full width.
						left += yAxe.XMiddle;
						firstLeft = false;
					} else {
						left += yAxe.arrangeSize.Width;
					}
				} else {
					if (firstRight) {
						right -= yAxe.arrangeSize.Width - yAxe.XMiddle;
						firstRight = false;
					} else {
						right -= yAxe.arrangeSize.Width;
					}
				}
			}
			double currentLeft = left;
			double currentRight = right;

			// two iterations to allow width changes
			for (int i = 0; i < 2; i++) {
				// preArrange the X axes with respect to the X right most and left most y axes
				foreach (CXAxe xAxe in m_XAxes) {
					xAxe.preArrangeSetInners (ref currentLeft, ref currentRight, a_finalSize.Width);
				}
			}
			
			// when the two panels are done with there measure inner borders are known so store here first measure result
			m_fInnerLeft = currentLeft;
			m_fInnerRight = currentRight;

			if (m_fInnerLeft > m_fInnerRight) {
				m_fInnerRight = m_fInnerLeft;
			}
		}
	}
}
