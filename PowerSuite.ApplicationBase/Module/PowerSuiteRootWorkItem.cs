using System.Windows.Forms;
using Microsoft.Practices.CompositeUI;

namespace PowerSuite.ApplicationBase.Module
{
    /// <summary>
    /// The root work item of the suite.
    /// </summary>
    public class PowerSuiteRootWorkItem : WorkItem
    {
        /// <summary>
        /// Keeps the shell among the work item's items.
        /// </summary>
        public void RegisterUI(Form shell)
        {
            Items.Add(shell);
        }
    }
}
