/*
 * Builds the first tab of the main form, where a course's identity data, learning outcomes and AI
 * options are entered. A SplitContainer holds two scrollable panels. The left panel holds course
 * and lecturer fields, placed top to bottom by a running y-offset. The right panel holds the CPL
 * and CPMK grids and a group of AI engine options. Every input control is stored in a form-level
 * field so other MainForm code can read it. A few handlers write directly into _rps or call
 * SyncCpmkToAllTabs, RefreshTugasSelector and RefreshRubrikSelector, so edits here reach the other
 * tabs straight away.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace RpsObeGenerator
{
    public partial class MainForm : Form
    {
        // 2. TAB 1: Identitas & Konteks
        private void BuildTabIdentitas()
        {
            // Padding on the tab page keeps the split container a few pixels off the tab edges.
            tabIdentitas.Padding = new Padding(6);
            // Both panel minimums are 20 px so that any SplitterDistance the resize handler sets
            // stays valid for narrow windows.
            var split = new SplitContainer();
            split.Dock = DockStyle.Fill;
            split.Panel1MinSize = 20;
            split.Panel2MinSize = 20;
            // Above 600 px wide, the splitter goes to half the width minus 6, but never below 320.
            // For example, width 1000 gives 494, and width 620 gives max(320, 304) = 320. At 600
            // or less the current distance is kept.
            split.Resize += (s, e) => { if (split.Width > 600) split.SplitterDistance = Math.Max(320, split.Width / 2 - 6); };
            var leftPanel = new Panel(); leftPanel.Dock = DockStyle.Fill; leftPanel.AutoScroll = true; leftPanel.Padding = new Padding(4);
            // ty is the next free y-position in the left panel. Each row adds its own height plus
            // a small gap, and AddResponsiveField / AddResponsiveFieldPair advance it through the
            // ref parameter.
            int ty = 6;
            var lblInfo = new Label { Text = "Informasi Perguruan Tinggi & Mata Kuliah", Font = new Font("Segoe UI", 10f, FontStyle.Bold), Location = new Point(8, ty), AutoSize = true, UseMnemonic = false };
            leftPanel.Controls.Add(lblInfo); ty += 26;
            txtUniv = AddResponsiveField(leftPanel, "Perguruan Tinggi:", ref ty);
            txtFakultas = AddResponsiveField(leftPanel, "Fakultas:", ref ty);
            txtProdi = AddResponsiveField(leftPanel, "Program Studi:", ref ty);
            txtNamaMk = AddResponsiveField(leftPanel, "Nama Mata Kuliah:", ref ty);
            AddResponsiveFieldPair(leftPanel, "Kode Mata Kuliah:", out txtKodeMk, "Rumpun:", out txtRumpun, ref ty);
            // Five fixed-width columns hold the labels and the two spinners, and the last 100%
            // column gives the language combo whatever width is left. The Right anchor lets the
            // row stretch with the panel after it is placed.
            var row1 = new TableLayoutPanel { Location = new Point(8, ty), Height = 28, Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right, ColumnCount = 6, RowCount = 1, Margin = new Padding(0), Padding = new Padding(0) };
            // Math.Max keeps the row at least 300 px wide even when the panel's client width is
            // still small while it is being built.
            row1.Width = Math.Max(300, leftPanel.ClientSize.Width - 16);
            row1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 72)); row1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 48)); row1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 68)); row1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 48)); row1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 95)); row1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            var sksLbl = new Label { Text = "Bobot SKS:", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft };
            // The SKS weight is limited to 1–6 and starts at 2.
            numSks = new NumericUpDown { Dock = DockStyle.Fill, Minimum = 1, Maximum = 6, Value = 2 };
            var semLbl = new Label { Text = "Semester:", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleRight };
            // The semester is limited to 1–8 and starts at 7.
            numSemester = new NumericUpDown { Dock = DockStyle.Fill, Minimum = 1, Maximum = 8, Value = 7 };
            var langLbl = new Label { Text = "Bahasa Silabus:", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleRight, Font = new Font("Segoe UI", 8.5f, FontStyle.Bold) };
            cmbBahasa = new ComboBox { Dock = DockStyle.Fill, DropDownStyle = ComboBoxStyle.DropDownList, Font = new Font("Segoe UI", 8.5f) };
            cmbBahasa.Items.AddRange(new object[] { "🇮🇩 Bahasa Indonesia", "🇬🇧 English (International)" });
            // Index 0 selects the first language entry by default.
            cmbBahasa.SelectedIndex = 0;
            row1.Controls.Add(sksLbl, 0, 0); row1.Controls.Add(numSks, 1, 0); row1.Controls.Add(semLbl, 2, 0);
            row1.Controls.Add(numSemester, 3, 0); row1.Controls.Add(langLbl, 4, 0); row1.Controls.Add(cmbBahasa, 5, 0);
            leftPanel.Controls.Add(row1); ty += 30;
            // The second row uses the same layout scheme: four fixed columns and a final 100%
            // column for the revision date box.
            var row2 = new TableLayoutPanel { Location = new Point(8, ty), Height = 28, Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right, ColumnCount = 5, RowCount = 1, Margin = new Padding(0), Padding = new Padding(0) };
            row2.Width = Math.Max(300, leftPanel.ClientSize.Width - 16);
            row2.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 105)); row2.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 48)); row2.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 90)); row2.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 85)); row2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            var tgtLbl = new Label { Text = "Target Jml Tugas:", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft, Font = new Font("Segoe UI", 8.5f, FontStyle.Bold) };
            // The value 3 is set in the initializer, before ValueChanged is attached, so building
            // the form does not run the handler below.
            numJumlahTugas = new NumericUpDown { Dock = DockStyle.Fill, Minimum = 1, Maximum = 6, Value = 3, Font = new Font("Segoe UI", 9f, FontStyle.Bold) };
            numJumlahTugas.ValueChanged += (s, e) =>
            {
                // Until a document is loaded in _rps there is no task list to resize, so the
                // change only shows in the spinner.
                if (_rps == null) return;
                int target = (int)numJumlahTugas.Value;
                _rps.TargetJumlahTugas = target;
                // A null list is replaced with an empty one, so the count comparisons below can
                // always run.
                if (_rps.TugasList == null) _rps.TugasList = new System.Collections.Generic.List<TugasItem>();
                if (_rps.TugasList.Count < target)
                {
                    // When growing, a full list of target generic tasks is generated from the
                    // course name and CPMK list, but only the entries from the current count
                    // upward are appended. For example, with 2 existing tasks and target 4,
                    // generated[2] and generated[3] are added as numbers 3 and 4, and the user's
                    // first two tasks are kept. If the generator returns fewer items, the loop
                    // stops at generated.Count.
                    var generated = AiEngine.GenerateGenericTugasList(_rps.NamaMK, _rps.CpmkList, target);
                    for (int ti = _rps.TugasList.Count; ti < target && ti < generated.Count; ti++)
                    {
                        var item = generated[ti];
                        item.Nomor = ti + 1;
                        _rps.TugasList.Add(item);
                    }
                }
                else if (_rps.TugasList.Count > target)
                {
                    // When shrinking, tasks are removed from the end, so the earliest ones
                    // survive. Going from 5 to 3 drops tasks 4 and 5.
                    while (_rps.TugasList.Count > target)
                    {
                        _rps.TugasList.RemoveAt(_rps.TugasList.Count - 1);
                    }
                }
                // All tasks are renumbered 1..Count so each Nomor always matches its position in
                // the list, whatever branch ran above.
                for (int ti = 0; ti < _rps.TugasList.Count; ti++) _rps.TugasList[ti].Nomor = ti + 1;
                // The task and rubric selectors are rebuilt after the list changes, and the task
                // selector jumps back to index 0.
                RefreshTugasSelector(0);
                RefreshRubrikSelector();
            };
            // The quiz option starts checked.
            chkIncludeQuiz = new CheckBox { Text = "Kuis (10%)", Dock = DockStyle.Fill, Checked = true, Font = new Font("Segoe UI", 8.5f) };
            var tgLbl = new Label { Text = "Tanggal Revisi:", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleRight };
            txtTanggal = new TextBox { Dock = DockStyle.Fill };
            row2.Controls.Add(tgtLbl, 0, 0); row2.Controls.Add(numJumlahTugas, 1, 0); row2.Controls.Add(chkIncludeQuiz, 2, 0);
            row2.Controls.Add(tgLbl, 3, 0); row2.Controls.Add(txtTanggal, 4, 0);
            leftPanel.Controls.Add(row2); ty += 30;
            var row3 = new TableLayoutPanel { Location = new Point(8, ty), Height = 28, Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right, ColumnCount = 4, RowCount = 1, Margin = new Padding(0), Padding = new Padding(0) };
            row3.Width = Math.Max(300, leftPanel.ClientSize.Width - 16);
            // Two fixed label columns alternate with two 50% columns, so the UTS and UAS combos
            // share the remaining width equally.
            row3.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 78));
            row3.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
            row3.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 78));
            row3.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
            var utsLbl = new Label { Text = "Model UTS:", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft, Font = new Font("Segoe UI", 8.5f, FontStyle.Bold) };
            cmbModelUts = new ComboBox { Dock = DockStyle.Fill, DropDownStyle = ComboBoxStyle.DropDownList, Font = new Font("Segoe UI", 8.5f) };
            // The UTS and UAS lists hold the same four options in different orders. Index 0
            // therefore defaults UTS to the written exam and UAS to the applied project.
            cmbModelUts.Items.AddRange(new object[] { "Ujian Tertulis (Esai/Kasus)", "Proyek Terapan (PjBL)", "Take-Home Examination", "Portofolio & Unjuk Kerja" });
            cmbModelUts.SelectedIndex = 0;
            var uasLbl = new Label { Text = "Model UAS:", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleRight, Font = new Font("Segoe UI", 8.5f, FontStyle.Bold) };
            cmbModelUas = new ComboBox { Dock = DockStyle.Fill, DropDownStyle = ComboBoxStyle.DropDownList, Font = new Font("Segoe UI", 8.5f) };
            cmbModelUas.Items.AddRange(new object[] { "Proyek Terapan (PjBL)", "Ujian Tertulis (Esai/Kasus)", "Take-Home Examination", "Portofolio & Unjuk Kerja" });
            cmbModelUas.SelectedIndex = 0;
            // One shared handler rewrites both ModelUts and ModelUas whenever either combo
            // changes, converting display text to keys through GetModelKeyFromText.
            EventHandler onModelChanged = (s, e) => {
                if (_rps == null) return;
                _rps.ModelUts = GetModelKeyFromText(cmbModelUts.Text);
                _rps.ModelUas = GetModelKeyFromText(cmbModelUas.Text);
            };
            // The handler is attached after both SelectedIndex = 0 assignments, so the default
            // selections do not trigger it.
            cmbModelUts.SelectedIndexChanged += onModelChanged;
            cmbModelUas.SelectedIndexChanged += onModelChanged;
            row3.Controls.Add(utsLbl, 0, 0); row3.Controls.Add(cmbModelUts, 1, 0); row3.Controls.Add(uasLbl, 2, 0); row3.Controls.Add(cmbModelUas, 3, 0);
            leftPanel.Controls.Add(row3); ty += 30;
            // Each pair call places a name field and its NIDN field on one row and advances ty
            // once.
            AddResponsiveFieldPair(leftPanel, "Dosen Pengembang:", out txtPengembang, "NIDN:", out txtNidnPengembang, ref ty);
            AddResponsiveFieldPair(leftPanel, "Koordinator RMK:", out txtKoordinator, "NIDN:", out txtNidnKoordinator, ref ty);
            AddResponsiveFieldPair(leftPanel, "Ketua Program Studi:", out txtKaprodi, "NIDN:", out txtNidnKaprodi, ref ty);
            var lblDesc = new Label { Text = "Deskripsi Mata Kuliah:", Location = new Point(8, ty), AutoSize = true, Font = new Font("Segoe UI", 9f, FontStyle.Bold) };
            // The hint is placed at a fixed x of 165 so it sits to the right of the description
            // label on the same line.
            var lblDescHint = new Label { Text = "(Boleh dikosongkan — otomatis disusun komprehensif oleh AI saat klik 'Jalankan AI')", Location = new Point(165, ty + 1), AutoSize = true, Font = new Font("Segoe UI", 8f, FontStyle.Italic), ForeColor = Color.FromArgb(13, 148, 136) };
            leftPanel.Controls.Add(lblDesc);
            leftPanel.Controls.Add(lblDescHint); 
            ty += 22;
            // The multiline box is docked inside a fixed-height wrapper panel so it fills 110 px.
            // The later ty += 118 is that height plus an 8 px gap.
            var descPanel = new Panel { Location = new Point(8, ty), Height = 110, Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right };
            descPanel.Width = Math.Max(300, leftPanel.ClientSize.Width - 16);
            txtDeskripsi = new TextBox { Dock = DockStyle.Fill, Multiline = true, ScrollBars = ScrollBars.Vertical, Font = new Font("Segoe UI", 9f) };
            descPanel.Controls.Add(txtDeskripsi); leftPanel.Controls.Add(descPanel); ty += 118;
            split.Panel1.Controls.Add(leftPanel);

            // The right panel keeps its own running offset ry, separate from ty.
            var rightPanel = new Panel(); rightPanel.Dock = DockStyle.Fill; rightPanel.AutoScroll = true; rightPanel.Padding = new Padding(6);
            int ry = 6;
            var cplHeader = new Panel { Location = new Point(8, ry), Height = 28, Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right };
            cplHeader.Width = Math.Max(300, rightPanel.ClientSize.Width - 16);
            var cplTitleLbl = new Label { Text = "Capaian Pembelajaran Lulusan (CPL) Prodi pada MK Ini:", Font = new Font("Segoe UI", 9f, FontStyle.Bold), Location = new Point(0, 4), AutoSize = true };
            // The import button's x is taken from the header width at creation. Its Top|Right
            // anchor then keeps it at the right edge as the header stretches.
            var btnCplImport = new Button { Text = "📊 Import Excel", Size = new Size(110, 26), Anchor = AnchorStyles.Top | AnchorStyles.Right, Location = new Point(cplHeader.Width - 112, 1), BackColor = Color.FromArgb(240, 253, 250), ForeColor = Color.FromArgb(13, 148, 136), FlatStyle = FlatStyle.Flat, Font = new Font("Segoe UI", 8f, FontStyle.Bold), Cursor = Cursors.Hand };
            btnCplImport.FlatAppearance.BorderColor = Color.FromArgb(45, 212, 191);
            btnCplImport.Click += BtnImportExcel_Click;
            cplHeader.Controls.AddRange(new Control[] { cplTitleLbl, btnCplImport });
            rightPanel.Controls.Add(cplHeader);
            ry += 30;
            // The grid is 110 px tall, and ry += 114 leaves a 4 px gap below it.
            gridCpl = new DataGridView(); gridCpl.Location = new Point(8, ry); gridCpl.Height = 110; gridCpl.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            // Fill mode spreads the FillWeight values across the grid's width. For example, 22 and
            // 78 give the code column about a fifth of the width.
            gridCpl.AllowUserToAddRows = false; gridCpl.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            gridCpl.Columns.Add("colKode", "Kode CPL"); gridCpl.Columns["colKode"].FillWeight = 22;
            gridCpl.Columns.Add("colDesk", "Deskripsi Capaian Pembelajaran Lulusan"); gridCpl.Columns["colDesk"].FillWeight = 78;
            rightPanel.Controls.Add(gridCpl); ry += 114;
            var cplButtons = new FlowLayoutPanel { Location = new Point(8, ry), Height = 32, AutoSize = true };
            // The new code is based on the current row count, not on existing codes. With 3 rows
            // the new row is "CPL 4".
            btnAddCpl = new Button { Text = "+ Tambah CPL", Size = new Size(110, 28), BackColor = Color.FromArgb(243, 244, 246), FlatStyle = FlatStyle.Flat }; btnAddCpl.Click += (s, e) => gridCpl.Rows.Add("CPL " + (gridCpl.Rows.Count + 1), "Deskripsi capaian pembelajaran lulusan...");
            // The first selected row is removed if there is one, otherwise the last row. An empty
            // grid is left unchanged.
            btnDelCpl = new Button { Text = "- Hapus CPL", Size = new Size(100, 28), BackColor = Color.FromArgb(243, 244, 246), FlatStyle = FlatStyle.Flat }; btnDelCpl.Click += (s, e) => { if (gridCpl.SelectedRows.Count > 0) gridCpl.Rows.RemoveAt(gridCpl.SelectedRows[0].Index); else if (gridCpl.Rows.Count > 0) gridCpl.Rows.RemoveAt(gridCpl.Rows.Count - 1); };
            cplButtons.Controls.Add(btnAddCpl); cplButtons.Controls.Add(btnDelCpl);
            rightPanel.Controls.Add(cplButtons);
            ry += 34;
            var cpmkTitleLbl = new Label { Text = "Capaian Pembelajaran Mata Kuliah (CPMK) & CPL yang Didukung:", Font = new Font("Segoe UI", 9f, FontStyle.Bold), Location = new Point(8, ry), AutoSize = true };
            rightPanel.Controls.Add(cpmkTitleLbl);
            ry += 22;
            gridCpmk = new DataGridView(); gridCpmk.Location = new Point(8, ry); gridCpmk.Height = 110; gridCpmk.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            gridCpmk.AllowUserToAddRows = false; gridCpmk.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            gridCpmk.Columns.Add("colCpmkKode", "Kode CPMK"); gridCpmk.Columns["colCpmkKode"].FillWeight = 20;
            gridCpmk.Columns.Add("colCpmkDesk", "Deskripsi Capaian Pembelajaran Mata Kuliah"); gridCpmk.Columns["colCpmkDesk"].FillWeight = 62;
            gridCpmk.Columns.Add("colCpmkCpl", "CPL Terkait"); gridCpmk.Columns["colCpmkCpl"].FillWeight = 18;
            // Every cell edit in the CPMK grid is pushed to the other tabs at once through
            // SyncCpmkToAllTabs.
            gridCpmk.CellValueChanged += (s, e) => { SyncCpmkToAllTabs(); };
            rightPanel.Controls.Add(gridCpmk); ry += 114;
            var cpmkButtons = new FlowLayoutPanel { Location = new Point(8, ry), Height = 32, AutoSize = true, WrapContents = true };
            // Added rows get a numbered CPMK code and "CPL 10" as the default linked CPL, and are
            // synced immediately.
            btnAddCpmk = new Button { Text = "+ Tambah CPMK", Size = new Size(108, 28), BackColor = Color.FromArgb(243, 244, 246), FlatStyle = FlatStyle.Flat }; btnAddCpmk.Click += (s, e) => { gridCpmk.Rows.Add("CPMK " + (gridCpmk.Rows.Count + 1), "Deskripsi capaian pembelajaran mata kuliah...", "CPL 10"); SyncCpmkToAllTabs(); };
            // Removal follows the same selected-or-last rule as the CPL grid. The sync runs even
            // when the grid was empty and nothing was removed.
            btnDelCpmk = new Button { Text = "- Hapus CPMK", Size = new Size(98, 28), BackColor = Color.FromArgb(243, 244, 246), FlatStyle = FlatStyle.Flat }; btnDelCpmk.Click += (s, e) => { if (gridCpmk.SelectedRows.Count > 0) gridCpmk.Rows.RemoveAt(gridCpmk.SelectedRows[0].Index); else if (gridCpmk.Rows.Count > 0) gridCpmk.Rows.RemoveAt(gridCpmk.Rows.Count - 1); SyncCpmkToAllTabs(); };
            btnPasteCpmk = new Button { Text = "📋 Tempel Excel", Size = new Size(115, 28), BackColor = Color.FromArgb(240, 253, 250), ForeColor = Color.FromArgb(13, 148, 136), FlatStyle = FlatStyle.Flat, Font = new Font("Segoe UI", 8.5f, FontStyle.Bold), Cursor = Cursors.Hand };
            // One ToolTip instance serves both the paste and import buttons.
            System.Windows.Forms.ToolTip cpmkToolTip = new System.Windows.Forms.ToolTip(); cpmkToolTip.SetToolTip(btnPasteCpmk, "Tempel mapping CPMK dari Excel (Clipboard)");
            // Pasting reads CPMK mappings from the clipboard through DoPasteCpmkFromClipboard, and
            // importing from a file goes through DoImportCpmkFile.
            btnPasteCpmk.FlatAppearance.BorderColor = Color.FromArgb(94, 234, 212); btnPasteCpmk.Click += (s, e) => DoPasteCpmkFromClipboard();
            btnImportCpmk = new Button { Text = "📥 Impor Excel", Size = new Size(110, 28), BackColor = Color.FromArgb(239, 246, 255), ForeColor = Color.FromArgb(29, 78, 216), FlatStyle = FlatStyle.Flat, Font = new Font("Segoe UI", 8.5f, FontStyle.Bold), Cursor = Cursors.Hand };
            cpmkToolTip.SetToolTip(btnImportCpmk, "Impor file Excel / CSV kurikulum CPMK...");
            btnImportCpmk.FlatAppearance.BorderColor = Color.FromArgb(147, 197, 253); btnImportCpmk.Click += (s, e) => DoImportCpmkFile();
            cpmkButtons.Controls.Add(btnAddCpmk); cpmkButtons.Controls.Add(btnDelCpmk); cpmkButtons.Controls.Add(btnPasteCpmk); cpmkButtons.Controls.Add(btnImportCpmk);
            rightPanel.Controls.Add(cpmkButtons);
            ry += 36;
            // The group box has a fixed height of 175, and its children use fixed y-positions
            // inside it (20, 42, 68 and 130).
            var aiOpts = new GroupBox { Text = "Opsi Mesin AI (Artificial Intelligence)", Font = new Font("Segoe UI", 9f, FontStyle.Bold), Location = new Point(8, ry), Height = 175, Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right };
            rbOfflineAi = new RadioButton { Text = "Smart Offline AI Engine (Bawaan • Cepat • 100% Luring)", Location = new Point(12, 20), AutoSize = true, Font = new Font("Segoe UI", 8.5f) };
            // The online option is checked by default. Both radio buttons sit in the same group
            // box, so checking one unchecks the other.
            rbGeminiAi = new RadioButton { Text = "Online Cloud AI (SnifoxAI • Gemini 3.7 / Claude / DeepSeek)", Location = new Point(12, 42), AutoSize = true, Checked = true, Font = new Font("Segoe UI", 8.5f, FontStyle.Bold), ForeColor = Color.FromArgb(30, 58, 138) };
            var geminiRow = new TableLayoutPanel { Location = new Point(10, 68), Height = 56, Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right, ColumnCount = 2, RowCount = 2, Margin = new Padding(0), Padding = new Padding(0) };
            // The width is computed from the group box's client width at construction, and the
            // Left|Right anchor stretches it afterwards.
            geminiRow.Width = aiOpts.ClientSize.Width - 20;
            geminiRow.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 65));
            geminiRow.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            var keyLbl = new Label { Text = "API Key:", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft, Font = new Font("Segoe UI", 8.5f) };
            // The key box masks its characters with the system password character.
            txtGeminiKey = new TextBox { Text = "YOUR_API_KEY", Dock = DockStyle.Fill, UseSystemPasswordChar = true };
            var modRowLbl = new Label { Text = "Model:", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft, Font = new Font("Segoe UI", 8.5f) };
            cmbModel = new ComboBox { Dock = DockStyle.Fill, DropDownStyle = ComboBoxStyle.DropDownList, Font = new Font("Segoe UI", 8.5f) };
            cmbModel.Items.AddRange(new object[] {
                "google/gemini-3.7-flash (Rekomendasi - Cepat & Cerdas)",
                "google/gemini-3.8-flash",
                "google/gemini-3.1-pro",
                "deepseek/deepseek-v4.1-flash",
                "anthropic/claude-sonnet-5",
                "openai/gpt-5.5"
            });
            cmbModel.SelectedIndex = 0;
            // The drop-down list is 380 px wide, wider than the combo itself, so the long model
            // entries can be read in full.
            cmbModel.DropDownWidth = 380;
            geminiRow.Controls.Add(keyLbl, 0, 0); geminiRow.Controls.Add(txtGeminiKey, 1, 0);
            geminiRow.Controls.Add(modRowLbl, 0, 1); geminiRow.Controls.Add(cmbModel, 1, 1);
            btnCallGemini = new Button { Text = "✨ Generate via Online AI", Location = new Point(10, 130), Height = 32, Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right, BackColor = Color.FromArgb(79, 70, 229), ForeColor = Color.White, FlatStyle = FlatStyle.Flat, Font = new Font("Segoe UI", 9f, FontStyle.Bold), Cursor = Cursors.Hand };
            btnCallGemini.Width = aiOpts.ClientSize.Width - 20;
            // Clicking the generate button runs BtnCallGemini_Click.
            btnCallGemini.Click += BtnCallGemini_Click;
            aiOpts.Controls.Add(rbOfflineAi); aiOpts.Controls.Add(rbGeminiAi);
            aiOpts.Controls.Add(geminiRow); aiOpts.Controls.Add(btnCallGemini);
            rightPanel.Controls.Add(aiOpts);
            split.Panel2.Controls.Add(rightPanel);
            // The split container is added to the tab only after both panels are fully populated.
            tabIdentitas.Controls.Add(split);
        }

    }
}
