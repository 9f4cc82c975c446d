namespace drasara.Implementation
{
    public class Allsettings
    {
        /// <summary>
        /// The licence state that scanning.LoadDataBase sets: "Demo Version", "expiry", or empty
        /// for a live licence.
        /// </summary>
        public static string expirystatus = "Demo Version";
    }
}
