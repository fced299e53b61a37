/*
 * Fills the exam-sheet tab from the course plan in _rps and starts question generation.
 * PopulateJenisAsesmenSoalOptions rebuilds the assessment-type list and then calls
 * AutoFillBobotFromRps, which reads the selected type and sets weight, format, exam mode, time,
 * date and headings, using SelectOrAddComboItem for its selections. QuickGenerateSoal, the
 * regenerate button and chat results that ask for regeneration all end in BtnGenerateSoalAi_Click.
 * That method copies the control values and runs SoalAiEngine.GenerateNaskahSoal on a
 * BackgroundWorker behind a modal progress dialog, then stores and renders the result. The type
 * must be chosen and filled before format or other settings are set, since the fill overwrites
 * them.
 */
using System;
using System.Windows.Forms;
using System.IO.Compression;
using System.Xml.Serialization;
using System.Linq;

namespace RpsObeGenerator
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Rebuilds the type list with three fixed exam entries, then adds one entry per plan task,
        /// or three default task entries when the plan has none. It then restores the earlier
        /// choice and refills the dependent fields.
        /// </summary>
        public void PopulateJenisAsesmenSoalOptions()
        {
            if (cmbJenisAsesmenSoal == null) return;
            // Captured before Clear, which drops the selected item. It is empty when nothing was
            // selected, and then index 0 (UTS) is chosen below.
            string currentSelected = (cmbJenisAsesmenSoal.SelectedItem != null) ? cmbJenisAsesmenSoal.SelectedItem.ToString() : "";

            cmbJenisAsesmenSoal.BeginUpdate();
            cmbJenisAsesmenSoal.Items.Clear();
            cmbJenisAsesmenSoal.Items.Add("Ujian Tengah Semester (UTS)");
            cmbJenisAsesmenSoal.Items.Add("Ujian Akhir Semester (UAS)");
            cmbJenisAsesmenSoal.Items.Add("Kuis Berkala (Kuis 1 & 2)");

            if (_rps != null && _rps.TugasList != null && _rps.TugasList.Count > 0)
            {
                foreach (TugasItem t in _rps.TugasList)
                {
                    // Example: a task with Nomor 2 and an empty title becomes "Tugas 2: Tugas 2".
                    string judulSuffix = !string.IsNullOrEmpty(t.Judul) ? t.Judul : "Tugas " + t.Nomor;
                    cmbJenisAsesmenSoal.Items.Add(string.Format("Tugas {0}: {1}", t.Nomor, judulSuffix));
                }
            }
            else
            {
                cmbJenisAsesmenSoal.Items.Add("Tugas 1 (Studi Kasus / Case Method)");
                cmbJenisAsesmenSoal.Items.Add("Tugas 2 (Proyek Terapan / PjBL)");
                cmbJenisAsesmenSoal.Items.Add("Tugas 3 (Portofolio / Revision Dossier)");
            }

            int targetIdx = -1;
            if (!string.IsNullOrEmpty(currentSelected))
            {
                for (int i = 0; i < cmbJenisAsesmenSoal.Items.Count; i++)
                {
                    string item = cmbJenisAsesmenSoal.Items[i].ToString();
                    // Matches exactly, ignoring case, or by task-number prefix. This lets "Tugas
                    // 1: X" from the plan map to the default "Tugas 1 (Studi Kasus / Case Method)"
                    // and back when the plan's task list appears or empties. The first match wins.
                    // The UTS and UAS branches only fire for earlier text that starts with those
                    // letters; the full exam labels are found by the exact comparison.
                    if (item.Equals(currentSelected, StringComparison.OrdinalIgnoreCase) ||
                        (currentSelected.StartsWith("Tugas 1") && item.StartsWith("Tugas 1")) ||
                        (currentSelected.StartsWith("Tugas 2") && item.StartsWith("Tugas 2")) ||
                        (currentSelected.StartsWith("Tugas 3") && item.StartsWith("Tugas 3")) ||
                        (currentSelected.StartsWith("UTS") && item.Contains("UTS")) ||
                        (currentSelected.StartsWith("UAS") && item.Contains("UAS")))
                    {
                        targetIdx = i;
                        break;
                    }
                }
            }
            // With no earlier choice, or no match for it, the first entry (UTS) is selected.
            cmbJenisAsesmenSoal.SelectedIndex = (targetIdx >= 0) ? targetIdx : 0;
            cmbJenisAsesmenSoal.EndUpdate();

            // Called directly, so the dependent fields are filled even when the selected index
            // ends up unchanged.
            AutoFillBobotFromRps();
        }

        /// <summary>
        /// Derives a short code and a task number from the selected type text. It then overwrites
        /// the weight box, the format and mode combos, the time, the date and three headings. It
        /// returns without changes when no plan is loaded.
        /// </summary>
        private void AutoFillBobotFromRps()
        {
            if (_rps == null) return;

            // Uses the combo's typed text when no item is selected, and "UTS" when the combo is
            // absent.
            string currentJenis = (cmbJenisAsesmenSoal != null && cmbJenisAsesmenSoal.SelectedItem != null)
                                    ? cmbJenisAsesmenSoal.SelectedItem.ToString()
                                    : (cmbJenisAsesmenSoal != null ? cmbJenisAsesmenSoal.Text : "UTS");

            // These three flags are tested in the order UAS, Kuis, Tugas below. If none is set,
            // the type is UTS, the default shortCode. An assignment is never UAS or Kuis, even
            // when its title holds those letters, as "luas", "penguasaan" or "kuisioner" do.
            bool isTugas = currentJenis.IndexOf("Tugas", StringComparison.OrdinalIgnoreCase) >= 0;
            bool isUas = !isTugas && currentJenis.IndexOf("UAS", StringComparison.OrdinalIgnoreCase) >= 0;
            bool isKuis = !isTugas && currentJenis.IndexOf("Kuis", StringComparison.OrdinalIgnoreCase) >= 0;

            string shortCode = "UTS";
            int tugasNum = 1;
            if (isUas) shortCode = "UAS";
            else if (isKuis) shortCode = "Kuis";
            else if (isTugas)
            {
                // The task number is found by substring, and text containing none of "Tugas 2" to
                // "Tugas 5" is treated as task 1. Example: "Tugas 3: Laporan" gives shortCode
                // "Tugas 3" and tugasNum 3.
                if (currentJenis.IndexOf("Tugas 2", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    shortCode = "Tugas 2";
                    tugasNum = 2;
                }
                else if (currentJenis.IndexOf("Tugas 3", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    shortCode = "Tugas 3";
                    tugasNum = 3;
                }
                else if (currentJenis.IndexOf("Tugas 4", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    shortCode = "Tugas 4";
                    tugasNum = 4;
                }
                else if (currentJenis.IndexOf("Tugas 5", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    shortCode = "Tugas 5";
                    tugasNum = 5;
                }
                else
                {
                    shortCode = "Tugas 1";
                    tugasNum = 1;
                }
            }

            // Defaults used when the plan gives no positive weight: task 15, quiz 10, UAS 30, UTS
            // 20.
            int bobotTotal = isTugas ? 15 : (isKuis ? 10 : (isUas ? 30 : 20));
            if (_rps.BobotPenilaianList != null && _rps.BobotPenilaianList.Count > 0)
            {
                // The first weight row whose BentukPenilaian contains the short code, compared
                // case-sensitively, wins. For example, a row "UTS" with BobotTotal 25 shows "25%",
                // while a matching row with BobotTotal 0 keeps the default 20.
                BobotItem found = _rps.BobotPenilaianList.Find(b => b.BentukPenilaian.Contains(shortCode));
                if (found != null && found.BobotTotal > 0)
                {
                    bobotTotal = found.BobotTotal;
                }
            }

            if (txtBobotAsesmenSoal != null)
            {
                txtBobotAsesmenSoal.Text = bobotTotal + "%";
            }

            // For UTS and UAS, format and mode follow that exam's model key in the plan (ModelUts
            // or ModelUas). These are the keys GetModelKeyFromText produces. Any other value,
            // including null, picks the written essay and closed-book setup.
            if (!isTugas && !isKuis)
            {
                if (isUas)
                {
                    if (_rps.ModelUas == "PROYEK")
                    {
                        if (cmbBentukSoal != null) SelectOrAddComboItem(cmbBentukSoal, "Proyek Terapan (PjBL)");
                        if (cmbSifatUjianSoal != null) SelectOrAddComboItem(cmbSifatUjianSoal, "Gelar Karya / Sidang Terbuka");
                    }
                    else if (_rps.ModelUas == "TAKE_HOME")
                    {
                        if (cmbBentukSoal != null) SelectOrAddComboItem(cmbBentukSoal, "Take-Home Examination");
                        if (cmbSifatUjianSoal != null) SelectOrAddComboItem(cmbSifatUjianSoal, "Take-Home Exam");
                    }
                    else if (_rps.ModelUas == "PORTOFOLIO")
                    {
                        if (cmbBentukSoal != null) SelectOrAddComboItem(cmbBentukSoal, "Portofolio & Unjuk Kerja");
                        if (cmbSifatUjianSoal != null) SelectOrAddComboItem(cmbSifatUjianSoal, "Sidang Portofolio / Viva Voce");
                    }
                    else
                    {
                        if (cmbBentukSoal != null) SelectOrAddComboItem(cmbBentukSoal, "Esai / Uraian Analitis (OBE)");
                        if (cmbSifatUjianSoal != null) SelectOrAddComboItem(cmbSifatUjianSoal, "UPM Closed Book");
                    }
                }
                else
                {
                    if (_rps.ModelUts == "PROYEK")
                    {
                        if (cmbBentukSoal != null) SelectOrAddComboItem(cmbBentukSoal, "Proyek Terapan (PjBL)");
                        if (cmbSifatUjianSoal != null) SelectOrAddComboItem(cmbSifatUjianSoal, "Presentasi Milestone / Pitching");
                    }
                    else if (_rps.ModelUts == "TAKE_HOME")
                    {
                        if (cmbBentukSoal != null) SelectOrAddComboItem(cmbBentukSoal, "Take-Home Examination");
                        if (cmbSifatUjianSoal != null) SelectOrAddComboItem(cmbSifatUjianSoal, "Take-Home Exam");
                    }
                    else if (_rps.ModelUts == "PORTOFOLIO")
                    {
                        if (cmbBentukSoal != null) SelectOrAddComboItem(cmbBentukSoal, "Portofolio & Unjuk Kerja");
                        if (cmbSifatUjianSoal != null) SelectOrAddComboItem(cmbSifatUjianSoal, "Open Book");
                    }
                    else
                    {
                        if (cmbBentukSoal != null) SelectOrAddComboItem(cmbBentukSoal, "Esai / Uraian Analitis (OBE)");
                        if (cmbSifatUjianSoal != null) SelectOrAddComboItem(cmbSifatUjianSoal, "UPM Closed Book");
                    }
                }
            }
            else if (isTugas)
            {
                if (cmbSifatUjianSoal != null) SelectOrAddComboItem(cmbSifatUjianSoal, "Tugas Terstruktur / Take-Home");
                if (cmbBentukSoal != null)
                {
                    // Task 1 is a case study, task 2 a project, and task 3 and above a portfolio.
                    if (tugasNum == 1) SelectOrAddComboItem(cmbBentukSoal, "Studi Kasus / Case Method");
                    else if (tugasNum == 2) SelectOrAddComboItem(cmbBentukSoal, "Proyek Terapan (PjBL)");
                    else SelectOrAddComboItem(cmbBentukSoal, "Portofolio & Unjuk Kerja");
                }
            }
            else if (isKuis)
            {
                if (cmbSifatUjianSoal != null) SelectOrAddComboItem(cmbSifatUjianSoal, "Closed Book (30 Menit)");
                if (cmbBentukSoal != null) SelectOrAddComboItem(cmbBentukSoal, "Pilihan Ganda (Multiple Choice)");
            }

            if (txtJamWaktuSoal != null)
            {
                if (isTugas) txtJamWaktuSoal.Text = "1 - 2 Minggu Pengumpulan";
                else if (isKuis) txtJamWaktuSoal.Text = "08.00 - 08.45 (45 Menit)";
                else if (isUas) txtJamWaktuSoal.Text = "08.00 - 10.00 (120 Menit)";
                else txtJamWaktuSoal.Text = "08.00 - 09.30 (90 Menit)";
            }

            if (txtHariTanggalSoal != null)
            {
                // A task's date comes from the plan task with the same Nomor. If that task or its
                // schedule is missing, a fixed 14-day deadline text is used.
                if (isTugas && _rps.TugasList != null && _rps.TugasList.Count > 0)
                {
                    TugasItem matched = _rps.TugasList.Find(t => t.Nomor == tugasNum);
                    if (matched != null && !string.IsNullOrEmpty(matched.JadwalPelaksanaan))
                    {
                        txtHariTanggalSoal.Text = matched.JadwalPelaksanaan;
                    }
                    else
                    {
                        txtHariTanggalSoal.Text = "Batas Akhir: 14 Hari Kalender";
                    }
                }
                else if (isUas)
                {
                    txtHariTanggalSoal.Text = "Minggu ke-16 / Jadwal UAS";
                }
                else if (isKuis)
                {
                    txtHariTanggalSoal.Text = "Sesi Perkuliahan Reguler";
                }
                else
                {
                    // UTS gets the date of the coming Saturday (today on a Saturday), formatted
                    // with the current culture's month name, not a date from the plan.
                    txtHariTanggalSoal.Text = "Sabtu / " + DateTime.Today.AddDays(DayOfWeek.Saturday - DateTime.Today.DayOfWeek).ToString("dd MMMM yyyy");
                }
            }

            // UTS and UAS share the exam wording in all three headings.
            if (lblGridTitleSoal != null)
            {
                if (isTugas) lblGridTitleSoal.Text = "Tabel Keterkaitan Penugasan dengan CPMK & Bobot Penilaian:";
                else if (isKuis) lblGridTitleSoal.Text = "Tabel Keterkaitan Kuis dengan CPMK & Bobot Penilaian:";
                else lblGridTitleSoal.Text = "Tabel Keterkaitan Soal Ujian dengan CPMK & Bobot Penilaian:";
            }

            if (lblCaseTitleSoal != null)
            {
                if (isTugas) lblCaseTitleSoal.Text = "Brief Penugasan, Studi Kasus / Panduan Proyek (Case Method / PjBL):";
                else if (isKuis) lblCaseTitleSoal.Text = "Ringkasan Kasus / Konsep Kuis Berkala:";
                else lblCaseTitleSoal.Text = "Studi Kasus Kontekstual & Narasi Masalah (Case Method / PjBL):";
            }

            if (lblSoalTitlePreview != null)
            {
                if (isTugas) lblSoalTitlePreview.Text = "Naskah & Butir-Butir Penugasan Mahasiswa (Instruksi Kerja OBE):";
                else if (isKuis) lblSoalTitlePreview.Text = "Butir-Butir Soal Kuis Berkala (Evaluasi Capaian Terarah):";
                else lblSoalTitlePreview.Text = "Naskah & Butir-Butir Soal Ujian (Taksonomi Bloom Bertingkat):";
            }
        }

        /// <summary>
        /// Maps free text to a model key by keyword, tested in the order Proyek, Take-Home,
        /// Portofolio. Text holding two keywords gets the first one, and empty or unmatched text
        /// gives UJIAN_TULIS. These are the keys AutoFillBobotFromRps compares ModelUas and
        /// ModelUts against.
        /// </summary>
        private static string GetModelKeyFromText(string text)
        {
            if (string.IsNullOrEmpty(text)) return "UJIAN_TULIS";
            if (text.IndexOf("Proyek", StringComparison.OrdinalIgnoreCase) >= 0) return "PROYEK";
            if (text.IndexOf("Take-Home", StringComparison.OrdinalIgnoreCase) >= 0) return "TAKE_HOME";
            if (text.IndexOf("Portofolio", StringComparison.OrdinalIgnoreCase) >= 0) return "PORTOFOLIO";
            return "UJIAN_TULIS";
        }

        /// <summary>
        /// The inverse of GetModelKeyFromText: it selects the first item holding the key's keyword,
        /// with UJIAN_TULIS looking for "Tertulis". An empty or unknown code, or no matching item,
        /// selects defaultIdx. That index must be valid for the combo, or -1 to clear the
        /// selection, because a ComboBox rejects any other index.
        /// </summary>
        private static void SelectModelComboByCode(ComboBox cmb, string code, int defaultIdx = 0)
        {
            if (cmb == null) return;
            if (string.IsNullOrEmpty(code))
            {
                cmb.SelectedIndex = defaultIdx;
                return;
            }
            for (int i = 0; i < cmb.Items.Count; i++)
            {
                string txt = cmb.Items[i].ToString();
                if (code == "PROYEK" && txt.IndexOf("Proyek", StringComparison.OrdinalIgnoreCase) >= 0) { cmb.SelectedIndex = i; return; }
                if (code == "TAKE_HOME" && txt.IndexOf("Take-Home", StringComparison.OrdinalIgnoreCase) >= 0) { cmb.SelectedIndex = i; return; }
                if (code == "PORTOFOLIO" && txt.IndexOf("Portofolio", StringComparison.OrdinalIgnoreCase) >= 0) { cmb.SelectedIndex = i; return; }
                if (code == "UJIAN_TULIS" && txt.IndexOf("Tertulis", StringComparison.OrdinalIgnoreCase) >= 0) { cmb.SelectedIndex = i; return; }
            }
            cmb.SelectedIndex = defaultIdx;
        }

        /// <summary>
        /// Selects the first item containing val, ignoring case; otherwise it appends val and
        /// selects it. The test is containment, not equality, so "Take-Home Exam" also selects an
        /// earlier "Take-Home Examination". An appended value is found on later calls, so repeating
        /// a call adds no duplicate.
        /// </summary>
        private static void SelectOrAddComboItem(ComboBox cb, string val)
        {
            if (cb == null) return;
            for (int i = 0; i < cb.Items.Count; i++)
            {
                if (cb.Items[i].ToString().IndexOf(val, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    cb.SelectedIndex = i;
                    return;
                }
            }
            cb.Items.Add(val);
            cb.SelectedItem = val;
        }

        /// <summary>
        /// Switches to the exam tab and generates at once for the first type item containing
        /// jenisPrefix. With no match, the type stays as the rebuilt list restored it.
        /// </summary>
        public void QuickGenerateSoal(string jenisPrefix, string bentukSoal = "Esai / Uraian Analitis (OBE)")
        {
            SaveUiToData();
            tabControlMain.SelectedTab = tabSoal;
            PopulateJenisAsesmenSoalOptions();

            int targetIdx = -1;
            for (int i = 0; i < cmbJenisAsesmenSoal.Items.Count; i++)
            {
                string item = cmbJenisAsesmenSoal.Items[i].ToString();
                if (item.IndexOf(jenisPrefix, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    targetIdx = i;
                    break;
                }
            }

            if (targetIdx >= 0)
            {
                cmbJenisAsesmenSoal.SelectedIndex = targetIdx;
            }
            
            // The fill runs again, before the requested format is selected, because selecting an
            // unchanged type above does not itself refill the dependent fields, and the fill sets
            // the format from the plan, which would otherwise overwrite the requested one.
            AutoFillBobotFromRps();

            // Picks the first format item containing bentukSoal. If none does, the format set by
            // the fill stays, since nothing is added here.
            if (cmbBentukSoal != null && !string.IsNullOrEmpty(bentukSoal))
            {
                for (int i = 0; i < cmbBentukSoal.Items.Count; i++)
                {
                    if (cmbBentukSoal.Items[i].ToString().IndexOf(bentukSoal, StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        cmbBentukSoal.SelectedIndex = i;
                        break;
                    }
                }
            }

            BtnGenerateSoalAi_Click(this, EventArgs.Empty);
        }

        /// <summary>
        /// Copies every setting out of the controls on the UI thread, because the worker thread
        /// must not touch WinForms controls. It then runs the engine in DoWork. The modal progress
        /// dialog blocks this method until it closes.
        /// </summary>
        private void BtnGenerateSoalAi_Click(object sender, EventArgs e)
        {
            SaveUiToData();
            statusLabel.Text = "Menyusun naskah soal berbasis CPMK & Taksonomi Bloom...";

            var progressDlg = new ProgressDialog("Menyusun Naskah Soal & Evaluasi OBE", "Menganalisis capaian CPMK dan menyusun instrumen evaluasi...");
            var bgWorker = new System.ComponentModel.BackgroundWorker();

            string currentJenis = cmbJenisAsesmenSoal.Text;
            string currentBentuk = cmbBentukSoal != null ? cmbBentukSoal.Text : "Esai / Uraian Analitis (OBE)";
            string currentTgl = txtHariTanggalSoal.Text;
            string currentWkt = txtJamWaktuSoal.Text;
            string currentSft = cmbSifatUjianSoal.Text;
            string currentLevel = cmbLevelSoal != null ? cmbLevelSoal.Text : "Sedang (Standar C3-C4)";
            string currentBahasa = cmbBahasaSoal != null ? cmbBahasaSoal.Text : "Bahasa Indonesia";
            int currentJmlSoal = numJumlahSoal != null ? (int)numJumlahSoal.Value : 5;
            // Null, not empty, when the narrative box is absent; otherwise the trimmed text, which
            // may be empty.
            string currentCustomStimulus = txtStudiKasusNarasi != null ? txtStudiKasusNarasi.Text.Trim() : null;

            bool useCloud = rbGeminiAi.Checked;
            string apiKey = txtGeminiKey.Text.Trim();
            // Keeps only the text before the first space, so "name (note)" gives "name"; an empty
            // combo gives "".
            string model = cmbModel.Text.Split(' ')[0];

            bgWorker.DoWork += (s, ev) =>
            {
                ev.Result = SoalAiEngine.GenerateNaskahSoal(
                    _rps, currentJenis, currentTgl, currentWkt, currentSft, currentBentuk,
                    currentLevel, currentBahasa, currentJmlSoal, useCloud, apiKey, model, currentCustomStimulus);
            };

            // Raised on the UI thread once DoWork ends, so it can update controls. On failure it
            // shows the innermost exception's message, titled with that exception's type name.
            bgWorker.RunWorkerCompleted += (s, ev) =>
            {
                progressDlg.EndProgress();
                if (ev.Error != null)
                {
                    statusLabel.Text = "Gagal menyusun soal.";
                    string err = ev.Error.GetBaseException().Message;
                    MessageBox.Show(this, err, ev.Error.GetBaseException().GetType().Name);
                }
                else
                {
                    // The result is stored in _currentNaskah before rendering, so the form holds
                    // the latest generated sheet.
                    _currentNaskah = (NaskahSoalData)ev.Result;
                    statusLabel.Text = "Berhasil menyusun Lembar Soal OBE: " + _currentNaskah.JenisAsesmen;
                    RenderNaskahSoalToUi(_currentNaskah);
                    MessageBox.Show(this, "Naskah Soal & Evaluasi OBE Berhasil Disusun!\n\n" +
                        "Jenis Asesmen: " + _currentNaskah.JenisAsesmen + "\n" +
                        "Bentuk Evaluasi: " + _currentNaskah.BentukSoal + "\n\n" +
                        "Cetak Soal kini akan tampil dengan Header KOP yang elegan dan Tabel Statistik Keterkaitan.", "Sukses");
                }
            };

            // Started before ShowDialog because ShowDialog does not return until the dialog
            // closes. Disposal of the dialog and worker follows after that.
            bgWorker.RunWorkerAsync();
            progressDlg.ShowDialog(this);
            progressDlg.Dispose();
            bgWorker.Dispose();
        }

        private void BtnRegenerateSoal_Click(object sender, EventArgs e)
        {
            // Advances the engine's seed first, so the same settings are sent again with a new
            // seed.
            SoalAiEngine.AdvanceRegenerationSeed();
            statusLabel.Text = "Melakukan regenerasi naskah soal dengan variasi butir baru...";
            BtnGenerateSoalAi_Click(sender, e);
        }

        /// <summary>
        /// The dialog gets getters rather than values, so each read sees the controls' current
        /// state. That includes changes its own commands applied through OnApplyCommand while it is
        /// open. The using block disposes the dialog after it closes.
        /// </summary>
        private void BtnOpenChatSoal_Click(object sender, EventArgs e)
        {
            Func<string> getBahasa = () => cmbBahasaSoal != null ? cmbBahasaSoal.Text : "Bahasa Indonesia";
            Func<string> getBentuk = () => cmbBentukSoal != null ? cmbBentukSoal.Text : "Esai / Uraian Analitis (OBE)";
            Func<string> getLevel = () => cmbLevelSoal != null ? cmbLevelSoal.Text : "Sedang (Standar C3-C4)";
            Func<int> getJmlSoal = () => numJumlahSoal != null ? (int)numJumlahSoal.Value : 5;
            Func<string> getJenisAsesmen = () => cmbJenisAsesmenSoal != null ? cmbJenisAsesmenSoal.Text : "Ujian Tengah Semester (UTS)";

            using (var chatDlg = new SoalChatDialog(getBahasa, getBentuk, getLevel, getJmlSoal, getJenisAsesmen))
            {
                chatDlg.OnApplyCommand = (cmdResult) =>
                {
                    DoApplyChatCommandResult(cmdResult);
                };
                chatDlg.ShowDialog(this);
            }
        }

        /// <summary>
        /// Handles one line typed in the quick-chat box without opening the dialog. Empty or
        /// whitespace-only input is ignored, and the box is cleared after processing.
        /// </summary>
        private void ExecuteQuickChat(string query)
        {
            if (string.IsNullOrEmpty(query) || string.IsNullOrEmpty(query.Trim())) return;
            string bahasa = cmbBahasaSoal != null ? cmbBahasaSoal.Text : "Bahasa Indonesia";
            string bentuk = cmbBentukSoal != null ? cmbBentukSoal.Text : "Esai / Uraian Analitis (OBE)";
            string level = cmbLevelSoal != null ? cmbLevelSoal.Text : "Sedang (Standar C3-C4)";
            int jmlSoal = numJumlahSoal != null ? (int)numJumlahSoal.Value : 5;
            string jenis = cmbJenisAsesmenSoal != null ? cmbJenisAsesmenSoal.Text : "Ujian Tengah Semester (UTS)";

            var result = SoalChatAssistant.ProcessUserMessage(query, bahasa, bentuk, level, jmlSoal, jenis);

            if (txtQuickChat != null) txtQuickChat.Clear();

            // Only a successful result that asks for regeneration is applied. Any other result is
            // shown as a message with its "**" markers removed.
            if (result.Success && result.ShouldRegenerate)
            {
                DoApplyChatCommandResult(result);
            }
            else
            {
                string msg = result.ReplyText.Replace("**", "");
                MessageBox.Show(msg, "Asisten Chat AI", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Applies chat-requested settings in this order: type, language, format, level, count;
        /// then it regenerates if asked. Null or empty fields are skipped. A combo with no matching
        /// item keeps its current selection.
        /// </summary>
        public void DoApplyChatCommandResult(SoalChatCommandResult result)
        {
            if (result == null) return;
            // The type is applied first: selecting it refills format, count and weight from the
            // plan, which would otherwise overwrite the settings applied below.
            if (!string.IsNullOrEmpty(result.NewJenisAsesmen) && cmbJenisAsesmenSoal != null)
            {
                for (int i = 0; i < cmbJenisAsesmenSoal.Items.Count; i++)
                {
                    // The type matches only items that contain the requested text, not the
                    // reverse, so "UAS" selects "Ujian Akhir Semester (UAS)".
                    if (cmbJenisAsesmenSoal.Items[i].ToString().IndexOf(result.NewJenisAsesmen, StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        cmbJenisAsesmenSoal.SelectedIndex = i;
                        break;
                    }
                }
            }

            if (!string.IsNullOrEmpty(result.NewBahasa) && cmbBahasaSoal != null)
            {
                for (int i = 0; i < cmbBahasaSoal.Items.Count; i++)
                {
                    // Language, format and level match in both directions, and the first hit wins.
                    // For example, "Indonesia" selects "Bahasa Indonesia", and so does "Bahasa
                    // Indonesia formal", because it contains that item.
                    if (cmbBahasaSoal.Items[i].ToString().IndexOf(result.NewBahasa, StringComparison.OrdinalIgnoreCase) >= 0 ||
                        result.NewBahasa.IndexOf(cmbBahasaSoal.Items[i].ToString(), StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        cmbBahasaSoal.SelectedIndex = i;
                        break;
                    }
                }
            }

            if (!string.IsNullOrEmpty(result.NewBentukSoal) && cmbBentukSoal != null)
            {
                for (int i = 0; i < cmbBentukSoal.Items.Count; i++)
                {
                    if (cmbBentukSoal.Items[i].ToString().IndexOf(result.NewBentukSoal, StringComparison.OrdinalIgnoreCase) >= 0 ||
                        result.NewBentukSoal.IndexOf(cmbBentukSoal.Items[i].ToString(), StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        cmbBentukSoal.SelectedIndex = i;
                        break;
                    }
                }
            }

            if (!string.IsNullOrEmpty(result.NewLevel) && cmbLevelSoal != null)
            {
                for (int i = 0; i < cmbLevelSoal.Items.Count; i++)
                {
                    if (cmbLevelSoal.Items[i].ToString().IndexOf(result.NewLevel, StringComparison.OrdinalIgnoreCase) >= 0 ||
                        result.NewLevel.IndexOf(cmbLevelSoal.Items[i].ToString(), StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        cmbLevelSoal.SelectedIndex = i;
                        break;
                    }
                }
            }

            if (result.NewJumlahSoal.HasValue && numJumlahSoal != null)
            {
                // Clamped to 1 through 100, so 0 gives 1 and 250 gives 100.
                numJumlahSoal.Value = Math.Max(1, Math.Min(100, result.NewJumlahSoal.Value));
            }

            if (result.ShouldRegenerate)
            {
                // Advances the seed, as the regenerate button does, so a chat-triggered run is
                // sent with a new seed.
                SoalAiEngine.AdvanceRegenerationSeed();
                BtnGenerateSoalAi_Click(this, EventArgs.Empty);
            }
        }
    }
}
