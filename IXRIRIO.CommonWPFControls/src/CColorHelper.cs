using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Media.Animation;
using System.Windows.Media;

namespace IXRIRIO.CommonWPFControls
{
    /// <summary>
    /// Colors as the data files write them: "0xAARRGGBB" (or "0xRRGGBB", fully opaque); names and
    /// "#" forms are read as WPF reads them.
    /// </summary>
    public static class CColorHelper
    {
        public static Color colorFromString(this string a_strColor)
        {
            string strColor = (a_strColor ?? "").Trim();
            if (strColor.StartsWith("0x") || strColor.StartsWith("0X"))
            {
                uint nValue = uint.Parse(strColor.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                if (strColor.Length <= 8)
                    nValue |= 0xFF000000;
                return Color.FromArgb((byte)(nValue >> 24), (byte)(nValue >> 16), (byte)(nValue >> 8), (byte)nValue);
            }
            return (Color)ColorConverter.ConvertFromString(strColor);
        }

        private static readonly Dictionary<Color, Brush> s_flashingBrushes = new Dictionary<Color, Brush>();

        /// <summary>
        /// A brush of the color that fades in and out without end; one brush a color is shared by
        /// all that flash in it.
        /// </summary>
        public static Brush getOrCreateFlashingBrush(this Color a_color)
        {
            Brush brush;
            if (!s_flashingBrushes.TryGetValue(a_color, out brush))
            {
                brush = new SolidColorBrush(a_color);
                brush.BeginAnimation(Brush.OpacityProperty, new DoubleAnimation(1.0, 0.0, new System.Windows.Duration(TimeSpan.FromMilliseconds(500))) { AutoReverse = true, RepeatBehavior = RepeatBehavior.Forever });
                s_flashingBrushes.Add(a_color, brush);
            }
            return brush;
        }

        public static string getStringFromColor(Color a_color)
        {
            return "0x" + a_color.A.ToString("X2") + a_color.R.ToString("X2") + a_color.G.ToString("X2") + a_color.B.ToString("X2");
        }
    }
}
