using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace RpsObe.Tests
{
    /// <summary>
    /// Drives the programs' forms the way their own buttons do: calls private handlers and reads
    /// private controls, and answers every message box a handler shows, so no test blocks on one.
    /// </summary>
    static class FormDriver
    {
        const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

        public static T Get<T>(object target, string field)
        {
            return (T)target.GetType().GetField(field, Private).GetValue(target);
        }

        public static object Call(object target, string method, params object[] args)
        {
            try { return target.GetType().GetMethod(method, Private).Invoke(target, args); }
            catch (TargetInvocationException ex) { throw ex.InnerException; }
        }

        public static void Click(object target, string handler)
        {
            Call(target, handler, null, EventArgs.Empty);
        }

        /// <summary>
        /// Runs action with the WinForms synchronization context (a BackgroundWorker reports back
        /// through it) while a timer answers each message box with answer, types file into a file
        /// dialog (first choosing its filter number filter, when above 0) and accepts it, and hands
        /// any other modal form to other once. Returns the caption and text of each message box
        /// shown.
        /// </summary>
        public static List<string> Answering(DialogResult answer, Action action, string file = null, Action<Form> other = null, int filter = 0)
        {
            var shown = new List<string>();
            var handled = new HashSet<Form>();
            SynchronizationContext previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += delegate
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (!f.Visible || !f.Modal || handled.Contains(f)) continue;
                    handled.Add(f);
                    if (f.GetType().Name == "MessageBoxForm")
                    {
                        shown.Add(f.Text + ": " + Get<string>(f, "msgbox_text"));
                        f.DialogResult = answer;
                    }
                    else if (f.GetType().Name == "DialogForm")
                    {
                        if (filter > 0) Controls(f).OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDownList).SelectedIndex = filter - 1;
                        Controls(f).OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = file;
                        Controls(f).OfType<Button>().First(b => b.Text == "Save" || b.Text == "Open").PerformClick();
                    }
                    else if (other != null) other(f);
                }
            };
            timer.Start();
            try { action(); }
            finally
            {
                timer.Dispose();
                SynchronizationContext.SetSynchronizationContext(previous);
            }
            return shown;
        }

        /// <summary>
        /// Runs Answering on open, which shows a modal dialog of type T, and runs steps on that
        /// dialog from the dialog's own message loop, so the timer also answers the message boxes
        /// and file dialogs its buttons show; closes the dialog if steps leave it open, and throws
        /// what steps threw.
        /// </summary>
        public static List<string> InDialog<T>(DialogResult answer, Action open, Action<T> steps, string file = null, int filter = 0) where T : Form
        {
            Exception error = null;
            var shown = Answering(answer, open, file, f =>
            {
                if (f is T) f.BeginInvoke((Action)delegate
                {
                    try { steps((T)f); }
                    catch (Exception ex) { error = ex; }
                    if (f.Visible) f.Close();
                });
            }, filter);
            if (error != null) throw error;
            return shown;
        }

        public static string Temp(string ext)
        {
            return Path.Combine(Path.GetTempPath(), "rps_test_" + Guid.NewGuid().ToString("N") + ext);
        }

        public static IEnumerable<Control> Controls(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control inner in Controls(c)) yield return inner;
            }
        }
    }
}
