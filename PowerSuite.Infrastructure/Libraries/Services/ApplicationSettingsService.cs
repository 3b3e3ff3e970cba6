using System.Collections.Generic;
using System.Configuration;
using PowerSuite.Infrastructure.Interface.Services;

namespace PowerSuite.Infrastructure.Libraries.Services
{
    /// <summary>
    /// Keeps the settings providers added to it, in the order they came.
    /// </summary>
    public class ApplicationSettingsService : IApplicationSettingsService
    {
        private readonly List<SettingsBase> providers = new List<SettingsBase>();

        /// <summary>
        /// <see cref="IApplicationSettingsService.AddProvider"/>
        /// </summary>
        public void AddProvider(SettingsBase provider)
        {
            providers.Add(provider);
        }
    }
}
