/*
 * Value for entry types that carry no value: it always reads as null, ignores assignments and
 * accepts only an empty value text.
 */
using System;

namespace IXRIRIO.BaseLayoutEngine.DataModel
{
    public class CLayoutTableEntryDummyValue : CLayoutTableEntryValue
    {
        public override object entryValue
        {
            get
            {
                return null;
            }
            set
            {
                // Dummy
            }
        }

        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// The type setter parses "", which passes; any other text, including null, throws.
        /// </summary>
        public override void parse(string a_strValue, CLayoutTable a_parentLayoutTable)
        {
            if (a_strValue != "")
            {
                throw new Exception("This value must be empty!");
            }
        }
    }
}
