/*
 * Checks SingleInstanceManager on one moniker: a leftover ".instance" file that names a port where
 * nothing answers does not make a new manager a later instance. A second manager on the same
 * moniker is not first. Once the first is disposed, focusing it fails and a new manager becomes
 * first again.
 */
using System;
using System.IO;
using PowerSuite.Infrastructure.Libraries.Helpers;
using Xunit;

namespace PowerSuiteLight.Tests
{
    public class SingleInstanceManagerTests
    {
        [Fact]
        public void OnlyARunningInstanceMakesALaunchASecondOne()
        {
            string moniker = "PowerSuiteLightTest" + Guid.NewGuid().ToString("N");
            // Left by an instance that was killed: nothing answers on port 1.
            File.WriteAllText(Path.Combine(Path.GetTempPath(), moniker + ".instance"), "1");

            SingleInstanceManager first = new SingleInstanceManager(moniker);
            SingleInstanceManager second = new SingleInstanceManager(moniker);
            // The first manager becomes first even though the leftover file exists.
            Assert.True(first.IsFirstInstance);
            Assert.False(second.IsFirstInstance);

            first.Dispose();
            // With the first disposed, there is no instance left to bring forward.
            Assert.False(second.FocusFirstInstance());
            using (SingleInstanceManager next = new SingleInstanceManager(moniker))
            {
                Assert.True(next.IsFirstInstance);
            }
        }
    }
}
