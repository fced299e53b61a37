/*
 * Builds the plain text of one numbered, five-option multiple-choice exam item and returns it as a
 * string. The general-English generator picks one of 25 fixed templates from the step. The TOEFL
 * generator picks one of 50 residues: it writes the first ten itself and passes the rest to
 * GenerateToeflEnglishItem, then relabels that result's answer-key marker. In every locally built
 * template the caller's item number and point value go into the stem, some stems also take the
 * topic or course name, and the last line is an answer key. The result depends only on the
 * arguments, so the same step always gives the same item.
 */
using System;
using System.Drawing;
using System.Text;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using System.Linq;

namespace RpsObeGenerator
{
    public static partial class SoalAiEngine
    {
        /// <summary>
        /// Returns one general professional-competency item in English. The template is chosen by
        /// step % 25. For example, step 27 gives 27 % 25 = 2, the synergy question, and step 24
        /// gives 24, which no case label matches, so the default OBE question is used. In C# a
        /// negative step gives a negative or zero remainder, so -3 % 25 = -3, which also falls to
        /// the default. nomor and poin are concatenated as given, with no range check. A null topic
        /// or mk is concatenated as an empty string, so the stem still builds. In all 25 templates
        /// the correct option is A.
        /// </summary>
        private static string GenerateGeneralEnglishItem(int nomor, int step, string topic, string mk, int poin)
        {
            // The stem and options A–E are added with AppendLine, so each ends in a newline. The
            // key is added with Append, so the text ends right after the key's closing
            // parenthesis.
            StringBuilder sb = new StringBuilder();
            // A cycle of 25 means a step and step + 25 always give the same question text. Only
            // nomor and poin differ between the two items.
            switch (step % 25)
            {
                // This template and case 2 are among the few that use both inputs. Case 0 puts
                // topic and mk into the stem, while most later cases use only mk.
                case 0:
                    // Every stem ends in " ... (N points)", using the poin value as given. For
                    // example, nomor 3 and poin 5 give "3. When establishing ... (5 points)".
                    sb.AppendLine(nomor + ". When establishing the core theoretical framework for " + topic + " in " + mk + ", the most critical methodological prerequisite is ... (" + poin + " points)");
                    sb.AppendLine("   A. Formulating an evidence-based diagnosis and identifying systemic root causes before implementing solutions.");
                    sb.AppendLine("   B. Immediately deploying ad-hoc measures without baseline data collection.");
                    sb.AppendLine("   C. Relying entirely on intuition without theoretical grounding.");
                    sb.AppendLine("   D. Omitting stakeholder communication until the conclusion of the initiative.");
                    sb.AppendLine("   E. Assuming that historical solutions will succeed without contextual adaptation.");
                    // The key line is marked with a leading asterisk and the text "Answer Key:".
                    // The TOEFL generator below relies on that exact marker text when it rewrites
                    // delegated items.
                    sb.Append("   *Answer Key: A (Methodological problem-solving: rigorous root-cause diagnostic priority)");
                    break;
                case 1:
                    // mk is used twice here, in the stem only. The topic argument plays no part in
                    // this item, so two calls that differ only in topic give identical text.
                    sb.AppendLine(nomor + ". In evaluating outcome quality and operational efficacy in " + mk + ", an exemplary evaluation framework must feature ... (" + poin + " points)");
                    sb.AppendLine("   A. Measurable, objective benchmarks aligned directly with course learning outcomes and operational standards.");
                    sb.AppendLine("   B. Subjective impressions unsupported by quantitative or qualitative metrics.");
                    sb.AppendLine("   C. Criteria that are altered after deliverables are submitted.");
                    sb.AppendLine("   D. Single-dimensional measures that disregard contextual constraints.");
                    sb.AppendLine("   E. Exclusive reliance on anecdotal feedback from external observers.");
                    sb.Append("   *Answer Key: A (Quality assurance: measurable benchmarks and constructive alignment)");
                    break;
                case 2:
                    // This stem uses topic and not mk. Topic-driven stems also appear in cases 7,
                    // 11 and 16, and every other case names only the course.
                    sb.AppendLine(nomor + ". In the design of integrated strategies for " + topic + ", synergistic coherence between components ensures that ... (" + poin + " points)");
                    sb.AppendLine("   A. Individual interventions reinforce each other to achieve higher systemic impact than isolated measures.");
                    sb.AppendLine("   B. Tasks are performed independently with no inter-departmental communication.");
                    sb.AppendLine("   C. Resources are exhausted prematurely on non-critical processes.");
                    sb.AppendLine("   D. Accountability is dispersed across stakeholders without clear ownership.");
                    sb.AppendLine("   E. Established performance indicators are rendered obsolete.");
                    sb.Append("   *Answer Key: A (Systems thinking: synergistic component alignment in strategic design)");
                    break;
                case 3:
                    // The correct option lists negative consequences. The distractors describe
                    // implausibly positive outcomes, so the wording of A carries the answer.
                    sb.AppendLine(nomor + ". A primary risk when adopting innovation in " + mk + " without prior empirical pilot testing is ... (" + poin + " points)");
                    sb.AppendLine("   A. Unforeseen systemic bottlenecks, misallocated capital, and diminished stakeholder adoption.");
                    sb.AppendLine("   B. Rapid, effortless organizational transformation across all sectors.");
                    sb.AppendLine("   C. Overly rapid achievement of all performance targets ahead of schedule.");
                    sb.AppendLine("   D. Total elimination of operational variability.");
                    sb.AppendLine("   E. Redundant duplication of academic credentials.");
                    sb.Append("   *Answer Key: A (Risk management: consequence of bypassing empirical pilot validation)");
                    break;
                case 4:
                    sb.AppendLine(nomor + ". Continuous improvement in professional workflows related to " + mk + " is best sustained by ... (" + poin + " points)");
                    sb.AppendLine("   A. Implementing iterative feedback loops, empirical audits, and data-driven adaptations.");
                    sb.AppendLine("   B. Freezing all procedural guidelines permanently upon initial adoption.");
                    sb.AppendLine("   C. Disregarding end-user evaluations and peer critiques.");
                    sb.AppendLine("   D. Restricting performance data to upper-level management only.");
                    sb.AppendLine("   E. Prioritizing short-term compliance over long-term strategic resilience.");
                    sb.Append("   *Answer Key: A (Quality management: iterative reflection and empirical adaptation loops)");
                    break;
                case 5:
                    sb.AppendLine(nomor + ". When synthesizing qualitative and quantitative data to address complex issues in " + mk + ", researchers must prioritize ... (" + poin + " points)");
                    sb.AppendLine("   A. Methodological triangulation to validate findings across multiple independent data streams.");
                    sb.AppendLine("   B. Discarding all qualitative feedback in favor of raw unverified figures.");
                    sb.AppendLine("   C. Altering baseline data points to confirm preconceived hypotheses.");
                    sb.AppendLine("   D. Restricting data analysis to a single convenient sample group.");
                    sb.AppendLine("   E. Publishing conclusions before testing for statistical significance.");
                    sb.Append("   *Answer Key: A (Empirical research standards: triangulation reinforces data validity)");
                    break;
                case 6:
                    sb.AppendLine(nomor + ". In ethical decision-making within " + mk + ", professional codes of conduct require practitioners to ... (" + poin + " points)");
                    sb.AppendLine("   A. Uphold transparency, integrity, stakeholder safety, and accountability above personal convenience.");
                    sb.AppendLine("   B. Conceal operational discrepancies to protect organizational public image.");
                    sb.AppendLine("   C. Defer all ethical responsibility entirely to external regulatory agencies.");
                    sb.AppendLine("   D. Prioritize immediate quarterly financial returns over ethical considerations.");
                    sb.AppendLine("   E. Ignore conflicts of interest when dealing with close institutional partners.");
                    sb.Append("   *Answer Key: A (Professional ethics: transparency, integrity, and public interest priority)");
                    break;
                case 7:
                    // This is one of the templates driven by the topic argument. An empty topic
                    // leaves the phrase "in the application of  must feature" with a doubled
                    // space.
                    sb.AppendLine(nomor + ". An effective risk mitigation protocol in the application of " + topic + " must feature ... (" + poin + " points)");
                    sb.AppendLine("   A. Proactive threat identification, contingency fail-safes, and continuous monitoring indicators.");
                    sb.AppendLine("   B. Post-incident blame assignment without process adjustments.");
                    sb.AppendLine("   C. Complete reliance on insurance policies rather than operational safeguards.");
                    sb.AppendLine("   D. Suppressing risk reports to maintain team morale.");
                    sb.AppendLine("   E. Addressing risks only when catastrophic system failure has already occurred.");
                    sb.Append("   *Answer Key: A (Risk mitigation: proactive identification, fail-safes, and monitoring)");
                    break;
                case 8:
                    sb.AppendLine(nomor + ". In modern organizational governance for " + mk + ", the strategic value of decentralized decision-making is ... (" + poin + " points)");
                    sb.AppendLine("   A. Enhancing local responsiveness, empowering frontline expertise, and reducing bureaucratic delays.");
                    sb.AppendLine("   B. Eliminating all executive oversight and financial reporting.");
                    sb.AppendLine("   C. Ensuring that policies change randomly every week.");
                    sb.AppendLine("   D. Creating isolated departmental fiefdoms with zero shared goals.");
                    sb.AppendLine("   E. Reducing the need for competent leadership.");
                    sb.Append("   *Answer Key: A (Organizational design: decentralization fosters agility and responsiveness)");
                    break;
                case 9:
                    sb.AppendLine(nomor + ". When benchmarking institutional capabilities in " + mk + " against international peers, the primary goal is ... (" + poin + " points)");
                    sb.AppendLine("   A. Identifying performance gaps and contextualizing best practices for sustainable local enhancement.");
                    sb.AppendLine("   B. Copying foreign protocols verbatim without considering regional legal constraints.");
                    sb.AppendLine("   C. Discouraging local staff by highlighting competitor superiority.");
                    sb.AppendLine("   D. Terminating all existing domestic programs immediately.");
                    sb.AppendLine("   E. Artificially inflating internal metrics to manipulate rankings.");
                    sb.Append("   *Answer Key: A (Benchmarking: identifying performance gaps and contextualized adaptation)");
                    break;
                case 10:
                    sb.AppendLine(nomor + ". In project lifecycle management for " + mk + ", establishing critical path milestones ensures that ... (" + poin + " points)");
                    sb.AppendLine("   A. Task dependencies are mapped systematically to prevent project completion delays.");
                    sb.AppendLine("   B. Every team member works on the same task simultaneously.");
                    sb.AppendLine("   C. Budget limits can be exceeded without administrative review.");
                    sb.AppendLine("   D. Quality assurance testing can be entirely skipped.");
                    sb.AppendLine("   E. Documentation is made optional for core project deliverables.");
                    sb.Append("   *Answer Key: A (Project management: critical path analysis ensures on-time completion)");
                    break;
                case 11:
                    // This is a topic-based stem. The parenthetical "(UX)" is part of the fixed
                    // stem text and is not tied to any input.
                    sb.AppendLine(nomor + ". When designing human-centered systems in " + topic + ", user experience (UX) research dictates that ... (" + poin + " points)");
                    sb.AppendLine("   A. Workflows must align with actual user behavioral patterns and cognitive load constraints.");
                    sb.AppendLine("   B. Interfaces should prioritize visual complexity over ease of operation.");
                    sb.AppendLine("   C. End-user feedback should be gathered only after the final product has launched.");
                    sb.AppendLine("   D. Training manuals should replace intuitive navigational design.");
                    sb.AppendLine("   E. Accessibility standards for users with disabilities can be disregarded.");
                    sb.Append("   *Answer Key: A (Human-centered design: reducing cognitive load and aligning with user behavior)");
                    break;
                case 12:
                    // The stem spells out KPI inline. The options test purpose rather than
                    // definition, and A is again the key.
                    sb.AppendLine(nomor + ". The strategic function of Key Performance Indicators (KPIs) in " + mk + " is to ... (" + poin + " points)");
                    sb.AppendLine("   A. Provide objective, quantifiable measurements that track progress toward strategic goals.");
                    sb.AppendLine("   B. Create punitive measures to penalize lower-level employees.");
                    sb.AppendLine("   C. Generate voluminous reports that are archived without review.");
                    sb.AppendLine("   D. Replace qualitative judgment entirely in complex human evaluations.");
                    sb.AppendLine("   E. Guarantee commercial profitability regardless of market downturns.");
                    sb.Append("   *Answer Key: A (Strategic management: KPIs quantify progress toward core strategic goals)");
                    break;
                case 13:
                    // The key states the marginal rule, which is to fund where the next unit
                    // returns most. B through E describe fixed or arbitrary allocation rules.
                    sb.AppendLine(nomor + ". In resource allocation for " + mk + ", the principle of marginal utility implies that ... (" + poin + " points)");
                    sb.AppendLine("   A. Investments should be directed where the next incremental unit of expenditure yields the highest return.");
                    sb.AppendLine("   B. All departments must receive identical monetary allocations regardless of need.");
                    sb.AppendLine("   C. Historical spending patterns must be increased by ten percent every year.");
                    sb.AppendLine("   D. Funding should be withheld until the fiscal year is nearly completed.");
                    sb.AppendLine("   E. Only capital assets with zero risk should ever receive budget approval.");
                    sb.Append("   *Answer Key: A (Economic resource allocation: optimizing marginal utility for maximal systemic return)");
                    break;
                case 14:
                    sb.AppendLine(nomor + ". When managing stakeholder expectations during complex reforms in " + mk + ", communication must be ... (" + poin + " points)");
                    sb.AppendLine("   A. Transparent, timely, multi-channel, and candid regarding both risks and expected benefits.");
                    sb.AppendLine("   B. Restricted to promotional slogans and overly optimistic marketing promises.");
                    sb.AppendLine("   C. Delivered only through legal notices after decisions are irreversible.");
                    sb.AppendLine("   D. Managed exclusively through informal leaks to favored partners.");
                    sb.AppendLine("   E. Completely halted until all reforms are finalized.");
                    sb.Append("   *Answer Key: A (Stakeholder management: transparent, multi-channel, and realistic communication)");
                    break;
                case 15:
                    sb.AppendLine(nomor + ". In digital transformation initiatives within " + mk + ", technological adoption succeeds primarily when ... (" + poin + " points)");
                    sb.AppendLine("   A. Technology is paired with comprehensive user upskilling and organizational process redesign.");
                    sb.AppendLine("   B. Advanced software is installed without altering legacy workflows.");
                    sb.AppendLine("   C. Manual verification protocols are dismantled immediately upon software purchase.");
                    sb.AppendLine("   D. Digital tools are enforced through punitive compliance measures alone.");
                    sb.AppendLine("   E. Budget is spent exclusively on cutting-edge hardware without software licenses.");
                    sb.Append("   *Answer Key: A (Digital transformation: socio-technical synergy between tools, skills, and processes)");
                    break;
                case 16:
                    // This stem uses topic. The key, A, pairs variable isolation, replication and
                    // root-cause diagnosis, matching the key text on the last line.
                    sb.AppendLine(nomor + ". An effective troubleshooting methodology for unexpected operational errors in " + topic + " involves ... (" + poin + " points)");
                    sb.AppendLine("   A. Isolating variables systematically, replicating the anomaly, and diagnosing root causes.");
                    sb.AppendLine("   B. Restarting systems repeatedly without recording error logs.");
                    sb.AppendLine("   C. Blaming external software vendors before conducting internal audits.");
                    sb.AppendLine("   D. Applying random software patches until the system appears to work.");
                    sb.AppendLine("   E. Hiding the error from clients and continuing standard operations.");
                    sb.Append("   *Answer Key: A (Systematic troubleshooting: variable isolation, replication, and root-cause analysis)");
                    break;
                case 17:
                    // The correct option, A, combines validation, encryption, access control and
                    // audit trails. Each distractor removes or weakens one of these.
                    sb.AppendLine(nomor + ". In data governance frameworks for " + mk + ", data integrity is protected by ... (" + poin + " points)");
                    sb.AppendLine("   A. Enforcing strict validation rules, encryption standards, access control, and audit trails.");
                    sb.AppendLine("   B. Allowing unrestricted administrative access to all team members.");
                    sb.AppendLine("   C. Disabling database backup schedules to reduce server storage overhead.");
                    sb.AppendLine("   D. Storing sensitive credentials in public text files.");
                    sb.AppendLine("   E. Ignoring international privacy regulations such as GDPR.");
                    sb.Append("   *Answer Key: A (Data governance: validation, encryption, access control, and auditability)");
                    break;
                case 18:
                    sb.AppendLine(nomor + ". When designing scalable architectures in " + mk + ", modular decomposition allows ... (" + poin + " points)");
                    sb.AppendLine("   A. Independent maintenance, upgrades, and scaling of sub-components without destabilizing the whole.");
                    sb.AppendLine("   B. All system components to be tightly coupled into a single monolithic codebase.");
                    sb.AppendLine("   C. Code duplication across dozens of unlinked repositories.");
                    sb.AppendLine("   D. Security vulnerabilities to propagate across all modules simultaneously.");
                    sb.AppendLine("   E. Developers to bypass documentation requirements entirely.");
                    sb.Append("   *Answer Key: A (System architecture: modularity facilitates independent scaling and maintenance)");
                    break;
                case 19:
                    sb.AppendLine(nomor + ". In strategic decision-making under uncertainty in " + mk + ", scenario planning enables leaders to ... (" + poin + " points)");
                    sb.AppendLine("   A. Anticipate plausible future states, test organizational resilience, and prepare proactive adaptations.");
                    sb.AppendLine("   B. Predict the exact future outcome with total certainty.");
                    sb.AppendLine("   C. Eliminate all business risk without incurring operational costs.");
                    sb.AppendLine("   D. Delay all executive action until market volatility ceases.");
                    sb.AppendLine("   E. Disregard macroeconomic trends in favor of short-term quarterly gains.");
                    sb.Append("   *Answer Key: A (Strategic agility: scenario planning builds organizational preparedness for uncertainty)");
                    break;
                case 20:
                    sb.AppendLine(nomor + ". The core value of peer review and collaborative auditing in " + mk + " is ... (" + poin + " points)");
                    sb.AppendLine("   A. Mitigating individual cognitive blind spots, elevating quality, and fostering shared ownership.");
                    sb.AppendLine("   B. Slowing down development workflows to frustrate innovative employees.");
                    sb.AppendLine("   C. Enforcing intellectual conformity across all team members.");
                    sb.AppendLine("   D. Creating opportunities for senior colleagues to demean junior staff.");
                    sb.AppendLine("   E. Replacing automated unit testing with manual opinions.");
                    sb.Append("   *Answer Key: A (Collaborative quality assurance: peer review eliminates blind spots and improves rigor)");
                    break;
                case 21:
                    sb.AppendLine(nomor + ". In environmental sustainability standards related to " + mk + ", life-cycle assessment (LCA) measures ... (" + poin + " points)");
                    sb.AppendLine("   A. The comprehensive environmental footprint of a product from raw material extraction to final disposal.");
                    sb.AppendLine("   B. Only the carbon emissions produced during final retail shipping.");
                    sb.AppendLine("   C. The monetary profit generated by green marketing campaigns.");
                    sb.AppendLine("   D. The lifespan of solar panels under laboratory conditions.");
                    sb.AppendLine("   E. The number of trees planted on the company's corporate campus.");
                    sb.Append("   *Answer Key: A (Life-cycle assessment: cradle-to-grave evaluation of environmental impact)");
                    break;
                case 22:
                    sb.AppendLine(nomor + ". When managing intellectual property and academic integrity in " + mk + ", attribution standards require that ... (" + poin + " points)");
                    sb.AppendLine("   A. All external ideas, data, algorithms, and quotations must be rigorously credited to their original authors.");
                    sb.AppendLine("   B. Authors may claim third-party work as their own if it was found on open internet forums.");
                    sb.AppendLine("   C. Citation is optional if the ideas are summarized in one's own words.");
                    sb.AppendLine("   D. Paraphrasing without citation is an acceptable scholarly practice.");
                    sb.AppendLine("   E. Credit should be given only to living researchers, not historical figures.");
                    sb.Append("   *Answer Key: A (Academic integrity: meticulous attribution of all intellectual provenance)");
                    break;
                case 23:
                    sb.AppendLine(nomor + ". An exemplary disaster recovery and business continuity plan for " + mk + " must establish ... (" + poin + " points)");
                    // RTO and RPO appear only as fixed stem and option text. No argument feeds
                    // into them.
                    sb.AppendLine("   A. Explicit Recovery Time Objectives (RTO), Recovery Point Objectives (RPO), and tested failover drills.");
                    sb.AppendLine("   B. A single off-site backup that is tested once every ten years.");
                    sb.AppendLine("   C. An insurance policy that compensates employees if data is permanently lost.");
                    sb.AppendLine("   D. An announcement strategy that denies that any disaster occurred.");
                    sb.AppendLine("   E. Unencrypted data replication to public cloud storage.");
                    sb.Append("   *Answer Key: A (Business continuity: defined RTO/RPO metrics and verified failover mechanisms)");
                    break;
                // Reached for residue 24, and also for any negative residue when step is negative.
                // The OBE question is therefore the fallback for every step that no case label
                // matches.
                default:
                    // Like most templates, this one uses only mk and ignores topic.
                    sb.AppendLine(nomor + ". In outcome-based education (OBE) and curriculum alignment for " + mk + ", the primary focus of course assessment is ... (" + poin + " points)");
                    sb.AppendLine("   A. Verifying authentic student attainment of defined learning competencies through transparent rubrics.");
                    sb.AppendLine("   B. Ranking students on a rigid bell curve regardless of actual mastery.");
                    sb.AppendLine("   C. Testing rote memorization of textbook chapter summaries.");
                    sb.AppendLine("   D. Maximizing the failure rate to project academic rigor.");
                    sb.AppendLine("   E. Administering pop quizzes without constructive feedback.");
                    sb.Append("   *Answer Key: A (OBE philosophy: constructive alignment between competencies, tasks, and rubrics)");
                    break;
            }
            // The last text appended is the key line, which ends in a literal parenthesis with no
            // newline. TrimEnd ensures the caller never receives trailing whitespace, so callers
            // can join items with their own separators.
            return sb.ToString().TrimEnd();
        }

