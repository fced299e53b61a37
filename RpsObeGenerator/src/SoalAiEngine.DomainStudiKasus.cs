/*
 * Fills the case-study section of an exam script with a title, a narrative and three titled
 * tables, choosing the content by academic domain. All content is literal text, and the course
 * name from the script is joined into each narrative and into some titles. For the literature and
 * language domain, regex checks on the lower-cased course name pick one of three scenarios, and
 * the English flag picks English or Indonesian wording. Every other domain writes Indonesian text
 * only and ignores the flag. Each scenario assigns the title, the narrative and all three table
 * titles, then appends rows to the three row collections without clearing them.
 */
using System;
using System.Collections.Generic;
using System.Web.Script.Serialization;
using System.Drawing;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Collections.Concurrent;

namespace RpsObeGenerator
{
    public static partial class SoalAiEngine
    {
        /// <summary>
        /// Requires a non-null naskah whose StudiKasus is already created, because both are read
        /// before any branch runs. Every path assigns Judul, Narasi and the three table titles,
        /// which overwrites earlier values. Rows are only added, never removed. If this runs twice
        /// on the same script, the titles are replaced but each table ends up holding both sets of
        /// rows, one after the other.
        /// </summary>
        private static void BuildDomainStudiKasus(NaskahSoalData naskah, AcademicDomain domain, RpsData rps, bool isEnglish)
        {
            // Read once. Every assignment and every Add below goes through this local, and nothing
            // here replaces the StudiKasus object itself.
            var sk = naskah.StudiKasus;
            // A null course name behaves differently depending on how it is used. With the +
            // operator, null is joined as empty text, so the business, law and education
            // narratives still build, just with a gap where the name would go (for example "di
            // bidang , Anda diminta"). A ToUpper call on a null name throws instead.
            string namaMk = naskah.NamaMK;

            // The dispatch uses only the domain value. The isEnglish flag is read only inside the
            // LiteratureLanguage case, so every other case writes Indonesian text whatever the
            // caller asks for.
            switch (domain)
            {
                case AcademicDomain.LiteratureLanguage:
                    // Only this branch guards against a null course name. The other branches call
                    // namaMk.ToUpper() or concatenate namaMk directly, so a null NamaMK throws there in
                    // the test-prep branch and in the Informatics and default cases. An empty name
                    // yields titles that end in a bare "IN " or "PADA ".
                    string namaMkLower = (namaMk ?? "").ToLower();
                    // The input is lower-cased first, so these lowercase patterns match any casing
                    // of the name. IsMatch finds a keyword anywhere in the text, and no keyword
                    // here has a word boundary. So "Academic Writing" and "Business Writing" both
                    // set isCreative through "writing", and "drama" also matches inside longer
                    // words such as "dramaturgi".
                    bool isCreative = System.Text.RegularExpressions.Regex.IsMatch(namaMkLower, @"(creative writing|writing|penulisan kreatif|sastra|literature|puisi|prosa|cerpen|fiksi|drama|skenario)");
                    // The short keyword "ept" matches only as a whole word, so words such as
                    // "concept" do not route a course to the test-prep scenario.
                    bool isTest = System.Text.RegularExpressions.Regex.IsMatch(namaMkLower, @"(toefl|ielts|toeic|proficiency|kemahiran|\bept\b|duolingo|structure|vocabulary)");
                    // The order of the checks sets the priority. A name matching both the test and
                    // creative patterns, or test and grammar, gets the test-prep scenario;
                    // creative beats grammar. For example, "Writing for TOEFL" matches isTest and
                    // isCreative and lands here. Every name that is neither test nor creative
                    // falls into the grammar scenario.
                    if (isTest)
                    {
                        // Both language sides fill the same three tables in the same order: title,
                        // narrative, A, B, C. ToUpper without an argument follows the current
                        // culture's casing rules, so the upper-cased course name in the title can
                        // differ between machine cultures.
                        if (isEnglish)
                        {
                            // Unlike the creative and grammar titles, this title embeds the
                            // upper-cased course name, so namaMk must be non-null here even though
                            // namaMkLower tolerated null.
                            sk.Judul = "CASE STUDY: STANDARDIZED ENGLISH PROFICIENCY DIAGNOSTIC AUDIT AND SYNTACTIC ERROR ANALYSIS IN " + namaMk.ToUpper();
                            // The course name is joined twice, once as the place where the
                            // candidates study and once as the reader's field of specialism.
                            sk.Narasi = "A university language testing center conducted a comprehensive diagnostic evaluation of undergraduate candidates preparing for standardized English proficiency testing (TOEFL / IELTS / TOEIC) in " + namaMk + ". The diagnostic assessment evaluated core linguistic proficiencies: Section 1 Listening Comprehension (academic dialogue inferences and lecture note-taking), Section 2 Structure and Written Expression (syntactic inversion, reduced clauses, parallel structures, and agreement), and Section 3 Reading Comprehension (inference, vocabulary in context, and rhetorical structure). The analytical report identified high error frequencies in advanced syntactic sentence completion, error identification, and contextual lexis. As an academic language specialist in " + namaMk + ", you are required to analyze the diagnostic error inventory and benchmark tables below, diagnose grammatical and structural fallacies, and formulate standardized testing solutions.";

                            // Each row of table A holds three cells in this order: the error
                            // category, the observed error rate with example triggers, and the
                            // effect on the test-taker's sentences.
                            sk.Tabel1Judul = "A. Diagnostic Error Distribution in Structure and Written Expression";
                            // The three error rates fall from 68% to 62% to 54%. The Indonesian
                            // rows repeat the same percentages, so a change to one figure has to
                            // be made in both languages.
                            sk.Tabel1Rows.Add(new string[] { "Inversion & Negative Adverbials", "68% error rate on structures beginning with 'Not only', 'Rarely', 'Seldom'", "Test-takers fail to invert auxiliary and subject, resulting in structural fragments" });
                            sk.Tabel1Rows.Add(new string[] { "Reduced Participle & Relative Clauses", "62% error rate distinguishing active (-ing) vs passive (-ed) modifiers", "Produces double-predicate errors or missing main verbs in complex sentences" });
                            sk.Tabel1Rows.Add(new string[] { "Parallelism & Correlative Conjunctions", "54% error rate with 'not only...but also', 'either...or', 'neither...nor'", "Mismatched grammatical categories and syntactic imbalance across coordinate structures" });

                            // Each row of table B holds two cells: the benchmark name and its
                            // target. This English side has four rows. The Indonesian side has
                            // three and has no written-discourse row, so the two languages do not
                            // line up row for row.
                            sk.Tabel2Judul = "B. Standard TOEFL / IELTS Proficiency Benchmarks";
                            sk.Tabel2Rows.Add(new string[] { "Structure & Syntax Accuracy", "Target score >= 85% accuracy across compound-complex sentences and inverted clauses" });
                            sk.Tabel2Rows.Add(new string[] { "Academic Vocabulary Mastery", "Target mastery of Tier 2 & Tier 3 Academic Word List (AWL) lexis in context" });
                            sk.Tabel2Rows.Add(new string[] { "Reading Synthesis & Inference", "Proficiency in synthesizing main ideas, author purpose, and unstated assumptions" });
                            sk.Tabel2Rows.Add(new string[] { "Written Discourse Mechanics", "Rigorous adherence to standard written English conventions without colloquialisms" });

                            // Each row of table C holds three cells: the test section, its
                            // diagnostic score with a band label, and the remediated target.
                            sk.Tabel3Judul = "C. Proficiency Score Band Diagnostic & Remediated Target Matrix";
                            // The gap between diagnosis and target is 12 points for Section 1 (46
                            // to 58), 18 points for Section 2 (42 to 60) and 14 points for Section
                            // 3 (48 to 62). The largest gap falls on the structure section, which
                            // is the section that table A breaks down.
                            sk.Tabel3Rows.Add(new string[] { "Listening Comprehension (Section 1)", "Diagnostic: 46 (Developing Band)", "Remediated Target: 58+ (High Band)" });
                            sk.Tabel3Rows.Add(new string[] { "Structure & Written Expression (Section 2)", "Diagnostic: 42 (Below Standard)", "Remediated Target: 60+ (Advanced Mastery)" });
                            sk.Tabel3Rows.Add(new string[] { "Reading Comprehension (Section 3)", "Diagnostic: 48 (Competent Band)", "Remediated Target: 62+ (Exemplary Band)" });
                        }
                        else
                        {
                            sk.Judul = "STUDI KASUS: AUDIT DIAGNOSTIK KEMAHIRAN BAHASA INGGRIS STANDAR DAN ANALISIS KESALAHAN PADA " + namaMk.ToUpper();
                            // Names the same three competencies as the English narrative and again
                            // joins the course name twice. The wording is a separate translation,
                            // not a generated one.
                            sk.Narasi = "Pusat layanan bahasa universitas menyelenggarakan evaluasi diagnostik kemahiran bahasa Inggris standar (TOEFL/IELTS/TOEIC) bagi mahasiswa pada mata kuliah " + namaMk + ". Evaluasi mengukur tiga kompetensi utama: Listening Comprehension (pemahaman dialog dan kuliah akademik), Structure & Written Expression (ketepatan sintaksis, inversi, klausa elipsis, dan keselarasan gramatikal), serta Reading Comprehension (penarikan inferensi, analisis kosakata kontekstual, dan struktur wacana). Hasil audit diagnostik menunjukkan tingkat kesalahan signifikan pada butir soal penyelesaian kalimat (sentence completion) dan identifikasi kesalahan tata bahasa (error identification). Sebagai pengajar dan pakar evaluasi kebahasaan pada " + namaMk + ", Anda diminta menelaah data profil kesalahan dan tolok ukur mutu di bawah ini, mendiagnosis akar kendala kebahasaan, serta merumuskan strategi penguasaan materi yang efektif.";

                            sk.Tabel1Judul = "A. Distribusi Kesalahan pada Sesi Structure and Written Expression";
                            // The example trigger words differ from the English row: 'Hardly'
                            // here, 'Seldom' there. Each language's cells are written by hand, so
                            // editing one language never updates the other.
                            sk.Tabel1Rows.Add(new string[] { "Inversi & Adverbia Negatif", "Tingkat kesalahan 68% pada kalimat diawali 'Not only', 'Rarely', 'Hardly'", "Peserta tidak membalik posisi auxiliary dan subjek sehingga menghasilkan kalimat rancu" });
                            sk.Tabel1Rows.Add(new string[] { "Klausa Partisipial & Reduksi Relatif", "Tingkat kesalahan 62% membedakan partisip aktif (-ing) dan pasif (-ed)", "Menimbulkan kesalahan predikat ganda (double verbs) atau ketiadaan verba utama" });
                            sk.Tabel1Rows.Add(new string[] { "Paralelisme & Konjungsi Korelatif", "Tingkat kesalahan 54% pada 'not only...but also', 'either...or'", "Ketidakseimbangan kategori gramatikal antarunsur yang dihubungkan" });

                            // Three benchmark rows against four on the English side. The accuracy
                            // target of at least 85% matches the English figure.
                            sk.Tabel2Judul = "B. Parameter Tolok Ukur Standar Kemahiran (Target Skor TOEFL/IELTS)";
                            sk.Tabel2Rows.Add(new string[] { "Akurasi Struktur & Sintaksis", "Target capaian >= 85% pada kalimat majemuk bertingkat dan struktur klausa kompleks" });
                            sk.Tabel2Rows.Add(new string[] { "Penguasaan Kosakata Akademik", "Penguasaan leksikon Academic Word List (AWL) sesuai konteks disiplin ilmu" });
                            sk.Tabel2Rows.Add(new string[] { "Inferensi & Pemahaman Bacaan", "Kemampuan menyimpulkan ide pokok, tujuan penulis, dan rujukan anaforis secara tepat" });

                            sk.Tabel3Judul = "C. Matriks Capaian Skor Diagnostik dan Target Remediasi";
                            // The diagnostic scores (46, 42, 48) and targets (58, 60, 62) match
                            // the English matrix exactly. Only the band labels are worded
                            // differently.
                            sk.Tabel3Rows.Add(new string[] { "Listening Comprehension (Bagian 1)", "Diagnostik: 46 (Perlu Pembinaan)", "Target Kelulusan: 58+ (Sangat Kompeten)" });
                            sk.Tabel3Rows.Add(new string[] { "Structure & Written Expression (Bagian 2)", "Diagnostik: 42 (Kurang Kompeten)", "Target Kelulusan: 60+ (Mahir)" });
                            sk.Tabel3Rows.Add(new string[] { "Reading Comprehension (Bagian 3)", "Diagnostik: 48 (Cukup Kompeten)", "Target Kelulusan: 62+ (Sangat Mahir)" });
                        }
                    }
                    else if (isCreative)
                    {
                        // Reached only when the name matched a creative keyword and did not match
                        // a test keyword.
                        if (isEnglish)
                        {
                            // The creative and grammar titles are fixed and do not include the
                            // course name; namaMk appears only in the narrative.
                            sk.Judul = "CASE STUDY: NARRATIVE ARCHITECTURE EVALUATION AND LITERARY CRAFT AUDIT IN CONTEMPORARY PUBLISHING";
                            // The press named in this narrative appears with the same spelling in
                            // the Indonesian narrative, so renaming it means editing both strings.
                            // The course name appears once, as the editor's specialism.
                            sk.Narasi = "A prestigious literary press and creative studio, 'Pustaka Lontar Mandiri', is curating manuscript submissions for an anthology of contemporary short fiction and poetry. During the developmental editing phase, the curatorial committee identified recurring technical craft deficiencies in emerging writers' submissions: heavy reliance on summary exposition (telling) rather than dramatic scene development (showing), point-of-view instability (head-hopping), and a critical deficit of sensory imagery and layered subtext in character dialogue. As a literary analyst and developmental editor specializing in " + namaMk + ", you are tasked with deconstructing the draft excerpt and audit tables below, diagnosing structural flaws, and designing substantive revisions to elevate the manuscript to professional publication standards.";

                            // Table A rows hold three cells: the craft aspect, the symptom seen in
                            // the draft, and its effect on pacing or on the reader.
                            sk.Tabel1Judul = "A. Narrative Structural Deficiencies in Initial Draft";
                            sk.Tabel1Rows.Add(new string[] { "Plot Architecture & Exposition", "Excessive backstory exposition at the opening of act one", "Narrative momentum stalls; core inciting incident is severely delayed" });
                            sk.Tabel1Rows.Add(new string[] { "Point of View (POV) & Voice", "Abrupt head-hopping between first-person and third-person perspectives", "Reader loses empathy, psychic distance, and psychological intimacy with protagonist" });
                            sk.Tabel1Rows.Add(new string[] { "Dialogue & Subtext", "Dialogue is stiff, overly expository, and burdened with info-dumping", "Characters sound homogeneous, lacking distinct cadence and hidden psychological motives" });

                            sk.Tabel2Judul = "B. Stylistic and Craft Quality Benchmarks";
                            // The 70% scene and 30% summary split adds up to the whole text. The
                            // Indonesian row states the same ratio.
                            sk.Tabel2Rows.Add(new string[] { "Showing vs Telling Ratio", "Target a minimum of 70% dramatic scene showing versus 30% narrative summary" });
                            sk.Tabel2Rows.Add(new string[] { "Sensory Imagery Integration", "Deploy at least three sensory modalities (visual, auditory, kinesthetic/tactile) in every key scene" });
                            sk.Tabel2Rows.Add(new string[] { "Pacing & Scene Transitions", "Utilize sharp scene cutting on time transitions to preserve emotional tension and momentum" });
                            sk.Tabel2Rows.Add(new string[] { "Diction & Figurative Language", "Deploy fresh contextual metaphors while eliminating conversational clichés and generic filler" });

                            // Table C rows hold three cells: the rubric criterion, the current
                            // score with its band, and the target score with its band.
                            sk.Tabel3Judul = "C. Editorial Portfolio & Peer Review Rubric";
                            // The targets sit above the current scores by 20 points (65 to 85), 20
                            // (60 to 80), 20 (70 to 90) and 17 (68 to 85).
                            sk.Tabel3Rows.Add(new string[] { "Originality of Premise & Conflict", "65 (Developing / Needs Revision)", "85 (Exemplary Craft)" });
                            sk.Tabel3Rows.Add(new string[] { "Character Depth & Psychological Motivation", "60 (Below Standard)", "80 (Proficient)" });
                            sk.Tabel3Rows.Add(new string[] { "Stylistic Precision & Literary Voice", "70 (Proficient)", "90 (Distinguished / Publication Ready)" });
                            sk.Tabel3Rows.Add(new string[] { "Thematic Resonance & Structural Cohesion", "68 (Developing)", "85 (Exemplary Craft)" });
                        }
                        else
                        {
                            // Like the English title, this one is fixed and does not depend on the
                            // course name.
                            sk.Judul = "STUDI KASUS: ANALISIS STRUKTUR NARATIF DAN PENGEMBANGAN KARYA SASTRA PADA PENERBITAN KREATIF";
                            // The course name is joined once, as the basis of the editor's role. A
                            // null or empty name leaves "berbasis" followed directly by a comma.
                            sk.Narasi = "Rumah penerbitan sastra dan studio kreatif 'Pustaka Lontar Mandiri' sedang mengkurasi draf naskah antologi cerpen dan puisi bertema dinamika sosial kontemporer. Dalam proses peninjauan awal (developmental editing), tim kurator menemukan bahwa naskah karya penulis mula masih mengalami kendala teknis: dominasi paparan langsung (telling) dibanding adegan dramatik (showing), ketidakkonsistenan sudut pandang pencerita (point of view), serta minimnya kekuatan citraan sensorik dan subteks dalam dialog antartokoh. Sebagai analis sastra dan penyunting naskah berbasis " + namaMk + ", Anda diminta menelaah data naskah di bawah ini, mengidentifikasi kelemahan struktur karya, serta merumuskan strategi revisi substantif agar naskah layak terbit dan memiliki daya resonansi estetik tinggi.";

                            sk.Tabel1Judul = "A. Identifikasi Kendala Struktur Naratif Draf Naskah Awal";
                            sk.Tabel1Rows.Add(new string[] { "Struktur Alur & Eksposisi", "Pemaparan latar belakang tokoh terlalu panjang di awal babak", "Pacing cerita melambat, konflik utama terlambat muncul (inciting incident tertunda)" });
                            sk.Tabel1Rows.Add(new string[] { "Sudut Pandang (POV) & Suara", "Berpindah secara mendadak antara sudut pandang orang pertama dan ketiga", "Pembaca kehilangan empati dan keintiman psikologis dengan protagonis" });
                            sk.Tabel1Rows.Add(new string[] { "Dialog & Karakterisasi", "Dialog kaku, informatif secara berlebihan (info-dumping)", "Karakter terdengar homogen, kehilangan kekhasan suara dan motivasi internal" });

                            sk.Tabel2Judul = "B. Parameter Pengukuran Mutu Stilistika dan Teknik Penulisan";
                            // The same 70 to 30 split as the English benchmark. Both sides have
                            // four benchmark rows, so the creative tables do line up row for row.
                            sk.Tabel2Rows.Add(new string[] { "Rasio Showing vs Telling", "Target minimal 70% adegan dramatik berbanding 30% ringkasan naratif" });
                            sk.Tabel2Rows.Add(new string[] { "Kekuatan Citraan (Imagery)", "Pemanfaatan minimal tiga modalitas sensorik (visual, auditori, kinestetik) di setiap adegan kunci" });
                            sk.Tabel2Rows.Add(new string[] { "Pacing & Scene Transition", "Penggunaan pemenggalan adegan tajam (hard cut) pada transisi waktu untuk menjaga ketegangan emosional" });
                            sk.Tabel2Rows.Add(new string[] { "Diksi & Figur Bahasa", "Penggunaan metafora orisinal kontekstual, menghindari klise bahasa percakapan sehari-hari" });

                            // The four scores and targets match the English rubric row for row (65
                            // to 85, 60 to 80, 70 to 90, 68 to 85). The band labels use Indonesian
                            // competence wording instead of the English terms.
                            sk.Tabel3Judul = "C. Matriks Evaluasi Capaian Portofolio Naskah (Rubrik Editorial)";
                            sk.Tabel3Rows.Add(new string[] { "Orisinalitas Premis & Konflik", "65 (Cukup Kompeten)", "85 (Sangat Kompeten)" });
                            sk.Tabel3Rows.Add(new string[] { "Kedalaman Karakter & Motif", "60 (Kurang Kompeten)", "80 (Kompeten)" });
                            sk.Tabel3Rows.Add(new string[] { "Ketepatan Stilistika & Bahasa", "70 (Kompeten)", "90 (Sangat Kompeten)" });
                            sk.Tabel3Rows.Add(new string[] { "Resonansi Tematik & Keutuhan", "68 (Cukup Kompeten)", "85 (Sangat Kompeten)" });
                        }
                    }
                    else
                    {
                        // The fallback scenario for this domain. It is reached by any name that
                        // matches neither pattern, including an empty or null name, and plain
                        // names such as "Linguistics" or "English for Business".
                        if (isEnglish)
                        {
                            sk.Judul = "CASE STUDY: GRAMMATICAL FEASIBILITY, LINGUISTIC VARIATION, AND TEXTUAL ACCURACY IN PROFESSIONAL ACADEMIC COMMUNICATION";
                            // The course name is joined twice, as the area being audited and as
                            // the analyst's specialism.
                            sk.Narasi = "An international communication board and professional language bureau is conducting a comprehensive audit of formal documents, scholarly publications, and corporate communications in " + namaMk + ". The audit panel discovered register inconsistencies, syntactic complexity errors, grammatical discord, and pragmatic misalignments across contextual communicative situations. As a language analyst and structural grammar specialist in " + namaMk + ", you are requested to examine the text structures below, identify grammatical errors, and design standard, accurate linguistic remediations.";

                            // Table A rows hold three cells: the grammatical area, the violation
                            // found, and its effect on the reader or the institution.
                            sk.Tabel1Judul = "A. Document Grammatical Structures and Syntactic Rule Violations";
                            sk.Tabel1Rows.Add(new string[] { "Clause Structure & Tense Sequence", "Subject-verb agreement inconsistencies and abrupt tense shifts across clauses", "Obscures logical coherence and temporal sequence of events in formal discourse" });
                            sk.Tabel1Rows.Add(new string[] { "Register & Lexical Precision", "Inappropriate informal vocabulary embedded within high-stakes official communication", "Diminishes institutional authority and violates international text genre conventions" });
                            sk.Tabel1Rows.Add(new string[] { "Cohesion & Coherence Markers", "Paucity of transitional markers and ambiguous pronoun references", "Creates syntactic ambiguity and fragments logical information flow for the reader" });

                            sk.Tabel2Judul = "B. Standard Benchmarks for Structural Precision and Formal Register";
                            // Table B rows hold two cells. This branch sets a 90% accuracy target,
                            // higher than the 85% in the test-prep benchmark.
                            sk.Tabel2Rows.Add(new string[] { "Syntactic Accuracy Benchmark", "Target a minimum of 90% grammatical precision across compound-complex sentence structures" });
                            sk.Tabel2Rows.Add(new string[] { "Genre Conformity & Register", "Rigorous deployment of formal academic/corporate register conforming to international standards" });
                            sk.Tabel2Rows.Add(new string[] { "Pragmatic Clarity & Conciseness", "Direct communicative clarity eliminating redundant wordiness while sustaining formal tone" });
                            sk.Tabel2Rows.Add(new string[] { "Lexical Diversity & Sophistication", "Context-appropriate academic lexis avoiding conversational clichés and repetitive phrasing" });

                            // Table C rows go from the current score to the target: 65 to 90
                            // (+25), 60 to 85 (+25) and 70 to 90 (+20).
                            sk.Tabel3Judul = "C. Text Quality Evaluation Rubric and Remediated Output Criteria";
                            sk.Tabel3Rows.Add(new string[] { "Grammatical Rule Adherence", "65 (Developing / Partially Accurate)", "90 (Distinguished / Fully Standardized)" });
                            sk.Tabel3Rows.Add(new string[] { "Discourse Cohesion & Flow", "60 (Fragmented / Needs Work)", "85 (Highly Coherent & Seamless)" });
                            sk.Tabel3Rows.Add(new string[] { "Contextual Pragmatics & Register", "70 (Competent)", "90 (Exemplary Professional Standard)" });
                        }
                        else
                        {
                            sk.Judul = "STUDI KASUS: ANALISIS KELAYAKAN TATA BAHASA, VARIASI LINGUISTIK, DAN AKURASI TEKSTUAL DALAM KOMUNIKASI PROFESIONAL";
                            // Same structure as the English narrative, with the course name joined
                            // twice through "berbasis".
                            sk.Narasi = "Sebuah badan komunikasi internasional dan biro bahasa profesional sedang melakukan penelaahan terhadap dokumen resmi, publikasi internasional, dan komunikasi korporat berbasis " + namaMk + ". Dalam proses kurasi, tim penelaah menemukan variasi register bahasa, kompleksitas sintaksis, inkonsistensi kaidah tata bahasa, serta pergeseran makna pragmatis antarkonteks. Sebagai analis kebahasaan dan pakar tata bahasa berbasis " + namaMk + ", Anda diminta menelaah struktur teks pada data di bawah ini, mengidentifikasi ketidaksesuaian gramatikal, serta merumuskan formulasi perbaikan yang baku, akurat, dan berterima.";

                            sk.Tabel1Judul = "A. Identifikasi Kendala Struktur Gramatikal dan Kaidah Sintaksis Dokumen";
                            sk.Tabel1Rows.Add(new string[] { "Struktur Klausa & Tenses", "Inkonsistensi subject-verb agreement dan pergeseran tenses antarkalimat", "Mengaburkan alur logika dan linimasa peristiwa dalam narasi resmi" });
                            sk.Tabel1Rows.Add(new string[] { "Register & Diksi Kebahasaan", "Penggunaan kosakata informal dalam teks komunikasi resmi tingkat tinggi", "Menurunkan kredibilitas institusi dan melanggar konvensi genre teks" });
                            sk.Tabel1Rows.Add(new string[] { "Kohesi & Koherensi Teks", "Minimnya penanda kohesi (transitional markers) dan ambiguitas referensi kata ganti", "Menimbulkan multitafsir dan fragmentasi informasi bagi pembaca" });

                            sk.Tabel2Judul = "B. Parameter Standar Ketepatan Struktur dan Register Bahasa";
                            // Repeats the English 90% target. Both sides list four benchmark rows
                            // in the same order.
                            sk.Tabel2Rows.Add(new string[] { "Akurasi Sintaksis (Syntactic Accuracy)", "Target ketepatan tata bahasa minimal 90% pada struktur kalimat kompleks" });
                            sk.Tabel2Rows.Add(new string[] { "Kesesuaian Register (Genre Conformity)", "Penerapan register formal baku sesuai standar komunikasi akademik/profesional internasional" });
                            sk.Tabel2Rows.Add(new string[] { "Efektivitas Pragmatis", "Kejelasan pesan tanpa redundansi kata (conciseness) dan ketepatan intonasi tertulis" });
                            sk.Tabel2Rows.Add(new string[] { "Variasi Kosakata (Lexical Richness)", "Penggunaan leksikon fungsional yang kaya dan menghindari repetisi kata klise" });

                            sk.Tabel3Judul = "C. Matriks Rubrik Evaluasi Mutu Teks dan Ketuntasan Revisi";
                            // Scores and targets match the English rubric (65 to 90, 60 to 85, 70
                            // to 90). Only the band wording differs.
                            sk.Tabel3Rows.Add(new string[] { "Ketepatan Kaidah Tata Bahasa", "65 (Cukup Akurat)", "90 (Sangat Akurat & Baku)" });
                            sk.Tabel3Rows.Add(new string[] { "Kepaduan Makna & Kelancaran Alur", "60 (Perlu Penyempurnaan)", "85 (Koheren & Kohesif)" });
                            sk.Tabel3Rows.Add(new string[] { "Kesesuaian Konteks & Etika Komunikasi", "70 (Kompeten)", "90 (Sangat Kompeten)" });
                        }
                    }
                    // All six literature sub-branches end here. Exactly one of them runs, chosen
                    // by the first test that matched and then by the language flag.
                    break;

                // The business scenario has a single Indonesian version and a fixed title. A null
                // course name only leaves a gap in the narrative.
                case AcademicDomain.BusinessEconomics:
                    sk.Judul = "STUDI KASUS: EVALUASI KINERJA OPERASIONAL DAN STRATEGI PERTUMBUHAN BISNIS PADA PT NUSANTARA JAYA";
                    // The 14% margin decline stated here matches the fall from 16% to 9.2% in
                    // table A only as a rounded narrative figure. The table rows are separate
                    // literal text.
                    sk.Narasi = "PT Nusantara Jaya merupakan perusahaan yang bergerak di bidang penyediaan produk konsumsi dan distribusi ritel. Dalam dua tahun terakhir, perusahaan menghadapi penurunan margin profitabilitas sebesar 14%, diiringi dengan peningkatan beban operasional serta tingginya perputaran persediaan (inventory turnover period) yang melebihi standar industri. Manajemen dituntut melakukan audit internal komprehensif, mengevaluasi efisiensi biaya, serta merumuskan strategi bersaing yang relevan dengan dinamika pasar. Sebagai konsultan di bidang " + namaMk + ", Anda diminta menganalisis parameter keuangan dan operasional perusahaan guna menyusun rekomendasi keputusan strategis.";

                    // Table A rows hold three cells: the indicator, a rupiah amount in Indonesian
                    // notation (periods group thousands, commas mark decimals), and a note.
                    sk.Tabel1Judul = "A. Data Ringkasan Indikator Keuangan dan Operasional Perusahaan";
                    sk.Tabel1Rows.Add(new string[] { "Pendapatan Usaha (Revenue)", "Rp 12.500.000.000", "Mengalami pertumbuhan stagnan 1,8% Year-on-Year" });
                    sk.Tabel1Rows.Add(new string[] { "Beban Pokok Penjualan (HPP)", "Rp 8.750.000.000", "Meningkat akibat kenaikan biaya logistik dan bahan baku sebesar 12%" });
                    // Net profit divided by revenue gives the stated margin: 1,150,000,000 /
                    // 12,500,000,000 = 9.2%. Revenue minus cost of goods sold leaves
                    // 3,750,000,000, a 30% gross margin.
                    sk.Tabel1Rows.Add(new string[] { "Laba Bersih Operasional", "Rp 1.150.000.000", "Margin laba bersih merosot dari 16% menjadi 9,2%" });

                    sk.Tabel2Judul = "B. Parameter Efisiensi dan Standar Kinerja Manajemen";
                    // Table B rows hold two cells: the metric, and its value with the standard in
                    // brackets. Here 65 collection days is 20 days over the 45-day ceiling.
                    sk.Tabel2Rows.Add(new string[] { "Hari Rata-rata Penagihan Piutang (DSO)", "65 Hari (Standar Industri: Maksimal 45 Hari)" });
                    sk.Tabel2Rows.Add(new string[] { "Tingkat Retensi Pelanggan (Customer Retention)", "72% (Target Perusahaan: Minimal 85%)" });
                    // 84.5% against a 78% ceiling puts the cost-efficiency ratio 6.5 points over
                    // its limit.
                    sk.Tabel2Rows.Add(new string[] { "Rasio Efisiensi Biaya Operasional (BOPO)", "84,5% (Batas Maksimal Efisiensi: 78%)" });
                    sk.Tabel2Rows.Add(new string[] { "Kapasitas Utilitas Sumber Daya", "68% dari kapasitas produksi terpasang" });

                    // Table C rows hold three cells: the option, its investment, and the estimated
                    // effect. Together the three options would cost Rp 1,400 million (450 + 800 +
                    // 150).
                    sk.Tabel3Judul = "C. Opsi Kebijakan Strategis yang Diajukan Manajemen";
                    sk.Tabel3Rows.Add(new string[] { "Opsi A: Efisiensi Digital Rantai Pasok", "Investasi Rp 450 Juta", "Estimasi penghematan operasional 15% per tahun" });
                    sk.Tabel3Rows.Add(new string[] { "Opsi B: Diversifikasi Produk Bernilai Tinggi", "Investasi Rp 800 Juta", "Estimasi lonjakan pendapatan 25% dalam 18 bulan" });
                    sk.Tabel3Rows.Add(new string[] { "Opsi C: Restrukturisasi Piutang & Biaya Pemasaran", "Investasi Rp 150 Juta", "Perbaikan likuiditas kas dalam jangka pendek (6 bulan)" });
                    break;

                // The law scenario has a single Indonesian version and a fixed title. The course
                // name appears only in the narrative.
                case AcademicDomain.LawSocial:
                    sk.Judul = "STUDI KASUS: ANALISIS YURIDIS NORMATIF DAN PENYELESAIAN SENGKETA HUKUM KONTRAKTUAL";
                    // The 45-day delay in the narrative is the same delay that table A derives
                    // from the contract dates.
                    sk.Narasi = "Sebuah sengketa perdata timbul antara pihak penyedia jasa pengadaan 'PT Sarana Prima' dengan pihak pengguna anggaran terkait klausula pelaksanaan perjanjian kerja sama. Pihak penyedia dituduh melakukan wanprestasi atas keterlambatan penyelesaian tahapan proyek selama 45 hari kerja kalender. Namun, penyedia mengajukan keberatan bahwa keterlambatan tersebut dipicu oleh force majeure serta perubahan spesifikasi teknis sepihak oleh pengguna anggaran. Berdasarkan prinsip-prinsip keilmuan dalam " + namaMk + ", Anda diminta melakukan telaah yuridis normatif, memetakan hak dan kewajiban hukum para pihak, serta merumuskan pertimbangan hukum dan opsi resolusi sengketa yang berkekuatan hukum tetap.";

                    sk.Tabel1Judul = "A. Fakta Peristiwa dan Klausula Perjanjian Kerja Sama";
                    // A 180-day contract period completed on day 225 gives the 45-day delay stated
                    // in the third cell: 225 - 180 = 45.
                    sk.Tabel1Rows.Add(new string[] { "Klausula Waktu Penyelesaian", "180 Hari Kalender", "Proyek terealisasi pada hari ke-225 (Keterlambatan 45 hari)" });
                    // Rp 315,000,000 over 45 days is Rp 7,000,000 per day. At one per mille per
                    // day, that implies a base value of Rp 7,000,000,000.
                    sk.Tabel1Rows.Add(new string[] { "Klausula Denda Keterlambatan", "1 permil per hari keterlambatan", "Total klaim denda yang dituntut mencapai Rp 315.000.000" });
                    sk.Tabel1Rows.Add(new string[] { "Klausula Perubahan Pekerjaan (CCO)", "Wajib addendum tertulis 14 hari sebelumnya", "Perubahan hanya disampaikan melalui notulensi rapat lisan" });

                    sk.Tabel2Judul = "B. Identifikasi Ketentuan Hukum dan Doktrin yang Relevan";
                    // Table B rows hold two cells: the legal provision or doctrine, and a one-line
                    // statement of its content.
                    sk.Tabel2Rows.Add(new string[] { "Asas Kebebasan Berkontrak (Pasal 1338 KUHPerdata)", "Perjanjian yang dibuat secara sah berlaku sebagai undang-undang bagi para pihak" });
                    sk.Tabel2Rows.Add(new string[] { "Doktrin Keadaan Memaksa (Force Majeure)", "Unsur kejadian tak terduga yang di luar kontrol rasional para pihak" });
                    sk.Tabel2Rows.Add(new string[] { "Prinsip Itikad Baik (Good Faith Principle)", "Pelaksanaan kontrak wajib dilandasi kepatutan, keadilan, dan transparansi" });

                    // Table C rows hold three cells: the resolution path, its time frame, and its
                    // main consequence. The rows run from the shortest path (30 days) through 60
                    // to 90 days to more than 180 days.
                    sk.Tabel3Judul = "C. Opsi Jalur Penyelesaian Sengketa Para Pihak";
                    sk.Tabel3Rows.Add(new string[] { "Negosiasi & Musyawarah (Bipartit)", "Waktu Cepat (30 Hari)", "Risiko kesepakatan tidak tereksekusi tanpa komitmen formal" });
                    sk.Tabel3Rows.Add(new string[] { "Mediasi / Arbitrase (ADR)", "Waktu Sedang (60-90 Hari)", "Menghasilkan putusan final dan mengikat (win-win solution)" });
                    sk.Tabel3Rows.Add(new string[] { "Gugatan Pengadilan Negeri (Litigasi)", "Waktu Panjang (>180 Hari)", "Biaya tinggi, berpotensi merusak reputasi bisnis kedua pihak" });
                    break;

                // The education scenario has a single Indonesian version and a fixed title. The
                // course name is joined once into the narrative.
                case AcademicDomain.Education:
                    sk.Judul = "STUDI KASUS: PERANCANGAN DESAIN PEMBELAJARAN DIFERENSIASI DAN ASESMEN OUTCOME-BASED";
                    // The 40% with literacy barriers and the 30% needing enrichment quoted here
                    // are the first and last rows of table A.
                    sk.Narasi = "Satuan pendidikan menengah kejuruan sedang mengimplementasikan kurikulum berbasis luaran capaian pembelajaran. Hasil evaluasi diagnostik awal menunjukkan heterogenitas kompetensi dasar peserta didik yang sangat tajam, di mana 40% peserta didik mengalami hambatan literasi analitis, sementara 30% lainnya membutuhkan pengayaan tingkat lanjut. Guru mata pelajaran dituntut merancang skenario pembelajaran berdiferensiasi (proses, konten, dan produk) serta instrumen penilaian autentik. Dalam konteks mata kuliah " + namaMk + ", Anda diminta menelaah data profil belajar siswa di bawah ini, merumuskan tujuan pembelajaran spesifik (ABCD), serta merancang rubrik asesmen berbasis unjuk kerja.";

                    sk.Tabel1Judul = "A. Profil Diagnostik Kesiapan Belajar dan Gaya Belajar Siswa";
                    // The three learner groups add up to the whole class: 40% + 30% + 30% = 100%.
                    sk.Tabel1Rows.Add(new string[] { "Kelompok Perintis (Dasar)", "40% siswa", "Membutuhkan scaffolding bertahap, instruksi visual konkret, dan bimbingan terarah" });
                    sk.Tabel1Rows.Add(new string[] { "Kelompok Reguler (Menengah)", "30% siswa", "Mampu bekerja mandiri dengan lembar kerja terstruktur dan diskusi kelompok sebaya" });
                    sk.Tabel1Rows.Add(new string[] { "Kelompok Mahir (Pengayaan)", "30% siswa", "Mampu menyelesaikan studi kasus kompleks, pemecahan masalah terbuka, dan riset mini" });

                    sk.Tabel2Judul = "B. Parameter Strategi Pembelajaran Inovatif";
                    // Table B rows hold two cells. The three rows cover content, process and
                    // product, the same three axes the narrative lists.
                    sk.Tabel2Rows.Add(new string[] { "Diferensiasi Konten", "Penyediaan modul berjenjang: infografis ringkas, teks naratif, dan studi kasus artikel ilmiah" });
                    sk.Tabel2Rows.Add(new string[] { "Diferensiasi Proses", "Penerapan model Problem-Based Learning (PBL) dengan pendampingan bertingkat (tiered guidance)" });
                    sk.Tabel2Rows.Add(new string[] { "Diferensiasi Produk", "Pilihan luaran tugas: laporan tertulis analitis, podcast rekaman narasi, atau poster infografis" });

                    // Unlike most C tables, these rows hold only two cells: the criterion and its
                    // scale. All three criteria share the same 1 to 4 scale.
                    sk.Tabel3Judul = "C. Matriks Kriteria Asesmen Portofolio Siswa";
                    sk.Tabel3Rows.Add(new string[] { "Penguasaan Konsep & Teori", "Skor 1-4 (Perlu Bimbingan s/d Sangat Mahir)" });
                    sk.Tabel3Rows.Add(new string[] { "Keterampilan Metodologis / Praktik", "Skor 1-4 (Perlu Bimbingan s/d Sangat Mahir)" });
                    sk.Tabel3Rows.Add(new string[] { "Kreativitas & Kolaborasi", "Skor 1-4 (Perlu Bimbingan s/d Sangat Mahir)" });
                    break;

                // The informatics scenario is Indonesian only, whatever isEnglish says, but unlike
                // the other fixed-title domains it puts the upper-cased course name into the
                // title.
                case AcademicDomain.Informatics:
                    // This title and the default title call ToUpper on namaMk, so both throw when
                    // NamaMK is null.
                    sk.Judul = "STUDI KASUS: REKAYASA ARSITEKTUR SISTEM DAN TRANSFORMASI DIGITAL PADA IMPLEMENTASI " + namaMk.ToUpper();
                    // The course name is joined twice, as the basis of the system and as the
                    // analyst's field.
                    sk.Narasi = "Sebuah organisasi enterprise dan penyedia platform teknologi modern sedang melakukan rekayasa dan penguatan sistem berbasis " + namaMk + ". Dalam proses operasional harian, tim rekayasa menemukan tantangan terkait skalabilitas, keandalan arsitektur data, latensi pemrosesan, dan jaminan integritas informasi. Manajemen memutuskan untuk mengimplementasikan solusi rekayasa modern yang menghubungkan infrastruktur komputasi lokal, server basis data, dan sinkronisasi layanan terdistribusi. Sebagai analis sistem dan rekayasawan perangkat lunak dalam lingkup " + namaMk + ", Anda diminta menganalisis rancangan sistem, alur pemrosesan data, validasi logika, serta efisiensi pemodelan solusi yang diterapkan.";

                    // Table A rows hold three cells: the process area, its current state, and the
                    // problem it causes.
                    sk.Tabel1Judul = "A. Identifikasi Kendala Kinerja dan Kebutuhan Integrasi Sistem Eksisting";
                    sk.Tabel1Rows.Add(new string[] { "Pemrosesan Layanan & Transaksi", "Proses pengolahan masih terisolasi (siloed)", "Antrean layanan melambat pada beban puncak, rawan inkonsistensi data" });
                    sk.Tabel1Rows.Add(new string[] { "Pengelolaan Data & Penyimpanan", "Basis data lokal tanpa sinkronisasi otomatis", "Sering terjadi latensi replikasi dan deviasi integritas informasi" });
                    sk.Tabel1Rows.Add(new string[] { "Pelaporan & Audit Kinerja", "Proses rekonsiliasi berkala semi-otomatis", "Penyusunan laporan analitik membutuhkan waktu hingga 2-3 hari kerja" });

                    sk.Tabel2Judul = "B. Spesifikasi Teknis Parameter Infrastruktur Komputasi dan Jaringan";
                    // Table B rows hold two cells: the infrastructure element and its
                    // specification text.
                    sk.Tabel2Rows.Add(new string[] { "Simpul Pemroses & Server Kerja", "Server Terklaster Multi-Core, 32 GB RAM, Media Penyimpanan Cepat (NVMe SSD RAID)" });
                    sk.Tabel2Rows.Add(new string[] { "Arsitektur Layanan & Klien", "Antarmuka Klien Responsif, Layanan Berbasis API/Mikroservis, Sinkronisasi Asinkron" });
                    sk.Tabel2Rows.Add(new string[] { "Topologi Jaringan & Keamanan", "Jaringan Terisolasi Virtual (VLAN), Protokol Terenkripsi, Pengamanan Akses Berlapis" });
                    sk.Tabel2Rows.Add(new string[] { "Integritas Basis Data & Replikasi", "Sistem Basis Data Transaksional dengan Failover Otomatis dan Pencadangan Terjadwal" });

                    // Like the education matrix, this C table has two-cell rows: the parameter and
                    // its standard.
                    sk.Tabel3Judul = "C. Parameter Format Data, Validasi Logika, dan Standar Mutu Layanan (SLA)";
                    sk.Tabel3Rows.Add(new string[] { "Struktur Identifikasi Data", "Format Pengkodean Terstruktur Unik (Kode Simpul + Stempel Waktu + Nomor Urut)" });
                    sk.Tabel3Rows.Add(new string[] { "Mekanisme Validasi & Integritas", "Verifikasi Checksum / Hash Logis untuk menjamin keutuhan muatan data (payload)" });
                    // The availability target and the downtime limit are a single descriptive
                    // cell, not separate numeric values.
                    sk.Tabel3Rows.Add(new string[] { "Jaminan Ketersediaan Layanan (SLA)", "Target ketersediaan operasional minimal 99,5% dengan toleransi waktu henti maksimal 10 menit" });
                    break;

                // Handles every AcademicDomain value that has no case of its own, with Indonesian
                // text only.
                default:
                    sk.Judul = "STUDI KASUS: ANALISIS KOMPREHENSIF DAN PEMECAHAN MASALAH PROFESIONAL PADA BIDANG " + namaMk.ToUpper();
                    // The course name is joined twice, as the scope of the methodology and as the
                    // expert's learning outcomes.
                    sk.Narasi = "Dalam menghadapi tuntutan standar profesional dan dinamika industri modern, sebuah organisasi dituntut menerapkan metodologi keilmuan yang kokoh dalam lingkup " + namaMk + ". Berdasarkan audit kinerja terkini, ditemukan kesenjangan antara target capaian operasional dengan realitas implementasi di lapangan. Kesenjangan tersebut berdampak pada penurunan efektivitas kerja, peningkatan risiko ketidakpastian, dan belum optimalnya utilisasi sumber daya yang tersedia. Sebagai tenaga ahli yang menguasai capaian pembelajaran " + namaMk + ", Anda diminta menelaah parameter fakta kasus di bawah ini, mendiagnosis akar permasalahan, serta merancang alternatif solusi terukur yang berbasis bukti empiris dan kaidah teoretis yang sahih.";

                    // Table A rows hold three cells: the indicator, its measured level, and a
                    // finding.
                    sk.Tabel1Judul = "A. Data Fakta Lapangan dan Kondisi Eksisting";
                    // 68% of the quarterly target leaves a 32-point shortfall, far outside the ±5%
                    // tolerance listed in table B.
                    sk.Tabel1Rows.Add(new string[] { "Parameter Indikator Kinerja Utama", "Tercapai 68% dari target kuartalan", "Terjadi deviasi signifikan pada fase implementasi teknis" });
                    sk.Tabel1Rows.Add(new string[] { "Kepatuhan terhadap Standar Operasional", "Tingkat kepatuhan 74%", "Ditemukan 5 prosedur kerja yang belum terstandarisasi dengan baik" });
                    sk.Tabel1Rows.Add(new string[] { "Tingkat Kepuasan / Mutu Luaran", "Skor 3.2 dari skala 5.0", "Umpan balik pemangku kepentingan menyoroti lambatnya respons sistem" });

                    sk.Tabel2Judul = "B. Parameter Standar Mutu dan Batasan Kerja";
                    // Table B rows hold two cells: the constraint and its limit.
                    sk.Tabel2Rows.Add(new string[] { "Batas Toleransi Deviasi", "Maksimal ± 5% dari spesifikasi rencana awal" });
                    sk.Tabel2Rows.Add(new string[] { "Kriteria Kualitas Akhir (Acceptance Criteria)", "Lulus verifikasi uji kelayakan minimal 85% tanpa catatan mayor" });
                    sk.Tabel2Rows.Add(new string[] { "Ketersediaan Sumber Daya & Waktu", "Alokasi anggaran terkunci dengan batas waktu penyelesaian 60 hari kerja" });

                    sk.Tabel3Judul = "C. Matriks Opsi Strategi Pemecahan Masalah";
                    // Table C rows hold three cells: the strategy, a cost label, and its expected
                    // impact. The cost labels are text, not amounts.
                    sk.Tabel3Rows.Add(new string[] { "Strategi 1: Optimalisasi Prosedural Bertahap", "Biaya Rendah", "Dampak bertahap dalam jangka menengah" });
                    sk.Tabel3Rows.Add(new string[] { "Strategi 2: Rekayasa Ulang Proses & Otomasi", "Biaya Sedang-Tinggi", "Dampak transformatif dan peningkatan efisiensi jangka panjang" });
                    sk.Tabel3Rows.Add(new string[] { "Strategi 3: Penguatan Pengawasan & Audit Mutu", "Biaya Terjangkau", "Menekan angka deviasi kesalahan operasional harian secara instan" });
                    // After any case the method returns with all seven StudiKasus fields assigned
                    // by that case and its rows appended. No value is returned.
                    break;
            }
        }
    }
}
