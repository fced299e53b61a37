/*
 * Checks ExcelHelper's import and export by writing real files to fresh temp paths and reading
 * them back. Files are read either through ExcelHelper.LoadFile and ParseCpmkFromText, or by
 * opening the .xlsx as a zip and reading its XML parts directly. Cell turns one cell of one
 * worksheet part into a string that can be compared with what a user would see: a formula as
 * typed, with a leading "=", or else the cell's text. Since every test writes to its own Temp
 * path, tests share no files.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using RpsObeGenerator;
using Xunit;
using static RpsObe.Tests.FormDriver;

namespace RpsObe.Tests
{
    public class ExcelTests
    {
        /// <summary>
        /// Every element lookup in workbook and worksheet XML must be qualified with this
        /// namespace; unqualified names match nothing.
        /// </summary>
        static readonly XNamespace X = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";

        /// <summary>
        /// sheet is the N in "xl/worksheets/sheetN.xml"; the tests assume it follows the workbook's
        /// sheet order, so 1 is the first sheet listed. Returns null when no cell carries that
        /// reference.
        /// </summary>
        static string Cell(string xlsx, int sheet, string cellRef)
        {
            using (ZipArchive zip = ZipFile.OpenRead(xlsx))
            using (Stream s = zip.GetEntry("xl/worksheets/sheet" + sheet + ".xml").Open())
            {
                // Cells are found by their r attribute, not by position; a cell without r casts to
                // null and never matches.
                XElement c = XDocument.Load(s).Descendants(X + "c").FirstOrDefault(e => (string)e.Attribute("r") == cellRef);
                // The formula is checked first because a formula cell may also hold a cached
                // value, and c.Value would join both texts.
                return c == null ? null : c.Element(X + "f") != null ? "=" + (string)c.Element(X + "f") : c.Value;
            }
        }

        [Fact]
        public void TemplateImportsBackIntoCourseCplAndCpmk()
        {
            string path = Temp(".xlsx");
            ExcelHelper.CreateTemplateExcel(path);
            // The template's own sample rows are read back, so template and importer must agree on
            // sheet and header names.
            CurriculumPackage p = ExcelHelper.LoadFile(path);

            using (ZipArchive zip = ZipFile.OpenRead(path))
            using (Stream s = zip.GetEntry("xl/workbook.xml").Open())
                Assert.Equal(new[] { "Identitas_MK", "CPL_Prodi", "CPMK_Mapping" },
                    XDocument.Load(s).Descendants(X + "sheet").Select(e => (string)e.Attribute("name")));
            MkImportItem mk = Assert.Single(p.DaftarMK);
            // ToString format traced: code "IF101", name, then "(3 SKS, Sem 1)".
            Assert.Equal("IF101 - Algoritma dan Pemrograman (3 SKS, Sem 1)", mk.ToString());
            Assert.Equal("Nama Kaprodi, M.Kom.", mk.Kaprodi);
            // An empty description comes back as "", not null.
            Assert.Equal("", mk.DeskripsiMK);
            Assert.Equal("CPL 01", Assert.Single(p.DaftarCpl).Kode);
            CpmkImportItem cpmk = Assert.Single(p.DaftarCpmk);
            Assert.Equal(new[] { "IF101", "CPMK 1", "CPL 01" }, new[] { cpmk.KodeMK, cpmk.KodeCpmk, cpmk.CplTerkait });
        }

        [Fact]
        public void CsvWithSemicolonsAndQuotesImportsEverySection()
        {
            string path = Temp(".csv");
            // Semicolon-delimited: the quoted description holds both a ";" and a CRLF and must
            // stay one field, and the doubled quotes in the CPL row collapse to one. Each header
            // row starts a new section (courses, CPLs, CPMKs).
            File.WriteAllText(path,
                "Kode MK;Nama MK;Bobot SKS;Semester;Deskripsi MK\r\n" +
                "IF201;Basis Data;3;4;\"Model relasional; SQL\r\ndan normalisasi\"\r\n" +
                "IF202;Jaringan;x;;\r\n" +
                ";;;;\r\n" +
                "Kode CPL;Deskripsi CPL\r\nCPL 02;\"Menguasai \"\"konsep\"\" data\"\r\n" +
                "Kode MK;Kode CPMK;Deskripsi CPMK;CPL Terkait\r\nIF201;CPMK 1;Merancang skema;CPL 02\r\n");
            CurriculumPackage p = ExcelHelper.LoadFile(path);

            // Two courses, because the all-empty ";;;;" row is skipped rather than read as a
            // course.
            Assert.Equal(2, p.DaftarMK.Count);
            Assert.Equal("IF201 - Basis Data (3 SKS, Sem 4)", p.DaftarMK[0].ToString());
            Assert.Equal("Model relasional; SQL\r\ndan normalisasi", p.DaftarMK[0].DeskripsiMK);
            // "x" for SKS and an empty semester fall back to 2 SKS and semester 1.
            Assert.Equal("IF202 - Jaringan (2 SKS, Sem 1)", p.DaftarMK[1].ToString());
            Assert.Equal("Menguasai \"konsep\" data", Assert.Single(p.DaftarCpl).Deskripsi);
            Assert.Equal("Merancang skema", Assert.Single(p.DaftarCpmk).Deskripsi);
        }

        [Fact]
        public void CpmkFileWithoutCourseColumnGivesEmptyCodesNotNull()
        {
            string path = Temp(".txt");
            // Tab-separated .txt whose CPMK section has no "Kode MK" column.
            File.WriteAllText(path, "Kode CPMK\tDeskripsi\tCPL Terkait\nCPMK 1\tMenganalisis data\tCPL 03\n");
            CpmkImportItem it = Assert.Single(ExcelHelper.LoadFile(path).DaftarCpmk);

            Assert.Equal("", it.KodeMK);
            // An empty code matches any course name at index 0, while IndexOf with a null argument
            // would throw.
            Assert.Equal(0, "Basis Data".IndexOf(it.KodeMK, System.StringComparison.OrdinalIgnoreCase));
            Assert.Equal("CPL 03", it.CplTerkait);
        }

        [Fact]
        public void FileWithoutKnownHeadersGivesEmptyPackage()
        {
            string path = Temp(".csv");
            // No recognised header, so every list stays empty and nothing throws.
            File.WriteAllText(path, "Nama,Nilai\nBudi,80\n");
            CurriculumPackage p = ExcelHelper.LoadFile(path);

            Assert.Empty(p.DaftarMK);
            Assert.Empty(p.DaftarCpl);
            Assert.Empty(p.DaftarCpmk);
        }

        [Fact]
        public void XlsxWithSharedStringsAndSkippedCellsIsRead()
        {
            string path = Temp(".xlsx");
            // A bare workbook with only a shared-string table and one sheet. Cells of type "s"
            // hold indices into the table: 0 "Kode CPL", 1 "Deskripsi CPL" split over two runs
            // that must be joined, 2 "CPL 07", 3 "Etika".
            using (ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                using (StreamWriter w = new StreamWriter(zip.CreateEntry("xl/sharedStrings.xml").Open()))
                    w.Write("<sst xmlns=\"" + X + "\"><si><t>Kode CPL</t></si><si><r><t>Deskripsi </t></r><r><t>CPL</t></r></si><si><t>CPL 07</t></si><si><t>Etika</t></si></sst>");
                // Data starts at B2 and column C is skipped, so the reader must place cells by
                // their reference: headers in row 2 sit in columns B and D, and row 3 is the
                // single CPL.
                using (StreamWriter w = new StreamWriter(zip.CreateEntry("xl/worksheets/sheet1.xml").Open()))
                    w.Write("<worksheet xmlns=\"" + X + "\"><sheetData><row r=\"2\"><c r=\"B2\" t=\"s\"><v>0</v></c><c r=\"D2\" t=\"s\"><v>1</v></c></row>" +
                        "<row r=\"3\"><c r=\"B3\" t=\"s\"><v>2</v></c><c r=\"D3\" t=\"s\"><v>3</v></c></row></sheetData></worksheet>");
            }
            CplItem cpl = Assert.Single(ExcelHelper.LoadFile(path).DaftarCpl);

            Assert.Equal("CPL 07", cpl.Kode);
            Assert.Equal("Etika", cpl.Deskripsi);
        }

        [Fact]
        public void PastedExcelRowsBecomeCpmkItems()
        {
            // Pasted grid text: the quoted description with a CRLF stays one cell, and the last
            // row, which holds only tabs, is dropped, leaving two items.
            var items = ExcelHelper.ParseCpmkFromText(
                "Kode MK\tKode CPMK\tDeskripsi\tCPL Terkait\r\n" +
                "IF101\tCPMK 1\t\"Menjelaskan\r\nalgoritma\"\tCPL 01\r\n" +
                "IF101\tCPMK 2\tMenulis program\tCPL 01, CPL 02\r\n\t\t\t\r\n");

            Assert.Equal(2, items.Count);
            Assert.Equal(new[] { "CPMK 1", "Menjelaskan\r\nalgoritma", "CPL 01" }, new[] { items[0].Kode, items[0].Deskripsi, items[0].CplTerkait });
            Assert.Equal("CPL 01, CPL 02", items[1].CplTerkait);
            // A two-column paste with no header is read as code, then description.
            Assert.Equal("Menulis program", ExcelHelper.ParseCpmkFromText("CPMK 3\tMenulis program")[0].Deskripsi);
        }

        [Fact]
        public void PastedTextThatIsNoTableGivesNothing()
        {
            // Text without tabs is not treated as a table, so nothing is returned.
            Assert.Empty(ExcelHelper.ParseCpmkFromText("CPMK 1 Mampu menjelaskan algoritma\r\nCPMK 2 Mampu menulis program"));
        }

        [Fact]
        public void GradingSheetFormulasFollowWeightsAndCplLinks()
        {
            RpsData rps = new RpsData();
            rps.CplList.Add(new CplItem("CPL 01", "Satu"));
            rps.CplList.Add(new CplItem("CPL 02", "Dua"));
            rps.CplList.Add(new CplItem("CPL 03", "Tanpa CPMK"));
            rps.CpmkList.Add(new CpmkItem("CPMK 1", "A", "CPL 01"));
            // Lowercase "cpl 01" and the ";" list both have to link CPMK 2 to CPL 01 and CPL 02.
            // CPL 03 has no CPMK.
            rps.CpmkList.Add(new CpmkItem("CPMK 2", "B", "cpl 01; CPL 02"));
            // Column B of the weight sheet holds the assessment share (40 and 60). C and D hold
            // the per-CPMK weights (Tugas 30/10, UAS 20/40), and row 4 sums them (C4 = 50, D4 =
            // 50).
            rps.BobotPenilaianList.Add(new BobotItem("Tugas", 40, 30, 10));
            rps.BobotPenilaianList.Add(new BobotItem("UAS", 60, 20, 40));
            string path = Temp(".xlsx");
            ExcelHelper.ExportObeAssessmentSheet(path, rps);

            using (ZipArchive zip = ZipFile.OpenRead(path))
            using (Stream s = zip.GetEntry("xl/workbook.xml").Open())
                Assert.Equal(new[] { "Penilaian_Mahasiswa", "Matriks_Bobot_OBE", "Ketercapaian_CPL" },
                    XDocument.Load(s).Descendants(X + "sheet").Select(e => (string)e.Attribute("name")));
            Assert.Equal("Tugas (40%)", Cell(path, 1, "D1"));
            // Final score: scores 80 and 70 give (80*40 + 70*60)/100 = 74; with no score in the
            // row the cell stays blank.
            Assert.Equal("=IF(COUNT(D2:E2)=0,\"\",ROUND((D2*Matriks_Bobot_OBE!$B$2+E2*Matriks_Bobot_OBE!$B$3)/100,2))", Cell(path, 1, "F2"));
            // CPMK 2 score for the same student: (80*10 + 70*40)/50 = 72; IFERROR covers a zero
            // column total.
            Assert.Equal("=IF(COUNT(D3:E3)=0,\"\",IFERROR(ROUND((D3*Matriks_Bobot_OBE!$D$2+E3*Matriks_Bobot_OBE!$D$3)/Matriks_Bobot_OBE!$D$4,2),\"\"))", Cell(path, 1, "H3"));
            // Student rows are 2 to 41 (40 rows), and row 42 averages them.
            Assert.Equal("=IFERROR(ROUND(AVERAGE(F2:F41),2),\"\")", Cell(path, 1, "F42"));
            Assert.Equal("30", Cell(path, 2, "C2"));
            Assert.Equal("=SUM(D2:D3)", Cell(path, 2, "D4"));
            // CPL 01 takes both CPMKs, each weighted by its column total from row 4.
            Assert.Equal("=IF(Penilaian_Mahasiswa!F2=\"\",\"\",IFERROR(ROUND((Penilaian_Mahasiswa!G2*Matriks_Bobot_OBE!$C$4+Penilaian_Mahasiswa!H2*Matriks_Bobot_OBE!$D$4)/(Matriks_Bobot_OBE!$C$4+Matriks_Bobot_OBE!$D$4),2),\"\"))", Cell(path, 3, "D2"));
            // CPL 02 takes only CPMK 2, so its divisor is D4 alone.
            Assert.Contains("Penilaian_Mahasiswa!H2*Matriks_Bobot_OBE!$D$4)/(Matriks_Bobot_OBE!$D$4)", Cell(path, 3, "E2"));
            // A CPL with no linked CPMK gets "-" instead of a formula.
            Assert.Equal("-", Cell(path, 3, "F2"));
            // The class average in row 42 is compared with row 43's value.
            Assert.Equal("=IF(D42=\"\",\"\",IF(D42>=D43,\"Tercapai\",\"Belum Tercapai\"))", Cell(path, 3, "D44"));
        }
    }
}
