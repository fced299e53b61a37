/*
 * Builds one fixed multiple-choice item on creative writing craft, picked from a bank of
 * twenty-five by the remainder of the step value divided by 25. The same step always yields the
 * same text, and the bank repeats every twenty-five steps. Only the item number and point value
 * are inserted; all other text is constant. The result is one string: a numbered stem line, five
 * options lettered A to E and indented three spaces, and a closing "*Answer Key:" line naming the
 * correct letter with a short rationale. The method uses only a local builder, so it keeps no
 * state between calls.
 */
using System;
using System.IO.Compression;
using System.Text;

namespace RpsObeGenerator
{
    public static partial class SoalAiEngine
    {
        /// <summary>
        /// Returns the finished item text for one step. nomor is printed at the very start of the
        /// stem, followed by a period, and poin inside "(... points)" at the end of the stem, both
        /// through interpolation. For example, nomor 7 and poin 4 give a stem starting "7." and
        /// ending "(4 points)". Neither value is checked, so zero or negative numbers are printed
        /// as they are.
        /// </summary>
        private static string GenerateCreativeEnglishItem(int nomor, int step, string topic, string mk, int poin)
        {
            // A new builder is made for each call. Every branch appends exactly seven lines in the
            // same order (stem, options A to E, answer key), so all items share one layout.
            StringBuilder sb = new StringBuilder();
            // In C# the remainder keeps the dividend's sign. Step 26 gives 1 and reaches case 1,
            // and step 49 gives 24 and falls to default. Step -25 gives 0 and reaches case 0. Any
            // other negative step, such as -3, gives -3, which matches no case and also falls to
            // default.
            switch (step % 25)
            {
                // Steps 0, 25 and 50 all land here and produce identical text, apart from the
                // inserted number and points.
                case 0:
                    // AppendLine ends each line with Environment.NewLine, so the line separator
                    // follows the platform running the code.
                    sb.AppendLine($"{nomor}. In creative writing craft, the fundamental distinction between dramatic showing and summary exposition (telling) is that ... ({poin} points)");
                    sb.AppendLine("   A. Showing immerses readers in concrete sensory action and character behavior, whereas telling merely reports factual summaries abstractly.");
                    sb.AppendLine("   B. Showing is restricted to dialogue lines, whereas telling is used throughout setting descriptions.");
                    sb.AppendLine("   C. Telling invariably generates deeper emotional catharsis than dramatic showing.");
                    sb.AppendLine("   D. Showing limits reader imagination by presenting excessively specific physical details.");
                    sb.AppendLine("   E. Telling is the exclusive literary method for conveying character trauma and backstory.");
                    // The key line uses Append rather than AppendLine, so the item ends without a
                    // trailing line break. Joining several items therefore needs its own separator
                    // between them.
                    sb.Append("   *Answer Key: A (Essential craft principle of Show Don't Tell in creative writing)");
                    break;
                // Steps 1, 26 and 51 land here. Cases 1 to 3 and 5 to 8 have key B, and every
                // other branch has key A. The letter in the key line must therefore move together
                // with the correct option's text if the options are reordered.
                case 1:
                    sb.AppendLine($"{nomor}. Within dramatic narrative structure (Three-Act / Freytag's Pyramid), the primary structural function of the inciting incident is to ... ({poin} points)");
                    sb.AppendLine("   A. Resolve all psychological character conflicts prior to the dramatic climax.");
                    sb.AppendLine("   B. Disrupt the protagonist's status quo and compel them into an irreversible journey or moral choice.");
                    sb.AppendLine("   C. Detail the complete chronological genealogy and family background of the protagonist.");
                    sb.AppendLine("   D. Lower narrative tension so that the pace moves at a leisurely expository tempo.");
                    sb.AppendLine("   E. Introduce peripheral background characters who carry no connection to the central plot.");
                    sb.Append("   *Answer Key: B (Structural role of inciting incident as the catalyst for the narrative arc)");
                    break;
                // Steps 2, 27 and 52 land here. The key is B, and option A states the exact
                // opposite of B, so the pair brackets the concept being tested.
                case 2:
                    sb.AppendLine($"{nomor}. The hallmark of authentic, multi-layered literary dialogue endowed with subtext is that ... ({poin} points)");
                    sb.AppendLine("   A. Characters overtly declare every thought, emotion, and motive without concealment.");
                    sb.AppendLine("   B. A palpable divergence exists between the literal words spoken and the covert psychological motives felt.");
                    sb.AppendLine("   C. Dialogue exchanges are heavily laden with extensive factual backstory explanations (info-dumping).");
                    sb.AppendLine("   D. All characters share identical diction, syntax, and speech cadences.");
                    sb.AppendLine("   E. Lines are delivered without physical body language beats or environmental interactions.");
                    sb.Append("   *Answer Key: B (Concept of subtext: unspoken desires and tension beneath surface dialogue)");
                    break;
                // Steps 3, 28 and 53 land here. The key is B, the last of the first run of B-keyed
                // items before case 4 returns to A.
                case 3:
                    sb.AppendLine($"{nomor}. The core narrative flaw resulting from accidental 'head-hopping' (uncontrolled POV shifting within one scene) is ... ({poin} points)");
                    sb.AppendLine("   A. Enriched reader empathy and dramatically heightened scene stakes.");
                    sb.AppendLine("   B. Blurring psychological focus and dissolving reader intimacy with the viewpoint protagonist.");
                    sb.AppendLine("   C. Prematurely accelerating the story toward an unresolved climax.");
                    sb.AppendLine("   D. Forcing the narrative into a retrospective flashback structure.");
                    sb.AppendLine("   E. Discarding all thematic motifs established in earlier chapters.");
                    sb.Append("   *Answer Key: B (Psychic distance and narrator integrity in point-of-view management)");
                    break;
                // Steps 4, 29 and 54 land here. The key is A: only A defines both terms correctly
                // in one sentence, while each distractor misassigns or conflates them.
                case 4:
                    sb.AppendLine($"{nomor}. In character development, the vital craft distinction between a character's 'Want' and their 'Need' is ... ({poin} points)");
                    sb.AppendLine("   A. Want is their conscious external goal, whereas Need is their unconscious internal psychological growth.");
                    sb.AppendLine("   B. Want is determined by the antagonist, whereas Need is determined by the narrator.");
                    sb.AppendLine("   C. Want and Need are identical terms for a character's financial desires.");
                    sb.AppendLine("   D. Need must always be fulfilled before the inciting incident takes place.");
                    sb.AppendLine("   E. Want is only relevant in speculative fiction, not contemporary realism.");
                    sb.Append("   *Answer Key: A (Character arc mechanics: external objective vs internal emotional truth)");
                    break;
                // Steps 5, 30 and 55 land here. The key is B, which starts the second run of B
                // keys that lasts through case 8.
                case 5:
                    sb.AppendLine($"{nomor}. In narrative pacing, the interplay between 'Scene' and 'Sequel' operates by ... ({poin} points)");
                    sb.AppendLine("   A. Scene providing continuous backstory exposition, while Sequel contains character deaths.");
                    sb.AppendLine("   B. Alternating between dramatic conflict/crisis (Scene) and character reflection/decision (Sequel).");
                    sb.AppendLine("   C. Ensuring that every chapter concludes with an identical cliffhanger.");
                    sb.AppendLine("   D. Replacing all dialogue sequences with lyrical poetic interludes.");
                    sb.AppendLine("   E. Halting character agency to deliver historical lectures to the reader.");
                    sb.Append("   *Answer Key: B (Swain's narrative rhythm: Scene action followed by Sequel reflection)");
                    break;
                // Steps 6, 31 and 56 land here. The key is B. Option A is the extreme form of B,
                // dropping conventions entirely instead of twisting them, which makes it the
                // near-miss distractor.
                case 6:
                    sb.AppendLine($"{nomor}. When an author deploys 'trope subversion' in genre storytelling, their strategic craft objective is to ... ({poin} points)");
                    sb.AppendLine("   A. Disregard all genre conventions so that the story is completely unrecognizable.");
                    sb.AppendLine("   B. Set up familiar genre expectations only to twist them meaningfully, surprising readers while fulfilling emotional promises.");
                    sb.AppendLine("   C. Copy established bestselling formulas verbatim without alteration.");
                    sb.AppendLine("   D. Remove all conflict from the middle portion of the narrative.");
                    sb.AppendLine("   E. Guarantee that every protagonist ends the story in despair.");
                    sb.Append("   *Answer Key: B (Strategic craft subversion of cliches to produce fresh, resonant literature)");
                    break;
                // Steps 7, 32 and 57 land here. The key is B. The stem ends in "involves ...", so
                // every option is a gerund phrase that completes that sentence.
                case 7:
                    sb.AppendLine($"{nomor}. In descriptive craft, using an 'objective correlative' involves ... ({poin} points)");
                    sb.AppendLine("   A. Directly naming emotional states with clinical diagnostic terminology.");
                    sb.AppendLine("   B. Expressing an emotional reality through a curated sequence of concrete objects, situations, and physical events.");
                    sb.AppendLine("   C. Omitting all sensory details so readers must invent the environment entirely.");
                    sb.AppendLine("   D. Repeating a character's name at the start of every sentence.");
                    sb.AppendLine("   E. Writing exclusively in rhymed iambic pentameter.");
                    sb.Append("   *Answer Key: B (T.S. Eliot's objective correlative: evoking emotion through tangible objects and events)");
                    break;
                // Steps 8, 33 and 58 land here. The key is B, the last B-keyed item; from case 9
                // through default every key is A.
                case 8:
                    sb.AppendLine($"{nomor}. An Author's Craft Statement serves primarily to ... ({poin} points)");
                    sb.AppendLine("   A. Defend typos and grammatical mistakes as intentional avant-garde art.");
                    sb.AppendLine("   B. Articulate the aesthetic philosophy, deliberate craft choices, and thematic vision behind a creative manuscript.");
                    sb.AppendLine("   C. Provide a commercial sales pitch targeted solely at marketing distributors.");
                    sb.AppendLine("   D. Transcribe raw conversation transcripts without editorial synthesis.");
                    sb.AppendLine("   E. Replace the necessity of writing the actual literary manuscript.");
                    sb.Append("   *Answer Key: B (Critical reflexivity: articulating deliberate aesthetic and thematic architecture)");
                    break;
                // Steps 9, 34 and 59 land here. The key is A. Option B describes small-scale
                // correction, the opposite scale from the macro-level answer in A.
                case 9:
                    sb.AppendLine($"{nomor}. In developmental editing, the primary focus of an editorial audit is ... ({poin} points)");
                    sb.AppendLine("   A. Macro-level narrative cohesion, plot pacing, character agency, and thematic resonance.");
                    sb.AppendLine("   B. Correcting minor punctuation errors, spelling anomalies, and typography fonts.");
                    sb.AppendLine("   C. Designing the graphic illustrations for the front cover jacket.");
                    sb.AppendLine("   D. Setting the retail price and distribution channels across bookstores.");
                    sb.AppendLine("   E. Eliminating all dialogue scenes to reduce manuscript printing costs.");
                    sb.Append("   *Answer Key: A (Scope of developmental editing: overarching macro-structural integrity)");
                    break;
                // Steps 10, 35 and 60 land here. The key is A, as in every remaining branch.
                case 10:
                    sb.AppendLine($"{nomor}. In literary fiction, an 'unreliable narrator' enhances the reading experience by ... ({poin} points)");
                    sb.AppendLine("   A. Compelling readers to interrogate discrepancies between the narrator's subjective claims and textual evidence.");
                    sb.AppendLine("   B. Guaranteeing that all events described in the narrative are literally accurate.");
                    sb.AppendLine("   C. Providing encyclopedic factual footnotes at the bottom of every page.");
                    sb.AppendLine("   D. Refusing to have any personal psychological investment in the story.");
                    sb.AppendLine("   E. Switching grammatical person from first to third person every paragraph.");
                    sb.Append("   *Answer Key: A (Unreliable narration forces interpretive engagement with psychic bias)");
                    break;
                // Steps 11, 36 and 61 land here. The key is A. Option B, revealing the climax
                // outright, is the direct inverse of A's subtle placement.
                case 11:
                    sb.AppendLine($"{nomor}. 'Foreshadowing' is deployed most effectively when it ... ({poin} points)");
                    sb.AppendLine("   A. Plants subtle narrative seeds that feel natural in context but gain profound inevitability in retrospect.");
                    sb.AppendLine("   B. Explicitly reveals the final climax in chapter one to eliminate suspense.");
                    sb.AppendLine("   C. Confuses readers with irrelevant red herrings that lead nowhere.");
                    sb.AppendLine("   D. Uses heavy-handed prophetic dreams before every plot turn.");
                    sb.AppendLine("   E. Replaces character conflict with authorial commentary.");
                    sb.Append("   *Answer Key: A (Effective foreshadowing integrates narrative inevitability with subtle organic placement)");
                    break;
                // Steps 12, 37 and 62 land here. The key is A. Options B to E all delay or
                // misplace the opening, so A is the only choice that begins amid action.
                case 12:
                    sb.AppendLine($"{nomor}. The technique of 'in media res' involves beginning a story ... ({poin} points)");
                    sb.AppendLine("   A. In the midst of acute crisis or action, delaying expository setup until interest is established.");
                    sb.AppendLine("   B. With twenty pages of biographical exposition before any action occurs.");
                    sb.AppendLine("   C. At the historical birth of the protagonist's grandparents.");
                    sb.AppendLine("   D. With a philosophical dictionary definition of the story's theme.");
                    sb.AppendLine("   E. Only after the resolution has completely unfolded.");
                    sb.Append("   *Answer Key: A (In media res launches directly into escalating narrative momentum)");
                    break;
                // Steps 13, 38 and 63 land here. The key is A. Distractors B, D and E read
                // "distance" literally as space or time, which is what makes them wrong.
                case 13:
                    sb.AppendLine($"{nomor}. 'Psychic distance' in narrative craft refers to ... ({poin} points)");
                    sb.AppendLine("   A. The degree of intimacy or detachment between the reader and the protagonist's interior thoughts.");
                    sb.AppendLine("   B. The geographical distance between two fictional cities in fantasy worldbuilding.");
                    sb.AppendLine("   C. The number of dialogue lines exchanged between two characters.");
                    sb.AppendLine("   D. The length of time between manuscript drafting and final publication.");
                    sb.AppendLine("   E. The physical distance between the writer's desk and the bookshelf.");
                    sb.Append("   *Answer Key: A (Gardner's psychic distance measures emotional and psychological proximity to character)");
                    break;
                // Steps 14, 39 and 64 land here. The key is A. The key line's rationale restates
                // the rule as removing non-functional elements, the converse of option A's
                // wording.
                case 14:
                    sb.AppendLine($"{nomor}. A 'Chekhov's Gun' principle in dramatic plotting mandates that ... ({poin} points)");
                    sb.AppendLine("   A. Every narrative element introduced must serve an indispensable function in the overarching drama.");
                    sb.AppendLine("   B. Every character must carry a physical weapon during climactic confrontation scenes.");
                    sb.AppendLine("   C. The resolution must occur within a twenty-four-hour time frame.");
                    sb.AppendLine("   D. Narratives must strictly follow chronological order without flashbacks.");
                    sb.AppendLine("   E. Stories must take place exclusively in Russian historical settings.");
                    sb.Append("   *Answer Key: A (Chekhov's principle: non-functional narrative elements must be eliminated)");
                    break;
                // Steps 15, 40 and 65 land here. The key is A. Distractors B and C replace
                // rhythmic variation with a fixed mechanical rule.
                case 15:
                    sb.AppendLine($"{nomor}. In poetic meter and prose rhythm, 'cadence' is created primarily through ... ({poin} points)");
                    sb.AppendLine("   A. The modulation of stressed and unstressed syllables and deliberate sentence length variation.");
                    sb.AppendLine("   B. Using only sentences that contain exactly seven words.");
                    sb.AppendLine("   C. Repeating the word 'and' as often as possible in each line.");
                    sb.AppendLine("   D. Avoiding all punctuation marks throughout the entire manuscript.");
                    sb.AppendLine("   E. Writing exclusively in passive grammatical constructions.");
                    sb.Append("   *Answer Key: A (Cadence arises from rhythmic modulation and syntactic variation in prose and verse)");
                    break;
                // Steps 16, 41 and 66 land here. The key is A. Option C, total agreement, is the
                // opposite of the contrast that defines the correct answer.
                case 16:
                    sb.AppendLine($"{nomor}. In character architecture, a 'foil' character serves fundamentally to ... ({poin} points)");
                    sb.AppendLine("   A. Highlight specific traits and moral dilemmas of another character through sharp contrast.");
                    sb.AppendLine("   B. Disappear from the story after the opening chapter without speaking.");
                    sb.AppendLine("   C. Agree with the protagonist on every ethical decision without dispute.");
                    sb.AppendLine("   D. Deliver exposition directly to the audience through fourth-wall breaks.");
                    sb.AppendLine("   E. Replace the role of the primary antagonist in act three.");
                    sb.Append("   *Answer Key: A (A literary foil illuminates key character attributes through meaningful contrast)");
                    break;
                // Steps 17, 42 and 67 land here. The key is A. Option B, resolving every conflict,
                // negates the unresolved question in A.
                case 17:
                    sb.AppendLine($"{nomor}. An effective 'cliffhanger' operates at the end of a narrative unit by ... ({poin} points)");
                    sb.AppendLine("   A. Posing an urgent, unresolved question or presenting a sudden revelation that escalates stakes.");
                    sb.AppendLine("   B. Resolving every conflict completely so that the reader feels finished.");
                    sb.AppendLine("   C. Summarizing all prior chapters in a bullet-point list.");
                    sb.AppendLine("   D. Introducing unrelated minor characters who have no impact on the story.");
                    sb.AppendLine("   E. Halting the prose to provide grammatical editing commentary.");
                    sb.Append("   *Answer Key: A (Cliffhangers sustain narrative tension by escalating unanswered dramatic stakes)");
                    break;
                // Steps 18, 43 and 68 land here. The key is A. Options B and D describe the
                // info-dump approach that A rejects by name.
                case 18:
                    sb.AppendLine($"{nomor}. The concept of 'worldbuilding' in speculative and literary fiction is strongest when ... ({poin} points)");
                    sb.AppendLine("   A. Cultural, geographical, and social systems are integrated organically through character conflict rather than info-dumps.");
                    sb.AppendLine("   B. The author includes a fifty-page glossary before chapter one.");
                    sb.AppendLine("   C. Every magical or technological rule is unexplained and arbitrary.");
                    sb.AppendLine("   D. Characters constantly discuss taxation laws without any personal stakes.");
                    sb.AppendLine("   E. The fictional world has no discernible logic or thematic connection to the story.");
                    sb.Append("   *Answer Key: A (Organic worldbuilding embeds environment directly into character action and stakes)");
                    break;
                // Steps 19, 44 and 69 land here. The key is A. Option B, loud and constant
                // conflict, is set against the subtle friction of A.
                case 19:
                    sb.AppendLine($"{nomor}. 'Micro-tension' within a calm, non-action scene is maintained by ... ({poin} points)");
                    sb.AppendLine("   A. Conflicting character agendas, sensory unease, and subtle unspoken hostility.");
                    sb.AppendLine("   B. Having characters shout at each other continuously without nuance.");
                    sb.AppendLine("   C. Describing wallpaper patterns for multiple paragraphs.");
                    sb.AppendLine("   D. Omitting all sensory details so that dialogue floats in empty space.");
                    sb.AppendLine("   E. Changing the font size every two lines.");
                    sb.Append("   *Answer Key: A (Maass' micro-tension: internal dissonance and friction present in every moment)");
                    break;
                // Steps 20, 45 and 70 land here. The key is A. The stem concerns nonfiction, so
                // option D, invented dialogue, works as a distractor rather than a technique.
                case 20:
                    sb.AppendLine($"{nomor}. In creative nonfiction / memoir, the 'double perspective' refers to ... ({poin} points)");
                    sb.AppendLine("   A. The interplay between the experiencing self (who lived the events) and the narrating self (who reflects from maturity).");
                    sb.AppendLine("   B. Having two authors write alternating sentences.");
                    sb.AppendLine("   C. Viewing every scene through physical mirrors placed across the setting.");
                    sb.AppendLine("   D. Fabricating fictional dialogue to sensationalize real events.");
                    sb.AppendLine("   E. Writing from the perspective of an animal observing the human subject.");
                    sb.Append("   *Answer Key: A (Memoir double perspective: experiencing narrator vs reflective retrospective narrator)");
                    break;
                // Steps 21, 46 and 71 land here. The key is A. The stem caps the form at 1,000
                // words, which option B contradicts with twenty pages.
                case 21:
                    sb.AppendLine($"{nomor}. In flash fiction (under 1,000 words), narrative impact depends crucially upon ... ({poin} points)");
                    sb.AppendLine("   A. Extreme economy of language, heightened subtext, and an emotionally resonant pivot or resonance.");
                    sb.AppendLine("   B. Packing an entire multi-generational epic into twenty rushed pages.");
                    sb.AppendLine("   C. Avoiding all character names and dialogue.");
                    sb.AppendLine("   D. Using complex academic jargon to sound profound.");
                    sb.AppendLine("   E. Ending every story with a character waking up from a dream.");
                    sb.Append("   *Answer Key: A (Flash fiction mastery: compression, evocative precision, and poignant resonance)");
                    break;
                // Steps 22, 47 and 72 land here. The key is A. Distractors C and D are also
                // recurring elements, but they lack the growing meaning that A requires.
                case 22:
                    sb.AppendLine($"{nomor}. A 'thematic motif' in a literary novel functions as ... ({poin} points)");
                    sb.AppendLine("   A. A recurring image, symbol, or phrase that subtly accrues deeper thematic significance across the narrative.");
                    sb.AppendLine("   B. An advertisement for upcoming books by the same author.");
                    sb.AppendLine("   C. A repetitive verbal tic that characters use to fill silence.");
                    sb.AppendLine("   D. A typographical symbol placed at the end of every sentence.");
                    sb.AppendLine("   E. A grammatical rule enforced by the publisher's house style.");
                    sb.Append("   *Answer Key: A (Motifs develop thematic depth through iterative symbolic recurrence)");
                    break;
                // Steps 23, 48 and 73 land here, the last explicit case. The key is A. The other
                // options tie flat and round to unrelated categories such as villain and hero.
                case 23:
                    sb.AppendLine($"{nomor}. The distinction between 'flat' and 'round' characters (E.M. Forster) is that ... ({poin} points)");
                    sb.AppendLine("   A. Flat characters are built around a single idea/trait, whereas round characters possess multifaceted psychology and capacity for surprise.");
                    sb.AppendLine("   B. Flat characters are villains, whereas round characters are heroes.");
                    sb.AppendLine("   C. Flat characters only appear in poetry, whereas round characters only appear in plays.");
                    sb.AppendLine("   D. Flat characters have long dialogue, whereas round characters speak in monosyllables.");
                    sb.AppendLine("   E. Round characters must die before the climax.");
                    sb.Append("   *Answer Key: A (Forster's character dichotomy: single-trait caricatures vs complex dynamic entities)");
                    break;
                // Catches remainder 24 (steps 24, 49 and 74) and every negative step not divisible
                // by 25, whose negative remainders such as -1 match no case. The key is A. Without
                // this branch, those steps would return an empty string.
                default:
                    sb.AppendLine($"{nomor}. In the revision process, 'line editing' specifically addresses ... ({poin} points)");
                    sb.AppendLine("   A. Sentence-level musicality, word choice precision, cadence, and tightening prose without altering overarching plot.");
                    sb.AppendLine("   B. Changing the protagonist's gender and deleting the middle third of the novel.");
                    sb.AppendLine("   C. Designing the typography and layout for the title page.");
                    sb.AppendLine("   D. Writing the marketing blurb for the back cover.");
                    sb.AppendLine("   E. Verifying copyright registrations with legal authorities.");
                    // As in every branch, the key line ends the item with no line break after it.
                    sb.Append("   *Answer Key: A (Line editing polishes stylistic flow, diction, and rhythm at the sentence level)");
                    break;
            }
            // Each key line already ends in ")" with no newline, so TrimEnd leaves these items
            // unchanged. It would strip a trailing line break only if a branch ended with
            // AppendLine.
            return sb.ToString().TrimEnd();
        }
    }
}
