/*
 * Builds the exam-question tab in code: a header of four stacked rows (exam parameters, schedule
 * and count settings, action buttons, quick-chat bar) above a horizontal SplitContainer, with the
 * question-to-CPMK grid and stimulus text on top and the exam text preview below. The method only
 * creates, lays out and wires controls. Most clicks, menu items and key presses forward to
 * handlers elsewhere in the partial class, such as BtnGenerateSoalAi_Click, ExecuteQuickChat and
 * RenderNaskahSoalToUi. Controls assigned to fields (cmbJenisAsesmenSoal, numJumlahSoal,
 * gridSoalCpmk and others) outlive the call; layout containers and some buttons stay local. Docked
 * children are added in reverse of their visual stacking, and the assessment options are filled
 * only after every control exists.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO.Compression;
using System.Net.Security;
using System.Web.Script.Serialization;
using System.Windows.Forms;

namespace RpsObeGenerator
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Meant to run once: each call creates new controls, reassigns the control fields to them
        /// and adds another mainPanel to tabSoal beside any earlier one.
        /// </summary>
        private void BuildTabSoal()
        {
            // Six pixels of padding on each side keep mainPanel, which fills the tab, clear of the
            // tab's border.
            tabSoal.Padding = new Padding(6);
            Panel mainPanel = new Panel { Dock = DockStyle.Fill };
            // The four docked rows are 36 + 34 + 38 + 36 = 144 pixels high; with the 6 + 4
            // vertical padding that is 154, leaving 8 pixels spare in the 162-pixel header.
            Panel headerPanel = new Panel { Dock = DockStyle.Top, Height = 162, BackColor = Color.White, Padding = new Padding(8, 6, 8, 4) }; // Taller for safe zero-clipping spacing

            // Row 1: Exam properties - ALL inputs properly aligned in a single table layout row
            TableLayoutPanel paramTable1 = new TableLayoutPanel { Dock = DockStyle.Top, Height = 36, ColumnCount = 8, RowCount = 1 };
            // The four fixed label columns take 120 + 100 + 55 + 50 = 325 pixels, and the four
            // inputs share the rest by percentages that sum to 100; in a 1000-pixel row, 675
            // remain, so each 34% combo gets about 230 pixels and the weight box about 81.
            paramTable1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 120)); // Assessment Label
            paramTable1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 34f)); // Assessment ComboBox
            paramTable1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 100)); // Format Label
            paramTable1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 34f)); // Format ComboBox
            paramTable1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 55)); // Weight Label
            paramTable1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 12f)); // Weight TextBox
            paramTable1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 50)); // Sifat Label
            paramTable1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 20f)); // Sifat ComboBox

            Label lblJenisSoal = new Label { Text = "📌 Jenis Asesmen:", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft, Font = new Font("Segoe UI", 9F, FontStyle.Bold), ForeColor = Color.FromArgb(15, 23, 42) };
            // DropDownList limits the choice to listed entries, and this list starts empty;
            // PopulateJenisAsesmenSoalOptions fills it at the end of the method.
            cmbJenisAsesmenSoal = new ComboBox { Dock = DockStyle.Fill, DropDownStyle = ComboBoxStyle.DropDownList, Font = new Font("Segoe UI", 9.5F, FontStyle.Bold), BackColor = Color.FromArgb(240, 253, 244), ForeColor = Color.FromArgb(6, 78, 59) };
            // Subscribed before the list is filled, so a selection made while filling it, or any
            // later change, refills the weight box through AutoFillBobotFromRps.
            cmbJenisAsesmenSoal.SelectedIndexChanged += (s, e) => AutoFillBobotFromRps();

            Label lblBentuk = new Label { Text = "📝 Bentuk Soal:", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleRight, Font = new Font("Segoe UI", 9F, FontStyle.Bold), ForeColor = Color.FromArgb(15, 23, 42) };
            cmbBentukSoal = new ComboBox { Dock = DockStyle.Fill, DropDownStyle = ComboBoxStyle.DropDownList, Font = new Font("Segoe UI", 9F, FontStyle.Bold), BackColor = Color.FromArgb(239, 246, 255), ForeColor = Color.FromArgb(29, 78, 216) };
            // These texts matter beyond display: the format handler below matches substrings of
            // them ("Pilihan Ganda", "Campuran", "Studi Kasus", "PjBL") to set the question count,
            // so renaming an item can move it to another branch.
            cmbBentukSoal.Items.AddRange(new object[] { "Esai / Uraian Analitis (OBE)", "Proyek Terapan (PjBL)", "Studi Kasus / Case Method", "Take-Home Examination", "Portofolio & Unjuk Kerja", "Pilihan Ganda (Multiple Choice)", "Campuran (Pilihan Ganda + Esai)" });
            // Set before the format handler is attached, so this default does not adjust the
            // count; that handler also uses numJumlahSoal, which this method has not yet created
            // here.
            cmbBentukSoal.SelectedIndex = 0;

            Label lblBobot = new Label { Text = "Bobot:", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleRight, Font = new Font("Segoe UI", 8.5F, FontStyle.Bold) };
            // Free text starting at "25%"; nothing in this method parses or checks it.
            txtBobotAsesmenSoal = new TextBox { Dock = DockStyle.Fill, Text = "25%", Font = new Font("Segoe UI", 9F, FontStyle.Bold), TextAlign = HorizontalAlignment.Center };

            Label lblSifat = new Label { Text = "Sifat:", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleRight };
            cmbSifatUjianSoal = new ComboBox { Dock = DockStyle.Fill, DropDownStyle = ComboBoxStyle.DropDownList, Font = new Font("Segoe UI", 8.5F) };
            cmbSifatUjianSoal.Items.AddRange(new object[] { "UPM Closed Book", "Open Book", "Take-Home Exam", "Tugas Terstruktur / Take-Home", "Gelar Karya / Sidang Terbuka", "Presentasi Milestone / Pitching", "Sidang Portofolio / Viva Voce", "Proyek Terapan / PjBL", "Closed Book (30 Menit)" });
            // Index 0 makes the first listed item the default; this method attaches no handler to
            // this combo.
            cmbSifatUjianSoal.SelectedIndex = 0;

            // Controls.Add(control, column, row) puts each control straight into its cell, so the
            // order of these calls does not change the layout; columns 0 to 7 match the eight
            // styles above.
            paramTable1.Controls.Add(lblJenisSoal, 0, 0);
            paramTable1.Controls.Add(cmbJenisAsesmenSoal, 1, 0);
            paramTable1.Controls.Add(lblBentuk, 2, 0);
            paramTable1.Controls.Add(cmbBentukSoal, 3, 0);
            paramTable1.Controls.Add(lblBobot, 4, 0);
            paramTable1.Controls.Add(txtBobotAsesmenSoal, 5, 0);
            paramTable1.Controls.Add(lblSifat, 6, 0);
            paramTable1.Controls.Add(cmbSifatUjianSoal, 7, 0);

            // Row 2: Schedules & Settings: Date, Time, Count, Level, Language
            TableLayoutPanel paramTable2 = new TableLayoutPanel { Dock = DockStyle.Top, Height = 34, ColumnCount = 10, RowCount = 1, Padding = new Padding(0, 3, 0, 3) };
            // Six fixed columns take 85 + 65 + 80 + 65 + 62 + 68 = 425 pixels; the date, time,
            // level and language inputs share the rest at 22, 20, 30 and 28 percent.
            paramTable2.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 85)); // Date Label
            paramTable2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 22f)); // Date TextBox
            paramTable2.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 65)); // Time Label
            paramTable2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 20f)); // Time TextBox
            paramTable2.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 80)); // Count Label
            paramTable2.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 65)); // Count NumericUpDown
            paramTable2.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 62)); // Level Label
            paramTable2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 30f)); // Level ComboBox
            paramTable2.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 68)); // Language Label
            paramTable2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 28f)); // Language ComboBox

            Label lblHari = new Label { Text = "📅 Hari/Tgl:", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft, Font = new Font("Segoe UI", 8.5F) };
            // Date and time are plain text holding sample defaults; this method does not parse
            // them.
            txtHariTanggalSoal = new TextBox { Dock = DockStyle.Fill, Text = "Sabtu / 28 November 2026" };

            Label lblJam = new Label { Text = "⏰ Waktu:", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleRight, Font = new Font("Segoe UI", 8.5F) };
            txtJamWaktuSoal = new TextBox { Dock = DockStyle.Fill, Text = "08.00 - 09.30 (90 Menit)" };

            Label lblJumlah = new Label { Text = "🔢 Jml Soal:", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleRight, Font = new Font("Segoe UI", 8.5F, FontStyle.Bold), ForeColor = Color.FromArgb(15, 23, 42) };
            // The default of 5 is a count the essay branch of the format handler keeps (it lowers
            // only counts above 10), so the initial essay selection and the count agree.
            numJumlahSoal = new NumericUpDown { Dock = DockStyle.Fill, Minimum = 1, Maximum = 100, Value = 5, Font = new Font("Segoe UI", 9F, FontStyle.Bold), TextAlign = HorizontalAlignment.Center, BackColor = Color.FromArgb(240, 253, 250), ForeColor = Color.FromArgb(15, 118, 110) };

            Label lblLevel = new Label { Text = "🎯 Level:", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleRight, Font = new Font("Segoe UI", 8.5F, FontStyle.Bold) };
            cmbLevelSoal = new ComboBox { Dock = DockStyle.Fill, DropDownStyle = ComboBoxStyle.DropDownList, Font = new Font("Segoe UI", 9F, FontStyle.Bold), BackColor = Color.FromArgb(254, 243, 199), ForeColor = Color.FromArgb(146, 64, 14) };
            // The default is the first item, and the list is not ordered by difficulty, so index 0
            // is the middle level rather than the lowest.
            cmbLevelSoal.Items.AddRange(new object[] { "Sedang (Standar C3-C4)", "Mudah (Dasar C1-C2)", "Sulit (HOTS C4-C6)" });
            cmbLevelSoal.SelectedIndex = 0;

            Label lblBahasa = new Label { Text = "🌐 Bahasa:", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleRight, Font = new Font("Segoe UI", 8.5F, FontStyle.Bold) };
            cmbBahasaSoal = new ComboBox { Dock = DockStyle.Fill, DropDownStyle = ComboBoxStyle.DropDownList, Font = new Font("Segoe UI", 9F, FontStyle.Bold), BackColor = Color.FromArgb(243, 232, 255), ForeColor = Color.FromArgb(107, 33, 168) };
            cmbBahasaSoal.Items.AddRange(new object[] { "Bahasa Indonesia", "English (Bahasa Inggris)" });
            cmbBahasaSoal.SelectedIndex = 0;

            paramTable2.Controls.Add(lblHari, 0, 0);
            paramTable2.Controls.Add(txtHariTanggalSoal, 1, 0);
            paramTable2.Controls.Add(lblJam, 2, 0);
            paramTable2.Controls.Add(txtJamWaktuSoal, 3, 0);
            paramTable2.Controls.Add(lblJumlah, 4, 0);
            paramTable2.Controls.Add(numJumlahSoal, 5, 0);
            paramTable2.Controls.Add(lblLevel, 6, 0);
            paramTable2.Controls.Add(cmbLevelSoal, 7, 0);
            paramTable2.Controls.Add(lblBahasa, 8, 0);
            paramTable2.Controls.Add(cmbBahasaSoal, 9, 0);

            // Auto-adjust question count settings based on exam Format (MCQ/Esai)
            cmbBentukSoal.SelectedIndexChanged += (s, e) => {
                // Reads Text, the selected item's string, because the branches test substrings
                // rather than indexes.
                string bentuk = cmbBentukSoal.Text;
                // Branch order matters: "Campuran (Pilihan Ganda + Esai)" also contains "Pilihan
                // Ganda", so this test excludes "Campuran" to let the mixed format reach the 15
                // branch. Traced through the list, "Pilihan Ganda (Multiple Choice)" takes this
                // branch, "Studi Kasus / Case Method" and "Proyek Terapan (PjBL)" take the third,
                // and the essay, take-home and portfolio items fall to the last.
                if (bentuk.IndexOf("Pilihan Ganda", StringComparison.OrdinalIgnoreCase) >= 0 && bentuk.IndexOf("Campuran", StringComparison.OrdinalIgnoreCase) < 0)
                {
                    // Raises the count only while it is still essay-sized: 5 becomes 20, but a
                    // count of 8 chosen by the user is kept.
                    if (numJumlahSoal.Value <= 5) numJumlahSoal.Value = 20;
                }
                else if (bentuk.IndexOf("Campuran", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    // Mixed, case-study and project formats overwrite the count unconditionally.
                    // Each value used here (20, 15, 4, 5) lies inside the 1–100 range set above,
                    // so setting Value never throws.
                    numJumlahSoal.Value = 15;
                }
                else if (bentuk.IndexOf("Studi Kasus", StringComparison.OrdinalIgnoreCase) >= 0 || bentuk.IndexOf("PjBL", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    // For example, a count of 20 left over from the multiple-choice format becomes
                    // 4.
                    numJumlahSoal.Value = 4;
                }
                else
                {
                    // Lowers only counts above 10, so switching back from multiple choice turns 20
                    // into 5, while a count of 8 stays.
                    if (numJumlahSoal.Value > 10) numJumlahSoal.Value = 5;
                }
            };

            // Row 3: Actions Bar (Reliably locked inside panel bounds)
            FlowLayoutPanel paramPanelRow3 = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 38, AutoSize = false, Padding = new Padding(0, 3, 0, 3), WrapContents = false };
            
            // The eight buttons in this row have fixed widths totalling 1115 pixels before
            // margins; because the row neither wraps nor auto-sizes, buttons past the header's
            // right edge are clipped instead of moving to a second line.
            btnGenerateSoalAi = new Button { Text = "Generate Naskah Soal", Size = new Size(175, 32), BackColor = Color.FromArgb(29, 78, 216), ForeColor = Color.White, FlatStyle = FlatStyle.Flat, Font = new Font("Segoe UI", 9F, FontStyle.Bold), Cursor = Cursors.Hand };
            btnGenerateSoalAi.FlatAppearance.BorderSize = 0;
            btnGenerateSoalAi.Click += new EventHandler(BtnGenerateSoalAi_Click);

            btnRegenerateSoal = new Button { Text = "Regenerasi Alternatif", Size = new Size(160, 32), BackColor = Color.White, ForeColor = Color.FromArgb(51, 65, 85), FlatStyle = FlatStyle.Flat, Font = new Font("Segoe UI", 8.5F, FontStyle.Bold), Cursor = Cursors.Hand };
            btnRegenerateSoal.FlatAppearance.BorderColor = Color.FromArgb(203, 213, 225);
            btnRegenerateSoal.Click += new EventHandler(BtnRegenerateSoal_Click);

            btnChatAiDialog = new Button { Text = "Asisten AI Soal...", Size = new Size(140, 32), BackColor = Color.White, ForeColor = Color.FromArgb(51, 65, 85), FlatStyle = FlatStyle.Flat, Font = new Font("Segoe UI", 8.5F, FontStyle.Bold), Cursor = Cursors.Hand };
            btnChatAiDialog.FlatAppearance.BorderColor = Color.FromArgb(203, 213, 225);
            // btnQuickChatFull in the chat bar routes to the same BtnOpenChatSoal_Click, so both
            // open the same dialog.
            btnChatAiDialog.Click += new EventHandler(BtnOpenChatSoal_Click);

            btnExportSoalDocx = new Button { Text = "Ekspor Word (.docx)", Size = new Size(150, 32), BackColor = Color.White, ForeColor = Color.FromArgb(51, 65, 85), FlatStyle = FlatStyle.Flat, Font = new Font("Segoe UI", 8.5F, FontStyle.Bold), Cursor = Cursors.Hand };
            btnExportSoalDocx.FlatAppearance.BorderColor = Color.FromArgb(203, 213, 225);
            btnExportSoalDocx.Click += new EventHandler(BtnExportSoalDocx_Click);

            btnOpenWordSoal = new Button { Text = "Buka di Word", Size = new Size(115, 32), BackColor = Color.White, ForeColor = Color.FromArgb(51, 65, 85), FlatStyle = FlatStyle.Flat, Font = new Font("Segoe UI", 8.5F, FontStyle.Bold), Cursor = Cursors.Hand };
            btnOpenWordSoal.FlatAppearance.BorderColor = Color.FromArgb(203, 213, 225);
            btnOpenWordSoal.Click += new EventHandler(BtnOpenWordSoal_Click);

            btnExportLms = new Button { Text = "Ekspor LMS (Moodle)", Size = new Size(155, 32), BackColor = Color.White, ForeColor = Color.FromArgb(51, 65, 85), FlatStyle = FlatStyle.Flat, Font = new Font("Segoe UI", 8.5F, FontStyle.Bold), Cursor = Cursors.Hand };
            btnExportLms.FlatAppearance.BorderColor = Color.FromArgb(203, 213, 225);
            btnExportLms.Click += new EventHandler(BtnExportLms_Click);

            // Kept in a local rather than a field, so no other method reaches this button; all of
            // its behaviour is in the lambda below.
            Button btnLoadFromRps = new Button { Text = "Muat dari RPS", Size = new Size(110, 32), BackColor = Color.White, ForeColor = Color.FromArgb(51, 65, 85), FlatStyle = FlatStyle.Flat, Font = new Font("Segoe UI", 8.5F, FontStyle.Bold), Cursor = Cursors.Hand };
            btnLoadFromRps.FlatAppearance.BorderColor = Color.FromArgb(203, 213, 225);
            btnLoadFromRps.Click += (s, e) => {
                // The steps run in a fixed order (save the UI to data, rebuild the assessment
                // options, refill the weight, then confirm), so the rebuild and refill come after
                // whatever SaveUiToData stores.
                SaveUiToData();
                // Repopulating can change the selected assessment type. Weight is then refilled
                // explicitly in case the selection index did not change and the handler set above
                // did not fire.
                PopulateJenisAsesmenSoalOptions();
                AutoFillBobotFromRps();
                // _rps must be non-null here; a null NamaMK only shows as empty text, since string
                // concatenation treats null as empty.
                MessageBox.Show("Parameter naskah asesmen berhasil disinkronkan dengan data RPS mata kuliah '" + _rps.NamaMK + "'.", "Sinkronisasi Berhasil", MessageBoxButtons.OK, MessageBoxIcon.Information);
            };

            Button btnKisiKisiSoal = new Button { Text = "Kisi-Kisi Soal", Size = new Size(110, 32), BackColor = Color.White, ForeColor = Color.FromArgb(51, 65, 85), FlatStyle = FlatStyle.Flat, Font = new Font("Segoe UI", 8.5F, FontStyle.Bold), Cursor = Cursors.Hand };
            btnKisiKisiSoal.FlatAppearance.BorderColor = Color.FromArgb(203, 213, 225);
            btnKisiKisiSoal.Click += new EventHandler(BtnKisiKisiSoal_Click);

            // AddRange order sets the left-to-right placement, which differs from creation order:
            // Kisi-Kisi Soal comes before Muat dari RPS at the end of the row.
            paramPanelRow3.Controls.AddRange(new Control[] { btnGenerateSoalAi, btnRegenerateSoal, btnChatAiDialog, btnExportSoalDocx, btnOpenWordSoal, btnExportLms, btnKisiKisiSoal, btnLoadFromRps });

            // Row 4: Direct AI Chat Input Bar inline at top
            TableLayoutPanel quickChatTable = new TableLayoutPanel { Dock = DockStyle.Top, Height = 36, ColumnCount = 4, RowCount = 1, BackColor = Color.FromArgb(245, 243, 255), Padding = new Padding(4, 3, 4, 3) };
            // The text box column takes 100% of what the 115 + 110 + 145 = 370 fixed pixels leave,
            // so the text box is the only control here that grows with the window.
            quickChatTable.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 115));
            quickChatTable.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
            quickChatTable.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 110));
            quickChatTable.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 145));

            Label lblQuickChat = new Label { Text = "Asisten Modifikasi Soal:", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft, Font = new Font("Segoe UI", 8.5F, FontStyle.Bold), ForeColor = Color.FromArgb(71, 85, 105) };
            txtQuickChat = new TextBox { Dock = DockStyle.Fill, Font = new Font("Segoe UI", 9.5F), BackColor = Color.White };
            txtQuickChat.KeyDown += (s, e) => {
                // Keys.Return has the same value as Keys.Enter.
                if (e.KeyCode == Keys.Return)
                {
                    // Suppressing the key press keeps Enter from reaching the single-line box,
                    // where it would otherwise sound the system beep.
                    e.SuppressKeyPress = true;
                    // Enter and the apply button both pass the box's current text, and this
                    // handler does not clear the box.
                    ExecuteQuickChat(txtQuickChat.Text);
                }
            };

            Button btnQuickChatSend = new Button { Text = "Terapkan Perubahan", Dock = DockStyle.Fill, BackColor = Color.FromArgb(79, 70, 229), ForeColor = Color.White, FlatStyle = FlatStyle.Flat, Font = new Font("Segoe UI", 8.5F, FontStyle.Bold), Cursor = Cursors.Hand };
            btnQuickChatSend.FlatAppearance.BorderSize = 0;
            btnQuickChatSend.Click += (s, e) => ExecuteQuickChat(txtQuickChat.Text);

            Button btnQuickChatFull = new Button { Text = "Dialog AI Lengkap", Dock = DockStyle.Fill, BackColor = Color.White, ForeColor = Color.FromArgb(79, 70, 229), FlatStyle = FlatStyle.Flat, Font = new Font("Segoe UI", 8.5F, FontStyle.Bold), Cursor = Cursors.Hand };
            btnQuickChatFull.FlatAppearance.BorderColor = Color.FromArgb(196, 181, 253);
            // Passes this button as the sender into the handler that btnChatAiDialog also uses.
            btnQuickChatFull.Click += (s, e) => BtnOpenChatSoal_Click(s, e);

            quickChatTable.Controls.Add(lblQuickChat, 0, 0);
            quickChatTable.Controls.Add(txtQuickChat, 1, 0);
            quickChatTable.Controls.Add(btnQuickChatSend, 2, 0);
            quickChatTable.Controls.Add(btnQuickChatFull, 3, 0);

            // Add controls to header: inverse docking order for top stacking
            headerPanel.Controls.Add(quickChatTable);
            headerPanel.Controls.Add(paramPanelRow3);
            headerPanel.Controls.Add(paramTable2);
            // Added last, so it docks first: from top to bottom the header shows paramTable1,
            // paramTable2, the action row, then the quick-chat bar.
            headerPanel.Controls.Add(paramTable1);

            // Split Container allows dynamically resizing & maximizing panels
            SplitContainer splitSoal = new SplitContainer();
            splitSoal.Dock = DockStyle.Fill;
            // The panels are stacked, as the resize handler below sizes them by height.
            splitSoal.Orientation = Orientation.Horizontal;
            // Each panel keeps at least 20 pixels; the resize handler below uses the same 20 as
            // its floor.
            splitSoal.Panel1MinSize = 20;
            splitSoal.Panel2MinSize = 20;
            splitSoal.Resize += (s, e) => {
                // Heights of 100 or less, including 0, are skipped, so the corrections run only
                // when there is room for both 20-pixel minimums.
                int h = splitSoal.Height;
                if (h > 100)
                {
                    // A SplitterPanel's height cannot be set; the splitter distance, which is Panel1's
                    // height, sizes both.
                    if (splitSoal.Panel1.Height < 10) splitSoal.SplitterDistance = Math.Max(20, (int)(h * 0.40));
                    // If the bottom panel is under 10 pixels, its height h - SplitterDistance -
                    // SplitterWidth is below 20, so Math.Max returns 20 and the distance becomes h
                    // - SplitterWidth - 20; with h = 400 and a 4-pixel splitter that is 376,
                    // leaving the bottom panel 20 pixels.
                    if (splitSoal.Panel2.Height < 10) splitSoal.SplitterDistance = h - splitSoal.SplitterWidth - Math.Max(20, h - splitSoal.SplitterDistance - splitSoal.SplitterWidth);
                }
            };

            // Panel 1: CPMK Grid & Stimulus Values using docking order
            Panel panel1 = new Panel { Dock = DockStyle.Fill, Padding = new Padding(4) };
            lblGridTitleSoal = new Label { Text = "Tabel Keterkaitan Soal dengan CPMK & Bobot Penilaian:", Font = new Font("Segoe UI", 9F, FontStyle.Bold), Dock = DockStyle.Top, Height = 22 };
            
            // Like the header action row, this one neither wraps nor grows, so its five items stay
            // on one 36-pixel line.
            FlowLayoutPanel gridActionPanel = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 36, Padding = new Padding(0, 2, 0, 4), WrapContents = false, AutoSize = false };
            btnTambahSoal = new Button { Text = "+ Tambah Soal", Size = new Size(110, 28), BackColor = Color.White, ForeColor = Color.FromArgb(51, 65, 85), FlatStyle = FlatStyle.Flat, Font = new Font("Segoe UI", 8.5F, FontStyle.Bold), Cursor = Cursors.Hand };
            btnTambahSoal.FlatAppearance.BorderColor = Color.FromArgb(203, 213, 225);
            btnTambahSoal.Click += new EventHandler(BtnTambahSoal_Click);

            btnEditSoal = new Button { Text = "Edit Butir", Size = new Size(85, 28), BackColor = Color.White, ForeColor = Color.FromArgb(51, 65, 85), FlatStyle = FlatStyle.Flat, Font = new Font("Segoe UI", 8.5F, FontStyle.Bold), Cursor = Cursors.Hand };
            btnEditSoal.FlatAppearance.BorderColor = Color.FromArgb(203, 213, 225);
            btnEditSoal.Click += new EventHandler(BtnEditSoal_Click);

            btnHapusSoal = new Button { Text = "Hapus", Size = new Size(70, 28), BackColor = Color.White, ForeColor = Color.FromArgb(185, 28, 28), FlatStyle = FlatStyle.Flat, Font = new Font("Segoe UI", 8.5F, FontStyle.Bold), Cursor = Cursors.Hand };
            btnHapusSoal.FlatAppearance.BorderColor = Color.FromArgb(252, 165, 165);
            btnHapusSoal.Click += new EventHandler(BtnHapusSoal_Click);

            btnRatakanBobot = new Button { Text = "Ratakan 100 Poin", Size = new Size(125, 28), BackColor = Color.White, ForeColor = Color.FromArgb(51, 65, 85), FlatStyle = FlatStyle.Flat, Font = new Font("Segoe UI", 8F, FontStyle.Bold), Cursor = Cursors.Hand };
            btnRatakanBobot.FlatAppearance.BorderColor = Color.FromArgb(203, 213, 225);
            btnRatakanBobot.Click += new EventHandler(BtnRatakanBobot_Click);

            // Only the starting text; as a plain label, it changes only when code assigns its
            // Text.
            lblTotalBobotBadge = new Label { Text = "● Total: 100 Poin", AutoSize = false, Size = new Size(150, 28), TextAlign = ContentAlignment.MiddleLeft, Font = new Font("Segoe UI", 8.5F, FontStyle.Bold), ForeColor = Color.FromArgb(16, 149, 106) };

            gridActionPanel.Controls.AddRange(new Control[] { btnTambahSoal, btnEditSoal, btnHapusSoal, btnRatakanBobot, lblTotalBobotBadge });

            gridSoalCpmk = new DataGridView();
            gridSoalCpmk.Dock = DockStyle.Top;
            gridSoalCpmk.Height = 155;
            // With no blank new row and ReadOnly on, rows cannot be typed into or appended in the
            // grid; changes go through the add, edit, delete and weight-levelling handlers.
            gridSoalCpmk.AllowUserToAddRows = false;
            gridSoalCpmk.ReadOnly = true;
            gridSoalCpmk.BackgroundColor = Color.White;
            gridSoalCpmk.RowHeadersVisible = false;
            // Fill mode shares the width by FillWeight, and the five weights below add up to 100,
            // so they act as percentages: the CPMK description column gets 46%.
            gridSoalCpmk.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            gridSoalCpmk.Columns.Add("colSNo", "Soal");
            gridSoalCpmk.Columns["colSNo"].FillWeight = 10f;
            gridSoalCpmk.Columns.Add("colSCpmk", "CPMK");
            gridSoalCpmk.Columns["colSCpmk"].FillWeight = 16f;
            gridSoalCpmk.Columns.Add("colSDesk", "Capaian Pembelajaran (CPMK)");
            gridSoalCpmk.Columns["colSDesk"].FillWeight = 46f;
            gridSoalCpmk.Columns.Add("colSButir", "Nomor Butir");
            gridSoalCpmk.Columns["colSButir"].FillWeight = 14f;
            gridSoalCpmk.Columns.Add("colSPoin", "Bobot (Poin)");
            gridSoalCpmk.Columns["colSPoin"].FillWeight = 14f;
            // Double-clicking a cell runs the same edit handler as the Edit Butir button; the cell
            // indexes in e reach it only as plain EventArgs.
            gridSoalCpmk.CellDoubleClick += (s, e) => BtnEditSoal_Click(s, e);

            // The menu repeats the four grid actions and calls the same handlers as the buttons,
            // so behaviour changes belong in those handlers.
            ContextMenuStrip ctx = new ContextMenuStrip();
            ctx.Items.Add("➕ Tambah Soal Baru (Jenis Berbeda)...", null, (s, e) => BtnTambahSoal_Click(s, e));
            ctx.Items.Add("✏\uFE0F Edit Butir Soal Terpilih...", null, (s, e) => BtnEditSoal_Click(s, e));
            ctx.Items.Add("🗑\uFE0F Hapus Soal Terpilih", null, (s, e) => BtnHapusSoal_Click(s, e));
            ctx.Items.Add("⚖\uFE0F Ratakan Bobot ke 100 Poin", null, (s, e) => BtnRatakanBobot_Click(s, e));
            gridSoalCpmk.ContextMenuStrip = ctx;

            lblCaseTitleSoal = new Label { Text = "Studi Kasus Kontekstual / Teks Stimulus (Bisa Diedit / Ditempel Teks Kasus Sendiri):", Font = new Font("Segoe UI", 9F, FontStyle.Bold), Dock = DockStyle.Top, Height = 26, Padding = new Padding(0, 6, 0, 0) };
            // Fill makes the stimulus box take whatever height remains in panel1 below the
            // fixed-height labels, action row and 155-pixel grid.
            txtStudiKasusNarasi = new TextBox { Dock = DockStyle.Fill, Multiline = true, ScrollBars = ScrollBars.Vertical, Font = new Font("Segoe UI", 9F), BackColor = Color.White };

            // The Fill control goes in first, then the top-docked ones from bottom to top, giving
            // the order title, grid actions, grid, stimulus title, stimulus text.
            panel1.Controls.Add(txtStudiKasusNarasi);
            panel1.Controls.Add(lblCaseTitleSoal);
            panel1.Controls.Add(gridSoalCpmk);
            panel1.Controls.Add(gridActionPanel);
            panel1.Controls.Add(lblGridTitleSoal);

            // Panel 2: Exam Preview & Toolbar
            Panel panel2 = new Panel { Dock = DockStyle.Fill, Padding = new Padding(4) };
            lblSoalTitlePreview = new Label { Text = "Naskah & Butir-Butir Soal Ujian (Taksonomi Bloom Bertingkat):", Font = new Font("Segoe UI", 9F, FontStyle.Bold), Dock = DockStyle.Top, Height = 22 };

            FlowLayoutPanel previewActionPanel = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 36, Padding = new Padding(0, 2, 0, 4), WrapContents = false, AutoSize = false };
            // Starts checked, so the answer key and rubric are shown by default.
            chkShowKunci = new CheckBox { Text = "Tampilkan Kunci & Rubrik", Checked = true, AutoSize = true, Padding = new Padding(4, 5, 10, 0), Font = new Font("Segoe UI", 8.5F, FontStyle.Bold), ForeColor = Color.FromArgb(15, 23, 42), Cursor = Cursors.Hand };
            chkShowKunci.CheckedChanged += (s, e) => {
                // Re-renders only once a naskah exists; before that _currentNaskah is null and
                // toggling the box changes nothing.
                if (_currentNaskah != null) RenderNaskahSoalToUi(_currentNaskah);
            };

            btnCopyClipboard = new Button { Text = "Salin Teks Naskah", Size = new Size(130, 28), BackColor = Color.White, ForeColor = Color.FromArgb(51, 65, 85), FlatStyle = FlatStyle.Flat, Font = new Font("Segoe UI", 8.5F, FontStyle.Bold), Cursor = Cursors.Hand };
            btnCopyClipboard.FlatAppearance.BorderColor = Color.FromArgb(203, 213, 225);
            btnCopyClipboard.Click += new EventHandler(BtnCopyClipboard_Click);

            Button btnGotoWord = new Button { Text = "Ke Dokumen RPS", Size = new Size(125, 28), BackColor = Color.White, ForeColor = Color.FromArgb(51, 65, 85), FlatStyle = FlatStyle.Flat, Font = new Font("Segoe UI", 8F, FontStyle.Bold), Cursor = Cursors.Hand };
            btnGotoWord.FlatAppearance.BorderColor = Color.FromArgb(203, 213, 225);
            // Only switches tabControlMain to tabWord; nothing is exported or refreshed.
            btnGotoWord.Click += (s, e) => { tabControlMain.SelectedTab = tabWord; };

            Button btnRegenerateSmall = new Button { Text = "Regenerasi Alternatif", Size = new Size(140, 28), BackColor = Color.White, ForeColor = Color.FromArgb(51, 65, 85), FlatStyle = FlatStyle.Flat, Font = new Font("Segoe UI", 8F, FontStyle.Bold), Cursor = Cursors.Hand };
            btnRegenerateSmall.FlatAppearance.BorderColor = Color.FromArgb(203, 213, 225);
            // Shares BtnRegenerateSoal_Click with btnRegenerateSoal in the header, so both buttons
            // trigger the same regeneration.
            btnRegenerateSmall.Click += new EventHandler(BtnRegenerateSoal_Click);

            previewActionPanel.Controls.AddRange(new Control[] { chkShowKunci, btnRegenerateSmall, btnCopyClipboard, btnGotoWord });

            txtSoalPreview = new TextBox { Dock = DockStyle.Fill, Multiline = true, ScrollBars = ScrollBars.Vertical, Font = new Font("Segoe UI", 9F), BackColor = Color.White };

            // Same reverse order as panel1: the Fill preview goes in first, so the title and
            // toolbar dock above it.
            panel2.Controls.Add(txtSoalPreview);
            panel2.Controls.Add(previewActionPanel);
            panel2.Controls.Add(lblSoalTitlePreview);

            // panel1 and panel2 are Fill panels inside the splitter panels, so their padding and
            // inner docking are independent of the splitter.
            splitSoal.Panel1.Controls.Add(panel1);
            splitSoal.Panel2.Controls.Add(panel2);

            // splitSoal is added before headerPanel, so the header docks to the top first and the
            // split fills the space below it.
            mainPanel.Controls.Add(splitSoal);
            mainPanel.Controls.Add(headerPanel);
            // mainPanel is the only control this method adds directly to tabSoal.
            tabSoal.Controls.Add(mainPanel);

            // Populate exam assessment types from the loaded RPS
            PopulateJenisAsesmenSoalOptions();
        }
    }
}
