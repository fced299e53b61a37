/*
 * Builds the rubric, weight and Word tabs of the main form and moves data between the `_rps` model
 * and their grids and selectors. The rubric grid is filled from `_rps.RubrikList`, filtered by the
 * category picked in its combo box. The weight grid gets one column per CPMK in `_rps.CpmkList`
 * and one row per `BobotPenilaianList` entry, generating that list when it is empty. Each cell
 * edit re-totals the weights into two status labels. `SyncCpmkToAllTabs` copies the CPMK grid back
 * into the model, then rebuilds the CPMK quick-pick combo and the weight grid. The `Build*`
 * methods must run before the refresh, bind and recalc methods, because they create the controls
 * those methods use.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace RpsObeGenerator
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Fills the task combo with one entry per `TugasList` item and selects `selectIndex`
        /// clamped into range. The zero-based combo index is passed to `BindTugasDetail` plus one.
        /// With an empty or null list nothing is selected and `BindTugasDetail` is not called.
        /// </summary>
        private void RefreshTugasSelector(int selectIndex)
        {
            // Clearing first keeps repeated calls from stacking duplicate entries.
            cmbTugasSelector.Items.Clear();
            if (_rps.TugasList != null)
            {
                for (int i = 0; i < _rps.TugasList.Count; i++)
                {
                    TugasItem t = _rps.TugasList[i];
                    cmbTugasSelector.Items.Add(string.Format("Tugas {0}: {1}", t.Nomor, t.Judul));
                }
            }
            if (cmbTugasSelector.Items.Count > 0)
            {
                // Example: 3 tasks and selectIndex 7 clamp to index 2, so `BindTugasDetail(3)`
                // runs; a negative selectIndex becomes 0.
                cmbTugasSelector.SelectedIndex = Math.Max(0, Math.Min(selectIndex, cmbTugasSelector.Items.Count - 1));
                BindTugasDetail(cmbTugasSelector.SelectedIndex + 1);
            }
        }

        /// <summary>
        /// Creates the category picker panel and the eight-column rubric grid. The grid stays empty
        /// until the picker's selection changes.
        /// </summary>
        private void BuildTabRubrik()
        {
            tabRubrik.Padding = new Padding(12);

            Panel topR = new Panel { Dock = DockStyle.Top, Height = 45 };
            Label lblRSel = new Label { Text = "Pilih Komponen Rubrik Penilaian Taksonomi Bloom:", Location = new Point(0, 10), AutoSize = true, Font = new Font("Segoe UI", 10, FontStyle.Bold) };
            cmbRubrikSelector = new ComboBox
            {
                Location = new Point(345, 7), Size = new Size(180, 26), DropDownStyle = ComboBoxStyle.DropDownList,
                Font = new Font("Segoe UI", 9.5f)
            };
            // These four entries are a starting set only; `RefreshRubrikSelector` replaces them
            // with one entry per target task plus UTS and UAS.
            cmbRubrikSelector.Items.AddRange(new object[] { "TUGAS I", "TUGAS II", "UTS", "UAS" });
            // The index is set before the handler below is attached, so no bind runs yet;
            // `gridRubrik` is only created further down and would still be null here.
            cmbRubrikSelector.SelectedIndex = 0;
            cmbRubrikSelector.SelectedIndexChanged += (s, e) => BindRubrikGrid(cmbRubrikSelector.SelectedItem.ToString());
            topR.Controls.AddRange(new Control[] { lblRSel, cmbRubrikSelector });

            gridRubrik = new DataGridView();
            gridRubrik.Dock = DockStyle.Fill;
            gridRubrik.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            gridRubrik.AllowUserToAddRows = false;
            gridRubrik.DefaultCellStyle.WrapMode = DataGridViewTriState.True;
            gridRubrik.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCellsExceptHeaders;
            // Rows start at 55 pixels, and the all-cells row autosizing lets them grow to fit
            // wrapped descriptor text.
            gridRubrik.RowTemplate.Height = 55;
            // The fill weights 4+16+8+20+16+14+14+8 sum to 100, so each reads as a percentage
            // share of the grid width.
            gridRubrik.Columns.Add("colRNo", "No.");
            gridRubrik.Columns["colRNo"].FillWeight = 4f;
            gridRubrik.Columns.Add("colRPoin", "Poin Penilaian");
            gridRubrik.Columns["colRPoin"].FillWeight = 16f;
            gridRubrik.Columns.Add("colRCpmk", "CPMK");
            gridRubrik.Columns["colRCpmk"].FillWeight = 8f;
            gridRubrik.Columns.Add("colRSangat", "Sangat Kompeten (80-100)");
            gridRubrik.Columns["colRSangat"].FillWeight = 20f;
            gridRubrik.Columns.Add("colRKompeten", "Kompeten (70-79)");
            gridRubrik.Columns["colRKompeten"].FillWeight = 16f;
            gridRubrik.Columns.Add("colRCukup", "Cukup (60-69)");
            gridRubrik.Columns["colRCukup"].FillWeight = 14f;
            gridRubrik.Columns.Add("colRKurang", "Kurang (<60)");
            gridRubrik.Columns["colRKurang"].FillWeight = 14f;
            gridRubrik.Columns.Add("colRBobot", "Bobot %");
            gridRubrik.Columns["colRBobot"].FillWeight = 8f;

            // The grid is added before the top panel; docking lays out later-added controls first,
            // so the panel takes the top strip and the grid fills the rest.
            tabRubrik.Controls.Add(gridRubrik);
            tabRubrik.Controls.Add(topR);
        }

        /// <summary>
        /// Rebuilds the picker as "TUGAS I" up to "TUGAS n" followed by UTS and UAS, where n is
        /// `_rps.TargetJumlahTugas` when positive, else the numeric control's value, and at least
        /// 1. Example: a target of 0 with the control at 2 gives four entries: TUGAS I, TUGAS II,
        /// UTS, UAS.
        /// </summary>
        private void RefreshRubrikSelector()
        {
            // Guards calls made before `BuildTabRubrik` has created the combo.
            if (cmbRubrikSelector == null) return;
            // The current text is captured before `Clear` drops the selection, so it can be
            // restored afterwards.
            string currentSel = cmbRubrikSelector.SelectedItem != null ? cmbRubrikSelector.SelectedItem.ToString() : "TUGAS I";
            cmbRubrikSelector.Items.Clear();

            int jumlahTugas = (_rps != null && _rps.TargetJumlahTugas > 0) ? _rps.TargetJumlahTugas : (int)numJumlahTugas.Value;
            if (jumlahTugas < 1) jumlahTugas = 1;

            for (int i = 1; i <= jumlahTugas; i++)
            {
                cmbRubrikSelector.Items.Add("TUGAS " + DocxGenerator.ToRoman(i));
            }
            cmbRubrikSelector.Items.Add("UTS");
            cmbRubrikSelector.Items.Add("UAS");

            // The previous choice is kept when it still exists; otherwise the first entry is
            // selected. Example: "TUGAS III" after shrinking to two tasks falls back to "TUGAS I".
            // Either assignment raises the selection handler, which rebinds the grid.
            if (cmbRubrikSelector.Items.Contains(currentSel)) cmbRubrikSelector.SelectedItem = currentSel;
            else if (cmbRubrikSelector.Items.Count > 0) cmbRubrikSelector.SelectedIndex = 0;
        }

        /// <summary>
        /// Shows every rubric item whose Kategori equals the given text, ignoring case, or contains
        /// it anywhere. For example, "UTS" also matches a Kategori of "Rubrik UTS".
        /// </summary>
        private void BindRubrikGrid(string kategori)
        {
            gridRubrik.Rows.Clear();
            if (_rps.RubrikList == null) return;
            foreach (RubrikItem r in _rps.RubrikList)
            {
                if (string.Equals(r.Kategori, kategori, StringComparison.OrdinalIgnoreCase) || r.Kategori.IndexOf(kategori, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    // Values are added positionally and must follow the column order created in
                    // `BuildTabRubrik`.
                    gridRubrik.Rows.Add(r.Nomor, r.PoinPenilaian, r.Cpmk, r.SangatKompeten, r.Kompeten, r.CukupKompeten, r.KurangKompeten, r.Bobot);
                }
            }
        }

        /// <summary>
        /// Creates the weight tab. The grid gets no columns here; `RebuildBobotGrid` adds them. The
        /// two labels start with passing text until `RecalcTotalBobot` overwrites it.
        /// </summary>
        private void BuildTabBobot()
        {
            tabBobot.Padding = new Padding(12);

            Label lblDesc = new Label
            {
                Text = "Matriks Bobot Penilaian per Komponen Asesmen terhadap CPMK (Dinamis & Total Wajib 100%):",
                Font = new Font("Segoe UI", 10, FontStyle.Bold),
                Dock = DockStyle.Top, Height = 32
            };

            gridBobot = new DataGridView();
            gridBobot.Dock = DockStyle.Fill;
            gridBobot.AllowUserToAddRows = false;
            gridBobot.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            // Each edited cell re-totals the whole grid, so the labels follow manual weight
            // changes immediately.
            gridBobot.CellValueChanged += (s, e) => RecalcTotalBobot();

            Panel botF = new Panel { Dock = DockStyle.Bottom, Height = 74 };
            lblTotalBobot = new Label { Text = "Total Bobot Penilaian: 100% [VALID SESUAI STANDAR OBE]", Font = new Font("Segoe UI", 9.5f, FontStyle.Bold), ForeColor = Color.FromArgb(16, 185, 129), Location = new Point(10, 10), AutoSize = true };
            lblIku7 = new Label
            {
                Text = "Kepatuhan IKU 7 (Partisipatif & Proyek): 50% [MEMENUHI ANJURAN KEMENDIKBUD ≥50%]",
                Font = new Font("Segoe UI", 8.5f, FontStyle.Bold), ForeColor = Color.FromArgb(16, 185, 129),
                Location = new Point(10, 42), AutoSize = true
            };

            btnAutoBalanceBobot = new Button
            {
                Text = "⚡ Seimbangkan Bobot (100%)",
                Location = new Point(480, 8), Size = new Size(245, 32),
                BackColor = Color.FromArgb(240, 253, 250), ForeColor = Color.FromArgb(13, 148, 136), FlatStyle = FlatStyle.Flat,
                Font = new Font("Segoe UI", 8.5f, FontStyle.Bold), Cursor = Cursors.Hand
            };
            btnAutoBalanceBobot.FlatAppearance.BorderColor = Color.FromArgb(45, 212, 191);
            // `SaveUiToData` runs first so the CPMK list, task target and quiz flag in `_rps`
            // reflect the UI before new weights are generated. The generated list replaces the old
            // one outright, and the grid is then rebuilt from it.
            btnAutoBalanceBobot.Click += (s, e) => {
                SaveUiToData();
                // `TargetJumlahTugas` is passed unchanged here, whereas `RebuildBobotGrid`
                // substitutes 3 when it is not positive.
                _rps.BobotPenilaianList = AiEngine.GenerateBobotPenilaian(_rps.CpmkList, _rps.TargetJumlahTugas, _rps.SertakanKuis);
                RebuildBobotGrid();
                // The fallback of 3 when `CpmkList` is null matches the placeholder column count
                // used by `RebuildBobotGrid`.
                MessageBox.Show("Matriks bobot penilaian telah diseimbangkan secara otomatis tepat 100% untuk " + (_rps.CpmkList != null ? _rps.CpmkList.Count : 3) + " CPMK (Target " + _rps.TargetJumlahTugas + " Tugas" + (_rps.SertakanKuis ? " + Kuis" : "") + ")!", "Bobot Diseimbangkan", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            };

            btnExportGradingSheet = new Button
            {
                Text = "📊 Ekspor Form Nilai OBE (.xlsx)",
                Location = new Point(735, 8), Size = new Size(255, 32),
                BackColor = Color.FromArgb(238, 242, 255), ForeColor = Color.FromArgb(79, 70, 229), FlatStyle = FlatStyle.Flat,
                Font = new Font("Segoe UI", 8.5f, FontStyle.Bold), Cursor = Cursors.Hand
            };
            btnExportGradingSheet.FlatAppearance.BorderColor = Color.FromArgb(165, 180, 252);
            btnExportGradingSheet.Click += BtnExportGradingSheet_Click;

            botF.Controls.AddRange(new Control[] { lblTotalBobot, lblIku7, btnAutoBalanceBobot, btnExportGradingSheet });

            // The bottom panel and heading are added after the grid, so both are docked first and
            // the grid fills the space between them.
            tabBobot.Controls.Add(gridBobot);
            tabBobot.Controls.Add(lblDesc);
            tabBobot.Controls.Add(botF);
        }

        /// <summary>
        /// Columns are rebuilt on every call because the CPMK count can change. There are two fixed
        /// columns, then one per CPMK. When the list is null or empty, three placeholder columns
        /// "CPMK 1" to "CPMK 3" are used instead.
        /// </summary>
        private void RebuildBobotGrid()
        {
            gridBobot.Columns.Clear();
            gridBobot.Rows.Clear();

            // Kolom pertama: Bentuk Penilaian
            gridBobot.Columns.Add("colBBentuk", "Bentuk Penilaian");
            gridBobot.Columns["colBBentuk"].FillWeight = 32f;

            // Kolom kedua: Bobot Total
            gridBobot.Columns.Add("colBBobot", "Bobot Total %");
            gridBobot.Columns["colBBobot"].FillWeight = 16f;

            // Kolom dinamis per CPMK aktual
            List<CpmkItem> cpmks = _rps.CpmkList;
            int numCpmk = (cpmks != null && cpmks.Count > 0) ? cpmks.Count : 3;
            // The dynamic columns share about 52 weight units, using integer division and a floor
            // of 8. Example: 4 CPMK give 13 each, 3 give 17, and 8 give 6, which is raised to 8.
            int colW = Math.Max(8, 52 / numCpmk);

            for (int i = 0; i < numCpmk; i++)
            {
                string hdr = (cpmks != null && i < cpmks.Count) ? cpmks[i].Kode : "CPMK " + (i + 1);
                // Column names use the one-based position, which is the same index later passed to
                // `GetCpmkVal`.
                string colName = "colBCPMK_" + (i + 1);
                gridBobot.Columns.Add(colName, hdr);
                gridBobot.Columns[colName].FillWeight = colW;
                if (cpmks != null && i < cpmks.Count)
                {
                    gridBobot.Columns[colName].ToolTipText = cpmks[i].Deskripsi;
                }
            }

            // Jika bobot belum di-generate, generate otomatis
            if (_rps.BobotPenilaianList == null || _rps.BobotPenilaianList.Count == 0)
            {
                // The generated list is stored back into `_rps`, so later rebuilds reuse it
                // instead of regenerating it. Three tasks are assumed when the target is not
                // positive.
                int jumlahTugas = (_rps.TargetJumlahTugas > 0) ? _rps.TargetJumlahTugas : 3;
                _rps.BobotPenilaianList = AiEngine.GenerateBobotPenilaian(_rps.CpmkList, jumlahTugas, _rps.SertakanKuis);
            }

            foreach (BobotItem b in _rps.BobotPenilaianList)
            {
                List<object> rowVals = new List<object>();
                rowVals.Add(b.BentukPenilaian);
                // The total is shown with a "%" suffix, which `RecalcTotalBobot` strips before
                // parsing. A per-CPMK value of zero or less is shown as "-".
                rowVals.Add(b.BobotTotal + "%");
                for (int i = 1; i <= numCpmk; i++)
                {
                    int val = b.GetCpmkVal(i);
                    rowVals.Add(val > 0 ? val.ToString() : "-");
                }
                gridBobot.Rows.Add(rowVals.ToArray());
            }
            // Called explicitly so the labels match the newly loaded rows.
            RecalcTotalBobot();
        }

        /// <summary>
        /// Sums the second column of every row after removing "%". Cells that do not parse as an
        /// integer, such as blanks or "12.5", add nothing. Rows whose lowercased form name contains
        /// one of the listed keywords also count toward the participatory sum. Example: Tugas 1 at
        /// 20, Tugas 2 at 20, UTS at 25 and UAS at 35 give a total of 100 (green) and a
        /// participatory sum of 40 (orange).
        /// </summary>
        private void RecalcTotalBobot()
        {
            int total = 0;
            int pctPartisipatifProject = 0;
            foreach (DataGridViewRow r in gridBobot.Rows)
            {
                // Skips rows that have no weight column to read.
                if (r.Cells.Count > 1)
                {
                    string bentuk = ((r.Cells[0].Value ?? "").ToString()).ToLower();
                    int v;
                    if (int.TryParse((r.Cells[1].Value ?? "").ToString().Replace("%", "").Trim(), out v))
                    {
                        total += v;
                        // These are plain substring checks, so for example any form name
                        // containing "tugas" counts, whatever else it says.
                        if (bentuk.Contains("partisipasi") || bentuk.Contains("kehadiran") || bentuk.Contains("tugas")
                            || bentuk.Contains("proyek") || bentuk.Contains("project") || bentuk.Contains("case") || bentuk.Contains("studi kasus"))
                        {
                            pctPartisipatifProject += v;
                        }
                    }
                }
            }
            // Only exactly 100 is shown as valid; 99 or 101 both turn the label red with the
            // warning text.
            if (total == 100)
            {
                lblTotalBobot.Text = "Total Bobot Penilaian: 100% [VALID SESUAI STANDAR OBE]";
                lblTotalBobot.ForeColor = Color.FromArgb(16, 185, 129);
            }
            else
            {
                lblTotalBobot.Text = "Total Bobot Penilaian: " + total + "% (Peringatan: Total harus tepat 100%)";
                lblTotalBobot.ForeColor = Color.FromArgb(220, 38, 38);
            }

            // `lblIku7` is null-checked but `lblTotalBobot` is not, so `BuildTabBobot` must have
            // run before this method.
            if (lblIku7 != null)
            {
                if (pctPartisipatifProject >= 50)
                {
                    lblIku7.Text = string.Format("Kepatuhan IKU 7 Kemendikbud (Partisipatif & Proyek): {0}% [MEMENUHI TARGET KEMENDIKBUD ≥50%]", pctPartisipatifProject);
                    lblIku7.ForeColor = Color.FromArgb(16, 185, 129);
                }
                else
                {
                    lblIku7.Text = string.Format("Kepatuhan IKU 7 Kemendikbud (Partisipatif & Proyek): {0}% (Anjuran Kemendikbud: Target bobot ≥50%)", pctPartisipatifProject);
                    lblIku7.ForeColor = Color.FromArgb(234, 88, 12);
                }
            }
        }

        /// <summary>
        /// Replaces the contents of `_rps.CpmkList` in place with the CPMK grid rows, reading
        /// columns 0 to 2 as code, description and CPL. It then refreshes the dependent controls.
        /// `_rps.CpmkList` must be non-null, because it is cleared directly.
        /// </summary>
        private void SyncCpmkToAllTabs()
        {
            if (_rps == null) return;
            _rps.CpmkList.Clear();
            foreach (DataGridViewRow r in gridCpmk.Rows)
            {
                string kode = (r.Cells[0].Value ?? "").ToString().Trim();
                string deskripsi = (r.Cells[1].Value ?? "").ToString().Trim();
                string cpl = (r.Cells[2].Value ?? "").ToString().Trim();
                // A row is kept when it has a code or a description; rows with only a CPL, or with
                // all cells empty, are dropped.
                if (!string.IsNullOrEmpty(kode) || !string.IsNullOrEmpty(deskripsi))
                {
                    _rps.CpmkList.Add(new CpmkItem(kode, deskripsi, cpl));
                }
            }

            if (cmbTugasCpmkQuick != null)
            {
                cmbTugasCpmkQuick.Items.Clear();
                // Index 0 is a prompt entry. Example: codes A, B and C give the prompt, A, B, C,
                // "A & B" and "Semua CPMK (A, B, C)", six entries in all, with the prompt
                // selected.
                cmbTugasCpmkQuick.Items.Add("-- Pilih Sasaran CPMK --");
                foreach (CpmkItem cp in _rps.CpmkList)
                {
                    cmbTugasCpmkQuick.Items.Add(cp.Kode);
                }
                if (_rps.CpmkList.Count >= 2) cmbTugasCpmkQuick.Items.Add(_rps.CpmkList[0].Kode + " & " + _rps.CpmkList[1].Kode);
                if (_rps.CpmkList.Count >= 3) cmbTugasCpmkQuick.Items.Add("Semua CPMK (" + string.Join(", ", _rps.CpmkList.ConvertAll(x => x.Kode).ToArray()) + ")");
                cmbTugasCpmkQuick.SelectedIndex = 0;
            }

            // `BobotPenilaianList` is not cleared here. Existing weights are redrawn against the
            // new columns by position and are only regenerated when the list is empty.
            RebuildBobotGrid();
            PopulateJenisAsesmenSoalOptions();
        }

        /// <summary>
        /// Sets the status label to green or amber depending on the COM check. It needs
        /// `lblWordStatus`, which is created in `BuildTabWord`.
        /// </summary>
        private void CheckWordInstallation()
        {
            bool installed = WordIntegration.IsWordInstalled();
            if (installed) {
                lblWordStatus.Text = "✅ Microsoft Office Word Terdeteksi Aktif di Laptop Ini.";
                lblWordStatus.ForeColor = Color.FromArgb(16, 185, 129);
            } else {
                lblWordStatus.Text = "ℹ\uFE0F Microsoft Word tidak terdeteksi via COM (File .docx tetap dapat dibuka dengan aplikasi Office).";
                lblWordStatus.ForeColor = Color.FromArgb(217, 119, 6);
            }
        }

        /// <summary>
        /// Creates the top panel with the status label, the two action buttons in a flow panel and
        /// a heading. Below it, a read-only guide fills the rest of the tab.
        /// </summary>
        private void BuildTabWord()
        {
            tabWord.Padding = new Padding(16);

            Panel wrapW = new Panel { Dock = DockStyle.Top, Height = 135 };
            lblWordStatus = new Label { Text = "Memeriksa status Microsoft Word...", Font = new Font("Segoe UI", 10.5f, FontStyle.Bold), Location = new Point(10, 10), AutoSize = true };

            FlowLayoutPanel wordButtons = new FlowLayoutPanel { Location = new Point(10, 42), Height = 44, AutoSize = true };
            btnInstallAddin = new Button
            {
                Text = "🔗 Pasang Ribbon Add-In ke Office Word",
                Size = new Size(295, 36),
                BackColor = Color.FromArgb(30, 58, 138), ForeColor = Color.White, FlatStyle = FlatStyle.Flat,
                Font = new Font("Segoe UI", 9, FontStyle.Bold), Cursor = Cursors.Hand
            };
            // The running executable's path is handed to the installer. Its out message is shown
            // as information on success or as a warning on failure.
            btnInstallAddin.Click += (s, e) => {
                string msg;
                string exePath = System.Windows.Forms.Application.ExecutablePath;
                bool ok = WordIntegration.InstallWordStartupAddin(exePath, out msg);
                if (ok) MessageBox.Show(msg + "\n\nSetiap kali Microsoft Word dibuka, fitur RPS OBE terintegrasi di Word!", "Integrasi Word Berhasil", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                else MessageBox.Show(msg, "Peringatan", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            };

            btnOpenStartupFolder = new Button
            {
                Text = "📂 Buka Folder Startup Word",
                Size = new Size(220, 36),
                BackColor = Color.FromArgb(107, 114, 128), ForeColor = Color.White, FlatStyle = FlatStyle.Flat, Cursor = Cursors.Hand
            };
            btnOpenStartupFolder.Click += (s, e) => {
                string startupFolder = WordIntegration.GetWordStartupFolder();
                // The folder is created first, including any missing parent directories, so
                // Explorer always opens an existing path.
                if (!System.IO.Directory.Exists(startupFolder)) System.IO.Directory.CreateDirectory(startupFolder);
                System.Diagnostics.Process.Start("explorer.exe", startupFolder);
            };
            wordButtons.Controls.AddRange(new Control[] { btnInstallAddin, btnOpenStartupFolder });

            Label lblInstr = new Label { Text = "Petunjuk Penggunaan & Standar Akreditasi OBE:", Font = new Font("Segoe UI", 10, FontStyle.Bold), Location = new Point(10, 100), AutoSize = true };
            wrapW.Controls.AddRange(new Control[] { lblWordStatus, wordButtons, lblInstr });

            rtfGuide = new RichTextBox();
            rtfGuide.Dock = DockStyle.Fill;
            rtfGuide.ReadOnly = true;
            rtfGuide.BackColor = Color.White;
            rtfGuide.Font = new Font("Segoe UI", 9.5f);
            // The guide is assigned as plain `Text`, not RTF, so it shows without formatting. The
            // embedded "\n" after `AppendLine` leaves a blank line between sections.
            System.Text.StringBuilder gb = new System.Text.StringBuilder();
            gb.AppendLine("PANDUAN OPERASIONAL APLIKASI RPS OBE AI GENERATOR");
            gb.AppendLine("========================================================================\n");
            gb.AppendLine("1. INPUT IDENTITAS & CPL-CPMK:");
            gb.AppendLine("   - Masukkan informasi nama mata kuliah, kode, SKS, semester, dan deskripsi.");
            gb.AppendLine("   - Tambahkan CPL (Capaian Pembelajaran Lulusan) Program Studi pada tabel kanan.");
            gb.AppendLine("   - Tambahkan CPMK (Capaian Pembelajaran Mata Kuliah) serta tautkan ke kode CPL yang relevan.");
            gb.AppendLine("   - Gunakan tombol '📋 Muat Contoh' untuk mengisi preset Creative Writing atau bidang studi lainnya secara cepat.\n");
            gb.AppendLine("2. PROSES OTOMASI AI:");
            gb.AppendLine("   - Klik tombol hijau '⚡ Jalankan AI' pada bilah atas.");
            gb.AppendLine("   - AI akan secara otomatis menghasilkan:");
            gb.AppendLine("     a. 16 Bahan Kajian / Topik Materi Pembelajaran terstruktur.");
            gb.AppendLine("     b. Matriks Rencana Pembelajaran 16 Minggu (Sub-CPMK, Indikator Bloom, Alokasi Waktu SKS TM/BT/BM, Luring/Daring).");
            gb.AppendLine("     c. 3 Rencana Tugas Mahasiswa (RTM) otentik (Creative Brief & Flash Fiction, Poetry & CNF, Revision Dossier).");
            gb.AppendLine("     d. Rubrik Penilaian Taksonomi Bloom 5 level deskriptif (Sangat Kompeten, Kompeten, Cukup, Kurang, Tidak Kompeten).");
            gb.AppendLine("     e. Matriks Bobot Penilaian tepat 100%.\n");
            gb.AppendLine("3. REVIEW & EDITING FLEKSIBEL:");
            gb.AppendLine("   - Dosen dapat memeriksa dan mengedit setiap teks langsung pada seluruh tab antarmuka secara responsif.\n");
            gb.AppendLine("4. INTEGRASI & EKSPOR KE MICROSOFT WORD:");
            gb.AppendLine("   - Klik tombol '📄 Buka di Word' atau '💾 Simpan .docx'.");
            gb.AppendLine("   - Aplikasi langsung mengompilasi dokumen Word (.docx) dengan format tata letak resmi:");
            gb.AppendLine("     * Cover & Identitas (Portrait)");
            gb.AppendLine("     * Matriks 16 Minggu Pembelajaran (Landscape agar 10 kolom tampil rapi tanpa terpotong)");
            gb.AppendLine("     * Rencana Tugas & Rubrik Penilaian Bloom (Portrait)");
            gb.AppendLine("   - Dokumen otomatis terbuka seketika di Microsoft Word di laptop Anda!\n");
            gb.AppendLine("5. STANDAR MUTU AKREDITASI OBE:");
            gb.AppendLine("   - Format dokumen mematuhi standar SN-Dikti, BAN-PT, LAM-PT, dan rubrik Taksonomi Bloom.");
            rtfGuide.Text = gb.ToString();

            // The guide is added before the top panel, so the panel docks first at the top and the
            // guide fills the remaining space.
            tabWord.Controls.Add(rtfGuide);
            tabWord.Controls.Add(wrapW);
        }
    }
}
