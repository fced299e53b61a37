/*
 * Builds the written exam items for one learning outcome, with one generator method per subject
 * domain. Each generator takes a topic phrase from the outcome description and splits points
 * across the prompts. It then sets the item's indicator and introduction text and appends three
 * prompts to ButirPertanyaan, plus a fourth when subCount is at least 4. The prompts cite the case
 * study title and its table titles, falling back to fixed labels such as "Tabel A" when a table
 * title is null. CleanCpmkTopic strips a leading ability phrase from the description, and
 * ExtractTugasNumber reads an assignment number from a type label.
 */
using System;
using System.Linq;

namespace RpsObeGenerator
{
    public static partial class SoalAiEngine
    {
        /// <summary>
        /// Fills soal for language and grammar courses, the only generator here with both English
        /// and Indonesian wording. soal, cpmk and kasus are dereferenced directly, so each must be
        /// non-null. soal.ButirPertanyaan must already exist, because prompts are appended to it
        /// while the indicator and introduction are overwritten.
        /// </summary>
        private static void GenerateGrammarLinguisticsSoal(SoalItem soal, int index, string namaMk, CpmkItem cpmk, StudiKasusItem kasus, int subCount, int totalPoin, RpsData rps, bool isUas, string levelSoal, bool isEnglish)
        {
            // When the description is null, the fallback names the outcome code in the chosen
            // language; an empty but non-null description passes through unchanged.
            string cpmkDesc = cpmk.Deskripsi ?? (isEnglish ? "Course learning outcome " + cpmk.Kode : "Capaian pembelajaran " + cpmk.Kode);
            // English topics go through GetCleanEnglishTopic, and the Indonesian path uses
            // CleanCpmkTopic, which turns an empty description into a "penerapan prinsip keilmuan"
            // phrase.
            string topic = isEnglish ? GetCleanEnglishTopic(cpmkDesc, namaMk) : CleanCpmkTopic(cpmkDesc, namaMk);
            
            // The first three prompts get fixed weights of 8, 8 and 9, which is 25 points
            // together; the fourth prompt takes whatever remains of totalPoin.
            int p1 = 8;
            int p2 = 8;
            int p3 = 9;
            // Example: totalPoin 40 gives p4 = 40 - 25 = 15, so the four prompts sum to 40.
            int p4 = totalPoin - (p1 + p2 + p3);
            // When totalPoin is 25 or less, the fourth prompt gets 8 points and the four prompts
            // total 33. For example, totalPoin 20 first gives p4 = -5, which is reset to 8 here.
            // The first three weights are reassigned the values they already hold.
            if (p4 <= 0) { p1 = 8; p2 = 8; p3 = 9; p4 = 8; }

            // A substring match on the lowercased course name; the short keyword "ept" matches
            // only as a whole word, so words such as "concept" do not take the proficiency-test
            // wording. A null name is treated as empty.
            bool isLanguageProficiency = System.Text.RegularExpressions.Regex.IsMatch((namaMk ?? "").ToLower(), @"(toefl|ielts|toeic|proficiency|kemahiran|\bept\b|structure|vocabulary)");

            // Only the English branch tells proficiency-test courses apart; the Indonesian branch
            // below always uses one general set of prompts.
            if (isEnglish)
            {
                soal.IndikatorMateri = string.Format("Syntactic analysis competence, grammatical accuracy, standardized test mechanics, and academic discourse cohesion in {0}.", namaMk);
                // The introduction quotes the case study title and cites the first table title, or
                // "Table A" when that title is null.
                soal.NarasiPengantar = string.Format("Based on the linguistic diagnostic evaluation in '{0}' and the error patterns in {1}, provide rigorous analytical responses to the following items:", kasus.Judul, kasus.Tabel1Judul ?? "Table A");

                // Proficiency-test courses get prompts on test error types and test item design,
                // and other courses get prompts on formal syntax and academic writing. Both sets
                // use p1 to p4 in the same order.
                if (isLanguageProficiency)
                {
                    soal.ButirPertanyaan.Add(string.Format("Deconstruct the theoretical syntactic principles governing {0} in standardized proficiency testing ({1}). Analyze at least 3 (three) structural error types documented in the diagnostic report (such as inverted negative clauses, reduced participles, or misplaced modifiers) and explain why test-takers frequently misidentify them! ({2} points)", topic, namaMk, p1));
                    soal.ButirPertanyaan.Add(string.Format("Referencing the proficiency benchmarks in {0}, reconstruct the defective sentence structures from the case study into grammatically flawless standard academic English, demonstrating correct subject-verb concord, conditional inversion, and parallel structure! ({1} points)", kasus.Tabel2Judul ?? "Table B", p2));
                    soal.ButirPertanyaan.Add(string.Format("Conduct an in-depth error analysis on transitional discourse markers and anaphoric pronoun reference ambiguity within the passage. Formulate precise syntactic revisions that eliminate referential vagueness and guarantee textual cohesion! ({0} points)", p3));
                    // The fourth prompt is added only when subCount is 4 or more. With three
                    // prompts, the printed points add up to 25 whatever totalPoin is.
                    if (subCount >= 4)
                        soal.ButirPertanyaan.Add(string.Format("Design a standardized 5-item diagnostic testing item-set (including 3 Sentence Completion items with 4 options and 2 Written Expression error identification items) specifically targeting advanced syntactic structures in {0}, complete with verified answer keys and pedagogical justifications! ({1} points)", namaMk, p4));
                }
                else
                {
                    soal.ButirPertanyaan.Add(string.Format("Explicate the formal syntactic and morphological rules underpinning {0} in {1}. Identify 3 (three) grammatical deviations in the diagnostic document and analyze their structural and semantic impacts! ({2} points)", topic, namaMk, p1));
                    soal.ButirPertanyaan.Add(string.Format("Based on the standards in {0}, reconstruct ambiguous compound-complex sentences to satisfy strict rules of subject-verb agreement, structural parallelism, and sequence of tenses! ({1} points)", kasus.Tabel2Judul ?? "Table B", p2));
                    soal.ButirPertanyaan.Add(string.Format("Examine the deployment of transitional discourse markers and anaphoric references in the text. Pinpoint referential ambiguity and formulate revisions that establish flawless discourse coherence! ({0} points)", p3));
                    if (subCount >= 4)
                        soal.ButirPertanyaan.Add(string.Format("Draft a formal academic paragraph (100-150 words) adhering strictly to standard academic register, free from dangling modifiers, empty nominalizations, and colloquialisms, with explicit linguistic explanations of your grammatical choices! ({0} points)", p4));
                }
            }
            else
            {
                // Same three-or-four prompt pattern in Indonesian, with "Tabel A" and "Tabel B" as
                // fallbacks for null table titles.
                soal.IndikatorMateri = string.Format("Kemampuan analisis sintaksis, akurasi tata bahasa, register akademik, dan kohesi wacana pada {0}.", namaMk);
                soal.NarasiPengantar = string.Format("Berdasarkan teks analisis kebahasaan pada '{0}' dan data kendala gramatikal pada {1}, analisislah butir pertanyaan berikut:", kasus.Judul, kasus.Tabel1Judul ?? "Tabel A");
                soal.ButirPertanyaan.Add(string.Format("Uraikan kaidah teoretis sintaksis dan morfologi yang mendasari {0} dalam {1}! Identifikasi minimal 3 (tiga) penyimpangan struktur gramatikal yang teridentifikasi pada draf dokumen di atas dan jelaskan dampaknya terhadap makna kalimat! ({2} poin)", topic, namaMk, p1));
                soal.ButirPertanyaan.Add(string.Format("Berdasarkan parameter pada {0}, lakukan rekonstruksi kalimat majemuk bertingkat (complex sentences) yang rancu pada teks studi kasus agar memenuhi kaidah subject-verb agreement, paralelisme struktur, dan ketepatan tenses! ({1} poin)", kasus.Tabel2Judul ?? "Tabel B", p2));
                soal.ButirPertanyaan.Add(string.Format("Analisis penggunaan penanda kohesi (transitional discourse markers) dan rujukan kata ganti (anaphoric reference) pada dokumen studi kasus. Tunjukkan di mana letak ambiguitas referensi terjadi dan formulasikan perbaikan yang menjamin koherensi wacana! ({0} poin)", p3));
                if (subCount >= 4)
                    soal.ButirPertanyaan.Add(string.Format("Susunlah sebuah paragraf argumentatif formal (100-150 kata) dalam register akademik baku yang bebas dari kesalahan dangling modifier, redundansi kata, dan informalitas bahasa, lengkap dengan penjelasan aturan linguistik yang Anda terapkan! ({0} poin)", p4));
            }
        }

