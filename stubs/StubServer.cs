// STAND-IN, not the real services. A small local server that takes the place of the three outside
// servers RPS OBE AI Generator talks to, so the program can be run and tested without them:
//   POST /v1/chat/completions                    OpenAI-style chat ("snfx-" keys, AiEngine.CallSnifoxApi)
//   POST /v1beta/models/{model}:generateContent  Gemini generateContent (other keys, AiEngine.CallGoogleGeminiDirect)
//   POST /api/activate.php, /api/verify.php      licence server (LicenseManager): always refuses
// No language model is behind it: the AI answer is put together from the prompt it receives (course
// name, CPMK codes, numbers asked for) in the shape that prompt asks for.
// Start:  mono stubs/bin/Debug/net48/RpsObeStubs.exe [port]   (else RPS_OBE_STUB_PORT, else 8765)
// Point the program at it: RPS_OBE_SNIFOX_URL, RPS_OBE_GEMINI_URL and RPS_OBE_LICENSE_URL set to
// http://127.0.0.1:PORT
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web.Script.Serialization;

namespace RpsObeStubs
{
    public static class StubServer
    {
        static readonly JavaScriptSerializer Json = new JavaScriptSerializer { MaxJsonLength = int.MaxValue };
        static readonly string[] Stems = { "Jelaskan konsep dasar", "Terapkan prosedur", "Analisislah masalah pada", "Evaluasi dan rancang solusi untuk" };
        static readonly string[] Roman = { "I", "II", "III", "IV", "V", "VI", "VII", "VIII", "IX", "X" };

        public static void Main(string[] args)
        {
            int port = int.Parse(args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("RPS_OBE_STUB_PORT") ?? "8765");
            Start(port);
            Console.WriteLine("Stand-in listening on http://127.0.0.1:" + port + "/");
            Thread.Sleep(Timeout.Infinite);
        }

        public static HttpListener Start(int port)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext ctx;
                    try { ctx = listener.GetContext(); } catch { return; }
                    ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        static void Handle(HttpListenerContext ctx)
        {
            int status = 200;
            object reply;
            try
            {
                string path = ctx.Request.Url.AbsolutePath;
                string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
                if (path == "/api/activate.php" || path == "/api/verify.php")
                {
                    var m = Regex.Match(body, "(?:^|&)license_key=([^&]*)");
                    string key = m.Success ? Uri.UnescapeDataString(m.Groups[1].Value.Replace('+', ' ')) : "";
                    status = 403;
                    reply = new { status = "INVALID", message = "Kode lisensi \"" + key + "\" ditolak: tidak terdaftar di server lisensi (stand-in, tidak ada kunci yang diterima)." };
                }
                else if (path == "/v1/chat/completions")
                {
                    var req = Json.Deserialize<Dictionary<string, object>>(body);
                    var messages = (IList)req["messages"];
                    string prompt = (string)((Dictionary<string, object>)messages[messages.Count - 1])["content"];
                    string model = (string)req["model"];
                    string auth = ctx.Request.Headers["Authorization"] ?? "";
                    if (auth.Trim() == "Bearer" || !auth.StartsWith("Bearer ")) { status = 401; reply = Error("Missing API key."); }
                    else if (!KnownModel(model)) { status = 404; reply = Error("Unknown model: " + model); }
                    else reply = new { id = "stub-1", @object = "chat.completion", model, choices = new[] { new { index = 0, message = new { role = "assistant", content = Answer(prompt) }, finish_reason = "stop" } } };
                }
                else if (path.StartsWith("/v1beta/models/") && path.EndsWith(":generateContent"))
                {
                    string model = Uri.UnescapeDataString(path.Substring(15, path.Length - 15 - 16));
                    var req = Json.Deserialize<Dictionary<string, object>>(body);
                    var contents = (IList)req["contents"];
                    // Only the first part of the last entry in contents becomes the prompt, while
                    // Gemini reads every entry and every part of contents. Earlier turns and extra
                    // parts therefore change nothing in the answer here.
                    var parts = (IList)((Dictionary<string, object>)contents[contents.Count - 1])["parts"];
                    string prompt = (string)((Dictionary<string, object>)parts[0])["text"];
                    // Any non-empty key query parameter is accepted here, whereas Gemini rejects a
                    // key it does not recognise. A key sent in the x-goog-api-key header, which
                    // Gemini also accepts, counts as missing here. Any model id made of letters,
                    // digits, dots, underscores, hyphens and slashes gets an answer, while Gemini
                    // answers 404 for a model it does not serve.
                    if (string.IsNullOrEmpty(ctx.Request.QueryString["key"])) { status = 400; reply = Error("API key not valid."); }
                    else if (!KnownModel(model)) { status = 404; reply = Error("models/" + model + " is not found."); }
                    else reply = new { candidates = new[] { new { content = new { role = "model", parts = new[] { new { text = Answer(prompt) } } }, finishReason = "STOP" } } };
                }
                else { status = 404; reply = Error("Not found: " + path); }
            }
            catch (Exception ex) { status = 400; reply = Error(ex.Message); }

            byte[] bytes = Encoding.UTF8.GetBytes(Json.Serialize(reply));
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = "application/json; charset=utf-8";
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }

