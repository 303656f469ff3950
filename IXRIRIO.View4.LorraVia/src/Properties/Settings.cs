using System.Configuration;

namespace IXRIRIO.View4.LorraVia.Properties
{
    /// <summary>
    /// The user settings of the add-on: the states of its toggle buttons.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool IsHideDataRecordItemsThatWillNotBeExportedToggleButtonChecked
        {
            get => (bool)this[nameof(IsHideDataRecordItemsThatWillNotBeExportedToggleButtonChecked)];
            set => this[nameof(IsHideDataRecordItemsThatWillNotBeExportedToggleButtonChecked)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool ShouldOnlyCompleteDataRecordsBeShown
        {
            get => (bool)this[nameof(ShouldOnlyCompleteDataRecordsBeShown)];
            set => this[nameof(ShouldOnlyCompleteDataRecordsBeShown)] = value;
        }
    }
}
