using System;
using System.Collections.Generic;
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
        /// through it) while a timer answers each message box with answer. Returns the caption and
        /// text of each box shown.
        /// </summary>
        public static List<string> Answering(DialogResult answer, Action action)
        {
            var shown = new List<string>();
            SynchronizationContext previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += delegate
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (f.GetType().Name != "MessageBoxForm" || !f.Visible) continue;
                    shown.Add(f.Text + ": " + Get<string>(f, "msgbox_text"));
                    f.DialogResult = answer;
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
    }
}
