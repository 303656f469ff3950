/*
 * Wraps one raw link string, accepted only as "&", an optional "T", then a decimal or "0x" hex
 * integer. From that text it derives whether the link addresses a tree node and what its numeric
 * ID is. Changes are announced through PropertyChanged for the raw text and for both derived
 * values.
 */
using System;
using System.ComponentModel;

using System.Globalization;

namespace IXRIRIO.CommonAddOn.LinksTable
{
    public class CTroDBLink:INotifyPropertyChanged
    {
        private string m_strLink;
        /// <summary>
        /// A raw link as e.g associated in the _LINKS table for instance "&10"
        /// </summary>
        public string rawLink 
        { 
            get { return m_strLink; } 
            set { if (m_strLink != value) 
                { 
                    // Validation runs before assignment, so an invalid value throws and the
                    // previous link is kept.
                    checkIsValid(value); 
                    m_strLink = value;
                    onPropertyChanged("rawLink"); 
                    // isTreeLink and linkID are computed from rawLink, so their notifications go
                    // out with it.
                    onPropertyChanged("isTreeLink");
                    onPropertyChanged("linkID");
                } 
            } 
        }
        /// <summary>
        /// Checks if a value is a valid link
        /// </summary>
        /// <param name="a_strValue"></param>
        private void checkIsValid(string a_strValue)
        {
            if (!a_strValue.StartsWith("&")) { throw new Exception("Link must start with a &"); }
            a_strValue = a_strValue.Substring(1);
            if (a_strValue.StartsWith("T"))
            {
                a_strValue = a_strValue.Substring(1);
            }
            if (a_strValue.StartsWith("0x"))
            {
                int nReadID;
                // Only the digits after "0x" are parsed as hexadecimal; for example "&T0x1A"
                // checks "1A".
                if (!int.TryParse(a_strValue.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out nReadID))
                {
                    throw new Exception("Link is not a valid ID-Number.");
                }
            }
            else
            {
                int nReadID;
                // The decimal form is parsed with the current culture's integer rules.
                if (!int.TryParse(a_strValue, out nReadID))
                {
                    throw new Exception("Link is not a valid ID-Number.");
                }
            }
        }

        public bool isTreeLink
        {
            get { return m_strLink.StartsWith("&T"); }
        }

        /// <summary>
        /// Re-parses the stored text on each read; for example "&amp;T0x1A" gives 26 and "&amp;10"
        /// gives 10.
        /// </summary>
        public int linkID
        {
            get
            {
                if (isTreeLink)
                {
                    if (m_strLink.StartsWith("&T0x")) { return Convert.ToInt32(m_strLink.Substring(4), 16); }
                    else return int.Parse(m_strLink.Substring(2));
                }
                else
                {
                    if (m_strLink.StartsWith("&0x")) { return Convert.ToInt32(m_strLink.Substring(3), 16); }
                    else return int.Parse(m_strLink.Substring(1));
                }
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void onPropertyChanged(string a_strProperty)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(a_strProperty));
            }
        }

        #endregion
    }
}