        /// <summary>
        /// Fills soal for business and economics courses with fixed Indonesian prompts on financial
        /// diagnosis, cost efficiency, policy comparison and an action plan. It has the same
        /// preconditions as the grammar generator and the same split: 8, 8, 9 and the remainder,
        /// with 8 for the fourth prompt when the remainder is not positive.
        /// </summary>
        private static void GenerateBusinessEconomicsSoal(SoalItem soal, int index, string namaMk, CpmkItem cpmk, StudiKasusItem kasus, int subCount, int totalPoin, RpsData rps, bool isUas, string levelSoal, bool isEnglish)
        {
            // The ?? operator binds more loosely than +, so the fallback is the whole
            // concatenation "Capaian pembelajaran " plus the code. That fallback is used only when
            // Deskripsi is null.
            string cpmkDesc = cpmk.Deskripsi ?? "Capaian pembelajaran " + cpmk.Kode;
            string topic = CleanCpmkTopic(cpmkDesc, namaMk);
            
            int p1 = 8;
            int p2 = 8;
            int p3 = 9;
            int p4 = totalPoin - (p1 + p2 + p3);
            if (p4 <= 0) { p1 = 8; p2 = 8; p3 = 9; p4 = 8; }

            soal.IndikatorMateri = string.Format("Kemampuan diagnosis kinerja finansial/operasional, perumusan keputusan strategis, dan evaluasi risiko bisnis pada {0}.", namaMk);
            soal.NarasiPengantar = string.Format("Berdasarkan data keuangan dan operasional perusahaan pada '{0}', analisislah butir-butir kasus berikut secara cermat:", kasus.Judul);
            
            soal.ButirPertanyaan.Add(string.Format("Jelaskan konsep dasar, teori kunci, dan indikator finansial/operasional yang mendasari {0} dalam disiplin {1}! Hubungkan konsep tersebut dengan data indikator kinerja perusahaan pada {2}! ({3} poin)", topic, namaMk, kasus.Tabel1Judul ?? "Tabel A", p1));
            soal.ButirPertanyaan.Add(string.Format("Lakukan analisis mendalam terhadap parameter efisiensi biaya (HPP, BOPO, dan DSO) pada {0}. Hitung dan jelaskan rasio efisiensi yang menunjukkan penurunan margin profitabilitas perusahaan! ({1} poin)", kasus.Tabel1Judul ?? "Tabel A", p2));
            // This prompt cites the third table, falling back to "Tabel C"; the first two prompts
            // both cite the first table.
            soal.ButirPertanyaan.Add(string.Format("Bandingkan ketiga alternatif opsi kebijakan strategis yang diajukan manajemen pada {0}. Lakukan analisis kelayakan komparatif dengan mempertimbangkan kebutuhan investasi, jangka waktu pemulihan, dan risiko operasional! ({1} poin)", kasus.Tabel3Judul ?? "Tabel C", p3));
            // The optional fourth prompt names the cleaned topic instead of a table.
            if (subCount >= 4)
                soal.ButirPertanyaan.Add(string.Format("Formulasikan sebuah rencana aksi strategis (strategic action plan) terintegrasi berbasis {0} untuk memulihkan profitabilitas dan pangsa pasar perusahaan, lengkap dengan Key Performance Indicators (KPI) terukur dan rencana mitigasi risiko! ({1} poin)", topic, p4));
        }

