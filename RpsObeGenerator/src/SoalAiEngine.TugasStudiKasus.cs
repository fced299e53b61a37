/*
 * Fills the shared case-study block of a question paper with a structured-assignment brief: a
 * title, a narrative and three tables. The course name picks one of two template families,
 * literary or general, and the assignment number picks one of three briefs inside that family.
 * Values from the assignment record replace the title, narrative, grading criteria and deadline
 * when they are non-empty; otherwise built-in defaults are used. The data is written straight into
 * the StudiKasus object held by the paper, so the caller reads the finished brief from there.
 */
using System;
using System.IO.Compression;
using System.Text.RegularExpressions;
using System.Web.Script.Serialization;
using System.Windows.Forms;

namespace RpsObeGenerator
{
    public static partial class SoalAiEngine
    {
        
        /// <summary>
        /// Writes into naskah.StudiKasus and returns nothing. The tables are extended with Add, so
        /// any rows already in them stay in front of the new ones. A null tugas is handled: every
        /// field falls back to its default. Table 1 rows carry three cells, while table 2 and table
        /// 3 rows carry two.
        /// </summary>
        private static void BuildTugasStudiKasus(NaskahSoalData naskah, AcademicDomain domain, RpsData rps, TugasItem tugas, int tugasNum, bool isEnglish)
        {
            StudiKasusItem cs = naskah.StudiKasus;
            string namaMk = naskah.NamaMK;
            // A null course name becomes an empty string so ToLower does not throw. The lowered
            // copy is only used for the regex test; the original casing is kept for the text that
            // is built later.
            string namaLower = (namaMk ?? "").ToLower();
            // The pattern is unanchored, so it matches anywhere in the name. For example,
            // "Technical Writing" contains "writing" and selects the literary templates, and so
            // does any name containing "drama". An empty name matches nothing and gets the general
            // templates.
            bool isSastra = Regex.IsMatch(namaLower, "(creative writing|writing|penulisan kreatif|sastra|literature|puisi|prosa|cerpen|fiksi|drama|skenario)");

            // The fallback title is built from the number and the raw course name. For example,
            // tugasNum 3 and course "Statistika" give "Penugasan Terstruktur 3 (Statistika)". A
            // null name concatenates as empty, giving "(...)" with nothing inside.
            string judul = (tugas != null && !string.IsNullOrEmpty(tugas.Judul)) ? tugas.Judul : ("Penugasan Terstruktur " + tugasNum + " (" + namaMk + ")");
            // An empty desk is the signal, used in every branch below, to use that branch's stock
            // narrative instead.
            string desk = (tugas != null && !string.IsNullOrEmpty(tugas.Deskripsi)) ? tugas.Deskripsi : "";
            // This default criteria string is written into table 3 of every branch whenever the
            // assignment supplies none.
            string krit = (tugas != null && !string.IsNullOrEmpty(tugas.IndikatorKriteriaBobot)) ? tugas.IndikatorKriteriaBobot : "Ketepatan konsep (30%), Kualitas luaran (40%), Refleksi/Laporan (30%)";
            // The default deadline week is four times the assignment number. For example, tugasNum
            // 2 gives "Minggu ke-8" and tugasNum 3 gives "Minggu ke-12". A tugasNum of 0 yields
            // "Minggu ke-0".
            string jadw = (tugas != null && !string.IsNullOrEmpty(tugas.JadwalPelaksanaan)) ? tugas.JadwalPelaksanaan : ("Minggu ke-" + (tugasNum * 4));

            if (isSastra)
            {
                // Only the values 1 and 2 get their own brief. Every other value, including 0,
                // negatives and anything above 2, falls through to the editorial brief in the
                // final else.
                if (tugasNum == 1)
                {
                    // The title is upper-cased, whether it came from the assignment or from the
                    // fallback. The prefix marks this as the creative brief.
                    cs.Judul = "BRIEF PENUGASAN KREATIF: " + judul.ToUpper();
                    // The stock narrative describes a flash-fiction task. Its 300–500 word limit
                    // repeats the "Panjang Teks" row of table 2, so editing one means editing the
                    // other as well.
                    cs.Narasi = !string.IsNullOrEmpty(desk) ? desk : "Penugasan Case Method ini memfokuskan pada penguasaan teknik kepengarangan fiksi mikro (Flash Fiction). Mahasiswa dituntut menyusun draf cerita padat 300–500 kata yang utuh, bernyawa, dan sarat resonansi estetik. Cermati parameter arsitektur naratif di bawah ini sebelum mengeksekusi penulisan.";
                    cs.Tabel1Judul = "A. Identifikasi Parameter Karakter & Premis Dramatik";
                    cs.Tabel1Rows.Add(new string[] { "Premis & Konflik Utama", "Pertentangan antara ambisi eksternal (Want) dan kebutuhan batin tokoh (Need)", "Membangun taruhan dramatik tinggi dalam ruang kata terbatas" });
                    cs.Tabel1Rows.Add(new string[] { "Teknik Penceritaan", "Menghindari paparan langsung (telling) dengan mengedepankan adegan konkret (showing)", "Membangkitkan daya keterlibatan emosional pembaca secara instan" });
                    cs.Tabel1Rows.Add(new string[] { "Sudut Pandang (POV)", "Pilihan First Person (Akuan) atau Close Third Person (Diaan Terbatas)", "Menjamin kedekatan psikologis dan konsistensi suara narator" });

                    cs.Tabel2Judul = "B. Batasan Teknis dan Kriteria Karya Fiksi Mikro";
                    cs.Tabel2Rows.Add(new string[] { "Panjang Teks", "300 s/d 500 Kata (Format naskah standar, spasi 1.5, Times New Roman 12 pt)" });
                    cs.Tabel2Rows.Add(new string[] { "Kerapian Pacing", "Menerapkan hook pembuka kuat (in media res) dan twist/resolusi yang memuaskan" });
                    cs.Tabel2Rows.Add(new string[] { "Modalitas Sensorik", "Wajib menyertakan minimal 3 modalitas citraan (visual, auditori, kinestetik/olfaktori)" });

                    cs.Tabel3Judul = "C. Rubrik Penilaian dan Bobot Capaian Tugas";
                    // Table 3 has the same two rows in every branch: criteria first, then
                    // deadline. Only the label of the first row differs, in the general project
                    // brief.
                    cs.Tabel3Rows.Add(new string[] { "Kriteria Penilaian", krit });
                    cs.Tabel3Rows.Add(new string[] { "Batas Waktu Pengumpulan", jadw });
                }
                else if (tugasNum == 2)
                {
                    // In the second literary brief, the phase targets in the third column of table
                    // 1 (40%, 80%, 100%) are fixed text. They do not depend on jadw.
                    cs.Judul = "BRIEF PROYEK KARYA: " + judul.ToUpper();
                    cs.Narasi = !string.IsNullOrEmpty(desk) ? desk : "Penugasan Project-Based Learning ini menuntut mahasiswa mengeksplorasi dua bentuk ekspresi sastra: penulisan puisi estetis tematik dan draf nonfiksi kreatif (Memoir/Personal Essay). Mahasiswa memadukan kebenaran emosional dengan keterampilan stilistika tingkat tinggi.";
                    cs.Tabel1Judul = "A. Spesifikasi Portofolio Puisi & Nonfiksi Kreatif";
                    cs.Tabel1Rows.Add(new string[] { "Eksplorasi Puisi Estetis", "3 teks puisi orisinal tematik dengan enjambemen dan citraan segar", "Fase 1 (Target Kemajuan 40%)" });
                    cs.Tabel1Rows.Add(new string[] { "Draf Memoir / Esai Personal", "Narasi reflektif 800–1000 kata memadukan adegan dramatis dan refleksi", "Fase 2 (Target Kemajuan 80%)" });
                    cs.Tabel1Rows.Add(new string[] { "Kompilasi & Author's Statement", "Penyatuan portofolio naskah dilengkapi catatan proses kreatif", "Fase 3 (Target Kemajuan 100%)" });

                    cs.Tabel2Judul = "B. Parameter Standar Estetika dan Orisinalitas";
                    cs.Tabel2Rows.Add(new string[] { "Kekuatan Bahasa Puisi", "Pemanfaatan figur majas orisinal, ritme kontekstual, bebas dari diksi klise" });
                    cs.Tabel2Rows.Add(new string[] { "Kedalaman Esai Personal", "Memadukan scene (adegan dramatik) dan sequel (refleksi batin yang jujur)" });
                    cs.Tabel2Rows.Add(new string[] { "Integritas Karya", "100% orisinal karya pribadi, bersumber dari pengalaman/pengamatan otentik" });

                    cs.Tabel3Judul = "C. Rubrik Evaluasi Kinerja Produk Kreatif";
                    cs.Tabel3Rows.Add(new string[] { "Kriteria Penilaian", krit });
                    cs.Tabel3Rows.Add(new string[] { "Batas Waktu Pengumpulan", jadw });
                }
                else
                {
                    // This editorial brief covers every assignment number other than 1 or 2 when
                    // the course matched the literary pattern.
                    cs.Judul = "BRIEF KURASI EDITORIAL: " + judul.ToUpper();
                    cs.Narasi = !string.IsNullOrEmpty(desk) ? desk : "Penugasan ini memfokuskan pada penyuntingan substantif tingkat lanjut (developmental & line editing), penelaahan sejawat (peer review), dan penyusunan berkas dossier revisi naskah. Mahasiswa mendokumentasikan jejak penyempurnaan naskah menuju kelayakan standar publikasi.";
                    cs.Tabel1Judul = "A. Komponen Berkas Dossier Revisi Naskah";
                    cs.Tabel1Rows.Add(new string[] { "Lembar Umpan Balik Sejawat", "Catatan telaah kritis terhadap naskah rekan (tingkat makro & mikro)", "Bukti evaluasi kolaboratif" });
                    cs.Tabel1Rows.Add(new string[] { "Naskah Berjejak (Track Changes)", "Draf awal dengan anotasi penyuntingan dan perbaikan kalimat", "Dokumentasi proses editorial" });
                    cs.Tabel1Rows.Add(new string[] { "Naskah Siap Terbit (Clean Copy)", "Versi final naskah yang telah tuntas disunting dan siap dipublikasikan", "Luaran karya puncak" });

                    cs.Tabel2Judul = "B. Standar Kualitas Penyuntingan Naskah";
                    cs.Tabel2Rows.Add(new string[] { "Ketajaman Telaah Makro", "Evaluasi kurva dramatik, pacing alur, konsistensi POV, dan karakterisasi" });
                    cs.Tabel2Rows.Add(new string[] { "Akurasi Line Editing Mikro", "Pembersihan filter words, penajaman dialog beats, dan ritme kalimat" });
                    cs.Tabel2Rows.Add(new string[] { "Author's Defense Statement", "Catatan pertanggungjawaban filosofis atas setiap pilihan revisi naskah" });

                    cs.Tabel3Judul = "C. Rubrik Asesmen Akhir Dossier Revisi";
                    cs.Tabel3Rows.Add(new string[] { "Kriteria Penilaian", krit });
                    cs.Tabel3Rows.Add(new string[] { "Batas Waktu Pengumpulan", jadw });
                }
            }
            else
            {
                // The general templates insert namaMk into several strings. A null course name
                // leaves a blank at those points rather than causing an error.
                if (tugasNum == 1)
                {
                    cs.Judul = "STUDI KASUS & BRIEF PENUGASAN: " + judul.ToUpper();
                    // The stock narrative puts the course name inside the sentence, so it only
                    // reads naturally when namaMk is set.
                    cs.Narasi = !string.IsNullOrEmpty(desk) ? desk : "Dalam penugasan Case Method ini, mahasiswa diminta menganalisis fenomena kontekstual pada bidang " + namaMk + ". Identifikasi persoalan utama, telaah faktor pemicu berdasarkan landasan teoretis, dan rancang rekomendasi berbasis bukti empiris.";
                    cs.Tabel1Judul = "A. Data Fakta Lapangan dan Indikasi Permasalahan";
                    cs.Tabel1Rows.Add(new string[] { "Kondisi Eksisting", "Kesenjangan implementasi antara teori dan praktik di lapangan", "Dibutuhkan evaluasi komprehensif" });
                    // The figures 68% and 85% are fixed illustrative values. They are not computed
                    // from rps or domain.
                    cs.Tabel1Rows.Add(new string[] { "Kepatuhan terhadap Standar Acuan", "Tingkat pemenuhan kriteria 68%", "Diperlukan intervensi metodologis terstruktur" });
                    cs.Tabel1Rows.Add(new string[] { "Target Kinerja Capaian", "Target standar minimal 85%", "Dibutuhkan rekomendasi strategi perbaikan terukur" });

                    cs.Tabel2Judul = "B. Parameter Batasan Teknis dan Kriteria Analisis";
                    // The course name is inserted into this requirement text as well.
                    cs.Tabel2Rows.Add(new string[] { "Kedalaman Landasan Teori", "Wajib mencantumkan minimal 3 konsep/kaidah ilmiah mutakhir dari materi " + namaMk });
                    cs.Tabel2Rows.Add(new string[] { "Metode Penyelesaian Kasus", "Penerapan analisis sebab-akibat dan pemetaan variabel relevan secara sistematis" });
                    cs.Tabel2Rows.Add(new string[] { "Batas Format Pelaporan", "Laporan analitis format baku, bebas plagiarisme (similarity < 20%)" });

                    cs.Tabel3Judul = "C. Rubrik Penilaian dan Bobot Capaian Tugas";
                    cs.Tabel3Rows.Add(new string[] { "Kriteria Penilaian", krit });
                    cs.Tabel3Rows.Add(new string[] { "Batas Waktu Pengumpulan", jadw });
                }
                else if (tugasNum == 2)
                {
                    // "PjBL" in the title matches the Project-Based Learning wording of the stock
                    // narrative.
                    cs.Judul = "BRIEF PROYEK & SPESIFIKASI LUARAN (PjBL): " + judul.ToUpper();
                    cs.Narasi = !string.IsNullOrEmpty(desk) ? desk : "Penugasan Project-Based Learning ini menuntut mahasiswa menghasilkan artefak / produk nyata yang mengintegrasikan kompetensi " + namaMk + ". Mahasiswa merancang, membangun, dan menguji kelayakan karya yang memenuhi standar fungsional profesional.";
                    cs.Tabel1Judul = "A. Spesifikasi Kebutuhan Proyek & Milestone Kerja";
                    // The milestone weeks 9, 11 and 12 are fixed text. They can therefore disagree
                    // with jadw, which is computed separately or taken from the assignment and
                    // shown in table 3.
                    cs.Tabel1Rows.Add(new string[] { "Fase 1: Riset Kebutuhan & Desain", "Penyusunan kerangka kerja dan spesifikasi rancangan", "Minggu ke-9 (Kemajuan 30%)" });
                    cs.Tabel1Rows.Add(new string[] { "Fase 2: Pembuatan Artefak / Prototipe", "Realisasi produk terapan sesuai kaidah keilmuan " + namaMk, "Minggu ke-11 (Kemajuan 75%)" });
                    cs.Tabel1Rows.Add(new string[] { "Fase 3: Pengujian & Validasi Mutu", "Verifikasi fungsionalitas dan kesesuaian rubrik luaran", "Minggu ke-12 (Kemajuan 100%)" });

                    cs.Tabel2Judul = "B. Batasan Teknis dan Standar Kualitas Artefak";
                    cs.Tabel2Rows.Add(new string[] { "Standar Orisinalitas", "Karya orisinal buatan mandiri/tim, bebas dari unsur duplikasi atau plagiasi" });
                    cs.Tabel2Rows.Add(new string[] { "Fungsionalitas / Penerapan", "Luaran dapat dioperasikan/diterapkan secara konkret dan memiliki nilai guna" });
                    cs.Tabel2Rows.Add(new string[] { "Dokumentasi Teknis", "Laporan teknis proyek memuat deskripsi proses, analisis hasil uji, dan refleksi" });

                    cs.Tabel3Judul = "C. Rubrik Evaluasi Kinerja Produk / Proyek";
                    // This is the only branch that labels the criteria row "Kriteria Evaluasi"
                    // instead of "Kriteria Penilaian". Code that looks rows up by their label must
                    // allow for both.
                    cs.Tabel3Rows.Add(new string[] { "Kriteria Evaluasi", krit });
                    cs.Tabel3Rows.Add(new string[] { "Batas Waktu Pengumpulan", jadw });
                }
                else
                {
                    // This portfolio and revision-dossier brief is the catch-all for non-literary
                    // courses whose assignment number is neither 1 nor 2.
                    cs.Judul = "PANDUAN KURASI PORTOFOLIO & REVISION DOSSIER: " + judul.ToUpper();
                    cs.Narasi = !string.IsNullOrEmpty(desk) ? desk : "Penugasan ini memfokuskan pada penyuntingan substantif, kurasi karya, dan penelaahan sejawat dalam domain " + namaMk + ". Mahasiswa mendokumentasikan jejak perbaikan, menyusun justifikasi revisi, dan menyempurnakan portofolio.";
                    cs.Tabel1Judul = "A. Rekapitulasi Catatan Evaluasi & Umpan Balik Perbaikan";
                    cs.Tabel1Rows.Add(new string[] { "Struktur & Konsistensi", "Catatan telaah draf awal memerlukan penyempurnaan alur dan logika penyajian", "Perbaikan level makro" });
                    cs.Tabel1Rows.Add(new string[] { "Akurasi Teknis & Ketepatan Kaidah", "Perlu penyesuaian istilah baku, referensi mutakhir, dan eliminasi ketidaksesuaian", "Perbaikan level mikro" });
                    cs.Tabel1Rows.Add(new string[] { "Dokumen Pelacak Revisi", "Penyusunan berkas perbandingan draf sebelum dan sesudah revisi (dossier)", "Kepatuhan prosedur telaah" });

                    cs.Tabel2Judul = "B. Standar Penyuntingan dan Validasi Mutu Portofolio";
                    // The minimums stated here, two feedback sheets and a 300-word reflection, are
                    // fixed template text. They do not depend on the criteria string placed in
                    // table 3.
                    cs.Tabel2Rows.Add(new string[] { "Jejak Umpan Balik Sejawat", "Melampirkan minimal 2 lembar umpan balik sejawat terverifikasi" });
                    cs.Tabel2Rows.Add(new string[] { "Catatan Reflektif Mahasiswa", "Catatan reflektif pertanggungjawaban karya minimal 300 kata" });
                    cs.Tabel2Rows.Add(new string[] { "Format Berkas Final", "Kompilasi portofolio format PDF yang siap dipresentasikan pada evaluasi akhir" });

                    cs.Tabel3Judul = "C. Rubrik Asesmen Akhir Portofolio";
                    // As in the other branches, the final table ends with the deadline from jadw.
                    // The assignment's own schedule wins over the computed week when it is
                    // non-empty.
                    cs.Tabel3Rows.Add(new string[] { "Kriteria Penilaian", krit });
                    cs.Tabel3Rows.Add(new string[] { "Batas Waktu Pengumpulan", jadw });
                }
            }
        }
    }
}
