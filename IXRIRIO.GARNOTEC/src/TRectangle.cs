using System.Diagnostics;

namespace IXRIRIO.GARNOTEC
{
    /// <summary>
    /// The <see cref="TRectangle" /> struct defines offsets of a rectangle in the Cartesian coordinate
    /// system. The four defining offsets are the top ( y offset ), left ( x offset ),
    /// bottom ( y offset ), and right ( x offset ) edges of the rectangle.
    /// </summary>
    [DebuggerDisplay( "{left};{top};size={width};{height}" )]
    public struct TRectangle
    {
        /// <summary>
        /// The rectangle is stored as a corner plus a size; right and bottom are always derived, so
        /// a negative size puts them left of or above the corner.
        /// </summary>
        private TPoint m_topLeft;

        /// <summary>
        /// Width and height are not clamped here, so any constructor or union can leave them
        /// negative.
        /// </summary>
        private TSize m_size;

        /// <summary>
        /// Initialisiert eine neue Instanz von <see cref="TRectangle" /> mit den angegebenen Parametern.
        /// </summary>
        /// <param name="a_topLeft">Die obere linke Ecke des Rechtecks.</param>
        /// <param name="a_size">Die Größe des Rechtecks.</param>
        public TRectangle( TPoint a_topLeft, TSize a_size )
        {
            m_topLeft = a_topLeft;
            m_size = a_size;
        }

        /// <summary>
        /// Initialisiert eine neue Instanz von <see cref="TRectangle" /> basierend auf einer anderen Instanz.
        /// </summary>
        /// <param name="a_rect">Die Eigenschaften dieser Instanz werden in die neue Instanz kopiert.</param>
        public TRectangle( TRectangle a_rect )
        {
            m_topLeft = a_rect.topLeft;
            m_size = a_rect.size;
        }

        /// <summary>
        /// Initialisiert eine neue Instanz von <see cref="TRectangle" /> mit den angegebenen Parametern.
        /// </summary>
        /// <param name="a_fLeft">Der X-Wert der linken Kante.</param>
        /// <param name="a_fTop">Der Y-Wert der oberen Kante.</param>
        /// <param name="a_fWidth">Die Breite des Rechtecks.</param>
        /// <param name="a_fHeight">Die Höhe des Rechtecks.</param>
        public TRectangle( double a_fLeft, double a_fTop, double a_fWidth, double a_fHeight )
        {
            m_topLeft = new TPoint( a_fLeft, a_fTop );
            m_size = new TSize( a_fWidth, a_fHeight );
        }

        /// <summary>
        /// Initialisiert eine neue Instanz von <see cref="TRectangle" /> mit den angegebenen Parametern.
        /// </summary>
        /// <param name="a_topLeft">Die obere linke Ecke des Rechtecks.</param>
        /// <param name="a_fWidth">Die Breite des Rechtecks.</param>
        /// <param name="a_fHeight">Die Höhe des Rechtecks.</param>
        public TRectangle( TPoint a_topLeft, double a_fWidth, double a_fHeight )
        {
            m_topLeft = a_topLeft;
            m_size = new TSize( a_fWidth, a_fHeight );
        }

        /// <summary>
        /// Initialisiert eine neue Instanz von <see cref="TRectangle" /> mit den angegebenen Parametern.
        /// </summary>
        /// <param name="a_topLeft">Die obere linke Ecke des Rechtecks.</param>
        /// <param name="a_bottomRight">Die untere rechte Ecke des Rechtecks.</param>
        public TRectangle( TPoint a_topLeft, TPoint a_bottomRight )
        {
            m_topLeft = a_topLeft;
            // The size is the difference of the corners, e.g. (10,20) to (40,25) gives width 30
            // and height 5; corners given in the wrong order produce a negative size.
            m_size = new TSize( a_bottomRight.x - a_topLeft.x, a_bottomRight.y - a_topLeft.y );
        }

