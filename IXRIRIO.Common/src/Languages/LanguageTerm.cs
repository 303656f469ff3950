using IXRIRIO.Common.Collections;
using System;
using System.Diagnostics;
using System.Globalization;

namespace IXRIRIO.Common.Languages
{
    /// <summary>
    /// One translatable text with its id and one string per culture, kept in insertion order.
    /// </summary>
    public class LanguageTerm
    {
        #region Fields

        /// <summary>
        /// The prefix of a language resource term id
        /// </summary>
        internal const char PREFIX = '$';

        /// <summary>
        /// The language strings by their culture info
        /// </summary>
        private COrderedDictionary<CultureInfo, string> m_languageStrings = new COrderedDictionary<CultureInfo, string>();

        #endregion Fields

        #region Events

        /// <summary>
        /// Event when the language string has been changed
        /// </summary>
        public EventHandler<LanguageStringChangedEventArgs> LanguageStringChanged;

        #endregion Events

        #region Constructors

        /// <summary>
        /// Creates a new instance of the <see cref="LanguageTerm"/> class
        /// </summary>
        /// <param name="a_id">The term id</param>
        /// <param name="a_limitedSource">The source</param>
        public LanguageTerm(string a_id, LimitedSource a_limitedSource)
        {
            if(String.IsNullOrEmpty(a_id))
            {
                throw new ArgumentNullException("The language term id may not be null or empty!");
            }
            // Every leading PREFIX is removed, so Id never starts with it; IdWithPrefix adds one
            // back, for example "$$Title" becomes Id "Title" and IdWithPrefix "$Title".
            Id = a_id.TrimStart(PREFIX);
            LimitedSource = a_limitedSource;
        }

        #endregion Constructors

        #region Methods

        public override string ToString()
        {
            return Id;
        }

        /// <summary>
        /// Retrieves the language string of a given <see cref="CultureInfo"/>
        /// </summary>
        /// <param name="a_cultureInfo">The culture info</param>
        /// <returns>The resulting string</returns>
        public string GetLanguageString(CultureInfo a_cultureInfo)
        {
            // Unlike GetLanguageStringOrDefault, this does not fall back to another culture when
            // the culture is missing.
            return m_languageStrings[a_cultureInfo];
        }

        /// <summary>
        /// Retrieves the language string of a given three letter iso language name
        /// </summary>
        /// <param name="a_threeLetterIsoLanguageName">The three letter iso name</param>
        /// <returns>The resulting string</returns>
        [DebuggerStepThrough]
        public string GetLanguageString(string a_threeLetterIsoLanguageName)
        {
            return GetLanguageString(CultureInfoLoader.GetCorrectIsoCultureInfo(a_threeLetterIsoLanguageName));
        }

        /// <summary>
        /// Retrieves the language string of a given <see cref="CultureInfo"/> or default <see cref="CultureInfo"/>
        /// when not available
        /// </summary>
        /// <param name="a_cultureInfo">The culture info</param>
        /// <param name="a_defaultCultureInfo">The default culture info</param>
        /// <returns>The resulting string</returns>
        public string GetLanguageStringOrDefault(CultureInfo a_cultureInfo, CultureInfo a_defaultCultureInfo = null)
        {
            if(a_cultureInfo != null &&
                m_languageStrings.ContainsKey(a_cultureInfo))
            {
                return m_languageStrings[a_cultureInfo];
            }
            else if(a_defaultCultureInfo != null &&
               m_languageStrings.ContainsKey(a_defaultCultureInfo))
            {
                return m_languageStrings[a_defaultCultureInfo];
            }
            // "$$" marks a term with no string for either culture, and it is also what Save writes
            // for an absent translation.
            return "$$";
        }

        /// <summary>
        /// Raises the <see cref="LanguageStringChanged"/> event
        /// </summary>
        public void OnLanguageStringChanged(string a_languageStringValue)
        {
            LanguageStringChanged?.Invoke(this, new LanguageStringChangedEventArgs(a_languageStringValue));
        }

        /// <summary>
        /// Sets the language string for a given <see cref="CultureInfo"/>
        /// </summary>
        /// <param name="a_cultureInfo">The culture info</param>
        /// <param name="a_languageString">The language string</param>
        public void SetLanguageString(CultureInfo a_cultureInfo, string a_languageString)
        {
            if(a_cultureInfo == null)
            {
                throw new ArgumentNullException("The CultureInfo object may not be null!");
            }

            if(m_languageStrings.ContainsKey(a_cultureInfo))
            {
                // Replacing a string turns null into an empty string, but a newly added string
                // keeps null as given.
                m_languageStrings[a_cultureInfo] = a_languageString ?? string.Empty;
            }
            else
            {
                m_languageStrings.Add(a_cultureInfo, a_languageString);
            }
            // The event is raised on every call, even when the value is unchanged.
            OnLanguageStringChanged(m_languageStrings[a_cultureInfo]);
        }

        #endregion Methods

        #region Properties

        /// <summary>
        /// Gets the supported <see cref="CultureInfo"/> s
        /// </summary>
        public System.Collections.Generic.IEnumerable<CultureInfo> SupportedLanguages
        {
            get
            {
                return m_languageStrings.Keys;
            }
        }

        /// <summary>
        /// Gets the id of the language term
        /// </summary>
        public string Id { get; }

        /// <summary>
        /// Gets the id of the language term with the <see cref="PREFIX"/>
        /// </summary>
        public string IdWithPrefix
        {
            get
            {
                return String.Format("{0}{1}", PREFIX, this.Id);
            }
        }

        /// <summary>
        /// Gets the <see cref="LimitedSource"/> of the language term
        /// </summary>
        public LimitedSource LimitedSource { get; }

        #endregion Properties
    }
}
