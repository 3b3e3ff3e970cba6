/*
 * Checks how BrandLabelService picks ToolDataPath from the FdtSchemaPathHint and FdtSchemaPath
 * settings: the startup folder, a custom folder that gets created, or the common application data
 * folder. Each test changes Settings.Default in memory, and Dispose reloads the stored values so
 * they do not leak into later tests.
 */
using System;
using System.IO;
using System.Windows.Forms;
using PowerSuiteLight.Launcher;
using PowerSuiteLight.Launcher.Properties;
using Xunit;

namespace PowerSuiteLight.Tests
{
    public class BrandLabelServiceTests : IDisposable
    {
        public void Dispose()
        {
            Settings.Default.Reload();
        }

        [Fact]
        public void TheToolDataFolderFollowsFdtSchemaPathHint()
        {
            // The hint "ExecutablePath" gives the folder the program started from.
            Settings.Default["FdtSchemaPathHint"] = "ExecutablePath";
            Assert.Equal(Application.StartupPath, new BrandLabelService().ToolDataPath);

            string custom = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Settings.Default["FdtSchemaPathHint"] = "Custom";
            Settings.Default["FdtSchemaPath"] = custom;
            // With "Custom", the path comes from FdtSchemaPath, and constructing the service
            // creates that folder; the test then deletes it while it is still empty.
            Assert.Equal(custom, new BrandLabelService().ToolDataPath);
            Assert.True(Directory.Exists(custom));
            Directory.Delete(custom);

            // The names are compared case-sensitively: any other value means CommonAppDataPath.
            Settings.Default["FdtSchemaPathHint"] = "custom";
            Assert.Equal(Application.CommonAppDataPath, new BrandLabelService().ToolDataPath);
        }

        [Fact]
        public void ACustomHintWithoutAPathFails()
        {
            Settings.Default["FdtSchemaPathHint"] = "Custom";
            // The constructor itself throws, so the path is resolved when the service is created.
            Assert.Throws<ArgumentException>(() => new BrandLabelService());
        }
    }
}
