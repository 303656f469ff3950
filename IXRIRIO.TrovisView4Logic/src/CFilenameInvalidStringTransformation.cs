/*
 * Makes a string usable as a file name. Each character the platform forbids in file names becomes
 * '_', and the result is cut to at most 128 characters.
 */
using System.IO;

namespace IXRIRIO.TrovisView4Logic
{
    public class CFilenameInvalidStringTransformation : IInvalidStringTransformation
    {
        public string getValidString(string a_strPossibleInvalidString)
        {
            foreach (char c in Path.GetInvalidFileNameChars())
            {
                a_strPossibleInvalidString = a_strPossibleInvalidString.Replace(c, '_');
            }
            if (a_strPossibleInvalidString.Length>128)
            {
                a_strPossibleInvalidString = a_strPossibleInvalidString.Substring(0, 128);
            }
            return a_strPossibleInvalidString;
        }
    }
}
