/*
 * Shows a read-only matrix of assessment items for one question set, with the weights of those
 * items summed into three Bloom bands below the grid. The items come from the stored list, or from
 * SoalAiEngine when that list is empty. The constructor builds every control first and then fills
 * the grid, because filling writes into the grid and summary label that the layout step creates.
 * Three buttons work from the same data: one writes a .docx to a chosen path, one writes a
 * timestamped temp .docx and opens it in Word, and one copies the grid as tab-separated text.
 * Headers, the title and the summary switch to English when Bahasa contains "eng".
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace RpsObeGenerator
{
    /// <summary>
    /// Form that takes the question-set data and course-plan data once, at construction, and keeps
    /// both references for the grid and the export buttons.
    /// </summary>
    public class KisiKisiSoalDialog : Form
    {
        private readonly NaskahSoalData _naskah;
        private readonly RpsData _rps;
        /// <summary>
        /// Cells are written by position in LoadDataToGrid and read by index in BtnCopy_Click, so
        /// the column order here is shared by both.
        /// </summary>
        private DataGridView _grid;
        private Label _lblSummary;
        /// <summary>
        /// Holds the path of the last .docx written by either export button; only a successful
        /// generation updates it.
        /// </summary>
        private string _lastExportPath;

        public KisiKisiSoalDialog(NaskahSoalData naskah, RpsData rps)
        {
            // Null arguments are swapped for empty data so later member access needs no null
            // checks.
            _naskah = naskah ?? new NaskahSoalData();
            _rps = rps ?? new RpsData();
            InitializeComponent();
            // The grid and summary label are created in InitializeComponent, so it must run before
            // any data is loaded.
            LoadDataToGrid();
        }

        /// <summary>
        /// Docks the header, then the info strip, then the filling grid, then the bottom bar. The
        /// language test matches "eng" anywhere in Bahasa, ignoring case, so "English" switches to
        /// English text.
        /// </summary>
        private void InitializeComponent()
        {
            Text = "📋 Kisi-Kisi Penulisan Soal (Assessment Blueprint & Test Specifications)";
            Size = new Size(1140, 720);
            MinimumSize = new Size(950, 580);
            StartPosition = FormStartPosition.CenterParent;
            Font = new Font("Segoe UI", 9F);
            BackColor = Color.FromArgb(248, 250, 252);

            bool isEng = !string.IsNullOrEmpty(_naskah.Bahasa) && _naskah.Bahasa.IndexOf("eng", StringComparison.OrdinalIgnoreCase) >= 0;

            // Header Banner
            Panel headerPanel = new Panel
            {
                Dock = DockStyle.Top,
                Height = 65,
                BackColor = Color.FromArgb(15, 23, 42),
                Padding = new Padding(16, 10, 16, 10)
            };
            Label lblTitle = new Label
            {
                Text = isEng ? "📋 ASSESSMENT BLUEPRINT & TEST SPECIFICATIONS (OBE MATRIX)" : "📋 KISI-KISI PENULISAN SOAL EVALUASI PEMBELAJARAN (MATRIKS OBE)",
                Font = new Font("Segoe UI", 12F, FontStyle.Bold),
                ForeColor = Color.White,
                Dock = DockStyle.Top,
                Height = 24
            };
            Label lblSubtitle = new Label
            {
                Text = isEng ? "Constructive alignment between PLO/CPL, CLO/CPMK, Course Topics, Bloom Taxonomy, Question Format, and Scoring Weights" : "Penyelarasan konstruktif antara CPL, CPMK, Pokok Bahasan, Indikator Ketercapaian, Level Bloom, Bentuk Soal, dan Bobot Penilaian",
                Font = new Font("Segoe UI", 8.5F),
                ForeColor = Color.FromArgb(148, 163, 184),
                Dock = DockStyle.Top,
                Height = 20
            };
            headerPanel.Controls.Add(lblSubtitle);
            headerPanel.Controls.Add(lblTitle);
            Controls.Add(headerPanel);

            // Info Details Panel
            Panel infoPanel = new Panel
            {
                Dock = DockStyle.Top,
                Height = 44,
                BackColor = Color.White,
                Padding = new Padding(16, 8, 16, 8)
            };
            FlowLayoutPanel flow = new FlowLayoutPanel
            {
                Dock = DockStyle.Fill,
                WrapContents = false,
                AutoScroll = true
            };
            flow.Controls.Add(CreateInfoPill(isEng ? "📚 MK:" : "📚 MK:", _naskah.NamaMK ?? "Mata Kuliah", Color.FromArgb(238, 242, 255), Color.FromArgb(67, 56, 202)));
            flow.Controls.Add(CreateInfoPill("📌 Asesmen:", _naskah.JenisAsesmen ?? "UTS", Color.FromArgb(240, 253, 244), Color.FromArgb(22, 101, 52)));
            flow.Controls.Add(CreateInfoPill(isEng ? "🎯 Level:" : "🎯 Level:", _naskah.LevelSoal ?? "Sedang", Color.FromArgb(254, 243, 199), Color.FromArgb(146, 64, 14)));
            flow.Controls.Add(CreateInfoPill(isEng ? "🌐 Bahasa:" : "🌐 Bahasa:", _naskah.Bahasa ?? "Indonesia", Color.FromArgb(243, 232, 255), Color.FromArgb(107, 33, 168)));
            flow.Controls.Add(CreateInfoPill(isEng ? "📝 Bentuk:" : "📝 Bentuk:", _naskah.BentukSoal ?? "Esai", Color.FromArgb(241, 245, 249), Color.FromArgb(51, 65, 85)));
            flow.Controls.Add(CreateInfoPill(isEng ? "⚖\uFE0F Bobot:" : "⚖\uFE0F Bobot:", _naskah.BobotAsesmen ?? "100%", Color.FromArgb(254, 226, 226), Color.FromArgb(153, 27, 27)));
            infoPanel.Controls.Add(flow);
            Controls.Add(infoPanel);
            // Docking runs from the last-added control to the first, so each panel is brought to
            // the front to dock after, and below, the panels added before it.
            infoPanel.BringToFront();

            // DataGridView Blueprint
            Panel gridPanel = new Panel
            {
                Dock = DockStyle.Fill,
                Padding = new Padding(16, 10, 16, 6)
            };

            _grid = new DataGridView
            {
                Dock = DockStyle.Fill,
                BackgroundColor = Color.White,
                BorderStyle = BorderStyle.None,
                RowHeadersVisible = false,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                ReadOnly = true,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                MultiSelect = false,
                AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells,
                EnableHeadersVisualStyles = false
            };

            _grid.ColumnHeadersDefaultCellStyle.BackColor = Color.FromArgb(30, 41, 59);
            _grid.ColumnHeadersDefaultCellStyle.ForeColor = Color.White;
            _grid.ColumnHeadersDefaultCellStyle.Font = new Font("Segoe UI", 9F, FontStyle.Bold);
            _grid.ColumnHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            _grid.ColumnHeadersHeight = 36;

            _grid.DefaultCellStyle.Font = new Font("Segoe UI", 8.5F);
            _grid.DefaultCellStyle.WrapMode = DataGridViewTriState.True;
            _grid.DefaultCellStyle.SelectionBackColor = Color.FromArgb(224, 231, 255);
            _grid.DefaultCellStyle.SelectionForeColor = Color.FromArgb(15, 23, 42);
            _grid.AlternatingRowsDefaultCellStyle.BackColor = Color.FromArgb(248, 250, 252);

            // Columns
            _grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "No", Width = 40, DefaultCellStyle = new DataGridViewCellStyle { Alignment = DataGridViewContentAlignment.MiddleCenter } });
            _grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = isEng ? "PLO / CPL" : "CPL", Width = 80, DefaultCellStyle = new DataGridViewCellStyle { Alignment = DataGridViewContentAlignment.MiddleCenter, Font = new Font("Segoe UI", 8.5F, FontStyle.Bold) } });
            _grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = isEng ? "CLO / CPMK" : "CPMK", Width = 85, DefaultCellStyle = new DataGridViewCellStyle { Alignment = DataGridViewContentAlignment.MiddleCenter, Font = new Font("Segoe UI", 8.5F, FontStyle.Bold), ForeColor = Color.FromArgb(37, 99, 235) } });
            _grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = isEng ? "Course Topic / Module" : "Bahan Kajian / Pokok Bahasan", Width = 180 });
            _grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = isEng ? "Question Indicator" : "Indikator Ketercapaian Soal", AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill });
            _grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = isEng ? "Bloom Level" : "Level Bloom", Width = 110, DefaultCellStyle = new DataGridViewCellStyle { Alignment = DataGridViewContentAlignment.MiddleCenter, Font = new Font("Segoe UI", 8.5F, FontStyle.Bold) } });
            _grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = isEng ? "Format" : "Bentuk", Width = 110, DefaultCellStyle = new DataGridViewCellStyle { Alignment = DataGridViewContentAlignment.MiddleCenter } });
            _grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = isEng ? "Item No." : "No. Butir", Width = 75, DefaultCellStyle = new DataGridViewCellStyle { Alignment = DataGridViewContentAlignment.MiddleCenter } });
            _grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = isEng ? "Weight" : "Bobot", Width = 65, DefaultCellStyle = new DataGridViewCellStyle { Alignment = DataGridViewContentAlignment.MiddleCenter, Font = new Font("Segoe UI", 8.5F, FontStyle.Bold), ForeColor = Color.FromArgb(5, 150, 105) } });

            gridPanel.Controls.Add(_grid);
            Controls.Add(gridPanel);
            gridPanel.BringToFront();

            // Bottom Panel (Actions & Summary)
            Panel bottomPanel = new Panel
            {
                Dock = DockStyle.Bottom,
                Height = 60,
                BackColor = Color.White,
                Padding = new Padding(16, 10, 16, 12)
            };

            _lblSummary = new Label
            {
                Dock = DockStyle.Left,
                AutoSize = true,
                Font = new Font("Segoe UI", 8.5F, FontStyle.Bold),
                ForeColor = Color.FromArgb(71, 85, 105),
                TextAlign = ContentAlignment.MiddleLeft
            };

            FlowLayoutPanel buttons = new FlowLayoutPanel
            {
                Dock = DockStyle.Right,
                AutoSize = true,
                WrapContents = false
            };

            Button btnExport = new Button
            {
                Text = "📄 Ekspor Kisi-Kisi (.docx)",
                Size = new Size(185, 36),
                BackColor = Color.FromArgb(79, 70, 229),
                ForeColor = Color.White,
                FlatStyle = FlatStyle.Flat,
                Font = new Font("Segoe UI", 9F, FontStyle.Bold),
                Cursor = Cursors.Hand
            };
            btnExport.Click += BtnExportDocx_Click;

            Button btnWord = new Button
            {
                Text = "📖 Buka di Word",
                Size = new Size(130, 36),
                BackColor = Color.FromArgb(225, 29, 72),
                ForeColor = Color.White,
                FlatStyle = FlatStyle.Flat,
                Font = new Font("Segoe UI", 9F, FontStyle.Bold),
                Cursor = Cursors.Hand
            };
            btnWord.Click += BtnOpenWord_Click;

            Button btnCopy = new Button
            {
                Text = "📋 Salin Matriks",
                Size = new Size(125, 36),
                BackColor = Color.FromArgb(243, 244, 246),
                ForeColor = Color.FromArgb(31, 41, 55),
                FlatStyle = FlatStyle.Flat,
                Font = new Font("Segoe UI", 8.5F, FontStyle.Bold),
                Cursor = Cursors.Hand
            };
            btnCopy.Click += BtnCopy_Click;

            Button btnClose = new Button
            {
                Text = "Tutup",
                Size = new Size(85, 36),
                BackColor = Color.FromArgb(241, 245, 249),
                FlatStyle = FlatStyle.Flat,
                Cursor = Cursors.Hand
            };
            btnClose.Click += (s, e) => Close();

            buttons.Controls.Add(btnCopy);
            buttons.Controls.Add(btnExport);
            buttons.Controls.Add(btnWord);
            buttons.Controls.Add(btnClose);

            bottomPanel.Controls.Add(_lblSummary);
            bottomPanel.Controls.Add(buttons);
            Controls.Add(bottomPanel);
        }

        /// <summary>
        /// Puts one label, reading the label text, a space and the value, inside an auto-sized
        /// coloured panel. The 8-pixel right margin spaces pills placed side by side in the
        /// non-wrapping flow panel.
        /// </summary>
        private Control CreateInfoPill(string label, string val, Color bg, Color fg)
        {
            Panel pill = new Panel
            {
                AutoSize = true,
                BackColor = bg,
                Padding = new Padding(8, 4, 8, 4),
                Margin = new Padding(0, 0, 8, 0)
            };
            Label lbl = new Label
            {
                AutoSize = true,
                Text = label + " " + val,
                Font = new Font("Segoe UI", 8F, FontStyle.Bold),
                ForeColor = fg
            };
            pill.Controls.Add(lbl);
            return pill;
        }

        private void LoadDataToGrid()
        {
            // Clearing first lets this be called again without duplicating rows.
            _grid.Rows.Clear();
            List<KisiKisiItem> items = _naskah.KisiKisiList;
            // Generating a fallback keeps the dialog from showing an empty matrix when no items
            // were stored.
            if (items == null || items.Count == 0)
            {
                // An empty or null stored list is replaced by generated items for display only;
                // the result is not written back to _naskah.
                items = SoalAiEngine.GenerateKisiKisi(_naskah, _rps);
            }

            // Every item adds to exactly one band, so the three band sums always add up to
            // totalWeight.
            int totalWeight = 0;
            int lowWeight = 0;
            int midWeight = 0;
            int hotsWeight = 0;

            foreach (KisiKisiItem item in items)
            {
                totalWeight += item.BobotPoin;
                // Upper-casing lets lower-case levels such as "c3" match the checks below.
                string bloom = (item.LevelBloom ?? "").ToUpper();
                // Bucketing is by substring and checked in order: "C1"/"C2" win over "C3"/"C4", so
                // "C2-C5" counts as basic. Any level without C1–C4, including null, empty or
                // unrecognised text, falls into HOTS.
                if (bloom.Contains("C1") || bloom.Contains("C2")) lowWeight += item.BobotPoin;
                else if (bloom.Contains("C3") || bloom.Contains("C4")) midWeight += item.BobotPoin;
                else hotsWeight += item.BobotPoin;

                // Argument order must match the column order added in InitializeComponent, since
                // cells are filled by position.
                _grid.Rows.Add(
                    item.Nomor,
                    item.KodeCpl,
                    item.KodeCpmk,
                    item.PokokBahasan,
                    item.IndikatorSoal,
                    item.LevelBloom,
                    item.BentukSoal,
                    item.NomorButir,
                    item.BobotPoin + "%"
                );
            }

            // Uses the same language test as InitializeComponent; change both together or the
            // summary and headers will disagree.
            bool isEng = !string.IsNullOrEmpty(_naskah.Bahasa) && _naskah.Bahasa.IndexOf("eng", StringComparison.OrdinalIgnoreCase) >= 0;
            // For example, two items at C2 weighing 40 each and one item at C5 weighing 20 give
            // Dasar 40%, HOTS 20% and a total of 60%.
            if (!isEng)
            {
                // Percentages are plain sums of BobotPoin with no normalising, so the total can
                // differ from 100, e.g. items 30+30+30 show a total of 90%.
                _lblSummary.Text = string.Format("📊 Sebaran Taksonomi Bloom: Dasar (C1-C2): {0}%  |  Menengah (C3-C4): {1}%  |  HOTS (C5-C6): {2}%   •   Total Bobot: {3}%", lowWeight, midWeight, hotsWeight, totalWeight);
            }
            else
            {
                _lblSummary.Text = string.Format("📊 Cognitive Bloom Distribution: Basic (C1-C2): {0}%  |  Intermediate (C3-C4): {1}%  |  HOTS (C5-C6): {2}%   •   Total Weight: {3}%", lowWeight, midWeight, hotsWeight, totalWeight);
            }
        }

        private void BtnExportDocx_Click(object sender, EventArgs e)
        {
            // The dialog is disposed when this block ends, after its FileName has been used.
            using (SaveFileDialog sfd = new SaveFileDialog())
            {
                // Each invalid filename character becomes a separator, so "Basis/Data" becomes
                // "Basis_Data"; a null name falls back to "MK".
                string safeMk = string.Join("_", (_naskah.NamaMK ?? "MK").Split(Path.GetInvalidFileNameChars()));
                string safeJenis = string.Join("_", (_naskah.JenisAsesmen ?? "UTS").Split(Path.GetInvalidFileNameChars()));
                sfd.Filter = "Word Document (*.docx)|*.docx";
                // For example, JenisAsesmen "UTS" and NamaMK "Basis Data" give
                // "Kisi_Kisi_UTS_Basis Data.docx". Spaces are kept because they are valid in file
                // names.
                sfd.FileName = "Kisi_Kisi_" + safeJenis + "_" + safeMk + ".docx";
                if (sfd.ShowDialog() == DialogResult.OK)
                {
                    // Errors from generating the file and from opening Word are caught together
                    // and shown as one export failure. The Word prompt appears only when
                    // GenerateDocx returns without throwing.
                    try
                    {
                        KisiKisiDocxGenerator.GenerateDocx(_naskah, _rps, sfd.FileName);
                        // Set only after generation succeeds; a failed export keeps the previous
                        // path.
                        _lastExportPath = sfd.FileName;
                        DialogResult res = MessageBox.Show("Dokumen Kisi-Kisi Soal berhasil diekspor ke:\n" + sfd.FileName + "\n\nBuka file dokumen di Microsoft Word sekarang?", "Ekspor Berhasil", MessageBoxButtons.YesNo, MessageBoxIcon.Information);
                        if (res == DialogResult.Yes)
                        {
                            WordIntegration.OpenInWord(sfd.FileName);
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Gagal mengekspor Kisi-Kisi Soal ke Word: " + ex.Message, "Kesalahan", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Skips the save dialog. The file goes into a fixed folder under the user's temp path and
        /// is opened straight away.
        /// </summary>
        private void BtnOpenWord_Click(object sender, EventArgs e)
        {
            try
            {
                string tempDir = Path.Combine(Path.GetTempPath(), "RpsObe_KisiKisi");
                if (!Directory.Exists(tempDir)) Directory.CreateDirectory(tempDir);
                string safeMk = string.Join("_", (_naskah.NamaMK ?? "MK").Split(Path.GetInvalidFileNameChars()));
                string safeJenis = string.Join("_", (_naskah.JenisAsesmen ?? "UTS").Split(Path.GetInvalidFileNameChars()));
                // The second-resolution timestamp gives each click its own file in the shared temp
                // folder rather than reusing one name.
                string filePath = Path.Combine(tempDir, "Kisi_Kisi_" + safeJenis + "_" + safeMk + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".docx");
                KisiKisiDocxGenerator.GenerateDocx(_naskah, _rps, filePath);
                // The path is recorded before Word is opened, so it is kept even when opening
                // fails.
                _lastExportPath = filePath;
                WordIntegration.OpenInWord(filePath);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Gagal membuka Kisi-Kisi Soal di Microsoft Word: " + ex.Message, "Kesalahan Word", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Copies one header line from the grid's headers, then one line per displayed row, so the
        /// copy follows the grid's current language and row order.
        /// </summary>
        private void BtnCopy_Click(object sender, EventArgs e)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // Tabs go only between columns, never after the last one.
                for (int i = 0; i < _grid.Columns.Count; i++)
                {
                    sb.Append(_grid.Columns[i].HeaderText);
                    if (i < _grid.Columns.Count - 1) sb.Append("\t");
                }
                sb.AppendLine();

                foreach (DataGridViewRow row in _grid.Rows)
                {
                    for (int i = 0; i < _grid.Columns.Count; i++)
                    {
                        // Empty cells become empty text so every row keeps the same number of
                        // tab-separated columns for pasting into a spreadsheet.
                        sb.Append(Convert.ToString(row.Cells[i].Value ?? ""));
                        if (i < _grid.Columns.Count - 1) sb.Append("\t");
                    }
                    sb.AppendLine();
                }
                // The header line ensures the text is never empty, which Clipboard.SetText
                // requires.
                Clipboard.SetText(sb.ToString());
                MessageBox.Show("Matriks Kisi-Kisi Soal berhasil disalin ke Clipboard (siap di-paste ke Excel / Word / Google Docs)!", "Berhasil Disalin", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                // Clipboard access can fail, for example when another program holds the clipboard,
                // so the error is reported rather than raised.
                MessageBox.Show("Gagal menyalin matriks: " + ex.Message, "Kesalahan", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
