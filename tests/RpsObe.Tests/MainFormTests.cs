/*
 * Drives a shown MainForm through its own event handlers and private methods, reaching its
 * controls and plan object by name through FormDriver. Each test checks both what the controls
 * show and what the plan in _rps holds. xUnit builds a new instance per test, so each test gets a
 * fresh form from the constructor, and Dispose releases it. Dialogs the handlers raise are
 * answered through Answering, whose returned list the tests read as the message texts shown.
 * SaveUiToData carries controls into the plan and BindDataToUi carries the plan into the controls,
 * and several tests check one direction against the other.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using RpsObeGenerator;
using Xunit;
using static RpsObe.Tests.FormDriver;

namespace RpsObe.Tests
{
    /// <summary>
    /// The main window's jobs, run through its own handlers on a MainForm created behind the
    /// licence check, as Program.Main creates it once a licence is valid.
    /// </summary>
    public class MainFormTests : IDisposable
    {
        /// <summary>
        /// A fresh form per test, so changes one test makes to the plan never reach another.
        /// </summary>
        readonly MainForm _form = new MainForm();

        /// <summary>
        /// Showing the form creates its window handles, so grids, lists and tab selection respond
        /// as they do on screen.
        /// </summary>
        public MainFormTests() { _form.Show(); }

        public void Dispose() { _form.Dispose(); }

        /// <summary>
        /// Read afresh on each use, so a test always sees the object currently held in _rps, even
        /// after a handler has replaced it.
        /// </summary>
        RpsData Rps { get { return Get<RpsData>(_form, "_rps"); } }

        void ShowTab(string tab)
        {
            // Selecting the tab and then pumping messages lets the form's tab-change handling run
            // before the test touches that tab's controls.
            Get<TabControl>(_form, "tabControlMain").SelectedTab = Get<TabPage>(_form, tab);
            Application.DoEvents();
        }

        void Press(string button)
        {
            // PerformClick runs the button's Click handler, and DoEvents then drains any messages
            // that handler posted.
            Get<Button>(_form, button).PerformClick();
            Application.DoEvents();
        }

        [Fact]
        public void MainWindowOpensWithEveryTabFilledFromThePreset()
        {
            TabControl tabs = Get<TabControl>(_form, "tabControlMain");
            // Eight tabs, and each must hold at least one control once the preset is bound.
            Assert.Equal(8, tabs.TabPages.Count);
            Assert.All(tabs.TabPages.Cast<TabPage>(), t => Assert.NotEmpty(t.Controls.Cast<Control>()));

            RpsData rps = Rps;
            Assert.Equal(rps.NamaMK, Get<TextBox>(_form, "txtNamaMk").Text);
            Assert.Equal(rps.CpmkList.Count, Get<DataGridView>(_form, "gridCpmk").Rows.Count);
            // Topics are listed with a week prefix, so the first topic appears as "Minggu 1: "
            // plus its text.
            Assert.Equal("Minggu 1: " + rps.BahanKajianList[0], Get<ListBox>(_form, "listBahanKajian").Items[0]);
            Assert.Contains(rps.PustakaUtama[0], Get<TextBox>(_form, "txtPustakaUtama").Text);
            Assert.Equal(rps.MediaSoftware, Get<TextBox>(_form, "txtMediaSoftware").Text);
            DataGridView weeks = Get<DataGridView>(_form, "gridMingguan");
            Assert.Equal(16, weeks.Rows.Count);
            // Column 9 of the weekly grid holds each week's Daring text, and row 15 is the
            // sixteenth and last week.
            Assert.Equal(rps.MingguList[15].Daring, weeks.Rows[15].Cells[9].Value);
            Assert.Equal(rps.TugasList.Count, Get<ComboBox>(_form, "cmbTugasSelector").Items.Count);
            Assert.Equal(rps.TugasList[0].Judul, Get<TextBox>(_form, "txtTugasJudul").Text);
            Assert.Equal(rps.TugasList[0].DaftarRujukan, Get<TextBox>(_form, "txtTugasRujukan").Text);
            // The quick CPMK picker lists every CPMK plus three more entries, so a plan with 5
            // CPMK gives 8 items.
            Assert.Equal(rps.CpmkList.Count + 3, Get<ComboBox>(_form, "cmbTugasCpmkQuick").Items.Count);
            Assert.NotEqual(0, Get<DataGridView>(_form, "gridRubrik").Rows.Count);
            Assert.NotEqual(0, Get<DataGridView>(_form, "gridBobot").Rows.Count);

            // What the form shows is what it saves back.
            Call(_form, "SaveUiToData");
            // Saving back keeps all 16 weeks and the same number of topics as the preset had.
            Assert.Equal(16, Rps.MingguList.Count);
            Assert.Equal(rps.BahanKajianList.Count, Rps.BahanKajianList.Count);
        }

        [Fact]
        public void NewCourseEmptiesTheFormAndContohTemplateFillsItAgain()
        {
            // The university is noted first because the reset clears the course name but leaves
            // this field as it was.
            string univ = Rps.PerguruanTinggi;
            // The reset asks for confirmation, and answering Yes lets it go ahead; only that one
            // message is shown.
            var shown = Answering(DialogResult.Yes, () => Click(_form, "BtnResetForm_Click"));
            Assert.Single(shown);
            Assert.Equal("", Get<TextBox>(_form, "txtNamaMk").Text);
            Assert.Equal(univ, Get<TextBox>(_form, "txtUniv").Text);
            Assert.Empty(Get<DataGridView>(_form, "gridMingguan").Rows);
            Assert.Empty(Get<ListBox>(_form, "listBahanKajian").Items);

            // The Contoh Template menu's item: the preset into the plan, then bound.
            AiEngine.LoadPreset("Informatika / Pemrograman Web", Rps);
            // LoadPreset only fills the plan, so BindDataToUi is needed before the controls show
            // it.
            Call(_form, "BindDataToUi");
            Assert.Equal(Rps.NamaMK, Get<TextBox>(_form, "txtNamaMk").Text);
            Assert.Equal(16, Get<DataGridView>(_form, "gridMingguan").Rows.Count);
        }

        [Fact]
        public void OfflineGeneratorClosesItsProgressDialogAndShowsThePlan()
        {
            // The offline generator is chosen and four tasks are requested; the run's only message
            // is its success notice, answered with OK.
            Get<RadioButton>(_form, "rbOfflineAi").Checked = true;
            Get<NumericUpDown>(_form, "numJumlahTugas").Value = 4;
            var shown = Answering(DialogResult.OK, () => Click(_form, "BtnRunAi_Click"));
            Assert.Single(shown);
            Assert.StartsWith("AI Sukses", shown[0]);
            // The progress dialog must be closed by the time the handler returns, so no
            // ProgressDialog remains among the open forms.
            Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), f => f is ProgressDialog);
            Assert.Equal(4, Rps.TugasList.Count);
            Assert.Equal(4, Get<ComboBox>(_form, "cmbTugasSelector").Items.Count);
            // Column 6 of the eighth week's row equals the plan's MateriPustaka, which shows the
            // grid was rebound after generation.
            Assert.Equal(Rps.MingguList[7].MateriPustaka, Get<DataGridView>(_form, "gridMingguan").Rows[7].Cells[6].Value);
        }

        // Each task week's weight text is the task's weight in the plan's weight table, for every
        // task count the schedule lays out, with quizzes and without.
        [Fact]
        public void GeneratedWeeksGiveEachTaskItsWeightFromTheTable()
        {
            // Task counts 1 to 5, each with and without quizzes, give ten generated plans.
            foreach (bool kuis in new[] { true, false })
            {
                for (int n = 1; n <= 5; n++)
                {
                    var rps = new RpsData { NamaMK = "Basis Data", TargetJumlahTugas = n, SertakanKuis = kuis };
                    AiEngine.GenerateAll(rps);
                    for (int t = 1; t <= n; t++)
                    {
                        // The trailing space in "Tugas t " keeps "Tugas 1 " from also matching
                        // "Tugas 10", and Single requires exactly one such row in the weight
                        // table.
                        int bobot = rps.BobotPenilaianList.Single(b => b.BentukPenilaian.StartsWith("Tugas " + t + " ")).BobotTotal;
                        // The one week whose assessment text names the task must carry that total,
                        // so a task weighted 15 shows "(Bobot: 15%)".
                        Assert.Contains("(Bobot: " + bobot + "%)", rps.MingguList.Single(m => m.AsesmenBobot.Contains("Tugas " + t + " ")).AsesmenBobot);
                    }
                }
            }
        }

        // An assignment whose title holds the letters of UAS keeps the assignment's own weight,
        // in the form and in the paper generated for it.
        [Fact]
        public void AssignmentTitleHoldingUasLettersStaysAnAssignment()
        {
            // The title holds the letters "uas" inside both "Penguasaan" and "Luas", so a plain
            // case-insensitive text match for UAS would catch it.
            Rps.TugasList[0].Judul = "Penguasaan Konsep Luas Bidang";
            // The type options are rebuilt after the rename, so the list reflects the new title.
            _form.PopulateJenisAsesmenSoalOptions();
            var jenis = Get<ComboBox>(_form, "cmbJenisAsesmenSoal");
            // Index 3 is the entry the assertions below expect to be the first task.
            jenis.SelectedIndex = 3;
            int bobot = Rps.BobotPenilaianList.First(b => b.BentukPenilaian.Contains("Tugas 1")).BobotTotal;
            Assert.Equal(bobot + "%", Get<TextBox>(_form, "txtBobotAsesmenSoal").Text);
            // The generated paper's BobotAsesmen must begin with the same percentage, so the
            // generator also keeps the assignment's weight.
            Assert.StartsWith(bobot + "%", SoalAiEngine.GenerateNaskahSoal(Rps, jenis.Text, "Senin", "08.00", "Take Home").BobotAsesmen);
        }

        [Fact]
        public void BahanKajianTopicsAreAddedAndDeleted()
        {
            ShowTab("tabBahanKajian");
            ListBox list = Get<ListBox>(_form, "listBahanKajian");
            // The count is taken before adding, and it is the index the new topic should land at.
            int count = list.Items.Count;
            Get<TextBox>(_form, "txtNewBahan").Text = "Topik Tambahan";
            Press("btnAddBahan");
            // The new topic is appended as the next week, so with 16 topics it reads "Minggu 17:
            // Topik Tambahan".
            Assert.Equal(string.Format("Minggu {0}: Topik Tambahan", count + 1), list.Items[count]);
            Call(_form, "SaveUiToData");
            // Saving stores the bare topic without its week prefix, at the same index.
            Assert.Equal("Topik Tambahan", Rps.BahanKajianList[count]);

            string second = (string)list.Items[1];
            // Deleting the first item leaves count items, and the former second item moves to the
            // top with its label text unchanged.
            list.SelectedIndex = 0;
            Press("btnDelBahan");
            Assert.Equal(count, list.Items.Count);
            Assert.Equal(second, list.Items[0]);
        }

        [Fact]
        public void MingguanRecalculatesHoursAndSyncsCpmk()
        {
            ShowTab("tabMingguan");
            // With 4 SKS the first week reads TM 180, BT 240 and BM 240 minutes, which is 45
            // minutes per credit for TM and 60 for each of the others.
            Get<NumericUpDown>(_form, "numSks").Value = 4;
            Press("btnRecalcHours");
            Assert.Contains("TM 180; BT 240; BM 240 menit", (string)Get<DataGridView>(_form, "gridMingguan").Rows[0].Cells[7].Value);

            // A row added straight to the CPMK grid is not yet in the plan; the sync button
            // carries it into the plan and into the quick picker.
            Get<DataGridView>(_form, "gridCpmk").Rows.Add("CPMK 9", "Mampu menyunting naskah", "CPL 03");
            Press("btnSyncObeAlignment");
            Assert.Contains("CPMK 9", Get<ComboBox>(_form, "cmbTugasCpmkQuick").Items.Cast<string>());
            Assert.Equal("CPMK 9", Rps.CpmkList.Last().Kode);
        }

        [Fact]
        public void TugasAreAddedEditedSwitchedAndDeleted()
        {
            ShowTab("tabTugas");
            ComboBox selector = Get<ComboBox>(_form, "cmbTugasSelector");
            TextBox judul = Get<TextBox>(_form, "txtTugasJudul");
            int count = Rps.TugasList.Count;

            // Adding a task appends it to the plan and selects it, so the selector's index equals
            // the old count and the editor shows the new task's title.
            Press("btnAddTugas");
            Assert.Equal(count + 1, Rps.TugasList.Count);
            Assert.Equal(count, selector.SelectedIndex);
            Assert.Equal(Rps.TugasList[count].Judul, judul.Text);

            // Edits made while the first task is selected are stored when the selector moves away,
            // and they come back when it returns.
            selector.SelectedIndex = 0;
            judul.Text = "Esai Reflektif";
            Get<ComboBox>(_form, "cmbTugasCpmkQuick").SelectedIndex = 2;
            selector.SelectedIndex = 1;
            Assert.Equal(Rps.TugasList[1].Judul, judul.Text);
            selector.SelectedIndex = 0;
            Assert.Equal("Esai Reflektif", judul.Text);
            // Quick-picker index 2 writes the code of CpmkList[1], so one picker entry comes
            // before the CPMK codes.
            Assert.Equal(Rps.CpmkList[1].Kode, Get<TextBox>(_form, "txtTugasCpmk").Text);
            // The edited title is held in the plan itself, not only in the text box.
            Assert.Equal("Esai Reflektif", Rps.TugasList[0].Judul);

            string third = Rps.TugasList[2].Judul;
            selector.SelectedIndex = 1;
            // Deleting the second task moves the third up to index 1 and renumbers it 2, and the
            // selector shrinks to the same count.
            Press("btnDelTugas");
            Assert.Equal(count, Rps.TugasList.Count);
            Assert.Equal(third, Rps.TugasList[1].Judul);
            Assert.Equal(2, Rps.TugasList[1].Nomor);
            Assert.Equal(count, selector.Items.Count);
        }

        [Fact]
        public void ExamGeneratorShowsThePaperInTheSoalTab()
        {
            Get<ComboBox>(_form, "cmbJenisAsesmenSoal").SelectedIndex = 0;
            var shown = Answering(DialogResult.OK, () => Click(_form, "BtnGenerateSoalAi_Click"));
            Assert.Single(shown);
            Assert.StartsWith("Sukses", shown[0]);
            NaskahSoalData naskah = Get<NaskahSoalData>(_form, "_currentNaskah");
            Assert.NotEmpty(naskah.SoalList);
            Assert.Equal(naskah.SoalList.Count, Get<DataGridView>(_form, "gridSoalCpmk").Rows.Count);
            // The 40-character slice begins after the first three characters of the first item,
            // and it must appear in the preview.
            Assert.Contains(naskah.SoalList[0].ButirPertanyaan[0].Substring(3, 40), Get<TextBox>(_form, "txtSoalPreview").Text);
        }

        // The toolbar's exam menu items: the form they name outlasts the plan's fill for the type.
        [Fact]
        public void ExamMenuItemsKeepTheFormTheyName()
        {
            // A UTS paper in the mixed form opens with the multiple-choice part and also holds an
            // essay part.
            Answering(DialogResult.OK, () => _form.QuickGenerateSoal("UTS", "Campuran (Pilihan Ganda + Esai)"));
            NaskahSoalData naskah = Get<NaskahSoalData>(_form, "_currentNaskah");
            Assert.Contains("UTS", naskah.JenisAsesmen);
            Assert.StartsWith("BAGIAN I - PILIHAN GANDA", naskah.SoalList[0].NarasiPengantar);
            Assert.Contains(naskah.SoalList, s => s.NarasiPengantar.StartsWith("BAGIAN II - ESAI"));

            Answering(DialogResult.OK, () => _form.QuickGenerateSoal("UAS", "Pilihan Ganda (Multiple Choice)"));
            naskah = Get<NaskahSoalData>(_form, "_currentNaskah");
            Assert.Contains("UAS", naskah.JenisAsesmen);
            Assert.Equal("Pilihan Ganda (Multiple Choice)", naskah.BentukSoal);
        }

        // The quick chat box: the type it names is applied before the form and the count.
        [Fact]
        public void QuickChatAppliesTypeFormAndCount()
        {
            // One sentence names the type, the form and a count; the count 12 is the total of
            // items across all questions, not the number of questions.
            Answering(DialogResult.OK, () => Call(_form, "ExecuteQuickChat", "Ganti ke UAS bentuk pilihan ganda 12 soal"));
            NaskahSoalData naskah = Get<NaskahSoalData>(_form, "_currentNaskah");
            Assert.Contains("UAS", naskah.JenisAsesmen);
            Assert.Equal("Pilihan Ganda (Multiple Choice)", naskah.BentukSoal);
            Assert.Equal(12, naskah.SoalList.Sum(s => s.ButirPertanyaan.Count));
        }

        [Fact]
        public void WordTabWritesTheMarkerAndOpenInWordEndsInTheCodesMessage()
        {
            ShowTab("tabWord");
            // Installing writes a marker file in Word's startup folder, and its text includes the
            // running executable's path.
            var shown = Answering(DialogResult.OK, () => Press("btnInstallAddin"));
            Assert.StartsWith("Integrasi Word Berhasil", shown.Single());
            string marker = Path.Combine(WordIntegration.GetWordStartupFolder(), "RPS_OBE_Integration.txt");
            Assert.Contains(Application.ExecutablePath, File.ReadAllText(marker));

            // Without Word or a desktop opener, the generated document is reported as not opened.
            shown = Answering(DialogResult.OK, () => Click(_form, "BtnOpenWord_Click"));
            Assert.StartsWith("Error: Gagal membuka dokumen di Word", shown.Single());
            // The document is still generated and its path kept in _lastGeneratedFile even though
            // opening it failed.
            Assert.True(File.Exists(Get<string>(_form, "_lastGeneratedFile")));
        }
    
        // The picker the import shows for a file with several courses: take the second one.
        static void PickSecond(Form picker)
        {
            // The picker's only combo box takes index 1, the second course, and its accept button
            // confirms the choice.
            Controls(picker).OfType<ComboBox>().Single().SelectedIndex = 1;
            picker.AcceptButton.PerformClick();
        }

        [Fact]
        public void SaveDocxStaysBehindTheLicence()
        {
            string path = Temp(".docx");
            bool licenceShown = false;
            // Any other form that opens is recorded and closed, so the test sees whether the
            // licence dialog appeared.
            var shown = Answering(DialogResult.OK, () => Click(_form, "BtnSaveDocx_Click"), path,
                f => { licenceShown = f is LicenseDialog; f.Close(); });
            Assert.StartsWith("Aktivasi Lisensi Diperlukan", shown.Single());
            Assert.True(licenceShown);
            // The save stops at the licence notice, so nothing is written to the chosen path.
            Assert.False(File.Exists(path));
        }

        [Fact]
        public void ExcelTemplateDownloadsAndImportsBack()
        {
            string xlsx = Temp(".xlsx");
            // Any yes/no question after saving is answered No.
            var shown = Answering(DialogResult.No, () => Call(_form, "DoDownloadExcelTemplate"), xlsx);
            Assert.StartsWith("Unduh Template Sukses", shown.Single());

            // The template is read back with the same loader, and its first course, CPL and CPMK
            // are the values expected after import.
            CurriculumPackage template = ExcelHelper.LoadFile(xlsx);
            shown = Answering(DialogResult.OK, () => Call(_form, "DoImportExcelFile"), xlsx);
            Assert.StartsWith("Import Sukses", shown.Single());
            Assert.Equal(template.DaftarMK[0].NamaMK, Get<TextBox>(_form, "txtNamaMk").Text);
            Assert.Equal(template.DaftarCpl[0].Kode, Get<DataGridView>(_form, "gridCpl").Rows[0].Cells[0].Value);
            Assert.Equal(template.DaftarCpmk[0].Deskripsi, Get<DataGridView>(_form, "gridCpmk").Rows[0].Cells[1].Value);
        }

        [Fact]
        public void CsvImportPicksACourseAndAFileWithoutCoursesIsRefused()
        {
            string csv = Temp(".csv");
            // Three blocks separated by blank lines hold courses, CPL, and CPMK keyed by course
            // code; both courses have a CPMK 1.
            File.WriteAllText(csv,
                "Kode MK,Nama MK,Bobot SKS,Semester\r\nIF201,Basis Data,3,4\r\nIF202,Jaringan Komputer,2,5\r\n\r\n" +
                "Kode CPL,Deskripsi CPL\r\nCPL 02,Menguasai konsep data\r\n\r\n" +
                "Kode MK,Kode CPMK,Deskripsi CPMK,CPL Terkait\r\nIF201,CPMK 1,Merancang skema,CPL 02\r\nIF202,CPMK 1,Mengonfigurasi jaringan,CPL 02\r\n");
            // PickSecond chooses IF202, the second course in the file.
            var shown = Answering(DialogResult.OK, () => Call(_form, "DoImportExcelFile"), csv, PickSecond);
            Assert.StartsWith("Import Sukses", shown.Single());
            Assert.Equal("Jaringan Komputer", Get<TextBox>(_form, "txtNamaMk").Text);
            Assert.Equal(2, (int)Get<NumericUpDown>(_form, "numSks").Value);
            // Only IF202's CPMK reaches the grid, so CPMK are filtered by the chosen course's
            // code.
            Assert.Equal("Mengonfigurasi jaringan", Get<DataGridView>(_form, "gridCpmk").Rows.Cast<DataGridViewRow>().Single().Cells[1].Value);

            string empty = Temp(".csv");
            // A file without course columns is refused and leaves the form as the previous import
            // left it.
            File.WriteAllText(empty, "Nama,Alamat\r\nBudi,Jakarta\r\n");
            shown = Answering(DialogResult.OK, () => Call(_form, "DoImportExcelFile"), empty);
            Assert.StartsWith("Data Kosong", shown.Single());
            Assert.Equal("Jaringan Komputer", Get<TextBox>(_form, "txtNamaMk").Text);
        }

        [Fact]
        public void CpmkArePastedFromTheClipboardAndImportedFromAFile()
        {
            Clipboard.SetText("CPMK 7\tMampu menyusun laporan\tCPL 01\r\nCPMK 8\tMampu mempresentasikan hasil\tCPL 02\r\n");
            // Two messages appear: a question answered Yes, then the success notice; afterwards
            // the plan holds only the two pasted CPMK.
            var shown = Answering(DialogResult.Yes, () => Call(_form, "DoPasteCpmkFromClipboard"));
            Assert.Equal(2, shown.Count);
            Assert.StartsWith("Tempel Sukses", shown[1]);
            Assert.Equal(new[] { "CPMK 7", "CPMK 8" }, Rps.CpmkList.Select(c => c.Kode));

            // Text without tab-separated columns is refused as an unknown format.
            Clipboard.SetText("sekadar catatan tanpa kolom");
            shown = Answering(DialogResult.OK, () => Call(_form, "DoPasteCpmkFromClipboard"));
            Assert.StartsWith("Format Tidak Dikenal", shown.Single());

            string csv = Temp(".csv");
            File.WriteAllText(csv, "Kode CPMK,Deskripsi CPMK,CPL Terkait\r\nCPMK 1,Mampu menganalisis data,CPL 03\r\n");
            // A file with CPMK headers adds its row to the plan.
            Answering(DialogResult.Yes, () => Call(_form, "DoImportCpmkFile"), csv);
            Assert.Contains(Rps.CpmkList, c => c.Deskripsi == "Mampu menganalisis data");
        }

        [Fact]
        public void GradingSheetAndExamPaperAreExported()
        {
            string xlsx = Temp(".xlsx");
            Answering(DialogResult.No, () => Click(_form, "BtnExportGradingSheet_Click"), xlsx);
            // An .xlsx is a zip package, and its workbook part names the sheet
            // Penilaian_Mahasiswa.
            using (var zip = System.IO.Compression.ZipFile.OpenRead(xlsx))
                Assert.Contains("Penilaian_Mahasiswa", new StreamReader(zip.GetEntry("xl/workbook.xml").Open()).ReadToEnd());

            string docx = Temp(".docx");
            Answering(DialogResult.No, () => Click(_form, "BtnExportSoalDocx_Click"), docx);
            NaskahSoalData naskah = Get<NaskahSoalData>(_form, "_currentNaskah");
            // The course name of the paper now in _currentNaskah must appear in the Word document
            // body.
            using (var zip = System.IO.Compression.ZipFile.OpenRead(docx))
                Assert.Contains(naskah.NamaMK, new StreamReader(zip.GetEntry("word/document.xml").Open()).ReadToEnd());
        }
    }
}
