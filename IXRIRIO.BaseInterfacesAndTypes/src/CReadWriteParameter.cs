/*
 * Describes one device parameter by an id and a data string, plus a time stamp and an error
 * record. The error is held in a single TParameterErrorInfo struct. The obsolete errorText and
 * errorEnum properties read and write its two parts, and getErrorText turns it into display text.
 */
namespace IXRIRIO.BaseInterfacesAndTypes
{
    using System;
    using System.Diagnostics;

    [DebuggerDisplay("id={id}, data={data}, errorEnum={errorEnum}, timeStamp={timeStamp}")]
    public class CReadWriteParameter
    {
        #region CReadWriteParameter
        
        public String id { get; set; }
        public String data { get; set; }

        [Obsolete("Bitte error Eigenschaft verwenden.")]
        public String errorText
        {
            get 
            { 
                return error.errorText; 
            }
            set
            {
                // Because error is a struct returned by value, its fields cannot be set in place.
                // Each setter therefore builds a new struct and copies the other part across so
                // that it is kept.
                error = new TParameterErrorInfo()
                {
                    errorText = value,
                    errorEnum = error.errorEnum
                };
            }
        }

        [Obsolete("Bitte error Eigenschaft verwenden.")]
        public RWParameterErrorEnum errorEnum
        {
            get
            {
                return error.errorEnum;
            }
            set 
            {
                error = new TParameterErrorInfo()
                {
                    errorEnum = value,
                    errorText = errorText
                };
            }
        }

        public virtual long timeStamp { get; set; }

        #endregion
        #region METHODS

        public String getErrorText()
        {
            return error.ToString();
        }
        #endregion

        /// <summary>
        /// Starts as NO_ERROR, so a new parameter reports no error and getErrorText returns an
        /// empty string.
        /// </summary>
        public TParameterErrorInfo error { get; set; } = TParameterErrorInfo.NO_ERROR;
    }
}
