using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace IXRIRIO.IGfWPF
{
	/// <summary>
	/// Common part of the x and y axes of a CIGfWPF: the axis core they show and edit, the
	/// pass-through of its values, and text measuring. The layout manager sizes and places the
	/// axes; an axis lays out and draws its scales for the extent it was given.
	/// </summary>
	public enum TAxeScrollMode
	{
		__none,
		Fixed
	}

	public abstract class CAxeBase : Control
	{
		public static readonly DependencyProperty keepScalesSmallProperty = DependencyProperty.Register("keepScalesSmall", typeof(bool),
			typeof(CAxeBase), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsRender));
		public static readonly DependencyProperty isArrowVisibleProperty = DependencyProperty.Register("isArrowVisible", typeof(bool),
			typeof(CAxeBase), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsRender));

		/// <summary>
		/// The room a scale label gets along the axis, in label heights or widths.
		/// </summary>
		protected const double SCALE_SPACING = 2.0;

		private CAxeCore m_axeCore;

		protected CAxeBase()
		{
			Focusable = false;
			axeCore = new CAxeCore();
		}

		/// <summary>
		/// The axis shown. The graphs drawn against this axis share the same instance.
		/// </summary>
		public CAxeCore axeCore
		{
			get { return m_axeCore; }
			set
			{
				if (m_axeCore == value)
					return;
				if (m_axeCore != null)
					m_axeCore.axePropertyChanged -= axeCore_axePropertyChanged;
				m_axeCore = value;
				if (m_axeCore != null)
					m_axeCore.axePropertyChanged += axeCore_axePropertyChanged;
				InvalidateMeasure();
				InvalidateVisual();
			}
		}

		/// <summary>
		/// True sizes the axis for the scales of the current window only, so it may change its size
		/// while scrolling and zooming.
		/// </summary>
		public bool keepScalesSmall
		{
			get { return (bool)GetValue(keepScalesSmallProperty); }
			set { SetValue(keepScalesSmallProperty, value); }
		}

		public bool isArrowVisible
		{
			get { return (bool)GetValue(isArrowVisibleProperty); }
			set { SetValue(isArrowVisibleProperty, value); }
		}

		/// <summary>
		/// The graph control this axis belongs to, set by its layout manager.
		/// </summary>
		public CIGfWPF hostingIGfWPF { get; set; }

		public string axeName { get { return axeCore.axeName; } set { axeCore.axeName = value; } }
		public string axeUnit { get { return axeCore.axeUnit; } set { axeCore.axeUnit = value; } }
		public double absoluteMin { get { return axeCore.absoluteMin; } set { axeCore.absoluteMin = value; } }
		public double absoluteRange { get { return axeCore.absoluteRange; } set { axeCore.absoluteRange = value; } }
		public double currentMin { get { return axeCore.currentMin; } set { axeCore.currentMin = value; } }
		public double currentRange { get { return axeCore.currentRange; } set { axeCore.currentRange = value; } }
		public double minimumRange { get { return axeCore.minimumRange; } set { axeCore.minimumRange = value; } }
		public double defaultMin { get { return axeCore.defaultMin; } set { axeCore.defaultMin = value; } }
		public double defaultRange { get { return axeCore.defaultRange; } set { axeCore.defaultRange = value; } }

		/// <summary>
		/// Whether the window of the axis may be scrolled; the tool bar's x lock fixes the x axes.
		/// </summary>
		public TAxeScrollMode axeScrollMode { get; set; }

		/// <summary>
		/// The name with the unit in brackets, as written at the axis.
		/// </summary>
		public string axeTitle
		{
			get
			{
				if (string.IsNullOrEmpty(axeCore.axeUnit))
					return axeCore.axeName ?? string.Empty;
				return axeCore.axeName + " [" + axeCore.axeUnit + "]";
			}
		}

		protected FormattedText createText(string a_strText)
		{
			return new CFormattedTextEx(this, a_strText ?? string.Empty, CultureInfo.InvariantCulture, FlowDirection.LeftToRight,
				new Typeface(FontFamily, FontStyle, FontWeight, FontStretch), FontSize, Foreground);
		}

		/// <summary>
		/// The widest scale label of the axis: of the current window with keepScalesSmall, else of
		/// the whole absolute range.
		/// </summary>
		protected double getLongestScaleWidth(int a_nMaxScales)
		{
			double fWidth = createText(((IXRIRIO.IGfAllBase.IAxeCore)axeCore).getLongestFormatString(a_nMaxScales)).Width;
			if (!keepScalesSmall)
			{
				fWidth = Math.Max(fWidth, createText(axeCore.getMaxLengthNumberString(axeCore.absoluteMin, a_nMaxScales)).Width);
				fWidth = Math.Max(fWidth, createText(axeCore.getMaxLengthNumberString(axeCore.absoluteMax, a_nMaxScales)).Width);
			}
			return fWidth;
		}

		private void axeCore_axePropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			InvalidateMeasure();
			InvalidateVisual();
			if (hostingIGfWPF != null)
				hostingIGfWPF.invalidateLayout();
		}
	}
}
