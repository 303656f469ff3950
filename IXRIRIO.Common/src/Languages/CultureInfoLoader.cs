using System;
using System.Globalization;
using IXRIRIO.BaseResourceManager;

namespace IXRIRIO.Common.Languages
{
    /// <summary>
    /// Finds the neutral culture of a three letter ISO language name (e.g. "deu", "eng").
    /// </summary>
    public static class CultureInfoLoader
    {
        public static CultureInfo GetCorrectIsoCultureInfo(string a_threeLetterIsoLanguageName)
        {
            CultureInfo cultureInfo = CISOSupport.getFromISO(a_threeLetterIsoLanguageName);
            if (cultureInfo == null)
            {
                throw new ArgumentException("Unknown three letter iso language name '" + a_threeLetterIsoLanguageName + "'!");
            }
            return cultureInfo;
        }
    }
}
