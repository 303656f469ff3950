using System;
using System.Collections.Generic;
using IXRIRIO.BaseLayoutEngine.DataModel;

namespace IXRIRIO.InfoWindowAddOn
{
    /// <summary>
    /// The layout kinds an info window adds to the base kinds: a button that opens the link named
    /// by its text, and a container whose panel opens its link when clicked. They take the
    /// properties of a text and of a stack panel.
    /// </summary>
    public class CInfoWindowLayoutEntryType : CLayoutEntryType
    {
        readonly public static CInfoWindowLayoutEntryType LinkButton = new CInfoWindowLayoutEntryType();
        readonly public static CInfoWindowLayoutEntryType LinkContainer = new CInfoWindowLayoutEntryType();

        protected CInfoWindowLayoutEntryType()
        {
        }

        protected override bool supportsPropertiesInternal()
        {
            return true;
        }

        protected override IList<CPropertyType> getSupportedPropertiesInternal()
        {
            return (this == LinkButton) ? Text.supportedPropertyTypes : StackPanel.supportedPropertyTypes;
        }

        protected override Type getValueTypeInternal()
        {
            return (this == LinkButton) ? typeof(CLayoutTableEntryLStringValue) : typeof(CLayoutTableEntryPanelValue);
        }

        protected override ConditionType getConditionTypeInternal()
        {
            return ConditionType.Visiblity;
        }
    }
}
