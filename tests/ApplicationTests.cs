/*
 * Runs the program's application in-process through a subclass that subscribes to the
 * splash-progress and project-open topics once the shell exists, and that decides what happens
 * once the shell is first shown. The first test lets the shell close at once, then checks the
 * registered services, the preferred-language value written at start, the one splash message and
 * the console line. The second test waits until the shell is shown, then starts a thread that acts
 * as a later launch with the same moniker. That thread sends a missing path and then an existing
 * one, and only the existing path may reach the project-open topic. Dispose removes the keys the
 * start wrote, so each test begins without them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using JaldeMex.Cet.LookAndFeel;
using Microsoft.Practices.CompositeUI;
using Microsoft.Win32;
using PowerSuite.ApplicationBase.Common.Layouts;
using PowerSuite.ApplicationBase.Interface.Services;
using PowerSuite.Infrastructure.Interface;
using PowerSuite.Infrastructure.Interface.Services;
using PowerSuite.Infrastructure.Libraries.Helpers;
using PowerSuiteLight.Launcher;
using Xunit;

// The tests share the registry, the settings and the UI thread's events.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PowerSuiteLight.Tests
{
    public class ApplicationTests : IDisposable
    {
        /// <summary>
        /// The program's application, with the topics that the tests watch; once the shell is
        /// shown, WhenShown runs and must close it.
        /// </summary>
        private class ObservedApplication : PowerSuiteLightApplication
        {
            /// <summary>
            /// Every args object raised on the splash-progress topic, in order; the first test
            /// expects exactly one.
            /// </summary>
            public readonly List<EventArgs> Progress = new List<EventArgs>();
            /// <summary>
            /// The Data string of each project-open event, in the order the topic raised them.
            /// </summary>
            public readonly List<string> OpenedProjects = new List<string>();
            /// <summary>
            /// By default the shell closes as soon as it is shown, so Run returns right after
            /// start-up; the second test replaces this before calling Run.
            /// </summary>
            public Action<PowerSuiteShell> WhenShown = shell => shell.Close();

            protected override void AfterShellCreated()
            {
                base.AfterShellCreated();
                // Subscribed only after the base has run, so only events raised from here on are
                // collected; the module-load message the first test expects comes after this
                // point.
                RootWorkItem.EventTopics["topic://SplashScreenProgress"].AddSubscription((sender, e) => Progress.Add(e));
                RootWorkItem.EventTopics["Project.ProjectOpenWithCurrentInstance"].AddSubscription(
                    (sender, e) => OpenedProjects.Add(((EventArgs<string>)e).Data));
                // WhenShown is read when Shown fires, not when this handler is added, so an
                // assignment made before Run still takes effect.
                Shell.Shown += delegate { WhenShown(Shell); };
            }
        }

        /// <summary>
        /// xUnit builds a new instance for each test and disposes it afterwards; false keeps a
        /// missing key from throwing.
        /// </summary>
        public void Dispose()
        {
            // What FixRegistry wrote for the program.
            Registry.Users.DeleteSubKeyTree(@".Default\Software\JaldeMex\PowerSuite Light", false);
            Registry.LocalMachine.DeleteSubKeyTree(@"Software\JaldeMex\PowerSuite Light", false);
        }

        [Fact]
        public void StartAddsTheServicesRepairsTheRegistryAndLoadsTheCatalogsModule()
        {
            ObservedApplication application = new ObservedApplication();
            TextWriter console = Console.Out;
            // Console output is captured so the module-load line can be checked; the finally block
            // restores the real writer even if Run throws.
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                // Blocks until the shell closes, which the default WhenShown does as soon as it is
                // shown.
                application.Run();
            }
            finally
            {
                Console.SetOut(console);
            }

            ServiceCollection services = application.RootWorkItem.Services;
            // The identity service must be this exact type, not just any IToolIdentity.
            Assert.IsType<BrandLabelService>(services.Get<IToolIdentity>());
            Assert.NotNull(services.Get<IMessageBoxService>());
            Assert.NotNull(services.Get<IShellUIService>());
            Assert.NotNull(services.Get<IApplicationSettingsService>());
            Assert.Contains(application.Shell, application.RootWorkItem.Items);
            // The key path is the program name followed by version 1.0.0.0.
            using (RegistryKey preferred = Registry.Users.OpenSubKey(@".Default\Software\JaldeMex\PowerSuite Light\1.0.0.0\Language\Preferred"))
            {
                Assert.Equal("en-US", preferred.GetValue("Value"));
            }
            // Exactly one progress event is expected; the double space in the message is compared
            // as written.
            SplashProgressEventArgs progress = Assert.IsType<SplashProgressEventArgs>(Assert.Single(application.Progress));
            Assert.Equal("Loading module  PowerSuite.ApplicationBase", progress.Message);
            Assert.Contains("All modules are loaded.", output.ToString());
        }

        [Fact]
        public void ALaterLaunchBringsTheWindowForwardAndOpensOnlyAnExistingFile()
        {
            // A fresh moniker keeps this test from meeting another running instance or one left by
            // an earlier run.
            string moniker = "PowerSuiteLightTest" + Guid.NewGuid().ToString("N");
            // GetTempFileName creates an empty file, so this path exists, while the path with
            // ".missing" appended does not.
            string project = Path.GetTempFileName();
            // Both flags are set on the launch thread, and that thread closes the shell only after
            // setting them, so they are final when Run returns.
            bool focused = false, later = true;
            ObservedApplication application = new ObservedApplication();
            application.WhenShown = shell => new Thread(delegate()
            {
                // A later launch, as ShellLauncher makes it; each no-op Invoke waits until the
                // window has handled what was sent before.
                using (SingleInstanceManager second = new SingleInstanceManager(moniker))
                {
                    // The first manager holds the moniker for the whole run, so this one must
                    // report that it is not first.
                    later = !second.IsFirstInstance;
                    focused = second.FocusFirstInstance();
                    second.SendInstanceMessage(project + ".missing");
                    // The empty Invoke returns only after the UI thread has handled the missing
                    // path, so the two messages are handled in order.
                    shell.Invoke(new MethodInvoker(delegate { }));
                    second.SendInstanceMessage(project);
                    shell.Invoke(new MethodInvoker(delegate { }));
                }
                // Queued after the second manager is disposed; closing the shell ends Run.
                shell.BeginInvoke(new MethodInvoker(shell.Close));
            }).Start();
            using (SingleInstanceManager first = new SingleInstanceManager(moniker))
            {
                // Created before Run and disposed after it, so the moniker is held for the whole
                // run; the application answers later launches through it.
                application.SingleInstanceManager = first;
                application.Run();
            }
            File.Delete(project);

            Assert.True(later);
            Assert.True(focused);
            // The existing path arrives exactly once, and the missing one never reaches the topic.
            Assert.Equal(new[] { project }, application.OpenedProjects);
        }
    }
}
