using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace IXRIRIO.Common.Registry
{
    /// <summary>
    /// Supports storing and loading registry binary values.
    /// </summary>
    public class CWeakRegistryBinaryValue : CWeakRegistryValue
    {
        /// <summary>
        /// The binary state storage.
        /// </summary>
        private Byte[] m_value;

        /// <summary>
        /// Initializes a new instance of the <see cref="CWeakRegistryBinaryValue"/> class.
        /// </summary>
        /// <param name="a_name">The value name.</param>
        [DebuggerStepThrough]
        public CWeakRegistryBinaryValue(string a_name)
            : this(a_name, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CWeakRegistryBinaryValue"/> class.
        /// </summary>
        /// <param name="a_name">The registry data entry name.</param>
        /// <param name="a_value">The binary state.</param>
        public CWeakRegistryBinaryValue(string a_name, Byte[] a_value)
            : base(a_name, RegistryValueKind.Binary)
        {
            // Goes through the value setter, so anything other than a byte array fails here with
            // InvalidCastException, while null is stored as it is.
            this.value = a_value;
        }

        /// <summary>
        /// Parses and applies a value loaded from the registry to the current object.
        /// </summary>
        /// <param name="a_encodedValue">The loaded registry value.</param>
        protected override CWeakRegistryValue parseAndApplyValue(string a_encodedValue)
        {
            // Expects comma-separated hex pairs as written by toStringBuilder, e.g. "0A,FF" gives
            // { 0x0A, 0xFF }. An empty string splits into one empty token, which Byte.Parse
            // rejects with FormatException.
            string[] splitString = a_encodedValue.Split(new String[] { "," }, StringSplitOptions.None);
            List<Byte> bytes = new List<byte>(splitString.Length);

            foreach (string byteString in splitString)
            {
                // Each token must be plain hex with no "0x" prefix and must fit in one byte; a
                // value above FF throws OverflowException.
                bytes.Add(Byte.Parse(byteString, System.Globalization.NumberStyles.HexNumber));
            }

            // The parsed array replaces the previous value only after every token has parsed, so a
            // failed parse leaves the old value in place.
            this.value = bytes.ToArray();
            return this;
        }

        /// <summary>
        /// Appends the current value to the string builder.
        /// </summary>
        /// <param name="a_stringBuilder">The string builder.</param>
        internal override void toStringBuilder(StringBuilder a_stringBuilder)
        {
            // Requires a non-null value. Bytes are written as upper-case two-digit pairs, e.g. {
            // 0x0A, 0xFF } gives "0A,FF".
            string[] hexByteStrings = Array.ConvertAll(this.m_value.ToArray(), byteValue => byteValue.ToString("X2"));
            // The leading line break puts each entry on its own line. The whole hex list stays on
            // that single line, with no continuation breaks.
            a_stringBuilder.Append(String.Format("\r\n\"{0}\"=hex:{1}", name, String.Join(",", hexByteStrings)));
        }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>
        /// The object that should be stored.
        /// </value>
        /// <exception cref="System.InvalidCastException">Thrown if the given value is not a byte array.</exception>
        public override object value
        {
            get
            {
                return this.m_value;
            }
            set
            {
                // The cast throws InvalidCastException for any type other than a byte array. Null
                // passes through.
                this.m_value = (Byte[])value;
            }
        }
    }
}
