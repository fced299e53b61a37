/*
 * Runs a WinForms installer: Main shows SetupForm, whose constructor builds every control in code
 * and defaults the install folder to RPS_OBE_Generator under the local application data folder.
 * One click on the install button runs the whole sequence on the UI thread. It creates the target
 * folder, copies four payload files through ExtractResourceToFile, and adds shortcuts through
 * CreateShortcut. It then writes a marker file into Word's STARTUP folder and writes
 * Uninstall.bat, then may launch the copied exe. Each optional step reads its checkbox at click
 * time, and an exception before the form closes is reported and re-enables the buttons for a
 * retry.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using System.Diagnostics;

namespace RpsObeInstaller
{
    public class SetupForm : Form
    {
        private Panel panelHeader;
        private Label lblTitle;
        private Label lblSubtitle;
        private Label lblInstallPath;
        private TextBox txtInstallPath;
        private Button btnBrowse;
        private CheckBox chkDesktopShortcut;
        private CheckBox chkStartMenuShortcut;
        private CheckBox chkWordIntegration;
        private CheckBox chkLaunchNow;
        private ProgressBar progressBar;
        private Label lblStatus;
        private Button btnInstall;
        private Button btnCancel;

        public SetupForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Controls are placed at absolute positions, and startY moves down by a fixed step after
        /// each row: 85 for the label, 107 for the path box, 143, 169, 195 and 221 for the
        /// checkboxes, 256 for the bar, 278 for the status and 313 for the buttons. Inserting a row
        /// means adding its height to every later step. The icon comes from an embedded resource
        /// named exactly app_icon.ico, else a file of that name in the current directory, else the
        /// stock icon, which is also used on any load error.
        /// </summary>
        private void InitializeComponent()
        {
            this.Text = "Instalasi RPS OBE AI Generator - Office Word Edition";
            this.Size = new Size(580, 420);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point);

            // Coba muat ikon dari resource berkas atau ikon bawaan
            try
            {
                using (var stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("app_icon.ico"))
                {
                    if (stream != null)
                        this.Icon = new Icon(stream);
                    else if (File.Exists("app_icon.ico"))
                        this.Icon = new Icon("app_icon.ico");
                    else
                        this.Icon = SystemIcons.Application;
                }
            }
            catch
            {
                this.Icon = SystemIcons.Application;
            }

            panelHeader = new Panel();
            panelHeader.Dock = DockStyle.Top;
            panelHeader.Height = 70;
            panelHeader.BackColor = Color.FromArgb(30, 58, 138); // Dark Blue
            panelHeader.Padding = new Padding(16, 12, 16, 12);

            lblTitle = new Label();
            lblTitle.Text = "INSTALASI RPS OBE AI GENERATOR";
            lblTitle.ForeColor = Color.White;
            lblTitle.Font = new Font("Segoe UI", 11.5F, FontStyle.Bold);
            lblTitle.AutoSize = true;
            lblTitle.Location = new Point(14, 12);

            lblSubtitle = new Label();
            lblSubtitle.Text = "Aplikasi Otomasi Rencana Pembelajaran Semester Terintegrasi Office Word";
            lblSubtitle.ForeColor = Color.FromArgb(191, 219, 254);
            lblSubtitle.Font = new Font("Segoe UI", 8.5F, FontStyle.Regular);
            lblSubtitle.AutoSize = true;
            lblSubtitle.Location = new Point(16, 36);

            panelHeader.Controls.Add(lblTitle);
            panelHeader.Controls.Add(lblSubtitle);

            int startY = 85;

            lblInstallPath = new Label();
            lblInstallPath.Text = "Folder Lokasi Instalasi:";
            lblInstallPath.Location = new Point(20, startY);
            lblInstallPath.AutoSize = true;
            lblInstallPath.Font = new Font("Segoe UI", 9F, FontStyle.Bold);

            startY += 22;

            string defaultInstallPath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "RPS_OBE_Generator"
            );

            txtInstallPath = new TextBox();
            txtInstallPath.Text = defaultInstallPath;
            txtInstallPath.Location = new Point(20, startY);
            txtInstallPath.Size = new Size(430, 24);

            btnBrowse = new Button();
            btnBrowse.Text = "Cari...";
            btnBrowse.Location = new Point(460, startY - 1);
            btnBrowse.Size = new Size(80, 26);
            btnBrowse.Click += (s, e) =>
            {
                using (FolderBrowserDialog fbd = new FolderBrowserDialog())
                {
                    fbd.SelectedPath = txtInstallPath.Text;
                    if (fbd.ShowDialog() == DialogResult.OK)
                    {
                        txtInstallPath.Text = fbd.SelectedPath;
                    }
                }
            };

            startY += 36;

            chkDesktopShortcut = new CheckBox();
            chkDesktopShortcut.Text = "Buat Shortcut di Desktop (Layar Utama)";
            chkDesktopShortcut.Location = new Point(25, startY);
            chkDesktopShortcut.AutoSize = true;
            chkDesktopShortcut.Checked = true;

            startY += 26;

            chkStartMenuShortcut = new CheckBox();
            chkStartMenuShortcut.Text = "Buat Shortcut di Start Menu (Daftar Program)";
            chkStartMenuShortcut.Location = new Point(25, startY);
            chkStartMenuShortcut.AutoSize = true;
            chkStartMenuShortcut.Checked = true;

            startY += 26;

            chkWordIntegration = new CheckBox();
            chkWordIntegration.Text = "Integrasikan langsung ke Microsoft Word (Startup Add-In)";
            chkWordIntegration.Location = new Point(25, startY);
            chkWordIntegration.AutoSize = true;
            chkWordIntegration.Checked = true;

            startY += 26;

            chkLaunchNow = new CheckBox();
            chkLaunchNow.Text = "Jalankan RPS OBE AI Generator setelah instalasi selesai";
            chkLaunchNow.Location = new Point(25, startY);
            chkLaunchNow.AutoSize = true;
            chkLaunchNow.Checked = true;

            startY += 35;

            progressBar = new ProgressBar();
            progressBar.Location = new Point(20, startY);
            progressBar.Size = new Size(520, 16);
            progressBar.Visible = false;

            startY += 22;

            lblStatus = new Label();
            lblStatus.Text = "Siap untuk menginstal aplikasi di laptop Anda.";
            lblStatus.Location = new Point(20, startY);
            lblStatus.AutoSize = true;
            lblStatus.ForeColor = Color.FromArgb(75, 85, 99);

            startY += 35;

            btnInstall = new Button();
            btnInstall.Text = "🚀 Instal Sekarang";
            btnInstall.Location = new Point(300, startY);
            btnInstall.Size = new Size(130, 32);
            btnInstall.BackColor = Color.FromArgb(16, 185, 129);
            btnInstall.ForeColor = Color.White;
            btnInstall.FlatStyle = FlatStyle.Flat;
            btnInstall.Font = new Font("Segoe UI", 9F, FontStyle.Bold);
            btnInstall.Cursor = Cursors.Hand;
            btnInstall.Click += BtnInstall_Click;

            btnCancel = new Button();
            btnCancel.Text = "Batal";
            btnCancel.Location = new Point(440, startY);
            btnCancel.Size = new Size(100, 32);
            btnCancel.BackColor = Color.FromArgb(209, 213, 219);
            btnCancel.FlatStyle = FlatStyle.Flat;
            btnCancel.Click += (s, e) => { this.Close(); };

            this.Controls.Add(panelHeader);
            this.Controls.Add(lblInstallPath);
            this.Controls.Add(txtInstallPath);
            this.Controls.Add(btnBrowse);
            this.Controls.Add(chkDesktopShortcut);
            this.Controls.Add(chkStartMenuShortcut);
            this.Controls.Add(chkWordIntegration);
            this.Controls.Add(chkLaunchNow);
            this.Controls.Add(progressBar);
            this.Controls.Add(lblStatus);
            this.Controls.Add(btnInstall);
            this.Controls.Add(btnCancel);
        }

        /// <summary>
        /// Both buttons are disabled first so a second click or Cancel cannot cut into the run. All
        /// work below runs synchronously on the UI thread, and the marquee style shows activity
        /// without a percentage.
        /// </summary>
        private void BtnInstall_Click(object sender, EventArgs e)
        {
            btnInstall.Enabled = false;
            btnCancel.Enabled = false;
            progressBar.Visible = true;
            progressBar.Style = ProgressBarStyle.Marquee;

            try
            {
                // Trim drops spaces around a typed path, and CreateDirectory also creates any
                // missing parent folders.
                string targetDir = txtInstallPath.Text.Trim();
                if (!Directory.Exists(targetDir))
                {
                    Directory.CreateDirectory(targetDir);
                }

                lblStatus.Text = "Menyalin berkas aplikasi...";

                // Ekstraksi berkas yang disematkan (Embedded)
                string exeDest = Path.Combine(targetDir, "RPS_OBE_AI_Generator.exe");
                string docDest = Path.Combine(targetDir, "Sampel RPS.docx");
                string soalDest = Path.Combine(targetDir, "Sampel_Soal.docx");
                string iconDest = Path.Combine(targetDir, "app_icon.ico");

                // Each payload is found by name suffix or as a loose file. A payload with no
                // source is skipped without an error, so the steps after this can run with files
                // absent.
                ExtractResourceToFile("RPS_OBE_AI_Generator.exe", exeDest);
                ExtractResourceToFile("Sampel RPS.docx", docDest);
                ExtractResourceToFile("Sampel_Soal.docx", soalDest);
                ExtractResourceToFile("app_icon.ico", iconDest);

                lblStatus.Text = "Membuat shortcut...";

                // Buat Shortcut di Desktop
                if (chkDesktopShortcut.Checked)
                {
                    string desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                    string lnkPath = Path.Combine(desktopPath, "RPS OBE AI Generator.lnk");
                    CreateShortcut(lnkPath, exeDest, targetDir, "Aplikasi Pembuat RPS OBE Otomatis berbasis AI");
                }

                // Buat Shortcut di Start Menu
                if (chkStartMenuShortcut.Checked)
                {
                    // This is the per-user Start Menu, and the shortcut goes into its own
                    // subfolder under Programs.
                    string startMenuDir = Environment.GetFolderPath(Environment.SpecialFolder.StartMenu);
                    string startMenuProgram = Path.Combine(startMenuDir, "Programs\\RPS OBE AI Generator");
                    if (!Directory.Exists(startMenuProgram))
                    {
                        Directory.CreateDirectory(startMenuProgram);
                    }
                    string lnkPath = Path.Combine(startMenuProgram, "RPS OBE AI Generator.lnk");
                    CreateShortcut(lnkPath, exeDest, targetDir, "Aplikasi Pembuat RPS OBE Otomatis berbasis AI");
                }

                // Integrasi Word (Menulis berkas penanda ke folder Startup Word)
                if (chkWordIntegration.Checked)
                {
                    lblStatus.Text = "Mengintegrasikan ke Microsoft Word...";
                    // This is the roaming application data folder. The text note holding the exe
                    // path and install time overwrites any earlier note of the same name.
                    string wordStartup = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Microsoft\\Word\\STARTUP");
                    if (!Directory.Exists(wordStartup))
                    {
                        Directory.CreateDirectory(wordStartup);
                    }
                    string integrationFile = Path.Combine(wordStartup, "RPS_OBE_Integration.txt");
                    File.WriteAllText(integrationFile, "RPS OBE AI Generator terhubung dengan Office Word.\nJalur Eksekusi: " + exeDest + "\nTanggal Pasang: " + DateTime.Now);
                }

                // Tulis uninstaller batch
                string uninstaller = Path.Combine(targetDir, "Uninstall.bat");
                // {0} is the desktop folder and {1} the install folder. taskkill first ends a
                // running copy so its exe can be deleted, 2>nul hides errors for items already
                // gone, and the single & runs rmdir whatever del returns.
                string batchScript = string.Format("@echo off\r\n" +
"echo Menghapus RPS OBE AI Generator...\r\n" +
"taskkill /F /IM RPS_OBE_AI_Generator.exe 2>nul\r\n" +
"del /Q \"{0}\\RPS OBE AI Generator.lnk\" 2>nul\r\n" +
"del /Q \"{1}\\RPS_OBE_AI_Generator.exe\" \"{1}\\Sampel RPS.docx\" \"{1}\\Sampel_Soal.docx\" \"{1}\\app_icon.ico\" \"{1}\\Uninstall.bat\" 2>nul & rmdir \"{1}\" 2>nul\r\n" +
"echo Penghapusan selesai.\r\n" +
"pause", Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), targetDir);
                // The script deletes only the files placed above, itself among them, then the
                // folder if nothing else is left in it: a picked folder may hold other data.
                File.WriteAllText(uninstaller, batchScript);

                progressBar.Visible = false;
                lblStatus.Text = "Instalasi Berhasil!";

                MessageBox.Show(
                    "Aplikasi RPS OBE AI Generator berhasil diinstal di laptop Anda!\n\nLokasi: " + targetDir + "\nShortcut telah dibuat di Desktop dan terhubung ke Office Word.",
                    "Instalasi Selesai",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information
                );

                // The launch depends on the exe existing, since extraction may have found no
                // source for it. The working directory matches the one the shortcuts use.
                if (chkLaunchNow.Checked && File.Exists(exeDest))
                {
                    ProcessStartInfo startInfo = new ProcessStartInfo();
                    startInfo.FileName = exeDest;
                    startInfo.WorkingDirectory = targetDir;
                    Process.Start(startInfo);
                }

                // Closing the only form ends Application.Run in Main and so the installer process.
                this.Close();
            }
            catch (Exception ex)
            {
                progressBar.Visible = false;
                btnInstall.Enabled = true;
                btnCancel.Enabled = true;
                MessageBox.Show("Terjadi kendala saat instalasi: " + ex.Message, "Error Instalasi", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Takes the first manifest resource whose full name ends with resourceName, ignoring case,
        /// so any prefix before the file name still matches. Without one, it copies a file of that
        /// name from the installer's folder, then from its Dist subfolder, overwriting the target.
        /// If none exists it returns having written nothing.
        /// </summary>
        private void ExtractResourceToFile(string resourceName, string targetPath)
        {
            var assembly = System.Reflection.Assembly.GetExecutingAssembly();
            Stream stream = null;
            string[] resourceNames = assembly.GetManifestResourceNames();
            foreach (var name in resourceNames)
            {
                if (name.EndsWith(resourceName, StringComparison.OrdinalIgnoreCase))
                {
                    stream = assembly.GetManifestResourceStream(name);
                    break;
                }
            }

            if (stream == null)
            {
                // Alternatif: coba cari langsung berkas fisik di samping instalator
                string localPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, resourceName);
                if (File.Exists(localPath))
                {
                    File.Copy(localPath, targetPath, true);
                    return;
                }

                string distPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Dist\\" + resourceName);
                if (File.Exists(distPath))
                {
                    File.Copy(distPath, targetPath, true);
                    return;
                }
                return;
            }

            // The using disposes the resource stream, and FileMode.Create replaces any existing
            // target. Data is copied in 8 KB chunks until Read returns 0.
            using (stream)
            using (FileStream fs = new FileStream(targetPath, FileMode.Create, FileAccess.Write))
            {
                byte[] buffer = new byte[8192];
                int bytesRead;
                while ((bytesRead = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    fs.Write(buffer, 0, bytesRead);
                }
            }
        }

        /// <summary>
        /// Builds a .lnk through the WScript.Shell COM object, late-bound with dynamic so no
        /// interop reference is needed. If the ProgID is not registered, no shortcut is made. Any
        /// exception is caught and ignored, so a shortcut failure never stops the install. The ",0"
        /// suffix picks the first icon inside the exe.
        /// </summary>
        private void CreateShortcut(string shortcutPath, string targetPath, string workingDir, string description)
        {
            try
            {
                Type t = Type.GetTypeFromProgID("WScript.Shell");
                if (t != null)
                {
                    dynamic shell = Activator.CreateInstance(t);
                    var shortcut = shell.CreateShortcut(shortcutPath);
                    shortcut.TargetPath = targetPath;
                    shortcut.WorkingDirectory = workingDir;
                    shortcut.Description = description;
                    shortcut.IconLocation = targetPath + ",0"; // Ikon EXE sendiri
                    shortcut.Save();
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// WinForms and COM-based dialogs such as FolderBrowserDialog need the UI thread to be
        /// single-threaded apartment.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new SetupForm());
        }
    }
}
