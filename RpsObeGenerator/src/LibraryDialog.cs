/*
 * Lists the RPS documents saved in the local library in a read-only grid. From there the user can
 * search them, open one, open one to build an exam, export it, delete it or import a package.
 * LoadLibraryData fills _allItems from LibraryManager, FilterGrid narrows that list by the search
 * text, and RenderGrid repaints the rows and the count. Each action reads the file path from the
 * hidden column of the single selected row. A successful open fills SelectedRps and
 * TriggerMakeExam, then closes with OK so the caller can read them after ShowDialog.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace RpsObeGenerator
{
    public class LibraryDialog : Form
    {
        private DataGridView grid;
        private TextBox txtSearch;
        private Label lblCount;
        private Button btnLoad, btnMakeExam, btnDelete, btnExport, btnImport, btnClose;
        
        /// <summary>
        /// Set only when an open succeeds, and TriggerMakeExam is set at the same moment; any other
        /// way of closing leaves both at their defaults.
        /// </summary>
        public RpsData SelectedRps { get; private set; }
        public bool TriggerMakeExam { get; private set; }

        /// <summary>
        /// Unfiltered list from the last reload; FilterGrid always works from this copy, so
        /// clearing the search restores every row without rereading the disk.
        /// </summary>
        private List<LibraryItem> _allItems = new List<LibraryItem>();

        public LibraryDialog()
        {
            // InitializeComponent has to run first, because loading the data reads the search box
            // and writes to the grid and count label it creates.
            InitializeComponent();
            LoadLibraryData();
        }

        /// <summary>
        /// The Fill-docked grid is added before the three docked panels so that it takes only the
        /// space they leave free.
        /// </summary>
        private void InitializeComponent()
        {
            this.Text = "📚 Library Silabus & RPS Kurikulum OBE";
            this.Size = new Size(950, 560);
            this.StartPosition = FormStartPosition.CenterParent;
            this.Font = new Font("Segoe UI", 9F);
            this.BackColor = Color.FromArgb(249, 250, 251);

            // Header
            Panel panelHeader = new Panel
            {
                Dock = DockStyle.Top,
                Height = 65,
                BackColor = Color.FromArgb(30, 41, 59),
                Padding = new Padding(16, 12, 16, 12)
            };

            Label lblHeader = new Label
            {
                Text = "📚 REPOSITORI & LIBRARY RPS OBE",
                Font = new Font("Segoe UI", 12F, FontStyle.Bold),
                ForeColor = Color.White,
                Location = new Point(14, 10),
                AutoSize = true
            };

            Label lblSubHeader = new Label
            {
                Text = "Kelola, muat kembali, dan gunakan data RPS tersimpan sebagai basis pembuatan naskah soal asesmen (Tugas, Kuis, UTS, UAS).",
                Font = new Font("Segoe UI", 8.5F),
                ForeColor = Color.FromArgb(203, 213, 225),
                Location = new Point(15, 34),
                AutoSize = true
            };

            panelHeader.Controls.Add(lblHeader);
            panelHeader.Controls.Add(lblSubHeader);

            // Search panel & Toolbar
            Panel panelSearch = new Panel
            {
                Dock = DockStyle.Top,
                Height = 46,
                BackColor = Color.White,
                Padding = new Padding(12, 8, 12, 8)
            };

            Label lblSearch = new Label
            {
                Text = "🔍 Cari RPS:",
                Location = new Point(14, 13),
                AutoSize = true,
                Font = new Font("Segoe UI", 9F, FontStyle.Bold)
            };

            txtSearch = new TextBox
            {
                Location = new Point(105, 10),
                Size = new Size(260, 24)
            };
            txtSearch.TextChanged += (s, e) => FilterGrid(txtSearch.Text);

            btnImport = new Button
            {
                Text = "📥 Impor Paket .rps",
                Location = new Point(380, 8),
                Size = new Size(165, 28),
                BackColor = Color.FromArgb(243, 244, 246),
                FlatStyle = FlatStyle.Flat,
                Font = new Font("Segoe UI", 8.5F, FontStyle.Bold)
            };
            btnImport.Click += BtnImport_Click;

            lblCount = new Label
            {
                Location = new Point(560, 14),
                AutoSize = true,
                ForeColor = Color.FromArgb(100, 116, 139)
            };

            panelSearch.Controls.Add(lblSearch);
            panelSearch.Controls.Add(txtSearch);
            panelSearch.Controls.Add(btnImport);
            panelSearch.Controls.Add(lblCount);

            // Grid setup
            grid = new DataGridView
            {
                Dock = DockStyle.Fill,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                ReadOnly = true,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                MultiSelect = false,
                BackgroundColor = Color.White,
                BorderStyle = BorderStyle.None,
                RowHeadersVisible = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill
            };

            grid.Columns.Add("colKode", "Kode MK");
            grid.Columns["colKode"].FillWeight = 14;
            grid.Columns.Add("colNama", "Nama Mata Kuliah");
            grid.Columns["colNama"].FillWeight = 32;
            grid.Columns.Add("colProdi", "Program Studi");
            grid.Columns["colProdi"].FillWeight = 24;
            grid.Columns.Add("colSksSem", "SKS / Sem");
            grid.Columns["colSksSem"].FillWeight = 10;
            grid.Columns.Add("colCpmk", "CPMK");
            grid.Columns["colCpmk"].FillWeight = 8;
            grid.Columns.Add("colTgl", "Waktu Simpan");
            grid.Columns["colTgl"].FillWeight = 16;
            grid.Columns.Add("colPath", "FilePath");
            grid.Columns["colPath"].Visible = false;

            grid.CellDoubleClick += (s, e) => DoLoadSelectedRps(false);

            // Bottom Buttons panel
            Panel panelButtons = new Panel
            {
                Dock = DockStyle.Bottom,
                Height = 56,
                BackColor = Color.White,
                Padding = new Padding(12)
            };

            btnLoad = new Button
            {
                Text = "📂 Buka / Muat RPS Ini",
                Location = new Point(14, 12),
                Size = new Size(170, 32),
                BackColor = Color.FromArgb(37, 99, 235),
                ForeColor = Color.White,
                FlatStyle = FlatStyle.Flat,
                Font = new Font("Segoe UI", 9F, FontStyle.Bold),
                Cursor = Cursors.Hand
            };
            btnLoad.Click += (s, e) => DoLoadSelectedRps(false);

            btnMakeExam = new Button
            {
                Text = "📝 Buat Soal Ujian (UTS/UAS/Tugas)",
                Location = new Point(194, 12),
                Size = new Size(245, 32),
                BackColor = Color.FromArgb(16, 185, 129),
                ForeColor = Color.White,
                FlatStyle = FlatStyle.Flat,
                Font = new Font("Segoe UI", 9F, FontStyle.Bold),
                Cursor = Cursors.Hand
            };
            btnMakeExam.Click += (s, e) => DoLoadSelectedRps(true);

            btnExport = new Button
            {
                Text = "📤 Ekspor Paket (.rps)",
                Location = new Point(430, 12),
                Size = new Size(145, 32),
                BackColor = Color.FromArgb(243, 244, 246),
                FlatStyle = FlatStyle.Flat,
                Font = new Font("Segoe UI", 8.5F)
            };
            btnExport.Click += BtnExport_Click;

            btnDelete = new Button
            {
                Text = "🗑️ Hapus",
                Location = new Point(585, 12),
                Size = new Size(95, 32),
                BackColor = Color.FromArgb(254, 242, 242),
                ForeColor = Color.FromArgb(220, 38, 38),
                FlatStyle = FlatStyle.Flat,
                Font = new Font("Segoe UI", 8.5F, FontStyle.Bold)
            };
            btnDelete.FlatAppearance.BorderColor = Color.FromArgb(254, 202, 202);
            btnDelete.Click += BtnDelete_Click;

            btnClose = new Button
            {
                Text = "Tutup",
                Location = new Point(810, 12),
                Size = new Size(100, 32),
                Anchor = AnchorStyles.Top | AnchorStyles.Right,
                BackColor = Color.FromArgb(243, 244, 246),
                FlatStyle = FlatStyle.Flat
            };
            btnClose.Click += (s, e) => this.Close();

            panelButtons.Controls.Add(btnLoad);
            panelButtons.Controls.Add(btnMakeExam);
            panelButtons.Controls.Add(btnExport);
            panelButtons.Controls.Add(btnDelete);
            panelButtons.Controls.Add(btnClose);

            this.Controls.Add(grid);
            this.Controls.Add(panelSearch);
            this.Controls.Add(panelHeader);
            this.Controls.Add(panelButtons);
        }

        private void LoadLibraryData()
        {
            _allItems = LibraryManager.GetSavedRpsList();
            // Any search text still in the box stays applied after a reload.
            FilterGrid(txtSearch.Text);
        }

        /// <summary>
        /// Rebuilds every row from the given list; the SKS cell reads like "3 SKS / S4", and the
        /// last value goes into the hidden path column that the handlers read back.
        /// </summary>
        private void RenderGrid(List<LibraryItem> items)
        {
            grid.Rows.Clear();
            foreach (var item in items)
            {
                grid.Rows.Add(
                    item.KodeMK,
                    item.NamaMK,
                    item.ProgramStudi,
                    item.BobotSKS + " SKS / S" + item.Semester,
                    item.JumlahCpmk + " CPMK",
                    item.TanggalSimpan.ToString("dd/MM/yyyy HH:mm"),
                    item.FilePath
                );
            }
            lblCount.Text = "Menampilkan " + items.Count + " dokumen RPS di Library";
        }

        private void FilterGrid(string keyword)
        {
            // Blank or whitespace-only text shows the whole library.
            if (string.IsNullOrWhiteSpace(keyword)) { RenderGrid(_allItems); return; }
            keyword = keyword.ToLower();
            // Case-insensitive substring match on name, code or study program, where a null field
            // never matches; for example "data" keeps a course named "Basis Data".
            var filtered = _allItems.FindAll(x =>
                (x.NamaMK != null && x.NamaMK.ToLower().Contains(keyword)) ||
                (x.KodeMK != null && x.KodeMK.ToLower().Contains(keyword)) ||
                (x.ProgramStudi != null && x.ProgramStudi.ToLower().Contains(keyword))
            );
            RenderGrid(filtered);
        }

        private void DoLoadSelectedRps(bool makeExam)
        {
            if (grid.SelectedRows.Count == 0)
            {
                MessageBox.Show("Silakan pilih salah satu mata kuliah di tabel terlebih dahulu.", "Pilih RPS", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // The file is read again from disk instead of coming from the cached item, so an entry
            // that was deleted or damaged since the last reload ends in the error message below.
            string path = (grid.SelectedRows[0].Cells["colPath"].Value ?? "").ToString();
            var rps = LibraryManager.LoadRps(path);
            if (rps == null)
            {
                MessageBox.Show("Gagal membaca file RPS dari library.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            this.SelectedRps = rps;
            this.TriggerMakeExam = makeExam;
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void BtnDelete_Click(object sender, EventArgs e)
        {
            if (grid.SelectedRows.Count == 0) return;
            string nama = (grid.SelectedRows[0].Cells["colNama"].Value ?? "").ToString();
            string path = (grid.SelectedRows[0].Cells["colPath"].Value ?? "").ToString();

            if (MessageBox.Show("Apakah Anda yakin ingin menghapus RPS '" + nama + "' dari library?", "Konfirmasi Hapus", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                // DeleteRps's result is not checked; the list reloads either way, so a file that
                // could not be removed just stays in the grid.
                LibraryManager.DeleteRps(path);
                LoadLibraryData();
            }
        }

        private void BtnExport_Click(object sender, EventArgs e)
        {
            if (grid.SelectedRows.Count == 0) return;
            string path = (grid.SelectedRows[0].Cells["colPath"].Value ?? "").ToString();
            var rps = LibraryManager.LoadRps(path);
            // A file that no longer loads ends the export without any message.
            if (rps == null) return;

            using (SaveFileDialog sfd = new SaveFileDialog())
            {
                sfd.Filter = "Paket Berkas RPS OBE (*.rps)|*.rps|Berkas JSON RPS (*.rps.json)|*.rps.json|Semua File (*.*)|*.*";
                sfd.DefaultExt = "rps";
                sfd.FileName = (rps.KodeMK ?? "MK") + "_" + (rps.NamaMK ?? "RPS") + ".rps";

                if (sfd.ShowDialog() == DialogResult.OK)
                {
                    // No question set is passed, so the package holds only the RPS data.
                    LibraryManager.ExportPackage(rps, null, sfd.FileName);
                    MessageBox.Show("Paket berkas RPS berhasil diekspor!\n\nBerkas ini dapat dipindahkan via flashdisk atau drive dan dipasang di laptop mana pun.", "Ekspor Berhasil", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        private void BtnImport_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog ofd = new OpenFileDialog())
            {
                ofd.Filter = "Semua Format Paket RPS (*.rps;*.rps.json;*.json)|*.rps;*.rps.json;*.json|Paket Berkas RPS OBE (*.rps)|*.rps|Berkas JSON RPS (*.rps.json)|*.rps.json|Semua File (*.*)|*.*";
                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    NaskahSoalData naskah;
                    // A question set inside the package is read into naskah but not kept; only the
                    // RPS goes into the library.
                    var importedRps = LibraryManager.ImportPackage(ofd.FileName, out naskah);
                    if (importedRps != null)
                    {
                        // SaveRps names the file after the course code and name, so importing a
                        // course with the same code and name as an existing one replaces that
                        // file.
                        LibraryManager.SaveRps(importedRps);
                        LoadLibraryData();
                        MessageBox.Show("RPS '" + importedRps.NamaMK + "' berhasil diimpor dan dipasang ke dalam Library laptop ini!", "Impor Sukses", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    else
                    {
                        MessageBox.Show("File tidak valid atau struktur data RPS tidak cocok.", "Gagal Impor", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }
    }
}