        /// <summary>
        /// Law and social science prompts cover legal principles, breach and force majeure
        /// reasoning, good-faith obligations and a settlement draft, using the same point split.
        /// </summary>
        private static void GenerateLawSocialSoal(SoalItem soal, int index, string namaMk, CpmkItem cpmk, StudiKasusItem kasus, int subCount, int totalPoin, RpsData rps, bool isUas, string levelSoal, bool isEnglish)
        {
            string cpmkDesc = cpmk.Deskripsi ?? "Capaian pembelajaran " + cpmk.Kode;
            string topic = CleanCpmkTopic(cpmkDesc, namaMk);

            int p1 = 8;
            int p2 = 8;
            int p3 = 9;
            int p4 = totalPoin - (p1 + p2 + p3);
            if (p4 <= 0) { p1 = 8; p2 = 8; p3 = 9; p4 = 8; }

            soal.IndikatorMateri = string.Format("Kemampuan penalaran hukum (legal reasoning), telaah yuridis normatif, dan penyelesaian sengketa pada {0}.", namaMk);
            soal.NarasiPengantar = string.Format("Berdasarkan konstruksi fakta hukum dan klausula sengketa pada '{0}', analisislah butir instruksi berikut:", kasus.Judul);

            soal.ButirPertanyaan.Add(string.Format("Jelaskan asas-asas hukum fundamental dan doktrin yuridis yang mendasari {0} dalam disiplin {1}! Hubungkan asas tersebut dengan keabsahan klausula perjanjian pada {2}! ({3} poin)", topic, namaMk, kasus.Tabel1Judul ?? "Tabel A", p1));
            // Prompts one and two both refer to the first table and the third refers to the
            // second; no prompt here uses a third table.
            soal.ButirPertanyaan.Add(string.Format("Lakukan penalaran hukum (legal reasoning) terhadap klaim wanprestasi dan dalil force majeure yang diajukan para pihak pada {0}. Tentukan apakah unsur kelalaian atau keadaan memaksa telah terpenuhi secara sah menurut hukum! ({1} poin)", kasus.Tabel1Judul ?? "Tabel A", p2));
            soal.ButirPertanyaan.Add(string.Format("Analisis hak, kewajiban, dan tanggung gugat hukum para pihak berdasarkan asas itikad baik (good faith) dan kepatutan pada {0}. Uraikan akibat hukum dari perubahan klausula secara sepihak! ({1} poin)", kasus.Tabel2Judul ?? "Tabel B", p3));
            // The settlement prompt cites no table and appears only for subCount of 4 or more.
            if (subCount >= 4)
                soal.ButirPertanyaan.Add(string.Format("Susunlah pertimbangan hukum (legal opinion) dan rumuskan klausula draf kesepakatan perdamaian / resolusi sengketa yang adil, berkepastian hukum, dan berkekuatan eksekutorial bagi kedua pihak! ({0} poin)", p4));
        }