        /// <summary>
        /// Errors carry only a message. Gemini's error object also carries a numeric code and a
        /// status string beside the message.
        /// </summary>
        static object Error(string message) { return new { error = new { message } }; }

        // A model id is one word such as "gemini-2.5-flash" or "google/gemini-3.7-flash".
        static bool KnownModel(string model) { return Regex.IsMatch(model ?? "", @"^[A-Za-z0-9._\-/]+$"); }

        static string Answer(string prompt)
        {
            if (prompt.Contains("\"kasus_judul\"")) return ExamJson(prompt);
            if (prompt.Contains("\"bahan_kajian\"")) return RpsJson(prompt);
            if (prompt.Contains("Jumlah Butir Pertanyaan:")) return NumberedItems(prompt);
            return "Stand-in: permintaan ini tidak dikenali.";
        }

        static string Field(string p, string label)
        {
            var m = Regex.Match(p, "^\\s*" + Regex.Escape(label) + " *(.*?)\\s*$", RegexOptions.Multiline);
            return m.Success ? m.Groups[1].Value : "";
        }

        static int Number(string p, string pattern, int otherwise)
        {
            var m = Regex.Match(p, pattern);
            return m.Success ? int.Parse(m.Groups[1].Value) : otherwise;
        }

        // One question: a stem about the CPMK in the course, as multiple choice when asked.
        static string Question(int k, string code, string desc, string mk, int points, bool choice)
        {
            string q = string.Format("{0} {1} ({2}) dalam {3}! ({4} poin)", Stems[k % 4], desc, code, mk, points);
            if (!choice) return q;
            var sb = new StringBuilder(q);
            for (int o = 0; o < 5; o++)
                sb.AppendFormat("\n   {0}. {1}", "ABCDE"[o], o == k % 5 ? "Penerapan " + code + " sesuai kaidah " + mk : "Pilihan pengecoh " + (o + 1) + " tentang " + code);
            return sb.AppendFormat("\n   *Kunci Jawaban: {0} (sesuai {1})", "ABCDE"[k % 5], code).ToString();
        }

        // The RPS JSON that AiEngine.BuildPromptForCourse asks for.
        static string RpsJson(string p)
        {
            string mk = Field(p, "- Mata Kuliah:");
            var cpmk = Regex.Matches(p, @"^\s*\* (.+?) \((.*?)\): (.*?)\s*$", RegexOptions.Multiline).Cast<Match>()
                .Select(m => new[] { m.Groups[1].Value, m.Groups[3].Value }).ToList();
            if (cpmk.Count == 0) cpmk.Add(new[] { "CPMK 1", mk });
            int n = Number(p, @"HARUS TEPAT (\d+) tugas", 3);
            string[] kinds = { "Studi Kasus", "Proyek Terapan (PjBL)", "Revision Dossier" };

            var weeks = Enumerable.Range(1, 16).Select(w => w == 8 ? "Ujian Tengah Semester (UTS) " + mk : w == 16 ? "Ujian Akhir Semester (UAS) " + mk
                : string.Format("{0} minggu {1}: {2} - {3} [U{4}]", mk, w, cpmk[(w - 1) % cpmk.Count][0], cpmk[(w - 1) % cpmk.Count][1], w % 2 + 1)).ToList();
            var tasks = new List<object>();
            var rubrics = new List<object>();
            for (int i = 1; i <= n; i++)
            {
                var c = cpmk[(i - 1) % cpmk.Count];
                string kind = kinds[Math.Min(i, 3) - 1];
                tasks.Add(new Dictionary<string, object> {
                    { "nomor", i }, { "judul", string.Format("Tugas {0} {1}: {2} {3}", i, mk, kind, c[0]) }, { "cpmk", c[0] }, { "pustaka", "[U1]" },
                    { "deskripsi", kind + " " + mk + " untuk " + c[0] + ": " + c[1] }, { "indikator", "Ketepatan analisis " + c[0] + " (40%), mutu solusi (40%), penyajian (20%)" },
                    { "jadwal", i == 1 ? "Minggu ke-2 s/d Minggu ke-4" : i == 2 ? "Minggu ke-9 s/d Minggu ke-12" : "Minggu ke-13 s/d Minggu ke-14" },
                    { "lain", "Diunggah ke LMS, bebas plagiasi" }, { "rujukan", "[U1] dan [P1]" } });
                rubrics.Add(Rubric("TUGAS " + Roman[(i - 1) % 10], "Ketepatan " + kind + " " + c[0], c[0], c[1], 50));
                rubrics.Add(Rubric("TUGAS " + Roman[(i - 1) % 10], "Penyajian " + kind + " " + mk, c[0], c[1], 50));
            }
            string all = string.Join(", ", cpmk.Select(c => c[0]));
            rubrics.Add(Rubric("UTS", "Penguasaan teori tengah semester " + mk, all, mk, 100));
            rubrics.Add(Rubric("UAS", "Portofolio akhir " + mk, all, mk, 100));

            return Json.Serialize(new Dictionary<string, object> {
                { "deskripsi", "Mata kuliah " + mk + " membekali mahasiswa untuk " + string.Join("; ", cpmk.Select(c => c[1])) + "." },
                { "bahan_kajian", weeks },
                { "pustaka_utama", new[] { "[U1] Buku ajar utama " + mk, "[U2] Buku rujukan lanjutan " + mk } },
                { "pustaka_pendukung", new[] { "[P1] Jurnal ilmiah " + mk, "[P2] Standar praktik " + mk } },
                { "media_software", "Perangkat lunak pendukung " + mk },
                { "media_hardware", "Laptop, proyektor, laboratorium" },
                { "tugas", tasks }, { "rubrik", rubrics } });
        }

