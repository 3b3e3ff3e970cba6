using System;
using Microsoft.Win32;

namespace PowerSuite.ApplicationBase.Win32
{
    /// <summary>
    /// Facts about the processor, as Windows gives them.
    /// </summary>
    public static class Processor
    {
        /// <summary>
        /// Where Windows keeps the first processor's name and speed.
        /// </summary>
        private const string CentralProcessorKey = @"HKEY_LOCAL_MACHINE\HARDWARE\DESCRIPTION\System\CentralProcessor\0";

        /// <summary>
        /// The architecture of the machine, whatever the process runs as.
        /// </summary>
        public static Win32Types.ProcessorArchitecture NativeArchitecture
        {
            get
            {
                Win32Types.SYSTEM_INFO systemInfo;
                NativeMethods.GetNativeSystemInfo(out systemInfo);
                return (Win32Types.ProcessorArchitecture)systemInfo.wProcessorArchitecture;
            }
        }

        /// <summary>
        /// The architecture that this process runs as.
        /// </summary>
        public static Win32Types.ProcessorArchitecture Architecture
        {
            get { return IntPtr.Size == 8 ? Win32Types.ProcessorArchitecture.X64 : Win32Types.ProcessorArchitecture.X86; }
        }

        /// <summary>
        /// The processor's name.
        /// </summary>
        public static string CpuName
        {
            get { return ((string)ReadCentralProcessorValue("ProcessorNameString")).Trim(); }
        }

        /// <summary>
        /// The number of logical processors.
        /// </summary>
        public static int LogicalCpuCount
        {
            get { return Environment.ProcessorCount; }
        }

        /// <summary>
        /// The processor's rated speed in MHz.
        /// </summary>
        public static int ApproximateSpeedMhz
        {
            get { return (int)ReadCentralProcessorValue("~MHz"); }
        }

        /// <summary>
        /// Whether the processor has the feature.
        /// </summary>
        public static bool IsFeaturePresent(Win32Types.ProcessorFeature feature)
        {
            return NativeMethods.IsProcessorFeaturePresent(feature);
        }

        private static object ReadCentralProcessorValue(string name)
        {
            object value = Registry.GetValue(CentralProcessorKey, name, null);
            if (value == null)
                throw new PlatformNotSupportedException(CentralProcessorKey + " holds no " + name + ".");
            return value;
        }
    }
}
