/*
 * Builds an exam-paper .docx by copying a template package to the output path and editing its XML
 * in place. GenerateDocx loads word/document.xml and hands it to ProcessDocument. That method
 * rebuilds the header lines above the first table, fills the identity table and the outcome
 * matrix, then calls UpdateParagraphsAndCaseStudy and UpdateQuestionsSection in that order; the
 * latter finds its heading after the last body table and replaces everything below it. The Create*
 * helpers build new paragraphs and tables, while SetCellText and SetParagraphText replace existing
 * text, all through the w namespace the caller registers. After the body is saved, styles.xml is
 * adjusted so the renamed style ids match the remapped references.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Xml;

namespace RpsObeGenerator
{
    /// <summary>
    /// Holds no fields; each call works only on the XmlDocument and namespace manager passed down
    /// from GenerateDocx.
    /// </summary>
    public static class SoalDocxGenerator
    {
        /// <summary>
        /// Writes a finished paper to outputPath and overwrites any existing file there. Throws
        /// ArgumentNullException for a null naskah or a null or empty path. Throws
        /// FileNotFoundException when no template is found in any searched folder or in the
        /// embedded resource. The body is processed and saved before styles.xml so that both
        /// style-id passes happen in the same archive session.
        /// </summary>
        public static void GenerateDocx(NaskahSoalData naskah, string outputPath)
        {
            if (naskah == null) throw new ArgumentNullException("naskah");
            if (string.IsNullOrEmpty(outputPath)) throw new ArgumentNullException("outputPath");

            // GetDirectoryName returns an empty string for a bare file name such as "soal.docx";
            // the file then goes to the current directory and no folder is created.
            string dir = Path.GetDirectoryName(outputPath);
            if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }

            // a. Baca template bytes
            byte[] templateBytes = GetTemplateBytes();
            // GetTemplateBytes returns null when every location fails, and an empty file is
            // treated the same way.
            if (templateBytes == null || templateBytes.Length == 0)
            {
                throw new FileNotFoundException("Template naskah soal (Sampel_Soal.docx) tidak ditemukan.");
            }

            // The template is copied whole to the output path and then opened in Update mode, so
            // every later change edits the copy and the template file itself is never written.
            File.WriteAllBytes(outputPath, templateBytes);

            // Disposing the archive at the end of this block is what writes all entry changes to
            // disk; the output file is not complete until then.
            using (ZipArchive archive = ZipFile.Open(outputPath, ZipArchiveMode.Update))
            {
                // word/document.xml is the main body part of a WordprocessingML package; without
                // it there is nothing to fill.
                ZipArchiveEntry docEntry = archive.GetEntry("word/document.xml");
                if (docEntry == null)
                    throw new Exception("Struktur file template Word tidak valid (word/document.xml tidak ditemukan).");

                XmlDocument doc = new XmlDocument();
                using (Stream stream = docEntry.Open())
                {
                    doc.Load(stream);
                }

                // Every XPath query and every CreateElement call in the helpers looks the w prefix
                // up through this manager, so it must map to the WordprocessingML main namespace.
                XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
                ns.AddNamespace("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

                // Works on the freshly loaded body because it relies on the template's element
                // order: tables by index and marker paragraphs by their text.
                ProcessDocument(doc, naskah, ns);
                // References to the style ids 5 and 6 take the names those styles get below.
                RemapStyleRefs(doc, ns);

                // Tulis kembali word/document.xml
                docEntry.Delete();
                // The entry is recreated under the same name, so the package still finds its main
                // part at the path it expects, now holding the edited XML.
                ZipArchiveEntry newDocEntry = archive.CreateEntry("word/document.xml", CompressionLevel.Optimal);
                using (StreamWriter writer = new StreamWriter(newDocEntry.Open(), Encoding.UTF8))
                {
                    doc.Save(writer);
                }

                // A template without styles.xml skips the whole styles pass and keeps only the
                // body changes.
                ZipArchiveEntry stylesEntry = archive.GetEntry("word/styles.xml");
                if (stylesEntry != null)
                {
                    try
                    {
                        XmlDocument sdoc = new XmlDocument();
                        using (Stream sstream = stylesEntry.Open())
                        {
                            sdoc.Load(sstream);
                        }
                        XmlNamespaceManager sns = new XmlNamespaceManager(sdoc.NameTable);
                        sns.AddNamespace("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

                        // sChanged records whether any edit below touched styles.xml. The part is
                        // rewritten only when it is true, so a template needing no changes keeps
                        // its original styles entry.
                        bool sChanged = false;
                        // Style definitions whose styleId is exactly "1", "2", "3" or "4" are
                        // deleted; ids such as "10" or "A1" do not match, because the XPath
                        // compares the whole attribute value.
                        for (int sid = 1; sid <= 4; sid++)
                        {
                            XmlNode badSt = sdoc.SelectSingleNode("//w:style[@w:styleId='" + sid + "']", sns);
                            if (badSt != null && badSt.ParentNode != null)
                            {
                                badSt.ParentNode.RemoveChild(badSt);
                                sChanged = true;
                            }
                        }
                        // Numeric style ids 5 and 6 are renamed rather than removed; the
                        // references to them, here and in document.xml, take the new ids.
                        XmlElement s5 = sdoc.SelectSingleNode("//w:style[@w:styleId='5']", sns) as XmlElement;
                        if (s5 != null)
                        {
                            // This id must equal the string RemapStyleRefs writes for "5", or the
                            // remapped references would point at no style; the same holds for
                            // "TableExamHeader" and "6".
                            s5.SetAttribute("w:styleId", "TableCpmkMatrix");
                            XmlElement s5n = s5.SelectSingleNode("w:name", sns) as XmlElement;
                            // The display name changes only when the style has a w:name child, but
                            // the id is renamed either way.
                            if (s5n != null) s5n.SetAttribute("w:val", "Table Cpmk Matrix");
                            sChanged = true;
                        }
                        XmlElement s6 = sdoc.SelectSingleNode("//w:style[@w:styleId='6']", sns) as XmlElement;
                        if (s6 != null)
                        {
                            s6.SetAttribute("w:styleId", "TableExamHeader");
                            XmlElement s6n = s6.SelectSingleNode("w:name", sns) as XmlElement;
                            if (s6n != null) s6n.SetAttribute("w:val", "Table Exam Header");
                            sChanged = true;
                        }
                        // Inside styles.xml the same remap fixes basedOn, next and link values
                        // that still point at "5" or "6"; a true result also forces the rewrite.
                        if (RemapStyleRefs(sdoc, sns)) sChanged = true;
                        // Every element with a w:w attribute is checked whatever its name, so
                        // table, cell, grid and margin widths are all covered.
                        XmlNodeList wNodes = sdoc.SelectNodes("//*[@w:w]", sns);
                        if (wNodes != null)
                        {
                            foreach (XmlElement el in wNodes)
                            {
                                string val = el.GetAttribute("w:w");
                                // A fractional width keeps only the digits before the first dot,
                                // so "1440.75" becomes "1440"; values without a dot stay as they
                                // are.
                                if (!string.IsNullOrEmpty(val) && val.Contains("."))
                                {
                                    el.SetAttribute("w:w", val.Split('.')[0]);
                                    sChanged = true;
                                }
                            }
                        }

                        if (sChanged)
                        {
                            // Uses the same delete-and-recreate step as document.xml, under the
                            // same entry name.
                            stylesEntry.Delete();
                            ZipArchiveEntry newStEntry = archive.CreateEntry("word/styles.xml", CompressionLevel.Optimal);
                            using (StreamWriter writer = new StreamWriter(newStEntry.Open(), Encoding.UTF8))
                            {
                                sdoc.Save(writer);
                            }
                        }
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Returns the bytes of the first template file found, searched in this order: next to the
        /// executable, its Templates folder, the working directory, that folder's Templates, then
        /// the per-user local application data folder. A file that exists but cannot be read is
        /// skipped and the search goes on. After that it tries the embedded resource, and it
        /// returns null only when the resource is also missing.
        /// </summary>
        private static byte[] GetTemplateBytes()
        {
            string[] paths = new string[]
            {
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sampel_Soal.docx"),
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Templates", "Sampel_Soal.docx"),
                Path.Combine(Directory.GetCurrentDirectory(), "Sampel_Soal.docx"),
                Path.Combine(Directory.GetCurrentDirectory(), "Templates", "Sampel_Soal.docx"),
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "RPS_OBE_Generator", "Sampel_Soal.docx")
            };

            foreach (string p in paths)
            {
                if (!string.IsNullOrEmpty(p) && File.Exists(p))
                {
                    try
                    {
                        return File.ReadAllBytes(p);
                    }
                    catch { }
                }
            }

            // Fallback ekstrak dari Resources bawaan assembly
            System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
            // GetManifestResourceStream returns null when no resource has this exact name, which
            // leads to the null return below.
            using (Stream stream = assembly.GetManifestResourceStream("RpsObeGenerator.soal_template.docx"))
            {
                if (stream != null)
                {
                    // The resource stream is copied into memory so the caller gets a plain byte
                    // array, the same as from the file branches.
                    using (MemoryStream ms = new MemoryStream())
                    {
                        stream.CopyTo(ms);
                        return ms.ToArray();
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Fills the two leading tables, then hands off to the prose and question-section passes.
        /// Needs at least two w:tbl elements anywhere in the document: table 0 is the course
        /// identity table and table 1 the outcome matrix. With fewer tables it returns, and the
        /// body keeps the template text apart from the style remap.
        /// </summary>
        private static void ProcessDocument(XmlDocument doc, NaskahSoalData naskah, XmlNamespaceManager ns)
        {
            XmlNodeList tables = doc.SelectNodes("//w:tbl", ns);
            if (tables == null || tables.Count < 2) return;

            // English is selected when Bahasa contains "eng" in any case, so "English" or "ENG"
            // gives English text; null, empty or any other value gives Indonesian.
            bool isEnglish = !string.IsNullOrEmpty(naskah.Bahasa) && naskah.Bahasa.IndexOf("eng", StringComparison.OrdinalIgnoreCase) >= 0;
            // JenisAsesmen is dereferenced without a null check, so a null value throws here.
            // An assignment keeps its label even when its title holds "UAS" or "Kuis" letters, as
            // "luas" does; anything unmatched defaults to UTS.
            string jenisShort = "UTS";
            bool isTugasLabel = naskah.JenisAsesmen.IndexOf("Tugas", StringComparison.OrdinalIgnoreCase) >= 0;
            if (!isTugasLabel && naskah.JenisAsesmen.IndexOf("UAS", StringComparison.OrdinalIgnoreCase) >= 0) jenisShort = "UAS";
            else if (!isTugasLabel && naskah.JenisAsesmen.IndexOf("Kuis", StringComparison.OrdinalIgnoreCase) >= 0) jenisShort = isEnglish ? "Quiz" : "Kuis";
            else if (isTugasLabel)
            {
                // A number after the word becomes part of the label. "Tugas 2" gives "Tugas 2" or
                // "Assignment 2", and "Tugas2" also matches. "Tugas Besar" has no number, so it
                // gives plain "Tugas" or "Assignment".
                var m = System.Text.RegularExpressions.Regex.Match(naskah.JenisAsesmen, @"\bTugas\s*(\d+)\b", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                jenisShort = m.Success ? (isEnglish ? "Assignment " : "Tugas ") + m.Groups[1].Value : (isEnglish ? "Assignment" : "Tugas");
            }

            // Runs before the tables are filled and only replaces the nodes in front of tables[0],
            // which stays in place as the insertion point.
            EnsureDocumentHeader(doc, naskah, tables[0], isEnglish, jenisShort, ns);

            // --- 1. Isi Tabel 1: Identitas MK ---
            XmlNode tableMK = tables[0];
            XmlNodeList rowsMK = tableMK.SelectNodes("./w:tr", ns);
            // The identity table is filled only when it has at least five rows, and each row is
            // skipped on its own when it has too few cells. In rows 1 to 4, cells 0 and 3 hold
            // labels and cells 2 and 5 hold values; cells 1 and 4 are never touched.
            if (rowsMK != null && rowsMK.Count >= 5)
            {
                // Row 1: Prodi & Matkul
                XmlNodeList cellsR1 = rowsMK[0].SelectNodes("./w:tc", ns);
                if (cellsR1 != null && cellsR1.Count >= 6)
                {
                    // Labels are rewritten only for English; for Indonesian the template's own
                    // label text stays, except for the weight label in row 4.
                    if (isEnglish)
                    {
                        SetCellText((XmlElement)cellsR1[0], "Study Program", "left", ns, false);
                        SetCellText((XmlElement)cellsR1[3], "Course Title", "left", ns, false);
                    }
                    // A null field is shown as "-" instead of leaving the cell empty; the same
                    // fallback is used for every value cell in this table.
                    SetCellText((XmlElement)cellsR1[2], naskah.ProgramStudi ?? "-", "left", ns, true);
                    SetCellText((XmlElement)cellsR1[5], naskah.NamaMK ?? "-", "left", ns, true);
                }

                // Row 2: Dosen & Kode MK
                XmlNodeList cellsR2 = rowsMK[1].SelectNodes("./w:tc", ns);
                if (cellsR2 != null && cellsR2.Count >= 6)
                {
                    if (isEnglish)
                    {
                        SetCellText((XmlElement)cellsR2[0], "Lecturer", "left", ns, false);
                        SetCellText((XmlElement)cellsR2[3], "Course Code", "left", ns, false);
                    }
                    SetCellText((XmlElement)cellsR2[2], naskah.DosenPengampu ?? "-", "left", ns, false);
                    SetCellText((XmlElement)cellsR2[5], naskah.KodeMK ?? "-", "left", ns, true);
                }

                // Row 3: Jam & Semester
                XmlNodeList cellsR3 = rowsMK[2].SelectNodes("./w:tc", ns);
                if (cellsR3 != null && cellsR3.Count >= 6)
                {
                    if (isEnglish)
                    {
                        SetCellText((XmlElement)cellsR3[0], "Time / Duration", "left", ns, false);
                        SetCellText((XmlElement)cellsR3[3], "Semester", "left", ns, false);
                    }
                    SetCellText((XmlElement)cellsR3[2], naskah.JamWaktu ?? "-", "left", ns, false);
                    SetCellText((XmlElement)cellsR3[5], naskah.Semester ?? "-", "left", ns, false);
                }

                // Row 4: Hari/Tanggal & Bobot
                XmlNodeList cellsR4 = rowsMK[3].SelectNodes("./w:tc", ns);
                if (cellsR4 != null && cellsR4.Count >= 6)
                {
                    if (isEnglish)
                    {
                        SetCellText((XmlElement)cellsR4[0], "Day / Date", "left", ns, false);
                        // The weight label carries the assessment label in both languages, for
                        // example "Weight (UAS)" or "Bobot Tugas 2", which is why the Indonesian
                        // branch also rewrites cell 3 here.
                        SetCellText((XmlElement)cellsR4[3], "Weight (" + jenisShort + ")", "left", ns, true);
                    }
                    else
                    {
                        SetCellText((XmlElement)cellsR4[3], "Bobot " + jenisShort, "left", ns, true);
                    }
                    SetCellText((XmlElement)cellsR4[2], naskah.HariTanggal ?? "-", "left", ns, false);
                    SetCellText((XmlElement)cellsR4[5], naskah.BobotAsesmen ?? "-", "left", ns, true);
                }

                // Row 5: Sifat Ujian
                XmlNodeList cellsR5 = rowsMK[4].SelectNodes("./w:tc", ns);
                // Row 5 needs only three cells because it has a single value, held in cell 2.
                if (cellsR5 != null && cellsR5.Count >= 3)
                {
                    if (isEnglish)
                    {
                        SetCellText((XmlElement)cellsR5[0], "Exam Format", "left", ns, false);
                    }
                    SetCellText((XmlElement)cellsR5[2], naskah.SifatUjian ?? "-", "left", ns, true);
                }
            }

            // --- 2. Isi Tabel 2: Matriks CPMK ---
            XmlNode tableCPMK = tables[1];
            XmlNodeList rowsCPMK = tableCPMK.SelectNodes("./w:tr", ns);
            // The matrix is resized and filled only when it has at least a header and a footer row
            // and there is at least one question; with an empty SoalList the template rows stay
            // untouched.
            if (rowsCPMK != null && rowsCPMK.Count >= 2 && naskah.SoalList != null && naskah.SoalList.Count > 0)
            {
                int currentRowCount = rowsCPMK.Count - 2; // minus header and footer
                int targetRowCount = naskah.SoalList.Count;

                XmlNode footerRow = rowsCPMK[rowsCPMK.Count - 1];
                // Example: a template with a header, two data rows and a footer gives
                // currentRowCount 2. Five questions then clone data row 1 three times, and each
                // clone is inserted before the footer so the footer stays last.
                if (targetRowCount > currentRowCount)
                {
                    // Clones take the first data row's cell properties and sample text; the fill
                    // loop below overwrites the text.
                    XmlElement templateDataRow = (XmlElement)rowsCPMK[1];
                    for (int i = currentRowCount; i < targetRowCount; i++)
                    {
                        XmlElement newRow = (XmlElement)templateDataRow.CloneNode(true);
                        tableCPMK.InsertBefore(newRow, footerRow);
                    }
                }
                else if (targetRowCount < currentRowCount)
                {
                    // rowsCPMK has the header at index 0, so data rows are 1 to currentRowCount,
                    // and counting down removes the surplus rows from the bottom. Example: five
                    // data rows and two questions remove rows 5, 4 and 3.
                    for (int i = currentRowCount; i > targetRowCount; i--)
                    {
                        tableCPMK.RemoveChild(rowsCPMK[i]);
                    }
                }

                // Rows are queried again so that the indices match the resized table, with the
                // footer as the last row.
                XmlNodeList updatedRowsCPMK = tableCPMK.SelectNodes("./w:tr", ns);

                // Update Header English
                if (updatedRowsCPMK != null && updatedRowsCPMK.Count > 0 && isEnglish)
                {
                    XmlNodeList hCells = updatedRowsCPMK[0].SelectNodes("./w:tc", ns);
                    if (hCells != null && hCells.Count >= 5)
                    {
                        // Only the English run rewrites the header row; an Indonesian template
                        // keeps its own column titles.
                        SetCellText((XmlElement)hCells[0], "No", "center", ns, true);
                        SetCellText((XmlElement)hCells[1], "CLO", "center", ns, true);
                        SetCellText((XmlElement)hCells[2], "Course Learning Outcome (CLO) Description", "left", ns, true);
                        SetCellText((XmlElement)hCells[3], "Question No.", "center", ns, true);
                        SetCellText((XmlElement)hCells[4], "Weight (%)", "center", ns, true);
                    }
                }

                int pointSum = 0;
                // The second bound stops before the footer row, so a question with no matching
                // data row is neither written nor added to pointSum.
                for (int i = 0; i < naskah.SoalList.Count && i + 1 < updatedRowsCPMK.Count - 1; i++)
                {
                    SoalItem s = naskah.SoalList[i];
                    // pointSum adds up the BobotPoin of every question written and is shown in the
                    // footer beside the percentage.
                    pointSum += s.BobotPoin;

                    XmlNodeList cells = updatedRowsCPMK[i + 1].SelectNodes("./w:tc", ns);
                    if (cells != null && cells.Count >= 5)
                    {
                        // In English every "CPMK" in the id becomes "CLO", so "CPMK 2" shows as
                        // "CLO 2".
                        string cloLabel = (isEnglish && !string.IsNullOrEmpty(s.IdCpmk)) ? s.IdCpmk.Replace("CPMK", "CLO") : s.IdCpmk;
                        SetCellText((XmlElement)cells[0], s.Nomor.ToString(), "center", ns, true);
                        // A null id falls back to a label built from the question number, for
                        // example "CPMK 3" or "CLO 3".
                        SetCellText((XmlElement)cells[1], cloLabel ?? (isEnglish ? "CLO " + s.Nomor : "CPMK " + s.Nomor), "center", ns, true);
                        SetCellText((XmlElement)cells[2], s.DeskripsiCpmk ?? "-", "left", ns, false);
                        SetCellText((XmlElement)cells[3], s.NomorButir ?? "-", "center", ns, false);
                        SetCellText((XmlElement)cells[4], s.BobotPoin.ToString(), "center", ns, true);
                    }
                }

                // Update Footer
                XmlNode realFooterRow = updatedRowsCPMK[updatedRowsCPMK.Count - 1];
                XmlNodeList fCells = realFooterRow.SelectNodes("./w:tc", ns);
                if (fCells != null && fCells.Count >= 2)
                {
                    // Example labels: "Total Bobot UAS" in Indonesian, or "Total Weight (Quiz)" in
                    // English.
                    string total = isEnglish ? "Total Weight (" + jenisShort + ")" : "Total Bobot " + jenisShort;
                    SetCellText((XmlElement)fCells[0], total, "left", ns, true);
                    // The percentage is the text before the first '%', trimmed, so "30%" or "30 %"
                    // gives "30". With point weights 10, 20 and 40 the cell reads "30 (70)". A
                    // null BobotAsesmen gives "100".
                    string wPerc = (naskah.BobotAsesmen ?? "100%").Split('%')[0].Trim();
                    SetCellText((XmlElement)fCells[1], wPerc + " (" + pointSum + ")", "center", ns, true);
                }
            }

            // --- 3. Update Paragraf Instruksi & Studi Kasus ---
            UpdateParagraphsAndCaseStudy(doc, naskah, tables, ns);

            // --- 4. Update Daftar Isi Soal (Soal Section) ---
            UpdateQuestionsSection(doc, naskah, ns);
        }

        /// <summary>
        /// Rewrites the body content between the identity table and the question section: the
        /// notice list under tables[0], the instruction list under the instructions heading, the
        /// mapping heading, the case-study headings and narrative, and the rows of tables 2 to 4.
        /// The instructions and mapping headings are found by their Indonesian or English text, so
        /// a template that words them differently skips steps A to C.
        /// </summary>
        private static void UpdateParagraphsAndCaseStudy(XmlDocument doc, NaskahSoalData naskah, XmlNodeList tables, XmlNamespaceManager ns)
        {
            // Only direct body paragraphs are listed, so text inside table cells is never matched
            // in step D.
            XmlNodeList paragraphs = doc.SelectNodes("//w:body/w:p", ns);
            if (paragraphs == null) return;

            bool isEnglish = !string.IsNullOrEmpty(naskah.Bahasa) && naskah.Bahasa.IndexOf("eng", StringComparison.OrdinalIgnoreCase) >= 0;
            // Repeats the label logic of ProcessDocument, so both methods derive the same
            // jenisShort from the same input.
            string jenisShort = "UTS";
            bool isTugasLabel = naskah.JenisAsesmen.IndexOf("Tugas", StringComparison.OrdinalIgnoreCase) >= 0;
            if (!isTugasLabel && naskah.JenisAsesmen.IndexOf("UAS", StringComparison.OrdinalIgnoreCase) >= 0) jenisShort = "UAS";
            else if (!isTugasLabel && naskah.JenisAsesmen.IndexOf("Kuis", StringComparison.OrdinalIgnoreCase) >= 0) jenisShort = isEnglish ? "Quiz" : "Kuis";
            else if (isTugasLabel)
            {
                var m = System.Text.RegularExpressions.Regex.Match(naskah.JenisAsesmen, @"\bTugas\s*(\d+)\b", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                jenisShort = m.Success ? (isEnglish ? "Assignment " : "Tugas ") + m.Groups[1].Value : (isEnglish ? "Assignment" : "Tugas");
            }

            XmlNode body = doc.SelectSingleNode("//w:body", ns);
            XmlNode paraPetunjuk = null;
            XmlNode paraMapping = null;

            if (body != null)
            {
                // Only direct body children are scanned, in document order. The mapping heading
                // ends the scan, so the instructions heading is found only when it comes first;
                // otherwise paraPetunjuk stays null and steps A to C are skipped.
                foreach (XmlNode child in body.ChildNodes)
                {
                    if (child.LocalName == "p")
                    {
                        string childText = child.InnerText != null ? child.InnerText.Trim() : "";
                        if (childText.IndexOf("PETUNJUK PENGERJAAN", StringComparison.OrdinalIgnoreCase) >= 0 ||
                            childText.IndexOf("GENERAL INSTRUCTIONS", StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            paraPetunjuk = child;
                        }
                        else if (childText.IndexOf("KETERKAITAN SOAL DENGAN CPMK", StringComparison.OrdinalIgnoreCase) >= 0 ||
                                 childText.IndexOf("MAPPING OF EXAM QUESTIONS", StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            paraMapping = child;
                            break; // Found both or enough
                        }
                    }
                }
            }

            // A. Update Judul "PETUNJUK PENGERJAAN" jadi header tebal Inggris saja
            if (paraPetunjuk != null && isEnglish)
            {
                // Indonesian templates keep their own heading text; only English replaces it.
                SetParagraphText((XmlElement)paraPetunjuk, "GENERAL INSTRUCTIONS", ns, true);
            }

            // B. Sisipkan "Perhatian" tepat di bawah Tabel 1 (Tabel MK) dan sebelum "GENERAL INSTRUCTIONS"
            if (tables != null && tables.Count > 0 && paraPetunjuk != null && naskah.Perhatian != null && naskah.Perhatian.Count > 0)
            {
                XmlNode tableMK = tables[0];
                List<XmlNode> pToRemove = new List<XmlNode>();
                // Only paragraphs between the identity table and the instructions heading are
                // collected; any table or other element in that span stays.
                XmlNode curr = tableMK.NextSibling;
                while (curr != null && curr != paraPetunjuk)
                {
                    if (curr.LocalName == "p")
                    {
                        pToRemove.Add(curr);
                    }
                    curr = curr.NextSibling;
                }

                // Nodes are removed after the walk, because removing them during the NextSibling
                // walk would cut the chain being followed.
                foreach (XmlNode r in pToRemove)
                {
                    body.RemoveChild(r);
                }

                // Sisipkan baris judul "Perhatian:"
                string hdrText = isEnglish ? "EXAMINATION RULES & NOTICE:" : "Perhatian:";
                XmlElement hdrPara = CreateStandardParagraph(doc, hdrText, true, 80, ns);
                // Each new paragraph goes before the heading, so they appear in the order created:
                // the title, the lines numbered "1. ", "2. " and so on, then an empty spacer.
                body.InsertBefore(hdrPara, paraPetunjuk);

                for (int i = 0; i < naskah.Perhatian.Count; i++)
                {
                    string line = (i + 1) + ". " + naskah.Perhatian[i];
                    XmlElement linePara = CreateStandardParagraph(doc, line, false, 40, ns);
                    body.InsertBefore(linePara, paraPetunjuk);
                }

                // Spacer para
                XmlElement spacerPara = CreateStandardParagraph(doc, "", false, 80, ns);
                body.InsertBefore(spacerPara, paraPetunjuk);
            }

            // C. Tambah Petunjuk Pengerjaan dari DB di bawah "GENERAL INSTRUCTIONS"
            if (paraPetunjuk != null && paraMapping != null && naskah.PetunjukPengerjaan != null && naskah.PetunjukPengerjaan.Count > 0)
            {
                List<XmlNode> pToRemove = new List<XmlNode>();
                XmlNode curr = paraPetunjuk.NextSibling;
                while (curr != null && curr != paraMapping)
                {
                    if (curr.LocalName == "p")
                    {
                        pToRemove.Add(curr);
                    }
                    curr = curr.NextSibling;
                }

                foreach (XmlNode r in pToRemove)
                {
                    body.RemoveChild(r);
                }

                for (int i = 0; i < naskah.PetunjukPengerjaan.Count; i++)
                {
                    // Instruction lines are numbered "1) ", unlike the "1. " of the notice list.
                    string instrLine = (i + 1) + ") " + naskah.PetunjukPengerjaan[i];
                    XmlElement instrPara = CreateStandardParagraph(doc, instrLine, false, 40, ns);
                    body.InsertBefore(instrPara, paraMapping);
                }
            }

            // D. Ganti teks keterkaitan soal dan studi kasus
            for (int i = 0; i < paragraphs.Count; i++)
            {
                XmlElement p = (XmlElement)paragraphs[i];
                string text = p.InnerText ?? "";

                // Ganti teks Keterkaitan Soal jadi khusus LK
                if (text.Contains("KETERKAITAN SOAL DENGAN CPMK DAN BOBOT PENILAIAN") || text.Contains("MAPPING OF EXAM QUESTIONS"))
                {
                    // Example: jenisShort "Tugas 2" gives a heading ending in "BOBOT PENILAIAN
                    // TUGAS 2".
                    string mappingText = isEnglish ? "MAPPING OF EXAM QUESTIONS TO COURSE LEARNING OUTCOMES (CLO) AND ASSESSMENT WEIGHT " + jenisShort.ToUpper() : "KETERKAITAN SOAL DENGAN CPMK DAN BOBOT PENILAIAN " + jenisShort.ToUpper();
                    SetParagraphText(p, mappingText, ns, true);
                }
                // Ganti isi studi kasus dengan data naskah
                else if (text.StartsWith("STUDI KASUS:") || text.StartsWith("CASE STUDY:"))
                {
                    // The heading is replaced only when a title is given. The next entry in the
                    // body paragraph list takes the narrative even when a table sits between the
                    // two.
                    if (naskah.StudiKasus != null && !string.IsNullOrEmpty(naskah.StudiKasus.Judul))
                    {
                        SetParagraphText(p, naskah.StudiKasus.Judul, ns, true);
                    }
                    if (i + 1 < paragraphs.Count && naskah.StudiKasus != null && !string.IsNullOrEmpty(naskah.StudiKasus.Narasi))
                    {
                        SetParagraphText((XmlElement)paragraphs[i + 1], naskah.StudiKasus.Narasi, ns, false);
                    }
                }
                // Ganti catatan intro soal uraian dan studi kasus sesuai bahasa dan nama mata kuliah
                else if (text.IndexOf("Untuk soal uraian dan studi kasus", StringComparison.OrdinalIgnoreCase) >= 0 ||
                         text.IndexOf("For analytical essay and case study", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    // A null NamaMK concatenates as an empty string, so the sentence is still
                    // built.
                    string introNote = isEnglish
                        ? "For analytical essay and case study questions, provide answers substantiated with " + naskah.NamaMK + " principles and rigorous logical arguments."
                        : "Untuk soal uraian dan studi kasus, berikan jawaban berdasarkan konsep " + naskah.NamaMK + " disertai argumentasi yang logis.";
                    SetParagraphText(p, introNote, ns, false);
                }
                else if (text.StartsWith("A. Kondisi") && naskah.StudiKasus != null && !string.IsNullOrEmpty(naskah.StudiKasus.Tabel1Judul))
                {
                    SetParagraphText(p, naskah.StudiKasus.Tabel1Judul, ns, true);
                }
                else if (text.StartsWith("B. Rencana") && naskah.StudiKasus != null && !string.IsNullOrEmpty(naskah.StudiKasus.Tabel2Judul))
                {
                    SetParagraphText(p, naskah.StudiKasus.Tabel2Judul, ns, true);
                }
                else if (text.StartsWith("C. Data") && naskah.StudiKasus != null && !string.IsNullOrEmpty(naskah.StudiKasus.Tabel3Judul))
                {
                    SetParagraphText(p, naskah.StudiKasus.Tabel3Judul, ns, true);
                }
            }

            // E. Isi Tabel Studi Kasus (Tabel 3, 4, 5)
            if (tables.Count >= 5 && naskah.StudiKasus != null)
            {
                if (naskah.StudiKasus.Tabel1Rows != null && naskah.StudiKasus.Tabel1Rows.Count > 0)
                {
                    XmlNodeList tr = tables[2].SelectNodes("./w:tr", ns);
                    for (int i = 0; i < naskah.StudiKasus.Tabel1Rows.Count && i + 1 < tr.Count; i++)
                    {
                        string[] v = naskah.StudiKasus.Tabel1Rows[i];
                        XmlNodeList cells = tr[i + 1].SelectNodes("./w:tc", ns);
                        // A row with fewer values or fewer cells than the columns written is
                        // skipped, and that template row keeps its text.
                        if (cells != null && cells.Count >= 3 && v.Length >= 3)
                        {
                            SetCellText((XmlElement)cells[0], v[0], "left", ns, true);
                            SetCellText((XmlElement)cells[1], v[1], "left", ns, false);
                            SetCellText((XmlElement)cells[2], v[2], "left", ns, false);
                        }
                    }
                }

                if (naskah.StudiKasus.Tabel2Rows != null && naskah.StudiKasus.Tabel2Rows.Count > 0)
                {
                    XmlNodeList tr = tables[3].SelectNodes("./w:tr", ns);
                    for (int i = 0; i < naskah.StudiKasus.Tabel2Rows.Count && i + 1 < tr.Count; i++)
                    {
                        string[] v = naskah.StudiKasus.Tabel2Rows[i];
                        XmlNodeList cells = tr[i + 1].SelectNodes("./w:tc", ns);
                        if (cells != null && cells.Count >= 2 && v.Length >= 2)
                        {
                            SetCellText((XmlElement)cells[0], v[0], "left", ns, true);
                            SetCellText((XmlElement)cells[1], v[1], "left", ns, false);
                        }
                    }
                }

                if (naskah.StudiKasus.Tabel3Rows != null && naskah.StudiKasus.Tabel3Rows.Count > 0)
                {
                    XmlNodeList tr = tables[4].SelectNodes("./w:tr", ns);
                    for (int i = 0; i < naskah.StudiKasus.Tabel3Rows.Count && i + 1 < tr.Count; i++)
                    {
                        string[] v = naskah.StudiKasus.Tabel3Rows[i];
                        XmlNodeList cells = tr[i + 1].SelectNodes("./w:tc", ns);
                        if (cells != null && cells.Count >= 2 && v.Length >= 2)
                        {
                            SetCellText((XmlElement)cells[0], v[0], "center", ns, true);
                            SetCellText((XmlElement)cells[1], v[1], "center", ns, false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Replaces everything from the question heading down to the final section properties with
        /// generated content. That is an optional case-study block, then for each question a
        /// banner, an indicator strip, the lead-in narrative, the question lines and the rubric.
        /// Does nothing when SoalList is null or empty. The heading is the first matching paragraph
        /// after the last body table, else the node before the first "SOAL 1" or "PENUGASAN 1"
        /// paragraph, else a new paragraph inserted before sectPr.
        /// </summary>
        private static void UpdateQuestionsSection(XmlDocument doc, NaskahSoalData naskah, XmlNamespaceManager ns)
        {
            if (naskah.SoalList == null || naskah.SoalList.Count == 0) return;

            XmlNode body = doc.SelectSingleNode("//w:body", ns);
            if (body == null) return;

            XmlNode startPara = null;
            XmlNodeList bodyTables = body.SelectNodes("./w:tbl", ns);
            // The walk starts at the last direct body table and moves forward through its
            // siblings; the LocalName check skips the table itself and any later tables.
            for (XmlNode child = bodyTables[bodyTables.Count - 1]; child != null; child = child.NextSibling)
            {
                if (child.LocalName == "p" && child.InnerText != null)
                {
                    string text = child.InnerText.Trim();
                    // The first paragraph after the last body table that contains any of these
                    // words (case-insensitively) becomes the heading, so the "NASKAH SOAL: KUIS"
                    // header line and the notices above the tables are never picked.
                    if (text.IndexOf("QUESTIONS BELOW", StringComparison.OrdinalIgnoreCase) >= 0 ||
                        text.IndexOf("SOAL UJIAN", StringComparison.OrdinalIgnoreCase) >= 0 ||
                        text.IndexOf("PENUGASAN", StringComparison.OrdinalIgnoreCase) >= 0 ||
                        text.IndexOf("KUIS", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        startPara = child;
                        break;
                    }
                }
            }

            if (startPara == null)
            {
                foreach (XmlNode child in body.ChildNodes)
                {
                    if (child.LocalName == "p" && child.InnerText != null &&
                        (child.InnerText.IndexOf("SOAL 1", StringComparison.OrdinalIgnoreCase) >= 0 ||
                         child.InnerText.IndexOf("PENUGASAN 1", StringComparison.OrdinalIgnoreCase) >= 0))
                    {
                        // The node just before the first question paragraph becomes the heading
                        // and is overwritten below.
                        startPara = child.PreviousSibling;
                        break;
                    }
                }
            }

            if (startPara == null)
            {
                XmlNode lastSectPr = body.SelectSingleNode("./w:sectPr", ns);
                if (lastSectPr != null)
                {
                    // The placeholder text is replaced straight away by the heading chosen below;
                    // only its paragraph properties stay.
                    startPara = CreateStandardParagraph(doc, "SOAL UJIAN TENGAH SEMESTER (UTS)", true, 160, ns);
                    body.InsertBefore(startPara, lastSectPr);
                }
            }

            if (startPara == null) return;

            // Heading priority is Tugas, then Kuis, then UAS, and UTS for anything else.
            bool isTugas = naskah.JenisAsesmen.IndexOf("Tugas", StringComparison.OrdinalIgnoreCase) >= 0;
            bool isKuis = naskah.JenisAsesmen.IndexOf("Kuis", StringComparison.OrdinalIgnoreCase) >= 0;
            bool isUas = naskah.JenisAsesmen.IndexOf("UAS", StringComparison.OrdinalIgnoreCase) >= 0;
            bool isEnglish = !string.IsNullOrEmpty(naskah.Bahasa) && naskah.Bahasa.IndexOf("eng", StringComparison.OrdinalIgnoreCase) >= 0;

            if (isTugas) SetParagraphText((XmlElement)startPara, isEnglish ? "STUDENT ASSIGNMENT INSTRUCTIONS & TASKS" : "INSTRUKSI DAN BUTIR PENUGASAN MAHASISWA", ns, true);
            else if (isKuis) SetParagraphText((XmlElement)startPara, isEnglish ? "PERIODIC QUIZ ASSESSMENT QUESTIONS" : "BUTIR-BUTIR SOAL KUIS BERKALA", ns, true);
            else if (isUas) SetParagraphText((XmlElement)startPara, isEnglish ? "FINAL EXAMINATION (UAS)" : "SOAL UJIAN AKHIR SEMESTER (UAS)", ns, true);
            else SetParagraphText((XmlElement)startPara, isEnglish ? "MID-TERM EXAMINATION (UTS)" : "SOAL UJIAN TENGAH SEMESTER (UTS)", ns, true);

            // Everything after the heading up to the final sectPr is deleted, tables included.
            // When the body has no direct sectPr, lastSectPr2 is null and the walk deletes to the
            // end. Every InsertBefore with a null reference then appends at the end instead.
            XmlNode lastSectPr2 = body.SelectSingleNode("./w:sectPr", ns);
            List<XmlNode> nodesToRemove = new List<XmlNode>();
            XmlNode curr = startPara.NextSibling;
            while (curr != null && curr != lastSectPr2)
            {
                nodesToRemove.Add(curr);
                curr = curr.NextSibling;
            }
            foreach (XmlNode n in nodesToRemove) body.RemoveChild(n);

            // Sisipkan tabel studi kasus jika template tidak memiliki tabel studi kasus bawaan
            XmlNode anchorPara = lastSectPr2;

            // The count is taken after the deletion, so case-study tables that sat below the
            // heading no longer count; with fewer than five tables the narrative and tables are
            // generated here.
            XmlNodeList existingTables = doc.SelectNodes("//w:tbl", ns);
            if ((existingTables == null || existingTables.Count < 5) && naskah.StudiKasus != null)
            {
                if (!string.IsNullOrEmpty(naskah.StudiKasus.Judul))
                {
                    XmlElement pJudul = CreateStandardParagraph(doc, naskah.StudiKasus.Judul, true, 100, ns);
                    body.InsertBefore(pJudul, anchorPara);
                }
                if (!string.IsNullOrEmpty(naskah.StudiKasus.Narasi))
                {
                    XmlElement pNarasi = CreateStandardParagraph(doc, naskah.StudiKasus.Narasi, false, 140, ns);
                    body.InsertBefore(pNarasi, anchorPara);
                }

                // A table title is added only together with its table, so a title without rows is
                // never emitted.
                if (naskah.StudiKasus.Tabel1Rows != null && naskah.StudiKasus.Tabel1Rows.Count > 0)
                {
                    if (!string.IsNullOrEmpty(naskah.StudiKasus.Tabel1Judul))
                    {
                        XmlElement pTblT1 = CreateStandardParagraph(doc, naskah.StudiKasus.Tabel1Judul, true, 40, ns);
                        body.InsertBefore(pTblT1, anchorPara);
                    }
                    XmlElement tbl1 = CreateStudiKasusTable(doc, naskah.StudiKasus.Tabel1Rows, ns);
                    if (tbl1 != null) body.InsertBefore(tbl1, anchorPara);
                }

                if (naskah.StudiKasus.Tabel2Rows != null && naskah.StudiKasus.Tabel2Rows.Count > 0)
                {
                    if (!string.IsNullOrEmpty(naskah.StudiKasus.Tabel2Judul))
                    {
                        XmlElement pTblT2 = CreateStandardParagraph(doc, naskah.StudiKasus.Tabel2Judul, true, 40, ns);
                        body.InsertBefore(pTblT2, anchorPara);
                    }
                    XmlElement tbl2 = CreateStudiKasusTable(doc, naskah.StudiKasus.Tabel2Rows, ns);
                    if (tbl2 != null) body.InsertBefore(tbl2, anchorPara);
                }

                if (naskah.StudiKasus.Tabel3Rows != null && naskah.StudiKasus.Tabel3Rows.Count > 0)
                {
                    if (!string.IsNullOrEmpty(naskah.StudiKasus.Tabel3Judul))
                    {
                        XmlElement pTblT3 = CreateStandardParagraph(doc, naskah.StudiKasus.Tabel3Judul, true, 40, ns);
                        body.InsertBefore(pTblT3, anchorPara);
                    }
                    XmlElement tbl3 = CreateStudiKasusTable(doc, naskah.StudiKasus.Tabel3Rows, ns);
                    if (tbl3 != null) body.InsertBefore(tbl3, anchorPara);
                }
            }

            // Every generated node goes before anchorPara, so the questions appear in list order,
            // each with its parts in the order built.
            for (int i = 0; i < naskah.SoalList.Count; i++)
            {
                SoalItem s = naskah.SoalList[i];

                // 1. Banner header soal (latar gelap, teks putih)
                XmlElement banner = CreateSoalHeaderBanner(doc, s.Nomor, s.IdCpmk, s.BobotPoin, isTugas, isEnglish, ns);
                body.InsertBefore(banner, anchorPara);

                // 2. Left-Bordered Gray Indikator Banner
                string indText = !string.IsNullOrEmpty(s.IndikatorMateri) ? s.IndikatorMateri : s.DeskripsiCpmk;
                // The indicator strip uses IndikatorMateri, or DeskripsiCpmk when that is empty;
                // when both are empty no strip is added.
                if (!string.IsNullOrEmpty(indText))
                {
                    XmlElement indBanner = CreateSoalIndikatorBanner(doc, indText, ns);
                    body.InsertBefore(indBanner, anchorPara);
                }

                // 3. Paragraf Narasi Pengantar
                if (!string.IsNullOrEmpty(s.NarasiPengantar))
                {
                    XmlElement pNarasi2 = CreateStandardParagraph(doc, s.NarasiPengantar, false, 80, ns);
                    body.InsertBefore(pNarasi2, anchorPara);
                }

                // 4. Butir Pertanyaan & Pilihan Ganda Rapi
                if (s.ButirPertanyaan != null && s.ButirPertanyaan.Count > 0)
                {
                    for (int j = 0; j < s.ButirPertanyaan.Count; j++)
                    {
                        string pertanyaan = s.ButirPertanyaan[j];
                        // Empty items are skipped but still use up a number, so ["", "X"] prints
                        // "2. X".
                        if (string.IsNullOrEmpty(pertanyaan)) continue;

                        string prefix = (j + 1) + ". ";
                        // Abaikan prefix jika soal uraian studi kasus sudah memiliki angka (misal: "1. ")
                        if (System.Text.RegularExpressions.Regex.IsMatch(pertanyaan.TrimStart(), @"^\d+\.\s*"))
                        {
                            prefix = "";
                        }

                        string fulltxt = prefix + pertanyaan;
                        // Each line of a multi-line item becomes its own paragraph, and blank
                        // lines are dropped.
                        string[] lines = fulltxt.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);

                        for (int k = 0; k < lines.Length; k++)
                        {
                            string t = lines[k];
                            if (string.IsNullOrWhiteSpace(t)) continue;

                            string trimmed = t.TrimStart();
                            // Any line after the first counts as a sub-line. So does a first line
                            // starting with an option letter a to e or A to E followed by a dot,
                            // or with an answer-key marker. Sub-lines get a flat indent of 640,
                            // and other lines a hanging number indent.
                            bool isSub = (k > 0 || trimmed.StartsWith("a.") || trimmed.StartsWith("b.") || trimmed.StartsWith("c.") || trimmed.StartsWith("d.") || trimmed.StartsWith("e.") ||
                                          trimmed.StartsWith("A.") || trimmed.StartsWith("B.") || trimmed.StartsWith("C.") || trimmed.StartsWith("D.") || trimmed.StartsWith("E.") ||
                                          trimmed.StartsWith("*Kunci") || trimmed.StartsWith("*Answer"));

                            XmlElement pQ = CreateQuestionParagraph(doc, t, isSub, ns);
                            body.InsertBefore(pQ, anchorPara);
                        }
                    }

                    // Rubrik Penskoran Analitik (di bawah pertanyaan)
                    if (s.RubrikPenskoran != null && s.RubrikPenskoran.Count > 0)
                    {
                        string rubrikHeader = !string.IsNullOrEmpty(naskah.Bahasa) && naskah.Bahasa.IndexOf("eng", StringComparison.OrdinalIgnoreCase) >= 0 ? "[Scoring Criteria / Analytic Rubric]:" : "[Rubrik Penilaian & Alokasi Skor]:";
                        XmlElement pRubrikTitle = CreateQuestionParagraph(doc, rubrikHeader, true, ns);
                        body.InsertBefore(pRubrikTitle, anchorPara);
                        foreach (string rLine in s.RubrikPenskoran)
                        {
                            XmlElement pRubricLine = CreateQuestionParagraph(doc, "• " + rLine, true, ns);
                            body.InsertBefore(pRubricLine, anchorPara);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a centred table 9500 dxa wide from row arrays, with single borders on all edges,
        /// fixed cell margins and one grid column per entry of the longest row. Returns null for a
        /// null or empty list, and callers test for that before inserting. The first row is shaded
        /// and bold only when there is more than one row.
        /// </summary>
        private static XmlElement CreateStudiKasusTable(XmlDocument doc, List<string[]> rows, XmlNamespaceManager ns)
        {
            if (rows == null || rows.Count == 0) return null;
            string mainNs = ns.LookupNamespace("w");
            XmlElement tbl = doc.CreateElement("w", "tbl", mainNs);
            XmlElement tblPr = doc.CreateElement("w", "tblPr", mainNs);
            XmlElement tblW = doc.CreateElement("w", "tblW", mainNs);
            // dxa is twentieths of a point, so 9500 is 475 pt, about 6.6 inches.
            tblW.SetAttribute("w", mainNs, "9500");
            tblW.SetAttribute("type", mainNs, "dxa");
            tblPr.AppendChild(tblW);

            XmlElement jc = doc.CreateElement("w", "jc", mainNs);
            jc.SetAttribute("val", mainNs, "center");
            tblPr.AppendChild(jc);

            XmlElement borders = doc.CreateElement("w", "tblBorders", mainNs);
            string[] edges = new string[] { "top", "left", "bottom", "right", "insideH", "insideV" };
            foreach (string e in edges)
            {
                XmlElement b = doc.CreateElement("w", e, mainNs);
                b.SetAttribute("val", mainNs, "single");
                b.SetAttribute("sz", mainNs, "4");
                b.SetAttribute("space", mainNs, "0");
                b.SetAttribute("color", mainNs, "D1D5DB");
                borders.AppendChild(b);
            }
            tblPr.AppendChild(borders);

            XmlElement cellMar = doc.CreateElement("w", "tblCellMar", mainNs);
            XmlElement mTop = doc.CreateElement("w", "top", mainNs);
            mTop.SetAttribute("w", mainNs, "80");
            mTop.SetAttribute("type", mainNs, "dxa");
            cellMar.AppendChild(mTop);
            XmlElement mLeft = doc.CreateElement("w", "left", mainNs);
            mLeft.SetAttribute("w", mainNs, "120");
            mLeft.SetAttribute("type", mainNs, "dxa");
            cellMar.AppendChild(mLeft);
            XmlElement mBottom = doc.CreateElement("w", "bottom", mainNs);
            mBottom.SetAttribute("w", mainNs, "80");
            mBottom.SetAttribute("type", mainNs, "dxa");
            cellMar.AppendChild(mBottom);
            XmlElement mRight = doc.CreateElement("w", "right", mainNs);
            mRight.SetAttribute("w", mainNs, "120");
            mRight.SetAttribute("type", mainNs, "dxa");
            cellMar.AppendChild(mRight);
            tblPr.AppendChild(cellMar);

            XmlElement tblLook = doc.CreateElement("w", "tblLook", mainNs);
            tblLook.SetAttribute("val", mainNs, "04A0");
            tblLook.SetAttribute("firstRow", mainNs, "1");
            tblLook.SetAttribute("lastRow", mainNs, "0");
            tblLook.SetAttribute("firstColumn", mainNs, "1");
            tblLook.SetAttribute("lastColumn", mainNs, "0");
            tblLook.SetAttribute("noHBand", mainNs, "0");
            tblLook.SetAttribute("noVBand", mainNs, "1");
            tblPr.AppendChild(tblLook);
            tbl.AppendChild(tblPr);

            // The column count comes from the longest row; shorter rows get fewer cells, not
            // padding.
            int maxCols = 0;
            for (int i = 0; i < rows.Count; i++)
            {
                if (rows[i].Length > maxCols) maxCols = rows[i].Length;
            }

            if (maxCols > 0)
            {
                XmlElement tblGrid = doc.CreateElement("w", "tblGrid", mainNs);
                // Integer division: three columns give 3166 each, 9498 in total.
                int colW = 9500 / maxCols;
                for (int c = 0; c < maxCols; c++)
                {
                    XmlElement gridCol = doc.CreateElement("w", "gridCol", mainNs);
                    gridCol.SetAttribute("w", mainNs, colW.ToString());
                    tblGrid.AppendChild(gridCol);
                }
                tbl.AppendChild(tblGrid);
            }

            for (int r = 0; r < rows.Count; r++)
            {
                string[] cells = rows[r];
                XmlElement tr = doc.CreateElement("w", "tr", mainNs);
                for (int c = 0; c < cells.Length; c++)
                {
                    XmlElement tc = doc.CreateElement("w", "tc", mainNs);
                    XmlElement tcPr = doc.CreateElement("w", "tcPr", mainNs);
                    int cw = maxCols > 0 ? 9500 / maxCols : 9500;
                    XmlElement tcW = doc.CreateElement("w", "tcW", mainNs);
                    tcW.SetAttribute("w", mainNs, cw.ToString());
                    tcW.SetAttribute("type", mainNs, "dxa");
                    tcPr.AppendChild(tcW);

                    // A single-row table gets no header styling, so its only row reads as data.
                    if (r == 0 && rows.Count > 1)
                    {
                        XmlElement shd = doc.CreateElement("w", "shd", mainNs);
                        shd.SetAttribute("val", mainNs, "clear");
                        shd.SetAttribute("fill", mainNs, "F3F4F6");
                        tcPr.AppendChild(shd);
                    }

                    tc.AppendChild(tcPr);
                    // tcPr is added before the text because SetCellText only removes and appends
                    // paragraphs, which leaves tcPr as the first child.
                    SetCellText(tc, cells[c], "left", ns, r == 0 && rows.Count > 1);
                    tr.AppendChild(tc);
                }
                tbl.AppendChild(tr);
            }

            return tbl;
        }

        /// <summary>
        /// Builds the shaded, bold, white-text heading paragraph for one question. Example: nomor
        /// 2, cpmk "CPMK 3" and bobot 20 in Indonesian give "  SOAL 2   |   CPMK 3   |   Bobot 20
        /// Poin". In English the same values give "  QUESTION 2   |   CLO 3   |   Weight: 20
        /// Points".
        /// </summary>
        private static XmlElement CreateSoalHeaderBanner(XmlDocument doc, int nomor, string cpmk, int bobot, bool isTugas, bool isEnglish, XmlNamespaceManager ns)
        {
            string mainNs = ns.LookupNamespace("w");
            XmlElement p = doc.CreateElement("w", "p", mainNs);
            XmlElement pPr = doc.CreateElement("w", "pPr", mainNs);

            XmlElement keepNext = doc.CreateElement("w", "keepNext", mainNs);
            // keepNext keeps the banner on the same page as the paragraph that follows it.
            keepNext.SetAttribute("val", mainNs, "1");
            pPr.AppendChild(keepNext);

            XmlElement shd = doc.CreateElement("w", "shd", mainNs);
            shd.SetAttribute("val", mainNs, "clear");
            shd.SetAttribute("fill", mainNs, "3b3b3b");
            pPr.AppendChild(shd);

            XmlElement spacing = doc.CreateElement("w", "spacing", mainNs);
            spacing.SetAttribute("before", mainNs, "260");
            spacing.SetAttribute("after", mainNs, "60");
            spacing.SetAttribute("lineRule", mainNs, "auto");
            pPr.AppendChild(spacing);
            p.AppendChild(pPr);

            XmlElement r = doc.CreateElement("w", "r", mainNs);
            XmlElement rPr = doc.CreateElement("w", "rPr", mainNs);
            XmlElement rFonts = doc.CreateElement("w", "rFonts", mainNs);
            rFonts.SetAttribute("ascii", mainNs, "Times New Roman");
            rFonts.SetAttribute("hAnsi", mainNs, "Times New Roman");
            rPr.AppendChild(rFonts);

            XmlElement bold = doc.CreateElement("w", "b", mainNs);
            bold.SetAttribute("val", mainNs, "1");
            rPr.AppendChild(bold);

            XmlElement bCs = doc.CreateElement("w", "bCs", mainNs);
            bCs.SetAttribute("val", mainNs, "1");
            rPr.AppendChild(bCs);

            XmlElement color = doc.CreateElement("w", "color", mainNs);
            color.SetAttribute("val", mainNs, "ffffff");
            rPr.AppendChild(color);

            XmlElement sz = doc.CreateElement("w", "sz", mainNs);
            sz.SetAttribute("val", mainNs, "23"); // 11.5 pt
            rPr.AppendChild(sz);

            XmlElement szCs = doc.CreateElement("w", "szCs", mainNs);
            szCs.SetAttribute("val", mainNs, "23");
            rPr.AppendChild(szCs);

            r.AppendChild(rPr);

            string typeStr = isEnglish ? (isTugas ? "ASSIGNMENT" : "QUESTION") : (isTugas ? "PENUGASAN" : "SOAL");
            // A null or empty id falls back to the question number, the same way the matrix labels
            // it.
            string cloLabel = isEnglish ? (!string.IsNullOrEmpty(cpmk) ? cpmk.Replace("CPMK", "CLO") : "CLO " + nomor) : (!string.IsNullOrEmpty(cpmk) ? cpmk : "CPMK " + nomor);
            string bannerText = isEnglish ? string.Format("  {0} {1}   |   {2}   |   Weight: {3} Points", typeStr, nomor, cloLabel, bobot) : string.Format("  {0} {1}   |   {2}   |   Bobot {3} Poin", typeStr, nomor, cloLabel, bobot);

            XmlElement t = doc.CreateElement("w", "t", mainNs);
            // xml:space="preserve" keeps the leading and padding spaces of the banner text, which
            // XML would otherwise treat as collapsible.
            t.SetAttribute("xml:space", "preserve");
            t.InnerText = bannerText;
            r.AppendChild(t);
            p.AppendChild(r);

            return p;
        }

        /// <summary>
        /// Builds an italic 10.5 pt paragraph with a left border and shading, indented 140 so the
        /// text clears the border; null text gives an empty strip.
        /// </summary>
        private static XmlElement CreateSoalIndikatorBanner(XmlDocument doc, string indikator, XmlNamespaceManager ns)
        {
            string mainNs = ns.LookupNamespace("w");
            XmlElement p = doc.CreateElement("w", "p", mainNs);
            XmlElement pPr = doc.CreateElement("w", "pPr", mainNs);

            XmlElement keepNext = doc.CreateElement("w", "keepNext", mainNs);
            keepNext.SetAttribute("val", mainNs, "1");
            pPr.AppendChild(keepNext);

            XmlElement pBdr = doc.CreateElement("w", "pBdr", mainNs);
            XmlElement leftBorder = doc.CreateElement("w", "left", mainNs);
            leftBorder.SetAttribute("val", mainNs, "single");
            leftBorder.SetAttribute("sz", mainNs, "24"); // 3 pt
            leftBorder.SetAttribute("space", mainNs, "6");
            leftBorder.SetAttribute("color", mainNs, "5b1f23");
            pBdr.AppendChild(leftBorder);
            pPr.AppendChild(pBdr);

            XmlElement shd = doc.CreateElement("w", "shd", mainNs);
            shd.SetAttribute("val", mainNs, "clear");
            shd.SetAttribute("fill", mainNs, "f2f2f2");
            pPr.AppendChild(shd);

            XmlElement spacing = doc.CreateElement("w", "spacing", mainNs);
            spacing.SetAttribute("before", mainNs, "60");
            spacing.SetAttribute("after", mainNs, "120");
            spacing.SetAttribute("lineRule", mainNs, "auto");
            pPr.AppendChild(spacing);

            XmlElement ind = doc.CreateElement("w", "ind", mainNs);
            ind.SetAttribute("left", mainNs, "140");
            ind.SetAttribute("firstLine", mainNs, "0");
            pPr.AppendChild(ind);

            p.AppendChild(pPr);

            XmlElement r = doc.CreateElement("w", "r", mainNs);
            XmlElement rPr = doc.CreateElement("w", "rPr", mainNs);
            XmlElement rFonts = doc.CreateElement("w", "rFonts", mainNs);
            rFonts.SetAttribute("ascii", mainNs, "Times New Roman");
            rFonts.SetAttribute("hAnsi", mainNs, "Times New Roman");
            rPr.AppendChild(rFonts);

            XmlElement italic = doc.CreateElement("w", "i", mainNs);
            italic.SetAttribute("val", mainNs, "1");
            rPr.AppendChild(italic);

            XmlElement sz = doc.CreateElement("w", "sz", mainNs);
            sz.SetAttribute("val", mainNs, "21"); // 10.5 pt
            rPr.AppendChild(sz);
            r.AppendChild(rPr);

            XmlElement t = doc.CreateElement("w", "t", mainNs);
            t.SetAttribute("xml:space", "preserve");
            t.InnerText = indikator ?? "";
            r.AppendChild(t);
            p.AppendChild(r);

            return p;
        }

        /// <summary>
        /// Builds one 11 pt line of a question or rubric. Numbered lines use left 360 with hanging
        /// 260, so the first line starts at 100 and wrapped lines line up at 360; sub-lines use a
        /// flat 640.
        /// </summary>
        private static XmlElement CreateQuestionParagraph(XmlDocument doc, string text, bool isSubLine, XmlNamespaceManager ns)
        {
            string mainNs = ns.LookupNamespace("w");
            XmlElement p = doc.CreateElement("w", "p", mainNs);
            XmlElement pPr = doc.CreateElement("w", "pPr", mainNs);

            XmlElement spacing = doc.CreateElement("w", "spacing", mainNs);
            spacing.SetAttribute("after", mainNs, "60");
            // A line value of 264 with lineRule auto is 264/240, which is 1.1 times single
            // spacing.
            spacing.SetAttribute("line", mainNs, "264");
            spacing.SetAttribute("lineRule", mainNs, "auto");
            pPr.AppendChild(spacing);

            XmlElement ind = doc.CreateElement("w", "ind", mainNs);
            if (isSubLine)
            {
                ind.SetAttribute("left", mainNs, "640"); // Symmetric hanging indent indent lines a/b/c
                ind.SetAttribute("firstLine", mainNs, "0");
            }
            else
            {
                ind.SetAttribute("left", mainNs, "360");
                ind.SetAttribute("hanging", mainNs, "260"); // Symmetric hanging indent number lines
            }
            pPr.AppendChild(ind);
            p.AppendChild(pPr);

            XmlElement r = doc.CreateElement("w", "r", mainNs);
            XmlElement rPr = doc.CreateElement("w", "rPr", mainNs);
            XmlElement rFonts = doc.CreateElement("w", "rFonts", mainNs);
            rFonts.SetAttribute("ascii", mainNs, "Times New Roman");
            rFonts.SetAttribute("hAnsi", mainNs, "Times New Roman");
            rPr.AppendChild(rFonts);

            XmlElement sz = doc.CreateElement("w", "sz", mainNs);
            sz.SetAttribute("val", mainNs, "22"); // 11 pt
            rPr.AppendChild(sz);
            r.AppendChild(rPr);

            XmlElement t = doc.CreateElement("w", "t", mainNs);
            t.SetAttribute("xml:space", "preserve");
            t.InnerText = text ?? "";
            r.AppendChild(t);
            p.AppendChild(r);

            return p;
        }

        /// <summary>
        /// Deletes every body node in front of the first table and puts four centred header lines
        /// there, the last one with a bottom border. Example: JenisAsesmen "Kuis 1" in Indonesian
        /// gives the third line "NASKAH SOAL: KUIS 1". Returns without change when there is no body
        /// or no table.
        /// </summary>
        private static void EnsureDocumentHeader(XmlDocument doc, NaskahSoalData naskah, XmlNode t0, bool isEnglish, string jenisShort, XmlNamespaceManager ns)
        {
            XmlNode body = doc.SelectSingleNode("//w:body", ns);
            if (body == null || t0 == null) return;

            // Hapus semua isi body sebelum tabel pertama (return/sisa template)
            List<XmlNode> toRemove = new List<XmlNode>();
            XmlNode child = body.FirstChild;
            // The walk stops at t0, so only nodes before it are collected, and t0 stays as the
            // anchor for the inserts.
            while (child != null && child != t0)
            {
                toRemove.Add(child);
                child = child.NextSibling;
            }
            foreach (XmlNode r in toRemove)
            {
                body.RemoveChild(r);
            }

            string line1 = isEnglish ? "MINISTRY OF HIGHER EDUCATION, RESEARCH, AND INNOVATION" : "KEMENTERIAN PENDIDIKAN, KEBUDAYAAN, RISET, DAN TEKNOLOGI";
            // The programme and assessment names are upper-cased, and null values fall back to
            // fixed words.
            string line2 = isEnglish ? "FACULTY / STUDY PROGRAM OF " + (naskah.ProgramStudi ?? "GENERAL STUDIES").ToUpper() : "FAKULTAS / PROGRAM STUDI " + (naskah.ProgramStudi ?? "UMUM").ToUpper();
            string line3 = isEnglish ? "EXAMINATION PAPER: " + (naskah.JenisAsesmen ?? "ASSESSMENT").ToUpper() : "NASKAH SOAL: " + (naskah.JenisAsesmen ?? "ASESMEN").ToUpper();
            string line4 = isEnglish ? "ACADEMIC YEAR 2026/2027   |   SEMESTER " + (naskah.Semester ?? "-") : "TAHUN AKADEMIK 2026/2027   |   SEMESTER " + (naskah.Semester ?? "-");

            XmlElement pH1 = CreateHeaderLine(doc, line1, 10, true, "center", ns);
            XmlElement pH2 = CreateHeaderLine(doc, line2, 11, true, "center", ns);
            XmlElement pH3 = CreateHeaderLine(doc, line3, 13, true, "center", ns);
            XmlElement pH4 = CreateHeaderLineWithBorder(doc, line4, 9.5, false, "center", "1B365D", ns);

            // Inserting each line before t0 in turn keeps them in the order 1, 2, 3, 4 above the
            // table.
            body.InsertBefore(pH1, t0);
            body.InsertBefore(pH2, t0);
            body.InsertBefore(pH3, t0);
            body.InsertBefore(pH4, t0);
        }

        /// <summary>
        /// Builds a paragraph with the given alignment, small spacing and a single run. A bare w:b
        /// means bold is on in WordprocessingML. ptSize is converted to half-points and truncated,
        /// so 13 gives 26 and 9.5 gives 19. The text is set without space preservation.
        /// </summary>
        private static XmlElement CreateHeaderLine(XmlDocument doc, string text, double ptSize, bool bold, string align, XmlNamespaceManager ns)
        {
            string mainNs = ns.LookupNamespace("w");
            XmlElement p = doc.CreateElement("w", "p", mainNs);
            XmlElement pPr = doc.CreateElement("w", "pPr", mainNs);
            XmlElement jc = doc.CreateElement("w", "jc", mainNs);
            jc.SetAttribute("val", mainNs, align);
            pPr.AppendChild(jc);

            XmlElement spacing = doc.CreateElement("w", "spacing", mainNs);
            spacing.SetAttribute("before", mainNs, "20");
            spacing.SetAttribute("after", mainNs, "40");
            pPr.AppendChild(spacing);
            p.AppendChild(pPr);

            XmlElement r = doc.CreateElement("w", "r", mainNs);
            XmlElement rPr = doc.CreateElement("w", "rPr", mainNs);
            if (bold) rPr.AppendChild(doc.CreateElement("w", "b", mainNs));
            XmlElement sz = doc.CreateElement("w", "sz", mainNs);
            sz.SetAttribute("val", mainNs, ((int)(ptSize * 2)).ToString());
            rPr.AppendChild(sz);
            r.AppendChild(rPr);

            XmlElement t = doc.CreateElement("w", "t", mainNs);
            t.InnerText = text;
            r.AppendChild(t);
            p.AppendChild(r);

            return p;
        }

        /// <summary>
        /// Reuses CreateHeaderLine and adds a 1.5 pt bottom border set 8 pt below the text. It also
        /// raises the space after from 40 to 160, which is 8 pt.
        /// </summary>
        private static XmlElement CreateHeaderLineWithBorder(XmlDocument doc, string text, double ptSize, bool bold, string align, string borderColor, XmlNamespaceManager ns)
        {
            XmlElement pLine = CreateHeaderLine(doc, text, ptSize, bold, align, ns);
            string mainNs = ns.LookupNamespace("w");
            XmlElement pPr = pLine.SelectSingleNode("w:pPr", ns) as XmlElement;
            if (pPr != null)
            {
                XmlElement pBdr = doc.CreateElement("w", "pBdr", mainNs);
                XmlElement bottom = doc.CreateElement("w", "bottom", mainNs);
                bottom.SetAttribute("val", mainNs, "single");
                bottom.SetAttribute("sz", mainNs, "12"); // 1.5 pt
                bottom.SetAttribute("space", mainNs, "8");
                // A null colour falls back to the same value EnsureDocumentHeader passes.
                bottom.SetAttribute("color", mainNs, borderColor ?? "1B365D");
                pBdr.AppendChild(bottom);
                pPr.AppendChild(pBdr);

                XmlElement spacingNode = pPr.SelectSingleNode("w:spacing", ns) as XmlElement;
                if (spacingNode != null)
                {
                    spacingNode.SetAttribute("after", mainNs, "160");
                }
            }
            return pLine;
        }

        /// <summary>
        /// Builds an 11 pt Times New Roman paragraph with 1.1 line spacing and the given space
        /// after, in twentieths of a point (80 is 4 pt). keepNext is set on every paragraph it
        /// makes, so a run of them stays on one page with whatever follows.
        /// </summary>
        private static XmlElement CreateStandardParagraph(XmlDocument doc, string text, bool bold, int spaceAfter, XmlNamespaceManager ns)
        {
            string mainNs = ns.LookupNamespace("w");
            XmlElement p = doc.CreateElement("w", "p", mainNs);
            XmlElement pPr = doc.CreateElement("w", "pPr", mainNs);

            XmlElement keepNext = doc.CreateElement("w", "keepNext", mainNs);
            keepNext.SetAttribute("val", mainNs, "1");
            pPr.AppendChild(keepNext);

            XmlElement spacing = doc.CreateElement("w", "spacing", mainNs);
            spacing.SetAttribute("after", mainNs, spaceAfter.ToString());
            spacing.SetAttribute("line", mainNs, "264");
            spacing.SetAttribute("lineRule", mainNs, "auto");
            pPr.AppendChild(spacing);
            p.AppendChild(pPr);

            XmlElement r = doc.CreateElement("w", "r", mainNs);
            XmlElement rPr = doc.CreateElement("w", "rPr", mainNs);
            XmlElement rFonts = doc.CreateElement("w", "rFonts", mainNs);
            rFonts.SetAttribute("ascii", mainNs, "Times New Roman");
            rFonts.SetAttribute("hAnsi", mainNs, "Times New Roman");
            rPr.AppendChild(rFonts);

            if (bold)
            {
                XmlElement b = doc.CreateElement("w", "b", mainNs);
                b.SetAttribute("val", mainNs, "1");
                rPr.AppendChild(b);
            }

            XmlElement sz = doc.CreateElement("w", "sz", mainNs);
            sz.SetAttribute("val", mainNs, "22"); // 11 pt
            rPr.AppendChild(sz);
            r.AppendChild(rPr);

            XmlElement t = doc.CreateElement("w", "t", mainNs);
            t.SetAttribute("xml:space", "preserve");
            t.InnerText = text ?? "";
            r.AppendChild(t);
            p.AppendChild(r);

            return p;
        }

        /// <summary>
        /// Replaces the cell's paragraphs with one 10 pt paragraph per line of text, keeping tcPr
        /// and any children that are not paragraphs. Example: "A\nB" becomes two paragraphs. Null
        /// or empty text gives one empty paragraph, so the cell keeps the paragraph a
        /// WordprocessingML cell must contain.
        /// </summary>
        private static void SetCellText(XmlElement tc, string text, string alignment, XmlNamespaceManager ns, bool bold = false)
        {
            if (tc == null) return;
            string mainNs = ns.LookupNamespace("w");
            XmlNodeList existParas = tc.SelectNodes("./w:p", ns);
            if (existParas != null)
            {
                foreach (XmlNode ep in existParas)
                    tc.RemoveChild(ep);
            }

            string[] lines = (text ?? "").Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
            if (lines.Length == 0) lines = new[] { "" };

            for (int i = 0; i < lines.Length; i++)
            {
                XmlElement p = tc.OwnerDocument.CreateElement("w", "p", mainNs);
                XmlElement pPr = tc.OwnerDocument.CreateElement("w", "pPr", mainNs);
                XmlElement spacing = tc.OwnerDocument.CreateElement("w", "spacing", mainNs);
                spacing.SetAttribute("before", mainNs, "20");
                spacing.SetAttribute("after", mainNs, "20");
                spacing.SetAttribute("line", mainNs, "240");
                spacing.SetAttribute("lineRule", mainNs, "auto");
                pPr.AppendChild(spacing);

                XmlElement jc = tc.OwnerDocument.CreateElement("w", "jc", mainNs);
                // An empty or null alignment falls back to left.
                jc.SetAttribute("val", mainNs, string.IsNullOrEmpty(alignment) ? "left" : alignment);
                pPr.AppendChild(jc);
                p.AppendChild(pPr);

                XmlElement r = tc.OwnerDocument.CreateElement("w", "r", mainNs);
                XmlElement rPr = tc.OwnerDocument.CreateElement("w", "rPr", mainNs);
                XmlElement rFonts = tc.OwnerDocument.CreateElement("w", "rFonts", mainNs);
                rFonts.SetAttribute("ascii", mainNs, "Times New Roman");
                rFonts.SetAttribute("hAnsi", mainNs, "Times New Roman");
                rPr.AppendChild(rFonts);

                if (bold)
                {
                    rPr.AppendChild(tc.OwnerDocument.CreateElement("w", "b", mainNs));
                    rPr.AppendChild(tc.OwnerDocument.CreateElement("w", "bCs", mainNs));
                }

                XmlElement sz = tc.OwnerDocument.CreateElement("w", "sz", mainNs);
                sz.SetAttribute("val", mainNs, "20"); // 10 pt
                rPr.AppendChild(sz);
                r.AppendChild(rPr);

                XmlElement t = tc.OwnerDocument.CreateElement("w", "t", mainNs);
                t.SetAttribute("xml:space", "preserve");
                t.InnerText = lines[i];
                r.AppendChild(t);
                p.AppendChild(r);

                tc.AppendChild(p);
            }
        }

        /// <summary>
        /// Replaces the paragraph's direct runs with a single 11 pt run and keeps pPr, so the
        /// template paragraph's alignment, spacing and borders stay. Runs nested in other elements,
        /// such as hyperlinks, are not direct children and stay.
        /// </summary>
        private static void SetParagraphText(XmlElement p, string text, XmlNamespaceManager ns, bool bold = false)
        {
            if (p == null) return;
            string mainNs = ns.LookupNamespace("w");
            XmlNodeList existRuns = p.SelectNodes("./w:r", ns);
            if (existRuns != null)
            {
                foreach (XmlNode er in existRuns)
                    p.RemoveChild(er);
            }
            XmlElement r = p.OwnerDocument.CreateElement("w", "r", mainNs);
            XmlElement rPr = p.OwnerDocument.CreateElement("w", "rPr", mainNs);
            XmlElement rFonts = p.OwnerDocument.CreateElement("w", "rFonts", mainNs);
            rFonts.SetAttribute("ascii", mainNs, "Times New Roman");
            rFonts.SetAttribute("hAnsi", mainNs, "Times New Roman");
            rPr.AppendChild(rFonts);

            if (bold)
            {
                rPr.AppendChild(p.OwnerDocument.CreateElement("w", "b", mainNs));
                rPr.AppendChild(p.OwnerDocument.CreateElement("w", "bCs", mainNs));
            }

            XmlElement sz = p.OwnerDocument.CreateElement("w", "sz", mainNs);
            sz.SetAttribute("val", mainNs, "22"); // 11 pt
            rPr.AppendChild(sz);
            r.AppendChild(rPr);

            // CreateTextElement preserves spaces and turns null into an empty string.
            XmlElement t = CreateTextElement(p.OwnerDocument, text, mainNs);
            r.AppendChild(t);
            p.AppendChild(r);
        }

        /// <summary>
        /// Points every reference to the style ids 5 and 6 at the names GenerateDocx gives those
        /// styles in styles.xml; returns whether any reference was changed.
        /// </summary>
        private static bool RemapStyleRefs(XmlDocument doc, XmlNamespaceManager ns)
        {
            string mainNs = ns.LookupNamespace("w");
            // Matches by element name and exact value anywhere in the given document, so one query
            // covers paragraphs, runs and tables in document.xml as well as style links in
            // styles.xml.
            XmlNodeList refs = doc.SelectNodes("//*[(self::w:pStyle or self::w:rStyle or self::w:tblStyle or self::w:basedOn or self::w:next or self::w:link) and (@w:val='5' or @w:val='6')]", ns);
            foreach (XmlElement r in refs)
                r.SetAttribute("val", mainNs, r.GetAttribute("val", mainNs) == "5" ? "TableCpmkMatrix" : "TableExamHeader");
            // The result feeds sChanged for styles.xml; GenerateDocx ignores it for document.xml,
            // which is rewritten in any case.
            return refs.Count > 0;
        }

        /// <summary>
        /// Builds a w:t with preserved spacing; null text gives an empty string.
        /// </summary>
        private static XmlElement CreateTextElement(XmlDocument doc, string text, string wNs)
        {
            XmlElement t = doc.CreateElement("w", "t", wNs);
            t.SetAttribute("xml:space", "preserve");
            t.InnerText = text ?? "";
            return t;
        }
    }
}
