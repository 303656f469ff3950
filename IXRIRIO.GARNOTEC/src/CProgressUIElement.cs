namespace IXRIRIO.GARNOTEC
{
    /// <summary>
    /// Basisklasse für Steuerelementen, mit deren Hilfe der Status von Prozessen, z.B. durch einen sich füllenden Balken, angezeigt wird.
    /// </summary>
    public class CProgressUIElement : CUIElement
    {
        #region Getter und Setter
        /// <summary>
        /// Steuerelement-Sektor sämtlicher <see cref="double"/>-Charakteristiken.
        /// </summary>
        public static readonly CUIDependencyProperty<double> minValueProperty = new CUIDependencyProperty<double>( "minValue", "Sonstiges", 0, UIDependencyPropertyFlags.UIDPF_RENDER, false );

        /// <summary>
        /// Steuerelement-Sektor sämtlicher <see cref="double"/>-Charakteristiken.
        /// </summary>
        public static readonly CUIDependencyProperty<double> maxValueProperty = new CUIDependencyProperty<double>( "maxValue", "Sonstiges", 100, UIDependencyPropertyFlags.UIDPF_RENDER, false );

        /// <summary>
        /// Steuerelement-Sektor sämtlicher <see cref="double"/>-Charakteristiken.
        /// </summary>
        public static readonly CUIDependencyProperty<double> currentValueProperty = new CUIDependencyProperty<double>( "currentValue", "Sonstiges", 0, UIDependencyPropertyFlags.UIDPF_RENDER, false );

        /// <summary>
        /// Gibt, liest oder allokiert den Minimalwert des anzuzeigenden Prozessfortschritts.
        /// </summary>
        public double minValue
        {
            get { return getValue( minValueProperty ); }
            set { setValue( minValueProperty, value ); }
        }

        public double maxValue
        {
            get { return getValue( maxValueProperty ); }
            set { setValue( maxValueProperty, value ); }
        }

        public double currentValue
        {
            get { return getValue( currentValueProperty ); }
            set { setValue( currentValueProperty, value ); }
        }
        #endregion

        #region Methoden zur Skalierung
        /// <summary>
        /// holt die Wertentwicklung
        /// </summary>
        protected double getScaledValue( double a_fRange )
        {
            double diff = maxValue - minValue;

            // A linear mapping: (current - min) / (max - min) × range. Example: min 0, max 200,
            // current 50, range 100 gives 25. Equal min and max divide by zero and give infinity
            // or NaN.
            return ( ( currentValue - minValue ) * a_fRange / diff );
        }
        #endregion
    }
}
