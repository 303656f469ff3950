/*
 * Reads and writes a table of language terms in which each row is one term and each column after
 * the id holds that term's text in one language. Load replaces the inherited term dictionary with
 * terms built row by row. Save writes the current terms back in the same shape, always including
 * the source column.
 */
using IXRIRIO.TurboDataSet;
using IXRIRIO.Common.TypeExtensions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace IXRIRIO.Common.Languages
{
    /// <summary>
    /// Class providing a language resource file where all
    /// langauges are in one file
    /// </summary>
    public class MultipleLanguagesFile : LanguageFile
    {
        #region Fields

        /// <summary>
        /// The strings table name {@value}
        /// </summary>
        private const string STRINGS_TABLE_NAME = "Strings";

        #endregion Fields

        #region Methods

        protected override void Load(CTurboDataSet a_turboDataSet)
        {
            // Clearing first makes a load replace earlier terms rather than add to them.
            m_languageTermsById.Clear();

            CTurboDataTable languageTable = a_turboDataSet.getTable(STRINGS_TABLE_NAME);

            // Every column but the id is taken as a language, including Source when present; the
            // switch below skips it.
            IEnumerable<string> languages = languageTable.columns.
                Where(column => column != ID_COLUMN_NAME);
            int idColumnIndex = languageTable.indexOfColumn(ID_COLUMN_NAME);
            // Source is optional; -1 marks it absent, so each term keeps the Old_Limited default.
            int sourceColumnIndex = languageTable.containsColumn(SOURCE_COLUMN_NAME) ?
                languageTable.indexOfColumn(SOURCE_COLUMN_NAME) : -1;

            languageTable.foreachRowDo(row =>
            {
                string termId = row[idColumnIndex];
                LimitedSource limitedSource = LimitedSource.Old_Limited;
                if (sourceColumnIndex >= 0)
                {
                    string sourceVal = row[sourceColumnIndex];
                    if (!String.IsNullOrEmpty(sourceVal))
                    {
                        // Enum.Parse throws on a value that names no LimitedSource member, which
                        // ends the load.
                        limitedSource = (LimitedSource)Enum.Parse(
                            typeof(LimitedSource), sourceVal);
                    }
                }
                LanguageTerm languageTerm = new LanguageTerm(
                    termId,
                    limitedSource);
                foreach (string language in languages)
                {
                    // The language names come from this table's own columns, so the lookup always
                    // finds them.
                    int languageIndex = languageTable.indexOfColumn(language);

                    CultureInfo languageCulture;
                    switch (language)
                    {
                        case SOURCE_COLUMN_NAME:
                            continue;
                        // The column named "eee" gets a CultureInfo made straight from that name
                        // instead of going through CultureInfoLoader.
                        case "eee":
                            languageCulture = new CultureInfo("eee");
                            break;
                        default:
                            languageCulture = CultureInfoLoader.GetCorrectIsoCultureInfo(language);
                            break;
                    }
                    languageTerm.SetLanguageString(languageCulture,
                        row[languageIndex]);
                }
                // Add throws on a duplicate key, so two rows with the same id abort the load.
                m_languageTermsById.Add(termId, languageTerm);
            });
        }

        protected override void Save(CTurboDataSet a_newTurboDataSet)
        {
            // The lock keeps two saves on the same instance from running at once.
            lock (this)
            {
                CTurboDataTable languageTable = new CTurboDataTable(STRINGS_TABLE_NAME);
                languageTable.addColumn(ID_COLUMN_NAME);
                languageTable.addColumn(SOURCE_COLUMN_NAME);

                // The distinct cultures across all terms become the language columns; no default
                // culture is passed below, so a term lacking one of them gets "$$".
                IEnumerable<CultureInfo> supportedLanguages =
                    LanguageTerms.SelectMany(a_languageTerm =>
                        a_languageTerm.SupportedLanguages).Distinct();
                List<string> columnNames = supportedLanguages.Select(
                    a_supportedLanguages => a_supportedLanguages.ThreeLetterISOLanguageName).ToList();
                columnNames.ForEach(columnName =>
                    languageTable.addColumn(columnName));

                int idColumnIndex = languageTable.indexOfColumn(ID_COLUMN_NAME);
                int sourceColumnIndex = languageTable.indexOfColumn(SOURCE_COLUMN_NAME);

                foreach (LanguageTerm languageTerm in LanguageTerms)
                {
                    // One cell each for id and source plus one per language, so three cultures
                    // give five cells; the indexes come from the table because the columns were
                    // added in that order.
                    string[] row = new string[columnNames.Count + 2];
                    row[idColumnIndex] = languageTerm.Id;
                    // Source is written by its enum name, which the Enum.Parse in Load reads back.
                    row[sourceColumnIndex] = languageTerm.LimitedSource.ToString();
                    foreach (CultureInfo supportedCultureInfo in supportedLanguages)
                    {
                        int languageColumnIndex = languageTable.indexOfColumn(
                            supportedCultureInfo.ThreeLetterISOLanguageName);
                        row[languageColumnIndex] = languageTerm.GetLanguageStringOrDefault(
                            supportedCultureInfo);
                    }

                    languageTable.addRow(row);
                }

                a_newTurboDataSet.addTable(languageTable);
            }
        }
        
        #endregion Methods
    }
}
