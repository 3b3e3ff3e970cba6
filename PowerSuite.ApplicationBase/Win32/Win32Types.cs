/*
 * Declares the Windows structures that the memory and processor probes pass to native calls, and
 * the enums that name values read from their fields. Sequential layout keeps the fields in
 * declaration order, so the marshaled structure matches the native one field for field. Memory
 * fills MEMORYSTATUSEX.dwLength from Marshal.SizeOf before calling GlobalMemoryStatusEx, and
 * Processor casts SYSTEM_INFO.wProcessorArchitecture to ProcessorArchitecture.
 */
using System;
using System.Runtime.InteropServices;

namespace PowerSuite.ApplicationBase.Win32
{
    /// <summary>
    /// The Windows structures and values that the system probes read.
    /// </summary>
    public static class Win32Types
    {
        /// <summary>
        /// OSVERSIONINFOEX, filled by GetVersionEx.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct OSVERSIONINFOEX
        {
            public uint dwOSVersionInfoSize;
            public uint dwMajorVersion;
            public uint dwMinorVersion;
            public uint dwBuildNumber;
            public uint dwPlatformId;
            /// <summary>
            /// Marshaled as an inline buffer of 128 UTF-16 characters rather than a pointer, so it
            /// counts toward SizeOf and shifts the offset of every later field.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string szCSDVersion;
            public ushort wServicePackMajor;
            public ushort wServicePackMinor;
            public ushort wSuiteMask;
            /// <summary>
            /// Read it by casting to OSType.
            /// </summary>
            public byte wProductType;
            public byte wReserved;

            /// <summary>
            /// The structure's size, which GetVersionEx expects in dwOSVersionInfoSize.
            /// </summary>
            public static int SizeOf
            {
                // This is the marshaled size, buffer included, not the managed size of a struct
                // holding a string reference.
                get { return Marshal.SizeOf(typeof(OSVERSIONINFOEX)); }
            }
        }

        /// <summary>
        /// SYSTEM_INFO, filled by GetNativeSystemInfo.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct SYSTEM_INFO
        {
            /// <summary>
            /// A value that ProcessorArchitecture does not name still casts, giving an unnamed enum
            /// value.
            /// </summary>
            public ushort wProcessorArchitecture;
            public ushort wReserved;
            public uint dwPageSize;
            /// <summary>
            /// IntPtr and UIntPtr take the process's pointer width, so this structure's size
            /// differs between 32-bit and 64-bit processes.
            /// </summary>
            public IntPtr lpMinimumApplicationAddress;
            public IntPtr lpMaximumApplicationAddress;
            public UIntPtr dwActiveProcessorMask;
            public uint dwNumberOfProcessors;
            public uint dwProcessorType;
            public uint dwAllocationGranularity;
            public ushort wProcessorLevel;
            public ushort wProcessorRevision;
        }

        /// <summary>
        /// MEMORYSTATUSEX, filled by GlobalMemoryStatusEx.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct MEMORYSTATUSEX
        {
            /// <summary>
            /// Memory fills this before the call; ullTotalPhys is the only field it then reads.
            /// </summary>
            public uint dwLength;
            public uint dwMemoryLoad;
            public ulong ullTotalPhys;
            public ulong ullAvailPhys;
            public ulong ullTotalPageFile;
            public ulong ullAvailPageFile;
            public ulong ullTotalVirtual;
            public ulong ullAvailVirtual;
            public ulong ullAvailExtendedVirtual;
        }

        /// <summary>
        /// The product type of OSVERSIONINFOEX.wProductType.
        /// </summary>
        public enum OSType
        {
            /// <summary>
            /// Values must equal wProductType's numbers, since the field is read by cast.
            /// </summary>
            Other = 0,
            Workstation = 1,
            DomainController = 2,
            Server = 3
        }

        /// <summary>
        /// The processor architecture of SYSTEM_INFO.wProcessorArchitecture.
        /// </summary>
        public enum ProcessorArchitecture
        {
            /// <summary>
            /// Processor.Architecture returns only X86 or X64, chosen by IntPtr.Size (8 gives X64),
            /// while NativeArchitecture returns whatever the system reports.
            /// </summary>
            X86 = 0,
            Arm = 5,
            IA64 = 6,
            X64 = 9,
            Arm64 = 12,
            Unknown = 0xffff
        }

        /// <summary>
        /// The processor features that IsProcessorFeaturePresent tells of.
        /// </summary>
        public enum ProcessorFeature
        {
            /// <summary>
            /// Processor.IsFeaturePresent passes these values to the native call as they stand, so
            /// renumbering one changes which feature is asked about.
            /// </summary>
            MMX = 3,
            SSE = 6,
            ThreeDNow = 7,
            RDTSC = 8,
            PAE = 9,
            SSE2 = 10,
            NX = 12,
            SSE3 = 13
        }
    }
}
