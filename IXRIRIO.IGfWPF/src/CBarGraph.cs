/*
 * Graph panel that draws one filled rectangle per value. Each bar spans one x unit, from v.x to
 * v.x+1, and runs from y = 0 to v.y. The same values are exposed through the value-table
 * interface. The values collection and the border pen are mirrored in both directions with a data
 * object, using two flags to stop echoes. The handler also follows the current collection's change
 * events, so adding or removing items redraws the panel as well as replacing the whole collection.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using IXRIRIO.CommonWPFControls;

namespace IXRIRIO.IGfWPF
{
    /// <summary>
    /// IGf panel showing a bar graph.
    /// </summary>
    public class CBarGraph : CGraph, IXRIRIO.IGfAllBase.IValueTableGraph
    {
#region -Dependency Properties-

        public static readonly DependencyProperty borderPenProperty;
        public static readonly DependencyProperty valuesProperty;

        static CBarGraph()
        {
            borderPenProperty = DependencyProperty.Register("borderPen", typeof(Pen), typeof(CBarGraph),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, barGraphDepPropertyChanged));
            // The default is null, but the constructor replaces it at once with the data object's
            // collection.
            valuesProperty = DependencyProperty.Register("values", typeof(ObservableCollection<IGfAllBase.TBarGraphValue>), typeof(CBarGraph),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, barGraphDepPropertyChanged));
        }

#endregion

#region -Main Functionality-

        /// <summary>
        /// Associated UI data.
        /// </summary>
        public IGfAllBase.CBarGraphData barGraphData
        {
            get { return m_barGraphData; }
            // The new data object must not be null, because its values and border colour are read
            // immediately. Unsubscribing first prevents a duplicate handler when the same object
            // is assigned again.
            set
            {
                if (m_barGraphData != null)
                    m_barGraphData.PropertyChanged -= barGraphDataPropertyChanged;

                m_barGraphData = value;
                initBarGraphDataDepPropertyBindings();
            }
        }
        private IGfAllBase.CBarGraphData m_barGraphData;
        /// <summary>
        /// True while data-object changes are copied into dependency properties, so the property
        /// callback skips writing them back.
        /// </summary>
        private bool m_bInBarGraphDataChanged;
        /// <summary>
        /// True while a property change is written into the data object, so the resulting
        /// PropertyChanged event is ignored.
        /// </summary>
        private bool m_bInBarGraphDataDepPropertyChanged;

        /// <summary>
        /// Initializes internal data and dependency property bindings.
        /// </summary>
        public CBarGraph()
        {
            m_barGraphData = new IGfAllBase.CBarGraphData();
            initBarGraphDataDepPropertyBindings();
        }

        /// <summary>
        /// Initializes dependency properties from internal data and sets up dependency property bindings.
        /// </summary>
        private void initBarGraphDataDepPropertyBindings()
        {
            // Seeding sets values before subscribing. The resulting callback attaches the
            // collection-change handler and writes the collection back into the data object.
            SetValue(valuesProperty, m_barGraphData.values);
            SetValue(borderPenProperty, createBorderPen());
            m_barGraphData.PropertyChanged += barGraphDataPropertyChanged;
        }

        /// <summary>
        /// Synchronizes dependency properties to internal data.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Event data.</param>
        private void barGraphDataPropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            if (m_bInBarGraphDataDepPropertyChanged)
                return;

            m_bInBarGraphDataChanged = true;

            switch (e.PropertyName)
            {
                case "values": values = m_barGraphData.values; break;
                // The data object stores only a colour string, so a change to it rebuilds the
                // whole pen.
                case "borderColor": borderPen = createBorderPen(); break;
            }

            m_bInBarGraphDataChanged = false;
        }

        /// <summary>
        /// Synchronizes internal data to dependency properties.
        /// </summary>
        /// <param name="d">Dependency object whose property is changed.</param>
        /// <param name="e">Event data.</param>
        private static void barGraphDepPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CBarGraph barGraph = (CBarGraph)d;

            // Swapping the collection subscription comes before the echo check, so it runs for
            // every change in either direction. Without this, the handler would be left on an old
            // collection or missing from the new one.
            if (e.Property == valuesProperty)
            {
                if (e.OldValue != null)
                    ((ObservableCollection<IGfAllBase.TBarGraphValue>)e.OldValue).CollectionChanged -= barGraph.barGraphCollectionChanged;
                if (e.NewValue != null)
                    ((ObservableCollection<IGfAllBase.TBarGraphValue>)e.NewValue).CollectionChanged += barGraph.barGraphCollectionChanged;
            }

            if (barGraph.m_bInBarGraphDataChanged)
                return;

            barGraph.m_bInBarGraphDataDepPropertyChanged = true;

            switch (e.Property.Name)
            {
                case "values": barGraph.m_barGraphData.values = (ObservableCollection<IGfAllBase.TBarGraphValue>)e.NewValue; break;
                case "borderPen":
                    {
                        // A null pen, or a pen whose brush is not a SolidColorBrush, has no colour
                        // to store, so a fixed fallback string is written.
                        if (e.NewValue is Pen)
                        {
                            Pen p = (Pen)e.NewValue;
                            if (p.Brush is SolidColorBrush)
                            {
                                Color c = ((SolidColorBrush)p.Brush).Color;
                                barGraph.m_barGraphData.borderColor = CColorHelper.getStringFromColor(c);
                            }
                            else
                                barGraph.m_barGraphData.borderColor = "0x00000000";
                        }
                        else
                            barGraph.m_barGraphData.borderColor = "0x00000000";
                    }
                    break;
            }

            barGraph.m_bInBarGraphDataDepPropertyChanged = false;
        }

        /// <summary>
        /// Invalidates rendering if collection of values changes.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Event data.</param>
        private void barGraphCollectionChanged(Object sender, NotifyCollectionChangedEventArgs e)
        {
            // The event arguments are not inspected, so every kind of collection change is handled
            // the same way.
            invalidateRender();
        }

        /// <summary>
        /// Create the border pen of the bars from the border color.
        /// </summary>
        /// <returns>The border pen or null if no border is to be drawn.</returns>
        private Pen createBorderPen()
        {
            // A colour with alpha 0 gives a null pen, and DrawRectangle then draws the bar without
            // an outline.
            Color c = CColorHelper.colorFromString(m_barGraphData.borderColor);
            if (c.A == 0)
                return null;
            else
                return new Pen(new SolidColorBrush(c), 1);
        }

        // Wrapper properties around dependency properties.
        public Pen borderPen { get { return (Pen)GetValue(borderPenProperty); } set { SetValue(borderPenProperty, value); } }
        public ObservableCollection<IGfAllBase.TBarGraphValue> values { get { return (ObservableCollection<IGfAllBase.TBarGraphValue>)GetValue(valuesProperty); } set { SetValue(valuesProperty, value); } }

#endregion

#region -Rendering-

        protected override void OnRender(DrawingContext a_drawingContext)
        {
            // Clip entire panel.
            a_drawingContext.PushClip(new RectangleGeometry(new Rect(RenderSize)));

            // Draw bars.
            foreach (IGfAllBase.TBarGraphValue v in values)
            {
                // Rect built from two corners orders them itself, so a negative value draws below
                // the zero line. Example: v.x = 3 and v.y = -2 give corners at screen x(3), y(0)
                // and x(4), y(-2).
                Rect r = new Rect(new Point(
                    xAxeCore.convertValueToScreenValue(v.x, ActualWidth),
                    yAxeCore.convertValueToScreenValue(0, ActualHeight)
                ), new Point(
                    xAxeCore.convertValueToScreenValue(v.x + 1, ActualWidth),
                    yAxeCore.convertValueToScreenValue(v.y, ActualHeight)
                ));

                a_drawingContext.DrawRectangle(foreground, borderPen, r);
            }

            // Removes the clip pushed at the start of OnRender.
            a_drawingContext.Pop();
        }

#endregion

#region -IValueTableGraph Implementations-

        /// <summary>
        /// Both members read straight from the current values collection. An index outside 0 to
        /// pointCount-1 fails on the collection's indexer.
        /// </summary>
        public int pointCount { get { return values.Count; } }

        public IGfAllBase.IValueTablePoint getPoint(int a_nIndex)
        {
            return values[a_nIndex];
        }

#endregion

#region -IGraphMetaData Implementations-

        /// <summary>
        /// The interface getter returns this panel's own axis core. Setting an axis through the
        /// interface throws NotSupportedException.
        /// </summary>
        IXRIRIO.IGfAllBase.IAxeCore IXRIRIO.IGfAllBase.IAxeBound.xAxeCore
        {
            get
            {
                return xAxeCore;
            }
            set
            {
                throw new System.NotSupportedException();
            }
        }

        IXRIRIO.IGfAllBase.IAxeCore IXRIRIO.IGfAllBase.IAxeBound.yAxeCore
        {
            get
            {
                return yAxeCore;
            }
            set
            {
                throw new System.NotSupportedException();
            }
        }

#endregion
    }
}
