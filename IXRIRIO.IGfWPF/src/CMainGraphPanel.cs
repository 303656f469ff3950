using System;
using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.IGfWPF
{
	/// <summary>
	/// The plot area of a CIGfWPF: its layers (grids, graphs, texts and any other element) lie on
	/// top of each other and each gets the whole area.
	/// </summary>
	public class CMainGraphPanel : Panel
	{
		private CIGfWPF m_hostingIGfWPF;

		/// <summary>
		/// The graph control this panel belongs to, set by its layout manager.
		/// </summary>
		public CIGfWPF hostingIGfWPF
		{
			get { return m_hostingIGfWPF; }
			set { m_hostingIGfWPF = value; }
		}

		/// <summary>
		/// Tells the graphs of this panel that the language changed.
		/// </summary>
		public void updatedLanguage()
		{
			foreach (UIElement child in Children)
			{
				if (child is CPointLineGraph)
					((CPointLineGraph)child).onUpdateLanguage();
			}
		}

		protected override Size MeasureOverride(Size availableSize)
		{
			foreach (UIElement child in InternalChildren)
				child.Measure(availableSize);
			return new Size(double.IsInfinity(availableSize.Width) ? 0 : availableSize.Width, double.IsInfinity(availableSize.Height) ? 0 : availableSize.Height);
		}

		protected override Size ArrangeOverride(Size finalSize)
		{
			foreach (UIElement child in InternalChildren)
				child.Arrange(new Rect(finalSize));
			return finalSize;
		}
	}
}
