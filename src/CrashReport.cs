/*
 * Writes a plain-text crash log for an exception that reached the top of the application.
 * UnhandledException ignores a null exception. Otherwise it opens a fixed file under the common
 * application data folder and hands the writer to WriteCrashLog. WriteCrashLog first gathers
 * version, OS, processor, memory, locale and loaded-assembly details, each guarded on its own,
 * then prints them followed by the exception text. The Revision and Type properties each make
 * their own GetVersionEx call and supply the OS service pack and product type for that report.
 */
using System;
using System.Globalization;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;
using System.IO;
using PowerSuite.ApplicationBase.Win32;
using PowerSuiteLight.Launcher.Properties;

namespace PowerSuiteLight.Launcher
{
	internal static class CrashReport
	{
		/// <summary>
		/// Gets the service pack string of the current OS.
		/// </summary>
		public static string Revision
		{
			get
			{
				Win32Types.OSVERSIONINFOEX osInfo = new Win32Types.OSVERSIONINFOEX();
				// GetVersionEx reads dwOSVersionInfoSize to know which structure layout it is
				// filling, so the size has to be set before the call.
				osInfo.dwOSVersionInfoSize = (uint) Win32Types.OSVERSIONINFOEX.SizeOf;
				bool success = NativeMethods.GetVersionEx(ref osInfo);

				if (!success)
				{
					// A failed call yields a placeholder instead of throwing, so the OS line of
					// the log can still be written.
					return "Unknown";
				}
				else
				{
					// This holds the service pack text and may be empty; the OS line in
					// WriteCrashLog then leaves it out.
					return osInfo.szCSDVersion;
				}
			}
		}

		/// <summary>
		/// Gets a OSType value for the current Windows OS.
		/// </summary>
		public static Win32Types.OSType Type
		{
			get
			{
				Win32Types.OSVERSIONINFOEX osInfo = new Win32Types.OSVERSIONINFOEX();
				osInfo.dwOSVersionInfoSize = (uint) Win32Types.OSVERSIONINFOEX.SizeOf;
				bool success = NativeMethods.GetVersionEx(ref osInfo);

				if (!success)
				{
					return Win32Types.OSType.Other;
				}
				else
				{
					// The raw product type is returned only when it matches a defined OSType
					// member; any other number maps to Other, so the log prints a member name
					// rather than a bare number.
					if (Enum.IsDefined(typeof(Win32Types.OSType), (Win32Types.OSType) osInfo.wProductType))
					{
						return (Win32Types.OSType) osInfo.wProductType;
					}
					else
					{
						return Win32Types.OSType.Other;
					}
				}
			}
		}
		/// <summary>
		/// Call this if there was a critical exception.
		/// It will write information about the crash in the common application data folder, file somovecrash.log.
		/// </summary>
		public static void UnhandledException (Exception ex)
		{
			// Log the exception (if provided)
			if (ex == null)
			{
				// A null exception returns before the file is opened, so an earlier log is neither
				// created nor overwritten.
				return;
			}
			string shellAppDataDir = Application.CommonAppDataPath;
			string appDataFileName =  "somovecrash.log";
			// The writer below opens this path with append set to false, so each crash replaces
			// the previous log.
			string crashLogPath = Path.Combine(shellAppDataDir, appDataFileName);
			

			// Write the log out there
			using (StreamWriter sw = new StreamWriter(crashLogPath, false))
			{
				// With AutoFlush on, each line reaches the file as soon as it is written, so the
				// log keeps what was written even if writing stops partway.
				sw.AutoFlush = true;
				WriteCrashLog(ex, sw);
			}
		}

