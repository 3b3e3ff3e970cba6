using System.Windows.Forms;
using Microsoft.Win32;
using System;
using PowerSuiteLight.Launcher.Properties;
using System.Globalization;
using JaldeMex.Cet.LookAndFeel;

namespace PowerSuiteLight.Launcher
{
	/// <summary>
	/// Fixes the registry.
	/// </summary>
    public static class RegistrySetup
	{
		
        #region Registry
		// These are the paths to the registry directories that we will write 
		const string REGISTRY_HIVE_USERS_PATH = @".Default\Software\JaldeMex";
		const string REGISTRY_HIVE_LOCALMACHINE_PATH = @"Software\JaldeMex";
		// Language and Culture
		const string REGISTRY_KEY_ALLLANGUAGES = @"Language\All";
		const string REGISTRY_KEY_PREFERRED = @"Language\Preferred";
		// Installation directory and language key
		const string REGISTRY_KEY_INSTALL = @"Install";
		const string REGISTRY_KEY_LICENSE = @"License";
		const string REGISTRY_KEY_EULA = @"EulaPath";
        const string REGISTRY_KEY_HELPPATH = @"HelpPath";
		// sub keys
		const string REGISTRY_KEY_LCID = "LCID";
		const string REGISTRY_KEY_VALUE = "Value";
		// The default language to use if we can't find one specified
		const int DEFAULT_LANGUAGE_LCID = 1033; // en-US
		const string DEFAULT_LANGUAGE_IETF_NAME = "en-US";
		#endregion

		/// <summary>
		/// FixRegistry
		/// </summary>
        public static void FixRegistry(IToolIdentity productIdentity)
		{
			// setup paths to registry keys
			string programName = productIdentity.ProgramName;
			string programVersion = productIdentity.ProgramVersion;
			// Language keys are created under HKEY_USERS\.Default, not the current user's hive.
			// The path looks like ".Default\Software\JaldeMex\<name>\<version>\".
			string usersHiveSubKey = REGISTRY_HIVE_USERS_PATH + "\\" + programName + "\\" + programVersion + "\\";
			// The registry keys we need to fix
			RegistryKey allLanguagesKey = CreateWritableUsersHiveKey(usersHiveSubKey + REGISTRY_KEY_ALLLANGUAGES);
			RegistryKey preferredLanguageKey = CreateWritableUsersHiveKey(usersHiveSubKey + REGISTRY_KEY_PREFERRED);
			// A language key that could not be opened or created aborts startup with an exception.
			if (allLanguagesKey == null || preferredLanguageKey == null)
			{
				throw new Exception(Resources.DT_Exception_RequiredKeysNotFound);
			}
			// The list of all languages is reset to en-US on every run.
			allLanguagesKey.SetValue("LCID1", DEFAULT_LANGUAGE_LCID);
			allLanguagesKey.SetValue(REGISTRY_KEY_VALUE, DEFAULT_LANGUAGE_IETF_NAME);
			allLanguagesKey.Close();
			// Only a string value is parsed. A missing value or a value of another type goes to
			// the else branch and is reset to en-US.
			string preferredLCIDString = preferredLanguageKey.GetValue(REGISTRY_KEY_LCID) as string;
			if (preferredLCIDString != null)
			{
				int preferredLCID;
				if (!int.TryParse(preferredLCIDString, out preferredLCID))
				{
					preferredLanguageKey.SetValue(REGISTRY_KEY_LCID, DEFAULT_LANGUAGE_LCID);
					preferredLanguageKey.SetValue(REGISTRY_KEY_VALUE, DEFAULT_LANGUAGE_IETF_NAME);
				}
				else
				{
					try
					{
						// A known LCID, e.g. 1033, refreshes Value to its tag ("en-US"). An
						// unknown LCID throws and both values are reset.
						CultureInfo culture = CultureInfo.GetCultureInfo(preferredLCID);
						preferredLanguageKey.SetValue(REGISTRY_KEY_VALUE, culture.IetfLanguageTag);
					}
					catch (Exception)
					{
						// fix it
						preferredLanguageKey.SetValue(REGISTRY_KEY_LCID, DEFAULT_LANGUAGE_LCID);
						preferredLanguageKey.SetValue(REGISTRY_KEY_VALUE, DEFAULT_LANGUAGE_IETF_NAME);
					}
				}
			}
			else
			{
				preferredLanguageKey.SetValue(REGISTRY_KEY_LCID, DEFAULT_LANGUAGE_LCID);
				preferredLanguageKey.SetValue(REGISTRY_KEY_VALUE, DEFAULT_LANGUAGE_IETF_NAME);
			}
			preferredLanguageKey.Close();
			// location of install directory key
			string localMachineHiveSubKey = REGISTRY_HIVE_LOCALMACHINE_PATH + "\\" + programName + "\\" + programVersion + "\\";
			// Unlike the language keys, a null install or license key is tolerated and simply not
			// written.
			RegistryKey installRegKey = CreateWritableLocalMachineKey(localMachineHiveSubKey + REGISTRY_KEY_INSTALL);
			RegistryKey licensesRegKey = CreateWritableLocalMachineKey(localMachineHiveSubKey + REGISTRY_KEY_LICENSE);
			if (installRegKey != null)
			{
				// The help and license paths are stored as relative paths.
				installRegKey.SetValue(REGISTRY_KEY_HELPPATH, @"Data\Help");
				installRegKey.Close();
			}
			if (licensesRegKey != null)
			{
				licensesRegKey.SetValue(REGISTRY_KEY_EULA, @"Data\Licenses\index.html");
				licensesRegKey.Close();
			}
		}

		/// <summary>
		/// Return a Writeable LocalMachine key path
		/// if the key does not exist it is created; if you don't have permissions it is null.
		/// </summary>
		/// <param name="path">path to the key</param>
		/// <returns>the handle to a registry key</returns>
		static RegistryKey CreateWritableLocalMachineKey(string path)
		{
			// create path if it does not exist        
			// ReadWriteSubTree keeps subkeys opened through this handle writable as well. An
			// existing key is opened and a missing one is created.
			try
			{
				return Registry.LocalMachine.CreateSubKey(path, RegistryKeyPermissionCheck.ReadWriteSubTree);
			}
			catch (Exception ex) when (ex is UnauthorizedAccessException || ex is System.Security.SecurityException)
			{
				return null;
			}
		}

		/// <summary>
		/// Return a Writeable Users key path
		/// </summary>
		/// <param name="path">path to the key</param>
		/// <returns>the handle to a registry key</returns>
		static RegistryKey CreateWritableUsersHiveKey(string path)
		{
			// create path if it does not exist        
			return Registry.Users.CreateSubKey(path, RegistryKeyPermissionCheck.ReadWriteSubTree);
		}
	}
}
