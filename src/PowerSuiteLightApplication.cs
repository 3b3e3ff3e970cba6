using System;
using System.IO;
using System.Configuration;
using System.Windows.Forms;

using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.CompositeUI.Services;
using Microsoft.Practices.CompositeUI.Utility;

using PowerSuite.ApplicationBase.Common.Layouts;
using PowerSuite.ApplicationBase.Common.Services;
using PowerSuite.ApplicationBase.Interface.Services;
using PowerSuite.ApplicationBase.Module;
using PowerSuite.Infrastructure.Interface;
using PowerSuite.Infrastructure.Interface.Services;
using PowerSuite.Infrastructure.Libraries;
using PowerSuite.Infrastructure.Libraries.Helpers;
using PowerSuite.Infrastructure.Libraries.Services;

using JaldeMex.Cet.LookAndFeel;

using PowerSuiteLight.Launcher.Properties;


namespace PowerSuiteLight.Launcher
{
    /// <summary>
    /// Hooks module-load progress, shell services and messages forwarded from later launches into
    /// the CAB application.
    /// </summary>
    public class PowerSuiteLightApplication : SmartClientApplication<PowerSuiteRootWorkItem, PowerSuiteShell>
    {
        private SingleInstanceManager singleInstanceManager;
        private bool executing;

        #region SmartClientApplication
        /// <summary>
        /// <see cref="SmartClientApplication{W,S}"/>
        /// </summary>
        protected override void AddServices()
        {
            base.AddServices();

            // Initialize tool identity early, as it is needed by many services as well as the SligIp dispatcher.
            RootWorkItem.Services.AddNew<BrandLabelService, IToolIdentity>();
            IToolIdentity productIdentity = RootWorkItem.Services.Get<IToolIdentity>();
            RegistrySetup.FixRegistry(productIdentity);
        }

        /// <summary>
        /// Initializes settings and the single-instance manager after the shell is created.
        /// </summary>
        protected override void AfterShellCreated()
        {
            base.AfterShellCreated();

            if (RootWorkItem == null)
                throw new Exception(Resources.DT_Exception_RootWorkitemNotInitialized);
            InitializeSettings();
            // Null unless a manager was assigned before Run. ShellLauncher assigns it when it
            // starts the application.
            if (this.singleInstanceManager != null)
            {
                // Assign the shell to the single-instance manager as early as possible.
                singleInstanceManager.SetWindow(Shell);

                // Listen to messages from other instances to access our main window.
                singleInstanceManager.InstanceMessageReceived += SingleInstanceManager_InstanceMessageReceived;
            }
            
        }

        /// <summary>
        /// IniTialize settings.
        /// </summary>
        private void InitializeSettings()
        {
            // Register shell with the root work item
            RootWorkItem.RegisterUI(Shell);

            // Get modules loader service
            IModuleLoaderService loaderService = RootWorkItem.Services.Get<IModuleLoaderService>();

            loaderService.ModuleLoaded += loaderService_ModuleLoaded;


            // Add ShellNotificationService
            RootWorkItem.Services.Add(typeof(IMessageBoxService), new ShellNotificationService(Shell));
            // These services exist only from this point on, so nothing resolved earlier can
            // receive them.
            RootWorkItem.Services.Add(typeof(IShellUIService), new ShellUIService(Shell));
            RootWorkItem.Services.Add(typeof(IApplicationSettingsService), new ApplicationSettingsService());

            // Add default settings provider
            IApplicationSettingsService applicationSettingsService = RootWorkItem.Services.Get<IApplicationSettingsService>();
            applicationSettingsService.AddProvider(Settings.Default);
        }

        /// <summary>
        /// Counts loads for the whole run and is never reset.
        /// </summary>
        private int currentModuleCount = 0;
        private void loaderService_ModuleLoaded(object sender, DataEventArgs<LoadedModuleInfo> e)
        {
            IModuleEnumerator enumerator = RootWorkItem.Services.Get<IModuleEnumerator>();
            JaldeMex.Cet.LookAndFeel.SplashProgressEventArgs splashEventArgs = new
                JaldeMex.Cet.LookAndFeel.SplashProgressEventArgs(Resources.DT_Message_LoadingModule + "  " +
                                                                                            e.Data.Assembly.GetName().Name, 10, false);
            RootWorkItem.EventTopics["topic://SplashScreenProgress"].Fire(this, splashEventArgs, RootWorkItem, PublicationScope.Global);
            // The module list is enumerated again on every load. The branch below runs only when
            // the count equals the total exactly, so at most once.
            int totalModuleCount = enumerator.EnumerateModules().Length;
            currentModuleCount += 1;
            if (currentModuleCount == totalModuleCount)
            {
                Console.WriteLine(Resources.DT_Trace_ModulesLoaded);
            
                // Sometimes we have to wait a bit until everything is loaded
                InstanceManager.LockThread(2100);
            }
        }
        #endregion SmartClientApplication
        #region SingleInstanceManager
		public SingleInstanceManager SingleInstanceManager
		{
			get {
				return singleInstanceManager;
			}
			set
			{
				// The old manager is detached from both the handler and the window before it is
				// replaced, so it no longer calls into this application. Null is accepted as a new
				// value.
				if (singleInstanceManager != null)
				{
					singleInstanceManager.InstanceMessageReceived -= SingleInstanceManager_InstanceMessageReceived;
					singleInstanceManager.SetWindow(null);
				}
				
				singleInstanceManager = value;
			}
		}

		private void SingleInstanceManager_InstanceMessageReceived(object sender, EventArgs e)
		{
			// Only the first pending message is used, and it must name an existing file.
			// Everything else is dropped without notice.
			string[] args = singleInstanceManager.GetPendingInstanceMessages();

			if (args == null || args.Length == 0)
			{
				return;
			}
			
			// Note: It's possible for more than one message to be pending. To keep things
			// simple here, we're only examining the first message sent by the other instance.
			string path = args[0];

            if (File.Exists(path))
            {
                // Guard against double messages
                if (executing)
                    return;

                try
                {
                    // The flag stops re-entry while subscribers run, and the finally block clears
                    // it even when a subscriber throws.
                    executing = true;

                    // Open project in running PowerSuite instance
                    EventTopic eventTopic = RootWorkItem.EventTopics["Project.ProjectOpenWithCurrentInstance"];
                    if (eventTopic != null)
                    {
                        PowerSuite.Infrastructure.Interface.EventArgs<string> projectpathEvArgs = new PowerSuite.Infrastructure.Interface.EventArgs<string>(path);
                        eventTopic.Fire(this, projectpathEvArgs, RootWorkItem, PublicationScope.Global);
                    }
                }
                finally
                {
                    executing = false;
                }
            }

        }
        #endregion SingleInstanceManager
    }
}
