/*
 * Builds exam scripts from a course's learning outcomes (CPMK) and fills in scoring rubrics.
 * GetActiveCpmks picks which CPMKs an exam covers, and always returns at least three entries when
 * the source list is empty. That list feeds one of two builders, which append grouped SoalItem
 * entries to naskah.SoalList: an all multiple-choice layout spread across up to five CPMKs, or a
 * fixed mixed layout of 10 multiple-choice items and 4 essays worth 100 points.
 * EnsureRubrikPenskoran reads ButirPertanyaan to tell objective groups from essay groups, so it
 * gives meaningful rubrics only after the question lists are filled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace RpsObeGenerator
{
    public static partial class SoalAiEngine
    {
        /// <summary>
        /// Adds a rubric to each group that has none. Groups whose first question looks like a
        /// multiple-choice item get a single per-answer scoring line. All other groups get a
        /// three-part essay rubric split 35/40/remainder of BobotPoin. The wording is English or
        /// Indonesian depending on isEnglish.
        /// </summary>
        public static void EnsureRubrikPenskoran(NaskahSoalData naskah, bool isEnglish)
        {
            // A null script or a null list is a no-op rather than an error, so callers can run
            // this on partly built scripts.
            if (naskah == null || naskah.SoalList == null) return;

            foreach (var item in naskah.SoalList)
            {
                // A rubric that already has entries is left untouched, which makes repeated calls
                // idempotent.
                if (item.RubrikPenskoran != null && item.RubrikPenskoran.Count > 0) continue;

                // A null rubric list is replaced with an empty one so the Add calls below always
                // have a target.
                if (item.RubrikPenskoran == null) item.RubrikPenskoran = new List<string>();

                bool isObjective = false;
                // Only the first question is inspected, and the group counts as objective when
                // that text contains both "A." and "B." anywhere. The check ignores case, so it
                // matches any "a." or "b." in the text, not only option labels.
                if (item.ButirPertanyaan != null && item.ButirPertanyaan.Count > 0)
                {
                    string firstQ = item.ButirPertanyaan[0];
                    if (firstQ.IndexOf("A.", StringComparison.OrdinalIgnoreCase) >= 0 && firstQ.IndexOf("B.", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        isObjective = true;
                    }
                }

                if (isObjective)
                {
                    // Max(1, …) cannot change a non-empty count, since this branch is reached only
                    // when at least one question exists. Per-question points use integer division
                    // floored at 1. For example, 40 points over 10 questions gives 4, and 3 points
                    // over 10 gives 1 instead of 0.
                    int countQ = Math.Max(1, item.ButirPertanyaan.Count);
                    int ptsPerQ = Math.Max(1, item.BobotPoin / countQ);
                    if (isEnglish)
                    {
                        item.RubrikPenskoran.Add(string.Format("Objective Scoring: {0} point(s) per correct answer based on verified diagnostic key (Total: {1} Points).", ptsPerQ, item.BobotPoin));
                    }
                    else
                    {
                        item.RubrikPenskoran.Add(string.Format("Skor Objektif: {0} poin per butir jawaban benar sesuai kunci evaluasi (Total: {1} Poin).", ptsPerQ, item.BobotPoin));
                    }
                    // Skipping to the next item keeps objective groups from also receiving the
                    // essay criteria below.
                    continue;
                }

                // Math.Round uses banker's rounding here. For BobotPoin 30, 10.5 rounds to 10 and
                // 12.0 gives 12. The third criterion then takes 30 − 10 − 12 = 8, so the three
                // maxima add up to 30.
                int maxClarity = Math.Max(1, (int)Math.Round(item.BobotPoin * 0.35));
                int maxElab = Math.Max(1, (int)Math.Round(item.BobotPoin * 0.40));
                // The third share is computed as the remainder rather than as a percentage, so
                // rounding in the first two shares is absorbed here. For 100 points the split is
                // 35, 40 and 25.
                int maxOrig = Math.Max(1, item.BobotPoin - maxClarity - maxElab);

                if (isEnglish)
                {
                    item.RubrikPenskoran.Add(string.Format("Problem Identification & Theoretical Framework: Conceptual accuracy and problem diagnostics (Max {0} Pts)", maxClarity));
                    item.RubrikPenskoran.Add(string.Format("Critical Analysis & Evidence-Based Synthesis: Depth of argumentation, comparative critique, and data interpretation (Max {0} Pts)", maxElab));
                    item.RubrikPenskoran.Add(string.Format("Solution Feasibility & Methodological Quality: Originality, coherence of recommendations, and academic writing standards (Max {0} Pts)", maxOrig));
                }
                else
                {
                    item.RubrikPenskoran.Add(string.Format("Identifikasi Masalah & Kerangka Teoretis: Ketepatan pemahaman konsep dan akurasi diagnosis persoalan (Maks. {0} Poin)", maxClarity));
                    item.RubrikPenskoran.Add(string.Format("Ketajaman Analisis Kritis & Sintesis Bukti: Kedalaman argumentasi, perbandingan alternatif, dan interpretasi data (Maks. {0} Poin)", maxElab));
                    item.RubrikPenskoran.Add(string.Format("Kelayakan Solusi & Kualitas Metodologis: Orisinalitas rekomendasi, aplikabilitas luaran, dan sistematika penyajian (Maks. {0} Poin)", maxOrig));
                }
            }
        }

        /// <summary>
        /// Chooses the CPMKs an exam draws from. For a final exam (isUas), the first CPMK is
        /// dropped when there are three or more. For a midterm, the first half of the list is used,
        /// with at least two. The rps argument must be non-null because CpmkList is read without a
        /// guard.
        /// </summary>
        private static List<CpmkItem> GetActiveCpmks(RpsData rps, string namaMk, bool isUas)
        {
            var cpmks = new List<CpmkItem>();
            if (rps.CpmkList != null && rps.CpmkList.Count > 0)
            {
                if (isUas)
                {
                    // With only one or two CPMKs, nothing is dropped, so a final exam still has
                    // material to cover.
                    if (rps.CpmkList.Count >= 3) cpmks.AddRange(rps.CpmkList.Skip(1));
                    else cpmks.AddRange(rps.CpmkList);
                }
                else
                {
                    // The count is rounded up and never below 2, then capped at the list size. For
                    // example, 5 CPMKs gives Ceiling(2.5) = 3, so the first 3 are used. A single
                    // CPMK gives Max(2, 1) = 2, capped back to 1.
                    int take = Math.Max(2, (int)Math.Ceiling(rps.CpmkList.Count / 2.0));
                    cpmks.AddRange(rps.CpmkList.Take(Math.Min(rps.CpmkList.Count, take)));
                }
            }
            // When the course has no CPMKs, three generic Indonesian outcomes built around the
            // course name are returned. Callers can therefore index the list and divide by its
            // count without an empty check.
            if (cpmks.Count == 0)
            {
                cpmks.Add(new CpmkItem("CPMK 1", "Mampu memahami prinsip dasar, kerangka teoretis, dan metodologi " + namaMk, "CPL 01"));
                cpmks.Add(new CpmkItem("CPMK 2", "Mampu menerapkan metode analitis dalam menyelesaikan permasalahan kontekstual pada " + namaMk, "CPL 02"));
                cpmks.Add(new CpmkItem("CPMK 3", "Mampu merancang luaran terintegrasi serta mengevaluasi efektivitas solusi dalam domain " + namaMk, "CPL 03"));
            }
            return cpmks;
        }

        /// <summary>
        /// Spreads totalPgItems multiple-choice questions and 100 points over one group per CPMK,
        /// capped at five groups. Leftover items go to the earliest groups and leftover points go
        /// to the first group. Question numbers run continuously across groups. activeCpmks must be
        /// non-empty because it is used as a modulus below.
        /// </summary>
        private static void BuildPilihanGandaSoalList(NaskahSoalData naskah, AcademicDomain domain, RpsData rps, List<CpmkItem> activeCpmks, string levelSoal, bool isEnglish, int totalPgItems)
        {
            // Zero or negative counts fall back to 20 questions.
            if (totalPgItems <= 0) totalPgItems = 20;

            string namaMk = naskah.NamaMK;
            // The group count is the smallest of the CPMK count, 5 and the item total, and at
            // least 1. For example, 20 items with 3 CPMKs gives 3 groups: 20 / 3 = 6 items each
            // with remainder 2, so the groups hold 7, 7 and 6 items.
            int activitiesCount = Math.Max(1, Math.Min(activeCpmks.Count, Math.Min(5, totalPgItems)));
            int baseItemsPerAct = totalPgItems / activitiesCount;
            int extraItems = totalPgItems % activitiesCount;

            int globalNumber = 1;
            // The 100-point total is split the same way. With 3 groups, each gets 33 and the
            // remainder of 1 goes to the first group, giving 34, 33 and 33.
            int baseWeightPerAct = 100 / activitiesCount;
            int extraWeight = 100 % activitiesCount;

            for (int a = 0; a < activitiesCount; a++)
            {
                // The group count never exceeds the CPMK count, so the modulo only guards the
                // index and each group maps to its own CPMK in list order.
                var cpmk = activeCpmks[a % activeCpmks.Count];
                int weightPoints = baseWeightPerAct + (a == 0 ? extraWeight : 0);
                string activityTopic = isEnglish ? GetCleanEnglishTopic(cpmk.Deskripsi, namaMk) : CleanCpmkTopic(cpmk.Deskripsi, namaMk);
                // Groups with an index below the remainder get one extra item, so item counts
                // differ by at most one and still sum to totalPgItems.
                int itemsInThisAct = baseItemsPerAct + (a < extraItems ? 1 : 0);
                if (itemsInThisAct <= 0) continue;

                // globalNumber carries the next free question number into the following group. The
                // first group of 7 covers 1–7, and the next starts at 8.
                int startItemNum = globalNumber;
                int endItemNum = startItemNum + itemsInThisAct - 1;
                globalNumber = endItemNum + 1;

                // Nomor is the group's position, while NomorButir holds the question range it
                // covers, written with an en dash. In English the code prefix is rewritten, so
                // "CPMK 2" becomes "CLO 2".
                var itemSoal = new SoalItem
                {
                    Nomor = a + 1,
                    IdCpmk = (isEnglish && !string.IsNullOrEmpty(cpmk.Kode)) ? cpmk.Kode.Replace("CPMK", "CLO") : (cpmk.Kode ?? "CPMK " + (a + 1)),
                    DeskripsiCpmk = isEnglish ? (string.IsNullOrEmpty(cpmk.Deskripsi) ? "Attain competencies for " + cpmk.Kode : GetCleanEnglishTopic(cpmk.Deskripsi, namaMk)) : (cpmk.Deskripsi ?? "Menguasai capaian pembelajaran " + cpmk.Kode),
                    BobotPoin = weightPoints,
                    NomorButir = (startItemNum == endItemNum) ? startItemNum.ToString() : string.Format("{0} – {1}", startItemNum, endItemNum),
                    IndikatorMateri = isEnglish
                        ? string.Format("Conceptual mastery and analytical evaluation in {0} for {1}.", activityTopic, namaMk)
                        : string.Format("Penguasaan konsep dan kemampuan analitis terkait {0} pada {1}.", activityTopic, namaMk)
                };

                if (isEnglish)
                {
                    itemSoal.NarasiPengantar = (startItemNum == endItemNum)
                        ? string.Format("Select the single best answer (A, B, C, D, or E) for question {0}:", startItemNum)
                        : string.Format("Select the single best answer (A, B, C, D, or E) for questions {0} – {1}:", startItemNum, endItemNum);
                }
                else
                {
                    itemSoal.NarasiPengantar = (startItemNum == endItemNum)
                        ? string.Format("Pilihlah salah satu jawaban yang paling tepat (A, B, C, D, atau E) untuk butir pertanyaan {0}:", startItemNum)
                        : string.Format("Pilihlah salah satu jawaban yang paling tepat (A, B, C, D, atau E) untuk butir pertanyaan {0} – {1} berikut:", startItemNum, endItemNum);
                }

                // Points are spread over the group's questions, and the first question takes the
                // remainder. For 34 points over 7 items: 34 / 7 = 4 remainder 6, so question one
                // is worth 10 and the other six are worth 4 each. The total is 34.
                int basePoints = weightPoints / itemsInThisAct;
                int extraPts = weightPoints % itemsInThisAct;

                for (int i = 0; i < itemsInThisAct; i++)
                {
                    int pointsForThisItem = basePoints + (i == 0 ? extraPts : 0);
                    int currentNum = startItemNum + i;

                    // Both the 1-based question number and its zero-based position are passed to
                    // the generator.
                    itemSoal.ButirPertanyaan.Add(
                        GenerateSinglePilihanGandaItem(currentNum, currentNum - 1, activityTopic, namaMk, pointsForThisItem, levelSoal, isEnglish)
                    );
                }

                // Groups are appended in CPMK order, which keeps SoalList order matching the
                // question numbering.
                naskah.SoalList.Add(itemSoal);
            }
        }

        /// <summary>
        /// Builds a fixed three-part exam regardless of totalItems. Part one has 10 multiple-choice
        /// questions worth 40 points. Parts two and three each have two essays worth 30 points (15
        /// each), numbered 11–14, for a total of 100. Essay wording is chosen by matching the
        /// course name against creative-writing and language keyword lists.
        /// </summary>
        private static void BuildCampuranSoalList(NaskahSoalData naskah, AcademicDomain domain, RpsData rps, List<CpmkItem> activeCpmks, string levelSoal, bool isEnglish, int totalItems)
        {
            string namaMk = naskah.NamaMK;
            
            // Missing CPMKs fall back down the chain, so with a single CPMK all three parts share
            // it. With two CPMKs, parts two and three share the second one.
            CpmkItem cpmk1 = (activeCpmks.Count > 0) ? activeCpmks[0] : new CpmkItem("CPMK 1", "Prinsip dasar " + namaMk, "CPL 01");
            CpmkItem cpmk2 = (activeCpmks.Count > 1) ? activeCpmks[1] : cpmk1;
            CpmkItem cpmk3 = (activeCpmks.Count > 2) ? activeCpmks[2] : cpmk2;

            string topic1 = isEnglish ? GetCleanEnglishTopic(cpmk1.Deskripsi, namaMk) : CleanCpmkTopic(cpmk1.Deskripsi, namaMk);
            string topic2 = isEnglish ? GetCleanEnglishTopic(cpmk2.Deskripsi, namaMk) : CleanCpmkTopic(cpmk2.Deskripsi, namaMk);
            string topic3 = isEnglish ? GetCleanEnglishTopic(cpmk3.Deskripsi, namaMk) : CleanCpmkTopic(cpmk3.Deskripsi, namaMk);

            // BAGIAN 1: Pilihan Ganda (10 butir, 40 poin)
            var soalPg = new SoalItem
            {
                Nomor = 1,
                IdCpmk = (isEnglish && !string.IsNullOrEmpty(cpmk1.Kode)) ? cpmk1.Kode.Replace("CPMK", "CLO") : (cpmk1.Kode ?? "CPMK 1"),
                DeskripsiCpmk = isEnglish ? GetCleanEnglishTopic(cpmk1.Deskripsi, namaMk) : (cpmk1.Deskripsi ?? "Menguasai konsep inti " + topic1),
                BobotPoin = 40,
                NomorButir = "1 – 10",
                IndikatorMateri = isEnglish ? string.Format("Foundational conceptual mastery and key principle comprehension in {0} (Part I: Multiple Choice).", topic1) : string.Format("Penguasaan konsep dasar dan pemahaman prinsip kunci {0} (Bagian I: Pilihan Ganda).", topic1),
                NarasiPengantar = isEnglish
                    ? "PART I - MULTIPLE CHOICE QUESTIONS (Weight 40 Points)\nSelect the single best answer (A, B, C, D, or E) for each of the following questions:"
                    : "BAGIAN I - PILIHAN GANDA (Bobot 40 Poin)\nPilihlah satu jawaban yang paling tepat (A, B, C, D, atau E) untuk setiap butir pertanyaan berikut:"
            };
            // Questions 1–5 draw on the first topic and 6–10 on the second. Each is worth 4
            // points, giving part one's 40.
            for (int i = 1; i <= 10; i++)
            {
                string activeTopic = (i <= 5) ? topic1 : topic2;
                soalPg.ButirPertanyaan.Add(GenerateSinglePilihanGandaItem(i, i - 1, activeTopic, namaMk, 4, levelSoal, isEnglish));
            }
            naskah.SoalList.Add(soalPg);

            // BAGIAN 2: Studi Kasus Analitis (2 butir, 30 poin - DYNAMIC by DOMAIN)
            string lowerMk = (namaMk ?? "").ToLower();
            // Matching runs on the lower-cased name, and a null name becomes an empty string that
            // matches neither pattern. "writing" alone is enough, so any course name containing
            // it, such as "academic writing", counts as creative.
            bool isCreative = System.Text.RegularExpressions.Regex.IsMatch(lowerMk, "(creative writing|writing|penulisan kreatif|sastra|literature|puisi|prosa|cerpen|fiksi|drama|skenario)");
            // The short keys "ept" and "structure" match only as whole words, so names such as
            // "concepts" or "data structures" are not taken for a grammar course.
            bool isGrammar = System.Text.RegularExpressions.Regex.IsMatch(lowerMk, @"(grammar|tata bahasa|linguistik|linguistics|sintaksis|syntax|translation|penerjemahan|english|toefl|ielts|toeic|proficiency|kemahiran|\bept\b|duolingo|\bstructure\b|vocabulary)");

            // Part two is the analytical essay pair on the second CPMK, which accounts for
            // questions 11–12 and 30 points.
            var soalEsaiAnalisis = new SoalItem
            {
                Nomor = 2,
                IdCpmk = (isEnglish && !string.IsNullOrEmpty(cpmk2.Kode)) ? cpmk2.Kode.Replace("CPMK", "CLO") : (cpmk2.Kode ?? "CPMK 2"),
                DeskripsiCpmk = cpmk2.Deskripsi ?? (isEnglish ? "Ability to analyze contextual scenarios in " + topic2 : "Mampu menganalisis kasus " + topic2),
                BobotPoin = 30,
                NomorButir = "11 – 12",
                IndikatorMateri = isEnglish ? string.Format("Critical analytical competence and structured methodology application in {0} (Part II: Analytical Essay).", topic2) : string.Format("Kemampuan analisis kritis dan penerapan metode terstruktur pada {0} (Bagian II: Esai Analitis).", topic2),
                NarasiPengantar = isEnglish
                    ? "PART II - ANALYTICAL ESSAY (Weight 30 Points)\nProvide thorough, critical, and evidence-based analytical responses to the following items:"
                    : "BAGIAN II - ESAI ANALITIS (Bobot 30 Poin)\nJawablah butir pertanyaan uraian analitis berikut secara mendalam, kritis, dan berbasis kaidah keilmuan:"
            };

            // The creative test is checked before the grammar test. A name matching both, such as
            // "english literature", gets the creative essays.
            if (isEnglish)
            {
                if (isCreative)
                {
                    soalEsaiAnalisis.ButirPertanyaan.Add("11. Dramatic Scene Reconstruction (Showing vs. Telling): Examine the narrative draft in Case Study Table 1. Identify 3 narrative exposition statements (telling), and reconstruct the excerpt into an immersive dramatic scene (showing) of 100-150 words embedding vivid sensory details and concrete character action! (15 points)");
                    soalEsaiAnalisis.ButirPertanyaan.Add("12. Dramatic Architecture & Character Motivation: Utilizing the Three-Act Structure, explain how the inciting incident and Plot Point 1 must be engineered to trigger internal dissonance between the protagonist's external desire (Want) and psychological necessity (Need)! Provide supporting narrative scene illustrations! (15 points)");
                }
                else if (isGrammar)
                {
                    soalEsaiAnalisis.ButirPertanyaan.Add(string.Format("11. Based on formal syntactic analysis in {0}, deconstruct the complex clause structures in the case study text. Diagnose subject-verb agreement discord and tense sequence errors, and formulate standardized grammatical revisions! (15 points)", namaMk));
                    soalEsaiAnalisis.ButirPertanyaan.Add("12. Demonstrate how transitional discourse markers and anaphoric pronoun references can be systematically deployed to resolve textual ambiguity and establish seamless discourse coherence! (15 points)");
                }
                else
                {
                    soalEsaiAnalisis.ButirPertanyaan.Add(string.Format("11. Grounded in the core methodological principles of {0} in {1}, conduct a critical evaluation of factors influencing field implementation success! Compare its distinct advantages and constraints against traditional approaches! (15 points)", topic2, namaMk));
                    soalEsaiAnalisis.ButirPertanyaan.Add(string.Format("12. Outline the diagnostic stages and hypothesis formulation protocol required when resolving quality target discrepancies in the application of {0}! Provide rigorous scientific justification! (15 points)", topic2));
                }
            }
            else
            {
                if (isCreative)
                {
                    soalEsaiAnalisis.ButirPertanyaan.Add("11. Rekonstruksi Adegan Dramatik (Showing vs. Telling): Cermati draf naratif pada Tabel Studi Kasus 1. Identifikasi 3 kelemahan paparan yang masih bersifat abstrak/telling, lalu rekonstruksi kutipan tersebut menjadi satu fragmen adegan dramatik (showing) utuh sepanjang 100–150 kata dengan menyematkan detail sensorik konkret dan aksi karakter! (15 poin)");
                    soalEsaiAnalisis.ButirPertanyaan.Add("12. Analisis Struktur Dramatik & Motivasi Tokoh: Berdasarkan Three-Act Structure, jelaskan bagaimana peristiwa pemicu (inciting incident) dan titik balik pertama (plot point 1) harus dirancang agar memicu konflik batin antara apa yang diinginkan tokoh (Want) dan apa yang sesungguhnya ia butuhkan (Need)! Berikan ilustrasi adegan pendukungnya! (15 poin)");
                }
                else if (isGrammar)
                {
                    soalEsaiAnalisis.ButirPertanyaan.Add(string.Format("11. Berdasarkan analisis sintaksis formal dalam {0}, telaah struktur klausa kompleks pada teks studi kasus. Identifikasi ketidakkonsistenan subject-verb agreement dan pergeseran tenses, lalu formulasikan kalimat baku perbaikannya! (15 poin)", namaMk));
                    soalEsaiAnalisis.ButirPertanyaan.Add("12. Uraikan bagaimana penggunaan penanda kohesi (transitional discourse markers) dan rujukan kata ganti (anaphoric reference) dapat dioptimalkan untuk mengeliminasi ambiguitas informasi pada teks tersebut! Berikan bukti analisisnya! (15 poin)");
                }
                else
                {
                    soalEsaiAnalisis.ButirPertanyaan.Add(string.Format("11. Berdasarkan prinsip metodologis {0} dalam mata kuliah {1}, analisis faktor-faktor kritis yang mempengaruhi keberhasilan implementasi di lapangan! Bandingkan kelebihan dan batasannya dengan pendekatan konvensional! (15 poin)", topic2, namaMk));
                    soalEsaiAnalisis.ButirPertanyaan.Add(string.Format("12. Uraikan tahapan analisis diagnostik dan perumusan hipotesis pemecahan masalah yang wajib dilakukan ketika menghadapi ketidaksesuaian target mutu pada penerapan {0}! Berikan argumentasi ilmiah pendukungnya! (15 poin)", topic2));
                }
            }
            // Parts must be appended in this order so SoalList numbering (1, 2, 3) and the
            // question ranges 1–10, 11–12 and 13–14 stay aligned.
            naskah.SoalList.Add(soalEsaiAnalisis);

            // BAGIAN 3: Studi Kasus Solutif (2 butir, 30 poin - DYNAMIC by DOMAIN)
            var soalEsaiSolutif = new SoalItem
            {
                Nomor = 3,
                IdCpmk = (isEnglish && !string.IsNullOrEmpty(cpmk3.Kode)) ? cpmk3.Kode.Replace("CPMK", "CLO") : (cpmk3.Kode ?? "CPMK 3"),
                DeskripsiCpmk = cpmk3.Deskripsi ?? (isEnglish ? "Ability to design integrated solutions and evaluate quality in " + topic3 : "Mampu merancang solusi dan mengevaluasi mutu " + topic3),
                BobotPoin = 30,
                NomorButir = "13 – 14",
                IndikatorMateri = isEnglish ? string.Format("Strategic planning, innovative solution synthesis, and quality evaluation competence in {0} (Part II: Solution-Oriented Essay).", topic3) : string.Format("Kemampuan perancangan strategi, sintesis solusi inovatif, dan evaluasi mutu pada {0} (Bagian II: Esai Solutif).", topic3),
                NarasiPengantar = isEnglish
                    ? "Formulate rigorous evaluations and actionable artifact designs grounded in verifiable benchmarks:"
                    : "Jawablah butir evaluasi dan perancangan luaran berikut dengan menyertakan argumen rasional dan tolok ukur mutu:"
            };

            // The same keyword order applies as in part two, so a course gets matching essay
            // themes across both essay parts.
            if (isEnglish)
            {
                if (isCreative)
                {
                    soalEsaiSolutif.ButirPertanyaan.Add("13. Dialogue Subtext & Gestural Beats: Draft a concise 12-16 line dialogue scene between two characters embroiled in sharp ideological conflict, where neither character is permitted to directly utter their anger or resentment. Demonstrate how somatic beats, pauses, and subtext convey acute emotional tension! (15 points)");
                    soalEsaiSolutif.ButirPertanyaan.Add(string.Format("14. Author's Craft Statement & Aesthetic Rationale: Compose a 100-150 word Author's Craft Statement deconstructing your conscious stylistic choices regarding point of view (POV), sentence rhythm (pacing), and thematic metaphors in the creative work you developed for {0}! (15 points)", namaMk));
                }
                else if (isGrammar)
                {
                    soalEsaiSolutif.ButirPertanyaan.Add("13. Register Adaptation & Discourse Refinement: Remediate the conversational excerpt in the case study into high-level formal academic/professional communication adhering to strict standards of conciseness, eliminating empty nominalizations and colloquialisms! (15 points)");
                    soalEsaiSolutif.ButirPertanyaan.Add(string.Format("14. Design an authoritative text editing rubric encompassing syntactic precision, discourse cohesion, and pragmatic acceptability to safeguard communication quality in {0}! (15 points)", namaMk));
                }
                else
                {
                    soalEsaiSolutif.ButirPertanyaan.Add(string.Format("13. Formulate an integrated strategic framework grounded in {0} to resolve the complex organizational crisis in {1}! Detail how all sub-components function synergistically! (15 points)", topic3, namaMk));
                    soalEsaiSolutif.ButirPertanyaan.Add(string.Format("14. Establish a quantitative validation matrix (measurable performance metrics) to evaluate the real-world efficacy of the solution designed in item 13! (15 points)", topic3));
                }
            }
            else
            {
                if (isCreative)
                {
                    soalEsaiSolutif.ButirPertanyaan.Add("13. Eksplorasi Subteks Dialog & Gestur (Beats): Susun draf dialog singkat (12–16 baris) antara dua tokoh yang sedang berselisih paham, di mana tokoh TIDAK BOLEH secara eksplisit mengucapkan kemarahan/kekesalannya. Tunjukkan bagaimana Anda memanfaatkan subteks dan bahasa tubuh (beats) untuk mentransmisikan ketegangan emosional! (15 poin)");
                    soalEsaiSolutif.ButirPertanyaan.Add(string.Format("14. Author's Craft Statement & Telaah Reflektif: Tuliskan sebuah pernyataan kepengarangan (craft statement) sepanjang 100–150 kata yang membedah keputusan kreatif Anda dalam memilih sudut pandang (POV), ritme kalimat (pacing), dan metafora tematik pada naskah yang Anda kembangkan dalam {0}! (15 poin)", namaMk));
                }
                else if (isGrammar)
                {
                    soalEsaiSolutif.ButirPertanyaan.Add("13. Lakukan adaptasi register bahasa: Ubah kutipan bahasa percakapan informal pada data kasus menjadi teks komunikasi profesional tingkat tinggi yang memenuhi standar conciseness tanpa redundansi nominalisasi! (15 poin)");
                    soalEsaiSolutif.ButirPertanyaan.Add(string.Format("14. Susun matriks rubrik penyuntingan teks yang memuat kriteria akurasi tata bahasa, kepaduan alur wacana, dan kesesuaian pragmatis untuk menjamin mutu dokumen dalam disiplin {0}! (15 poin)", namaMk));
                }
                else
                {
                    soalEsaiSolutif.ButirPertanyaan.Add(string.Format("13. Rancanglah kerangka strategi atau skema solusi terintegrasi berbasis {0} untuk memecahkan persoalan kompleks dalam lingkup {1}! Jelaskan bagaimana komponen solusi Anda saling terhubung! (15 poin)", topic3, namaMk));
                    soalEsaiSolutif.ButirPertanyaan.Add(string.Format("14. Tentukan matriks indikator keberhasilan (kriteria evaluasi terukur) untuk menguji efektivitas rancangan solusi yang Anda susun pada butir 13! Uraikan metode validasi mutunya! (15 poin)", topic3));
                }
            }
            // After this, the script holds exactly three groups summing to 100 points, on top of
            // whatever SoalList already contained.
            naskah.SoalList.Add(soalEsaiSolutif);
        }
    }
}
