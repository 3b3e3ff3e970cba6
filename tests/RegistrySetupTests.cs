using System;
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

            Assert.Equal(1033, Read(Registry.Users, UsersKey + @"\2.0\Language\All", "LCID1"));
            Assert.Equal("en-US", Read(Registry.Users, UsersKey + @"\2.0\Language\All", "Value"));
            Assert.Equal(1033, Read(Registry.Users, PreferredKey, "LCID"));
            Assert.Equal("en-US", Read(Registry.Users, PreferredKey, "Value"));
            Assert.Equal(@"Data\Help", Read(Registry.LocalMachine, LocalMachineKey + @"\2.0\Install", "HelpPath"));
            Assert.Equal(@"Data\Licenses\index.html", Read(Registry.LocalMachine, LocalMachineKey + @"\2.0\License", "EulaPath"));
        }

        [Theory]
        [InlineData("1031", "1031", "de-DE")]
        [InlineData("abc", 1033, "en-US")]
        [InlineData("99999", 1033, "en-US")]
        public void FixRegistryKeepsAKnownPreferredLcidAndResetsAnyOther(string lcid, object expectedLcid, string expectedValue)
        {
            using (RegistryKey preferred = Registry.Users.CreateSubKey(PreferredKey))
            {
                preferred.SetValue("LCID", lcid);
                preferred.SetValue("Value", "stale");
            }

            RegistrySetup.FixRegistry(new Identity());

            Assert.Equal(expectedLcid, Read(Registry.Users, PreferredKey, "LCID"));
            Assert.Equal(expectedValue, Read(Registry.Users, PreferredKey, "Value"));
        }
    }
}
