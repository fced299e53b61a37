/*
 * Builds the main window in code: a header, a wrapping toolbar whose buttons and assessment menu
 * call handlers defined elsewhere in the form, eight tabs filled by their Build methods, and a
 * status strip, plus a helper that places a splitter by ratio.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Windows.Forms;
using System.Web.Script.Serialization;
using System.Reflection;

namespace RpsObeGenerator
{
    public partial class MainForm : Form
    {
        private void InitializeComponent()
        {
            this.Text = "RPS OBE AI Generator - Office Word Edition";
            this.Size = new Size(1220, 800);
            this.MinimumSize = new Size(1000, 680);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point);
            this.AllowDrop = true;

            this.DragEnter += new DragEventHandler(this.MainForm_DragEnter);
            this.DragDrop += new DragEventHandler(this.MainForm_DragDrop);

            try {
                using (System.IO.Stream mainIconStream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("app_icon.ico")) {
                    if (mainIconStream != null) {
                        this.Icon = new Icon(mainIconStream);
                    } else if (System.IO.File.Exists("app_icon.ico")) {
                        this.Icon = new Icon("app_icon.ico");
                    } else {
                        this.Icon = System.Drawing.SystemIcons.Application;
                    }
                }
            }
            catch { this.Icon = System.Drawing.SystemIcons.Application; }

            panelHeader = new Panel();
            panelHeader.Dock = DockStyle.Top;
            panelHeader.Height = 52;
            panelHeader.BackColor = Color.FromArgb(23, 37, 84);
            panelHeader.Padding = new Padding(16, 6, 16, 6);

            lblTitle = new Label();
            lblTitle.Text = "RPS OBE AI Generator — Kurikulum Berbasis Luaran";
            lblTitle.ForeColor = Color.White;
            lblTitle.Font = new Font("Segoe UI", 11F, FontStyle.Bold);
            lblTitle.AutoSize = true;
            lblTitle.Location = new Point(14, 8);

            lblSubtitle = new Label();
            lblSubtitle.Text = "Penyusunan Silabus & Asesmen Terstandar Kemendikbudristek • Integrasi Microsoft Word";
            lblSubtitle.ForeColor = Color.FromArgb(191, 219, 254);
            lblSubtitle.Font = new Font("Segoe UI", 8.5F, FontStyle.Regular);
            lblSubtitle.AutoSize = true;
            lblSubtitle.Location = new Point(16, 30);

            panelHeader.Controls.AddRange(new Control[] { lblTitle, lblSubtitle });

            panelToolbar = new Panel();
            panelToolbar.Dock = DockStyle.Top;
            panelToolbar.AutoSize = true;
            panelToolbar.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            panelToolbar.MinimumSize = new Size(0, 44);
            panelToolbar.BackColor = Color.FromArgb(248, 250, 252);
            panelToolbar.Padding = new Padding(8, 5, 8, 5);

            flowHeaderButtons = new FlowLayoutPanel();
            flowHeaderButtons.Dock = DockStyle.Fill;
            flowHeaderButtons.FlowDirection = FlowDirection.LeftToRight;
            flowHeaderButtons.WrapContents = true;
            flowHeaderButtons.AutoSize = true;
            flowHeaderButtons.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            flowHeaderButtons.BackColor = Color.Transparent;

            btnResetForm = new Button();
            btnResetForm.Text = "Mata Kuliah Baru";
            btnResetForm.Size = new Size(130, 32);
            btnResetForm.BackColor = Color.White;
            btnResetForm.ForeColor = Color.FromArgb(51, 65, 85);
            btnResetForm.FlatStyle = FlatStyle.Flat;
            btnResetForm.FlatAppearance.BorderColor = Color.FromArgb(203, 213, 225);
            btnResetForm.FlatAppearance.BorderSize = 1;
            btnResetForm.Font = new Font("Segoe UI", 8.5F, FontStyle.Bold);
            btnResetForm.Cursor = Cursors.Hand;
            btnResetForm.Margin = new Padding(2, 1, 4, 1);
            btnResetForm.Click += new EventHandler(this.BtnResetForm_Click);

            btnImportExcel = new Button();
            btnImportExcel.Text = "Impor Excel ▾";
            btnImportExcel.Size = new Size(115, 32);
            btnImportExcel.BackColor = Color.White;
            btnImportExcel.ForeColor = Color.FromArgb(51, 65, 85);
            btnImportExcel.FlatStyle = FlatStyle.Flat;
            btnImportExcel.FlatAppearance.BorderColor = Color.FromArgb(203, 213, 225);
            btnImportExcel.FlatAppearance.BorderSize = 1;
            btnImportExcel.Font = new Font("Segoe UI", 8.5F, FontStyle.Bold);
            btnImportExcel.Cursor = Cursors.Hand;
            btnImportExcel.Margin = new Padding(2, 1, 4, 1);
            btnImportExcel.Click += new EventHandler(this.BtnImportExcel_Click);

            btnLoadPreset = new Button();
            btnLoadPreset.Text = "Contoh Template ▾";
            btnLoadPreset.Size = new Size(140, 32);
            btnLoadPreset.BackColor = Color.White;
            btnLoadPreset.ForeColor = Color.FromArgb(51, 65, 85);
            btnLoadPreset.FlatStyle = FlatStyle.Flat;
            btnLoadPreset.FlatAppearance.BorderColor = Color.FromArgb(203, 213, 225);
            btnLoadPreset.FlatAppearance.BorderSize = 1;
            btnLoadPreset.Font = new Font("Segoe UI", 8.5F, FontStyle.Bold);
            btnLoadPreset.Cursor = Cursors.Hand;
            btnLoadPreset.Margin = new Padding(2, 1, 8, 1);
            btnLoadPreset.Click += new EventHandler(this.BtnLoadPreset_Click);

            btnRunAi = new Button();
            btnRunAi.Text = "Generate AI (RPS)";
            btnRunAi.Size = new Size(145, 32);
            btnRunAi.BackColor = Color.FromArgb(29, 78, 216);
            btnRunAi.ForeColor = Color.White;
            btnRunAi.FlatStyle = FlatStyle.Flat;
            btnRunAi.FlatAppearance.BorderSize = 0;
            btnRunAi.Font = new Font("Segoe UI", 9F, FontStyle.Bold);
            btnRunAi.Cursor = Cursors.Hand;
            btnRunAi.Margin = new Padding(2, 1, 8, 1);
            btnRunAi.Click += new EventHandler(this.BtnRunAi_Click);

            btnSaveDocx = new Button();
            btnSaveDocx.Text = "Simpan Word (.docx)";
            btnSaveDocx.Size = new Size(150, 32);
            btnSaveDocx.BackColor = Color.White;
            btnSaveDocx.ForeColor = Color.FromArgb(51, 65, 85);
            btnSaveDocx.FlatStyle = FlatStyle.Flat;
            btnSaveDocx.FlatAppearance.BorderColor = Color.FromArgb(203, 213, 225);
            btnSaveDocx.FlatAppearance.BorderSize = 1;
            btnSaveDocx.Font = new Font("Segoe UI", 8.5F, FontStyle.Bold);
            btnSaveDocx.Cursor = Cursors.Hand;
            btnSaveDocx.Margin = new Padding(2, 1, 4, 1);
            btnSaveDocx.Click += new EventHandler(this.BtnSaveDocx_Click);

            btnOpenWord = new Button();
            btnOpenWord.Text = "Buka di Word";
            btnOpenWord.Size = new Size(115, 32);
            btnOpenWord.BackColor = Color.White;
            btnOpenWord.ForeColor = Color.FromArgb(51, 65, 85);
            btnOpenWord.FlatStyle = FlatStyle.Flat;
            btnOpenWord.FlatAppearance.BorderColor = Color.FromArgb(203, 213, 225);
            btnOpenWord.FlatAppearance.BorderSize = 1;
            btnOpenWord.Font = new Font("Segoe UI", 8.5F, FontStyle.Bold);
            btnOpenWord.Cursor = Cursors.Hand;
            btnOpenWord.Margin = new Padding(2, 1, 4, 1);
            btnOpenWord.Click += new EventHandler(this.BtnOpenWord_Click);

            btnSaveToLibrary = new Button();
            btnSaveToLibrary.Text = "Simpan ke Library";
            btnSaveToLibrary.Size = new Size(140, 32);
            btnSaveToLibrary.BackColor = Color.White;
            btnSaveToLibrary.ForeColor = Color.FromArgb(51, 65, 85);
            btnSaveToLibrary.FlatStyle = FlatStyle.Flat;
            btnSaveToLibrary.FlatAppearance.BorderColor = Color.FromArgb(203, 213, 225);
            btnSaveToLibrary.FlatAppearance.BorderSize = 1;
            btnSaveToLibrary.Font = new Font("Segoe UI", 8.5F, FontStyle.Bold);
            btnSaveToLibrary.Cursor = Cursors.Hand;
            btnSaveToLibrary.Margin = new Padding(2, 1, 4, 1);
            btnSaveToLibrary.Click += new EventHandler(this.BtnSaveToLibrary_Click);

            btnOpenLibrary = new Button();
            btnOpenLibrary.Text = "Library RPS";
            btnOpenLibrary.Size = new Size(110, 32);
            btnOpenLibrary.BackColor = Color.White;
            btnOpenLibrary.ForeColor = Color.FromArgb(51, 65, 85);
            btnOpenLibrary.FlatStyle = FlatStyle.Flat;
            btnOpenLibrary.FlatAppearance.BorderColor = Color.FromArgb(203, 213, 225);
            btnOpenLibrary.FlatAppearance.BorderSize = 1;
            btnOpenLibrary.Font = new Font("Segoe UI", 8.5F, FontStyle.Bold);
            btnOpenLibrary.Cursor = Cursors.Hand;
            btnOpenLibrary.Margin = new Padding(2, 1, 4, 1);
            btnOpenLibrary.Click += new EventHandler(this.BtnOpenLibrary_Click);

            btnExportRps = new Button();
            btnExportRps.Text = "Ekspor Paket (.rps)";
            btnExportRps.Size = new Size(140, 32);
            btnExportRps.BackColor = Color.White;
            btnExportRps.ForeColor = Color.FromArgb(51, 65, 85);
            btnExportRps.FlatStyle = FlatStyle.Flat;
            btnExportRps.FlatAppearance.BorderColor = Color.FromArgb(203, 213, 225);
            btnExportRps.FlatAppearance.BorderSize = 1;
            btnExportRps.Font = new Font("Segoe UI", 8.5F, FontStyle.Bold);
            btnExportRps.Cursor = Cursors.Hand;
            btnExportRps.Margin = new Padding(2, 1, 4, 1);
            btnExportRps.Click += new EventHandler(this.BtnExportRps_Click);

            btnImportRps = new Button();
            btnImportRps.Text = "Impor Paket (.rps)";
            btnImportRps.Size = new Size(135, 32);
            btnImportRps.BackColor = Color.White;
            btnImportRps.ForeColor = Color.FromArgb(51, 65, 85);
            btnImportRps.FlatStyle = FlatStyle.Flat;
            btnImportRps.FlatAppearance.BorderColor = Color.FromArgb(203, 213, 225);
            btnImportRps.FlatAppearance.BorderSize = 1;
            btnImportRps.Font = new Font("Segoe UI", 8.5F, FontStyle.Bold);
            btnImportRps.Cursor = Cursors.Hand;
            btnImportRps.Margin = new Padding(2, 1, 6, 1);
            btnImportRps.Click += new EventHandler(this.BtnImportRps_Click);

            btnMakeExamToolbar = new Button();
            btnMakeExamToolbar.Text = "Modul Asesmen & Soal ▾";
            btnMakeExamToolbar.Size = new Size(190, 32);
            btnMakeExamToolbar.BackColor = Color.FromArgb(15, 118, 110);
            btnMakeExamToolbar.ForeColor = Color.White;
            btnMakeExamToolbar.FlatStyle = FlatStyle.Flat;
            btnMakeExamToolbar.FlatAppearance.BorderSize = 0;
            btnMakeExamToolbar.Font = new Font("Segoe UI", 8.5F, FontStyle.Bold);
            btnMakeExamToolbar.Cursor = Cursors.Hand;
            btnMakeExamToolbar.Margin = new Padding(2, 1, 4, 1);

            // Context Menu untuk Tombol Modul Asesmen & Soal
            ContextMenuStrip menuSoalToolbar = new ContextMenuStrip();
            menuSoalToolbar.Font = new Font("Segoe UI", 9F, FontStyle.Regular);

            // Header Kelompok
            ToolStripMenuItem titemHeaderToolbar = new ToolStripMenuItem("PILIH JENIS SOAL / EVALUASI:");
            titemHeaderToolbar.Enabled = false;
            titemHeaderToolbar.Font = new Font("Segoe UI", 8.5F, FontStyle.Bold);
            titemHeaderToolbar.ForeColor = Color.DimGray;
            menuSoalToolbar.Items.Add(titemHeaderToolbar);

            // UTS
            ToolStripMenuItem titemUtsToolbar = new ToolStripMenuItem("📝 Generate Soal UTS (Ujian Tengah Semester) ▸");
            titemUtsToolbar.Click += delegate(object s, EventArgs e) { QuickGenerateSoal("UTS", "Esai / Uraian Analitis (OBE)"); };
            ToolStripMenuItem submenuEsaiUtsToolbar = new ToolStripMenuItem("✍️ Bentuk Esai / Uraian Analitis (OBE)");
            submenuEsaiUtsToolbar.Click += delegate(object s, EventArgs e) { QuickGenerateSoal("UTS", "Esai / Uraian Analitis (OBE)"); };
            ToolStripMenuItem submenuPgUtsToolbar = new ToolStripMenuItem("🔘 Bentuk Pilihan Ganda (Multiple Choice)");
            submenuPgUtsToolbar.Click += delegate(object s, EventArgs e) { QuickGenerateSoal("UTS", "Pilihan Ganda (Multiple Choice)"); };
            ToolStripMenuItem submenuCampuranUtsToolbar = new ToolStripMenuItem("🔀 Bentuk Campuran (Pilihan Ganda + Esai)");
            submenuCampuranUtsToolbar.Click += delegate(object s, EventArgs e) { QuickGenerateSoal("UTS", "Campuran (Pilihan Ganda + Esai)"); };
            titemUtsToolbar.DropDownItems.AddRange(new ToolStripItem[] { submenuEsaiUtsToolbar, submenuPgUtsToolbar, submenuCampuranUtsToolbar });
            menuSoalToolbar.Items.Add(titemUtsToolbar);

            // UAS
            ToolStripMenuItem titemUasToolbar = new ToolStripMenuItem("📝 Generate Soal UAS (Ujian Akhir Semester) ▸");
            titemUasToolbar.Click += delegate(object s, EventArgs e) { QuickGenerateSoal("UAS", "Esai / Uraian Analitis (OBE)"); };
            ToolStripMenuItem submenuEsaiUasToolbar = new ToolStripMenuItem("✍️ Bentuk Esai / Uraian Analitis (OBE)");
            submenuEsaiUasToolbar.Click += delegate(object s, EventArgs e) { QuickGenerateSoal("UAS", "Esai / Uraian Analitis (OBE)"); };
            ToolStripMenuItem submenuPgUasToolbar = new ToolStripMenuItem("🔘 Bentuk Pilihan Ganda (Multiple Choice)");
            submenuPgUasToolbar.Click += delegate(object s, EventArgs e) { QuickGenerateSoal("UAS", "Pilihan Ganda (Multiple Choice)"); };
            ToolStripMenuItem submenuCampuranUasToolbar = new ToolStripMenuItem("🔀 Bentuk Campuran (Pilihan Ganda + Esai)");
            submenuCampuranUasToolbar.Click += delegate(object s, EventArgs e) { QuickGenerateSoal("UAS", "Campuran (Pilihan Ganda + Esai)"); };
            titemUasToolbar.DropDownItems.AddRange(new ToolStripItem[] { submenuEsaiUasToolbar, submenuPgUasToolbar, submenuCampuranUasToolbar });
            menuSoalToolbar.Items.Add(titemUasToolbar);

            // KUIS
            ToolStripMenuItem titemKuisToolbar = new ToolStripMenuItem("📝 Generate Soal Kuis Berkala");
            titemKuisToolbar.Click += delegate(object s, EventArgs e) { QuickGenerateSoal("Kuis", "Esai / Uraian Analitis (OBE)"); };
            menuSoalToolbar.Items.Add(titemKuisToolbar);

            menuSoalToolbar.Items.Add(new ToolStripSeparator());

            // TASK
            ToolStripMenuItem titemTask1Toolbar = new ToolStripMenuItem("📋 Generate Naskah Tugas 1 (Studi Kasus)");
            titemTask1Toolbar.Click += delegate(object s, EventArgs e) { QuickGenerateSoal("Tugas 1", "Esai / Uraian Analitis (OBE)"); };
            menuSoalToolbar.Items.Add(titemTask1Toolbar);

            ToolStripMenuItem titemTask2Toolbar = new ToolStripMenuItem("📋 Generate Naskah Tugas 2 (Proyek Terapan)");
            titemTask2Toolbar.Click += delegate(object s, EventArgs e) { QuickGenerateSoal("Tugas 2", "Esai / Uraian Analitis (OBE)"); };
            menuSoalToolbar.Items.Add(titemTask2Toolbar);

            ToolStripMenuItem titemTask3Toolbar = new ToolStripMenuItem("📋 Generate Naskah Tugas 3 (Portofolio)");
            titemTask3Toolbar.Click += delegate(object s, EventArgs e) { QuickGenerateSoal("Tugas 3", "Esai / Uraian Analitis (OBE)"); };
            menuSoalToolbar.Items.Add(titemTask3Toolbar);

            menuSoalToolbar.Items.Add(new ToolStripSeparator());

            // CONTROLS
            ToolStripMenuItem titemKisiKisiToolbar = new ToolStripMenuItem("📋 Lihat & Ekspor Kisi-Kisi Soal (OBE Blueprint)...");
            titemKisiKisiToolbar.Font = new Font("Segoe UI", 9F, FontStyle.Bold);
            titemKisiKisiToolbar.ForeColor = Color.FromArgb(13, 148, 136);
            titemKisiKisiToolbar.Click += delegate(object s, EventArgs e) { 
                tabControlMain.SelectedTab = tabSoal; 
                BtnKisiKisiSoal_Click(s, e); 
            };
            menuSoalToolbar.Items.Add(titemKisiKisiToolbar);

            ToolStripMenuItem titemManageSoalToolbar = new ToolStripMenuItem("🔍 Buka Tab 8 (Kelola Naskah Soal Lengkap)");
            titemManageSoalToolbar.Font = new Font("Segoe UI", 9F, FontStyle.Bold);
            titemManageSoalToolbar.Click += delegate(object s, EventArgs e) { 
                tabControlMain.SelectedTab = tabSoal; 
                AutoFillBobotFromRps(); 
            };
            menuSoalToolbar.Items.Add(titemManageSoalToolbar);

            btnMakeExamToolbar.Click += delegate(object sender, EventArgs e) {
                menuSoalToolbar.Show(btnMakeExamToolbar, new Point(0, btnMakeExamToolbar.Height));
            };

            LicenseManager.Initialize();
            btnLicenseToolbar = new Button();
            UpdateLicenseToolbarButton();
            btnLicenseToolbar.Size = new Size(130, 32);
            btnLicenseToolbar.FlatStyle = FlatStyle.Flat;
            btnLicenseToolbar.Font = new Font("Segoe UI", 8.5F, FontStyle.Bold);
            btnLicenseToolbar.Cursor = Cursors.Hand;
            btnLicenseToolbar.Margin = new Padding(2, 1, 4, 1);
            btnLicenseToolbar.Click += delegate(object sender, EventArgs e) {
                using (LicenseDialog dlg = new LicenseDialog()) {
                    dlg.ShowDialog(this);
                    UpdateLicenseToolbarButton();
                }
            };

            flowHeaderButtons.Controls.AddRange(new Control[] { 
                btnResetForm, btnImportExcel, btnLoadPreset, btnRunAi, btnSaveDocx, btnOpenWord, btnSaveToLibrary, btnOpenLibrary, btnExportRps, btnImportRps, btnMakeExamToolbar, btnLicenseToolbar 
            });
            panelToolbar.Controls.Add(flowHeaderButtons);

            tabControlMain = new TabControl();
            tabControlMain.Dock = DockStyle.Fill;
            tabControlMain.Padding = new Point(12, 6);

            tabIdentitas = new TabPage("1. Identitas & CPL / CPMK");
            tabBahanKajian = new TabPage("2. Bahan Kajian & Pustaka");
            tabMingguan = new TabPage("3. Rencana 16 Minggu");
            tabTugas = new TabPage("4. Rencana Tugas (RTM)");
            tabRubrik = new TabPage("5. Rubrik Penilaian Bloom");
            tabBobot = new TabPage("6. Matriks Bobot Nilai");
            tabWord = new TabPage("7. Integrasi Word & Panduan");
            tabSoal = new TabPage("8. Naskah Soal (Asesmen OBE)");

            BuildTabIdentitas();
            BuildTabBahanKajian();
            BuildTabMingguan();
            BuildTabTugas();
            BuildTabRubrik();
            BuildTabBobot();
            BuildTabWord();
            BuildTabSoal();

            tabControlMain.TabPages.AddRange(new TabPage[] { tabIdentitas, tabBahanKajian, tabMingguan, tabTugas, tabRubrik, tabBobot, tabWord, tabSoal });
            tabControlMain.SelectedIndexChanged += delegate(object s, EventArgs e) { 
                if (tabControlMain.SelectedTab == tabSoal) {
                    PopulateJenisAsesmenSoalOptions();
                }
            };

            statusStrip = new StatusStrip();
            statusLabel = new ToolStripStatusLabel("Siap.");
            statusLabel.Spring = true;
            statusLabel.TextAlign = ContentAlignment.MiddleLeft;
            progressBar = new ToolStripProgressBar();
            progressBar.Size = new Size(160, 16);
            progressBar.Visible = false;
            statusStrip.Items.AddRange(new ToolStripItem[] { statusLabel, progressBar });

            this.Controls.Add(tabControlMain);
            this.Controls.Add(panelToolbar);
            this.Controls.Add(panelHeader);
            this.Controls.Add(statusStrip);
        }

        private static void SafeSetSplitterDistance(SplitContainer split, double ratio)
        {
            if (split == null) return;
            try
            {
                if (split.Width > 200)
                {
                    int dist = (int)(split.Width * ratio);
                    int minD = split.Panel1MinSize + 20;
                    int maxD = split.Width - split.Panel2MinSize - 20;
                    // Skips the move when the splitter has no valid range or the ratio falls
                    // outside it; e.g. width 600, ratio 0.3 and minimum sizes of 25 give 180,
                    // which lies within 45..555.
                    if (maxD > minD && dist >= minD && dist <= maxD)
                    {
                        split.SplitterDistance = dist;
                    }
                }
            }
            catch { }
        }
    }
}
