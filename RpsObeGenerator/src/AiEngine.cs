/*
 * Fills an RpsData course plan with generated content: learning outcomes, sixteen weekly topics,
 * reference and media text, grade weights, a 16-week schedule, tasks and rubrics. This content
 * comes either from fixed templates chosen by keywords in the course name or from a JSON reply
 * returned by a language model. GenerateAll is the template path. It first makes sure CplList and
 * CpmkList exist, because the weights, weeks, tasks and rubrics all read CPMK codes, and it sets
 * BahanKajianList before the schedule, because generic weeks take their topics from it. LoadPreset
 * fills course fields for a named preset and then runs GenerateAll. The model path is
 * BuildPromptForCourse, then CallAiApi (which picks an HTTP backend by the key), then
 * ParseAndApplyAiResponse, which copies the reply into the plan and rebuilds the schedule and
 * weights.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RpsObeGenerator
{
    /// <summary>
    /// The class is static and has no fields, so all state lives in the RpsData a caller passes in
    /// or in the lists these methods return. Most content is selected by lower-cased substring
    /// tests on the course name. Each generator writes out its own keyword list instead of sharing
    /// one, so a name can fall into different domains in different generators: "Algoritma" counts
    /// as technical in GenerateDeskripsiMK but not in GenerateDomainPustakaUtama.
    /// </summary>
    public static class AiEngine
    {
        /// <summary>
        /// Rebuilds the plan's generated sections in place. EnsureCplCpmk must run first because
        /// GenerateBobotPenilaian, GenerateMingguList and the task and rubric builders all read
        /// CpmkList. BahanKajianList must be assigned before GenerateMingguList because
        /// non-creative-writing weeks take their topics from it. User-entered description,
        /// references and media are kept in some cases and overwritten in others; BahanKajianList
        /// and the weight, week, task and rubric lists are always overwritten.
        /// </summary>
        public static void GenerateAll(RpsData rps)
        {
            // A null plan is ignored without raising, so the caller gets no sign that nothing was
            // generated.
            if (rps == null) return;

            // 1. Ensure CPL & CPMK exists
            EnsureCplCpmk(rps);

            // 2. Jam Kualifikasi (counted in GenerateMingguList(rps))
            int sks = rps.BobotSKS > 0 ? rps.BobotSKS : 2;

            // An empty or whitespace name falls back to "Creative Writing", which also makes
            // IsCreativeWritingCourse true, so an unnamed plan gets the fixed creative-writing
            // content. rps.NamaMK itself stays empty. EnsureCplCpmk and
            // GenerateMingguList(RpsData) apply the same fallback, which keeps their decisions in
            // step with this one.
            string mkName = string.IsNullOrWhiteSpace(rps.NamaMK) ? "Creative Writing" : rps.NamaMK;
            // Decided once and reused for both the content branch here and the task and rubric
            // branch further down, so both halves of the plan come from the same template family.
            bool isCw = IsCreativeWritingCourse(mkName);

            // Creative-writing plans get fixed content. The 16 topics, both reference lists and
            // both media strings are replaced unconditionally, while DeskripsiMK is left exactly
            // as it is.
            if (isCw)
            {
                // Exactly 16 entries, one per week: entry 8 is the UTS topic and entry 16 the UAS
                // topic. The creative-writing branch of GenerateMingguList writes its own week
                // texts and does not read this list, so these strings mainly feed output that
                // lists topics directly.
                rps.BahanKajianList = new List<string>
                {
                    "Writing Process, Creative Brief & Penulisan Kreatif Beretika",
                    "Reading as a Writer, Ideation & Eksplorasi Genre Sastra",
                    "Voice, Narrative Tone, dan Konsistensi Point of View (POV)",
                    "Prinsip Showing vs Telling & Karakterisasi Fiksi Mikro (Tugas 1)",
                    "Plot Architecture, Three-Act Structure & Konflik Naratif",
                    "Scene Construction, Dialog Realistis & Pacing Cerita",
                    "Lokakarya Fiksi (Fiction Workshop) & Telaah Kritis Sejawat",
                    "UTS: Evaluasi Naskah Cerpen & Pertanggungjawaban Creative Brief",
                    "Poetic Craft: Citraan Indrawi (Imagery), Metafora & Simbolisme",
                    "Bentuk Puitika, Ritme, Enjambment & Pemenggalan Baris (Tugas 2)",
                    "Creative Nonfiction (CNF): Memoir, Personal Essay & Etika Fakta",
                    "Presentasi Multi-Genre, Public Reading & Resonansi Makna",
                    "Sintesis Umpan Balik & Penyuntingan Makro (Developmental Editing)",
                    "Penyuntingan Mikro (Line Editing, Proofreading & Aksesibilitas) (Tugas 3)",
                    "Kurasi Portofolio Final, Jejak Revisi & Author's Statement",
                    "UAS: Evaluasi Portofolio Penulisan Kreatif Tiga Genre & Oral Defense"
                };
                // The [U1] and [U2] tags at the start of each entry are the labels the fixed week
                // and task texts cite (for example "[U1; P1]"), so changing a tag here means
                // changing those texts as well.
                rps.PustakaUtama = new List<string>
                {
                    "[U1] Morley, D. (2007). The Cambridge Introduction to Creative Writing. Cambridge: Cambridge University Press.",
                    "[U2] Dev, A. N., Marwah, A., & Pal, S. (2009). Creative Writing: A Beginner's Manual. New Delhi: Pearson Longman."
                };
                rps.PustakaPendukung = new List<string>
                {
                    "[P1] Purdue Online Writing Lab. (2026). Creative Writing: Fiction, Poetry, and Creative Nonfiction. owl.purdue.edu.",
                    "[P2] Antologi Cerpen, Puisi Kontemporer, dan Esai Personal Pilihan Dosen Pengampu."
                };
                // This text contains "track changes & comments", which the other branch treats as
                // a marker. If the course is later renamed to a non-writing course, the next run
                // replaces this media string with a domain one.
                rps.MediaSoftware = "LMS Edlink/Moodle, Google Docs / Microsoft Word dengan Track Changes & Comments, folder portofolio cloud.";
                // Likewise contains "naskah cetak untuk lokakarya", the phrase the
                // non-creative-writing branch looks for before replacing MediaHardware.
                rps.MediaHardware = "Laptop/Komputer, LCD Proyektor, Naskah Cetak untuk Lokakarya.";
            }
            else
            {
                // Replace old or generic Sastra descriptions with domain-specific dynamic descriptions
                if (string.IsNullOrWhiteSpace(rps.DeskripsiMK) || rps.DeskripsiMK.ToLower().Contains("peminatan sastra") || rps.DeskripsiMK.ToLower().Contains("creative writing"))
                {
                    // Reached only when the description is blank or, after lower-casing, contains
                    // "peminatan sastra" or "creative writing". The creative-writing preset's
                    // description contains the first phrase, so switching such a plan to another
                    // course refreshes it; any other user-written description is kept.
                    rps.DeskripsiMK = GenerateDeskripsiMK(mkName, rps.ProgramStudi, sks, rps.Semester);
                }

                // Populate 16 dynamic topics
                rps.BahanKajianList = GenerateGenericBahanKajian(mkName);

                // Populate dynamic pustaka & media if empty or referencing sastra
                if (rps.PustakaUtama == null || rps.PustakaUtama.Count == 0 || ContainsSastraPustaka(rps.PustakaUtama))
                    rps.PustakaUtama = GenerateDomainPustakaUtama(mkName);
                // Each reference list is replaced when it is null or empty, or when any entry
                // mentions "morley", "creative writing" or "sastra". A list that mixes one
                // leftover creative-writing entry with user entries is therefore replaced as a
                // whole.
                if (rps.PustakaPendukung == null || rps.PustakaPendukung.Count == 0 || ContainsSastraPustaka(rps.PustakaPendukung))
                    rps.PustakaPendukung = GenerateDomainPustakaPendukung(mkName);

                // Media strings are replaced only when blank or still holding the marker phrases
                // written by the creative-writing branch; text a user wrote is kept.
                if (string.IsNullOrWhiteSpace(rps.MediaSoftware) || rps.MediaSoftware.ToLower().Contains("track changes & comments"))
                    rps.MediaSoftware = GenerateDomainMediaSoftware(mkName);
                // Same rule for hardware: blank, or still carrying the creative-writing workshop
                // phrase, means the domain default is written.
                if (string.IsNullOrWhiteSpace(rps.MediaHardware) || rps.MediaHardware.ToLower().Contains("naskah cetak untuk lokakarya"))
                    rps.MediaHardware = GenerateDomainMediaHardware(mkName);
            }

            // Zero or a negative TargetJumlahTugas means "not set" and becomes 3.
            // GenerateMingguList(RpsData), BuildPromptForCourse and ParseAndApplyAiResponse use
            // the same default, so every section agrees on the task count.
            int targetTugas = rps.TargetJumlahTugas > 0 ? rps.TargetJumlahTugas : 3;
            // The quiz flag decides both whether a 10-point quiz component exists in the weights
            // and whether weeks 7 and 14 carry quizzes in the generic schedule.
            // GenerateMingguList(RpsData) reads the same field, so the two stay consistent.
            bool sertakanKuis = rps.SertakanKuis;

            // 4. Bobot Penilaian
            rps.BobotPenilaianList = GenerateBobotPenilaian(rps.CpmkList, targetTugas, sertakanKuis);

            // 5. 16 Minggu Schedule
            rps.MingguList = GenerateMingguList(rps);

            // 6. Tugas List
            if (isCw)
            {
                // The creative-writing builders do not read ModelUts or ModelUas; their exam
                // weeks, tasks and rubrics are fixed texts. targetTugas still limits how many of
                // the five fixed tasks are emitted, but the rubric list always covers three tasks
                // plus UTS and UAS.
                rps.TugasList = GenerateCreativeWritingTugasList(rps.CpmkList, targetTugas);
                rps.RubrikList = GenerateCreativeWritingRubrikList(rps.CpmkList);
            }
            else
            {
                // Generic tasks put the course name into each title and description. Their CPMK
                // codes fall back to the previous code when the plan has fewer than three CPMK.
                rps.TugasList = GenerateGenericTugasList(mkName, rps.CpmkList, targetTugas);
                // Generic rubrics depend on ModelUts and ModelUas, the same values the schedule
                // uses for weeks 8 and 16, so the exam rubric rows and the exam weeks describe the
                // same assessment form.
                rps.RubrikList = GenerateGenericRubrikList(mkName, rps.CpmkList, targetTugas, rps.ModelUts, rps.ModelUas);
            }
        }

        /// <summary>
        /// Returns true when the list is null or empty, or when any entry mentions a
        /// creative-writing marker after lower-casing. GenerateAll reads true as "replace this
        /// list". An entry such as "[U1] Morley, D. ..." matches on "morley".
        /// </summary>
        private static bool ContainsSastraPustaka(List<string> list)
        {
            if (list == null || list.Count == 0) return true;
            foreach (string p in list)
            {
                // Each entry is lower-cased before matching, so capitalisation never matters. The
                // test is a plain substring search, so a book title containing "creative writing"
                // anywhere also counts.
                if (p.ToLower().Contains("morley") || p.ToLower().Contains("creative writing") || p.ToLower().Contains("sastra"))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Reports whether any CPL description contains one of three phrases. Unlike
        /// ContainsSastraPustaka, a null or empty list gives false, and entries with a null
        /// Deskripsi are skipped.
        /// </summary>
        private static bool ContainsSastraCpl(List<CplItem> list)
        {
            if (list == null || list.Count == 0) return false;
            foreach (var c in list)
            {
                if (c.Deskripsi != null && (c.Deskripsi.ToLower().Contains("karya sastra") || c.Deskripsi.ToLower().Contains("pembacaan dekat") || c.Deskripsi.ToLower().Contains("fiksi")))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Same shape as ContainsSastraCpl but with its own phrase set: "karya sastra", "close
        /// reading", "fiksi" and "puisi". A null or empty list again gives false.
        /// </summary>
        private static bool ContainsSastraCpmk(List<CpmkItem> list)
        {
            if (list == null || list.Count == 0) return false;
            foreach (var c in list)
            {
                if (c.Deskripsi != null && (c.Deskripsi.ToLower().Contains("karya sastra") || c.Deskripsi.ToLower().Contains("close reading") || c.Deskripsi.ToLower().Contains("fiksi") || c.Deskripsi.ToLower().Contains("puisi")))
                    return true;
            }
            return false;
        }

        // ==========================================
        // Dynamic Domain RPS Generators
        // ==========================================
        private static string GenerateDeskripsiMK(string mk, string prodi, int sks, int semester)
        {
            // Three keyword flags are computed against the lower-cased name, and more than one can
            // be true. The if-chain resolves overlaps by testing technology first, then law, then
            // business. For example, "Sistem Informasi Manajemen" sets isTI through "sistem" and
            // isBisnis through "manajemen", and gets the technology description.
            bool isTI = mk.ToLower().Contains("informatika") || mk.ToLower().Contains("web") || mk.ToLower().Contains("komputer") || mk.ToLower().Contains("data") || mk.ToLower().Contains("sistem") || mk.ToLower().Contains("software") || mk.ToLower().Contains("algoritma");
            bool isBisnis = mk.ToLower().Contains("manajemen") || mk.ToLower().Contains("bisnis") || mk.ToLower().Contains("pemasaran") || mk.ToLower().Contains("ekonomi") || mk.ToLower().Contains("marketing");
            bool isHukum = mk.ToLower().Contains("hukum") || mk.ToLower().Contains("pidana") || mk.ToLower().Contains("perdata") || mk.ToLower().Contains("konstitusi");

            // Each branch returns a single paragraph with the course name inserted through
            // string.Format, as written, not lower-cased.
            if (isTI)
            {
                return string.Format("Mata kuliah keahlian dalam bidang {0} yang membekali mahasiswa kemampuan merancang, membangun, dan menyebarkan solusi teknologi informasi modern. Mahasiswa mendalami arsitektur sistem, metodologi pengembangan perangkat lunak, integrasi basis data, standar keamanan industri, serta pengujian sistem berbasis luaran (Outcome-Based Education).", mk);
            }
            else if (isHukum)
            {
                return string.Format("Mata kuliah keahlian hukum yang mengkaji asas, norma, asas keadilan, serta peraturan perundang-undangan positif dalam bidang {0}. Mahasiswa dilatih menganalisis kasus hukum konkret, melakukan legal audit, menyusun dokumen/kontrak hukum (legal drafting), serta mengemukakan argumentasi yuridis komprehensif.", mk);
            }
            else if (isBisnis)
            {
                return string.Format("Mata kuliah keahlian yang mengkaji strategi dan tata kelola dalam bidang {0}. Mahasiswa menganalisis dinamika pasar, perumusan keputusan strategis, analisis data kinerja, serta implementasi rencana aksi manajerial berbasis studi kasus industri nyata dan etika bisnis berkelanjutan.", mk);
            }
            else
            {
                // Fallback for names that match none of the three keyword sets.
                return string.Format("Mata kuliah keahlian {0} yang membekali mahasiswa dengan penguasaan konsep teoretis mendalam, metodologi analisis, perancangan solusi aplikatif, serta evaluasi komprehensif. Pembelajaran dirancang berbasis luaran (OBE) melalui pendekatan studi kasus, pemecahan masalah kontekstual, dan penyusunan portofolio karya profesional.", mk);
            }
        }

        /// <summary>
        /// Returns two new entries tagged [U1] and [U2] for the course domain. The technology test
        /// here uses only four keywords (no "sistem", "software" or "algoritma") and the law test
        /// only "hukum", so the domain picked can differ from GenerateDeskripsiMK's for the same
        /// name. The tags matter because the week texts cite sources by these labels.
        /// </summary>
        private static List<string> GenerateDomainPustakaUtama(string mk)
        {
            bool isTI = mk.ToLower().Contains("informatika") || mk.ToLower().Contains("web") || mk.ToLower().Contains("komputer") || mk.ToLower().Contains("data");
            bool isBisnis = mk.ToLower().Contains("manajemen") || mk.ToLower().Contains("bisnis") || mk.ToLower().Contains("pemasaran");
            bool isHukum = mk.ToLower().Contains("hukum");

            // Same order as the description generator, technology before law before business:
            // "Hukum Data" resolves to technology because "data" is tested first.
            if (isTI)
            {
                return new List<string>
                {
                    "[U1] Pressman, R. S., & Maxim, B. R. (2020). Software Engineering: A Practitioner's Approach (9th ed.). McGraw-Hill Education.",
                    "[U2] Tanenbaum, A. S., & Wetherall, D. J. (2021). Modern Computing Architecture & Web Engineering Systems. Pearson Education."
                };
            }
            else if (isHukum)
            {
                return new List<string>
                {
                    "[U1] Subekti, R. (2022). Hukum Perjanjian dan Asas-Asas Hukum Bisnis Modern. Jakarta: Intermasa.",
                    "[U2] Fuady, Munir. (2023). Pengantar Hukum Bisnis: Menata Bisnis Modern di Era Global. Bandung: Citra Aditya Bakti."
                };
            }
            else if (isBisnis)
            {
                return new List<string>
                {
                    "[U1] Kotler, P., Keller, K. L., & Chernev, A. (2022). Marketing Management (16th ed.). Pearson Education.",
                    "[U2] Wheelen, T. L., Hunger, J. D., & Hoffman, A. N. (2021). Strategic Management and Business Policy. Pearson."
                };
            }
            else
            {
                // The generic entries embed the course name, so their text follows the name.
                // GenerateAll only calls this when the existing list is empty or matched a
                // creative-writing marker, so a rename alone does not refresh them.
                return new List<string>
                {
                    string.Format("[U1] Buku Teks Utama {0}. (2024). Teori Komprehensif dan Aplikasi Praktis. Mitra Wacana Media.", mk),
                    string.Format("[U2] Panduan Standar Keilmuan {0}. (2023). Pendekatan Outcome-Based Education (OBE). Penerbit Salemba.", mk)
                };
            }
        }

        /// <summary>
        /// Uses the same domain tests as GenerateDomainPustakaUtama and produces [P1] and [P2]
        /// entries. Each call returns a new list, so two plans never share a list instance.
        /// </summary>
        private static List<string> GenerateDomainPustakaPendukung(string mk)
        {
            bool isTI = mk.ToLower().Contains("informatika") || mk.ToLower().Contains("web") || mk.ToLower().Contains("komputer") || mk.ToLower().Contains("data");
            bool isBisnis = mk.ToLower().Contains("manajemen") || mk.ToLower().Contains("bisnis") || mk.ToLower().Contains("pemasaran");
            bool isHukum = mk.ToLower().Contains("hukum");

            if (isTI)
            {
                return new List<string>
                {
                    "[P1] IEEE Transactions on Software Engineering & ACM Digital Library (Riset Mutakhir 2022-2026).",
                    "[P2] Dokumentasi resmi standar industri, RFC protokol, repositori open-source GitHub, dan best practices OWASP."
                };
            }
            else if (isHukum)
            {
                return new List<string>
                {
                    "[P1] Jurnal Hukum Ius Quia Iustum & Jurnal Legistasi Indonesia (2022-2026).",
                    "[P2] Kumpulan Putusan Mahkamah Agung RI, Database Peraturan JDIHN, dan Konvensi Internasional Terkait."
                };
            }
            else if (isBisnis)
            {
                return new List<string>
                {
                    "[P1] Harvard Business Review & Jurnal Riset Manajemen Bisnis Indonesia (2022-2026).",
                    "[P2] Laporan Industri Global, Studi Kasus Perusahaan Terbuka (BEI), dan Data Riset Pasar Digital."
                };
            }
            else
            {
                // The first generic entry embeds the course name; the second is fixed text.
                return new List<string>
                {
                    string.Format("[P1] Jurnal Ilmiah Nasional Terakreditasi SINTA & Internasional Bereputasi Bidang {0} (2022-2026).", mk),
                    "[P2] Kumpulan studi kasus empiris industri, monograf riset, dan standar operasional profesional."
                };
            }
        }

        /// <summary>
        /// Returns one line of software for the domain, again testing technology, then law, then
        /// business. The generic line ends with the course name appended by concatenation.
        /// </summary>
        private static string GenerateDomainMediaSoftware(string mk)
        {
            bool isTI = mk.ToLower().Contains("informatika") || mk.ToLower().Contains("web") || mk.ToLower().Contains("komputer") || mk.ToLower().Contains("data");
            bool isBisnis = mk.ToLower().Contains("manajemen") || mk.ToLower().Contains("bisnis") || mk.ToLower().Contains("pemasaran");
            bool isHukum = mk.ToLower().Contains("hukum");

            if (isTI) return "LMS Moodle/Edlink, Visual Studio Code / JetBrains IDE, Git & GitHub, DBMS (MySQL/PostgreSQL), REST Client (Postman).";
            else if (isHukum) return "LMS Moodle/Edlink, Portal JDIH Nasional, Direktori Putusan MA Online, Microsoft Word (Legal Drafting & Track Changes).";
            else if (isBisnis) return "LMS Moodle/Edlink, Microsoft Excel / Google Sheets (Data Analytics), Canva / Figma, Google Analytics, SPSS/SmartPLS.";
            else return "LMS Perguruan Tinggi, Microsoft Office 365 / Google Workspace, Software Penunjang Khusus Bidang " + mk;
        }

        /// <summary>
        /// Only a technology/other split here, using three keywords. "data" is not among them, so a
        /// course that GenerateDomainMediaSoftware treats as technology through "data" alone gets
        /// the general hardware line.
        /// </summary>
        private static string GenerateDomainMediaHardware(string mk)
        {
            bool isTI = mk.ToLower().Contains("informatika") || mk.ToLower().Contains("web") || mk.ToLower().Contains("komputer");
            if (isTI) return "Laptop/PC Workstation dengan Akses Internet Berkecepatan Tinggi, Fasilitas Laboratorium Rekayasa Komputer, Proyektor LCD.";
            else return "Laptop/PC Dosen & Mahasiswa, LCD Proyektor, Fasilitas Ruang Kuliah Interaktif / Laboratorium Simulasi.";
        }


        /// <summary>
        /// Fills CplList and CpmkList only when each is null or empty. Non-empty lists, including
        /// ones left from an earlier preset or typed by a user, are kept even if they describe
        /// another domain. CPL is handled first because the generic CPMK builder copies CPL codes
        /// into each CPMK.
        /// </summary>
        private static void EnsureCplCpmk(RpsData rps)
        {
            string mkName = string.IsNullOrWhiteSpace(rps.NamaMK) ? "Creative Writing" : rps.NamaMK;
            // The same keywords as GenerateAll's test, so the CPL/CPMK match the schedule.
            bool isCw = mkName.ToLower().Contains("creative writing") || mkName.ToLower().Contains("sastra") || mkName.ToLower().Contains("writing") || mkName.ToLower().Contains("penulisan kreatif");

            // Generate CPL if list is empty
            if (rps.CplList == null || rps.CplList.Count == 0)
            {
                // The creative-writing CPL codes are not in ascending order; the CPMK set below
                // refers to them by these exact code strings.
                if (isCw)
                {
                    rps.CplList = new List<CplItem>
                    {
                        new CplItem("CPL 10", "Menafsirkan dan mengevaluasi karya sastra, media, serta praktik budaya menggunakan pembacaan dekat, teori kritis, konteks historis, dan perspektif interkultural."),
                        new CplItem("CPL 05", "Menguasai prinsip komunikasi profesional, penerjemahan, penyuntingan, produksi konten, industri kreatif, dan kewirausahaan berbasis bahasa-budaya."),
                        new CplItem("CPL 11", "Menghasilkan dan menyunting teks, terjemahan, presentasi, serta konten multimodal yang akurat, kreatif, etis, sesuai audiens, tujuan, medium, dan konteks budaya.")
                    };
                }
                else
                {
                    // For other courses the CPL set comes from the domain keyword test in
                    // GenerateDomainCpl.
                    rps.CplList = GenerateDomainCpl(mkName);
                }
            }

            // Generate CPMK if list is empty
            if (rps.CpmkList == null || rps.CpmkList.Count == 0)
            {
                if (isCw)
                {
                    // Three CPMK, one per CPL code above, in the same order. The schedule, task
                    // and rubric builders pick CPMK by position, so entries 0, 1 and 2 become
                    // their c1, c2 and c3.
                    rps.CpmkList = new List<CpmkItem>
                    {
                        new CpmkItem("CPMK 1", "Melakukan pembacaan dekat (close reading) terhadap unsur intrinsik, bentuk estetis, gaya bahasa, dan struktur naratif dalam karya prosa, puisi, dan drama.", "CPL 10"),
                        new CpmkItem("CPMK 2", "Menguasai prinsip penulisan kreatif, penyuntingan teks (copyediting), sinematografi, dan perancangan konten kreatif multimodal.", "CPL 05"),
                        new CpmkItem("CPMK 3", "Menciptakan karya penulisan kreatif (fiksi, puisi, naskah) berbahasa Inggris dengan pemanfaatan gaya bahasa, alur, dan citraan yang estetis.", "CPL 11")
                    };
                }
                else
                {
                    // The current CplList is passed so each generated CPMK names a real CPL code.
                    // This depends on the CPL step above having already filled the list when it
                    // was empty.
                    rps.CpmkList = GenerateDomainCpmk(mkName, rps.CplList);
                }
            }
        }

        /// <summary>
        /// Returns three CPL entries for a domain. Its technology test adds "software" to the four
        /// keywords used by the reference generators, so "Software Testing" gets technology CPL
        /// here but generic references.
        /// </summary>
        private static List<CplItem> GenerateDomainCpl(string mk)
        {
            bool isTI = mk.ToLower().Contains("informatika") || mk.ToLower().Contains("web") || mk.ToLower().Contains("komputer") || mk.ToLower().Contains("data") || mk.ToLower().Contains("software");
            bool isBisnis = mk.ToLower().Contains("manajemen") || mk.ToLower().Contains("bisnis") || mk.ToLower().Contains("pemasaran");
            bool isHukum = mk.ToLower().Contains("hukum");

            if (isTI)
            {
                return new List<CplItem>
                {
                    new CplItem("CPL 02", "Menguasai konsep teoretis arsitektur sistem komputasi, algoritma, rekayasa perangkat lunak, dan basis data."),
                    new CplItem("CPL 04", "Mampu menganalisis kebutuhan sistem dan merancang solusi rekayasa teknologi informasi yang efisien serta andal."),
                    new CplItem("CPL 08", "Mampu mengimplementasikan, menguji, dan mendistribusikan perangkat lunak berbasis standar industri dan tata kelola keamanan.")
                };
            }
            else if (isHukum)
            {
                return new List<CplItem>
                {
                    new CplItem("CPL 01", "Menguasai asas, teori, dan norma hukum positif serta kerangka regulasi hukum dalam dinamika praktik kontemporer."),
                    new CplItem("CPL 04", "Mampu melakukan penelusuran hukum (legal research), menyusun dokumen hukum (legal drafting), dan menganalisis sengketa."),
                    new CplItem("CPL 07", "Mampu menyusun argumentasi dan pertimbangan hukum (legal reasoning) secara komprehensif, etis, dan bertanggung jawab.")
                };
            }
            else if (isBisnis)
            {
                return new List<CplItem>
                {
                    new CplItem("CPL 03", "Menguasai konsep manajemen bisnis, analisis pasar, perilaku konsumen, dan strategi keunggulan bersaing."),
                    new CplItem("CPL 06", "Mampu memformulasikan keputusan strategis berbasis data analitik untuk pertumbuhan bisnis berkelanjutan."),
                    new CplItem("CPL 09", "Mampu merancang dan mengeksekusi rencana aksi pemasaran dan operasional bisnis secara etis dan kolaboratif.")
                };
            }
            else
            {
                // Two of the three generic descriptions embed the course name. Because
                // EnsureCplCpmk only builds CPL for an empty list, renaming the course leaves
                // these texts unchanged unless the list is cleared first.
                return new List<CplItem>
                {
                    new CplItem("CPL 01", "Menguasai konsep teoretis, prinsip keilmuan, dan metodologi terstandar dalam bidang " + mk + " secara mendalam."),
                    new CplItem("CPL 02", "Mampu merancang, menganalisis, dan memecahkan permasalahan kontekstual bidang " + mk + " dengan memanfaatkan teknologi relevan."),
                    new CplItem("CPL 03", "Mampu mengambil keputusan strategis, menyusun laporan karya profesional, dan mempertanggungjawabkan hasil kerja secara etis.")
                };
            }
        }

        /// <summary>
        /// Returns three CPMK whose CplTerkait values come from the first three CPL codes by
        /// position.
        /// </summary>
        private static List<CpmkItem> GenerateDomainCpmk(string mk, List<CplItem> cpls)
        {
            // Each missing code falls back to the one before it. With a single CPL "CPL 04", all
            // three CPMK point to "CPL 04"; with no CPL at all, all three point to "CPL 01".
            string cpl1 = cpls != null && cpls.Count > 0 ? cpls[0].Kode : "CPL 01";
            string cpl2 = cpls != null && cpls.Count > 1 ? cpls[1].Kode : cpl1;
            string cpl3 = cpls != null && cpls.Count > 2 ? cpls[2].Kode : cpl2;

            // Uses the same five technology keywords as GenerateDomainCpl, so CPL and CPMK for one
            // name fall in the same domain.
            bool isTI = mk.ToLower().Contains("informatika") || mk.ToLower().Contains("web") || mk.ToLower().Contains("komputer") || mk.ToLower().Contains("data") || mk.ToLower().Contains("software");
            bool isBisnis = mk.ToLower().Contains("manajemen") || mk.ToLower().Contains("bisnis") || mk.ToLower().Contains("pemasaran");
            bool isHukum = mk.ToLower().Contains("hukum");

            if (isTI)
            {
                return new List<CpmkItem>
                {
                    new CpmkItem("CPMK 1", "Mampu menjelaskan arsitektur inti, standar protokol teknologi, dan prinsip rekayasa dalam " + mk + ".", cpl1),
                    new CpmkItem("CPMK 2", "Mampu merancang arsitektur sistem, basis data, dan antarmuka terintegrasi untuk " + mk + ".", cpl2),
                    new CpmkItem("CPMK 3", "Mampu mengimplementasikan, menguji, dan menyebarkan prototipe aplikasi sistem " + mk + " yang andal.", cpl3)
                };
            }
            else if (isHukum)
            {
                return new List<CpmkItem>
                {
                    new CpmkItem("CPMK 1", "Mampu menguasai asas, teori yuridis, dan peraturan perundang-undangan positif dalam " + mk + ".", cpl1),
                    new CpmkItem("CPMK 2", "Mampu menganalisis kasus hukum konkret dan menyusun draf dokumen legal dalam bidang " + mk + ".", cpl2),
                    new CpmkItem("CPMK 3", "Mampu menyusun legal opinion komprehensif dan mempertanggungjawabkan telaah yuridis " + mk + ".", cpl3)
                };
            }
            else if (isBisnis)
            {
                return new List<CpmkItem>
                {
                    new CpmkItem("CPMK 1", "Mampu memahami dan menganalisis konsep fondasional serta dinamika pasar dalam " + mk + ".", cpl1),
                    new CpmkItem("CPMK 2", "Mampu merumuskan analisis data dan perencanaan strategis untuk pemecahan masalah " + mk + ".", cpl2),
                    new CpmkItem("CPMK 3", "Mampu menyusun proposal rencana bisnis terpadu dan mengevaluasi kinerja luaran dalam " + mk + ".", cpl3)
                };
            }
            else
            {
                return new List<CpmkItem>
                {
                    new CpmkItem("CPMK 1", "Mampu memahami, menjelaskan, dan menganalisis prinsip inti serta kerangka teoretis " + mk + ".", cpl1),
                    new CpmkItem("CPMK 2", "Mampu merancang, memformulasikan solusi terapan, dan mengeksekusi proyek studi kasus dalam domain " + mk + ".", cpl2),
                    new CpmkItem("CPMK 3", "Mampu mengevaluasi, memvalidasi kualitas luaran, dan mengomunikasikan pertanggungjawaban proyek profesional " + mk + ".", cpl3)
                };
            }
        }

        /// <summary>
        /// Returns exactly 16 topics for non-creative-writing courses. In every domain, entries 4,
        /// 12 and 14 carry a "(Tugas 1/2/3)" tag, entry 8 is the UTS topic and entry 16 the UAS
        /// topic. These texts are fixed and do not follow TargetJumlahTugas or SertakanKuis, which
        /// only shape the schedule's assessment strings.
        /// </summary>
        public static List<string> GenerateGenericBahanKajian(string mk)
        {
            var list = new List<string>();
            // The domain tests here differ from the other generators. Technology includes
            // "pemrograman", "basis data", "database" and "jaringan" but not "data" alone or
            // "komputer"; law also accepts "legal"; business adds "ekonomi", "marketing" and
            // "akuntansi". "Komputer Grafis" therefore gets technology references but this
            // method's general topic list.
            if (mk.ToLower().Contains("web") || mk.ToLower().Contains("informatika") || mk.ToLower().Contains("pemrograman") || mk.ToLower().Contains("software") || mk.ToLower().Contains("basis data") || mk.ToLower().Contains("database") || mk.ToLower().Contains("jaringan"))
            {
                // The course name is appended only to the first topic of this domain.
                list.Add("Pengantar Arsitektur Sistem, Lingkungan Pengembangan & Standar Industri " + mk);
                list.Add("Prinsip Desain, Struktur Data dan Konfigurasi Lingkungan Kerja");
                list.Add("Pemodelan Sistem, Perancangan Komponen & Alur Data Terstruktur");
                list.Add("Implementasi Modul Dasar & Pemrograman Komponen Fungsional (Tugas 1)");
                list.Add("Pengembangan Logika Bisnis, State Management & Interaksi Antarmuka");
                list.Add("Integrasi Penyimpanan Data, Pengelolaan Basis Data & Query Teroptimasi");
                list.Add("Pengujian Unit, Debugging Kode & Refaktorisasi Pra-UTS");
                list.Add("Evaluasi Tengah Semester (UTS): Pengujian Fungsionalitas Modul & Ujian Praktikum");
                list.Add("Pengembangan Fitur Lanjutan, Integrasi Layanan Eksternal & API");
                list.Add("Keamanan Perangkat Lunak, Validasi Input & Pencegahan Kerentanan");
                list.Add("Optimasi Performa Sistem, Caching & Efisiensi Algoritma");
                list.Add("Pengujian Terintegrasi (Integration Testing) & Lokakarya Sejawat (Tugas 2)");
                list.Add("Manajemen Versi, Standar Dokumentasi Teknis & Code Review");
                list.Add("Penyempurnaan Bug, Deployment Lingkungan Staging & Validasi (Tugas 3)");
                list.Add("Penyusunan Dokumentasi Pengguna, Kurasi Portofolio Proyek & Presentasi");
                list.Add("Evaluasi Akhir Semester (UAS): Sidang Demonstrasi Proyek Perangkat Lunak & Deployment");
                return list;
            }
            else if (mk.ToLower().Contains("hukum") || mk.ToLower().Contains("legal"))
            {
                // Law topics; the name again appears only in entry 1.
                list.Add("Pengantar Teori Hukum, Asas Fundamental & Sumber Hukum Positif " + mk);
                list.Add("Subjek dan Objek Hukum, Hak dan Kewajiban Para Pihak");
                list.Add("Prinsip Perikatan, Perancangan Kontrak & Klausul Baku");
                list.Add("Analisis Kasus Sengketa Hukum & Penelusuran Yurisprudensi (Tugas 1)");
                list.Add("Perlindungan Kepentingan Hukum, Aspek Regulasi & Standar Kepatuhan");
                list.Add("Tanggung Jawab Hukum, Wanprestasi & Perbuatan Melawan Hukum");
                list.Add("Metodologi Argumentasi Yuridis & Legal Opinion Menjelang UTS");
                list.Add("Evaluasi Tengah Semester (UTS): Ujian Kasus Hukum & Pertanggungjawaban Legal Memorandum");
                list.Add("Penyelesaian Sengketa: Jalur Litigasi, Mediasi & Arbitrase");
                list.Add("Aspek Hukum Transaksional, Perlindungan Konsumen & Persaingan Sehat");
                list.Add("Implikasi Yuridis Transformasi Digital & Hukum Kontemporer");
                list.Add("Lokakarya Perancangan Berkas Legal (Contract Drafting) (Tugas 2)");
                list.Add("Etika Profesi Hukum, Tanggung Jawab Moral & Keadilan Substantif");
                list.Add("Penyusunan Berkas Perbaikan Dokumen Hukum & Telaah Sejawat (Tugas 3)");
                list.Add("Simulasi Sidang Peradilan Semu (Moot Court) & Pengujian Dokumen");
                list.Add("Evaluasi Akhir Semester (UAS): Sidang Penilaian Berkas Perkara & Ujian Komprehensif");
                return list;
            }
            else if (mk.ToLower().Contains("pemasaran") || mk.ToLower().Contains("marketing") || mk.ToLower().Contains("bisnis") || mk.ToLower().Contains("manajemen") || mk.ToLower().Contains("ekonomi") || mk.ToLower().Contains("akuntansi"))
            {
                // Business topics; entry 8 is the UTS presentation and entry 16 the UAS defence,
                // matching the schedule's exam weeks.
                list.Add("Fondasi Teori, Dinamika Ekosistem Pasar & Paradigma Kontemporer " + mk);
                list.Add("Riset Pasar, Pemetaan Segmen Konsumen & Identifikasi Kebutuhan");
                list.Add("Perumusan Strategi Nilai, Diferensiasi Produk & Posisioning Pasar");
                list.Add("Audit Kinerja Operasional & Analisis Studi Kasus Lapangan (Tugas 1)");
                list.Add("Perancangan Taktik Komunikasi, Distribusi & Penataan Portofolio");
                list.Add("Penganggaran Finansial, Manajemen Sumber Daya & Alokasi Modal");
                list.Add("Simulasi Skenario Bisnis, Mitigasi Risiko & Telaah Pra-UTS");
                list.Add("Evaluasi Tengah Semester (UTS): Ujian Komprehensif & Presentasi Proposal Bisnis");
                list.Add("Eksekusi Strategi Lanjutan, Pemanfaatan Teknologi Digital & Analitik");
                list.Add("Pengukuran Kinerja Metrik Utama (KPI, ROI & Efisiensi Operasional)");
                list.Add("Manajemen Hubungan Konsumen, Loyalitas & Reputasi Institusi");
                list.Add("Lokakarya Evaluasi Kampanye Bisnis & Umpan Balik Sejawat (Tugas 2)");
                list.Add("Kepatuhan Tata Kelola, Etika Profesi & Tanggung Jawab Sosial (CSR)");
                list.Add("Penyusunan Berkas Evaluasi Perbaikan & Laporan Kinerja Terpadu (Tugas 3)");
                list.Add("Kurasi Portofolio Strategis & Persiapan Sidang Proyek Terapan");
                list.Add("Evaluasi Akhir Semester (UAS): Sidang Laporan Portofolio & Pertanggungjawaban Strategis");
                return list;
            }
            else
            {
                // General topics; the course name is appended to entries 1, 2 and 9.
                list.Add("Orientasi Perkuliahan, RPS OBE & Fondasi Dasar Keilmuan " + mk);
                list.Add("Kerangka Teori Utama, Paradigma Konseptual & Standar Mutu " + mk);
                list.Add("Metodologi Analisis, Perumusan Masalah & Identifikasi Variabel Kunci");
                list.Add("Studi Kasus Kontekstual, Analisis Data Awal & Laporan Lapangan (Tugas 1)");
                list.Add("Teknik Perancangan Solusi, Desain Model & Formulasi Pendekatan");
                list.Add("Uji Kelayakan Metodologis, Prosedur Kerja & Penerapan Standar Praktik");
                list.Add("Sintesis Konsep, Evaluasi Kualitas Draf & Telaah Kritis Pra-UTS");
                list.Add("Evaluasi Tengah Semester (UTS): Ujian Teori & Uji Kelayakan Draf Proyek");
                list.Add("Pendalaman Topik Spesifik Lanjutan & Kasus Kompleks Industri " + mk);
                list.Add("Integrasi Lintas Disiplin, Kolaborasi Tim & Pemanfaatan Teknologi Terkini");
                list.Add("Pengukuran Kinerja Solusi, Standar Akreditasi & Efektivitas Luaran");
                list.Add("Lokakarya Implementasi Proyek Mandiri Terarah & Telaah Sejawat (Tugas 2)");
                list.Add("Standardisasi Kualitas Akhir, Etika Profesi & Keberlanjutan Sistem");
                list.Add("Penyusunan Berkas Dossier Perbaikan & Validasi Kualitas Luaran (Tugas 3)");
                list.Add("Kurasi Portofolio Proyek Final & Persiapan Gelar Karya / Presentasi");
                list.Add("Evaluasi Akhir Semester (UAS): Pertanggungjawaban Portofolio & Sidang Akhir Luaran");
                return list;
            }
        }

        /// <summary>
        /// Builds the grade components and their per-CPMK split. The weights passed in sum to 100:
        /// attendance 10, quizzes 10 when included, tasks 30 (or 40 without quizzes), UTS 20 and
        /// UAS 30. The task pool is split as evenly as whole numbers allow, with the remainder
        /// going to the earliest tasks: 30 over 4 gives 8, 8, 7, 7, and 40 over 3 gives 14, 13, 13.
        /// </summary>
        public static List<BobotItem> GenerateBobotPenilaian(List<CpmkItem> cpmks, int targetTugas = 3, bool sertakanKuis = true)
        {
            var list = new List<BobotItem>();
            // With no CPMK the split still uses three columns, so every component is spread as if
            // three CPMK existed.
            int cpmkCount = cpmks != null && cpmks.Count > 0 ? cpmks.Count : 3;

            // Zero or a negative count falls back to 3, which also keeps the division by
            // targetTugas below away from zero.
            if (targetTugas < 1) targetTugas = 3;

            // 1. Kehadiran
            var kehadiran = new BobotItem("Kehadiran & Partisipasi Aktif (Case Discussion)", 10, 0, 0, 0, 0, 0);
            // Attendance is always the first component, whatever the quiz and task settings.
            list.Add(kehadiran);

            // 2. Kuis 1 & 2
            if (sertakanKuis)
            {
                // Quizzes are one 10-point component. BuildEvaluationSchedule shows it as two 5%
                // quizzes in weeks 7 and 14.
                var kuis = new BobotItem("Kuis Berkala (Kuis 1 & Kuis 2)", 10, 0, 0, 0, 0, 0);
                list.Add(kuis);
            }

            // Distribute 30% or 40% (if no kuis) evenly among Tugas 1, 2, ..., targetTugas
            int tugasPool = sertakanKuis ? 30 : 40;
            // baseTugas and remTugas are the quotient and remainder. With more tasks than pool
            // points, for example 45 tasks over 40, baseTugas is 0 and only the first 40 tasks get
            // one point each.
            int baseTugas = tugasPool / targetTugas;
            int remTugas = tugasPool % targetTugas;

            for (int n = 1; n <= targetTugas; n++)
            {
                // Task n gets one extra point while n is within the remainder: 30 over 4 gives
                // remainder 2, so tasks 1 and 2 get 8 and tasks 3 and 4 get 7.
                int bTugas = baseTugas + (n <= remTugas ? 1 : 0);
                string jTugas;
                // Tasks 1 to 4 have fixed names; from task 5 on, a numbered generic name is used.
                if (n == 1) jTugas = "Tugas 1 (Studi Kasus / Case Method)";
                else if (n == 2) jTugas = "Tugas 2 (Proyek Terapan / PjBL)";
                else if (n == 3) jTugas = "Tugas 3 (Revision Dossier & Portofolio)";
                else if (n == 4) jTugas = "Tugas 4 (Validasi & Uji Lapangan)";
                else jTugas = "Tugas " + n + " (Evaluasi Mandiri Terstruktur)";

                list.Add(new BobotItem(jTugas, bTugas, 0, 0, 0, 0, 0));
            }

            // 3. UTS
            var uts = new BobotItem("UTS (Evaluasi Capaian Tengah Semester)", 20, 0, 0, 0, 0, 0);
            // UTS and UAS are added after the tasks, so the list order is attendance, quizzes,
            // tasks, UTS, UAS.
            list.Add(uts);

            // 4. UAS
            var uas = new BobotItem("UAS / Proyek Akhir (Final Capstone & Defense)", 30, 0, 0, 0, 0, 0);
            list.Add(uas);

            // Distribute CPMK weightings evenly across all CPMK inside EVERY component
            foreach (var item in list)
            {
                // Every component, attendance included, is split across the CPMK columns, so each
                // column's total is the sum of that column's shares.
                DistributeBobot(item, cpmkCount);
            }

            return list;
        }

        /// <summary>
        /// Writes an even whole-number split of the component's BobotTotal into CPMK slots 1 to
        /// cpmkCount through SetCpmkVal, giving one extra point to the first rem slots. UTS 20 over
        /// 3 CPMK gives 7, 7, 6; attendance 10 over 3 gives 4, 3, 3.
        /// </summary>
        private static void DistributeBobot(BobotItem item, int cpmkCount)
        {
            // A non-positive count writes nothing and leaves whatever values the item already
            // held.
            if (cpmkCount <= 0) return;
            int baseB = item.BobotTotal / cpmkCount;
            int rem = item.BobotTotal % cpmkCount;

            // At most eight slots are written; CPMK beyond the eighth receive no value here.
            for (int i = 1; i <= cpmkCount && i <= 8; i++)
            {
                int val = baseB + (i <= rem ? 1 : 0);
                item.SetCpmkVal(i, val);
            }
        }

        /// <summary>
        /// This keyword test picks the fixed creative-writing content for topics, tasks and
        /// rubrics. Any course name containing "writing" qualifies, not only "creative writing".
        /// EnsureCplCpmk runs its own test with the same keywords, so the two decisions agree.
        /// </summary>
        private static bool IsCreativeWritingCourse(string mkName)
        {
            // A name containing "sastra" or "penulisan kreatif" anywhere also qualifies, for
            // example "Teori Sastra". The name is lower-cased first, so capitalisation never
            // changes the result.
            return mkName.ToLower().Contains("creative writing") || mkName.ToLower().Contains("sastra") || mkName.ToLower().Contains("writing") || mkName.ToLower().Contains("penulisan kreatif");
        }

        /// <summary>
        /// The 16 weeks for the plan's SKS, CPMK, topics, tasks and exam models, as GenerateAll
        /// builds them.
        /// </summary>
        public static List<MingguItem> GenerateMingguList(RpsData rps)
        {
            // Falls back to 2 SKS, like GenerateAll. Each SKS adds 45 TM minutes and 60 each for
            // BT and BM, so 3 SKS gives the week text "TM 135; BT 180; BM 180 menit".
            int sks = rps.BobotSKS > 0 ? rps.BobotSKS : 2;
            int tm = sks * 45;
            int bt = sks * 60;
            int bm = sks * 60;
            string mkName = string.IsNullOrWhiteSpace(rps.NamaMK) ? "Creative Writing" : rps.NamaMK;
            int targetTugas = rps.TargetJumlahTugas > 0 ? rps.TargetJumlahTugas : 3;
            // Passes the plan's own quiz flag, language and exam models. It decides creative
            // writing from the name instead of taking a flag, so the schedule agrees with the
            // content GenerateAll chose.
            return GenerateMingguList(mkName, tm, bt, bm, rps.CpmkList, rps.BahanKajianList, targetTugas, rps.SertakanKuis, rps.BahasaSilabus, IsCreativeWritingCourse(mkName), rps.ModelUts, rps.ModelUas);
        }

        /// <summary>
        /// Short overload with fixed defaults: three tasks, quizzes on, Indonesian text ("ID"),
        /// written-exam UTS model and project UAS model.
        /// </summary>
        public static List<MingguItem> GenerateMingguList(string mk, int tm, int bt, int bm, List<CpmkItem> cpmks, List<string> bahanKajian, bool isCw)
        {
            return GenerateMingguList(mk, tm, bt, bm, cpmks, bahanKajian, 3, true, "ID", isCw, "UJIAN_TULIS", "PROYEK");
        }

        /// <summary>
        /// Applies the same exam-model defaults, while the caller chooses task count, quizzes and
        /// language.
        /// </summary>
        public static List<MingguItem> GenerateMingguList(string mk, int tm, int bt, int bm, List<CpmkItem> cpmks, List<string> bahanKajian, int targetTugas, bool sertakanKuis, string bahasa, bool isCw)
        {
            return GenerateMingguList(mk, tm, bt, bm, cpmks, bahanKajian, targetTugas, sertakanKuis, bahasa, isCw, "UJIAN_TULIS", "PROYEK");
        }

        /// <summary>
        /// Core schedule builder; it always produces 16 MingguItem numbered 1 to 16. With isCw the
        /// week texts are fixed, and the task count, quiz flag, language and exam models are not
        /// read. Otherwise each week is assembled from the topic list, the CPMK mapping, the Bloom
        /// Sub-CPMK text and the assessment schedule. Precondition: cpmks and bahanKajian are
        /// non-null; empty lists are handled.
        /// </summary>
        public static List<MingguItem> GenerateMingguList(string mk, int tm, int bt, int bm, List<CpmkItem> cpmks, List<string> bahanKajian, int targetTugas, bool sertakanKuis, string bahasa, bool isCw, string modelUts, string modelUas)
        {
            var list = new List<MingguItem>();
            // c1 to c3 fall back to the labels "CPMK 1" to "CPMK 3" instead of repeating each
            // other, unlike the generic task and rubric builders. Only the creative-writing weeks
            // use them.
            string c1 = cpmks.Count > 0 ? cpmks[0].Kode : "CPMK 1";
            string c2 = cpmks.Count > 1 ? cpmks[1].Kode : "CPMK 2";
            string c3 = cpmks.Count > 2 ? cpmks[2].Kode : "CPMK 3";

            // Built once and appended to every week's MetodeWaktu after a line break.
            string durStr = string.Format("TM {0}; BT {1}; BM {2} menit", tm, bt, bm);

            for (int w = 1; w <= 16; w++)
            {
                var m = new MingguItem();
                m.Minggu = w;

                // The percentages inside the creative-writing AsesmenBobot texts are literal
                // strings, not values computed by GenerateBobotPenilaian, so they do not change
                // with the task count or quiz setting.
                if (isCw)
                {
                    // Creative Writing Customized Sequence
                    switch (w)
                    {
                        // Weeks 1, 15 and 16 list all three CPMK codes, joined with ", ".
                        case 1:
                            m.IdCpmk = c1 + ", " + c2 + ", " + c3;
                            m.DeskripsiCpmk = "Diagnosis kemampuan menulis kreatif dan orientasi lokakarya kepengarangan.";
                            m.SubCpmk = "Sub-1 Memetakan pengalaman menulis fiksi, menyepakati kode etik lokakarya, dan menetapkan sasaran artistik individu.";
                            m.Indikator = "Draf sampel awal 200 kata tersedia; rumusan dua target belajar jelas; respon umpan balik santun dan suportif.";
                            m.AsesmenBobot = "Diagnosis 0%; partisipasi teragregasi dalam 10%.";
                            m.MateriPustaka = "Orientasi, Writing Process & Etika Kepengarangan [U1; P1]";
                            m.MetodeWaktu = "Lokakarya & Refleksi Menulis\n" + durStr;
                            m.Luring = "Orientasi kelas 20 menit; freewriting terarah 30 menit; diskusi berbagi respons 40 menit.";
                            m.Daring = "BT: Menyusun jurnal refleksi proses. BM: Membaca dua cerpen model dan mencatat tekniknya.";
                            break;

                        case 2:
                            m.IdCpmk = c1;
                            m.DeskripsiCpmk = "Merancang brief kepengarangan dengan menetapkan audiens, genre, sudut pandang, dan pilihan artistik.";
                            m.SubCpmk = "Sub-2 Mengembangkan 3 ide cerita dan memilih 1 premis berdasarkan analisis audiens dan konteks budaya.";
                            m.Indikator = "Dokumentasi 3 gagasan premis tersedia; lembar creative brief memuat 6 unsur penting secara utuh.";
                            m.AsesmenBobot = "Formatif 0%; partisipasi dalam 10%.";
                            m.MateriPustaka = "Reading as a Writer, Ideation & Creative Brief [U1; U2]";
                            m.MetodeWaktu = "Diskusi Model & Workshop Ideation\n" + durStr;
                            m.Luring = "Analisis cerpen model 20 menit; eksplorasi premis 40 menit; bedah brief kelompok 30 menit.";
                            m.Daring = "BT: Menyusun naskah brief 150-200 kata. BM: Observasi jurnal detail visual keseharian.";
                            break;

                        case 3:
                            m.IdCpmk = c2;
                            m.DeskripsiCpmk = "Menghasilkan fiksi pendek dengan alur, karakter, suara naratif (voice), dialog, dan sudut pandang yang konsisten.";
                            m.SubCpmk = "Sub-3 Menuliskan satu adegan dramatik dari dua sudut pandang (POV) berbeda dan menguraikan efek emosionalnya.";
                            m.Indikator = "Dua versi adegan (150 kata); POV konsisten; alasan pemilihan POV logis dan mendukung suasana cerita.";
                            m.AsesmenBobot = "Formatif 0%; partisipasi dalam 10%.";
                            m.MateriPustaka = "Voice, Point of View & Showing-Telling Craft [U1; P1]";
                            m.MetodeWaktu = "Lokakarya Praktik Naratif\n" + durStr;
                            m.Luring = "Membaca adegan model 20 menit; menulis variasi POV 40 menit; peer response 30 menit.";
                            m.Daring = "BT: Menetapkan POV utama fiksi mikro. BM: Memperkaya detail sensori deskripsi adegan.";
                            break;

                        case 4:
                            m.IdCpmk = c1 + ", " + c2;
                            m.DeskripsiCpmk = "Perancangan brief dan penciptaan fiksi mikro (flash fiction) yang utuh.";
                            m.SubCpmk = "Sub-4 Menghasilkan creative brief dan naskah fiksi mikro (300-400 kata) dengan karakter dan latar yang kuat.";
                            m.Indikator = "Skor Tugas 1 ≥ 70; creative brief lengkap; naskah fiksi mikro menerapkan prinsip showing-telling.";
                            // The CPMK codes are inserted into this text, so renamed codes show up
                            // here, while the percentages stay fixed.
                            m.AsesmenBobot = "Tugas 1 (10%): " + c1 + " 5%; " + c2 + " 5%.";
                            m.MateriPustaka = "Characterization, Setting & Tugas 1 [U1; U2]";
                            m.MetodeWaktu = "Lokakarya Penyerahan Tugas & Konferensi\n" + durStr;
                            m.Luring = "Pembacaan draf terpilih 20 menit; telaah naskah 40 menit; konferensi evaluasi dosen 30 menit.";
                            m.Daring = "BT: Unggah berkas Tugas 1 ke LMS. BM: Merancang kerangka plot cerpen untuk UTS.";
                            break;

                        case 5:
                            m.IdCpmk = c2;
                            m.DeskripsiCpmk = "Mengembangkan konflik naratif, perkembangan karakter, dan suspensi alur cerita.";
                            m.SubCpmk = "Sub-5 Membangun peta alur (plot map) cerita pendek yang mencakup titik balik (turning point) dan klimaks logis.";
                            m.Indikator = "Peta alur memuat eksposisi, konflik pemicu, krisis, dan resolusi yang tidak klise.";
                            m.AsesmenBobot = "Formatif 0%; partisipasi dalam 10%.";
                            m.MateriPustaka = "Plot Architecture, Conflict & Narrative Arc [U1; U2]";
                            m.MetodeWaktu = "Lokakarya Struktur Narasi\n" + durStr;
                            m.Luring = "Kajian struktur plot 20 menit; penyusunan peta alur 40 menit; saling uji plot 30 menit.";
                            m.Daring = "BT: Menulis draf adegan klimaks. BM: Menelaah alur cerpen pemenang penghargaan sastra.";
                            break;

                        case 6:
                            m.IdCpmk = c2;
                            m.DeskripsiCpmk = "Mengkonstruksi adegan, dialog realistis, dan manajemen ritme narasi (pacing).";
                            m.SubCpmk = "Sub-6 Menulis adegan dialog yang memiliki subteks tersembunyi dan mempercepat dinamika konflik.";
                            m.Indikator = "Dialog terdengar otentik; tanda baca dialog bahasa Inggris tepat; subteks emosional teraba.";
                            m.AsesmenBobot = "Formatif 0%; partisipasi dalam 10%.";
                            m.MateriPustaka = "Scene Construction, Dialogue & Pacing [U1; P1]";
                            m.MetodeWaktu = "Lokakarya Dialog Kreatif\n" + durStr;
                            m.Luring = "Bedah dialog naskah 20 menit; simulasi penulisan adegan 40 menit; pembacaan dialog peran 30 menit.";
                            m.Daring = "BT: Menghilangkan redundansi dialog. BM: Latihan menyimak percakapan nyata.";
                            break;

                        case 7:
                            m.IdCpmk = c1 + ", " + c2;
                            m.DeskripsiCpmk = "Lokakarya fiksi dan persiapan draf evaluasi tengah semester.";
                            m.SubCpmk = "Sub-7 Menyelesaikan draf pertama cerpen utuh (1000-1500 kata) dan menyiapkan lembar pertanggungjawaban.";
                            m.Indikator = "Draf cerpen selesai 100%; bebas kesalahan gramatikal fatal; creative brief diperbarui.";
                            m.AsesmenBobot = "Formatif 0%; partisipasi dalam 10%.";
                            m.MateriPustaka = "Fiction Workshop & Draf Refinement [U1; U2]";
                            m.MetodeWaktu = "Lokakarya Peer Critique Terpandu\n" + durStr;
                            m.Luring = "Bedah naskah silang 40 menit; klarifikasi catatan revisi 30 menit; pengarahan UTS 20 menit.";
                            m.Daring = "BT: Finalisasi draf cerpen UTS. BM: Membaca panduan pembelaan karya lisan.";
                            break;

                        case 8:
                            m.IdCpmk = c1 + ", " + c2;
                            m.DeskripsiCpmk = "Evaluasi pencapaian kompetensi tengah semester: draf fiksi dan pertanggungjawaban brief.";
                            m.SubCpmk = "Sub-8 Menyerahkan draf cerpen berbahasa Inggris dan mempertahankan pilihan artistik narasi.";
                            m.Indikator = "Skor UTS ≥ 70; draf cerpen koheren; argumen pembelaan pilihan artistik logis dan etis.";
                            // The UTS line splits 20% as 5 + 5 + 10 over c1, c2 and c3, which adds
                            // up to the stated total.
                            m.AsesmenBobot = "UTS 20%: " + c1 + " 5%; " + c2 + " 5%; " + c3 + " 10%.";
                            m.MateriPustaka = "UTS: Fiction Draft & Creative Brief Defense [U1; U2]";
                            m.MetodeWaktu = "Sidang Evaluasi Tengah Semester\n" + durStr;
                            m.Luring = "Presentasi pembelaan karya bergilir di hadapan dosen dan audiens kelas (90 menit).";
                            m.Daring = "Unggah paket lengkap naskah cerpen dan lembar brief ke repositori LMS.";
                            break;

                        case 9:
                            m.IdCpmk = c3;
                            m.DeskripsiCpmk = "Menciptakan karya puisi dengan pemanfaatan citraan indrawi, metafora, dan gaya bahasa estetis.";
                            m.SubCpmk = "Sub-9 Menulis draf puisi bebas (16-24 baris) dengan eksplorasi minimal 3 jenis citraan indrawi yang segar.";
                            m.Indikator = "Puisi bebas dari klise; citraan visual dan taktil nyata; metafora mendukung gagasan inti.";
                            m.AsesmenBobot = "Formatif 0%; partisipasi dalam 10%.";
                            m.MateriPustaka = "Poetry Craft: Imagery, Sensory Detail & Metaphor [U1; P1]";
                            m.MetodeWaktu = "Lokakarya Puisi Eksploratif\n" + durStr;
                            m.Luring = "Membaca model puisi kontemporer 20 menit; eksperimen diksi 40 menit; saling apresiasi 30 menit.";
                            m.Daring = "BT: Mengolah metafora primer. BM: Mendengarkan rekaman pembacaan puisi penyair dunia.";
                            break;

                        case 10:
                            m.IdCpmk = c3;
                            m.DeskripsiCpmk = "Menguasai teknik pemenggalan baris (line breaks), ritme, dan musikalitas puitika.";
                            m.SubCpmk = "Sub-10 Memodifikasi bentuk tipografi dan enjambment puisi untuk mengontrol tempo baca dan efek emosional.";
                            m.Indikator = "Pemenggalan baris berfungsi estetis; ritme bait harmonis; jeda nafas pembacaan terkelola.";
                            m.AsesmenBobot = "Formatif 0%; partisipasi dalam 10%.";
                            m.MateriPustaka = "Line Breaks, Enjambment & Sonic Textures [U1; U2]";
                            m.MetodeWaktu = "Workshop Puitika & Akustik Kata\n" + durStr;
                            m.Luring = "Latihan pemenggalan baris 30 menit; pembacaan suara keras 30 menit; diskusi ritme 30 menit.";
                            m.Daring = "BT: Menulis versi kedua puisi Tugas 2. BM: Catatan analisis bentuk puitika.";
                            break;

                        case 11:
                            m.IdCpmk = c3;
                            m.DeskripsiCpmk = "Menghasilkan karya nonfiksi kreatif (creative nonfiction / memoir) berbasis fakta yang etis.";
                            m.SubCpmk = "Sub-11 Menulis draf esai personal (500-700 kata) yang memadukan kebenaran fakta dengan teknik fiksi.";
                            m.Indikator = "Draf CNF memuat refleksi personal mendalam; fakta terverifikasi; etika representasi orang lain terjaga.";
                            m.AsesmenBobot = "Formatif 0%; partisipasi dalam 10%.";
                            m.MateriPustaka = "Creative Nonfiction, Memoir & Fact Ethics [U1; P2]";
                            m.MetodeWaktu = "Lokakarya Nonfiksi Kreatif\n" + durStr;
                            m.Luring = "Analisis esai personal model 25 menit; penulisan draf memoir 40 menit; telaah etika 25 menit.";
                            m.Daring = "BT: Finalisasi berkas Tugas 2 (Puisi & CNF). BM: Pengecekan fakta dan akurasi nama.";
                            break;

                        case 12:
                            m.IdCpmk = c3;
                            m.DeskripsiCpmk = "Penyelesaian dan pembacaan publik karya puisi dan nonfiksi kreatif (Tugas 2).";
                            m.SubCpmk = "Sub-12 Menyerahkan paket Tugas 2 dan membacakan karya terpilih dalam forum public reading lokakarya.";
                            m.Indikator = "Skor Tugas 2 ≥ 70; kedua karya (puisi & CNF) selesai; artikulasi saat pembacaan karya memikat.";
                            // Task 2 is credited entirely to c3, the same code its fixed task
                            // entry measures.
                            m.AsesmenBobot = "Tugas 2 15%: " + c3 + " 15%.";
                            m.MateriPustaka = "Multi-Genre Presentation & Public Reading [U1; U2]";
                            m.MetodeWaktu = "Public Reading Session & Penyerahan Tugas 2\n" + durStr;
                            m.Luring = "Sesi pembacaan karya bergiliran 50 menit; ulasan kritis audiens 30 menit; simpulan dosen 10 menit.";
                            m.Daring = "BT: Mengumpulkan masukan dari sesi bacaan. BM: Memilih masalah utama untuk revisi besar.";
                            break;

                        case 13:
                            m.IdCpmk = c2 + ", " + c3;
                            m.DeskripsiCpmk = "Merevisi serta menyunting karya sastra secara substantif (developmental editing) berdasarkan umpan balik.";
                            m.SubCpmk = "Sub-13 Menyusun lembar kritik sejawat komprehensif dan merencanakan minimal 6 poin revisi makro.";
                            m.Indikator = "Dua lembar peer review terisi substantif; target perubahan makro terdokumentasi dengan alasan jelas.";
                            m.AsesmenBobot = "Formatif 0%; partisipasi dalam 10%.";
                            m.MateriPustaka = "Developmental Editing & Macro Revision [U1; U2]";
                            m.MetodeWaktu = "Lokakarya Penyuntingan Substantif\n" + durStr;
                            m.Luring = "Demo revisi makro 20 menit; peer review intensif berpasangan 45 menit; rencana revisi 25 menit.";
                            m.Daring = "BT: Eksekusi revisi alur dan karakter fiksi. BM: Menyimpan draf asli untuk jejak dossier.";
                            break;

                        case 14:
                            m.IdCpmk = c2 + ", " + c3;
                            m.DeskripsiCpmk = "Penyuntingan bahasa, konsistensi gaya, proofreading, dan penyusunan Revision Dossier (Tugas 3).";
                            m.SubCpmk = "Sub-14 Menyajikan berkas Revision Dossier yang memperlihatkan dampak nyata perbaikan naskah secara terlacak.";
                            m.Indikator = "Skor Tugas 3 ≥ 70; perbandingan sebelum dan sesudah revisi jelas; mekanika bahasa baku Inggris rapi.";
                            // Task 3 splits 15% as 5 for c2 and 10 for c3, matching the two codes
                            // its task entry names.
                            m.AsesmenBobot = "Tugas 3 15%: " + c2 + " 5%; " + c3 + " 10%.";
                            m.MateriPustaka = "Line Editing, Proofreading & Revision Dossier [U1; P1]";
                            m.MetodeWaktu = "Konferensi Naskah & Penyerahan Tugas 3\n" + durStr;
                            m.Luring = "Konferensi individual/kelompok 45 menit; klinik perbaikan tanda baca 30 menit; tindak lanjut 15 menit.";
                            m.Daring = "BT: Finalisasi dossier Tugas 3 ke LMS. BM: Menerapkan prinsip editing pada puisi dan CNF.";
                            break;

                        case 15:
                            m.IdCpmk = c1 + ", " + c2 + ", " + c3;
                            m.DeskripsiCpmk = "Kurasi portofolio final tiga genre dan penyusunan refleksi Author's Statement.";
                            m.SubCpmk = "Sub-15 Mengkurasi 3 karya unggulan dan menulis Author's Statement yang mempertanggungjawabkan visi artistik.";
                            m.Indikator = "Paket portofolio lengkap tiga genre; panjang naskah sesuai parameter; author statement reflektif.";
                            m.AsesmenBobot = "Formatif 0%; partisipasi dalam 10%.";
                            m.MateriPustaka = "Portfolio Curation & Author Statement [U1; U2]";
                            m.MetodeWaktu = "Klinik Portofolio & Gladi Pembelaan\n" + durStr;
                            m.Luring = "Pemeriksaan berkas portofolio 45 menit; latihan tanya-jawab pembelaan karya 35 menit; pengarahan UAS 10 menit.";
                            m.Daring = "BT: Tata letak naskah portofolio berstandar terbit. BM: Gladi mandiri presentasi pembelaan UAS.";
                            break;

                        case 16:
                            m.IdCpmk = c1 + ", " + c2 + ", " + c3;
                            m.DeskripsiCpmk = "Evaluasi akhir semester: penilaian portofolio final dan pembelaan kepengarangan lisan.";
                            m.SubCpmk = "Sub-16 Menyerahkan portofolio karya final individual dan mempertahankan pilihan estetis di hadapan tim penguji.";
                            m.Indikator = "Skor UAS ≥ 70; portofolio utuh tiga genre; penguasaan proses revisi terbukti autentik.";
                            // The UAS line splits 30% as 5 + 10 + 15 over c1, c2 and c3.
                            m.AsesmenBobot = "UAS (30%): " + c1 + " 5%; " + c2 + " 10%; " + c3 + " 15%.";
                            m.MateriPustaka = "UAS: Final Creative Portfolio Defense [U1; U2; P1]";
                            m.MetodeWaktu = "Sidang Penilaian Portofolio Individual\n" + durStr;
                            m.Luring = "Sesi sidang pembelaan karya bergilir dan refleksi tertulis individual (90 menit).";
                            m.Daring = "BT: Mengunggah paket digital portofolio final ke repositori universitas.";
                            break;
                    }
                }
                else
                {
                    // Dynamic Generic Sequence
                    string rawTopic = bahanKajian.Count >= w ? bahanKajian[w - 1] : ("Topik Materi Minggu " + w);
                    // A missing entry becomes "Topik Materi Minggu w". CleanTopic then strips
                    // citation brackets and week prefixes so the topic fits inside the Sub-CPMK
                    // and indicator sentences: "Desain API [U1; P2]" becomes "Desain API".
                    string cleanTopic = CleanTopic(rawTopic);

                    // CPMK assignments
                    AssignCpmkForWeek(m, w, cpmks, mk, bahasa);

                    // Bloom Taxonomy C1-C6 & P/A Sub-CPMK
                    m.SubCpmk = GenerateBloomSubCpmk(w, cleanTopic, bahasa, modelUts, modelUas);

                    // Dynamic Evaluation & Portfolio Schedule
                    var schedule = BuildEvaluationSchedule(targetTugas, sertakanKuis, bahasa, modelUts, modelUas);
                    // The schedule is rebuilt each week from the same arguments, so every week
                    // sees an identical dictionary. The week's entry, if any, selects the
                    // indicator wording.
                    m.Indikator = GenerateContextualIndikator(w, cleanTopic, schedule, bahasa);
                    
                    // Weeks with a scheduled task, quiz or exam take the schedule string as
                    // AsesmenBobot. Weeks 8 and 16 are always in the schedule, so the fallback
                    // below only covers ordinary weeks.
                    if (schedule.ContainsKey(w))
                    {
                        m.AsesmenBobot = schedule[w];
                    }
                    else
                    {
                        // Ordinary weeks are marked formative and tied to the 10-point attendance
                        // component. Only the exact value "EN" selects English; any other value,
                        // null included, gives Indonesian.
                        m.AsesmenBobot = bahasa == "EN"
                            ? "Criteria: Active Participation & Worksheets; Form: Formative Assessment (Integrated into 10% Participation Weight)"
                            : "Kriteria: Observasi Keaktifan & Lembar Kerja; Bentuk: Non-tes / Formatif (Terintegrasi Bobot Partisipasi 10%)";
                    }

                    // Keeps the raw topic when it already contains a bracketed citation, otherwise
                    // tags it with [U1]. This uses the uncleaned topic, so a prefix such as
                    // "Minggu 3:" survives in this field.
                    m.MateriPustaka = (rawTopic.Contains("[")) ? rawTopic : (rawTopic + " [U1]");

                    // Weeks 8 and 16 take their method and activity texts from the exam models.
                    // The comparisons are exact and case-sensitive, and any model string other
                    // than the three named ones gets the written-exam text.
                    if (w == 8)
                    {
                        // Dynamic UTS Model
                        if (modelUts == "PROYEK")
                        {
                            m.MetodeWaktu = bahasa == "EN" ? "Project Milestone Review & Pitching\n" + durStr : "Review Milestone Proyek & Presentasi\n" + durStr;
                            m.Luring = bahasa == "EN" ? "Team presentation and design critique of Milestone 1 project deliverables (90 min)." : "Presentasi kelompok dan review desain purwarupa luaran proyek Milestone 1 (90 menit).";
                            m.Daring = bahasa == "EN" ? "Upload project proposal, design doc, and prototype video link." : "Unggah proposal proyek, dokumen desain, dan tautan repositori/video purwarupa.";
                        }
                        else if (modelUts == "TAKE_HOME")
                        {
                            m.MetodeWaktu = bahasa == "EN" ? "Take-Home Exam Submission & Debrief\n" + durStr : "Penyerahan & Diskusi Kasus Take-Home\n" + durStr;
                            m.Luring = bahasa == "EN" ? "Debrief of independent case problem sets, methodology clarification, and integrity verification (90 min)." : "Klarifikasi metodologi kasus mandiri, verifikasi orisinalitas, dan diskusi telaah kritis (90 menit).";
                            m.Daring = bahasa == "EN" ? "Submission of structured case paper with Turnitin plagiarism check." : "Unggah naskah analisis kasus mandiri ke LMS (uji kemiripan Turnitin < 20%).";
                        }
                        else if (modelUts == "PORTOFOLIO")
                        {
                            m.MetodeWaktu = bahasa == "EN" ? "Midterm Portfolio Review & Reflection\n" + durStr : "Klinik Portofolio & Refleksi Tengah Semester\n" + durStr;
                            m.Luring = bahasa == "EN" ? "Exhibition of midterm artifacts, peer critique, and self-assessment consultation (90 min)." : "Pameran artefak unjuk kerja, umpan balik teman sejawat, dan evaluasi diri (90 menit).";
                            m.Daring = bahasa == "EN" ? "Digital portfolio curation upload and reflection statement submission." : "Unggah dossier kurasi artefak paruh semester dan lembar refleksi belajar.";
                        }
                        else
                        {
                            // Fallback UTS text, used for "UJIAN_TULIS" and for any unrecognised
                            // model value.
                            m.MetodeWaktu = bahasa == "EN" ? "Examination & Assessment Session\n" + durStr : "Sesi Evaluasi & Ujian Terjadwal\n" + durStr;
                            m.Luring = bahasa == "EN" ? "Midterm exam session (90-120 minutes) with strict academic integrity standards." : "Pelaksanaan ujian tertulis / studi kasus analitis (90-120 menit) berstandar integritas akademik.";
                            m.Daring = bahasa == "EN" ? "Digital exam submission verification on university LMS." : "Verifikasi berkas ujian digital pada LMS universitas.";
                        }
                    }
                    else if (w == 16)
                    {
                        // Dynamic UAS Model
                        if (modelUas == "PROYEK")
                        {
                            m.MetodeWaktu = bahasa == "EN" ? "Capstone Project Defense & Exhibition\n" + durStr : "Sidang & Gelar Karya Proyek Akhir (PjBL)\n" + durStr;
                            m.Luring = bahasa == "EN" ? "Live project demonstration, public exhibition, and oral defense before examiners (90-120 min)." : "Demonstrasi produk terapan, pameran gelar karya, dan sidang pertanggungjawaban di hadapan dewan penguji (90-120 menit).";
                            m.Daring = bahasa == "EN" ? "Final deployment verification and repository archive submission on campus LMS." : "Verifikasi deployment produk akhir, repositori kode/karya, dan arsip digital pada LMS.";
                        }
                        else if (modelUas == "TAKE_HOME")
                        {
                            m.MetodeWaktu = bahasa == "EN" ? "Comprehensive Policy Paper Defense\n" + durStr : "Sidang Pembahasan Naskah Terapan UAS\n" + durStr;
                            m.Luring = bahasa == "EN" ? "Defense of policy brief / comprehensive capstone paper and oral question-and-answer session (90 min)." : "Presentasi naskah kebijakan / makalah komprehensif akhir dan tanya-jawab penguji (90 menit).";
                            m.Daring = bahasa == "EN" ? "Final comprehensive synthesis dossier upload with Turnitin certificate." : "Unggah naskah sintesis akhir terstruktur dengan surat pernyataan orisinalitas.";
                        }
                        else if (modelUas == "PORTOFOLIO")
                        {
                            m.MetodeWaktu = bahasa == "EN" ? "Final Portfolio Defense & Viva Voce\n" + durStr : "Sidang Penilaian Portofolio Final\n" + durStr;
                            m.Luring = bahasa == "EN" ? "Viva voce defense of complete semester portfolio trajectory and learning evidence (90-120 min)." : "Sidang pembelaan kepengarangan/unjuk kerja portofolio utuh dan bukti revisi (90-120 menit).";
                            m.Daring = bahasa == "EN" ? "Digital archive submission to institutional repository." : "Unggah paket digital portofolio terakreditasi ke repositori kampus.";
                        }
                        else
                        {
                            // Fallback UAS text. Note that the generic rubric builder's UAS
                            // fallback describes a portfolio instead, so an unrecognised UAS model
                            // gives a written-exam week with portfolio rubric rows.
                            m.MetodeWaktu = bahasa == "EN" ? "Final Examination & Assessment Session\n" + durStr : "Sesi Evaluasi Akhir Terjadwal\n" + durStr;
                            m.Luring = bahasa == "EN" ? "Final comprehensive written exam session (90-120 minutes)." : "Pelaksanaan ujian akhir semester tertulis komprehensif (90-120 menit).";
                            m.Daring = bahasa == "EN" ? "Final digital exam submission verification on university LMS." : "Verifikasi lembar jawaban digital pada LMS universitas.";
                        }
                    }
                    else
                    {
                        // Every other week uses one lecture-and-practice pattern whose Luring
                        // minutes, 30 + 40 + 20, total 90 in both languages.
                        m.MetodeWaktu = bahasa == "EN" ? "Lecture & Guided Practice\n" + durStr : "Kuliah & Praktik Terbimbing\n" + durStr;
                        m.Luring = bahasa == "EN"
                            ? "Concept lecture 30 min; collaborative case study 40 min; reflection & debrief 20 min."
                            : "Pemaparan materi konsep 30 menit; studi kasus terbimbing 40 menit; refleksi kelas 20 menit.";
                        m.Daring = bahasa == "EN"
                            ? "Structured: Task synthesis & problem sets. Independent: Literature study and online resources."
                            : "BT: Penyusunan laporan ringkas & analisis mandiri. BM: Studi pustaka dan penelusuran referensi daring.";
                    }
                }

                // Each week is a new object; only the duration string is shared between weeks.
                list.Add(m);
            }

            return list;
        }

        // ==========================================
        // Advanced Dynamic Contextual AI Algorithms
        // ==========================================
        private static string CleanTopic(string raw)
        {
            // Blank input gives a fixed Indonesian placeholder whatever the syllabus language.
            if (string.IsNullOrWhiteSpace(raw)) return "Materi Pembelajaran";
            string cleaned = raw;
            
            // Remove source citations like [U1]
            cleaned = System.Text.RegularExpressions.Regex.Replace(cleaned, @"\[.*?\]", "");
            // Remove "(TM...)" durations
            cleaned = System.Text.RegularExpressions.Regex.Replace(cleaned, @"\(TM.*?\)", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            // Remove any "Minggu X:" prefix if accidentally generated in bahan kajian
            cleaned = System.Text.RegularExpressions.Regex.Replace(cleaned, @"^Minggu\s*\d+\s*:\s*", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            
            // Three regex passes remove all bracketed text (non-greedy, so "[U1] A [P2]" loses
            // both tags), any parenthesis starting with "TM" (case-insensitive), and a leading
            // "Minggu N:". Then spaces are trimmed, followed by leading and trailing '-', ':' and
            // ','. Task tags such as "(Tugas 1)" stay. Example: "Minggu 2: Desain Data [U1]"
            // becomes "Desain Data".
            return cleaned.Trim().Trim(new[] { '-', ':', ',' });
        }

        /// <summary>
        /// Sets IdCpmk and DeskripsiCpmk for one generic week. Week 8 covers the first one or two
        /// CPMK and week 16 covers all of them. The other fourteen weeks each get a single CPMK,
        /// assigned in list order across the semester.
        /// </summary>
        private static void AssignCpmkForWeek(MingguItem m, int w, List<CpmkItem> cpmks, string mk, string bahasa)
        {
            // With no CPMK, a placeholder code and a course sentence are used so the schedule
            // still renders.
            if (cpmks == null || cpmks.Count == 0)
            {
                m.IdCpmk = "CPMK 1";
                m.DeskripsiCpmk = bahasa == "EN" ? "Mastery of foundational theory and practical competencies of " + mk : "Penguasaan dasar teori dan kompetensi aplikatif mata kuliah " + mk;
                return;
            }

            // Special assignment: Week 8 (Midterm) & Week 16 (Final) evaluate multiple core CPMKs
            if (w == 8)
            {
                // Math.Min caps the count at two and Math.Max keeps at least one: a single CPMK
                // gives that code alone, and five CPMK give the first two, comma-separated.
                int cCount = Math.Max(1, Math.Min(2, cpmks.Count)); // Evaluates first 2 CPMKs (or 1 if only 1 exists)
                var midCpmks = cpmks.Take(cCount).ToList();
                m.IdCpmk = string.Join(", ", midCpmks.Select(c => c.Kode).ToArray());
                m.DeskripsiCpmk = bahasa == "EN"
                    ? "Midterm evaluation on the mastery of foundation competencies (" + m.IdCpmk + ")"
                    : "Evaluasi ketercapaian paruh semester penguasaan dasar keilmuan (" + m.IdCpmk + ")";
            }
            else if (w == 16)
            {
                // All codes in list order, joined with ", "; the description embeds that joined
                // string.
                m.IdCpmk = string.Join(", ", cpmks.Select(c => c.Kode).ToArray());
                m.DeskripsiCpmk = bahasa == "EN"
                    ? "Comprehensive final evaluation covering all course learning outcomes (" + m.IdCpmk + ")"
                    : "Evaluasi akhir komprehensif mencakup seluruh capaian pembelajaran lulusan (" + m.IdCpmk + ")";
            }
            else
            {
                // With one CPMK every ordinary week uses it; with two, weeks 1-7 use the first and
                // weeks 9-15 the second.
                int cpmkIdx;
                if (cpmks.Count <= 1)
                {
                    cpmkIdx = 0;
                }
                else if (cpmks.Count == 2)
                {
                    cpmkIdx = (w <= 7) ? 0 : 1;
                }
                else
                {
                    // Map remaining 14 weeks (weeks 1-7 and 9-15) to CPMK 1..N dynamically
                    int adjustedW = (w < 8) ? (w - 1) : (w - 2); // range 0..13
                    // Weeks 1-7 map to 0-6 and weeks 9-15 to 7-13, then scale by Count/14 with
                    // integer division. Three CPMK: weeks 1-5 get the first, weeks 6-7 and 9-11
                    // the second, weeks 12-15 the third. Four CPMK: weeks 1-4, 5-7, 9-12 and
                    // 13-15.
                    cpmkIdx = (adjustedW * cpmks.Count) / 14;
                    if (cpmkIdx >= cpmks.Count) cpmkIdx = cpmks.Count - 1;
                }

                var c = cpmks[cpmkIdx];
                m.IdCpmk = c.Kode;
                // Uses the CPMK's own description when present. Otherwise it builds an Indonesian
                // sentence, even when bahasa is "EN".
                m.DeskripsiCpmk = !string.IsNullOrWhiteSpace(c.Deskripsi) ? c.Deskripsi : string.Format("Penguasaan kompetensi {0} dalam bidang {1}", c.Kode, mk);
            }
        }

        /// <summary>
        /// Returns the Sub-CPMK sentence for week w. It starts with a numbered prefix ("Sub-CLO 3:
        /// " in English, "Sub-CPMK 3: " otherwise) and includes the cleaned topic, with a fixed set
        /// of level tags in parentheses for each week. Weeks 8 and 16 do not use the topic; they
        /// depend only on the exam model.
        /// </summary>
        private static string GenerateBloomSubCpmk(int w, string topic, string bahasa, string modelUts = "UJIAN_TULIS", string modelUas = "PROYEK")
        {
            bool en = (bahasa == "EN");
            // The prefix number is the week number, so Sub-CPMK numbering always runs 1 to 16.
            string prefix = en ? "Sub-CLO " + w + ": " : "Sub-CPMK " + w + ": ";

            switch (w)
            {
                case 1:
                    return prefix + (en ? "Students are able to identify, explain, and distinguish fundamental concepts of " + topic + " accurately (C2, A2)." : "Mahasiswa mampu mengidentifikasi, menjelaskan, dan membedakan konsep dasar " + topic + " secara tepat (C2, A2).");
                case 2:
                    return prefix + (en ? "Students are able to classify the characteristics and foundational principles of " + topic + " analytically (C2, C3)." : "Mahasiswa mampu mengklasifikasikan karakteristik dan prinsip dasar " + topic + " secara analitis (C2, C3).");
                case 3:
                    return prefix + (en ? "Students are able to apply operational concepts and demonstrate procedures of " + topic + " accurately (C3, P2)." : "Mahasiswa mampu menerapkan konsep operasional dan mendemonstrasikan prosedur " + topic + " secara tepat (C3, P2).");
                case 4:
                    return prefix + (en ? "Students are able to analyze critical problems and solve case studies in " + topic + " according to scientific standards (C4, P2)." : "Mahasiswa mampu menganalisis permasalahan kritis dan memecahkan studi kasus " + topic + " sesuai kaidah keilmuan (C4, P2).");
                case 5:
                    return prefix + (en ? "Students are able to differentiate key parameters and investigate empirical variations in " + topic + " rigorously (C4)." : "Mahasiswa mampu membedakan parameter kunci dan menginvestigasi variasi empiris " + topic + " secara mendalam (C4).");
                case 6:
                    return prefix + (en ? "Students are able to synthesize theoretical components and model complex problem scenarios in " + topic + " (C4, C5)." : "Mahasiswa mampu mensintesis komponen teoritis dan memodelkan skenario masalah kompleks " + topic + " (C4, C5).");
                case 7:
                    return prefix + (en ? "Students are able to evaluate data validity, critique diagnostic instruments in " + topic + ", and formulate verified conclusions (C5)." : "Mahasiswa mampu mengevaluasi validitas data, mengkritisi instrumen diagnostik " + topic + ", dan merumuskan simpulan terverifikasi (C5).");
                case 8:
                    if (modelUts == "PROYEK")
                    {
                        return prefix + (en ? "Students are able to present project proposals and initial prototypes (Milestone 1) solving real-world problems collaboratively (C4, P3, A4)." : "Mahasiswa mampu mempresentasikan rancangan proposal dan purwarupa (milestone 1) proyek terapan berbasis pemecahan masalah nyata (PjBL) secara kolaboratif (C4, P3, A4).");
                    }
                    else if (modelUts == "TAKE_HOME")
                    {
                        return prefix + (en ? "Students are able to construct critical analysis papers and structured problem solutions (Take-Home Exam) based on empirical data (C4, C5)." : "Mahasiswa mampu menyusun naskah analisis kritis dan penyelesaian kasus terstruktur komprehensif (Take-Home Exam) berbasis data dan kajian ilmiah (C4, C5).");
                    }
                    else if (modelUts == "PORTOFOLIO")
                    {
                        return prefix + (en ? "Students are able to compile a midterm performance portfolio accompanied by self-reflective analysis and enhancement plans (C4, A4)." : "Mahasiswa mampu menyajikan kompilasi portofolio unjuk kerja paruh semester disertai refleksi pembelajaran mandiri dan rencana perbaikan (C4, A4).");
                    }
                    // Any UTS model other than the three named ones, including the default
                    // "UJIAN_TULIS", gets this written-exam sentence.
                    return prefix + (en ? "Students are able to demonstrate and prove mastery of weeks 1-7 course competencies through the Midterm Examination with academic integrity (C4, C5)." : "Mahasiswa mampu membuktikan penguasaan capaian pembelajaran materi pekan ke-1 s.d. 7 melalui Ujian Tengah Semester secara mandiri dan akuntabel (C4, C5).");
                case 9:
                    return prefix + (en ? "Students are able to formulate advanced strategies and develop implementation frameworks for " + topic + " based on contemporary evidence (C4, C5)." : "Mahasiswa mampu merumuskan strategi lanjutan dan mengembangkan kerangka kerja implementasi " + topic + " berbasis bukti kontemporer (C4, C5).");
                case 10:
                    return prefix + (en ? "Students are able to develop experimental designs/models in " + topic + " considering technical constraints (C5, P3)." : "Mahasiswa mampu mengembangkan rancangan eksperimental/model kerja " + topic + " dengan mempertimbangkan batasan teknis (C5, P3).");
                case 11:
                    return prefix + (en ? "Students are able to design and execute a collaborative Project-Based Learning (PjBL) deliverable in " + topic + " (C6, P3)." : "Mahasiswa mampu merancang dan mengeksekusi proyek berbasis luaran (PjBL) " + topic + " secara kolaboratif (C6, P3).");
                case 12:
                    return prefix + (en ? "Students are able to synthesize creative solutions and produce comprehensive drafts for " + topic + " (C6, P4)." : "Mahasiswa mampu mensintesis solusi kreatif dan memproduksi draf luaran komprehensif " + topic + " (C6, P4).");
                case 13:
                    return prefix + (en ? "Students are able to perform quality audits, test feasibility, and refine deliverables in " + topic + " through structured peer reviews (C5, C6)." : "Mahasiswa mampu mengaudit kualitas, menguji kelayakan, dan menyempurnakan luaran " + topic + " melalui telaah kritis terstruktur (C5, C6).");
                case 14:
                    return prefix + (en ? "Students are able to validate final product outcomes in " + topic + " and compile professional accountability documentation (C6, A4)." : "Mahasiswa mampu memvalidasi hasil akhir luaran produk/analisis " + topic + " serta menyusun laporan pertanggungjawaban profesional (C6, A4).");
                case 15:
                    return prefix + (en ? "Students are able to curate premier artifacts, compile publication-grade dossiers for " + topic + ", and present findings persuasively (C6, P4)." : "Mahasiswa mampu mengkurasi karya unggulan, menyusun dokumen portofolio profesional " + topic + ", dan mempresentasikan temuan secara persuasif (C6, P4).");
                case 16:
                // The default label shares the week-16 code, so a week number outside 1-16
                // receives a UAS sentence instead of an error.
                default:
                    if (modelUas == "PROYEK")
                    {
                        return prefix + (en ? "Students are able to demonstrate final project deliverables (PjBL Capstone), validate solution impact, and defend their work in a public defense/exhibition (C6, P5, A5)." : "Mahasiswa mampu mendemonstrasikan produk/luaran akhir proyek terapan (PjBL Capstone), memvalidasi dampak solusi, serta mempertahankan karyanya dalam sidang/pameran publik (C6, P5, A5).");
                    }
                    else if (modelUas == "TAKE_HOME")
                    {
                        return prefix + (en ? "Students are able to formulate comprehensive synthesis papers or policy briefs from structured independent research (Take-Home Final Exam) (C5, C6)." : "Mahasiswa mampu merumuskan naskah sintesis komprehensif atau naskah kebijakan berbasis riset mandiri terstruktur (Take-Home Final Exam) dengan standar akademik unggul (C5, C6).");
                    }
                    else if (modelUas == "PORTOFOLIO")
                    {
                        return prefix + (en ? "Students are able to curate an integrated final performance portfolio, demonstrate professional competencies, and defend their learning trajectory before evaluators (C6, P5, A5)." : "Mahasiswa mampu mengkurasi portofolio karya final terintegrasi, mendemonstrasikan unjuk kerja profesional, dan mempertanggungjawabkan jejak revisi di hadapan dewan penguji (C6, P5, A5).");
                    }
                    // UAS fallback for "UJIAN_TULIS" and for any unrecognised model.
                    return prefix + (en ? "Students are able to complete comprehensive C4-C6 analytical exam problems testing full integration of all course learning outcomes (C5, C6)." : "Mahasiswa mampu menyelesaikan soal evaluasi komprehensif C4-C6 yang menguji penguasaan integratif seluruh capaian pembelajaran lulusan (C5, C6).");
            }
        }

        /// <summary>
        /// Returns a map from week number to that week's assessment string. Weeks 8 and 16 are
        /// always set from the exam models, quizzes add weeks 7 and 14, and task weeks depend on
        /// the quiz flag and task count. For 1 to 5 tasks, the percentages in these strings equal
        /// the shares GenerateBobotPenilaian computes for the same settings.
        /// </summary>
        private static Dictionary<int, string> BuildEvaluationSchedule(int targetTugas, bool sertakanKuis, string bahasa, string modelUts = "UJIAN_TULIS", string modelUas = "PROYEK")
        {
            // Later assignments to the same key would replace earlier ones; the week choices below
            // never reuse a key within one call.
            var dict = new Dictionary<int, string>();
            bool en = (bahasa == "EN");

            // UTS (Week 8)
            if (modelUts == "PROYEK")
            {
                // Every UTS variant states 20% and every UAS variant 30%, the fixed exam weights
                // used in GenerateBobotPenilaian.
                dict[8] = en ? "Criteria: Project Milestone 1 Rubric (Proposal & Prototype); Form: Project Performance Assessment (UTS) (Weight: 20%)" : "Kriteria: Rubrik Milestone Proyek 1 (Proposal & Prototipe); Bentuk: Unjuk Kerja / Presentasi Proyek (UTS) (Bobot: 20%)";
            }
            else if (modelUts == "TAKE_HOME")
            {
                dict[8] = en ? "Criteria: Deep Case Analysis Rubric; Form: Structured Take-Home Examination (UTS) (Weight: 20%)" : "Kriteria: Rubrik Analisis Kasus Mendalam; Bentuk: Take-Home Examination Terstruktur (UTS) (Bobot: 20%)";
            }
            else if (modelUts == "PORTOFOLIO")
            {
                dict[8] = en ? "Criteria: Midterm Portfolio & Reflection Rubric; Form: Structured Portfolio Assessment (UTS) (Weight: 20%)" : "Kriteria: Rubrik Portofolio Paruh Semester & Refleksi; Bentuk: Asesmen Portofolio Terstruktur (UTS) (Bobot: 20%)";
            }
            else
            {
                dict[8] = en ? "Criteria: Written Exam / Analytical Case Rubric; Form: Midterm Examination (UTS) (Weight: 20%)" : "Kriteria: Rubrik Ujian Tertulis / Studi Kasus Analitis; Bentuk: Ujian Tengah Semester (UTS) (Bobot: 20%)";
            }

            // UAS (Week 16)
            if (modelUas == "PROYEK")
            {
                dict[16] = en ? "Criteria: Applied Project Deliverables & Defense Rubric; Form: Capstone Project Exhibition / Defense (UAS) (Weight: 30%)" : "Kriteria: Rubrik Luaran Proyek Terapan & Gelar Karya; Bentuk: Pameran / Sidang Proyek Akhir (UAS) (Bobot: 30%)";
            }
            else if (modelUas == "TAKE_HOME")
            {
                dict[16] = en ? "Criteria: Comprehensive Applied Paper Rubric; Form: Take-Home Final Examination (UAS) (Weight: 30%)" : "Kriteria: Rubrik Makalah Komprehensif Terapan; Bentuk: Take-Home Final Examination (UAS) (Bobot: 30%)";
            }
            else if (modelUas == "PORTOFOLIO")
            {
                dict[16] = en ? "Criteria: Final Portfolio Curation & Defense Rubric; Form: Capstone Portfolio & Competency Defense (UAS) (Weight: 30%)" : "Kriteria: Rubrik Kurasi Portofolio Final & Sidang Lisan; Bentuk: Portofolio Capstone & Sidang Kompetensi (UAS) (Bobot: 30%)";
            }
            else
            {
                dict[16] = en ? "Criteria: Comprehensive Theory & Case Rubric; Form: Final Written Examination (UAS) (Weight: 30%)" : "Kriteria: Rubrik Ujian Teori & Kasus Komprehensif; Bentuk: Ujian Akhir Semester Tertulis (UAS) (Bobot: 30%)";
            }

            // Kuis 1 (Week 7) & Kuis 2 (Week 14)
            if (sertakanKuis)
            {
                // Each quiz is shown as 5%, half of the 10-point quiz component. None of the task
                // weeks chosen below in this branch is 7 or 14, so no quiz entry is overwritten.
                dict[7] = en ? "Criteria: Objective/Short-Answer Test; Form: Scheduled Quiz 1 (Weight: 5%)" : "Kriteria: Tes Objektif / Uraian Terbatas; Bentuk: Kuis 1 Terjadwal (Bobot: 5%)";
                dict[14] = en ? "Criteria: Problem Solving Test; Form: Scheduled Quiz 2 (Weight: 5%)" : "Kriteria: Tes Pemecahan Masalah; Bentuk: Kuis 2 Terjadwal (Bobot: 5%)";

                // Task weeks are spread on both sides of week 8: one task lands in week 11, two in
                // 4 and 11, three in 4, 10 and 13.
                if (targetTugas == 1)
                {
                    dict[11] = en ? "Criteria: Holistic Project Rubric; Form: Task 1 (PjBL Project) (Weight: 30%)" : "Kriteria: Rubrik Holistik Proyek; Bentuk: Tugas 1 (Project-Based Learning / PjBL) (Bobot: 30%)";
                }
                else if (targetTugas == 2)
                {
                    dict[4] = en ? "Criteria: Analytic Case Rubric; Form: Task 1 (Case Method) (Weight: 15%)" : "Kriteria: Rubrik Analitik Studi Kasus; Bentuk: Tugas 1 (Case Method) (Bobot: 15%)";
                    dict[11] = en ? "Criteria: Holistic Project Rubric; Form: Task 2 (PjBL Project) (Weight: 15%)" : "Kriteria: Rubrik Holistik Proyek; Bentuk: Tugas 2 (Project-Based Learning / PjBL) (Bobot: 15%)";
                }
                else if (targetTugas == 3)
                {
                    dict[4] = en ? "Criteria: Analytic Case Rubric; Form: Task 1 (Case Method) (Weight: 10%)" : "Kriteria: Rubrik Analitik Studi Kasus; Bentuk: Tugas 1 (Case Method) (Bobot: 10%)";
                    dict[10] = en ? "Criteria: Holistic Project Rubric; Form: Task 2 (PjBL Project) (Weight: 10%)" : "Kriteria: Rubrik Holistik Proyek; Bentuk: Tugas 2 (Project-Based Learning / PjBL) (Bobot: 10%)";
                    dict[13] = en ? "Criteria: Dossier Validation Rubric; Form: Task 3 (Quality Revision) (Weight: 10%)" : "Kriteria: Rubrik Validasi Portofolio; Bentuk: Tugas 3 (Dossier & Refleksi Mutu) (Bobot: 10%)";
                }
                else if (targetTugas == 4)
                {
                    // Four tasks share the 30 points as 8, 8, 7, 7, the same remainder rule as
                    // GenerateBobotPenilaian.
                    dict[3] = en ? "Criteria: Analytic Rubric; Form: Task 1 (Case Study) (Weight: 8%)" : "Kriteria: Rubrik Analitik; Bentuk: Tugas 1 (Studi Kasus) (Bobot: 8%)";
                    dict[6] = en ? "Criteria: Critical Analysis Rubric; Form: Task 2 (Paper Review) (Weight: 8%)" : "Kriteria: Rubrik Analisis Kritis; Bentuk: Tugas 2 (Kajian Analitik) (Bobot: 8%)";
                    dict[10] = en ? "Criteria: Holistic Project Rubric; Form: Task 3 (PjBL Project) (Weight: 7%)" : "Kriteria: Rubrik Holistik Proyek; Bentuk: Tugas 3 (Project PjBL) (Bobot: 7%)";
                    dict[13] = en ? "Criteria: Dossier Validation Rubric; Form: Task 4 (Quality Revision) (Weight: 7%)" : "Kriteria: Rubrik Validasi Portofolio; Bentuk: Tugas 4 (Validasi Mutu) (Bobot: 7%)";
                }
                else
                {
                    // Five or more tasks all take this branch, which schedules exactly five task
                    // weeks (3, 5, 10, 12 and 15) at 6% each.
                    dict[3] = en ? "Criteria: Analytic Rubric; Form: Task 1 (Case Study) (Weight: 6%)" : "Kriteria: Rubrik Analitik; Bentuk: Tugas 1 (Studi Kasus) (Bobot: 6%)";
                    dict[5] = en ? "Criteria: Analytic Rubric; Form: Task 2 (Critical Synthesis) (Weight: 6%)" : "Kriteria: Rubrik Analitik; Bentuk: Tugas 2 (Sintesis Kritis) (Bobot: 6%)";
                    dict[10] = en ? "Criteria: Holistic Project Rubric; Form: Task 3 (PjBL Project) (Weight: 6%)" : "Kriteria: Rubrik Holistik Proyek; Bentuk: Tugas 3 (Project PjBL) (Bobot: 6%)";
                    dict[12] = en ? "Criteria: Product Design Rubric; Form: Task 4 (Prototype) (Weight: 6%)" : "Kriteria: Rubrik Desain Produk; Bentuk: Tugas 4 (Prototipe/Draf) (Bobot: 6%)";
                    dict[15] = en ? "Criteria: Portfolio Validation Rubric; Form: Task 5 (Final Dossier) (Weight: 6%)" : "Kriteria: Rubrik Portofolio; Bentuk: Tugas 5 (Dossier Portofolio) (Bobot: 6%)";
                }
            }
            else
            {
                // No Kuis: allocate full 30% or 40% to tasks scheduled across the 16 weeks
                if (targetTugas == 1)
                {
                    // Without quizzes, a single task carries the whole 40-point pool.
                    dict[11] = en ? "Criteria: Holistic Project Rubric; Form: Task 1 (PjBL Project) (Weight: 40%)" : "Kriteria: Rubrik Holistik Proyek; Bentuk: Tugas 1 (Project-Based Learning / PjBL) (Bobot: 40%)";
                }
                else if (targetTugas == 2)
                {
                    dict[4] = en ? "Criteria: Analytic Case Rubric; Form: Task 1 (Case Method) (Weight: 20%)" : "Kriteria: Rubrik Analitik Studi Kasus; Bentuk: Tugas 1 (Case Method) (Bobot: 20%)";
                    dict[11] = en ? "Criteria: Holistic Project Rubric; Form: Task 2 (PjBL Project) (Weight: 20%)" : "Kriteria: Rubrik Holistik Proyek; Bentuk: Tugas 2 (Project-Based Learning / PjBL) (Bobot: 20%)";
                }
                else if (targetTugas == 3)
                {
                    // 40 over 3 gives 14, 13, 13, with the remainder going to task 1 as in
                    // GenerateBobotPenilaian.
                    dict[4] = en ? "Criteria: Analytic Case Rubric; Form: Task 1 (Case Method) (Weight: 14%)" : "Kriteria: Rubrik Analitik Studi Kasus; Bentuk: Tugas 1 (Case Method) (Bobot: 14%)";
                    dict[10] = en ? "Criteria: Holistic Project Rubric; Form: Task 2 (PjBL Project) (Weight: 13%)" : "Kriteria: Rubrik Holistik Proyek; Bentuk: Tugas 2 (Project-Based Learning / PjBL) (Bobot: 13%)";
                    dict[13] = en ? "Criteria: Dossier Validation Rubric; Form: Task 3 (Quality Revision) (Weight: 13%)" : "Kriteria: Rubrik Validasi Portofolio; Bentuk: Tugas 3 (Dossier & Refleksi Mutu) (Bobot: 13%)";
                }
                else if (targetTugas == 4)
                {
                    dict[4] = en ? "Criteria: Analytic Case Rubric; Form: Task 1 (Case Method) (Weight: 10%)" : "Kriteria: Rubrik Analitik Studi Kasus; Bentuk: Tugas 1 (Case Method) (Bobot: 10%)";
                    dict[6] = en ? "Criteria: Critical Analysis Rubric; Form: Task 2 (Paper Review) (Weight: 10%)" : "Kriteria: Rubrik Analisis Kritis; Bentuk: Tugas 2 (Kajian Analitik) (Bobot: 10%)";
                    dict[10] = en ? "Criteria: Holistic Project Rubric; Form: Task 3 (PjBL Project) (Weight: 10%)" : "Kriteria: Rubrik Holistik Proyek; Bentuk: Tugas 3 (Project PjBL) (Bobot: 10%)";
                    dict[13] = en ? "Criteria: Dossier Validation Rubric; Form: Task 4 (Quality Revision) (Weight: 10%)" : "Kriteria: Rubrik Validasi Portofolio; Bentuk: Tugas 4 (Validasi Mutu) (Bobot: 10%)";
                }
                else
                {
                    // Five or more tasks use weeks 3, 5, 10, 12 and 14 at 8% each; week 14 is free
                    // here because no quiz is scheduled.
                    dict[3] = en ? "Criteria: Analytic Rubric; Form: Task 1 (Case Study) (Weight: 8%)" : "Kriteria: Rubrik Analitik; Bentuk: Tugas 1 (Studi Kasus) (Bobot: 8%)";
                    dict[5] = en ? "Criteria: Analytic Rubric; Form: Task 2 (Critical Synthesis) (Weight: 8%)" : "Kriteria: Rubrik Analitik; Bentuk: Tugas 2 (Sintesis Kritis) (Bobot: 8%)";
                    dict[10] = en ? "Criteria: Holistic Project Rubric; Form: Task 3 (PjBL Project) (Weight: 8%)" : "Kriteria: Rubrik Holistik Proyek; Bentuk: Tugas 3 (Project PjBL) (Bobot: 8%)";
                    dict[12] = en ? "Criteria: Product Design Rubric; Form: Task 4 (Prototype) (Weight: 8%)" : "Kriteria: Rubrik Desain Produk; Bentuk: Tugas 4 (Prototipe/Draf) (Bobot: 8%)";
                    dict[14] = en ? "Criteria: Portfolio Validation Rubric; Form: Task 5 (Final Dossier) (Weight: 8%)" : "Kriteria: Rubrik Portofolio; Bentuk: Tugas 5 (Dossier Portofolio) (Bobot: 8%)";
                }
            }

            return dict;
        }

        /// <summary>
        /// Chooses the indicator sentence for a week. Weeks 8 and 16 have fixed text; other weeks
        /// look up their schedule string and match on its wording, so the result depends on the
        /// exact labels BuildEvaluationSchedule writes.
        /// </summary>
        private static string GenerateContextualIndikator(int w, string cleanTopic, Dictionary<int, string> schedule, string bahasa)
        {
            bool en = (bahasa == "EN");
            // Exam weeks ignore both the topic and the schedule entry, so their indicator does not
            // change with the exam model.
            if (w == 8)
            {
                return en
                    ? "Midterm exam score ≥ 75; demonstrated analytical proficiency in concept synthesis and midterm problem-solving."
                    : "Skor evaluasi UTS ≥ 75; kecakapan analitis dalam sintesis konsep dan pemecahan masalah paruh semester terbukti valid.";
            }
            else if (w == 16)
            {
                return en
                    ? "Comprehensive final exam score ≥ 75; portfolio meets advanced rubric proficiency standards; convincing academic defense."
                    : "Skor UAS komprehensif ≥ 75; mutu karya/portofolio memenuhi parameter rubrik level mahir; argumentasi sidang meyakinkan.";
            }
            else
            {
                // A null schedule is tolerated and simply gives the general indicator.
                if (schedule != null && schedule.ContainsKey(w))
                {
                    string asm = schedule[w];
                    // Tested in order: task 1, task 2, any other task, then quizzes. Both the
                    // Indonesian and English labels are checked because a schedule string is
                    // written in one language or the other.
                    if (asm.Contains("Tugas 1") || asm.Contains("Task 1"))
                    {
                        return en
                            ? string.Format("Accuracy in Case Study Task 1 analysis; analytic rubric compliance; originality ({0}) (similarity <20%).", cleanTopic)
                            : string.Format("Ketepatan analisis studi kasus Tugas 1; kepatuhan format rubrik analitik; orisinalitas analisis {0} (kemiripan <20%).", cleanTopic);
                    }
                    else if (asm.Contains("Tugas 2") || asm.Contains("Task 2"))
                    {
                        return en
                            ? string.Format("Completeness of Project-Based Task 2 deliverables; holistic rubric alignment for {0}; solid team collaboration.", cleanTopic)
                            : string.Format("Kelengkapan luaran proyek Tugas 2 (PjBL); kesesuaian spesifikasi mutu dan rubrik holistik {0}; kerja sama tim solid.", cleanTopic);
                    }
                    else if (asm.Contains("Tugas") || asm.Contains("Task"))
                    {
                        // Tasks 3 to 5 share this sentence; they reach it because their label
                        // contains "Tugas" or "Task" but neither earlier label.
                        return en
                            ? string.Format("Quality of portfolio revision and quality audit in {0}; professional industry benchmarks satisfied; zero plagiarism.", cleanTopic)
                            : string.Format("Kualitas revisi dossier dan audit mutu luaran {0}; pemenuhan standar profesional keilmuan; bebas plagiasi.", cleanTopic);
                    }
                    else if (asm.Contains("Kuis") || asm.Contains("Quiz"))
                    {
                        // Quiz strings contain neither "Tugas" nor "Task", so only this test
                        // catches them.
                        return en
                            ? string.Format("Quiz test score ≥ 75; accuracy in theoretical mastery and concept problem-solving for {0}.", cleanTopic)
                            : string.Format("Skor tes Kuis ≥ 75; ketepatan penguasaan prinsip dan pemecahan konsep materi {0}.", cleanTopic);
                    }
                }

                // Weeks with no scheduled entry, or with an entry matching none of the labels, get
                // the general participation indicator.
                return en
                    ? string.Format("Accuracy in concept mastery of {0}; active discussion participation and weekly worksheet completion verified.", cleanTopic)
                    : string.Format("Ketepatan identifikasi dan pemahaman konsep {0}; keaktifan diskusi dan ketuntasan lembar kerja mingguan terverifikasi.", cleanTopic);
            }
        }

        /// <summary>
        /// Emits up to five fixed creative-writing tasks, one per threshold: targetTugas 3 gives
        /// tasks 1-3, any value of 5 or more gives all five, and zero or less gives an empty list.
        /// Only the CPMK codes vary between calls.
        /// </summary>
        public static List<TugasItem> GenerateCreativeWritingTugasList(List<CpmkItem> cpmks, int targetTugas = 3)
        {
            var list = new List<TugasItem>();
            // Missing CPMK fall back to the labels "CPMK 1" to "CPMK 3" instead of repeating an
            // existing code.
            string c1 = cpmks.Count > 0 ? cpmks[0].Kode : "CPMK 1";
            string c2 = cpmks.Count > 1 ? cpmks[1].Kode : "CPMK 2";
            string c3 = cpmks.Count > 2 ? cpmks[2].Kode : "CPMK 3";

            // Each task is added only when the target reaches its number, so the list is always a
            // prefix of the same five tasks.
            if (targetTugas >= 1)
            {
                var t1 = new TugasItem();
                t1.Nomor = 1;
                t1.Judul = "Creative Brief & Penulisan Fiksi Mikro (Flash Fiction)";
                t1.Pustaka = "[U1] Morley (2007) dan [U2] Dev et al. (2009)";
                t1.Cpmk = c1 + " dan " + c2;
                t1.Deskripsi = "Mahasiswa menyusun lembar creative brief komprehensif (analisis audiens sasaran, premis cerita, sudut pandang/POV, dan nada estetis) serta menulis naskah fiksi mikro (flash fiction) orisinal berbahasa Inggris sebanyak 300-400 kata. Naskah harus mendemonstrasikan penerapan teknik showing vs telling, penokohan yang hidup, dan resolusi konflik naratif yang memikat.";
                t1.IndikatorKriteriaBobot = "Kelengkapan creative brief (30%), orisinalitas karakter & latar cerita (35%), dan penguasaan teknik showing vs telling serta konsistensi POV (35%).";
                t1.JadwalPelaksanaan = "Minggu ke-2 s/d Minggu ke-4 semester berjalan.";
                t1.LainLain = "Naskah diketik spasi 1.5, font Times New Roman 12pt, bebas plagiarisme (Turnitin < 15%), diunggah ke LMS dan disiapkan untuk workshop kelas.";
                t1.DaftarRujukan = "[U1], [U2], dan [P1]";
                list.Add(t1);
            }

            if (targetTugas >= 2)
            {
                var t2 = new TugasItem();
                t2.Nomor = 2;
                t2.Judul = "Penulisan Puisi Estetis & Draf Nonfiksi Kreatif (Memoir/Personal Essay)";
                t2.Pustaka = "[U1] dan [P1]";
                t2.Cpmk = c3;
                t2.Deskripsi = "Mahasiswa menggubah satu karya puisi berbahasa Inggris (16-30 baris) dengan eksplorasi citraan indrawi (imagery) dan metafora segar, serta satu esai nonfiksi kreatif/memoir (500-700 kata) yang mengolah pengalaman faktual menjadi narasi sastrawi yang reflektif dan mematuhi etika penulisan fakta.";
                t2.IndikatorKriteriaBobot = "Kekayaan citraan dan metafora puisi (40%), kedalaman refleksi naratif dan etika nonfiksi (40%), dan kekayaan diksi puitika sastra Inggris (20%).";
                t2.JadwalPelaksanaan = "Minggu ke-9 s/d Minggu ke-12 semester berjalan.";
                t2.LainLain = "Disertai catatan kepengarangan pendek (100 kata) mengenai pilihan tema dan gaya bahasa, serta dibacakan dalam sesi public reading kelas.";
                t2.DaftarRujukan = "[U1], [P1], dan [P2]";
                list.Add(t2);
            }

            if (targetTugas >= 3)
            {
                var t3 = new TugasItem();
                t3.Nomor = 3;
                t3.Judul = "Penyusunan Revision Dossier, Telaah Sejawat & Line Editing Naskah";
                t3.Pustaka = "[U1], [U2], dan [P1]";
                t3.Cpmk = c2 + " dan " + c3;
                t3.Deskripsi = "Mahasiswa menyusun berkas Revision Dossier yang memuat naskah sebelum dan sesudah revisi (draf awal vs draf akhir), melampirkan lembar telaah sejawat (peer review) dari minimal 2 rekan mahasiswa, serta menuliskan pertanggungjawaban alasan perubahan (rationale of changes) baik pada level makro (plot/karakter) maupun mikro (line editing, gramatika, dan tanda baca).";
                t3.IndikatorKriteriaBobot = "Ketajaman tindak lanjut masukan telaah sejawat (40%), signifikansi perbaikan kualitas cerita (35%), dan kerapian line editing serta aksentuasi gaya bahasa (25%).";
                t3.JadwalPelaksanaan = "Minggu ke-13 s/d Minggu ke-14 semester berjalan.";
                t3.LainLain = "Revision Dossier menjadi prasyarat mutlak kelayakan pengajuan berkas portofolio final tiga genre pada UAS.";
                t3.DaftarRujukan = "[U1], [U2], [P1], dan [P2]";
                list.Add(t3);
            }

            // Tasks 4 and 5 exist only for larger targets; their weeks (15, and 15 to 16) coincide
            // with the portfolio and UAS weeks of the fixed schedule.
            if (targetTugas >= 4)
            {
                var t4 = new TugasItem();
                t4.Nomor = 4;
                t4.Judul = "Kurasi Portofolio Tiga Genre & Author's Statement";
                t4.Pustaka = "[U1], [U2], [P1], [P2]";
                t4.Cpmk = c1 + ", " + c2 + ", " + c3;
                t4.Deskripsi = "Mahasiswa mengkurasi antologi naskah karya pilihan terbaik dari tiga genre yang telah disempurnakan, menyusun kata pengantar reflektif pengarang (Author's Statement 300 kata), dan melampirkan lembar deklarasi orisinalitas.";
                t4.IndikatorKriteriaBobot = "Kematangan suara kepengarangan (40%), kesatuan tematik antologi (35%), dan estetika tata letak naskah (25%).";
                t4.JadwalPelaksanaan = "Minggu ke-15 semester berjalan.";
                t4.LainLain = "Dikemas dalam bentuk berkas PDF interaktif untuk penilaian sidang UAS.";
                t4.DaftarRujukan = "[U1], [U2], [P1], dan [P2]";
                list.Add(t4);
            }

            if (targetTugas >= 5)
            {
                var t5 = new TugasItem();
                t5.Nomor = 5;
                t5.Judul = "Showcase Publik & Presentasi Pertanggungjawaban Estetis";
                t5.Pustaka = "[U1] dan [P1]";
                t5.Cpmk = c3;
                t5.Deskripsi = "Mahasiswa membacakan salah satu naskah puisi/fiksi pilihan secara publik dan menjawab telaah kritis audiens mengenai teknik kepengarangan.";
                t5.IndikatorKriteriaBobot = "Artikulasi dan intonasi pembacaan (40%), argumentasi pembelaan karya (40%), dan daya pikat audiens (20%).";
                t5.JadwalPelaksanaan = "Minggu ke-15 s/d Minggu ke-16.";
                t5.LainLain = "Dapat berupa rekaman audio visual atau pementasan baca karya.";
                t5.DaftarRujukan = "[U1] dan [P1]";
                list.Add(t5);
            }

            return list;
        }

        /// <summary>
        /// Returns nine fixed rubric rows. TUGAS I, II, III and UAS each have two rows at weight
        /// 50, and UTS has one row at weight 100, so each category's rows total 100. Nomor restarts
        /// at 1 within each category, and no row depends on the task count.
        /// </summary>
        public static List<RubrikItem> GenerateCreativeWritingRubrikList(List<CpmkItem> cpmks)
        {
            var list = new List<RubrikItem>();
            // Same label fallback as the creative-writing task builder, so task and rubric codes
            // line up for short CPMK lists.
            string c1 = cpmks.Count > 0 ? cpmks[0].Kode : "CPMK 1";
            string c2 = cpmks.Count > 1 ? cpmks[1].Kode : "CPMK 2";
            string c3 = cpmks.Count > 2 ? cpmks[2].Kode : "CPMK 3";

            // Rubrik for Tugas 1 (Weight 50 each)
            list.Add(new RubrikItem
            {
                Nomor = 1,
                Kategori = "TUGAS I",
                PoinPenilaian = "Arsitektur Naratif, Premis Cerita & Karakterisasi Fiksi Mikro",
                Cpmk = c1 + " & " + c2,
                SangatKompeten = "Premis sangat orisinal; tokoh utama memiliki motivasi dan dimensi emosional yang kuat; konflik naratif terbangun organis dengan resolusi memikat sesuai brief.",
                Kompeten = "Struktur alur jelas dan runtut; tokoh cukup konsisten; konflik dan resolusi terhubung secara memadai.",
                CukupKompeten = "Alur cerita tertebak atau klise; penokohan cenderung datar (two-dimensional); konflik kurang tergali intensitasnya.",
                KurangKompeten = "Narasi tidak fokus; tokoh bertindak tanpa motivasi yang jelas; alur melompat-lompat membingungkan pembaca.",
                TidakKompeten = "Naskah tidak memiliki kesatuan naratif, tidak lengkap, atau terindikasi pelanggaran plagiarisme.",
                Bobot = 50
            });

            // Nomor 2 is the row's position within its category, not within the whole list.
            list.Add(new RubrikItem
            {
                Nomor = 2,
                Kategori = "TUGAS I",
                PoinPenilaian = "Penerapan Teknik Showing-Telling, Suara Naratif (Voice) & Konsistensi POV",
                Cpmk = c2,
                SangatKompeten = "Luar biasa dalam mendemonstrasikan prinsip showing vs telling; citraan visual dan indrawi sangat hidup; voice khas dan memikat; POV konsisten dari awal hingga akhir.",
                Kompeten = "Prinsip showing diterapkan secara dominan; POV konsisten; bahasa deskriptif efektif membangun suasana.",
                CukupKompeten = "Terlalu banyak eksposisi langsung (telling); POV sesekali bergeser; diksi cenderung umum/generik.",
                KurangKompeten = "Narasi kering dan kaku; minim visualisasi indrawi; pergeseran POV mengacaukan perspektif pembaca.",
                TidakKompeten = "Bahasa tidak komunikatif; gagal menerapkan kaidah dasar penulisan fiksi bahasa Inggris.",
                Bobot = 50
            });

            // Rubrik for Tugas 2 (Weight 50 each)
            list.Add(new RubrikItem
            {
                Nomor = 1,
                Kategori = "TUGAS II",
                PoinPenilaian = "Eksplorasi Citraan Indrawi, Metafora & Struktur Puitika (Poetry Craft)",
                Cpmk = c3,
                SangatKompeten = "Diksi bahasa Inggris luar biasa kaya dan presisi; metafora dan simbol segar tanpa klise; pemenggalan baris (line breaks) dan enjambment menghasilkan resonansi estetis yang mendalam.",
                Kompeten = "Citraan indrawi jelas dan menggugah; metafora tepat; ritme bait tertata rapi.",
                CukupKompeten = "Citraan konvensional dan klise; ritme puitis agak tersendat; pemenggalan baris belum memiliki fungsi artistik yang jelas.",
                KurangKompeten = "Karya menyerupai prosa biasa yang dipotong-potong menjadi baris; minim resonansi emosional dan musikalitas.",
                TidakKompeten = "Tidak mencerminkan karya puisi sastra berbahasa Inggris.",
                Bobot = 50
            });

            list.Add(new RubrikItem
            {
                Nomor = 2,
                Kategori = "TUGAS II",
                PoinPenilaian = "Kebenaran Naratif, Refleksi Makna & Etika Nonfiksi Kreatif (CNF Ethics)",
                Cpmk = c3,
                SangatKompeten = "Eksplorasi pengalaman riil sangat otentik, reflektif dan berani; mampu menghubungkan pengalaman personal dengan kebenaran universal; etika representasi tokoh dan fakta terjaga utuh.",
                Kompeten = "Narasi nonfiksi jujur, mengalir lancar, dan refleksi diri terartikulasi dengan baik.",
                CukupKompeten = "Narasi lebih menyerupai kronologi catatan harian biasa; refleksi filosofis kurang berkembang.",
                KurangKompeten = "Pemaparan dangkal; mencampuradukkan fakta tanpa kesadaran etika kepenulisan nonfiksi.",
                TidakKompeten = "Cerita fiktif yang diklaim sebagai nonfiksi atau melanggar kode etik privasi narasumber.",
                Bobot = 50
            });

            // Rubrik for Tugas 3 (Weight 50 each)
            list.Add(new RubrikItem
            {
                Nomor = 1,
                Kategori = "TUGAS III",
                PoinPenilaian = "Ketajaman Telaah Sejawat & Line Editing Berkas Revision Dossier",
                Cpmk = c2 + " & " + c3,
                SangatKompeten = "Tindak lanjut masukan telaah sejawat sangat tajam; perbaikan makro dan mikro memperlihatkan lonjakan kualitas naskah yang luar biasa.",
                Kompeten = "Telaah sejawat ditindaklanjuti secara konsisten; line editing rapi dan tata bahasa terstandardisasi.",
                CukupKompeten = "Perbaikan bersifat permukaan; catatan makro telaah sejawat belum sepenuhnya diakomodasi.",
                KurangKompeten = "Revisi sangat minim; berkas naskah tidak menunjukkan perubahan berarti.",
                TidakKompeten = "Tidak menyertakan dossier revisi atau tidak melakukan telaah sejawat.",
                Bobot = 50
            });

            list.Add(new RubrikItem
            {
                Nomor = 2,
                Kategori = "TUGAS III",
                PoinPenilaian = "Pertanggungjawaban Perubahan Naskah (Rationale of Changes)",
                Cpmk = c3,
                SangatKompeten = "Argumentasi alasan perubahan naskah sangat artikulatif, matang secara teoritis, dan berkesadaran estetis tinggi.",
                Kompeten = "Alasan perubahan naskah diuraikan dengan jelas dan logis.",
                CukupKompeten = "Uraian alasan perubahan bersifat teknis administratif, kurang menyentuh dimensi estetis.",
                KurangKompeten = "Penjelasan perubahan naskah kabur dan tidak konsisten.",
                TidakKompeten = "Tidak melampirkan lembar pertanggungjawaban perubahan naskah.",
                Bobot = 50
            });

            // Rubrik for UTS (Weight 100)
            list.Add(new RubrikItem
            {
                Nomor = 1,
                Kategori = "UTS",
                PoinPenilaian = "Keutuhan Draf Cerpen Bahasa Inggris & Pembelaan Creative Brief",
                Cpmk = c1 + " & " + c2 + " & " + c3,
                SangatKompeten = "Draf cerpen utuh (1000-1500 kata) menunjukkan kematangan teknik penulisan; penguasaan unsur intrinsik setara standar publikasi sastra; pembelaan brief sangat meyakinkan dan etis.",
                Kompeten = "Draf cerpen lengkap dan koheren; teknik cerita terbangun baik; mampu menjelaskan proses penulisan secara runtut.",
                CukupKompeten = "Cerpen selesai namun bagian klimaks atau resolusi masih membutuhkan perbaikan besar; pembelaan brief bersifat umum.",
                KurangKompeten = "Naskah belum tuntas; kesulitan mempertanggungjawabkan draf cerpen di hadapan tim penguji.",
                TidakKompeten = "Tidak menyerahkan naskah cerpen atau tidak hadir dalam sesi pembelaan karya.",
                Bobot = 100
            });

            // Rubrik for UAS (Weight 50 each)
            list.Add(new RubrikItem
            {
                Nomor = 1,
                Kategori = "UAS",
                PoinPenilaian = "Mutu Estetis, Orisinalitas & Konsistensi Portofolio Tiga Genre (Fiction, Poetry, CNF)",
                Cpmk = c2 + " & " + c3,
                SangatKompeten = "Portofolio memuat tiga genre dengan standar mutu estetis tinggi, orisinalitas prima, format naskah profesional, dan bebas dari cacat mekanika bahasa Inggris.",
                Kompeten = "Portofolio tiga genre lengkap; konsistensi mutu terjaga baik; penyuntingan naskah rapi.",
                CukupKompeten = "Portofolio lengkap namun pencapaian mutu antar genre belum seimbang (satu genre terlihat belum matang).",
                KurangKompeten = "Salah satu genre tidak tuntas atau revisi naskah tidak menunjukkan kemajuan signifikan.",
                TidakKompeten = "Portofolio tidak lengkap atau terindikasi pelanggaran plagiarisme berat.",
                Bobot = 50
            });

            // The last UAS row measures c1 and c3, so all three codes appear across the two UAS
            // rows.
            list.Add(new RubrikItem
            {
                Nomor = 2,
                Kategori = "UAS",
                PoinPenilaian = "Refleksi Kepengarangan (Author's Statement) & Pertanggungjawaban Pembelaan Portofolio",
                Cpmk = c1 + " & " + c3,
                SangatKompeten = "Author's statement sangat mendalam dan artikulatif dalam merefleksikan proses kepengarangan; pembelaan lisan lugas, etis, dan meyakinkan saat merespons tanggapan audiens/penguji.",
                Kompeten = "Author's statement memuat refleksi yang jelas; mampu menjawab pertanyaan penguji dengan runtut.",
                CukupKompeten = "Author's statement bersifat deskriptif normatif; pembelaan karya kurang meyakinkan.",
                KurangKompeten = "Kesulitan merefleksikan proses kreatif dan jejak revisi portofolionya.",
                TidakKompeten = "Tidak mampu mempertanggungjawabkan karya ciptanya saat evaluasi akhir berlangsung.",
                Bobot = 50
            });

            return list;
        }

        /// <summary>
        /// Generic tasks with the course name in titles and descriptions, added one per threshold
        /// up to five, as in the creative-writing builder.
        /// </summary>
        public static List<TugasItem> GenerateGenericTugasList(string mk, List<CpmkItem> cpmks, int targetTugas = 3)
        {
            var list = new List<TugasItem>();
            string c1 = cpmks.Count > 0 ? cpmks[0].Kode : "CPMK 1";
            // Missing codes repeat the previous one. With one CPMK "CPMK 1", every task measures
            // "CPMK 1", and task 4 reads "CPMK 1 & CPMK 1"; with none, every task uses the "CPMK
            // 1" label.
            string c2 = cpmks.Count > 1 ? cpmks[1].Kode : c1;
            string c3 = cpmks.Count > 2 ? cpmks[2].Kode : c2;

            // Object initialisers build each task in one expression; the schedule text for each
            // task is fixed, independent of BuildEvaluationSchedule's week choices.
            if (targetTugas >= 1)
            {
                var t1 = new TugasItem { Nomor = 1, Judul = "Analisis Konseptual dan Identifikasi Masalah " + mk, Pustaka = "[U1] dan [P1]", Cpmk = c1, Deskripsi = "Mahasiswa menyusun telaah kritis konsep dasar dan memetakan variabel masalah kontekstual dalam bidang " + mk + ".", IndikatorKriteriaBobot = "Ketepatan identifikasi konsep (30%), kedalaman analisis logis (40%), dan sistematika penulisan (30%).", JadwalPelaksanaan = "Minggu ke-2 s/d Minggu ke-4.", LainLain = "Diserahkan melalui LMS dalam format berkas standar, bebas plagiasi.", DaftarRujukan = "[U1] dan [P1]" };
                list.Add(t1);
            }

            if (targetTugas >= 2)
            {
                var t2 = new TugasItem { Nomor = 2, Judul = "Perancangan Solusi, Desain Produk / Analisis Kasus Lanjutan " + mk, Pustaka = "[U1] dan [U2]", Cpmk = c2, Deskripsi = "Mahasiswa merancang artefak solusi, prototipe fungsional, atau analisis kasus terapan dalam domain " + mk + ".", IndikatorKriteriaBobot = "Kesesuaian metode (35%), orisinalitas solusi (35%), dan dokumentasi teknis (30%).", JadwalPelaksanaan = "Minggu ke-9 s/d Minggu ke-12.", LainLain = "Disertai evaluasi sejawat dan dipresentasikan di kelas.", DaftarRujukan = "[U1], [U2], dan [P1]" };
                list.Add(t2);
            }

            if (targetTugas >= 3)
            {
                var t3 = new TugasItem { Nomor = 3, Judul = "Penyusunan Revision Dossier, Penyuntingan & Validasi Kualitas Luaran " + mk, Pustaka = "[U1], [U2], dan [P2]", Cpmk = c3, Deskripsi = "Mahasiswa menyusun berkas pelacakan perbaikan laporan/produk " + mk + " berdasarkan umpan balik evaluasi dosen dan sejawat.", IndikatorKriteriaBobot = "Ketajaman tindak lanjut (40%), bukti perbaikan terverifikasi (40%), dan kepatuhan standar mutu (20%).", JadwalPelaksanaan = "Minggu ke-13 s/d Minggu ke-14.", LainLain = "Menjadi syarat kelayakan pengajuan berkas portofolio akhir UAS.", DaftarRujukan = "[U1], [U2], [P1], dan [P2]" };
                list.Add(t3);
            }

            if (targetTugas >= 4)
            {
                var t4 = new TugasItem { Nomor = 4, Judul = "Validasi Empiris & Pengujian Kinerja Solusi " + mk, Pustaka = "[U1], [U2], [P1]", Cpmk = c2 + " & " + c3, Deskripsi = "Mahasiswa melakukan pengujian performa, analisis data empiris, atau pengujian penerimaan pengguna (UAT) terhadap solusi yang dirancang.", IndikatorKriteriaBobot = "Metodologi pengujian valid (40%), kejelasan data hasil uji (40%), dan rekomendasi perbaikan (20%).", JadwalPelaksanaan = "Minggu ke-14 s/d Minggu ke-15.", LainLain = "Laporan hasil uji dilampirkan sebagai lampiran teknis portofolio.", DaftarRujukan = "[U1], [U2], dan [P1]" };
                list.Add(t4);
            }

            if (targetTugas >= 5)
            {
                var t5 = new TugasItem { Nomor = 5, Judul = "Diseminasi Ilmiah & Presentasi Portofolio Proyek " + mk, Pustaka = "[U1], [U2]", Cpmk = c3, Deskripsi = "Mahasiswa menyusun poster akademik / slide presentasi eksekutif dan menyajikan luaran proyek secara komprehensif.", IndikatorKriteriaBobot = "Struktur presentasi sistematis (40%), komunikasi lisan persuasif (35%), dan penguasaan tanya-jawab (25%).", JadwalPelaksanaan = "Minggu ke-15 s/d Minggu ke-16.", LainLain = "Dipresentasikan secara luring/daring di hadapan penguji dan rekan kelas.", DaftarRujukan = "[U1] dan [P1]" };
                list.Add(t5);
            }

            return list;
        }

        /// <summary>
        /// Two-argument form with fixed defaults: three tasks, written-exam UTS and project UAS.
        /// </summary>
        public static List<RubrikItem> GenerateGenericRubrikList(string mk, List<CpmkItem> cpmks)
        {
            return GenerateGenericRubrikList(mk, cpmks, 3, "UJIAN_TULIS", "PROYEK");
        }

        public static List<RubrikItem> GenerateGenericRubrikList(string mk, List<CpmkItem> cpmks, int targetTugas, string modelUts, string modelUas)
        {
            var list = new List<RubrikItem>();
            string c1 = cpmks.Count > 0 ? cpmks[0].Kode : "CPMK 1";
            // Codes repeat the previous one down to c4, so TUGAS IV points at the fourth CPMK when
            // there is one and otherwise at the last earlier code.
            string c2 = cpmks.Count > 1 ? cpmks[1].Kode : c1;
            string c3 = cpmks.Count > 2 ? cpmks[2].Kode : c2;
            string c4 = cpmks.Count > 3 ? cpmks[3].Kode : c3;

            // Rubrics: 2 points per task, Bobot 50 each
            list.Add(new RubrikItem { Nomor = 1, Kategori = "TUGAS I", PoinPenilaian = "Penguasaan Konsep & Teori Dasar", Cpmk = c1, SangatKompeten = "Mampu menjelaskan konsep inti dan keterkaitannya dengan sangat akurat, mendalam, dan didukung rujukan ilmiah mutakhir.", Kompeten = "Mampu menjelaskan konsep inti dengan benar dan runtut, rujukan memadai.", CukupKompeten = "Penjelasan konsep cukup tepat namun terdapat simplifikasi atau rujukan terbatas.", KurangKompeten = "Penjelasan konsep kurang tepat, terdapat miskonsepsi pada beberapa bagian mendasar.", TidakKompeten = "Tidak mampu menjelaskan konsep dasar; isi tidak relevan dengan topik mata kuliah.", Bobot = 50 });
            // Both rows of a task category measure the same code, so each task is assessed against
            // a single CPMK.
            list.Add(new RubrikItem { Nomor = 2, Kategori = "TUGAS I", PoinPenilaian = "Ketajaman Analisis Masalah Kontekstual", Cpmk = c1, SangatKompeten = "Analisis sangat tajam, logis, komprehensif, dan mampu mengidentifikasi implikasi praktis secara mandiri.", Kompeten = "Analisis logis dan terstruktur dengan identifikasi masalah yang jelas.", CukupKompeten = "Analisis bersifat deskriptif umum, argumentasi logis cukup terbentuk.", KurangKompeten = "Analisis dangkal, minim dukungan data atau fakta pendukung.", TidakKompeten = "Tidak ada analisis; hanya memindahkan teks kutipan tanpa elaborasi.", Bobot = 50 });

            list.Add(new RubrikItem { Nomor = 1, Kategori = "TUGAS II", PoinPenilaian = "Perancangan Solusi & Desain Produk", Cpmk = c2, SangatKompeten = "Perancangan solusi inovatif, metode sangat terstruktur, parameter kerja terdefinisi secara presisi dan realistis.", Kompeten = "Perancangan solusi sesuai standar baku, alur metodologi terdefinisi baik.", CukupKompeten = "Perancangan solusi memenuhi syarat minimum, terdapat komponen yang kurang terinci.", KurangKompeten = "Perancangan kurang terarah, metode tidak konsisten dengan tujuan tugas.", TidakKompeten = "Tidak menunjukkan perancangan metodologis; solusi tidak aplikatif.", Bobot = 50 });
            list.Add(new RubrikItem { Nomor = 2, Kategori = "TUGAS II", PoinPenilaian = "Dokumentasi Teknis & Artefak Karya", Cpmk = c2, SangatKompeten = "Dokumentasi artefak/karya sangat rapi, memenuhi standar profesional, serta mudah dipahami dan direplikasi.", Kompeten = "Dokumentasi lengkap dan memenuhi kaidah teknis yang diwajibkan.", CukupKompeten = "Dokumentasi ada namun kurang sistematis pada beberapa diagram/lampiran.", KurangKompeten = "Dokumentasi tidak lengkap dan banyak bagian penting terlewatkan.", TidakKompeten = "Dokumentasi tidak tersedia atau tidak dapat diverifikasi.", Bobot = 50 });

            list.Add(new RubrikItem { Nomor = 1, Kategori = "TUGAS III", PoinPenilaian = "Validasi Kualitas Perbaikan & Penelaahan Artefak", Cpmk = c3, SangatKompeten = "Perbaikan artefak/karya sangat tajam, menindaklanjuti seluruh catatan evaluasi secara tuntas dan mandiri.", Kompeten = "Perbaikan artefak baik, sebagian besar masukan evaluasi ditindaklanjuti secara konsisten.", CukupKompeten = "Perbaikan ada namun bersifat parsial, beberapa catatan minor belum terpenuhi.", KurangKompeten = "Perbaikan minim, tidak memperlihatkan kemajuan mutu karya secara signifikan.", TidakKompeten = "Tidak mengumpulkan berkas revisi atau karya tidak memenuhi standar mutu minimum.", Bobot = 50 });
            list.Add(new RubrikItem { Nomor = 2, Kategori = "TUGAS III", PoinPenilaian = "Kelengkapan Dossier Evaluasi & Portofolio Karya", Cpmk = c3, SangatKompeten = "Dossier evaluasi sangat lengkap, jejak perubahan terlacak sistematis, dan dokumentasi memenuhi standar mutu profesional.", Kompeten = "Dossier evaluasi lengkap dan terstruktur dengan jejak revisi yang jelas.", CukupKompeten = "Dossier cukup lengkap namun urutan dokumen kurang sistematis.", KurangKompeten = "Dossier tidak lengkap dan bukti telaah perbaikan tidak dilampirkan.", TidakKompeten = "Dossier kosong atau tidak dapat dipertanggungjawabkan.", Bobot = 50 });

            // TUGAS IV rows are always added, even when the plan has fewer than four tasks.
            list.Add(new RubrikItem { Nomor = 1, Kategori = "TUGAS IV", PoinPenilaian = "Uji Kelayakan Lapangan & Implementasi Lanjutan", Cpmk = c4, SangatKompeten = "Pengujian sangat komprehensif, data validasi akurat, dan analisis implikasi luaran sangat mendalam.", Kompeten = "Pengujian sesuai prosedur standar, data validasi cukup lengkap dan valid.", CukupKompeten = "Pengujian dilakukan namun parameter evaluasi kurang lengkap.", KurangKompeten = "Pengujian terbatas dan kesimpulan tidak didukung data yang cukup.", TidakKompeten = "Tidak melakukan uji kelayakan atau data fiktif.", Bobot = 50 });
            list.Add(new RubrikItem { Nomor = 2, Kategori = "TUGAS IV", PoinPenilaian = "Sintesis Laporan Akhir & Rekomendasi Solusi", Cpmk = c4, SangatKompeten = "Sintesis laporan sangat logis, tajam, dan rekomendasi solusi terapan sangat aplikatif.", Kompeten = "Sintesis laporan baik dan rekomendasi solusi sesuai dengan temuan.", CukupKompeten = "Laporan bersifat deskriptif dan rekomendasi masih bersifat umum.", KurangKompeten = "Laporan kurang sistematis dan minim rekomendasi solutif.", TidakKompeten = "Laporan tidak lengkap atau tidak menguraikan rekomendasi.", Bobot = 50 });

            // UTS
            if (modelUts == "PROYEK")
            {
                list.Add(new RubrikItem { Nomor = 1, Kategori = "UTS", PoinPenilaian = "Perencanaan Solusi & Formulasi Dokumen Desain/Proposal Proyek (PjBL)", Cpmk = c1, SangatKompeten = "Rumusan masalah tajam, metodologi eksekusi sangat sistematis, studi literatur komprehensif, dan pembagian peran tim jelas.", Kompeten = "Rumusan masalah jelas, tahapan eksekusi logis, dan desain solusi terencana baik.", CukupKompeten = "Desain solusi memadai namun metodologi teknis masih membutuhkan elaborasi lanjutan.", KurangKompeten = "Dokumen perencanaan belum runtut, rumusan masalah masih kabur.", TidakKompeten = "Tidak menyerahkan dokumen proposal/desain proyek.", Bobot = 50 });
                list.Add(new RubrikItem { Nomor = 2, Kategori = "UTS", PoinPenilaian = "Purwarupa Milestone 1 & Kerjasama Tim Kolaboratif", Cpmk = c2, SangatKompeten = "Prototipe awal berfungsi dan teruji, mendemonstrasikan fitur kunci solusi, dan dinamika kolaborasi tim sangat solid.", Kompeten = "Prototipe awal dapat dijalankan dengan baik sesuai milestone paruh semester.", CukupKompeten = "Prototipe berjalan sebagian dengan beberapa kendala fungsional minor.", KurangKompeten = "Prototipe belum dapat didemonstrasikan atau tertinggal dari jadwal milestone.", TidakKompeten = "Tidak ada bukti luaran fisik/digital prototipe yang dihasilkan.", Bobot = 50 });
            }
            else if (modelUts == "TAKE_HOME")
            {
                list.Add(new RubrikItem { Nomor = 1, Kategori = "UTS", PoinPenilaian = "Ketajaman Analisis Masalah & Sintesis Teori Kasus Nyata", Cpmk = c1, SangatKompeten = "Mampu membedah kasus secara mendalam dengan landasan teori mutakhir, sintesis data sangat solid dan bebas bias.", Kompeten = "Analisis kasus tepat, menghubungkan teori dengan bukti lapangan secara runtut.", CukupKompeten = "Analisis cukup baik namun masih didominasi tinjauan deskriptif.", KurangKompeten = "Analisis dangkal, penggunaan teori kurang relevan dengan kasus.", TidakKompeten = "Jawaban tidak sesuai dengan topik kasus yang ditugaskan.", Bobot = 50 });
                list.Add(new RubrikItem { Nomor = 2, Kategori = "UTS", PoinPenilaian = "Orisinalitas Argumen & Kelayakan Rekomendasi Solusi", Cpmk = c2, SangatKompeten = "Argumen orisinal, gagasan kritis tajam, serta rekomendasi solusi aplikatif dan berbasis bukti.", Kompeten = "Argumen logis dan rekomendasi solusi dapat diterapkan secara wajar.", CukupKompeten = "Rekomendasi bersifat generik dan kurang terperinci.", KurangKompeten = "Argumen lemah dan tidak menawarkan pemecahan masalah konkret.", TidakKompeten = "Plagiasi atau tidak menyertakan rekomendasi pemecahan masalah.", Bobot = 50 });
            }
            else if (modelUts == "PORTOFOLIO")
            {
                list.Add(new RubrikItem { Nomor = 1, Kategori = "UTS", PoinPenilaian = "Kompilasi & Kurasi Bukti Unjuk Kerja Paruh Semester", Cpmk = c1, SangatKompeten = "Koleksi karya lengkap, tertata sistematis, orisinal, dan menunjukkan penguasaan kompetensi paruh semester secara unggul.", Kompeten = "Koleksi karya lengkap memenuhi kriteria kurasi yang disyaratkan.", CukupKompeten = "Koleksi karya sebagian besar terpenuhi dengan beberapa bagian kurang lengkap.", KurangKompeten = "Koleksi karya belum memenuhi standar kelengkapan minimal.", TidakKompeten = "Tidak menyerahkan berkas portofolio karya.", Bobot = 50 });
                list.Add(new RubrikItem { Nomor = 2, Kategori = "UTS", PoinPenilaian = "Refleksi Metakognitif & Kualitas Rencana Perbaikan Karya", Cpmk = c2, SangatKompeten = "Refleksi diri sangat jujur dan mendalam, mampu mengidentifikasi kelemahan serta menyusun strategi perbaikan konkret.", Kompeten = "Refleksi diri baik dan rencana perbaikan terarah.", CukupKompeten = "Refleksi diri masih bersifat umum.", KurangKompeten = "Refleksi minimal tanpa ada rencana tindak lanjut perbaikan.", TidakKompeten = "Tidak menyertakan lembar refleksi diri.", Bobot = 50 });
            }
            else
            {
                // The written-exam UTS is the only UTS variant with a single row; it is weighted
                // 100 and measures the first two codes together.
                list.Add(new RubrikItem { Nomor = 1, Kategori = "UTS", PoinPenilaian = "Evaluasi Teoretis & Pemecahan Masalah Komprehensif", Cpmk = c1 + " & " + c2, SangatKompeten = "Jawaban/solusi menyeluruh, argumentasi analitis solid, mengintegrasikan prinsip teori dengan konteks kasus secara unggul.", Kompeten = "Jawaban tepat dan terstruktur, pemecahan masalah sesuai kaidah yang diajarkan.", CukupKompeten = "Jawaban sebagian besar benar namun terdapat kekurangan dalam elaborasi detail.", KurangKompeten = "Jawaban terbatas, banyak kesalahan pemahaman konsep teoretis.", TidakKompeten = "Gagal menjawab atau tidak memenuhi ambang kompetensi minimum ujian.", Bobot = 100 });
            }

            // UAS
            if (modelUas == "PROYEK")
            {
                // Every UAS variant measures c3 only.
                list.Add(new RubrikItem { Nomor = 1, Kategori = "UAS", PoinPenilaian = "Kualitas Fungsional Produk Terapan & Dampak Solusi (PjBL)", Cpmk = c3, SangatKompeten = "Produk terapan tuntas 100%, berkinerja stabil, memecahkan masalah riil secara signifikan, dan memenuhi standar profesional/industri.", Kompeten = "Produk terapan berfungsi baik, rapi, dan memenuhi seluruh spesifikasi luaran yang disepakati.", CukupKompeten = "Produk berfungsi namun memiliki beberapa bug/catatan perbaikan minor.", KurangKompeten = "Produk belum tuntas atau tidak berfungsi pada modul-modul penting.", TidakKompeten = "Produk tidak diserahkan atau terbukti plagiasi karya pihak lain.", Bobot = 50 });
                list.Add(new RubrikItem { Nomor = 2, Kategori = "UAS", PoinPenilaian = "Presentasi Gelar Karya, Komunikasi Publik & Sidang Evaluasi", Cpmk = c3, SangatKompeten = "Penyampaian sangat persuasif dan profesional, mampu mendemonstrasikan produk secara lincah, dan menjawab kritik penguji secara ilmiah.", Kompeten = "Presentasi lancar, demonstrasi produk jelas, dan mampu menjawab pertanyaan penguji dengan baik.", CukupKompeten = "Presentasi memadai namun demonstrasi produk kurang optimal.", KurangKompeten = "Kurang menguasai materi luaran produk saat sesi tanya-jawab.", TidakKompeten = "Tidak menghadiri sesi presentasi / sidang pertanggungjawaban karya.", Bobot = 50 });
            }
            else if (modelUas == "TAKE_HOME")
            {
                list.Add(new RubrikItem { Nomor = 1, Kategori = "UAS", PoinPenilaian = "Sintesis Komprehensif Naskah Akademik / Policy Brief Akhir", Cpmk = c3, SangatKompeten = "Naskah komprehensif berstandar publikasi, argumentasi berbobot tinggi, dan mengintegrasikan seluruh CPMK mata kuliah secara brilian.", Kompeten = "Naskah terstruktur rapi, sintesis baik, dan kaidah penulisan ilmiah dipenuhi secara konsisten.", CukupKompeten = "Naskah cukup baik namun sintesis antartopik masih perlu diperdalam.", KurangKompeten = "Naskah tidak tuntas atau minim rujukan ilmiah mutakhir.", TidakKompeten = "Plagiasi berat atau tidak menyerahkan naskah.", Bobot = 50 });
                list.Add(new RubrikItem { Nomor = 2, Kategori = "UAS", PoinPenilaian = "Metodologi Pemecahan Masalah & Rekomendasi Berbasis Bukti", Cpmk = c3, SangatKompeten = "Metodologi penyelesaian masalah sangat kokoh, berbasis data empiris, dan rekomendasi strategis sangat aplikatif.", Kompeten = "Metodologi tepat dan rekomendasi solusi didukung data yang relevan.", CukupKompeten = "Metodologi cukup memadai namun data pendukung terbatas.", KurangKompeten = "Metodologi tidak jelas dan rekomendasi spekulatif.", TidakKompeten = "Tidak menyajikan rekomendasi solutif.", Bobot = 50 });
            }
            else if (modelUas == "UJIAN_TULIS")
            {
                list.Add(new RubrikItem { Nomor = 1, Kategori = "UAS", PoinPenilaian = "Penguasaan Teoretis & Analisis Kasus Tingkat Tinggi (C4-C6)", Cpmk = c3, SangatKompeten = "Jawaban analitis sangat komprehensif, menguasai integrasi seluruh CPMK, pemecahan masalah kompleks sangat tajam.", Kompeten = "Jawaban tepat dan terstruktur, pemecahan masalah sesuai kaidah keilmuan yang dipelajari.", CukupKompeten = "Jawaban sebagian besar benar namun ada kekurangan dalam elaborasi kritis.", KurangKompeten = "Jawaban terbatas, banyak kekeliruan pemahaman konsep menyeluruh.", TidakKompeten = "Gagal menjawab atau tidak memenuhi ambang batas minimum kompetensi.", Bobot = 50 });
                list.Add(new RubrikItem { Nomor = 2, Kategori = "UAS", PoinPenilaian = "Formulasi Solusi Inovatif & Evaluasi Rekomendasi Terapan", Cpmk = c3, SangatKompeten = "Mampu merumuskan solusi inovatif yang orisinal, aplikatif, dan memberikan evaluasi kritis yang mendalam.", Kompeten = "Solusi yang ditawarkan logis, terarah, dan dapat diimplementasikan.", CukupKompeten = "Solusi bersifat umum dan kurang detail implementasinya.", KurangKompeten = "Solusi tidak realistis atau tidak menyentuh akar masalah.", TidakKompeten = "Tidak merumuskan solusi inovatif pada lembar ujian.", Bobot = 50 });
            }
            else
            {
                list.Add(new RubrikItem { Nomor = 1, Kategori = "UAS", PoinPenilaian = "Kualitas Produk / Portofolio Karya Final", Cpmk = c3, SangatKompeten = "Karya portofolio final berkualitas tinggi, orisinal, memenuhi estetika/fungsi profesional dan standar industri.", Kompeten = "Karya portofolio final memenuhi spesifikasi penuh, rapi dan fungsional.", CukupKompeten = "Karya portofolio selesai namun memiliki beberapa catatan perbaikan minor.", KurangKompeten = "Karya portofolio belum tuntas atau belum memenuhi standar mutu yang disepakati.", TidakKompeten = "Portofolio tidak dikumpulkan atau terindikasi pelanggaran etika/plagiasi berat.", Bobot = 50 });
                list.Add(new RubrikItem { Nomor = 2, Kategori = "UAS", PoinPenilaian = "Pertanggungjawaban Ilmiah & Jejak Revisi Terlacak", Cpmk = c3, SangatKompeten = "Mampu mempertahankan pilihan karya secara lugas dan etis, bukti perbaikan terlacak sempurna dari draf awal ke final.", Kompeten = "Mampu menjawab pertanyaan penguji dengan baik, jejak revisi terlampir jelas.", CukupKompeten = "Mampu menjawab sebagian besar pertanyaan, dokumen revisi cukup memadai.", KurangKompeten = "Kurang mampu mempertahankan karya, jejak revisi tidak lengkap.", TidakKompeten = "Tidak mampu mempertanggungjawabkan karya saat evaluasi berlangsung.", Bobot = 50 });
            }

            return list;
        }

        /// <summary>
        /// Fills the course identity fields and, for the three named domains, CPL and CPMK, then
        /// runs GenerateAll. Matching uses case-sensitive Contains on the preset name, tested in
        /// the order creative writing, technology, business; anything else becomes a generic course
        /// named after the preset. A null presetName throws on the first Contains.
        /// </summary>
        public static void LoadPreset(string presetName, RpsData rps)
        {
            if (rps == null) return;
            if (presetName.Contains("Sastra") || presetName.Contains("Creative Writing"))
            {
                // This name contains "Writing", so IsCreativeWritingCourse selects the fixed
                // creative-writing content. Its description contains "peminatan sastra", but the
                // creative-writing branch of GenerateAll does not rewrite descriptions, so it is
                // kept.
                rps.NamaMK = "Creative Writing*Lit";
                rps.KodeMK = "PS227206";
                rps.RumpunMK = "Peminatan Sastra";
                rps.BobotSKS = 2;
                rps.Semester = 7;
                rps.Fakultas = "FAKULTAS PARIWISATA DAN BAHASA";
                rps.ProgramStudi = "PROGRAM STUDI S1 SASTRA INGGRIS";
                rps.DeskripsiMK = "Mata kuliah peminatan sastra yang mengembangkan kemampuan mencipta dan menyunting karya berbahasa Inggris sesuai brief, audiens dan konteks budaya. Mahasiswa mengolah gagasan, membangun suara, karakter, alur dan citraan, lalu menulis fiksi pendek, puisi serta nonfiksi kreatif. Pembelajaran berbentuk lokakarya: membaca sebagai penulis, menyusun draf, memberi umpan balik, merevisi dan mengkurasi portofolio individual yang menunjukkan proses serta mutu karya.";

                // Non-empty CPL and CPMK lists are assigned here, so EnsureCplCpmk inside
                // GenerateAll leaves them as written.
                rps.CplList = new List<CplItem>
                {
                    new CplItem("CPL 10", "Menafsirkan dan mengevaluasi karya sastra, media, serta praktik budaya menggunakan pembacaan dekat, teori kritis, konteks historis, dan perspektif interkultural."),
                    new CplItem("CPL 05", "Menguasai prinsip komunikasi profesional, penerjemahan, penyuntingan, produksi konten, industri kreatif, dan kewirausahaan berbasis bahasa-budaya."),
                    new CplItem("CPL 11", "Menghasilkan dan menyunting teks, terjemahan, presentasi, serta konten multimodal yang akurat, kreatif, etis, sesuai audiens, tujuan, medium, dan konteks budaya.")
                };
                rps.CpmkList = new List<CpmkItem>
                {
                    new CpmkItem("CPMK 1", "Melakukan pembacaan dekat (close reading) terhadap unsur intrinsik, bentuk estetis, gaya bahasa, dan struktur naratif dalam karya prosa, puisi, dan drama.", "CPL 10"),
                    new CpmkItem("CPMK 2", "Menguasai prinsip penulisan kreatif, penyuntingan teks (copyediting), sinematografi, dan perancangan konten kreatif multimodal.", "CPL 05"),
                    new CpmkItem("CPMK 3", "Menciptakan karya penulisan kreatif (fiksi, puisi, naskah) berbahasa Inggris dengan pemanfaatan gaya bahasa, alur, dan citraan yang estetis.", "CPL 11")
                };
            }
            else if (presetName.Contains("Informatika") || presetName.Contains("Web") || presetName.Contains("Komputer"))
            {
                // Contains "web", which every technology test in this class includes, so every
                // generator picks the technology domain for this preset.
                rps.NamaMK = "Pemrograman Web & Aplikasi Berbasis Layanan";
                rps.KodeMK = "IF310502";
                rps.RumpunMK = "Teknologi Perangkat Lunak";
                rps.BobotSKS = 3;
                rps.Semester = 5;
                rps.Fakultas = "FAKULTAS ILMU KOMPUTER & TEKNOLOGI INFORMASI";
                rps.ProgramStudi = "PROGRAM STUDI S1 TEKNIK INFORMATIKA";
                // This description contains neither marker that GenerateAll checks, so it survives
                // the run.
                rps.DeskripsiMK = "Mata kuliah keahlian rekayasa perangkat lunak yang membekali mahasiswa kemampuan merancang, membangun, dan menyebarkan aplikasi web modern berbasis arsitektur microservices dan RESTful API. Mahasiswa belajar front-end framework, back-end routing, ORM database, otentikasi JWT, keamanan web OWASP, serta pengujian sistem otomatis terintegrasi CI/CD.";

                rps.CplList = new List<CplItem>
                {
                    new CplItem("CPL 02", "Menguasai konsep teoretis arsitektur perangkat lunak, algoritma, rekayasa web, dan basis data."),
                    new CplItem("CPL 04", "Mampu menganalisis kebutuhan fungsional dan merancang solusi rekayasa komputasi yang efisien."),
                    new CplItem("CPL 08", "Mampu mengimplementasikan, menguji, dan mendistribusikan perangkat lunak berbasis web dengan standar industri dan keamanan informasi.")
                };
                rps.CpmkList = new List<CpmkItem>
                {
                    new CpmkItem("CPMK 1", "Mampu menjelaskan konsep arsitektur web modern, siklus request-response HTTP, dan standar keamanan REST API.", "CPL 02"),
                    new CpmkItem("CPMK 2", "Mampu merancang skema basis data relasional/NoSQL dan arsitektur endpoint backend yang skalabel.", "CPL 04"),
                    new CpmkItem("CPMK 3", "Mampu mengimplementasikan aplikasi web interaktif full-stack dengan otentikasi aman dan antarmuka responsif.", "CPL 08")
                };
            }
            else if (presetName.Contains("Manajemen") || presetName.Contains("Bisnis") || presetName.Contains("Pemasaran"))
            {
                // Contains "manajemen" and "pemasaran" and none of the technology keywords, so
                // every business test picks this domain.
                rps.NamaMK = "Manajemen Pemasaran Digital & E-Commerce";
                rps.KodeMK = "MN220401";
                rps.RumpunMK = "Manajemen Bisnis";
                rps.BobotSKS = 3;
                rps.Semester = 4;
                rps.Fakultas = "FAKULTAS EKONOMI DAN BISNIS";
                rps.ProgramStudi = "PROGRAM STUDI S1 MANAJEMEN";
                rps.DeskripsiMK = "Mata kuliah yang mengkaji strategi pemasaran di era transformasi digital. Mahasiswa menganalisis perilaku konsumen digital, riset pasar online, optimasi mesin pencari (SEO), social media marketing, digital analytics, dan pengelolaan kampanye periklanan digital secara etis dan berorientasi ROI.";

                rps.CplList = new List<CplItem>
                {
                    new CplItem("CPL 03", "Menguasai prinsip dan metode pemasaran, analisis pasar, serta manajemen perilaku konsumen."),
                    new CplItem("CPL 06", "Mampu merumuskan strategi bisnis dan bauran pemasaran berbasis data analitik digital."),
                    new CplItem("CPL 09", "Mampu merancang dan mengeksekusi kampanye pemasaran digital terintegrasi yang terukur.")
                };
                rps.CpmkList = new List<CpmkItem>
                {
                    new CpmkItem("CPMK 1", "Mampu menjelaskan pilar ekosistem digital marketing dan analisis consumer journey online.", "CPL 03"),
                    new CpmkItem("CPMK 2", "Mampu menganalisis metrik pemasaran digital (CAC, LTV, ROAS) dan riset kata kunci SEO.", "CPL 06"),
                    new CpmkItem("CPMK 3", "Mampu merancang proposal kampanye terpadu e-commerce dan mempresentasikan laporan performa kampanye.", "CPL 09")
                };
            }
            else
            {
                // Generic preset: the preset name becomes the course name. Fakultas, ProgramStudi,
                // CplList and CpmkList are not touched, so values from an earlier preset or from
                // the user remain; EnsureCplCpmk replaces them only if they are empty.
                rps.NamaMK = presetName;
                // KodeMK is "MK", then the last two digits of the current year, then "0101", so
                // its value depends on the clock when the call runs.
                rps.KodeMK = "MK" + System.DateTime.Now.Year.ToString().Substring(2) + "0101";
                rps.RumpunMK = "Mata Kuliah Keahlian";
                rps.BobotSKS = 3;
                rps.Semester = 3;
                // This description contains neither marker GenerateAll checks, so it is kept
                // rather than regenerated.
                rps.DeskripsiMK = "Mata kuliah ini membekali mahasiswa dengan penguasaan konsep, metodologi analisis, perancangan solusi serta evaluasi komprehensif dalam bidang " + presetName + ".";
            }

            // Runs with the fields just set, so the preset's SKS, name and lists drive every
            // generated section.
            GenerateAll(rps);
        }
        
        /// <summary>
        /// Forwards unchanged to CallAiApi; the backend is chosen by the key, not by this method's
        /// name.
        /// </summary>
        public static string CallGeminiApi(string apiKey, string model, string prompt)
        {
            return CallAiApi(apiKey, model, prompt);
        }

        /// <summary>
        /// Chooses the HTTP backend from the API key alone. Both backends return the model's text
        /// when the reply has the expected shape, and the raw reply body otherwise. Network and
        /// HTTP errors are not caught and reach the caller as exceptions.
        /// </summary>
        public static string CallAiApi(string apiKey, string model, string prompt)
        {
            // A blank key throws before any request is made.
            if (string.IsNullOrWhiteSpace(apiKey)) throw new ArgumentException("API Key tidak boleh kosong.");

            // Check if it's OpenAI-compatible format (Snifox key starts with snfx-)
            if (apiKey.Trim().StartsWith("snfx-", StringComparison.OrdinalIgnoreCase))
            {
                // The prefix test trims spaces and ignores case, so leading spaces or upper-case
                // letters do not change the route.
                return CallSnifoxApi(apiKey, model, prompt);
            }
            else
            {
                return CallGoogleGeminiDirect(apiKey, model, prompt);
            }
        }

        /// <summary>
        /// Posts the prompt as a single user message in chat-completions form and returns the first
        /// choice's message content. The call blocks until a response or the timeout. A
        /// WebException from GetResponse, for example on an error status, is not caught here.
        /// </summary>
        public static string CallSnifoxApi(string apiKey, string model, string prompt)
        {
            try
            {
                // Sets the allowed TLS versions process-wide through ServicePointManager, which
                // affects every later request the application makes. The empty catch lets the call
                // continue on runtimes that reject the value.
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | 
                                                                   System.Net.SecurityProtocolType.Tls11 | 
                                                                   System.Net.SecurityProtocolType.Tls12;
            }
            catch { }

            // A blank model name is replaced with a default.
            if (string.IsNullOrWhiteSpace(model)) model = "google/gemini-3.7-flash";

            // Snifox API expects vendor prefix e.g. google/gemini-3.7-flash
            if (!model.Contains("/"))
            {
                // A name without a slash is given a vendor prefix based on the text it contains,
                // tested in the order shown; a name matching none gets the same prefix as the
                // gemini case. Names that already contain a slash are sent unchanged.
                if (model.IndexOf("gemini", StringComparison.OrdinalIgnoreCase) >= 0) model = "google/" + model;
                else if (model.IndexOf("claude", StringComparison.OrdinalIgnoreCase) >= 0) model = "anthropic/" + model;
                else if (model.IndexOf("deepseek", StringComparison.OrdinalIgnoreCase) >= 0) model = "deepseek/" + model;
                else if (model.IndexOf("gpt", StringComparison.OrdinalIgnoreCase) >= 0) model = "openai/" + model;
                else model = "google/" + model;
            }

            // An environment variable can replace the base address. The path is appended directly,
            // so a base ending in '/' produces a doubled slash.
            string url = (Environment.GetEnvironmentVariable("RPS_OBE_SNIFOX_URL") ?? "https://core.snifoxai.com") + "/v1/chat/completions";
            // WebRequest.Create with an http or https address returns an HttpWebRequest, which the
            // cast relies on.
            var webReq = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(url);
            webReq.Method = "POST";
            webReq.ContentType = "application/json";
            webReq.Headers["Authorization"] = "Bearer " + apiKey.Trim();
            // Timeout is in milliseconds, so 60000 waits up to one minute for the response.
            webReq.Timeout = 60000;

            // The anonymous object is serialized by JavaScriptSerializer into a body with "model"
            // and a "messages" array holding one user entry; property names become the JSON keys
            // as written.
            var requestObj = new
            {
                model = model,
                messages = new[]
                {
                    new { role = "user", content = prompt }
                }
            };

            // The same serializer instance is used for both the request body and the reply.
            var jsonSerializer = new System.Web.Script.Serialization.JavaScriptSerializer();
            string jsonRequest = jsonSerializer.Serialize(requestObj);
            byte[] byteData = System.Text.Encoding.UTF8.GetBytes(jsonRequest);
            // ContentLength is the UTF-8 byte count, not the character count, so prompts with
            // non-ASCII text are sized correctly.
            webReq.ContentLength = byteData.Length;

            // The body is written and the stream disposed before GetResponse, which completes the
            // request.
            using (var stream = webReq.GetRequestStream())
            {
                stream.Write(byteData, 0, byteData.Length);
            }

            // Both the response and the reader are disposed when the block ends, including on the
            // early return below.
            using (var response = (System.Net.HttpWebResponse)webReq.GetResponse())
            using (var reader = new System.IO.StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8))
            {
                string responseText = reader.ReadToEnd();
                // The casts below expect nested objects as Dictionary<string, object> and arrays
                // as ArrayList. A value of another type becomes null through 'as', and the method
                // falls back to the raw text. A body that is not JSON makes Deserialize throw.
                var parsed = jsonSerializer.Deserialize<Dictionary<string, object>>(responseText);
                if (parsed != null && parsed.ContainsKey("choices"))
                {
                    // Walks choices[0].message.content, checking each step for null and for the
                    // key before going deeper.
                    var choices = parsed["choices"] as System.Collections.ArrayList;
                    if (choices != null && choices.Count > 0)
                    {
                        var firstChoice = choices[0] as Dictionary<string, object>;
                        if (firstChoice != null && firstChoice.ContainsKey("message"))
                        {
                            var messageObj = firstChoice["message"] as Dictionary<string, object>;
                            if (messageObj != null && messageObj.ContainsKey("content"))
                            {
                                // Only the first choice is used.
                                return messageObj["content"].ToString();
                            }
                        }
                    }
                }
                // Returned for any other reply shape, such as a JSON error body; the caller
                // receives it as if it were the model's answer.
                return responseText;
            }
        }

        /// <summary>
        /// Builds the Indonesian instruction text sent to the model: course facts, CPL and CPMK
        /// lists, alignment rules, a language rule and a JSON schema. The schema keys are the ones
        /// ParseAndApplyAiResponse reads (deskripsi, bahan_kajian, pustaka_utama,
        /// pustaka_pendukung, media_software, media_hardware, tugas, rubrik and their inner
        /// fields), so renaming a key in one place means renaming it in the other.
        /// </summary>
        public static string BuildPromptForCourse(RpsData rps)
        {
            var sb = new System.Text.StringBuilder();
            // The builder appends one line per call, so the prompt keeps the order of the
            // statements below.
            sb.AppendLine("Anda adalah pakar kurikulum perguruan tinggi Outcome-Based Education (OBE) standar Kemendikbudristek.");
            sb.AppendLine("Susunlah silabus Rencana Pembelajaran Semester (RPS) OBE lengkap, mendalam, dan 100% spesifik untuk mata kuliah berikut:");
            // Name, SKS and semester use fixed fallbacks ("Creative Writing", 2, 1), so the prompt
            // never shows a blank or a zero. ProgramStudi and Fakultas show "-" when null.
            sb.AppendLine(string.Format("- Mata Kuliah: {0}", string.IsNullOrWhiteSpace(rps.NamaMK) ? "Creative Writing" : rps.NamaMK));
            sb.AppendLine(string.Format("- Program Studi: {0}, Fakultas: {1}", rps.ProgramStudi ?? "-", rps.Fakultas ?? "-"));
            sb.AppendLine(string.Format("- Bobot: {0} SKS, Semester: {1}", rps.BobotSKS > 0 ? rps.BobotSKS : 2, rps.Semester > 0 ? rps.Semester : 1));
            // CPL and CPMK appear only when present; the rules below then ask the model to cite
            // these codes in tasks and rubrics.
            if (rps.CplList != null && rps.CplList.Count > 0)
            {
                sb.AppendLine("- Capaian Pembelajaran Lulusan (CPL):");
                foreach (var c in rps.CplList) sb.AppendLine(string.Format("  * {0}: {1}", c.Kode, c.Deskripsi));
            }
            if (rps.CpmkList != null && rps.CpmkList.Count > 0)
            {
                sb.AppendLine("- Capaian Pembelajaran Mata Kuliah (CPMK):");
                foreach (var c in rps.CpmkList) sb.AppendLine(string.Format("  * {0} ({1}): {2}", c.Kode, c.CplTerkait, c.Deskripsi));
            }

            // Same task default as GenerateAll, so the count stated to the model equals the count
            // the parser enforces.
            int targetTugas = rps.TargetJumlahTugas > 0 ? rps.TargetJumlahTugas : 3;
            sb.AppendLine(string.Format("- Target Jumlah Tugas Mahasiswa (RTM): {0} Tugas", targetTugas));
            // The quiz setting is stated here as a fact line and, when quizzes are on, again as
            // rule 4 below.
            sb.AppendLine(string.Format("- Asesmen Kuis Berkala: {0}", rps.SertakanKuis ? "Sertakan Kuis 1 (Minggu 6/7) dan Kuis 2 (Minggu 13/14)" : "Tanpa Kuis terpisah"));

            sb.AppendLine("\nInstruksi Sinkronisasi Kurikulum OBE (Outcome-Based Education):");
            // Rule 1 states targetTugas. ParseAndApplyAiResponse enforces the same count
            // afterwards by cutting extra tasks and filling missing ones, so the rule guides the
            // model without being relied on.
            sb.AppendLine(string.Format("1. Jumlah tugas pada array 'tugas' HARUS TEPAT {0} tugas (Nomor 1 s/d {0}).", targetTugas));
            sb.AppendLine("2. Setiap tugas pada 'tugas' HARUS secara eksplisit mengukur kode CPMK yang valid dari daftar CPMK di atas (misal 'CPMK 1', 'CPMK 2', 'CPMK 3').");
            sb.AppendLine("3. Jenis Tugas: Tugas 1 wajib berbasis Case Method (Studi Kasus), Tugas 2 berbasis Project-Based Learning (PjBL), dan tugas berikutnya berbasis Revision Dossier / Validasi Mutu.");
            // Rule 4 is added only when quizzes are included; the later rule numbers stay as
            // written.
            if (rps.SertakanKuis)
            {
                sb.AppendLine("4. Kuis Berkala: Pada materi 16 minggu, cantumkan evaluasi Kuis 1 pada Minggu 7 dan Kuis 2 pada Minggu 14.");
            }
            sb.AppendLine("5. Setiap butir rubrik pada array 'rubrik' wajib menyertakan kode 'cpmk' yang sesuai dari daftar di atas.");
            // Rule 6 states 45 minutes per SKS, the same factor GenerateMingguList(RpsData) uses
            // for TM.
            sb.AppendLine("6. Format alokasi waktu mingguan mengikuti ketentuan Tatap Muka (TM) 45 menit per SKS.");

            // Only the exact value "EN" selects the English rule; any other value, null included,
            // asks for Indonesian, matching the language test in the schedule builders.
            if (rps.BahasaSilabus == "EN")
            {
                sb.AppendLine("7. BAHASA PENULISAN: Tuliskan SELURUH dokumen silabus RPS (deskripsi mata kuliah, bahan kajian mingguan, rancangan tugas RTM, dan rubrik penilaian) dalam BAHASA INGGRIS AKADEMIS FORMAL (International English Curriculum Standard).");
            }
            else
            {
                sb.AppendLine("7. BAHASA PENULISAN: Gunakan Bahasa Indonesia akademis baku sesuai standar penulisan kurikulum perguruan tinggi Kemendikbudristek.");
            }

            sb.AppendLine("\nInstruksi Format Output:");
            // The parser still cuts the reply from the first '{' to the last '}', so surrounding
            // prose or fences are tolerated if the model adds them anyway.
            sb.AppendLine("Keluarkan HANYA dokumen JSON murni (tanpa teks pengantar dan tanpa markdown code fence).");
            sb.AppendLine("Format JSON harus persis seperti skema ini:");
            sb.AppendLine("{");
            sb.AppendLine("  \"deskripsi\": \"Deskripsi mata kuliah yang lengkap dan akademis 2-3 paragraf sesuai bidang ilmu di atas\",");
            sb.AppendLine("  \"bahan_kajian\": [16 topik materi spesifik minggu 1 s/d 16, minggu 8 adalah UTS, minggu 16 adalah UAS],");
            sb.AppendLine("  \"pustaka_utama\": [\"[U1] Buku rujukan utama spesifik\", \"[U2] Buku rujukan kedua\"],");
            sb.AppendLine("  \"pustaka_pendukung\": [\"[P1] Jurnal / standar industri spesifik\", \"[P2] Sumber rujukan pendukung\"],");
            sb.AppendLine("  \"media_software\": \"Software / aplikasi spesifik yang digunakan\",");
            sb.AppendLine("  \"media_hardware\": \"Perangkat keras / fasilitas laboratorium\",");
            // The sample always shows three tasks whatever targetTugas is, and the parser ignores
            // "nomor" and numbers the tasks itself.
            sb.AppendLine("  \"tugas\": [");
            sb.AppendLine("    {");
            sb.AppendLine("      \"nomor\": 1,");
            sb.AppendLine("      \"judul\": \"Judul Tugas 1 spesifik mata kuliah ini\",");
            sb.AppendLine("      \"cpmk\": \"CPMK 1\",");
            sb.AppendLine("      \"pustaka\": \"[U1]\",");
            sb.AppendLine("      \"deskripsi\": \"Uraian tugas terperinci dan kontekstual sesuai mata kuliah\",");
            sb.AppendLine("      \"indikator\": \"Kriteria & indikator penilaian rinci dengan pembobotan persentase\",");
            sb.AppendLine("      \"jadwal\": \"Minggu ke-2 s/d Minggu ke-4\",");
            sb.AppendLine("      \"lain\": \"Format pengumpulan dan ketentuan teknis bebas plagiasi\",");
            sb.AppendLine("      \"rujukan\": \"[U1] dan [P1]\"");
            sb.AppendLine("    },");
            sb.AppendLine("    {");
            sb.AppendLine("      \"nomor\": 2,");
            sb.AppendLine("      \"judul\": \"Judul Tugas 2 spesifik mata kuliah ini\",");
            sb.AppendLine("      \"cpmk\": \"CPMK 2\",");
            sb.AppendLine("      \"pustaka\": \"[U1] dan [U2]\",");
            sb.AppendLine("      \"deskripsi\": \"Uraian tugas kedua (studi kasus / proyek terapan / analisis mendalam)\",");
            sb.AppendLine("      \"indikator\": \"Kriteria & indikator penilaian rinci dengan pembobotan persentase\",");
            sb.AppendLine("      \"jadwal\": \"Minggu ke-9 s/d Minggu ke-12\",");
            sb.AppendLine("      \"lain\": \"Format pengumpulan dan kriteria presentasi kelas\",");
            sb.AppendLine("      \"rujukan\": \"[U1], [U2], dan [P1]\"");
            sb.AppendLine("    },");
            sb.AppendLine("    {");
            sb.AppendLine("      \"nomor\": 3,");
            sb.AppendLine("      \"judul\": \"Judul Tugas 3 (Revisi, Validasi, atau Portofolio Proyek)\",");
            sb.AppendLine("      \"cpmk\": \"CPMK 3\",");
            sb.AppendLine("      \"pustaka\": \"[U1], [U2], dan [P2]\",");
            sb.AppendLine("      \"deskripsi\": \"Uraian tugas ketiga menyangkut penyempurnaan karya berdasarkan telaah sejawat/evaluasi\",");
            sb.AppendLine("      \"indikator\": \"Kriteria perbaikan dan standar kualitas akhir\",");
            sb.AppendLine("      \"jadwal\": \"Minggu ke-13 s/d Minggu ke-14\",");
            sb.AppendLine("      \"lain\": \"Prasyarat kelayakan evaluasi akhir portofolio semester\",");
            sb.AppendLine("      \"rujukan\": \"[U1], [U2], [P1], dan [P2]\"");
            sb.AppendLine("    }");
            sb.AppendLine("  ],");
            sb.AppendLine("  \"rubrik\": [");
            sb.AppendLine("    {");
            sb.AppendLine("      \"kategori\": \"TUGAS I\",");
            sb.AppendLine("      \"poin\": \"Aspek penilaian teknis 1 sesuai mata kuliah\",");
            sb.AppendLine("      \"cpmk\": \"CPMK 1\",");
            sb.AppendLine("      \"sangat_kompeten\": \"Deskripsi capaian sangat kompeten skor 80-100\",");
            sb.AppendLine("      \"kompeten\": \"Deskripsi capaian kompeten skor 70-79\",");
            sb.AppendLine("      \"cukup\": \"Deskripsi capaian cukup kompeten skor 60-69\",");
            sb.AppendLine("      \"kurang\": \"Deskripsi capaian kurang kompeten skor 50-59\",");
            sb.AppendLine("      \"tidak_kompeten\": \"Deskripsi tidak kompeten skor <50\",");
            sb.AppendLine("      \"bobot\": 50");
            sb.AppendLine("    },");
            sb.AppendLine("    {");
            sb.AppendLine("      \"kategori\": \"TUGAS I\",");
            sb.AppendLine("      \"poin\": \"Aspek penilaian teknis 2 sesuai mata kuliah\",");
            sb.AppendLine("      \"cpmk\": \"CPMK 1\",");
            sb.AppendLine("      \"sangat_kompeten\": \"Deskripsi capaian sangat kompeten skor 80-100\",");
            sb.AppendLine("      \"kompeten\": \"Deskripsi capaian kompeten skor 70-79\",");
            sb.AppendLine("      \"cukup\": \"Deskripsi capaian cukup kompeten skor 60-69\",");
            sb.AppendLine("      \"kurang\": \"Deskripsi capaian kurang kompeten skor 50-59\",");
            sb.AppendLine("      \"tidak_kompeten\": \"Deskripsi tidak kompeten skor <50\",");
            sb.AppendLine("      \"bobot\": 50");
            sb.AppendLine("    },");
            sb.AppendLine("    {");
            sb.AppendLine("      \"kategori\": \"TUGAS II\",");
            sb.AppendLine("      \"poin\": \"Aspek penilaian tugas 2 sesuai mata kuliah\",");
            sb.AppendLine("      \"cpmk\": \"CPMK 2\",");
            sb.AppendLine("      \"sangat_kompeten\": \"Deskripsi capaian sangat kompeten skor 80-100\",");
            sb.AppendLine("      \"kompeten\": \"Deskripsi capaian kompeten skor 70-79\",");
            sb.AppendLine("      \"cukup\": \"Deskripsi capaian cukup kompeten skor 60-69\",");
            sb.AppendLine("      \"kurang\": \"Deskripsi capaian kurang kompeten skor 50-59\",");
            sb.AppendLine("      \"tidak_kompeten\": \"Deskripsi tidak kompeten skor <50\",");
            sb.AppendLine("      \"bobot\": 50");
            sb.AppendLine("    },");
            sb.AppendLine("    {");
            sb.AppendLine("      \"kategori\": \"TUGAS II\",");
            sb.AppendLine("      \"poin\": \"Aspek metodologi / analisis tugas 2\",");
            sb.AppendLine("      \"cpmk\": \"CPMK 2\",");
            sb.AppendLine("      \"sangat_kompeten\": \"Deskripsi capaian sangat kompeten skor 80-100\",");
            sb.AppendLine("      \"kompeten\": \"Deskripsi capaian kompeten skor 70-79\",");
            sb.AppendLine("      \"cukup\": \"Deskripsi capaian cukup kompeten skor 60-69\",");
            sb.AppendLine("      \"kurang\": \"Deskripsi capaian kurang kompeten skor 50-59\",");
            sb.AppendLine("      \"tidak_kompeten\": \"Deskripsi tidak kompeten skor <50\",");
            sb.AppendLine("      \"bobot\": 50");
            sb.AppendLine("    },");
            sb.AppendLine("    {");
            sb.AppendLine("      \"kategori\": \"UTS\",");
            sb.AppendLine("      \"poin\": \"Penguasaan teori tengah semester dan evaluasi proyek\",");
            sb.AppendLine("      \"cpmk\": \"CPMK 1 & CPMK 2\",");
            sb.AppendLine("      \"sangat_kompeten\": \"Deskripsi capaian sangat kompeten skor 80-100\",");
            sb.AppendLine("      \"kompeten\": \"Deskripsi capaian kompeten skor 70-79\",");
            sb.AppendLine("      \"cukup\": \"Deskripsi capaian cukup kompeten skor 60-69\",");
            sb.AppendLine("      \"kurang\": \"Deskripsi capaian kurang kompeten skor 50-59\",");
            sb.AppendLine("      \"tidak_kompeten\": \"Deskripsi tidak kompeten skor <50\",");
            sb.AppendLine("      \"bobot\": 100");
            sb.AppendLine("    },");
            sb.AppendLine("    {");
            sb.AppendLine("      \"kategori\": \"UAS\",");
            sb.AppendLine("      \"poin\": \"Kualitas komprehensif portofolio final dan sidang pertanggungjawaban proyek\",");
            sb.AppendLine("      \"cpmk\": \"CPMK 1, 2, 3\",");
            sb.AppendLine("      \"sangat_kompeten\": \"Deskripsi capaian sangat kompeten skor 80-100\",");
            sb.AppendLine("      \"kompeten\": \"Deskripsi capaian kompeten skor 70-79\",");
            sb.AppendLine("      \"cukup\": \"Deskripsi capaian cukup kompeten skor 60-69\",");
            sb.AppendLine("      \"kurang\": \"Deskripsi capaian kurang kompeten skor 50-59\",");
            sb.AppendLine("      \"tidak_kompeten\": \"Deskripsi tidak kompeten skor <50\",");
            sb.AppendLine("      \"bobot\": 100");
            sb.AppendLine("    }");
            sb.AppendLine("  ]");
            sb.AppendLine("}");

            return sb.ToString();
        }

        /// <summary>
        /// Copies a model reply into the plan and rebuilds the schedule and weights. Returns false
        /// for blank input, a null plan, JSON that does not parse to an object, or any exception;
        /// otherwise true, even if the reply had none of the expected keys. Sections are written to
        /// the plan one after another, so an exception partway leaves the earlier sections already
        /// changed.
        /// </summary>
        public static bool ParseAndApplyAiResponse(string jsonText, RpsData rps)
        {
            // Blank text and a null plan are rejected before anything is touched.
            if (string.IsNullOrWhiteSpace(jsonText) || rps == null) return false;
            try
            {
                // Trim out markdown code fences if still present
                int startIdx = jsonText.IndexOf("{");
                // Together with the cut below, this keeps only the span from the first '{' to the
                // last '}', dropping code fences or prose around the JSON; if no such span exists,
                // the text is parsed as is.
                int endIdx = jsonText.LastIndexOf("}");
                if (startIdx >= 0 && endIdx > startIdx)
                {
                    jsonText = jsonText.Substring(startIdx, endIdx - startIdx + 1);
                }

                var jsSerializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                // Raises JavaScriptSerializer's length limit to the maximum so long replies are
                // not rejected for size.
                jsSerializer.MaxJsonLength = int.MaxValue;
                var data = jsSerializer.Deserialize<Dictionary<string, object>>(jsonText);
                // Malformed text makes Deserialize throw, which the catch turns into false; a null
                // result returns false here.
                if (data == null) return false;

                // 1. Deskripsi MK
                if (data.ContainsKey("deskripsi") && data["deskripsi"] != null)
                {
                    // Non-string values are accepted through ToString; an empty description keeps
                    // the old one.
                    string desc = data["deskripsi"].ToString().Trim();
                    if (!string.IsNullOrEmpty(desc)) rps.DeskripsiMK = desc;
                }

                // 2. Bahan Kajian
                if (data.ContainsKey("bahan_kajian"))
                {
                    // A missing, non-array or empty bahan_kajian leaves BahanKajianList as it was.
                    var arr = data["bahan_kajian"] as System.Collections.ArrayList;
                    if (arr != null && arr.Count > 0)
                    {
                        var items = new List<string>();
                        foreach (var item in arr)
                        {
                            if (item == null) continue;
                            string topik = item.ToString().Trim();
                            // Strips a leading "- " bullet, then one leading numbering such as
                            // "Minggu 3:", "Topik 2 -", "5." or "12 :", ignoring case. Example: "-
                            // Minggu 3: Desain REST API" becomes "Desain REST API".
                            if (topik.StartsWith("- ")) topik = topik.Substring(2).Trim();
                            topik = System.Text.RegularExpressions.Regex.Replace(topik, @"^(Minggu\s+\d+|Topik\s+\d+|\d+)\s*[:.\-]\s*", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Trim();
                            if (!string.IsNullOrEmpty(topik)) items.Add(topik);
                        }
                        // The list is replaced only when at least one usable topic remains after
                        // cleaning.
                        if (items.Count > 0)
                        {
                            // Fewer than 16 topics are padded: week 8 and week 16 get exam
                            // placeholders and other weeks a numbered study placeholder, so 14
                            // topics gain a generic week 15 and a UAS week 16. Lists longer than
                            // 16 are kept whole; the schedule reads only the first 16.
                            while (items.Count < 16)
                            {
                                int wNum = items.Count + 1;
                                if (wNum == 8) items.Add("Evaluasi Tengah Semester (UTS): Pengujian Capaian Pembelajaran");
                                else if (wNum == 16) items.Add("Evaluasi Akhir Semester (UAS): Pertanggungjawaban Portofolio & Proyek Akhir");
                                else items.Add(string.Format("Pendalaman dan Praktik Mandiri Topik Minggu ke-{0}", wNum));
                            }
                            rps.BahanKajianList = items;
                        }
                    }
                }

                // 3. Pustaka Utama & Pendukung
                if (data.ContainsKey("pustaka_utama"))
                {
                    // Reference lists are replaced as a whole when the reply has a non-empty
                    // array; null entries are skipped.
                    var arr = data["pustaka_utama"] as System.Collections.ArrayList;
                    if (arr != null && arr.Count > 0)
                    {
                        rps.PustakaUtama = new List<string>();
                        foreach (var item in arr)
                            if (item != null) rps.PustakaUtama.Add(item.ToString().Trim());
                    }
                }
                if (data.ContainsKey("pustaka_pendukung"))
                {
                    var arr = data["pustaka_pendukung"] as System.Collections.ArrayList;
                    if (arr != null && arr.Count > 0)
                    {
                        rps.PustakaPendukung = new List<string>();
                        foreach (var item in arr)
                            if (item != null) rps.PustakaPendukung.Add(item.ToString().Trim());
                    }
                }

                // 4. Media SW & HW
                if (data.ContainsKey("media_software") && data["media_software"] != null) rps.MediaSoftware = data["media_software"].ToString().Trim();
                // Media strings are replaced whenever the key is present and non-null, even when
                // the trimmed value is empty.
                if (data.ContainsKey("media_hardware") && data["media_hardware"] != null) rps.MediaHardware = data["media_hardware"].ToString().Trim();

                // Same task default as GenerateAll, so the trimming and filling below aim at the
                // same count.
                int targetTugas = rps.TargetJumlahTugas > 0 ? rps.TargetJumlahTugas : 3;

                // 5. Tugas List
                if (data.ContainsKey("tugas"))
                {
                    var arr = data["tugas"] as System.Collections.ArrayList;
                    if (arr != null && arr.Count > 0)
                    {
                        var tugasItems = new List<TugasItem>();
                        // counter numbers tasks by their position among valid objects; the reply's
                        // own "nomor" is not read.
                        int counter = 1;
                        foreach (var item in arr)
                        {
                            var tugasJson = item as Dictionary<string, object>;
                            if (tugasJson != null)
                            {
                                var t = new TugasItem();
                                // Entries that are not JSON objects are skipped and do not consume
                                // a number.
                                t.Nomor = counter++;
                                t.Judul = tugasJson.ContainsKey("judul") && tugasJson["judul"] != null ? tugasJson["judul"].ToString().Trim() : "Tugas " + t.Nomor;
                                // counter has already been incremented, so counter - 1 is this
                                // task's number. The fallback code is "CPMK 1" for task 1, "CPMK
                                // 2" for task 2 and "CPMK 3" for every later task.
                                t.Cpmk = tugasJson.ContainsKey("cpmk") && tugasJson["cpmk"] != null ? tugasJson["cpmk"].ToString().Trim() : "CPMK " + Math.Min(counter - 1, 3);
                                t.Pustaka = tugasJson.ContainsKey("pustaka") && tugasJson["pustaka"] != null ? tugasJson["pustaka"].ToString().Trim() : "[U1]";
                                t.Deskripsi = tugasJson.ContainsKey("deskripsi") && tugasJson["deskripsi"] != null ? tugasJson["deskripsi"].ToString().Trim() : "-";
                                // Fallbacks depend on the task number: task 1 gets 10% and weeks
                                // 2-4, task 2 gets 15% and weeks 9-12, and later tasks get 15% and
                                // weeks 13-14.
                                t.IndikatorKriteriaBobot = tugasJson.ContainsKey("indikator") && tugasJson["indikator"] != null ? tugasJson["indikator"].ToString().Trim() : "Kesesuaian capaian kompetensi. Bobot: " + (t.Nomor == 1 ? "10%" : "15%");
                                t.JadwalPelaksanaan = tugasJson.ContainsKey("jadwal") && tugasJson["jadwal"] != null ? tugasJson["jadwal"].ToString().Trim() : t.Nomor == 1 ? "Minggu ke-2 s/d ke-4" : t.Nomor == 2 ? "Minggu ke-9 s/d ke-12" : "Minggu ke-13 s/d ke-14";
                                t.LainLain = tugasJson.ContainsKey("lain") && tugasJson["lain"] != null ? tugasJson["lain"].ToString().Trim() : "Diserahkan melalui LMS sesuai tenggat waktu yang ditentukan.";
                                t.DaftarRujukan = tugasJson.ContainsKey("rujukan") && tugasJson["rujukan"] != null ? tugasJson["rujukan"].ToString().Trim() : "[U1] dan [P1]";
                                tugasItems.Add(t);
                                // Reading stops once targetTugas tasks are collected, so extra
                                // tasks in the reply are dropped.
                                if (tugasItems.Count >= targetTugas) break;
                            }
                        }
                        // Complement missing tasks up to targetTugas if AI returned fewer
                        if (tugasItems.Count < targetTugas)
                        {
                            // Short replies are topped up from the generic list by position: with
                            // targetTugas 3 and two tasks returned, generic task 3 is appended.
                            // The generic builder makes at most five tasks, so for larger targets
                            // the list can stay shorter.
                            var generic = GenerateGenericTugasList(rps.NamaMK, rps.CpmkList, targetTugas);
                            // The loop stops at whichever runs out first, the target or the
                            // generic list.
                            for (int i = tugasItems.Count; i < targetTugas && i < generic.Count; i++)
                            {
                                generic[i].Nomor = i + 1;
                                tugasItems.Add(generic[i]);
                            }
                        }
                        else if (tugasItems.Count > targetTugas)
                        {
                            while (tugasItems.Count > targetTugas)
                            {
                                tugasItems.RemoveAt(tugasItems.Count - 1);
                            }
                        }

                        // Renumber sequentially 1..N
                        for (int i = 0; i < tugasItems.Count; i++)
                        {
                            // Final numbering is always 1 to N in list order.
                            tugasItems[i].Nomor = i + 1;
                        }

                        // A 'tugas' array with no usable objects leaves the old TugasList in
                        // place.
                        if (tugasItems.Count > 0) rps.TugasList = tugasItems;
                    }
                }
                else
                {
                    // Only a reply with no 'tugas' key at all gets the generic task list; an empty
                    // or non-array value is handled by the branch above instead.
                    rps.TugasList = GenerateGenericTugasList(rps.NamaMK, rps.CpmkList, targetTugas);
                }

                // 6. Rubrik List
                if (data.ContainsKey("rubrik"))
                {
                    // Same pattern as tasks: a missing, non-array or empty 'rubrik' leaves the
                    // current rubric list untouched.
                    var arr = data["rubrik"] as System.Collections.ArrayList;
                    if (arr != null && arr.Count > 0)
                    {
                        var list = new List<RubrikItem>();
                        int counter = 1;
                        foreach (var item in arr)
                        {
                            var rubrikJson = item as Dictionary<string, object>;
                            if (rubrikJson != null)
                            {
                                var r = new RubrikItem();
                                // Rubric Nomor runs across the whole list, unlike the template
                                // rubrics, where it restarts in each category.
                                r.Nomor = counter++;
                                // counter was incremented on the previous line, so the fallback
                                // sees the row number plus one. Rows 1-2 get TUGAS I, rows 3-4
                                // TUGAS II, row 5 UTS and later rows UAS, which is the order of
                                // the prompt's sample.
                                r.Kategori = rubrikJson.ContainsKey("kategori") && rubrikJson["kategori"] != null ? rubrikJson["kategori"].ToString().Trim() : counter <= 3 ? "TUGAS I" : counter <= 5 ? "TUGAS II" : counter == 6 ? "UTS" : "UAS";
                                r.PoinPenilaian = rubrikJson.ContainsKey("poin") && rubrikJson["poin"] != null ? rubrikJson["poin"].ToString().Trim() : "Penguasaan Kriteria Capaian";
                                r.Cpmk = rubrikJson.ContainsKey("cpmk") && rubrikJson["cpmk"] != null ? rubrikJson["cpmk"].ToString().Trim() : "CPMK 1";
                                r.SangatKompeten = rubrikJson.ContainsKey("sangat_kompeten") && rubrikJson["sangat_kompeten"] != null ? rubrikJson["sangat_kompeten"].ToString().Trim() : "-";
                                r.Kompeten = rubrikJson.ContainsKey("kompeten") && rubrikJson["kompeten"] != null ? rubrikJson["kompeten"].ToString().Trim() : "-";
                                r.CukupKompeten = rubrikJson.ContainsKey("cukup") && rubrikJson["cukup"] != null ? rubrikJson["cukup"].ToString().Trim() : "-";
                                r.KurangKompeten = rubrikJson.ContainsKey("kurang") && rubrikJson["kurang"] != null ? rubrikJson["kurang"].ToString().Trim() : "-";
                                r.TidakKompeten = rubrikJson.ContainsKey("tidak_kompeten") && rubrikJson["tidak_kompeten"] != null ? rubrikJson["tidak_kompeten"].ToString().Trim() : "-";
                                // The weight is read through its string form: a whole number such
                                // as 100 parses, while a fractional or non-numeric value falls
                                // back to 50.
                                if (rubrikJson.ContainsKey("bobot") && rubrikJson["bobot"] != null && int.TryParse(rubrikJson["bobot"].ToString(), out int b)) r.Bobot = b; else r.Bobot = 50;
                                list.Add(r);
                            }
                        }
                        // An array with no usable rows keeps the old list; the check below fills
                        // the list only when it is still null or empty.
                        if (list.Count > 0) rps.RubrikList = list;
                    }
                }

                // Complement RubrikList if empty
                if (rps.RubrikList == null || rps.RubrikList.Count == 0)
                {
                    // The generic rubric fallback uses the plan's exam models and the shared task
                    // default.
                    rps.RubrikList = GenerateGenericRubrikList(rps.NamaMK, rps.CpmkList, targetTugas, rps.ModelUts, rps.ModelUas);
                }

                // Calculate mingguan
                int sks = rps.BobotSKS > 0 ? rps.BobotSKS : 2;
                // Same minute factors as GenerateMingguList(RpsData): 45 per SKS for TM and 60
                // each for BT and BM.
                int tm = sks * 45;
                int bt = sks * 60;
                int bm = sks * 60;
                // The schedule is rebuilt with isCw false, so the reply's topics drive every week
                // even for a name IsCreativeWritingCourse would match. The weight table is then
                // regenerated from the current CPMK list and settings. CpmkList must be non-null
                // here; otherwise the exception turns into false after earlier sections were
                // already applied.
                rps.MingguList = GenerateMingguList(rps.NamaMK, tm, bt, bm, rps.CpmkList, rps.BahanKajianList, targetTugas, rps.SertakanKuis, rps.BahasaSilabus, false, rps.ModelUts, rps.ModelUas);

                // Recalculate weights distribution
                rps.BobotPenilaianList = GenerateBobotPenilaian(rps.CpmkList, targetTugas, rps.SertakanKuis);

                // Reaching this point means every section present in the reply was applied;
                // missing keys left their fields unchanged.
                return true;
            }
            catch (Exception)
            {
                // Any exception, whether bad JSON or a null list, becomes false, and its details
                // are discarded.
                return false;
            }
        }

        /// <summary>
        /// Posts the prompt to the Gemini generateContent endpoint and returns the text of the
        /// first part of the first candidate, or the raw reply when that path is missing. TLS
        /// handling, default-model rule, timeout and error propagation are the same as in the
        /// chat-completions method above.
        /// </summary>
        public static string CallGoogleGeminiDirect(string apiKey, string model, string prompt)
        {
            try
            {
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | 
                                                                   System.Net.SecurityProtocolType.Tls11 | 
                                                                   System.Net.SecurityProtocolType.Tls12;
            }
            catch { }

            // A blank model name is replaced with a default.
            if (string.IsNullOrWhiteSpace(model)) model = "gemini-2.5-flash";
            // A vendor-prefixed name is reduced to the part after the last slash, so "google/x"
            // becomes "x". This lets one model setting serve both backends.
            if (model.Contains("/")) model = model.Substring(model.LastIndexOf('/') + 1);

            // An environment variable can replace the base address. The model name and the key are
            // inserted with string.Format, and the key is sent in the query string, not in a
            // header.
            string url = string.Format((Environment.GetEnvironmentVariable("RPS_OBE_GEMINI_URL") ?? "https://generativelanguage.googleapis.com") + "/v1beta/models/{0}:generateContent?key={1}", model, apiKey);
            var webReq = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(url);
            webReq.Method = "POST";
            webReq.ContentType = "application/json";
            // Timeout is in milliseconds: one minute.
            webReq.Timeout = 60000;

            // Serialized as a "contents" array holding one entry with one text part containing the
            // prompt.
            var payload = new
            {
                contents = new[]
                {
                    new { parts = new[] { new { text = prompt } } }
                }
            };

            var jsonSerializer = new System.Web.Script.Serialization.JavaScriptSerializer();
            string jsonRequest = jsonSerializer.Serialize(payload);
            byte[] byteData = System.Text.Encoding.UTF8.GetBytes(jsonRequest);
            webReq.ContentLength = byteData.Length;

            using (var stream = webReq.GetRequestStream())
            {
                stream.Write(byteData, 0, byteData.Length);
            }

            // Response and reader are disposed when the block ends, including on the early return.
            using (var response = (System.Net.HttpWebResponse)webReq.GetResponse())
            using (var reader = new System.IO.StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8))
            {
                string responseText = reader.ReadToEnd();
                var parsed = jsonSerializer.Deserialize<Dictionary<string, object>>(responseText);
                // Walks candidates[0].content.parts[0].text, using 'as' and a key check at each
                // step, so any missing step falls through to the raw reply.
                if (parsed.ContainsKey("candidates"))
                {
                    var candidates = parsed["candidates"] as System.Collections.ArrayList;
                    if (candidates != null && candidates.Count > 0)
                    {
                        var firstCand = candidates[0] as Dictionary<string, object>;
                        if (firstCand != null && firstCand.ContainsKey("content"))
                        {
                            var content = firstCand["content"] as Dictionary<string, object>;
                            if (content != null&& content.ContainsKey("parts"))
                            {
                                var parts = content["parts"] as System.Collections.ArrayList;
                                if (parts != null && parts.Count > 0)
                                {
                                    var firstPart = parts[0] as Dictionary<string, object>;
                                    if (firstPart != null&& firstPart.ContainsKey("text"))
                                    {
                                        // Only the first part is returned; text in further parts
                                        // is not joined in.
                                        return firstPart["text"].ToString();
                                    }
                                }
                            }
                        }
                    }
                }
                // Returned whenever the expected path is absent, for example a reply with no
                // candidates.
                return responseText;
            }
        }
    }
}
