/*
 * Declares kernel32 functions for the system probes, among them those that Memory and Processor
 * call; each BOOL result is marshalled to bool.
 */
using System.Runtime.InteropServices;

namespace PowerSuite.ApplicationBase.Win32
{
    /// <summary>
    /// The kernel32 functions that the system probes call; where there is no kernel32 each call
    /// throws.
    /// </summary>
    public static class NativeMethods
    {
        /// <summary>
        /// CharSet.Unicode binds the wide-character GetVersionExW, and SetLastError keeps a failed
        /// call's error code.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GetVersionEx(ref Win32Types.OSVERSIONINFOEX osVersionInfo);

        /// <summary>
        /// Reports the machine's architecture even to a 32-bit process running under WOW64.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern void GetNativeSystemInfo(out Win32Types.SYSTEM_INFO systemInfo);

        [DllImport("kernel32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool IsProcessorFeaturePresent(Win32Types.ProcessorFeature feature);

        /// <summary>
        /// SetLastError lets the Win32Exception that Memory throws on false carry this call's error
        /// code.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GlobalMemoryStatusEx(ref Win32Types.MEMORYSTATUSEX buffer);
    }
}