        /// <summary>
        /// Education prompts cover differentiated learning theory, a tiered PBL scenario, ABCD
        /// objectives and an assessment rubric. Only the first two prompts cite case-study tables.
        /// </summary>
        private static void GenerateEducationSoal(SoalItem soal, int index, string namaMk, CpmkItem cpmk, StudiKasusItem kasus, int subCount, int totalPoin, RpsData rps, bool isUas, string levelSoal, bool isEnglish)
        {
            string cpmkDesc = cpmk.Deskripsi ?? "Capaian pembelajaran " + cpmk.Kode;
            string topic = CleanCpmkTopic(cpmkDesc, namaMk);

            int p1 = 8;
            int p2 = 8;
            int p3 = 9;
            int p4 = totalPoin - (p1 + p2 + p3);
            if (p4 <= 0) { p1 = 8; p2 = 8; p3 = 9; p4 = 8; }

            soal.IndikatorMateri = string.Format("Kemampuan desain pembelajaran diferensiasi, perumusan tujuan ABCD, dan asesmen autentik pada {0}.", namaMk);
            soal.NarasiPengantar = string.Format("Berdasarkan profil belajar siswa dan tantangan pedagogis pada '{0}', selesaikan butir-butir instruksi berikut:", kasus.Judul);

            soal.ButirPertanyaan.Add(string.Format("Jelaskan landasan teoretis pembelajaran kurikulum OBE dan prinsip diferensiasi yang mendasari {0} dalam mata kuliah {1}! Analisislah mengapa perlakuan pembelajaran yang seragam tidak efektif untuk profil siswa pada {2}! ({3} poin)", topic, namaMk, kasus.Tabel1Judul ?? "Tabel A", p1));
            soal.ButirPertanyaan.Add(string.Format("Berdasarkan parameter diferensiasi pada {0}, rancanglah sintaks skenario pembelajaran Problem-Based Learning (PBL) yang mengakomodasi kelompok perintis, reguler, dan mahir secara bertingkat (tiered guidance)! ({1} poin)", kasus.Tabel2Judul ?? "Tabel B", p2));
            // This objectives prompt carries p3 points and refers to no table, so a missing second
            // or third table title does not affect it.
            soal.ButirPertanyaan.Add(string.Format("Rumuskan minimal 3 (tiga) tujuan pembelajaran spesifik berbasis formula ABCD (Audience, Behavior, Condition, Degree) yang terukur dan berorientasi pada capaian Higher Order Thinking Skills (HOTS)! ({0} poin)", p3));
            if (subCount >= 4)
                soal.ButirPertanyaan.Add(string.Format("Rancanglah sebuah rubrik asesmen autentik berbasis unjuk kerja (performance assessment rubric) dengan kriteria penilaian bertingkat (Skor 1-4) yang dilengkapi deskriptor capaian luaran konkret! ({0} poin)", p4));
        }

