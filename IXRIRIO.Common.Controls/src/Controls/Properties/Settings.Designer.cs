namespace IXRIRIO.Common.Controls.Properties
{
    /// <summary>
    /// User settings of IXRIRIO.Common.Controls: the window geometries of CWindowManager and the
    /// column widths of GridViewColumnPersistentWidthBehavior.
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string WindowsInfo
        {
            get
            {
                return ((string)(this["WindowsInfo"]));
            }
            set
            {
                this["WindowsInfo"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string GridViewColumnsWidths
        {
            get
            {
                return ((string)(this["GridViewColumnsWidths"]));
            }
            set
            {
                this["GridViewColumnsWidths"] = value;
            }
        }
    }
}
