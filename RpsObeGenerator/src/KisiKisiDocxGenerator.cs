/*
 * Builds an assessment blueprint (kisi-kisi) Word document by copying a .docx template to the
 * output path and rebuilding the body of its word/document.xml. GenerateDocx gets the template
 * bytes from GetTemplateBytes, writes them out, and reopens the file as a zip archive. It hands
 * the parsed XML to ProcessKisiKisiDocument, which clears the body and appends headings, an
 * identity table, the blueprint matrix with a total row, a Bloom-level summary and a sign-off
 * table. The template's section properties are put back last. The remaining helpers emit raw
 * WordprocessingML elements in the "w" namespace taken from the shared XmlNamespaceManager, and
 * every table they build declares a width of 10750 dxa.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.IO.Compression;

namespace RpsObeGenerator
{
    public static class KisiKisiDocxGenerator
    {
        /// <summary>
        /// Writes the finished document to outputPath, replacing any file already there. The
        /// template copy is written first and then edited in place through ZipArchiveMode.Update.
        /// Throws when naskah or outputPath is missing, when no template can be found, or when the
        /// template has no word/document.xml.
        /// </summary>
        public static void GenerateDocx(NaskahSoalData naskah, RpsData rps, string outputPath)
        {
            if (naskah == null) throw new ArgumentNullException("naskah");
            if (string.IsNullOrEmpty(outputPath)) throw new ArgumentNullException("outputPath");

            // GetDirectoryName returns an empty string for a bare file name, so a relative name
            // with no folder skips the directory creation and resolves against the current
            // directory.
            string outDir = Path.GetDirectoryName(outputPath);
            if (!string.IsNullOrEmpty(outDir) && !Directory.Exists(outDir))
            {
                Directory.CreateDirectory(outDir);
            }

            // 1. Extract template bytes
            byte[] templateBytes = GetTemplateBytes();
            // GetTemplateBytes returns null once every disk path and the embedded resource have
            // failed, so null here means no template source was usable.
            if (templateBytes == null || templateBytes.Length == 0)
            {
                throw new FileNotFoundException("Template naskah (Sampel_Soal.docx) tidak ditemukan.");
            }

            // The template must be on disk at the target path before ZipFile.Open, because the
            // archive is edited in place rather than built from memory.
            File.WriteAllBytes(outputPath, templateBytes);

            using (ZipArchive zip = System.IO.Compression.ZipFile.Open(outputPath, ZipArchiveMode.Update))
            {
                ZipArchiveEntry docEntry = zip.GetEntry("word/document.xml");
                if (docEntry == null)
                    throw new Exception("word/document.xml tidak ditemukan dalam template.");

                XmlDocument xmlDoc = new XmlDocument();
                // A null resolver stops XmlDocument from fetching external DTDs or entities
                // referenced by the template XML while loading.
                xmlDoc.XmlResolver = null;
                using (Stream stream = docEntry.Open())
                {
                    xmlDoc.Load(stream);
                }

                XmlNamespaceManager ns = new XmlNamespaceManager(xmlDoc.NameTable);
                // Every XPath query and element built later uses this "w" prefix, so it must match
                // the WordprocessingML main namespace exactly.
                ns.AddNamespace("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

                // Build our Kisi-Kisi XML content inside document.xml body
                ProcessKisiKisiDocument(xmlDoc, naskah, rps, ns);

                // Deleting the entry and creating a fresh one replaces the old XML completely.
                // Writing into the existing entry stream would overwrite it in place, and a
                // shorter result would leave trailing bytes of the old content behind.
                docEntry.Delete();
                ZipArchiveEntry newDocEntry = zip.CreateEntry("word/document.xml", CompressionLevel.Optimal);
                using (StreamWriter writer = new StreamWriter(newDocEntry.Open(), Encoding.UTF8))
                {
                    xmlDoc.Save(writer);
                }
            }
        }

        /// <summary>
        /// Returns the first template that can be read, searching in a fixed order: the application
        /// base folder, its Templates subfolder, the same two under the current directory, and then
        /// the per-user LocalApplicationData folder. If none of these works, it falls back to the
        /// embedded resource.
        /// </summary>
        private static byte[] GetTemplateBytes()
        {
            string[] possiblePaths = new string[]
            {
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sampel_Soal.docx"),
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Templates", "Sampel_Soal.docx"),
                Path.Combine(Directory.GetCurrentDirectory(), "Sampel_Soal.docx"),
                Path.Combine(Directory.GetCurrentDirectory(), "Templates", "Sampel_Soal.docx"),
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "RPS_OBE_Generator", "Sampel_Soal.docx")
            };

            foreach (string p in possiblePaths)
            {
                if (!string.IsNullOrEmpty(p) && File.Exists(p))
                {
                    // A file that exists but cannot be read, for example because it is locked, is
                    // skipped silently and the next candidate is tried.
                    try
                    {
                        return File.ReadAllBytes(p);
                    }
                    catch { }
                }
            }

            // Extract from embedded resources
            Assembly asm = Assembly.GetExecutingAssembly();
            // The manifest resource name carries a different file name from the disk candidates,
            // so a template placed on disk and the embedded one are looked up independently.
            using (Stream resStream = asm.GetManifestResourceStream("RpsObeGenerator.soal_template.docx"))
            {
                if (resStream != null)
                {
                    using (MemoryStream ms = new MemoryStream())
                    {
                        resStream.CopyTo(ms);
                        return ms.ToArray();
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Replaces the entire body content with the generated blueprint. Most sections are built
        /// in one of two languages, chosen from naskah.Bahasa. The kisi-kisi items come from naskah
        /// when present; otherwise they are generated from naskah and rps.
        /// </summary>
        private static void ProcessKisiKisiDocument(XmlDocument doc, NaskahSoalData naskah, RpsData rps, XmlNamespaceManager ns)
        {
            // The language match is a case-insensitive substring test. "English" or "ENG" switch
            // to English text, while "Indonesia" or a null value keep Indonesian.
            bool isEnglish = !string.IsNullOrEmpty(naskah.Bahasa) && naskah.Bahasa.IndexOf("eng", StringComparison.OrdinalIgnoreCase) >= 0;

            XmlNode body = doc.SelectSingleNode("//w:body", ns);
            if (body == null) return;

            // sectPr holds page size, margins and orientation. It is cloned before RemoveAll wipes
            // the body so that it can be re-added at the end, since WordprocessingML expects it as
            // the last child of body.
            XmlNode originalSectPr = doc.SelectSingleNode("//w:body/w:sectPr", ns);
            XmlNode clonedSectPr = originalSectPr != null ? originalSectPr.CloneNode(true) : null;

            // RemoveAll drops every child and attribute of body, so none of the template's own
            // paragraphs or tables survive.
            body.RemoveAll();
            string wNS = ns.LookupNamespace("w");

            // 1. Header Paragraphs (Official Documentation Standards)
            string headerMinistry = isEnglish ? "MINISTRY OF HIGHER EDUCATION, RESEARCH, AND INNOVATION" : "KEMENTERIAN PENDIDIKAN, KEBUDAYAAN, RISET, DAN TEKNOLOGI";
            // A null program name falls back to a language-specific placeholder before
            // upper-casing. For example, "Teknik Informatika" becomes "FAKULTAS / PROGRAM STUDI
            // TEKNIK INFORMATIKA".
            string headerProdi = isEnglish ? "FACULTY / STUDY PROGRAM OF " + (naskah.ProgramStudi ?? "GENERAL STUDIES").ToUpper() : "FAKULTAS / PROGRAM STUDI " + (naskah.ProgramStudi ?? "UMUM").ToUpper();
            string kisikisiTitle = isEnglish ? "ASSESSMENT BLUEPRINT & TEST SPECIFICATION MATRIX (OBE): " + (naskah.JenisAsesmen ?? "EXAMINATION").ToUpper() : "KISI-KISI PENULISAN SOAL EVALUASI PEMBELAJARAN (OBE): " + (naskah.JenisAsesmen ?? "ASESMEN").ToUpper();
            string kisikisiSubtitle = isEnglish ? "ACADEMIC YEAR 2026/2027   |   SEMESTER " + (naskah.Semester ?? "-") : "TAHUN AKADEMIK 2026/2027   |   SEMESTER " + (naskah.Semester ?? "-");

            body.AppendChild(CreateParagraph(doc, headerMinistry, 10, true, "center", 20, 20, ns));
            body.AppendChild(CreateParagraph(doc, headerProdi, 11, true, "center", 20, 30, ns));
            body.AppendChild(CreateParagraph(doc, kisikisiTitle, 12.5, true, "center", 30, 30, ns));
            // Only the subtitle gets a bottom rule, which visually separates the heading block
            // from the identity table below.
            body.AppendChild(CreateParagraphWithBorder(doc, kisikisiSubtitle, 9.5, false, "center", 20, 140, "1B365D", ns));

            // 2. Identitas Mata Kuliah Table
            XmlElement identTable = CreateTable(doc, ns);
            AddIdentityRow(doc, identTable, isEnglish ? "Course Title" : "Mata Kuliah", naskah.NamaMK ?? "-", isEnglish ? "Course Code" : "Kode Mata Kuliah", naskah.KodeMK ?? "-", ns);
            AddIdentityRow(doc, identTable, isEnglish ? "Study Program" : "Program Studi", naskah.ProgramStudi ?? "-", isEnglish ? "Semester / Credits" : "Semester / SKS", (naskah.Semester ?? "-") + " / 2 SKS", ns);
            AddIdentityRow(doc, identTable, isEnglish ? "Lecturer" : "Dosen Pengampu", naskah.DosenPengampu ?? "-", isEnglish ? "Assessment Type" : "Jenis Evaluasi", naskah.JenisAsesmen ?? "-", ns);
            AddIdentityRow(doc, identTable, isEnglish ? "Exam Format" : "Bentuk Soal", naskah.BentukSoal ?? "-", isEnglish ? "Difficulty Level" : "Tingkat Kesulitan", naskah.LevelSoal ?? "-", ns);
            // A question count of zero or less prints "-". Otherwise, for example, 25 with English
            // text gives "25 Questions / English", and 25 with Indonesian text and a null Bahasa
            // gives "25 Butir / Indonesia".
            AddIdentityRow(doc, identTable, isEnglish ? "Time / Date" : "Hari / Waktu", (naskah.HariTanggal ?? "-") + " (" + (naskah.JamWaktu ?? "-") + ")", isEnglish ? "Items / Language" : "Jml Soal / Bahasa", (naskah.JumlahSoal > 0 ? naskah.JumlahSoal + (isEnglish ? " Questions" : " Butir") : "-") + " / " + (naskah.Bahasa ?? "Indonesia"), ns);
            body.AppendChild(identTable);

            // An empty string yields a paragraph with spacing but no run, so it acts as a vertical
            // spacer between tables.
            body.AppendChild(CreateParagraph(doc, "", 10, false, "left", 60, 60, ns));

            // 3. Main Blueprint Matrix
            string blueprintTitle = isEnglish ? "I. MATRIX OF TEST SPECIFICATIONS & COURSE LEARNING OUTCOMES (CLO) ALIGNMENT" : "I. MATRIKS KISI-KISI PENULISAN SOAL DAN PENYELARASAN CPMK";
            body.AppendChild(CreateParagraph(doc, blueprintTitle, 10.5, true, "left", 80, 40, ns));

            string blueprintDesc = isEnglish ? "The matrix below establishes constructive alignment between Program Learning Outcomes (PLO/CPL), Course Learning Outcomes (CLO/CPMK), Syllabus Topics, Question Indicators, Cognitive Bloom Taxonomy Levels, Question Format, Item Numbers, and Scoring Weights." : "Matriks di bawah ini memetakan keselarasan konstruktif antara Capaian Pembelajaran Lulusan (CPL), Capaian Pembelajaran Mata Kuliah (CPMK), Bahan Kajian Pokok, Indikator Ketercapaian Soal, Level Taksonomi Bloom, Bentuk Soal, Nomor Butir, dan Bobot Penilaian.";
            body.AppendChild(CreateParagraph(doc, blueprintDesc, 8.5, false, "both", 0, 80, ns));

            // Generate question prep items dynamically if list is absent
            List<KisiKisiItem> kisikisiItems = naskah.KisiKisiList;
            // Both a null list and an empty list trigger generation, so an explicitly empty
            // KisiKisiList never produces an empty matrix.
            if (kisikisiItems == null || kisikisiItems.Count == 0)
            {
                kisikisiItems = SoalAiEngine.GenerateKisiKisi(naskah, rps);
            }

            XmlElement bpTable = CreateTable(doc, ns);
            string[] bpHeaders = isEnglish ? new string[] { "No", "PLO", "CLO", "Course Topic / Module", "Assessment Question Indicator", "Bloom Level", "Question Format", "Item No.", "Weight" } : new string[] { "No", "CPL", "CPMK", "Bahan Kajian / Pokok Bahasan", "Indikator Ketercapaian Soal", "Level Bloom", "Bentuk Soal", "No. Butir", "Bobot" };
            // These nine widths add up to 500+950+950+1800+2800+1100+1100+800+750 = 10750 dxa,
            // which equals the width CreateTable declares. The array must line up one-to-one with
            // bpHeaders and with each rowData.
            int[] bpWidths = new int[] { 500, 950, 950, 1800, 2800, 1100, 1100, 800, 750 };
            
            AddHeaderRow(doc, bpTable, bpHeaders, bpWidths, ns);

            // The total is the plain sum of BobotPoin and is not normalised. For example, weights
            // 20, 30 and 40 print a total of "90%".
            int totalWeight = 0;
            foreach (KisiKisiItem item in kisikisiItems)
            {
                totalWeight += item.BobotPoin;
                // Each null field is shown as a fixed default in its cell. A null NomorButir shows
                // the item's own Nomor, so item 3 with no butir text shows "3".
                string[] rowData = new string[]
                {
                    item.Nomor.ToString(),
                    item.KodeCpl ?? "CPL 01",
                    item.KodeCpmk ?? "CPMK 1",
                    item.PokokBahasan ?? "-",
                    item.IndikatorSoal ?? "-",
                    item.LevelBloom ?? "C3",
                    item.BentukSoal ?? "-",
                    item.NomorButir ?? item.Nomor.ToString(),
                    item.BobotPoin + "%"
                };
                AddDataRow(doc, bpTable, rowData, bpWidths, ns);
            }

            string totalWeightLabel = isEnglish ? "TOTAL SCORING WEIGHT" : "TOTAL BOBOT KELULUSAN ASESMEN";
            // The total row spans all columns but the last, placing the label under the first
            // eight columns and the sum under "Bobot".
            AddTotalRow(doc, bpTable, totalWeightLabel, totalWeight + "%", bpWidths, ns);
            body.AppendChild(bpTable);

            body.AppendChild(CreateParagraph(doc, "", 10, false, "left", 60, 60, ns));

            // 4. Bloom Taxonomy Proportion Summary
            string bloomTitle = isEnglish ? "II. COGNITIVE BLOOM TAXONOMY DISTRIBUTION SUMMARY" : "II. RINGKASAN DISTRIBUSI LEVEL KOGNITIF TAKSONOMI BLOOM";
            body.AppendChild(CreateParagraph(doc, bloomTitle, 10.5, true, "left", 80, 40, ns));

            XmlElement bloomTable = CreateTable(doc, ns);
            string[] btHeaders = isEnglish ? new string[] { "Cognitive Dimension", "Target Category", "Course Focus Area", "Proportion (%)" } : new string[] { "Dimensi Kognitif Bloom", "Kategori Kognitif", "Fokus Penilaian Capaian", "Proporsi Bobot (%)" };
            // These widths also add up to 10750 dxa. Because AddDataRow aligns cells by column
            // index, the fourth column here, the proportion, comes out left-aligned.
            int[] btWidths = new int[] { 2600, 2400, 3750, 2000 };
            AddHeaderRow(doc, bloomTable, btHeaders, btWidths, ns);

            int pC1C2 = 0, pC3C4 = 0, pC5C6 = 0;
            foreach (var item in kisikisiItems)
            {
                // Levels are upper-cased, so "c2" counts as C1–C2. The first test wins, which puts
                // a mixed label such as "C2-C4" in the C1–C2 bucket. Any level matching neither
                // test, including null or empty, goes to the C5–C6 bucket.
                string lv = (item.LevelBloom ?? "").ToUpper();
                // Buckets accumulate item weights, not item counts. For example, items at C2 (20),
                // C4 (30) and C6 (50) give 20%, 30% and 50%.
                if (lv.Contains("C1") || lv.Contains("C2")) pC1C2 += item.BobotPoin;
                else if (lv.Contains("C3") || lv.Contains("C4")) pC3C4 += item.BobotPoin;
                else pC5C6 += item.BobotPoin;
            }

            // This fallback applies only when all three sums are zero, which happens when there
            // are no items or every weight is zero.
            if (pC1C2 == 0 && pC3C4 == 0 && pC5C6 == 0) { pC3C4 = 60; pC5C6 = 40; } // Safe fallback distribution

            // The first column of these Bloom rows uses the same Indonesian text in both
            // languages; only the second and third columns switch.
            AddDataRow(doc, bloomTable, new string[] { "Level 1: Dasar (C1 - C2)", isEnglish ? "Remembering & Understanding" : "Mengingat & Memahami", isEnglish ? "Foundational recall and conceptual comprehension" : "Penguasaan konsep dasar dan pemahaman terminologi", pC1C2 + "%" }, btWidths, ns);
            AddDataRow(doc, bloomTable, new string[] { "Level 2: Menengah (C3 - C4)", isEnglish ? "Applying & Analyzing" : "Menerapkan & Menganalisis", isEnglish ? "Contextual methodology application and problem deconstruction" : "Penerapan metode dan analisis pemecahan masalah kontekstual", pC3C4 + "%" }, btWidths, ns);
            AddDataRow(doc, bloomTable, new string[] { "Level 3: Tinggi / HOTS (C5 - C6)", isEnglish ? "Evaluating & Creating" : "Mengevaluasi & Mencipta", isEnglish ? "Critical synthesis, systemic audit, and original artifact design" : "Evaluasi kritis, audit substantif, dan perancangan luaran orisinal", pC5C6 + "%" }, btWidths, ns);
            body.AppendChild(bloomTable);

            body.AppendChild(CreateParagraph(doc, "", 10, false, "left", 80, 80, ns));

            // 5. Sign-Off Validation Table
            string signOffTitle = isEnglish ? "III. ASSESSMENT VALIDATION & QUALITY ASSURANCE SIGN-OFF" : "III. PENGESAHAN DAN VALIDASI MUTU KISI-KISI ASESMEN";
            body.AppendChild(CreateParagraph(doc, signOffTitle, 10.5, true, "left", 80, 40, ns));

            XmlElement signTable = CreateTable(doc, ns);
            // The three signers and their column headers are fixed. Only the lecturer's name comes
            // from naskah, and the other two cells are placeholder text.
            string[] signHeaders = isEnglish ? new string[] { "Course Lecturer / Author", "Head of Subject Cluster (KBK)", "Head of Study Program (Kaprodi)" } : new string[] { "Dosen Pengampu / Penyusun", "Koordinator Rumpun Ilmu (KBK)", "Ketua Program Studi" };
            int[] signWidths = new int[] { 3600, 3600, 3600 };
            AddHeaderRow(doc, signTable, signHeaders, signWidths, ns);
            // A null DosenPengampu prints a bracketed placeholder, leaving a name to be written in
            // by hand.
            AddSignDataRow(doc, signTable, naskah.DosenPengampu ?? "[Nama Dosen Pengampu]", "[Koordinator Bidang Keahlian]", "[Ketua Program Studi]", signWidths, ns);
            body.AppendChild(signTable);

            // 6. Append back section properties
            if (clonedSectPr != null)
            {
                body.AppendChild(clonedSectPr);
            }
        }

        /// <summary>
        /// Returns an empty table element holding only tblPr; callers append rows afterwards. The
        /// properties are appended as tblW, jc, tblBorders, tblCellMar, following the order the
        /// WordprocessingML schema requires inside tblPr.
        /// </summary>
        private static XmlElement CreateTable(XmlDocument doc, XmlNamespaceManager ns)
        {
            string wNS = ns.LookupNamespace("w");
            XmlElement tbl = doc.CreateElement("w", "tbl", wNS);
            XmlElement tblPr = doc.CreateElement("w", "tblPr", wNS);
            
            XmlElement tblW = doc.CreateElement("w", "tblW", wNS);
            // The width is in dxa (twentieths of a point): 10750 dxa is 537.5 pt, about 7.47
            // inches.
            tblW.SetAttribute("w", wNS, "10750");
            tblW.SetAttribute("type", wNS, "dxa");
            tblPr.AppendChild(tblW);

            XmlElement jc = doc.CreateElement("w", "jc", wNS);
            jc.SetAttribute("val", wNS, "center");
            tblPr.AppendChild(jc);

            XmlElement tblBorders = doc.CreateElement("w", "tblBorders", wNS);
            string[] borderTypes = new string[] { "top", "left", "bottom", "right", "insideH", "insideV" };
            foreach (string b in borderTypes)
            {
                XmlElement bElem = doc.CreateElement("w", b, wNS);
                bElem.SetAttribute("val", wNS, "single");
                // Border size is given in eighths of a point, so 4 draws a 0.5 pt line on the
                // outer edges and on every inner gridline.
                bElem.SetAttribute("sz", wNS, "4");
                bElem.SetAttribute("space", wNS, "0");
                bElem.SetAttribute("color", wNS, "CBD5E1");
                tblBorders.AppendChild(bElem);
            }
            tblPr.AppendChild(tblBorders);

            XmlElement tblCellMar = doc.CreateElement("w", "tblCellMar", wNS);
            string[] marginTypes = new string[] { "top", "bottom" };
            foreach (string m in marginTypes)
            {
                XmlElement mElem = doc.CreateElement("w", m, wNS);
                // Default cell padding is 80 dxa (4 pt) at the top and bottom and 120 dxa (6 pt)
                // at the left and right, for every cell in the table.
                mElem.SetAttribute("w", wNS, "80");
                mElem.SetAttribute("type", wNS, "dxa");
                tblCellMar.AppendChild(mElem);
            }
            string[] marginTypesLR = new string[] { "left", "right" };
            foreach (string m in marginTypesLR)
            {
                XmlElement mElem = doc.CreateElement("w", m, wNS);
                mElem.SetAttribute("w", wNS, "120");
                mElem.SetAttribute("type", wNS, "dxa");
                tblCellMar.AppendChild(mElem);
            }
            tblPr.AppendChild(tblCellMar);

            tbl.AppendChild(tblPr);
            return tbl;
        }

        /// <summary>
        /// Appends one dark header row with white bold text. widths must have at least as many
        /// entries as headers, or the index into widths throws.
        /// </summary>
        private static void AddHeaderRow(XmlDocument doc, XmlElement tbl, string[] headers, int[] widths, XmlNamespaceManager ns)
        {
            string wNS = ns.LookupNamespace("w");
            XmlElement tr = doc.CreateElement("w", "tr", wNS);
            XmlElement trPr = doc.CreateElement("w", "trPr", wNS);
            // tblHeader marks the row to repeat at the top of each page when the table breaks
            // across pages.
            XmlElement tblHeader = doc.CreateElement("w", "tblHeader", wNS);
            trPr.AppendChild(tblHeader);
            tr.AppendChild(trPr);

            for (int i = 0; i < headers.Length; i++)
            {
                XmlElement tc = doc.CreateElement("w", "tc", wNS);
                XmlElement tcPr = doc.CreateElement("w", "tcPr", wNS);
                XmlElement tcW = doc.CreateElement("w", "tcW", wNS);
                tcW.SetAttribute("w", wNS, widths[i].ToString());
                tcW.SetAttribute("type", wNS, "dxa");
                tcPr.AppendChild(tcW);

                XmlElement shd = doc.CreateElement("w", "shd", wNS);
                shd.SetAttribute("val", wNS, "clear");
                shd.SetAttribute("color", wNS, "auto");
                shd.SetAttribute("fill", wNS, "1E293B");
                tcPr.AppendChild(shd);

                XmlElement vAlign = doc.CreateElement("w", "vAlign", wNS);
                vAlign.SetAttribute("val", wNS, "center");
                tcPr.AppendChild(vAlign);
                tc.AppendChild(tcPr);

                XmlElement p = CreateParagraph(doc, headers[i], 8.5, true, "center", 40, 40, ns);
                // Inject white text override on run rPr
                XmlElement rPr = p.SelectSingleNode(".//w:rPr", ns) as XmlElement;
                if (rPr != null)
                {
                    XmlElement color = doc.CreateElement("w", "color", wNS);
                    color.SetAttribute("val", wNS, "FFFFFF");
                    rPr.AppendChild(color);
                }
                tc.AppendChild(p);
                tr.AppendChild(tc);
            }
            tbl.AppendChild(tr);
        }

        /// <summary>
        /// Appends one plain row, one cell per entry of data, with widths indexed in step with it.
        /// </summary>
        private static void AddDataRow(XmlDocument doc, XmlElement tbl, string[] data, int[] widths, XmlNamespaceManager ns)
        {
            string wNS = ns.LookupNamespace("w");
            XmlElement tr = doc.CreateElement("w", "tr", wNS);

            for (int i = 0; i < data.Length; i++)
            {
                XmlElement tc = doc.CreateElement("w", "tc", wNS);
                XmlElement tcPr = doc.CreateElement("w", "tcPr", wNS);
                XmlElement tcW = doc.CreateElement("w", "tcW", wNS);
                tcW.SetAttribute("w", wNS, widths[i].ToString());
                tcW.SetAttribute("type", wNS, "dxa");
                tcPr.AppendChild(tcW);

                XmlElement vAlign = doc.CreateElement("w", "vAlign", wNS);
                vAlign.SetAttribute("val", wNS, "center");
                tcPr.AppendChild(vAlign);
                tc.AppendChild(tcPr);

                // Alignment depends only on column position. Columns 3 and 4, the topic and
                // indicator in the blueprint matrix, are left-aligned and all others are centred.
                // The same rule applies to any table that uses this method.
                string align = (i == 0 || i == 1 || i == 2 || i == 5 || i == 6 || i == 7 || i == 8) ? "center" : "left";
                XmlElement p = CreateParagraph(doc, data[i], 8.5, false, align, 20, 20, ns);
                tc.AppendChild(p);
                tr.AppendChild(tc);
            }
            tbl.AppendChild(tr);
        }

        /// <summary>
        /// Builds a two-cell row: a label cell merged across all but the last grid column, then a
        /// value cell. For the nine blueprint widths, gridSpan is 8 and the merged width is 10750 −
        /// 750 = 10000 dxa.
        /// </summary>
        private static void AddTotalRow(XmlDocument doc, XmlElement tbl, string label, string totalVal, int[] widths, XmlNamespaceManager ns)
        {
            string wNS = ns.LookupNamespace("w");
            XmlElement tr = doc.CreateElement("w", "tr", wNS);
            int totalW = 0;
            // Summing every width except the last gives the merged cell the combined width of the
            // columns it spans.
            for (int i = 0; i < widths.Length - 1; i++) totalW += widths[i];

            XmlElement tc1 = doc.CreateElement("w", "tc", wNS);
            XmlElement tc1Pr = doc.CreateElement("w", "tcPr", wNS);
            XmlElement gridSpan = doc.CreateElement("w", "gridSpan", wNS);
            gridSpan.SetAttribute("val", wNS, (widths.Length - 1).ToString());
            tc1Pr.AppendChild(gridSpan);
            XmlElement tc1W = doc.CreateElement("w", "tcW", wNS);
            tc1W.SetAttribute("w", wNS, totalW.ToString());
            tc1W.SetAttribute("type", wNS, "dxa");
            tc1Pr.AppendChild(tc1W);
            XmlElement shd1 = doc.CreateElement("w", "shd", wNS);
            shd1.SetAttribute("fill", wNS, "F1F5F9");
            tc1Pr.AppendChild(shd1);
            tc1.AppendChild(tc1Pr);
            tc1.AppendChild(CreateParagraph(doc, label, 8.5, true, "right", 30, 30, ns));
            tr.AppendChild(tc1);

            XmlElement tc2 = doc.CreateElement("w", "tc", wNS);
            XmlElement tc2Pr = doc.CreateElement("w", "tcPr", wNS);
            XmlElement tc2W = doc.CreateElement("w", "tcW", wNS);
            tc2W.SetAttribute("w", wNS, widths[widths.Length - 1].ToString());
            tc2W.SetAttribute("type", wNS, "dxa");
            tc2Pr.AppendChild(tc2W);
            XmlElement shd2 = doc.CreateElement("w", "shd", wNS);
            shd2.SetAttribute("fill", wNS, "F1F5F9");
            tc2Pr.AppendChild(shd2);
            tc2.AppendChild(tc2Pr);
            tc2.AppendChild(CreateParagraph(doc, totalVal, 9, true, "center", 30, 30, ns));
            tr.AppendChild(tc2);

            tbl.AppendChild(tr);
        }

        /// <summary>
        /// Builds one identity row with a fixed four-column layout: a bold shaded label, its value,
        /// a second bold shaded label, and its value. These widths add up to 10750 dxa.
        /// </summary>
        private static void AddIdentityRow(XmlDocument doc, XmlElement tbl, string label1, string val1, string label2, string val2, XmlNamespaceManager ns)
        {
            string wNS = ns.LookupNamespace("w");
            XmlElement tr = doc.CreateElement("w", "tr", wNS);
            int[] widths = { 1800, 3500, 1800, 3650 };
            string[] data = { label1, val1, label2, val2 };
            bool[] bolds = { true, false, true, false };

            for (int i = 0; i < 4; i++)
            {
                XmlElement tc = doc.CreateElement("w", "tc", wNS);
                XmlElement tcPr = doc.CreateElement("w", "tcPr", wNS);
                XmlElement tcW = doc.CreateElement("w", "tcW", wNS);
                tcW.SetAttribute("w", wNS, widths[i].ToString());
                tcW.SetAttribute("type", wNS, "dxa");
                tcPr.AppendChild(tcW);

                // Only the two label cells, at indexes 0 and 2, get the light fill, which
                // separates labels from values.
                if (i == 0 || i == 2)
                {
                    XmlElement shd = doc.CreateElement("w", "shd", wNS);
                    shd.SetAttribute("fill", wNS, "F8FAFC");
                    tcPr.AppendChild(shd);
                }
                tc.AppendChild(tcPr);
                tc.AppendChild(CreateParagraph(doc, data[i], 8.5, bolds[i], "left", 20, 20, ns));
                tr.AppendChild(tc);
            }
            tbl.AppendChild(tr);
        }

        /// <summary>
        /// Builds one row with a signature block in each of three cells, ordered to match the three
        /// sign-off headers. widths needs at least three entries.
        /// </summary>
        private static void AddSignDataRow(XmlDocument doc, XmlElement tbl, string name1, string name2, string name3, int[] widths, XmlNamespaceManager ns)
        {
            string wNS = ns.LookupNamespace("w");
            XmlElement tr = doc.CreateElement("w", "tr", wNS);
            string[] names = { name1, name2, name3 };

            for (int i = 0; i < 3; i++)
            {
                XmlElement tc = doc.CreateElement("w", "tc", wNS);
                XmlElement tcPr = doc.CreateElement("w", "tcPr", wNS);
                XmlElement tcW = doc.CreateElement("w", "tcW", wNS);
                tcW.SetAttribute("w", wNS, widths[i].ToString());
                tcW.SetAttribute("type", wNS, "dxa");
                tcPr.AppendChild(tcW);
                tc.AppendChild(tcPr);

                tc.AppendChild(CreateParagraph(doc, "Tanggal: _______________", 8, false, "center", 20, 10, ns));
                // The 480 twentieths of a point after this line leave 24 pt of blank space for a
                // handwritten signature above the name.
                tc.AppendChild(CreateParagraph(doc, "Tanda Tangan:", 8, false, "center", 10, 480, ns));
                tc.AppendChild(CreateParagraph(doc, names[i], 8.5, true, "center", 10, 10, ns));
                tc.AppendChild(CreateParagraph(doc, "NIP/NIDN. ___________________", 8, false, "center", 10, 20, ns));
                tr.AppendChild(tc);
            }
            tbl.AppendChild(tr);
        }

        /// <summary>
        /// Returns a single paragraph with alignment and spacing, plus one run when text is
        /// non-empty. align must be a valid w:jc value such as "left", "center", "right" or "both".
        /// beforeDxa and afterDxa are paragraph spacing in twentieths of a point.
        /// </summary>
        private static XmlElement CreateParagraph(XmlDocument doc, string text, double ptSize, bool bold, string align, int beforeDxa, int afterDxa, XmlNamespaceManager ns)
        {
            string wNS = ns.LookupNamespace("w");
            XmlElement p = doc.CreateElement("w", "p", wNS);
            XmlElement pPr = doc.CreateElement("w", "pPr", wNS);
            XmlElement jc = doc.CreateElement("w", "jc", wNS);
            jc.SetAttribute("val", wNS, align);
            pPr.AppendChild(jc);

            XmlElement spacing = doc.CreateElement("w", "spacing", wNS);
            spacing.SetAttribute("before", wNS, beforeDxa.ToString());
            spacing.SetAttribute("after", wNS, afterDxa.ToString());
            pPr.AppendChild(spacing);
            p.AppendChild(pPr);

            // For null or empty text, no run is created, which leaves a paragraph that has only
            // spacing.
            if (!string.IsNullOrEmpty(text))
            {
                XmlElement r = doc.CreateElement("w", "r", wNS);
                XmlElement rPr = doc.CreateElement("w", "rPr", wNS);
                if (bold) rPr.AppendChild(doc.CreateElement("w", "b", wNS));
                XmlElement sz = doc.CreateElement("w", "sz", wNS);
                // w:sz is measured in half-points and the cast truncates. For example, 12.5 pt
                // gives 25, 9.5 gives 19 and 8.5 gives 17.
                sz.SetAttribute("val", wNS, ((int)(ptSize * 2)).ToString());
                rPr.AppendChild(sz);
                r.AppendChild(rPr);
                XmlElement t = doc.CreateElement("w", "t", wNS);
                // Setting InnerText escapes characters such as & and <, so user text cannot break
                // the XML structure.
                t.InnerText = text;
                r.AppendChild(t);
                p.AppendChild(r);
            }

            return p;
        }

        /// <summary>
        /// Builds the same paragraph as CreateParagraph and then adds a bottom border under it.
        /// borderColor is a hex RGB string, and a null value falls back to the same dark blue the
        /// caller passes.
        /// </summary>
        private static XmlElement CreateParagraphWithBorder(XmlDocument doc, string text, double ptSize, bool bold, string align, int beforeDxa, int afterDxa, string borderColor, XmlNamespaceManager ns)
        {
            XmlElement p = CreateParagraph(doc, text, ptSize, bold, align, beforeDxa, afterDxa, ns);
            string wNS = ns.LookupNamespace("w");
            XmlElement pPr = p.SelectSingleNode("w:pPr", ns) as XmlElement;
            if (pPr != null)
            {
                XmlElement pBdr = doc.CreateElement("w", "pBdr", wNS);
                XmlElement btmBdr = doc.CreateElement("w", "bottom", wNS);
                btmBdr.SetAttribute("val", wNS, "single");
                // The border size of 12 eighths gives a 1.5 pt rule, and space 8 puts it 8 pt
                // below the text.
                btmBdr.SetAttribute("sz", wNS, "12");
                btmBdr.SetAttribute("space", wNS, "8");
                btmBdr.SetAttribute("color", wNS, borderColor ?? "1B365D");
                pBdr.AppendChild(btmBdr);
                pPr.AppendChild(pBdr);
            }
            return p;
        }
    }
}
