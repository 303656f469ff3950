using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace IXRIRIO.Common.TypeExtensions
{
    /// <summary>
    /// Provides extension methods for class <see cref="string">.
    /// </summary>
    public static class CStringTypeExtensions
    {
        /// <summary>
        /// Counts the matching leading characters plus one, so the result is 1-based: "abc" against
        /// "abx" gives 3. Zip stops at the shorter string, so "ab" against "abc" also gives 3.
        /// </summary>
        public static int GetIndexOfFirstDifference(this string a_sourceText, string a_compareText)
        {
            return a_sourceText
            .Zip(a_compareText, (char1, char2) => { return char1 == char2; })
            .TakeWhile(b => b)
            .Count() + 1;
        }

        /// <summary>
        /// Returns all texts in the source text that is surrounded by the token.
        /// </summary>
        /// <param name="a_sourceText">
        /// The source text.
        /// </param>
        /// <param name="a_token">
        /// The surrounding token.
        /// </param>
        /// <returns>
        /// An array of strings.
        /// </returns>
        [DebuggerStepThrough]
        public static string[] GetStringsSurroundedBy(this string a_sourceText, string a_token)
        {
            // The same token opens and closes. "a|b|c|d|" with "|" gives "b" and "d"; text between
            // a close and the next open, here "c", is skipped.
            return a_sourceText.GetStringsSurroundedBy(a_token, a_token, EndTokenDetectionModes.FirstOccurrence, false);
        }

        /// <summary>
        /// Returns all texts in the source text that are surrounded by a start and an end token.
        /// </summary>
        /// <param name="a_sourceText">
        /// The source text.
        /// </param>
        /// <param name="a_startToken">
        /// The start token.
        /// </param>
        /// <param name="a_endToken">
        /// The end token.
        /// </param>
        /// <param name="a_endTokenDetectionMode">
        /// Detection mode of end tokens.
        /// </param>
        /// <param name="a_includeStartEndTokensInResults">
        /// Indicates whether the start and end token shall be contained in the result or not.
        /// </param>
        /// <returns>
        /// An array of strings.
        /// </returns>
        public static string[] GetStringsSurroundedBy(this string a_sourceText, string a_startToken, string a_endToken, EndTokenDetectionModes a_endTokenDetectionMode = EndTokenDetectionModes.FirstOccurrence, bool a_includeStartEndTokensInResult = false)
        {
            // Empty text is rejected rather than yielding an empty array.
            if (string.IsNullOrEmpty(a_sourceText))
            {
                throw new ArgumentNullException("The source text may not be null or empty!");
            }
            if (string.IsNullOrEmpty(a_startToken))
            {
                throw new ArgumentNullException("The start token may not be null or empty!");
            }
            if (string.IsNullOrEmpty(a_endToken))
            {
                throw new ArgumentNullException("The end token may not be null or empty!");
            }
            List<string> strings = new List<string>();
            int nStartIndex = a_sourceText.IndexOf(a_startToken);
            if (nStartIndex >= 0)
            {
                nStartIndex += a_startToken.Length;
                // A found start is always at least 1 after adding the token length. The loop ends
                // when IndexOf returns -1.
                while (nStartIndex >= 1)
                {
                    // An unclosed start token ends the search, and earlier results are kept.
                    int nEndIndex = a_sourceText.IndexOf(a_endToken, nStartIndex);
                    if (nEndIndex < 0)
                    {
                        break;
                    }
                    // Each start token found before the current end pushes the end to the next end
                    // token. For example, "<t>a<t>b</t>c</t>" with "<t>" and "</t>" yields
                    // "a<t>b</t>c".
                    if (a_endTokenDetectionMode == EndTokenDetectionModes.LogicalRelationship)
                    {
                        // consider embedded tokens (e.g. <table>...<table>..</table>..</table>)
                        int nIndexOfEmbeddedStartToken = nStartIndex;
                        while (true)
                        {
                            nIndexOfEmbeddedStartToken = a_sourceText.IndexOf(a_startToken, nIndexOfEmbeddedStartToken);
                            if (nIndexOfEmbeddedStartToken < 0)
                            {
                                break;
                            }
                            nIndexOfEmbeddedStartToken += a_startToken.Length;
                            if (nIndexOfEmbeddedStartToken >= nEndIndex)
                            {
                                break;
                            }
                            nEndIndex = a_sourceText.IndexOf(a_endToken, nEndIndex + a_endToken.Length);
                        }
                        // Too few end tokens for the nesting ends the search without this result.
                        if (nEndIndex < 0)
                        {
                            break;
                        }
                    }
                    string result = a_sourceText.Substring(nStartIndex, nEndIndex - nStartIndex);
                    if (a_includeStartEndTokensInResult)
                    {
                        strings.Add(a_startToken + result + a_endToken);
                    }
                    else
                    {
                        strings.Add(result);
                    }
                    // The next search starts after the end token, so results never overlap.
                    nStartIndex = a_sourceText.IndexOf(a_startToken, nEndIndex + a_endToken.Length);
                    if (nStartIndex > -1)
                    {
                        nStartIndex += a_startToken.Length;
                    }
                }
            }
            return strings.ToArray();
        }

        /// <summary>
        /// Parses the string into an enumeration value.
        /// </summary>
        /// <typeparam name="EnumType">
        /// The enumeration type.
        /// </typeparam>
        /// <param name="a_ignoreCase"> />
        /// A flag that indicates whether the spelling of the string shall be
        /// strictly observed when parsing the value or whether case shall be ignored.
        /// </param>
        /// <returns>
        /// The enumeration value that is described by the string.
        /// </returns>
        public static EnumType ParseToEnum<EnumType>(this string a_value, bool a_ignoreCase = true)
        {
            // Throws for unknown names. Numeric strings parse even when no member has that value.
            return (EnumType)Enum.Parse(typeof(EnumType), a_value, a_ignoreCase);
        }
    }
}
