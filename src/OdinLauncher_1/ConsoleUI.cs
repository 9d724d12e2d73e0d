/*
 * Shows a read-only log window on a dedicated STA thread and appends lines to it from any calling
 * thread. The constructor blocks until the form's Load event fires, so form and textBox exist
 * before callers use them. LogMessage and Dispose then post their work to the UI thread with
 * BeginInvoke. The closed flag, guarded by sync, keeps them from posting to a form that has
 * already closed.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace OdinLauncher_1
{
    /// <summary>
    /// The launcher's progress window. It runs on its own foreground UI thread, so the program
    /// lives until Dispose closes it; once it is closed, LogMessage and Dispose do nothing.
    /// </summary>
    public class ConsoleUI : IDisposable
    {
        private Form form;
        private TextBox textBox;
        private bool closed;
        private readonly object sync = new object();

        public ConsoleUI()
        {
            ManualResetEvent shown = new ManualResetEvent(false);
            Thread uiThread = new Thread(() =>
            {
                form = new Form();
                form.Text = "Odin Launcher";
                form.Size = new Size(640, 360);
                textBox = new TextBox();
                textBox.Multiline = true;
                textBox.ReadOnly = true;
                textBox.ScrollBars = ScrollBars.Vertical;
                textBox.Dock = DockStyle.Fill;
                form.Controls.Add(textBox);
                form.Load += (sender, e) => shown.Set();
                form.FormClosed += (sender, e) =>
                {
                    lock (sync)
                    {
                        closed = true;
                    }
                };
                Application.Run(form);
            });
            uiThread.SetApartmentState(ApartmentState.STA);
            uiThread.Start();
            // Waiting here makes sure the window handle exists before any BeginInvoke, because
            // BeginInvoke needs a created handle.
            shown.WaitOne();
        }

        public void LogMessage(string message)
        {
            lock (sync)
            {
                if (!closed)
                {
                    form.BeginInvoke(new Action(() => textBox.AppendText(message + Environment.NewLine)));
                }
            }
        }

        public void Dispose()
        {
            lock (sync)
            {
                if (!closed)
                {
                    // Setting closed before posting Close stops later LogMessage calls from
                    // queuing text for a closing form, and makes a second Dispose post nothing.
                    closed = true;
                    form.BeginInvoke(new Action(form.Close));
                }
            }
        }
    }
}
