/*
 * Converts a NaskahSoalData into import text for learning platforms in two formats. Aiken carries
 * only multiple-choice items, while Moodle GIFT carries both multiple-choice and essay items. Both
 * exporters walk every SoalItem and each non-empty entry in its ButirPertanyaan, split the entry
 * into lines, and classify each line with the same patterns. A line is either a lettered option, a
 * key line starting with "*Kunci" or "*Answer", or question text that appears before the first
 * option. An entry counts as multiple choice only when it yields at least two options and a key
 * letter. GIFT output passes question and option text through EscapeGift.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace RpsObeGenerator
{
    public static class SoalLmsExporter
    {
        /// <summary>
        /// 1. Ekspor ke Format Aiken (.txt)
        /// Standar Impor untuk Moodle / Edlink / Google Quiz
        /// </summary>
        public static string ExportToAiken(NaskahSoalData naskah)
        {
            // A null paper or an empty list returns a single comment line rather than an empty
            // string, so the caller still gets text to show or save.
            if (naskah == null || naskah.SoalList == null || naskah.SoalList.Count == 0)
                return "// Tidak ada butir soal untuk diekspor.";

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("// ==========================================================================");
            sb.AppendLine("// FORMAT MOODLE AIKEN - " + (naskah.NamaMK ?? "Mata Kuliah").ToUpper());
            sb.AppendLine("// Jenis Asesmen: " + (naskah.JenisAsesmen ?? "Ujian"));
            sb.AppendLine("// Standar Impor: Moodle LMS / Edlink / Google Forms Quiz Converter");
            sb.AppendLine("// Tanggal: " + DateTime.Now.ToString("yyyy-MM-dd HH:mm"));
            sb.AppendLine("// ==========================================================================");
            sb.AppendLine();

            // Counts the emitted items so the closing note can be added when no entry qualified
            // for Aiken.
            int validMC = 0;
            foreach (var soal in naskah.SoalList)
            {
                if (soal.ButirPertanyaan == null) continue;

                foreach (var butir in soal.ButirPertanyaan)
                {
                    if (string.IsNullOrEmpty(butir)) continue;

                    // Splitting on both CRLF and LF handles either line ending. The empty pieces
                    // this can produce are skipped inside the loop.
                    var lines = butir.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
                    string pertanyaan = "";
                    var opsi = new List<string>();
                    string kunci = "";

                    for (int i = 0; i < lines.Length; i++)
                    {
                        string line = lines[i].Trim();
                        if (string.IsNullOrWhiteSpace(line)) continue;

                        // Matches one letter A to E in either case, then a period or parenthesis,
                        // then at least one character. For example, "b) Rp 5.000" becomes the
                        // option "B. Rp 5.000". Any question line that starts this way is also
                        // taken as an option.
                        Match optMatch = Regex.Match(line, @"^([A-Ea-e])[\.\)]\s*(.+)");
                        if (optMatch.Success)
                        {
                            string huruf = optMatch.Groups[1].Value.ToUpper();
                            string teks = optMatch.Groups[2].Value.Trim();
                            opsi.Add(huruf + ". " + teks);
                        }
                        else if (line.StartsWith("*Kunci", StringComparison.OrdinalIgnoreCase) ||
                                 line.StartsWith("*Answer", StringComparison.OrdinalIgnoreCase))
                        {
                            // Takes the first standalone letter A to E that follows a colon or
                            // whitespace, so "*Kunci: c" gives "C". A later key line overwrites an
                            // earlier one.
                            Match kunciMatch = Regex.Match(line, @"[\:\s]([A-Ea-e])\b");
                            if (kunciMatch.Success)
                            {
                                kunci = kunciMatch.Groups[1].Value.ToUpper();
                            }
                        }
                        else if (opsi.Count == 0)
                        {
                            // Lines reach this branch only before the first option, so text after
                            // the options is dropped. A leading number and a trailing point tag
                            // are stripped, so "3. Hitung laba (10 poin)" becomes "Hitung laba".
                            // Successive lines are joined with spaces.
                            string cleanLine = Regex.Replace(line, @"^\d+\.\s*", "").Trim();
                            cleanLine = Regex.Replace(cleanLine, @"\s*\(\d+\s*(points?|poin)\)\s*$", "").Trim();
                            if (string.IsNullOrEmpty(pertanyaan))
                                pertanyaan = cleanLine;
                            else
                                pertanyaan += " " + cleanLine;
                        }
                    }

                    // Entries without two options and a key are skipped silently, so essay entries
                    // add nothing to the Aiken output.
                    if (opsi.Count >= 2 && !string.IsNullOrEmpty(kunci))
                    {
                        validMC++;
                        sb.AppendLine(pertanyaan);
                        foreach (var o in opsi)
                        {
                            sb.AppendLine(o);
                        }
                        // The key letter follows "ANSWER: ", and the blank line after it separates
                        // items.
                        sb.AppendLine("ANSWER: " + kunci);
                        sb.AppendLine();
                    }
                }
            }

            // The note is appended only when no entry qualified, so a paper made only of essays
            // still yields an explanation rather than just the header.
            if (validMC == 0)
            {
                sb.AppendLine("// Catatan: Format Aiken hanya mendukung soal bentuk Pilihan Ganda (Multiple Choice).");
                sb.AppendLine("// Untuk soal Esai / Studi Kasus, silakan gunakan ekspor format Moodle GIFT.");
            }

            return sb.ToString();
        }

        /// <summary>
        /// 2. Ekspor ke Format Moodle GIFT (Standard Advance - .gift / .txt)
        /// Mendukung Pilihan Ganda dan Esai Analitis (Mapping CPMK)
        /// </summary>
        public static string ExportToGift(NaskahSoalData naskah)
        {
            if (naskah == null || naskah.SoalList == null || naskah.SoalList.Count == 0)
                return "// Tidak ada butir soal untuk diekspor.";

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("// ==========================================================================");
            sb.AppendLine("// FORMAT MOODLE GIFT - " + (naskah.NamaMK ?? "Mata Kuliah").ToUpper());
            sb.AppendLine("// Asesmen: " + (naskah.JenisAsesmen ?? "Ujian") + " (" + (naskah.BentukSoal ?? "") + ")");
            sb.AppendLine("// Mendukung: Pilihan Ganda, Esai Analitis, Pemetaan CPMK, dan Taksonomi Bloom");
            sb.AppendLine("// Tanggal: " + DateTime.Now.ToString("yyyy-MM-dd HH:mm"));
            sb.AppendLine("// ==========================================================================");
            sb.AppendLine();

            // Numbering runs across all SoalItems and counts each emitted entry, so titles
            // continue Q1, Q2, Q3 regardless of which SoalItem an entry came from.
            int nomor = 1;
            foreach (var soal in naskah.SoalList)
            {
                // Wraps the CPMK id in brackets before the question text; the prefix is empty when
                // the id is missing.
                string cpmkPrefix = !string.IsNullOrEmpty(soal.IdCpmk) ? "[" + soal.IdCpmk + "] " : "";

                if (soal.ButirPertanyaan == null || soal.ButirPertanyaan.Count == 0)
                    continue;

                foreach (var butir in soal.ButirPertanyaan)
                {
                    if (string.IsNullOrEmpty(butir)) continue;

                    var lines = butir.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
                    string pertanyaan = "";
                    var opsiList = new List<KeyValuePair<string, string>>();
                    string kunci = "";

                    for (int i = 0; i < lines.Length; i++)
                    {
                        string line = lines[i].Trim();
                        if (string.IsNullOrWhiteSpace(line)) continue;

                        Match optMatch = Regex.Match(line, @"^([A-Ea-e])[\.\)]\s*(.+)");
                        if (optMatch.Success)
                        {
                            string huruf = optMatch.Groups[1].Value.ToUpper();
                            string teks = optMatch.Groups[2].Value.Trim();
                            opsiList.Add(new KeyValuePair<string, string>(huruf, teks));
                        }
                        else if (line.StartsWith("*Kunci", StringComparison.OrdinalIgnoreCase) ||
                                 line.StartsWith("*Answer", StringComparison.OrdinalIgnoreCase))
                        {
                            Match kunciMatch = Regex.Match(line, @"[\:\s]([A-Ea-e])\b");
                            if (kunciMatch.Success)
                            {
                                kunci = kunciMatch.Groups[1].Value.ToUpper();
                            }
                        }
                        else if (opsiList.Count == 0)
                        {
                            // Unlike Aiken, the GIFT export keeps any trailing point tag and joins
                            // question lines with newlines instead of spaces.
                            string cleanLine = Regex.Replace(line, @"^\d+\.\s*", "").Trim();
                            if (string.IsNullOrEmpty(pertanyaan))
                                pertanyaan = cleanLine;
                            else
                                pertanyaan += "\n" + cleanLine;
                        }
                    }

                    bool isMC = opsiList.Count >= 2 && !string.IsNullOrEmpty(kunci);

                    if (isMC)
                    {
                        // The per-entry weight is the SoalItem weight divided by its entry count
                        // with integer division. Empty entries are included in that count, so
                        // BobotPoin 20 over 3 entries prints 6.
                        sb.AppendLine($"// Soal {nomor} - Bobot {soal.BobotPoin / Math.Max(1, soal.ButirPertanyaan.Count)} Poin");
                        sb.AppendLine($"::Q{nomor}::{cpmkPrefix}{EscapeGift(pertanyaan)} {{");

                        foreach (var op in opsiList)
                        {
                            // The option whose letter matches the key is written with "=" to mark
                            // it correct. Every other option is written with "~". Options keep
                            // their original order.
                            if (op.Key.Equals(kunci, StringComparison.OrdinalIgnoreCase))
                            {
                                sb.AppendLine("  =" + EscapeGift(op.Value));
                            }
                            else
                            {
                                sb.AppendLine("  ~" + EscapeGift(op.Value));
                            }
                        }

                        sb.AppendLine("}");
                        sb.AppendLine();
                    }
                    else
                    {
                        // Soal Esai / Studi Kasus
                        sb.AppendLine($"// Soal {nomor} - Bobot {soal.BobotPoin / Math.Max(1, soal.ButirPertanyaan.Count)} Poin - Indikator: {soal.IndikatorMateri ?? ""}");
                        // An empty brace pair after the question text is how GIFT marks an essay
                        // item, so no answer or grading data is written.
                        sb.AppendLine($"::Q{nomor}::{cpmkPrefix}{EscapeGift(pertanyaan)} {{");
                        sb.AppendLine("}");
                        sb.AppendLine();
                    }

                    // Advances only after an entry is written, so skipped empty strings do not use
                    // up a number.
                    nomor++;
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Prefixes GIFT control characters, and the backslash itself, with a backslash so question
        /// text cannot open or close answer blocks or set titles.
        /// </summary>
        private static string EscapeGift(string text)
        {
            if (string.IsNullOrEmpty(text)) return "";
            // The backslash must be replaced first. If it were replaced later, it would double the
            // backslashes added for the other characters, turning "a=b" into "a\\=b" instead of
            // "a\=b".
            return text.Replace("\\", "\\\\")
                       .Replace("~", "\\~")
                       .Replace("=", "\\=")
                       .Replace("#", "\\#")
                       .Replace("{", "\\{")
                       .Replace("}", "\\}")
                       .Replace(":", "\\:");
        }
    }
}
