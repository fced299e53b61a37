/*
 * Holds all the content of one course plan, the RPS. This covers course identity and staff,
 * description, thresholds, references and media. It also covers the CPL and CPMK lists, options
 * for generating assignments, quizzes, exams and language, and the lists of study material, weeks,
 * assignments, rubrics and assessment weights. The constructor fills sample values for a single
 * course and creates every list empty. RpsPackage wraps an RpsData together with a NaskahSoalData
 * under a type marker, a version, an export time and a machine name, so both can be stored or
 * exchanged as one unit.
 */
using System;
using System.Collections.Generic;

namespace RpsObeGenerator
{
    public class RpsData
    {
        public string PerguruanTinggi { get; set; }
        public string Fakultas { get; set; }
        public string ProgramStudi { get; set; }
        public string NamaMK { get; set; }
        public string KodeMK { get; set; }
        public string RumpunMK { get; set; }
        /// <summary>
        /// Number of credit units, stored as an integer; the default is 2.
        /// </summary>
        public int BobotSKS { get; set; }
        public int Semester { get; set; }
        /// <summary>
        /// Stored as preformatted text, not as a DateTime, so it is shown exactly as entered.
        /// </summary>
        public string TanggalRevisi { get; set; }
        public string DosenPengembang { get; set; }
        public string NidnPengembang { get; set; }
        public string KoordinatorRmk { get; set; }
        public string NidnKoordinator { get; set; }
        public string Kaprodi { get; set; }
        public string NidnKaprodi { get; set; }
        public string DeskripsiMK { get; set; }
        public string MataKuliahSyarat { get; set; }
        public string DosenPengampu { get; set; }
        public string TeamTeaching { get; set; }
        public string AmbangMahasiswa { get; set; }
        public string AmbangMataKuliah { get; set; }
        /// <summary>
        /// Each entry is a full citation string, with its tag in brackets at the start of the text.
        /// </summary>
        public List<string> PustakaUtama { get; set; }
        public List<string> PustakaPendukung { get; set; }
        public string MediaSoftware { get; set; }
        public string MediaHardware { get; set; }
        public List<CplItem> CplList { get; set; }
        public List<CpmkItem> CpmkList { get; set; }

        /// <summary>
        /// Generation options: the number of assignments to target, whether to add a quiz, and a
        /// syllabus language code that defaults to "ID".
        /// </summary>
        public int TargetJumlahTugas { get; set; }
        public bool SertakanKuis { get; set; }
        public string BahasaSilabus { get; set; }

        /// <summary>
        /// Model codes held as plain strings such as "UJIAN_TULIS", "PROYEK" and "CASE_PROJECT";
        /// whatever reads them must match these exact spellings.
        /// </summary>
        public string ModelUts { get; set; }
        public string ModelUas { get; set; }
        public string ModelTugas { get; set; }

        public List<string> BahanKajianList { get; set; }
        public List<MingguItem> MingguList { get; set; }
        public List<TugasItem> TugasList { get; set; }

        public List<RubrikItem> RubrikList { get; set; }
        public List<BobotItem> BobotPenilaianList { get; set; }

