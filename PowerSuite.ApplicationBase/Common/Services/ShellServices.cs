using System.Windows.Forms;
using PowerSuite.ApplicationBase.Interface.Services;

namespace PowerSuite.ApplicationBase.Common.Services
{
    /// <summary>
    /// Shows messages to the user, owned by the shell window.
    /// </summary>
    public class ShellNotificationService : IMessageBoxService
    {
        private readonly Form shell;

        /// <summary>
        /// Creates the service on the shell window.
        /// </summary>
        public ShellNotificationService(Form shell)
        {
            this.shell = shell;
        }
    }

    /// <summary>
    /// The shell window's user interface, for the modules.
    /// </summary>
    public class ShellUIService : IShellUIService
    {
        private readonly Form shell;

        /// <summary>
        /// Creates the service on the shell window.
        /// </summary>
        public ShellUIService(Form shell)
        {
            this.shell = shell;
        }
    }
}