        static object Rubric(string kategori, string poin, string cpmk, string topic, int bobot)
        {
            return new Dictionary<string, object> {
                { "kategori", kategori }, { "poin", poin }, { "cpmk", cpmk },
                { "sangat_kompeten", "Menguasai " + topic + " secara menyeluruh (80-100)" }, { "kompeten", "Menguasai " + topic + " dengan baik (70-79)" },
                { "cukup", "Menguasai sebagian " + topic + " (60-69)" }, { "kurang", "Kurang menguasai " + topic + " (50-59)" },
                { "tidak_kompeten", "Belum menguasai " + topic + " (<50)" }, { "bobot", bobot } };
        }

        // The exam JSON that SoalAiEngine.TryGenerateWithCloudAi asks for: one question per CPMK listed.
        static string ExamJson(string p)
        {
            string mk = Field(p, "- Nama Mata Kuliah:");
            string list = Regex.Split(p.Substring(Math.Max(0, p.IndexOf("DAFTAR CPMK YANG HARUS DIUKUR:"))), @"\r?\n\s*\r?\n")[0];
            var cpmk = Regex.Matches(list, @"^- (.+?): (.*?)\s*$", RegexOptions.Multiline).Cast<Match>()
                .Select(m => new[] { m.Groups[1].Value, m.Groups[2].Value }).ToList();
            if (cpmk.Count == 0) cpmk.Add(new[] { "CPMK 1", mk });
            bool choice = p.Contains("INSTRUKSI KHUSUS BENTUK PILIHAN GANDA");

            var soal = new List<object>();
            for (int i = 0; i < cpmk.Count; i++)
            {
                int bobot = 100 / cpmk.Count + (i == 0 ? 100 % cpmk.Count : 0);
                var items = Enumerable.Range(0, 4).Select(k => Question(k, cpmk[i][0], cpmk[i][1], mk, bobot / 4 + (k == 0 ? bobot % 4 : 0), choice)).ToList();
                soal.Add(new Dictionary<string, object> {
                    { "cpmk", cpmk[i][0] }, { "deskripsi_cpmk", cpmk[i][1] }, { "indikator", "Mahasiswa mampu " + cpmk[i][1] },
                    { "pengantar", "Berdasarkan studi kasus " + mk + ", jawablah pertanyaan " + cpmk[i][0] + " berikut:" }, { "bobot", bobot }, { "butir", items } });
            }
            return Json.Serialize(new Dictionary<string, object> {
                { "kasus_judul", "STUDI KASUS: Penerapan " + mk + " di lapangan" },
                { "kasus_narasi", "Sebuah tim menerapkan " + mk + " dan menghadapi kendala pada " + string.Join(", ", cpmk.Select(c => c[0])) + "." },
                { "tabel1_judul", "A. Fakta Kasus " + mk }, { "tabel1_rows", cpmk.Select(c => new[] { c[0], "Belum tercapai", mk }).ToList() },
                { "tabel2_judul", "B. Parameter " + mk }, { "tabel2_rows", cpmk.Select(c => new[] { c[0], c[1] }).ToList() },
                { "tabel3_judul", "C. Matriks Evaluasi" }, { "tabel3_rows", cpmk.Select(c => new[] { c[0], "60", "80" }).ToList() },
                { "soal", soal } });
        }

        // The numbered items that SoalAiEngine.TryGenerateCustomClusterWithCloud asks for.
        static string NumberedItems(string p)
        {
            string mk = Field(p, "- Mata Kuliah:");
            var c = Regex.Match(p, @"CPMK / Capaian Pembelajaran: (.*?) - (.*?)\s*$", RegexOptions.Multiline);
            int n = Number(p, @"Jumlah Butir Pertanyaan: (\d+)", 1), start = Number(p, @"Dimulai dari nomor (\d+)", 1), total = Number(p, @"Total Bobot: (\d+)", 10 * n);
            bool choice = Field(p, "- Bentuk / Jenis Soal:").IndexOf("Pilihan Ganda", StringComparison.OrdinalIgnoreCase) >= 0;
            var sb = new StringBuilder();
            for (int i = 0; i < n; i++)
                sb.AppendLine((start + i) + ". " + Question(i, c.Groups[1].Value, c.Groups[2].Value, mk, total / n + (i == 0 ? total % n : 0), choice));
            return sb.ToString();
        }
    }
}
