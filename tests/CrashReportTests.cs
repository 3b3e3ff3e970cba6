/*
 * CrashReport.UnhandledException writes somovecrash.log in the common application data folder. The
 * first test checks the header, the version line, the full exception text and one secondary
 * section for each loader exception, including a null entry. The second shows that a null
 * exception writes no file. Dispose deletes the log after each test.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using PowerSuiteLight.Launcher;
using Xunit;

namespace PowerSuiteLight.Tests
{
    public class CrashReportTests : IDisposable
    {
        private readonly string logPath = Path.Combine(Application.CommonAppDataPath, "somovecrash.log");

        public void Dispose()
        {
            File.Delete(logPath);
        }

        [Fact]
        public void TheCrashLogHoldsTheSystemFactsAndEveryLoaderException()
        {
            // No types, and two loader exceptions, the second of which is null, so the test sees
            // how each kind of entry is written.
            ReflectionTypeLoadException exception = new ReflectionTypeLoadException(new Type[0],
                new Exception[] { new FileNotFoundException("A part is missing."), null });

            CrashReport.UnhandledException(exception);

            string log = File.ReadAllText(logPath);
            Assert.StartsWith("This text file was created because", log);
            Assert.Contains("Application version: PowerSuite Light", log);
            // No field keeps the "err" that it starts with.
            Assert.DoesNotMatch(@"(?m): err\r?$", log);
            Assert.Contains("Exception details:" + Environment.NewLine + "-----", log);
            // The whole ToString text of the exception, stack and loader details included, appears
            // in the log.
            Assert.Contains(exception.ToString(), log);
            Assert.Contains("Secondary exception details:" + Environment.NewLine + "System.IO.FileNotFoundException: A part is missing.", log);
            // A null loader exception is written as "(null)" rather than being skipped.
            Assert.Contains("Secondary exception details:" + Environment.NewLine + "(null)", log);
        }

        [Fact]
        public void NoExceptionWritesNoLog()
        {
            // Deleted first, so only this call decides whether the file exists.
            File.Delete(logPath);
            CrashReport.UnhandledException(null);
            Assert.False(File.Exists(logPath));
        }
    }
}
