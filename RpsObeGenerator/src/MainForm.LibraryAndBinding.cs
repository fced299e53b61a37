/*
 * Drives the main window's library, package and data-binding actions around the shared _rps
 * object. SaveUiToData copies the editor controls into _rps and BindDataToUi copies _rps back into
 * the controls. Saving and exporting call SaveUiToData first so unsaved grid edits reach the data;
 * loading, importing and presets replace or change _rps and then call BindDataToUi. The question
 * paper in _currentNaskah is generated lazily by the question buttons, and it travels with _rps on
 * package export and import. ExecuteWithProgress runs AI work on a background thread behind a
 * modal progress dialog.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.IO;

namespace RpsObeGenerator
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Makes sure a question paper and its blueprint exist before showing the blueprint dialog.
        /// The question settings are read only when _currentNaskah is still null, so an existing
        /// paper is reused as it is.
        /// </summary>
        private void BtnKisiKisiSoal_Click(object sender, EventArgs e)
        {
            if (_currentNaskah == null)
            {
                // Each optional control falls back to a fixed default when its field is null; for
                // example, 5 questions are requested when numJumlahSoal is absent.
                string jenisBentuk = cmbBentukSoal != null ? cmbBentukSoal.Text : "Esai / Uraian Analitis (OBE)";
                string levelKesulitan = cmbLevelSoal != null ? cmbLevelSoal.Text : "Sedang (Standar C3-C4)";
                string bahasaSoal = cmbBahasaSoal != null ? cmbBahasaSoal.Text : "Bahasa Indonesia";
                int jumlah = numJumlahSoal != null ? (int)numJumlahSoal.Value : 5;

                // The model name passed on is the text of cmbModel up to the first space, so an
                // entry "abc (fast)" yields "abc". The key is trimmed, and the radio button's
                // state is passed as the flag that selects AI generation.
                _currentNaskah = SoalAiEngine.GenerateNaskahSoal(
                    _rps,
                    cmbJenisAsesmenSoal.Text,
                    txtHariTanggalSoal.Text,
                    txtJamWaktuSoal.Text,
                    cmbSifatUjianSoal.Text,
                    jenisBentuk,
                    levelKesulitan,
                    bahasaSoal,
                    jumlah,
                    rbGeminiAi.Checked,
                    txtGeminiKey.Text.Trim(),
                    cmbModel.Text.Split(' ')[0]
                );
                // Rendering right after generation keeps the question tab showing the same paper
                // that _currentNaskah now holds.
                RenderNaskahSoalToUi(_currentNaskah);
            }

            // A blueprint list is built only when it is null or empty. A paper that already
            // carries one, such as an imported paper, keeps its own list.
            if (_currentNaskah.KisiKisiList == null || _currentNaskah.KisiKisiList.Count == 0)
            {
                _currentNaskah.KisiKisiList = SoalAiEngine.GenerateKisiKisi(_currentNaskah, _rps);
            }

            // The dialog receives both the paper and the RPS. The using block disposes it once the
            // modal call returns.
            using (KisiKisiSoalDialog dlg = new KisiKisiSoalDialog(_currentNaskah, _rps))
            {
                dlg.ShowDialog(this);
            }
        }

        /// <summary>
        /// Uses the same lazy paper generation as the blueprint button, then writes the paper to a
        /// .docx file in the temp folder and opens it in Word. Only the file-writing and opening
        /// steps are inside the try block.
        /// </summary>
        private void BtnOpenWordSoal_Click(object sender, EventArgs e)
        {
            if (_currentNaskah == null)
            {
                string jenisBentuk = cmbBentukSoal != null ? cmbBentukSoal.Text : "Esai / Uraian Analitis (OBE)";
                string levelKesulitan = cmbLevelSoal != null ? cmbLevelSoal.Text : "Sedang (Standar C3-C4)";
                string bahasaSoal = cmbBahasaSoal != null ? cmbBahasaSoal.Text : "Bahasa Indonesia";
                int jumlah = numJumlahSoal != null ? (int)numJumlahSoal.Value : 5;

                _currentNaskah = SoalAiEngine.GenerateNaskahSoal(
                    _rps,
                    cmbJenisAsesmenSoal.Text,
                    txtHariTanggalSoal.Text,
                    txtJamWaktuSoal.Text,
                    cmbSifatUjianSoal.Text,
                    jenisBentuk,
                    levelKesulitan,
                    bahasaSoal,
                    jumlah,
                    rbGeminiAi.Checked,
                    txtGeminiKey.Text.Trim(),
                    cmbModel.Text.Split(' ')[0]
                );
                RenderNaskahSoalToUi(_currentNaskah);
            }

            try
            {
                // Both name parts pass through SanitizeFileName with a fallback text. The exam
                // label is cut at its first '(' and trimmed, so "UTS (Tengah Semester)" becomes
                // "UTS".
                string safeKode = SanitizeFileName(_rps.KodeMK, "MK");
                string safeUjian = SanitizeFileName(cmbJenisAsesmenSoal.Text.Split(new char[] { '(' })[0].Trim(), "Ujian");

                // Files go into a fixed subfolder of the user's temp path. The folder is created
                // only when it does not exist yet.
                string tempDir = Path.Combine(Path.GetTempPath(), "RPS_OBE_Soal");
                if (!Directory.Exists(tempDir)) Directory.CreateDirectory(tempDir);
                // The yyyyMMdd_HHmmss stamp gives each export its own name, as long as exports are
                // at least a second apart.
                string fileName = $"Soal_{safeUjian}_{safeKode}_{DateTime.Now:yyyyMMdd_HHmmss}.docx";
                string filePath = Path.Combine(tempDir, fileName);

                SoalDocxGenerator.GenerateDocx(_currentNaskah, filePath);
                // The path is stored after the document is written but before Word is started, so
                // it is kept even if opening in Word fails.
                _lastGeneratedSoalDocxPath = filePath;
                
                WordIntegration.OpenDocxInWord(filePath);
                statusLabel.Text = "Naskah soal Word dibuka di Microsoft Word.";
            }
            catch (Exception ex)
            {
                // Any failure in naming, writing or opening ends up in this single error box, and
                // the status label is left unchanged.
                MessageBox.Show("Gagal membuka naskah soal di Word:\n" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Pulls the current form contents into _rps and stores them in the library. The path
        /// returned by SaveRps is shown to the user.
        /// </summary>
        private void BtnSaveToLibrary_Click(object sender, EventArgs e)
        {
            try
            {
                SaveUiToData();
                string path = LibraryManager.SaveRps(_rps);
                // An empty course name is replaced by a generic label in both the status text and
                // the message box.
                string namaMk = !string.IsNullOrEmpty(_rps.NamaMK) ? _rps.NamaMK : "Mata Kuliah";
                statusLabel.Text = "RPS '" + namaMk + "' berhasil disimpan ke Library.";
                MessageBox.Show(
                    "RPS '" + namaMk + "' berhasil disimpan ke Library Aplikasi!\n\nLokasi: " + path + "\n\nAnda dapat membuka kembali kapan saja atau menjadikannya basis pembuatan soal ujian.",
                    "Tersimpan ke Library",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information
                );
            }
            catch (Exception ex)
            {
                MessageBox.Show("Gagal menyimpan ke library:\n" + ex.Message, "Error Library", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Replaces _rps with the entry chosen in the library dialog. The replacement happens only
        /// when the dialog returns OK with a non-null selection.
        /// </summary>
        private void BtnOpenLibrary_Click(object sender, EventArgs e)
        {
            using (LibraryDialog dlg = new LibraryDialog())
            {
                if (dlg.ShowDialog(this) == DialogResult.OK && dlg.SelectedRps != null)
                {
                    // Only the reference is swapped; BindDataToUi then refreshes every editor
                    // control from the new object.
                    _rps = dlg.SelectedRps;
                    BindDataToUi();
                    
                    statusLabel.Text = "RPS '" + _rps.NamaMK + "' berhasil dimuat dari Library.";
                    
                    // When the dialog asks for an exam, it switches to the question tab and fills
                    // the weights from the RPS. It then calls the question-generation handler
                    // directly, with this form as the sender.
                    if (dlg.TriggerMakeExam)
                    {
                        // Langsung arahkan ke tab soal dan buat soal ujian
                        tabControlMain.SelectedTab = tabSoal;
                        AutoFillBobotFromRps();
                        BtnGenerateSoalAi_Click(this, EventArgs.Empty);
                    }
                    else
                    {
                        MessageBox.Show(
                            "RPS '" + _rps.NamaMK + "' berhasil dimuat ke editor formulir!",
                            "RPS Dimuat",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Information
                        );
                    }
                }
            }
        }

        private void BtnExportRps_Click(object sender, EventArgs e)
        {
            // Both toolbar handlers only forward to the shared routines, which the drag-and-drop
            // path also reuses for import.
            DoExportRpsPackage();
        }

        private void BtnImportRps_Click(object sender, EventArgs e)
        {
            DoImportRpsPackage();
        }

        /// <summary>
        /// Exports _rps, and _currentNaskah when present, into a package file at a path the user
        /// chooses. It then saves the same RPS to the local library.
        /// </summary>
        private void DoExportRpsPackage()
        {
            try
            {
                SaveUiToData();
                if (_rps == null)
                {
                    MessageBox.Show("Tidak ada data RPS yang aktif untuk diekspor.", "Peringatan", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                string safeKode = SanitizeFileName(_rps.KodeMK, "MK");
                string safeMk = SanitizeFileName(_rps.NamaMK, "MataKuliah");
                // The suggested file name joins the sanitized course code and course name; for
                // example, code "IF101" and name "Web" give Paket_RPS_IF101_Web.rps.
                string suggestedName = $"Paket_RPS_{safeKode}_{safeMk}.rps";

                using (SaveFileDialog sfd = new SaveFileDialog())
                {
                    sfd.Title = "Ekspor Paket Berkas RPS OBE untuk Dipasang di Laptop Lain";
                    // The first filter (.rps) is selected by default. DefaultExt appends "rps"
                    // when the user types a name with no extension.
                    sfd.Filter = "Paket Berkas RPS OBE (*.rps)|*.rps|Berkas JSON RPS (*.rps.json)|*.rps.json;*.json|Semua Berkas (*.*)|*.*";
                    sfd.DefaultExt = "rps";
                    sfd.FileName = suggestedName;

                    if (sfd.ShowDialog(this) == DialogResult.OK)
                    {
                        // _currentNaskah may be null here, and the final message mentions the
                        // question paper only when it is not null.
                        LibraryManager.ExportPackage(_rps, _currentNaskah, sfd.FileName);
                        
                        // Pastikan juga tersimpan di library lokal laptop pembuat
                        LibraryManager.SaveRps(_rps);

                        string namaMk = !string.IsNullOrEmpty(_rps.NamaMK) ? _rps.NamaMK : "Mata Kuliah";
                        statusLabel.Text = "Paket RPS '" + namaMk + "' berhasil diekspor ke " + Path.GetFileName(sfd.FileName);
                        
                        // The install instructions are assembled at run time; the paper clause is
                        // added only when a paper was included in the export.
                        string pesan = "Paket Berkas RPS Berhasil Diekspor!\n\nLokasi Berkas:\n" + sfd.FileName + "\n\n" +
                                      "CARA MEMASANG DI LAPTOP LAIN:\n" +
                                      "1. Salin berkas .rps ini ke Flashdisk, Google Drive, atau kirim via WhatsApp / Email.\n" +
                                      "2. Buka aplikasi RPS OBE AI Generator di laptop tujuan.\n" +
                                      "3. Klik tombol '📥 Impor RPS (.rps)' di menu atas (atau langsung drag & drop berkas ke jendela aplikasi).\n" +
                                      "4. Seluruh susunan RPS (16 Minggu, CPL, CPMK, RTM, Rubrik Bloom, Matriks Bobot" + 
                                      (_currentNaskah != null ? ", dan Naskah Soal Asesmen" : "") + ") akan otomatis terpasang dan tersimpan ke Library laptop tersebut!";

                        MessageBox.Show(pesan, "Ekspor Paket RPS Sukses", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Gagal mengekspor paket RPS:\n" + ex.Message, "Error Ekspor", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Installs a package into the editor and the local library. A null or empty filePath opens
        /// a file picker and cancelling it returns quietly; the drag-and-drop handler passes the
        /// dropped path directly.
        /// </summary>
        private void DoImportRpsPackage(string filePath = null)
        {
            try
            {
                if (string.IsNullOrEmpty(filePath))
                {
                    using (OpenFileDialog ofd = new OpenFileDialog())
                    {
                        ofd.Title = "Pilih Berkas Paket RPS OBE (.rps / .json) untuk Dipasang";
                        ofd.Filter = "Semua Format Paket RPS (*.rps;*.rps.json;*.json)|*.rps;*.rps.json;*.json|Paket Berkas RPS OBE (*.rps)|*.rps|Berkas JSON RPS (*.rps.json)|*.rps.json|Semua Berkas (*.*)|*.*";
                        if (ofd.ShowDialog(this) != DialogResult.OK) return;
                        filePath = ofd.FileName;
                    }
                }

                // The existence check covers both the picked path and a dropped path.
                if (!File.Exists(filePath))
                {
                    MessageBox.Show("Berkas tidak ditemukan:\n" + filePath, "File Tidak Ditemukan", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                NaskahSoalData importedNaskah = null;
                // The question paper comes back through the out parameter. A null RpsData is
                // treated as an unreadable file, and nothing in the form changes in that case.
                RpsData imported = LibraryManager.ImportPackage(filePath, out importedNaskah);
                
                if (imported == null)
                {
                    MessageBox.Show("Gagal membaca paket berkas RPS. Pastikan file valid (.rps atau .json).", "Error Berkas", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // Pasang data RPS ke memori
                _rps = imported;
                // BindDataToUi runs right after _rps is replaced, so the controls reflect the
                // imported data before it is saved.
                BindDataToUi();

                // Pasang Naskah Soal jika ada di paket
                if (importedNaskah != null)
                {
                    // When the package carries no paper, the previous _currentNaskah stays in
                    // place.
                    _currentNaskah = importedNaskah;
                    RenderNaskahSoalToUi(_currentNaskah);
                }

                // Simpan otomatis ke Library lokal pemasangan
                string path = LibraryManager.SaveRps(_rps);
                // The imported RPS is written to the library before this summary; a save failure
                // skips the summary and lands in the error box.
                string namaMk = !string.IsNullOrEmpty(_rps.NamaMK) ? _rps.NamaMK : "Mata Kuliah";
                statusLabel.Text = "Paket RPS '" + namaMk + "' berhasil dipasang & tersimpan di laptop ini.";

                // Each count is guarded against a null list and shows 0, and a null KodeMK is
                // shown as "-".
                string pesan = "Paket RPS Berhasil Dipasang di Laptop Ini!\n\n" +
                               "• Mata Kuliah : " + _rps.NamaMK + " (" + (_rps.KodeMK ?? "-") + ")\n" +
                               "• SKS / Sem   : " + _rps.BobotSKS + " SKS / Semester " + _rps.Semester + "\n" +
                               "• Capaian     : " + (_rps.CplList != null ? _rps.CplList.Count : 0) + " CPL, " + (_rps.CpmkList != null ? _rps.CpmkList.Count : 0) + " CPMK\n" +
                               "• Silabus     : " + (_rps.MingguList != null ? _rps.MingguList.Count : 0) + " Pertemuan Minggu\n\n" +
                               "STATUS PEMASANGAN:\n" +
                               "✅ Seluruh data formulir RPS langsung aktif di layar.\n" +
                               "✅ Otomatis tersimpan secara permanen ke Library RPS di laptop ini.\n" +
                               (importedNaskah != null ? "✅ Naskah Soal Asesmen (" + importedNaskah.JenisAsesmen + ") ikut terpasang lengkap.\n" : "") +
                               "\nAnda dapat langsung mengedit, mengekspor dokumen Word (.docx), atau menyusun soal asesmen!";

                MessageBox.Show(pesan, "Pemasangan RPS Sukses", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Gagal memasang paket RPS:\n" + ex.Message, "Error Impor", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Shows a copy cursor only when the first dropped file ends in .rps or .json, which
        /// includes .rps.json. Any other files in the drop are not checked.
        /// </summary>
        private void MainForm_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
                if (files != null && files.Length > 0)
                {
                    string ext = Path.GetExtension(files[0]).ToLower();
                    if (ext == ".rps" || ext == ".json" || files[0].EndsWith(".rps.json", StringComparison.OrdinalIgnoreCase))
                    {
                        e.Effect = DragDropEffects.Copy;
                        return;
                    }
                }
            }
            e.Effect = DragDropEffects.None;
        }

        /// <summary>
        /// Imports only the first dropped file. DoImportRpsPackage has its own error handling, so
        /// this catch mainly covers reading the drop data.
        /// </summary>
        private void MainForm_DragDrop(object sender, DragEventArgs e)
        {
            try
            {
                if (e.Data.GetDataPresent(DataFormats.FileDrop))
                {
                    string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
                    if (files != null && files.Length > 0)
                    {
                        DoImportRpsPackage(files[0]);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Gagal memproses berkas drag & drop:\n" + ex.Message, "Error Drag & Drop", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Writes every field and grid of the editor from _rps, and does nothing when _rps is null.
        /// Numeric values are clamped before assignment: BobotSKS 8 becomes 6 and 0 becomes 1,
        /// Semester is kept within 1–8, and a TargetJumlahTugas of 0 becomes 3.
        /// </summary>
        private void BindDataToUi()
        {
            if (_rps == null) return;

            txtUniv.Text = _rps.PerguruanTinggi;
            txtFakultas.Text = _rps.Fakultas;
            txtProdi.Text = _rps.ProgramStudi;
            txtNamaMk.Text = _rps.NamaMK;
            txtKodeMk.Text = _rps.KodeMK;
            txtRumpun.Text = _rps.RumpunMK;
            numSks.Value = Math.Max(1, Math.Min(6, _rps.BobotSKS));
            numSemester.Value = Math.Max(1, Math.Min(8, _rps.Semester));
            numJumlahTugas.Value = Math.Max(1, Math.Min(6, _rps.TargetJumlahTugas > 0 ? _rps.TargetJumlahTugas : 3));
            chkIncludeQuiz.Checked = _rps.SertakanKuis;
            // "EN" selects index 1 and any other value selects index 0. This mirrors the mapping
            // in SaveUiToData.
            if (cmbBahasa != null) cmbBahasa.SelectedIndex = _rps.BahasaSilabus == "EN" ? 1 : 0;
            if (cmbModelUts != null) SelectModelComboByCode(cmbModelUts, _rps.ModelUts, 0);
            if (cmbModelUas != null) SelectModelComboByCode(cmbModelUas, _rps.ModelUas, 0);
            txtTanggal.Text = _rps.TanggalRevisi;
            txtPengembang.Text = _rps.DosenPengembang;
            txtNidnPengembang.Text = _rps.NidnPengembang;
            txtKoordinator.Text = _rps.KoordinatorRmk;
            txtNidnKoordinator.Text = _rps.NidnKoordinator;
            txtKaprodi.Text = _rps.Kaprodi;
            txtNidnKaprodi.Text = _rps.NidnKaprodi;
            txtDeskripsi.Text = _rps.DeskripsiMK;

            // Each grid is cleared before it is refilled, so rebinding never doubles rows.
            gridCpl.Rows.Clear();
            if (_rps.CplList != null)
            {
                foreach (var cpl in _rps.CplList)
                {
                    gridCpl.Rows.Add(cpl.Kode, cpl.Deskripsi);
                }
            }

            gridCpmk.Rows.Clear();
            if (_rps.CpmkList != null)
            {
                // A copy is walked: under Mono, Rows.Add raises CellValueChanged, whose sync
                // rebuilds CpmkList.
                foreach (var cpmk in _rps.CpmkList.ToArray())
                {
                    gridCpmk.Rows.Add(cpmk.Kode, cpmk.Deskripsi, cpmk.CplTerkait);
                }
            }

            listBahanKajian.Items.Clear();
            if (_rps.BahanKajianList != null)
            {
                // Each topic is shown with a "Minggu n: " prefix counted from 1. SaveUiToData
                // strips that prefix when reading the list back.
                for (int i = 0; i < _rps.BahanKajianList.Count; i++)
                    listBahanKajian.Items.Add(string.Format("Minggu {0}: {1}", i + 1, _rps.BahanKajianList[i]));
            }

            // References are joined with CRLF. SaveUiToData splits them on CRLF or LF and drops
            // empty lines, so blank lines do not survive a round trip.
            txtPustakaUtama.Text = _rps.PustakaUtama != null ? string.Join("\r\n", _rps.PustakaUtama.ToArray()) : "";
            txtPustakaPendukung.Text = _rps.PustakaPendukung != null ? string.Join("\r\n", _rps.PustakaPendukung.ToArray()) : "";
            txtMediaSoftware.Text = _rps.MediaSoftware;
            txtMediaHardware.Text = _rps.MediaHardware;

            gridMingguan.Rows.Clear();
            if (_rps.MingguList != null)
            {
                foreach (var m in _rps.MingguList)
                {
                    // The ten values are added in column order 0–9, which must match the cell
                    // indexes SaveUiToData reads back.
                    gridMingguan.Rows.Add(
                        m.Minggu,
                        m.IdCpmk,
                        m.DeskripsiCpmk,
                        m.SubCpmk,
                        m.Indikator,
                        m.AsesmenBobot,
                        m.MateriPustaka,
                        m.MetodeWaktu,
                        m.Luring,
                        m.Daring
                    );
                }
            }

            // Selectors, the rubric grid for "TUGAS I" and the CPMK copies on other tabs are
            // refreshed only after the grids are filled.
            RefreshTugasSelector(0);
            RefreshRubrikSelector();
            BindRubrikGrid("TUGAS I");
            SyncCpmkToAllTabs();

            statusLabel.Text = string.Format(
                "Data siap. MK: {0} ({1} SKS) • {2} CPL • {3} CPMK.",
                _rps.NamaMK, _rps.BobotSKS, _rps.CplList.Count, _rps.CpmkList.Count
            );
        }

        /// <summary>
        /// Reads the editor controls back into _rps and creates a new RpsData when none exists.
        /// CPL, CPMK, topic and weekly lists are rebuilt from their controls on each call.
        /// </summary>
        private void SaveUiToData()
        {
            if (_rps == null) _rps = new RpsData();

            _rps.PerguruanTinggi = txtUniv.Text;
            _rps.Fakultas = txtFakultas.Text;
            _rps.ProgramStudi = txtProdi.Text;
            _rps.NamaMK = txtNamaMk.Text;
            _rps.KodeMK = txtKodeMk.Text;
            _rps.RumpunMK = txtRumpun.Text;
            _rps.BobotSKS = (int)numSks.Value;
            _rps.Semester = (int)numSemester.Value;
            _rps.TargetJumlahTugas = (int)numJumlahTugas.Value;
            _rps.SertakanKuis = chkIncludeQuiz.Checked;
            _rps.BahasaSilabus = (cmbBahasa != null && cmbBahasa.SelectedIndex == 1) ? "EN" : "ID";
            if (cmbModelUts != null) _rps.ModelUts = GetModelKeyFromText(cmbModelUts.Text);
            if (cmbModelUas != null) _rps.ModelUas = GetModelKeyFromText(cmbModelUas.Text);

            if (_rps.TugasList == null) _rps.TugasList = new List<TugasItem>();
            // The task list is padded with generic tasks up to the target, and tasks above the
            // target are never removed. For example, with 1 task and a target of 3, generic items
            // 2 and 3 are appended.
            int target = _rps.TargetJumlahTugas > 0 ? _rps.TargetJumlahTugas : 3;
            if (_rps.TugasList.Count < target)
            {
                List<TugasItem> genericList = AiEngine.GenerateGenericTugasList(_rps.NamaMK, _rps.CpmkList, target);
                for (int i = _rps.TugasList.Count; i < target && i < genericList.Count; i++)
                {
                    TugasItem newTugas = genericList[i];
                    newTugas.Nomor = i + 1;
                    _rps.TugasList.Add(newTugas);
                }
            }
            // Renumbering from 1 runs on every call, so Nomor always follows list order.
            for (int i = 0; i < _rps.TugasList.Count; i++) _rps.TugasList[i].Nomor = i + 1;

            _rps.TanggalRevisi = txtTanggal.Text;
            _rps.DosenPengembang = txtPengembang.Text;
            _rps.NidnPengembang = txtNidnPengembang.Text;
            _rps.KoordinatorRmk = txtKoordinator.Text;
            _rps.NidnKoordinator = txtNidnKoordinator.Text;
            _rps.Kaprodi = txtKaprodi.Text;
            _rps.NidnKaprodi = txtNidnKaprodi.Text;
            _rps.DeskripsiMK = txtDeskripsi.Text;

            // A CPL row is kept when either its code or its description is non-blank after
            // trimming; fully blank rows are dropped. CPMK rows follow the same rule.
            _rps.CplList.Clear();
            foreach (DataGridViewRow row in gridCpl.Rows)
            {
                string kode = (row.Cells[0].Value ?? "").ToString().Trim();
                string desc = (row.Cells[1].Value ?? "").ToString().Trim();
                if (!string.IsNullOrEmpty(kode) || !string.IsNullOrEmpty(desc))
                {
                    _rps.CplList.Add(new CplItem(kode, desc));
                }
            }

            _rps.CpmkList.Clear();
            foreach (DataGridViewRow row in gridCpmk.Rows)
            {
                string kode = (row.Cells[0].Value ?? "").ToString().Trim();
                string desc = (row.Cells[1].Value ?? "").ToString().Trim();
                string cpl = (row.Cells[2].Value ?? "").ToString().Trim();
                if (!string.IsNullOrEmpty(kode) || !string.IsNullOrEmpty(desc))
                {
                    _rps.CpmkList.Add(new CpmkItem(kode, desc, cpl));
                }
            }

            _rps.BahanKajianList.Clear();
            foreach (var item in listBahanKajian.Items)
            {
                string text = item.ToString();
                // Text is taken after the first ": ", so "Minggu 3: Topik A" becomes "Topik A". An
                // item without ": " is kept whole.
                if (text.Contains(": "))
                    text = text.Substring(text.IndexOf(": ") + 2);
                _rps.BahanKajianList.Add(text);
            }

            _rps.PustakaUtama = new List<string>(txtPustakaUtama.Text.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries));
            _rps.PustakaPendukung = new List<string>(txtPustakaPendukung.Text.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries));
            _rps.MediaSoftware = txtMediaSoftware.Text;
            _rps.MediaHardware = txtMediaHardware.Text;

            _rps.MingguList.Clear();
            foreach (DataGridViewRow row in gridMingguan.Rows)
            {
                MingguItem m = new MingguItem();
                int mgg;
                // A week cell that is not a number leaves mgg at 0, and the row is still added.
                int.TryParse((row.Cells[0].Value ?? "0").ToString(), out mgg);
                m.Minggu = mgg;
                m.IdCpmk = (row.Cells[1].Value ?? "").ToString();
                m.DeskripsiCpmk = (row.Cells[2].Value ?? "").ToString();
                m.SubCpmk = (row.Cells[3].Value ?? "").ToString();
                m.Indikator = (row.Cells[4].Value ?? "").ToString();
                m.AsesmenBobot = (row.Cells[5].Value ?? "").ToString();
                m.MateriPustaka = (row.Cells[6].Value ?? "").ToString();
                m.MetodeWaktu = (row.Cells[7].Value ?? "").ToString();
                m.Luring = (row.Cells[8].Value ?? "").ToString();
                m.Daring = (row.Cells[9].Value ?? "").ToString();
                _rps.MingguList.Add(m);
            }

            // SaveCurrentTugasDetail runs after the main lists are rebuilt, before the weight
            // table is read.
            SaveCurrentTugasDetail();

            if (_rps.BobotPenilaianList == null) _rps.BobotPenilaianList = new List<BobotItem>();
            _rps.BobotPenilaianList.Clear();
            foreach (DataGridViewRow row in gridBobot.Rows)
            {
                if (row.Cells.Count < 2) continue;
                string nama = (row.Cells[0].Value ?? "").ToString();
                int totalB = 0;
                // The percent sign is removed before parsing, so "30%" gives 30. Unparsable text
                // leaves totalB at 0.
                int.TryParse((row.Cells[1].Value ?? "").ToString().Replace("%", "").Trim(), out totalB);

                BobotItem b = new BobotItem { BentukPenilaian = nama, BobotTotal = totalB };
                // Columns from index 2 onward map to CPMK slots 1 through 8. A "-" cell becomes 0
                // through the replace step.
                for (int col = 2; col < row.Cells.Count && col - 1 <= 8; col++)
                {
                    int val = 0;
                    int.TryParse((row.Cells[col].Value ?? "0").ToString().Replace("-", "0").Trim(), out val);
                    b.SetCpmkVal(col - 1, val);
                }
                _rps.BobotPenilaianList.Add(b);
            }
        }

        /// <summary>
        /// Builds a fresh context menu below the preset button. Each entry loads a named preset
        /// into _rps and rebinds the form; two entries pass a preset key that differs from their
        /// menu label.
        /// </summary>
        private void BtnLoadPreset_Click(object sender, EventArgs e)
        {
            ContextMenuStrip menu = new ContextMenuStrip();
            menu.Items.Add("Sastra & Bahasa Inggris (Creative Writing)", null, (s, a) => { AiEngine.LoadPreset("Sastra & Bahasa Inggris (Creative Writing)", _rps); BindDataToUi(); });
            menu.Items.Add("Teknik Informatika (Pemrograman Web & API)", null, (s, a) => { AiEngine.LoadPreset("Informatika / Pemrograman Web", _rps); BindDataToUi(); });
            menu.Items.Add("Manajemen & Bisnis (Digital Marketing)", null, (s, a) => { AiEngine.LoadPreset("Manajemen Pemasaran Digital", _rps); BindDataToUi(); });
            menu.Show(btnLoadPreset, new Point(0, btnLoadPreset.Height));
        }

        /// <summary>
        /// Runs workAction on a background thread while the progress dialog is shown modally, so
        /// the UI thread keeps pumping messages. The work receives a callback that forwards status
        /// text to dlg.UpdateStatus. Returns true only when the dialog closes with
        /// DialogResult.OK. An error stored in dlg.Error is rethrown on the UI thread after the
        /// buttons are re-enabled.
        /// </summary>
        private bool ExecuteWithProgress(string title, string subtitle, Action<Action<string>> workAction)
        {
            using (ProgressDialog dlg = new ProgressDialog(title, subtitle))
            {
                // The run buttons, cursor and progress bar are locked before the modal dialog
                // opens.
                btnRunAi.Enabled = false;
                btnRunAi.Text = "⏳ Memproses...";
                if (btnCallGemini != null) btnCallGemini.Enabled = false;
                this.Cursor = Cursors.WaitCursor;
                progressBar.Visible = true;
                progressBar.Style = ProgressBarStyle.Marquee;
                statusLabel.Text = "Sedang memproses AI...";
                statusStrip.Update();

                // The worker stores any exception in dlg.Error instead of letting it escape. It
                // always posts EndProgress through BeginInvoke, so the dialog is closed on the UI
                // thread whether or not the work fails.
                ThreadStart threadBody = delegate {
                    try { workAction(delegate(string message) { dlg.UpdateStatus(message); }); }
                    catch (Exception ex) { dlg.Error = ex; }
                    dlg.BeginInvoke(new Action(dlg.EndProgress));
                };
                Thread t = new Thread(threadBody);
                // As a background thread, the worker does not keep the process alive after the
                // window closes.
                t.IsBackground = true;
                // Started once the dialog is shown, so the worker can post back to its handle.
                dlg.Shown += delegate { t.Start(); };

                dlg.ShowDialog(this);

                // The UI is restored before any stored error is rethrown, so the buttons come back
                // even when the work failed.
                btnRunAi.Enabled = true;
                btnRunAi.Text = "⚡ Jalankan AI";
                if (btnCallGemini != null) btnCallGemini.Enabled = true;
                this.Cursor = Cursors.Default;
                progressBar.Visible = false;

                if (dlg.Error != null)
                {
                    throw dlg.Error;
                }

                return dlg.DialogResult == DialogResult.OK;
            }
        }

        /// <summary>
        /// Hands off to the Gemini handler when Gemini is selected and a non-blank key is entered;
        /// otherwise it runs the local generator behind the progress dialog.
        /// </summary>
        private void BtnRunAi_Click(object sender, EventArgs e)
        {
            if (rbGeminiAi.Checked && !string.IsNullOrWhiteSpace(txtGeminiKey.Text))
            {
                // Langsung panggil fungsi Gemini AI jika radio button Gemini aktif dan API key diisi
                BtnCallGemini_Click(sender, e);
                return;
            }

            try
            {
                SaveUiToData();
                string mk = string.IsNullOrWhiteSpace(_rps.NamaMK) ? "Mata Kuliah" : _rps.NamaMK;
                string title = "⚡ Smart AI Generator Sedang Merancang Silabus...";
                string subtitle = string.Format("Mata Kuliah: {0} ({1} SKS • {2} CPMK)", mk, _rps.BobotSKS, _rps.CpmkList.Count);

                // The delegate runs on the worker thread. Only AiEngine.GenerateAll changes _rps;
                // the three 300 ms pauses just pace the status messages.
                bool success = ExecuteWithProgress(title, subtitle, delegate(Action<string> updateStatus) {
                    updateStatus("1/3 Merancang bahan kajian 16 minggu berbasis Taksonomi Bloom...");
                    System.Threading.Thread.Sleep(300);
                    
                    updateStatus("2/3 Menyusun Rencana Tugas Mahasiswa (Case Method & PjBL)...");
                    AiEngine.GenerateAll(_rps);
                    System.Threading.Thread.Sleep(300);
                    
                    updateStatus("3/3 Menyusun Rubrik Penilaian Bloom 5 Tingkat Skor & sinkronisasi...");
                    System.Threading.Thread.Sleep(300);
                });

                // The form is rebound only when the dialog closes with OK, so a run that does not
                // complete leaves the controls untouched.
                if (success)
                {
                    BindDataToUi();
                    statusLabel.Text = "AI Berhasil menghasilkan materi, tugas, dan rubrik Bloom yang sesuai!";
                    
                    string spesifikTugas = "";
                    // Task titles are listed only when at least three tasks exist, and only the
                    // first three are shown.
                    if (_rps.TugasList != null && _rps.TugasList.Count >= 3)
                    {
                        spesifikTugas = string.Format("\n- Tugas 1: {0}\n- Tugas 2: {1}\n- Tugas 3: {2}",
                            _rps.TugasList[0].Judul, _rps.TugasList[1].Judul, _rps.TugasList[2].Judul);
                    }

                    MessageBox.Show(
                        "Rencana Pembelajaran Semester (RPS) OBE berhasil dibuat otomatis menggunakan AI!\n\n" +
                        "Rencana Tugas & Rubrik Penilaian telah disesuaikan 100% secara mendalam dengan mata kuliah (" + _rps.NamaMK + "):" + spesifikTugas + "\n" +
                        "- Rubrik Bloom: 5 Tingkat Skor Kompetensi\n\n" +
                        "Silakan periksa di tab 4 & 5 atau langsung klik 'Buka di Word'!",
                        "AI Sukses",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Information
                    );
                }
            }
            catch (Exception ex)
            {
                // Exceptions from SaveUiToData or rethrown by ExecuteWithProgress are reported
                // here.
                MessageBox.Show("Terjadi kendala saat proses generate: " + ex.Message, "Error AI", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
