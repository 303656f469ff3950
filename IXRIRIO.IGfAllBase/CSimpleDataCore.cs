using System;
using System.Collections.Generic;

namespace IXRIRIO.IGfAllBase
{
    /// <summary>
    /// A point of a point/line graph; an invisible point keeps its place in the list but is not
    /// drawn, and it breaks the line.
    /// </summary>
    public struct TGraphPoint : IValueTablePoint
    {
        public double x { get; set; }
        public double y { get; set; }
        public bool isVisible { get; set; }
    }

    /// <summary>
    /// The data of a point/line graph. Writers fill graphPoints and then call dataUpdated, which
    /// tells the graphs showing the data to draw it again.
    /// </summary>
    public interface IGfDataCore
    {
        IList<TGraphPoint> graphPoints { get; }
        void dataUpdated();
        event EventHandler dataUpdatedEvent;
    }

    public class CSimpleDataCore : IGfDataCore
    {
        public IList<TGraphPoint> graphPoints { get; } = new List<TGraphPoint>();

        public void dataUpdated()
        {
            dataUpdatedEvent?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler dataUpdatedEvent;
    }

    /// <summary>
    /// The data core of a logged value (trend viewer): x is the time in seconds, points are
    /// appended as they are logged or read from a file.
    /// </summary>
    public class CLoggingDataCore : CSimpleDataCore
    {
    }
}
