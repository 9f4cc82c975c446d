/*
 * Forces a full garbage collection and waits for pending finalizers, since finalized objects free
 * more memory. Then, on Windows NT only, it passes -1 for both sizes to SetProcessWorkingSetSize,
 * which asks the OS to trim the process's working set.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace drasara.Implementation
{
    public class MemoryManagement
    {
        [DllImport("kernel32.dll")]
        private static extern bool SetProcessWorkingSetSize(IntPtr process, IntPtr minimumSize, IntPtr maximumSize);

        /// <summary>
        /// Collects garbage and, on Windows, trims the working set.
        /// </summary>
        public static void FlushMemory()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                SetProcessWorkingSetSize(Process.GetCurrentProcess().Handle, (IntPtr)(-1), (IntPtr)(-1));
            }
        }
    }
}