        /// <summary>
        /// Initialisiert eine neue Instanz von <see cref="TRectangle" /> mit den angegebenen Parametern.
        /// </summary>
        /// <param name="a_fLeft">Der X-Wert der linken Kante.</param>
        /// <param name="a_fTop">Der Y-Wert der oberen Kante.</param>
        /// <param name="a_size">Die Größe des Rechtecks.</param>
        public TRectangle( double a_fLeft, double a_fTop, TSize a_size )
        {
            m_topLeft = new TPoint( a_fLeft, a_fTop );
            m_size = a_size;
        }

        /// <summary>
        /// Initialisiert eine neue Instanz von <see cref="TRectangle" /> mit den angegebenen Parametern.
        /// </summary>
        /// <param name="a_size">Die Größe des Rechtecks.</param>
        public TRectangle( TSize a_size )
        {
            // The default point is assumed to be the origin, so this rectangle starts at the local
            // top-left.
            m_topLeft = new TPoint();
            m_size = a_size;
        }

        /// <summary>
        /// Vereinigt die Größe des Rechtecks mit dem übergebenen Rechteck.
        /// </summary>
        /// <param name="a_rect">Das Rechteck, dessen Größe vereinigt wird.</param>
        public void union( TRectangle a_rect )
        {
            // Growing to the left moves the corner and widens by the same amount, so the right
            // edge stays put. Example: left 10, other left 4 gives corner x 4 and width +6.
            double fDiffLeft = left - a_rect.left;
            if ( fDiffLeft > 0 )
            {
                m_topLeft.x -= fDiffLeft;
                m_size.width += fDiffLeft;
            }

            // Same rule for the top edge: the corner moves up and the height grows, so the bottom
            // edge is unchanged.
            double fDiffTop = top - a_rect.top;
            if ( fDiffTop > 0 )
            {
                m_topLeft.y -= fDiffTop;
                m_size.height += fDiffTop;
            }

            // Right is read only after the left step, which already kept it fixed, so this
            // compares against the original right edge.
            if ( a_rect.right > right )
                m_size.width += a_rect.right - right;

            if ( a_rect.bottom > bottom )
                m_size.height += a_rect.bottom - bottom;
        }

        /// <summary>
        /// Vereinigt die Größe des Rechtecks mit dem übergebenen Punkt.
        /// </summary>
        /// <param name="a_point">Der Punkt, dessen Größe vereinigt wird.</param>
        public void union( TPoint a_point )
        {
            // A point is treated as a zero-size rectangle: the same four steps grow the bounds
            // until the point lies on or inside them.
            double fDiffLeft = left - a_point.x;
            if ( fDiffLeft > 0 )
            {
                m_topLeft.x -= fDiffLeft;
                m_size.width += fDiffLeft;
            }

            double fDiffTop = top - a_point.y;
            if ( fDiffTop > 0 )
            {
                m_topLeft.y -= fDiffTop;
                m_size.height += fDiffTop;
            }

            // A point exactly on the right edge adds nothing, because contains treats edges as
            // inside.
            if ( a_point.x > right )
                m_size.width += a_point.x - right;

            if ( a_point.y > bottom )
                m_size.height += a_point.y - bottom;
        }

        /// <summary>
        /// Ruft die obere linke Ecke des Rechtecks ab.
        /// </summary>
        public TPoint topLeft
        {
            get { return m_topLeft; }
        }

        /// <summary>
        /// Ruft die untere rechte Ecke des Rechtecks ab.
        /// </summary>
        public TPoint bottomRight
        {
            // Computed on every read from corner plus size, not stored.
            get { return new TPoint( right, bottom ); }
        }

        /// <summary>
        /// Ruft die Größe des Rechtecks ab.
        /// </summary>
        public TSize size
        {
            get { return m_size; }
        }

        /// <summary>
        /// Ruft einen Wert ab, der angibt ob das Rechteck leer ist.
        /// </summary>
        public bool isEmpty
        {
            // Only a width or height of exactly zero counts as empty; negative sizes are not
            // empty.
            get { return m_size.isEmpty; }
        }

        #region Getter
        /// <summary>
        /// Ruft den x- bzw. linken Wert der oberen linken Ecke ab.
        /// </summary>
        public double left
        {
            get { return m_topLeft.x; }
        }

