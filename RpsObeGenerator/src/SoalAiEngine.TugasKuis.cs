/*
 * Fills a question-paper object with assessment content: fixed or templated question items for
 * assignments, a case summary with three tables for quizzes, four quiz questions, and fallback
 * labels for assessment type, faculty and study programme. The builders work by mutating the
 * passed paper, appending items to its question list and writing into its case object. The generic
 * assignment prompts read the case table titles when they are built, so titles set before the call
 * appear in the text, and null titles fall back to "Tabel A/B/C". The quiz questions cite "Table
 * A"/"Tabel A" as fixed text, which matches the first table title that BuildKuisStudiKasus writes.
 * Across the builders, each question set's item points sum to 100.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Text.RegularExpressions;
using System.Web.Script.Serialization;

namespace RpsObeGenerator
{
    public static partial class SoalAiEngine
    {
        /// <summary>
        /// Appends exactly three items to naskah.SoalList. If the course name looks like a writing
        /// or literature course, a fixed set is chosen by tugasNum. Any other course gets a
        /// templated set built from the course name, the assignment title and the cleaned CPMK
        /// topic. Each set totals 100 points. For example, creative set 1 gives 30+40+30, set 2
        /// gives 35+35+30, the fallback set gives 35+40+25, and the generic set gives 30+35+35.
        /// Items append to whatever the list already holds, so numbering restarts at 1 only if the
        /// list starts empty.
        /// </summary>
        private static void BuildTugasSoalList(NaskahSoalData naskah, AcademicDomain domain, RpsData rps, TugasItem tugas, List<CpmkItem> activeCpmks, int tugasNum, string levelSoal, bool isEnglish)
        {
            string namaMK = naskah.NamaMK;
            // A null course name becomes empty here so the regex test cannot throw. namaMK itself
            // stays null, though, and string concatenation later turns it into nothing.
            string lowerMK = (namaMK ?? "").ToLower();
            // The pattern is unanchored and tested against the lower-cased name, so any name
            // containing one of the words counts. "Academic Writing" or "Sastra Jepang" therefore
            // takes the creative branch, and so does any name containing "drama".
            bool isCreativeWriting = Regex.IsMatch(lowerMK, @"(creative writing|writing|penulisan kreatif|sastra|literature|puisi|prosa|cerpen|fiksi|drama|skenario)");
            // With no active CPMK, a placeholder is made whose code carries the assignment number;
            // tugasNum 2 gives "CPMK 2". With one CPMK, cB falls back to cA, so every item is tied
            // to the same outcome.
            CpmkItem cA = activeCpmks.Count > 0 ? activeCpmks[0] : new CpmkItem("CPMK " + tugasNum, "Menguasai kompetensi terapan " + namaMK, "CPL 01");
            CpmkItem cB = activeCpmks.Count > 1 ? activeCpmks[1] : cA;
            // The cleaned topic is used only by the generic branch's fallback descriptions and
            // indicators. The English flag picks which cleaner runs; the creative branch ignores
            // it and writes Indonesian text either way.
            string cleanTopicA = isEnglish ? GetCleanEnglishTopic(cA.Deskripsi, namaMK) : CleanCpmkTopic(cA.Deskripsi, namaMK);
            // A missing or empty assignment title becomes "Tugas " plus the number, e.g. "Tugas
            // 3", which is then quoted inside generic prompts 1 and 3.
            string tugasJudul = (tugas != null && !string.IsNullOrEmpty(tugas.Judul)) ? tugas.Judul : ("Tugas " + tugasNum);
            if (isCreativeWriting)
            {
                // Only 1 and 2 have their own creative sets. Every other value, including 0,
                // negatives and anything above 2, takes the third set in the else branch.
                if (tugasNum == 1)
                {
                    // The ?? fallbacks apply only when the CPMK code or description is null. A
                    // placeholder CPMK from above has both set, so its generic wording replaces
                    // these craft-specific descriptions.
                    SoalItem s1 = new SoalItem { Nomor = 1, IdCpmk = cA.Kode ?? "CPMK 1", DeskripsiCpmk = cA.Deskripsi ?? "Menguasai perancangan premis dan karakterisasi fiksi mikro", BobotPoin = 30, NomorButir = "1", IndikatorMateri = "Kemampuan merancang creative brief, premis dramatik, dan profil karakter dengan dinamika Want vs Need.", NarasiPengantar = "Berdasarkan brief penugasan pada Tabel A dan batasan teknis pada Tabel B, susunlah draf perencanaan karya berikut:" };
                    s1.ButirPertanyaan.Add("1. Penyusunan Creative Brief & Karakterisasi: Susun lembar perencanaan fiksi mikro (Flash Fiction) yang memuat: (a) Premis dramatik (protagonist, inciting incident, stakes), (b) Desain tokoh utama yang memiliki kelemahan fatal (flaw) dan konflik Want vs. Need, serta (c) Justifikasi pilihan sudut pandang (Point of View) dengan pertimbangan kedekatan psikologis narator! (30 poin)");
                    naskah.SoalList.Add(s1);
    
                    SoalItem s2 = new SoalItem { Nomor = 2, IdCpmk = cB.Kode ?? "CPMK 2", DeskripsiCpmk = cB.Deskripsi ?? "Mampu mengeksekusi penulisan fiksi mikro dengan teknik showing dan citraan sensorik", BobotPoin = 40, NomorButir = "2", IndikatorMateri = "Kemampuan menulis naskah fiksi mikro 300–500 kata dengan dominasi showing over telling dan resolusi bermakna.", NarasiPengantar = "Terapkan prinsip kepengarangan kreatif untuk mengeksekusi penulisan naskah cerita utuh:" };
                    s2.ButirPertanyaan.Add("2. Penulisan Naskah Fiksi Mikro (Flash Fiction): Tuliskan sebuah karya fiksi mikro orisinal sepanjang 300–500 kata. Terapkan prinsip Showing over Telling dengan dominasi citraan multisensorik konkret, pertahankan konsistensi suara narator (voice), dan bangun momentum dramatik yang berujung pada resolusi atau twist akhir yang beresonansi kuat! (40 poin)");
                    naskah.SoalList.Add(s2);
    
                    SoalItem s3 = new SoalItem { Nomor = 3, IdCpmk = cB.Kode ?? "CPMK 2", DeskripsiCpmk = cB.Deskripsi ?? "Mampu merefleksikan pilihan artistik dan melakukan evaluasi mandiri berbasis rubrik", BobotPoin = 30, NomorButir = "3", IndikatorMateri = "Kemampuan menyusun catatan kepengarangan reflektif (craft statement) dan evaluasi mandiri berbasis rubrik.", NarasiPengantar = "Gunakan rubrik penilaian pada Tabel C sebagai panduan refleksi kepengarangan Anda:" };
                    s3.ButirPertanyaan.Add("3. Author's Craft Statement & Self-Assessment: Susun catatan reflektif kepengarangan (minimal 150 kata) yang membedah keputusan kreatif Anda dalam pemilihan diksi, struktur ritme (pacing), dan subteks emosional. Lakukan evaluasi mandiri terhadap naskah Anda berdasarkan kriteria rubrik yang ditetapkan! (30 poin)");
                    naskah.SoalList.Add(s3);
                }
                else if (tugasNum == 2)
                {
                    // Second creative set covers poetry, memoir and a cross-genre reflection. Its
                    // default codes step up to CPMK 2/3, while set 1 uses 1/2 and the last set
                    // uses 3/4.
                    SoalItem s1 = new SoalItem { Nomor = 1, IdCpmk = cA.Kode ?? "CPMK 2", DeskripsiCpmk = cA.Deskripsi ?? "Mampu mengeksplorasi teknik stilistika dan enjambemen dalam puisi modern", BobotPoin = 35, NomorButir = "1", IndikatorMateri = "Penguasaan perangkat puitik, modulasi ritme melalui enjambemen, dan penciptaan metafora segar.", NarasiPengantar = "Berdasarkan brief proyek pada Tabel A dan Tabel B, selesaikan instruksi penulisan puisi berikut:" };
                    s1.ButirPertanyaan.Add("1. Eksplorasi Stilistika Puisi Tematik: Rancang 3 (tiga) teks puisi bertema dinamika sosial/personal dengan menerapkan enjambemen terencana, modulasi rima kontekstual, dan citraan majas metaforis yang orisinal dan bebas dari klise! Uraikan intensi estetik di balik pemenggalan larik tiap bait! (35 poin)");
                    naskah.SoalList.Add(s1);
    
                    SoalItem s2 = new SoalItem { Nomor = 2, IdCpmk = cB.Kode ?? "CPMK 3", DeskripsiCpmk = cB.Deskripsi ?? "Mampu menyusun esai personal/memoir berbasis kebenaran emosional", BobotPoin = 35, NomorButir = "2", IndikatorMateri = "Kemampuan penulisan nonfiksi kreatif berbasis pengalaman otentik dengan teknik scene and sequel.", NarasiPengantar = "Kembangkan draf nonfiksi kreatif berdasarkan kaidah sastra naratif:" };
                    s2.ButirPertanyaan.Add("2. Penulisan Draf Memoir / Personal Essay: Susunlah narasi nonfiksi kreatif sepanjang 800–1000 kata berbasis pengalaman riil dengan memadukan kebenaran emosional (emotional truth) dan detail faktual. Rancang adegan-adegan kunci menggunakan teknik penceritaan dramatik (scene) yang diselingi perenungan reflektif (sequel)! (35 poin)");
                    naskah.SoalList.Add(s2);
    
                    SoalItem s3 = new SoalItem { Nomor = 3, IdCpmk = cB.Kode ?? "CPMK 3", DeskripsiCpmk = cB.Deskripsi ?? "Mampu menganalisis pertautan bentuk sastra dan evaluasi luaran proyek", BobotPoin = 30, NomorButir = "3", IndikatorMateri = "Refleksi komparatif antargenre dan pembuktian pemenuhan standar mutu artefak kreatif.", NarasiPengantar = "Tinjau keutuhan portofolio proyek karya Anda mengacu pada rubrik Tabel C:" };
                    s3.ButirPertanyaan.Add("3. Telaah Keterkaitan Bentuk & Resonansi Tematik: Jelaskan bagaimana pergeseran bentuk dari bait puitik ke prosa esai memperkaya eksplorasi tema yang Anda angkat! Sertakan evaluasi mandiri terhadap kepatuhan kriteria luaran proyek pada Tabel C! (30 poin)");
                    naskah.SoalList.Add(s3);
                }
                else
                {
                    // Reached for tugasNum 3 and for any value not 1 or 2. It covers peer review,
                    // a revision dossier and a defence statement.
                    SoalItem s1 = new SoalItem { Nomor = 1, IdCpmk = cA.Kode ?? "CPMK 3", DeskripsiCpmk = cA.Deskripsi ?? "Mampu melakukan telaah sejawat substantif pada level makro dan mikro", BobotPoin = 35, NomorButir = "1", IndikatorMateri = "Kemampuan audit kritis draf naskah sejawat mencakup developmental editing dan line editing.", NarasiPengantar = "Berdasarkan panduan kurasi editorial pada Tabel A dan Tabel B, laksanakan instruksi telaah sejawat:" };
                    s1.ButirPertanyaan.Add("1. Telaah Sejawat Substantif (Peer Review): Lakukan audit kritis komprehensif terhadap draf naskah rekan sejawat Anda pada dua tingkatan: (a) Makro-struktural (pacing alur, konsistensi POV, kurva dramatik, karakterisasi) dan (b) Mikro-stilistika (line editing, eliminasi filter words, ketajaman dialog beats)! (35 poin)");
                    naskah.SoalList.Add(s1);
    
                    SoalItem s2 = new SoalItem { Nomor = 2, IdCpmk = cB.Kode ?? "CPMK 4", DeskripsiCpmk = cB.Deskripsi ?? "Mampu menyusun berkas dossier revisi naskah dengan jejak perbaikan terverifikasi", BobotPoin = 40, NomorButir = "2", IndikatorMateri = "Penyusunan berkas perbandingan draf sebelum dan sesudah revisi beserta justifikasi editorial.", NarasiPengantar = "Dokumentasikan dinamika penyempurnaan karya Anda menjadi berkas siap terbit:" };
                    s2.ButirPertanyaan.Add("2. Penyusunan Berkas Jejak Revisi (Revision Dossier): Tunjukkan naskah final hasil revisi komprehensif dengan melampirkan matriks perbandingan sebelum-dan-sesudah revisi serta pertanggungjawaban rasional di balik setiap pemotongan atau penambahan adegan kunci! (40 poin)");
                    naskah.SoalList.Add(s2);
    
                    SoalItem s3 = new SoalItem { Nomor = 3, IdCpmk = cB.Kode ?? "CPMK 4", DeskripsiCpmk = cB.Deskripsi ?? "Mampu menyusun author's defense statement dan evaluasi portofolio akhir", BobotPoin = 25, NomorButir = "3", IndikatorMateri = "Artikulasi identitas kepengarangan, pertanggungjawaban filosofis karya, dan kepatuhan rubrik.", NarasiPengantar = "Selesaikan pertanggungjawaban estetik karya Anda mengacu pada rubrik Tabel C:" };
                    s3.ButirPertanyaan.Add("3. Author's Defense & Craft Reflection: Tuliskan pertanggungjawaban estetik karya (craft reflection) sepanjang 200–300 kata yang merumuskan identitas kepengarangan (authorial voice), dinamika proses penyuntingan, dan kematangan filosofis naskah akhir Anda! (25 poin)");
                    naskah.SoalList.Add(s3);
                }
            }
            else
            {
                // Generic subject tugas
                SoalItem genericS1 = new SoalItem { Nomor = 1, IdCpmk = cA.Kode ?? "CPMK " + tugasNum, DeskripsiCpmk = cA.Deskripsi ?? "Menguasai pemahaman " + cleanTopicA, BobotPoin = 30, NomorButir = "1 – 2", IndikatorMateri = "Ketepatan analisis kebutuhan dan penguasaan landasan teoretis " + cleanTopicA + ".", NarasiPengantar = "Pelajarilah data latar belakang dan kondisi eksisting pada " + (naskah.StudiKasus.Tabel1Judul ?? "Tabel A") + ", kemudian selesaikan instruksi berikut:" };
                // One item here holds two prompts, so NomorButir is a range ("1 – 2"). The prompt
                // numbers inside the text run 1 to 6 across the three items, and the two 15-point
                // prompts add up to the item's BobotPoin of 30. naskah.StudiKasus must be
                // non-null, because its title properties are read directly.
                genericS1.ButirPertanyaan.Add(string.Format("1. Analisis Kebutuhan & Landasan Konseptual: Uraikan landasan teoretis dan metodologi kunci dalam {0} yang mendasari pelaksanaan penugasan '{1}'. Identifikasi parameter penting yang wajib diperhatikan untuk menjamin keberhasilan luaran! (15 poin)", namaMK, tugasJudul));
                genericS1.ButirPertanyaan.Add(string.Format("2. Pemetaan Batasan & Indikator Kinerja: Petakan variabel-variabel kritis dan batasan teknis pada {0}. Jelaskan bagaimana pemenuhan parameter tersebut berdampak langsung pada mutu luaran tugas! (15 poin)", naskah.StudiKasus.Tabel2Judul ?? "Tabel B"));
                naskah.SoalList.Add(genericS1);

                // Item 2 carries prompts 3 and 4 (20 + 15 = 35 points) and is tied to the second
                // CPMK, or to the first when only one exists.
                SoalItem genericS2 = new SoalItem { Nomor = 2, IdCpmk = cB.Kode ?? "CPMK " + tugasNum, DeskripsiCpmk = cB.Deskripsi ?? "Mampu menerapkan metode analitis " + cleanTopicA, BobotPoin = 35, NomorButir = "3 – 4", IndikatorMateri = "Kemampuan eksekusi desain solusi, penyusunan artefak luaran, dan kepatuhan standar mutu " + cleanTopicA + ".", NarasiPengantar = "Berdasarkan batasan teknis dan parameter standar pada " + (naskah.StudiKasus.Tabel2Judul ?? "Tabel B") + ", lakukan tahapan pengerjaan berikut secara terstruktur:" };
                // An empty or missing output form falls back to a generic product/report phrase,
                // which is inserted into prompt 4.
                string bentukLuaran = (tugas != null && !string.IsNullOrEmpty(tugas.BentukLuaran)) ? tugas.BentukLuaran : "produk/laporan proyek";
                genericS2.ButirPertanyaan.Add(string.Format("3. Eksekusi Perancangan / Pemecahan Masalah: Terapkan metode/prosedur kerja {0} untuk menyusun rancangan konkret atau langkah-langkah implementasi penyelesaian tugas '{1}'! (20 poin)", namaMK, tugasJudul));
                genericS2.ButirPertanyaan.Add(string.Format("4. Realisasi Artefak Luaran: Sajikan artefak rancangan / bukti kalkulasi / draf naskah kerja berbentuk {0} yang mendemonstrasikan orisinalitas ide dan penguasaan teknis yang memadai! (15 poin)", bentukLuaran));
                naskah.SoalList.Add(genericS2);

                // Item 3 carries prompts 5 and 6 (15 + 20 = 35 points). Its narrative cites the
                // third table title, which the prompts treat as the rubric.
                SoalItem genericS3 = new SoalItem { Nomor = 3, IdCpmk = cB.Kode ?? "CPMK " + tugasNum, DeskripsiCpmk = cB.Deskripsi ?? "Mampu mengevaluasi dan menyusun laporan terpadu " + cleanTopicA, BobotPoin = 35, NomorButir = "5 – 6", IndikatorMateri = "Kemampuan evaluasi mutu berbasis rubrik, refleksi kritis, dan perumusan rekomendasi solutif pada " + namaMK + ".", NarasiPengantar = "Gunakan matriks rubrik penilaian pada " + (naskah.StudiKasus.Tabel3Judul ?? "Tabel C") + " sebagai tolok ukur pengujian mutu luaran akhir:" };
                genericS3.ButirPertanyaan.Add("5. Uji Validitas Mutu Luaran: Lakukan evaluasi mandiri (self-assessment) terhadap luaran tugas yang Anda hasilkan mengacu pada rubrik penilaian. Uraikan bukti pemenuhan kriteria mutu serta area yang memerlukan penyempurnaan! (15 poin)");
                genericS3.ButirPertanyaan.Add("6. Sintesis & Rekomendasi Terapan: Susun kesimpulan komprehensif serta rekomendasi implementasi jangka panjang yang dapat dipertanggungjawabkan secara akademik dan etika profesi! (20 poin)");
                naskah.SoalList.Add(genericS3);
            }
        }

        /// <summary>
        /// Sets the quiz title, narrative and three table titles by overwriting them, but appends
        /// table rows with Add. Calling it twice on the same case object therefore leaves duplicate
        /// rows. naskah.NamaMK must be non-null, because ToUpper is called on it directly.
        /// </summary>
        private static void BuildKuisStudiKasus(NaskahSoalData naskah, AcademicDomain domain, RpsData rps, bool isEnglish)
        {
            StudiKasusItem kasusInti = naskah.StudiKasus;
            string namaMK = naskah.NamaMK;

            if (isEnglish)
            {
                kasusInti.Judul = "PERIODIC QUIZ: CONCEPTUAL MASTERY & APPLIED EVALUATION IN " + namaMK.ToUpper();
                kasusInti.Narasi = "This periodic diagnostic quiz evaluates foundational theoretical understanding, prompt analytical deduction, and procedural problem-solving precision in " + namaMK + ". Review the core parameter tables below before completing the quiz items.";
                kasusInti.Tabel1Judul = "A. Core Conceptual Summary and Case Excerpt";
                // Table 1 rows have three cells, table 2 rows have two and table 3 has one
                // three-cell row. Any renderer of these tables has to accept differing column
                // counts per table.
                kasusInti.Tabel1Rows.Add(new[] { "Case Excerpt", "Operational variance identified in applying " + namaMK, "Timely remedial actions required" });
                kasusInti.Tabel1Rows.Add(new[] { "Foundational Rule", "Core scientific principles of " + namaMK, "Baseline benchmark for verification" });
                kasusInti.Tabel2Judul = "B. Quiz Evaluation Parameters";
                kasusInti.Tabel2Rows.Add(new[] { "Allotted Time", "30 - 45 Minutes" });
                kasusInti.Tabel2Rows.Add(new[] { "Response Expectations", "Concise, precise, and academically grounded" });
                kasusInti.Tabel3Judul = "C. Score Distribution Matrix";
                // The stated 4 × 25 = 100 split matches the four 25-point items that
                // BuildKuisSoalList appends.
                kasusInti.Tabel3Rows.Add(new[] { "Questions 1 through 4", "25 Points Each", "Total 100 Points" });
            }
            else
            {
                kasusInti.Judul = "KUIS BERKALA: EVALUASI PEMAHAMAN KONSEP & APLIKASI DASAR " + namaMK.ToUpper();
                kasusInti.Narasi = "Sesi kuis berkala ini dirancang untuk menguji pemahaman konsep teoretis mendasar, daya analisis cepat, dan ketepatan penerapan prosedur pemecahan masalah pada mata kuliah " + namaMK + ". Cermati ringkasan parameter di bawah ini sebelum menjawab pertanyaan.";
                kasusInti.Tabel1Judul = "A. Ringkasan Konsep Inti dan Kasus Singkat";
                kasusInti.Tabel1Rows.Add(new[] { "Kasus Singkat", "Terjadi anomali pada penerapan kaidah " + namaMK, "Diperlukan tindakan perbaikan cepat" });
                kasusInti.Tabel1Rows.Add(new[] { "Prinsip Utama", "Kaidah fundamental " + namaMK, "Sebagai standar verifikasi ketepatan" });
                kasusInti.Tabel2Judul = "B. Parameter Penilaian Kuis";
                kasusInti.Tabel2Rows.Add(new[] { "Waktu Pengerjaan", "30 - 45 Menit" });
                kasusInti.Tabel2Rows.Add(new[] { "Karakteristik Jawaban", "Ringkas, akurat, tepat sasaran" });
                kasusInti.Tabel3Judul = "C. Pembagian Bobot Poin";
                kasusInti.Tabel3Rows.Add(new[] { "Soal 1 s/d 4", "Masing-masing 25 Poin", "Total 100 Poin" });
            }
        }

        /// <summary>
        /// Appends exactly four 25-point items. Items 1 and 2 are tied to the first CPMK and items
        /// 3 and 4 to the second, which falls back to the first when only one exists. With no CPMK
        /// at all, a placeholder coded "CPMK 1" is built from the course name.
        /// </summary>
        private static void BuildKuisSoalList(NaskahSoalData naskah, AcademicDomain domain, RpsData rps, List<CpmkItem> activeCpmks, string levelSoal, bool isEnglish, int count)
        {
            string namaMK = naskah.NamaMK;
            CpmkItem cA = activeCpmks.Count > 0 ? activeCpmks[0] : new CpmkItem("CPMK 1", "Konsep dasar " + namaMK, "CPL 01");
            CpmkItem cB = activeCpmks.Count > 1 ? activeCpmks[1] : cA;
            // Both topics are cleaned up front, so each question text reuses the same cleaned
            // phrase instead of the raw CPMK description.
            string tA = isEnglish ? GetCleanEnglishTopic(cA.Deskripsi, namaMK) : CleanCpmkTopic(cA.Deskripsi, namaMK);
            string tB = isEnglish ? GetCleanEnglishTopic(cB.Deskripsi, namaMK) : CleanCpmkTopic(cB.Deskripsi, namaMK);

            if (isEnglish)
            {
                // The ?? binds tighter than the conditional, so the false branch reads cA.Kode ??
                // "CPMK 1". A non-empty code has every "CPMK" replaced, so "CPMK 3" becomes "CLO
                // 3", and a null code gives "CPMK 1". The description is replaced by the cleaned
                // English topic rather than the raw text.
                SoalItem sQ1 = new SoalItem { Nomor = 1, IdCpmk = isEnglish && !string.IsNullOrEmpty(cA.Kode) ? cA.Kode.Replace("CPMK", "CLO") : cA.Kode ?? "CPMK 1", DeskripsiCpmk = isEnglish ? GetCleanEnglishTopic(cA.Deskripsi, namaMK) : cA.Deskripsi, BobotPoin = 25, NomorButir = "1", IndikatorMateri = "Conceptual mastery and operational definitions in " + tA + ".", NarasiPengantar = "Provide concise, direct responses to the following conceptual prompt:" };
                sQ1.ButirPertanyaan.Add("Explain the fundamental definition, primary principles, and distinguishing characteristics of " + tA + " in " + namaMK + "! (25 points)");
                naskah.SoalList.Add(sQ1);

                SoalItem sQ2 = new SoalItem { Nomor = 2, IdCpmk = isEnglish && !string.IsNullOrEmpty(cA.Kode) ? cA.Kode.Replace("CPMK", "CLO") : cA.Kode ?? "CPMK 1", DeskripsiCpmk = isEnglish ? GetCleanEnglishTopic(cA.Deskripsi, namaMK) : cA.Deskripsi, BobotPoin = 25, NomorButir = "2", IndikatorMateri = "Application of baseline methodologies to contextual case scenarios in " + tA + ".", NarasiPengantar = "Apply academic models to the designated contextual scenario:" };
                // The prompt points the student to the case excerpt row that BuildKuisStudiKasus
                // writes into the first table.
                sQ2.ButirPertanyaan.Add("Referencing the case excerpt in Table A, explain how the methodological rules of " + tA + " must be executed to diagnose system accuracy! (25 points)");
                naskah.SoalList.Add(sQ2);

                // Items 3 and 4 use the second CPMK's code and topic. When only one CPMK exists,
                // these are the same values as items 1 and 2.
                SoalItem sQ3 = new SoalItem { Nomor = 3, IdCpmk = isEnglish && !string.IsNullOrEmpty(cB.Kode) ? cB.Kode.Replace("CPMK", "CLO") : cB.Kode ?? "CPMK 2", DeskripsiCpmk = isEnglish ? GetCleanEnglishTopic(cB.Deskripsi, namaMK) : cB.Deskripsi, BobotPoin = 25, NomorButir = "3", IndikatorMateri = "Critical analysis and root-cause anomaly detection in " + tB + ".", NarasiPengantar = "Conduct a critical analytical evaluation:" };
                sQ3.ButirPertanyaan.Add("Analyze the primary root causes triggering operational variance in the execution of " + tB + ", and evaluate immediate systemic risks! (25 points)");
                naskah.SoalList.Add(sQ3);

                SoalItem sQ4 = new SoalItem { Nomor = 4, IdCpmk = isEnglish && !string.IsNullOrEmpty(cB.Kode) ? cB.Kode.Replace("CPMK", "CLO") : cB.Kode ?? "CPMK 2", DeskripsiCpmk = isEnglish ? GetCleanEnglishTopic(cB.Deskripsi, namaMK) : cB.Deskripsi, BobotPoin = 25, NomorButir = "4", IndikatorMateri = "Actionable strategic recommendations and quality optimization in " + namaMK + ".", NarasiPengantar = "Formulate high-impact solutions with empirical justification:" };
                sQ4.ButirPertanyaan.Add("Formulate the most effective and sustainable strategic solution to resolve the case anomaly, supported by verifiable rationales! (25 points)");
                naskah.SoalList.Add(sQ4);
            }
            else
            {
                // The Indonesian branch keeps the raw CPMK code and description, so a null
                // description stays null here, unlike the English branch.
                SoalItem sQ1 = new SoalItem { Nomor = 1, IdCpmk = cA.Kode ?? "CPMK 1", DeskripsiCpmk = cA.Deskripsi, BobotPoin = 25, NomorButir = "1", IndikatorMateri = "Penguasaan konsep dan definisi operasional " + tA + ".", NarasiPengantar = "Jawablah pertanyaan konseptual berikut dengan ringkas dan lugas:" };
                sQ1.ButirPertanyaan.Add("Jelaskan pengertian, prinsip dasar, dan karakteristik kunci dari " + tA + " dalam mata kuliah " + namaMK + "! (25 poin)");
                naskah.SoalList.Add(sQ1);

                SoalItem sQ2 = new SoalItem { Nomor = 2, IdCpmk = cA.Kode ?? "CPMK 1", DeskripsiCpmk = cA.Deskripsi, BobotPoin = 25, NomorButir = "2", IndikatorMateri = "Aplikasi metode / kaidah dasar pada skenario kasus " + tA + ".", NarasiPengantar = "Terapkan konsep keilmuan pada situasi kontekstual:" };
                // This prompt relies on the "Kasus Singkat" row of Tabel A written by
                // BuildKuisStudiKasus.
                sQ2.ButirPertanyaan.Add("Berdasarkan kasus singkat pada Tabel A, tunjukkan bagaimana prosedur kerja atau aturan " + tA + " diterapkan untuk memverifikasi kebenaran kasus tersebut! (25 poin)");
                naskah.SoalList.Add(sQ2);

                SoalItem sQ3 = new SoalItem { Nomor = 3, IdCpmk = cB.Kode ?? "CPMK 2", DeskripsiCpmk = cB.Deskripsi, BobotPoin = 25, NomorButir = "3", IndikatorMateri = "Analisis kritis dan identifikasi kekeliruan / anomali " + tB + ".", NarasiPengantar = "Lakukan penelaahan kritis:" };
                sQ3.ButirPertanyaan.Add("Analisis apa faktor penyebab terjadinya deviasi/anomali pada penerapan " + tB + ", serta jelaskan dampak langsungnya jika tidak segera ditangani! (25 poin)");
                naskah.SoalList.Add(sQ3);

                SoalItem sQ4 = new SoalItem { Nomor = 4, IdCpmk = cB.Kode ?? "CPMK 2", DeskripsiCpmk = cB.Deskripsi, BobotPoin = 25, NomorButir = "4", IndikatorMateri = "Evaluasi singkat dan rekomendasi solusi tepat guna pada " + namaMK + ".", NarasiPengantar = "Berikan pertimbangan solusi terarah:" };
                sQ4.ButirPertanyaan.Add("Berikan rekomendasi perbaikan paling efektif dan efisien untuk mengatasi permasalahan tersebut dengan menyertakan argumen pendukung yang tepat! (25 poin)");
                naskah.SoalList.Add(sQ4);
            }
        }

        /// <summary>
        /// Reduces a free-text assessment type to a short label: UTS, UAS, Kuis, Tugas 1 to Tugas
        /// 5, or a bare Tugas. Null, empty and unmatched text all become "UTS".
        /// </summary>
        private static string GetShortJenis(string jenis)
        {
            if (string.IsNullOrEmpty(jenis)) return "UTS";
            // Matching is by substring and ignores case, and the first hit wins. "UTS" is tested
            // before "UAS", so a string holding both maps to "UTS". An assignment is never UTS,
            // UAS or Kuis, even when its title holds those letters, as "luas" does.
            bool isTugas = jenis.IndexOf("Tugas", StringComparison.OrdinalIgnoreCase) >= 0;
            if (!isTugas && jenis.IndexOf("UTS", StringComparison.OrdinalIgnoreCase) >= 0) return "UTS";
            if (!isTugas && jenis.IndexOf("UAS", StringComparison.OrdinalIgnoreCase) >= 0) return "UAS";
            if (!isTugas && jenis.IndexOf("Kuis", StringComparison.OrdinalIgnoreCase) >= 0) return "Kuis";
            // The pattern needs exactly one space between "Tugas" and the digit, so "Tugas  1" or
            // "Tugas-1" drops through to the bare "Tugas" label.
            if (Regex.IsMatch(jenis, @"Tugas 1(?!\d)", RegexOptions.IgnoreCase)) return "Tugas 1";
            if (Regex.IsMatch(jenis, @"Tugas 2(?!\d)", RegexOptions.IgnoreCase)) return "Tugas 2";
            // A digit after the number fails the match, so "Tugas 10" or "Tugas 30" falls to the
            // bare "Tugas" rather than "Tugas 1" or "Tugas 3".
            if (Regex.IsMatch(jenis, @"Tugas 3(?!\d)", RegexOptions.IgnoreCase)) return "Tugas 3";
            if (Regex.IsMatch(jenis, @"Tugas 4(?!\d)", RegexOptions.IgnoreCase)) return "Tugas 4";
            // Only the numbers 1 to 5 are recognised, so "Tugas 6" also yields the bare "Tugas".
            if (Regex.IsMatch(jenis, @"Tugas 5(?!\d)", RegexOptions.IgnoreCase)) return "Tugas 5";
            // Any text still containing "Tugas" ends here, because the isTugas guard kept it out
            // of the UTS/UAS/Kuis branches.
            if (jenis.IndexOf("Tugas", StringComparison.OrdinalIgnoreCase) >= 0) return "Tugas";
            // Text with none of the keywords, such as "Praktikum", is labelled "UTS", the same
            // result as empty input.
            return "UTS";
        }

        /// <summary>
        /// Gives an upper-case faculty heading for each of the seven listed domains. Any other enum
        /// value, including ones added later, gets the generic heading.
        /// </summary>
        private static string GetDefaultFakultasForDomain(AcademicDomain domain)
        {
            switch (domain)
            {
                case AcademicDomain.LiteratureLanguage: return "FAKULTAS PARIWISATA DAN BAHASA";
                case AcademicDomain.BusinessEconomics: return "FAKULTAS EKONOMI DAN BISNIS";
                case AcademicDomain.LawSocial: return "FAKULTAS HUKUM DAN ILMU SOSIAL";
                case AcademicDomain.Education: return "FAKULTAS KEGURUAN DAN ILMU PENDIDIKAN";
                case AcademicDomain.HealthMedical: return "FAKULTAS ILMU KESEHATAN";
                case AcademicDomain.Engineering: return "FAKULTAS TEKNIK DAN ILMU REKAYASA";
                case AcademicDomain.Informatics: return "FAKULTAS ILMU KOMPUTER & TEKNOLOGI INFORMASI";
                default: return "FAKULTAS AKADEMIK";
            }
        }

        /// <summary>
        /// Covers the same seven domains as the faculty switch, but returns mixed-case programme
        /// names with an "S1" prefix. Unlisted domains get the generic name.
        /// </summary>
        private static string GetDefaultProdiForDomain(AcademicDomain domain)
        {
            switch (domain)
            {
                case AcademicDomain.LiteratureLanguage: return "S1 Sastra Inggris";
                case AcademicDomain.BusinessEconomics: return "S1 Manajemen";
                case AcademicDomain.LawSocial: return "S1 Ilmu Hukum";
                case AcademicDomain.Education: return "S1 Pendidikan Bahasa";
                case AcademicDomain.HealthMedical: return "S1 Ilmu Keperawatan";
                case AcademicDomain.Engineering: return "S1 Teknik Industri";
                case AcademicDomain.Informatics: return "S1 Informatika";
                default: return "Program Studi Sarjana";
            }
        }
    }
}
