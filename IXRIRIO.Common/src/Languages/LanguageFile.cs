using IXRIRIO.TurboDataSet;
using IXRIRIO.Common.TypeExtensions;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace IXRIRIO.Common.Languages
{
    /// <summary>
    /// Class providing a language resource file
    /// </summary>
    public abstract class LanguageFile : TurboDataSetFileBase, ILanguageFile
    {
        #region Fields

        /// <summary>
        /// The id column name in the language tables {@value}
        /// </summary>
        protected const string ID_COLUMN_NAME = "ID";

        /// <summary>
        /// The source column name in the language tables {@value}
        /// </summary>
        protected const string SOURCE_COLUMN_NAME = "Source";

        /// <summary>
        /// The language terms which are defined in this file
        /// </summary>
        protected IDictionary<string, LanguageTerm> m_languageTermsById =
            new Dictionary<string, LanguageTerm>();

        #endregion Fields

        #region Methods

        /// <summary>
        /// Retrieves a <see cref="LanguageTerm"/> in this file
        /// </summary>
        /// <param name="a_languageTermId">The id of the language term</param>
        /// <returns>The language term or null if not available</returns>
        public LanguageTerm GetLanguageTerm(string a_languageTermId)
        {
            // Ids are stored without the leading PREFIX, so "$Title" and "Title" find the same
            // term; every leading PREFIX is removed, not only the first. A null id throws here.
            a_languageTermId = a_languageTermId.TrimStart(LanguageTerm.PREFIX);
            if (m_languageTermsById.ContainsKey(a_languageTermId))
            {
                return m_languageTermsById[a_languageTermId];
            }
            return null;
        }

        /// <summary>
        /// Retrieves the supported <see cref="System.Globalization.CultureInfo"/> s in this file
        /// </summary>
        /// <returns></returns>
        public IEnumerable<System.Globalization.CultureInfo> GetSupportedLanguages()
        {
            // A language counts as supported if any term has a string for it; Distinct keeps each
            // culture once even when many terms carry it.
            return LanguageTerms.SelectMany(a_languageTerm => a_languageTerm.SupportedLanguages).Distinct();
        }

        /// <summary>
        /// Merges all non-existing language terms of a given <see cref="LanguageFile"/>
        /// into this file
        /// </summary>
        /// <param name="a_languageFile">The language file to merge</param>
        public void Merge(ILanguageFile a_languageFile)
        {
            // Only files of the same concrete type may be merged; a single-language file cannot be
            // merged into a multiple-languages file, or the other way round.
            if (GetType() != a_languageFile.GetType())
            {
                throw new ArgumentException();
            }

            foreach (LanguageTerm languageTerm in a_languageFile.LanguageTerms)
            {
                // Terms already present by Id keep their own strings; only missing Ids are copied,
                // and the copied term instance is shared with the other file.
                if (!LanguageTerms.
                    Any(item => item.Id == languageTerm.Id))
                {
                    SetLanguageTerm(languageTerm);
                }
            }
        }

        /// <summary>
        /// Sets a <see cref="LanguageTerm"/> in this file
        /// </summary>
        /// <param name="a_languageTerm">The language term</param>
        public void SetLanguageTerm(LanguageTerm a_languageTerm)
        {
            // Setting replaces any term with the same Id instead of throwing, unlike the Add calls
            // used while loading.
            m_languageTermsById[a_languageTerm.Id] = a_languageTerm;
        }

        #endregion Methods

        #region Properties

        /// <summary>
        /// Gets the <see cref="LanguageTerm"/>s
        /// </summary>
        public IEnumerable<LanguageTerm> LanguageTerms
        {
            get
            {
                // This is a live view of the dictionary values, so it must not be enumerated while
                // SetLanguageTerm or Merge is adding terms.
                return m_languageTermsById.Values;
            }
        }

        #endregion Properties
    }
}
