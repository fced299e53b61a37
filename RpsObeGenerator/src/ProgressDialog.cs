/*
 * Shows a fixed-size dialog with a marquee progress bar, a status line and a running elapsed-time
 * label while work happens elsewhere. The constructor builds every control and starts a one-second
 * WinForms timer, which keeps counting until FormClosing stops and disposes it. Both UpdateStatus
 * overloads can be called from any thread: off the UI thread they re-post themselves through
 * BeginInvoke and return at once. EndProgress sets DialogResult to OK and hides the form, and
 * Error lets a caller attach an exception to the dialog.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace RpsObeGenerator
{
    public class ProgressDialog : Form
    {
        private Label lblTitle;
        private Label lblSubTitle;
        private ProgressBar pBar;
        private Label lblStatus;
        private Label lblTimer;
        private System.Windows.Forms.Timer timer;
        /// <summary>
        /// Raised only by the timer tick, one per second, and then split into minutes and seconds
        /// for the timer label.
        /// </summary>
        private int elapsedSeconds = 0;

        /// <summary>
        /// Only stored here; nothing in this class sets or reads it, so any meaning comes from the
        /// caller.
        /// </summary>
        private Exception _error = null;
        public Exception Error
        {
            get { return _error; }
            set { _error = value; }
        }

        public ProgressDialog(string title, string subtitle)
        {
            this.Text = "Memproses Silabus RPS OBE...";
            this.Size = new Size(520, 240);
            this.StartPosition = FormStartPosition.CenterParent;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            // With no control box the title bar has no close, minimize or maximize buttons, so the
            // dialog is meant to end through EndProgress or another call in code.
            this.ControlBox = false;
            this.BackColor = Color.White;
            this.ShowInTaskbar = false;

            lblTitle = new Label()
            {
                Text = title,
                Font = new Font("Segoe UI", 11F, FontStyle.Bold),
                ForeColor = Color.FromArgb(15, 23, 42),
                Location = new Point(24, 20),
                AutoSize = true
            };

            lblSubTitle = new Label()
            {
                Text = subtitle,
                Font = new Font("Segoe UI", 9F),
                ForeColor = Color.FromArgb(100, 116, 139),
                Location = new Point(24, 48),
                Size = new Size(460, 20)
            };

            pBar = new ProgressBar()
            {
                Location = new Point(24, 80),
                Size = new Size(456, 24),
                Style = ProgressBarStyle.Marquee,
                MarqueeAnimationSpeed = 25
            };

            lblStatus = new Label()
            {
                Text = "Memulai formulasi kecerdasan buatan...",
                Font = new Font("Segoe UI", 9F, FontStyle.Regular),
                ForeColor = Color.FromArgb(13, 148, 136),
                Location = new Point(24, 118),
                Size = new Size(456, 38)
            };

            lblTimer = new Label()
            {
                Text = "⏱ Waktu berjalan: 00:00",
                Font = new Font("Segoe UI", 8.5F),
                ForeColor = Color.FromArgb(148, 163, 184),
                Location = new Point(24, 165),
                AutoSize = true
            };

            this.Controls.AddRange(new Control[] { lblTitle, lblSubTitle, pBar, lblStatus, lblTimer });

            timer = new System.Windows.Forms.Timer();
            timer.Interval = 1000;
            // A WinForms Timer raises Tick on the UI thread, so the label can be written directly
            // without Invoke. For example, after 125 ticks mins is 2 and secs is 5, which D2
            // formats as 02:05; past 99 minutes the minutes field simply grows wider.
            timer.Tick += (s, e) =>
            {
                elapsedSeconds++;
                int mins = elapsedSeconds / 60;
                int secs = elapsedSeconds % 60;
                lblTimer.Text = string.Format("⏱ Waktu berjalan: {0:D2}:{1:D2}", mins, secs);
            };
            timer.Start();

            // The timer is stopped only here, so it keeps ticking until the form closes.
            this.FormClosing += (s, e) =>
            {
                timer.Stop();
                timer.Dispose();
            };
        }

        /// <summary>
        /// Closes the modal dialog with DialogResult.OK. Call it on the UI thread.
        /// </summary>
        public void EndProgress()
        {
            this.DialogResult = DialogResult.OK;
            this.Hide();
        }

        public void UpdateStatus(string message)
        {
            // BeginInvoke queues the call on the UI thread and does not wait for it, so updates
            // arrive in the order they were posted; on the UI thread InvokeRequired is false and
            // the label is set directly.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action<string>(UpdateStatus), message);
                return;
            }
            lblStatus.Text = message;
        }

        public void UpdateStatus(string message, int progress)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action<string, int>(UpdateStatus), message, progress);
                return;
            }
            lblStatus.Text = message;
            // A value outside 0 to 100, such as -1, changes only the text and leaves the bar as it
            // is. The first valid value switches the bar from marquee to continuous, and nothing
            // here ever switches it back.
            if (progress >= 0 && progress <= 100)
            {
                pBar.Style = ProgressBarStyle.Continuous;
                pBar.Value = progress;
            }
        }
    }
}
