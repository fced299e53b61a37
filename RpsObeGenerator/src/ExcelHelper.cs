/*
 * Reads and writes the course spreadsheets using only zip and XML classes. An .xlsx is treated as
 * a zip of SpreadsheetML parts, which are assembled as strings on write and queried with XPath on
 * read. LoadFile turns every table from ReadTables (one per worksheet, or one per delimited text
 * file) into course, CPL and CPMK items: HeaderOf finds header rows and Get reads cells by column
 * name. ParseCpmkFromText applies the same header logic to pasted text split by SplitRows.
 * CreateTemplateExcel and ExportObeAssessmentSheet build rows of strings, ints and Fx formulas for
 * WriteXlsx, which writes each row from column A and takes cell references from Col.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security;
using System.Text;
using System.Xml;

namespace RpsObeGenerator
{
    public static class ExcelHelper
    {
        /// <summary>
        /// SpreadsheetML element namespace; written parts declare it as their default namespace,
        /// and LoadXml binds it to the x prefix for reading.
        /// </summary>
        private const string MainNs = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
        /// <summary>
        /// Relationships namespace, used for the r:id attribute on sheets and as the base of every
        /// relationship Type written.
        /// </summary>
        private const string RelNs = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
        /// <summary>
        /// Student rows per per-student sheet: rows 2 through 41, so the class average row is 42.
        /// </summary>
        private const int JumlahMahasiswa = 40;

        /// <summary>A formula cell; the text is written into &lt;f&gt; without the leading "=".</summary>
        private class Fx
        {
            public string F;
            public Fx(string f) { F = f; }
        }

        /// <summary>
        /// Writes the import template: sheets Identitas_MK, CPL_Prodi and CPMK_Mapping, each a bold
        /// header row with the columns LoadFile reads back and one example row.
        /// </summary>
        public static void CreateTemplateExcel(string path)
        {
            // Each list is one sheet and each array one row starting at column A; the ints 3 and 1
            // become numeric cells, and the empty description writes no cell at all.
            WriteXlsx(path, new[] { "Identitas_MK", "CPL_Prodi", "CPMK_Mapping" }, new[]
            {
                new List<object[]>
                {
                    new object[] { "Kode MK", "Nama MK", "Rumpun MK", "Bobot SKS", "Semester", "Fakultas", "Program Studi",
                        "Dosen Pengembang", "NIDN Pengembang", "Koordinator RMK", "Kaprodi", "NIDN Kaprodi", "Deskripsi MK" },
                    new object[] { "IF101", "Algoritma dan Pemrograman", "Mata Kuliah Inti Prodi", 3, 1, "Fakultas Teknik", "Informatika",
                        "Nama Dosen, M.Kom.", "0012345678", "Nama Koordinator, M.T.", "Nama Kaprodi, M.Kom.", "0087654321", "" }
                },
                new List<object[]>
                {
                    new object[] { "Kode CPL", "Deskripsi CPL" },
                    new object[] { "CPL 01", "Mampu menerapkan pemikiran logis, kritis, sistematis, dan inovatif dalam bidang keahliannya." }
                },
                new List<object[]>
                {
                    new object[] { "Kode MK", "Kode CPMK", "Deskripsi CPMK", "CPL Terkait" },
                    new object[] { "IF101", "CPMK 1", "Mampu menjelaskan konsep dasar algoritma dan menuliskannya dalam bahasa pemrograman.", "CPL 01" }
                }
            });
        }

        /// <summary>
        /// Reads every sheet of an .xlsx, or a .csv/.txt (tab, ';' or ',' separated), as tables.
        /// A row holding "Kode CPMK" starts CPMK rows, one holding "Kode CPL" CPL rows, one holding
        /// "Kode MK" or "Nama MK" course rows; the rows below it are read by those column names.
        /// Missing columns give "", and SKS/semester keep their defaults when they do not parse.
        /// </summary>
        public static CurriculumPackage LoadFile(string path)
        {
            CurriculumPackage pkg = new CurriculumPackage();
            foreach (List<List<string>> table in ReadTables(path))
            {
                // kind and cols are reset for each table, so a sheet's rows are read only under a
                // header found earlier in that same sheet. Rows above its first header are
                // ignored.
                string kind = null;
                Dictionary<string, int> cols = null;
                foreach (List<string> row in table)
                {
                    Dictionary<string, int> h = HeaderOf(row);
                    // CPMK is tested first because a CPMK header also holds Kode MK. The
                    // template's CPMK_Mapping header (kodemk, kodecpmk, deskripsicpmk, cplterkait)
                    // therefore gives "cpmk", not "mk". Each later header row switches kind and
                    // columns.
                    string headerKind = h.ContainsKey("kodecpmk") ? "cpmk" : h.ContainsKey("kodecpl") ? "cpl" : (h.ContainsKey("kodemk") || h.ContainsKey("namamk")) ? "mk" : null;
                    if (headerKind != null) { kind = headerKind; cols = h; continue; }
                    // A data row is kept only when its code or name cell is non-empty, so blank
                    // rows drop out. Get is reached only after a header has set cols, because kind
                    // is still null before that.
                    if (kind == "mk" && (Get(row, cols, "kodemk") + Get(row, cols, "namamk")).Length > 0)
                    {
                        MkImportItem mk = new MkImportItem
                        {
                            KodeMK = Get(row, cols, "kodemk"), NamaMK = Get(row, cols, "namamk"), RumpunMK = Get(row, cols, "rumpunmk"),
                            Fakultas = Get(row, cols, "fakultas"), ProgramStudi = Get(row, cols, "programstudi", "prodi"),
                            DosenPengembang = Get(row, cols, "dosenpengembang"), NidnPengembang = Get(row, cols, "nidnpengembang"),
                            KoordinatorRmk = Get(row, cols, "koordinatorrmk"), Kaprodi = Get(row, cols, "kaprodi"),
                            NidnKaprodi = Get(row, cols, "nidnkaprodi"), DeskripsiMK = Get(row, cols, "deskripsimk")
                        };
                        int n;
                        // A failed parse, e.g. "3 SKS" or an empty cell, leaves the item's
                        // default. "sks" is used as the column when "bobotsks" is absent.
                        if (int.TryParse(Get(row, cols, "bobotsks", "sks"), out n)) mk.BobotSKS = n;
                        if (int.TryParse(Get(row, cols, "semester"), out n)) mk.Semester = n;
                        pkg.DaftarMK.Add(mk);
                    }
                    else if (kind == "cpl" && (Get(row, cols, "kodecpl") + Get(row, cols, "deskripsicpl", "deskripsi")).Length > 0)
                    {
                        pkg.DaftarCpl.Add(new CplItem(Get(row, cols, "kodecpl"), Get(row, cols, "deskripsicpl", "deskripsi")));
                    }
                    else if (kind == "cpmk" && (Get(row, cols, "kodecpmk") + Get(row, cols, "deskripsicpmk", "deskripsi")).Length > 0)
                    {
                        // The course code and linked CPL stay text here. A "Kode CPL" column is
                        // used for the link when "CPL Terkait" is absent.
                        pkg.DaftarCpmk.Add(new CpmkImportItem
                        {
                            KodeMK = Get(row, cols, "kodemk"), KodeCpmk = Get(row, cols, "kodecpmk"),
                            Deskripsi = Get(row, cols, "deskripsicpmk", "deskripsi"), CplTerkait = Get(row, cols, "cplterkait", "kodecpl")
                        });
                    }
                }
            }
            return pkg;
        }

        /// <summary>
        /// Reads tab-separated rows as Excel copies them: code, description, linked CPL, or the
        /// columns a "Kode CPMK" header row names. Lines with no tab are not table rows and are
        /// skipped, so text that is not a table gives an empty list.
        /// </summary>
        public static List<CpmkItem> ParseCpmkFromText(string text)
        {
            List<CpmkItem> list = new List<CpmkItem>();
            // Without a header row the first three cells are code, description and CPL, e.g. "CPMK
            // 1<tab>Menjelaskan...<tab>CPL 01".
            Dictionary<string, int> cols = new Dictionary<string, int> { { "kodecpmk", 0 }, { "deskripsi", 1 }, { "cplterkait", 2 } };
            foreach (List<string> row in SplitRows(text ?? "", '\t'))
            {
                // A line with no tab splits into one cell, and so does the empty line after a
                // trailing newline; both are skipped.
                if (row.Count < 2) continue;
                Dictionary<string, int> h = HeaderOf(row);
                // A header row replaces the column map for the rows after it and is not added
                // itself; its names use the same fallbacks as LoadFile.
                if (h.ContainsKey("kodecpmk")) { cols = h; continue; }
                string kode = Get(row, cols, "kodecpmk"), desk = Get(row, cols, "deskripsicpmk", "deskripsi");
                if (kode.Length > 0 || desk.Length > 0) list.Add(new CpmkItem(kode, desk, Get(row, cols, "cplterkait", "kodecpl")));
            }
            return list;
        }

        /// <summary>
        /// Writes the grading workbook. Matriks_Bobot_OBE holds the plan's weights (a row per
        /// assessment, a column per CPMK, a total row and the linked CPL). Penilaian_Mahasiswa has
        /// a score column per assessment for each student; the final mark is the sum of score x
        /// weight / 100 and each CPMK attainment is the score average weighted by that CPMK's
        /// share of each assessment. Ketercapaian_CPL gives each student's CPL attainment, the CPMK
        /// attainments of the CPMK linked to it weighted by their totals, with class average,
        /// target and status.
        /// </summary>
        public static void ExportObeAssessmentSheet(string path, RpsData rps)
        {
            List<BobotItem> bobot = rps.BobotPenilaianList;
            List<CpmkItem> cpmk = rps.CpmkList;
            // Positions used by every formula. The Matriks total row is tot = nb + 2, after the
            // header and nb assessment rows. Students fill rows 2 to last = 41, and avg = 42 is
            // the row after them. With nb = 2: Matriks rows 2-3 are assessments and row 4 holds
            // the totals.
            int nb = bobot.Count, nc = cpmk.Count, tot = nb + 2, last = JumlahMahasiswa + 1, avg = JumlahMahasiswa + 2;
            const string M = "Matriks_Bobot_OBE!", P = "Penilaian_Mahasiswa!";
            // Nilai Akhir follows No, NIM, Nama and the nb score columns. With nb = 2 the scores
            // are D and E, akhir is F, and the CPMK attainments start at G.
            string akhir = Col(3 + nb);

            List<object[]> matriks = new List<object[]>();
            matriks.Add(new object[] { "Bentuk Penilaian", "Bobot (%)" }.Concat(cpmk.Select(c => (object)c.Kode)).ToArray());
            // One row per assessment: its name, total weight, then GetCpmkVal(k) for k = 1..nc,
            // one share per CPMK column.
            foreach (BobotItem b in bobot)
                matriks.Add(new object[] { b.BentukPenilaian, b.BobotTotal }.Concat(Enumerable.Range(1, nc).Select(k => (object)b.GetCpmkVal(k))).ToArray());
            // Sums column B (weights) through the last CPMK column over the assessment rows, e.g.
            // SUM(C2:C3) for the first CPMK when nb = 2. The student and CPL formulas divide by
            // these totals.
            matriks.Add(new object[] { "Total" }.Concat(Enumerable.Range(1, nc + 1).Select(k => (object)new Fx("SUM(" + Col(k) + "2:" + Col(k) + (nb + 1) + ")"))).ToArray());
            matriks.Add(new object[] { "CPL Terkait", "" }.Concat(cpmk.Select(c => (object)c.CplTerkait)).ToArray());

            List<object[]> nilai = new List<object[]>();
            // Score headers carry the weight, e.g. "UTS (60%)", then Nilai Akhir and one "Capaian"
            // column per CPMK.
            nilai.Add(new object[] { "No", "NIM", "Nama Mahasiswa" }.Concat(bobot.Select(b => (object)(b.BentukPenilaian + " (" + b.BobotTotal + "%)")))
                .Concat(new object[] { "Nilai Akhir" }).Concat(cpmk.Select(c => (object)("Capaian " + c.Kode))).ToArray());
            for (int r = 2; r <= last; r++)
            {
                // Prefix that keeps a student's computed cells blank while the row's score cells D
                // through the last score column hold no number. The formula appended after it
                // supplies the closing parenthesis of this IF.
                string kosong = "IF(COUNT(D" + r + ":" + Col(2 + nb) + r + ")=0,\"\",";
                // jumlah(k) multiplies each score by its assessment row in Matriks column k, using
                // absolute references. k = 1 is the weight column B and k >= 2 is a CPMK column.
                // For r = 2, nb = 2, k = 2: (D2*Matriks_Bobot_OBE!$C$2+E2*Matriks_Bobot_OBE!$C$3).
                Func<int, string> jumlah = k => "(" + string.Join("+", Enumerable.Range(0, nb).Select(j => Col(3 + j) + r + "*" + M + "$" + Col(k) + "$" + (j + 2))) + ")";
                // NIM, Nama and the nb score cells are null, so no cell is written there and the
                // user types them. Example: Tugas 40% with CPMK 1 share 20, UTS 60% with share 30,
                // scores 80 and 90. Nilai Akhir is (80*40+90*60)/100 = 86 and CPMK 1 is
                // (80*20+90*30)/50 = 86. A zero CPMK total makes the division fail, which IFERROR
                // shows as blank.
                nilai.Add(new object[] { r - 1, null, null }.Concat(new object[nb])
                    .Concat(new object[] { new Fx(kosong + "ROUND(" + jumlah(1) + "/100,2))") })
                    .Concat(Enumerable.Range(2, nc).Select(k => (object)new Fx(kosong + "IFERROR(ROUND(" + jumlah(k) + "/" + M + "$" + Col(k) + "$" + tot + ",2),\"\"))"))).ToArray());
            }
            // Averages start at column D and cover nb + 1 + nc columns: scores, Nilai Akhir and
            // CPMK attainments.
            nilai.Add(new object[] { null, null, "Rata-rata Kelas" }.Concat(Enumerable.Range(3, nb + 1 + nc).Select(k => (object)Rerata(k))).ToArray());

            List<object[]> cpl = new List<object[]>();
            // For each CPL, the 0-based indexes of the CPMK whose CplTerkait names its code. The
            // text is split on ',', ';', '/' and '&' and compared trimmed and case-insensitively,
            // so "cpl 01; CPL 02" links to both CPL 01 and CPL 02.
            List<List<int>> terkait = rps.CplList.Select(l => Enumerable.Range(0, nc).Where(k => (cpmk[k].CplTerkait ?? "").Split(',', ';', '/', '&')
                .Any(s => string.Equals(s.Trim(), (l.Kode ?? "").Trim(), StringComparison.OrdinalIgnoreCase))).ToList()).ToList();
            cpl.Add(new object[] { "No", "NIM", "Nama Mahasiswa" }.Concat(rps.CplList.Select(l => (object)l.Kode)).ToArray());
            // Each CPL cell averages the student's linked CPMK attainments, weighted by those
            // CPMK's Matriks totals. With CPMK 1 at 86 (total 50) and CPMK 2 at 70 (total 30):
            // (86*50+70*30)/(50+30) = 80. The cell stays blank while Nilai Akhir is blank, and a
            // CPL with no linked CPMK shows "-".
            for (int r = 2; r <= last; r++)
            {
                // NIM and name mirror Penilaian_Mahasiswa and stay blank while the source is
                // blank, so names typed there appear here.
                cpl.Add(new object[] { r - 1, new Fx("IF(" + P + "B" + r + "=\"\",\"\"," + P + "B" + r + ")"), new Fx("IF(" + P + "C" + r + "=\"\",\"\"," + P + "C" + r + ")") }
                    .Concat(terkait.Select(t => t.Count == 0 ? (object)"-" : new Fx("IF(" + P + akhir + r + "=\"\",\"\",IFERROR(ROUND(("
                        + string.Join("+", t.Select(k => P + Col(4 + nb + k) + r + "*" + M + "$" + Col(2 + k) + "$" + tot)) + ")/("
                        + string.Join("+", t.Select(k => M + "$" + Col(2 + k) + "$" + tot)) + "),2),\"\"))"))).ToArray());
            }
            // Summary rows after the students: average at row 42 (avg), target 70 at row 43,
            // status at row 44. The Status formula addresses the first two as avg and avg + 1, so
            // this row order must stay.
            cpl.Add(new object[] { null, null, "Rata-rata Kelas" }.Concat(terkait.Select((t, i) => (object)Rerata(3 + i))).ToArray());
            cpl.Add(new object[] { null, null, "Target Minimal" }.Concat(terkait.Select(t => (object)70)).ToArray());
            cpl.Add(new object[] { null, null, "Status" }.Concat(terkait.Select((t, i) => (object)new Fx("IF(" + Col(3 + i) + avg + "=\"\",\"\",IF("
                + Col(3 + i) + avg + ">=" + Col(3 + i) + (avg + 1) + ",\"Tercapai\",\"Belum Tercapai\"))"))).ToArray());
            cpl.Add(new object[] { null, null, "CPMK Terkait" }.Concat(terkait.Select(t => (object)string.Join(", ", t.Select(k => cpmk[k].Kode)))).ToArray());
            cpl.Add(new object[] { null, null, "Deskripsi CPL" }.Concat(rps.CplList.Select(l => (object)l.Deskripsi)).ToArray());

            // These sheet names must equal the M and P prefixes inside the formulas.
            WriteXlsx(path, new[] { "Penilaian_Mahasiswa", "Matriks_Bobot_OBE", "Ketercapaian_CPL" }, new[] { nilai, matriks, cpl });
        }

        /// <summary>Class average of column k (0-based) over the student rows, blank while no row has a value.</summary>
        private static Fx Rerata(int k)
        {
            // AVERAGE skips the "" text that student formulas return; with no numbers at all it
            // errors, and IFERROR turns that into blank.
            return new Fx("IFERROR(ROUND(AVERAGE(" + Col(k) + "2:" + Col(k) + (JumlahMahasiswa + 1) + "),2),\"\")");
        }

        /// <summary>Column letters of a 0-based column index: 0 is A, 26 is AA.</summary>
        private static string Col(int i)
        {
            // Bijective base 26: the last letter is i % 26 and the prefix encodes i / 26 - 1. So
            // 27 gives "A" + "B" = "AB", 51 gives "AZ" and 52 gives "BA".
            return (i >= 26 ? Col(i / 26 - 1) : "") + (char)('A' + i % 26);
        }

        /// <summary>Maps each non-empty cell, lower-cased with only letters and digits kept, to its index.</summary>
        private static Dictionary<string, int> HeaderOf(List<string> row)
        {
            Dictionary<string, int> h = new Dictionary<string, int>();
            for (int i = 0; i < row.Count; i++)
            {
                // "Kode MK" and "KODE_MK" both give "kodemk", and "Bobot (%)" gives "bobot". Every
                // row passes through here, data rows included. The first cell wins when two cells
                // give the same key.
                string key = new string(row[i].ToLowerInvariant().Where(char.IsLetterOrDigit).ToArray());
                if (key.Length > 0 && !h.ContainsKey(key)) h[key] = i;
            }
            return h;
        }

        /// <summary>The cell under the first of keys the header has; "" when none is there.</summary>
        private static string Get(List<string> row, Dictionary<string, int> cols, params string[] keys)
        {
            foreach (string key in keys)
            {
                int i;
                // A key present in the header but past the end of a short row gives "", since
                // trailing empty cells may be missing.
                if (cols.TryGetValue(key, out i)) return i < row.Count ? row[i] : "";
            }
            return "";
        }

        /// <summary>
        /// Splits delimited text into rows of trimmed cells. Double quotes enclose cells holding the
        /// separator or line breaks, and "" inside them is one quote.
        /// </summary>
        private static List<List<string>> SplitRows(string text, char sep)
        {
            List<List<string>> rows = new List<List<string>>();
            List<string> row = new List<string>();
            StringBuilder cell = new StringBuilder();
            // True between an opening quote and its closing quote; separators and line breaks in
            // that span stay in the cell.
            bool quoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                char ch = text[i];
                // A quote opens a quoted cell only when only whitespace precedes it in the cell. A
                // quote in the middle of a cell is ordinary text.
                if (quoted)
                {
                    // Inside quotes, a doubled quote appends one quote and skips the second. A
                    // single quote ends the quoted part, and any later characters still join the
                    // same cell.
                    if (ch != '"') cell.Append(ch);
                    else if (i + 1 < text.Length && text[i + 1] == '"') cell.Append(text[++i]);
                    else quoted = false;
                }
                else if (ch == '"' && cell.ToString().Trim().Length == 0) { cell.Length = 0; quoted = true; }
                else if (ch == sep) { row.Add(cell.ToString().Trim()); cell.Length = 0; }
                else if (ch == '\r' || ch == '\n')
                {
                    // CRLF counts as one break; a lone CR or LF also ends the row.
                    if (ch == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
                    row.Add(cell.ToString().Trim()); cell.Length = 0;
                    rows.Add(row);
                    row = new List<string>();
                }
                else cell.Append(ch);
            }
            // The text after the last break always forms a final row. Empty text therefore gives
            // one row with one empty cell, and a trailing newline adds such a row.
            row.Add(cell.ToString().Trim());
            rows.Add(row);
            return rows;
        }

        /// <summary>
        /// An .xlsx gives one table per worksheet, with shared and inline strings resolved and each
        /// cell placed by its reference. Any other file is delimited text: tab when the first line
        /// has one, else ';' when it has more of them than ',', else ','.
        /// </summary>
        private static List<List<List<string>>> ReadTables(string path)
        {
            List<List<List<string>>> tables = new List<List<List<string>>>();
            if (!string.Equals(Path.GetExtension(path), ".xlsx", StringComparison.OrdinalIgnoreCase))
            {
                string text = File.ReadAllText(path);
                // Only the first line picks the separator. "Kode;Deskripsi, panjang" has one ';'
                // and one ',', and a tie goes to ','.
                string first = text.Split('\n')[0];
                char sep = first.Contains('\t') ? '\t' : first.Count(c => c == ';') > first.Count(c => c == ',') ? ';' : ',';
                tables.Add(SplitRows(text, sep));
                return tables;
            }
            using (ZipArchive zip = ZipFile.OpenRead(path))
            {
                // A shared string's position in this list is the index that t="s" cells store.
                List<string> shared = new List<string>();
                XmlNamespaceManager ns = null;
                ZipArchiveEntry sst = zip.GetEntry("xl/sharedStrings.xml");
                if (sst != null)
                {
                    XmlDocument doc = LoadXml(sst, out ns);
                    foreach (XmlNode si in doc.SelectNodes("//x:si", ns))
                        shared.Add(string.Concat(si.SelectNodes("x:t | x:r/x:t", ns).Cast<XmlNode>().Select(t => t.InnerText)));
                }
                // Every worksheet part becomes one table, in zip entry order.
                foreach (ZipArchiveEntry entry in zip.Entries.Where(e => e.FullName.StartsWith("xl/worksheets/") && e.FullName.EndsWith(".xml")))
                {
                    List<List<string>> table = new List<List<string>>();
                    XmlDocument doc = LoadXml(entry, out ns);
                    foreach (XmlNode rowNode in doc.SelectNodes("//x:sheetData/x:row", ns))
                    {
                        List<string> row = new List<string>();
                        foreach (XmlElement c in rowNode.SelectNodes("x:c", ns))
                        {
                            string r = c.GetAttribute("r");
                            int col = 0;
                            // The reference's letters give a 1-based column: "C5" gives 3 and
                            // "AB7" gives 1*26+2 = 28.
                            foreach (char ch in r.TakeWhile(char.IsLetter)) col = col * 26 + (char.ToUpperInvariant(ch) - 'A' + 1);
                            while (row.Count < (r.Length > 0 ? col - 1 : row.Count)) row.Add("");
                            XmlNode v = c.SelectSingleNode("x:v", ns);
                            string t = c.GetAttribute("t");
                            string val = t == "inlineStr" ? string.Concat(c.SelectNodes("x:is/x:t | x:is/x:r/x:t", ns).Cast<XmlNode>().Select(n => n.InnerText))
                                : v == null ? "" : t == "s" ? shared[int.Parse(v.InnerText)] : v.InnerText;
                            row.Add(val.Trim());
                        }
                        table.Add(row);
                    }
                    tables.Add(table);
                }
            }
            return tables;
        }

        /// <summary>
        /// Loads one zip part as XML and returns a manager binding x to the SpreadsheetML
        /// namespace; every XPath in ReadTables relies on that prefix.
        /// </summary>
        private static XmlDocument LoadXml(ZipArchiveEntry entry, out XmlNamespaceManager ns)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, DTDs or external entities referenced by the part are not fetched.
            doc.XmlResolver = null;
            using (Stream s = entry.Open()) doc.Load(s);
            ns = new XmlNamespaceManager(doc.NameTable);
            ns.AddNamespace("x", MainNs);
            return doc;
        }

        /// <summary>
        /// Writes a workbook of the given sheets with inline strings, numbers and formulas; the first
        /// row of each sheet is bold. Formulas carry no cached value and are computed on opening.
        /// </summary>
        private static void WriteXlsx(string path, string[] names, List<object[]>[] sheets)
        {
            using (FileStream fs = new FileStream(path, FileMode.Create))
            using (ZipArchive zip = new ZipArchive(fs, ZipArchiveMode.Create))
            {
                // Defaults for .rels and .xml plus overrides for the workbook and styles; the loop
                // adds one worksheet override per sheet.
                StringBuilder types = new StringBuilder("<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/><Override PartName=\"/xl/workbook.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml\"/><Override PartName=\"/xl/styles.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.styles+xml\"/>");
                StringBuilder wb = new StringBuilder("<workbook xmlns=\"" + MainNs + "\" xmlns:r=\"" + RelNs + "\"><sheets>");
                StringBuilder rels = new StringBuilder("<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">");
                // Sheets count from 1: part sheet{i}.xml, sheetId i and relationship rId{i} belong
                // together. The styles relationship takes the next id after the loop.
                for (int i = 1; i <= names.Length; i++)
                {
                    types.Append("<Override PartName=\"/xl/worksheets/sheet" + i + ".xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml\"/>");
                    wb.Append("<sheet name=\"" + names[i - 1] + "\" sheetId=\"" + i + "\" r:id=\"rId" + i + "\"/>");
                    rels.Append("<Relationship Id=\"rId" + i + "\" Type=\"" + RelNs + "/worksheet\" Target=\"worksheets/sheet" + i + ".xml\"/>");
                    // One column range gives width 22 to columns 1 through the widest row's
                    // length.
                    StringBuilder sheet = new StringBuilder("<worksheet xmlns=\"" + MainNs + "\"><cols><col min=\"1\" max=\"" + Math.Max(1, sheets[i - 1].Max(r => r.Length)) + "\" width=\"22\" customWidth=\"1\"/></cols><sheetData>");
                    for (int r = 0; r < sheets[i - 1].Count; r++)
                    {
                        sheet.Append("<row r=\"" + (r + 1) + "\">");
                        object[] cells = sheets[i - 1][r];
                        for (int c = 0; c < cells.Length; c++)
                        {
                            // Row 0 gets style 1, the bold cellXfs entry in styles.xml. References
                            // come from Col, matching what ReadTables parses.
                            string at = "<c r=\"" + Col(c) + (r + 1) + "\"" + (r == 0 ? " s=\"1\"" : "");
                            Fx fx = cells[c] as Fx;
                            // Only Fx, int and non-empty string values produce a <c>; null, "" and
                            // other types write no cell. Text goes in as inline strings, so no
                            // sharedStrings part is needed, and both text and formulas are
                            // XML-escaped.
                            if (fx != null) sheet.Append(at + "><f>" + SecurityElement.Escape(fx.F) + "</f></c>");
                            else if (cells[c] is int) sheet.Append(at + "><v>" + ((int)cells[c]).ToString(CultureInfo.InvariantCulture) + "</v></c>");
                            else if (!string.IsNullOrEmpty(cells[c] as string)) sheet.Append(at + " t=\"inlineStr\"><is><t>" + SecurityElement.Escape((string)cells[c]) + "</t></is></c>");
                        }
                        sheet.Append("</row>");
                    }
                    AddEntry(zip, "xl/worksheets/sheet" + i + ".xml", sheet + "</sheetData></worksheet>");
                }
                rels.Append("<Relationship Id=\"rId" + (names.Length + 1) + "\" Type=\"" + RelNs + "/styles\" Target=\"styles.xml\"/>");
                AddEntry(zip, "[Content_Types].xml", types + "</Types>");
                AddEntry(zip, "_rels/.rels", "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"" + RelNs + "/officeDocument\" Target=\"xl/workbook.xml\"/></Relationships>");
                // fullCalcOnLoad makes the spreadsheet program compute every formula on open,
                // since none carries a cached value.
                AddEntry(zip, "xl/workbook.xml", wb + "</sheets><calcPr fullCalcOnLoad=\"1\"/></workbook>");
                AddEntry(zip, "xl/_rels/workbook.xml.rels", rels + "</Relationships>");
                // cellXfs index 0 is the plain style and index 1 uses font 1, the bold one.
                AddEntry(zip, "xl/styles.xml", "<styleSheet xmlns=\"" + MainNs + "\"><fonts count=\"2\"><font><sz val=\"11\"/><name val=\"Calibri\"/></font><font><b/><sz val=\"11\"/><name val=\"Calibri\"/></font></fonts><fills count=\"2\"><fill><patternFill patternType=\"none\"/></fill><fill><patternFill patternType=\"gray125\"/></fill></fills><borders count=\"1\"><border><left/><right/><top/><bottom/><diagonal/></border></borders><cellStyleXfs count=\"1\"><xf numFmtId=\"0\" fontId=\"0\" fillId=\"0\" borderId=\"0\"/></cellStyleXfs><cellXfs count=\"2\"><xf numFmtId=\"0\" fontId=\"0\" fillId=\"0\" borderId=\"0\" xfId=\"0\"/><xf numFmtId=\"0\" fontId=\"1\" fillId=\"0\" borderId=\"0\" xfId=\"0\" applyFont=\"1\"/></cellXfs><cellStyles count=\"1\"><cellStyle name=\"Normal\" xfId=\"0\" builtinId=\"0\"/></cellStyles></styleSheet>");
            }
        }

        private static void AddEntry(ZipArchive zip, string name, string xml)
        {
            // UTF-8 without a byte order mark, matching the declared encoding; disposing the
            // writer closes the entry stream.
            using (StreamWriter w = new StreamWriter(zip.CreateEntry(name).Open(), new UTF8Encoding(false)))
            {
                w.Write("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>\r\n" + xml);
            }
        }
    }
}
