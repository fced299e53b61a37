/*
 * Each test drives a freshly shown MainForm, because xUnit builds a new instance of this class for
 * every test. Course data goes in through the name box and the first CPMK grid row. The form's
 * toolbar handlers are invoked under Answering or InDialog, so the captions of the message boxes
 * they show can be asserted in order. Results are checked both on the form and through
 * LibraryManager directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using RpsObeGenerator;
using Xunit;
using static RpsObe.Tests.FormDriver;

namespace RpsObe.Tests
{
    /// <summary>
    /// The toolbar's library and .rps package jobs, run through the main window's own handlers.
    /// Every course this class saves carries a unique tag in its name, and only entries with that
    /// tag are read from, and removed from, the shared library folder.
    /// </summary>
    public class LibraryPackageTests : IDisposable
    {
        readonly MainForm _form = new MainForm();
        /// <summary>
        /// Ten hex characters of a Guid, mixing digits and lowercase letters, so an uppercase
        /// search also tests case-insensitive filtering.
        /// </summary>
        readonly string _tag = Guid.NewGuid().ToString("N").Substring(0, 10);

        public LibraryPackageTests() { _form.Show(); }

        public void Dispose()
        {
            // This also removes entries that a test imported back from a package.
            foreach (LibraryItem item in LibraryManager.GetSavedRpsList().Where(i => i.NamaMK.Contains(_tag)))
                LibraryManager.DeleteRps(item.FilePath);
            _form.Dispose();
        }

        void SetCourse(string nama, string cpmk)
        {
            Get<TextBox>(_form, "txtNamaMk").Text = nama;
            // Column 1 of the first CPMK row is the description that the Cpmk property reads back.
            Get<DataGridView>(_form, "gridCpmk").Rows[0].Cells[1].Value = cpmk;
        }

        string Cpmk { get { return (string)Get<DataGridView>(_form, "gridCpmk").Rows[0].Cells[1].Value; } }

        // Opens the library and runs steps on its dialog, answering Yes to its confirmations.
        List<string> InLibrary(string file, Action<LibraryDialog> steps)
        {
            // The file is typed into any file dialog a library button opens, such as the export or
            // import dialog.
            return InDialog(DialogResult.Yes, () => Click(_form, "BtnOpenLibrary_Click"), steps, file);
        }

        static string[] Search(LibraryDialog dlg, string text)
        {
            // Setting the text alone must refilter the grid; no button is pressed.
            Get<TextBox>(dlg, "txtSearch").Text = text;
            return Names(dlg);
        }

        static string[] Names(LibraryDialog dlg)
        {
            return Get<DataGridView>(dlg, "grid").Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells["colNama"].Value).ToArray();
        }

        static void Press(LibraryDialog dlg, string button, string nama)
        {
            DataGridView grid = Get<DataGridView>(dlg, "grid");
            // Making the row's first cell current selects it, since the dialog's buttons are
            // expected to act on the current row.
            grid.CurrentCell = grid.Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells["colNama"].Value == nama).Cells[0];
            Get<Button>(dlg, button).PerformClick();
        }

        [Fact]
        public void LibrarySavesFiltersOpensDeletesExportsAndImportsCourses()
        {
            // Both names carry the tag, so a tag search should find two and a name search one.
            string alfa = "Alfa " + _tag, beta = "Beta " + _tag;
            SetCourse(alfa, "Mampu menulis esai");
            // Single() also asserts that saving shows exactly one message box.
            Assert.StartsWith("Tersimpan ke Library", Answering(DialogResult.OK, () => Click(_form, "BtnSaveToLibrary_Click")).Single());
            SetCourse(beta, "Mampu menyunting naskah");
            Answering(DialogResult.OK, () => Click(_form, "BtnSaveToLibrary_Click"));

            string[] both = null, one = null;
            var shown = InLibrary(null, dlg =>
            {
                both = Search(dlg, _tag.ToUpper());
                one = Search(dlg, alfa);
                Press(dlg, "btnLoad", alfa);
            });
            // Sorted because the grid order is not asserted.
            Assert.Equal(new[] { alfa, beta }, both.OrderBy(n => n));
            Assert.Equal(new[] { alfa }, one);
            Assert.StartsWith("RPS Dimuat", shown.Single());
            Assert.Equal(alfa, Get<TextBox>(_form, "txtNamaMk").Text);
            Assert.Equal("Mampu menulis esai", Cpmk);

            // Beta is exported, deleted (confirmed), then imported back from its package; the search
            // stays applied as the list reloads.
            string package = Temp(".rps");
            string[] afterDelete = null, afterImport = null;
            shown = InLibrary(package, dlg =>
            {
                Search(dlg, beta);
                Press(dlg, "btnExport", beta);
                Press(dlg, "btnDelete", beta);
                afterDelete = Names(dlg);
                Get<Button>(dlg, "btnImport").PerformClick();
                afterImport = Names(dlg);
            });
            // Answering records "caption: text", so the part before the colon is the caption; the
            // three captions must appear in this order.
            Assert.Equal(new[] { "Ekspor Berhasil", "Konfirmasi Hapus", "Impor Sukses" }, shown.Select(s => s.Split(':')[0]));
            // With the search for beta applied, the delete empties the grid, and the import brings
            // beta back under the same search.
            Assert.Empty(afterDelete);
            Assert.Equal(new[] { beta }, afterImport);
            // Reads the stored file itself to confirm the import kept the CPMK text.
            Assert.Equal("Mampu menyunting naskah", LibraryManager.GetSavedRpsList().Select(i => LibraryManager.LoadRps(i.FilePath)).Single(r => r.NamaMK == beta).CpmkList[0].Deskripsi);
        }

        static DragEventArgs Drop(string file)
        {
            // The current effect starts as None, so DragEnter must set Copy itself to accept the
            // file.
            return new DragEventArgs(new DataObject(DataFormats.FileDrop, new[] { file }), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.None);
        }

        [Fact]
        public void PackageBringsTheEditedPlanBackByImportAndByDropAndRefusesAPlainTextFile()
        {
            string nama = "Paket " + _tag;
            SetCourse(nama, "Mampu merevisi draf");
            // SKS is changed as well, to check that non-text fields travel in the package.
            Get<NumericUpDown>(_form, "numSks").Value = 4;
            string package = Temp(".rps");
            Assert.StartsWith("Ekspor Paket RPS Sukses", Answering(DialogResult.OK, () => Click(_form, "BtnExportRps_Click"), package).Single());

            // Different values are set so the import's restore can be seen.
            SetCourse("Lain", "Lain");
            Get<NumericUpDown>(_form, "numSks").Value = 2;
            Assert.StartsWith("Pemasangan RPS Sukses", Answering(DialogResult.OK, () => Click(_form, "BtnImportRps_Click"), package).Single());
            Assert.Equal(nama, Get<TextBox>(_form, "txtNamaMk").Text);
            Assert.Equal("Mampu merevisi draf", Cpmk);
            Assert.Equal(4, (int)Get<NumericUpDown>(_form, "numSks").Value);

            SetCourse("Lain", "Lain");
            DragEventArgs drop = Drop(package);
            Call(_form, "MainForm_DragEnter", _form, drop);
            Assert.Equal(DragDropEffects.Copy, drop.Effect);
            // The same package is now installed by dropping it instead of through the import
            // handler.
            Assert.StartsWith("Pemasangan RPS Sukses", Answering(DialogResult.OK, () => Call(_form, "MainForm_DragDrop", _form, drop)).Single());
            Assert.Equal(nama, Get<TextBox>(_form, "txtNamaMk").Text);
            Assert.Equal("Mampu merevisi draf", Cpmk);

            string text = Temp(".txt");
            File.WriteAllText(text, "bukan paket RPS");
            drop = Drop(text);
            Call(_form, "MainForm_DragEnter", _form, drop);
            // DragEnter refuses the .txt, but DragDrop is still called directly to check that it
            // reports an error.
            Assert.Equal(DragDropEffects.None, drop.Effect);
            Assert.StartsWith("Error Berkas", Answering(DialogResult.OK, () => Call(_form, "MainForm_DragDrop", _form, drop)).Single());
            // The failed drop leaves the previously installed course on the form.
            Assert.Equal(nama, Get<TextBox>(_form, "txtNamaMk").Text);
        }
    }
}
