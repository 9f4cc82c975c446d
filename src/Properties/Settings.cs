using System.Configuration;

namespace drasara.Properties
{
    /// <summary>
    /// The program's settings. The application-scoped values come from drasara.exe.config
    /// (App.config in the source), so they can be changed there without a new build.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// True when the program runs as a 32-bit process on 64-bit Windows; the splash sets it.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool osbit
        {
            get { return (bool)this["osbit"]; }
            set { this["osbit"] = value; }
        }

        /// <summary>
        /// Where the update check reads the latest-release record: a file (relative to the
        /// program's folder) or a URL.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("release.xml")]
        public string ReleaseRecord
        {
            get { return (string)this["ReleaseRecord"]; }
        }

        /// <summary>
        /// The address that Othersettings.WebRequestTest probes before an activation.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("https://www.vendor.example/")]
        public string WebServiceUrl
        {
            get { return (string)this["WebServiceUrl"]; }
        }
    }
}
