/*
 * Parses a filter string of the form "path;searchOption|name;name" into either a single existing
 * file or a search description. The search description holds a folder, a file pattern, a
 * SearchOption and an optional list of excluded names. The static parse method is the only way to
 * build an instance. When the path names an existing file, only source is set, and the other
 * getters throw InvalidOperationException through checkPropertyAccess.
 */
using IXRIRIO.Common.Tools;
using System;
using System.IO;

namespace IXRIRIO.Common.Expressions
{
    public class CFileFilterExpression
    {
        /// <summary>
        /// indicates if this FilterExpression is expressing a single file and no search criteria
        /// </summary>
        public bool expressesSingleFile { get; private set; }

        /// <summary>
        /// Names here are trimmed at parse time; the list is null when the string has no "|" part.
        /// </summary>
        private string[] m_fileBlackList;
        /// <summary>
        /// blacklist with file names that will not be considered as matching files in search. 
        /// </summary>
        public string[] fileBlackList
        {
            get
            {
                this.checkPropertyAccess();
                return m_fileBlackList;
            }
            private set
            {
                m_fileBlackList = value;
            }
        }

        private string m_searchPattern;
        public string searchPattern
        {
            get
            {
                this.checkPropertyAccess();
                return m_searchPattern;
            }
            private set
            {
                m_searchPattern = value;
            }
        }

        private SearchOption m_searchOption;
        public SearchOption searchOption
        {
            get
            {
                this.checkPropertyAccess();
                return m_searchOption;
            }
            private set
            {
                m_searchOption = value;
            }
        }

        public string source { get; private set; }

        /// <summary>
        /// Shared guard for the search getters of a single-file expression.
        /// </summary>
        private void checkPropertyAccess()
        {
            if (this.expressesSingleFile)
            {
                throw new InvalidOperationException("This filter expression represents only a single file. Therefore access to further filter properties is forbidden!");
            }
        }

        public static CFileFilterExpression parse(string a_filterString)
        {
            // Splitting on "|" always yields at least one element, so the range check fails only
            // when there is more than one "|".
            string[] filterElements = a_filterString.Split(new string[] { "|" }, StringSplitOptions.None);
            
            if (filterElements.Length < 1 || filterElements.Length > 2)
            {
                throw new ArgumentOutOfRangeException("Invalid filter string!");                
            }

            // Empty entries are dropped, so "logs;;" keeps just "logs"; if no non-empty entry
            // remains, the [0] access below throws IndexOutOfRangeException.
            string[] filterKeyWords = filterElements[0].Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
            string tmpSourceString = filterKeyWords[0].Trim();
            // The illegal-character test runs before File.Exists, and a match returns a
            // single-file expression without search fields.
            if(!CFileTool.containsFileNameIllegalCharacters(tmpSourceString) && File.Exists(tmpSourceString))
            {
                return new CFileFilterExpression() { expressesSingleFile = true, source = tmpSourceString };
            }
            else
            {
                string directory;
                string searchPattern;
                // An existing folder is searched with "*"; anything else is split, so "logs\*.txt"
                // gives folder "logs" and pattern "*.txt".
                if (!CFileTool.containsFileNameIllegalCharacters(tmpSourceString) && Directory.Exists(tmpSourceString))
                {
                    directory = tmpSourceString;
                    searchPattern = "*";
                }
                else
                {
                    directory = Path.GetDirectoryName(tmpSourceString);
                    searchPattern = Path.GetFileName(tmpSourceString);
                }
                // Defaults to AllDirectories; a second entry is parsed case-insensitively, so
                // "topdirectoryonly" works, and an unknown name makes Enum.Parse throw.
                SearchOption searchOption = SearchOption.AllDirectories;
                if (filterKeyWords.Length > 1)
                {
                    searchOption = (SearchOption)Enum.Parse(typeof(SearchOption), filterKeyWords[1].Trim(), true);
                }
                string[] fileBlackList = null;

                if (filterElements.Length == 2)
                {
                    // Text after "|" lists excluded file names separated by ";", trimmed one by
                    // one.
                    fileBlackList = filterElements[1].Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
                    for (int i = 0; i < fileBlackList.Length; i++)
                    {
                        fileBlackList[i] = fileBlackList[i].Trim();
                    }
                }
                return new CFileFilterExpression()
                { 
                    source = directory,
                    searchPattern = searchPattern,
                    searchOption = searchOption,
                    fileBlackList = fileBlackList
                };

            }
        }
    }
}
