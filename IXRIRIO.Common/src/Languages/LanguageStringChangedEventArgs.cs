/*
 * Carries the new text of a language string to handlers of a term's change event; the value is
 * fixed when the instance is built.
 */
using System;

namespace IXRIRIO.Common.Languages
{
    public class LanguageStringChangedEventArgs : EventArgs
    {
        #region Properties

        /// <summary>
        /// The changed language string
        /// </summary>
        public string ChangedString { get; }

        #endregion Properties

        #region Constructors

        public LanguageStringChangedEventArgs(string a_languageString)
        {
            ChangedString = a_languageString;
        }

        #endregion Constructors
    }
}
