/*
 * A Windows Forms dialog that builds one question group (a SoalItem) tied to a CPMK, either new or
 * by editing a stored one. Each constructor stores the shared state (_nomor, _startButir, _isEdit,
 * the cloud settings) and calls InitializeComponents before filling the controls, because every
 * later method reads those controls. Changing the CPMK or the question form runs
 * OnCpmkOrBentukChanged, which rewrites the indicator and intro text. The draft box is filled by
 * SoalAiEngine, by a numbered template, or from the stored item. On save the text is parsed back
 * into a list and exposed through ResultSoalItem with DialogResult.OK.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace RpsObeGenerator
{
    /// <summary>
    /// The caller shows this form and reads ResultSoalItem only after DialogResult.OK, since only
    /// the save handler assigns that property.
    /// </summary>
    public class TambahSoalDialog : Form
    {
        /// <summary>
        /// This field is never null after either constructor, because a null argument is replaced
        /// with an empty RpsData.
        /// </summary>
        private RpsData _rps;
        /// <summary>
        /// The question number drives the window captions, the CPMK selected by default and the
        /// fallback CPMK codes.
        /// </summary>
        private int _nomor;
        /// <summary>
        /// This is the first item number of the group. It numbers template items and missing item
        /// numbers, and starts the range label written on save.
        /// </summary>
        private int _startButir;
        private bool _useCloud;
        private string _apiKey;
        private string _model;
        /// <summary>
        /// Besides choosing captions, edit mode stops OnCpmkOrBentukChanged from resetting the item
        /// count and weight to per-form defaults.
        /// </summary>
        private bool _isEdit;
        /// <summary>
        /// This field is null in add mode. On save it is read only to carry over the stored rubric.
        /// </summary>
        private SoalItem _existingItem;

        private ComboBox cmbCpmk;
        private ComboBox cmbBentukSoal;
        private NumericUpDown numBobot;
        private NumericUpDown numButir;
        private TextBox txtIndikator;
        private TextBox txtNarasi;
        private TextBox txtButirPertanyaan;
        private Button btnGenerateAi;
        private Button btnTemplateManual;
        private Button btnSimpan;
        private Button btnBatal;

        /// <summary>
        /// This stays null when the dialog is cancelled or closed without saving.
        /// </summary>
        public SoalItem ResultSoalItem { get; private set; }
        public string SelectedBentukSoal
        {
            get
            {
                // Returns the selected list text. With no selection it falls back to the combo's
                // own Text, and before the combo exists it returns a fixed essay label.
                return (cmbBentukSoal != null && cmbBentukSoal.SelectedItem != null) ? cmbBentukSoal.SelectedItem.ToString() : (cmbBentukSoal != null ? cmbBentukSoal.Text : "Esai / Uraian Analitis");
            }
        }

        /// <summary>
        /// Add mode: ApplyDefaultValues runs after the controls exist and also triggers a first
        /// generation, so the draft is filled before the form is shown.
        /// </summary>
        public TambahSoalDialog(RpsData rps, int nextNomor, int nextStartButir, bool useCloud, string apiKey, string model)
        {
            _rps = rps ?? new RpsData();
            _nomor = nextNomor;
            _startButir = nextStartButir;
            _useCloud = useCloud;
            _apiKey = apiKey;
            _model = model;
            _isEdit = false;
            InitializeComponents();
            ApplyDefaultValues();
        }

        /// <summary>
        /// Edit mode: the item number comes from the stored item, and the first item number is read
        /// back out of its stored range label.
        /// </summary>
        public TambahSoalDialog(RpsData rps, SoalItem existingItem, bool useCloud, string apiKey, string model)
        {
            _rps = rps ?? new RpsData();
            _existingItem = existingItem;
            // A null item falls back to question number 1. Later code then fills nothing from the
            // item.
            _nomor = (existingItem != null) ? existingItem.Nomor : 1;

            _startButir = 1;
            if (existingItem != null && !string.IsNullOrEmpty(existingItem.NomorButir))
            {
                // Takes the first run of digits in the label. For example, "6 – 10" gives 6 and
                // "Butir 3" gives 3.
                var m = Regex.Match(existingItem.NomorButir, @"\d+");
                if (m.Success)
                {
                    int start;
                    // A label with no digits, a zero, or a digit run too long for int keeps the
                    // start at 1.
                    if (int.TryParse(m.Value, out start) && start > 0) _startButir = start;
                }
            }

            _useCloud = useCloud;
            _apiKey = apiKey;
            _model = model;
            // This flag must be set before InitializeComponents, because the captions and the save
            // button text are chosen from it.
            _isEdit = true;
            InitializeComponents();
            ApplyExistingValues(existingItem);
        }

        private void InitializeComponents()
        {
            this.Text = _isEdit ? string.Format("Edit Soal {0} (CPMK & Asesmen OBE)", _nomor) : string.Format("Tambah Soal {0} (Multi-Bentuk Soal OBE)", _nomor);
            this.Size = new Size(820, 710);
            this.MinimumSize = new Size(740, 620);
            this.StartPosition = FormStartPosition.CenterParent;
            this.Font = new Font("Segoe UI", 9f);
            this.BackColor = Color.FromArgb(248, 250, 252);
            this.ShowIcon = false;

            // ─────────── TOP HEADER ───────────
            Panel pnlTop = new Panel
            {
                Dock = DockStyle.Top,
                Height = 68,
                BackColor = Color.FromArgb(15, 23, 42),
                Padding = new Padding(16, 10, 16, 10)
            };

            Label lblTitle = new Label
            {
                Text = _isEdit ? string.Format("✏️ Edit Instrumen Soal {0} (OBE Assessment)", _nomor) : string.Format("➕ Tambah Soal {0} dengan Bentuk / Jenis Berbeda", _nomor),
                Font = new Font("Segoe UI", 11.5f, FontStyle.Bold),
                ForeColor = Color.White,
                Dock = DockStyle.Top,
                Height = 26
            };

            Label lblSubTitle = new Label
            {
                Text = "Integrasikan CPMK RPS dengan pilihan bentuk soal: Pilihan Ganda, Esai Analitis, Studi Kasus (PjBL), Isian Singkat, atau Benar/Salah.",
                Font = new Font("Segoe UI", 8.5f),
                ForeColor = Color.FromArgb(203, 213, 225),
                Dock = DockStyle.Top,
                Height = 22
            };

            // Top-docked controls are laid out from the last added to the first. Adding the title
            // last therefore places it above the subtitle.
            pnlTop.Controls.Add(lblSubTitle);
            pnlTop.Controls.Add(lblTitle);

            // ─────────── BOTTOM ACTIONS ───────────
            Panel pnlBottom = new Panel
            {
                Dock = DockStyle.Bottom,
                Height = 56,
                BackColor = Color.FromArgb(241, 245, 249),
                Padding = new Padding(16, 10, 16, 10)
            };

            btnSimpan = new Button
            {
                Text = _isEdit ? "✔ Simpan Perubahan" : "✔ Tambahkan ke Naskah Soal",
                Size = new Size(200, 36),
                BackColor = Color.FromArgb(79, 70, 229),
                ForeColor = Color.White,
                FlatStyle = FlatStyle.Flat,
                Font = new Font("Segoe UI", 9f, FontStyle.Bold),
                Cursor = Cursors.Hand,
                Dock = DockStyle.Right
            };
            btnSimpan.Click += BtnSimpan_Click;

            btnBatal = new Button
            {
                Text = "Batal",
                Size = new Size(90, 36),
                BackColor = Color.FromArgb(148, 163, 184),
                ForeColor = Color.White,
                FlatStyle = FlatStyle.Flat,
                Font = new Font("Segoe UI", 9f),
                Cursor = Cursors.Hand,
                Dock = DockStyle.Right
            };
            // Cancelling leaves ResultSoalItem null, so the caller changes nothing.
            btnBatal.Click += (s, e) => { this.DialogResult = DialogResult.Cancel; this.Close(); };

            Panel pnlSpacer = new Panel { Dock = DockStyle.Right, Width = 10 };

            // Right-docked order follows the same rule: Batal, added last, sits at the far right,
            // with the spacer and then Simpan to its left.
            pnlBottom.Controls.Add(btnSimpan);
            pnlBottom.Controls.Add(pnlSpacer);
            pnlBottom.Controls.Add(btnBatal);

            // ─────────── BODY CONTENT PANEL ───────────
            Panel pnlMain = new Panel { Dock = DockStyle.Fill, Padding = new Padding(16, 12, 16, 8) };

            GroupBox grpParams = new GroupBox
            {
                Text = "  Parameter Instrumen Soal & Pemetaan CPMK  ",
                Dock = DockStyle.Top,
                Height = 175,
                Font = new Font("Segoe UI", 9f, FontStyle.Bold),
                ForeColor = Color.FromArgb(15, 23, 42),
                Padding = new Padding(10, 8, 10, 8)
            };

            // There are six columns, as three label/value pairs. Row 2 uses all six; the other
            // rows span their value control across columns 1–5.
            TableLayoutPanel tlp = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 6, RowCount = 4 };
            tlp.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 130f)); // Label 1
            tlp.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));   // Value 1
            tlp.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 95f));  // Label 2
            tlp.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25f));   // Value 2
            tlp.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 90f));  // Label 3
            tlp.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25f));   // Value 3
            tlp.RowStyles.Add(new RowStyle(SizeType.Absolute, 32f));
            tlp.RowStyles.Add(new RowStyle(SizeType.Absolute, 32f));
            tlp.RowStyles.Add(new RowStyle(SizeType.Absolute, 32f));
            tlp.RowStyles.Add(new RowStyle(SizeType.Absolute, 32f));

            // Row 1: CPMK
            Label lblCpmk = new Label { Text = "🎯 Target CPMK:", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft, Font = new Font("Segoe UI", 8.5f, FontStyle.Bold) };
            cmbCpmk = new ComboBox { Dock = DockStyle.Fill, DropDownStyle = ComboBoxStyle.DropDownList, Font = new Font("Segoe UI", 8.5f) };
            // A CPMK change passes false, so counts and weights are kept, but the indicator and
            // intro text are still rewritten.
            cmbCpmk.SelectedIndexChanged += (s, e) => OnCpmkOrBentukChanged(false);

            tlp.Controls.Add(lblCpmk, 0, 0);
            tlp.Controls.Add(cmbCpmk, 1, 0);
            tlp.SetColumnSpan(cmbCpmk, 5);

            // Row 2: Bentuk Soal, Bobot, Jumlah Butir
            Label lblBentuk = new Label { Text = "📝 Bentuk Soal:", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft, Font = new Font("Segoe UI", 8.5f, FontStyle.Bold) };
            cmbBentukSoal = new ComboBox
            {
                Dock = DockStyle.Fill,
                DropDownStyle = ComboBoxStyle.DropDownList,
                Font = new Font("Segoe UI", 8.5f, FontStyle.Bold),
                ForeColor = Color.FromArgb(29, 78, 216)
            };
            // Code elsewhere depends on this list. ApplyDefaultValues and ApplyExistingValues
            // select entries by index 0–4, and the other handlers match the substrings "Pilihan
            // Ganda", "Esai", "Studi Kasus", "Isian" and "Benar / Salah". Reordering or renaming
            // entries must keep both.
            cmbBentukSoal.Items.AddRange(new object[]
            {
                "Pilihan Ganda (Multiple Choice - 5 Opsi)",
                "Esai / Uraian Analitis (OBE Taksonomi Bloom)",
                "Studi Kasus / Pemecahan Masalah Terapan (PjBL)",
                "Isian Singkat / Praktikum Terapan",
                "Benar / Salah (dengan Argumen Ilmiah)"
            });
            // A form change passes true, so in add mode the count and weight also jump to that
            // form's defaults.
            cmbBentukSoal.SelectedIndexChanged += (s, e) => OnCpmkOrBentukChanged(true);

            Label lblBobot = new Label { Text = "⚖️ Bobot Poin:", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleRight, Font = new Font("Segoe UI", 8.5f) };
            // Weight is limited to 5–100 in steps of 5. Stored weights are clamped into this range
            // before assignment, because NumericUpDown rejects values outside Minimum and Maximum.
            numBobot = new NumericUpDown
            {
                Dock = DockStyle.Fill,
                Minimum = 5,
                Maximum = 100,
                Value = 25,
                Increment = 5,
                Font = new Font("Segoe UI", 9f, FontStyle.Bold),
                TextAlign = HorizontalAlignment.Center
            };

            Label lblButir = new Label { Text = "🔢 Jml Butir:", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleRight, Font = new Font("Segoe UI", 8.5f) };
            // The count is limited to 1–30, which also keeps the per-item score division in the
            // template from dividing by zero.
            numButir = new NumericUpDown
            {
                Dock = DockStyle.Fill,
                Minimum = 1,
                Maximum = 30,
                Value = 5,
                Font = new Font("Segoe UI", 9f, FontStyle.Bold),
                TextAlign = HorizontalAlignment.Center
            };
            // Changing the count only rewrites the intro's range label. The draft text is left
            // untouched until generate or template is clicked again.
            numButir.ValueChanged += (s, e) => UpdateNarasiPengantar();

            tlp.Controls.Add(lblBentuk, 0, 1);
            tlp.Controls.Add(cmbBentukSoal, 1, 1);
            tlp.Controls.Add(lblBobot, 2, 1);
            tlp.Controls.Add(numBobot, 3, 1);
            tlp.Controls.Add(lblButir, 4, 1);
            tlp.Controls.Add(numButir, 5, 1);

            // Row 3: Indikator
            Label lblIndikator = new Label { Text = "📌 Indikator Materi:", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft, Font = new Font("Segoe UI", 8.5f) };
            txtIndikator = new TextBox { Dock = DockStyle.Fill, Font = new Font("Segoe UI", 8.5f) };

            tlp.Controls.Add(lblIndikator, 0, 2);
            tlp.Controls.Add(txtIndikator, 1, 2);
            tlp.SetColumnSpan(txtIndikator, 5);

            // Row 4: Narasi
            Label lblNarasi = new Label { Text = "📢 Pengantar Soal:", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft, Font = new Font("Segoe UI", 8.5f) };
            txtNarasi = new TextBox { Dock = DockStyle.Fill, Font = new Font("Segoe UI", 8.5f) };

            tlp.Controls.Add(lblNarasi, 0, 3);
            tlp.Controls.Add(txtNarasi, 1, 3);
            tlp.SetColumnSpan(txtNarasi, 5);

            grpParams.Controls.Add(tlp);

            // ─────────── SOAL EDITOR ───────────
            GroupBox grpEditor = new GroupBox
            {
                Text = "  Draf Butir Pertanyaan (Dapat diedit bebas sebelum disimpan)  ",
                Dock = DockStyle.Fill,
                Font = new Font("Segoe UI", 9f, FontStyle.Bold),
                ForeColor = Color.FromArgb(15, 23, 42),
                Padding = new Padding(10, 8, 10, 8)
            };

            FlowLayoutPanel pnlAiControls = new FlowLayoutPanel
            {
                Dock = DockStyle.Top,
                Height = 38,
                Padding = new Padding(0, 2, 0, 4)
            };

            btnGenerateAi = new Button
            {
                Text = "⚡ Generate Butir Soal Otomatis (AI OBE)",
                Size = new Size(260, 32),
                BackColor = Color.FromArgb(16, 185, 129),
                ForeColor = Color.White,
                FlatStyle = FlatStyle.Flat,
                Font = new Font("Segoe UI", 8.5f, FontStyle.Bold),
                Cursor = Cursors.Hand
            };
            btnGenerateAi.Click += BtnGenerateAi_Click;

            btnTemplateManual = new Button
            {
                Text = "📝 Muat Format Draf Manual",
                Size = new Size(185, 32),
                BackColor = Color.FromArgb(59, 130, 246),
                ForeColor = Color.White,
                FlatStyle = FlatStyle.Flat,
                Font = new Font("Segoe UI", 8.5f, FontStyle.Bold),
                Cursor = Cursors.Hand
            };
            btnTemplateManual.Click += BtnTemplateManual_Click;

            pnlAiControls.Controls.Add(btnGenerateAi);
            pnlAiControls.Controls.Add(btnTemplateManual);

            // This free-text box is the only source of the items on save. Whatever is typed here
            // is parsed, not the count box.
            txtButirPertanyaan = new TextBox
            {
                Dock = DockStyle.Fill,
                Multiline = true,
                ScrollBars = ScrollBars.Vertical,
                Font = new Font("Segoe UI", 9f),
                BackColor = Color.White
            };

            grpEditor.Controls.Add(txtButirPertanyaan);
            grpEditor.Controls.Add(pnlAiControls);

            // The Fill group is added before the Top group so the parameters dock first and the
            // editor takes the remaining space. The same rule applies to the editor box and button
            // strip above, and to the three form-level panels below.
            pnlMain.Controls.Add(grpEditor);
            pnlMain.Controls.Add(grpParams);

            this.Controls.Add(pnlMain);
            this.Controls.Add(pnlBottom);
            this.Controls.Add(pnlTop);
        }

        /// <summary>
        /// Populating the CPMK list fires its change handler, but that call returns early because
        /// no form is selected yet. Selecting form 0 then fires it with true, which already sets 5
        /// items and 20 points, and the explicit assignments and call repeat this.
        /// </summary>
        private void ApplyDefaultValues()
        {
            PopulateCpmkOptions();
            cmbBentukSoal.SelectedIndex = 0;
            numBobot.Value = 20;
            numButir.Value = 5;
            OnCpmkOrBentukChanged(true);

            // Auto-generate initial draft
            BtnGenerateAi_Click(this, EventArgs.Empty);
        }

        /// <summary>
        /// In edit mode, selecting the form and count triggers handlers that overwrite the
        /// indicator and intro with defaults. The stored texts are therefore assigned only after
        /// those selections.
        /// </summary>
        private void ApplyExistingValues(SoalItem item)
        {
            PopulateCpmkOptions();
            if (item != null)
            {
                // Pilih CPMK yang bersesuaian
                int i;
                // The first entry whose text starts with the stored code is selected. With no
                // match, the default index chosen by PopulateCpmkOptions remains.
                for (i = 0; i < cmbCpmk.Items.Count; i++)
                {
                    string itm = cmbCpmk.Items[i].ToString();
                    if (!string.IsNullOrEmpty(item.IdCpmk) && itm.StartsWith(item.IdCpmk, StringComparison.OrdinalIgnoreCase))
                    {
                        cmbCpmk.SelectedIndex = i;
                        break;
                    }
                }

                // Tentukan bentuk soal dari butir yang ada
                var butirStr = string.Join(" ", item.ButirPertanyaan ?? new List<string>());
                // The form is inferred from content, and checks run in order. Option markers like
                // "A. " or an intro naming Pilihan Ganda win first, then "Benar / Salah" in the
                // items, then indicator keywords. For example, the case-study indicator written by
                // OnCpmkOrBentukChanged contains "kasus", which selects index 2. Anything else
                // becomes the essay form.
                if (butirStr.Contains("   A.") || butirStr.Contains("A. ") || (item.NarasiPengantar?.IndexOf("Pilihan Ganda", StringComparison.OrdinalIgnoreCase) >= 0))
                {
                    cmbBentukSoal.SelectedIndex = 0;
                }
                else if (butirStr.IndexOf("Benar / Salah", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    cmbBentukSoal.SelectedIndex = 4;
                }
                else if (item.IndikatorMateri != null && (item.IndikatorMateri.IndexOf("Studi Kasus", StringComparison.OrdinalIgnoreCase) >= 0 || item.IndikatorMateri.IndexOf("Kasus", StringComparison.OrdinalIgnoreCase) >= 0))
                {
                    cmbBentukSoal.SelectedIndex = 2;
                }
                else if (item.IndikatorMateri != null && (item.IndikatorMateri.IndexOf("Isian", StringComparison.OrdinalIgnoreCase) >= 0 || item.IndikatorMateri.IndexOf("Praktikum", StringComparison.OrdinalIgnoreCase) >= 0 || item.IndikatorMateri.IndexOf("Ketepatan definisi terminologi", StringComparison.OrdinalIgnoreCase) >= 0))
                {
                    cmbBentukSoal.SelectedIndex = 3;
                }
                else
                {
                    cmbBentukSoal.SelectedIndex = 1; // Esai default
                }

                // Weights are clamped into the control's range, for example 3 becomes 5 and 150
                // becomes 100. A zero or negative weight keeps the control's initial 25.
                if (item.BobotPoin > 0) numBobot.Value = Math.Min(100, Math.Max(5, item.BobotPoin));
                if (item.ButirPertanyaan != null && item.ButirPertanyaan.Count > 0)
                {
                    // A count above 30 is shown as 30, but all stored items still appear in the
                    // text, and the save counts the parsed items.
                    numButir.Value = Math.Min(30, Math.Max(1, item.ButirPertanyaan.Count));
                }

                txtIndikator.Text = item.IndikatorMateri ?? "";
                txtNarasi.Text = item.NarasiPengantar ?? "";

                StringBuilder sb = new StringBuilder();
                if (item.ButirPertanyaan != null)
                {
                    for (i = 0; i < item.ButirPertanyaan.Count; i++)
                    {
                        // Items are separated by one blank line, the same layout the generator and
                        // template use. The save splits the text only before numbered lines, so an
                        // item stored without its number gets it here, or all items would merge.
                        if (i > 0) sb.AppendLine().AppendLine();
                        // For example, with a start of 6, an unnumbered second item "Jelaskan..."
                        // becomes "7. Jelaskan...". Lines already starting with digits and "." or
                        // ")" are left as they are.
                        if (!Regex.IsMatch(item.ButirPertanyaan[i], @"^\s*\d+[\.\)]")) sb.Append(_startButir + i).Append(". ");
                        sb.Append(item.ButirPertanyaan[i]);
                    }
                }
                txtButirPertanyaan.Text = sb.ToString();
            }
        }

        /// <summary>
        /// Each entry has the form "kode: deskripsi", which GetSelectedCpmk later splits at the
        /// first colon. Missing codes or descriptions get placeholders, and an empty CPMK list gets
        /// one synthesized entry.
        /// </summary>
        private void PopulateCpmkOptions()
        {
            cmbCpmk.Items.Clear();
            if (_rps != null && _rps.CpmkList != null && _rps.CpmkList.Count > 0)
            {
                foreach (var cpmk in _rps.CpmkList)
                {
                    string kode = !string.IsNullOrEmpty(cpmk.Kode) ? cpmk.Kode : "CPMK";
                    string deskripsi = !string.IsNullOrEmpty(cpmk.Deskripsi) ? cpmk.Deskripsi : "Capaian " + kode;
                    cmbCpmk.Items.Add($"{kode}: {deskripsi}");
                }
            }
            else
            {
                // _rps is never null here, so the course name is always read from it. A null
                // NamaMK leaves that part of the text empty.
                cmbCpmk.Items.Add($"CPMK {_nomor}: Menguasai prinsip keilmuan dan analisis terapan {(_rps != null ? _rps.NamaMK : "Mata Kuliah")}");
            }
            // The trailing general entry starts with "(", which GetSelectedCpmk treats as "no
            // specific CPMK".
            cmbCpmk.Items.Add("(CPMK Umum / Gabungan Capaian Pembelajaran)");

            if (cmbCpmk.Items.Count > 0)
            {
                // The default is the entry at index _nomor − 1, clamped to the list. For example,
                // 3 CPMKs plus the general entry and question 6 gives index 3, the general entry;
                // question 0 gives index 0.
                int idx = Math.Min(cmbCpmk.Items.Count - 1, Math.Max(0, _nomor - 1));
                cmbCpmk.SelectedIndex = idx;
            }
        }

        /// <summary>
        /// The CpmkItem is rebuilt from the combo text instead of looked up in the RPS list, and
        /// the CPL is always "CPL 01". For example, "CPMK 2: Merancang basis data" gives code "CPMK
        /// 2" with that description.
        /// </summary>
        private CpmkItem GetSelectedCpmk()
        {
            string sel = (cmbCpmk.SelectedItem != null) ? cmbCpmk.SelectedItem.ToString() : "";
            // Nothing selected, or the general entry, yields a synthesized CPMK built from the
            // question number and course name.
            if (string.IsNullOrEmpty(sel) || sel.StartsWith("("))
            {
                return new CpmkItem("CPMK " + _nomor, "Menguasai prinsip dan aplikasi " + (_rps != null ? _rps.NamaMK : "Mata Kuliah"), "CPL 01");
            }

            int idx = sel.IndexOf(':');
            // A colon missing or at position 0 makes the whole text the description under a
            // number-based code.
            if (idx > 0)
            {
                string kode = sel.Substring(0, idx).Trim();
                string deskripsi = sel.Substring(idx + 1).Trim();
                return new CpmkItem(kode, deskripsi, "CPL 01");
            }
            return new CpmkItem("CPMK " + _nomor, sel, "CPL 01");
        }

        /// <summary>
        /// This runs for every CPMK or form change. Any manual edits to the indicator are replaced
        /// by the template for the current form, and the intro is rebuilt at the end.
        /// </summary>
        private void OnCpmkOrBentukChanged(bool isBentukChanged)
        {
            // This returns early while the CPMK list is filled before any form is chosen.
            if (cmbBentukSoal.SelectedItem == null) return;
            string bentuk = cmbBentukSoal.SelectedItem.ToString();

            // The per-form defaults are: multiple choice 5×20, essay 2×25, case study 3×30, short
            // answer 5×20, true/false 4×20. Edit mode skips them so stored values survive.
            if (isBentukChanged && !_isEdit)
            {
                if (bentuk.IndexOf("Pilihan Ganda", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    numButir.Value = 5;
                    numBobot.Value = 20;
                }
                else if (bentuk.IndexOf("Esai", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    numButir.Value = 2;
                    numBobot.Value = 25;
                }
                else if (bentuk.IndexOf("Studi Kasus", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    numButir.Value = 3;
                    numBobot.Value = 30;
                }
                else if (bentuk.IndexOf("Isian", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    numButir.Value = 5;
                    numBobot.Value = 20;
                }
                else if (bentuk.IndexOf("Benar / Salah", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    numButir.Value = 4;
                    numBobot.Value = 20;
                }
            }

            CpmkItem cpmk = GetSelectedCpmk();
            string courseName = (_rps != null && !string.IsNullOrEmpty(_rps.NamaMK)) ? _rps.NamaMK : "Mata Kuliah";
            // The cleaned topic from SoalAiEngine is inserted into each indicator template below.
            string cleanTopic = SoalAiEngine.CleanCpmkTopic(cpmk.Deskripsi, courseName);

            // Default indikator mapping based on question type
            if (bentuk.IndexOf("Pilihan Ganda", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                txtIndikator.Text = $"Penguasaan konsep dan kemampuan analitis terkait {cleanTopic} pada {courseName}.";
            }
            else if (bentuk.IndexOf("Studi Kasus", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                txtIndikator.Text = $"Kemampuan dekomposisi masalah kasus nyata dan formulasi strategi solutif terkait {cleanTopic} ({courseName}).";
            }
            else if (bentuk.IndexOf("Isian", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                txtIndikator.Text = $"Ketepatan definisi terminologi, pemahaman formula, dan penerapan teknis {cleanTopic} pada {courseName}.";
            }
            else if (bentuk.IndexOf("Benar / Salah", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                txtIndikator.Text = $"Kemampuan verifikasi keabsahan kaidah teoretis dan justifikasi ilmiah terkait {cleanTopic} ({courseName}).";
            }
            else
            {
                txtIndikator.Text = $"Kemampuan analisis kritis, evaluasi mutu, dan perancangan solusi pada {cleanTopic} ({courseName}).";
            }

            // Setting the count may already have refreshed the intro through ValueChanged. This
            // call covers form changes that leave the count unchanged.
            UpdateNarasiPengantar();
        }

        /// <summary>
        /// This rebuilds the intro text for the current form. Only the multiple-choice text
        /// includes the item range.
        /// </summary>
        private void UpdateNarasiPengantar()
        {
            if (cmbBentukSoal.SelectedItem == null) return;
            string bentuk = cmbBentukSoal.SelectedItem.ToString();
            int n = (int)numButir.Value;
            int end = _startButir + n - 1;
            // For example, a start of 6 with 5 items gives end 10 and "6 – 10", while 1 item gives
            // "6". The edit constructor reads the first number back from this label.
            string rangeLabel = (n == 1) ? _startButir.ToString() : (_startButir + " – " + end);
            string courseName = (_rps != null && !string.IsNullOrEmpty(_rps.NamaMK)) ? _rps.NamaMK : "Mata Kuliah";

            if (bentuk.IndexOf("Pilihan Ganda", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                txtNarasi.Text = $"Pilihlah salah satu jawaban yang paling tepat (A, B, C, D, atau E) untuk butir pertanyaan {rangeLabel} berikut:";
            }
            else if (bentuk.IndexOf("Studi Kasus", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                txtNarasi.Text = $"Berdasarkan skenario kasus kontekstual pada bidang {courseName}, lakukan analisis mendalam terhadap butir instruksi berikut:";
            }
            else if (bentuk.IndexOf("Isian", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                txtNarasi.Text = "Jawablah butir isian terstruktur dan instruksi teknis berikut secara ringkas, tepat, dan jelas:";
            }
            else if (bentuk.IndexOf("Benar / Salah", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                txtNarasi.Text = "Tentukan apakah setiap butir pernyataan berikut BENAR (B) atau SALAH (S), dan sertakan argumen ilmiah pendukungnya:";
            }
            else
            {
                txtNarasi.Text = "Jawablah butir pertanyaan uraian analitis berikut secara mendalam, sistematis, dan berlandaskan kaidah keilmuan:";
            }
        }

        /// <summary>
        /// This calls the generator with the current controls and the cloud settings, on the UI
        /// thread, so the form blocks until it returns.
        /// </summary>
        private void BtnGenerateAi_Click(object sender, EventArgs e)
        {
            CpmkItem cpmk = GetSelectedCpmk();
            string bentuk = SelectedBentukSoal;
            int jumlah = (int)numButir.Value;
            int bobot = (int)numBobot.Value;

            this.Cursor = Cursors.WaitCursor;
            try
            {
                SoalItem generated = SoalAiEngine.GenerateCustomSoalCluster(
                    _rps,
                    bentuk,
                    cpmk,
                    _nomor,
                    _startButir,
                    jumlah,
                    bobot,
                    _useCloud,
                    _apiKey,
                    _model
                );

                // A null result or one with no items leaves all three fields unchanged and shows
                // no message.
                if (generated != null && generated.ButirPertanyaan != null && generated.ButirPertanyaan.Count > 0)
                {
                    txtIndikator.Text = generated.IndikatorMateri;
                    txtNarasi.Text = generated.NarasiPengantar;

                    StringBuilder sb = new StringBuilder();
                    for (int i = 0; i < generated.ButirPertanyaan.Count; i++)
                    {
                        // Items are joined with one blank line as returned. Unlike
                        // ApplyExistingValues, no number prefix is added here.
                        if (i > 0) sb.AppendLine().AppendLine();
                        sb.Append(generated.ButirPertanyaan[i]);
                    }
                    txtButirPertanyaan.Text = sb.ToString();
                }
            }
            catch (Exception ex)
            {
                // The failure is reported and the previous draft is kept. The finally block
                // restores the cursor either way.
                MessageBox.Show("Gagal meng-generate butir soal:\n" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// This replaces the whole draft, without asking, with numbered placeholders for the
        /// current form and count.
        /// </summary>
        private void BtnTemplateManual_Click(object sender, EventArgs e)
        {
            string bentuk = SelectedBentukSoal;
            int jumlah = (int)numButir.Value;
            int bobot = (int)numBobot.Value;
            // The score uses integer division, so remainders are dropped. For example, 25 points
            // over 2 items gives 12 each, and 20 over 5 gives 4.
            int skorPerButir = bobot / (jumlah > 0 ? jumlah : 1);

            StringBuilder sb = new StringBuilder();
            if (bentuk.IndexOf("Pilihan Ganda", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                for (int i = 0; i < jumlah; i++)
                {
                    int nomorButir = _startButir + i;
                    if (i > 0) sb.AppendLine().AppendLine();
                    sb.AppendLine($"{nomorButir}. [Tuliskan stem pertanyaan pilihan ganda Anda di sini] ({skorPerButir} poin)");
                    // Options and the key are indented and start with letters, so only the stem
                    // line begins with a number.
                    sb.AppendLine("   A. [Pilihan A]");
                    sb.AppendLine("   B. [Pilihan B]");
                    sb.AppendLine("   C. [Pilihan C]");
                    sb.AppendLine("   D. [Pilihan D]");
                    sb.AppendLine("   E. [Pilihan E]");
                    sb.Append("   *Kunci Jawaban: A (Alasan jawaban yang benar)");
                }
            }
            else if (bentuk.IndexOf("Benar / Salah", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                for (int i = 0; i < jumlah; i++)
                {
                    int nomorButir = _startButir + i;
                    if (i > 0) sb.AppendLine().AppendLine();
                    sb.Append($"{nomorButir}. Pernyataan: [Tuliskan pernyataan teoretis di sini]. [Benar / Salah] - Berikan alasan ilmiah Anda! ({skorPerButir} poin)");
                }
            }
            else
            {
                for (int i = 0; i < jumlah; i++)
                {
                    int nomorButir = _startButir + i;
                    if (i > 0) sb.AppendLine().AppendLine();
                    sb.Append($"{nomorButir}. [Tuliskan butir pertanyaan analitis / instruksi kerja di sini] ({skorPerButir} poin)");
                }
            }
            txtButirPertanyaan.Text = sb.ToString();
        }

        /// <summary>
        /// This validates and parses the draft, then builds ResultSoalItem from the controls and
        /// closes with OK.
        /// </summary>
        private void BtnSimpan_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(txtButirPertanyaan.Text))
            {
                MessageBox.Show("Draf butir pertanyaan tidak boleh kosong. Silakan tulis pertanyaan atau klik Generate AI.", "Peringatan", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                txtButirPertanyaan.Focus();
                return;
            }

            // A zero-item result means no numbered line was found, which is reported separately
            // from an empty box.
            List<string> parsedList = SoalAiEngine.ParseButirTextToList(txtButirPertanyaan.Text);
            if (parsedList.Count == 0)
            {
                MessageBox.Show("Gagal mengurai butir pertanyaan. Pastikan setiap butir memiliki nomor (contoh: '1. ...').", "Format Tidak Sesuai", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            CpmkItem cpmk = GetSelectedCpmk();
            // The range uses the parsed count, not the count box. For example, a start of 6 with 3
            // parsed items gives "6 – 8".
            int n = parsedList.Count;
            int finalStartButir = _startButir;
            int endButir = finalStartButir + n - 1;
            string rangeLabel = (n == 1) ? finalStartButir.ToString() : (finalStartButir + " – " + endButir);

            // The weight comes from the box as shown, and the indicator and intro are trimmed.
            ResultSoalItem = new SoalItem
            {
                Nomor = _nomor,
                IdCpmk = cpmk.Kode ?? ("CPMK " + _nomor),
                DeskripsiCpmk = cpmk.Deskripsi ?? ("Capaian pembelajaran " + cpmk.Kode),
                BobotPoin = (int)numBobot.Value,
                NomorButir = rangeLabel,
                IndikatorMateri = txtIndikator.Text.Trim(),
                NarasiPengantar = txtNarasi.Text.Trim(),
                ButirPertanyaan = parsedList,
                // The editor does not show the rubric, so an edited question keeps its own.
                RubrikPenskoran = _existingItem != null ? _existingItem.RubrikPenskoran : new List<string>()
            };

            // The result is set before DialogResult and Close, so the caller sees a filled item on
            // OK.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
