using System.Diagnostics;

namespace IXRIRIO.GARNOTEC
{
    /// <summary>
    /// Die Klasse <see cref="TSize" /> beschreibt in einer Instanz eine Größe.
    /// </summary>
    [DebuggerDisplay( "{width};{height}" )]
    public struct TSize
    {
        /// <summary>
        /// Initialisiert eine neue Instanz von <see cref="TSize" /> mit der angegebenen Breite und Höhe.
        /// </summary>
        /// <param name="a_fWidth">Die gegebene Breite.</param>
        /// <param name="a_fHeight">Die gegebene Höhe.</param>
        public TSize( double a_fWidth, double a_fHeight )
        {
            // A struct constructor must assign every auto-property before it returns.
            width = a_fWidth;
            height = a_fHeight;
        }

        /// <summary>
        /// Ruft die Breite ab oder legt sie fest.
        /// </summary>
        public double width
        {
            get;
            set;
        }

        /// <summary>
        /// Ruft die Höhe ab oder legt sie fest.
        /// </summary>
        public double height
        {
            get;
            set;
        }

        /// <summary>
        /// Ruft einen Wert ab, der bestimmt, ob die Größe leer ist.
        /// </summary>
        public bool isEmpty
        {
            // Empty when either side is exactly zero; negative or NaN sizes are not empty.
            get { return width == 0 || height == 0; }
        }

        #region Operatoren
        /// <summary>
        /// Gibt einen Wert, der bestimmt, ob zwei Werte der Struktur <see cref="TSize"/> gleich sind zurück.
        /// </summary>
        /// <param name="a">Die erste Größe.</param>
        /// <param name="b">Die zweite Größe.</param>
        /// <returns>true wenn die Größen identisch sind; andernfalls false.</returns>
        public static bool operator ==( TSize a, TSize b )
        {
            // Exact double comparison; NaN is never equal to itself, so a size holding NaN is
            // unequal even to itself.
            return a.width == b.width && a.height == b.height;
        }

        /// <summary>
        /// Gibt einen Wert, der bestimmt, ob zwei Werte der Struktur <see cref="TSize"/> ungleich sind zurück.
        /// </summary>
        /// <param name="a">Die erste Größe.</param>
        /// <param name="b">Die zweite Größe.</param>
        /// <returns>true wenn die Größen nicht identisch sind; andernfalls false.</returns>
        public static bool operator !=( TSize a, TSize b )
        {
            return !( a == b );
        }

        /// <summary>
        /// Prüft, ob diese Größe identisch ist mit angegebenen Objekt.
        /// </summary>
        /// <remarks>
        /// Ist das zu pruefende Objekt vom Typ Größe, wird der Gleichheitsoperator verwendet. Im anderen Fall wird false zurueck gegeben.
        /// </remarks>
        /// <param name="a_obj">Das zu pruefende Objekt.</param>
        /// <returns>Kennzeichen für den Erfolg der Operation.</returns>
        public override bool Equals( object a_obj )
        {
            if ( a_obj == null )
                return false;

            // Only a boxed TSize can match; other size types return false even with the same
            // values.
            if ( !( a_obj is TSize ) )
                return false;

            return ( this == (TSize) a_obj );
        }

        /// <summary>
        /// Gibt den per Hash-Verfahren ermittelten Hashcode der Größe zurück.
        /// </summary>
        /// <returns>Hashcode der Größe.</returns>
        public override int GetHashCode()
        {
            // An additive hash: (1,2) and (2,1) can give the same code, which is fine for equality
            // but collides more often.
            return width.GetHashCode() + height.GetHashCode();
        }
        #endregion
    }
}
