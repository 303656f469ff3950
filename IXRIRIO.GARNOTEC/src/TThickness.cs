namespace IXRIRIO.GARNOTEC
{
    /// <summary>
    /// Beschreibt die Randbreite.
    /// </summary>
    public struct TThickness
    {
        /// <summary>
        /// Initialisiert eine neue Instanz von <see cref="TThickness"/> mit den angegebenen Parametern.
        /// </summary>
        /// <param name="a_fMargin">Der Rand der links, oben rechts und unten angewendet wird.</param>
        public TThickness( double a_fMargin )
        {
            // One value is applied to all four sides, so width and height are each twice the
            // margin.
            top = a_fMargin;
            left = a_fMargin;
            bottom = a_fMargin;
            right = a_fMargin;
        }

        /// <summary>
        /// Initialisiert eine neue Instanz von <see cref="TThickness"/> mit den angegebenen Parametern.
        /// </summary>
        /// <param name="a_fXMargin">Der Rand der links und rechts angewendet wird.</param>
        /// <param name="a_fYMargin">Der Rand der oben und unten angewendet wird.</param>
        public TThickness( double a_fXMargin, double a_fYMargin )
        {
            // The X value goes to left and right, and the Y value to top and bottom.
            top = a_fYMargin;
            left = a_fXMargin;
            bottom = a_fYMargin;
            right = a_fXMargin;
        }

        /// <summary>
        /// Initialisiert eine neue Instanz von <see cref="TThickness"/> mit den angegebenen Parametern.
        /// </summary>
        /// <param name="a_fLeft">Die Randbreite (in Pixel) auf der linken Seite des Steuerelements.</param>
        /// <param name="a_fTop">Die Randbreite (in Pixel) am oberen Rand des Steuerelements.</param>
        /// <param name="a_fRight">Die Randbreite (in Pixel) auf der rechten Seite des Steuerelements.</param>
        /// <param name="a_fBottom">Die Randbreite (in Pixel) am unteren Rand des Steuerelements.</param>
        public TThickness( double a_fLeft, double a_fTop, double a_fRight, double a_fBottom )
        {
            // The parameter order is left, top, right, bottom, which differs from the order the
            // fields are assigned here.
            top = a_fTop;
            left = a_fLeft;
            bottom = a_fBottom;
            right = a_fRight;
        }

        /// <summary>
        /// Ruft die Randbreite (in Pixel) entlang des oberen Rands der Elementbox ab oder legt sie fest.
        /// </summary>
        public double top
        {
            get;
            set;
        }

        /// <summary>
        /// Ruft die Randbreite (in Pixel) entlang des linken Rands der Elementbox ab oder legt sie fest.
        /// </summary>
        public double left
        {
            get;
            set;
        }

        /// <summary>
        /// Ruft die Randbreite (in Pixel) entlang des unteren Rands der Elementbox ab oder legt sie fest.
        /// </summary>
        public double bottom
        {
            get;
            set;
        }

        /// <summary>
        /// Ruft die Randbreite (in Pixel) entlang des rechten Rand der Elementbox ab oder legt sie fest.
        /// </summary>
        public double right
        {
            get;
            set;
        }

        /// <summary>
        /// Ruft die Breite ab.
        /// </summary>
        public double width
        {
            // Total horizontal space, e.g. left 3 and right 5 give 8. This is what gets subtracted
            // from the available width.
            get { return left + right; }
        }

        /// <summary>
        /// Ruft die Höhe ab.
        /// </summary>
        public double height
        {
            // Total vertical space, top plus bottom.
            get { return top + bottom; }
        }

        #region Operatoren
        /// <summary>
        /// Gibt einen Wert, der bestimmt, ob zwei Werte der Struktur <see cref="TThickness"/> gleich sind zurück.
        /// </summary>
        /// <param name="a">Die erste Randbreite.</param>
        /// <param name="b">Die zweite Randbreite.</param>
        /// <returns>true wenn die Randbreiten identisch sind; andernfalls false.</returns>
        public static bool operator ==( TThickness a, TThickness b )
        {
            // All four sides must match exactly; the sums width and height alone are not enough.
            return (a.top == b.top && a.left == b.left && a.bottom == b.bottom && a.right == b.right);
        }

        /// <summary>
        /// Gibt einen Wert, der bestimmt, ob zwei Werte der Struktur <see cref="TThickness"/> ungleich sind zurück.
        /// </summary>
        /// <param name="a">Die erste Randbreite.</param>
        /// <param name="b">Die zweite Randbreite.</param>
        /// <returns>true wenn die Randbreiten nicht identisch sind; andernfalls false.</returns>
        public static bool operator !=( TThickness a, TThickness b )
        {
            return !( a == b );
        }

        /// <summary>
        /// Prüft, ob diese Randbreite identisch ist mit angegebenen Objekt.
        /// </summary>
        /// <remarks>
        /// Ist das zu pruefende Objekt vom Typ Randbreite, wird der Gleichheitsoperator verwendet. Im anderen Fall wird false zurueck gegeben.
        /// </remarks>
        /// <param name="a_obj">Das zu pruefende Objekt.</param>
        /// <returns>Kennzeichen für den Erfolg der Operation.</returns>
        public override bool Equals( object a_obj )
        {
            if ( a_obj == null )
                return false;

            if ( !( a_obj is TThickness ) )
                return false;

            return ( this == (TThickness) a_obj );
        }

        /// <summary>
        /// Gibt den per Hash-Verfahren ermittelten Hashcode der Randbreite zurück.
        /// </summary>
        /// <returns>Hashcode der Randbreite.</returns>
        public override int GetHashCode()
        {
            // A sum hash, so thicknesses with the same sides in a different arrangement collide.
            return left.GetHashCode() + right.GetHashCode() + top.GetHashCode() + bottom.GetHashCode();
        }
        #endregion
    }
}