        /// <summary>
        /// Informatics prompts cite the first, second and third tables in turn, each with its own
        /// fallback label, followed by an optional data-flow diagram prompt.
        /// </summary>
        private static void GenerateInformaticsSoal(SoalItem soal, int index, string namaMk, CpmkItem cpmk, StudiKasusItem kasus, int subCount, int totalPoin, RpsData rps, bool isUas, string levelSoal, bool isEnglish)
        {
            string cpmkDesc = cpmk.Deskripsi ?? "Capaian pembelajaran " + cpmk.Kode;
            string topic = CleanCpmkTopic(cpmkDesc, namaMk);

            int p1 = 8;
            int p2 = 8;
            int p3 = 9;
            int p4 = totalPoin - (p1 + p2 + p3);
            if (p4 <= 0) { p1 = 8; p2 = 8; p3 = 9; p4 = 8; }

            soal.IndikatorMateri = string.Format("Kemampuan analisis arsitektur perangkat lunak/data, penanganan latensi/konkurensi, dan validasi integritas sistem pada {0}.", namaMk);
            soal.NarasiPengantar = string.Format("Berdasarkan arsitektur sistem dan data kinerja pada '{0}', analisislah butir rekayasa komputasi berikut:", kasus.Judul);

            soal.ButirPertanyaan.Add(string.Format("Jelaskan prinsip arsitektur sistem, pemodelan data, dan pola desain (design patterns) yang mendasari {0} dalam {1}! Identifikasi bottleneck teknis yang terjadi pada {2}! ({3} poin)", topic, namaMk, kasus.Tabel1Judul ?? "Tabel A", p1));
            soal.ButirPertanyaan.Add(string.Format("Berdasarkan spesifikasi teknis infrastruktur pada {0}, lakukan analisis penanganan konkurensi data (concurrency) dan latensi jaringan saat beban puncak. Rancang skema sinkronisasi asinkron atau mekanisme caching yang tepat! ({1} poin)", kasus.Tabel2Judul ?? "Tabel B", p2));
            soal.ButirPertanyaan.Add(string.Format("Analisis mekanisme integritas data dan verifikasi keamanan pada {0}. Jelaskan bagaimana validasi format payload dan algoritma hash/checksum diterapkan untuk mencegah anomali korupsi data antar-layanan! ({1} poin)", kasus.Tabel3Judul ?? "Tabel C", p3));
            if (subCount >= 4)
                soal.ButirPertanyaan.Add(string.Format("Gambarkan diagram arsitektur alur data (data flow diagram / sequence diagram) yang mengintegrasikan layanan klien, API middleware, dan replikasi basis data dengan jaminan Service Level Agreement (SLA) minimal 99,5%! ({0} poin)", p4));
        }

        /// <summary>
        /// Health and medical prompts cover pathophysiology, differential diagnosis, intervention
        /// review and a care plan, with the same point split.
        /// </summary>
        private static void GenerateHealthMedicalSoal(SoalItem soal, int index, string namaMk, CpmkItem cpmk, StudiKasusItem kasus, int subCount, int totalPoin, RpsData rps, bool isUas, string levelSoal, bool isEnglish)
        {
            string cpmkDesc = cpmk.Deskripsi ?? "Capaian pembelajaran " + cpmk.Kode;
            string topic = CleanCpmkTopic(cpmkDesc, namaMk);

            int p1 = 8;
            int p2 = 8;
            int p3 = 9;
            int p4 = totalPoin - (p1 + p2 + p3);
            if (p4 <= 0) { p1 = 8; p2 = 8; p3 = 9; p4 = 8; }

            soal.IndikatorMateri = string.Format("Kemampuan penalaran klinis, diagnosis banding, perancangan rencana asuhan medis/keperawatan, dan keselamatan pasien pada {0}.", namaMk);
            soal.NarasiPengantar = string.Format("Berdasarkan data manifestasi klinis dan rekam medis pasien pada '{0}', analisislah butir-butir kasus berikut:", kasus.Judul);

            soal.ButirPertanyaan.Add(string.Format("Jelaskan mekanisme patofisiologi dan konsep keilmuan yang mendasari {0} dalam disiplin {1}! Hubungkan dengan tanda vital dan gejala klinis pada {2}! ({3} poin)", topic, namaMk, kasus.Tabel1Judul ?? "Tabel A", p1));
            // Like the first prompt, this one cites the first table, so a null Tabel1Judul shows
            // "Tabel A" in both.
            soal.ButirPertanyaan.Add(string.Format("Tentukan diagnosis kerja dan minimal 2 (dua) diagnosis banding berdasarkan temuan laboratorium dan data pemeriksaan pada {0}. Uraikan rasional klinis yang membedakannya! ({1} poin)", kasus.Tabel1Judul ?? "Tabel A", p2));
            soal.ButirPertanyaan.Add(string.Format("Lakukan telaah kritis terhadap rencana intervensi farmakologis dan non-farmakologis pada {0}. Identifikasi potensi kontraindikasi atau efek samping yang wajib dimonitor secara ketat! ({1} poin)", kasus.Tabel2Judul ?? "Tabel B", p3));
            if (subCount >= 4)
                soal.ButirPertanyaan.Add(string.Format("Formulasikan rencana tata laksana / asuhan keperawatan holistik terintegrasi berbasis standar keselamatan pasien (patient safety) dan etika profesi kesehatan, lengkap dengan kriteria evaluasi keberhasilan klinis! ({0} poin)", p4));
        }

