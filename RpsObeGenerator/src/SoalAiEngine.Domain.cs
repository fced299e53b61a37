/*
 * Picks the question generator for a course's academic domain and passes the same question item
 * and settings to it unchanged, so the chosen generator fills in the item. The language domain is
 * split once more by matching keywords in the course name.
 */
using System;

namespace RpsObeGenerator
{
    /// <summary>
    /// Each value chooses a branch in GenerateDomainSoalContent; General and Engineering have no
    /// case of their own and both reach the default branch.
    /// </summary>
    public enum AcademicDomain
    {
        General,
        Informatics,
        Engineering,
        BusinessEconomics,
        LawSocial,
        Education,
        HealthMedical,
        LiteratureLanguage
    }

    public static partial class SoalAiEngine
    {
        private static void GenerateDomainSoalContent(SoalItem soal, int index, string namaMk, CpmkItem cpmk, AcademicDomain domain, StudiKasusItem kasus, int subCount, int totalPoin, RpsData rps, bool isUas, string levelSoal, bool isEnglish)
        {
            switch (domain)
            {
                case AcademicDomain.LiteratureLanguage:
                    // Route berdasarkan keyword mata kuliah agar Creative Writing/Sastra tidak jatuh ke soal Tata Bahasa generik.
                    string litName = (namaMk ?? "").ToLower();
                    // Lowercasing is needed because the pattern is lowercase and IsMatch is
                    // case-sensitive by default; any substring counts, so "Academic Writing"
                    // matches "writing" and takes the creative path.
                    bool isCreativeWriting = System.Text.RegularExpressions.Regex.IsMatch(litName, "(creative writing|writing|penulisan kreatif|sastra|literature|puisi|prosa|cerpen|fiksi|drama|skenario)");
                    if (isCreativeWriting)
                    {
                        GenerateLiteratureCreativeSoal(soal, index, namaMk, cpmk, kasus, subCount, totalPoin, rps, isUas, levelSoal, isEnglish);
                    }
                    else
                    {
                        GenerateGrammarLinguisticsSoal(soal, index, namaMk, cpmk, kasus, subCount, totalPoin, rps, isUas, levelSoal, isEnglish);
                    }
                    break;
                case AcademicDomain.BusinessEconomics:
                    GenerateBusinessEconomicsSoal(soal, index, namaMk, cpmk, kasus, subCount, totalPoin, rps, isUas, levelSoal, isEnglish);
                    break;
                case AcademicDomain.LawSocial:
                    GenerateLawSocialSoal(soal, index, namaMk, cpmk, kasus, subCount, totalPoin, rps, isUas, levelSoal, isEnglish);
                    break;
                case AcademicDomain.Education:
                    GenerateEducationSoal(soal, index, namaMk, cpmk, kasus, subCount, totalPoin, rps, isUas, levelSoal, isEnglish);
                    break;
                case AcademicDomain.Informatics:
                    GenerateInformaticsSoal(soal, index, namaMk, cpmk, kasus, subCount, totalPoin, rps, isUas, levelSoal, isEnglish);
                    break;
                case AcademicDomain.HealthMedical:
                    GenerateHealthMedicalSoal(soal, index, namaMk, cpmk, kasus, subCount, totalPoin, rps, isUas, levelSoal, isEnglish);
                    break;
                default:
                    // Also catches any integer cast to AcademicDomain that is not a defined value.
                    GenerateEngineeringGeneralSoal(soal, index, namaMk, cpmk, kasus, subCount, totalPoin, rps, isUas, levelSoal, isEnglish);
                    break;
            }
        }
    }
}
