/*
 * Starts the Windows Forms app. It sets up text rendering and TLS, then installs handlers that log
 * any unhandled exception and show it in a message box. Next it checks the license: if full
 * features are not available it shows the license dialog, and if they are still not available it
 * closes. Otherwise it runs the main form until it closes. LogError is shared by both handlers and
 * by the startup catch, so every failure path writes to the same log file.
 */
using System;
using System.Windows.Forms;
using System.IO;

namespace RpsObeGenerator
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            // Both calls must come before any window is created; SetCompatibleTextRenderingDefault
            // throws once a window exists.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // Memaksa penggunaan protokol enkripsi TLS modern 
            // agar mesin .NET Framework 4.0/4.5 lama tetap bisa melakukan HTTPS request ke server modern
            try
            {
                // The OR combines the flags so TLS 1.0, 1.1 and 1.2 are all allowed. The empty
                // catch lets startup continue if the runtime rejects the value.
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
            }
            catch { }

            // Global exception handling supaya aplikasi tidak crash diam-diam
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            // With CatchException mode, UI-thread exceptions arrive here instead of ending the
            // process, so the app stays open after the message box.
            Application.ThreadException += (sender, args) =>
            {
                LogError(args.Exception);
                MessageBox.Show("Terjadi kendala pada aplikasi:\n\n" + args.Exception.Message + "\n\nDetail telah dicatat pada file error_log.txt.", "RPS OBE AI Generator", MessageBoxButtons.OK, MessageBoxIcon.Error);
            };

            AppDomain.CurrentDomain.UnhandledException += (sender, args) =>
            {
                // ExceptionObject is typed as object and may not be an Exception, so it is cast
                // with as; LogError returns early on null.
                Exception ex = args.ExceptionObject as Exception;
                LogError(ex);
                MessageBox.Show("Terjadi kesalahan fatal:\n\n" + (ex != null ? ex.Message : "Unknown error"), "RPS OBE AI Generator", MessageBoxButtons.OK, MessageBoxIcon.Error);
            };

            try
            {
                // ===== Software Licensing Check (Trial/SaaS Mode) =====
                LicenseManager.Initialize();
                if (!LicenseManager.CanUseFullFeatures())
                {
                    using (LicenseDialog licenseDlg = new LicenseDialog())
                    {
                        // The dialog's return value is ignored; access is decided only by checking
                        // CanUseFullFeatures again after the dialog closes.
                        licenseDlg.ShowDialog();
                    }

                    // Setelah dialog ditutup, periksa apakah lisensi tervalidasi.
                    if (!LicenseManager.CanUseFullFeatures())
                    {
                        MessageBox.Show("Akses aplikasi RPS OBE AI Generator terkunci.\n\nPerangkat belum memiliki lisensi resmi yang divalidasi oleh Lumina Edu. Aplikasi akan ditutup.", "Akses Terkunci", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                }

                // Blocks until the main form closes.
                Application.Run(new MainForm());
            }
            catch (Exception ex)
            {
                // Catches failures from the license check, the dialog and the main form's
                // construction or run.
                LogError(ex);
                MessageBox.Show("Gagal memulai aplikasi:\n\n" + ex.Message, "RPS OBE AI Generator", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private static void LogError(Exception ex)
        {
            try
            {
                if (ex == null) return;
                string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "RPS_OBE_Generator");
                if (!Directory.Exists(folder)) Directory.CreateDirectory(folder);
                string logFile = Path.Combine(folder, "error_log.txt");
                // Each entry starts with a blank line and holds a local timestamp in 24-hour
                // format, the message and the stack trace. AppendAllText creates the file if it
                // does not exist.
                File.AppendAllText(logFile, String.Format("\n[{0:yyyy-MM-dd HH:mm:ss}] {1}\n{2}\n", DateTime.Now, ex.Message, ex.StackTrace));
            }
            catch { }
        }
    }
}