        /// <summary>
        /// Returns one TOEFL-style grammar item with instructions and the key label in Indonesian.
        /// Residues 0–9 of step % 50 are built here. Residues 10–49, and any negative residue, go
        /// to the default branch, which calls GenerateToeflEnglishItem. For example, step 57 gives
        /// 7, the local Written Expression item with key D, and step 63 gives 13, which is
        /// delegated. The locally built items ignore topic and mk, which matter only on the
        /// delegated path.
        /// </summary>
        private static string GenerateToeflIndonesianItem(int nomor, int step, string topic, string mk, int poin)
        {
            // Built in the same way as the general generator: AppendLine for the instruction,
            // sentence and options, then Append for the final key line.
            StringBuilder sb = new StringBuilder();
            // The 50-step cycle has ten fixed local templates. Within any run of 50 consecutive
            // non-negative steps, exactly ten items come from this method and forty are delegated.
            switch (step % 50)
            {
                case 0:
                    // The instruction line carries nomor and poin. Each item's point value is
                    // shown in parentheses as "(N poin)", the Indonesian counterpart of the
                    // English "points" label.
                    sb.AppendLine(nomor + ". Pilihlah kata atau frasa yang paling tepat untuk melengkapi kalimat berikut: (" + poin + " poin)");
                    // The item sentence follows on its own indented line. The blank is shown as
                    // underscores, and options A–E follow as further indented lines.
                    sb.AppendLine("   Rarely ________ more than fifty miles from the coast before the advent of the railway.");
                    sb.AppendLine("   A. did industrial settlements expand");
                    sb.AppendLine("   B. industrial settlements expanded");
                    sb.AppendLine("   C. was expanding industrial settlements");
                    sb.AppendLine("   D. expanding industrial settlements");
                    sb.AppendLine("   E. had industrial settlements been expand");
                    // The key line holds the correct letter, then a parenthetical grammar
                    // explanation in Indonesian. Here the explanation is negative-adverb inversion
                    // with "did".
                    sb.Append("   *Kunci Jawaban: A (Kaidah inversi: kata keterangan negatif 'Rarely' di awal kalimat mewajibkan pembalikan posisi auxiliary 'did' + subjek + kata kerja dasar)");
                    break;
                case 1:
                    sb.AppendLine(nomor + ". Pilihlah kata atau frasa yang paling tepat untuk melengkapi kalimat berikut: (" + poin + " poin)");
                    // The sentence opens with the blank. The options contrast a past participle, a
                    // present participle, a malformed perfect, an infinitive and a full clause,
                    // and the key is A.
                    sb.AppendLine("   ________ by unexpected seismic tremors during the late Pleistocene era, ancient geothermal fissures altered regional aquifer distributions.");
                    sb.AppendLine("   A. Fractured");
                    sb.AppendLine("   B. Fracturing");
                    sb.AppendLine("   C. Having fracture");
                    sb.AppendLine("   D. To fracture");
                    sb.AppendLine("   E. They were fractured");
                    sb.Append("   *Kunci Jawaban: A (Partisip lampau 'Fractured' berfungsi sebagai reduced adverbial clause pasif yang menerangkan 'geothermal fissures')");
                    break;
                case 2:
                    sb.AppendLine(nomor + ". Pilihlah pelengkap kalimat yang memenuhi kaidah paralelisme berikut: (" + poin + " poin)");
                    // Testing the neither…nor pairing needs the blank to complete a second
                    // adjective phrase parallel to "toxic to human epithelial cells". Option A is
                    // the only choice that does this.
                    sb.AppendLine("   The clinical researchers observed that the synthetic compound was neither toxic to human epithelial cells ________ .");
                    sb.AppendLine("   A. nor detrimental to surrounding healthy tissue");
                    sb.AppendLine("   B. or damaging surrounding healthy tissue");
                    sb.AppendLine("   C. and it did not harm surrounding tissue");
                    sb.AppendLine("   D. nor surrounding tissue was harmed");
                    sb.AppendLine("   E. but also completely harmless to surrounding tissue");
                    sb.Append("   *Kunci Jawaban: A (Konjungsi korelatif 'neither' berpasangan dengan 'nor' dan menuntut kesetaraan frasa adjektiva)");
                    break;
                case 3:
                    sb.AppendLine(nomor + ". Pilihlah bentuk kata kerja yang memenuhi keselarasan Subject-Verb Agreement: (" + poin + " poin)");
                    // The long prepositional phrase between the subject and the blank is the trap.
                    // The verb must agree with the singular head noun, not with the plural nouns
                    // nearer the blank.
                    sb.AppendLine("   The sudden proliferation of automated algorithms across international financial clearinghouses ________ an acute systemic challenge for regulators.");
                    sb.AppendLine("   A. presents");
                    sb.AppendLine("   B. present");
                    sb.AppendLine("   C. are presenting");
                    sb.AppendLine("   D. have presented");
                    sb.AppendLine("   E. having presented");
                    sb.Append("   *Kunci Jawaban: A (Subjek sejati kalimat adalah nomina tunggal 'proliferation', sehingga membutuhkan verba tunggal 'presents')");
                    break;
                case 4:
                    sb.AppendLine(nomor + ". Lengkapi kalimat pengandaian (inverted conditional) tipe 3 berikut: (" + poin + " poin)");
                    // An inverted third conditional drops "If" and starts with "Had", which is why
                    // the blank sits first in the sentence.
                    sb.AppendLine("   ________ the parliamentary oversight panel discovered the accounting irregularities earlier, the merger would have been cancelled.");
                    sb.AppendLine("   A. Had");
                    sb.AppendLine("   B. If had");
                    sb.AppendLine("   C. Should");
                    sb.AppendLine("   D. Were");
                    sb.AppendLine("   E. Would have");
                    sb.Append("   *Kunci Jawaban: A (Pola inversi conditional tipe 3 menghilangkan 'If' dan membalik menjadi 'Had + Subjek + Verb 3')");
                    break;
                case 5:
                    sb.AppendLine(nomor + ". Lengkapi kalimat dengan modus subjungtif (subjunctive mood) yang tepat: (" + poin + " poin)");
                    // A "mandate that" clause takes the bare verb form even with a singular
                    // subject. That is why option A, "align", is keyed over "aligns".
                    sb.AppendLine("   The international accreditation standards mandate that every academic department ________ its syllabus design to OBE competencies.");
                    sb.AppendLine("   A. align");
                    sb.AppendLine("   B. aligns");
                    sb.AppendLine("   C. aligned");
                    sb.AppendLine("   D. must align");
                    sb.AppendLine("   E. is aligning");
                    sb.Append("   *Kunci Jawaban: A (Klausa subjungtif setelah kata kerja 'mandate that' menggunakan kata kerja bentuk dasar/bare infinitive 'align')");
                    break;
                case 6:
                    sb.AppendLine(nomor + ". Pilihlah frasa aposisi (appositive phrase) yang tepat untuk melengkapi subjek kalimat: (" + poin + " poin)");
                    // An appositive noun phrase fills the slot before the comma. The other options
                    // either form a full clause or start a subordinate clause, so they cannot
                    // precede the subject.
                    sb.AppendLine("   ________ , Mount Semeru is an active composite stratovolcano situated in East Java.");
                    sb.AppendLine("   A. The highest peak on the island of Java");
                    sb.AppendLine("   B. It is the highest peak on Java island");
                    sb.AppendLine("   C. Because the highest peak on Java");
                    sb.AppendLine("   D. Where the highest peak on Java island");
                    sb.AppendLine("   E. That the highest peak on Java");
                    sb.Append("   *Kunci Jawaban: A (Frasa benda 'The highest peak on the island of Java' berfungsi sebagai aposisi yang mendahului subjek 'Mount Semeru')");
                    break;
                case 7:
                    // The Written Expression items put lettered markers (A)–(D) into the sentence
                    // beside the words under test. The options repeat those words, and option E is
                    // a no-error choice. Unlike the items above, these keys are not A: case 7 is
                    // D, case 8 is B and case 9 is C.
                    sb.AppendLine(nomor + ". Written Expression: Identifikasi SATU pilihan kata/frasa yang salah secara gramatikal: (" + poin + " poin)");
                    // The error is agreement across the participial phrase. The plural "artifacts"
                    // needs "exhibit", so the marked word at D is the key.
                    sb.AppendLine("   The historical artifacts (A) recently unearthed (B) in the subterranean cavern (C) exhibits (D) distinctive Neolithic craftsmanship.");
                    sb.AppendLine("   A. historical");
                    sb.AppendLine("   B. recently");
                    sb.AppendLine("   C. subterranean");
                    sb.AppendLine("   D. exhibits");
                    sb.AppendLine("   E. (Tidak ada kesalahan)");
                    sb.Append("   *Kunci Jawaban: D (Kesalahan subject-verb agreement: subjek jamak 'artifacts' membutuhkan verba jamak 'exhibit', bukan 'exhibits')");
                    break;
                case 8:
                    sb.AppendLine(nomor + ". Written Expression: Identifikasi SATU pilihan kata/frasa yang salah secara gramatikal: (" + poin + " poin)");
                    // Marker (B) follows "remarkable" and (C) follows "accurate", but options A–D
                    // list the words themselves. Option B, "accurate", is keyed as the wrong word
                    // form, and the key names "accuracy" as the form expected after "with".
                    sb.AppendLine("   Advanced algorithmic simulations have enabled meteorologists to forecast severe typhoons with (A) remarkable (B) accurate and (C) unprecedented precision (D).");
                    sb.AppendLine("   A. remarkable");
                    sb.AppendLine("   B. accurate");
                    sb.AppendLine("   C. unprecedented");
                    sb.AppendLine("   D. precision");
                    sb.AppendLine("   E. (Tidak ada kesalahan)");
                    sb.Append("   *Kunci Jawaban: B (Kesalahan bentuk kata/word form: adjektiva 'accurate' seharusnya berupa kata benda 'accuracy' setelah preposisi 'with')");
                    break;
                case 9:
                    sb.AppendLine(nomor + ". Written Expression: Identifikasi SATU pilihan kata/frasa yang salah secara gramatikal: (" + poin + " poin)");
                    // The key needs "modernize" to match the bare-verb series "expand" and
                    // "upgrade". Option C, "modernizing", is therefore the error.
                    sb.AppendLine("   The university board approved the strategic plan to expand (A) library resources, upgrade (B) campus network servers, and modernizing (C) laboratory facilities (D).");
                    sb.AppendLine("   A. expand");
                    sb.AppendLine("   B. upgrade");
                    sb.AppendLine("   C. modernizing");
                    sb.AppendLine("   D. laboratory");
                    sb.AppendLine("   E. (Tidak ada kesalahan)");
                    sb.Append("   *Kunci Jawaban: C (Kesalahan paralelisme: 'modernizing' harus berupa infinitif dasar 'modernize' agar setara dengan 'expand' dan 'upgrade')");
                    break;
                default:
                    // The original step is passed on, not step % 50. Whatever selection the
                    // delegate makes uses the full value, together with the same nomor, topic, mk
                    // and poin.
                    string enItem = GenerateToeflEnglishItem(nomor, step, topic, mk, poin);
                    // Only the exact, case-sensitive text "*Answer Key:" is replaced with the
                    // Indonesian label. Text without that marker is returned unchanged. This
                    // branch returns directly, so the TrimEnd below never runs on delegated
                    // output.
                    return enItem.Replace("*Answer Key:", "*Kunci Jawaban:");
            }
            // Applies only to the ten locally built templates. As in the general generator, the
            // text already ends with the key line's closing parenthesis.
            return sb.ToString().TrimEnd();
        }
    }
}
