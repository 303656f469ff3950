using System;
using System.Collections.Generic;
using IXRIRIO.CoreObjects;
using IXRIRIO.IGfAllBase;

namespace IXRIRIO.View4.TrendViewerAddOn
{
  /// <summary>
  /// The points of one trend graph: x is the time in seconds since sampling started, y the value
  /// of the parameter. A sample of a parameter with an error is an invisible point, which breaks
  /// the line (as "---" in a log file).
  /// </summary>
  public class CLoggingDataCore : IGfDataCore
  {
    public IList<TGraphPoint> graphPoints { get; } = new List<TGraphPoint>();

    /// <summary>
    /// With optimization, a sample whose value equals the two before it moves the last point
    /// instead of adding one, so a constant stretch keeps only its first and last point.
    /// </summary>
    public bool isOptimizationEnabled { get; set; }

    public void addSample(double a_fTime, ITreeItem a_parameter)
    {
      bool bIsVisible = string.IsNullOrEmpty(a_parameter.errorMessage);
      TGraphPoint point = new TGraphPoint { x = a_fTime, y = bIsVisible ? a_parameter.doubleValue : 0, isVisible = bIsVisible };
      int nCount = graphPoints.Count;
      if (isOptimizationEnabled && nCount >= 2 && isSameValue(graphPoints[nCount - 1], point) && isSameValue(graphPoints[nCount - 2], point))
      {
        graphPoints[nCount - 1] = point;
      }
      else
      {
        graphPoints.Add(point);
      }
      dataUpdated();
    }

    public void clear()
    {
      graphPoints.Clear();
      dataUpdated();
    }

    private static bool isSameValue(TGraphPoint a_point1, TGraphPoint a_point2)
    {
      return a_point1.isVisible == a_point2.isVisible && a_point1.y == a_point2.y;
    }

    public void dataUpdated()
    {
      dataUpdatedEvent?.Invoke(this, EventArgs.Empty);
    }

    public event EventHandler dataUpdatedEvent;
  }
}
