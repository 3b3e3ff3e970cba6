namespace PowerSuite.ApplicationBase.Win32
{
    /// <summary>
    /// Facts about the memory, as Windows gives them.
    /// </summary>
    public static class Memory
    {
        /// <summary>
        /// The physical memory installed, in bytes.
        /// </summary>
        public static ulong TotalPhysicalBytes
        {
            get
            {
                Win32Types.MEMORYSTATUSEX status = new Win32Types.MEMORYSTATUSEX();
                // GlobalMemoryStatusEx reads the size field to know the structure it was given.
                status.dwLength = (uint)System.Runtime.InteropServices.Marshal.SizeOf(typeof(Win32Types.MEMORYSTATUSEX));
                if (!NativeMethods.GlobalMemoryStatusEx(ref status))
                    throw new System.ComponentModel.Win32Exception();
                return status.ullTotalPhys;
            }
        }
    }
}
