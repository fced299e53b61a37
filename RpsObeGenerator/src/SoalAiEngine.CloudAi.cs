/*
 * Builds exam content for a course described by an RpsData, either by prompting a cloud AI model
 * and mapping its JSON reply onto NaskahSoalData and SoalItem objects, or by filling fixed
 * question templates. TryGenerateWithCloudAi assembles one prompt from the course fields, CPMK
 * list, study material and a week range, sends it through AiEngine.CallAiApi, strips code fences
 * from the reply, deserializes it, and copies the case study, tables and question groups into a
 * new NaskahSoalData. GenerateCustomSoalCluster builds a single SoalItem. It tries
 * TryGenerateCustomClusterWithCloud first and drops to keyword-selected templates when that yields
 * nothing or throws. ParseButirTextToList splits free text into numbered items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Drawing.Imaging;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Web.Script.Serialization;

namespace RpsObeGenerator
{
    public static partial class SoalAiEngine
    {
        /// <summary>
        /// Returns null when the AI reply is null or empty, or when it deserializes to null.
        /// Malformed JSON makes JavaScriptSerializer throw, and nothing here catches that, so the
        /// exception reaches the caller. The jumlahSoal parameter is accepted but is not read in
        /// this method.
        /// </summary>
        private static NaskahSoalData TryGenerateWithCloudAi(RpsData rps, string jenisAsesmen, string hariTanggal, string jamWaktu, string sifatUjian, string bentukSoal, string levelSoal, string bahasaSoal, int jumlahSoal, string apiKey, string model)
        {
            StringBuilder prompt = new StringBuilder();
            // isEnglish picks both the prompt preamble and the fixed notices added to the result
            // later. normLevel drives the difficulty block and is stored as LevelSoal.
            bool isEnglish = IsEnglishLanguage(bahasaSoal);
            string normLevel = NormalizeLevel(levelSoal);

            // Only the English path gets the strict language-requirement block. The Indonesian
            // path opens with a single role line, and the shared sections that follow are written
            // in Indonesian either way.
            if (isEnglish)
            {
                prompt.AppendLine("LANGUAGE REQUIREMENT (MANDATORY & STRICT):");
                prompt.AppendLine("ALL generated text in the JSON output MUST be written entirely in fluent, professional, academic ENGLISH.");
                prompt.AppendLine("Case study title ('CASE STUDY: ...'), case narrative, table headings (A/B/C), table rows, CPMK/CLO indicator, introductory narration, questions, options A through E, and answer keys MUST be completely in English. Do NOT include Indonesian text anywhere!");
                prompt.AppendLine();
                prompt.AppendLine("As an Outcome-Based Education (OBE) curriculum expert and university assessment designer, construct a rigorous, academic, and fully contextual examination paper for the following course.");
            }
            else
            {
                prompt.AppendLine("Sebagai pakar kurikulum Outcome-Based Education (OBE) dan pengembang instrumen asesmen tingkat perguruan tinggi, rancang naskah soal ujian yang komprehensif, akademis, dan 100% kontekstual sesuai mata kuliah berikut.");
            }

            prompt.AppendLine();
            // The check matches the exact strings "Mudah" and "Sulit" returned by NormalizeLevel.
            // Any other value, including an unrecognised level, gets the medium block.
            if (normLevel == "Mudah")
            {
                prompt.AppendLine("DIFFICULTY LEVEL: EASY / FOUNDATIONAL (Bloom C1 - C2)");
                prompt.AppendLine("- Focus on fundamental definitions, core terminology, identification of basic rules, and foundational principles.");
                prompt.AppendLine("- Questions must be clear, direct, and straightforward.");
            }
            else if (normLevel == "Sulit")
            {
                prompt.AppendLine("DIFFICULTY LEVEL: DIFFICULT / ADVANCED HOTS (Bloom C4 - C6, High Order Thinking Skills)");
                prompt.AppendLine("- Focus on rigorous critique, multi-variable dilemma resolution, original strategic synthesis, trope subversion/reconstruction, and deep scientific justification.");
                prompt.AppendLine("- Questions must demand complex reasoning and sophisticated academic articulation.");
            }
            else
            {
                prompt.AppendLine("DIFFICULTY LEVEL: MEDIUM / STANDARD (Bloom C3 - C4)");
                prompt.AppendLine("- Balanced between applying methods to real scenarios and conducting cause-and-effect analysis.");
            }
            prompt.AppendLine();
            // The RPS fields are concatenated directly. A null field adds nothing after its label,
            // because string concatenation treats null as empty.
            prompt.AppendLine("INFORMASI MATA KULIAH:");
            prompt.AppendLine("- Nama Mata Kuliah: " + rps.NamaMK);
            prompt.AppendLine("- Program Studi: " + rps.ProgramStudi);
            prompt.AppendLine("- Fakultas: " + rps.Fakultas);
            prompt.AppendLine("- Jenis Asesmen: " + jenisAsesmen);
            prompt.AppendLine("- Bentuk / Format Soal: " + bentukSoal);
            prompt.AppendLine("- Deskripsi MK: " + rps.DeskripsiMK);

            // A null jenisAsesmen skips this block. Otherwise, a case-insensitive "Tugas"
            // substring pulls the number out with ExtractTugasNumber and looks for the first
            // TugasItem whose Nomor equals it. When no item matches, no task lines are added.
            if (jenisAsesmen != null && jenisAsesmen.IndexOf("Tugas", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                int tugasNum = ExtractTugasNumber(jenisAsesmen);
                TugasItem tugasDetail = null;
                if (rps.TugasList != null && rps.TugasList.Count > 0)
                {
                    tugasDetail = rps.TugasList.FirstOrDefault(t => t.Nomor == tugasNum);
                    if (tugasDetail != null)
                    {
                        prompt.AppendLine(string.Format("- Brief Penugasan Mahasiswa (Tugas {0}): {1}", tugasNum, tugasDetail.Judul));
                        prompt.AppendLine("- Deskripsi Tugas: " + tugasDetail.Deskripsi);
                        prompt.AppendLine("- Kriteria Rubrik: " + tugasDetail.IndikatorKriteriaBobot);
                    }
                }
            }

            prompt.AppendLine();
            // The CPMK header is written even when CpmkList is null, which leaves the section
            // empty in the prompt.
            prompt.AppendLine("DAFTAR CPMK YANG HARUS DIUKUR:");
            if (rps.CpmkList != null)
            {
                foreach (CpmkItem c in rps.CpmkList)
                {
                    prompt.AppendLine(string.Format("- {0}: {1}", c.Kode, c.Deskripsi));
                }
            }
            if (rps.BahanKajianList != null && rps.BahanKajianList.Count > 0)
            {
                prompt.AppendLine();
                prompt.AppendLine("BAHAN KAJIAN / MATERI POKOK KURIKULUM:");
                foreach (string bahan in rps.BahanKajianList)
                {
                    prompt.AppendLine("- " + bahan);
                }
            }
            if (rps.MingguList != null && rps.MingguList.Count > 0)
            {
                prompt.AppendLine();
                // The week window is inclusive: weeks 9–16 when GetShortJenis returns "UAS",
                // otherwise weeks 1–8. For example, a MingguItem with Minggu 12 is listed only for
                // "UAS", and one with Minggu 3 only for any other type. Items outside both ranges
                // never appear.
                bool isUas = GetShortJenis(jenisAsesmen) == "UAS";
                int startW = isUas ? 9 : 1;
                int endW = isUas ? 16 : 8;
                prompt.AppendLine(string.Format("MATERI PERKULIAHAN YANG DIUJI (Minggu {0} s/d {1}):", startW, endW));
                foreach (MingguItem m in rps.MingguList)
                {
                    if (m.Minggu >= startW && m.Minggu <= endW)
                    {
                        prompt.AppendLine(string.Format("- Minggu {0}: {1} | Materi: {2}", m.Minggu, m.SubCpmk, m.MateriPustaka));
                    }
                }
            }

            prompt.AppendLine();
            // The quality rules embed rps.NamaMK, so the model is steered toward the course's own
            // terminology.
            prompt.AppendLine("STANDAR KUALITAS & INTEGRITAS SOAL (PENTING):");
            prompt.AppendLine("1. DILARANG KERAS menggunakan frasa birokratis template kaku seperti 'terjadi penurunan operasional 18%', 'prosedur kerja terstruktur', 'prosedur administratif pelengkap', atau 'dekomposisi anomali'.");
            prompt.AppendLine("2. Pertanyaan, pilihan ganda, dan studi kasus WAJIB 100% menggunakan terminologi otentik, skenario nyata, dan metode baku dari bidang ilmu " + rps.NamaMK + ".");
            prompt.AppendLine("3. Pertanyaan harus menguji daya analisis tingkat tinggi (Bloom C4 Analisis, C5 Evaluasi, C6 Kreasi) dan langsung terkait dengan materi perkuliahan di atas.");
            // The multiple-choice check runs first. A bentukSoal containing both "Pilihan Ganda"
            // and "Campuran" therefore gets only the multiple-choice block. Other formats add no
            // extra block.
            if (bentukSoal.IndexOf("Pilihan Ganda", StringComparison.OrdinalIgnoreCase) >= 0 || bentukSoal.IndexOf("Multiple Choice", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                prompt.AppendLine();
                prompt.AppendLine("INSTRUKSI KHUSUS BENTUK PILIHAN GANDA:");
                prompt.AppendLine("- Setiap butir pertanyaan WAJIB berupa pilihan ganda (A, B, C, D, E) dilengkapi kunci jawaban.");
                prompt.AppendLine("- Format string butir: \"[Teks pertanyaan]\\n   A. [Pilihan A]\\n   B. [Pilihan B]\\n   C. [Pilihan C]\\n   D. [Pilihan D]\\n   E. [Pilihan E]\\n   *Kunci Jawaban: [A/B/C/D/E] ([Penjelasan ringkas])\"");
            }
            else if (bentukSoal.IndexOf("Campuran", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                prompt.AppendLine();
                prompt.AppendLine("INSTRUKSI KHUSUS BENTUK CAMPURAN:");
                prompt.AppendLine("- Soal 1: Pilihan Ganda (butir pertanyaan A s/d E dengan kunci jawaban).");
                prompt.AppendLine("- Soal 2 & 3: Esai Uraian Analitis bertingkat Bloom (C2-C5).");
            }

            prompt.AppendLine();
            // The keys in this sample schema must match the keys read back below: kasus_judul,
            // kasus_narasi, the three tabelN_judul and tabelN_rows keys, soal, cpmk,
            // deskripsi_cpmk, indikator, pengantar, bobot and butir. Because every read is guarded
            // by ContainsKey, renaming a key on only one side drops that field without any error.
            prompt.AppendLine("PETUNJUK OUTPUT JSON:");
            prompt.AppendLine("Kembalikan HANYA JSON murni (tanpa pembungkus markdown ```json) dengan struktur persis seperti berikut:");
            prompt.AppendLine("{");
            prompt.AppendLine("  \"kasus_judul\": \"STUDI KASUS: [Judul studi kasus profesional yang relevan dengan mata kuliah]\",");
            prompt.AppendLine("  \"kasus_narasi\": \"[Narasi masalah kontekstual 2-3 paragraf terkait mata kuliah]\",");
            prompt.AppendLine("  \"tabel1_judul\": \"A. [Judul Tabel Data Fakta Kasus]\",");
            prompt.AppendLine("  \"tabel1_rows\": [ [\"Kolom1\", \"Kolom2\", \"Kolom3\"], [\"Kolom1\", \"Kolom2\", \"Kolom3\"] ],");
            prompt.AppendLine("  \"tabel2_judul\": \"B. [Judul Tabel Parameter Standar/Metode]\",");
            prompt.AppendLine("  \"tabel2_rows\": [ [\"Parameter\", \"Keterangan\"] ],");
            prompt.AppendLine("  \"tabel3_judul\": \"C. [Judul Tabel Matriks Evaluasi/Data Pendukung]\",");
            prompt.AppendLine("  \"tabel3_rows\": [ [\"Aspek\", \"Skor Awal\", \"Target\"] ],");
            prompt.AppendLine("  \"soal\": [");
            prompt.AppendLine("    {");
            prompt.AppendLine("      \"cpmk\": \"CPMK 1\",");
            prompt.AppendLine("      \"deskripsi_cpmk\": \"[Deskripsi CPMK]\",");
            prompt.AppendLine("      \"indikator\": \"[Indikator Capaian Pembelajaran]\",");
            prompt.AppendLine("      \"pengantar\": \"[Pengantar Instruksi Soal Berdasarkan Kasus]\",");
            prompt.AppendLine("      \"bobot\": 33,");
            prompt.AppendLine("      \"butir\": [");
            prompt.AppendLine("        \"[Pertanyaan Bloom C2 Pemahaman Konseptual] (8 poin)\",");
            prompt.AppendLine("        \"[Pertanyaan Bloom C3 Penerapan Kasus] (8 poin)\",");
            prompt.AppendLine("        \"[Pertanyaan Bloom C4 Analisis Masalah Kasus] (9 poin)\",");
            prompt.AppendLine("        \"[Pertanyaan Bloom C5 Evaluasi/Rancangan Solusi] (8 poin)\"");
            prompt.AppendLine("      ]");
            prompt.AppendLine("    }");
            prompt.AppendLine("  ]");
            prompt.AppendLine("}");

            // The whole prompt goes out as one string. An empty or null reply ends generation with
            // null instead of an empty exam paper.
            string response = AiEngine.CallAiApi(apiKey, model, prompt.ToString());
            if (string.IsNullOrEmpty(response)) return null;

            // The ```json prefix is checked first, so its 7 characters are removed whole. Checking
            // the plain ``` prefix first would strip only 3 and leave "json" in front of the
            // object. For example, "```json\n{...}\n```" becomes "\n{...}\n", and the final Trim
            // leaves "{...}".
            string jsonStr = response.Trim();
            if (jsonStr.StartsWith("```json", StringComparison.OrdinalIgnoreCase)) jsonStr = jsonStr.Substring(7);
            if (jsonStr.StartsWith("```")) jsonStr = jsonStr.Substring(3);
            if (jsonStr.EndsWith("```")) jsonStr = jsonStr.Substring(0, jsonStr.Length - 3);
            jsonStr = jsonStr.Trim();

            // With a Dictionary<string, object> target, nested JSON objects arrive as dictionaries
            // and arrays as list objects. That is why the reads below test for Dictionary and
            // IList before casting.
            var serializer = new JavaScriptSerializer();
            Dictionary<string, object> data = serializer.Deserialize<Dictionary<string, object>>(jsonStr);
            if (data == null) return null;

            // Blank institution, faculty and program fields get placeholder text. DosenPengampu
            // falls back to DosenPengembang, which may itself be empty. A Semester of zero or less
            // is written as "1".
            NaskahSoalData naskah = new NaskahSoalData
            {
                JenisAsesmen = jenisAsesmen,
                PerguruanTinggi = !string.IsNullOrEmpty(rps.PerguruanTinggi) ? rps.PerguruanTinggi : "Perguruan Tinggi",
                Fakultas = !string.IsNullOrEmpty(rps.Fakultas) ? rps.Fakultas : "FAKULTAS TERKAIT",
                ProgramStudi = !string.IsNullOrEmpty(rps.ProgramStudi) ? rps.ProgramStudi : "PROGRAM STUDI TERKAIT",
                NamaMK = rps.NamaMK,
                KodeMK = rps.KodeMK,
                DosenPengampu = !string.IsNullOrEmpty(rps.DosenPengampu) ? rps.DosenPengampu : rps.DosenPengembang,
                Semester = rps.Semester > 0 ? rps.Semester.ToString() : "1",
                HariTanggal = hariTanggal,
                JamWaktu = jamWaktu,
                SifatUjian = sifatUjian,
                LevelSoal = normLevel,
                Bahasa = isEnglish ? "English" : "Indonesia",
                TanggalDibuat = DateTime.Now
            };

            // The notices and instructions are fixed text chosen only by language, not by the AI
            // reply. The English path adds four working instructions and the Indonesian path
            // three, and both embed the course name.
            if (isEnglish)
            {
                naskah.Perhatian.Add("Write your Name, Student ID (NIM), Study Program, Course Title, Lecturer Name, Exam Date, and Room clearly on the answer sheet.");
                naskah.Perhatian.Add("The examination strictly adheres to university academic regulations and codes of academic honesty.");
                naskah.Perhatian.Add("Any form of plagiarism, unauthorized collaboration, or cheating will result in an immediate failing grade (Score 0).");
                naskah.PetunjukPengerjaan.Add("Read the case study, narrative context, and all question items carefully before answering.");
                naskah.PetunjukPengerjaan.Add("Complete all questions independently, systematically, and with clear analytical explanations.");
                naskah.PetunjukPengerjaan.Add("For analytical questions, clearly connect relevant theories/methods of " + naskah.NamaMK + " with case facts.");
                naskah.PetunjukPengerjaan.Add("Ensure all answers are structured and reference specific data/parameters where provided.");
            }
            else
            {
                naskah.Perhatian.Add("Tuliskan Nama, NIM, Program Studi, Mata Kuliah, Nama Dosen, Tanggal Ujian, dan Ruang di lembar jawaban.");
                naskah.Perhatian.Add("Pelaksanaan ujian mengikuti tata tertib akademik dan etika kejujuran ilmiah yang berlaku.");
                naskah.Perhatian.Add("Segala bentuk plagiarisme atau kecurangan berakibat pembatalan nilai mata kuliah.");
                naskah.PetunjukPengerjaan.Add("Bacalah studi kasus dan setiap butir pertanyaan dengan seksama sebelum memberikan jawaban.");
                naskah.PetunjukPengerjaan.Add("Kerjakan seluruh soal secara mandiri, sistematis, dan jelas.");
                naskah.PetunjukPengerjaan.Add("Untuk butir soal analitis, hubungkan secara tegas teori/metode " + naskah.NamaMK + " dengan data fakta pada studi kasus.");
            }

            // The fields are written into the object already held by naskah.StudiKasus. A key
            // missing from the reply leaves that field's existing value in place.
            StudiKasusItem skItem = naskah.StudiKasus;
            if (data.ContainsKey("kasus_judul")) skItem.Judul = Convert.ToString(data["kasus_judul"]);
            if (data.ContainsKey("kasus_narasi")) skItem.Narasi = Convert.ToString(data["kasus_narasi"]);
            if (data.ContainsKey("tabel1_judul")) skItem.Tabel1Judul = Convert.ToString(data["tabel1_judul"]);
            if (data.ContainsKey("tabel2_judul")) skItem.Tabel2Judul = Convert.ToString(data["tabel2_judul"]);
            if (data.ContainsKey("tabel3_judul")) skItem.Tabel3Judul = Convert.ToString(data["tabel3_judul"]);

            // Each table's row list is handed to PopulateTableRows together with its JSON key, so
            // the three tables are filled independently of one another.
            PopulateTableRows(skItem.Tabel1Rows, data, "tabel1_rows");
            PopulateTableRows(skItem.Tabel2Rows, data, "tabel2_rows");
            PopulateTableRows(skItem.Tabel3Rows, data, "tabel3_rows");

            // A missing or non-array "soal" leaves SoalList empty, yet a paper is still returned.
            // Entries that are not objects are skipped, but they still count toward the index. The
            // next group's Nomor then jumps, and the default weight divisor includes them.
            if (data.ContainsKey("soal") && data["soal"] is System.Collections.IList)
            {
                System.Collections.IList arr = (System.Collections.IList)data["soal"];
                int currentStartButir = 1;
                for (int i = 0; i < arr.Count; i++)
                {
                    if (arr[i] is Dictionary<string, object>)
                    {
                        Dictionary<string, object> s = (Dictionary<string, object>)arr[i];
                        // The default weight uses integer division over all entries. With 3
                        // entries and no "bobot", each gets 100 / 3 = 33, for a total of 99.
                        // Convert.ToInt32 accepts the numeric types the serializer produces, but
                        // it throws on a non-numeric string.
                        int bobot = s.ContainsKey("bobot") ? Convert.ToInt32(s["bobot"]) : (100 / arr.Count);
                        string cpmk = s.ContainsKey("cpmk") ? Convert.ToString(s["cpmk"]) : "CPMK " + (i + 1);
                        string deskripsiCpmk = s.ContainsKey("deskripsi_cpmk") ? Convert.ToString(s["deskripsi_cpmk"]) : "";
                        string indikator = s.ContainsKey("indikator") ? Convert.ToString(s["indikator"]) : "";
                        string pengantar = s.ContainsKey("pengantar") ? Convert.ToString(s["pengantar"]) : "";

                        // Each butir element passes through Convert.ToString, so a null element
                        // becomes an empty string rather than being dropped.
                        List<string> butirList = new List<string>();
                        if (s.ContainsKey("butir") && s["butir"] is System.Collections.IList)
                        {
                            foreach (object b in (System.Collections.IList)s["butir"])
                            {
                                butirList.Add(Convert.ToString(b));
                            }
                        }
                        // A group with no butir still reserves four numbers, which keeps the
                        // numbering of later groups continuous. For example, groups with 4, 0 and
                        // 3 items are labelled "1 – 4", "5 – 8" and "9 – 11". Even a one-item
                        // group gets the "n – n" form here.
                        int butirCountOnThisSoal = butirList.Count > 0 ? butirList.Count : 4;
                        int startB = currentStartButir;
                        int endB = startB + butirCountOnThisSoal - 1;
                        currentStartButir = endB + 1;

                        SoalItem soalItem = new SoalItem
                        {
                            Nomor = i + 1,
                            IdCpmk = cpmk,
                            DeskripsiCpmk = deskripsiCpmk,
                            IndikatorMateri = indikator,
                            NarasiPengantar = pengantar,
                            BobotPoin = bobot,
                            NomorButir = startB + " – " + endB,
                            ButirPertanyaan = butirList
                        };
                        // Groups are appended in reply order, which is also the order that
                        // currentStartButir assumes when it continues numbering.
                        naskah.SoalList.Add(soalItem);
                    }
                }
            }
            return naskah;
        }

        /// <summary>
        /// Splits text at the start of every line that begins with optional whitespace, digits and
        /// then "." or ")". The lookahead is zero-width, so each number stays attached to its item.
        /// For example, "Intro\n1. A\n2) B" yields "Intro", "1. A" and "2) B". Whitespace-only or
        /// null input returns an empty list.
        /// </summary>
        public static List<string> ParseButirTextToList(string text)
        {
            List<string> parsed = new List<string>();
            if (string.IsNullOrWhiteSpace(text)) return parsed;
            
            // When the text itself starts with a number, the split yields an empty first chunk.
            // The IsNullOrEmpty check below discards it.
            string[] split = System.Text.RegularExpressions.Regex.Split(text.Trim(), @"(?m)^(?=\s*\d+[\.\)])");
            foreach (string chunk in split)
            {
                string cleaned = chunk.Trim();
                if (!string.IsNullOrEmpty(cleaned))
                {
                    parsed.Add(cleaned);
                }
            }
            if (parsed.Count == 0)
            {
                string[] fallback = text.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string line in fallback)
                {
                    if (!string.IsNullOrWhiteSpace(line)) parsed.Add(line.Trim());
                }
            }
            return parsed;
        }

        /// <summary>
        /// Builds one question group, with its items numbered from startButir. Missing inputs are
        /// replaced by defaults, so the method always returns a SoalItem.
        /// </summary>
        public static SoalItem GenerateCustomSoalCluster(RpsData rps, string bentukSoal, CpmkItem cpmk, int nomorSoal, int startButir, int butirCount, int bobotPoin, bool useCloudAi, string apiKey, string model)
        {
            // A null rps becomes an empty RpsData, so the field reads below do not need null
            // checks. The course name then falls back to "Mata Kuliah".
            if (rps == null) rps = new RpsData();
            string namaMK = !string.IsNullOrEmpty(rps.NamaMK) ? rps.NamaMK : "Mata Kuliah";
            if (cpmk == null)
            {
                // A missing CPMK is synthesised from the question number and course name. A
                // non-null CPMK with blank Kode or Deskripsi is patched field by field just below.
                cpmk = new CpmkItem("CPMK " + nomorSoal, "Menguasai capaian pembelajaran pada " + namaMK, "CPL 01");
            }

            string cpmkKode = !string.IsNullOrEmpty(cpmk.Kode) ? cpmk.Kode : "CPMK " + nomorSoal;
            string cpmkDeskripsi = !string.IsNullOrEmpty(cpmk.Deskripsi) ? cpmk.Deskripsi : "Capaian pembelajaran " + cpmkKode;
            // CleanCpmkTopic derives the topic phrase that every template and intro line below
            // inserts.
            string topik = CleanCpmkTopic(cpmkDeskripsi, namaMK);

            // Clamping keeps both the weight division and the numbering range valid. butirCount is
            // at least 1, which also rules out division by zero below, and a weight under 1
            // becomes 20.
            if (butirCount < 1) butirCount = 1;
            if (bobotPoin < 1) bobotPoin = 20;

            int endButir = startButir + butirCount - 1;
            // A single item shows only its number, for example "5". Several items show a range:
            // startButir 5 with butirCount 3 gives "5 – 7".
            string nomorButir = (butirCount == 1) ? startButir.ToString() : startButir + " – " + endButir;

            SoalItem soal = new SoalItem
            {
                Nomor = nomorSoal,
                IdCpmk = cpmkKode,
                DeskripsiCpmk = cpmkDeskripsi,
                BobotPoin = bobotPoin,
                NomorButir = nomorButir
            };

            // The cloud path runs only when useCloudAi is set and an API key is present. A null or
            // empty result, or any exception thrown inside the try, falls through to the templates
            // below. Cloud items are added as returned, without renumbering or reweighting.
            if (useCloudAi && !string.IsNullOrEmpty(apiKey))
            {
                try
                {
                    List<string> cloudButir = TryGenerateCustomClusterWithCloud(rps, bentukSoal, cpmk, nomorSoal, startButir, butirCount, bobotPoin, apiKey, model);
                    if (cloudButir != null && cloudButir.Count > 0)
                    {
                        soal.ButirPertanyaan.AddRange(cloudButir);
                        // As on the template path below, "Pilihan Ganda" or "Multiple Choice"
                        // selects the multiple-choice introduction.
                        if (bentukSoal.IndexOf("Pilihan Ganda", StringComparison.OrdinalIgnoreCase) >= 0 || bentukSoal.IndexOf("Multiple Choice", StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            soal.IndikatorMateri = string.Format("Penguasaan konsep dan kemampuan analitis terkait {0} pada {1}.", topik, namaMK);
                            soal.NarasiPengantar = string.Format("Pilihlah salah satu jawaban yang paling tepat (A, B, C, D, atau E) untuk butir pertanyaan {0} berikut:", nomorButir);
                        }
                        else
                        {
                            soal.IndikatorMateri = string.Format("Kemampuan pemecahan masalah dan analisis mendalam terkait {0} pada {1}.", topik, namaMK);
                            soal.NarasiPengantar = "Jawablah butir pertanyaan berikut secara cermat, kritis, dan berlandaskan kaidah keilmuan:";
                        }
                        return soal;
                    }
                }
                catch { }
            }

            // The flags are tested in the order of the if chain below. A bentukSoal matching
            // several keywords takes the first branch: multiple choice, then case/project, then
            // "Isian Singkat"/"Praktikum", then true/false. Anything else gets the analytical
            // essay templates.
            bool isPilihanGanda = (bentukSoal.IndexOf("Pilihan Ganda", StringComparison.OrdinalIgnoreCase) >= 0 || bentukSoal.IndexOf("Multiple Choice", StringComparison.OrdinalIgnoreCase) >= 0);
            bool isStudiKasus = ((bentukSoal.IndexOf("Studi Kasus", StringComparison.OrdinalIgnoreCase) >= 0 || bentukSoal.IndexOf("Kasus", StringComparison.OrdinalIgnoreCase) >= 0) || bentukSoal.IndexOf("Proyek", StringComparison.OrdinalIgnoreCase) >= 0);
            bool isIsian = (bentukSoal.IndexOf("Isian Singkat", StringComparison.OrdinalIgnoreCase) >= 0 || bentukSoal.IndexOf("Praktikum", StringComparison.OrdinalIgnoreCase) >= 0);
            bool isBenarSalah = (bentukSoal.IndexOf("Benar / Salah", StringComparison.OrdinalIgnoreCase) >= 0 || bentukSoal.IndexOf("True/False", StringComparison.OrdinalIgnoreCase) >= 0);

            // The weight is split evenly, and the remainder goes to the first item so the items
            // sum to bobotPoin. For example, bobotPoin 20 with 3 items gives 8, 6 and 6.
            int butirBobot = (bobotPoin / butirCount);
            int sisaBobot = (bobotPoin % butirCount);

            // Each multiple-choice item comes from GenerateSinglePilihanGandaItem. It receives the
            // absolute item number, the position i within the group, and that item's share of the
            // weight.
            if (isPilihanGanda)
            {
                soal.IndikatorMateri = string.Format("Penguasaan konsep dan kemampuan analitis terkait {0} pada {1}.", topik, namaMK);
                soal.NarasiPengantar = string.Format("Pilihlah salah satu jawaban yang paling tepat (A, B, C, D, atau E) untuk butir pertanyaan {0} berikut:", nomorButir);
                for (int i = 0; i < butirCount; i++)
                {
                    int currentButirBobot = butirBobot + (i == 0 ? sisaBobot : 0);
                    soal.ButirPertanyaan.Add(GenerateSinglePilihanGandaItem(startButir + i, i, topik, namaMK, currentButirBobot));
                }
            }
            else if (isStudiKasus)
            {
                soal.IndikatorMateri = string.Format("Kemampuan dekomposisi masalah studi kasus nyata, perumusan diagnosis akar masalah, dan perancangan strategi solutif terkait {0} ({1}).", topik, namaMK);
                soal.NarasiPengantar = string.Format("Berdasarkan dinamika permasalahan kontekstual di bidang {0}, lakukan analisis mendalam terhadap butir instruksi kerja berikut:", namaMK);
                for (int i = 0; i < butirCount; i++)
                {
                    int currentButirBobot = butirBobot + (i == 0 ? sisaBobot : 0);
                    int nomorIni = startButir + i;
                    // The four case-study templates cycle on i % 4, so a fifth item reuses the
                    // first template with its own number and weight.
                    switch (i % 4)
                    {
                        case 0:
                            soal.ButirPertanyaan.Add(string.Format("{0}. Telaah fakta situasi dan identifikasi 3 faktor risiko utama serta dampak sistemik yang ditimbulkan jika kendala penerapan {1} tidak ditangani secara sistematis! ({2} poin)", nomorIni, topik, currentButirBobot));
                            break;
                        case 1:
                            soal.ButirPertanyaan.Add(string.Format("{0}. Lakukan analisis akar masalah (root cause analysis) dan dekomposisi variabel penyebab kegagalan operasional terkait {1}! Uraikan hubungan kausalitasnya! ({2} poin)", nomorIni, topik, currentButirBobot));
                            break;
                        case 2:
                            soal.ButirPertanyaan.Add(string.Format("{0}. Formulasikan rancangan strategi solutif (action plan) berbasis {1} yang mencakup tahapan penanganan prioritas, pemanfaatan sumber daya, dan mitigasi risiko! ({2} poin)", nomorIni, topik, currentButirBobot));
                            break;
                        default:
                            soal.ButirPertanyaan.Add(string.Format("{0}. Rancang matriks indikator keberhasilan terukur (Key Performance Indicators) dan kriteria evaluasi mutu luaran solusi berbasis {1}! ({2} poin)", nomorIni, topik, currentButirBobot));
                            break;
                    }
                }
            }
            else if (isIsian)
            {
                soal.IndikatorMateri = string.Format("Ketepatan definisi terminologi, pemahaman formula/kaidah, dan penerapan prosedur praktis {0} pada {1}.", topik, namaMK);
                soal.NarasiPengantar = "Jawablah butir isian terstruktur dan instruksi teknis berikut secara ringkas, tepat, dan jelas:";
                for (int i = 0; i < butirCount; i++)
                {
                    int currentButirBobot = butirBobot + (i == 0 ? sisaBobot : 0);
                    int nomorIni = startButir + i;
                    // Short-answer items cycle through five templates on i % 5. The other branches
                    // cycle through four.
                    switch (i % 5)
                    {
                        case 0:
                            soal.ButirPertanyaan.Add(string.Format("{0}. Sebutkan dan jelaskan secara ringkas 3 karakteristik pokok atau definisi esensial dari {1} dalam kerangka kerja {2}! ({3} poin)", nomorIni, topik, namaMK, currentButirBobot));
                            break;
                        case 1:
                            soal.ButirPertanyaan.Add(string.Format("{0}. Tentukan syarat/kriteria teknis yang wajib dipenuhi saat melakukan prosedur tahapan implementasi kaidah {1}! ({2} poin)", nomorIni, topik, currentButirBobot));
                            break;
                        case 2:
                            soal.ButirPertanyaan.Add(string.Format("{0}. Tuliskan formula/alur kerja metodologis utama yang digunakan dalam memvalidasi keabsahan luaran {1}! ({2} poin)", nomorIni, topik, currentButirBobot));
                            break;
                        case 3:
                            soal.ButirPertanyaan.Add(string.Format("{0}. Apa perbedaan mendasar antara penerapan standar kaidah {1} dengan praktik yang mengalami anomali/penyimpangan? Uraikan dalam 2-3 kalimat! ({2} poin)", nomorIni, topik, currentButirBobot));
                            break;
                        default:
                            soal.ButirPertanyaan.Add(string.Format("{0}. Sebutkan 2 instrumen/metode verifikasi data yang paling efektif untuk menguji mutu penerapan {1}! ({2} poin)", nomorIni, topik, currentButirBobot));
                            break;
                    }
                }
            }
            else if (isBenarSalah)
            {
                // True/false items ask for a verdict and a justification. The statements are fixed
                // text with only the topic and course name substituted.
                soal.IndikatorMateri = string.Format("Kemampuan verifikasi keabsahan pernyataan teoretis dan justifikasi ilmiah terkait {0} ({1}).", topik, namaMK);
                soal.NarasiPengantar = "Tentukan apakah setiap butir pernyataan berikut BENAR (B) atau SALAH (S), dan sertakan argumen ilmiah pendukungnya secara ringkas:";
                for (int i = 0; i < butirCount; i++)
                {
                    int currentButirBobot = butirBobot + (i == 0 ? sisaBobot : 0);
                    int nomorIni = startButir + i;
                    switch (i % 4)
                    {
                        case 0:
                            soal.ButirPertanyaan.Add(string.Format("{0}. Pernyataan: Prinsip keilmuan {1} hanya dapat diaplikasikan apabila seluruh parameter lingkungan operasional berada pada kondisi ideal tanpa toleransi deviasi. [Benar / Salah] - Berikan alasan ilmiah Anda! ({2} poin)", nomorIni, topik, currentButirBobot));
                            break;
                        case 1:
                            soal.ButirPertanyaan.Add(string.Format("{0}. Pernyataan: Validasi hasil capaian berbasis {1} pada {2} mutlak memerlukan keselarasan antara prosedur metodologis dengan bukti empiris terukur. [Benar / Salah] - Berikan alasan ilmiah Anda! ({3} poin)", nomorIni, topik, namaMK, currentButirBobot));
                            break;
                        case 2:
                            soal.ButirPertanyaan.Add(string.Format("{0}. Pernyataan: Deviasi pada indikator kinerja proses dapat diabaikan selama produk luaran akhir {1} telah selesai disusun secara formal. [Benar / Salah] - Berikan alasan ilmiah Anda! ({2} poin)", nomorIni, topik, currentButirBobot));
                            break;
                        default:
                            soal.ButirPertanyaan.Add(string.Format("{0}. Pernyataan: Pendekatan Outcome-Based Education (OBE) dalam {1} menuntut evaluasi mutu berbasis rubrik ketercapaian kompetensi nyata mahasiswa. [Benar / Salah] - Berikan alasan ilmiah Anda! ({2} poin)", nomorIni, topik, currentButirBobot));
                            break;
                    }
                }
            }
            else
            {
                // The final branch handles any bentukSoal that matched none of the keywords,
                // including an empty string.
                soal.IndikatorMateri = string.Format("Kemampuan analisis kritis, pemecahan masalah kontekstual, dan perancangan solusi pada {0} ({1}).", topik, namaMK);
                soal.NarasiPengantar = "Jawablah butir pertanyaan uraian analitis berikut secara mendalam, sistematis, dan berlandaskan kaidah keilmuan:";
                for (int i = 0; i < butirCount; i++)
                {
                    int currentButirBobot = butirBobot + (i == 0 ? sisaBobot : 0);
                    int nomorIni = startButir + i;
                    switch (i % 4)
                    {
                        case 0:
                            soal.ButirPertanyaan.Add(string.Format("{0}. Analisislah landasan teoretis dan prinsip dasar {1} dalam konteks disiplin ilmu {2}! Uraikan bagaimana metodologi tersebut memecahkan problem keilmuan spesifik di lapangan! ({3} poin)", nomorIni, topik, namaMK, currentButirBobot));
                            break;
                        case 1:
                            soal.ButirPertanyaan.Add(string.Format("{0}. Jelaskan prosedur analitis yang sistematis untuk mendiagnosis anomali atau kendala dalam implementasi {1}! Berikan contoh skenario nyata dan uraikan tahapan penyelesaiannya! ({2} poin)", nomorIni, topik, currentButirBobot));
                            break;
                        case 2:
                            soal.ButirPertanyaan.Add(string.Format("{0}. Rancanglah model strategi pemecahan masalah atau skema luaran berbasis {1} untuk menjawab tantangan kontemporer pada bidang {2}! Sertakan argumen rasional dan tolok ukur mutunya! ({3} poin)", nomorIni, topik, namaMK, currentButirBobot));
                            break;
                        default:
                            soal.ButirPertanyaan.Add(string.Format("{0}. Lakukan evaluasi komparatif antara pendekatan {1} dengan metode alternatif lain pada bidang {2}! Jelaskan kelebihan, kelemahan, serta batasan keberlakuannya! ({3} poin)", nomorIni, topik, namaMK, currentButirBobot));
                            break;
                    }
                }
            }

            // On the template path, IndikatorMateri and NarasiPengantar are always set, and
            // ButirPertanyaan holds exactly butirCount items.
            return soal;
        }
    }
}
