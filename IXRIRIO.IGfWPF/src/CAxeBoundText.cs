/*
 * Draws one text string at a data-space point on a graph panel. The point is converted to screen
 * coordinates through the x and y axis cores, and the text can be rotated, shifted by its own
 * height so its bottom edge sits on the point, and pushed back inside the panel. The values used
 * for drawing live in dependency properties that are kept in two-way sync with a separate data
 * object. Data-object changes are copied into the properties, and property changes are written
 * back into the data object. Two flags stop each direction from echoing into the other.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using IXRIRIO.CommonWPFControls;

namespace IXRIRIO.IGfWPF
{
    public class CAxeBoundText : CAxeBoundGraphPanelContent
    {
#region -Dependency Properties-

        public static DependencyProperty textProperty;
        public static DependencyProperty pointProperty;
        public static DependencyProperty fontSizeProperty;
        public static DependencyProperty fontFamilyProperty;
        public static DependencyProperty foregroundProperty;
        public static DependencyProperty fontStyleProperty;
        public static DependencyProperty anchorBottomProperty;
        public static DependencyProperty rotationAngleProperty;
        public static DependencyProperty avoidClippingProperty;

	    /// <summary>
	    /// Each property is registered with AffectsRender, so setting it triggers a new OnRender.
	    /// Most properties also route changes to axeBoundTextDepPropertyChanged. fontStyle is
	    /// registered without that callback, so its value is never written into the data object.
	    /// </summary>
	    static CAxeBoundText()
	    {
            textProperty = DependencyProperty.Register("text", typeof(String),
                typeof(CAxeBoundText), new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.AffectsRender, axeBoundTextDepPropertyChanged));
            pointProperty = DependencyProperty.Register("point", typeof(Point), typeof(CAxeBoundText),
                new FrameworkPropertyMetadata(new Point(0, 0), FrameworkPropertyMetadataOptions.AffectsRender, axeBoundTextDepPropertyChanged));
            fontSizeProperty = DependencyProperty.Register("fontSize", typeof(double), typeof(CAxeBoundText),
                new FrameworkPropertyMetadata(12.0, FrameworkPropertyMetadataOptions.AffectsRender, axeBoundTextDepPropertyChanged));
            fontFamilyProperty = DependencyProperty.Register("fontFamily", typeof(FontFamily), typeof(CAxeBoundText),
                new FrameworkPropertyMetadata(new FontFamily("Tahoma"), FrameworkPropertyMetadataOptions.AffectsRender, axeBoundTextDepPropertyChanged));
            foregroundProperty = DependencyProperty.Register("foreground", typeof(Brush), typeof(CAxeBoundText),
                new FrameworkPropertyMetadata(Brushes.Black, FrameworkPropertyMetadataOptions.AffectsRender, axeBoundTextDepPropertyChanged));
            fontStyleProperty = DependencyProperty.Register("fontStyle", typeof(FontStyle), typeof(CAxeBoundText),
                new FrameworkPropertyMetadata(FontStyles.Normal, FrameworkPropertyMetadataOptions.AffectsRender));
            anchorBottomProperty = DependencyProperty.Register("anchorBottom", typeof(bool), typeof(CAxeBoundText),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender, axeBoundTextDepPropertyChanged));
            rotationAngleProperty = DependencyProperty.Register("rotationAngle", typeof(double), typeof(CAxeBoundText),
                new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender, axeBoundTextDepPropertyChanged));
            avoidClippingProperty = DependencyProperty.Register("avoidClipping", typeof(bool), typeof(CAxeBoundText),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender, axeBoundTextDepPropertyChanged));
            // The inherited ToolTip callback is read before the metadata override so that
            // axeBoundTextDepPropertyChanged can still call it for ToolTip changes on this type.
            m_oldToolTipCallback = FrameworkElement.ToolTipProperty.GetMetadata(typeof(CAxeBoundText)).PropertyChangedCallback;
            FrameworkElement.ToolTipProperty.OverrideMetadata(typeof(CAxeBoundText),
                new FrameworkPropertyMetadata("", axeBoundTextDepPropertyChanged));
        }
        private static PropertyChangedCallback m_oldToolTipCallback;

#endregion

#region -Main Functionality-

        /// <summary>
        /// Associated UI data.
        /// </summary>
        public IGfAllBase.CAxeBoundTextData axeBoundTextData
        {
            get { return m_axeBoundTextData; }
            // The value must not be null, because initAxeBoundTextDataDepPropertyBindings reads
            // its members at once. Unsubscribing first means assigning the same object again
            // leaves exactly one handler attached.
            set
            {
                if (m_axeBoundTextData != null)
                    m_axeBoundTextData.PropertyChanged -= axeBoundTextDataPropertyChanged;

                m_axeBoundTextData = value;
                initAxeBoundTextDataDepPropertyBindings();
            }
        }
        private IGfAllBase.CAxeBoundTextData m_axeBoundTextData;
        /// <summary>
        /// True while data-object changes are being copied into dependency properties, so the
        /// property callback does not write the same value back.
        /// </summary>
        private bool m_bInAxeBoundTextDataChanged;
        /// <summary>
        /// True while a property change is being written into the data object, so the resulting
        /// PropertyChanged event is not copied back into the property.
        /// </summary>
        private bool m_bInAxeBoundTextDataDepPropertyChanged;

        /// <summary>
        /// Initializes internal data and dependency property bindings.
        /// </summary>
        public CAxeBoundText()
        {
            // The data object's own defaults override the registered metadata defaults, because
            // the init method copies every value from it.
            m_axeBoundTextData = new IGfAllBase.CAxeBoundTextData();
            initAxeBoundTextDataDepPropertyBindings();
        }

        /// <summary>
        /// Initializes dependency properties from internal data and sets up dependency property bindings.
        /// </summary>
        private void initAxeBoundTextDataDepPropertyBindings()
        {
            // Neither flag is set during seeding, so each SetValue that changes a value runs the
            // property callback and writes a converted form back into the data object. For
            // example, the colour goes from string to brush and back to string.
            SetValue(textProperty, m_axeBoundTextData.text);
            SetValue(pointProperty, m_axeBoundTextData.point.toPoint());
            SetValue(fontSizeProperty, m_axeBoundTextData.fontSize);
            SetValue(fontFamilyProperty, new FontFamily(m_axeBoundTextData.fontFamily));
            SetValue(foregroundProperty, new SolidColorBrush(CColorHelper.colorFromString(m_axeBoundTextData.color)));
            SetValue(anchorBottomProperty, m_axeBoundTextData.anchorBottom);
            SetValue(rotationAngleProperty, m_axeBoundTextData.rotationAngle);
            SetValue(avoidClippingProperty, m_axeBoundTextData.avoidClipping);
            ToolTip = m_axeBoundTextData.toolTip;
            // The subscription comes last, so any PropertyChanged events raised by the write-backs
            // during seeding are not handled here.
            m_axeBoundTextData.PropertyChanged += axeBoundTextDataPropertyChanged;
        }

        /// <summary>
        /// Synchronizes dependency properties to internal data.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Event data.</param>
        private void axeBoundTextDataPropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            // A property change that is currently writing into the data object ends here, which
            // breaks the loop between the two handlers.
            if (m_bInAxeBoundTextDataDepPropertyChanged)
                return;

            m_bInAxeBoundTextDataChanged = true;

            // The data object's "color" maps to the foreground brush, and its "toolTip" maps to
            // the inherited ToolTip. Any property name not listed here is ignored.
            switch (e.PropertyName)
            {
                case "text": text = m_axeBoundTextData.text; break;
                case "point": point = m_axeBoundTextData.point.toPoint(); break;
                case "fontSize": fontSize = m_axeBoundTextData.fontSize; break;
                case "fontFamily": fontFamily = new FontFamily(m_axeBoundTextData.fontFamily); break;
                case "color": foreground = new SolidColorBrush(CColorHelper.colorFromString(m_axeBoundTextData.color)); break;
                case "anchorBottom": anchorBottom = m_axeBoundTextData.anchorBottom; break;
                case "rotationAngle": rotationAngle = m_axeBoundTextData.rotationAngle; break;
                case "avoidClipping": avoidClipping = m_axeBoundTextData.avoidClipping; break;
                case "toolTip": ToolTip = m_axeBoundTextData.toolTip; break;
            }

            m_bInAxeBoundTextDataChanged = false;
        }

        /// <summary>
        /// Synchronizes internal data to dependency properties.
        /// </summary>
        /// <param name="d">Dependency object whose property is changed.</param>
        /// <param name="e">Event data.</param>
        private static void axeBoundTextDepPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback is attached only to properties registered or overridden for this type,
            // so the cast holds.
            CAxeBoundText axeBoundText = (CAxeBoundText)d;
            if (axeBoundText.m_bInAxeBoundTextDataChanged)
                return;

            axeBoundText.m_bInAxeBoundTextDataDepPropertyChanged = true;

            // Cases match the registered property names exactly. ToolTip is capitalised because
            // the name comes from FrameworkElement's registration.
            switch (e.Property.Name)
            {
                case "text": axeBoundText.m_axeBoundTextData.text = (String)e.NewValue; break;
                case "point": axeBoundText.m_axeBoundTextData.point = ((Point)e.NewValue).toTPoint(); break;
                case "fontSize": axeBoundText.m_axeBoundTextData.fontSize = (double)e.NewValue; break;
                case "fontFamily": axeBoundText.m_axeBoundTextData.fontFamily = ((FontFamily)e.NewValue).Source; break;
                case "foreground":
                    // A brush that is not a SolidColorBrush, null included, has no single colour
                    // to store, so a fixed fallback string is written instead.
                    if (e.NewValue is SolidColorBrush)
                    {
                        Color c = ((SolidColorBrush)e.NewValue).Color;
                        axeBoundText.m_axeBoundTextData.color = CColorHelper.getStringFromColor(c);
                    }
                    else
                        axeBoundText.m_axeBoundTextData.color = "0xFF000000";
                    break;
                case "rotationAngle": axeBoundText.m_axeBoundTextData.rotationAngle = (double)e.NewValue; break;
                case "anchorBottom": axeBoundText.m_axeBoundTextData.anchorBottom = (bool)e.NewValue; break;
                case "avoidClipping": axeBoundText.m_axeBoundTextData.avoidClipping = (bool)e.NewValue; break;
                case "ToolTip":
                    {
                        // A null tooltip is stored as null.
                        axeBoundText.m_axeBoundTextData.toolTip = e.NewValue != null ? e.NewValue.ToString() : null;
                        // Forwarding to the captured callback keeps the inherited ToolTip
                        // behaviour, which the metadata override would otherwise bypass here.
                        if (m_oldToolTipCallback != null)
                            m_oldToolTipCallback(d, e);
                    }
                    break;
            }

            axeBoundText.m_bInAxeBoundTextDataDepPropertyChanged = false;
        }

        // Wrapper properties around dependency properties.
        public String text { get { return (String)GetValue(textProperty); } set { SetValue(textProperty, value); } }
        public Point point { get { return (Point)GetValue(pointProperty); } set { SetValue(pointProperty, value); } }
        public double fontSize { get { return (double)GetValue(fontSizeProperty); } set { SetValue(fontSizeProperty, value); } }
        public FontFamily fontFamily { get { return (FontFamily)GetValue(fontFamilyProperty); } set { SetValue(fontFamilyProperty, value); } }
        public FontStyle fontStyle { get { return (FontStyle)GetValue(fontStyleProperty); } set { SetValue(fontStyleProperty, value); } }
        public Brush foreground { get { return (Brush)GetValue(foregroundProperty); } set { SetValue(foregroundProperty, value); } }
        public bool anchorBottom { get { return (bool)GetValue(anchorBottomProperty); } set { SetValue(anchorBottomProperty, value); } }
        public double rotationAngle { get { return (double)GetValue(rotationAngleProperty); } set { SetValue(rotationAngleProperty, value); } }
        public bool avoidClipping { get { return (bool)GetValue(avoidClippingProperty); } set { SetValue(avoidClippingProperty, value); } }

#endregion

#region -Rendering-

        protected override void OnRender(DrawingContext a_drawingContext)
        {
            // Clip entire text to panel.
            a_drawingContext.PushClip(new RectangleGeometry(new Rect(RenderSize)));

            // Create formatted text.
            Typeface typeface = new Typeface(fontFamily, fontStyle, FontWeights.Normal, FontStretches.Normal);
            // Built with invariant culture and left-to-right flow, so the measured Width and
            // Height used below do not depend on the user's locale.
            FormattedText formatedText = new CFormattedTextEx(this, text, System.Globalization.CultureInfo.InvariantCulture,
                FlowDirection.LeftToRight, typeface, fontSize, foreground);

            // Determine on-screen text position.
            double positionX = xAxeCore.convertValueToScreenValue(point.X, ActualWidth);
            // The axis cores map the data coordinate into pixel space using the panel's current
            // actual size.
            double positionY = yAxeCore.convertValueToScreenValue(point.Y, ActualHeight);

            // Angle normalized into the range 0 to 360, so negative angles land in the right sector.
            double angle = ((rotationAngle % 360) + 360) % 360;

            // Apply anchor if desired.
            if (anchorBottom)
            {
                // Angles are taken modulo 360 into four 90 degree sectors, so the anchor shift is
                // applied along the rotated text's height direction. A negative angle is first
                // normalized, so -90 gives 270 and falls in the last sector.
                if (angle < 45)
                    positionY -= formatedText.Height;
                // Example: rotationAngle 450 normalises as (450 % 360 + 360) % 360 = 90. That
                // falls in this sector, so the anchor moves X right by the text height.
                if (angle >= 45 && angle < 135)
                    positionX += formatedText.Height;
                if (angle >= 135 && angle < 225)
                    positionY += formatedText.Height;
                // This covers 225 up to 360, since the normalized angle stays below 360.
                if (angle >= 225)
                    positionX -= formatedText.Height;
            }

            // Move text back into viewport if it would be clipped.
            if (avoidClipping)
            {
                // Unrotated text covers X to X+Width and Y to Y+Height, so it is clamped to the
                // panel box. If the text is wider than the panel, the later check wins. With
                // ActualWidth 100 and Width 150, X becomes -50.
                if (angle < 45)
                {
                    if (positionX < 0)
                        positionX = 0;
                    if (positionY < 0)
                        positionY = 0;
                    if (positionX + formatedText.Width > ActualWidth)
                        positionX = ActualWidth - formatedText.Width;
                    if (positionY + formatedText.Height > ActualHeight)
                        positionY = ActualHeight - formatedText.Height;
                }
                // Rotated about 90 degrees clockwise with screen Y pointing down, the text covers
                // X-Height to X and Y to Y+Width. The bounds are therefore tested against those
                // extents.
                if (angle >= 45 && angle < 135)
                {
                    if (positionX < formatedText.Height)
                        positionX = formatedText.Height;
                    if (positionY < 0)
                        positionY = 0;
                    if (positionX > ActualWidth)
                        positionX = ActualWidth;
                    if (positionY > ActualHeight - formatedText.Width)
                        positionY = ActualHeight - formatedText.Width;
                }
                // Rotated about 180 degrees, the text covers X-Width to X and Y-Height to Y.
                if (angle >= 135 && angle < 225)
                {
                    if (positionX < formatedText.Width)
                        positionX = formatedText.Width;
                    if (positionY < formatedText.Height)
                        positionY = formatedText.Height;
                    if (positionX > ActualWidth)
                        positionX = ActualWidth;
                    if (positionY > ActualHeight)
                        positionY = ActualHeight;
                }
                // Rotated about 270 degrees, the text covers X to X+Height and Y-Width to Y.
                if (angle >= 225)
                {
                    if (positionX < 0)
                        positionX = 0;
                    if (positionY < formatedText.Width)
                        positionY = formatedText.Width;
                    if (positionX > ActualWidth - formatedText.Height)
                        positionX = ActualWidth - formatedText.Height;
                    if (positionY > ActualHeight)
                        positionY = ActualHeight;
                }
            }

            // Rotate and draw text.
            a_drawingContext.PushTransform(new RotateTransform(rotationAngle, positionX, positionY));
            a_drawingContext.DrawText(formatedText, new Point(positionX, positionY));
            // The first Pop removes the rotation and the second removes the clip, in reverse order
            // of pushing.
            a_drawingContext.Pop();
            a_drawingContext.Pop();
        }

#endregion
    }
}
