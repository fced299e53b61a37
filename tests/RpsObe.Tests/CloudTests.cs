using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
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
            // Binding port 0 lets the system choose a free port. The probe is stopped so that
            // HttpListener can bind that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _listener = RpsObeStubs.StubServer.Start(port);
            // The addresses have no trailing slash, so a test can append a path such as "/prosa".
            foreach (string name in Settings) Environment.SetEnvironmentVariable(name, "http://127.0.0.1:" + port);
        }

        public void Dispose()
        {
            // Environment variables are process-wide, so they are cleared when the fixture ends.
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

        // Generate AI (RPS) with Online selected and a key hands over to BtnCallGemini_Click; the
        // key picks the endpoint, and the plan's weeks, tasks and rubrics come from the reply.
        [Theory]
        [InlineData("AIzaTestKey")]
        [InlineData("snfx-test-key")]
        public void RpsComesFromOnlineAi(string key)
        {
            using (var form = new MainForm())
            {
                form.Show();
                FormDriver.Get<TextBox>(form, "txtGeminiKey").Text = key;
                var shown = FormDriver.Answering(DialogResult.OK, () => FormDriver.Click(form, "BtnRunAi_Click"));
                Assert.StartsWith("Online AI Sukses", Assert.Single(shown));
                RpsData rps = FormDriver.Get<RpsData>(form, "_rps");
                Assert.Equal(rps.NamaMK + " minggu 2: " + rps.CpmkList[1].Kode + " - " + rps.CpmkList[1].Deskripsi + " [U1]", rps.MingguList[1].MateriPustaka);
                Assert.StartsWith("Tugas 2 " + rps.NamaMK + ": ", rps.TugasList[1].Judul);
                Assert.Contains(rps.RubrikList, r => r.Kategori == "TUGAS III");
                // The combo item holds nine characters before the task title, so stripping them
                // must leave exactly the title from the reply.
                Assert.Equal(rps.TugasList[1].Judul, ((ComboBox)FormDriver.Get<ComboBox>(form, "cmbTugasSelector")).Items[1].ToString().Substring(9));

                // A single space must count as no key, so the handler stops with its own prompt
                // before any call.
                FormDriver.Get<TextBox>(form, "txtGeminiKey").Text = " ";
                shown = FormDriver.Answering(DialogResult.OK, () => FormDriver.Click(form, "BtnCallGemini_Click"));
                Assert.StartsWith("API Key Diperlukan", Assert.Single(shown));
            }
        }

        // A failed call on the worker thread, or a reply that is not RPS data, comes out of the
        // progress dialog as the handler's own error message, and the plan keeps its weeks.
        [Fact]
        public void FailedOnlineCallEndsInTheHandlersMessage()
        {
            string address = Environment.GetEnvironmentVariable("RPS_OBE_GEMINI_URL");
            var prose = new HttpListener();
            prose.Prefixes.Add(address + "/prosa/");
            prose.Start();
            // This answers a single request only, which is enough because the prose address is
            // called once.
            prose.BeginGetContext(ar =>
            {
                HttpListenerContext ctx = prose.EndGetContext(ar);
                byte[] reply = Encoding.UTF8.GetBytes("{\"candidates\":[{\"content\":{\"parts\":[{\"text\":\"Maaf, RPS belum dapat saya susun.\"}]}}]}");
                ctx.Response.OutputStream.Write(reply, 0, reply.Length);
                ctx.Response.Close();
            }, null);
            try
            {
                // Nothing listens on port 1, so the first address fails to connect, while the
                // second answers 200 with prose that is not RPS JSON. Both must end in the same
                // message.
                foreach (string url in new[] { "http://127.0.0.1:1", address + "/prosa" })
                {
                    Environment.SetEnvironmentVariable("RPS_OBE_GEMINI_URL", url);
                    using (var form = new MainForm())
                    {
                        form.Show();
                        FormDriver.Get<TextBox>(form, "txtGeminiKey").Text = "AIzaTestKey";
                        string week = FormDriver.Get<RpsData>(form, "_rps").MingguList[1].MateriPustaka;
                        var shown = FormDriver.Answering(DialogResult.OK, () => FormDriver.Click(form, "BtnRunAi_Click"));
                        Assert.StartsWith("Online AI Error: Gagal memanggil Online AI API", Assert.Single(shown));
                        Assert.Equal(week, FormDriver.Get<RpsData>(form, "_rps").MingguList[1].MateriPustaka);
                    }
                }
            }
            finally
            {
                // The fixture's address is restored, because the environment is shared by every
                // test in the class.
                Environment.SetEnvironmentVariable("RPS_OBE_GEMINI_URL", address);
                prose.Close();
            }
        }

        // BtnGenerateSoalAi_Click with Online selected: the paper's questions and case tables come from the reply.
        [Fact]
        public void ExamPaperComesFromOnlineAi()
        {
            using (var form = new MainForm())
            {
                form.Show();
                FormDriver.Get<TextBox>(form, "txtGeminiKey").Text = "AIzaTestKey";
                FormDriver.Get<ComboBox>(form, "cmbJenisAsesmenSoal").SelectedIndex = 0;
                FormDriver.Answering(DialogResult.OK, () => FormDriver.Click(form, "BtnGenerateSoalAi_Click"));
                RpsData rps = FormDriver.Get<RpsData>(form, "_rps");
                NaskahSoalData naskah = FormDriver.Get<NaskahSoalData>(form, "_currentNaskah");
                Assert.Equal("STUDI KASUS: Penerapan " + rps.NamaMK + " di lapangan", naskah.StudiKasus.Judul);
                // Item 2 uses the third stem, Stems[2] = "Analisislah masalah pada", followed by
                // the CPMK description.
                Assert.StartsWith("Analisislah masalah pada " + naskah.SoalList[0].DeskripsiCpmk, naskah.SoalList[0].ButirPertanyaan[2]);
                Assert.Contains(naskah.SoalList[0].ButirPertanyaan[2], FormDriver.Get<TextBox>(form, "txtSoalPreview").Text);
            }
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

        // LicenseDialog's activate button: the server's refusal is shown and the program stays locked.
        [Fact]
        public void LicenceActivationIsRefused()
        {
            using (var dialog = new LicenseDialog())
            {
                dialog.Show();
                var shown = FormDriver.Answering(DialogResult.OK, () => FormDriver.Click(dialog, "BtnActivate_Click"));
                Assert.StartsWith("Peringatan", Assert.Single(shown));

                FormDriver.Get<TextBox>(dialog, "txtLicenseKey").Text = "RPS-TEST-0000";
                shown = FormDriver.Answering(DialogResult.OK, () => FormDriver.Click(dialog, "BtnActivate_Click"));
                Assert.StartsWith("Aktivasi Gagal: ", Assert.Single(shown));
                Assert.Contains("\"RPS-TEST-0000\" ditolak", shown[0]);
            }
            Assert.Equal(LicenseStatus.TrialExpired, LicenseManager.Status);
            Assert.False(LicenseManager.CanUseFullFeatures());
        }
    }
}
