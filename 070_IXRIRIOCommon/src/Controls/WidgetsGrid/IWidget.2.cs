using IXRIRIO.BaseResourceManager;
using System;

namespace IXRIRIO.Common.Controls.WidgetsGrid
{
    public interface IWidget
    {
        int columnSpan { get; set; }
        /// <summary>
        /// Get-only: the identity cannot be changed through this interface.
        /// </summary>
        Guid guid { get; }
        CBaseLanguageResourceManager languageResourceManager { get; set; }
        int rowSpan { get; set; }
        string title { get; }
    }
}
