/*
 * Members shared by CWidget and CWidgetItem; CWidgetItem forwards the spans, guid and title to its
 * Content, and CWidgetsGrid reads the spans to find free cells.
 */
namespace IXRIRIO.Common.Controls.WidgetsGrid
{
    using System;
    using IXRIRIO.BaseResourceManager;

    public interface IWidget
    {
        int columnSpan
        {
            get;
            set;
        }

        Guid guid
        {
            get;
        }

        CBaseLanguageResourceManager languageResourceManager
        {
            get;
            set;
        }

        string title
        {
            get;
        }

        int rowSpan
        {
            get;
            set;
        }
    }
}