		private static void WriteCrashLog(Exception ex, TextWriter stream)
		{
			string header = "This text file was created because SoMove crashed.";
			stream.WriteLine(header);

			// Every field starts as "err", so any value that is never assigned still prints
			// something readable.
			string appVersion = "err";
			string timeOfCrash = "err";
			string appUptime = "err";
			string osVersion = "err";
			string osRevision = "err";
			string osType = "err";
			string processorNativeArchitecture = "err";
			string fxVersion = "err";
			string processorArchitecture = "err";
			string cpuName = "err";
			string cpuCount = "err";
			string cpuSpeed = "err";
			string cpuFeatures = "err";
			string totalPhysicalBytes = "err";
			string localeName = "err";
			string assembliesInfo = "err";

			// Each probe has its own try/catch, so a failing probe only replaces its own field
			// with the exception text. The outer catch records anything that escapes those
			// handlers.
			try
			{
				try
				{
                    appVersion = Resources.DT_ApplicationName + " " + Application.ProductVersion;
				}
				catch (Exception vex)
				{
                    appVersion = Application.ProductVersion + ", --- Exception while calling PdnInfo.GetFullAppName(): " + vex.ToString() + Environment.NewLine;
				}

				try
				{
					timeOfCrash = DateTime.Now.ToString();
				}
				catch (Exception dex)
				{
					timeOfCrash = "--- Exception while populating timeOfCrash: " + dex + Environment.NewLine;
				}

				try
				{
					// Uptime is the current time minus the process start time, printed as a
					// TimeSpan, for example 00:12:03.5000000.
					appUptime = (DateTime.Now - Process.GetCurrentProcess().StartTime).ToString();
				}
				catch (Exception auex)
				{
					appUptime = "--- Exception while populating appUptime: " + auex + Environment.NewLine;
				}

				try
				{
					osVersion = Environment.OSVersion.Version.ToString();
				}
				catch (Exception osvex)
				{
					osVersion = "--- Exception while populating osVersion: " + osvex + Environment.NewLine;
				}

				try
				{
					// Revision and Type are the properties above, so each one issues a separate
					// GetVersionEx call.
					osRevision = Revision;
				}
				catch (Exception orex)
				{
					osRevision = "--- Exception while populating osRevision: " + orex + Environment.NewLine;
				}

				try
				{
					osType = Type.ToString();
				}
				catch (Exception otex)
				{
					osType = "--- Exception while populating osType: " + otex + Environment.NewLine;
				}

				try
				{
                    processorNativeArchitecture = PowerSuite.ApplicationBase.Win32.Processor.NativeArchitecture.ToString().ToLower();
				}
				catch (Exception pnax)
				{
                    processorNativeArchitecture = "--- Exception while populating processorNativeArchitecture: " + pnax + Environment.NewLine;
				}

				try
				{
					fxVersion = Environment.Version.ToString();
				}
				catch (Exception fxvex)
				{
					fxVersion = "--- Exception while populating fxVersion: " + fxvex + Environment.NewLine;
				}

				try
				{
                    processorArchitecture = PowerSuite.ApplicationBase.Win32.Processor.Architecture.ToString().ToLower();
				}
				catch (Exception parex)
				{
                    processorArchitecture = "--- Exception while populating processorArchitecture: " + parex + Environment.NewLine;
				}

				try
				{
                    cpuName = PowerSuite.ApplicationBase.Win32.Processor.CpuName;
				}
				catch (Exception cnex)
				{
					cpuName = "--- Exception while populating cpuName: " + cnex + Environment.NewLine;
				}

				try
				{
                    // The count is suffixed with "x", so four logical processors print as "4x".
                    cpuCount = PowerSuite.ApplicationBase.Win32.Processor.LogicalCpuCount + "x";
				}
				catch (Exception ccex)
				{
					cpuCount = "--- Exception while populating cpuCount: " + ccex + Environment.NewLine;
				}

				try
				{
                    cpuSpeed = "@ ~" + PowerSuite.ApplicationBase.Win32.Processor.ApproximateSpeedMhz + "MHz";
				}
				catch (Exception csex)
				{
					cpuSpeed = "--- Exception while populating cpuSpeed: " + csex + Environment.NewLine;
				}

				try
				{
                    cpuFeatures = string.Empty;

                    // Every name of the ProcessorFeature enum is parsed back to its value and
                    // tested. Names of present features are joined into a form like "(A, B)".
                    string[] names = Enum.GetNames(typeof(PowerSuite.ApplicationBase.Win32.Win32Types.ProcessorFeature));
					bool addedFirstFeature = false;

					for (int i = 0; i < names.Length; ++i)
					{
						string name = names[i];
                        PowerSuite.ApplicationBase.Win32.Win32Types.ProcessorFeature feature =
                            (PowerSuite.ApplicationBase.Win32.Win32Types.ProcessorFeature)Enum.Parse(typeof(PowerSuite.ApplicationBase.Win32.Win32Types.ProcessorFeature), name);

                        if (PowerSuite.ApplicationBase.Win32.Processor.IsFeaturePresent(feature))
						{
							if (!addedFirstFeature)
							{
								cpuFeatures = "(";
								addedFirstFeature = true;
							}
							else
							{
								cpuFeatures += ", ";
							}

							cpuFeatures += name;
						}
					}

					// When no feature is present the string stays empty, so no closing parenthesis
					// is added and the processor line ends without a feature list.
					if (cpuFeatures.Length > 0)
					{
						cpuFeatures += ")";
					}
				}
				catch (Exception cfex)
				{
					cpuFeatures = "--- Exception while populating cpuFeatures: " + cfex + Environment.NewLine;
				}

				try
				{
                    // Bytes are divided by 1024 twice to give megabytes, so 8589934592 bytes
                    // prints as "8192 MB".
                    totalPhysicalBytes = (PowerSuite.ApplicationBase.Win32.Memory.TotalPhysicalBytes / 1024 / 1024) + " MB";
				}
				catch (Exception tpex)
				{
					totalPhysicalBytes = "--- Exception while populating totalPhysicalBytes: " + tpex + Environment.NewLine;
				}

				try
				{
					// "cc" is the formatting culture and "cuic" is the UI culture, for example
					// "cc: de-DE, cuic: en-US".
					localeName = "cc: " + System.Globalization.CultureInfo.CurrentCulture.Name + ", cuic: " + CultureInfo.CurrentUICulture.Name;
				}
				catch (Exception lex)
				{
					localeName = "--- Exception while populating localeName: " + lex.ToString() + Environment.NewLine;
				}

				try
				{
					System.Text.StringBuilder sb = new System.Text.StringBuilder();
					Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();

					foreach (Assembly assembly in assemblies)
					{
						// Each entry starts with a newline and an indent, so the list begins on
						// the line below the "Loaded assemblies:" heading.
						sb.AppendFormat("{0}    {1} @ {2}", Environment.NewLine, assembly.FullName, assembly.Location);
					}

					assembliesInfo = sb.ToString();
				}
				catch (Exception aex)
				{
					assembliesInfo = "--- Exception while populating assembliesInfo: " + aex + Environment.NewLine;
				}
			}
			catch (Exception gex)
			{
				// This message is written before the report lines. Those lines then print whatever
				// was gathered, with "err" for the rest.
				stream.WriteLine("Exception while gathering app and system info: " + gex);
			}

			stream.WriteLine("Application version: " + appVersion);
			stream.WriteLine("Time of crash: " + timeOfCrash);
			stream.WriteLine("Application uptime: " + appUptime);
			// The service pack is inserted only when it is non-empty, which avoids a double space.
			stream.WriteLine("OS Version: " + osVersion + (string.IsNullOrEmpty(osRevision) ? "" : " " + osRevision) + " " + osType + " " + processorNativeArchitecture);
			stream.WriteLine(".NET Framework version: " + fxVersion + " " + processorArchitecture);
			stream.WriteLine("Processor: " + cpuCount + " \"" + cpuName + "\" " + cpuSpeed + " " + cpuFeatures);
			stream.WriteLine("Physical memory: " + totalPhysicalBytes);
			stream.WriteLine("Locale: " + localeName);
			stream.WriteLine("------------------------------------------------------------------------------");
			stream.WriteLine("Loaded assemblies: " + assembliesInfo);
			stream.WriteLine("------------------------------------------------------------------------------");
			stream.WriteLine();
			stream.WriteLine("Exception details:");
			stream.WriteLine("------------------------------------------------------------------------------");

			if (ex == null)
			{
				stream.WriteLine("(null)");
			}
			else
			{
				stream.WriteLine(ex.ToString());
				Exception[] loaderExceptions = null;

				// A type-load failure carries one inner exception per type that failed to load.
				// Each of these is written below as its own secondary block, and a null entry
				// prints "(null)".
				if (ex is System.Reflection.ReflectionTypeLoadException)
				{
					loaderExceptions = ((System.Reflection.ReflectionTypeLoadException)ex).LoaderExceptions;
				}

				// If we got some loader exceptions, write those too.
				if (loaderExceptions != null)
				{
					for(int i = 0; i < loaderExceptions.Length; ++i)
					{
						stream.WriteLine();
						stream.WriteLine("Secondary exception details:");
						if (loaderExceptions[i] == null)
						{
							stream.WriteLine("(null)");
						}
						else
						{
							stream.WriteLine(loaderExceptions[i].ToString());
						}
					}
				}
			}

			stream.WriteLine("------------------------------------------------------------------------------");
			// The writer is flushed before returning, so the closing separator reaches the file
			// before UnhandledException disposes the writer.
			stream.Flush();
		}
	}
}
