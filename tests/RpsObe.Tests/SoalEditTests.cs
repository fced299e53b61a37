/*
 * Generates an exam paper on a shown MainForm through the Soal tab's own handler, then changes it
 * through the handlers and editor dialogs a lecturer would use. After each step the test checks
 * both the paper held in _currentNaskah and what the grid and preview show. The editor dialog is
 * driven through its named buttons and fields. Each test gets its own form, which Dispose
 * releases.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using RpsObeGenerator;
using Xunit;
using static RpsObe.Tests.FormDriver;

namespace RpsObe.Tests
{
    /// <summary>
    /// The Soal tab's work on a generated exam paper: regenerating it, and adding, editing,
    /// deleting and weighting its questions, through the main window's own handlers.
    /// </summary>
    public class SoalEditTests : IDisposable
    {
        readonly MainForm _form = new MainForm();

        public SoalEditTests() { _form.Show(); }

        public void Dispose() { _form.Dispose(); }

        /// <summary>
        /// Read afresh each time, because regenerating and editing put new objects in
        /// _currentNaskah.
        /// </summary>
        NaskahSoalData Naskah { get { return Get<NaskahSoalData>(_form, "_currentNaskah"); } }

        DataGridView Grid { get { return Get<DataGridView>(_form, "gridSoalCpmk"); } }

        string Preview { get { return Get<TextBox>(_form, "txtSoalPreview").Text; } }

        /// <summary>
        /// All items of every question, flattened in order; regeneration is compared on this list.
        /// </summary>
        string[] Items { get { return Naskah.SoalList.SelectMany(s => s.ButirPertanyaan).ToArray(); } }

        void Generate(string handler)
        {
            // Generation must show exactly one message, the success notice.
            var shown = Answering(DialogResult.OK, () => Click(_form, handler));
            Assert.StartsWith("Sukses", shown.Single());
        }

        // The grid row the lecturer clicks, which the edit and delete handlers act on.
        void SelectRow(int row)
        {
            // Setting CurrentCell moves the grid's current row, and the edit and delete handlers
            // act on that row.
            Grid.CurrentCell = Grid.Rows[row].Cells[0];
        }

        [Fact]
        public void RegenerateGivesAMultipleChoicePaperWithOtherItemsOfTheSameCount()
        {
            // Type index 1 with the multiple-choice form, so every item holds an "A." option line.
            Get<ComboBox>(_form, "cmbJenisAsesmenSoal").SelectedIndex = 1;
            Get<ComboBox>(_form, "cmbBentukSoal").SelectedItem = "Pilihan Ganda (Multiple Choice)";
            Generate("BtnGenerateSoalAi_Click");
            NaskahSoalData first = Naskah;
            string[] items = Items;
            Assert.All(items, b => Assert.Contains("   A. ", b));

            Generate("BtnRegenerateSoal_Click");
            // Regenerating builds a new paper with the same number of items but different item
            // texts.
            Assert.NotSame(first, Naskah);
            Assert.Equal(items.Length, Items.Length);
            Assert.NotEqual(items, Items);
            Assert.Contains(Items[0].Substring(3, 40), Preview);
        }

        [Fact]
        public void QuestionsAreAddedEditedDeletedWeightedAndCopied()
        {
            Generate("BtnGenerateSoalAi_Click");
            int count = Naskah.SoalList.Count;

            // Add: the dialog's manual multiple-choice draft, saved into the paper.
            var shown = Answering(DialogResult.OK, () => Click(_form, "BtnTambahSoal_Click"), other: f =>
            {
                // The manual template fills the draft, and Simpan saves it as a new last question.
                Get<Button>(f, "btnTemplateManual").PerformClick();
                Get<Button>(f, "btnSimpan").PerformClick();
            });
            Assert.StartsWith("Soal Ditambahkan", shown.Single());
            Assert.Equal(count + 1, Naskah.SoalList.Count);
            Assert.Equal(count + 1, Grid.Rows.Count);
            SoalItem added = Naskah.SoalList.Last();
            // The added question is numbered after the last one, count+1.
            Assert.Equal(count + 1, added.Nomor);
            Assert.Contains("[Tuliskan stem pertanyaan pilihan ganda", added.ButirPertanyaan[0]);

            // Edit the second question: its indicator changes, the others stay.
            SoalItem third = Naskah.SoalList[2];
            // The second question is edited, and the third is held to show the edit replaces only
            // the second.
            SelectRow(1);
            shown = Answering(DialogResult.OK, () => Click(_form, "BtnEditSoal_Click"), other: f =>
            {
                Get<TextBox>(f, "txtIndikator").Text = "Indikator hasil suntingan";
                Get<Button>(f, "btnSimpan").PerformClick();
            });
            Assert.StartsWith("Sukses Edit", shown.Single());
            Assert.Equal("Indikator hasil suntingan", Naskah.SoalList[1].IndikatorMateri);
            Assert.Same(third, Naskah.SoalList[2]);
            Assert.Contains("Indikator: Indikator hasil suntingan", Preview);

            // Delete the second question after a Yes: the rest close up and are renumbered.
            SelectRow(1);
            // Two messages appear: the confirmation answered Yes, then the result notice.
            shown = Answering(DialogResult.Yes, () => Click(_form, "BtnHapusSoal_Click"));
            Assert.Equal(2, shown.Count);
            Assert.StartsWith("Konfirmasi Hapus Soal", shown[0]);
            Assert.Equal(count, Naskah.SoalList.Count);
            Assert.Same(third, Naskah.SoalList[1]);
            // The same third question object moves to index 1 and is renumbered 2.
            Assert.Equal(2, third.Nomor);
            Assert.DoesNotContain("Indikator hasil suntingan", Preview);

            // Equalise: the weights total 100.
            Naskah.SoalList[0].BobotPoin = 70;
            // After the first weight is set to 70, equalising still brings the total to exactly
            // 100, and the badge shows it.
            Answering(DialogResult.OK, () => Click(_form, "BtnRatakanBobot_Click"));
            Assert.Equal(100, Naskah.SoalList.Sum(s => s.BobotPoin));
            Assert.StartsWith("🟢 Total: 100", Get<Label>(_form, "lblTotalBobotBadge").Text);

            // The answer keys leave the preview and come back.
            CheckBox kunci = Get<CheckBox>(_form, "chkShowKunci");
            Assert.Contains("*Kunci Jawaban", Preview);
            // Clearing the box rebuilds the preview without the keys while "[Pilihan E]" still
            // shows; checking it again brings the keys back.
            kunci.Checked = false;
            Assert.DoesNotContain("*Kunci Jawaban", Preview);
            Assert.Contains("[Pilihan E]", Preview);
            kunci.Checked = true;
            Assert.Contains("*Kunci Jawaban", Preview);

            // Copy: the clipboard holds the preview.
            Clipboard.SetText("lama");
            shown = Answering(DialogResult.OK, () => Click(_form, "BtnCopyClipboard_Click"));
            Assert.StartsWith("Berhasil Disalin", shown.Single());
            Assert.Equal(Preview, Clipboard.GetText());
        }

        [Fact]
        public void AGeneratedQuestionSavedUnchangedInTheEditorKeepsItsItemsAndRubric()
        {
            Generate("BtnGenerateSoalAi_Click");
            SoalItem before = Naskah.SoalList[1];
            // The next question's item numbering is noted, because saving the second must not
            // shift it.
            string nextButir = Naskah.SoalList[2].NomorButir;
            SelectRow(1);
            Answering(DialogResult.OK, () => Click(_form, "BtnEditSoal_Click"),
                other: f => Get<Button>(f, "btnSimpan").PerformClick());

            SoalItem after = Naskah.SoalList[1];
            // Saving unchanged gives a new SoalItem whose items each end with the old text; the
            // rubric is kept too.
            Assert.NotSame(before, after);
            Assert.Equal(before.ButirPertanyaan.Count, after.ButirPertanyaan.Count);
            for (int i = 0; i < after.ButirPertanyaan.Count; i++)
                Assert.EndsWith(before.ButirPertanyaan[i], after.ButirPertanyaan[i]);
            Assert.NotEmpty(after.RubrikPenskoran);
            Assert.Equal(before.RubrikPenskoran, after.RubrikPenskoran);
            Assert.Equal(nextButir, Naskah.SoalList[2].NomorButir);
        }
    }
}
