using System;
using System.Xml;

using IXRIRIO.Common.Diagnostics;

namespace IXRIRIO.LittleTools
{
    /// <summary>
    /// Attribute value converters for XML configuration files
    /// </summary>
    public static class CXmlNodeConverter
    {
        /// <summary>
        /// Retrieves a node attribute and converts it to a boolean assignment
        /// </summary>
        /// <param name="a_node">XML node</param>
        /// <param name="a_strItemName">Item name</param>
        /// <returns>true if the value is "1", otherwise false (also if the item name is not found)</returns>
        public static Boolean toBoolean(XmlNode a_node, string a_strItemName)
        {
            // Only the exact trimmed text "1" is true; "true", "yes" or a missing attribute give
            // false.
            if ((toString(a_node, a_strItemName) == "1")) { return true; } else { return false; }
        }

        /// <summary>
        /// Retrieves a node attribute and converts it to an integer
        /// </summary>
        /// <exception cref="System.FormatException">
        /// Throws a <see cref="System.FormatException"/> exception if the attribute value isn't convertable into an Int32
        /// or the item name is not found.
        /// </exception>
        /// <param name="a_node">XML node</param>
        /// <param name="a_strItemName">Item name</param>
        /// <returns>int32</returns>
        public static int toInt32(XmlNode a_node, string a_strItemName)
        {
            // A missing attribute yields an empty string, which Convert.ToInt32 rejects with
            // FormatException.
            return Convert.ToInt32(toString(a_node, a_strItemName));
        }

        /// <summary>
        /// Retrieves a node attribute and tries to convert it to an integer
        /// </summary>
        /// <param name="a_node">XML node</param>
        /// <param name="a_strItemName">Item name</param>
        /// <param name="a_nDefaultValue">converted value or 0 if the conversion failed</param>
        /// <returns>true if the conversion succeeded, otherwise false</returns>
        public static bool tryParseInt32(XmlNode a_node, string a_strItemName, out int a_nDefaultValue)
        {
            // On failure or a missing attribute the out value is 0 and false is returned.
            return Int32.TryParse(toString(a_node, a_strItemName), out a_nDefaultValue);
        }

        /// <summary>
        /// Retrieves a node attribute value (trimmed).
        /// </summary>
        /// <param name="a_node">XML node</param>
        /// <param name="a_strItemName">Item name</param>
        /// <returns>node value (trimmed) or string.Empty if not found</returns>
        public static String toString(XmlNode a_node, string a_strItemName)
        {
            // Attributes is null for non-element nodes, so such a node throws
            // NullReferenceException here.
            XmlNode node = a_node.Attributes.GetNamedItem(a_strItemName);

            if (node != null) return node.Value.Trim(); else return string.Empty;
        }
    }
}
