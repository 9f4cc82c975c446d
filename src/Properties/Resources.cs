/*
 * Gives typed access to the strings of the embedded resource table drasara.Properties.Resources.
 * Each property calls Text with no argument, so CallerMemberName supplies the property's own name
 * as the key. For example, Alert looks up the entry "Alert". Culture chooses the language for all
 * properties at once. A name that has no entry in the table yields null instead of throwing.
 */
using System.Globalization;
using System.Resources;
using System.Runtime.CompilerServices;

namespace drasara.Properties
{
    /// <summary>
    /// The texts of Resources.resx, one property each.
    /// </summary>
    internal class Resources
    {
        /// <summary>
        /// The base name must match the root name of the embedded .resources in this assembly. If
        /// it does not, every property throws MissingManifestResourceException on first use.
        /// </summary>
        private static readonly ResourceManager resourceManager = new ResourceManager("drasara.Properties.Resources", typeof(Resources).Assembly);

        /// <summary>
        /// Starts as null. With a null culture, ResourceManager uses the current UI culture and
        /// falls back to the neutral resources.
        /// </summary>
        internal static CultureInfo Culture { get; set; }

        /// <summary>
        /// Callers must not pass a name, or the key no longer follows the property. Renaming a
        /// property changes the key it looks up, so its .resx entry must be renamed with it.
        /// </summary>
        private static string Text([CallerMemberName] string name = null)
        {
            // The lookup is case-sensitive by default. No value is cached here, but
            // ResourceManager keeps loaded resource sets per culture.
            return resourceManager.GetString(name, Culture);
        }

        internal static string Alert => Text();
        internal static string Authorization => Text();
        internal static string Automatic => Text();
        internal static string ChangeYourPassword => Text();
        internal static string ClickScanNowtobegin => Text();
        internal static string Close => Text();
        internal static string ConfirmPassword => Text();
        internal static string CreateYourPassword => Text();
        internal static string CustomScan => Text();
        internal static string CustomerID => Text();
        internal static string Date => Text();
        internal static string DeletedVirusLogs => Text();
        internal static string DemoVersion => Text();
        internal static string DownloadCompleted => Text();
        internal static string Doyouwanttocontinue => Text();
        internal static string Email => Text();
        internal static string EmailSupport => Text();
        internal static string EnterPassword => Text();
        internal static string Entervalidpassword => Text();
        internal static string Error => Text();
        internal static string ErrorInvalidlicensekey => Text();
        internal static string EvaluationVersion => Text();
        internal static string ExpiredVersion => Text();
        internal static string Filenotfound => Text();
        internal static string FixallissueswithActivatedVersion => Text();
        internal static string Fixupto => Text();
        /// <summary>
        /// Suffixes such as _CS or _ScanResult are part of the key, and the underscore is included.
        /// </summary>
        internal static string FullScan_CS => Text();
        internal static string GarrozoPCSecurityfullversionisactivated => Text();
        internal static string InternetconnectionError => Text();
        internal static string Internetconnectionisnotavailable => Text();
        internal static string Manual => Text();
        internal static string Month => Text();
        internal static string NewPassword => Text();
        internal static string No => Text();
        internal static string Nonewupdateavailable => Text();
        internal static string NumberofIssues_ScanResult => Text();
        internal static string PaidVersion => Text();
        internal static string Password => Text();
        internal static string PasswordCreateSuccessfully => Text();
        internal static string Passwordandconfirmpassworddoesnotmatch => Text();
        internal static string PleaseEnter => Text();
        internal static string Pleaseenteractivationcode => Text();
        internal static string Pleaseenteravalidlicensekey => Text();
        internal static string PopupSystemStatus => Text();
        internal static string Popup_WithoutScan => Text();
        internal static string QuickScan_CS => Text();
        internal static string RegistryLogs => Text();
        internal static string Reporthasbeenexport => Text();
        internal static string Save => Text();
        internal static string ScanLogs => Text();
        internal static string SettingsLogs => Text();
        internal static string SomeerroroccuredPleasetryagain => Text();
        internal static string Successful => Text();
        internal static string Successful_CS => Text();
        internal static string TempandBrowser => Text();
        internal static string Today => Text();
        internal static string Tollfree => Text();
        internal static string USB => Text();
        internal static string VirusLogs => Text();
        internal static string Warning => Text();
        internal static string WarningYourSystemisCriticallyInfected => Text();
        internal static string Week => Text();
        internal static string Yes => Text();
        internal static string Yesterday => Text();
        internal static string Youareusingthelatestversionoftheproduct => Text();
        internal static string Youhavealreadyfixed => Text();
        internal static string YourSystemmaybeinfected => Text();
        /// <summary>
        /// Lower-case names such as filefound and good are looked up in exactly that case.
        /// </summary>
        internal static string filefound => Text();
        internal static string good => Text();
        internal static string initialstatus => Text();
        internal static string issuesarefixedFREE => Text();
        internal static string issuesarefoundonyoursystem => Text();
        internal static string issuesarestillneedtofixed => Text();
        internal static string issuesforfree => Text();
        internal static string issuesfound => Text();
        internal static string medium => Text();
        internal static string neverdone => Text();
        internal static string off => Text();
        internal static string ok => Text();
        internal static string on => Text();
        /// <summary>
        /// The four numbered names are separate keys, and each needs its own entry.
        /// </summary>
        internal static string passwordstring1 => Text();
        internal static string passwordstring2 => Text();
        internal static string passwordstring3 => Text();
        internal static string passwordstring4 => Text();
        internal static string poor => Text();
        internal static string status_afterfix => Text();
        internal static string status_afterscan => Text();
        internal static string uptodate => Text();
        internal static string virusdetail1 => Text();
    }
}
