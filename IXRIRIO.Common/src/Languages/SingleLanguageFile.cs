/*
 * Reads and writes a table of language terms for a single language, where the language comes from
 * the file name rather than from the table. Load takes the three letters after the last underscore
 * of the file name, picks the matching culture and builds one term per row with its text in that
 * culture. Save writes each term's id, text and source back, using the first culture found among
 * the terms.
 */
using IXRIRIO.TurboDataSet;
using IXRIRIO.Common.TypeExtensions;
using System;
using System.Globalization;
using System.IO;
using System.Linq;

namespace IXRIRIO.Common.Languages
{
    /// <summary>
    /// Class providing a single language file
    /// </summary>
    public class SingleLanguageFile : LanguageFile
    {
        #region Fields

        private const string DEVELOPER_ISO_LANGUAGE_STRING = "eee";

        private const string LANGUAGE_TABLE_NAME = "_LANGUAGE";

        /// <summary>
        /// The name column name for the language table {@value}
        /// </summary>
        private const string NAME_COLUMN_NAME = "Name";

        #endregion Fields

        #region Methods

        protected override void Load(CTurboDataSet a_turboDataSet)
        {
            string languageFileName = System.IO.Path.GetFileNameWithoutExtension(FileName);

            // Example: "Texts_deu" gives "deu", which passes the check; with no underscore the
            // index is -1 and the whole name is taken, so "Texts" fails.
            int fileNameIndex = languageFileName.LastIndexOf('_');
            string fileNameIsoLanguage = languageFileName.Substring(fileNameIndex + 1);
            if (fileNameIsoLanguage.Length != 3)
            {
                throw new FileLoadException("The single language file three letter iso code is not valid!");
            }

            // The terms are cleared only after the name check, so a rejected file leaves the
            // earlier terms in place.
            m_languageTermsById.Clear();

            // The code "eee" gets a CultureInfo made from it directly instead of going through
            // CultureInfoLoader.
            CultureInfo languageCulture = fileNameIsoLanguage == DEVELOPER_ISO_LANGUAGE_STRING ?
                    new CultureInfo(DEVELOPER_ISO_LANGUAGE_STRING) :
                    CultureInfoLoader.GetCorrectIsoCultureInfo(fileNameIsoLanguage);

            CTurboDataTable languageTable = a_turboDataSet.getTable(LANGUAGE_TABLE_NAME);

            int idColumnNameIndex = languageTable.indexOfColumn(ID_COLUMN_NAME);
            int nameColumnNameIndex = languageTable.indexOfColumn(NAME_COLUMN_NAME);
            // Source is optional; without it each term stays Old_Limited.
            int sourceColumnNameIndex = languageTable.containsColumn(SOURCE_COLUMN_NAME) ?
                languageTable.indexOfColumn(SOURCE_COLUMN_NAME) : -1;

            languageTable.foreachRowDo((string[] a_row) => 
            {
                string termId = a_row[idColumnNameIndex];
                string termString = a_row[nameColumnNameIndex];

                LimitedSource limitedSource = LimitedSource.Old_Limited;
                if (sourceColumnNameIndex >= 0)
                {
                    string sourceVal = a_row[sourceColumnNameIndex];
                    if(!String.IsNullOrEmpty(sourceVal))
                    {
                        // A source value that names no LimitedSource member makes Enum.Parse throw
                        // and stops the load.
                        limitedSource = (LimitedSource)Enum.Parse(
                            typeof(LimitedSource), sourceVal);
                    }
                }
                LanguageTerm languageTerm = new LanguageTerm(
                    termId,
                    limitedSource);
                languageTerm.SetLanguageString(languageCulture,
                    termString);
                // A repeated id throws from Add.
                m_languageTermsById.Add(termId, languageTerm);
            });
        }

        protected override void Save(CTurboDataSet a_newTurboDataSet)
        {
            lock(this)
            {
                CTurboDataTable languageResourceTable = new CTurboDataTable(LANGUAGE_TABLE_NAME);
                languageResourceTable.addColumn(ID_COLUMN_NAME);
                languageResourceTable.addColumn(NAME_COLUMN_NAME);
                languageResourceTable.addColumn(SOURCE_COLUMN_NAME);

                // This is the first culture met across the terms, or null when there are no terms,
                // in which case no rows are written; a term without text in it is saved as "$$".
                CultureInfo supportedLanguage = GetSupportedLanguages().FirstOrDefault();
                foreach(LanguageTerm languageTerm in LanguageTerms)
                {
                    // The cells follow the column order added above: id, text, then source.
                    languageResourceTable.addRow(new string[]
                    {
                    languageTerm.Id,
                    languageTerm.GetLanguageStringOrDefault(supportedLanguage),
                    languageTerm.LimitedSource.ToString()
                    });
                }               

                a_newTurboDataSet.addTable(languageResourceTable);
            }
        }

        #endregion Methods
    }
}
