/*
 * Builds one multiple-choice exam item as Indonesian text, choosing a fixed question template from
 * the step value reduced modulo 25. There are two generators. The creative-writing one fills only
 * the item number and point value into its stems. The general one also inserts the course name
 * passed as mk, and in one stem the topic. Both produce the same layout: a numbered stem ending
 * with the point value, five options indented three spaces and labelled A to E, then a final line
 * starting with "*Kunci Jawaban:" that names the key letter and a short rationale. Neither method
 * keeps state between calls, so the same arguments always give the same text.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace RpsObeGenerator
{
    public static partial class SoalAiEngine
    {
        /// <summary>
        /// Public, static and writable, so any code can change it and every caller of this partial
        /// class sees the same value. Nothing in these two generators reads it, so setting it does
        /// not change the text they produce.
        /// </summary>
        public static int RegenerationSeed = 0;

        /// <summary>
        /// Returns a fixed writing-craft question in one of twelve variants: cases 0 to 10 each
        /// have their own stem, and every other stemStep value falls to the default stem. The topic
        /// and mk arguments are accepted but never appear in the output here, so the same step
        /// gives the same question for every course. Only nomor and poin change the text. Both are
        /// inserted as given, so a zero or negative value shows up literally, for example "0." or
        /// "(0 poin)".
        /// </summary>
        private static string GenerateCreativeIndonesianItem(int nomor, int step, string topic, string mk, int poin)
        {
            StringBuilder sb = new StringBuilder();
            // Reducing step modulo 25 repeats the template choice in a cycle of 25 steps. For
            // example, step 3 and step 28 both give 3 and produce the head-hopping question, while
            // step 37 gives 12 and lands on the default. In C# the remainder takes the sign of
            // step, so a negative step such as -3 gives -3, matches no case and also uses the
            // default.
            int stemStep = step % 25;

            // Only residues 0 through 10 have explicit cases. The other fourteen residues, 11
            // through 24, all produce the Chekhov's Gun item, so consecutive steps in that range
            // repeat the same question. Adding a new case with a number in 11 to 24 takes that
            // residue away from the default without touching the modulus.
            switch (stemStep)
            {
                case 0:
                    // The stem line carries the item number as a prefix and the point value in
                    // parentheses at its end. AppendLine ends it with Environment.NewLine, so line
                    // breaks in the result follow the platform convention.
                    sb.AppendLine($"{nomor}. Dalam teknik kepengarangan (creative writing), perbedaan mendasar antara teknik dramatisasi adegan (showing) dan ringkasan naratif (telling) terletak pada ... ({poin} poin)");
                    // Each option is indented by three spaces and labelled with a letter. Any new
                    // case should keep exactly five options, A to E, so it matches the layout of
                    // every other item.
                    sb.AppendLine("   A. Showing membangkitkan pengalaman sensorik dan tindakan konkret tokoh di depan pembaca, sedangkan telling sekadar melaporkan fakta peristiwa secara abstrak.");
                    sb.AppendLine("   B. Showing hanya digunakan dalam percakapan dialog, sedangkan telling digunakan di seluruh narasi latar.");
                    sb.AppendLine("   C. Telling selalu menghasilkan efek dramatisasi yang lebih mendalam dibandingkan showing.");
                    sb.AppendLine("   D. Showing membatasi keterlibatan emosional pembaca karena terlalu banyak menyajikan detail konkret.");
                    sb.AppendLine("   E. Telling merupakan satu-satunya cara baku untuk menyampaikan emosi dan trauma masa lalu protagonis.");
                    // The key line is added with Append rather than AppendLine, so the item ends
                    // without a trailing line break. A caller joining several items must supply
                    // its own separator.
                    sb.Append("   *Kunci Jawaban: A (Prinsip esensial Show Don't Tell dalam penulisan kreatif)");
                    break;

                // Key letters in this method are not uniform. Cases 0, 4, 6 and 10 and the default
                // mark A, while cases 1, 2, 3, 5, 7, 8 and 9 mark B. Reordering a case's options
                // therefore requires editing its "*Kunci Jawaban" letter in the same case.
                case 1:
                    sb.AppendLine($"{nomor}. Dalam struktur dramatik naratif (Three-Act Structure), fungsi esensial dari peristiwa pemicu (inciting incident) adalah ... ({poin} poin)");
                    sb.AppendLine("   A. Menyelesaikan seluruh konflik batin tokoh utama sebelum babak klimaks dimulai.");
                    sb.AppendLine("   B. Mengganggu status quo keseharian protagonis dan memaksa mereka mengambil keputusan yang mengubah arah hidupnya.");
                    sb.AppendLine("   C. Menjelaskan silsilah keluarga dan riwayat masa lalu tokoh secara kronologis.");
                    sb.AppendLine("   D. Menurunkan tensi ketegangan naratif agar alur cerita bergerak lebih santai.");
                    sb.AppendLine("   E. Memperkenalkan karakter figuran tanpa keterkaitan langsung dengan konflik inti.");
                    sb.Append("   *Kunci Jawaban: B (Fungsi struktural inciting incident sebagai pemantik kurva dramatik)");
                    break;

                case 2:
                    sb.AppendLine($"{nomor}. Karakteristik utama dialog cerita yang efektif dan memiliki subteks (subtext) yang kuat adalah ... ({poin} poin)");
                    sb.AppendLine("   A. Karakter secara gamblang menyatakan apa yang sedang mereka pikirkan dan rasakan tanpa ada yang disembunyikan.");
                    sb.AppendLine("   B. Terdapat jurang perbedaan antara makna literal kalimat yang diucapkan dengan motivasi batin tersembunyi yang dirasakan tokoh.");
                    sb.AppendLine("   C. Dialog dipenuhi dengan pemaparan latar belakang informasi yang panjang lebar (info-dumping).");
                    sb.AppendLine("   D. Seluruh karakter menggunakan pola diksi dan kosakata yang sama persis agar terdengar seragam.");
                    sb.AppendLine("   E. Dialog diucapkan tanpa jeda gerak tubuh (beats) atau reaksi fisik terhadap lawan bicara.");
                    sb.Append("   *Kunci Jawaban: B (Konsep subteks: makna terselubung di balik ujaran karakter)");
                    break;

                case 3:
                    sb.AppendLine($"{nomor}. Kelemahan mendasar yang terjadi ketika seorang penulis melakukan 'head-hopping' (berpindah sudut pandang secara acak dalam satu adegan) adalah ... ({poin} poin)");
                    sb.AppendLine("   A. Memperkaya perspektif pembaca sehingga konflik menjadi jauh lebih dramatis.");
                    sb.AppendLine("   B. Mengaburkan fokus psikologis dan merusak keintiman empati pembaca terhadap sudut pandang tokoh utama.");
                    sb.AppendLine("   C. Menjadikan cerita terlalu cepat mencapai titik penyelesaian (resolution).");
                    sb.AppendLine("   D. Mengharuskan penulis mengubah seluruh kerangka waktu cerita menjadi kilas balik.");
                    sb.AppendLine("   E. Mengurangi variasi latar tempat dalam satu babak cerita.");
                    sb.Append("   *Kunci Jawaban: B (Inkonsistensi POV mengaburkan empati dan kedekatan emosional pembaca)");
                    break;

                case 4:
                    sb.AppendLine($"{nomor}. Dalam pengembangan karakter, perbedaan krusial antara 'Want' (keinginan luar) dan 'Need' (kebutuhan dalam) tokoh adalah ... ({poin} poin)");
                    sb.AppendLine("   A. Want adalah tujuan eksternal yang disadari tokoh, sedangkan Need adalah pertumbuhan batin/kematangan emosional yang sesungguhnya ia butuhkan.");
                    sb.AppendLine("   B. Want ditentukan oleh narator, sedangkan Need ditentukan oleh karakter antagonis.");
                    sb.AppendLine("   C. Want selalu tercapai di babak pertama, sedangkan Need tidak pernah tercapai.");
                    sb.AppendLine("   D. Want dan Need merupakan istilah sinonim dalam penokohan fiksi.");
                    sb.AppendLine("   E. Need hanya berlaku untuk karakter antagonis, bukan protagonis.");
                    sb.Append("   *Kunci Jawaban: A (Dinamika Want vs Need sebagai penggerak busur karakter)");
                    break;

                case 5:
                    sb.AppendLine($"{nomor}. Ritme naratif yang seimbang antara 'Scene' (adegan aksi-konflik) dan 'Sequel' (reaksi-refleksi) berfungsi untuk ... ({poin} poin)");
                    sb.AppendLine("   A. Menghilangkan kebutuhan akan dialog antartokoh di sepanjang babak.");
                    sb.AppendLine("   B. Memberi ruang bagi pembaca untuk mencerna ketegangan emosional sebelum konflik baru dieskalasikan.");
                    sb.AppendLine("   C. Menghindari penggunaan transisi waktu di setiap pergantian bab.");
                    sb.AppendLine("   D. Memastikan cerita berakhir bahagia tanpa krisis moral.");
                    sb.AppendLine("   E. Memperbanyak deskripsi benda-benda mati di sekitar tokoh.");
                    sb.Append("   *Kunci Jawaban: B (Fungsi modulasi pacing naratif Scene dan Sequel)");
                    break;

                case 6:
                    sb.AppendLine($"{nomor}. Tujuan utama penerapan teknik 'trope subversion' (pemelintiran klise genre) dalam penulisan fiksi adalah ... ({poin} poin)");
                    sb.AppendLine("   A. Mematahkan ekspektasi pembaca terhadap formula cerita yang tertebak sehingga karya terasa segar dan bernilai sastra tinggi.");
                    sb.AppendLine("   B. Menghapus seluruh konvensi genre agar cerita tidak dapat diklasifikasikan ke dalam kategori manapun.");
                    sb.AppendLine("   C. Mengulang premis populer secara persis demi menjamin keberhasilan komersial.");
                    sb.AppendLine("   D. Menjadikan plot cerita tidak memiliki alur sebab-akibat yang masuk akal.");
                    sb.AppendLine("   E. Mengganti semua tokoh manusia dengan simbol-simbol abstrak.");
                    sb.Append("   *Kunci Jawaban: A (Subversi trope untuk menghindari klise dan memperkaya kebaruan estetik)");
                    break;

                case 7:
                    sb.AppendLine($"{nomor}. Pemanfaatan 'korelasi objektif' (objective correlative) dalam menggambarkan kesedihan tokoh fiksi dilakukan dengan cara ... ({poin} poin)");
                    sb.AppendLine("   A. Menyebutkan kata 'sedih' dan 'menangis' secara berulang di setiap paragraf.");
                    sb.AppendLine("   B. Menggambarkan objek fisik, cuaca, atau situasi indrawi konkret yang membangkitkan emosi kesedihan tanpa pernyataan emosi langsung.");
                    sb.AppendLine("   C. Menghentikan alur cerita dan memaparkan riwayat psikologi tokoh secara ilmiah.");
                    sb.AppendLine("   D. Mengalihkan sudut pandang cerita kepada narator serbatahu yang menghakimi tokoh.");
                    sb.AppendLine("   E. Mempercepat ritme adegan agar emosi tidak sempat dirasakan pembaca.");
                    sb.Append("   *Kunci Jawaban: B (Definisi korelasi objektif T.S. Eliot dalam penggambaran emosi)");
                    break;

                case 8:
                    sb.AppendLine($"{nomor}. Fungsi utama penyusunan Author's Craft Statement (pernyataan kepengarangan) dalam pembelajaran penulisan kreatif adalah ... ({poin} poin)");
                    sb.AppendLine("   A. Membela kesalahan teknis tata bahasa yang tidak sengaja dilakukan penulis.");
                    sb.AppendLine("   B. Mengartikulasikan pertanggungjawaban filosofis, pilihan stilistika, dan visi tematik atas karya yang dikembangkan.");
                    sb.AppendLine("   C. Menuliskan sinopsis promosi penjualan buku kepada agen penerbit.");
                    sb.AppendLine("   D. Menyalin teori penulisan dari buku teks tanpa mengaitkannya dengan naskah pribadi.");
                    sb.AppendLine("   E. Menilai karya penulis lain secara sepihak tanpa rubrik evaluasi.");
                    sb.Append("   *Kunci Jawaban: B (Refleksi kritis kepengarangan atas keputusan estetik dan tematik karya)");
                    break;

                case 9:
                    sb.AppendLine($"{nomor}. Fokus utama tahapan penyuntingan substantif (developmental editing) pada draf naskah fiksi adalah ... ({poin} poin)");
                    sb.AppendLine("   A. Memperbaiki kesalahan ejaan, tanda baca, dan tipografi halaman demi halaman.");
                    sb.AppendLine("   B. Mengevaluasi arsitektur makro cerita: kelogisan alur, konsistensi busur karakter, pacing, dan keutuhan tematik.");
                    sb.AppendLine("   C. Menentukan tata letak (layout) sampul dan jenis huruf cetak.");
                    sb.AppendLine("   D. Menghitung jumlah halaman agar sesuai dengan standar percetakan.");
                    sb.AppendLine("   E. Menghapus seluruh adegan aksi agar biaya produksi cetak lebih efisien.");
                    sb.Append("   *Kunci Jawaban: B (Cakupan penyuntingan substantif pada tataran makro struktur cerita)");
                    break;

                // Case 10 is the highest explicitly handled residue. Any step whose remainder is
                // above 10 skips the remaining cases and goes straight to the default branch.
                case 10:
                    sb.AppendLine($"{nomor}. Pemanfaatan narator yang tidak dapat dipercaya (unreliable narrator) bertujuan untuk ... ({poin} poin)");
                    sb.AppendLine("   A. Memancing pembaca menelusuri kontradiksi antara klaim subjektif narator dengan fakta peristiwa.");
                    sb.AppendLine("   B. Menjamin seluruh peristiwa naratif faktual 100%.");
                    sb.AppendLine("   C. Menghilangkan kebutuhan akan dialog tokoh.");
                    sb.AppendLine("   D. Memperpendek durasi cerita secara drastis.");
                    sb.AppendLine("   E. Mengganti konflik cerita dengan kuliah ilmiah.");
                    sb.Append("   *Kunci Jawaban: A (Unreliable narrator memaksa keterlibatan kritis pembaca)");
                    break;

                // Reached for residues 11 to 24 and for any negative remainder, which together
                // cover most of the 25 positions in the cycle. Its key, like the other variants,
                // is written into the rationale line by hand and is not derived from the options.
                default:
                    sb.AppendLine($"{nomor}. Prinsip 'Chekhov's Gun' dalam perancangan plot cerita menegaskan bahwa ... ({poin} poin)");
                    sb.AppendLine("   A. Setiap elemen dramatik yang diperkenalkan ke dalam cerita harus memiliki konsekuensi atau fungsi yang bermakna pada alur selanjutnya.");
                    sb.AppendLine("   B. Tokoh utama wajib memiliki senjata di adegan klimaks.");
                    sb.AppendLine("   C. Cerita harus selalu berlatar pedesaan Eropa Timur.");
                    sb.AppendLine("   D. Dialog tokoh harus menggunakan dialek baku tanpa kata serapan.");
                    sb.AppendLine("   E. Babak resolusi harus terjadi tepat di tengah-tengah buku.");
                    sb.Append("   *Kunci Jawaban: A (Hukum dramatik Chekhov: eliminasi elemen naratif yang tidak fungsional)");
                    break;
            }

            // TrimEnd removes any trailing whitespace, including line breaks, from the assembled
            // text. Every case finishes with Append, so in practice the returned string ends with
            // the rationale's closing parenthesis. The trim keeps that true if a case is later
            // written to end with AppendLine.
            return sb.ToString().TrimEnd();
        }

        /// <summary>
        /// Produces a generic problem-solving, evaluation, quality, ethics or OBE question whose
        /// stem names the course given as mk. Cases 0 to 6 have their own stems and every other
        /// stemStep value takes the default OBE rubric item. Output layout and trimming match the
        /// creative-writing generator, so callers can mix items from both methods in one list.
        /// </summary>
        private static string GenerateGeneralIndonesianItem(int nomor, int step, string topic, string mk, int poin)
        {
            StringBuilder sb = new StringBuilder();
            // Same modulo-25 cycle as the creative generator, but only residues 0 to 6 are
            // explicit. Residues 7 to 24, eighteen of the twenty-five, and any negative remainder
            // all produce the OBE rubric question. For example, step 32 gives 7 and step 50 gives
            // 0, which yields the root-cause diagnosis question.
            int stemStep = step % 25;

            switch (stemStep)
            {
                case 0:
                    // mk is interpolated directly into the stem. A null mk renders as an empty
                    // string, leaving a gap such as "pada ," in the sentence instead of throwing.
                    // Braces or line breaks inside mk are copied into the stem as they are.
                    sb.AppendLine($"{nomor}. Dalam pendekatan berbasis pemecahan masalah kontekstual pada {mk}, langkah diagnostik awal yang wajib dilakukan adalah ... ({poin} poin)");
                    // In every case of this method the correct option is placed at A, and each key
                    // line names A. Moving the correct answer to another letter requires changing
                    // both the option order and the key text.
                    sb.AppendLine("   A. Melakukan identifikasi akar masalah dan dekomposisi data situasi secara sistematis sebelum merumuskan solusi.");
                    sb.AppendLine("   B. Langsung mengeksekusi tindakan korektif tanpa mengumpulkan data pendukung.");
                    sb.AppendLine("   C. Meniru solusi organisasi lain secara mentah tanpa penyesuaian konteks.");
                    sb.AppendLine("   D. Mengabaikan masukan dari para pemangku kepentingan di lapangan.");
                    sb.AppendLine("   E. Menunda penanganan hingga seluruh dampak risiko meluas.");
                    sb.Append("   *Kunci Jawaban: A (Prinsip diagnosis akar masalah sebelum perumusan strategi intervensi)");
                    break;
                case 1:
                    sb.AppendLine($"{nomor}. Kriteria utama sebuah instrumen evaluasi mutu yang andal dan valid pada domain {mk} adalah ... ({poin} poin)");
                    sb.AppendLine("   A. Menggunakan tolok ukur objektif dan terukur yang selaras dengan capaian pembelajaran (OBE).");
                    sb.AppendLine("   B. Didasarkan sepenuhnya pada opini intuitif penilai tanpa rubrik baku.");
                    sb.AppendLine("   C. Kriteria penilaian diubah-ubah setelah luaran proyek selesai dikerjakan.");
                    sb.AppendLine("   D. Mengabaikan standar operasional prosedur yang berlaku di industri.");
                    sb.AppendLine("   E. Hanya mengukur aspek hafalan teori tanpa menilai kemampuan aplikasi praktis.");
                    sb.Append("   *Kunci Jawaban: A (Karakteristik instrumen evaluasi OBE: terukur, objektif, dan selaras)");
                    break;
                case 2:
                    // This is the only stem in either generator that uses topic. For every other
                    // residue, the topic value has no effect on the returned text.
                    sb.AppendLine($"{nomor}. Dalam merancang skema solusi terintegrasi terkait {topic}, keselarasan antarkomponen bertujuan untuk ... ({poin} poin)");
                    sb.AppendLine("   A. Memastikan setiap elemen intervensi saling mendukung dan menghasilkan dampak kinerja yang berkelanjutan.");
                    sb.AppendLine("   B. Membiarkan setiap bagian bekerja secara terisolasi (silo).");
                    sb.AppendLine("   C. Menghabiskan alokasi sumber daya pada program-program non-prioritas.");
                    sb.AppendLine("   D. Menghilangkan pembagian tanggung jawab kerja tim pelaksana.");
                    sb.AppendLine("   E. Menurunkan standar mutu luaran agar mudah diselesaikan tepat waktu.");
                    sb.Append("   *Kunci Jawaban: A (Sinergi komponen solusi dalam pendekatan sistem terpadu)");
                    break;
                case 3:
                    // The stem takes mk as the field of the innovation. The options are fixed, so
                    // the wording of all five choices is the same whatever course is passed.
                    sb.AppendLine($"{nomor}. Risiko kritis yang timbul jika sebuah inovasi di bidang {mk} diterapkan tanpa melalui uji coba (pilot test) adalah ... ({poin} poin)");
                    sb.AppendLine("   A. Munculnya kendala teknis tak terduga, resistensi pengguna, dan pemborosan investasi sumber daya.");
                    sb.AppendLine("   B. Keberhasilan implementasi yang berlangsung terlalu cepat dan tanpa hambatan.");
                    sb.AppendLine("   C. Tercapainya seluruh indikator kinerja sebelum jadwal yang direncanakan.");
                    sb.AppendLine("   D. Hilangnya kebutuhan akan pelatihan bagi para pengguna akhir.");
                    sb.AppendLine("   E. Penurunan risiko operasional secara otomatis.");
                    sb.Append("   *Kunci Jawaban: A (Mitigasi risiko melalui tahapan validasi dan pilot testing)");
                    break;
                case 4:
                    // Stems in cases 3 to 6 all follow the same pattern: the course name is
                    // interpolated, the point value is appended at the end, and five fixed options
                    // follow with A as the correct one.
                    sb.AppendLine($"{nomor}. Upaya peningkatan mutu berkelanjutan (continuous improvement) pada implementasi {mk} paling efektif dilakukan melalui ... ({poin} poin)");
                    sb.AppendLine("   A. Penerapan siklus evaluasi berkala, audit kinerja berbasis data, dan perbaikan berkesinambungan.");
                    sb.AppendLine("   B. Mempertahankan prosedur lama tanpa pernah melakukan peninjauan efektivitas.");
                    sb.AppendLine("   C. Menolak setiap saran perubahan dan kritik dari pengguna layanan.");
                    sb.AppendLine("   D. Membatasi transparansi informasi capaian mutu kepada publik.");
                    sb.AppendLine("   E. Mengganti seluruh sistem operasional setiap bulan tanpa evaluasi komprehensif.");
                    sb.Append("   *Kunci Jawaban: A (Penerapan siklus PDCA dalam continuous quality improvement)");
                    break;
                case 5:
                    sb.AppendLine($"{nomor}. Dalam mengintegrasikan data kuantitatif dan kualitatif untuk menyelesaikan permasalahan pada {mk}, analis wajib ... ({poin} poin)");
                    sb.AppendLine("   A. Menerapkan triangulasi metode guna memvalidasi keabsahan temuan dari berbagai sudut pandang.");
                    sb.AppendLine("   B. Mengabaikan umpan balik kualitatif demi memaksakan angka statistik.");
                    sb.AppendLine("   C. Mengubah data lapangan agar sesuai dengan asumsi awal pembuat kebijakan.");
                    sb.AppendLine("   D. Mengambil sampel secara acak tanpa memperhatikan keterwakilan populasi.");
                    sb.AppendLine("   E. Menghentikan pengumpulan data saat hipotesis pertama terlihat terpenuhi.");
                    sb.Append("   *Kunci Jawaban: A (Standar metodologis: triangulasi data menjamin validitas temuan)");
                    break;
                case 6:
                    sb.AppendLine($"{nomor}. Penerapan etika profesi dan integritas akademik dalam disiplin {mk} mengharuskan tenaga ahli untuk ... ({poin} poin)");
                    sb.AppendLine("   A. Menjunjung tinggi transparansi, akuntabilitas publik, dan kejujuran ilmiah di atas kepentingan personal.");
                    sb.AppendLine("   B. Menyembunyikan deviasi teknis agar citra lembaga tetap terjaga.");
                    sb.AppendLine("   C. Menyerahkan sepenuhnya tanggung jawab keselamatan kepada pihak ketiga.");
                    sb.AppendLine("   D. Mengabaikan potensi konflik kepentingan selama mendatangkan keuntungan finansial.");
                    sb.AppendLine("   E. Mempublikasikan data tanpa melalui proses verifikasi kelayakan etik.");
                    sb.Append("   *Kunci Jawaban: A (Etika profesi: integritas, transparansi, dan tanggung jawab publik)");
                    break;
                // Covers residue 7 onward and negative remainders. Because this branch handles
                // most of the cycle, a run of consecutive steps from 7 to 24 yields eighteen
                // identical OBE rubric items that differ only in number, course name and points.
                default:
                    sb.AppendLine($"{nomor}. Dalam implementasi Outcome-Based Education (OBE) pada mata kuliah {mk}, tujuan utama perancangan rubrik penilaian adalah ... ({poin} poin)");
                    sb.AppendLine("   A. Mengukur tingkat ketercapaian kompetensi mahasiswa secara transparan, berkeadilan, dan autentik.");
                    sb.AppendLine("   B. Memperingkat mahasiswa ke dalam kurva normal tanpa mempertimbangkan standar kompetensi.");
                    sb.AppendLine("   C. Menguji daya ingat terhadap teks buku secara harfiah.");
                    sb.AppendLine("   D. Menyeragamkan nilai seluruh mahasiswa agar lulus tepat waktu.");
                    sb.AppendLine("   E. Menghindari pemberian umpan balik konstruktif.");
                    sb.Append("   *Kunci Jawaban: A (Filosofi asesmen OBE: penilaian autentik berbasis kriteria capaian)");
                    break;
            }

            // Same trimming as the creative generator. The result has no trailing newline, and its
            // last line is always this item's key and rationale.
            return sb.ToString().TrimEnd();
        }
    }
}
