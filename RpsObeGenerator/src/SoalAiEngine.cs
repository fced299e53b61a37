/*
 * Builds an exam or assignment document (NaskahSoalData) from course-plan data (RpsData). Every
 * shorter GenerateNaskahSoal overload fills in defaults and forwards to the thirteen-parameter
 * version. That version normalizes the level and language, then classifies the course into an
 * academic domain from its course name, then its study program, then its course group. When cloud
 * generation is requested with a key, it accepts that result only if it holds at least one
 * question; otherwise the local engine builds the document. The local engine branches on the
 * assessment type (assignment, quiz) and then on the question form (multiple choice, mixed,
 * essay). AdvanceRegenerationSeed only increments the shared static RegenerationSeed.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Web.Script.Serialization;

namespace RpsObeGenerator
{
    public static partial class SoalAiEngine
    {
        /// <summary>
        /// Increments the shared static RegenerationSeed by one and does nothing else here.
        /// </summary>
        public static void AdvanceRegenerationSeed()
        {
            RegenerationSeed++;
        }

        /// <summary>
        /// Maps free-text difficulty to one of three labels by case-insensitive substring search,
        /// with the easy words tested first. A label holding both "Easy" and "Hard" therefore
        /// yields "Mudah", "Advanced HOTS" yields "Sulit", and "Moderate", null or empty yield
        /// "Sedang". The three outputs map back to themselves, so normalizing twice is harmless.
        /// </summary>
        public static string NormalizeLevel(string level)
        {
            if (string.IsNullOrEmpty(level)) return "Sedang";
            if (level.IndexOf("Mudah", StringComparison.OrdinalIgnoreCase) >= 0 || level.IndexOf("Easy", StringComparison.OrdinalIgnoreCase) >= 0)
                return "Mudah";
            if (level.IndexOf("Sulit", StringComparison.OrdinalIgnoreCase) >= 0 || level.IndexOf("Hard", StringComparison.OrdinalIgnoreCase) >= 0 || level.IndexOf("HOTS", StringComparison.OrdinalIgnoreCase) >= 0)
                return "Sulit";
            return "Sedang";
        }

        /// <summary>
        /// Returns true when the text contains "eng" or "inggris" in any case, so "English" and
        /// "Bahasa Inggris" both count, while "Indonesia", null and empty give false. The label
        /// "English" produced by the generator passes this test again, and "Indonesia" fails it.
        /// </summary>
        public static bool IsEnglishLanguage(string bahasa)
        {
            if (string.IsNullOrEmpty(bahasa)) return false;
            return bahasa.IndexOf("eng", StringComparison.OrdinalIgnoreCase) >= 0 || bahasa.IndexOf("inggris", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// The simplest entry point: an analytical essay at "Sedang" level in Indonesian, with no
        /// cloud call. Each overload below fixes fewer defaults and forwards to the next, ending at
        /// the thirteen-parameter version.
        /// </summary>
        public static NaskahSoalData GenerateNaskahSoal(RpsData rps, string jenisAsesmen, string hariTanggal, string jamWaktu, string sifatUjian)
        {
            return GenerateNaskahSoal(rps, jenisAsesmen, hariTanggal, jamWaktu, sifatUjian, "Esai / Uraian Analitis (OBE)", "Sedang", "Indonesia", false, null, null);
        }

        public static NaskahSoalData GenerateNaskahSoal(RpsData rps, string jenisAsesmen, string hariTanggal, string jamWaktu, string sifatUjian, string bentukSoal)
        {
            return GenerateNaskahSoal(rps, jenisAsesmen, hariTanggal, jamWaktu, sifatUjian, bentukSoal, "Sedang", "Indonesia", false, null, null);
        }

        /// <summary>
        /// The same defaults as the first overload, except that the cloud flag, API key and model
        /// are passed through.
        /// </summary>
        public static NaskahSoalData GenerateNaskahSoal(RpsData rps, string jenisAsesmen, string hariTanggal, string jamWaktu, string sifatUjian, bool useCloudAi, string apiKey, string model)
        {
            return GenerateNaskahSoal(rps, jenisAsesmen, hariTanggal, jamWaktu, sifatUjian, "Esai / Uraian Analitis (OBE)", "Sedang", "Indonesia", useCloudAi, apiKey, model);
        }

        public static NaskahSoalData GenerateNaskahSoal(RpsData rps, string jenisAsesmen, string hariTanggal, string jamWaktu, string sifatUjian, string bentukSoal, bool useCloudAi, string apiKey, string model)
        {
            return GenerateNaskahSoal(rps, jenisAsesmen, hariTanggal, jamWaktu, sifatUjian, bentukSoal, "Sedang", "Indonesia", useCloudAi, apiKey, model);
        }

        public static NaskahSoalData GenerateNaskahSoal(RpsData rps, string jenisAsesmen, string hariTanggal, string jamWaktu, string sifatUjian, string bentukSoal, string levelSoal, string bahasaSoal, bool useCloudAi, string apiKey, string model)
        {
            // A question count of 0 lets the generator choose how many items to build (see the
            // final count rule in the main overload).
            return GenerateNaskahSoal(rps, jenisAsesmen, hariTanggal, jamWaktu, sifatUjian, bentukSoal, levelSoal, bahasaSoal, 0, useCloudAi, apiKey, model);
        }

        public static NaskahSoalData GenerateNaskahSoal(RpsData rps, string jenisAsesmen, string hariTanggal, string jamWaktu, string sifatUjian, string bentukSoal, string levelSoal, string bahasaSoal, int jumlahSoal, bool useCloudAi, string apiKey, string model)
        {
            // A null stimulus keeps the narrative that the domain builders produce.
            return GenerateNaskahSoal(rps, jenisAsesmen, hariTanggal, jamWaktu, sifatUjian, bentukSoal, levelSoal, bahasaSoal, jumlahSoal, useCloudAi, apiKey, model, null);
        }

        /// <summary>
        /// Resolves everything in this order: defaults for null input, normalization, domain
        /// detection, an optional cloud attempt, then the local engine. Only the local path sets
        /// JumlahSoal; both paths rebuild the kisi-kisi from the finished question list.
        /// </summary>
        public static NaskahSoalData GenerateNaskahSoal(RpsData rps, string jenisAsesmen, string hariTanggal, string jamWaktu, string sifatUjian, string bentukSoal, string levelSoal, string bahasaSoal, int jumlahSoal, bool useCloudAi, string apiKey, string model, string customStimulus)
        {
            // DetectDomain and the local engine read rps properties directly, so a null plan is
            // replaced by an empty one. Every field then falls back to its placeholder.
            if (rps == null) rps = new RpsData();
            if (string.IsNullOrEmpty(bentukSoal)) bentukSoal = "Esai / Uraian Analitis (OBE)";

            // These normalized values are what the cloud and local generators receive. Because
            // "English" still tests true in IsEnglishLanguage, the local engine reaches the same
            // language decision when it re-derives it.
            string normalLevel = NormalizeLevel(levelSoal);
            bool isEng = IsEnglishLanguage(bahasaSoal);
            string langStr = isEng ? "English" : "Indonesia";

            // 1. Deteksi Domain Akademik
            AcademicDomain domain = DetectDomain(rps);

            // 2. Coba generate via Cloud AI API jika diaktifkan dan kunci API tersedia
            if (useCloudAi && !string.IsNullOrEmpty(apiKey))
            {
                // Any exception inside this block is swallowed and control falls through to the
                // local engine. That includes exceptions thrown by the kisi-kisi or rubric steps
                // after a successful cloud reply.
                try
                {
                    NaskahSoalData cloudResult = TryGenerateWithCloudAi(
                        rps, jenisAsesmen, hariTanggal, jamWaktu, sifatUjian,
                        bentukSoal, normalLevel, langStr, jumlahSoal, apiKey, model);

                    // A null result, a null list or an empty list is treated the same as a
                    // failure, so the local engine still runs.
                    if (cloudResult != null && cloudResult.SoalList != null && cloudResult.SoalList.Count > 0)
                    {
                        // A caller-supplied stimulus replaces whatever narrative the cloud
                        // returned. An empty case-study holder is created first so the assignment
                        // cannot hit a null.
                        if (!string.IsNullOrEmpty(customStimulus))
                        {
                            if (cloudResult.StudiKasus == null) cloudResult.StudiKasus = new StudiKasusItem();
                            cloudResult.StudiKasus.Narasi = customStimulus;
                        }

                        // The caller's form, normalized level and language label overwrite
                        // whatever the cloud reply contained, so the document metadata matches the
                        // request.
                        cloudResult.BentukSoal = bentukSoal;
                        cloudResult.LevelSoal = normalLevel;
                        cloudResult.Bahasa = langStr;
                        // The kisi-kisi is derived from the question list, so it is built only
                        // after the result is accepted and its fields are set.
                        cloudResult.KisiKisiList = GenerateKisiKisi(cloudResult, rps);

                        EnsureRubrikPenskoran(cloudResult, isEng);
                        return cloudResult;
                    }
                }
                catch
                {
                    // Lanjut ke generator lokal domain-aware jika API gagal
                }
            }

            // 3. Fallback / Default ke Domain-Aware Local Engine
            NaskahSoalData localResult = GenerateWithDomainEngine(
                rps, jenisAsesmen, hariTanggal, jamWaktu, sifatUjian,
                bentukSoal, normalLevel, langStr, jumlahSoal, domain, customStimulus);

            // A positive requested count is recorded as is; otherwise the number of generated
            // items is used. For example, a request of 0 that produces 4 items records 4.
            localResult.JumlahSoal = jumlahSoal > 0 ? jumlahSoal : localResult.SoalList.Count;
            localResult.KisiKisiList = GenerateKisiKisi(localResult, rps);

            return localResult;
        }

        /// <summary>
        /// Returns the first domain whose pattern matches, scanning the course name across all
        /// seven domains before it looks at the program, and only then at the course group. A match
        /// in an earlier source wins even if a later source names a different domain. rps itself
        /// must be non-null; the main generator guarantees this.
        /// </summary>
        public static AcademicDomain DetectDomain(RpsData rps)
        {
            // Matching is on lowercase text with plain substrings. In the course name, "ept" and
            // "structure" match only as whole words and "bahasa pemrograman" is not a language
            // course; other short keys such as "sdm" or "guru" can match inside unrelated words.
            string mk = (rps.NamaMK ?? "").ToLower();
            string prodi = (rps.ProgramStudi ?? "").ToLower();

            // The pattern order sets precedence. "Bahasa Inggris Bisnis" becomes
            // LiteratureLanguage, not BusinessEconomics. "Manajemen Pendidikan" becomes
            // BusinessEconomics, not Education. "Matematika Diskrit" becomes Engineering. "Bahasa
            // Pemrograman Java" skips the language pattern and becomes Informatics through
            // "pemrograman".
            if (System.Text.RegularExpressions.Regex.IsMatch(mk, @"(sastra|creative writing|writing|bahasa(?! pemrograman)|english|linguistik|literature|literasi|puisi|prosa|cerpen|fiksi|drama|penerjemahan|translation|reading|grammar|speaking|listening|penulisan kreatif|toefl|ielts|toeic|\bept\b|duolingo|proficiency|kemahiran bahasa|\bstructure\b|vocabulary)"))
            {
                return AcademicDomain.LiteratureLanguage;
            }
            else if (System.Text.RegularExpressions.Regex.IsMatch(mk, "(manajemen|ekonomi|bisnis|akuntansi|pemasaran|marketing|keuangan|finance|kewirausahaan|perbankan|audit|perpajakan|sdm|finansial)"))
            {
                return AcademicDomain.BusinessEconomics;
            }
            else if (System.Text.RegularExpressions.Regex.IsMatch(mk, "(hukum|pidana|perdata|kenegaraan|sosiologi|kebijakan publik|administrasi negara|hubungan internasional|advokasi|peradilan)"))
            {
                return AcademicDomain.LawSocial;
            }
            else if (System.Text.RegularExpressions.Regex.IsMatch(mk, "(pendidikan|pembelajaran|kurikulum|pedagogi|didaktik|evaluasi pendidikan|keguruan|guru|metode mengajar)"))
            {
                return AcademicDomain.Education;
            }
            else if (System.Text.RegularExpressions.Regex.IsMatch(mk, "(kesehatan|keperawatan|kebidanan|farmasi|kedokteran|gizi|klinis|fisioterapi|rekam medis)"))
            {
                return AcademicDomain.HealthMedical;
            }
            else if (System.Text.RegularExpressions.Regex.IsMatch(mk, "(teknik sipil|teknik mesin|teknik elektro|teknik industri|arsitektur|fisika|kimia|matematika|statistika|biologi)"))
            {
                return AcademicDomain.Engineering;
            }
            else if (System.Text.RegularExpressions.Regex.IsMatch(mk, "(informatika|komputer|sistem informasi|teknologi informasi|software|perangkat lunak|jaringan|cyber|database|algoritma|pemrograman|coding|artificial intelligence|machine learning)"))
            {
                return AcademicDomain.Informatics;
            }
            else if (System.Text.RegularExpressions.Regex.IsMatch(prodi, "(sastra|bahasa|english|linguistik|toefl|ielts|toeic|proficiency)")) return AcademicDomain.LiteratureLanguage;
            else if (System.Text.RegularExpressions.Regex.IsMatch(prodi, "(manajemen|ekonomi|bisnis|akuntansi)")) return AcademicDomain.BusinessEconomics;
            else if (System.Text.RegularExpressions.Regex.IsMatch(prodi, "(hukum|sosiologi|kebijakan)")) return AcademicDomain.LawSocial;
            else if (System.Text.RegularExpressions.Regex.IsMatch(prodi, "(pendidikan|keguruan)")) return AcademicDomain.Education;
            else if (System.Text.RegularExpressions.Regex.IsMatch(prodi, "(kesehatan|keperawatan|kebidanan|farmasi|kedokteran)")) return AcademicDomain.HealthMedical;
            else if (System.Text.RegularExpressions.Regex.IsMatch(prodi, "(teknik sipil|teknik mesin|teknik elektro|teknik industri)")) return AcademicDomain.Engineering;
            else if (System.Text.RegularExpressions.Regex.IsMatch(prodi, "(informatika|sistem informasi|ilmu komputer|teknologi informasi)")) return AcademicDomain.Informatics;
            else
            {
                // The course group is the last source consulted; when it also matches nothing, the
                // method falls through to General.
                string rumpun = (rps.RumpunMK ?? "").ToLower();
                if (System.Text.RegularExpressions.Regex.IsMatch(rumpun, "(sastra|bahasa|english|linguistik|toefl|ielts|toeic|proficiency)")) return AcademicDomain.LiteratureLanguage;
                else if (System.Text.RegularExpressions.Regex.IsMatch(rumpun, "(manajemen|ekonomi|bisnis|akuntansi)")) return AcademicDomain.BusinessEconomics;
                else if (System.Text.RegularExpressions.Regex.IsMatch(rumpun, "(hukum|sosial)")) return AcademicDomain.LawSocial;
                else if (System.Text.RegularExpressions.Regex.IsMatch(rumpun, "(pendidikan|pedagogi)")) return AcademicDomain.Education;
                else if (System.Text.RegularExpressions.Regex.IsMatch(rumpun, "(kesehatan|medis)")) return AcademicDomain.HealthMedical;
                else if (System.Text.RegularExpressions.Regex.IsMatch(rumpun, "(rekayasa|teknik)")) return AcademicDomain.Engineering;
                else if (System.Text.RegularExpressions.Regex.IsMatch(rumpun, "(informatika|komputer|teknologi informasi)")) return AcademicDomain.Informatics;
            }
            // Reached when none of the three texts matches, including when all are null or empty.
            return AcademicDomain.General;
        }

        /// <summary>
        /// Builds the document locally. It fills header fields with defaults, derives the
        /// assessment weight, then takes exactly one of five branches, each of which returns. Every
        /// branch adds the warning and instruction lists in the chosen language, builds its
        /// questions, and calls EnsureRubrikPenskoran as its final step.
        /// </summary>
        private static NaskahSoalData GenerateWithDomainEngine(RpsData rps, string jenisAsesmen, string hariTanggal, string jamWaktu, string sifatUjian, string bentukSoal, string levelSoal, string bahasaSoal, int jumlahSoal, AcademicDomain domain, string customStimulus)
        {
            bool isEng = IsEnglishLanguage(bahasaSoal);
            string normalLevel = NormalizeLevel(levelSoal);
            // Each empty plan field gets a placeholder. The lecturer falls back first to
            // DosenPengembang and then to a generic label. A semester of zero or less becomes "1".
            // The default date is formatted with the current culture, so month names follow the
            // machine's locale.
            NaskahSoalData naskah = new NaskahSoalData
            {
                JenisAsesmen = string.IsNullOrEmpty(jenisAsesmen) ? "Ujian Tengah Semester (UTS)" : jenisAsesmen,
                BentukSoal = string.IsNullOrEmpty(bentukSoal) ? "Esai / Uraian Analitis (OBE)" : bentukSoal,
                PerguruanTinggi = !string.IsNullOrEmpty(rps.PerguruanTinggi) ? rps.PerguruanTinggi : "Perguruan Tinggi",
                Fakultas = !string.IsNullOrEmpty(rps.Fakultas) ? rps.Fakultas : GetDefaultFakultasForDomain(domain),
                ProgramStudi = !string.IsNullOrEmpty(rps.ProgramStudi) ? rps.ProgramStudi : GetDefaultProdiForDomain(domain),
                NamaMK = !string.IsNullOrEmpty(rps.NamaMK) ? rps.NamaMK : "Mata Kuliah Keahlian",
                KodeMK = !string.IsNullOrEmpty(rps.KodeMK) ? rps.KodeMK : "MK101",
                DosenPengampu = !string.IsNullOrEmpty(rps.DosenPengampu) ? rps.DosenPengampu : (!string.IsNullOrEmpty(rps.DosenPengembang) ? rps.DosenPengembang : "Dosen Pengampu Mata Kuliah"),
                Semester = rps.Semester > 0 ? rps.Semester.ToString() : "1",
                HariTanggal = !string.IsNullOrEmpty(hariTanggal) ? hariTanggal : "Sabtu / " + DateTime.Now.ToString("dd MMMM yyyy"),
                JamWaktu = !string.IsNullOrEmpty(jamWaktu) ? jamWaktu : "08.00 - 09.30 (90 Menit)",
                SifatUjian = !string.IsNullOrEmpty(sifatUjian) ? sifatUjian : "UPM Closed Book",
                LevelSoal = normalLevel,
                Bahasa = isEng ? "English" : "Indonesia",
                TanggalDibuat = DateTime.Now
            };

            // Type flags are case-insensitive substring tests. Tugas is checked before Kuis in the
            // branching, so a label containing both is treated as an assignment. The UAS flag
            // affects only the weight and CPMK selection, not which branch runs.
            bool isTugas = naskah.JenisAsesmen.IndexOf("Tugas", StringComparison.OrdinalIgnoreCase) >= 0;
            bool isKuis = naskah.JenisAsesmen.IndexOf("Kuis", StringComparison.OrdinalIgnoreCase) >= 0;
            bool isUAS = naskah.JenisAsesmen.IndexOf("UAS", StringComparison.OrdinalIgnoreCase) >= 0;

            // Form detection accepts both Indonesian and English labels. A "Campuran" label also
            // names "Pilihan Ganda", so it is tested first and is never taken as multiple choice.
            bool isMixed = naskah.BentukSoal.IndexOf("Campuran", StringComparison.OrdinalIgnoreCase) >= 0;
            bool isMultipleChoice = !isMixed && (naskah.BentukSoal.IndexOf("Pilihan Ganda", StringComparison.OrdinalIgnoreCase) >= 0 || naskah.BentukSoal.IndexOf("Multiple Choice", StringComparison.OrdinalIgnoreCase) >= 0);

            // Tentukan Bobot Asesmen dari RPS
            int weight = 25;
            // The initial weight of 25 is replaced on every path. The first plan entry whose
            // BentukPenilaian contains the short type label supplies the weight if its total is
            // positive. Otherwise, and whenever the plan has no weights, the fixed values are
            // used: assignment 15, quiz 10, UAS 30, anything else 20.
            if (rps.BobotPenilaianList != null && rps.BobotPenilaianList.Count > 0)
            {
                string shortJ = GetShortJenis(naskah.JenisAsesmen);
                var item = rps.BobotPenilaianList.FirstOrDefault(x => x.BentukPenilaian.IndexOf(shortJ, StringComparison.OrdinalIgnoreCase) >= 0);
                if (item != null && item.BobotTotal > 0)
                {
                    weight = item.BobotTotal;
                }
                else
                {
                    if (isTugas) weight = 15;
                    else if (isKuis) weight = 10;
                    else if (isUAS) weight = 30;
                    else weight = 20;
                }
            }
            else
            {
                if (isTugas) weight = 15;
                else if (isKuis) weight = 10;
                else if (isUAS) weight = 30;
                else weight = 20;
            }
            // For example, a weight of 30 in English becomes "30% of final grade", and in
            // Indonesian "30% dari nilai akhir".
            naskah.BobotAsesmen = weight + (isEng ? "% of final grade" : "% dari nilai akhir");

            // ==============================================================
            // PERCABANGAN GENERATOR BERDASARKAN JENIS ASESMEN
            // ==============================================================
            if (isTugas)
            {
                // ------------------- TUGAS TERSTRUKTUR (PBL) -------------------
                int tugasNum = ExtractTugasNumber(naskah.JenisAsesmen);
                TugasItem tugas = null;
                if (rps.TugasList != null && rps.TugasList.Count > 0)
                {
                    // The task is matched by its number. The first match in list order wins.
                    tugas = rps.TugasList.FirstOrDefault(x => x.Nomor == tugasNum);
                    // When no task carries the requested number, the task at that position is used
                    // instead. For example, task 2 in a list of three whose numbers never equal 2
                    // takes the element at index 1.
                    if (tugas == null && tugasNum - 1 < rps.TugasList.Count)
                    {
                        tugas = rps.TugasList[tugasNum - 1];
                    }
                }

                List<CpmkItem> activeCpmks = new List<CpmkItem>();
                // CPMK codes are found by case-insensitive substring search in the task's CPMK
                // text. A task listing "CPMK 1, CPMK 3" selects both of those entries, in plan
                // order.
                if (tugas != null && !string.IsNullOrEmpty(tugas.Cpmk) && rps.CpmkList != null)
                {
                    foreach (var c in rps.CpmkList)
                    {
                        if (tugas.Cpmk.IndexOf(c.Kode, StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            activeCpmks.Add(c);
                        }
                    }
                }
                // Without a matched code, one CPMK is picked by task number, clamped to the last
                // entry. Task 4 in a plan with two CPMKs takes index 1.
                if (activeCpmks.Count == 0 && rps.CpmkList != null && rps.CpmkList.Count > 0)
                {
                    int idx = Math.Min(tugasNum - 1, rps.CpmkList.Count - 1);
                    activeCpmks.Add(rps.CpmkList[idx]);
                }
                if (activeCpmks.Count == 0)
                {
                    // A placeholder outcome is synthesized only when the plan has no CPMKs at all.
                    // Task 3 yields code "CPMK 3" and CPL "CPL 03".
                    activeCpmks.Add(new CpmkItem("CPMK " + tugasNum, "Mampu menerapkan metode analitis dan perancangan terapan pada " + naskah.NamaMK, "CPL 0" + tugasNum));
                }

                if (isEng)
                {
                    naskah.Perhatian.Add("Write your Name, Student ID (NIM), Class, Study Program, Course Title, and Lecturer Name on the cover sheet.");
                    naskah.Perhatian.Add("Complete this assignment independently or collaboratively as instructed, maintaining high standards of academic integrity.");
                    naskah.Perhatian.Add("Any plagiarism, unauthorized copying, or data fabrication will result in zero credit (Score 0).");
                    naskah.PetunjukPengerjaan.Add("Review the assignment brief, contextual scenario / project specifications, and evaluation rubric carefully.");
                    naskah.PetunjukPengerjaan.Add("Apply theoretical concepts and rigorous methodologies of " + naskah.NamaMK + " supported by credible academic literature.");
                    naskah.PetunjukPengerjaan.Add("Execute each instruction systematically, providing clear analytical reasoning and verifiable artifact deliverables.");
                    naskah.PetunjukPengerjaan.Add("Upload your final dossier / report to the LMS prior to the scheduled submission deadline.");
                }
                else
                {
                    naskah.Perhatian.Add("Tuliskan Nama, NIM, Kelas, Program Studi, Mata Kuliah, dan Nama Dosen Pengampu pada lembar cover tugas.");
                    naskah.Perhatian.Add("Tugas dikerjakan secara mandiri atau kolaboratif sesuai instruksi dengan menjunjung tinggi etika kejujuran akademik.");
                    naskah.Perhatian.Add("Segala bentuk plagiarisme atau fabrikasi data berakibat pembatalan nilai penugasan (Skor 0).");
                    naskah.PetunjukPengerjaan.Add("Pahami deskripsi penugasan, data studi kasus / brief proyek, dan kriteria rubrik penilaian secara seksama.");
                    naskah.PetunjukPengerjaan.Add("Gunakan landasan teori dan konsep metodologi " + naskah.NamaMK + " serta dukung dengan referensi mutakhir.");
                    naskah.PetunjukPengerjaan.Add("Kerjakan butir instruksi secara terstruktur dengan menyertakan argumen logis dan bukti artefak luaran.");
                    naskah.PetunjukPengerjaan.Add("Unggah berkas laporan/portofolio akhir ke LMS sesuai jadwal batas akhir pengumpulan.");
                }

                // The narrative is built first and the caller's stimulus then overwrites it. The
                // question builder therefore runs after the override and works with the final
                // narrative.
                BuildTugasStudiKasus(naskah, domain, rps, tugas, tugasNum, isEng);
                if (!string.IsNullOrEmpty(customStimulus))
                {
                    naskah.StudiKasus.Narasi = customStimulus;
                }
                // Unlike the quiz, multiple-choice and mixed builders, the assignment builder is
                // not given jumlahSoal.
                BuildTugasSoalList(naskah, domain, rps, tugas, activeCpmks, tugasNum, normalLevel, isEng);
                EnsureRubrikPenskoran(naskah, isEng);
                return naskah;
            }
            else if (isKuis)
            {
                // ------------------- KUIS -------------------
                List<CpmkItem> activeCpmks = new List<CpmkItem>();
                // A quiz targets at most the first two plan CPMKs. A plan with no CPMKs gets a
                // single placeholder outcome, "CPMK 1" under "CPL 01".
                if (rps.CpmkList != null && rps.CpmkList.Count > 0)
                {
                    activeCpmks.Add(rps.CpmkList[0]);
                    if (rps.CpmkList.Count > 1) activeCpmks.Add(rps.CpmkList[1]);
                }
                else
                {
                    activeCpmks.Add(new CpmkItem("CPMK 1", "Mampu memahami prinsip dasar dan konsep inti " + naskah.NamaMK, "CPL 01"));
                }

                if (isEng)
                {
                    naskah.Perhatian.Add("Write your Name, Student ID (NIM), Study Program, and Quiz Date clearly on the answer sheet.");
                    naskah.Perhatian.Add("This quiz measures regular conceptual understanding and timely analytical competence.");
                    naskah.Perhatian.Add("Unauthorized collaboration or cheating during this session will result in immediate disqualification.");
                    naskah.PetunjukPengerjaan.Add("Answer every question item concisely, accurately, and clearly.");
                    naskah.PetunjukPengerjaan.Add("Complete all questions independently within the designated time limit.");
                }
                else
                {
                    naskah.Perhatian.Add("Tuliskan Nama, NIM, Program Studi, dan Tanggal Kuis di lembar jawaban.");
                    naskah.Perhatian.Add("Kuis bertujuan mengukur pemahaman konsep secara berkala dan tepat waktu.");
                    naskah.Perhatian.Add("Dilarang melakukan kecurangan atau bekerja sama selama sesi kuis berlangsung.");
                    naskah.PetunjukPengerjaan.Add("Jawablah setiap butir pertanyaan dengan ringkas, tepat, dan jelas.");
                    naskah.PetunjukPengerjaan.Add("Kerjakan secara mandiri dalam batas alokasi waktu yang telah ditentukan.");
                }

                // The same order as the assignment branch: build the narrative, apply the optional
                // stimulus override, then build the questions.
                BuildKuisStudiKasus(naskah, domain, rps, isEng);
                if (!string.IsNullOrEmpty(customStimulus))
                {
                    naskah.StudiKasus.Narasi = customStimulus;
                }
                BuildKuisSoalList(naskah, domain, rps, activeCpmks, normalLevel, isEng, jumlahSoal);
                EnsureRubrikPenskoran(naskah, isEng);
                return naskah;
            }
            else if (isMultipleChoice)
            {
                // ------------------- UTS / UAS PILIHAN GANDA -------------------
                if (isEng)
                {
                    naskah.Perhatian.Add("Write your Name, Student ID (NIM), Study Program, Course Title, Lecturer Name, Exam Date, and Room clearly on the answer sheet.");
                    naskah.Perhatian.Add("The examination strictly adheres to university academic regulations and academic integrity policies.");
                    naskah.Perhatian.Add("Cheating or unauthorized external resources will result in immediate examination failure (Score 0).");
                    naskah.PetunjukPengerjaan.Add("Select the single best answer (A, B, C, D, or E) for each multiple choice question.");
                    naskah.PetunjukPengerjaan.Add("Read each question stem and all response alternatives carefully before deciding.");
                    naskah.PetunjukPengerjaan.Add("All items evaluate the Course Learning Outcomes (CLO) established for " + naskah.NamaMK + ".");
                    naskah.PetunjukPengerjaan.Add("Answer keys and educational rationales are provided for OBE verification.");
                }
                else
                {
                    naskah.Perhatian.Add("Tuliskan Nama, NIM, Program Studi, Mata Kuliah, Nama Dosen, Tanggal Ujian, dan Ruang di lembar jawaban.");
                    naskah.Perhatian.Add("Pelaksanaan ujian mengikuti tata tertib akademik dan etika kejujuran ilmiah yang berlaku.");
                    naskah.Perhatian.Add("Dilarang melakukan kecurangan atau menggunakan alat bantu tanpa izin.");
                    naskah.PetunjukPengerjaan.Add("Pilihlah salah satu jawaban yang paling tepat (A, B, C, D, atau E) untuk setiap butir pertanyaan.");
                    naskah.PetunjukPengerjaan.Add("Bacalah setiap butir pertanyaan dengan seksama dan teliti sebelum menentukan jawaban.");
                    naskah.PetunjukPengerjaan.Add("Seluruh butir pertanyaan mengukur capaian pembelajaran mata kuliah (CPMK) " + naskah.NamaMK + ".");
                    naskah.PetunjukPengerjaan.Add("Kunci jawaban dan rubrik penilaian dicantumkan sebagai instrumen verifikasi mutu OBE.");
                }

                // CPMK selection for both exam forms depends on whether the label names UAS; the
                // multiple-choice branch builds no case-study narrative of its own.
                List<CpmkItem> activeCpmks = GetActiveCpmks(rps, naskah.NamaMK, isUAS);
                BuildPilihanGandaSoalList(naskah, domain, rps, activeCpmks, normalLevel, isEng, jumlahSoal);
                EnsureRubrikPenskoran(naskah, isEng);
                return naskah;
            }
            else if (isMixed)
            {
                // ------------------- UTS / UAS CAMPURAN -------------------
                if (isEng)
                {
                    naskah.Perhatian.Add("Write your Name, Student ID (NIM), Study Program, Course Title, Lecturer Name, Exam Date, and Room clearly on the answer sheet.");
                    naskah.Perhatian.Add("The examination strictly adheres to academic regulations and codes of academic honesty.");
                    naskah.Perhatian.Add("This exam comprises Part I (Multiple Choice Questions) and Part II (Analytical & Applied Essays).");
                    naskah.PetunjukPengerjaan.Add("PART I (MULTIPLE CHOICE): Select the single best answer (A, B, C, D, or E) for questions 1 through 10.");
                    naskah.PetunjukPengerjaan.Add("PART II (ANALYTICAL ESSAY): Provide thorough, systematic explanations grounded in " + naskah.NamaMK + " principles.");
                    naskah.PetunjukPengerjaan.Add("Manage time allocation according to the points indicated for each question item.");
                }
                else
                {
                    naskah.Perhatian.Add("Tuliskan Nama, NIM, Program Studi, Mata Kuliah, Nama Dosen, Tanggal Ujian, dan Ruang di lembar jawaban.");
                    naskah.Perhatian.Add("Pelaksanaan ujian mengikuti tata tertib akademik dan etika kejujuran ilmiah yang berlaku.");
                    naskah.Perhatian.Add("Ujian terdiri dari Bagian I (Pilihan Ganda) dan Bagian II (Esai Analitis & Solutif).");
                    naskah.PetunjukPengerjaan.Add("BAGIAN I (PILIHAN GANDA): Pilihlah satu opsi jawaban yang paling benar (A, B, C, D, atau E) untuk butir 1 s/d 10.");
                    naskah.PetunjukPengerjaan.Add("BAGIAN II (ESAI ANALITIS): Berikan jawaban uraian secara mendalam, sistematis, dan berbasis konsep " + naskah.NamaMK + ".");
                    naskah.PetunjukPengerjaan.Add("Perhatikan alokasi waktu dan bobot nilai pada setiap butir soal.");
                }

                // The mixed branch also passes the requested count to its builder and adds no
                // case-study step here.
                List<CpmkItem> activeCpmks = GetActiveCpmks(rps, naskah.NamaMK, isUAS);
                BuildCampuranSoalList(naskah, domain, rps, activeCpmks, normalLevel, isEng, jumlahSoal);
                EnsureRubrikPenskoran(naskah, isEng);
                return naskah;
            }
            else
            {
                // ------------------- UTS / UAS ESAI (DEFAULT STIMULUS KONTEKSTUAL) -------------------
                if (isEng)
                {
                    naskah.Perhatian.Add("Write your Name, Student ID (NIM), Study Program, Course Title, Lecturer Name, Exam Date, and Room clearly on the answer sheet.");
                    naskah.Perhatian.Add("The examination strictly follows academic regulations and codes of academic honesty.");
                    naskah.Perhatian.Add("Any form of plagiarism, unauthorized collaboration, or cheating will result in an immediate failing grade (Score 0).");
                    naskah.PetunjukPengerjaan.Add("Read the case study narrative and all accompanying questions carefully before answering.");
                    naskah.PetunjukPengerjaan.Add("Complete all questions independently, systematically, and with clear logical explanations.");
                    naskah.PetunjukPengerjaan.Add("For analytical questions, explicitly integrate theoretical models/methods of " + naskah.NamaMK + " with case facts.");
                    naskah.PetunjukPengerjaan.Add("For evaluation and solution design items, include rational arguments, measurable workflows, and quality benchmarks.");
                }
                else
                {
                    naskah.Perhatian.Add("Tuliskan Nama, NIM, Program Studi, Mata Kuliah, Nama Dosen, Tanggal Ujian, dan Ruang di lembar jawaban.");
                    naskah.Perhatian.Add("Pelaksanaan ujian mengikuti tata tertib akademik dan etika kejujuran ilmiah yang berlaku.");
                    naskah.Perhatian.Add("Segala bentuk plagiarisme atau kecurangan berakibat pembatalan nilai mata kuliah.");
                    naskah.PetunjukPengerjaan.Add("Bacalah studi kasus dan setiap butir pertanyaan dengan seksama sebelum memberikan jawaban.");
                    naskah.PetunjukPengerjaan.Add("Kerjakan seluruh soal secara mandiri, sistematis, dan jelas.");
                    naskah.PetunjukPengerjaan.Add("Untuk butir soal analitis, hubungkan secara tegas teori/metode " + naskah.NamaMK + " dengan data fakta pada studi kasus.");
                    naskah.PetunjukPengerjaan.Add("Untuk butir evaluasi dan perancangan luaran, sertakan argumen rasional, langkah kerja terukur, serta kriteria mutu.");
                }

                List<CpmkItem> activeCpmks = GetActiveCpmks(rps, naskah.NamaMK, isUAS);
                // The essay branch is the only one that sets a default title alongside the custom
                // stimulus. It does so only when the domain narrative left the title empty.
                BuildDomainStudiKasus(naskah, domain, rps, isEng);
                
                if (!string.IsNullOrEmpty(customStimulus))
                {
                    naskah.StudiKasus.Narasi = customStimulus;
                    if (string.IsNullOrEmpty(naskah.StudiKasus.Judul))
                    {
                        naskah.StudiKasus.Judul = isEng ? "CASE STUDY: CONTEXTUAL STIMULUS SCENARIO" : "STUDI KASUS: SKENARIO STIMULUS KONTEKSTUAL";
                    }
                }

                // With no requested count, one item per CPMK is built, with a floor of three. Five
                // CPMKs give 5 items and two CPMKs give 3; the CPMKs are reused in rotation
                // through the modulo below.
                int itemCount = jumlahSoal > 0 ? jumlahSoal : Math.Max(3, activeCpmks.Count);
                // Points are split so that they total 100, with the whole remainder going to the
                // second item. For 3 items the split is 33, 34, 33; for 6 items it is 16, 20, 16,
                // 16, 16, 16. A single item gets 100 with no remainder.
                int baseBobot = 100 / itemCount;
                int remainder = 100 % itemCount;
                int currentNo = 1;

                for (int i = 0; i < itemCount; i++)
                {
                    int bobot = baseBobot + (i == 1 ? remainder : 0);
                    CpmkItem cpmk = activeCpmks[i % activeCpmks.Count];

                    // Instruction numbers run on across items. With three items the ranges are 1 –
                    // 4, 5 – 7 and 8 – 11, and currentNo carries each end forward.
                    int nStart = currentNo;
                    int numCount = (i == 1) ? 3 : 4; // butir 2 memiliki 3 instruksi, lainnya 4 instruksi
                    int nEnd = nStart + numCount - 1;
                    currentNo = nEnd + 1;

                    string rawCpmkKode = cpmk.Kode ?? ("CPMK " + (i + 1));
                    // In English, codes are relabelled, so "CPMK 2" becomes "CLO 2". A null code
                    // keeps the generated "CPMK n" form even in English, because the replacement
                    // runs only on a non-empty code.
                    string cpmkKode = (isEng && !string.IsNullOrEmpty(cpmk.Kode)) ? cpmk.Kode.Replace("CPMK", "CLO") : rawCpmkKode;

                    // Both fallback texts use the resolved cpmkKode, so a null Kode still names
                    // its outcome.
                    string cpmkDesc = cpmk.Deskripsi ?? (isEng
                        ? "Master and apply course learning outcome " + cpmkKode
                        : "Menguasai dan mengaplikasikan capaian pembelajaran " + cpmkKode);

                    // NomorButir joins the range with an en dash, for example "5 – 7" for the
                    // second item.
                    SoalItem soal = new SoalItem
                    {
                        Nomor = i + 1,
                        IdCpmk = cpmkKode,
                        DeskripsiCpmk = cpmkDesc,
                        BobotPoin = bobot,
                        NomorButir = nStart + " – " + nEnd
                    };

                    // The content generator receives the item index, its instruction count and its
                    // points, so its text can match the numbering and weight computed above.
                    GenerateDomainSoalContent(soal, i, naskah.NamaMK, cpmk, domain, naskah.StudiKasus, numCount, bobot, rps, isUAS, normalLevel, isEng);
                    naskah.SoalList.Add(soal);
                }

                // The rubric is ensured only after every item has been added, so it sees the
                // complete question list.
                EnsureRubrikPenskoran(naskah, isEng);
                return naskah;
            }
        }
    }
}
