/*
 * Keeps one user-scoped flag, IncludeUserSections, which defaults to false, behind a single
 * synchronized instance that every caller reaches through Default.
 */
using System.Configuration;

namespace BelveVo.My
{
    /// <summary>
    /// The link window's user settings (VB My.Settings), kept between runs.
    /// </summary>
    public sealed class MySettings : ApplicationSettingsBase
    {
        private static MySettings defaultInstance = (MySettings)Synchronized(new MySettings());

        public static MySettings Default
        {
            get { return defaultInstance; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool IncludeUserSections
        {
            // The value comes from the settings store by name, so the indexer key must match the
            // property name.
            get { return (bool)this["IncludeUserSections"]; }
            set { this["IncludeUserSections"] = value; }
        }
    }
}
