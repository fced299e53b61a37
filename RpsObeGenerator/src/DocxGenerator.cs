/*
 * Fills a Word .docx template with course-plan data from an RpsData object and writes the finished
 * file to disk. GenerateDocx copies the template bytes into a writable memory stream, opens it as
 * a zip archive, loads word/document.xml into an XmlDocument, passes it to ApplyDataToXml, and
 * then replaces the archive entry with the edited XML. ApplyDataToXml finds header paragraphs by
 * marker text and tables by their index in one list selected at the start. It fills cells through
 * the SetCellText overloads, clones or removes rows and tables to match list lengths, and rebuilds
 * rubric tables row by row. Every helper uses one XmlNamespaceManager that binds the "w" prefix.
 * The run also writes back into rps: CpmkList is replaced by a sorted copy, and BobotPenilaianList
 * may be filled in.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Xml;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace RpsObeGenerator
{
    /// <summary>
    /// Holds no fields, so every method works only on the XmlDocument, namespace manager and
    /// RpsData passed to it. Filling one document has no effect on the next.
    /// </summary>
    public static class DocxGenerator
    {
        /// <summary>
        /// Entry point. Each call starts again from the template bytes, and outputPath is
        /// overwritten with the result. Any XML or zip error propagates to the caller, and in that
        /// case nothing is written to disk.
        /// </summary>
        public static void GenerateDocx(RpsData rps, string outputPath)
        {
            // Both checks run before any file-system work, so bad arguments never create a
            // directory.
            if (rps == null) throw new ArgumentNullException("rps");
            if (string.IsNullOrEmpty(outputPath)) throw new ArgumentNullException("outputPath");

            // GetDirectoryName returns an empty string for a bare file name such as "rps.docx".
            // The directory is only created when the path has a directory part that does not exist
            // yet.
            string dir = Path.GetDirectoryName(outputPath);
            if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }

            // 1. Load original template bytes
            using (MemoryStream templateMs = TemplateData.GetBaseTemplateStream())
            {
                // 2. We will copy the template stream to a writable MemoryStream
                //    to avoid any "stream disposed" errors and allow ZipArchive updates.
                using (MemoryStream workStream = new MemoryStream())
                {
                    // CopyTo leaves the new stream's position at its end. Rewinding lets the
                    // archive read the copied zip from its first byte.
                    templateMs.CopyTo(workStream);
                    workStream.Position = 0;
                    
                    // 3. Open ZipArchive in Update mode, keeping the stream open
                    using (ZipArchive archive = new ZipArchive(workStream, ZipArchiveMode.Update, leaveOpen: true))
                    {
                        // The body text lives only in this entry, so a template without it cannot
                        // be filled and the method stops here.
                        ZipArchiveEntry docEntry = archive.GetEntry("word/document.xml");
                        if (docEntry == null)
                        {
                            throw new InvalidOperationException("word/document.xml tidak ditemukan di dalam template.");
                        }

                        // 4. Read the document.xml content
                        XmlDocument xmlDoc = new XmlDocument();
                        // With no resolver, loading does not fetch any external DTD or entity that
                        // the XML refers to.
                        xmlDoc.XmlResolver = null;
                        using (Stream entryStream = docEntry.Open())
                        using (StreamReader reader = new StreamReader(entryStream, Encoding.UTF8))
                        {
                            xmlDoc.Load(reader);
                        }

                        // 5. Modify XML Data for Word Namespaces
                        XmlNamespaceManager ns = new XmlNamespaceManager(xmlDoc.NameTable);
                        // Every XPath query and CreateElement call in this class uses the "w"
                        // prefix bound here. Without the binding, queries such as "//w:p" would
                        // fail to resolve the prefix.
                        ns.AddNamespace("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

                        // Apply Program Studi / Faculty / University to general paragraphs
                        ApplyDataToXml(xmlDoc, ns, rps);

                        // 6. Update document.xml inside ZipArchive
                        docEntry.Delete();
                        // Deleting the old entry and creating a new one means the new entry holds
                        // only the saved XML. No bytes of the old document remain after it.
                        ZipArchiveEntry newEntry = archive.CreateEntry("word/document.xml", CompressionLevel.Optimal);
                        using (Stream newEntryStream = newEntry.Open())
                        using (StreamWriter streamWriter = new StreamWriter(newEntryStream, Encoding.UTF8))
                        {
                            // The archive's using block has to end before workStream.ToArray runs,
                            // because disposing the archive is what writes the updated zip into
                            // workStream. leaveOpen keeps workStream usable for that read.
                            xmlDoc.Save(streamWriter);
                        }
                    }

                    // 7. Save the completed .docx file
                    File.WriteAllBytes(outputPath, workStream.ToArray());
                }
            }
        }

        /// <summary>
        /// Runs the fill steps in a fixed order: header paragraphs, tables 0 to 3, weekly tables 4
        /// to 7, task tables from index 8, rubric tables from index 11, and finally removal of
        /// blank rows from every table. The later steps depend on the table indexes as they stood
        /// in the template.
        /// </summary>
        private static void ApplyDataToXml(XmlDocument doc, XmlNamespaceManager ns, RpsData rps)
        {
            // 1. Process Header Paragraphs (Program Studi, Fakultas, Universitas)
            XmlNodeList paragraphs = doc.SelectNodes("//w:p", ns);
            if (paragraphs != null)
            {
                foreach (XmlNode p in paragraphs)
                {
                    // InnerText joins the text of all runs in the paragraph, so a marker split
                    // across several runs still matches.
                    string text = p.InnerText;
                    // Matching is case-sensitive, and the else-if order decides ties. A paragraph
                    // that contains both "PROGRAM STUDI" and "FAKULTAS" receives only the program
                    // name.
                    if (text.Contains("PROGRAM STUDI"))
                    {
                        // When the property is null, the marker text itself is written back, so
                        // the paragraph keeps a visible placeholder.
                        ReplaceRunText(p, ns, rps.ProgramStudi ?? "PROGRAM STUDI");
                    }
                    else if (text.Contains("FAKULTAS"))
                    {
                        ReplaceRunText(p, ns, rps.Fakultas ?? "FAKULTAS");
                    }
                    else if (text.Contains("UNIVERSITAS"))
                    {
                        ReplaceRunText(p, ns, rps.PerguruanTinggi ?? "UNIVERSITAS");
                    }
                }
            }

            // 2. Process Tables
            XmlNodeList tables = doc.SelectNodes("//w:tbl", ns);
            // Returning here also skips the weekly, task and rubric steps and the blank-row
            // cleanup, because all of them come later in this method.
            if (tables == null || tables.Count == 0) return;

            // -- TABLE 1: Program Studi info --
            if (tables.Count >= 1)
            {
                // "./w:tr" takes only the table's own rows, so rows of any table nested inside a
                // cell are not counted in the indexes used below.
                XmlNodeList t1Rows = tables[0].SelectNodes("./w:tr", ns);
                // Rows 1, 3 and 4 are read below, so the table needs at least five rows before any
                // of them is touched.
                if (t1Rows != null && t1Rows.Count >= 5)
                {
                    // Row index 1: Nama MK, Kode MK, Rumpun MK, SKS, Semester, Tanggal Revisi
                    XmlNodeList row1Cells = t1Rows[1].SelectNodes("./w:tc", ns);
                    // Cell 0 of the row is left alone. Cells 1 to 6 receive the values in the
                    // order listed in the comment above.
                    if (row1Cells != null && row1Cells.Count >= 7)
                    {
                        SetCellText((XmlElement)row1Cells[1], rps.NamaMK, ns);
                        SetCellText((XmlElement)row1Cells[2], rps.KodeMK, ns);
                        SetCellText((XmlElement)row1Cells[3], rps.RumpunMK, ns);
                        // The SKS number gets a unit suffix. For example, BobotSKS 3 is written as
                        // "3 SKS".
                        SetCellText((XmlElement)row1Cells[4], rps.BobotSKS + " SKS", ns);
                        SetCellText((XmlElement)row1Cells[5], rps.Semester.ToString(), ns);
                        SetCellText((XmlElement)row1Cells[6], rps.TanggalRevisi, ns);
                    }

                    // Row index 3: Nama Cell 1: Dosen Pengembang | Cell 2: KP RMK | Cell 3: Kaprodi
                    XmlNodeList row3Cells = t1Rows[3].SelectNodes("./w:tc", ns);
                    if (row3Cells != null && row3Cells.Count >= 4)
                    {
                        // The "\n" turns into a second paragraph inside SetCellText. For example,
                        // DosenPengembang "A" with a null NidnPengembang gives the lines "A" and
                        // "NIDN: -".
                        string dosenInfo = (rps.DosenPengembang ?? "") + "\nNIDN: " + (rps.NidnPengembang ?? "-");
                        string koorRmkInfo = (rps.KoordinatorRmk ?? "") + "\nNIDN: " + (rps.NidnKoordinator ?? "-");
                        string kaprodiInfo = (rps.Kaprodi ?? "") + "\nNIDN: " + (rps.NidnKaprodi ?? "-");

                        SetCellText((XmlElement)row3Cells[1], dosenInfo, ns);
                        SetCellText((XmlElement)row3Cells[2], koorRmkInfo, ns);
                        SetCellText((XmlElement)row3Cells[3], kaprodiInfo, ns);
                    }

                    // Row index 4: Kuliah deskripsi
                    XmlNodeList row4Cells = t1Rows[4].SelectNodes("./w:tc", ns);
                    if (row4Cells != null && row4Cells.Count >= 2)
                    {
                        SetCellText((XmlElement)row4Cells[1], rps.DeskripsiMK, ns);
                    }
                }
            }

            // -- TABLE 2: CPL & CPMK --
            if (tables.Count >= 2)
            {
                XmlNodeList t2Rows = tables[1].SelectNodes("./w:tr", ns);
                // This table is filled only when it has at least six rows. Row 1 takes the CPL
                // data, and rows from index 3 take the CPMK entries.
                if (t2Rows != null && t2Rows.Count >= 6)
                {
                    // Row CPL
                    XmlNodeList cplCells = t2Rows[1].SelectNodes("./w:tc", ns);
                    if (cplCells != null && cplCells.Count >= 3)
                    {
                        // One builder collects one code per line for cell 1. The other collects
                        // "code: description" lines for cell 2, so both cells list the CPLs in the
                        // same order.
                        StringBuilder cplIdSb = new StringBuilder();
                        StringBuilder cplDescSb = new StringBuilder();
                        if (rps.CplList != null)
                        {
                            foreach (var cpl in rps.CplList)
                            {
                                cplIdSb.AppendLine(cpl.Kode);
                                cplDescSb.AppendLine(string.Format("{0}: {1}", cpl.Kode, cpl.Deskripsi));
                            }
                        }
                        // TrimEnd drops the final line break that AppendLine added. Without it,
                        // SetCellText would add an empty trailing paragraph to the cell.
                        SetCellText((XmlElement)cplCells[1], cplIdSb.ToString().TrimEnd(), ns);
                        SetCellText((XmlElement)cplCells[2], cplDescSb.ToString().TrimEnd(), ns);
                    }

                    // Rows CPMK: Start from row index 3
                    if (rps.CpmkList != null)
                    {
                        // CPMK i goes into row i + 3, and the loop stops at the table's last row.
                        // With 5 CPMKs and 7 rows, rows 3 to 6 get CPMKs 0 to 3 and the fifth is
                        // not written, because no rows are added here.
                        for (int i = 0; i < rps.CpmkList.Count && (i + 3) < t2Rows.Count; i++)
                        {
                            var cpmk = rps.CpmkList[i];
                            XmlNodeList cpmkCells = t2Rows[i + 3].SelectNodes("./w:tc", ns);
                            if (cpmkCells != null && cpmkCells.Count >= 4)
                            {
                                SetCellText((XmlElement)cpmkCells[1], cpmk.Kode, ns);
                                SetCellText((XmlElement)cpmkCells[2], cpmk.Deskripsi, ns);
                                SetCellText((XmlElement)cpmkCells[3], cpmk.CplTerkait, ns);
                            }
                        }
                    }
                }
            }

            // -- TABLE 3: Bahan Kajian --
            if (tables.Count >= 3)
            {
                XmlNodeList t3Rows = tables[2].SelectNodes("./w:tr", ns);
                // Only the first row is used. Its cell 1 receives the whole list of study
                // materials as one multi-line value.
                if (t3Rows != null && t3Rows.Count >= 1)
                {
                    XmlNodeList bahanCells = t3Rows[0].SelectNodes("./w:tc", ns);
                    if (bahanCells != null && bahanCells.Count >= 2)
                    {
                        List<string> bahanKajianLines = new List<string>();
                        if (rps.BahanKajianList != null)
                        {
                            for (int i = 0; i < rps.BahanKajianList.Count; i++)
                            {
                                string s = rps.BahanKajianList[i];
                                // Entries that already start with "Minggu " (in any letter case)
                                // are kept as they are. Others get a prefix with their 1-based
                                // position, so "Pengantar" at index 0 becomes "Minggu 1:
                                // Pengantar".
                                if (!s.StartsWith("Minggu ", System.StringComparison.OrdinalIgnoreCase))
                                {
                                    bahanKajianLines.Add(string.Format("Minggu {0}: {1}", i + 1, s));
                                }
                                else
                                {
                                    bahanKajianLines.Add(s);
                                }
                            }
                        }
                        // Each joined line becomes its own left-aligned paragraph in the cell.
                        SetCellText((XmlElement)bahanCells[1], string.Join("\n", bahanKajianLines.ToArray()), "left", ns);
                    }
                }
            }

            // -- TABLE 4: Bobot Penilaian --
            if (tables.Count >= 4)
            {
                XmlElement t4 = (XmlElement)tables[3];
                XmlNodeList t4Rows = t4.SelectNodes("./w:tr", ns);
                // Eight rows are required because row 8 is the fallback start of the reference
                // rows when no marker row is found below.
                if (t4Rows != null && t4Rows.Count >= 8)
                {
                    // Sort CPMK by numeric sub-code
                    if (rps.CpmkList != null && rps.CpmkList.Count > 0)
                    {
                        // Sorts by the first run of digits in each code, with codes that have no
                        // digits going last (key 999), and then by the full code. "CPMK 10", "CPMK
                        // 2" and "Sub" come out as CPMK 2, CPMK 10, Sub. The sorted list replaces
                        // rps.CpmkList, so the generated weights and column labels below follow
                        // this order.
                        rps.CpmkList = rps.CpmkList
                            .OrderBy(c => {
                                System.Text.RegularExpressions.Match m =
                                    System.Text.RegularExpressions.Regex.Match(c.Kode ?? "", @"\d+");
                                return m.Success ? int.Parse(m.Value) : 999;
                            })
                            .ThenBy(c => c.Kode)
                            .ToList();
                    }

                    // With no CPMKs, three placeholder columns are still laid out, labelled "CPMK
                    // 1" to "CPMK 3".
                    int cpmkCount = (rps.CpmkList != null && rps.CpmkList.Count > 0) ? rps.CpmkList.Count : 3;
                    int totalTableWidth = 5931;
                    // The fixed 5931 dxa is shared equally between the CPMK columns using integer
                    // division. With 4 CPMKs each column gets 1482, and the remainder of 3 is
                    // dropped.
                    int dynCellWidth = totalTableWidth / System.Math.Max(1, cpmkCount);

                    // --- TR[0] : Pertemuan ---
                    XmlNodeList row0Cells = t4Rows[0].SelectNodes("./w:tc", ns);
                    if (row0Cells != null && row0Cells.Count >= 2)
                    {
                        XmlElement tcPr1 = row0Cells[1].SelectSingleNode("./w:tcPr", ns) as XmlElement;
                        XmlElement gridSpan = tcPr1 != null ? tcPr1.SelectSingleNode("./w:gridSpan", ns) as XmlElement : null;
                        if (gridSpan != null)
                        {
                            // The second cell of the first row spans the form column, the weight
                            // column and every CPMK column. With 4 CPMKs the span becomes 6.
                            gridSpan.SetAttribute("val", ns.LookupNamespace("w"), (2 + cpmkCount).ToString());
                        }
                    }

                    // --- TR[1] : Header ---
                    XmlElement headerRow = (XmlElement)t4Rows[1];
                    XmlNodeList headerCells = headerRow.SelectNodes("./w:tc", ns);

                    // The header layout is: cell 0 holds the label, cell 1 the form, cell 2 the
                    // weight, and cells from index 3 hold one CPMK code each. The header needs
                    // these three base cells before any columns are adjusted.
                    if (headerCells != null && headerCells.Count >= 3)
                    {
                        SetCellText((XmlElement)headerCells[1], "Bentuk Penilaian", "left", ns, true);
                        SetCellText((XmlElement)headerCells[2], "Bobot", "center", ns, true);

                        // Synchronize number of CPMK columns in header (tc 3 to end)
                        while (headerCells.Count < (3 + cpmkCount))
                        {
                            // New columns are copies of the last cell, so they keep its borders
                            // and shading. The list is selected again after each change so that
                            // Count reflects the row's current cells.
                            XmlElement clone = (XmlElement)headerCells[headerCells.Count - 1].CloneNode(true);
                            headerRow.AppendChild(clone);
                            headerCells = headerRow.SelectNodes("./w:tc", ns);
                        }

                        // Extra columns are removed down to one per CPMK, so the row lines up with
                        // the merged rows, whose second cell spans 2 + cpmkCount columns.
                        while (headerCells.Count > (3 + cpmkCount))
                        {
                            headerRow.RemoveChild(headerCells[headerCells.Count - 1]);
                            headerCells = headerRow.SelectNodes("./w:tc", ns);
                        }

                        // Each CPMK column gets its code in bold and centred, plus the shared
                        // width computed above. The body rows later use the same width so the
                        // columns line up.
                        for (int i = 0; i < cpmkCount && (3 + i) < headerCells.Count; i++)
                        {
                            XmlElement cell = (XmlElement)headerCells[3 + i];
                            // The placeholder label is used only when the CPMK list is empty,
                            // which is the case where cpmkCount fell back to 3.
                            string cpmkKode = (rps.CpmkList != null && i < rps.CpmkList.Count) ? rps.CpmkList[i].Kode : "CPMK " + (i + 1);
                            SetCellText(cell, cpmkKode, "center", ns, true);
                            SetCellWidth(cell, dynCellWidth, ns);
                        }
                    }

                    // --- Locate "Pustaka" start row ---
                    XmlElement startKomponenRow = null;
                    int komponenIndex = -1;
                    // Looks from row 2 onward for the first row whose first cell mentions
                    // "Pustaka" or whose second cell starts with "Utama:". That row ends the block
                    // of assessment rows.
                    for (int t = 2; t < t4Rows.Count; t++)
                    {
                        XmlNodeList rowCells = t4Rows[t].SelectNodes("./w:tc", ns);
                        string firstText = (rowCells != null && rowCells.Count > 0) ? rowCells[0].InnerText.Trim() : "";
                        string secondText = (rowCells != null && rowCells.Count > 1) ? rowCells[1].InnerText.Trim() : "";
                        if (firstText.IndexOf("Pustaka", StringComparison.OrdinalIgnoreCase) >= 0 ||
                            secondText.StartsWith("Utama:"))
                        {
                            startKomponenRow = (XmlElement)t4Rows[t];
                            komponenIndex = t;
                            break;
                        }
                    }
                    // When no marker row is found, rows 2 to 7 are taken as the assessment rows.
                    // The eight-row check above guarantees these rows exist.
                    if (komponenIndex < 0) komponenIndex = 8;

                    // Save fixed component rows (Kehadiran, etc) BEFORE Pustaka row
                    List<XmlElement> fixedRows = new List<XmlElement>();
                    // The rows are taken from the list read before any cloning, so this block
                    // holds exactly the template rows between the header and the marker.
                    for (int t = 2; t < komponenIndex; t++)
                    {
                        fixedRows.Add((XmlElement)t4Rows[t]);
                    }

                    // Initialise bobot if empty
                    if (rps.BobotPenilaianList == null || rps.BobotPenilaianList.Count == 0)
                    {
                        // Weights are generated only when none were supplied, using three tasks
                        // when no target is set. The result is stored back in rps, so later calls
                        // see the same list.
                        int targetTasks = rps.TargetJumlahTugas > 0 ? rps.TargetJumlahTugas : 3;
                        rps.BobotPenilaianList = AiEngine.GenerateBobotPenilaian(rps.CpmkList, targetTasks, rps.SertakanKuis);
                    }

                    // Dynamically clone rows to match bobot count
                    int itemCount = rps.BobotPenilaianList.Count;
                    int rowsAvailable = fixedRows.Count;

                    // Extra rows are copies of the last assessment row, inserted just before the
                    // reference row so the block stays contiguous. With 6 rows and 8 items, 2
                    // copies are added. When the block is empty, nothing is cloned and the filling
                    // loop below writes no rows.
                    if (itemCount > rowsAvailable && rowsAvailable > 0)
                    {
                        XmlElement templateRow = fixedRows[rowsAvailable - 1];
                        for (int t = rowsAvailable; t < itemCount; t++)
                        {
                            XmlElement clonedRow = (XmlElement)templateRow.CloneNode(true);
                            if (startKomponenRow != null)
                                t4.InsertBefore(clonedRow, startKomponenRow);
                            else
                                t4.AppendChild(clonedRow);
                            fixedRows.Add(clonedRow);
                        }
                    }
                    else if (itemCount < rowsAvailable)
                    {
                        // Surplus rows are removed from the end of the block. With 6 rows and 4
                        // items, the rows at positions 5 and 4 are removed, and the order of the
                        // remaining rows is kept.
                        for (int t = rowsAvailable - 1; t >= itemCount; t--)
                        {
                            t4.RemoveChild(fixedRows[t]);
                            fixedRows.RemoveAt(t);
                        }
                    }

                    // Populate fixed rows with AI data
                    for (int i = 0; i < rps.BobotPenilaianList.Count && i < fixedRows.Count; i++)
                    {
                        BobotItem bItem = rps.BobotPenilaianList[i];
                        XmlElement targetRow = fixedRows[i];

                        XmlNodeList cells = targetRow.SelectNodes("./w:tc", ns);
                        // Rows with fewer than three cells cannot hold a form and a weight, so
                        // they keep their template text.
                        if (cells == null || cells.Count < 3) continue;

                        // Ensure columns: 3 base + cpmkCount
                        while (cells.Count < (3 + cpmkCount))
                        {
                            XmlElement clone = (XmlElement)cells[cells.Count - 1].CloneNode(true);
                            targetRow.AppendChild(clone);
                            cells = targetRow.SelectNodes("./w:tc", ns);
                        }
                        // This trims to the same 3 + cpmkCount cells as the header, so the body and
                        // header columns stay aligned.
                        while (cells.Count > (3 + cpmkCount))
                        {
                            targetRow.RemoveChild(cells[cells.Count - 1]);
                            cells = targetRow.SelectNodes("./w:tc", ns);
                        }

                        SetCellText((XmlElement)cells[1], bItem.BentukPenilaian, "left", ns, false);
                        // The total weight is written with a percent sign, for example 30 becomes
                        // "30%".
                        SetCellText((XmlElement)cells[2], bItem.BobotTotal + "%", "center", ns, false);

                        for (int k = 0; k < cpmkCount && (3 + k) < cells.Count; k++)
                        {
                            XmlElement cell = (XmlElement)cells[3 + k];
                            // GetCpmkVal is asked by 1-based column position, matching the sorted
                            // CPMK order. A value of 15 prints "15", and zero or less prints "-".
                            int val = bItem.GetCpmkVal(k + 1);
                            SetCellText(cell, val > 0 ? val.ToString() : "-", "center", ns, false);
                            SetCellWidth(cell, dynCellWidth, ns);
                        }
                    }

                    // --- Gridspans for static rows (Pustaka Utama, Pendukung, Media) ---
                    int totalGridSpan = 2 + cpmkCount;
                    // The rows are selected again so that the cloned rows are included and the
                    // removed rows are not.
                    XmlNodeList allT4Rows = t4.SelectNodes("./w:tr", ns);
                    foreach (XmlElement tRow in allT4Rows)
                    {
                        XmlNodeList cells = tRow.SelectNodes("./w:tc", ns);
                        if (cells == null || cells.Count < 2) continue;

                        // Only two-cell rows are widened. With 4 CPMKs their second cell spans 6
                        // grid columns, so label plus value covers the same 7 columns as the
                        // header's 3 + 4 cells.
                        if (cells.Count == 2)
                        {
                            XmlElement tcPr = cells[1].SelectSingleNode("./w:tcPr", ns) as XmlElement;
                            XmlElement gridSpan = tcPr != null ? tcPr.SelectSingleNode("./w:gridSpan", ns) as XmlElement : null;
                            if (gridSpan != null)
                            {
                                gridSpan.SetAttribute("val", ns.LookupNamespace("w"), totalGridSpan.ToString());
                            }
                        }

                        // The marker checks below run on every row with at least two cells, not
                        // only on two-cell rows. The first matching branch wins.
                        string c0 = cells[0].InnerText.Trim();
                        string c1 = cells[1].InnerText.Trim();

                        // The "Utama:" label is written back at the start of the content, so the
                        // same row is still recognised by its marker afterwards.
                        if (c0.IndexOf("Pustaka", StringComparison.OrdinalIgnoreCase) >= 0 || c1.StartsWith("Utama:"))
                        {
                            // A null list leaves only the label line "Utama:" in the cell.
                            string content = "Utama:\n" + string.Join("\n", (rps.PustakaUtama ?? new List<string>()).ToArray());
                            SetCellText((XmlElement)cells[1], content, "left", ns, false);
                        }
                        else if (c1.StartsWith("Pendukung:"))
                        {
                            string content = "Pendukung:\n" + string.Join("\n", (rps.PustakaPendukung ?? new List<string>()).ToArray());
                            SetCellText((XmlElement)cells[1], content, "left", ns, false);
                        }
                        else if (c0.IndexOf("Media", StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            // Software and hardware go on separate lines, with "-" standing in for
                            // a missing value.
                            string content = "Software: " + (rps.MediaSoftware ?? "-") + "\nHardware: " + (rps.MediaHardware ?? "-");
                            SetCellText((XmlElement)cells[1], content, "left", ns, false);
                        }
                        else if (c0.IndexOf("Dosen", StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            SetCellText((XmlElement)cells[1], rps.DosenPengampu ?? "-", "left", ns, false);
                        }
                        else if (c0.IndexOf("Team Teaching", StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            SetCellText((XmlElement)cells[1], rps.TeamTeaching ?? "-", "left", ns, false);
                        }
                        else if (c0.IndexOf("Syarat", StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            SetCellText((XmlElement)cells[1], rps.MataKuliahSyarat ?? "-", "left", ns, false);
                        }
                        else if (c0.IndexOf("Mahasiswa", StringComparison.OrdinalIgnoreCase) >= 0 && c0.IndexOf("Ambang", StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                             SetCellText((XmlElement)cells[1], rps.AmbangMahasiswa ?? "-", "left", ns, false);
                        }
                        else if (c0.IndexOf("Mata Kuliah", StringComparison.OrdinalIgnoreCase) >= 0 && c0.IndexOf("Ambang", StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                             SetCellText((XmlElement)cells[1], rps.AmbangMataKuliah ?? "-", "left", ns, false);
                        }
                    }
                }
            }

            // -- TABLE 5: Perkuliahan Per Minggu Minggu 1 - 4 (Index 4) --
            ApplyWeeklyTable(tables, 4, 1, 4, rps, ns);
            // -- TABLE 6: Perkuliahan Per Minggu Minggu 5 - 8 (Index 5) --
            ApplyWeeklyTable(tables, 5, 5, 8, rps, ns);
            // -- TABLE 7: Perkuliahan Per Minggu Minggu 9 - 12 (Index 6) --
            ApplyWeeklyTable(tables, 6, 9, 12, rps, ns);
            // -- TABLE 8: Perkuliahan Per Minggu Minggu 13 - 16 (Index 7) --
            ApplyWeeklyTable(tables, 7, 13, 16, rps, ns);

            // -- Tugas tables --
            ApplyTugasTables(tables, rps, ns);

            // -- Rubrik Penilaian CPMK tables --
            ApplyRubrikTables(tables, rps, ns);

            // Remove empty table rows to create clean tables with no blank rows in between
            XmlNodeList allTablesForCleanup = doc.SelectNodes("//w:tbl", ns);
            // Runs after all filling, cloning and insertion, so it also sees rows added by the
            // task and rubric steps.
            if (allTablesForCleanup != null)
            {
                foreach (XmlNode tblNode in allTablesForCleanup)
                {
                    XmlNodeList rows = tblNode.SelectNodes("./w:tr", ns);
                    if (rows == null) continue;
                    // Rows are walked from the end so that removing one does not shift the indexes
                    // still to be visited.
                    for (int i = rows.Count - 1; i >= 0; i--)
                    {
                        XmlNode tr = rows[i];
                        XmlNodeList tcs = tr.SelectNodes("./w:tc", ns);
                        if (tcs != null && tcs.Count >= 2)
                        {
                            string rawText = tr.InnerText ?? "";
                            // Only carriage returns, line feeds and ordinary spaces are stripped
                            // before the emptiness test. Rows with fewer than two cells are kept
                            // even when empty.
                            string cleanText = rawText.Replace("\r", "").Replace("\n", "").Replace(" ", "").Trim();
                            if (string.IsNullOrEmpty(cleanText))
                            {
                                tblNode.RemoveChild(tr);
                            }
                        }
                    }
                }
            }
        }

        // --- HELPERS FOR TEMPLATE FILLING ---

        private static void ApplyWeeklyTable(XmlNodeList tables, int tableIndex, int startWeek, int endWeek, RpsData rps, XmlNamespaceManager ns)
        {
            // A template with fewer tables than the index makes this a no-op for that week range.
            if (tableIndex >= tables.Count) return;
            XmlNodeList rows = tables[tableIndex].SelectNodes("./w:tr", ns);
            if (rows == null) return;

            // Row 0 is the header. Week w is written to row 1 + (w - startWeek) and is taken from
            // MingguList[w - 1]. For table index 5, row 1 receives MingguList[4].
            int weekNum = startWeek;
            int rowIdx = 1;

            while (rowIdx < rows.Count && weekNum <= endWeek)
            {
                // A missing item still advances both the row and the week together. The later
                // weeks therefore stay in their own rows, and the skipped row keeps its template
                // content.
                MingguItem item = (rps.MingguList != null && (weekNum - 1) < rps.MingguList.Count)
                    ? rps.MingguList[weekNum - 1]
                    : null;
                if (item == null)
                {
                    rowIdx++;
                    weekNum++;
                    continue;
                }

                XmlNodeList cells = rows[rowIdx].SelectNodes("./w:tc", ns);
                if (cells != null && cells.Count >= 10)
                {
                    // The cell shows the item's stored Minggu value, not the loop's week counter.
                    SetCellText((XmlElement)cells[0], item.Minggu.ToString(), ns);
                    SetCellText((XmlElement)cells[1], item.IdCpmk, ns);
                    SetCellText((XmlElement)cells[2], item.DeskripsiCpmk, ns);
                    SetCellText((XmlElement)cells[3], item.SubCpmk, ns);
                    SetCellText((XmlElement)cells[4], item.Indikator, ns);
                    SetCellText((XmlElement)cells[5], item.AsesmenBobot, ns);
                    SetCellText((XmlElement)cells[6], item.MateriPustaka, ns);
                    SetCellText((XmlElement)cells[7], item.MetodeWaktu, ns);
                    SetCellText((XmlElement)cells[8], item.Luring, ns);
                    SetCellText((XmlElement)cells[9], item.Daring, ns);
                }
                rowIdx++;
                weekNum++;
            }
        }

        private static void ApplyTugasTables(XmlNodeList tables, RpsData rps, XmlNamespaceManager ns)
        {
            // With no tasks, the task tables, including the second-task placeholders, are left as
            // in the template.
            if (rps.TugasList == null || rps.TugasList.Count == 0) return;

            // Tugas 1 is in Table 9 (Index 8)
            if (tables.Count < 9) return;
            // Table index 8 is the first task table. It is filled before any cloning, and the
            // clones for the third and later tasks are copied from it.
            PopulateSingleTugasTable((XmlElement)tables[8], rps.TugasList[0], 1, rps, ns);

            // With a single task, the two tables for the second task are detached from the
            // document. The ParentNode check skips a table that no longer has a parent.
            if (rps.TugasList.Count == 1)
            {
                // Remove Tugas 2 tables to avoid empty placeholders
                if (tables.Count >= 10 && tables[9].ParentNode != null)
                    tables[9].ParentNode.RemoveChild(tables[9]);
                if (tables.Count >= 11 && tables[10].ParentNode != null)
                    tables[10].ParentNode.RemoveChild(tables[10]);
            }
            else
            {
                // Tugas 2 is in Table 10 (Index 9)
                if (tables.Count >= 11 && rps.TugasList.Count >= 2)
                {
                    TugasItem tugas2 = rps.TugasList[1];
                    // The second task uses a two-table layout. Table 9 holds course details in
                    // rows 1, 2 and 3 and the title in row 5. Table 10 holds the task content.
                    XmlNodeList t9Rows = tables[9].SelectNodes("./w:tr", ns);
                    if (t9Rows != null && t9Rows.Count >= 6)
                    {
                        XmlNodeList cells1 = t9Rows[1].SelectNodes("./w:tc", ns);
                        if (cells1.Count >= 2) SetCellText((XmlElement)cells1[1], rps.NamaMK, ns);

                        XmlNodeList cells2 = t9Rows[2].SelectNodes("./w:tc", ns);
                        // Cells 1, 3 and 5 of row 2 receive the code, the SKS and the semester, so
                        // the row must have at least six cells.
                        if (cells2.Count >= 6)
                        {
                            SetCellText((XmlElement)cells2[1], rps.KodeMK, ns);
                            SetCellText((XmlElement)cells2[3], rps.BobotSKS + " SKS", ns);
                            SetCellText((XmlElement)cells2[5], rps.Semester.ToString(), ns);
                        }

                        XmlNodeList cells3 = t9Rows[3].SelectNodes("./w:tc", ns);
                        if (cells3.Count >= 2) SetCellText((XmlElement)cells3[1], rps.DosenPengembang ?? "-", ns);

                        XmlNodeList cellsJudul = t9Rows[5].SelectNodes("./w:tc", ns);
                        if (cellsJudul.Count >= 1)
                        {
                            // The title cell gets two lines, for example "Tugas 2: <title>"
                            // followed by "Pustaka: <references>".
                            SetCellText((XmlElement)cellsJudul[0], "Tugas 2: " + tugas2.Judul + "\nPustaka: " + tugas2.Pustaka, ns);
                        }
                    }

                    // Spec table Tugas 2 (Index 10)
                    XmlNodeList t10RowsList = tables[10].SelectNodes("./w:tr", ns);
                    // The content sits in the odd rows from 1 to 11, one value per row in the
                    // first cell, so at least twelve rows are needed.
                    if (t10RowsList != null && t10RowsList.Count >= 12)
                    {
                        XmlNodeList contentCells;
                        contentCells = t10RowsList[1].SelectNodes("./w:tc", ns);
                        if (contentCells.Count >= 1) SetCellText((XmlElement)contentCells[0], tugas2.Cpmk, ns);

                        contentCells = t10RowsList[3].SelectNodes("./w:tc", ns);
                        if (contentCells.Count >= 1) SetCellText((XmlElement)contentCells[0], tugas2.Deskripsi, ns);

                        contentCells = t10RowsList[5].SelectNodes("./w:tc", ns);
                        if (contentCells.Count >= 1) SetCellText((XmlElement)contentCells[0], tugas2.IndikatorKriteriaBobot, ns);

                        contentCells = t10RowsList[7].SelectNodes("./w:tc", ns);
                        if (contentCells.Count >= 1) SetCellText((XmlElement)contentCells[0], tugas2.JadwalPelaksanaan, ns);

                        contentCells = t10RowsList[9].SelectNodes("./w:tc", ns);
                        if (contentCells.Count >= 1) SetCellText((XmlElement)contentCells[0], tugas2.LainLain, ns);

                        contentCells = t10RowsList[11].SelectNodes("./w:tc", ns);
                        if (contentCells.Count >= 1) SetCellText((XmlElement)contentCells[0], tugas2.DaftarRujukan, ns);

                        // Rows after the twelfth are removed, so the specification table ends with
                        // the reference list.
                        while (t10RowsList.Count > 12)
                        {
                            tables[10].RemoveChild(t10RowsList[t10RowsList.Count - 1]);
                            t10RowsList = tables[10].SelectNodes("./w:tr", ns);
                        }
                    }
                }

                // Dynamically add tables for Tugas 3 and above (if any) before the RUBRIK section
                if (rps.TugasList.Count >= 3)
                {
                    XmlDocument doc = tables[8].OwnerDocument;
                    // New task tables go just before the rubric heading. Without the heading, they
                    // are appended to the parent of table 10, or of table 8 when there is no table
                    // 10.
                    XmlNode rubrikHeadingNode = FindRubrikHeadingNode(doc, ns);
                    XmlNode parent = (rubrikHeadingNode != null && rubrikHeadingNode.ParentNode != null)
                                    ? rubrikHeadingNode.ParentNode
                                    : (tables.Count >= 11 && tables[10].ParentNode != null ? tables[10].ParentNode : tables[8].ParentNode);

                    for (int i = 2; i < rps.TugasList.Count; i++)
                    {
                        TugasItem extraTugas = rps.TugasList[i];
                        // Clone Tugas 1 table as a placeholder template
                        XmlElement clonedTbl = (XmlElement)tables[8].CloneNode(true);
                        // The clone is made from table 8 after it was filled for task 1. Rows that
                        // are not rewritten here keep that table's content, and the number i + 1
                        // makes the third task read "Tugas 3".
                        PopulateSingleTugasTable(clonedTbl, extraTugas, i + 1, rps, ns);

                        // Create an empty paragraph for spacing
                        XmlElement emptyP = doc.CreateElement("w", "p", ns.LookupNamespace("w"));

                        // Each pair is inserted directly before the heading, so later tasks land
                        // after earlier ones. The empty paragraph keeps consecutive tables apart.
                        if (rubrikHeadingNode != null)
                        {
                            parent.InsertBefore(emptyP, rubrikHeadingNode);
                            parent.InsertBefore(clonedTbl, rubrikHeadingNode);
                        }
                        else
                        {
                            parent.AppendChild(emptyP);
                            parent.AppendChild(clonedTbl);
                        }
                    }
                }
            }
        }

        private static XmlNode FindRubrikHeadingNode(XmlDocument doc, XmlNamespaceManager ns)
        {
            // Only paragraphs directly under the body are searched, not paragraphs inside tables.
            // The first match in document order is returned, with case ignored.
            XmlNodeList paragraphs = doc.DocumentElement.SelectNodes("//w:body/w:p", ns);
            if (paragraphs != null)
            {
                foreach (XmlNode p in paragraphs)
                {
                    string text = p.InnerText.Trim();
                    if (text.IndexOf("RUBRIK PENILAIAN", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        return p;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Fills a task table laid out as 18 rows: course details in rows 1, 2, 3 and 5, and task
        /// content in the odd rows from 7 to 17. The cells in the other rows are left as they are.
        /// </summary>
        private static void PopulateSingleTugasTable(XmlElement tbl, TugasItem t, int tugasNum, RpsData rps, XmlNamespaceManager ns)
        {
            XmlNodeList rows = tbl.SelectNodes("./w:tr", ns);
            // A table with fewer than 18 rows is left completely unchanged.
            if (rows == null || rows.Count < 18) return;

            // Row 1: Mata Kuliah
            XmlNodeList cells1 = rows[1].SelectNodes("./w:tc", ns);
            if (cells1.Count >= 2) SetCellText((XmlElement)cells1[1], rps.NamaMK, ns);

            // Row 2: Kode MK, SKS, Semester
            XmlNodeList cells2 = rows[2].SelectNodes("./w:tc", ns);
            if (cells2.Count >= 6)
            {
                SetCellText((XmlElement)cells2[1], rps.KodeMK, ns);
                SetCellText((XmlElement)cells2[3], rps.BobotSKS + " SKS", ns);
                SetCellText((XmlElement)cells2[5], rps.Semester.ToString(), ns);
            }

            // Row 3: Dosen Pengembang
            XmlNodeList cells3 = rows[3].SelectNodes("./w:tc", ns);
            if (cells3.Count >= 2) SetCellText((XmlElement)cells3[1], rps.DosenPengembang ?? "-", ns);

            // Row 5: Judul Tugas & Pustaka
            XmlNodeList cellsJudul = rows[5].SelectNodes("./w:tc", ns);
            if (cellsJudul.Count >= 1)
            {
                // The task number passed in is used, not the item's position. For example,
                // tugasNum 3 and the title "Esai" give "Tugas 3: Esai" followed by a line with the
                // references.
                SetCellText((XmlElement)cellsJudul[0], string.Format("Tugas {0}: {1}\nPustaka: {2}", tugasNum, t.Judul, t.Pustaka), ns);
            }

            // Row 7: CPMK
            XmlNodeList cellsCpmk = rows[7].SelectNodes("./w:tc", ns);
            if (cellsCpmk.Count >= 1) SetCellText((XmlElement)cellsCpmk[0], t.Cpmk, ns);

            // Row 9: Deskripsi Tugas
            XmlNodeList cellsDesc = rows[9].SelectNodes("./w:tc", ns);
            if (cellsDesc.Count >= 1) SetCellText((XmlElement)cellsDesc[0], t.Deskripsi, ns);

            // Row 11: Indikator, Kriteria, Bobot
            XmlNodeList cellsInd = rows[11].SelectNodes("./w:tc", ns);
            if (cellsInd.Count >= 1) SetCellText((XmlElement)cellsInd[0], t.IndikatorKriteriaBobot, ns);

            // Row 13: Jadwal Pelaksanaan
            XmlNodeList cellsJadwal = rows[13].SelectNodes("./w:tc", ns);
            if (cellsJadwal.Count >= 1) SetCellText((XmlElement)cellsJadwal[0], t.JadwalPelaksanaan, ns);

            // Row 15: Lain-lain
            XmlNodeList cellsLain = rows[15].SelectNodes("./w:tc", ns);
            if (cellsLain.Count >= 1) SetCellText((XmlElement)cellsLain[0], t.LainLain, ns);

            // Row 17: Daftar Rujukan
            XmlNodeList cellsRujukan = rows[17].SelectNodes("./w:tc", ns);
            if (cellsRujukan.Count >= 1) SetCellText((XmlElement)cellsRujukan[0], t.DaftarRujukan, ns);

            // Remove extra unused cloned rows
            while (rows.Count > 18)
            {
                // The list is selected again after each removal, so the loop stops once the table
                // has exactly 18 rows.
                tbl.RemoveChild(rows[rows.Count - 1]);
                rows = tbl.SelectNodes("./w:tr", ns);
            }
        }

        private static void ApplyRubrikTables(XmlNodeList tables, RpsData rps, XmlNamespaceManager ns)
        {
            if (tables.Count < 12) return;

            // All rubric sections need table index 11 as the first rubric table. Its owner
            // document is used to build the new headings.
            XmlDocument doc = tables[11].OwnerDocument;

            // --- Table 12 (Index 11): Rubrik Penilaian Tugas 1 ---
            XmlNode heading1 = FindRubrikHeadingNode(doc, ns);
            // The first body paragraph that mentions the rubric heading is renamed for task 1.
            // Without it, the table is still filled and just has no renamed heading.
            if (heading1 != null)
            {
                SetParagraphText(heading1, "RUBRIK PENILAIAN CPMK TUGAS 1", ns);
            }

            XmlElement tbl1 = (XmlElement)tables[11];
            // Widths are set before the rows are rebuilt. PopulateRubrikTable then keeps only the
            // header row, and the new cells carry the same column widths.
            StandardizeRubrikTableWidths(tbl1, ns);
            List<RubrikItem> rubrikListT1 = GetRubrikForTugas(rps, 1);
            PopulateRubrikTable(tbl1, rubrikListT1, ns);
            // lastNode tracks the table after which the next generated heading and table are
            // inserted, so the sections appear in task order.
            XmlNode lastNode = tbl1;

            // --- Table 13 (Index 12): Rubrik Penilaian Tugas 2 ---
            if (tables.Count >= 13)
            {
                XmlElement tbl2 = (XmlElement)tables[12];
                // Walks the siblings after the first rubric table up to the second one. The first
                // paragraph mentioning "RUBRIK" there is taken as the second heading. If the
                // second table is not a later sibling, the walk runs to the end of the parent.
                XmlNode curr = tbl1.NextSibling;
                XmlNode heading2 = null;
                while (curr != null && !curr.Equals(tbl2))
                {
                    if (curr.LocalName == "p" && curr.InnerText.IndexOf("RUBRIK", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        heading2 = curr;
                        break;
                    }
                    curr = curr.NextSibling;
                }
                if (heading2 != null)
                {
                    SetParagraphText(heading2, "RUBRIK PENILAIAN CPMK TUGAS 2", ns);
                }

                StandardizeRubrikTableWidths(tbl2, ns);
                List<RubrikItem> rubrikListT2 = GetRubrikForTugas(rps, 2);
                PopulateRubrikTable(tbl2, rubrikListT2, ns);
                lastNode = tbl2;
            }

            // --- Create Dynamic Rubrik sections for Tugas 3 and above ---
            int targetTugas = rps.TargetJumlahTugas > 0 ? rps.TargetJumlahTugas : (rps.TugasList != null ? rps.TugasList.Count : 2);
            // The number of sections comes from TargetJumlahTugas. When that is 0, it comes from
            // the task count, and with no task list it is 2. With a target of 0 and 4 tasks,
            // sections 3 and 4 are added. This count can differ from the number of task tables,
            // which follows TugasList.Count.
            for (int t = 3; t <= targetTugas; t++)
            {
                XmlElement heading = CreateHeadingParagraph(doc, "RUBRIK PENILAIAN CPMK TUGAS " + t, ns);
                // Cloning the already filled first table is fine, because PopulateRubrikTable
                // keeps only its header row and rebuilds the rest.
                XmlElement newTbl = (XmlElement)tbl1.CloneNode(true);
                StandardizeRubrikTableWidths(newTbl, ns);

                List<RubrikItem> rubrikListT = GetRubrikForTugas(rps, t);
                PopulateRubrikTable(newTbl, rubrikListT, ns);

                // The heading goes right after lastNode and the table right after the heading.
                // lastNode then moves to the new table.
                if (lastNode.ParentNode != null)
                {
                    lastNode.ParentNode.InsertAfter(heading, lastNode);
                    lastNode.ParentNode.InsertAfter(newTbl, heading);
                    lastNode = newTbl;
                }
            }

            // --- Create Dynamic Rubrik section for UTS & UAS ---
            if (rps.RubrikList != null)
            {
                // Category matching here is exact and case-sensitive, so only "UTS" and "UAS" are
                // picked. This section is placed after the last task rubric.
                List<RubrikItem> rubrikListUtsUas = rps.RubrikList.FindAll(x => x.Kategori == "UTS" || x.Kategori == "UAS");
                if (rubrikListUtsUas.Count > 0)
                {
                    XmlElement heading = CreateHeadingParagraph(doc, "RUBRIK PENILAIAN CPMK UTS & UAS", ns);
                    XmlElement newTbl = (XmlElement)tbl1.CloneNode(true);
                    StandardizeRubrikTableWidths(newTbl, ns);

                    PopulateRubrikTable(newTbl, rubrikListUtsUas, ns);

                    if (lastNode.ParentNode != null)
                    {
                        lastNode.ParentNode.InsertAfter(heading, lastNode);
                        lastNode.ParentNode.InsertAfter(newTbl, heading);
                    }
                }
            }
        }

        /// <summary>
        /// Selects the rubric items for one task by category, accepting the Arabic or Roman number.
        /// For tugasNum 3 it accepts "TUGAS 3", "TUGAS III", or any text containing the word "Tugas
        /// 3".
        /// </summary>
        private static List<RubrikItem> GetRubrikForTugas(RpsData rps, int tugasNum)
        {
            List<RubrikItem> filtered = new List<RubrikItem>();
            if (rps.RubrikList != null)
            {
                string roman = ToRoman(tugasNum);
                string name1 = "TUGAS " + tugasNum;
                string name2 = "TUGAS " + roman;
                // The \b boundaries keep "Tugas 1" from matching "Tugas 10", because there is no
                // word boundary between the digits 1 and 0.
                filtered = rps.RubrikList.FindAll(x =>
                    string.Equals(x.Kategori, name1, StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(x.Kategori, name2, StringComparison.OrdinalIgnoreCase) ||
                    System.Text.RegularExpressions.Regex.IsMatch(x.Kategori, @"\bTugas " + tugasNum + @"\b", System.Text.RegularExpressions.RegexOptions.IgnoreCase) ||
                    System.Text.RegularExpressions.Regex.IsMatch(x.Kategori, @"\bTugas " + roman + @"\b", System.Text.RegularExpressions.RegexOptions.IgnoreCase));
            }

            // When no item matches, two default criteria with weight 50 each are returned,
            // totalling 100. Their CPMK is the task's own code when the task exists, and "CPMK n"
            // otherwise.
            if (filtered.Count == 0)
            {
                string cpmkCode = (rps.TugasList != null && tugasNum <= rps.TugasList.Count)
                                 ? rps.TugasList[tugasNum - 1].Cpmk : "CPMK " + tugasNum;
                string roman = ToRoman(tugasNum);
                filtered.Add(new RubrikItem
                {
                    Nomor = 1,
                    Kategori = "TUGAS " + roman,
                    PoinPenilaian = "Ketajaman Analisis & Metodologi Pelaksanaan Tugas " + tugasNum,
                    Cpmk = cpmkCode,
                    SangatKompeten = "Analisis sangat tajam, metode terstruktur presisi, dan argumentasi kontekstual terintegrasi secara unggul.",
                    Kompeten = "Analisis tepat dan terstruktur, metode sesuai dengan kaidah keilmuan yang dipelajari.",
                    CukupKompeten = "Analisis deskriptif umum, terdapat beberapa komponen metodologi yang belum terelaborasi mendalam.",
                    KurangKompeten = "Analisis dangkal, metode kurang tepat dan minim dukungan data valid.",
                    TidakKompeten = "Gagal menyajikan analisis atau tidak memenuhi standar mutu minimum tugas.",
                    Bobot = 50
                });
                filtered.Add(new RubrikItem
                {
                    Nomor = 2,
                    Kategori = "TUGAS " + roman,
                    PoinPenilaian = "Kualitas Artefak Luaran & Pertanggungjawaban Akademik Tugas " + tugasNum,
                    Cpmk = cpmkCode,
                    SangatKompeten = "Dokumen artefak luaran sangat rapi, memenuhi standar profesional, serta bebas dari segala bentuk pelanggaran integritas.",
                    Kompeten = "Dokumen luaran lengkap, sistematis, dan memenuhi kriteria teknis yang disyaratkan.",
                    CukupKompeten = "Dokumen luaran cukup lengkap namun beberapa format penyajian membutuhkan perbaikan minor.",
                    KurangKompeten = "Dokumen luaran tidak lengkap dan belum memenuhi spesifikasi teknis.",
                    TidakKompeten = "Luaran tugas tidak dikumpulkan atau terindikasi pelanggaran plagiasi.",
                    Bobot = 50
                });
            }
            return filtered;
        }

        /// <summary>
        /// Sets the rubric table to a centred 9600 dxa width. The six column widths below add up to
        /// 550 + 1400 + 1700 + 4200 + 950 + 800 = 9600.
        /// </summary>
        private static void StandardizeRubrikTableWidths(XmlElement tbl, XmlNamespaceManager ns)
        {
            string wNs = ns.LookupNamespace("w");
            XmlDocument doc = tbl.OwnerDocument;

            XmlNode tblPr = tbl.SelectSingleNode("./w:tblPr", ns);
            if (tblPr != null)
            {
                XmlElement tblW = tblPr.SelectSingleNode("./w:tblW", ns) as XmlElement;
                if (tblW != null)
                {
                    // Only an existing width element is changed. A table without tblW keeps
                    // whatever width Word gives it.
                    tblW.SetAttribute("w", wNs, "9600");
                    tblW.SetAttribute("type", wNs, "dxa");
                }

                // SET TABLE HORIZONTAL ALIGNMENT TO CENTER
                XmlElement tblJc = tblPr.SelectSingleNode("./w:jc", ns) as XmlElement;
                if (tblJc == null)
                {
                    tblJc = doc.CreateElement("w", "jc", wNs);
                    tblPr.AppendChild(tblJc);
                }
                // The alignment element is created when missing, so every rubric table ends up
                // centred.
                tblJc.SetAttribute("val", wNs, "center");
            }

            // These widths match the ones CreateTableCell receives from AppendRubrikItemRows, so
            // the grid, the header and the body agree. Grid columns beyond the sixth keep their
            // width.
            int[] colWidths = { 550, 1400, 1700, 4200, 950, 800 };

            XmlNode tblGrid = tbl.SelectSingleNode("./w:tblGrid", ns);
            if (tblGrid != null)
            {
                XmlNodeList cols = tblGrid.SelectNodes("./w:gridCol", ns);
                for (int j = 0; j < cols.Count && j < colWidths.Length; j++)
                {
                    ((XmlElement)cols[j]).SetAttribute("w", wNs, colWidths[j].ToString());
                }
            }

            XmlNodeList rows = tbl.SelectNodes("./w:tr", ns);
            if (rows != null && rows.Count > 0)
            {
                XmlNodeList headerCols = rows[0].SelectNodes("./w:tc", ns);
                // Only the header row's cells are resized here, and only where a tcW element
                // already exists. Body rows are rebuilt later with their own widths.
                for (int j = 0; j < headerCols.Count && j < colWidths.Length; j++)
                {
                    XmlNode tcPrNode = headerCols[j].SelectSingleNode("./w:tcPr", ns);
                    if (tcPrNode != null)
                    {
                        XmlElement tcWNode = tcPrNode.SelectSingleNode("./w:tcW", ns) as XmlElement;
                        if (tcWNode != null)
                        {
                            tcWNode.SetAttribute("w", wNs, colWidths[j].ToString());
                            tcWNode.SetAttribute("type", wNs, "dxa");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a centred, bold body heading in Times New Roman from scratch, so it does not
        /// depend on the style of any template paragraph.
        /// </summary>
        private static XmlElement CreateHeadingParagraph(XmlDocument doc, string text, XmlNamespaceManager ns)
        {
            string wNs = ns.LookupNamespace("w");
            XmlElement p = doc.CreateElement("w", "p", wNs);
            XmlElement pPr = doc.CreateElement("w", "pPr", wNs);
            XmlElement jc = doc.CreateElement("w", "jc", wNs);
            jc.SetAttribute("val", wNs, "center");
            pPr.AppendChild(jc);

            XmlElement spacing = doc.CreateElement("w", "spacing", wNs);
            // Spacing is in twentieths of a point, so 360 and 180 give 18 pt before the heading
            // and 9 pt after it.
            spacing.SetAttribute("before", wNs, "360");
            spacing.SetAttribute("after", wNs, "180");
            pPr.AppendChild(spacing);

            p.AppendChild(pPr);

            XmlElement r = doc.CreateElement("w", "r", wNs);
            XmlElement rPr = doc.CreateElement("w", "rPr", wNs);
            rPr.AppendChild(doc.CreateElement("w", "b", wNs));
            XmlElement sz = doc.CreateElement("w", "sz", wNs);
            // Font size is in half-points, so 22 is 11 pt.
            sz.SetAttribute("val", wNs, "22");
            rPr.AppendChild(sz);
            XmlElement rFonts = doc.CreateElement("w", "rFonts", wNs);
            rFonts.SetAttribute("ascii", wNs, "Times New Roman");
            rFonts.SetAttribute("hAnsi", wNs, "Times New Roman");
            rPr.AppendChild(rFonts);
            r.AppendChild(rPr);

            XmlElement t = doc.CreateElement("w", "t", wNs);
            t.InnerText = text;
            r.AppendChild(t);

            p.AppendChild(r);
            return p;
        }

        private static void SetParagraphText(XmlNode pNode, string newText, XmlNamespaceManager ns)
        {
            // The whole new text goes into the first w:t, and every later one is emptied. This
            // keeps the first run's formatting. A paragraph with no w:t is left unchanged.
            XmlNodeList tNodes = pNode.SelectNodes(".//w:t", ns);
            if (tNodes != null && tNodes.Count > 0)
            {
                tNodes[0].InnerText = newText;
                for (int i = 1; i < tNodes.Count; i++)
                {
                    tNodes[i].InnerText = "";
                }
            }
        }

        public static string ToRoman(int number)
        {
            // Builds the numeral by repeated subtraction, largest symbol first. For example, 14
            // gives "X" + ToRoman(4) = "XIV", and 9 gives "IX". Zero or a negative number gives an
            // empty string.
            if (number < 1) return string.Empty;
            if (number >= 10) return "X" + ToRoman(number - 10);
            if (number >= 9) return "IX" + ToRoman(number - 9);
            if (number >= 5) return "V" + ToRoman(number - 5);
            if (number >= 4) return "IV" + ToRoman(number - 4);
            if (number >= 1) return "I" + ToRoman(number - 1);
            return string.Empty;
        }

        private static void PopulateRubrikTable(XmlNode tbl, List<RubrikItem> rubrikList, XmlNamespaceManager ns)
        {
            XmlNodeList rows = tbl.SelectNodes("./w:tr", ns);
            if (rows == null || rows.Count == 0) return;

            // Every row except row 0, the header, is removed. The rubric then appends five fresh
            // rows per item, numbered from 1. An empty list leaves just the header.
            for (int i = rows.Count - 1; i >= 1; i--)
            {
                tbl.RemoveChild(rows[i]);
            }

            int no = 1;
            foreach (var item in rubrikList)
            {
                AppendRubrikItemRows((XmlElement)tbl, item, no++, ns);
            }
        }

        private static void AppendRubrikItemRows(XmlElement tbl, RubrikItem item, int no, XmlNamespaceManager ns)
        {
            XmlDocument doc = tbl.OwnerDocument;
            string wNs = ns.LookupNamespace("w");

            var levels = new[]
            {
                new { Label = "Sangat Kompeten:\n" + item.SangatKompeten, Score = "80-100" },
                new { Label = "Kompeten:\n" + item.Kompeten, Score = "70-79" },
                new { Label = "Cukup Kompeten:\n" + item.CukupKompeten, Score = "60-69" },
                new { Label = "Kurang Kompeten:\n" + item.KurangKompeten, Score = "50-59" },
                new { Label = "Tidak Kompeten:\n" + item.TidakKompeten, Score = "<50" }
            };

            // Each item takes five rows, one per competence level. The first row starts a vertical
            // merge for the number, point, CPMK and weight columns, and the other four continue
            // it, so those cells span the whole block.
            for (int i = 0; i < 5; i++)
            {
                XmlElement tr = doc.CreateElement("w", "tr", wNs);

                // cantSplit stops a single row from breaking across pages.
                XmlElement trPr = doc.CreateElement("w", "trPr", wNs);
                trPr.AppendChild(doc.CreateElement("w", "cantSplit", wNs));
                tr.AppendChild(trPr);

                // The vMerge argument means 1 to restart the merge, 2 to continue it and 0 for no
                // merge. Continued cells get empty text.
                tr.AppendChild(CreateTableCell(doc, wNs, i == 0 ? no.ToString() : "", 550, i == 0 ? 1 : 2, "center", true));
                tr.AppendChild(CreateTableCell(doc, wNs, i == 0 ? item.PoinPenilaian : "", 1400, i == 0 ? 1 : 2, "left", true));
                tr.AppendChild(CreateTableCell(doc, wNs, i == 0 ? item.Cpmk : "", 1700, i == 0 ? 1 : 2, "center", false));
                // The label holds the level name, then a line break, then the description. The
                // score column shows the band for that level, from "80-100" down to "<50".
                tr.AppendChild(CreateTableCell(doc, wNs, levels[i].Label, 4200, 0, "left", false));
                tr.AppendChild(CreateTableCell(doc, wNs, levels[i].Score, 950, 0, "center", false));
                tr.AppendChild(CreateTableCell(doc, wNs, i == 0 ? item.Bobot + "%" : "", 800, i == 0 ? 1 : 2, "center", true));

                tbl.AppendChild(tr);
            }
        }

        /// <summary>
        /// Builds one table cell with a fixed width in dxa, an optional vertical merge, margins,
        /// alignment and bold. Unlike SetCellText, the cell holds a single paragraph, and separate
        /// lines are joined with w:br runs.
        /// </summary>
        private static XmlElement CreateTableCell(
            XmlDocument doc,
            string wNs,
            string text,
            int width,
            int vMerge,
            string align,
            bool bold)
        {
            XmlElement tc = doc.CreateElement("w", "tc", wNs);

            XmlElement tcPr = doc.CreateElement("w", "tcPr", wNs);

            XmlElement tcW = doc.CreateElement("w", "tcW", wNs);
            tcW.SetAttribute("w", wNs, width.ToString());
            tcW.SetAttribute("type", wNs, "dxa");
            tcPr.AppendChild(tcW);

            // A vMerge with val "restart" begins a merged block. A vMerge without val continues
            // the block above it.
            if (vMerge == 1)
            {
                XmlElement vm = doc.CreateElement("w", "vMerge", wNs);
                vm.SetAttribute("val", wNs, "restart");
                tcPr.AppendChild(vm);
            }
            else if (vMerge == 2)
            {
                XmlElement vm = doc.CreateElement("w", "vMerge", wNs);
                tcPr.AppendChild(vm);
            }

            XmlElement tcMar = doc.CreateElement("w", "tcMar", wNs);
            string[] sides = { "top", "left", "bottom", "right" };
            foreach (string side in sides)
            {
                XmlElement s = doc.CreateElement("w", side, wNs);
                // The cell margins are 80 dxa at the top and bottom and 100 dxa at the left and
                // right.
                s.SetAttribute("w", wNs, (side == "top" || side == "bottom") ? "80" : "100");
                s.SetAttribute("type", wNs, "dxa");
                tcMar.AppendChild(s);
            }

            tcPr.AppendChild(tcMar);
            tc.AppendChild(tcPr);

            XmlElement p = doc.CreateElement("w", "p", wNs);
            XmlElement pPr = doc.CreateElement("w", "pPr", wNs);

            // No jc is written for "left", so the paragraph keeps its default alignment.
            if (align != "left")
            {
                XmlElement jc = doc.CreateElement("w", "jc", wNs);
                jc.SetAttribute("val", wNs, align);
                pPr.AppendChild(jc);
            }

            XmlElement spacing = doc.CreateElement("w", "spacing", wNs);
            spacing.SetAttribute("before", wNs, "30");
            spacing.SetAttribute("after", wNs, "30");
            pPr.AppendChild(spacing);

            p.AppendChild(pPr);

            string textVal = text ?? "";
            // Splitting on both "\r\n" and "\n" accepts either line ending. An empty or null text
            // still yields one empty run.
            string[] textLines = textVal.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
            for (int li = 0; li < textLines.Length; li++)
            {
                if (li > 0)
                {
                    // Every line after the first gets a break run in front of it. For example,
                    // "A\nB" becomes run A, a break, then run B.
                    XmlElement brRun = doc.CreateElement("w", "r", wNs);
                    brRun.AppendChild(doc.CreateElement("w", "br", wNs));
                    p.AppendChild(brRun);
                }

                XmlElement r = doc.CreateElement("w", "r", wNs);
                XmlElement rPr = doc.CreateElement("w", "rPr", wNs);

                XmlElement rFonts = doc.CreateElement("w", "rFonts", wNs);
                rFonts.SetAttribute("ascii", wNs, "Times New Roman");
                rFonts.SetAttribute("hAnsi", wNs, "Times New Roman");
                rFonts.SetAttribute("cs", wNs, "Times New Roman");
                rPr.AppendChild(rFonts);

                if (bold)
                {
                    rPr.AppendChild(doc.CreateElement("w", "b", wNs));
                }

                XmlElement sz = doc.CreateElement("w", "sz", wNs);
                sz.SetAttribute("val", wNs, "18");
                rPr.AppendChild(sz);
                r.AppendChild(rPr);

                XmlElement t = doc.CreateElement("w", "t", wNs);
                // The xml:space attribute keeps leading and trailing spaces of the line, which
                // Word would otherwise collapse.
                t.SetAttribute("xml:space", "preserve");
                t.InnerText = textLines[li];
                r.AppendChild(t);

                p.AppendChild(r);
            }

            tc.AppendChild(p);
            return tc;
        }

        private static void ReplaceRunText(XmlNode p, XmlNamespaceManager ns, string newText)
        {
            // Only runs that are direct children of the paragraph are affected. The new text goes
            // into the first run's first w:t, and the later runs' first w:t elements are emptied.
            // If the first run has no w:t, the later runs are still cleared.
            XmlNodeList runs = p.SelectNodes("./w:r", ns);
            if (runs != null && runs.Count > 0)
            {
                XmlNode firstTNode = runs[0].SelectSingleNode("./w:t", ns);
                if (firstTNode != null) firstTNode.InnerText = newText;
                for (int i = 1; i < runs.Count; i++)
                {
                    XmlNode tNode = runs[i].SelectSingleNode("./w:t", ns);
                    if (tNode != null) tNode.InnerText = "";
                }
            }
        }

        /// <summary>
        /// This shorthand writes left-aligned, non-bold text.
        /// </summary>
        private static void SetCellText(XmlElement tc, string text, XmlNamespaceManager ns)
        {
            SetCellText(tc, text, "left", ns, false);
        }

        private static void SetCellText(XmlElement tc, string text, string alignment, XmlNamespaceManager ns)
        {
            SetCellText(tc, text, alignment, ns, false);
        }

        /// <summary>
        /// Replaces the cell's paragraphs and keeps its cell properties (tcPr). Each line of the
        /// text becomes its own paragraph, so "A\nNIDN: -" produces two paragraphs.
        /// </summary>
        private static void SetCellText(XmlElement tc, string text, string alignment, XmlNamespaceManager ns, bool bold)
        {
            if (tc == null) return;
            string wNs = ns.LookupNamespace("w");

            // Only direct paragraphs are removed. Any other child element of the cell stays in
            // place before the new paragraphs.
            XmlNodeList paragraphs = tc.SelectNodes("./w:p", ns);
            if (paragraphs != null)
            {
                foreach (XmlNode pNode in paragraphs)
                {
                    tc.RemoveChild(pNode);
                }
            }

            // A null text is treated as empty, which yields one empty paragraph, so the cell never
            // ends up without one.
            string[] lines = (text ?? "").Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
            if (lines.Length == 0) lines = new[] { "" };

            for (int i = 0; i < lines.Length; i++)
            {
                XmlElement p = tc.OwnerDocument.CreateElement("w", "p", wNs);
                XmlElement pPr = tc.OwnerDocument.CreateElement("w", "pPr", wNs);

                XmlElement jc = tc.OwnerDocument.CreateElement("w", "jc", wNs);
                // A null or empty alignment falls back to left. Unlike CreateTableCell, jc is
                // always written here.
                jc.SetAttribute("val", wNs, string.IsNullOrEmpty(alignment) ? "left" : alignment);
                pPr.AppendChild(jc);

                XmlElement spacing = tc.OwnerDocument.CreateElement("w", "spacing", wNs);
                spacing.SetAttribute("before", wNs, "20");
                spacing.SetAttribute("after", wNs, "20");
                spacing.SetAttribute("line", wNs, "240");
                spacing.SetAttribute("lineRule", wNs, "auto");
                pPr.AppendChild(spacing);

                p.AppendChild(pPr);

                XmlElement r = tc.OwnerDocument.CreateElement("w", "r", wNs);
                XmlElement rPr = tc.OwnerDocument.CreateElement("w", "rPr", wNs);
                XmlElement rFonts = tc.OwnerDocument.CreateElement("w", "rFonts", wNs);
                rFonts.SetAttribute("ascii", wNs, "Times New Roman");
                rFonts.SetAttribute("hAnsi", wNs, "Times New Roman");
                rPr.AppendChild(rFonts);
                if (bold)
                {
                    rPr.AppendChild(tc.OwnerDocument.CreateElement("w", "b", wNs));
                    rPr.AppendChild(tc.OwnerDocument.CreateElement("w", "bCs", wNs));
                }
                XmlElement sz = tc.OwnerDocument.CreateElement("w", "sz", wNs);
                // Size 20 half-points gives 10 pt. The rubric cells from CreateTableCell use 18,
                // which is 9 pt.
                sz.SetAttribute("val", wNs, "20");
                rPr.AppendChild(sz);
                r.AppendChild(rPr);

                XmlElement t = tc.OwnerDocument.CreateElement("w", "t", wNs);
                t.SetAttribute("xml:space", "preserve");
                t.InnerText = lines[i];
                r.AppendChild(t);

                p.AppendChild(r);
                tc.AppendChild(p);
            }
        }

        /// <summary>
        /// Sets a fixed dxa width on a cell, first creating the tcPr and tcW elements when they are
        /// missing.
        /// </summary>
        private static void SetCellWidth(XmlElement tc, int widthDxa, XmlNamespaceManager ns)
        {
            if (tc == null) return;
            string wNs = ns.LookupNamespace("w");
            XmlElement tcPr = tc.SelectSingleNode("./w:tcPr", ns) as XmlElement;
            if (tcPr == null)
            {
                tcPr = tc.OwnerDocument.CreateElement("w", "tcPr", wNs);
                // The new properties element is placed at the start of the cell, where cell
                // properties come before the cell's paragraphs.
                tc.PrependChild(tcPr);
            }

            XmlElement tcW = tcPr.SelectSingleNode("./w:tcW", ns) as XmlElement;
            if (tcW == null)
            {
                tcW = tc.OwnerDocument.CreateElement("w", "tcW", wNs);
                tcPr.AppendChild(tcW);
            }
            // The width type is always set to dxa, so a template cell sized in percent or auto
            // becomes a fixed width.
            tcW.SetAttribute("w", wNs, widthDxa.ToString());
            tcW.SetAttribute("type", wNs, "dxa");
        }
    }
}
