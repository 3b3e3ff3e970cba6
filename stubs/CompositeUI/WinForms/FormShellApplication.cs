// Stand-in for the Composite UI Application Block's Windows Forms application, which no package
// registry serves: only what this program calls.
using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.Practices.CompositeUI.Services;

namespace Microsoft.Practices.CompositeUI.WinForms
{
    /// <summary>
    /// An application whose shell is a form: it builds the root work item and the shell, loads
    /// the catalog's modules and runs the shell until it closes.
    /// </summary>
    public abstract class FormShellApplication<TWorkItem, TShell>
        where TWorkItem : WorkItem, new()
        where TShell : Form, new()
    {
        /// <summary>
        /// The catalog of modules, beside the program.
        /// </summary>
        private const string CatalogFileName = "ProfileCatalog.xml";

        /// <summary>
        /// The application's root work item; null until Run creates it.
        /// </summary>
        public TWorkItem RootWorkItem { get; private set; }

        /// <summary>
        /// The main window; null until Run creates it.
        /// </summary>
        public TShell Shell { get; private set; }

        /// <summary>
        /// Adds the application's services, once the root work item and the module services exist.
        /// </summary>
        protected virtual void AddServices()
        {
        }

        /// <summary>
        /// Called once the shell exists and before the modules load.
        /// </summary>
        protected virtual void AfterShellCreated()
        {
        }

        /// <summary>
        /// Starts the application and returns when the shell has closed.
        /// </summary>
        public void Run()
        {
            RootWorkItem = new TWorkItem();
            RootWorkItem.Services.Add(typeof(IModuleLoaderService), new ModuleLoaderService());
            RootWorkItem.Services.Add(typeof(IModuleEnumerator),
                new FileCatalogModuleEnumerator(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, CatalogFileName)));
            AddServices();

            Shell = new TShell();
            AfterShellCreated();

            ModuleInfo[] modules = RootWorkItem.Services.Get<IModuleEnumerator>().EnumerateModules();
            RootWorkItem.Services.Get<IModuleLoaderService>().Load(modules);
            Application.Run(Shell);
        }
    }
}
