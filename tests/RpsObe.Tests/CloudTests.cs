using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using RpsObeGenerator;
using Xunit;

namespace RpsObe.Tests
{
    // Starts the stand-in server (stubs/StubServer.cs) in this process on a free port and points the
    // program's three addresses at it through their environment settings.
    public class StubFixture : IDisposable
    {
        static readonly string[] Settings = { "RPS_OBE_SNIFOX_URL", "RPS_OBE_GEMINI_URL", "RPS_OBE_LICENSE_URL" };
        readonly HttpListener _listener;

        public StubFixture()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _listener = RpsObeStubs.StubServer.Start(port);
            foreach (string name in Settings) Environment.SetEnvironmentVariable(name, "http://127.0.0.1:" + port);
        }

        public void Dispose()
        {
            foreach (string name in Settings) Environment.SetEnvironmentVariable(name, null);
            _listener.Close();
        }
    }

    public class CloudTests : IClassFixture<StubFixture>
    {
        // The model id as the handlers take it: the first word of the combo item.
        const string Model = "google/gemini-3.7-flash";

        static RpsData Course()
        {
            return new RpsData
            {
                NamaMK = "Kimia Analitik", BobotSKS = 3, Semester = 2, TargetJumlahTugas = 3,
                CpmkList = new List<CpmkItem> { new CpmkItem("CPMK 1", "Mampu menganalisis sampel kimia", "CPL 01"), new CpmkItem("CPMK 2", "Mampu merancang prosedur titrasi", "CPL 02") }
            };
        }

        // BtnCallGemini_Click: prompt, online call (the key picks the endpoint), reply applied to the plan.
        [Theory]
        [InlineData("AIzaTestKey")]
        [InlineData("snfx-test-key")]
        public void RpsComesFromOnlineAi(string key)
        {
            RpsData rps = Course();
            string reply = AiEngine.CallGeminiApi(key, Model, AiEngine.BuildPromptForCourse(rps));
            Assert.True(AiEngine.ParseAndApplyAiResponse(reply, rps));
            Assert.Equal("Kimia Analitik minggu 2: CPMK 2 - Mampu merancang prosedur titrasi [U1]", rps.MingguList[1].MateriPustaka);
            Assert.Equal(new[] { "CPMK 1", "CPMK 2", "CPMK 1" }, rps.TugasList.ConvertAll(t => t.Cpmk));
            Assert.Equal("Tugas 2 Kimia Analitik: Proyek Terapan (PjBL) CPMK 2", rps.TugasList[1].Judul);
            Assert.Contains(rps.RubrikList, r => r.Kategori == "TUGAS III" && r.Cpmk == "CPMK 1");
        }

        // BtnGenerateSoalAi_Click with Online selected: the paper's questions and case tables come from the reply.
        [Fact]
        public void ExamPaperComesFromOnlineAi()
        {
            NaskahSoalData naskah = SoalAiEngine.GenerateNaskahSoal(Course(), "UTS", "Senin", "08.00", "Closed Book",
                "Esai / Uraian Analitis (OBE)", "Sedang", "Bahasa Indonesia", 5, true, "AIzaTestKey", Model, null);
            Assert.Equal("STUDI KASUS: Penerapan Kimia Analitik di lapangan", naskah.StudiKasus.Judul);
            Assert.Equal(2, naskah.StudiKasus.Tabel2Rows.Count);
            Assert.Equal(new[] { "CPMK 1", "CPMK 2" }, naskah.SoalList.ConvertAll(s => s.IdCpmk));
            Assert.Equal("Analisislah masalah pada Mampu merancang prosedur titrasi (CPMK 2) dalam Kimia Analitik! (12 poin)", naskah.SoalList[1].ButirPertanyaan[2]);
        }

        // TambahSoalDialog's AI button: GenerateCustomSoalCluster with the cloud on.
        [Fact]
        public void AddQuestionDialogItemsComeFromOnlineAi()
        {
            RpsData rps = Course();
            SoalItem soal = SoalAiEngine.GenerateCustomSoalCluster(rps, "Pilihan Ganda (Multiple Choice)", rps.CpmkList[1], 3, 6, 2, 20, true, "snfx-test-key", Model);
            Assert.Equal(2, soal.ButirPertanyaan.Count);
            Assert.StartsWith("7. Terapkan prosedur Mampu merancang prosedur titrasi (CPMK 2) dalam Kimia Analitik! (10 poin)", soal.ButirPertanyaan[1]);
            Assert.EndsWith("*Kunci Jawaban: B (sesuai CPMK 2)", soal.ButirPertanyaan[1]);
        }

        // LicenseDialog's activate button: the server's refusal is returned and the program stays locked.
        [Fact]
        public void LicenceActivationIsRefused()
        {
            ActivationResult result = LicenseManager.Activate("RPS-TEST-0000");
            Assert.False(result.Success);
            Assert.Contains("\"RPS-TEST-0000\" ditolak", result.Message);
            Assert.Equal(LicenseStatus.TrialExpired, LicenseManager.Status);
            Assert.False(LicenseManager.CanUseFullFeatures());
        }
    }
}
