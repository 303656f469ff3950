namespace IXRIRIO.Common.Controls.WidgetsGrid
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using IXRIRIO.BaseResourceManager;

    /// <summary>
    /// CWidgetItem lives inside a <see cref="CWidgetsGrid"/> and contains every <see cref="CWidget"/>.
    /// </summary>
    /// 
    /// <page type="DeveloperGuide">CSAMSONClient_Processes_Extensions_WidgetsGrid</page>
    public class CWidgetItem : ContentControl, IWidget
    {
        /// <summary>
        /// Initializes the <see cref="CWidgetItem"/> class.
        /// </summary>
        static CWidgetItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CWidgetItem), new FrameworkPropertyMetadata(typeof(CWidgetItem)));
        }

        /// <summary>
        /// returns the column span from the hosted widget item.
        /// </summary>
        public int columnSpan
        {
            get
            {
                // Content must implement IWidget; otherwise the cast throws.
                return ((IWidget)Content).columnSpan;
            }
            set
            {
                ((IWidget)Content).columnSpan = value;
            }
        }

        /// <summary>
        /// Gets the unique ID from this <see cref="CWidgetItem"/> instance.
        /// </summary>
        /// <remarks>
        /// Type: <see cref="Guid"/>
        /// </remarks>
        public Guid guid
        {
            get { return ((IWidget)Content).guid; }
        }

        /// <summary>
        /// Not supported by <see cref="CWidgetItem"/>.
        /// </summary>
        public CBaseLanguageResourceManager languageResourceManager
        {
            // Every access throws, so the language manager must be set on the hosted widget
            // itself.
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        /// <summary>
        /// <see cref="CWidgetItem"/> returns the title of the widget item's content.
        /// </summary>
        public String title
        {
            get { return ((IWidget)Content).title; }
        }

        /// <summary>
        /// returns the row span from the hosted widget item.
        /// </summary>
        public int rowSpan
        {
            get
            {
                return ((IWidget)Content).rowSpan;
            }
            set
            {
                ((IWidget)Content).rowSpan = value;
            }
        }

        /// <summary>
        /// Gets or sets the occupied cell in a <see cref="CWidgetsGrid"/>.
        /// </summary>
        /// <value>
        /// <see cref="Type"/> = <see cref="CWidgetGridCell"/>: The cell of the widget.
        /// </value>
        internal CWidgetGridCell occupiedCell
        {
            // This is set by CWidgetGridCell.setWidgetItem. Once set, the grid keeps the item in
            // this cell on later arrange passes.
            get;
            set;
        }
    }

}
