using System;

namespace drasara.Implementation
{
    public class OSInfo
    {
        /// <summary>
        /// True for a 32-bit process on 64-bit Windows.
        /// </summary>
        public static bool InternalCheckIsWow64()
        {
            return Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess;
        }

        /// <summary>
        /// True on Windows XP (NT 5.1, or 5.2 for its 64-bit edition).
        /// </summary>
        public static bool getOSInfo_xp()
        {
            OperatingSystem os = Environment.OSVersion;
            return os.Platform == PlatformID.Win32NT && os.Version.Major == 5 && os.Version.Minor >= 1;
        }
    }
}
