using System.Linq;
using RpsObeGenerator;
using Xunit;

namespace RpsObe.Tests
{
    public class ExamRulesTests
    {
        static NaskahSoalData Paper(string bentuk)
        {
            var rps = new RpsData();
            AiEngine.LoadPreset("Informatika / Pemrograman Web", rps);
            return SoalAiEngine.GenerateNaskahSoal(rps, "Ujian Tengah Semester (UTS)", "Senin", "08.00", "Closed Book", bentuk);
        }

        // The mixed label also names "Pilihan Ganda": it must still reach the mixed builder,
        // while the plain multiple-choice label stays multiple choice only.
        [Fact]
        public void CampuranPaperHoldsMultipleChoiceAndEssayParts()
        {
            NaskahSoalData mixed = Paper("Campuran (Pilihan Ganda + Esai)");
            Assert.StartsWith("BAGIAN I - PILIHAN GANDA", mixed.SoalList[0].NarasiPengantar);
            Assert.Contains(mixed.SoalList, s => s.NarasiPengantar.StartsWith("BAGIAN II - ESAI"));

            NaskahSoalData pg = Paper("Pilihan Ganda (Multiple Choice)");
            Assert.DoesNotContain(pg.SoalList, s => (s.NarasiPengantar ?? "").Contains("ESAI"));
        }

        // A non-language course whose name or CPMK text holds "structure", "bahasa pemrograman"
        // or "standar" must get no grammar or TOEFL items (null keeps the preset's name).
        [Theory]
        [InlineData("Data Structures", "Campuran (Pilihan Ganda + Esai)", "Indonesia")]
        [InlineData("Bahasa Pemrograman", "Esai / Uraian Analitis (OBE)", "Indonesia")]
        [InlineData(null, "Esai / Uraian Analitis (OBE)", "English")]
        public void InformaticsCourseGetsNoLanguageItems(string namaMk, string bentuk, string bahasa)
        {
            var rps = new RpsData();
            AiEngine.LoadPreset("Informatika / Pemrograman Web", rps);
            if (namaMk != null) rps.NamaMK = namaMk;
            NaskahSoalData paper = SoalAiEngine.GenerateNaskahSoal(rps, "Ujian Tengah Semester (UTS)", "Senin", "08.00", "Closed Book", bentuk, "Sedang", bahasa, false, null, null);
            string text = new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(paper);
            Assert.DoesNotContain("TOEFL", text);
            Assert.DoesNotContain("intaksis", text);
        }

        // The chat chips for the medium and the hard level.
        [Theory]
        [InlineData("Ubah tingkat kesulitan ke Sedang standar C3-C4", "Sedang (Standar C3-C4)")]
        [InlineData("Ubah tingkat kesulitan ke Sulit HOTS C4-C6", "Sulit (HOTS C4-C6)")]
        public void ChatLevelChipSetsTheLevelItNames(string message, string level)
        {
            SoalChatCommandResult result = SoalChatAssistant.ProcessUserMessage(message, "Bahasa Indonesia", "Esai / Uraian Analitis (OBE)", "Mudah (Dasar C1-C2)", 5, "Ujian Tengah Semester (UTS)");
            Assert.Equal(level, result.NewLevel);
        }
    }
}
