/*
 * Checks that an exception thrown in a form's Load on the UI thread opens UnhandledExceptionDlg,
 * and that its error report shows the exception's ToString text. A timer acts as the user, and
 * Find locates controls by type and text. The test ends when the test window closes and
 * Application.Run returns.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using JaldeMex.Cet.Exceptions;
using Xunit;

namespace PowerSuiteLight.Tests
{
    public class UnhandledExceptionDlgTests
    {
        /// <summary>
        /// Depth-first: it returns the first control of type T whose Text equals text, where null
        /// matches any text, looking inside each child before moving to the next; it returns null
        /// when nothing matches.
        /// </summary>
        private static Control Find<T>(Control parent, string text) where T : Control
        {
            foreach (Control child in parent.Controls)
            {
                Control found = child is T && (text == null || child.Text == text) ? child : Find<T>(child, text);
                if (found != null)
                    return found;
            }
            return null;
        }

        [Fact]
        public void AnExceptionLeftUnhandledOnTheUIThreadShowsTheDialogAndItsReport()
        {
            // Wired as ShellLauncher wires it.
            UnhandledExceptionDlg exDlg = new UnhandledExceptionDlg();
            exDlg.OnShowErrorReport += new UnhandledExceptionDlg.ShowErrorReportHandler(exDlg.exDlg_OnShowErrorReport);
            InvalidOperationException exception = new InvalidOperationException("Loading failed.");
            string report = null;

            using (Form window = new Form())
            using (Timer timer = new Timer())
            {
                // Each tick takes the next step as the user would: ask for the report, read it,
                // close the report, the dialog and the window.
                timer.Interval = 200;
                timer.Tick += delegate
                {
                    // The last open form is the newest: the report window, then the dialog, then
                    // the test window.
                    Form top = Application.OpenForms.Cast<Form>().Last();
                    Control text = Find<TextBox>(top, null);
                    Control reportButton = Find<Button>(top, "Error report");
                    if (text != null)
                    {
                        report = text.Text;
                        top.Close();
                    }
                    else if (reportButton != null)
                    {
                        if (report == null)
                            top.BeginInvoke(new MethodInvoker(((Button)reportButton).PerformClick));
                        else
                            top.Close();
                    }
                    else if (report != null)
                    {
                        // Stopped so no tick runs after the window has closed.
                        timer.Stop();
                        window.Close();
                    }
                };
                window.Load += delegate
                {
                    // The timer starts before the throw, so its ticks can drive the dialog that
                    // the throw brings up.
                    timer.Start();
                    throw exception;
                };
                // Returns only after the last tick closes the window.
                Application.Run(window);
            }

            Assert.Equal(exception.ToString(), report);
        }
    }
}
