/*
 * Checks RegistrySetup.FixRegistry with a test identity whose name and version choose the keys
 * under the .Default user hive and the machine hive. The tests check the language, install and
 * license values, and that a preferred LCID is kept only when it is known and otherwise reset to
 * 1033 and "en-US". The last test runs the built program in a child process under Mono, with a
 * file-backed registry whose machine folder can't be written, and expects start-up to finish.
 * Dispose deletes both test keys.
 */
using System;
using System.Diagnostics;
using System.IO;
using JaldeMex.Cet.LookAndFeel;
using Microsoft.Win32;
using PowerSuiteLight.Launcher;
using Xunit;

namespace PowerSuiteLight.Tests
{
    public class RegistrySetupTests : IDisposable
    {
        private const string UsersKey = @".Default\Software\JaldeMex\RegistrySetupTest";
        private const string LocalMachineKey = @"Software\JaldeMex\RegistrySetupTest";
        private const string PreferredKey = UsersKey + @"\2.0\Language\Preferred";

        /// <summary>
        /// Its name and version form the key paths, so the tests stay off the program's own keys.
        /// </summary>
        private class Identity : IToolIdentity
        {
            public string ProgramName => "RegistrySetupTest";
            public string ProgramVersion => "2.0";
        }

        public void Dispose()
        {
            Registry.Users.DeleteSubKeyTree(UsersKey, false);
            Registry.LocalMachine.DeleteSubKeyTree(LocalMachineKey, false);
        }

        /// <summary>
        /// Opens the key read-only and returns the named value, or null if that value is absent.
        /// </summary>
        private static object Read(RegistryKey hive, string key, string name)
        {
            using (RegistryKey opened = hive.OpenSubKey(key))
            {
                return opened.GetValue(name);
            }
        }

        [Fact]
        public void FixRegistryWritesTheLanguageInstallAndLicenseKeysUnderNameAndVersion()
        {
            RegistrySetup.FixRegistry(new Identity());

            // The LCID values come back as ints, so they are stored as numbers; the All key names
            // its value LCID1.
            Assert.Equal(1033, Read(Registry.Users, UsersKey + @"\2.0\Language\All", "LCID1"));
            Assert.Equal("en-US", Read(Registry.Users, UsersKey + @"\2.0\Language\All", "Value"));
            Assert.Equal(1033, Read(Registry.Users, PreferredKey, "LCID"));
            Assert.Equal("en-US", Read(Registry.Users, PreferredKey, "Value"));
            Assert.Equal(@"Data\Help", Read(Registry.LocalMachine, LocalMachineKey + @"\2.0\Install", "HelpPath"));
            Assert.Equal(@"Data\Licenses\index.html", Read(Registry.LocalMachine, LocalMachineKey + @"\2.0\License", "EulaPath"));
        }

        /// <summary>
        /// "1031" is known, so the string is kept as written and Value becomes "de-DE"; "abc" is
        /// not a number and 99999 is not known, so both become the int 1033 with "en-US". In every
        /// case the stale Value is replaced.
        /// </summary>
        [Theory]
        [InlineData("1031", "1031", "de-DE")]
        [InlineData("abc", 1033, "en-US")]
        [InlineData("99999", 1033, "en-US")]
        public void FixRegistryKeepsAKnownPreferredLcidAndResetsAnyOther(string lcid, object expectedLcid, string expectedValue)
        {
            using (RegistryKey preferred = Registry.Users.CreateSubKey(PreferredKey))
            {
                // Written as a string, so in the case that keeps it, the test compares against the
                // string "1031" and not a number.
                preferred.SetValue("LCID", lcid);
                preferred.SetValue("Value", "stale");
            }

            RegistrySetup.FixRegistry(new Identity());

            Assert.Equal(expectedLcid, Read(Registry.Users, PreferredKey, "LCID"));
            Assert.Equal(expectedValue, Read(Registry.Users, PreferredKey, "Value"));
        }

        [Fact]
        public void TheProgramStartsWithoutRightsToTheMachineHive()
        {
            // A registry whose machine hive can be read but not written, and a root without the
            // capabilities that would pass over that.
            string store = Path.Combine(Path.GetTempPath(), "psl-registry-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(store, "Users"));
            Directory.CreateDirectory(Path.Combine(store, "LocalMachine"));
            // Mode 555 lets the LocalMachine folder be read and listed but not written;
            // MONO_REGISTRY_PATH, set below, points Mono's registry at this store.
            Process.Start("chmod", "555 \"" + Path.Combine(store, "LocalMachine") + "\"").WaitForExit();
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            // setpriv empties the bounding and inheritable capability sets, so even a root user
            // can't write past the mode bits.
            ProcessStartInfo start = new ProcessStartInfo("setpriv",
                "--bounding-set=-all --inh-caps=-all mono \"" + Path.Combine(folder, "PowerSuiteLight.exe") + "\"");
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            start.WorkingDirectory = folder;
            start.EnvironmentVariables["MONO_REGISTRY_PATH"] = store;
            // Temporary files go into the store too, so deleting the store removes them.
            start.EnvironmentVariables["TMPDIR"] = store;
            string line;
            using (Process program = Process.Start(start))
            {
                // Only the first output line is read; the window stays open, so a program still
                // running is killed.
                line = program.StandardOutput.ReadLine();
                if (!program.HasExited)
                {
                    program.Kill();
                }
                program.WaitForExit();
            }
            Directory.Delete(store, true);

            Assert.Equal("All modules are loaded.", line);
        }
    }
}
