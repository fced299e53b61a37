using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using RpsObeGenerator;
using Xunit;
using static RpsObe.Tests.FormDriver;

namespace RpsObe.Tests
{
    /// <summary>
    /// The Soal tab's tools that work on a generated exam paper: the chat dialog, the kisi-kisi
    /// dialog and the LMS export, run through their own handlers on a shown MainForm.
    /// </summary>
    public class SoalToolsTests : IDisposable
    {
        readonly MainForm _form = new MainForm();

        public SoalToolsTests() { _form.Show(); }

        public void Dispose() { _form.Dispose(); }

        NaskahSoalData Naskah { get { return Get<NaskahSoalData>(_form, "_currentNaskah"); } }

        static string[] Items(NaskahSoalData naskah)
        {
            return naskah.SoalList.SelectMany(s => s.ButirPertanyaan).ToArray();
        }

        // Opens the chat dialog, sends message through its own send button, and closes it.
        List<string> Chat(string message)
        {
            return InDialog<SoalChatDialog>(DialogResult.OK, () => Click(_form, "BtnOpenChatSoal_Click"), f =>
            {
                Get<TextBox>(f, "txtInput").Text = message;
                Get<Button>(f, "btnSend").PerformClick();
            });
        }

        [Fact]
        public void ChatInstructionsRegenerateThePaper()
        {
            Assert.StartsWith("Sukses", Chat("Ubah ke Bahasa Inggris dan jadikan 8 soal").Single());
            NaskahSoalData english = Naskah;
            Assert.Equal("English", english.Bahasa);
            Assert.Equal(8, english.SoalList.Count);
            Assert.Equal(8, Get<DataGridView>(_form, "gridSoalCpmk").Rows.Count);
            Assert.Contains(english.SoalList[7].ButirPertanyaan[0].Substring(3, 40), Get<TextBox>(_form, "txtSoalPreview").Text);
        }

        // Opens the kisi-kisi dialog and presses its copy button; returns the copied rows, one per
        // grid row, without the header.
        string[][] CopyKisiKisi()
        {
            int rows = -1;
            var shown = InDialog<KisiKisiSoalDialog>(DialogResult.OK, () => Click(_form, "BtnKisiKisiSoal_Click"), f =>
            {
                rows = Get<DataGridView>(f, "_grid").Rows.Count;
                // The title banner sits at the top, and it and the info panel lie above the grid,
                // not over its column headers.
                Control gridPanel = Get<DataGridView>(f, "_grid").Parent;
                Assert.Equal(0, Controls(f).OfType<Label>().Single(l => l.Text.Contains("KISI-KISI PENULISAN")).Parent.Top);
                Assert.All(f.Controls.Cast<Control>().Where(c => c.Dock == DockStyle.Top), c => Assert.True(c.Bottom <= gridPanel.Top));
                Controls(f).OfType<Button>().Single(b => b.Text.EndsWith("Salin Matriks", StringComparison.Ordinal)).PerformClick();
            });
            Assert.StartsWith("Berhasil Disalin", shown.Single());
            string[] lines = Clipboard.GetText().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(rows, lines.Length - 1);
            return lines.Skip(1).Select(l => l.Split('\t')).ToArray();
        }

        static void AssertRowPerQuestion(NaskahSoalData naskah, string[][] rows)
        {
            Assert.Equal(naskah.SoalList.Count, rows.Length);
            for (int i = 0; i < rows.Length; i++)
            {
                Assert.Equal(naskah.SoalList[i].IdCpmk, rows[i][2]);
                Assert.Equal(naskah.SoalList[i].NomorButir, rows[i][7]);
                Assert.Equal(naskah.SoalList[i].BobotPoin + "%", rows[i][8]);
            }
        }

        [Fact]
        public void KisiKisiShowsARowPerQuestionAndCopiesThem()
        {
            // Without a paper the dialog's button generates one first.
            string[][] rows = CopyKisiKisi();
            Assert.NotEmpty(rows);
            AssertRowPerQuestion(Naskah, rows);

            // After a question is deleted, and after the weights are evened out, the blueprint
            // follows the paper.
            DataGridView grid = Get<DataGridView>(_form, "gridSoalCpmk");
            grid.CurrentCell = grid.Rows[0].Cells[0];
            Assert.Equal(2, Answering(DialogResult.Yes, () => Click(_form, "BtnHapusSoal_Click")).Count);
            AssertRowPerQuestion(Naskah, CopyKisiKisi());
            Answering(DialogResult.OK, () => Click(_form, "BtnRatakanBobot_Click"));
            Assert.Equal(100, Naskah.SoalList.Sum(s => s.BobotPoin));
            AssertRowPerQuestion(Naskah, CopyKisiKisi());
        }

        [Fact]
        public void LmsExportWritesAikenAndGift()
        {
            Get<ComboBox>(_form, "cmbJenisAsesmenSoal").SelectedIndex = 0;
            ComboBox bentuk = Get<ComboBox>(_form, "cmbBentukSoal");
            bentuk.SelectedItem = "Pilihan Ganda (Multiple Choice)";
            string aiken = Temp(".txt");
            var shown = Answering(DialogResult.OK, () => Click(_form, "BtnExportLms_Click"), aiken, null, 1);
            Assert.Contains("Moodle Aiken Format", shown.Single());

            // Each item's options, then its key as "ANSWER: X".
            string[] items = Items(Naskah);
            Assert.NotEmpty(items);
            string[] blocks = Regex.Split(File.ReadAllText(aiken), @"^ANSWER: ", RegexOptions.Multiline);
            Assert.Equal(items.Length + 1, blocks.Length);
            for (int i = 0; i < items.Length; i++)
            {
                string key = Regex.Match(items[i], @"\*(Kunci|Answer)[^:\r\n]*:\s*([A-E])").Groups[2].Value;
                Assert.StartsWith(key + "\n", blocks[i + 1].Replace("\r", ""));
                foreach (string option in items[i].Split('\n').Select(l => l.Trim()).Where(l => Regex.IsMatch(l, @"^[A-E]\. ")))
                    Assert.Contains(option, blocks[i]);
            }

            // A mixed paper in GIFT: multiple choice with one "=" answer, essays with empty braces.
            bentuk.SelectedItem = "Campuran (Pilihan Ganda + Esai)";
            Answering(DialogResult.OK, () => Click(_form, "BtnGenerateSoalAi_Click"));
            string gift = Temp(".gift.txt");
            shown = Answering(DialogResult.OK, () => Click(_form, "BtnExportLms_Click"), gift, null, 2);
            Assert.Contains("Moodle GIFT Format", shown.Single());
            items = Items(Naskah);
            var questions = Regex.Matches(File.ReadAllText(gift), @"^::Q\d+::(?:\\.|[^\\{])*\{((?:\\.|[^\\}])*)\}", RegexOptions.Multiline).Cast<Match>().ToList();
            Assert.Equal(items.Length, questions.Count);
            int essays = 0;
            for (int i = 0; i < items.Length; i++)
            {
                string answers = questions[i].Groups[1].Value;
                if (Regex.IsMatch(items[i], @"\*(Kunci|Answer)"))
                    Assert.Single(Regex.Matches(answers, @"^\s*=", RegexOptions.Multiline).Cast<Match>());
                else
                {
                    Assert.Equal("", answers.Trim());
                    essays++;
                }
            }
            Assert.InRange(essays, 1, items.Length - 1);
        }
    }
}
