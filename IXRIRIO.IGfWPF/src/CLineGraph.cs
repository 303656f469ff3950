using System; // for ArgumentException
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using IXRIRIO.IGfAllBase; 
using DashStyle = IXRIRIO.IGfAllBase.DashStyle;

namespace IXRIRIO.IGfWPF
{
	/// <summary>
	/// A data less panel content element that is used to draw one single line graph.
	/// A class that inherits from CGraph can either be a point graph or a line graph.
	/// </summary>
	public abstract class CLineGraph : CGraph
	{
		/// <summary>
		/// The meta data of this line graph.
		/// </summary>
		private CLineGraphMetaData m_lineGraphMetaData;

		#region
		/// <summary>
		/// This dependency property is used to specify the dash style that is used to draw a line graph.
		/// </summary>
		public static readonly DependencyProperty dashStyleProperty = DependencyProperty.Register("dashStyle", typeof(DashStyle), 
			typeof(CLineGraph), new FrameworkPropertyMetadata(DashStyle.solid, FrameworkPropertyMetadataOptions.AffectsRender,
			new PropertyChangedCallback(lineGraphDepPropertyChanged)));
		#endregion
		/// <summary>
		/// The meta data structure that contained information about this graph.
		/// </summary>
		public CLineGraphMetaData lineGraphMetaData
		{
			get { return m_lineGraphMetaData; }
			set 
			{
				if (m_lineGraphMetaData != null)
					m_lineGraphMetaData.PropertyChanged -= new PropertyChangedEventHandler(lineGraphMetaDataPropertyChanged);
				m_lineGraphMetaData = value;
				initLineGraphDepPropertyBindings();
			}
		}

		private bool m_bInLineGraphValueChanged;
		private bool m_bInLineGraphDepPropertyValueChanged;

		/// <summary>
		/// The static initializer of CLineGraph.
		/// </summary>
		static CLineGraph()
		{
		}

		/// <summary>
		/// Create a default graph with all default values.
		/// </summary>
		public CLineGraph()
		{
			m_lineGraphMetaData = new CLineGraphMetaData();
			initLineGraphDepPropertyBindings();
		}

		/// <summary>
		/// The guard flag stops this SetValue from being written back into the metadata it was just
		/// read from.
		/// </summary>
		private void initLineGraphDepPropertyBindings()
		{
			// A null metadata leaves dashStyle at its last value and subscribes to nothing.
			if (m_lineGraphMetaData == null)
				return;
			m_bInLineGraphValueChanged = true;
			this.SetValue(dashStyleProperty, m_lineGraphMetaData.dashStyle);
			m_bInLineGraphValueChanged = false;
			m_lineGraphMetaData.PropertyChanged += new PropertyChangedEventHandler(lineGraphMetaDataPropertyChanged);
		}

		private void lineGraphMetaDataPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// A change that this graph itself made from the dependency property callback is
			// ignored.
			if (m_bInLineGraphDepPropertyValueChanged)
				return;
			m_bInLineGraphValueChanged = true;
			switch (e.PropertyName)
			{
				case "dashStyle":
					this.SetValue(dashStyleProperty, this.m_lineGraphMetaData.dashStyle);
					break;
			}
			m_bInLineGraphValueChanged = false;
		}

        private static void lineGraphDepPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			CLineGraph mySelf = d as CLineGraph;
			// A value coming from the metadata is not written back to the metadata.
			if (mySelf.m_bInLineGraphValueChanged)
				return;
			mySelf.m_bInLineGraphDepPropertyValueChanged = true;
			switch (e.Property.Name)
			{
			case "dashStyle":
				// With no metadata attached, changing dashStyle only updates the dependency property.
				if (mySelf.lineGraphMetaData != null)
					mySelf.lineGraphMetaData.dashStyle = (DashStyle) e.NewValue;
				break;
			}
			mySelf.m_bInLineGraphDepPropertyValueChanged = false;
		}

		/// <summary>
		/// The dash style that is used to draw the line of this graph. This property is the proxy property for <see cref="lineGraphMetaData"/>.<see cref="CLineGraphMetaData.dashStyle"/>.
		/// </summary>
		public DashStyle dashStyle
		{
			get
			{
				return (DashStyle) GetValue(dashStyleProperty);
			}
			set
			{
				SetValue(dashStyleProperty, value);
			}
		}

		/// <summary>
		/// Depending on the argument, this method returns a WPF DashStyle instance.
		/// </summary>
		/// <param name="a_dashStyle">The desired DashStyle</param>
		/// <returns>A WPF DashStyle instance that matches the argument</returns>
		internal static System.Windows.Media.DashStyle getDashStyleForTDashStyle(DashStyle a_dashStyle)
		{
			// The dash arrays are in multiples of the pen thickness, so the gaps scale with line
			// width. For example, { 6, 8 } with a 1-unit pen gives 6-unit dashes and 8-unit gaps.
			System.Windows.Media.DashStyle result = null;
			switch (a_dashStyle)
			{
			case DashStyle.solid:
				result = System.Windows.Media.DashStyles.Solid;
				break;
			case DashStyle.dots:
				result = new System.Windows.Media.DashStyle(new double[] { 1, 8 }, 0.0);
				break;
			case DashStyle.dashes:
				result = new System.Windows.Media.DashStyle(new double[] { 6, 8 }, 0.0);
				break;
			case DashStyle.dashes_dots:
				// One 8-unit dash, a gap, a 1-unit dot and another gap, with every gap 8 units.
				result = new System.Windows.Media.DashStyle(new double[] { 8, 8, 1, 8 }, 0.0);
				break;
			default:
                // Values outside the four mapped styles throw instead of returning null.
                throw new ArgumentException();
			}
			// Solid is already a frozen shared instance, and freezing it again does nothing.
			// Freezing the new ones lets callers share them across pens.
			result.Freeze();
			return result;
		}
		/// <summary>
		/// given any arbitrary x value of this graph, interpolate this graph line to obtain the y axe's value. If this method returned null value, it simply means that
		/// this line graph never pass through the x's value.
		/// </summary>
		/// <param name="a_fX">the given x-arg value</param>
		/// <returns>interpolated graph y value.</returns>
		public abstract IList<double> getYs(double a_fX);
	}
}
