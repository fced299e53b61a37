/*
 * Builds exam-planning material from course plan data. It covers a prompt for a block of numbered
 * question items sent to a cloud model, and a kisi-kisi table with one row per question or per
 * CPMK. It also picks a multiple-choice item generator from the course name and rewrites
 * Indonesian outcome text into a fixed English phrase. GenerateKisiKisi and the item dispatcher
 * both pass text through GetCleanEnglishTopic when English output is chosen. The dispatcher mixes
 * the shared static RegenerationSeed into the index it hands to the generators, so its result
 * depends on that value as well as its arguments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Drawing.Imaging;
using Microsoft.Win32;
using System.Web.Script.Serialization;
using System.Security.Cryptography;
using System.Net.Mail;

namespace RpsObeGenerator
{
    public static partial class SoalAiEngine
    {
        /// <summary>
        /// Returns null both when the reply is blank and when it parses to no items. The number of
        /// parsed items is not checked against butirCount, which only shapes the prompt.
        /// </summary>
        private static List<string> TryGenerateCustomClusterWithCloud(RpsData rps, string bentukSoal, CpmkItem cpmk, int nomorSoal, int startButir, int butirCount, int bobotPoin, string apiKey, string model)
        {
            StringBuilder reqBuilder = new StringBuilder();
            reqBuilder.AppendLine("Buatkan butir-butir pertanyaan asesmen OBE untuk perguruan tinggi dengan spesifikasi berikut:");
            reqBuilder.AppendLine("- Mata Kuliah: " + rps.NamaMK);
            reqBuilder.AppendLine("- Program Studi: " + rps.ProgramStudi);
            reqBuilder.AppendLine("- CPMK / Capaian Pembelajaran: " + cpmk.Kode + " - " + cpmk.Deskripsi);
            reqBuilder.AppendLine("- Bentuk / Jenis Soal: " + bentukSoal);
            reqBuilder.AppendLine("- Jumlah Butir Pertanyaan: " + butirCount);
            // The last number is startButir + butirCount - 1. For example, starting at 4 with 3
            // items asks for items 4 to 6.
            reqBuilder.AppendLine("- Penomoran Butir: Dimulai dari nomor " + startButir + " sampai " + (startButir + butirCount - 1));
            reqBuilder.AppendLine("- Total Bobot: " + bobotPoin + " Poin");
            reqBuilder.AppendLine();
            reqBuilder.AppendLine("PETUNJUK FORMAT:");
            // The test is a case-insensitive substring match, so a form such as "Campuran Pilihan
            // Ganda" also gets the five-option format here. GenerateKisiKisi handles "Campuran"
            // separately.
            if (bentukSoal.IndexOf("Pilihan Ganda", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                reqBuilder.AppendLine("Format setiap butir:");
                reqBuilder.AppendLine("[Nomor]. [Stem pertanyaan pilihan ganda]");
                reqBuilder.AppendLine("   A. [Pilihan A]");
                reqBuilder.AppendLine("   B. [Pilihan B]");
                reqBuilder.AppendLine("   C. [Pilihan C]");
                reqBuilder.AppendLine("   D. [Pilihan D]");
                reqBuilder.AppendLine("   E. [Pilihan E]");
                reqBuilder.AppendLine("   *Kunci Jawaban: [Huruf Opsi] ([Penjelasan ringkas])");
            }
            else
            {
                reqBuilder.AppendLine("Format setiap butir:");
                reqBuilder.AppendLine("[Nomor]. [Teks pertanyaan analitis/soal mendalam] ([poin] poin)");
            }
            reqBuilder.AppendLine();
            // The whole reply goes to ParseButirTextToList, so the prompt asks for the numbered
            // items with no text before or after them.
            reqBuilder.AppendLine("Kembalikan HANYA teks butir-butir pertanyaan bernomor secara berurutan, tanpa kata pengantar atau penutup.");

            string promptStr = reqBuilder.ToString();
            string cloudResult = AiEngine.CallAiApi(apiKey, model, promptStr);

            // A null, empty or whitespace-only reply stops here before any parsing.
            if (string.IsNullOrWhiteSpace(cloudResult)) return null;

            List<string> parsedButir = ParseButirTextToList(cloudResult.Trim());
            return parsedButir.Count > 0 ? parsedButir : null;
        }

        /// <summary>
        /// Generate Kisi-Kisi otomatis sesuai nomor soal, CPMK, CPL, Indikator, Level Bloom, dan bentuk soal naskah.
        /// </summary>
        public static List<KisiKisiItem> GenerateKisiKisi(NaskahSoalData naskah, RpsData rps)
        {
            List<KisiKisiItem> kisiKisiList = new List<KisiKisiItem>();
            // A null naskah yields an empty list. A null rps is replaced by an empty RpsData so
            // the later reads of its lists go through their own null checks instead of failing on
            // rps itself.
            if (naskah == null) return kisiKisiList;
            if (rps == null) rps = new RpsData();

            // English is chosen when Bahasa contains "eng" anywhere in any case, so "English" and
            // "ENG" both qualify.
            bool isEnglish = !string.IsNullOrEmpty(naskah.Bahasa) &&
                             naskah.Bahasa.IndexOf("eng", StringComparison.OrdinalIgnoreCase) >= 0;

            // Only the values "Mudah" and "Sulit" are compared below; any other normalized level
            // takes the middle branches.
            string level = NormalizeLevel(naskah.LevelSoal);

            // With questions present there is one row per question; otherwise the fallback builds
            // one row per CPMK.
            if (naskah.SoalList != null && naskah.SoalList.Count > 0)
            {
                for (int i = 0; i < naskah.SoalList.Count; i++)
                {
                    SoalItem s = naskah.SoalList[i];
                    KisiKisiItem kk = new KisiKisiItem();
                    // Nomor is always the 1-based position, whatever NomorButir the question
                    // carries.
                    kk.Nomor = i + 1;

                    // CPL/CPMK Mapping
                    string kodeCplStr = "CPL 01";
                    string deskCplStr = isEnglish ? "Demonstrate comprehensive subject mastery and analytical problem-solving abilities."
                                                  : "Menguasai konsep teoretis bidang pengetahuan secara mendalam dan mampu memformulasikan penyelesaian masalah prosedural.";

                    if (rps.CplList != null && rps.CplList.Count > 0)
                    {
                        // CPLs are cycled by position. With 3 CPLs, the fifth question (i = 4)
                        // takes CplList[1]. A null entry keeps both defaults, and an empty Kode or
                        // Deskripsi keeps only that default.
                        CplItem targetCpl = rps.CplList[i % rps.CplList.Count];
                        if (targetCpl != null)
                        {
                            kodeCplStr = !string.IsNullOrEmpty(targetCpl.Kode) ? targetCpl.Kode : kodeCplStr;
                            deskCplStr = !string.IsNullOrEmpty(targetCpl.Deskripsi) ? targetCpl.Deskripsi : deskCplStr;
                        }
                    }

                    kk.KodeCpl = kodeCplStr;
                    // In English the description goes through GetCleanEnglishTopic, which may
                    // replace it with a fixed phrase or with a phrase ending in the course name.
                    kk.DeskripsiCpl = isEnglish ? GetCleanEnglishTopic(deskCplStr, naskah.NamaMK) : deskCplStr;

                    // Without an IdCpmk on the question, the code is made from its position, such
                    // as "CPMK 3" or "CLO 3".
                    kk.KodeCpmk = !string.IsNullOrEmpty(s.IdCpmk) ? s.IdCpmk : (isEnglish ? "CLO " + (i + 1) : "CPMK " + (i + 1));
                    kk.DeskripsiCpmk = !string.IsNullOrEmpty(s.DeskripsiCpmk) ? (isEnglish ? GetCleanEnglishTopic(s.DeskripsiCpmk, naskah.NamaMK) : s.DeskripsiCpmk) :
                                      (isEnglish ? "Attain and apply outcome competencies for " + kk.KodeCpmk : "Menguasai dan mengaplikasikan capaian pembelajaran " + kk.KodeCpmk);

                    // Topik/Pokok Bahasan Mapping
                    // Pokok Bahasan / Bahasan Kajian Mapping Priority:
                    // 1. User override in Soal Editor (s.IndikatorMateri)
                    // 2. RPS dynamic subject topics (rps.BahanKajianList)
                    // 3. Contextual fallback
                    string pokokBahasanStr = "";
                    if (!string.IsNullOrEmpty(s.IndikatorMateri))
                    {
                        pokokBahasanStr = s.IndikatorMateri;
                    }
                    else if (rps.BahanKajianList != null && rps.BahanKajianList.Count > 0)
                    {
                        // Topics are cycled like CPLs. An empty entry leaves the string empty so
                        // the contextual fallback below still applies.
                        string rpsTopic = rps.BahanKajianList[i % rps.BahanKajianList.Count];
                        if (!string.IsNullOrEmpty(rpsTopic)) pokokBahasanStr = rpsTopic;
                    }

                    if (string.IsNullOrEmpty(pokokBahasanStr))
                    {
                        pokokBahasanStr = isEnglish ? "Core Dimensions of " + (naskah.NamaMK ?? "Course") : "Dimensi Teoretis dan Praktis " + (naskah.NamaMK ?? "Mata Kuliah");
                    }

                    kk.PokokBahasan = pokokBahasanStr;

                    // The default verb phrase is the middle level; "Mudah" and "Sulit" replace it.
                    string actionVerb = isEnglish ? "critically evaluate and solve problems in" : "menganalisis, mengevaluasi, dan merumuskan solusi atas permasalahan";
                    if (level == "Mudah") actionVerb = isEnglish ? "explain, identify, and describe foundational concepts in" : "menjelaskan, mengidentifikasi, dan mendeskripsikan konsep dasar";
                    else if (level == "Sulit") actionVerb = isEnglish ? "synthesize, formulate strategic innovations, and critically assess" : "mensintesis, merancang inovasi strategis, dan mengevaluasi secara kritis";

                    // The topic is inserted as it stands. Unlike the CPL and CPMK descriptions,
                    // PokokBahasan is not passed through GetCleanEnglishTopic, so it may stay in
                    // Indonesian inside an English sentence.
                    if (isEnglish)
                        kk.IndikatorSoal = "Given contextual case scenarios or technical problems, students are able to " + actionVerb + " " + kk.PokokBahasan + " systematically with sound academic reasoning.";
                    else
                        kk.IndikatorSoal = "Disajikan narasi masalah kontekstual / data studi kasus, mahasiswa mampu " + actionVerb + " " + kk.PokokBahasan + " secara sistematis, komprehensif, dan tepat sasaran.";

                    // Level Bloom Deterministic
                    string bloom = "C3";
                    if (!string.IsNullOrEmpty(s.LevelKognitif))
                    {
                        // Takes the first C1–C6 code and upper-cases it, so "c4 - analisis" gives
                        // "C4". Text without such a code is kept whole as the level.
                        Match bloomMatch = Regex.Match(s.LevelKognitif, @"C[1-6]", RegexOptions.IgnoreCase);
                        if (bloomMatch.Success) bloom = bloomMatch.Value.ToUpper();
                        else bloom = s.LevelKognitif;
                    }
                    else
                    {
                        // Levels alternate by position, with even indexes taking the lower one. At
                        // a middle level, i = 0 gives C3 and i = 1 gives C4. "Mudah" uses C2/C3
                        // and "Sulit" uses C5/C6.
                        if (level == "Mudah") bloom = (i % 2 == 0) ? "C2" : "C3";
                        else if (level == "Sulit") bloom = (i % 2 == 0) ? "C5" : "C6";
                        else bloom = (i % 2 == 0) ? "C3" : "C4";
                    }
                    kk.LevelBloom = bloom;

                    // Bentuk Soal Mapping
                    string bentukStr = naskah.BentukSoal ?? "Esai";
                    // Checks run in order: Pilihan Ganda without Campuran, then Campuran, then
                    // Studi Kasus or PjBL, and otherwise essay. A null BentukSoal becomes "Esai"
                    // and lands in the essay branch.
                    if (bentukStr.IndexOf("Pilihan Ganda", StringComparison.OrdinalIgnoreCase) >= 0 &&
                        bentukStr.IndexOf("Campuran", StringComparison.OrdinalIgnoreCase) < 0)
                    {
                        bentukStr = isEnglish ? "Multiple Choice" : "Pilihan Ganda";
                    }
                    else if (bentukStr.IndexOf("Campuran", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        // In a mixed form only the first question (i = 0) is labelled multiple
                        // choice; every later one is an analytical essay.
                        bentukStr = (i == 0) ? (isEnglish ? "Multiple Choice" : "Pilihan Ganda") : (isEnglish ? "Analytical Essay" : "Esai Analitis");
                    }
                    else if (bentukStr.IndexOf("Studi Kasus", StringComparison.OrdinalIgnoreCase) >= 0 ||
                             bentukStr.IndexOf("PjBL", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        bentukStr = isEnglish ? "Case-Based Project" : "Studi Kasus / PjBL";
                    }
                    else
                    {
                        bentukStr = isEnglish ? "Analytical Essay" : "Esai / Uraian Analitis";
                    }
                    kk.BentukSoal = bentukStr;

                    kk.NomorButir = !string.IsNullOrEmpty(s.NomorButir) ? s.NomorButir : (i + 1).ToString();
                    // A missing weight falls back to an integer share of 100. With 3 questions
                    // each gets 33, so the fallback rows sum to 99 and the remainder is not
                    // assigned.
                    kk.BobotPoin = s.BobotPoin > 0 ? s.BobotPoin : 100 / Math.Max(1, naskah.SoalList.Count);

                    kisiKisiList.Add(kk);
                }
            }
            else
            {
                // Fallback: Matrix matching RPS metadata (CPMK/CPL) when no structured question variables exist
                int cpmkCount = (rps.CpmkList != null && rps.CpmkList.Count > 0) ? rps.CpmkList.Count : 4;
                // Unlike the question path, the remainder is kept. With 3 CPMKs, base is 33 and
                // remainder 1, so the rows get 34, 33 and 33, totalling 100.
                int baseBobot = 100 / cpmkCount;
                int sisaBobot = 100 % cpmkCount;

                for (int i = 0; i < cpmkCount; i++)
                {
                    KisiKisiItem kk = new KisiKisiItem();
                    kk.Nomor = i + 1;
                    // CPLs are cycled by position, and a null Kode falls back to "CPL n".
                    kk.KodeCpl = (rps.CplList == null || rps.CplList.Count <= 0) ? "CPL " + (i + 1) : (rps.CplList[i % rps.CplList.Count].Kode ?? "CPL " + (i + 1));
                    // CpmkList is indexed directly by i because the loop runs exactly over its
                    // count when the list is non-empty.
                    kk.KodeCpmk = (rps.CpmkList == null || rps.CpmkList.Count <= 0) ? (isEnglish ? "CLO " + (i + 1) : "CPMK " + (i + 1)) : (rps.CpmkList[i].Kode ?? "CPMK " + (i + 1));
                    // The CPMK description is used raw here, without the English cleaning applied
                    // in the question path.
                    kk.DeskripsiCpmk = (rps.CpmkList != null && rps.CpmkList.Count > 0) ? rps.CpmkList[i].Deskripsi : (isEnglish ? "Attain competencies for " + kk.KodeCpmk : "Menguasai capaian pembelajaran " + kk.KodeCpmk);

                    // Topics are cycled by position; without any, a numbered generic topic is
                    // used.
                    string topik = (rps.BahanKajianList != null && rps.BahanKajianList.Count > 0) ? rps.BahanKajianList[i % rps.BahanKajianList.Count] : (isEnglish ? "Core Course Topic " + (i + 1) : "Pokok Bahasan " + (i + 1));
                    kk.PokokBahasan = topik;
                    if (isEnglish)
                        kk.IndikatorSoal = "Given contextual case study, students can critically analyze and solve issues regarding " + topik + ".";
                    else
                        kk.IndikatorSoal = "Disajikan narasi kasus faktual, mahasiswa mampu menganalisis dan memberikan solusi komprehensif terkait " + topik + ".";

                    // Same alternating Bloom pattern as the question path: even positions take the
                    // lower level.
                    if (level == "Mudah") kk.LevelBloom = (i % 2 == 0) ? "C2" : "C3";
                    else if (level == "Sulit") kk.LevelBloom = (i % 2 == 0) ? "C5" : "C6";
                    else kk.LevelBloom = (i % 2 == 0) ? "C3" : "C4";

                    kk.BentukSoal = isEnglish ? "Analytical Essay" : "Esai Analitis";
                    kk.NomorButir = (i + 1).ToString();
                    // The remainder from the integer division goes to the first row only.
                    kk.BobotPoin = baseBobot + ((i == 0) ? sisaBobot : 0);

                    kisiKisiList.Add(kk);
                }
            }
            return kisiKisiList;
        }

        /// <summary>
        /// Appends to targetList without clearing it, so repeated calls accumulate rows.
        /// </summary>
        private static void PopulateTableRows(List<string[]> targetList, Dictionary<string, object> dict, string key)
        {
            // JSON arrays deserialized by JavaScriptSerializer arrive as ArrayList (Mono) or object[],
            // depending on the runtime, so they are read as IList. Rows that are
            // not arrays are skipped, and a missing key adds nothing.
            if (dict.ContainsKey(key) && dict[key] is System.Collections.IList)
            {
                System.Collections.IList rowsArr = (System.Collections.IList)dict[key];
                for (int i = 0; i < rowsArr.Count; i++)
                {
                    object rowObj = rowsArr[i];
                    if (rowObj is System.Collections.IList)
                    {
                        // Each cell is converted with Convert.ToString, so numbers become text and
                        // a null cell becomes an empty string. Rows keep their own lengths and are
                        // not padded.
                        string[] cells = ((System.Collections.IList)rowObj).Cast<object>().Select(c => Convert.ToString(c)).ToArray();
                        targetList.Add(cells);
                    }
                }
            }
        }

        // Single-item Pilihan Ganda generator
        public static string GenerateSinglePilihanGandaItem(int nomor, int step, string topic, string mk, int poin) {
            // Defaults to the "Sedang" level and Indonesian output.
            return GenerateSinglePilihanGandaItem(nomor, step, topic, mk, poin, "Sedang", false);
        }

        public static string GenerateSinglePilihanGandaItem(int nomor, int step, string topic, string mk, int poin, string levelSoal, bool isEnglish) {
            // The index combines step with three times RegenerationSeed, and Math.Abs keeps it
            // non-negative. For example, step 2 with seed 1 gives 5, and step -7 with seed 0 gives
            // 7.
            int idx = Math.Abs(step + RegenerationSeed * 3);

            // A null course name becomes empty, so none of the patterns match and a general
            // generator is chosen.
            string mkLower = (mk ?? "").ToLower();
            // The patterns match anywhere in the lowercased course name, except the short keys
            // "ept" and "structure", which match only as whole words.
            bool isToeflIelts = System.Text.RegularExpressions.Regex.IsMatch(mkLower, @"(toefl|ielts|toeic|proficiency|kemahiran|\bept\b|duolingo|\bstructure\b|vocabulary)");
            // "writing" alone is in the pattern, so any course name containing it counts as
            // creative, "academic writing" included.
            bool isCreativeWriting = System.Text.RegularExpressions.Regex.IsMatch(mkLower, @"(creative writing|writing|penulisan kreatif|sastra|literature|puisi|prosa|cerpen|fiksi|drama|skenario)");
            // "english" is in this pattern, so any course name containing it counts as
            // grammar/linguistics.
            bool isGrammarLinguistics = System.Text.RegularExpressions.Regex.IsMatch(mkLower, @"(grammar|tata bahasa|linguistik|linguistics|sintaksis|syntax|translation|penerjemahan|english)");

            if (isEnglish) {
                // Only the English path cleans the topic; the Indonesian generators receive it as
                // given.
                string cleanTopic = GetCleanEnglishTopic(topic, mk);
                // Test-prep names always win. Grammar names win unless the name also matches
                // creative. "English for Business" goes to the TOEFL-style generator, while
                // "English Creative Writing" goes to the creative one.
                if (isToeflIelts || (isGrammarLinguistics && !isCreativeWriting)) {
                    return GenerateToeflEnglishItem(nomor, idx, cleanTopic, mk, poin);
                } else if (isCreativeWriting) {
                    return GenerateCreativeEnglishItem(nomor, idx, cleanTopic, mk, poin);
                } else {
                    return GenerateGeneralEnglishItem(nomor, idx, cleanTopic, mk, poin);
                }
            } else {
                // In Indonesian, creative is checked before grammar, and grammar names also go to
                // the TOEFL-style Indonesian generator.
                if (isToeflIelts) {
                    return GenerateToeflIndonesianItem(nomor, idx, topic, mk, poin);
                } else if (isCreativeWriting) {
                    return GenerateCreativeIndonesianItem(nomor, idx, topic, mk, poin);
                } else if (isGrammarLinguistics) {
                    return GenerateToeflIndonesianItem(nomor, idx, topic, mk, poin);
                } else {
                    return GenerateGeneralIndonesianItem(nomor, idx, topic, mk, poin);
                }
            }
        }

        public static string GetCleanEnglishTopic(string desc, string namaMk) {
            // Null or empty text gives a generic phrase naming the course, or "the discipline"
            // when the course name is null.
            if (string.IsNullOrEmpty(desc)) {
                return "theoretical principles and core competencies of " + (namaMk ?? "the discipline");
            }

            // Matching works on a lower-cased, trimmed copy; the untranslated return further down
            // uses the original desc.
            string clean = desc.ToLower().Trim();

            // Longer prefixes come before their shorter forms, so "mampu memahami dan menerapkan
            // x" loses the whole phrase, not just "mampu". A prefix must be followed by a space to
            // match.
            string[] prefixes = new[] {
                "mampu memahami dan menerapkan", "mampu memahami", "mampu menerapkan",
                "mampu menganalisis", "mampu mengevaluasi", "mampu merancang",
                "mampu menguasai", "mampu menjelaskan", "mahasiswa mampu",
                "mahasiswa dapat", "mampu mengimplementasikan", "mampu menguraikan",
                "mampu mendemonstrasikan", "mampu", "dapat", "menguasai",
                "menerapkan", "memahami", "menganalisis"
            };

            // Only the first matching prefix is removed. "mahasiswa mampu menganalisis x" drops
            // "mahasiswa mampu" and keeps "menganalisis x".
            foreach (string p in prefixes) {
                if (clean.StartsWith(p + " ")) {
                    clean = clean.Substring(p.Length + 1).Trim();
                    break;
                }
            }

            // Text without Indonesian keywords is returned as is
            bool isRawIndonesian = System.Text.RegularExpressions.Regex.IsMatch(clean, @"\b(dan|atau|pada|dengan|secara|yang|untuk|dalam|serta|sesuai|penggunaan|kemahiran|struktur|tata bahasa|kekayaan|kosakata|luaran|pembelajaran|analisis|kaidah|tingkat|dasar|terapan)\b");
            // Without any whole-word Indonesian keyword, the original text is returned trimmed and
            // without trailing periods, so "Apply statistics." becomes "Apply statistics".
            if (!isRawIndonesian) {
                return desc.Trim().TrimEnd('.');
            }

            // Domain-specific translations
            if (System.Text.RegularExpressions.Regex.IsMatch(clean, @"(toefl|ielts|toeic|\bept\b|kemahiran|tes (ter)?standar)")) {
                if (System.Text.RegularExpressions.Regex.IsMatch(clean, @"(tata bahasa|grammar|struktur|structure)")) return "advanced English syntactic structures, inversion, and error identification in standardized proficiency tests (TOEFL/IELTS)";
                if (System.Text.RegularExpressions.Regex.IsMatch(clean, @"(kosakata|vocabulary|leksikal)")) return "academic vocabulary acquisition and contextual lexical precision in standardized testing";
                if (System.Text.RegularExpressions.Regex.IsMatch(clean, @"(membaca|reading|komprehensi)")) return "critical reading comprehension, textual synthesis, and academic inference strategies";
                if (System.Text.RegularExpressions.Regex.IsMatch(clean, @"(mendengar|listening)")) return "academic auditory comprehension, dialogue inference, and lecture note-taking";
                return "standardized English language proficiency competencies (TOEFL/IELTS)";
            }
            // The remaining checks are ordered and match substrings without word boundaries, so
            // the first hit wins. "pembelajaran mesin" matches the education pattern through
            // "pembelajaran" before the engineering pattern through "mesin" is reached.
            if (System.Text.RegularExpressions.Regex.IsMatch(clean, @"(tata bahasa|grammar|sintaksis|syntax|struktur kalimat)")) return "formal English grammar, syntactic accuracy, and sentence structure mechanics";
            if (System.Text.RegularExpressions.Regex.IsMatch(clean, @"(kosakata|vocabulary|leksikon)")) return "academic vocabulary acquisition, contextual diction, and collocations";
            if (System.Text.RegularExpressions.Regex.IsMatch(clean, @"(creative writing|penulisan kreatif|cerpen|puisi|fiksi|prosa|karangan)")) return "creative narrative architecture, dramatic scene craft (showing vs telling), and literary voice";
            if (System.Text.RegularExpressions.Regex.IsMatch(clean, @"(penerjemahan|translation|terjemah)")) return "translation theory, register adaptation, and cross-linguistic equivalence";
            if (System.Text.RegularExpressions.Regex.IsMatch(clean, @"(membaca|reading|literasi)")) return "critical academic reading, textual analysis, and synthesis";
            if (System.Text.RegularExpressions.Regex.IsMatch(clean, @"(menulis|writing|esai|paragraf)")) return "academic writing conventions, thesis development, and rhetorical organization";
            if (System.Text.RegularExpressions.Regex.IsMatch(clean, @"(bicara|speaking|presentasi|pengucapan|pronunciation)")) return "oral academic communication, presentation delivery, and rhetorical fluency";
            if (System.Text.RegularExpressions.Regex.IsMatch(clean, @"(bisnis|manajemen|ekonomi|pemasaran|marketing|keuangan|akuntansi)")) return "strategic management principles, operational analysis, and economic evaluation";
            if (System.Text.RegularExpressions.Regex.IsMatch(clean, @"(hukum|undang|perdata|pidana|advokasi|yuridis)")) return "normative legal reasoning, statutory interpretation, and legal compliance";
            if (System.Text.RegularExpressions.Regex.IsMatch(clean, @"(pendidikan|pembelajaran|pedagogi|didaktik|kurikulum|evaluasi)")) return "outcome-based instructional design, differentiated pedagogy, and authentic assessment";
            if (System.Text.RegularExpressions.Regex.IsMatch(clean, @"(informatika|software|algoritma|komputer|database|basis data|jaringan|pemrograman)")) return "system architecture engineering, computational algorithmic logic, and software development";
            if (System.Text.RegularExpressions.Regex.IsMatch(clean, @"(teknik|rekayasa|industri|mesin|sipil|elektro)")) return "applied engineering principles, technical specifications, and system optimization";
            if (System.Text.RegularExpressions.Regex.IsMatch(clean, @"(kesehatan|medis|keperawatan|farmasi|klinis)")) return "clinical healthcare procedures, patient safety protocols, and evidence-based practice";

            // Indonesian text that matches no domain gets a generic phrase ending in the course
            // name, or "the discipline" when it is null.
            return "advanced theoretical concepts and applied professional competencies in " + (namaMk ?? "the discipline");
        }
    }
}
