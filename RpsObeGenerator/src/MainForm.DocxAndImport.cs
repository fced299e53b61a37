/*
 * Moves course data in and out of the shared _rps model and the form: an AI run that fills in the
 * syllabus, writing the model to a .docx file and opening it in Word, resetting to a blank course,
 * and importing course identity, CPL and CPMK data from spreadsheet files or the clipboard. Paths
 * that read the model for output first call SaveUiToData so _rps matches the controls. Paths that
 * replace model data end with BindDataToUi so the controls show it. The two CPMK-only imports
 * instead add rows straight to gridCpmk and then call SyncCpmkToAllTabs. Each handler catches its
 * own exceptions and reports them in a message box, and _lastGeneratedFile holds the path of the
 * latest document written.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;

namespace RpsObeGenerator
{
    public partial class MainForm
    {
        /// <summary>
        /// Fills the whole syllabus from the AI service for the course now in the form. An empty or
        /// whitespace-only key stops here with a warning and focus on the key box, so no request is
        /// made.
        /// </summary>
        private void BtnCallGemini_Click(object sender, EventArgs e)
        {
            string key = txtGeminiKey.Text.Trim();
            if (string.IsNullOrEmpty(key))
            {
                MessageBox.Show("Silakan masukkan API Key Anda terlebih dahulu pada kolom yang disediakan.", "API Key Diperlukan", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                txtGeminiKey.Focus();
                return;
            }

            try
            {
                // Copies the controls into _rps before the prompt is built, so edits not yet saved
                // are part of the request.
                SaveUiToData();

                string namaMkDisplay = string.IsNullOrWhiteSpace(_rps.NamaMK) ? "Mata Kuliah" : _rps.NamaMK;
                // Only the text before the first space of the selected item is sent as the model
                // id, so an item shown as "abc-flash (cepat)" sends "abc-flash". With nothing
                // selected, the fixed default id is used.
                string selectedModel = (cmbModel.SelectedItem != null) ? cmbModel.SelectedItem.ToString().Split(' ')[0] : "google/gemini-3.7-flash";
                // Both locals are captured by the delegate below and assigned inside it, so values
                // it writes can be read here after ExecuteWithProgress returns.
                string geminiResult = "";
                bool parsedSuccessfully = false;

                bool success = ExecuteWithProgress(
                    "⚡ Online Cloud AI Sedang Merancang Silabus OBE...",
                    string.Format("Model: {0} • MK: {1} ({2} SKS)", selectedModel, namaMkDisplay, _rps.BobotSKS),
                    delegate(Action<string> updateStep)
                    {
                        updateStep("Meracik 16 Pertemuan (Topik, Metode, CPMK)...");
                        // The prompt is built from _rps, and the parse step below writes the reply
                        // back into that same object, so the model is both the input and the
                        // output of the run.
                        string prompt = AiEngine.BuildPromptForCourse(_rps);
                        geminiResult = AiEngine.CallGeminiApi(key, selectedModel, prompt);
                        updateStep("Memvalidasi & Menyesuaikan Rubrik Bloom dengan CPMK...");
                        parsedSuccessfully = AiEngine.ParseAndApplyAiResponse(geminiResult, _rps);
                        // A reply that cannot be read as RPS data fails the run like any other
                        // error, so it is never reported as integrated.
                        if (!parsedSuccessfully) throw new FormatException("Respons AI tidak dapat dibaca sebagai data RPS.");
                    }
                );

                // The UI is rebound and the summary shown only when ExecuteWithProgress reports
                // success.
                if (success)
                {
                    // The AI reply was written into _rps, not into the controls, so the form must
                    // be rebound from the model before anything is shown.
                    BindDataToUi();
                    statusLabel.Text = string.Format("Online AI ({0}) berhasil menghasilkan RPS untuk {1}!", selectedModel, _rps.NamaMK);
                    
                    string tugasNames = "";
                    // The three task titles are listed only when at least three tasks exist. With
                    // fewer, or a null list, the message leaves them out instead of indexing past
                    // the end.
                    if (_rps.TugasList != null && _rps.TugasList.Count >= 3)
                    {
                        tugasNames = string.Format("\n- Tugas 1: {0}\n- Tugas 2: {1}\n- Tugas 3: {2}", 
                            _rps.TugasList[0].Judul, _rps.TugasList[1].Judul, _rps.TugasList[2].Judul);
                    }
                    
                    MessageBox.Show(
                        "Respons dari Online Cloud AI (" + selectedModel + ") berhasil diintegrasikan ke dalam RPS OBE!\n\n" +
                        "Seluruh materi 16 minggu, Rencana Tugas Mahasiswa (RTM), dan Rubrik Penilaian Bloom telah 100% disesuaikan dengan mata kuliah '" + _rps.NamaMK + "':" +
                        tugasNames + "\n- Rubrik Bloom: 5 Tingkat Skor Kompetensi\n\nSilakan tinjau tab 1 s/d 6 lalu klik 'Buka di Word'!",
                        "Online AI Sukses", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch (Exception ex)
            {
                // Any exception that reaches this handler is shown as a warning, including one
                // thrown by SaveUiToData before the request starts.
                MessageBox.Show("Gagal memanggil Online AI API: " + ex.Message + "\n\nTip: Pastikan koneksi internet aktif dan API Key valid.", "Online AI Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Writes the current model to a new file under the user's documents folder without asking
        /// for a path, and returns that path. The course name goes through SanitizeFileName with
        /// "RPS" as its second argument, and the timestamp has second resolution. For example, a
        /// save at 14:05:09 gives RPS_&lt;name&gt;_yyyyMMdd_140509.docx, so two calls in the same
        /// second produce the same path.
        /// </summary>
        private string EnsureDocxGenerated()
        {
            // Syncs the controls into _rps first so the document reflects what is on screen.
            SaveUiToData();

            string docsPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            string outputDir = Path.Combine(docsPath, "RPS_OBE_Output");
            // The output folder is created on first use, so later calls find it already present.
            if (!Directory.Exists(outputDir)) Directory.CreateDirectory(outputDir);

            string safeNamaMk = SanitizeFileName(_rps.NamaMK, "RPS");
            string fileName = string.Format("RPS_{0}_{1}.docx", safeNamaMk, DateTime.Now.ToString("yyyyMMdd_HHmmss"));
            string outFile = Path.Combine(outputDir, fileName);

            DocxGenerator.GenerateDocx(_rps, outFile);
            // Set only after GenerateDocx returns, so a failed write keeps the previous path.
            _lastGeneratedFile = outFile;
            return outFile;
        }

        /// <summary>
        /// Exports the model to a path the user chooses, but only once the license check passes.
        /// When features are locked, the user sees a notice and then the license dialog, the
        /// toolbar button is refreshed, and the check runs again. Export continues only if
        /// activation succeeded in that dialog.
        /// </summary>
        private void BtnSaveDocx_Click(object sender, EventArgs e)
        {
            try
            {
                if (!LicenseManager.CanUseFullFeatures())
                {
                    MessageBox.Show(
                        "Akses aplikasi RPS OBE AI Generator terkunci.\n\nSilakan lakukan aktivasi lisensi resmi untuk menyusun dan mengekspor dokumen Word.",
                        "Aktivasi Lisensi Diperlukan",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Information);
                    using (var licDlg = new LicenseDialog())
                    {
                        licDlg.ShowDialog(this);
                        UpdateLicenseToolbarButton();
                    }
                    // Re-checks after the dialog closes. If activation did not succeed, the
                    // handler returns without saving.
                    if (!LicenseManager.CanUseFullFeatures()) return;
                }
                // Runs after the license gate and before the default file name is built, so the
                // name reflects the course name typed in the form.
                SaveUiToData();

                using (SaveFileDialog sfd = new SaveFileDialog())
                {
                    sfd.Title = "Simpan Dokumen Rencana Pembelajaran Semester (RPS)";
                    sfd.Filter = "Microsoft Word Document (*.docx)|*.docx";
                    string safeNamaMk = SanitizeFileName(_rps.NamaMK, "RPS");
                    sfd.FileName = string.Format("RPS_{0}_OBE.docx", safeNamaMk);

                    // Cancelling the dialog leaves the status label, the model and
                    // _lastGeneratedFile unchanged.
                    if (sfd.ShowDialog() == DialogResult.OK)
                    {
                        statusLabel.Text = "Menyimpan dokumen Word...";
                        DocxGenerator.GenerateDocx(_rps, sfd.FileName);
                        _lastGeneratedFile = sfd.FileName;
                        statusLabel.Text = "Dokumen berhasil disimpan: " + Path.GetFileName(sfd.FileName);

                        // Word is opened only if the user agrees. Otherwise the file stays saved
                        // without being opened.
                        DialogResult openChoice = MessageBox.Show("Dokumen RPS OBE berhasil dibuat dan disimpan di:\n" + sfd.FileName + "\n\nApakah Anda ingin membuka file ini di Microsoft Word sekarang?", "Simpan Berhasil", MessageBoxButtons.YesNo, MessageBoxIcon.Information);
                        if (openChoice == DialogResult.Yes)
                        {
                            WordIntegration.OpenInWord(sfd.FileName);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Gagal menyimpan dokumen: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Builds a fresh timestamped file through EnsureDocxGenerated and opens it, so each click
        /// writes a new file. The marquee bar shows while this runs and is hidden again on both the
        /// success path and the error path.
        /// </summary>
        private void BtnOpenWord_Click(object sender, EventArgs e)
        {
            try
            {
                statusLabel.Text = "Mengompilasi dokumen RPS OBE & membuka di Microsoft Word...";
                progressBar.Visible = true;
                progressBar.Style = ProgressBarStyle.Marquee;

                string docxPath = EnsureDocxGenerated();
                WordIntegration.OpenInWord(docxPath);

                progressBar.Visible = false;
                statusLabel.Text = "Dokumen dibuka di Word: " + Path.GetFileName(docxPath);
            }
            catch (Exception ex)
            {
                progressBar.Visible = false;
                MessageBox.Show("Gagal membuka dokumen di Word: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Starts a new course while keeping the institution, faculty, program, developer and
        /// head-of-program names and their NIDN values. Everything else is reset. Nothing changes
        /// unless the user answers Yes.
        /// </summary>
        private void BtnResetForm_Click(object sender, EventArgs e)
        {
            DialogResult confirm = MessageBox.Show(
                "Apakah Anda ingin membuat formulir MK Baru?\n\nSemua kolom isian akan dikosongkan agar Anda dapat menginput mata kuliah baru dari awal.",
                "Konfirmasi MK Baru",
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Question);

            if (confirm != DialogResult.Yes) return;

            // Preserve university/prodi/dosen/kaprodi baseline
            string pt = (_rps != null && !string.IsNullOrEmpty(_rps.PerguruanTinggi)) ? _rps.PerguruanTinggi : "";
            // When _rps is null every kept field becomes "". Only PerguruanTinggi is also turned
            // from null into "", while the other fields are copied as they are, null included.
            string fakultas = (_rps != null) ? _rps.Fakultas : "";
            string prodi = (_rps != null) ? _rps.ProgramStudi : "";
            string dosen = (_rps != null) ? _rps.DosenPengembang : "";
            string nidnDosen = (_rps != null) ? _rps.NidnPengembang : "";
            string kaprodi = (_rps != null) ? _rps.Kaprodi : "";
            string nidnKap = (_rps != null) ? _rps.NidnKaprodi : "";

            // Create fresh data model
            _rps = new RpsData();
            // The kept fields are written into the new model before the defaults below are set.
            _rps.PerguruanTinggi = pt;
            _rps.Fakultas = fakultas;
            _rps.ProgramStudi = prodi;
            _rps.DosenPengembang = dosen;
            _rps.NidnPengembang = nidnDosen;
            _rps.Kaprodi = kaprodi;
            _rps.NidnKaprodi = nidnKap;
            // The coordinator fields are not kept from the old course and are set to "-".
            _rps.KoordinatorRmk = "-";
            _rps.NidnKoordinator = "-";
            _rps.NamaMK = "";
            _rps.KodeMK = "";
            _rps.RumpunMK = "";
            // Default course settings for a new course: 3 SKS, semester 1, three tasks, quiz
            // included, and "ID" as the syllabus language.
            _rps.BobotSKS = 3;
            _rps.Semester = 1;
            _rps.TargetJumlahTugas = 3;
            _rps.SertakanKuis = true;
            _rps.BahasaSilabus = "ID";
            _rps.DeskripsiMK = "";
            // Every list is set to a new empty list, whatever the RpsData constructor may have put
            // there, so no rows from the previous course remain.
            _rps.CplList = new List<CplItem>();
            _rps.CpmkList = new List<CpmkItem>();
            _rps.BahanKajianList = new List<string>();
            _rps.MingguList = new List<MingguItem>();
            _rps.TugasList = new List<TugasItem>();
            _rps.RubrikList = new List<RubrikItem>();
            _rps.BobotPenilaianList = new List<BobotItem>();

            // Rebinding clears the controls from the fresh model, and focus moves to the
            // course-name box for the next entry.
            BindDataToUi();
            txtNamaMk.Focus();
            statusLabel.Text = "Formulir telah dikosongkan. Silakan masukkan Nama MK lalu klik '⚡ Jalankan AI'.";
        }

        /// <summary>
        /// A new menu is built on each click with three import actions. It opens just below the
        /// clicked control, or at the mouse pointer when the sender is not a Control.
        /// </summary>
        private void BtnImportExcel_Click(object sender, EventArgs e)
        {
            ContextMenuStrip menu = new ContextMenuStrip();
            menu.Items.Add("📂 Pilih File Excel / CSV Kurikulum...", null, delegate(object s, EventArgs a) { DoImportExcelFile(); });
            menu.Items.Add("📥 Unduh Format Template Excel (.xlsx)...", null, delegate(object s, EventArgs a) { DoDownloadExcelTemplate(); });
            menu.Items.Add(new ToolStripSeparator());
            menu.Items.Add("📦 Impor Berkas Paket RPS (.rps / .json)...", null, delegate(object s, EventArgs a) { DoImportRpsPackage(null); });

            // The sender is cast with as, so a sender that is not a Control reaches the cursor
            // branch instead of throwing.
            Control ctrl = sender as Control;
            if (ctrl != null)
            {
                menu.Show(ctrl, new Point(0, ctrl.Height));
            }
            else
            {
                menu.Show(Cursor.Position);
            }
        }

        /// <summary>
        /// Lets the user pick where to save the spreadsheet template, then has ExcelHelper write it
        /// there. The file is opened afterwards only if the user says Yes.
        /// </summary>
        private void DoDownloadExcelTemplate()
        {
            try
            {
                using (SaveFileDialog sfd = new SaveFileDialog())
                {
                    sfd.Filter = "Excel Workbook (*.xlsx)|*.xlsx";
                    sfd.FileName = "Template_Kurikulum_RPS_OBE.xlsx";
                    sfd.Title = "Simpan Template Format Excel RPS OBE";

                    if (sfd.ShowDialog() == DialogResult.OK)
                    {
                        ExcelHelper.CreateTemplateExcel(sfd.FileName);
                        
                        DialogResult openConfirm = MessageBox.Show(
                            "Template Excel berhasil dibuat di:\n" + sfd.FileName + "\n\n" +
                            "File ini memiliki 3 sheet:\n" +
                            "1. Identitas_MK (Daftar mata kuliah & dosen)\n" +
                            "2. CPL_Prodi (Capaian pembelajaran lulusan)\n" +
                            "3. CPMK_Mapping (Pemetaan CPMK ke CPL)\n\n" +
                            "Apakah Anda ingin membuka file ini sekarang?", 
                            "Unduh Template Sukses", MessageBoxButtons.YesNo, MessageBoxIcon.Information);
                            
                        if (openConfirm == DialogResult.Yes)
                        {
                            // Passes only the file path to Process.Start, so the file opens with
                            // whatever the system associates with that extension.
                            Process.Start(sfd.FileName);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure either while writing the template or while opening it ends up here.
                MessageBox.Show("Gagal membuat template Excel: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Imports course identity, CPL and CPMK data from a file into _rps. Nothing changes when
        /// the file holds none of the three or when the user cancels the course picker.
        /// </summary>
        private void DoImportExcelFile()
        {
            try
            {
                using (OpenFileDialog ofd = new OpenFileDialog())
                {
                    ofd.Filter = "File Excel / CSV (*.xlsx;*.csv;*.txt)|*.xlsx;*.csv;*.txt|Semua File (*.*)|*.*";
                    ofd.Title = "Pilih File Excel Kurikulum / Data RPS";
                    
                    if (ofd.ShowDialog() == DialogResult.OK)
                    {
                        statusLabel.Text = "Membaca data kurikulum dari file Excel...";
                        CurriculumPackage imported = ExcelHelper.LoadFile(ofd.FileName);
                        
                        // The check needs all three lists to be empty. If any one of them has
                        // rows, the import goes on.
                        if (imported.DaftarMK.Count == 0 && imported.DaftarCpl.Count == 0 && imported.DaftarCpmk.Count == 0)
                        {
                            MessageBox.Show("Tidak ditemukan data Identitas MK, CPL, atau CPMK yang dapat dibaca dari file tersebut.\n\nPastikan nama sheet dan kolom sesuai format template.", 
                                "Data Kosong", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return;
                        }

                        // Determine selection mapping
                        MkImportItem chosenMk = null;
                        // With more than one course, the user picks one in a small dialog built in
                        // code. With exactly one, it is taken at once. With none, chosenMk stays
                        // null, the identity fields are left alone, and only CPL and CPMK are
                        // loaded.
                        if (imported.DaftarMK.Count > 1)
                        {
                            using (Form selForm = new Form())
                            {
                                selForm.Text = "Pilih Mata Kuliah dari File Excel";
                                selForm.Size = new Size(540, 220);
                                selForm.StartPosition = FormStartPosition.CenterParent;
                                selForm.FormBorderStyle = FormBorderStyle.FixedDialog;
                                selForm.MaximizeBox = false;
                                selForm.MinimizeBox = false;

                                Label lblInfo = new Label()
                                {
                                    Text = "Ditemukan " + imported.DaftarMK.Count + " mata kuliah. Pilih yang ingin dibuatkan RPS:",
                                    Location = new Point(20, 20),
                                    AutoSize = true,
                                    Font = new Font("Segoe UI", 9f, FontStyle.Bold)
                                };

                                ComboBox cmbSel = new ComboBox()
                                {
                                    Location = new Point(20, 50),
                                    Width = 480,
                                    DropDownStyle = ComboBoxStyle.DropDownList,
                                    Font = new Font("Segoe UI", 9f)
                                };
                                // The combo holds the MkImportItem objects themselves, so each is
                                // shown by its ToString and the cast on selection gets the
                                // original item back.
                                foreach (MkImportItem mk in imported.DaftarMK)
                                {
                                    cmbSel.Items.Add(mk);
                                }
                                if (cmbSel.Items.Count > 0) cmbSel.SelectedIndex = 0;

                                Button btnOkSel = new Button()
                                {
                                    Text = "Pilih & Muat",
                                    DialogResult = DialogResult.OK,
                                    Location = new Point(280, 110),
                                    Size = new Size(110, 34),
                                    BackColor = Color.FromArgb(13, 148, 136),
                                    ForeColor = Color.White,
                                    FlatStyle = FlatStyle.Flat
                                };
                                Button btnCancelSel = new Button()
                                {
                                    Text = "Batal",
                                    DialogResult = DialogResult.Cancel,
                                    Location = new Point(400, 110),
                                    Size = new Size(100, 34)
                                };

                                selForm.Controls.AddRange(new Control[] { lblInfo, cmbSel, btnOkSel, btnCancelSel });
                                selForm.AcceptButton = btnOkSel;

                                // The OK button closes the form through its DialogResult. Any
                                // other close, such as Batal or the title-bar close, returns
                                // before _rps is touched.
                                if (selForm.ShowDialog(this) == DialogResult.OK && cmbSel.SelectedItem != null)
                                {
                                    chosenMk = (MkImportItem)cmbSel.SelectedItem;
                                }
                                else
                                {
                                    return; // Cancelled
                                }
                            }
                        }
                        else if (imported.DaftarMK.Count == 1)
                        {
                            chosenMk = imported.DaftarMK[0];
                        }

                        if (chosenMk != null)
                        {
                            // The code and name are always overwritten. The other fields are
                            // replaced only when the file gives a non-empty text or a positive
                            // number, so blank cells keep the current values. DeskripsiMK is
                            // always replaced, with a null value becoming "".
                            _rps.KodeMK = chosenMk.KodeMK;
                            _rps.NamaMK = chosenMk.NamaMK;
                            if (!string.IsNullOrEmpty(chosenMk.RumpunMK)) _rps.RumpunMK = chosenMk.RumpunMK;
                            if (chosenMk.BobotSKS > 0) _rps.BobotSKS = chosenMk.BobotSKS;
                            if (chosenMk.Semester > 0) _rps.Semester = chosenMk.Semester;
                            if (!string.IsNullOrEmpty(chosenMk.Fakultas)) _rps.Fakultas = chosenMk.Fakultas;
                            if (!string.IsNullOrEmpty(chosenMk.ProgramStudi)) _rps.ProgramStudi = chosenMk.ProgramStudi;
                            if (!string.IsNullOrEmpty(chosenMk.DosenPengembang)) _rps.DosenPengembang = chosenMk.DosenPengembang;
                            if (!string.IsNullOrEmpty(chosenMk.NidnPengembang)) _rps.NidnPengembang = chosenMk.NidnPengembang;
                            if (!string.IsNullOrEmpty(chosenMk.KoordinatorRmk)) _rps.KoordinatorRmk = chosenMk.KoordinatorRmk;
                            if (!string.IsNullOrEmpty(chosenMk.Kaprodi)) _rps.Kaprodi = chosenMk.Kaprodi;
                            if (!string.IsNullOrEmpty(chosenMk.NidnKaprodi)) _rps.NidnKaprodi = chosenMk.NidnKaprodi;
                            _rps.DeskripsiMK = (chosenMk.DeskripsiMK ?? "");
                        }

                        // Load CPL list (if any)
                        if (imported.DaftarCpl.Count > 0)
                        {
                            // Replaces the CPL list with a copy of the file's list. If the file
                            // has no CPL rows, the existing list is kept.
                            _rps.CplList = new List<CplItem>(imported.DaftarCpl);
                        }

                        // Load CPMK list (Filter by chosen Kode MK if CPMK items specify a Kode MK)
                        if (imported.DaftarCpmk.Count > 0)
                        {
                            List<CpmkItem> filteredCpmk = new List<CpmkItem>();
                            // This is empty when no course was chosen or the chosen course has a
                            // blank code, and in that case every CPMK row passes the filter.
                            string chosenKodeMk = (chosenMk != null) ? (chosenMk.KodeMK ?? "").Trim() : "";
                            foreach (CpmkImportItem it in imported.DaftarCpmk)
                            {
                                // A row is kept if it has no course code, if no chosen code
                                // exists, or if the codes match ignoring case. For a chosen code
                                // "IF201", rows "if201" and "" are kept and a row "IF305" is
                                // dropped.
                                if (string.IsNullOrEmpty(it.KodeMK) || string.IsNullOrEmpty(chosenKodeMk) || 
                                    string.Equals(it.KodeMK, chosenKodeMk, StringComparison.OrdinalIgnoreCase))
                                {
                                    filteredCpmk.Add(new CpmkItem(it.KodeCpmk, it.Deskripsi, it.CplTerkait));
                                }
                            }
                            // If filtering yields nothing but we DO have CPMK items, just load all of them to be safe
                            if (filteredCpmk.Count == 0 && imported.DaftarCpmk.Count > 0)
                            {
                                foreach (CpmkImportItem it in imported.DaftarCpmk)
                                {
                                    filteredCpmk.Add(new CpmkItem(it.KodeCpmk, it.Deskripsi, it.CplTerkait));
                                }
                            }
                            if (filteredCpmk.Count > 0)
                            {
                                // The filtered rows replace the model's CPMK list. Unlike the
                                // grid-based imports, this path goes through _rps and then
                                // BindDataToUi.
                                _rps.CpmkList = filteredCpmk;
                            }
                        }

                        // Shows the changed model in the controls before the summary message is
                        // built.
                        BindDataToUi();
                        statusLabel.Text = "Data kurikulum berhasil diimpor dari Excel!";

                        // The counts are read from _rps, not from the file, so when the file had
                        // no CPL rows the message shows the size of the CPL list that was kept.
                        string confirmDetails = string.Format(
                            "Import Excel Berhasil!\n\n" +
                            "- Mata Kuliah: {0} ({1})\n" +
                            "- Jumlah CPL Terimpor: {2}\n" +
                            "- Jumlah CPMK Terimpor: {3}\n\n" +
                            "Form Deskripsi dibiarkan kosong dan siap digenerate otomatis oleh AI.\n" +
                            "Silakan klik tombol '⚡ Jalankan AI' untuk merancang silabus lengkap!",
                            _rps.NamaMK, _rps.KodeMK, _rps.CplList.Count, _rps.CpmkList.Count);

                        MessageBox.Show(confirmDetails, "Import Sukses", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
            }
            catch (Exception ex)
            {
                // The status label is updated here because the success path already set it to a
                // reading message.
                statusLabel.Text = "Gagal mengimpor file Excel.";
                MessageBox.Show("Terjadi kendala saat membaca file Excel:\n\n" + ex.Message,
                    "Error Import", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Adds CPMK rows parsed from clipboard text to gridCpmk. When the grid already has rows,
        /// the user chooses to replace them, append to them or cancel.
        /// </summary>
        private void DoPasteCpmkFromClipboard()
        {
            try
            {
                // With no text on the clipboard, the user gets a how-to message and nothing is
                // parsed.
                if (!Clipboard.ContainsText())
                {
                    MessageBox.Show("Clipboard kosong atau tidak berisi teks.\n\nCara Cepat Penggunaan:\n" +
                        "1. Buka spreadsheet Excel kurikulum Anda.\n" +
                        "2. Blok kolom Kode CPMK, Deskripsi, dan CPL Terkait (misal kolom B, C, D).\n" +
                        "3. Tekan Ctrl+C (Copy).\n" +
                        "4. Klik tombol '📋 Tempel dari Excel (Clipboard)' ini kembali.",
                        "Clipboard Kosong", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                string clipText = Clipboard.GetText();
                // Parsing is left entirely to ExcelHelper.ParseCpmkFromText. A null or empty
                // result is handled the same way: a warning, and the grid is left unchanged.
                List<CpmkItem> pastedCpmk = ExcelHelper.ParseCpmkFromText(clipText);

                if (pastedCpmk == null || pastedCpmk.Count == 0)
                {
                    MessageBox.Show("Tidak dapat mengenali format data CPMK pada teks clipboard.\nPastikan Anda menyalin kolom Kode CPMK, Deskripsi Capaian, dan CPL Terkait dari Excel.", 
                        "Format Tidak Dikenal", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                // Confirm replace or append if some rows already exist
                if (gridCpmk.Rows.Count > 0)
                {
                    // Yes clears the grid before adding, No appends to the existing rows, and
                    // Cancel returns with the grid unchanged. An empty grid skips this prompt, and
                    // the rows are simply added.
                    DialogResult res = MessageBox.Show(
                        "Ditemukan " + pastedCpmk.Count + " butir data CPMK dari Excel.\n\nApakah Anda ingin mengganti (menimpa) data CPMK di tabel saat ini?\n" +
                        "• Klik 'Yes' untuk mengganti seluruhnya\n" +
                        "• Klik 'No' untuk menambahkan (append)\n" +
                        "• Klik 'Cancel' untuk membatalkan", 
                        "Konfirmasi Tempel CPMK", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);

                    if (res == DialogResult.Cancel) return;
                    if (res == DialogResult.Yes)
                    {
                        gridCpmk.Rows.Clear();
                    }
                }

                foreach (CpmkItem item in pastedCpmk)
                {
                    // Cells are given in the order code, description, related CPL, which must
                    // match the order of the grid's columns.
                    gridCpmk.Rows.Add(new object[] { item.Kode, item.Deskripsi, item.CplTerkait });
                }

                // Called once after all rows are added, so the other tabs get the full pasted set
                // at one time. The grid is changed directly here, and _rps is not updated in this
                // method.
                SyncCpmkToAllTabs();

                statusLabel.Text = "Berhasil menempel " + pastedCpmk.Count + " data CPMK dari Excel!";
                MessageBox.Show("Berhasil memuat " + pastedCpmk.Count + " data CPMK dari Excel ke formulir!\n" +
                    "Data CPMK telah disinkronkan ke seluruh tabel penilaian dan rubrik.", 
                    "Tempel Sukses", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Gagal menempel data dari clipboard: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }


        /// <summary>
        /// Adds CPMK rows from a file to gridCpmk, picking the rows that belong to the course in
        /// the form. It tries automatic matching first, then a course picker, and finally falls
        /// back to every CPMK row in the file.
        /// </summary>
        private void DoImportCpmkFile()
        {
            try
            {
                using (OpenFileDialog ofd = new OpenFileDialog())
                {
                    ofd.Filter = "File Excel / CSV (*.xlsx;*.csv;*.txt)|*.xlsx;*.csv;*.txt|Semua File (*.*)|*.*";
                    ofd.Title = "Pilih File Excel Kurikulum / Pemetaan CPMK";

                    if (ofd.ShowDialog() == DialogResult.OK)
                    {
                        statusLabel.Text = "Membaca data CPMK dari Excel...";
                        CurriculumPackage imported = ExcelHelper.LoadFile(ofd.FileName);

                        // The import goes on if the file has CPMK rows or course rows. CPL rows
                        // alone are not enough.
                        if (imported.DaftarCpmk.Count == 0 && imported.DaftarMK.Count == 0)
                        {
                            MessageBox.Show("Tidak ditemukan pemetaan CPMK yang dapat dibaca pada file ini.\nPastikan file memiliki sheet dengan kolom 'Kode CPMK', 'Deskripsi', dan 'CPL Terkait' atau sheet standar kurikulum OBE.",
                                "Data Kosong", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return;
                        }

                        List<CpmkImportItem> selectedCpmks = new List<CpmkImportItem>();
                        // The filters come from the text boxes, not from _rps, so unsaved edits to
                        // the code or name are used.
                        string filterKode = txtKodeMk.Text.Trim();
                        string filterNama = txtNamaMk.Text.Trim();

                        // Filter CPMKs based on current form values
                        if (!string.IsNullOrEmpty(filterKode) || !string.IsNullOrEmpty(filterNama))
                        {
                            foreach (CpmkImportItem it in imported.DaftarCpmk)
                            {
                                // A row matches when its course code equals the code box ignoring
                                // case, or when its code appears anywhere in the name box text.
                                // For example, a name "IF201 Basis Data" matches code "IF201". A
                                // row with an empty code also matches whenever the name box is not
                                // empty, because IndexOf of "" returns 0.
                                if ((!string.IsNullOrEmpty(filterKode) && string.Equals(it.KodeMK, filterKode, StringComparison.OrdinalIgnoreCase)) ||
                                    (!string.IsNullOrEmpty(filterNama) && filterNama.IndexOf(it.KodeMK, StringComparison.OrdinalIgnoreCase) >= 0))
                                {
                                    selectedCpmks.Add(it);
                                }
                            }
                        }

                        // If no automatic match and multiple MK exist, ask user to select MK
                        if (selectedCpmks.Count == 0 && imported.DaftarMK.Count > 1)
                        {
                            // The picker appears only when nothing matched automatically and the
                            // file lists more than one course.
                            using (Form selForm = new Form())
                            {
                                selForm.Text = "Pilih Mata Kuliah untuk Mengambil Mapping CPMK";
                                selForm.Size = new Size(540, 220);
                                selForm.StartPosition = FormStartPosition.CenterParent;
                                selForm.FormBorderStyle = FormBorderStyle.FixedDialog;
                                selForm.MaximizeBox = false;
                                selForm.MinimizeBox = false;

                                Label lbl = new Label()
                                {
                                    Text = "Pilih mata kuliah dari file kurikulum ini:",
                                    Location = new Point(20, 20),
                                    AutoSize = true,
                                    Font = new Font("Segoe UI", 9.5f, FontStyle.Bold)
                                };

                                ComboBox cboMk = new ComboBox()
                                {
                                    Location = new Point(20, 50),
                                    Size = new Size(480, 26),
                                    DropDownStyle = ComboBoxStyle.DropDownList,
                                    Font = new Font("Segoe UI", 9.5f)
                                };
                                // The combo is bound to the file's course list with no
                                // DisplayMember, so items are shown by ToString and SelectedItem
                                // is the MkImportItem itself.
                                cboMk.DataSource = imported.DaftarMK;

                                Button btnOk = new Button()
                                {
                                    Text = "Terapkan CPMK",
                                    DialogResult = DialogResult.OK,
                                    Location = new Point(340, 110),
                                    Size = new Size(160, 34),
                                    BackColor = Color.FromArgb(13, 148, 136),
                                    ForeColor = Color.White,
                                    FlatStyle = FlatStyle.Flat,
                                    Font = new Font("Segoe UI", 9f, FontStyle.Bold)
                                };
                                Button btnCancel = new Button()
                                {
                                    Text = "Batal",
                                    DialogResult = DialogResult.Cancel,
                                    Location = new Point(250, 110),
                                    Size = new Size(80, 34),
                                    FlatStyle = FlatStyle.Flat
                                };

                                selForm.Controls.AddRange(new Control[] { lbl, cboMk, btnOk, btnCancel });
                                selForm.AcceptButton = btnOk;
                                // Setting CancelButton lets Esc close the picker as a cancel,
                                // which returns without changing the grid.
                                selForm.CancelButton = btnCancel;

                                // If OK is pressed but no row matches the chosen course, the list
                                // stays empty and the fallback below loads every row.
                                if (selForm.ShowDialog(this) == DialogResult.OK)
                                {
                                    MkImportItem chosen = cboMk.SelectedItem as MkImportItem;
                                    if (chosen != null)
                                    {
                                        foreach (CpmkImportItem it in imported.DaftarCpmk)
                                        {
                                            // Rows without a course code are included along with
                                            // the rows for the chosen course.
                                            if (string.IsNullOrEmpty(it.KodeMK) || string.Equals(it.KodeMK, chosen.KodeMK, StringComparison.OrdinalIgnoreCase))
                                            {
                                                selectedCpmks.Add(it);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    return;
                                }
                            }
                        }

                        // If no match codes at all, just fallback to all available CPMK items in the file
                        if (selectedCpmks.Count == 0)
                        {
                            // Uses the file's list object itself rather than a copy. After this
                            // point it is only read.
                            selectedCpmks = imported.DaftarCpmk;
                        }

                        // This is false only when the file had courses but no CPMK rows, and then
                        // the method ends without any message.
                        if (selectedCpmks.Count > 0)
                        {
                            // Ask whether to replace the current CPMK grid
                            if (gridCpmk.Rows.Count > 0)
                            {
                                // Yes clears the grid first and No appends. Unlike the clipboard
                                // paste, there is no option to cancel here.
                                DialogResult res = MessageBox.Show(
                                    "Ditemukan " + selectedCpmks.Count + " butir data CPMK dari Excel.\n\nApakah Anda ingin mengganti (menimpa) tabel CPMK saat ini?", 
                                    "Konfirmasi Impor CPMK", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                if (res == DialogResult.Yes) gridCpmk.Rows.Clear();
                            }

                            foreach (CpmkImportItem it in selectedCpmks)
                            {
                                // Uses the same cell order as the clipboard path: code,
                                // description, related CPL.
                                gridCpmk.Rows.Add(new object[] { it.KodeCpmk, it.Deskripsi, it.CplTerkait });
                            }

                            // Sync CPMK to other tabs
                            SyncCpmkToAllTabs();

                            statusLabel.Text = "Berhasil mengimpor " + selectedCpmks.Count + " data CPMK dari file Excel!";
                            MessageBox.Show("Berhasil memuat " + selectedCpmks.Count + " butir data CPMK dari file Excel ke formulir!\nData CPMK telah disinkronkan ke seluruh tabel penilaian dan rubrik.", 
                                "Impor CPMK Sukses", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors from reading the file, from the picker or from adding grid rows all end
                // up here. The status label keeps whatever it last showed.
                MessageBox.Show("Gagal mengimpor CPMK: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

    }
}
