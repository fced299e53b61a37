/*
 * Builds the RPS plan, the exam paper and the kisi-kisi blueprint from presets through the offline
 * engines into temporary .docx files. It then unzips word/document.xml and checks that the body's
 * tables and paragraphs hold the values of the data it was built from. ReadBody and Text turn the
 * XML into plain strings, and Lines normalises the expected values so the two compare. Each test
 * deletes what it wrote in a finally block. The style test also swaps the current directory and
 * puts it back afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using RpsObeGenerator;
using Xunit;
using static RpsObe.Tests.FormDriver;

namespace RpsObe.Tests
{
    /// <summary>
    /// The three Word jobs, each run as its handler runs it, with the document's XML read back.
    /// </summary>
    public class DocxTests
    {
        /// <summary>
        /// Every element and attribute name in document.xml and styles.xml is qualified with this
        /// namespace, so a lookup without W finds nothing.
        /// </summary>
        static readonly XNamespace W = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";

        /// <summary>
        /// XDocument.Load reads the whole entry before the streams are disposed, so the returned
        /// body stays usable after the zip is closed. A missing document.xml makes GetEntry return
        /// null, and the test then fails with a NullReferenceException.
        /// </summary>
        static XElement ReadBody(string path)
        {
            using (ZipArchive zip = ZipFile.OpenRead(path))
            using (Stream s = zip.GetEntry("word/document.xml").Open())
                return XDocument.Load(s).Root.Element(W + "body");
        }

        // Paragraph texts joined by "\n", the way the generators split multi-line values.
        static string Text(XElement e)
        {
            // A paragraph's w:t runs are concatenated first, so text that Word splits across runs
            // still compares as one string. Descendants also pulls in the paragraphs of nested
            // tables. For example, a cell with the paragraphs "Utama:" and "[U1] Buku" gives
            // "Utama:\n[U1] Buku".
            return string.Join("\n", e.Descendants(W + "p").Select(p => string.Concat(p.Descendants(W + "t").Select(t => t.Value))));
        }

        /// <summary>
        /// Null becomes empty so Assert.Contains does not throw, and CRLF becomes LF to match the
        /// "\n" joins made by Text. For example, "a\r\nb" gives "a\nb".
        /// </summary>
        static string Lines(string s) { return (s ?? "").Replace("\r\n", "\n"); }

        // Save as .docx and Open in Word both hand _rps to DocxGenerator: the preset MainForm
        // loads at start, or a preset run through the offline generator after numJumlahTugas has
        // set the number of tasks (BtnRunAi_Click).
        [Theory]
        [InlineData("Sastra & Bahasa Inggris (Creative Writing)", 0)]
        [InlineData("Informatika / Pemrograman Web", 5)]
        public void RpsDocxHoldsThePlan(string preset, int jumlahTugas)
        {
            var rps = new RpsData();
            AiEngine.LoadPreset(preset, rps);
            // With 0 the preset's own tasks are kept. Otherwise the target is set before
            // GenerateAll so that the offline run builds exactly that many tasks.
            if (jumlahTugas > 0)
            {
                rps.TargetJumlahTugas = jumlahTugas;
                AiEngine.GenerateAll(rps);
            }
            // Read back so that, in the 0 case, the task loop checks the count the preset actually
            // holds.
            jumlahTugas = rps.TargetJumlahTugas;
            string path = Temp(".docx");
            DocxGenerator.GenerateDocx(rps, path);
            try
            {
                XElement body = ReadBody(path);
                // Descendants lists nested tables too, in document order. The indices 0, 1 and 3
                // used below assume the identity table comes first, the CPL/CPMK table second, and
                // the assessment and library table fourth.
                List<string> tables = body.Descendants(W + "tbl").Select(Text).ToList();
                // Only the body's top-level paragraphs are wrapped in a throwaway element. This
                // way heads holds headings outside tables but no cell text. The unqualified name
                // "x" is never searched for.
                string heads = Text(new XElement("x", body.Elements(W + "p")));
                string all = Text(body);

                Assert.Contains(rps.PerguruanTinggi, heads);
                Assert.Contains(rps.Fakultas, heads);
                Assert.Contains(rps.ProgramStudi, heads);
                foreach (string v in new[] { rps.NamaMK, rps.KodeMK, rps.RumpunMK, rps.BobotSKS + " SKS", Lines(rps.DeskripsiMK), rps.DosenPengembang, rps.Kaprodi })
                    Assert.Contains(v, tables[0]);
                foreach (CplItem c in rps.CplList) Assert.Contains(c.Kode + ": " + Lines(c.Deskripsi), tables[1]);
                foreach (CpmkItem c in rps.CpmkList) Assert.Contains(Lines(c.Deskripsi), tables[1]);
                // Each assessment form must be followed, in the next paragraph, by its total
                // weight with a percent sign, such as "UTS\n30%".
                foreach (BobotItem b in rps.BobotPenilaianList) Assert.Contains(b.BentukPenilaian + "\n" + b.BobotTotal + "%", tables[3]);
                Assert.Contains("Utama:\n" + string.Join("\n", rps.PustakaUtama), tables[3]);

                // Weeks 1-16, four a table, one a row after the header.
                List<XElement> weekRows = body.Descendants(W + "tbl").Skip(4).Take(4).SelectMany(t => t.Elements(W + "tr").Skip(1)).ToList();
                Assert.Equal(16, weekRows.Count);
                for (int i = 0; i < 16; i++)
                {
                    // Cells 0, 3 and 9 hold the week number, SubCpmk and Daring text. A row with
                    // fewer than ten cells throws and fails the test.
                    List<string> cells = weekRows[i].Elements(W + "tc").Select(Text).ToList();
                    Assert.Equal((i + 1).ToString(), cells[0]);
                    Assert.Equal(Lines(rps.MingguList[i].SubCpmk), cells[3]);
                    Assert.Equal(Lines(rps.MingguList[i].Daring), cells[9]);
                }

                // Each task n needs its "Tugas n: Judul" line and its own rubric heading, while
                // UTS and UAS share a single heading.
                Assert.Equal(jumlahTugas, rps.TugasList.Count);
                for (int n = 1; n <= jumlahTugas; n++)
                {
                    TugasItem t = rps.TugasList[n - 1];
                    Assert.Contains("Tugas " + n + ": " + t.Judul, all);
                    Assert.Contains(Lines(t.Deskripsi), all);
                    Assert.Contains("RUBRIK PENILAIAN CPMK TUGAS " + n, heads);
                }
                Assert.Contains("RUBRIK PENILAIAN CPMK UTS & UAS", heads);
                foreach (RubrikItem r in rps.RubrikList) Assert.Contains(r.PoinPenilaian, all);
            }
            finally { File.Delete(path); }
        }

        // Export / Open in Word of an exam paper: SoalAiEngine offline, then SoalDocxGenerator.
        [Theory]
        [InlineData("Ujian Tengah Semester (UTS)", "Esai / Uraian Analitis (OBE)", "Bahasa Indonesia")]
        [InlineData("Ujian Tengah Semester (UTS)", "Esai / Uraian Analitis (OBE)", "English (Bahasa Inggris)")]
        [InlineData("Ujian Akhir Semester (UAS)", "Pilihan Ganda (Multiple Choice)", "Bahasa Indonesia")]
        [InlineData("Ujian Akhir Semester (UAS)", "Pilihan Ganda (Multiple Choice)", "English (Bahasa Inggris)")]
        [InlineData("Kuis Berkala (Kuis 1 & 2)", "Esai / Uraian Analitis (OBE)", "Bahasa Indonesia")]
        [InlineData("Kuis Berkala (Kuis 1 & 2)", "Esai / Uraian Analitis (OBE)", "English (Bahasa Inggris)")]
        [InlineData("Tugas 1 (Studi Kasus / Case Method)", "Studi Kasus / Case Method", "Bahasa Indonesia")]
        [InlineData("Tugas 2 (Proyek Terapan / PjBL)", "Proyek Terapan (PjBL)", "English (Bahasa Inggris)")]
        public void ExamPaperDocxHoldsIdentityMatrixCaseAndQuestions(string jenis, string bentuk, string bahasa)
        {
            var rps = new RpsData();
            AiEngine.LoadPreset("Sastra & Bahasa Inggris (Creative Writing)", rps);
            // The same preset and fixed date, time and mode are used in every case, so only jenis,
            // bentuk and bahasa vary between runs.
            NaskahSoalData naskah = SoalAiEngine.GenerateNaskahSoal(rps, jenis, "Senin, 1 Juni 2026", "08.00 - 09.40", "UPM Closed Book",
                bentuk, "Sedang (Standar C3-C4)", bahasa, 5, false, "", "");
            bool english = bahasa.StartsWith("English");
            string path = Temp(".docx");
            try
            {
                SoalDocxGenerator.GenerateDocx(naskah, path);
                XElement body = ReadBody(path);
                // Elements, not Descendants, keeps nested tables from shifting the indices.
                // tables[0] is the identity block and tables[1] is the question matrix.
                List<XElement> tables = body.Elements(W + "tbl").ToList();
                string all = Text(body);

                foreach (string v in new[] { naskah.NamaMK, naskah.KodeMK, naskah.HariTanggal, naskah.SifatUjian, english ? "Course Title" : "Mata Kuliah" })
                    Assert.Contains(v, Text(tables[0]));
                Assert.Contains(english ? "GENERAL INSTRUCTIONS" : "PETUNJUK PENGERJAAN", all);
                foreach (string p in naskah.PetunjukPengerjaan) Assert.Contains(p, all);

                List<XElement> matrix = tables[1].Elements(W + "tr").ToList();
                // Question i sits in row i+1, so row 0 is the header and the matrix has one more
                // row after the questions.
                Assert.Equal(naskah.SoalList.Count + 2, matrix.Count);
                for (int i = 0; i < naskah.SoalList.Count; i++)
                    Assert.Equal(naskah.SoalList[i].Nomor.ToString(), Text(matrix[i + 1].Elements(W + "tc").First()));

                // The case study and every question follow the question heading, after the matrix.
                string after = Text(new XElement("x", body.Elements().SkipWhile(e => e != tables[1])));
                if (naskah.StudiKasus != null && !string.IsNullOrEmpty(naskah.StudiKasus.Judul))
                {
                    Assert.Contains(naskah.StudiKasus.Judul, after);
                    foreach (string[] row in naskah.StudiKasus.Tabel1Rows) Assert.Contains(row[1], after);
                }
                bool tugas = jenis.StartsWith("Tugas");
                // For example, an English UAS expects "QUESTION 1   |", while an Indonesian Tugas
                // case expects "PENUGASAN 1   |".
                string label = english ? (tugas ? "ASSIGNMENT" : "QUESTION") : (tugas ? "PENUGASAN" : "SOAL");
                foreach (SoalItem s in naskah.SoalList)
                {
                    Assert.Contains(label + " " + s.Nomor + "   |", after);
                    foreach (string q in s.ButirPertanyaan.Where(q => !string.IsNullOrEmpty(q)))
                        Assert.Contains(Lines(q).Split('\n').Last(l => l.Trim().Length > 0), after);
                }
            }
            finally { File.Delete(path); }
        }

        // A Sampel_Soal.docx of the user's own whose tables use style id 5, one of those the
        // generator renames in styles.xml: each table must still name a style that is there.
        [Fact]
        public void ExamPaperDocxKeepsTheTableStylesOfAUserTemplate()
        {
            // Temp("") is used here as a folder path that is created and later deleted with all
            // its contents.
            string dir = Temp("");
            Directory.CreateDirectory(dir);
            string template = Path.Combine(dir, "Sampel_Soal.docx");
            using (Stream s = typeof(SoalDocxGenerator).Assembly.GetManifestResourceStream("RpsObeGenerator.soal_template.docx"))
            using (FileStream f = File.Create(template)) s.CopyTo(f);
            using (ZipArchive zip = ZipFile.Open(template, ZipArchiveMode.Update))
            {
                XDocument d;
                using (Stream s = zip.GetEntry("word/document.xml").Open()) d = XDocument.Load(s);
                // AddFirst is needed because tblStyle must be the first child of tblPr in
                // WordprocessingML. Every table in the template is pointed at style id "5".
                foreach (XElement t in d.Descendants(W + "tblPr")) t.AddFirst(new XElement(W + "tblStyle", new XAttribute(W + "val", "5")));
                // Deleting the entry and creating it again replaces its bytes wholesale. Writing
                // into the opened old entry could leave stale bytes past the end of shorter XML.
                zip.GetEntry("word/document.xml").Delete();
                using (Stream s = zip.CreateEntry("word/document.xml").Open()) d.Save(s);
                // The new styles.xml defines exactly one table style, id "5", so the generator
                // must cope with a template that uses that id.
                using (Stream s = zip.CreateEntry("word/styles.xml").Open())
                    new XDocument(new XElement(W + "styles", new XAttribute(XNamespace.Xmlns + "w", W), new XElement(W + "style", new XAttribute(W + "type", "table"), new XAttribute(W + "styleId", "5"),
                        new XElement(W + "name", new XAttribute(W + "val", "Grid Table 5"))))).Save(s);
            }
            var rps = new RpsData();
            AiEngine.LoadPreset("Sastra & Bahasa Inggris (Creative Writing)", rps);
            NaskahSoalData naskah = SoalAiEngine.GenerateNaskahSoal(rps, "Ujian Tengah Semester (UTS)", "Senin, 1 Juni 2026", "08.00 - 09.40",
                "UPM Closed Book", "Esai / Uraian Analitis (OBE)", "Sedang (Standar C3-C4)", "Bahasa Indonesia", 5, false, "", "");
            // The working directory is saved so the finally block can restore it. Because tests
            // run one at a time, later tests otherwise keep resolving paths against a deleted
            // folder.
            string cwd = Environment.CurrentDirectory;
            string path = Temp(".docx");
            try
            {
                Environment.CurrentDirectory = dir;
                SoalDocxGenerator.GenerateDocx(naskah, path);
                List<string> ids;
                using (ZipArchive zip = ZipFile.OpenRead(path))
                using (Stream s = zip.GetEntry("word/styles.xml").Open())
                    ids = XDocument.Load(s).Descendants(W + "style").Select(e => (string)e.Attribute(W + "styleId")).ToList();
                List<string> used = ReadBody(path).Descendants(W + "tblStyle").Select(e => (string)e.Attribute(W + "val")).ToList();
                // Ids are checked by membership rather than equality to "5", so a renamed style
                // passes as long as styles.xml defines the id each table names.
                Assert.Equal(2, used.Count);
                foreach (string id in used) Assert.Contains(id, ids);
            }
            finally
            {
                Environment.CurrentDirectory = cwd;
                File.Delete(path);
                Directory.Delete(dir, true);
            }
        }

        // The kisi-kisi dialog's Word export: the blueprint that BtnKisiKisiSoal_Click attaches,
        // written by KisiKisiDocxGenerator.
        [Fact]
        public void KisiKisiDocxHasARowPerItem()
        {
            var rps = new RpsData();
            AiEngine.LoadPreset("Sastra & Bahasa Inggris (Creative Writing)", rps);
            NaskahSoalData naskah = SoalAiEngine.GenerateNaskahSoal(rps, "Ujian Tengah Semester (UTS)", "Senin, 1 Juni 2026", "08.00 - 09.40",
                "UPM Closed Book", "Esai / Uraian Analitis (OBE)", "Sedang (Standar C3-C4)", "Bahasa Indonesia", 5, false, "", "");
            // KisiKisiList must be set before the export, because the generator reads the rows
            // from naskah.
            naskah.KisiKisiList = SoalAiEngine.GenerateKisiKisi(naskah, rps);
            string path = Temp(".docx");
            try
            {
                KisiKisiDocxGenerator.GenerateDocx(naskah, rps, path);
                XElement body = ReadBody(path);
                // The second top-level table holds one row per blueprint item plus two more. Cells
                // 0 and 4 are compared exactly, with no CRLF normalisation.
                List<XElement> rows = body.Elements(W + "tbl").ElementAt(1).Elements(W + "tr").ToList();
                Assert.Equal(naskah.KisiKisiList.Count + 2, rows.Count);
                for (int i = 0; i < naskah.KisiKisiList.Count; i++)
                {
                    List<string> cells = rows[i + 1].Elements(W + "tc").Select(Text).ToList();
                    Assert.Equal(naskah.KisiKisiList[i].Nomor.ToString(), cells[0]);
                    Assert.Equal(naskah.KisiKisiList[i].IndikatorSoal, cells[4]);
                }
                // The body must still end with its section properties, where WordprocessingML
                // keeps page size and margins for the last section.
                Assert.NotNull(body.Element(W + "sectPr"));
            }
            finally { File.Delete(path); }
        }
    }
}