        /// <summary>
        /// Ruft den y- bzw. oberen Wert der oberen linken Ecke ab.
        /// </summary>
        public double top
        {
            get { return m_topLeft.y; }
        }

        /// <summary>
        /// Ruft den x- bzw. rechten Wert der unteren rechten Ecke ab.
        /// </summary>
        public double right
        {
            get { return m_topLeft.x + m_size.width; }
        }

        /// <summary>
        /// Ruft den y- bzw. untere Wert der unteren rechten Ecke ab.
        /// </summary>
        public double bottom
        {
            get { return m_topLeft.y + m_size.height; }
        }

        /// <summary>
        /// Ruft den x-Wert der Breite des Rechtecks ab.
        /// </summary>
        public double width
        {
            get { return m_size.width; }
        }

        /// <summary>
        /// Ruft den y-Wert der Höhe des Rechtecks ab.
        /// </summary>
        public double height
        {
            get { return m_size.height; }
        }

        /// <summary>
        /// Ruft den Mittelpunkt des Rechtecks ab.
        /// </summary>
        public TPoint center
        {
            // Example: left 10, width 30 gives center x 25.
            get { return new TPoint( left + width / 2, top + height / 2 ); }
        }
        #endregion

        #region Operatoren
        /// <summary>
        /// Prüft, ob zwei Rechtecke identisch sind.
        /// </summary>
        /// <param name="a">Rechteckinstanz_1</param>
        /// <param name="b">Rechteckinstanz_2</param>
        /// <returns>Flag ob die beiden Instanzen identisch sind</returns>
        public static bool operator ==( TRectangle a, TRectangle b )
        {
            // Compares corners rather than stored sizes; this matches size equality apart from
            // floating-point rounding in the sums.
            return ( a.topLeft == b.topLeft && a.bottomRight == b.bottomRight );
        }

        /// <summary>
        /// Prüft, ob zwei Rechtecke nicht identisch sind.
        /// </summary>
        /// <param name="a">Rechteckinstanz_1</param>
        /// <param name="b">Rechteckinstanz_2</param>
        /// <returns>Flag ob die beiden Instanzen nicht identisch sind</returns>
        public static bool operator !=( TRectangle a, TRectangle b )
        {
            return !( a == b );
        }

        /// <summary>
        /// Prüft, ob dieses Rechteck identisch ist mit angegebenen Objekt.
        /// </summary>
        /// <remarks>
        /// Ist das zu pruefende Objekt vom Typ Rechteck, wird der Gleichheitsoperator verwendet. Im anderen Fall wird false zurueck gegeben.
        /// </remarks>
        /// <param name="a_obj">Das zu pruefende Objekt.</param>
        /// <returns>Kennzeichen für den Erfolg der Operation.</returns>
        public override bool Equals( object a_obj )
        {
            if ( a_obj == null )
                return false;

            if ( !( a_obj is TRectangle ) )
                return false;

            return ( this == (TRectangle) a_obj );
        }

        /// <summary>
        /// Gibt den per Hash-Verfahren ermittelten Hashcode des Rechtecks zurück.
        /// </summary>
        /// <returns>Hashcode des Rechtecks.</returns>
        public override int GetHashCode()
        {
            // A sum of hashes; equal rectangles always hash equally, but swapped values can
            // collide.
            return m_topLeft.GetHashCode() + m_size.GetHashCode();
        }
        #endregion

        /// <summary>
        /// Prüft, ob ein Punkt im Rechteck liegt.
        /// </summary>
        /// <param name="a_point">Der zu prüfende Punkt.</param>
        /// <returns>Gibt true zurück, wenn der Punkt im Rechteck enthalten ist</returns>
        public bool contains( TPoint a_point )
        {
            // Edges are inclusive, so a point on right or bottom is inside. A negative size makes
            // every point fail.
            return ( a_point.x >= left && a_point.x <= right && a_point.y >= top && a_point.y <= bottom );
        }
    }
}
