/*
 * Builds one essay-style exam item for a creative-writing course by filling a SoalItem in place:
 * it sets an indicator sentence and an introductory narrative, then appends three or four question
 * prompts with points. Language, difficulty level and a variant taken from the item index select
 * one block from a fixed grid of eighteen. Each block weaves in the case-study title or table
 * captions. Point weights are computed once at the top and shared by every block. The SoalAiEngine
 * helpers NormalizeLevel and CleanCpmkTopic prepare the level and outcome topic first.
 */
using System;
using System.Web.Script.Serialization;
using System.IO.Compression;
using System.Drawing;
using System.Windows.Forms;

namespace RpsObeGenerator {
    public static partial class SoalAiEngine {
        /// <summary>
        /// The result is written into soal rather than returned. IndikatorMateri and
        /// NarasiPengantar are overwritten, but prompts are only appended to ButirPertanyaan, so
        /// items already in that list stay ahead of the new ones. soal, cpmk and kasus are
        /// dereferenced with no null checks, so each must be non-null. ButirPertanyaan must already
        /// be an existing list. The output is steered by index, subCount, totalPoin, levelSoal and
        /// isEnglish.
        /// </summary>
        private static void GenerateLiteratureCreativeSoal(SoalItem soal, int index, string namaMk, CpmkItem cpmk, StudiKasusItem kasus, int subCount, int totalPoin, RpsData rps, bool isUas, string levelSoal, bool isEnglish) {
            // The level is compared below by exact, case-sensitive equality against "Mudah" and
            // "Sulit", so it goes through NormalizeLevel first. Any result other than those two
            // strings selects the third branch in each language half.
            string level = NormalizeLevel(levelSoal);
            // A null description is replaced by a phrase built from cpmk.Kode in the chosen
            // language. For example, Kode "CPMK-1" with isEnglish true gives "Course learning
            // outcome CPMK-1". An empty but non-null description is kept as it is, because ??
            // replaces only null.
            string rawCpmk = cpmk.Deskripsi ?? (isEnglish ? "Course learning outcome " + cpmk.Kode : "Capaian pembelajaran " + cpmk.Kode);
            // The cleaned topic is placed only in the first prompt of variant 0 under the "Sulit"
            // branch and the fallback level, in both languages. The "Mudah" blocks and variants 1
            // and 2 never use it.
            string cleanedCpmk = CleanCpmkTopic(rawCpmk, namaMk);
            // The first three prompts always carry fixed weights of 8, 8 and 9, summing to 25,
            // whatever totalPoin is.
            int poinA = 8, poinB = 8, poinC = 9;
            // The fourth prompt takes whatever totalPoin leaves after the fixed 25. For example,
            // totalPoin 40 gives poinD 15, and totalPoin 33 gives 8.
            int poinD = totalPoin - (poinA + poinB + poinC);
            // If totalPoin is 25 or less, the remainder would be zero or negative, so poinD falls
            // back to 8. For example, totalPoin 20 gives -5, which becomes 8. The first three
            // weights are reassigned their same values. The printed points then total 33 when four
            // prompts are added, and 25 whenever only three are.
            if (poinD <= 0) { poinA = 8; poinB = 8; poinC = 9; poinD = 8; }

            // Successive items rotate through the three prompt sets: index 0, 3 and 6 give variant
            // 0, index 1 and 4 give variant 1, and index 2 and 5 give variant 2. C# % keeps the
            // sign of the dividend, so index -1 yields -1. That matches neither 0 nor 1 and falls
            // into the final else block of each level.
            int variant = index % 3;

            // Both language halves share the same level and variant layout and the same point
            // variables. Only the wording differs, including the points suffix ("points" versus
            // "poin") and the fallback captions ("Table A" versus "Tabel A").
            if (isEnglish) {
                // The English "Mudah" blocks ask for definitions, identification and short
                // examples. They do not ask for full scene rewrites or long compositions.
                if (level == "Mudah") {
                    // Variant 0 covers telling versus showing, sensory modalities, character
                    // desire and opening hooks. Its introduction cites the case-study title and
                    // the first table.
                    if (variant == 0) {
                        soal.IndikatorMateri = string.Format("Foundational craft knowledge: distinguishing summary exposition (telling) from concrete scenes (showing), and sensory modality identification in {0}.", namaMk);
                        // When a caption is null, ?? substitutes a generic label. string.Format
                        // would otherwise print nothing for a null argument and leave a gap in the
                        // sentence.
                        soal.NarasiPengantar = string.Format("Based on the editorial craft audit '{0}' and the structural weakness inventory in {1}, answer the following foundational questions:", kasus.Judul, kasus.Tabel1Judul ?? "Table A");
                        soal.ButirPertanyaan.Add(string.Format("Explain the conceptual difference between narrative exposition (telling) and dramatic scene creation (showing) in Creative Writing. Identify two sentences in the case study excerpt that represent telling and explain why they diminish vividness! ({0} points)", poinA));
                        soal.ButirPertanyaan.Add(string.Format("Identify and define at least 3 (three) sensory modalities (e.g., visual, auditory, tactile/olfactory) used in literary craft. Provide a brief 1-2 sentence example for each modality illustrating a tense environment without naming the emotion directly! ({0} points)", poinB));
                        soal.ButirPertanyaan.Add(string.Format("Explain the role of internal character desire (want vs need) in driving a story forward. What happens when a character has no clear, urgent objective? ({0} points)", poinC));
                        // The fourth prompt is added only when subCount is 4 or more. Larger
                        // values still give exactly four prompts. Values of 3 or less, including 0
                        // and negatives, give three, since the first three are added
                        // unconditionally.
                        if (subCount >= 4) {
                            soal.ButirPertanyaan.Add(string.Format("Define what an opening hook is and state two classic opening techniques (such as in media res or framing) that immediately establish an engaging narrator voice! ({0} points)", poinD));
                        }
                    } else if (variant == 1) {
                        // Variant 1 moves to plot structure, the inciting incident and point of
                        // view. Its introduction names the first two tables together instead of
                        // the title.
                        soal.IndikatorMateri = string.Format("Core plot architecture comprehension, identifying the inciting incident, and defining Point of View (POV) perspectives in {0}.", namaMk);
                        soal.NarasiPengantar = string.Format("Examine the plot milestones and stylistic parameters in {0} and {1}:", kasus.Tabel1Judul ?? "Table A", kasus.Tabel2Judul ?? "Table B");
                        soal.ButirPertanyaan.Add(string.Format("Define 'inciting incident' in dramatic narrative theory. According to the case study data, why is delaying the inciting incident detrimental to narrative momentum? ({0} points)", poinA));
                        soal.ButirPertanyaan.Add(string.Format("Explain the differences between First-Person POV, Third-Person Limited POV, and Third-Person Omniscient POV. State one distinct artistic benefit of each perspective! ({0} points)", poinB));
                        soal.ButirPertanyaan.Add(string.Format("Define 'head-hopping' and explain why accidentally switching perspectives between characters within the same scene confuses readers! ({0} points)", poinC));
                        if (subCount >= 4) {
                            soal.ButirPertanyaan.Add(string.Format("Outline the 5 traditional stages of dramatic tension according to Gustav Freytag: Exposition, Rising Action, Climax, Falling Action, and Resolution! ({0} points)", poinD));
                        }
                    } else {
                        // Variant 2 covers genre expectations, editing tiers and peer feedback. It
                        // draws only on the third table's caption.
                        soal.IndikatorMateri = string.Format("Understanding genre conventions, constructive peer workshop feedback principles, and authorial reflection in {0}.", namaMk);
                        soal.NarasiPengantar = string.Format("Refer to the editorial evaluation criteria in {0} to complete the following assessment items:", kasus.Tabel3Judul ?? "Table C");
                        soal.ButirPertanyaan.Add(string.Format("Explain what 'reader's promise' means in genre fiction. Provide two examples of genre-specific expectations in speculative fiction or contemporary drama! ({0} points)", poinA));
                        soal.ButirPertanyaan.Add(string.Format("Differentiate between proofreading/copyediting (line-level) and developmental editing (macro-level). Which editorial tier addresses character arcs and thematic resonance? ({0} points)", poinB));
                        soal.ButirPertanyaan.Add(string.Format("State three fundamental guidelines for offering constructive, actionable, and empathetic feedback during peer review workshops! ({0} points)", poinC));
                        if (subCount >= 4) {
                            // This prompt takes two arguments, the course name for {0} and the
                            // points for {1}, unlike the single-argument prompts above it. The
                            // argument order must follow the placeholders, or the course name
                            // would print inside the points parentheses.
                            soal.ButirPertanyaan.Add(string.Format("Draft a 100-150 word brief reflection articulating your main creative influences, preferred themes, and personal growth goals in {0}! ({1} points)", namaMk, poinD));
                        }
                    }
                } else if (level == "Sulit") {
                    // The English "Sulit" blocks keep the same three variant topics as the other
                    // levels. They replace definitions with deconstruction, reconstruction and
                    // original composition, and tag the indicator as C4-C6 HOTS.
                    if (variant == 0) {
                        soal.IndikatorMateri = string.Format("Advanced craft deconstruction (C4-C6 HOTS): subtextual dissonance, polyphonic dialogue dynamics, and sensory micro-rhythms in {0}.", namaMk);
                        soal.NarasiPengantar = string.Format("Execute a comprehensive, professional-tier editorial deconstruction of '{0}' utilizing the diagnostic findings in {1}:", kasus.Judul, kasus.Tabel1Judul ?? "Table A");
                        // The cleaned outcome topic fills {0} and the points fill {1}. Swapping
                        // the two arguments would print the topic inside the points parentheses.
                        soal.ButirPertanyaan.Add(string.Format("Conduct an exhaustive structural audit on the dichotomy between summary exposition (telling) and dramatic immediacy (showing) within {0}. Diagnose the psychic distance flaws in the case study and mathematically evaluate how replacing abstract declarations with objective correlatives transforms reader immersion! ({1} points)", cleanedCpmk, poinA));
                        // The second table's caption appears inside the prompt rather than in the
                        // introduction, which names only the first table in this variant.
                        soal.ButirPertanyaan.Add(string.Format("Based on the craft benchmarks in {0}, reconstruct an underperforming excerpt into an intense dramatic scene (3-4 paragraphs) featuring polyphonic sensory imagery (visual, auditory, visceral/proprioceptive), completely eliminating emotional labels and dialogue adverbs! ({1} points)", kasus.Tabel2Judul ?? "Table B", poinB));
                        soal.ButirPertanyaan.Add(string.Format("Deconstruct the info-dumping dialogue patterns in the case study. Formulate a technical dialogue revision that embeds multi-layered subtext (covert psychological agenda, conversational power shifts, and somatic beats) to create acute tension! ({0} points)", poinC));
                        if (subCount >= 4) {
                            // The composition prompts ask for longer or tighter word ranges as the
                            // level rises. This one asks for 200-250 words, against 150-250 in the
                            // fallback level's variant-0 hook.
                            soal.ButirPertanyaan.Add(string.Format("Compose an original 200-250 word opening scene hook employing radical in media res that establishes thematic dissonance, reveals the protagonist's fatal flaw (hamartia), and challenges traditional narrative framing! Provide an analytical commentary defending your aesthetic architecture! ({0} points)", poinD));
                        }
                    } else if (variant == 1) {
                        // These prompts cover the same plot, pacing and point-of-view topics as
                        // the other variant-1 blocks. Here they are framed against non-linear
                        // structures, and the introduction names both the first and second tables.
                        soal.IndikatorMateri = string.Format("Advanced narrative architecture and pacing deconstruction (C4-C6 HOTS): non-linear tension trajectories, focalization shifts, and climactic escalation in {0}.", namaMk);
                        soal.NarasiPengantar = string.Format("Critique the structural mechanics and narrative momentum of the manuscript based on {0} and {1}:", kasus.Tabel1Judul ?? "Table A", kasus.Tabel2Judul ?? "Table B");
                        soal.ButirPertanyaan.Add(string.Format("Conduct a rigorous comparative evaluation of the manuscript's tension curve against non-linear narrative models (e.g., Inverted Pyramid vs Kishotenketsu). Formulate a diagnosis explaining whether the delayed inciting incident stems from thematic necessity or structural failure! ({0} points)", poinA));
                        soal.ButirPertanyaan.Add(string.Format("Analyze narrative velocity and micro-pacing in the case study. Design a structured matrix demonstrating how alternating between Scene (action-conflict-disaster) and Sequel (reaction-dilemma-decision) optimizes narrative momentum and reader retention! ({0} points)", poinB));
                        soal.ButirPertanyaan.Add(string.Format("Critique the narrative focalization and psychological intimacy of the narrator. Formulate an advanced strategy to resolve accidental head-hopping through intentional psychic distance modulation! ({0} points)", poinC));
                        if (subCount >= 4) {
                            soal.ButirPertanyaan.Add(string.Format("Synthesize an intense 250-300 word climactic confrontation scene between protagonist and antagonist where psychological subtext, sensory pacing, and symbolic staging culminate in an irreversible moral crisis! ({0} points)", poinD));
                        }
                    } else {
                        // The third table's caption drives this block's introduction, as in every
                        // variant-2 block.
                        soal.IndikatorMateri = string.Format("High-level genre trope deconstruction, developmental editing portfolio dossier, and aesthetic craft philosophy (C4-C6 HOTS) in {0}.", namaMk);
                        soal.NarasiPengantar = string.Format("Based on the editorial portfolio rubric in {0}, formulate an advanced publication audit and aesthetic critique:", kasus.Tabel3Judul ?? "Table C");
                        soal.ButirPertanyaan.Add(string.Format("Every genre operates upon implicit emotional contracts ('reader's promise'). Deconstruct the narrative conventions in the case study and devise an innovative trope subversion strategy that shatters predictable clichés while honoring emotional catharsis! ({0} points)", poinA));
                        // The third table's caption is used twice in this block, in the
                        // introduction and inside this prompt. Each use carries its own ??
                        // fallback, so both show the same label when the caption is null.
                        soal.ButirPertanyaan.Add(string.Format("Formulate a comprehensive developmental editing dossier for the publisher's editorial board. Include a rigorous diagnosis of aesthetic strengths, macro-structural vulnerabilities, and an actionable revision roadmap indexed against {0}! ({1} points)", kasus.Tabel3Judul ?? "Table C", poinB));
                        soal.ButirPertanyaan.Add(string.Format("Develop an advanced peer critique matrix evaluating both macro-architecture (thematic coherence, character agency, dramatic tension) and micro-stylistics (syntactic cadence, prosody, sensory resonance) for professional publication! ({0} points)", poinC));
                        if (subCount >= 4) {
                            // As in the other variant-2 blocks, the fourth prompt formats the
                            // course name and the points as two separate arguments.
                            soal.ButirPertanyaan.Add(string.Format("Compose an authoritative Author's Craft Statement (200-250 words) articulating the philosophical underpinnings, stylistic choices, and thematic imperatives governing your literary creative work in {0}! ({1} points)", namaMk, poinD));
                        }
                    }
                } else {
                    // This branch handles every normalized level other than "Mudah" and "Sulit".
                    // Its prompts ask for analysis plus moderate-length rewrites and compositions.
                    if (variant == 0) {
                        soal.IndikatorMateri = string.Format("Mastery of craft techniques: distinguishing showing vs telling, characterization, and sensory imagery design in {0}.", namaMk);
                        soal.NarasiPengantar = string.Format("Based on the case study '{0}' and the narrative structural analysis in {1}, thoroughly complete the following craft evaluation items:", kasus.Judul, kasus.Tabel1Judul ?? "Table A");
                        // Like the "Sulit" variant-0 block, this first prompt embeds cleanedCpmk.
                        // These two blocks are the only English ones that use it.
                        soal.ButirPertanyaan.Add(string.Format("Analyze the fundamental distinction between summary exposition (telling) and concrete dramatic scenes (showing) within {0}. Pinpoint specific sentences in the case study draft that suffer from rigid exposition, and explain why this weakens the reader's emotional engagement! ({1} points)", cleanedCpmk, poinA));
                        // The second table's caption is passed as {0} and poinB as {1}, matching
                        // the order of the placeholders in the prompt.
                        soal.ButirPertanyaan.Add(string.Format("Based on the stylistic parameters in {0}, select one flat scene from the case study. Reconstruct it into a dramatic showing scene of 2-3 paragraphs integrating at least 3 (three) sensory modalities (visual, auditory, kinesthetic/tactile) without explicitly naming emotional adjectives! ({1} points)", kasus.Tabel2Judul ?? "Table B", poinB));
                        soal.ButirPertanyaan.Add(string.Format("Deconstruct the character dialogue in the case study diagnosed with info-dumping. Explain how this dialogue can be injected with subtext, narrative beats, and hidden motives to sound organic and enhance character voice! ({0} points)", poinC));
                        if (subCount >= 4) {
                            soal.ButirPertanyaan.Add(string.Format("Design an original opening scene hook of 150-250 words utilizing in media res, introducing the protagonist's core desire and fatal flaw, and establishing an evocative voice! Include a brief rationale of your craft choices! ({0} points)", poinD));
                        }
                    } else if (variant == 1) {
                        // Variant 1 at this level asks for a tension curve judged against
                        // Three-Act or Freytag models, then pacing and head-hopping. The
                        // introduction cites the first two tables.
                        soal.IndikatorMateri = string.Format("Analytical competence in plot architecture, dramatic arc, pacing, and conflict escalation in {0}.", namaMk);
                        soal.NarasiPengantar = string.Format("Examine the narrative structure dynamics and story tension development in {0} and {1}:", kasus.Tabel1Judul ?? "Table A", kasus.Tabel2Judul ?? "Table B");
                        soal.ButirPertanyaan.Add(string.Format("Examine the narrative tension curve in the case study against a dramatic structure model (Three-Act / Freytag's Pyramid). Identify where the inciting incident occurs and analyze whether it is sufficiently compelling to force the protagonist out of their comfort zone! ({0} points)", poinA));
                        soal.ButirPertanyaan.Add(string.Format("Based on pacing analysis, explain the specific factors causing narrative momentum to stall in the case study. Demonstrate how alternating between Scene (action-conflict-crisis) and Sequel (reaction-reflection-decision) maintains reader intrigue! ({0} points)", poinB));
                        soal.ButirPertanyaan.Add(string.Format("Evaluate narrator consistency (POV) in the case study. Explain how inadvertent head-hopping dissolves reader empathy and psychological intimacy with the focal character! ({0} points)", poinC));
                        if (subCount >= 4) {
                            // This composition asks for 200-300 words, between the "Mudah"
                            // reflection and the "Sulit" confrontation in length.
                            soal.ButirPertanyaan.Add(string.Format("Draft a 200-300 word dramatic turning-point confrontation scene between protagonist and antagonist blending sharp dialogue with subtext and physical beats that escalate tension to a crisis point! ({0} points)", poinD));
                        }
                    } else {
                        // Variant 2 at this level covers the reader's promise, a developmental
                        // edit and a peer critique dossier, all anchored to the third table.
                        soal.IndikatorMateri = string.Format("Competence in evaluating genre conventions, fulfilling the reader's promise, and manuscript portfolio curation in {0}.", namaMk);
                        soal.NarasiPengantar = string.Format("Based on the literary work evaluation rubric in {0}, complete the following editorial audit and curation tasks:", kasus.Tabel3Judul ?? "Table C");
                        soal.ButirPertanyaan.Add(string.Format("In genre-based literary writing, every genre carries an implicit 'reader's promise'. Based on the case study, articulate this emotional contract and explain how trope subversion can be deployed to elevate literary merit! ({0} points)", poinA));
                        // The caption fills {0} and poinB fills {1}, so the revision roadmap
                        // prompt names the same table as the introduction.
                        soal.ButirPertanyaan.Add(string.Format("Conduct a substantive developmental editing audit of the case study draft. Map aesthetic strengths, structural flaws, and formulate an actionable revision roadmap aligned with {0}! ({1} points)", kasus.Tabel3Judul ?? "Table C", poinB));
                        soal.ButirPertanyaan.Add(string.Format("Compile a professional peer critique dossier for the draft's author encompassing macro-level critique (plot, character, theme) and micro-level critique (diction, sentence rhythm, figurative language)! ({0} points)", poinC));
                        if (subCount >= 4) {
                            // The course name and points are again two separate arguments. The
                            // word range here is 150-200, shorter than the 200-250 of the "Sulit"
                            // counterpart.
                            soal.ButirPertanyaan.Add(string.Format("Compose an Author's Craft Statement (150-200 words) articulating your thematic vision, stylistic choices, and philosophical defense of the manuscript developed in {0}! ({1} points)", namaMk, poinD));
                        }
                    }
                }
            } else {
                // Bahasa Indonesia
                if (level == "Mudah") {
                    // The Indonesian half follows the same nine-block layout in the same order. A
                    // given index, level and subCount therefore give the same point split and
                    // prompt count as the English side, though the wording is parallel rather than
                    // word for word.
                    if (variant == 0) {
                        soal.IndikatorMateri = string.Format("Pemahaman dasar teknik kepengarangan: membedakan paparan langsung (telling) vs adegan dramatik (showing), dan identifikasi citraan pada {0}.", namaMk);
                        // As in English variant 0, the introduction quotes kasus.Judul and the
                        // first table's caption, which falls back to "Tabel A".
                        soal.NarasiPengantar = string.Format("Berdasarkan naskah studi kasus '{0}' dan tabel kendala naratif pada {1}, selesaikan butir-butir pertanyaan konseptual dasar berikut:", kasus.Judul, kasus.Tabel1Judul ?? "Tabel A");
                        soal.ButirPertanyaan.Add(string.Format("Jelaskan perbedaan mendasar antara teknik paparan ringkasan naratif (telling) dengan dramatisasi adegan konkret (showing) dalam penulisan kreatif! Tunjukkan 2 kalimat pada studi kasus di atas yang tergolong telling! ({0} poin)", poinA));
                        soal.ButirPertanyaan.Add(string.Format("Sebutkan dan definisikan minimal 3 (tiga) jenis modalitas citraan sensorik (visual, auditori, peraba/penciuman) yang lazim digunakan untuk membangun latar suasana cerita secara hidup! Berikan contoh kalimat singkat untuk masing-masing! ({0} poin)", poinB));
                        soal.ButirPertanyaan.Add(string.Format("Jelaskan peran motivasi internal tokoh (keinginan/kebutuhan psikologis) dalam menggerakkan alur cerita fiksi. Apa yang terjadi jika tokoh utama tidak memiliki tujuan yang jelas? ({0} poin)", poinC));
                        if (subCount >= 4) {
                            soal.ButirPertanyaan.Add(string.Format("Jelaskan apa yang dimaksud dengan adegan pembuka (opening hook) dan sebutkan 2 teknik efektif untuk memikat perhatian pembaca sejak paragraf pertama! ({0} poin)", poinD));
                        }
                    } else if (variant == 1) {
                        // Indonesian variant 1 at this level names the first two tables. Its third
                        // prompt asks about pacing, where the English counterpart asks about
                        // head-hopping.
                        soal.IndikatorMateri = string.Format("Pemahaman elemen plot, peristiwa pemicu (inciting incident), dan jenis sudut pandang (POV) pada {0}.", namaMk);
                        soal.NarasiPengantar = string.Format("Cermati elemen struktur cerita dan parameter teknis pada {0} dan {1}:", kasus.Tabel1Judul ?? "Tabel A", kasus.Tabel2Judul ?? "Tabel B");
                        // The inciting-incident prompt asks where the event usually appears in a
                        // story. The English version asks instead why delaying it hurts momentum.
                        soal.ButirPertanyaan.Add(string.Format("Jelaskan apa yang dimaksud dengan 'inciting incident' (peristiwa pemicu) dalam struktur alur dramatik fiksi. Di bagian mana peristiwa ini biasanya muncul dalam cerita? ({0} poin)", poinA));
                        soal.ButirPertanyaan.Add(string.Format("Uraikan perbedaan antara sudut pandang orang pertama (First-Person), orang ketiga terbatas (Third Limited), dan orang ketiga serbatahu (Third Omniscient). Sebutkan satu kelebihan dari masing-masing sudut pandang tersebut! ({0} poin)", poinB));
                        soal.ButirPertanyaan.Add(string.Format("Jelaskan apa yang dimaksud dengan ritme cerita (pacing) dan sebutkan faktor apa saja yang membuat jalannya cerita terasa lambat dan membosankan! ({0} poin)", poinC));
                        if (subCount >= 4) {
                            soal.ButirPertanyaan.Add(string.Format("Sebutkan 5 tahapan piramida dramatik menurut Gustav Freytag: Pengenalan, Penanjakan Aksi, Puncak Klimaks, Penurunan Aksi, dan Penyelesaian! ({0} poin)", poinD));
                        }
                    } else {
                        // Variant 2 uses only the third table's caption, with "Tabel C" as the
                        // fallback.
                        soal.IndikatorMateri = string.Format("Pemahaman konvensi genre sastra, prinsip telaah sejawat, dan refleksi kepengarangan pada {0}.", namaMk);
                        soal.NarasiPengantar = string.Format("Berdasarkan kriteria rubrik penulisan pada {0}, jawablah pertanyaan-pertanyaan berikut:", kasus.Tabel3Judul ?? "Tabel C");
                        soal.ButirPertanyaan.Add(string.Format("Jelaskan apa yang dimaksud dengan konvensi genre dalam fiksi. Berikan 2 contoh konvensi umum yang sering ditemui pada genre fiksi drama atau misteri! ({0} poin)", poinA));
                        soal.ButirPertanyaan.Add(string.Format("Jelaskan perbedaan antara penyuntingan bahasa (proofreading/koreksi kata) dengan penyuntingan substantif/pengembangan (developmental editing)! ({0} poin)", poinB));
                        soal.ButirPertanyaan.Add(string.Format("Sebutkan tiga etika utama dalam memberikan umpan balik (feedback) telaah sejawat (peer review) naskah karya teman secara konstruktif! ({0} poin)", poinC));
                        if (subCount >= 4) {
                            // The reflection prompt passes namaMk as {0} and poinD as {1}. It asks
                            // about challenges met while writing, not about creative influences as
                            // in English.
                            soal.ButirPertanyaan.Add(string.Format("Tuliskan refleksi singkat 100-150 kata tentang pengalaman dan tantangan terbesar yang Anda hadapi dalam mengembangkan naskah tulisan pada mata kuliah {0}! ({1} poin)", namaMk, poinD));
                        }
                    }
                } else if (level == "Sulit") {
                    // The Indonesian "Sulit" blocks carry the C4-C6 HOTS tag in the indicator,
                    // matching the English "Sulit" branch.
                    if (variant == 0) {
                        soal.IndikatorMateri = string.Format("Dekonstruksi mendalam craft kepengarangan (C4-C6 HOTS): disonansi subteks, dinamika polifonik dialog, dan ritme mikro sensorik pada {0}.", namaMk);
                        soal.NarasiPengantar = string.Format("Lakukan audit dan dekonstruksi editorial tingkat lanjut terhadap draf '{0}' dengan memanfaatkan temuan kritis pada {1}:", kasus.Judul, kasus.Tabel1Judul ?? "Tabel A");
                        // cleanedCpmk fills {0} and poinA fills {1}, as in the English "Sulit"
                        // variant 0. This is one of the two Indonesian prompts that use the
                        // cleaned topic.
                        soal.ButirPertanyaan.Add(string.Format("Lakukan audit struktural mendalam terhadap disonansi paparan eksposisi (telling) versus adegan dramatik (showing) dalam {0}! Buktikan bagaimana cacat jarak psikologis (psychic distance) pada draf studi kasus melemahkan efek kataris pembaca, lalu rumuskan model intervensi berbasis korelasi objektif (objective correlative)! ({1} poin)", cleanedCpmk, poinA));
                        // The second table's caption fills {0} here, so the introduction names the
                        // first table and this prompt names the second.
                        soal.ButirPertanyaan.Add(string.Format("Berdasarkan parameter stilistika pada {0}, pilih salah satu adegan naskah yang dinilai datar. Rekonstruksi adegan tersebut secara komprehensif menjadi 3-4 paragraf dramatisasi murni yang memadukan citraan multisensorik (visual, auditori, visceral), tanpa menggunakan kata sifat emosi secara eksplisit! ({1} poin)", kasus.Tabel2Judul ?? "Tabel B", poinB));
                        soal.ButirPertanyaan.Add(string.Format("Bedah konstruksi dialog studi kasus yang mengalami info-dumping. Rancang perbaikan dialog ber-subteks tinggi yang menyuntikkan pergulatan psikologis tersembunyi, pergeseran dominasi antartokoh, dan beats fisik yang mencerminkan kedalaman motif bawah sadar! ({0} poin)", poinC));
                        if (subCount >= 4) {
                            soal.ButirPertanyaan.Add(string.Format("Ciptakan sebuah adegan pembuka cerita (opening hook) orisinal sepanjang 200-250 kata yang menerapkan in media res ekstrem, mengungkap cacat fatal tokoh (hamartia), serta menetapkan suara pencerita (voice) yang unik! Sertakan esai argumentasi pertanggungjawaban estetik Anda! ({0} poin)", poinD));
                        }
                    } else if (variant == 1) {
                        // The introduction cites the first two tables, each with its own
                        // Indonesian fallback caption.
                        soal.IndikatorMateri = string.Format("Dekonstruksi arsitektur plot non-linear, kurva ketegangan kompleks, dan pergeseran fokus naratif (C4-C6 HOTS) pada {0}.", namaMk);
                        soal.NarasiPengantar = string.Format("Kritisi dinamika ketegangan dan arsitektur dramatisasi naskah berdasarkan data {0} dan {1}:", kasus.Tabel1Judul ?? "Tabel A", kasus.Tabel2Judul ?? "Tabel B");
                        soal.ButirPertanyaan.Add(string.Format("Lakukan evaluasi komparatif kurva ketegangan studi kasus terhadap model naratif non-konvensional (misal: Struktur Empat Babak Kishotenketsu atau Non-Linear Fabula). Analisis apakah keterlambatan inciting incident merupakan kegagalan desain atau pilihan estetik yang sah! ({0} poin)", poinA));
                        soal.ButirPertanyaan.Add(string.Format("Telaah velositas naratif dan mikro-pacing naskah studi kasus. Susun matriks alur pergantian Scene (aksi-konflik-krisis) dan Sequel (reaksi-dilema-keputusan) yang presisi untuk memulihkan momentum cerita yang merosot! ({0} poin)", poinB));
                        soal.ButirPertanyaan.Add(string.Format("Kritisi fokalisasi narator pada naskah studi kasus. Rancang solusi teknis untuk mengatasi fenomena head-hopping melalui modulasi jarak psikologis (psychic distance modulation) yang konsisten! ({0} poin)", poinC));
                        if (subCount >= 4) {
                            // Like the English version, this confrontation asks for 250-300 words,
                            // the longest scene at any level.
                            soal.ButirPertanyaan.Add(string.Format("Tuliskan fragmen adegan konfrontasi dramatik tingkat tinggi sepanjang 250-300 kata antara protagonis dan antagonis yang memadukan dialog tajam berlapis subteks dengan metafora spasial yang mencapai titik kulminasi krisis moral! ({0} poin)", poinD));
                        }
                    } else {
                        // The third table drives both the introduction and the second prompt in
                        // this block.
                        soal.IndikatorMateri = string.Format("Evaluasi tingkat tinggi konvensi genre, subversi klise (trope subversion), dan penyusunan dossier portofolio editorial (C4-C6 HOTS) pada {0}.", namaMk);
                        soal.NarasiPengantar = string.Format("Berdasarkan rubrik portofolio editorial pada {0}, selesaikan tugas kurasi dan pertanggungjawaban karya tingkat lanjut:", kasus.Tabel3Judul ?? "Tabel C");
                        soal.ButirPertanyaan.Add(string.Format("Setiap karya fiksi berbasis genre memikul kontrak emosional (reader's promise). Bedah konvensi cerita pada studi kasus, lalu formulasikan strategi pembalikan klise (trope subversion) yang mengejutkan pembaca namun tetap memuaskan janji emosional utama genre tersebut! ({0} poin)", poinA));
                        // The caption is placed as {0} and poinB as {1}, so the dossier prompt
                        // points back to the same rubric table as the introduction.
                        soal.ButirPertanyaan.Add(string.Format("Susun sebuah dossier penyuntingan substantif (developmental editing dossier) standar penerbitan profesional terhadap naskah draf. Petakan diagnosis kekuatan estetik, kelemahan struktur fatal, serta rumuskan peta jalan revisi terukur berbasis {0}! ({1} poin)", kasus.Tabel3Judul ?? "Tabel C", poinB));
                        soal.ButirPertanyaan.Add(string.Format("Rancang instrumen lembar telaah sejawat (peer review rubric) komprehensif yang mengukur arsitektur makro (konsistensi premis, agensi tokoh, keutuhan tematik) dan stilistika mikro (kadensi kalimat, resonansi citraan, prosodi bahasa)! ({0} poin)", poinC));
                        if (subCount >= 4) {
                            // The course name and points are separate arguments, and the word
                            // range of 200-250 matches the English "Sulit" craft statement.
                            soal.ButirPertanyaan.Add(string.Format("Tuliskan esai pertanggungjawaban kepengarangan (Author's Craft Statement) berbobot akademik-artistik sebanyak 200-250 kata yang mengartikulasikan landasan filosofis, visi estetik gaya bahasa, dan resonansi etis karya naskah yang Anda ciptakan dalam mata kuliah {0}! ({1} poin)", namaMk, poinD));
                        }
                    }
                } else {
                    // This is the Indonesian fallback level for any normalized value other than
                    // "Mudah" and "Sulit", mirroring the English fallback branch.
                    if (variant == 0) {
                        soal.IndikatorMateri = string.Format("Penguasaan teknik kepengarangan (craft), pembedaan showing vs telling, karakterisasi, dan perancangan citraan sensorik pada {0}.", namaMk);
                        soal.NarasiPengantar = string.Format("Berdasarkan studi kasus naskah '{0}' dan tabel telaah kendala naratif pada {1}, selesaikan butir-butir evaluasi kepengarangan berikut secara mendalam:", kasus.Judul, kasus.Tabel1Judul ?? "Tabel A");
                        // cleanedCpmk fills {0} here as well. This block and the "Sulit" variant 0
                        // are the only Indonesian blocks that read it.
                        soal.ButirPertanyaan.Add(string.Format("Bedah perbedaan fundamental antara teknik paparan langsung (summary exposition / telling) dengan dramatisasi adegan konkret (dramatic showing) dalam kerangka {0}! Tunjukkan kalimat-kalimat pada draf studi kasus di atas yang dinilai mengalami kelemahan eksposisi kaku, lalu uraikan mengapa hal tersebut melemahkan resonansi emosional pembaca! ({1} poin)", cleanedCpmk, poinA));
                        soal.ButirPertanyaan.Add(string.Format("Berdasarkan parameter stilistika pada {0}, pilih salah satu adegan naskah yang dinilai datar pada draf studi kasus. Rekonstruksi adegan tersebut menjadi adegan dramatik (showing) sepanjang 2-3 paragraf dengan mengintegrasikan minimal 3 (tiga) modalitas citraan sensorik (visual, auditori, olfaktori/kinestetik) tanpa menyebut kata sifat emosinya secara langsung! ({1} poin)", kasus.Tabel2Judul ?? "Tabel B", poinB));
                        // This prompt has a single placeholder, so only poinC is passed even
                        // though the text is long.
                        soal.ButirPertanyaan.Add(string.Format("Analisis konstruksi dialog antartokoh pada data studi kasus yang diidentifikasi mengalami info-dumping (dialog homogen dan berlebihan memaparkan latar belakang). Jelaskan bagaimana dialog tersebut dapat disuntikkan subteks (subtext), jeda gestural naratif (beats), dan motif tersembunyi agar terdengar organik serta mempertegas kekhasan suara karakter (character voice)! ({0} poin)", poinC));
                        if (subCount >= 4) {
                            soal.ButirPertanyaan.Add(string.Format("Rancanglah sebuah adegan pembuka cerita (opening scene hook) orisinal sepanjang 150-250 kata yang menerapkan teknik in media res, memperkenalkan motivasi internal (desire) dan kelemahan fatal tokoh (flaw), serta menetapkan suara pencerita (voice) yang memikat! Sertakan catatan singkat pertanggungjawaban kepengarangan Anda! ({0} poin)", poinD));
                        }
                    } else if (variant == 1) {
                        // The introduction cites the first two tables. The first prompt adds Save
                        // the Cat to the list of dramatic structures named in the English version.
                        soal.IndikatorMateri = string.Format("Kemampuan analisis arsitektur plot, kurva dramatik, pacing, dan eskalasi konflik pada {0}.", namaMk);
                        soal.NarasiPengantar = string.Format("Cermati dinamika struktur naratif dan perkembangan ketegangan cerita pada {0} dan {1}:", kasus.Tabel1Judul ?? "Tabel A", kasus.Tabel2Judul ?? "Tabel B");
                        soal.ButirPertanyaan.Add(string.Format("Telaah kurva ketegangan naratif pada studi kasus berdasarkan struktur dramatik (seperti Tiga Babak / Save the Cat / Freytag's Pyramid). Identifikasi di mana titik peristiwa pemicu (inciting incident) berada dan analisislah apakah peristiwa tersebut sudah cukup mendesak untuk memaksa protagonis keluar dari zona nyaman kesehariannya! ({0} poin)", poinA));
                        soal.ButirPertanyaan.Add(string.Format("Berdasarkan analisis ritme cerita (pacing), uraikan faktor-faktor yang menyebabkan momentum naratif pada draf studi kasus terasa melambat! Jelaskan bagaimana penulis dapat menerapkan ritme Scene (aksi-konflik-krisis) dan Sequel (reaksi-refleksi-keputusan) secara bergantian untuk menjaga rasa penasaran pembaca! ({0} poin)", poinB));
                        soal.ButirPertanyaan.Add(string.Format("Evaluasi konsistensi sudut pandang pencerita (point of view) pada naskah studi kasus. Jelaskan bagaimana pergeseran sudut pandang yang tidak disengaja (head-hopping) dapat mengaburkan empati dan keintiman psikologis pembaca terhadap narator! ({0} poin)", poinC));
                        if (subCount >= 4) {
                            // The confrontation asks for 200-300 words, the same range as the
                            // English fallback variant 1.
                            soal.ButirPertanyaan.Add(string.Format("Tuliskan sebuah fragmen adegan konfrontasi dramatik (turning point / confrontation scene) sepanjang 200-300 kata antara protagonis dan antagonis yang memadukan dialog tajam ber-subteks dengan dinamika gestur fisik yang mengeskalasi ketegangan hingga titik krisis! ({0} poin)", poinD));
                        }
                    } else {
                        // Variant 2 at this level cites the third table in its introduction and
                        // again in the second prompt.
                        soal.IndikatorMateri = string.Format("Kemampuan evaluasi konvensi genre, pemenuhan janji emosional (reader's promise), dan kurasi portofolio naskah pada {0}.", namaMk);
                        soal.NarasiPengantar = string.Format("Berdasarkan matriks rubrik evaluasi karya sastra pada {0}, selesaikan tugas audit dan kurasi kepengarangan berikut:", kasus.Tabel3Judul ?? "Tabel C");
                        soal.ButirPertanyaan.Add(string.Format("Dalam penulisan fiksi/sastra berbasis genre, setiap genre memikul janji emosional utama (reader's promise). Berdasarkan studi kasus di atas, jelaskan apa janji emosional yang wajib dipenuhi dan bagaimana cara memelintir jebakan klise (trope subversion) agar karya terasa segar dan bernilai sastra tinggi! ({0} poin)", poinA));
                        // The caption is {0} and poinB is {1}, keeping the same argument order as
                        // the English counterpart.
                        soal.ButirPertanyaan.Add(string.Format("Lakukan audit penyuntingan substantif (developmental editing) terhadap naskah draf pada studi kasus. Petakan kekuatan estetika karya, kelemahan struktural yang fatal, serta rumuskan peta jalan revisi terukur berdasarkan standar rubrik pada {0}! ({1} poin)", kasus.Tabel3Judul ?? "Tabel C", poinB));
                        soal.ButirPertanyaan.Add(string.Format("Susunlah sebuah lembar telaah sejawat (peer critique dossier) profesional untuk penulis draf naskah tersebut yang mencakup kritik konstruktif pada level makro (alur, karakter, tema) dan mikro (diksi, ritme kalimat, citraan bahasa)! ({0} poin)", poinC));
                        if (subCount >= 4) {
                            // The last prompt of the grid passes namaMk and poinD. With subCount
                            // of 4 or more it brings the item to four prompts, whose points total
                            // totalPoin when that exceeds 25, or 33 otherwise.
                            soal.ButirPertanyaan.Add(string.Format("Tuliskan esai refleksi kepengarangan (Author's Craft Statement) sebanyak 150-200 kata yang mengartikulasikan visi tematik, pilihan estetika gaya bahasa, serta pertanggungjawaban filosofis atas naskah karya yang Anda kembangkan dalam mata kuliah {0}! ({1} poin)", namaMk, poinD));
                        }
                    }
                }
            }
        }
    }
}
