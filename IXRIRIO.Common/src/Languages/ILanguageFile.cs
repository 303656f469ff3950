using System.Collections.Generic;

namespace IXRIRIO.Common.Languages
{
    /// <summary>
    /// A file of language terms.
    /// </summary>
    public interface ILanguageFile
    {
        IEnumerable<LanguageTerm> LanguageTerms { get; }
    }
}