        /// <summary>
        /// Engineering prompts cover principles, root-cause analysis, tolerance evaluation and an
        /// SOP. Unlike the other domains, the first prompt cites no table, and the later three cite
        /// tables one, two and three.
        /// </summary>
        private static void GenerateEngineeringGeneralSoal(SoalItem soal, int index, string namaMk, CpmkItem cpmk, StudiKasusItem kasus, int subCount, int totalPoin, RpsData rps, bool isUas, string levelSoal, bool isEnglish)
        {
            string cpmkDesc = cpmk.Deskripsi ?? "Capaian pembelajaran " + cpmk.Kode;
            string topic = CleanCpmkTopic(cpmkDesc, namaMk);

            int p1 = 8;
            int p2 = 8;
            int p3 = 9;
            int p4 = totalPoin - (p1 + p2 + p3);
            if (p4 <= 0) { p1 = 8; p2 = 8; p3 = 9; p4 = 8; }

            soal.IndikatorMateri = string.Format("Kemampuan analisis parameter teknis, optimasi sistem rekayasa, dan evaluasi kepatuhan standar mutu pada {0}.", namaMk);
            soal.NarasiPengantar = string.Format("Berdasarkan parameter teknis dan data audit pada studi kasus '{0}', selesaikan butir-butir penugasan rekayasa berikut:", kasus.Judul);

            soal.ButirPertanyaan.Add(string.Format("Jelaskan prinsip dasar, teori ilmiah, dan formula metodologis yang mendasari {0} dalam disiplin {1}! Uraikan mengapa pemahaman kaidah ini mutlak diperlukan sebelum mengambil keputusan teknis pada studi kasus di atas! ({2} poin)", topic, namaMk, p1));
            soal.ButirPertanyaan.Add(string.Format("Berdasarkan data fakta lapangan pada {0}, lakukan analisis penelusuran akar masalah (Root Cause Failure Analysis) terhadap deviasi teknis yang terjadi. Tunjukkan langkah-langkah dekomposisi masalah dan kalkulasi/argumen logis pendukungnya! ({1} poin)", kasus.Tabel1Judul ?? "Tabel A", p2));
            soal.ButirPertanyaan.Add(string.Format("Evaluasi kesesuaian operasional terhadap batas toleransi deviasi dan kriteria mutu pada {0}. Tentukan parameter mana yang paling kritis membutuhkan intervensi rekayasa ulang (re-engineering)! ({1} poin)", kasus.Tabel2Judul ?? "Tabel B", p3));
            // Argument order matters here: the third table fills {0}, the topic fills {1} and p4
            // fills {2}.
            if (subCount >= 4)
                soal.ButirPertanyaan.Add(string.Format("Berdasarkan matriks strategi pada {0}, rumuskan rancangan spesifikasi teknis dan Standard Operating Procedure (SOP) perbaikan berbasis {1} yang menjamin kepatuhan terhadap standar keselamatan dan mutu! ({2} poin)", kasus.Tabel3Judul ?? "Tabel C", topic, p4));
        }

