using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Practices.CompositeUI;
using PowerSuite.Infrastructure.Libraries;
using PowerSuite.Infrastructure.Libraries.Helpers;
using PowerSuiteLight.Launcher.Properties;
using System.IO;
using PowerSuite.Infrastructure.Interface;
using JaldeMex.Cet.LookAndFeel;
using JaldeMex.Cet.Exceptions;

namespace PowerSuiteLight.Launcher
{
    public class ShellLauncher
    {
        static ShellLauncher shellLauncher;
        PowerSuiteLightApplication powerSuiteLightApplication;

        // Break start commandline arguments down into properties
        string[] args;

        private ShellLauncher(string[] args)
        {
            this.args = args;
        }

        /// <summary>
        /// Windows Forms needs a single-threaded apartment on the UI thread.
        /// </summary>
        [STAThread]
        public static void Main(string[] arg)
        {
            // A failure while writing the crash log is swallowed so it cannot replace the original
            // exception, which is rethrown afterwards.
            try
            {
                shellLauncher = new ShellLauncher(arg);
                shellLauncher.Start();
            }
            catch (Exception ex)
            {
                try
                {
                    // unhandled
                    CrashReport.UnhandledException(ex);
                }
                catch (Exception)
                {
                    // Ignore.
                }
                // Rethrow the original exception.
                throw;
            }
        }

        /// <summary>
        /// Start launch PowerSuite
        /// </summary>
        private void Start()
        {
            // Work around an internal bug in CAB.
            Control.CheckForIllegalCrossThreadCalls = false;
            // Must run before any window is created, or it throws. UI-thread exceptions then go to
            // ThreadException instead of the AppDomain handler.
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);

            // Subscribe thread exceptions and unhandled exceptions.
            // Note: this doesn't actually catch any exceptions! It just makes sure that they are
            // saved in somovecrash.log. Actual processing of unhandled exceptions only happens in Application.Run().
            Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(ClrApplication_ThreadException);
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);

            // Initialize exception dialog.
            UnhandledExceptionDlg exDlg = new UnhandledExceptionDlg();
            // The handler is a method of the dialog itself.
            exDlg.OnShowErrorReport += new UnhandledExceptionDlg.ShowErrorReportHandler(exDlg.exDlg_OnShowErrorReport);

            // Set up the application (evil winforms cleanliness settigns)
            SetupVisualAppearance();

            // Single instance manager
            SingleInstanceManager singleInstanceManager = new SingleInstanceManager("KINOS");
            if (!singleInstanceManager.IsFirstInstance)
            {
                // Focus SoMove.
                bool success = singleInstanceManager.FocusFirstInstance();
                // Only the first argument is forwarded, and only if that file exists at this
                // launch.
                if (success)
                {
                    // Send projectpath if typed in commandline with somove.exe (double click project file)
                    if (args.Length != 0)
                        if (File.Exists(args[0]))
                            singleInstanceManager.SendInstanceMessage(args[0]);

                    // Done
                    singleInstanceManager.Dispose();
                    // Returning before Run means this process exits without showing any UI.
                    return;
                }

                // Since we didn't successfully focus the other SoMove, force it to close.
                // This way the new instance can start up successfully.

                // Get SoMove-Process with the Name
                Process[] processes = Process.GetProcesses();
                // Any process with the same executable name counts. Only the first one running
                // longer than 20 seconds is killed; a younger one found first stops this launch.
                foreach (Process process in processes)
                {
                    if (process.ProcessName.Equals(Process.GetCurrentProcess().ProcessName))
                    {
                        // not myself
                        if (!process.Id.Equals(Process.GetCurrentProcess().Id))
                        {
                            // only kill somove if its one instance runs longer than 20sec
                            TimeSpan timeSpan;
                            try
                            {
                                timeSpan = DateTime.Now.Subtract(process.StartTime);
                            }
                            catch (Exception ex) when (ex is InvalidOperationException || ex is System.ComponentModel.Win32Exception)
                            {
                                // It has exited or belongs to another user: not one to end.
                                continue;
                            }
                            // ... should take more than 20 secs
                            if (timeSpan > new TimeSpan(0, 0, 20))
                            {
                                // Wait until it has exited, so that it holds nothing that startup needs.
                                process.Kill();
                                process.WaitForExit();
                                break;
                            }
                            else
                            {
                                // do not start a 2. instance
                                return;
                            }
                        }
                    }
                }
            }
            // Start PowerSuite
            powerSuiteLightApplication = new PowerSuiteLightApplication();
            // Assign single-instance manager
            powerSuiteLightApplication.SingleInstanceManager = singleInstanceManager;
            // Blocks until the application exits.
            powerSuiteLightApplication.Run();

            // Note: to simplify development, do not rely on this method being invoked during debugging.
            // Instead of adding code after the call to Run(), look for a more suitable event to add hooks to.
            powerSuiteLightApplication = null;
        }

        /// <summary>
        /// exceptions on the Local thread
        /// </summary>
        private static void ClrApplication_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            // Because this handler is attached, the UI thread keeps running after the log is
            // written.
            CrashReport.UnhandledException(e.Exception);
        }

        /// <summary>
        /// Exceptions on other threads than ClrApplication_ThreadException can do
        /// </summary>
        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // A thrown object that is not an Exception becomes null here, and UnhandledException
            // then returns without writing a log.
            Exception ex = e.ExceptionObject as Exception;
            CrashReport.UnhandledException(ex);

            if (ex != null)
            {
                if (ex is ArgumentException)
                {
                    // This is a workaround for when the Win32Windows control host clock gives you an 
                    // error because the ScrollableControl isn't parented.  This is totally harmless,
                    // and doesn't manifest any wrongness in the UI, so just eat it. Someday it would be nice to find a better solution.
                    return;
                }
            }
        }

        /// <summary>
        /// Application flags for appearance in WinForms.
        /// </summary>
        private static void SetupVisualAppearance()
        {
            // Must run before the first control is created, otherwise it throws.
            Application.SetCompatibleTextRenderingDefault(false);
            Application.EnableVisualStyles();

            ToolStripProfessionalRenderer renderer = new ToolStripProfessionalRenderer();
            // Tool strips drawn with this renderer use the system colours.
            renderer.ColorTable.UseSystemColors = true;
            ToolStripManager.Renderer = renderer;
        }
    }
}
