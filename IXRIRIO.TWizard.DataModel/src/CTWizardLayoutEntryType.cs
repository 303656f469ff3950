using System;
using System.Collections.Generic;
using IXRIRIO.BaseLayoutEngine.DataModel;

namespace IXRIRIO.TWizard.DataModel
{
    /// <summary>
    /// The entry kinds a wizard page or choice adds to the layout kinds: the page's own settings
    /// (ID, the next page under a condition, whether going back is allowed, automatic moving on),
    /// the settings of the online and directory pages, and the choice, wait animation and media
    /// player shown on a page.
    /// </summary>
    public class CTWizardLayoutEntryType : CLayoutEntryType
    {
        readonly public static CTWizardLayoutEntryType PageID = new CTWizardLayoutEntryType();
        readonly public static CTWizardLayoutEntryType NextPage = new CTWizardLayoutEntryType();
        readonly public static CTWizardLayoutEntryType PrevPage = new CTWizardLayoutEntryType();
        readonly public static CTWizardLayoutEntryType AutoNext = new CTWizardLayoutEntryType();
        readonly public static CTWizardLayoutEntryType Choice = new CTWizardLayoutEntryType();
        readonly public static CTWizardLayoutEntryType WaitAnimation = new CTWizardLayoutEntryType();
        readonly public static CTWizardLayoutEntryType MediaPlayer = new CTWizardLayoutEntryType();
        readonly public static CTWizardLayoutEntryType Online = new CTWizardLayoutEntryType();
        readonly public static CTWizardLayoutEntryType AutoOnlineModeChange = new CTWizardLayoutEntryType();
        readonly public static CTWizardLayoutEntryType DirTreeID = new CTWizardLayoutEntryType();
        readonly public static CTWizardLayoutEntryType AutoChangeDir = new CTWizardLayoutEntryType();

        protected CTWizardLayoutEntryType()
        {
        }

        private bool isVisual
        {
            get { return this == Choice || this == WaitAnimation || this == MediaPlayer; }
        }

        protected override bool supportsPropertiesInternal()
        {
            return isVisual;
        }

        protected override IList<CPropertyType> getSupportedPropertiesInternal()
        {
            return Text.supportedPropertyTypes;
        }

        private readonly static Dictionary<CLayoutEntryType, Type> ENTRY_VALUE_TYPE_DICT = new Dictionary<CLayoutEntryType, Type>
        {
            { PageID,               typeof(CLayoutTableEntryIntValue)},
            { NextPage,             typeof(CLayoutTableEntryPageLinkValue)},
            { PrevPage,             typeof(CLayoutTableEntryBoolValue)},
            { AutoNext,             typeof(CLayoutTableEntryNextModeValue)},
            { Choice,               typeof(CLayoutTableEntryChoiceValue)},
            { WaitAnimation,        typeof(CLayoutTableEntryIntValue)},
            { MediaPlayer,          typeof(CLayoutTableEntryLStringValue)},
            { Online,               typeof(CLayoutTableEntryBoolValue)},
            { AutoOnlineModeChange, typeof(CLayoutTableEntryBoolValue)},
            { DirTreeID,            typeof(CLayoutTableEntryFileNameValue)},
            { AutoChangeDir,        typeof(CLayoutTableEntryBoolValue)},
        };

        protected override Type getValueTypeInternal()
        {
            return ENTRY_VALUE_TYPE_DICT[this];
        }

        /// <summary>
        /// Visible entries get a visibility condition; the next page and going back are granted
        /// under a condition; the page settings take none.
        /// </summary>
        protected override ConditionType getConditionTypeInternal()
        {
            if (isVisual) { return ConditionType.Visiblity; }
            if (this == NextPage || this == PrevPage) { return ConditionType.Normal; }
            return ConditionType.None;
        }
    }
}