        /// <summary>
        /// Turns a learning-outcome sentence into a topic phrase that reads naturally after words
        /// like "mendasari". It trims the text, removes at most one leading ability phrase and
        /// lowercases the first letter. Example: "Mahasiswa mampu menganalisis struktur data"
        /// matches "mahasiswa mampu" and returns "menganalisis struktur data". Only one phrase is
        /// removed, so the verb after it stays.
        /// </summary>
        public static string CleanCpmkTopic(string desc, string namaMk)
        {
            // Null or empty input yields a generic phrase built from the course name; a null
            // namaMk concatenates as empty text.
            if (string.IsNullOrEmpty(desc)) return "penerapan prinsip keilmuan " + namaMk;
            // Whitespace-only input passes the check above and trims to an empty string, which is
            // returned as is.
            string res = desc.Trim();

            // Remove common academic leading verbs
            string[] verbPatterns = new string[] { 
                "mampu memahami dan menerapkan", "mampu memahami", "mampu menerapkan", 
                "mampu menganalisis", "mampu mengevaluasi", "mampu merancang", 
                "mampu menguasai", "mampu menjelaskan", "mahasiswa mampu", 
                "mahasiswa dapat", "mampu mengimplementasikan", "mampu menguraikan",
                "mampu", "dapat"
            };

            // Order matters: longer phrases come before their own prefixes, so "mampu memahami dan
            // menerapkan" wins over "mampu memahami" and "mampu". The first match ends the loop.
            foreach (var pattern in verbPatterns)
            {
                // The trailing space makes a phrase match only as whole leading words, ignoring
                // case. "Mampu menerapkan ..." matches, but "mampunya" does not, and neither does
                // a description that is only "mampu".
                if (res.StartsWith(pattern + " ", StringComparison.OrdinalIgnoreCase))
                {
                    // Skips the phrase and its space, then trims any further spaces; if nothing
                    // follows, res becomes empty.
                    res = res.Substring(pattern.Length + 1).Trim();
                    break;
                }
            }

            // Lowercase first char if needed
            if (res.Length > 0)
            {
                // Example: "Mampu menerapkan Hukum Ohm" loses "mampu menerapkan " above and
                // becomes "hukum Ohm" here. Only the first character changes, using the current
                // culture's casing rules.
                res = char.ToLower(res[0]) + res.Substring(1);
            }

            // The result has no trailing period handling or further stripping, so any punctuation
            // in the description stays in the topic.
            return res;
        }

        /// <summary>
        /// Reads the assignment number from a label such as "Tugas 3" and returns 1 when no usable
        /// number is found.
        /// </summary>
        private static int ExtractTugasNumber(string jenis)
        {
            // Null or empty labels count as assignment 1.
            if (string.IsNullOrEmpty(jenis)) return 1;
            // Matching ignores case, and spaces between the word and the digits are optional, so
            // "tugas2" gives 2. Word boundaries are needed at both ends, so "Tugas 1a" and "xTugas
            // 2" do not match here.
            var match = System.Text.RegularExpressions.Regex.Match(jenis, @"\bTugas\s*(\d+)\b", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            // Zero and numbers too large for int fail this check and go to the fallback. For
            // example, "Tugas 0" contains none of the fallback labels and ends up returning 1.
            if (match.Success && int.TryParse(match.Groups[1].Value, out int tugasNum) && tugasNum > 0)
            {
                return tugasNum;
            }
            // fallback matching
            if (jenis.IndexOf("Tugas 1", StringComparison.OrdinalIgnoreCase) >= 0) return 1;
            // The substring checks run from 1 to 5, and the first hit wins. They catch labels the
            // regex rejected: "Tugas 1a" gives 1 and "xTugas 2" gives 2. An overflowing "Tugas
            // 12345678901" also gives 1, because it contains "Tugas 1".
            if (jenis.IndexOf("Tugas 2", StringComparison.OrdinalIgnoreCase) >= 0) return 2;
            if (jenis.IndexOf("Tugas 3", StringComparison.OrdinalIgnoreCase) >= 0) return 3;
            if (jenis.IndexOf("Tugas 4", StringComparison.OrdinalIgnoreCase) >= 0) return 4;
            if (jenis.IndexOf("Tugas 5", StringComparison.OrdinalIgnoreCase) >= 0) return 5;
            // Any label with no recognised number defaults to 1, including labels such as "Tugas
            // 7x" that both the regex and the substring checks miss.
            return 1;
        }
    }
}
