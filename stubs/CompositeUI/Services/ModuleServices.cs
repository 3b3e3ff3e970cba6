// Stand-in for the Composite UI Application Block's module services, which no package registry
// serves: only what this program calls.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Microsoft.Practices.CompositeUI.Utility;

namespace Microsoft.Practices.CompositeUI.Services
{
    /// <summary>
    /// A module that the catalog lists.
    /// </summary>
    public class ModuleInfo
    {
        /// <summary>
        /// Creates the entry for an assembly file.
        /// </summary>
        public ModuleInfo(string assemblyFile)
        {
            AssemblyFile = assemblyFile;
        }

        /// <summary>
        /// The module's assembly, relative to the program's folder.
        /// </summary>
        public string AssemblyFile { get; }
    }

    /// <summary>
    /// A module once its assembly is loaded.
    /// </summary>
    public class LoadedModuleInfo
    {
        /// <summary>
        /// Creates the entry for a loaded assembly.
        /// </summary>
        public LoadedModuleInfo(Assembly assembly)
        {
            Assembly = assembly;
        }

        /// <summary>
        /// The module's assembly.
        /// </summary>
        public Assembly Assembly { get; }
    }

    /// <summary>
    /// Lists the modules that the application loads.
    /// </summary>
    public interface IModuleEnumerator
    {
        /// <summary>
        /// The modules, in the order they load.
        /// </summary>
        ModuleInfo[] EnumerateModules();
    }

    /// <summary>
    /// Loads modules and tells when each one is loaded.
    /// </summary>
    public interface IModuleLoaderService
    {
        /// <summary>
        /// Raised after each module's assembly is loaded.
        /// </summary>
        event EventHandler<DataEventArgs<LoadedModuleInfo>> ModuleLoaded;

        /// <summary>
        /// Loads the modules in their order.
        /// </summary>
        void Load(params ModuleInfo[] modules);
    }

    /// <summary>
    /// Reads the modules from the ModuleInfo elements of a catalog file.
    /// </summary>
    public class FileCatalogModuleEnumerator : IModuleEnumerator
    {
        private readonly string catalogFilePath;

        /// <summary>
        /// Creates the enumerator on a catalog file.
        /// </summary>
        public FileCatalogModuleEnumerator(string catalogFilePath)
        {
            this.catalogFilePath = catalogFilePath;
        }

        /// <summary>
        /// <see cref="IModuleEnumerator.EnumerateModules"/>
        /// </summary>
        public ModuleInfo[] EnumerateModules()
        {
            // Elements are matched by local name, so a catalog with or without a namespace reads alike.
            return XDocument.Load(catalogFilePath).Descendants()
                .Where(element => element.Name.LocalName == "ModuleInfo")
                .Select(element => new ModuleInfo((string)element.Attribute("AssemblyFile")))
                .ToArray();
        }
    }

    /// <summary>
    /// Loads each module's assembly from the program's folder.
    /// </summary>
    public class ModuleLoaderService : IModuleLoaderService
    {
        /// <summary>
        /// <see cref="IModuleLoaderService.ModuleLoaded"/>
        /// </summary>
        public event EventHandler<DataEventArgs<LoadedModuleInfo>> ModuleLoaded;

        /// <summary>
        /// <see cref="IModuleLoaderService.Load"/>
        /// </summary>
        public void Load(params ModuleInfo[] modules)
        {
            foreach (ModuleInfo module in modules)
            {
                Assembly assembly = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, module.AssemblyFile));
                ModuleLoaded?.Invoke(this, new DataEventArgs<LoadedModuleInfo>(new LoadedModuleInfo(assembly)));
            }
        }
    }
}
