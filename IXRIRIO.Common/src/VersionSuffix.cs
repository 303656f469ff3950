/*
 * Adds and removes version suffixes of the form .vMajor.Minor.Build on names and file names,
 * capping the number of version parts at those the Version defines.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace IXRIRIO.Common
{
    public static class VersionSuffix
    {
        public static string AddVersionSuffix(string a_sourceString, Version a_version, int a_numberOfVersionDigits = 3)
        {
            if (a_version != null)
            {
                a_numberOfVersionDigits = ValidateNumberOfVersionDigits(a_numberOfVersionDigits, a_version);
                return a_sourceString + ".v" + a_version.ToString(a_numberOfVersionDigits);
            }
            return a_sourceString;
        }

        public static string AddVersionSuffixToFileName(string a_fileName, Version a_version, int a_numberOfVersionDigits = 3)
        {
            var extension = Path.GetExtension(a_fileName);
            var pureFileName = Path.GetFileNameWithoutExtension(a_fileName);

            a_numberOfVersionDigits = ValidateNumberOfVersionDigits(a_numberOfVersionDigits, a_version);

            return pureFileName + ".v" + a_version.ToString(a_numberOfVersionDigits) + extension;
        }

        public static string RemoveVersionSuffix(string a_versionizedString)
        {
            Regex versionSuffixRegex = new Regex(@".v[0-9]*\.[0-9]*\.[0-9]*");
            Match match = versionSuffixRegex.Match(a_versionizedString);
            if (match.Success)
            {
                a_versionizedString = a_versionizedString.Replace(match.Value, "");
            }
            return a_versionizedString;
        }

        /// <summary>
        /// Undefined parts are -1, so Version(1,2) allows at most 2 digits and a request of 3
        /// yields 1.2, which keeps Version.ToString from throwing.
        /// </summary>
        static int ValidateNumberOfVersionDigits(int a_numberOfVersionDigits, Version a_version)
        {
            int maximumNumberOfVersionDigits = 0;
            if (a_version.Major > -1)
            {
                maximumNumberOfVersionDigits++;
                if (a_version.Minor > -1)
                {
                    maximumNumberOfVersionDigits++;
                    if (a_version.Build > -1)
                    {
                        maximumNumberOfVersionDigits++;
                        if (a_version.Revision > -1)
                        {
                            maximumNumberOfVersionDigits++;
                        }
                    }
                }
            }
            return a_numberOfVersionDigits <= maximumNumberOfVersionDigits? a_numberOfVersionDigits : maximumNumberOfVersionDigits;
        }
    }
}
