/*
 * Specializes the base layout table for the info window data model: it hands its table, the
 * strings "Type" and "Value" and the model to the base, then narrows the offered entry types and
 * reports CInfoWindowLayoutEntry as its entry type.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.BaseLayoutEngine.DataModel;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.InfoWindowAddOn
{
    public class CInfoWindowWindowTable : CLayoutTable
    {

        public CInfoWindowWindowTable
            (
                CTurboDataTable a_table,
                CInfoWindowDataModel a_dataModel
            ) : base(a_table, "Type", "Value", a_dataModel)
        {
        }

        /// <summary>
        /// Returns the same static array on every call; because an array has a fixed size, Add or
        /// Remove through this IList throws NotSupportedException.
        /// </summary>
        public override IList<CLayoutEntryType> getPossibleLayoutEntryTypes()
        {
            return ALLOWED_PAGE_ENTRY_TYPES;
        }

        /// <summary>
        /// Generic layout entry types plus two add-on specific ones, LinkButton and LinkContainer.
        /// </summary>
        private static readonly CLayoutEntryType[] ALLOWED_PAGE_ENTRY_TYPES = {
            CLayoutEntryType.Text,
            CLayoutEntryType.MarkdownText,
            CLayoutEntryType.Image,
            CLayoutEntryType.Border,
            CLayoutEntryType.ScrollViewer,
            CLayoutEntryType.StackPanel,
            CLayoutEntryType.DockPanel,
            CLayoutEntryType.WrapPanel,
            CLayoutEntryType.OverlapPanel,
            CLayoutEntryType.TablePanel,
            CLayoutEntryType.Rectangle,
            CLayoutEntryType.Ellipse,
            CLayoutEntryType.Needle,
            CLayoutEntryType.Line,
            CLayoutEntryType.Viewbox,
            CInfoWindowLayoutEntryType.LinkButton,
            CInfoWindowLayoutEntryType.LinkContainer
        };

        /// <summary>
        /// Yields a Type object describing the entry class, not an instance of it.
        /// </summary>
        protected override Type entryType
        {
            get
            {
                return (typeof(CInfoWindowLayoutEntry));
            }
        }

    }

}
