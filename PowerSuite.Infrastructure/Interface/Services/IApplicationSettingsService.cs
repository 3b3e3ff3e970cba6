using System.Configuration;

namespace PowerSuite.Infrastructure.Interface.Services
{
    /// <summary>
    /// Gathers the settings that the application's parts read.
    /// </summary>
    public interface IApplicationSettingsService
    {
        /// <summary>
        /// Adds a source of settings.
        /// </summary>
        void AddProvider(SettingsBase provider);
    }
}
