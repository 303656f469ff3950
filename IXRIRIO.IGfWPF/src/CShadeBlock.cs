using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using IXRIRIO.CommonWPFControls;

namespace IXRIRIO.IGfWPF
{
	/// <summary>
	/// A panel layer that shades the rectangle between startPoint and endPoint (in axis values)
	/// with a gradient from startColor to endColor at colorAngle, or draws the line between them
	/// when isLine is set. Its dependency properties and shadeBlockData mirror each other.
	/// </summary>
	public class CShadeBlock : CAxeBoundGraphPanelContent
	{
		public static readonly DependencyProperty startPointProperty = register("startPoint", typeof(Point), new Point());
		public static readonly DependencyProperty endPointProperty = register("endPoint", typeof(Point), new Point());
		public static readonly DependencyProperty startColorProperty = register("startColor", typeof(Color), Colors.Black);
		public static readonly DependencyProperty endColorProperty = register("endColor", typeof(Color), Colors.Black);
		public static readonly DependencyProperty colorAngleProperty = register("colorAngle", typeof(double), 0.0);
		public static readonly DependencyProperty isLineProperty = register("isLine", typeof(bool), false);

		private IGfAllBase.CShadeBlockData m_shadeBlockData;
		private bool m_bInShadeBlockDataChanged;
		private bool m_bInDepPropertyChanged;

		private static DependencyProperty register(string a_strName, Type a_type, object a_defaultValue)
		{
			return DependencyProperty.Register(a_strName, a_type, typeof(CShadeBlock),
				new FrameworkPropertyMetadata(a_defaultValue, FrameworkPropertyMetadataOptions.AffectsRender, shadeBlockDepPropertyChanged));
		}

		public CShadeBlock()
		{
			shadeBlockData = new IGfAllBase.CShadeBlockData();
		}

		public IGfAllBase.CShadeBlockData shadeBlockData
		{
			get { return m_shadeBlockData; }
			set
			{
				if (m_shadeBlockData != null)
					m_shadeBlockData.PropertyChanged -= shadeBlockDataPropertyChanged;
				m_shadeBlockData = value;
				m_bInShadeBlockDataChanged = true;
				startPoint = m_shadeBlockData.startPoint.toPoint();
				endPoint = m_shadeBlockData.endPoint.toPoint();
				startColor = CColorHelper.colorFromString(m_shadeBlockData.startColor);
				endColor = CColorHelper.colorFromString(m_shadeBlockData.endColor);
				colorAngle = m_shadeBlockData.colorAngle;
				isLine = m_shadeBlockData.isLine;
				m_bInShadeBlockDataChanged = false;
				m_shadeBlockData.PropertyChanged += shadeBlockDataPropertyChanged;
			}
		}

		public Point startPoint { get { return (Point)GetValue(startPointProperty); } set { SetValue(startPointProperty, value); } }
		public Point endPoint { get { return (Point)GetValue(endPointProperty); } set { SetValue(endPointProperty, value); } }
		public Color startColor { get { return (Color)GetValue(startColorProperty); } set { SetValue(startColorProperty, value); } }
		public Color endColor { get { return (Color)GetValue(endColorProperty); } set { SetValue(endColorProperty, value); } }
		public double colorAngle { get { return (double)GetValue(colorAngleProperty); } set { SetValue(colorAngleProperty, value); } }
		public bool isLine { get { return (bool)GetValue(isLineProperty); } set { SetValue(isLineProperty, value); } }

		private void shadeBlockDataPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (m_bInDepPropertyChanged)
				return;
			m_bInShadeBlockDataChanged = true;
			switch (e.PropertyName)
			{
				case "startPoint": startPoint = m_shadeBlockData.startPoint.toPoint(); break;
				case "endPoint": endPoint = m_shadeBlockData.endPoint.toPoint(); break;
				case "startColor": startColor = CColorHelper.colorFromString(m_shadeBlockData.startColor); break;
				case "endColor": endColor = CColorHelper.colorFromString(m_shadeBlockData.endColor); break;
				case "colorAngle": colorAngle = m_shadeBlockData.colorAngle; break;
				case "isLine": isLine = m_shadeBlockData.isLine; break;
			}
			m_bInShadeBlockDataChanged = false;
		}

		private static void shadeBlockDepPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			CShadeBlock shadeBlock = (CShadeBlock)d;
			if (shadeBlock.m_bInShadeBlockDataChanged || shadeBlock.m_shadeBlockData == null)
				return;
			shadeBlock.m_bInDepPropertyChanged = true;
			switch (e.Property.Name)
			{
				case "startPoint": shadeBlock.m_shadeBlockData.startPoint = ((Point)e.NewValue).toTPoint(); break;
				case "endPoint": shadeBlock.m_shadeBlockData.endPoint = ((Point)e.NewValue).toTPoint(); break;
				case "startColor": shadeBlock.m_shadeBlockData.startColor = CColorHelper.getStringFromColor((Color)e.NewValue); break;
				case "endColor": shadeBlock.m_shadeBlockData.endColor = CColorHelper.getStringFromColor((Color)e.NewValue); break;
				case "colorAngle": shadeBlock.m_shadeBlockData.colorAngle = (double)e.NewValue; break;
				case "isLine": shadeBlock.m_shadeBlockData.isLine = (bool)e.NewValue; break;
			}
			shadeBlock.m_bInDepPropertyChanged = false;
		}

		protected override void OnRender(DrawingContext a_drawingContext)
		{
			if (xAxeCore == null || yAxeCore == null)
				return;

			a_drawingContext.PushClip(new RectangleGeometry(new Rect(RenderSize)));
			Point start = new Point(xAxeCore.convertValueToScreenValue(startPoint.X, ActualWidth), yAxeCore.convertValueToScreenValue(startPoint.Y, ActualHeight));
			Point end = new Point(xAxeCore.convertValueToScreenValue(endPoint.X, ActualWidth), yAxeCore.convertValueToScreenValue(endPoint.Y, ActualHeight));
			if (isLine)
				a_drawingContext.DrawLine(new Pen(new SolidColorBrush(startColor), 1), start, end);
			else
				a_drawingContext.DrawRectangle(new LinearGradientBrush(startColor, endColor, colorAngle), null, new Rect(start, end));
			a_drawingContext.Pop();
		}
	}
}