        /// <summary>
        /// Sets sample values so a new instance can be shown or edited right away instead of
        /// starting blank.
        /// </summary>
        public RpsData()
        {
            PerguruanTinggi = "Perguruan Tinggi";
            Fakultas = "Fakultas";
            ProgramStudi = "Program Studi";
            NamaMK = "Creative Writing*Lit";
            KodeMK = "PS227206";
            RumpunMK = "Peminatan Sastra";
            BobotSKS = 2;
            Semester = 7;
            // Format d/M/yyyy drops leading zeros, so day 5 of month 3 gives 5/3 followed by the
            // four-digit year. The "/" is replaced by the current culture's date separator.
            TanggalRevisi = DateTime.Now.ToString("d/M/yyyy");
            DosenPengembang = "Dian Pratama, M.Pd.";
            NidnPengembang = "0000000000";
            KoordinatorRmk = "Rudi Hartono, Ph.D";
            NidnKoordinator = "-";
            Kaprodi = "Dian Pratama, M.Pd.";
            NidnKaprodi = "0000000000";
            DeskripsiMK = "Mata kuliah peminatan sastra yang mengembangkan kemampuan mencipta dan menyunting karya berbahasa Inggris sesuai brief, audiens dan konteks budaya. Mahasiswa mengolah gagasan, membangun suara, karakter, alur dan citraan, lalu menulis fiksi pendek, puisi serta nonfiksi kreatif. Pembelajaran berbentuk lokakarya: membaca sebagai penulis, menyusun draf, memberi umpan balik, merevisi dan mengkurasi portofolio individual yang menunjukkan proses serta mutu karya.";
            MataKuliahSyarat = "Mengikuti ketentuan prodi. Kesiapan yang dianjurkan: Narrative and Descriptive Writing, Prose, Poetry dan kemampuan menyunting teks bahasa Inggris.";
            DosenPengampu = "[Diisi sesuai SK penugasan dosen pengampu]";
            TeamTeaching = "[Diisi bila menggunakan team teaching]";
            AmbangMahasiswa = "Nilai mata kuliah minimal 70/100. Target penguasaan setiap CPMK minimal 70/100.";
            AmbangMataKuliah = "Minimal 70% mahasiswa mencapai nilai 70/100 sesuai template RPS. Pada titik M, target CPL program: ≥75% mahasiswa mencapai tingkat rubrik 3 atau 4, dihitung terpisah dari kelulusan mata kuliah.";

            // The citation strings carry their own [U…] and [P…] tags, so numbering lives in the
            // text and not in the list position.
            PustakaUtama = new List<string>
            {
                "[U1] Morley, D. (2007). The Cambridge Introduction to Creative Writing. Cambridge University Press.",
                "[U2] Dev, A. N., Marwah, A., & Pal, S. (2009). Creative writing: A beginner's manual. Pearson Longman."
            };
            PustakaPendukung = new List<string>
            {
                "[P1] Purdue Online Writing Lab. Creative Writing: Fiction, Poetry, dan Creative Nonfiction. owl.purdue.edu",
                "[P2] Kumpulan karya sastra dan artikel rujukan pilihan dosen yang relevan dengan RPS."
            };

            MediaSoftware = "LMS Edlink/Moodle, Google Docs / Microsoft Word dengan Track Changes & Comments, folder portofolio cloud.";
            MediaHardware = "Laptop/Komputer, LCD Proyektor, naskah cetak.";

            TargetJumlahTugas = 3;
            SertakanKuis = true;
            BahasaSilabus = "ID";
            TargetJumlahTugas = 3;
            SertakanKuis = true;
            BahasaSilabus = "ID";
            ModelUts = "UJIAN_TULIS";
            ModelUas = "PROYEK";
            ModelTugas = "CASE_PROJECT";

            // Every list starts empty rather than null, so callers can add items or loop over them
            // at once; the public setters can still replace them.
            CplList = new List<CplItem>();
            CpmkList = new List<CpmkItem>();
            BahanKajianList = new List<string>();
            MingguList = new List<MingguItem>();
            TugasList = new List<TugasItem>();
            RubrikList = new List<RubrikItem>();
            BobotPenilaianList = new List<BobotItem>();
        }
    }

    /// <summary>
    /// Envelope for exporting a course plan together with its question script.
    /// </summary>
    public class RpsPackage
    {
        /// <summary>
        /// FileType and Version identify the package so a reader can tell it apart from other
        /// content.
        /// </summary>
        public string FileType { get; set; }
        public string Version { get; set; }
        public DateTime ExportedAt { get; set; }
        public string MachineName { get; set; }
        public string Summary { get; set; }

        /// <summary>
        /// The constructor leaves both payloads null; the caller must assign them.
        /// </summary>
        public RpsData RpsData { get; set; }
        public NaskahSoalData NaskahSoal { get; set; }

        public RpsPackage()
        {
            FileType = "RPS_OBE_PACKAGE";
            Version = "2.0";
            // Set when the object is built, not when it is written out, so it records construction
            // time.
            ExportedAt = DateTime.Now;
            // Records the name of the computer that created the package.
            MachineName = Environment.MachineName;
        }
    }
}
