using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace JaldeMex.Cet.Exceptions
{
    /// <summary>
    /// Tells the user that the program met an error that it did not handle on the UI thread, and
    /// shows the error report when asked.
    /// </summary>
    public class UnhandledExceptionDlg
    {
        /// <summary>
        /// Handles the user's request for the error report of an exception.
        /// </summary>
        public delegate void ShowErrorReportHandler(object sender, ThreadExceptionEventArgs e);

        /// <summary>
        /// Raised when the user asks for the error report.
        /// </summary>
        public event ShowErrorReportHandler OnShowErrorReport;

        /// <summary>
        /// Creates the dialog, which from now on answers every exception left unhandled on the UI
        /// thread.
        /// </summary>
        public UnhandledExceptionDlg()
        {
            // No control is made here: the visual style is set after this, before the first one.
            Application.ThreadException += Application_ThreadException;
        }

        /// <summary>
        /// Shows the exception's full text.
        /// </summary>
        public void exDlg_OnShowErrorReport(object sender, ThreadExceptionEventArgs e)
        {
            using (Form report = CreateForm("Error report", new Size(640, 400)))
            {
                TextBox text = new TextBox();
                text.Multiline = true;
                text.ReadOnly = true;
                text.ScrollBars = ScrollBars.Both;
                text.Dock = DockStyle.Fill;
                text.Text = e.Exception.ToString();
                report.Controls.Add(text);
                report.ShowDialog();
            }
        }

        private void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            using (Form dialog = CreateForm(Application.ProductName, new Size(440, 150)))
            {
                Label message = new Label();
                message.Dock = DockStyle.Fill;
                message.Padding = new Padding(10);
                message.Text = "The program met an error that it did not handle:" + Environment.NewLine + e.Exception.Message;

                Button report = new Button();
                report.Text = "Error report";
                report.AutoSize = true;
                report.Click += delegate
                {
                    ShowErrorReportHandler handler = OnShowErrorReport;
                    if (handler != null)
                        handler(this, e);
                };
                Button close = new Button();
                close.Text = "Close";
                close.DialogResult = DialogResult.OK;

                FlowLayoutPanel buttons = new FlowLayoutPanel();
                buttons.Dock = DockStyle.Bottom;
                buttons.FlowDirection = FlowDirection.RightToLeft;
                buttons.AutoSize = true;
                buttons.Controls.Add(close);
                buttons.Controls.Add(report);

                dialog.Controls.Add(message);
                dialog.Controls.Add(buttons);
                dialog.AcceptButton = close;
                dialog.ShowDialog();
            }
        }

        private static Form CreateForm(string title, Size size)
        {
            Form form = new Form();
            form.Text = title;
            form.ClientSize = size;
            form.StartPosition = FormStartPosition.CenterScreen;
            form.MinimizeBox = false;
            form.MaximizeBox = false;
            return form;
        }
    }
}
