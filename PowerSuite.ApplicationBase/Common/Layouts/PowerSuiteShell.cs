using System.Windows.Forms;

namespace PowerSuite.ApplicationBase.Common.Layouts
{
    /// <summary>
    /// The main window of the suite.
    /// </summary>
    public class PowerSuiteShell : Form
    {
        /// <summary>
        /// Creates the window, titled with the product's name.
        /// </summary>
        public PowerSuiteShell()
        {
            Text = Application.ProductName;
        }
    }
}
