/*
 * Builds immutable colors from separate byte channels, from a "0x"-prefixed hex string in AARRGGBB
 * order, or from a color name looked up in a static table keyed by lower-case names. ToString
 * writes the same hex form the string constructor parses, so the two together form a text round
 * trip for any color. The name table is the only shared state; it is static, read-only after type
 * initialization, and only read by the constructor. A null string passed to the string constructor
 * throws from ToLowerInvariant before any channel is set.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace IXRIRIO.GARNOTEC
{
    /// <summary>
    /// A color with 8-bit alpha and RGB channels; the debugger shows them in ARGB order.
    /// </summary>
    [DebuggerDisplay("{alpha};{red};{green};{blue}")]
    public struct TColor
    {
        /// <summary>
        /// Always opaque: alpha is 255.
        /// </summary>
        public TColor(byte a_nRed, byte a_nGreen, byte a_nBlue)
        {
            // Opaque alpha comes first, then each RGB byte is copied unchanged; no scaling or
            // clamping is needed because the byte type already bounds every channel to 0–255.
            alpha = 255;
            red = a_nRed;
            green = a_nGreen;
            blue = a_nBlue;
        }

        /// <summary>
        /// Parameters run alpha first, matching the AARRGGBB text order, so (128, 255, 0, 0) is
        /// half-transparent red and prints as "0x80FF0000".
        /// </summary>
        public TColor(byte a_nAlpha, byte a_nRed, byte a_nGreen, byte a_nBlue)
        {
            // Assignment order differs from parameter order, but each property reads only its own
            // parameter, so no step depends on another.
            red = a_nRed;
            green = a_nGreen;
            blue = a_nBlue;
            alpha = a_nAlpha;
        }

        /// <summary>
        /// Accepts "0x" followed by exactly eight hex digits in AARRGGBB order, or a color name in
        /// any case; any other string gives opaque black.
        /// </summary>
        public TColor(string a_strValue)
        {
            // The prefix test is case-insensitive and the length must be exactly 10, so a
            // six-digit value falls through to the name lookup and becomes black.
            if (a_strValue.ToLowerInvariant().StartsWith("0x") && a_strValue.Length == 10)
            {
                // A non-hex digit after the prefix makes Convert throw a FormatException.
                alpha = Convert.ToByte(a_strValue.Substring(2, 2), 16);
                // The remaining channels take the next two-character pairs at offsets 4, 6 and 8,
                // which exist only because the length was checked to be exactly 10. For example,
                // "0x80FF8000" gives alpha 0x80 = 128, red 255, green 128 and blue 0.
                red = Convert.ToByte(a_strValue.Substring(4, 2), 16);
                green = Convert.ToByte(a_strValue.Substring(6, 2), 16);
                blue = Convert.ToByte(a_strValue.Substring(8, 2), 16);
            }
            else
            {
                // Names carry no alpha, so named colors are always opaque.
                alpha = 255;
                // Names are lower-cased before lookup, so "Red" and "RED" both match.
                if (COLORS_DICT.ContainsKey(a_strValue.ToLowerInvariant()))
                {
                    // The array comes from the shared static table, and its bytes are copied into
                    // the struct's byte properties. Later changes to this color therefore cannot
                    // reach the table, and every color built from the same name gets equal
                    // channels.
                    byte[] rgbVal = COLORS_DICT[a_strValue.ToLowerInvariant()];
                    // Table arrays are ordered red, green, blue, so "coral" yields red 255, green
                    // 127 and blue 80.
                    red = rgbVal[0];
                    green = rgbVal[1];
                    blue = rgbVal[2];
                }
                else
                {
                    // An unknown name gives opaque black rather than an error.
                    red = 0;
                    // Together with the opaque alpha set above, this fallback prints as
                    // "0xFF000000", the same result as parsing the name "black".
                    green = 0;
                    blue = 0;
                }
            }
        }

        /// <summary>
        /// The setters are private, so channels are fixed once a constructor has run. A default
        /// TColor, made without any constructor, has all four bytes at 0 and is fully transparent
        /// black, not the opaque black the string constructor gives for unknown names.
        /// </summary>
        public byte alpha { get; private set; }
        /// <summary>
        /// Each channel is a whole byte, so arithmetic on these values outside the struct must
        /// handle values above 255 itself before building a new color.
        /// </summary>
        public byte red { get; private set; }
        public byte green { get; private set; }
        /// <summary>
        /// Blue is the last pair in both the parsed and the written text, after green.
        /// </summary>
        public byte blue { get; private set; }

        /// <summary>
        /// Writes the same "0x"+AARRGGBB form the string constructor reads, so a color survives a
        /// round trip.
        /// </summary>
        public override string ToString()
        {
            // "X2" pads each byte to two upper-case hex digits, so alpha 5 becomes "05" and the
            // result is always exactly 10 characters. That length is what the string constructor
            // requires before it parses hex. Convert.ToByte with base 16 accepts upper- and
            // lower-case digits alike, so text written here parses back unchanged.
            return "0x" + alpha.ToString("X2") + red.ToString("X2") + green.ToString("X2") + blue.ToString("X2");
        }

        /// <summary>
        /// Maps each lower-case name to its red, green and blue bytes in that order.
        /// </summary>
        private static readonly Dictionary<string, byte[]> COLORS_DICT = new Dictionary<string, byte[]>()
        {
            { "aliceblue", new byte[] { 240, 248, 255 }}, 
            { "lightsalmon", new byte[] { 255, 160, 122 }}, 
            { "antiquewhite", new byte[] { 250, 235, 215 }}, 
            { "lightseagreen", new byte[] { 32, 178, 170 }}, 
            { "aqua", new byte[] { 0, 255, 255 }}, 
            { "lightskyblue", new byte[] { 135, 206, 250 }}, 
            { "aquamarine", new byte[] { 127, 255, 212 }}, 
            { "lightslategray", new byte[] { 119, 136, 153 }}, 
            { "azure", new byte[] { 240, 255, 255 }}, 
            { "lightsteelblue", new byte[] { 176, 196, 222 }}, 
            { "beige", new byte[] { 245, 245, 220 }}, 
            { "lightyellow", new byte[] { 255, 255, 224 }}, 
            { "bisque", new byte[] { 255, 228, 196 }}, 
            { "lime", new byte[] { 0, 255, 0 }}, 
            { "black", new byte[] { 0, 0, 0 }}, 
            { "limegreen", new byte[] { 50, 205, 50 }}, 
            { "blanchedalmond", new byte[] { 255, 235, 205 }}, 
            { "linen", new byte[] { 250, 240, 230 }}, 
            { "blue", new byte[] { 0, 0, 255 }}, 
            { "magenta", new byte[] { 255, 0, 255 }}, 
            { "blueviolet", new byte[] { 138, 43, 226 }}, 
            { "maroon", new byte[] { 128, 0, 0 }}, 
            { "brown", new byte[] { 165, 42, 42 }}, 
            { "mediumaquamarine", new byte[] { 102, 205, 170 }}, 
            { "burlywood", new byte[] { 222, 184, 135 }}, 
            { "mediumblue", new byte[] { 0, 0, 205 }}, 
            { "cadetblue", new byte[] { 95, 158, 160 }}, 
            { "mediumorchid", new byte[] { 186, 85, 211 }}, 
            { "chartreuse", new byte[] { 127, 255, 0 }}, 
            { "mediumpurple", new byte[] { 147, 112, 219 }}, 
            { "chocolate", new byte[] { 210, 105, 30 }}, 
            { "mediumseagreen", new byte[] { 60, 179, 113 }}, 
            { "coral", new byte[] { 255, 127, 80 }}, 
            { "mediumslateblue", new byte[] { 123, 104, 238 }}, 
            { "cornflowerblue", new byte[] { 100, 149, 237 }}, 
            { "mediumspringgreen", new byte[] { 0, 250, 154 }}, 
            { "cornsilk", new byte[] { 255, 248, 220 }}, 
            { "mediumturquoise", new byte[] { 72, 209, 204 }}, 
            { "crimson", new byte[] { 220, 20, 60 }}, 
            { "mediumvioletred", new byte[] { 199, 21, 133 }}, 
            { "cyan", new byte[] { 0, 255, 255 }}, 
            { "midnightblue", new byte[] { 25, 25, 112 }}, 
            { "darkblue", new byte[] { 0, 0, 139 }}, 
            { "mintcream", new byte[] { 245, 255, 250 }}, 
            { "darkcyan", new byte[] { 0, 139, 139 }}, 
            { "mistyrose", new byte[] { 255, 228, 225 }}, 
            { "darkgoldenrod", new byte[] { 184, 134, 11 }}, 
            { "moccasin", new byte[] { 255, 228, 181 }}, 
            { "darkgray", new byte[] { 169, 169, 169 }}, 
            { "navajowhite", new byte[] { 255, 222, 173 }}, 
            { "darkgreen", new byte[] { 0, 100, 0 }}, 
            { "navy", new byte[] { 0, 0, 128 }}, 
            { "darkkhaki", new byte[] { 189, 183, 107 }}, 
            { "oldlace", new byte[] { 253, 245, 230 }}, 
            { "darkmagenta", new byte[] { 139, 0, 139 }}, 
            { "olive", new byte[] { 128, 128, 0 }}, 
            { "darkolivegreen", new byte[] { 85, 107, 47 }}, 
            { "olivedrab", new byte[] { 107, 142, 35 }}, 
            { "darkorange", new byte[] { 255, 140, 0 }}, 
            { "orange", new byte[] { 255, 165, 0 }}, 
            { "darkorchid", new byte[] { 153, 50, 204 }}, 
            { "orangered", new byte[] { 255, 69, 0 }}, 
            { "darkred", new byte[] { 139, 0, 0 }}, 
            { "orchid", new byte[] { 218, 112, 214 }}, 
            { "darksalmon", new byte[] { 233, 150, 122 }}, 
            { "palegoldenrod", new byte[] { 238, 232, 170 }}, 
            { "darkseagreen", new byte[] { 143, 188, 143 }}, 
            { "palegreen", new byte[] { 152, 251, 152 }}, 
            { "darkslateblue", new byte[] { 72, 61, 139 }}, 
            { "paleturquoise", new byte[] { 175, 238, 238 }}, 
            { "darkslategray", new byte[] { 47, 79, 79 }}, 
            { "palevioletred", new byte[] { 219, 112, 147 }}, 
            { "darkturquoise", new byte[] { 0, 206, 209 }}, 
            { "papayawhip", new byte[] { 255, 239, 213 }}, 
            { "darkviolet", new byte[] { 148, 0, 211 }}, 
            { "peachpuff", new byte[] { 255, 218, 185 }}, 
            { "deeppink", new byte[] { 255, 20, 147 }}, 
            { "peru", new byte[] { 205, 133, 63 }}, 
            { "deepskyblue", new byte[] { 0, 191, 255 }}, 
            { "pink", new byte[] { 255, 192, 203 }}, 
            { "dimgray", new byte[] { 105, 105, 105 }}, 
            { "plum", new byte[] { 221, 160, 221 }}, 
            { "dodgerblue", new byte[] { 30, 144, 255 }}, 
            { "powderblue", new byte[] { 176, 224, 230 }}, 
            { "firebrick", new byte[] { 178, 34, 34 }}, 
            { "purple", new byte[] { 128, 0, 128 }}, 
            { "floralwhite", new byte[] { 255, 250, 240 }}, 
            { "red", new byte[] { 255, 0, 0 }}, 
            { "forestgreen", new byte[] { 34, 139, 34 }}, 
            { "rosybrown", new byte[] { 188, 143, 143 }}, 
            { "fuchsia", new byte[] { 255, 0, 255 }}, 
            { "royalblue", new byte[] { 65, 105, 225 }}, 
            { "gainsboro", new byte[] { 220, 220, 220 }}, 
            { "saddlebrown", new byte[] { 139, 69, 19 }}, 
            { "ghostwhite", new byte[] { 248, 248, 255 }}, 
            { "salmon", new byte[] { 250, 128, 114 }}, 
            { "gold", new byte[] { 255, 215, 0 }}, 
            { "sandybrown", new byte[] { 244, 164, 96 }}, 
            { "goldenrod", new byte[] { 218, 165, 32 }}, 
            { "seagreen", new byte[] { 46, 139, 87 }}, 
            { "gray", new byte[] { 128, 128, 128 }}, 
            { "seashell", new byte[] { 255, 245, 238 }}, 
            { "green", new byte[] { 0, 128, 0 }}, 
            { "sienna", new byte[] { 160, 82, 45 } }, 
            { "greenyellow", new byte[] { 173, 255, 47 } }, 
            { "silver", new byte[] { 192, 192, 192 } }, 
            { "honeydew", new byte[] { 240, 255, 240 } }, 
            { "skyblue", new byte[] { 135, 206, 235 } }, 
            { "hotpink", new byte[] { 255, 105, 180 } }, 
            { "slateblue", new byte[] { 106, 90, 205 } }, 
            { "indianred", new byte[] { 205, 92, 92 } }, 
            { "slategray", new byte[] { 112, 128, 144 } }, 
            { "indigo", new byte[] { 75, 0, 130 } }, 
            { "snow", new byte[] { 255, 250, 250 } }, 
            { "ivory", new byte[] { 255, 255, 240 } }, 
            { "springgreen", new byte[] { 0, 255, 127 } }, 
            { "khaki", new byte[] { 240, 230, 140 } }, 
            { "steelblue", new byte[] { 70, 130, 180 } }, 
            { "lavender", new byte[] { 230, 230, 250 } }, 
            { "tan", new byte[] { 210, 180, 140 } }, 
            { "lavenderblush", new byte[] { 255, 240, 245 } }, 
            { "teal", new byte[] { 0, 128, 128 } }, 
            { "lawngreen", new byte[] { 124, 252, 0 } }, 
            { "thistle", new byte[] { 216, 191, 216 } }, 
            { "lemonchiffon", new byte[] { 255, 250, 205 } }, 
            { "tomato", new byte[] { 255, 99, 71 } }, 
            { "lightblue", new byte[] { 173, 216, 230 } }, 
            { "turquoise", new byte[] { 64, 224, 208 } }, 
            { "lightcoral", new byte[] { 240, 128, 128 } }, 
            { "violet", new byte[] { 238, 130, 238 } }, 
            { "lightcyan", new byte[] { 224, 255, 255 } }, 
            { "wheat", new byte[] { 245, 222, 179 } }, 
            { "lightgoldenrodyellow", new byte[] { 250, 250, 210 } }, 
            { "white", new byte[] { 255, 255, 255 } }, 
            { "lightgreen", new byte[] { 144, 238, 144 } }, 
            { "whitesmoke", new byte[] { 245, 245, 245 } }, 
            { "lightgray", new byte[] { 211, 211, 211 } }, 
            { "yellow", new byte[] { 255, 255, 0 } }, 
            { "lightpink", new byte[] { 255, 182, 193 } }, 
            { "yellowgreen", new byte[] { 154, 205, 50 } }
        };
    }
}
