/*
 * Handles licensing for the desktop app: a dialog shows the device's license state, copies its
 * hardware ID and submits a serial key, and a static manager works out that state and talks to a
 * license server. LicenseManager.Initialize reads or creates an encrypted first-run stamp and
 * loads the encrypted local license file, keeping it only when its stored hardware ID matches this
 * machine's. When that license has a key, it queues a background verification. The dialog calls
 * Activate, which posts the key and hardware ID and, on an ACTIVE reply, writes the license file
 * and replaces the in-memory license. Status is recomputed from that license and today's date on
 * every read, so an expiry takes effect without reloading anything.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO; 
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Net;
using System.Security.Cryptography;
using Microsoft.Win32;

namespace RpsObeGenerator
{
    /// <summary>
    /// A modal form built entirely in code with fixed control coordinates; every state-dependent
    /// label, colour and button setting is applied by RefreshLicenseInfo, not by the layout code.
    /// </summary>
    public class LicenseDialog : Form
    {
        private Label lblHeaderTitle;
        private Label lblHeaderSubtitle;
        private Label lblStatusBadge;
        private TextBox txtHwid;
        private Button btnCopyHwid;
        private TextBox txtLicenseKey;
        private Button btnActivate;
        private Button btnBuyWa;
        private Button btnClose;
        private Label lblDetailInfo;

        public LicenseDialog()
        {
            InitializeComponent();
            // Must follow InitializeComponent, because RefreshLicenseInfo writes to the badge,
            // detail label, key box and activate button, which are null until the controls are
            // created.
            RefreshLicenseInfo();
        }

        /// <summary>
        /// The main panel is added before the header, so the header ends up last in the Controls
        /// collection; WinForms docks from the back of that collection, so the header takes the top
        /// 72 pixels first and the Fill panel gets the rest. Reading LicenseManager.HardwareId here
        /// triggers its one-time derivation.
        /// </summary>
        private void InitializeComponent()
        {
            this.Text = "Status & Aktivasi Lisensi — RPS OBE AI Generator";
            this.Size = new Size(520, 480);
            this.StartPosition = FormStartPosition.CenterParent;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.BackColor = Color.FromArgb(248, 250, 252);
            this.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point);

            // Header Panel
            Panel pnlHeader = new Panel();
            pnlHeader.Dock = DockStyle.Top;
            pnlHeader.Height = 72;
            pnlHeader.BackColor = Color.FromArgb(15, 23, 42);
            pnlHeader.Padding = new Padding(18, 12, 18, 12);

            lblHeaderTitle = new Label();
            lblHeaderTitle.Text = "Aktivasi Lisensi Resmi — Modul RPS OBE";
            lblHeaderTitle.ForeColor = Color.White;
            lblHeaderTitle.Font = new Font("Segoe UI", 11.5F, FontStyle.Bold);
            lblHeaderTitle.AutoSize = true;
            lblHeaderTitle.Location = new Point(16, 12);

            lblHeaderSubtitle = new Label();
            lblHeaderSubtitle.Text = "Sistem Penyusunan Silabus & Bank Soal Asesmen OBE SN-Dikti";
            lblHeaderSubtitle.ForeColor = Color.FromArgb(148, 163, 184);
            lblHeaderSubtitle.Font = new Font("Segoe UI", 8.5F, FontStyle.Regular);
            lblHeaderSubtitle.AutoSize = true;
            lblHeaderSubtitle.Location = new Point(18, 38);

            pnlHeader.Controls.Add(lblHeaderTitle);
            pnlHeader.Controls.Add(lblHeaderSubtitle);

            // Main Content Panel
            Panel pnlMain = new Panel();
            pnlMain.Dock = DockStyle.Fill;
            pnlMain.Padding = new Padding(20, 16, 20, 16);

            // Status Badge
            lblStatusBadge = new Label();
            lblStatusBadge.AutoSize = false;
            lblStatusBadge.Size = new Size(460, 34);
            lblStatusBadge.Location = new Point(20, 12);
            lblStatusBadge.TextAlign = ContentAlignment.MiddleLeft;
            lblStatusBadge.Font = new Font("Segoe UI", 9F, FontStyle.Bold);
            lblStatusBadge.Padding = new Padding(10, 0, 10, 0);

            // Hardware ID Section
            Label lblHwidTitle = new Label();
            lblHwidTitle.Text = "ID Perangkat Keras Anda (Hardware ID):";
            lblHwidTitle.Font = new Font("Segoe UI", 8.5F, FontStyle.Bold);
            lblHwidTitle.ForeColor = Color.FromArgb(51, 65, 85);
            lblHwidTitle.Location = new Point(20, 58);
            lblHwidTitle.AutoSize = true;

            txtHwid = new TextBox();
            txtHwid.Location = new Point(20, 80);
            txtHwid.Size = new Size(330, 26);
            txtHwid.ReadOnly = true;
            txtHwid.BackColor = Color.White;
            txtHwid.Font = new Font("Consolas", 9.5F, FontStyle.Bold);
            txtHwid.Text = LicenseManager.HardwareId;

            btnCopyHwid = new Button();
            btnCopyHwid.Text = "Salin ID";
            btnCopyHwid.Location = new Point(358, 78);
            btnCopyHwid.Size = new Size(122, 28);
            btnCopyHwid.BackColor = Color.White;
            btnCopyHwid.ForeColor = Color.FromArgb(51, 65, 85);
            btnCopyHwid.FlatStyle = FlatStyle.Flat;
            btnCopyHwid.FlatAppearance.BorderColor = Color.FromArgb(203, 213, 225);
            btnCopyHwid.Font = new Font("Segoe UI", 8.5F, FontStyle.Bold);
            btnCopyHwid.Cursor = Cursors.Hand;
            btnCopyHwid.Click += (s, e) => {
                Clipboard.SetText(txtHwid.Text);
                MessageBox.Show("Hardware ID berhasil disalin ke clipboard:\n" + txtHwid.Text + "\n\nKirimkan ID ini saat konfirmasi pemesanan lisensi.", "ID Disalin", MessageBoxButtons.OK, MessageBoxIcon.Information);
            };

            Label lblHwidHint = new Label();
            lblHwidHint.Text = "*ID perangkat ini unik dan stabil untuk laptop Anda.";
            lblHwidHint.Font = new Font("Segoe UI", 7.5F);
            lblHwidHint.ForeColor = Color.FromArgb(100, 116, 139);
            lblHwidHint.Location = new Point(20, 110);
            lblHwidHint.AutoSize = true;

            // License Key Section
            Label lblKeyTitle = new Label();
            lblKeyTitle.Text = "Masukkan Kode Lisensi Resmi RPS OBE (Serial Key):";
            lblKeyTitle.Font = new Font("Segoe UI", 8.5F, FontStyle.Bold);
            lblKeyTitle.ForeColor = Color.FromArgb(51, 65, 85);
            lblKeyTitle.Location = new Point(20, 138);
            lblKeyTitle.AutoSize = true;

            txtLicenseKey = new TextBox();
            txtLicenseKey.Location = new Point(20, 160);
            txtLicenseKey.Size = new Size(460, 26);
            txtLicenseKey.Font = new Font("Consolas", 10.5F, FontStyle.Bold);
            txtLicenseKey.ForeColor = Color.FromArgb(15, 23, 42);

            btnActivate = new Button();
            btnActivate.Text = "Aktivasi Lisensi Sekarang";
            btnActivate.Location = new Point(20, 198);
            btnActivate.Size = new Size(460, 36);
            btnActivate.BackColor = Color.FromArgb(29, 78, 216);
            btnActivate.ForeColor = Color.White;
            btnActivate.FlatStyle = FlatStyle.Flat;
            btnActivate.FlatAppearance.BorderSize = 0;
            btnActivate.Font = new Font("Segoe UI", 9F, FontStyle.Bold);
            btnActivate.Cursor = Cursors.Hand;
            btnActivate.Click += new EventHandler(BtnActivate_Click);

            // Status Information Panel
            lblDetailInfo = new Label();
            lblDetailInfo.Location = new Point(20, 246);
            lblDetailInfo.Size = new Size(460, 60);
            lblDetailInfo.Font = new Font("Segoe UI", 8F);
            lblDetailInfo.ForeColor = Color.FromArgb(71, 85, 105);
            lblDetailInfo.BackColor = Color.FromArgb(241, 245, 249);
            lblDetailInfo.Padding = new Padding(8);
            lblDetailInfo.TextAlign = ContentAlignment.TopLeft;

            // Bottom Buttons (WA Purchase & Close)
            btnBuyWa = new Button();
            btnBuyWa.Text = "Beli Lisensi / Konsultasi via WhatsApp";
            btnBuyWa.Location = new Point(20, 320);
            btnBuyWa.Size = new Size(330, 34);
            btnBuyWa.BackColor = Color.White;
            btnBuyWa.ForeColor = Color.FromArgb(16, 149, 106);
            btnBuyWa.FlatStyle = FlatStyle.Flat;
            btnBuyWa.FlatAppearance.BorderColor = Color.FromArgb(167, 243, 208);
            btnBuyWa.Font = new Font("Segoe UI", 8.5F, FontStyle.Bold);
            btnBuyWa.Cursor = Cursors.Hand;
            btnBuyWa.Click += (s, e) => {
                string waMsg = "Halo Admin, saya ingin membeli Lisensi RPS OBE AI Generator untuk Hardware ID: " + txtHwid.Text;
                string url = "https://wa.me/620000000000?text=" + Uri.EscapeDataString(waMsg);
                try { Process.Start(url); } catch { }
            };

            btnClose = new Button();
            btnClose.Text = "Tutup";
            btnClose.Location = new Point(360, 320);
            btnClose.Size = new Size(120, 34);
            btnClose.BackColor = Color.White;
            btnClose.ForeColor = Color.FromArgb(51, 65, 85);
            btnClose.FlatStyle = FlatStyle.Flat;
            btnClose.FlatAppearance.BorderColor = Color.FromArgb(203, 213, 225);
            btnClose.Font = new Font("Segoe UI", 8.5F, FontStyle.Bold);
            btnClose.Cursor = Cursors.Hand;
            btnClose.Click += (s, e) => this.Close();

            pnlMain.Controls.Add(lblStatusBadge);
            pnlMain.Controls.Add(lblHwidTitle);
            pnlMain.Controls.Add(txtHwid);
            pnlMain.Controls.Add(btnCopyHwid);
            pnlMain.Controls.Add(lblHwidHint);
            pnlMain.Controls.Add(lblKeyTitle);
            pnlMain.Controls.Add(txtLicenseKey);
            pnlMain.Controls.Add(btnActivate);
            pnlMain.Controls.Add(lblDetailInfo);
            pnlMain.Controls.Add(btnBuyWa);
            pnlMain.Controls.Add(btnClose);

            this.Controls.Add(pnlMain);
            this.Controls.Add(pnlHeader);
        }

        /// <summary>
        /// Repaints the view from the manager's current state. It runs at construction and again
        /// after a successful activation, so the active branch also locks the key box and disables
        /// the button.
        /// </summary>
        private void RefreshLicenseInfo()
        {
            // Status is evaluated on this read, so a stored expiry date earlier than today gives
            // LicensedExpired even though the license object is still loaded.
            LicenseStatus status = LicenseManager.Status;
            LicenseData license = LicenseManager.CurrentLicense;

            if (status == LicenseStatus.LicensedActive)
            {
                lblStatusBadge.BackColor = Color.FromArgb(236, 253, 245);
                lblStatusBadge.ForeColor = Color.FromArgb(5, 150, 105);
                // GetCurrentStatus returns LicensedActive only when a license with a key is
                // loaded, so the null fallbacks in this branch cover a license that is read
                // separately from the status.
                lblStatusBadge.Text = "● LISENSI RESMI AKTIF: " + (license != null ? license.Tier : "Dosen Profesional");
                
                lblDetailInfo.Text = string.Format("Pemilik Lisensi: {0}\nEmail: {1}\nMasa Aktif s.d.: {2}\nStatus: Terverifikasi Sah di Server SolleZo", 
                    license != null ? license.CustomerName : "-", 
                    license != null ? license.CustomerEmail : "-",
                    license != null ? license.ExpiresAt : "LIFETIME");

                txtLicenseKey.Text = license != null ? license.LicenseKey : "";
                txtLicenseKey.ReadOnly = true;
                btnActivate.Text = "Perangkat Telah Teraktivasi";
                btnActivate.Enabled = false;
                btnActivate.BackColor = Color.FromArgb(148, 163, 184);
            }
            else if (status == LicenseStatus.LicensedExpired)
            {
                lblStatusBadge.BackColor = Color.FromArgb(254, 242, 242);
                lblStatusBadge.ForeColor = Color.FromArgb(220, 38, 38);
                lblStatusBadge.Text = "● LISENSI KEDALUWARSA: Masa aktif lisensi Anda telah habis.";
                
                lblDetailInfo.Text = "Masa aktif lisensi ini telah berakhir. Silakan lakukan perpanjangan lisensi untuk terus menikmati fitur ekspor dokumen tanpa batas.";
                
                // Re-enabled so that a renewal key can go through the same Activate path as a
                // first activation.
                btnActivate.Text = "Aktivasi Kode Lisensi Baru";
                btnActivate.Enabled = true;
            }
            else
            {
                // This branch covers TrialExpired, the state for every device with no loaded
                // license key; the remaining trial days are not consulted.
                lblStatusBadge.BackColor = Color.FromArgb(254, 242, 242);
                lblStatusBadge.ForeColor = Color.FromArgb(220, 38, 38);
                lblStatusBadge.Text = "● AKSES TERKUNCI: Perangkat Belum Teraktivasi Lisensi Resmi";

                lblDetailInfo.Text = "Aplikasi RPS OBE AI Generator terkunci sebelum perangkat divalidasi dengan lisensi resmi SolleZo.\nSilakan masukkan serial key lisensi Anda di bawah ini untuk membuka akses.";

                btnActivate.Text = "Aktivasi Lisensi Resmi";
                btnActivate.Enabled = true;
            }
        }

        /// <summary>
        /// Calls Activate synchronously on the UI thread, so the dialog waits while the server
        /// request runs, up to the request timeout.
        /// </summary>
        private void BtnActivate_Click(object sender, EventArgs e)
        {
            // Trimming first means a key made only of whitespace is rejected here, before any
            // request is made.
            string key = txtLicenseKey.Text.Trim();
            if (string.IsNullOrEmpty(key))
            {
                MessageBox.Show("Silakan masukkan kode lisensi terlebih dahulu.", "Peringatan", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            btnActivate.Enabled = false;
            btnActivate.Text = "Menghubungi Server Lisensi...";

            ActivationResult result = LicenseManager.Activate(key);
            if (result.Success)
            {
                MessageBox.Show(result.Message, "Aktivasi Berhasil", MessageBoxButtons.OK, MessageBoxIcon.Information);
                // On success the manager has already replaced its license with the new one, so the
                // refresh switches the dialog to the active layout.
                RefreshLicenseInfo();
            }
            else
            {
                MessageBox.Show(result.Message, "Aktivasi Gagal", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Failure restores the button so the user can correct the key and try again.
                btnActivate.Enabled = true;
                btnActivate.Text = "Aktivasi Lisensi Sekarang";
            }
        }
    }

    #region License Models & Managers

    /// <summary>
    /// No value represents a trial still in progress; GetCurrentStatus returns TrialExpired
    /// whenever no license key is loaded.
    /// </summary>
    public enum LicenseStatus
    {
        TrialExpired,
        LicensedActive,
        LicensedExpired
    }

    /// <summary>
    /// Serialized to JSON with JavaScriptSerializer, encrypted and stored as license.dat; the same
    /// shape is read back by LoadLocalLicense.
    /// </summary>
    public class LicenseData
    {
        public string LicenseKey { get; set; }
        public string CustomerName { get; set; }
        public string CustomerEmail { get; set; }
        public string Tier { get; set; }
        /// <summary>
        /// Holds either "LIFETIME" or a server date string. GetCurrentStatus parses it with
        /// DateTime.TryParse, and a value that fails to parse counts as active.
        /// </summary>
        public string ExpiresAt { get; set; }
        public string SecurityToken { get; set; }
        /// <summary>
        /// Set to the UTC time of activation and of each ACTIVE verification reply.
        /// </summary>
        public DateTime LastVerifiedUtc { get; set; }
        /// <summary>
        /// LoadLocalLicense discards the file unless this equals the current machine's ID, so a
        /// license.dat copied from another device is not loaded.
        /// </summary>
        public string HardwareId { get; set; }
    }

    public class ActivationResult
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        /// <summary>
        /// Filled from the manager's Status at return time, so on failure it reports the state the
        /// device already had.
        /// </summary>
        public LicenseStatus Status { get; set; }
    }

    public static class LicenseManager
    {
        private const string SALT = "YOUR_HWID_SALT";
        /// <summary>
        /// The base address is read from RPS_OBE_LICENSE_URL on every access, with a built-in
        /// fallback; the API path is appended, so the variable should hold only the base.
        /// </summary>
        private static string ACTIVATE_URL { get { return (Environment.GetEnvironmentVariable("RPS_OBE_LICENSE_URL") ?? "https://license.example") + "/api/activate.php"; } }
        private static string VERIFY_URL { get { return (Environment.GetEnvironmentVariable("RPS_OBE_LICENSE_URL") ?? "https://license.example") + "/api/verify.php"; } }
        private const int TRIAL_DAYS = 3;

        private static string _cachedHwid = null;
        private static LicenseData _license = null;
        /// <summary>
        /// MinValue marks that InitFirstRun has not set a date yet; TrialDaysRemaining then reports
        /// the full trial length.
        /// </summary>
        private static DateTime _firstRunDate = DateTime.MinValue;

        public static LicenseData CurrentLicense
        {
            get { return _license; }
        }

        /// <summary>
        /// Derived once on first access and cached. GenerateHardwareId always returns a non-empty
        /// string, so later reads reuse the cached value.
        /// </summary>
        public static string HardwareId
        {
            get {
                if (string.IsNullOrEmpty(_cachedHwid)) {
                    _cachedHwid = GenerateHardwareId();
                }
                return _cachedHwid;
            }
        }

        public static LicenseStatus Status
        {
            get { return GetCurrentStatus(); }
        }

        public static int TrialDaysRemaining
        {
            get {
                if (_firstRunDate == DateTime.MinValue) return TRIAL_DAYS;
                // Subtracting midnights counts calendar days, not elapsed hours. Example: first
                // run on day D, read on D+1 gives passedDays 1 and returns 2; on D+5 it gives 3-5
                // = -2, clamped to 0.
                int passedDays = (int)(DateTime.Now.Date - _firstRunDate.Date).TotalDays;
                return Math.Max(0, TRIAL_DAYS - passedDays);
            }
        }

        /// <summary>
        /// The first-run stamp is set before the license loads; verification is queued only after
        /// LoadLocalLicense has decided whether a license exists.
        /// </summary>
        public static void Initialize()
        {
            InitFirstRun();
            LoadLocalLicense();

            if (_license != null && !string.IsNullOrEmpty(_license.LicenseKey))
            {
                // Background verify silently
                ThreadPool.QueueUserWorkItem(delegate(object param0) {
                    // Exceptions are swallowed because an unhandled exception on a thread-pool
                    // work item ends the process.
                    try { VerifyOnline(); } catch { }
                });
            }
        }

        /// <summary>
        /// Stores the trial start as the encrypted Ticks of a date in .trial.id under the app's
        /// LocalApplicationData folder.
        /// </summary>
        private static void InitFirstRun()
        {
            try {
                string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "RPS_OBE_Generator");
                if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);
                string trialFile = Path.Combine(dir, ".trial.id");
                
                if (File.Exists(trialFile)) {
                    // DecryptString returns an empty string when the file cannot be decrypted, so
                    // TryParse fails and the code falls through to overwrite the stamp with
                    // today's date.
                    string dateStr = DecryptString(File.ReadAllText(trialFile));
                    long ticks;
                    if (long.TryParse(dateStr, out ticks)) {
                        _firstRunDate = new DateTime(ticks);
                        return;
                    }
                }
                // First run ever
                _firstRunDate = DateTime.Now.Date;
                // Stores midnight of today, so the day arithmetic in TrialDaysRemaining works on
                // whole days.
                File.WriteAllText(trialFile, EncryptString(_firstRunDate.Ticks.ToString()));
            } catch {
                // If the folder or file cannot be used, the trial date counts from today for this
                // run only, because nothing is persisted.
                _firstRunDate = DateTime.Now.Date;
            }
        }

        /// <summary>
        /// Hashes the machine identifier with SHA-256 and keeps the first 16 hex characters
        /// (BitConverter emits uppercase), split into four groups of four after an "RPS-" prefix.
        /// </summary>
        private static string GenerateHardwareId()
        {
            try {
                string uuid = "";
                // The 64-bit registry view is opened explicitly so that a 32-bit process reads the
                // same MachineGuid as a 64-bit one rather than a redirected key.
                using (RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64)) {
                    using (RegistryKey cryptKey = key.OpenSubKey(@"SOFTWARE\Microsoft\Cryptography")) {
                        if (cryptKey != null) {
                            object val = cryptKey.GetValue("MachineGuid");
                            if (val != null) uuid = val.ToString();
                        }
                    }
                }
                if (string.IsNullOrEmpty(uuid)) {
                    // The fallback combines machine and user names, so on such machines each
                    // Windows user gets a different ID.
                    uuid = Environment.MachineName + "_" + Environment.UserName;
                }
                using (SHA256 sha256 = SHA256.Create()) {
                    byte[] hash = sha256.ComputeHash(Encoding.UTF8.GetBytes(uuid + "_" + SALT));
                    string hex = BitConverter.ToString(hash).Replace("-", "").Substring(0, 16);
                    return "RPS-" + hex.Substring(0, 4) + "-" + hex.Substring(4, 4) + "-" + hex.Substring(8, 4) + "-" + hex.Substring(12, 4);
                }
            } catch {
                // Any exception during derivation yields this fixed ID, the same string on every
                // machine where that happens.
                return "RPS-DEMO-2026-OBE1";
            }
        }

        /// <summary>
        /// Example: ExpiresAt "lifetime" matches after ToUpper and is active; a date in the past is
        /// expired; the expiry day itself is still active because the comparison is strictly
        /// greater; an unparseable string is active. No loaded key gives TrialExpired.
        /// </summary>
        private static LicenseStatus GetCurrentStatus()
        {
            if (_license != null && !string.IsNullOrEmpty(_license.LicenseKey))
            {
                if (!string.IsNullOrEmpty(_license.ExpiresAt) && _license.ExpiresAt.ToUpper() != "LIFETIME")
                {
                    DateTime exp;
                    if (DateTime.TryParse(_license.ExpiresAt, out exp))
                    {
                        if (DateTime.Now.Date > exp.Date)
                        {
                            return LicenseStatus.LicensedExpired;
                        }
                    }
                }
                return LicenseStatus.LicensedActive;
            }
            
            return LicenseStatus.TrialExpired;
        }

        /// <summary>
        /// Only LicensedActive unlocks full features; both expired states return false.
        /// </summary>
        public static bool CanUseFullFeatures()
        {
            LicenseStatus status = Status;
            return (status == LicenseStatus.LicensedActive);
        }

        /// <summary>
        /// Creates the folder on demand so that both reading and writing have a valid directory.
        /// </summary>
        private static string GetLicenseFilePath()
        {
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "RPS_OBE_Generator");
            if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);
            return Path.Combine(dir, "license.dat");
        }

        private static void LoadLocalLicense()
        {
            try {
                string path = GetLicenseFilePath();
                if (!File.Exists(path)) return;
                string cipher = File.ReadAllText(path);
                // Decryption failure yields an empty string, which returns early and leaves
                // _license as it was.
                string json = DecryptString(cipher);
                if (string.IsNullOrEmpty(json)) return;
                
                System.Web.Script.Serialization.JavaScriptSerializer ser = new System.Web.Script.Serialization.JavaScriptSerializer();
                LicenseData data = ser.Deserialize<LicenseData>(json);
                // Allow loading licenses if HWID matches this physical device
                if (data != null && data.HardwareId == HardwareId) {
                    _license = data;
                }
            } catch {
                // A malformed JSON payload or an I/O error leaves the device without a loaded
                // license.
                _license = null;
            }
        }

        /// <summary>
        /// Stamps the current hardware ID before serializing so the next LoadLocalLicense accepts
        /// the file. _license is replaced only after the file write returns, so a failed write
        /// leaves the in-memory license unchanged.
        /// </summary>
        private static void SaveLocalLicense(LicenseData data)
        {
            try {
                if (data == null) return;
                data.HardwareId = HardwareId;
                System.Web.Script.Serialization.JavaScriptSerializer ser = new System.Web.Script.Serialization.JavaScriptSerializer();
                string json = ser.Serialize(data);
                string cipher = EncryptString(json);
                File.WriteAllText(GetLicenseFilePath(), cipher);
                _license = data;
            } catch { }
        }

        /// <summary>
        /// Posts the key, hardware ID and machine name as a URL-encoded form. Only a JSON reply
        /// whose "status" is exactly "ACTIVE" creates and saves a license; any other reply or error
        /// returns a failure carrying a message for the user.
        /// </summary>
        public static ActivationResult Activate(string licenseKey)
        {
            if (string.IsNullOrEmpty(licenseKey))
            {
                return new ActivationResult { Success = false, Message = "Kode lisensi tidak boleh kosong.", Status = Status };
            }

            licenseKey = licenseKey.Trim();
            try
            {
                string postData = string.Format("license_key={0}&hardware_id={1}&device_name={2}&product=RPS_OBE",
                    Uri.EscapeDataString(licenseKey),
                    Uri.EscapeDataString(HardwareId),
                    Uri.EscapeDataString(Environment.MachineName));

                byte[] byteArray = Encoding.UTF8.GetBytes(postData);
                
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(ACTIVATE_URL);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                request.ContentLength = byteArray.Length;
                // 15-second timeout for the request; the background verification uses 10 seconds.
                request.Timeout = 15000;

                using (Stream dataStream = request.GetRequestStream()) {
                    dataStream.Write(byteArray, 0, byteArray.Length);
                }

                string resultJson = "";
                // GetResponse throws a WebException for non-success HTTP codes, so server-side
                // rejections with such codes are handled in the WebException branch below.
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse()) {
                    using (StreamReader reader = new StreamReader(response.GetResponseStream())) {
                        resultJson = reader.ReadToEnd();
                    }
                }

                System.Web.Script.Serialization.JavaScriptSerializer ser = new System.Web.Script.Serialization.JavaScriptSerializer();
                // JavaScriptSerializer maps a JSON object to a dictionary of object values, so
                // each field is read with ToString.
                Dictionary<string, object> map = ser.Deserialize<Dictionary<string, object>>(resultJson);

                if (map != null && map.ContainsKey("status") && map["status"].ToString() == "ACTIVE")
                {
                    LicenseData data = new LicenseData {
                        LicenseKey = licenseKey,
                        CustomerName = map.ContainsKey("customer_name") ? map["customer_name"].ToString() : "Customer SolleZo",
                        CustomerEmail = map.ContainsKey("customer_email") ? map["customer_email"].ToString() : "",
                        Tier = map.ContainsKey("tier") ? map["tier"].ToString() : "Dosen Profesional",
                        ExpiresAt = map.ContainsKey("expires_at") ? (map["expires_at"] == null ? "LIFETIME" : map["expires_at"].ToString()) : "LIFETIME",
                        SecurityToken = map.ContainsKey("security_token") ? map["security_token"].ToString() : "",
                        LastVerifiedUtc = DateTime.UtcNow,
                        HardwareId = HardwareId
                    };
                    SaveLocalLicense(data);
                    return new ActivationResult { Success = true, Message = "Aktivasi lisensi berhasil! Terima kasih telah menggunakan RPS OBE AI Generator resmi.", Status = LicenseStatus.LicensedActive };
                }
                else
                {
                    // Uses the server's "message" when the reply includes one; otherwise a generic
                    // failure text.
                    string msg = (map != null && map.ContainsKey("message")) ? map["message"].ToString() : "Gagal mengaktifkan lisensi.";
                    return new ActivationResult { Success = false, Message = msg, Status = Status };
                }
            }
            catch (WebException ex)
            {
                // The default text assumes no connection. If the error response has a JSON body
                // with "message", that message replaces it; failures while reading that body are
                // ignored.
                string err = "Tidak dapat terhubung ke server lisensi. Pastikan koneksi internet Anda aktif.";
                try {
                    if (ex.Response != null) {
                        using (StreamReader sr = new StreamReader(ex.Response.GetResponseStream())) {
                            string errJson = sr.ReadToEnd();
                            System.Web.Script.Serialization.JavaScriptSerializer ser = new System.Web.Script.Serialization.JavaScriptSerializer();
                            Dictionary<string, object> errMap = ser.Deserialize<Dictionary<string, object>>(errJson);
                            if (errMap != null && errMap.ContainsKey("message")) {
                                err = errMap["message"].ToString();
                            }
                        }
                    }
                } catch {}
                return new ActivationResult { Success = false, Message = err, Status = Status };
            }
            catch (Exception ex)
            {
                return new ActivationResult { Success = false, Message = "Terjadi kesalahan aktivasi: " + ex.Message, Status = Status };
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread from Initialize. An ACTIVE reply refreshes LastVerifiedUtc
        /// and possibly ExpiresAt, then rewrites the file; any other reply or failure leaves the
        /// stored license as it was.
        /// </summary>
        public static void VerifyOnline()
        {
            if (_license == null || string.IsNullOrEmpty(_license.LicenseKey)) return;
            try
            {
                string postData = string.Format("license_key={0}&hardware_id={1}&product=RPS_OBE",
                    Uri.EscapeDataString(_license.LicenseKey),
                    Uri.EscapeDataString(HardwareId));

                byte[] byteArray = Encoding.UTF8.GetBytes(postData);
                
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(VERIFY_URL);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                request.ContentLength = byteArray.Length;
                request.Timeout = 10000;

                using (Stream dataStream = request.GetRequestStream()) {
                    dataStream.Write(byteArray, 0, byteArray.Length);
                }

                string resultJson = "";
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse()) {
                    using (StreamReader reader = new StreamReader(response.GetResponseStream())) {
                        resultJson = reader.ReadToEnd();
                    }
                }

                System.Web.Script.Serialization.JavaScriptSerializer ser = new System.Web.Script.Serialization.JavaScriptSerializer();
                Dictionary<string, object> map = ser.Deserialize<Dictionary<string, object>>(resultJson);

                if (map != null && map.ContainsKey("status") && map["status"].ToString() == "ACTIVE")
                {
                    _license.LastVerifiedUtc = DateTime.UtcNow;
                    // A null expires_at keeps the previous value here, whereas Activate turns a
                    // null expiry into LIFETIME.
                    if (map.ContainsKey("expires_at") && map["expires_at"] != null) {
                        _license.ExpiresAt = map["expires_at"].ToString();
                    }
                    SaveLocalLicense(_license);
                }
            }
            catch { }
        }

        /// <summary>
        /// AES-encrypts the UTF-8 text with the key and IV built from the literals below and
        /// returns Base64. Empty input gives an empty string, which DecryptString maps back to
        /// empty.
        /// </summary>
        private static string EncryptString(string plainText)
        {
            if (string.IsNullOrEmpty(plainText)) return "";
            // Aes accepts only 16-, 24- or 32-byte keys and a 16-byte IV, so these literals must
            // keep those byte lengths, and the same values must appear in DecryptString.
            byte[] keyBytes = Encoding.UTF8.GetBytes("YOUR_AES_KEY_16B");
            byte[] ivBytes = Encoding.UTF8.GetBytes("YOUR_AES_IV__16B");
            using (Aes aes = Aes.Create()) {
                aes.Key = keyBytes;
                aes.IV = ivBytes;
                using (var ms = new MemoryStream()) {
                    using (var cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write)) {
                        byte[] data = Encoding.UTF8.GetBytes(plainText);
                        cs.Write(data, 0, data.Length);
                        // FlushFinalBlock writes the padded final block before the MemoryStream is
                        // read.
                        cs.FlushFinalBlock();
                    }
                    return Convert.ToBase64String(ms.ToArray());
                }
            }
        }

        /// <summary>
        /// Any failure, such as bad Base64, a different key or bad padding, returns an empty
        /// string, which callers treat as no data.
        /// </summary>
        private static string DecryptString(string cipherText)
        {
            if (string.IsNullOrEmpty(cipherText)) return "";
            try {
                byte[] keyBytes = Encoding.UTF8.GetBytes("YOUR_AES_KEY_16B");
                byte[] ivBytes = Encoding.UTF8.GetBytes("YOUR_AES_IV__16B");
                using (Aes aes = Aes.Create()) {
                    aes.Key = keyBytes;
                    aes.IV = ivBytes;
                    using (var ms = new MemoryStream(Convert.FromBase64String(cipherText)))
                    using (var cs = new CryptoStream(ms, aes.CreateDecryptor(), CryptoStreamMode.Read))
                    using (var sr = new StreamReader(cs)) {
                        return sr.ReadToEnd();
                    }
                }
            } catch { return ""; }
        }
    }
    #endregion
}
