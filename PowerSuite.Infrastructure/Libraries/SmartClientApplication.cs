using System.Windows.Forms;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.WinForms;

namespace PowerSuite.Infrastructure.Libraries
{
    /// <summary>
    /// The base of the suite's applications: a form-shell CAB application whose modules come from
    /// ProfileCatalog.xml.
    /// </summary>
    public abstract class SmartClientApplication<TWorkItem, TShell> : FormShellApplication<TWorkItem, TShell>
        where TWorkItem : WorkItem, new()
        where TShell : Form, new()
    {
    }
}
