/*
 * Builds three tabs of the main form: weekly topics with references and media, the weekly plan
 * grid, and the student task editor. It also moves one task at a time between its data object and
 * the editor's boxes. Layout uses docking and TableLayoutPanel rows, with AddResponsiveField,
 * AddResponsiveFieldPair and CaptionedBox for label-and-box pieces. _boundTugas marks the task
 * shown; switching tasks calls SaveCurrentTugasDetail before BindTugasDetail, so the outgoing task
 * gets its edits before the boxes are overwritten.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace RpsObeGenerator
{
    public partial class MainForm : Form
    {
        // The task whose details the Tugas tab shows; edits are written back to it.
        private TugasItem _boundTugas;

        /// <summary>
        /// Adds a label and a text box as one row at y, stretched with the panel, and moves y
        /// past it.
        /// </summary>
        private TextBox AddResponsiveField(Panel parent, string label, ref int y)
        {
            // Width is the parent's client width minus 8 px per side, at least 300 px; the right
            // anchor keeps it stretching later. The label column is fixed at 140 px and the box
            // takes the rest.
            var row = new TableLayoutPanel { Location = new Point(8, y), Height = 28, Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right, ColumnCount = 2, RowCount = 1, Margin = new Padding(0), Padding = new Padding(0) };
            row.Width = Math.Max(300, parent.ClientSize.Width - 16);
            row.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 140)); row.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            var box = new TextBox { Dock = DockStyle.Fill };
            row.Controls.Add(new Label { Text = label, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft }, 0, 0);
            row.Controls.Add(box, 1, 0);
            // Rows are 28 px high, so stepping y by 30 leaves a 2 px gap.
            parent.Controls.Add(row); y += 30;
            return box;
        }

        /// <summary>
        /// Two boxes on one row: a 140 px label, the first box, a 60 px right-aligned label, then
        /// the second box. The boxes split what is left after the 200 fixed pixels 60:40, so a 740
        /// px row gives them 324 and 216 px.
        /// </summary>
        private void AddResponsiveFieldPair(Panel parent, string label1, out TextBox box1, string label2, out TextBox box2, ref int y)
        {
            var row = new TableLayoutPanel { Location = new Point(8, y), Height = 28, Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right, ColumnCount = 4, RowCount = 1, Margin = new Padding(0), Padding = new Padding(0) };
            row.Width = Math.Max(300, parent.ClientSize.Width - 16);
            row.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 140)); row.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 60)); row.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 60)); row.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 40));
            box1 = new TextBox { Dock = DockStyle.Fill };
            box2 = new TextBox { Dock = DockStyle.Fill };
            row.Controls.Add(new Label { Text = label1, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft }, 0, 0);
            row.Controls.Add(box1, 1, 0);
            row.Controls.Add(new Label { Text = label2, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleRight }, 2, 0);
            row.Controls.Add(box2, 3, 0);
            parent.Controls.Add(row); y += 30;
        }

        // A bold caption above a multiline box that fills the rest of its cell.
        private Panel CaptionedBox(string caption, out TextBox box)
        {
            var wrap = new Panel { Dock = DockStyle.Fill, Padding = new Padding(0, 0, 6, 6) };
            box = new TextBox { Dock = DockStyle.Fill, Multiline = true, ScrollBars = ScrollBars.Vertical, Font = new Font("Segoe UI", 9f) };
            // The fill box is added before the top label. Docking is laid out from the last added
            // control, so the label takes its 22 px strip first and the box fills the rest.
            wrap.Controls.Add(box);
            // With mnemonics off, an '&' in a caption such as "Indikator, Kriteria & Bobot
            // Penilaian:" shows as typed instead of underlining the next letter.
            wrap.Controls.Add(new Label { Text = caption, Dock = DockStyle.Top, Height = 22, Font = new Font("Segoe UI", 9f, FontStyle.Bold), UseMnemonic = false });
            return wrap;
        }

        // 3. TAB 2: Bahan Kajian & Pustaka
        private void BuildTabBahanKajian()
        {
            tabBahanKajian.Padding = new Padding(12);
            var split = new SplitContainer { Dock = DockStyle.Fill, Panel1MinSize = 20, Panel2MinSize = 20 };
            // On every resize the split goes to SafeSetSplitterDistance with 0.45 as the share.
            split.Resize += (s, e) => SafeSetSplitterDistance(split, 0.45);

            var left = new Panel { Dock = DockStyle.Fill, Padding = new Padding(0, 0, 6, 0) };
            listBahanKajian = new ListBox { Dock = DockStyle.Fill, Font = new Font("Segoe UI", 9f), HorizontalScrollbar = true };
            var addRow = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36 };
            txtNewBahan = new TextBox { Width = 300, Font = new Font("Segoe UI", 9f) };
            btnAddBahan = new Button { Text = "+ Tambah Topik", Size = new Size(115, 28), BackColor = Color.FromArgb(243, 244, 246), FlatStyle = FlatStyle.Flat };
            // The new topic takes the next week label; SaveUiToData strips it again.
            btnAddBahan.Click += (s, e) => { if (txtNewBahan.Text.Trim().Length == 0) return; listBahanKajian.Items.Add(string.Format("Minggu {0}: {1}", listBahanKajian.Items.Count + 1, txtNewBahan.Text.Trim())); txtNewBahan.Clear(); };
            btnDelBahan = new Button { Text = "- Hapus Topik", Size = new Size(105, 28), BackColor = Color.FromArgb(243, 244, 246), FlatStyle = FlatStyle.Flat };
            // Deletes only the selected topic and does nothing with no selection; the other topics
            // keep their labels.
            btnDelBahan.Click += (s, e) => { if (listBahanKajian.SelectedIndex >= 0) listBahanKajian.Items.RemoveAt(listBahanKajian.SelectedIndex); };
            addRow.Controls.AddRange(new Control[] { txtNewBahan, btnAddBahan, btnDelBahan });
            // Added as fill, top, bottom, so by the docking order the caption and the add row take
            // their strips before the list fills the middle.
            left.Controls.Add(listBahanKajian);
            left.Controls.Add(new Label { Text = "Bahan Kajian / Topik per Minggu:", Dock = DockStyle.Top, Height = 22, Font = new Font("Segoe UI", 9f, FontStyle.Bold) });
            left.Controls.Add(addRow);
            split.Panel1.Controls.Add(left);

            var right = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 1, RowCount = 4 };
            // The two reference boxes get 32% of the height each and the two media boxes 18% each.
            right.RowStyles.Add(new RowStyle(SizeType.Percent, 32)); right.RowStyles.Add(new RowStyle(SizeType.Percent, 32));
            right.RowStyles.Add(new RowStyle(SizeType.Percent, 18)); right.RowStyles.Add(new RowStyle(SizeType.Percent, 18));
            right.Controls.Add(CaptionedBox("Pustaka Utama (satu per baris):", out txtPustakaUtama), 0, 0);
            right.Controls.Add(CaptionedBox("Pustaka Pendukung (satu per baris):", out txtPustakaPendukung), 0, 1);
            right.Controls.Add(CaptionedBox("Media Pembelajaran - Perangkat Lunak:", out txtMediaSoftware), 0, 2);
            right.Controls.Add(CaptionedBox("Media Pembelajaran - Perangkat Keras:", out txtMediaHardware), 0, 3);
            split.Panel2.Controls.Add(right);

            tabBahanKajian.Controls.Add(split);
        }

        // 4. TAB 3: Rencana 16 Minggu
        private void BuildTabMingguan()
        {
            tabMingguan.Padding = new Padding(12);
            Panel top = new Panel { Dock = DockStyle.Top, Height = 45 };
            Label lbl = new Label { Text = "Rencana Pembelajaran 16 Minggu (Selaras CPMK):", Location = new Point(0, 10), AutoSize = true, Font = new Font("Segoe UI", 10, FontStyle.Bold) };
            btnRecalcHours = new Button { Text = "⏱ Hitung Ulang Jam (SKS)", Location = new Point(400, 6), Size = new Size(200, 30), BackColor = Color.FromArgb(240, 253, 250), ForeColor = Color.FromArgb(13, 148, 136), FlatStyle = FlatStyle.Flat, Font = new Font("Segoe UI", 8.5f, FontStyle.Bold), Cursor = Cursors.Hand };
            // The weeks are generated again for the current SKS, CPMK and topics, as
            // AiEngine.GenerateAll builds them.
            btnRecalcHours.Click += (s, e) => { SaveUiToData(); _rps.MingguList = AiEngine.GenerateMingguList(_rps); BindDataToUi(); };
            btnSyncObeAlignment = new Button { Text = "🔗 Sinkronkan CPMK (OBE)", Location = new Point(610, 6), Size = new Size(200, 30), BackColor = Color.FromArgb(238, 242, 255), ForeColor = Color.FromArgb(79, 70, 229), FlatStyle = FlatStyle.Flat, Font = new Font("Segoe UI", 8.5f, FontStyle.Bold), Cursor = Cursors.Hand };
            btnSyncObeAlignment.Click += (s, e) => SyncCpmkToAllTabs();
            top.Controls.AddRange(new Control[] { lbl, btnRecalcHours, btnSyncObeAlignment });

            gridMingguan = new DataGridView();
            gridMingguan.Dock = DockStyle.Fill;
            // No blank new-row line is offered, so rows appear only through binding.
            gridMingguan.AllowUserToAddRows = false;
            // Fill mode splits the width in proportion to FillWeight. The ten weights below add up
            // to 100, so each is the column's percent of the width; Minggu gets 5%.
            gridMingguan.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            gridMingguan.DefaultCellStyle.WrapMode = DataGridViewTriState.True;
            // Rows grow to fit wrapped cell text; the header row is left out.
            gridMingguan.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCellsExceptHeaders;
            // The column order is the order BindDataToUi writes and SaveUiToData reads.
            gridMingguan.Columns.Add("colMinggu", "Minggu"); gridMingguan.Columns["colMinggu"].FillWeight = 5f;
            gridMingguan.Columns.Add("colIdCpmk", "CPMK"); gridMingguan.Columns["colIdCpmk"].FillWeight = 7f;
            gridMingguan.Columns.Add("colDeskCpmk", "Deskripsi CPMK"); gridMingguan.Columns["colDeskCpmk"].FillWeight = 12f;
            gridMingguan.Columns.Add("colSubCpmk", "Sub-CPMK"); gridMingguan.Columns["colSubCpmk"].FillWeight = 12f;
            gridMingguan.Columns.Add("colIndikator", "Indikator"); gridMingguan.Columns["colIndikator"].FillWeight = 12f;
            gridMingguan.Columns.Add("colAsesmen", "Asesmen & Bobot"); gridMingguan.Columns["colAsesmen"].FillWeight = 10f;
            gridMingguan.Columns.Add("colMateri", "Materi & Pustaka"); gridMingguan.Columns["colMateri"].FillWeight = 12f;
            gridMingguan.Columns.Add("colMetode", "Metode & Waktu"); gridMingguan.Columns["colMetode"].FillWeight = 10f;
            gridMingguan.Columns.Add("colLuring", "Luring"); gridMingguan.Columns["colLuring"].FillWeight = 10f;
            gridMingguan.Columns.Add("colDaring", "Daring"); gridMingguan.Columns["colDaring"].FillWeight = 10f;

            // Grid first and bar last, so the bar takes the top 45 px and the grid fills below it.
            tabMingguan.Controls.Add(gridMingguan);
            tabMingguan.Controls.Add(top);
        }

        // 5. TAB 4: Rencana Tugas Mahasiswa
        private void BuildTabTugas()
        {
            tabTugas.Padding = new Padding(12);
            Panel top = new Panel { Dock = DockStyle.Top, Height = 45 };
            Label lbl = new Label { Text = "Pilih Tugas:", Location = new Point(0, 10), AutoSize = true, Font = new Font("Segoe UI", 10, FontStyle.Bold) };
            // List index i shows task i + 1, hence the +1 when binding; an index of -1 (no
            // selection) is ignored.
            cmbTugasSelector = new ComboBox { Location = new Point(100, 7), Size = new Size(360, 26), DropDownStyle = ComboBoxStyle.DropDownList, Font = new Font("Segoe UI", 9.5f) };
            // Edits of the task shown are kept before the next one is shown.
            cmbTugasSelector.SelectedIndexChanged += (s, e) => { if (cmbTugasSelector.SelectedIndex < 0) return; SaveCurrentTugasDetail(); BindTugasDetail(cmbTugasSelector.SelectedIndex + 1); };
            btnAddTugas = new Button { Text = "+ Tambah Tugas", Location = new Point(470, 6), Size = new Size(120, 30), BackColor = Color.FromArgb(243, 244, 246), FlatStyle = FlatStyle.Flat };
            // The task count spinner on the Identitas tab adds, trims and renumbers the tasks.
            btnAddTugas.Click += (s, e) => { SaveCurrentTugasDetail(); if (numJumlahTugas.Value < numJumlahTugas.Maximum) numJumlahTugas.Value++; RefreshTugasSelector(_rps.TugasList.Count - 1); };
            btnDelTugas = new Button { Text = "- Hapus Tugas", Location = new Point(600, 6), Size = new Size(110, 30), BackColor = Color.FromArgb(243, 244, 246), FlatStyle = FlatStyle.Flat };
            // Removes the selected task itself, then lowers the count by one, so the list is
            // already one entry shorter when the count drops. Nothing happens without a valid
            // selection or with the count at its minimum.
            btnDelTugas.Click += (s, e) => {
                int idx = cmbTugasSelector.SelectedIndex;
                if (idx < 0 || idx >= _rps.TugasList.Count || numJumlahTugas.Value <= numJumlahTugas.Minimum) return;
                _rps.TugasList.RemoveAt(idx);
                numJumlahTugas.Value--;
            };
            top.Controls.AddRange(new Control[] { lbl, cmbTugasSelector, btnAddTugas, btnDelTugas });

            // Built wide, so the right-anchored rows keep a small right margin once docked.
            var fields = new Panel { Dock = DockStyle.Top, Size = new Size(1000, 130) };
            // ty walks down the panel: the first two fields at 4 and 34, the CPMK picker at 64,
            // Pustaka at 94, ending at 124 inside the 130 px panel.
            int ty = 4;
            txtTugasJudul = AddResponsiveField(fields, "Judul Tugas:", ref ty);
            txtTugasCpmk = AddResponsiveField(fields, "Sub-CPMK / CPMK:", ref ty);
            // x = 148 is the row's 8 px offset plus the 140 px label column, so the picker lines
            // up under the text boxes.
            cmbTugasCpmkQuick = new ComboBox { Location = new Point(148, ty), Size = new Size(320, 26), DropDownStyle = ComboBoxStyle.DropDownList, Font = new Font("Segoe UI", 9f) };
            // The first entry is the prompt; any other choice is copied into the CPMK field.
            cmbTugasCpmkQuick.SelectedIndexChanged += (s, e) => { if (cmbTugasCpmkQuick.SelectedIndex > 0) txtTugasCpmk.Text = cmbTugasCpmkQuick.SelectedItem.ToString(); };
            // The picker is placed by hand, so y is stepped here as the helper would.
            fields.Controls.Add(cmbTugasCpmkQuick); ty += 30;
            txtTugasPustaka = AddResponsiveField(fields, "Pustaka:", ref ty);

            var layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, RowCount = 3 };
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50)); layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
            // Three rows of a third each; the references box set below spans both columns of the
            // last row.
            for (int i = 0; i < 3; i++) layout.RowStyles.Add(new RowStyle(SizeType.Percent, 33.3f));
            layout.Controls.Add(CaptionedBox("Deskripsi Tugas:", out txtTugasDeskripsi), 0, 0);
            layout.Controls.Add(CaptionedBox("Indikator, Kriteria & Bobot Penilaian:", out txtTugasIndikator), 1, 0);
            layout.Controls.Add(CaptionedBox("Jadwal Pelaksanaan:", out txtTugasJadwal), 0, 1);
            layout.Controls.Add(CaptionedBox("Lain-lain:", out txtTugasLain), 1, 1);
            var rujukan = CaptionedBox("Daftar Rujukan:", out txtTugasRujukan);
            layout.Controls.Add(rujukan, 0, 2); layout.SetColumnSpan(rujukan, 2);

            // Fill layout first and top bar last: the bar docks at the very top, the field panel
            // under it, and the boxes fill the rest.
            tabTugas.Controls.Add(layout);
            tabTugas.Controls.Add(fields);
            tabTugas.Controls.Add(top);
        }

        /// <summary>
        /// Shows the task at the 1-based position nomor; a position outside the list shows
        /// nothing.
        /// </summary>
        private void BindTugasDetail(int nomor)
        {
            // An out-of-range number, or a missing _rps or list, clears _boundTugas so later saves
            // write nothing; the boxes then keep their previous text.
            _boundTugas = (_rps != null && _rps.TugasList != null && nomor >= 1 && nomor <= _rps.TugasList.Count) ? _rps.TugasList[nomor - 1] : null;
            if (_boundTugas == null) return;
            txtTugasJudul.Text = _boundTugas.Judul;
            txtTugasCpmk.Text = _boundTugas.Cpmk;
            txtTugasPustaka.Text = _boundTugas.Pustaka;
            txtTugasDeskripsi.Text = _boundTugas.Deskripsi;
            txtTugasIndikator.Text = _boundTugas.IndikatorKriteriaBobot;
            txtTugasJadwal.Text = _boundTugas.JadwalPelaksanaan;
            txtTugasLain.Text = _boundTugas.LainLain;
            txtTugasRujukan.Text = _boundTugas.DaftarRujukan;
        }

        /// <summary>
        /// Copies all eight boxes into the bound task, overwriting its values, and does nothing
        /// when no task is bound. It must run before _boundTugas changes, or the edits on screen
        /// are lost.
        /// </summary>
        private void SaveCurrentTugasDetail()
        {
            if (_boundTugas == null) return;
            _boundTugas.Judul = txtTugasJudul.Text;
            _boundTugas.Cpmk = txtTugasCpmk.Text;
            _boundTugas.Pustaka = txtTugasPustaka.Text;
            _boundTugas.Deskripsi = txtTugasDeskripsi.Text;
            _boundTugas.IndikatorKriteriaBobot = txtTugasIndikator.Text;
            _boundTugas.JadwalPelaksanaan = txtTugasJadwal.Text;
            _boundTugas.LainLain = txtTugasLain.Text;
            _boundTugas.DaftarRujukan = txtTugasRujukan.Text;
        }
    }
}
