using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace IXRIRIO.IGfWPF
{
	/// <summary>
	/// A main graph panel that marks the x position of the mouse with a vertical line, so the
	/// values of all graphs at one x can be compared.
	/// </summary>
	public class CXMarkMainGraphPanel : CMainGraphPanel
	{
		private double m_fMarkX = double.NaN;

		public CXMarkMainGraphPanel()
		{
			// a transparent background lets the panel see the mouse between the graphs
			Background = Brushes.Transparent;
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			m_fMarkX = e.GetPosition(this).X;
			InvalidateVisual();
		}

		protected override void OnMouseLeave(MouseEventArgs e)
		{
			base.OnMouseLeave(e);
			m_fMarkX = double.NaN;
			InvalidateVisual();
		}

		protected override void OnRender(DrawingContext a_drawingContext)
		{
			base.OnRender(a_drawingContext);
			if (!double.IsNaN(m_fMarkX))
				a_drawingContext.DrawLine(new Pen(Brushes.Gray, 1.0), new Point(m_fMarkX, 0), new Point(m_fMarkX, ActualHeight));
		}
	}
}
