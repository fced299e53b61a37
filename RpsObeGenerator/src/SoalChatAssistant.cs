/*
 * Turns one free-text chat message, in Indonesian or English, into a SoalChatCommandResult that
 * says which question-sheet settings to change. The message is trimmed and lowercased, then
 * checked against keyword regexes in a fixed order: greeting or help first, which returns at once,
 * then language, question form, question count, difficulty, assessment type and regenerate words.
 * Each detected setting fills a New... property and adds a line to a change log, and that log
 * becomes the reply. Any change or regenerate word sets ShouldRegenerate and calls
 * SoalAiEngine.AdvanceRegenerationSeed before the reply is built.
 */
using System;
using System.Windows.Forms;

namespace RpsObeGenerator
{
    public static class SoalChatAssistant
    {
        /// <summary>
        /// New... properties are set only for settings the message names; any setting it does not
        /// mention is left unset on the result.
        /// </summary>
        public static SoalChatCommandResult ProcessUserMessage(string userMessage, string currentBahasa, string currentBentuk, string currentLevel, int currentJumlah, string currentJenis)
        {
            SoalChatCommandResult result = new SoalChatCommandResult();
            // Whitespace-only input counts as empty: the reply gives an example command, Success
            // is false, and no setting or seed is touched.
            if (string.IsNullOrEmpty(userMessage) || string.IsNullOrEmpty(userMessage.Trim()))
            {
                result.Success = false;
                result.ReplyText = "Silakan ketik perintah atau pertanyaan Anda, misalnya: 'Ubah ke Bahasa Inggris bentuk Pilihan Ganda 20 butir'.";
                return result;
            }

            string msg = userMessage.Trim();
            // Every pattern below is written in lower case, so matching ignores case only because
            // of this conversion.
            string lower = msg.ToLower();

            // Check for Help or Greetings
            if (System.Text.RegularExpressions.Regex.IsMatch(lower, @"^(halo|hi|hai|hello|help|bantuan|panduan|bisa apa|menu|apa yang bisa)\b"))
            {
                // The pattern is anchored at the start, so "halo, ganti ke inggris" returns only
                // this help text and applies nothing, while "tolong bantuan" is not treated as
                // help and falls through to the checks below.
                result.IsHelpOrGreeting = true;
                result.ReplyText = "👋 **Halo! Saya Asisten AI Asesmen OBE.**\n\n" +
                                   "Anda dapat meminta saya mengubah pengaturan naskah soal melalui percakapan, seperti:\n" +
                                   "• **Ubah Bahasa:** *'Ganti ke Bahasa Inggris'* atau *'Ubah ke Bahasa Indonesia'*\n" +
                                   "• **Ubah Bentuk Soal:** *'Ubah jadi Pilihan Ganda'*, *'Ganti ke Esai Analitis'*, *'Buat Soal Campuran'*, atau *'Jadikan Studi Kasus / PjBL'*\n" +
                                   "• **Atur Jumlah Soal:** *'Buat 20 butir'*, *'Jadikan 10 nomor'*, *'5 soal saja'*\n" +
                                   "• **Ubah Level Kesulitan:** *'Ubah ke tingkat Sulit (HOTS)'*, *'Tingkat Mudah'*, atau *'Level Sedang'*\n" +
                                   "• **Ubah Jenis Ujian:** *'Ganti ke UAS'*, *'Ubah ke UTS'*, atau *'Buat Kuis'*\n" +
                                   "• **Kombinasi Sekaligus:** *'Tolong ubah ke Bahasa Inggris, bentuk Pilihan Ganda 20 nomor, tingkat Sulit'*\n" +
                                   "• **Regenerate:** *'Regenerate soal'* atau *'Acak ulang butir soal'*\n\n" +
                                   "Silakan ketik permintaan Anda!";
                return result;
            }

            // Collects one line per detected change, in detection order; a non-empty list is what
            // marks the message as a command and becomes the bulleted reply.
            System.Collections.Generic.List<string> changeLogs = new System.Collections.Generic.List<string>();

            // Detect Language Change
            if (System.Text.RegularExpressions.Regex.IsMatch(lower, @"\b(bahasa inggris|english|inggris|english language|in english|ke inggris|to english)\b"))
            {
                // English is tested before Indonesian, so a message naming both, such as "dari
                // indonesia ke inggris", selects English.
                result.NewBahasa = "English (Bahasa Inggris)";
                changeLogs.Add("🌐 Bahasa: English (Bahasa Inggris)");
            }
            else if (System.Text.RegularExpressions.Regex.IsMatch(lower, @"\b(bahasa indonesia|indonesia|indonesian|in indonesian|ke indonesia|bahasa indo)\b"))
            {
                result.NewBahasa = "Bahasa Indonesia";
                changeLogs.Add("🌐 Bahasa: Bahasa Indonesia");
            }

            // Detect Question Type Change
            if (System.Text.RegularExpressions.Regex.IsMatch(lower, @"\b(campuran|mix|hybrid|pg dan esai|pilihan ganda dan esai|pilihan ganda \+ esai|pg \+ esai)\b"))
            {
                // Mixed form is tested first because its keywords contain "pilihan ganda" and
                // "esai", which would otherwise fall into the multiple-choice or essay branches;
                // "pg dan esai" lands here.
                result.NewBentukSoal = "Campuran (Pilihan Ganda + Esai)";
                changeLogs.Add("📝 Bentuk Soal: Campuran (Pilihan Ganda + Esai)");
                // NewJumlahSoal is still empty at this point because the count is parsed further
                // down, so this default is applied when the current count qualifies and is then
                // replaced, with its log line, if the message also gives a number. E.g. current 5
                // with "campuran 30 soal" logs only 30.
                if (!result.NewJumlahSoal.HasValue && currentJumlah < 10)
                {
                    // With a current count of 8 the count becomes 15; with a current count of 12
                    // it is left unset.
                    result.NewJumlahSoal = 15;
                    changeLogs.Add("🔢 Jumlah Soal: Disesuaikan otomatis ke 15 nomor (PG + Esai)");
                }
            }
            else if (System.Text.RegularExpressions.Regex.IsMatch(lower, @"\b(pilihan ganda|multiple choice|pilgan|mcq|objektif)\b"))
            {
                result.NewBentukSoal = "Pilihan Ganda (Multiple Choice)";
                changeLogs.Add("🔘 Bentuk Soal: Pilihan Ganda (Multiple Choice)");
                // Each form has its own threshold: here a current count of 5 or less is raised to
                // 20, while a current count of 6 stays unset.
                if (!result.NewJumlahSoal.HasValue && currentJumlah <= 5)
                {
                    result.NewJumlahSoal = 20;
                    changeLogs.Add("🔢 Jumlah Soal: Disesuaikan standar ke 20 nomor");
                }
            }
            else if (System.Text.RegularExpressions.Regex.IsMatch(lower, @"\b(studi kasus|kasus|pjbl|proyek|proyek terapan|case method|case study|problem based)\b"))
            {
                // The bare word "kasus" is enough to select this form, and because essay is tested
                // after it, "esai studi kasus" becomes case study.
                result.NewBentukSoal = "Studi Kasus / Proyek Terapan (PjBL)";
                changeLogs.Add("💼 Bentuk Soal: Studi Kasus / Proyek Terapan (PjBL)");
                if (!result.NewJumlahSoal.HasValue && currentJumlah > 6)
                {
                    // Counts above 6 drop to 4, so a current 20 becomes 4, while a current 6 or
                    // less is kept.
                    result.NewJumlahSoal = 4;
                    changeLogs.Add("🔢 Jumlah Soal: Disesuaikan ke 4 kasus analitis mendalam");
                }
            }
            else if (System.Text.RegularExpressions.Regex.IsMatch(lower, @"\b(esai|essay|uraian|analitis|deskriptif|narasi)\b"))
            {
                // Reached only when none of the earlier forms matched; "analitis" or "uraian" on
                // its own selects it.
                result.NewBentukSoal = "Esai / Uraian Analitis (OBE)";
                changeLogs.Add("✍\uFE0F Bentuk Soal: Esai / Uraian Analitis (OBE)");
                if (!result.NewJumlahSoal.HasValue && currentJumlah > 10)
                {
                    // Counts above 10 drop to 5, so a current 20 becomes 5, while a current 10 is
                    // kept.
                    result.NewJumlahSoal = 5;
                    changeLogs.Add("🔢 Jumlah Soal: Disesuaikan ke 5 nomor esai");
                }
            }

            // Detect Number of Questions
            var numMatch = System.Text.RegularExpressions.Regex.Match(lower, @"(\d+)\s*(nomor|butir|soal|item|pertanyaan|questions?)");
            // The first pattern needs digits followed by a unit word, as in "20 butir" or "5
            // soal". Only if that fails is a prefix form such as "jumlah soal: 12" tried, and that
            // pattern keeps its digits in group 3 instead of group 1.
            if (!numMatch.Success)
            {
                numMatch = System.Text.RegularExpressions.Regex.Match(lower, @"(jumlah|total|banyak)\s*(soal|butir|nomor)?\s*[:=]?\s*(\d+)");
            }
            if (numMatch.Success)
            {
                string numStr = numMatch.Groups[1].Value;
                int num = 0;
                // For the fallback pattern group 1 holds the word, so parsing fails and group 3 is
                // used. Digits too long for an int also fail here; group 3 is then empty, num
                // stays 0 and the range check below rejects it.
                if (!int.TryParse(numStr, out num))
                {
                    int.TryParse(numMatch.Groups[3].Value, out num);
                }
                // Only 1 to 100 is accepted. An explicit number replaces any automatic count and
                // its log line, so "pilihan ganda 30 soal" with a current count of 3 logs 30, not
                // 20. A number outside the range, such as "0 soal" or "200 butir", is ignored, and
                // any automatic count stays.
                if (num >= 1 && num <= 100)
                {
                    changeLogs.RemoveAll(l => l.StartsWith("🔢", StringComparison.Ordinal));
                    result.NewJumlahSoal = num;
                    changeLogs.Add($"🔢 Jumlah Soal: {num} Butir");
                }
            }

            // Detect Difficulty Level
            if (System.Text.RegularExpressions.Regex.IsMatch(lower, @"\b(sulit|hard|difficult|hots|c5|c6|kompleks|tinggi)\b"))
            {
                // Hard is tested first, so "sulit" wins over "mudah" in the same message; "c4"
                // alone does not reach here because it is listed under medium.
                result.NewLevel = "Sulit (HOTS C4-C6)";
                changeLogs.Add("🎯 Tingkat Kesulitan: Sulit (HOTS C4-C6)");
            }
            else if (System.Text.RegularExpressions.Regex.IsMatch(lower, @"\b(mudah|easy|dasar|c1|c2|sederhana|pemula)\b"))
            {
                result.NewLevel = "Mudah (Dasar C1-C2)";
                changeLogs.Add("🎯 Tingkat Kesulitan: Mudah (Dasar C1-C2)");
            }
            else if (System.Text.RegularExpressions.Regex.IsMatch(lower, @"\b(sedang|medium|standar|standard|c3|c4|normal)\b"))
            {
                result.NewLevel = "Sedang (Standar C3-C4)";
                changeLogs.Add("🎯 Tingkat Kesulitan: Sedang (Standar C3-C4)");
            }

            // Detect Jenis Asesmen
            if (System.Text.RegularExpressions.Regex.IsMatch(lower, @"\b(uts|ujian tengah semester|midterm)\b"))
            {
                // "uts" is tested before "uas", so a message naming both picks UTS.
                result.NewJenisAsesmen = "Ujian Tengah Semester (UTS)";
                changeLogs.Add("📋 Jenis Asesmen: Ujian Tengah Semester (UTS)");
            }
            else if (System.Text.RegularExpressions.Regex.IsMatch(lower, @"\b(uas|ujian akhir semester|final exam)\b"))
            {
                result.NewJenisAsesmen = "Ujian Akhir Semester (UAS)";
                changeLogs.Add("📋 Jenis Asesmen: Ujian Akhir Semester (UAS)");
            }
            else if (System.Text.RegularExpressions.Regex.IsMatch(lower, @"\b(kuis|quiz)\b"))
            {
                result.NewJenisAsesmen = "Kuis Berkala (Kuis 1 & 2)";
                changeLogs.Add("📋 Jenis Asesmen: Kuis Berkala");
            }
            else if (System.Text.RegularExpressions.Regex.IsMatch(lower, @"\btugas\s*1\b"))
            {
                // The trailing word boundary keeps "tugas 10" from counting as Tugas 1, and "\s*"
                // lets "tugas1" without a space match.
                result.NewJenisAsesmen = "Tugas 1";
                changeLogs.Add("📋 Jenis Asesmen: Tugas 1");
            }
            else if (System.Text.RegularExpressions.Regex.IsMatch(lower, @"\btugas\s*2\b"))
            {
                result.NewJenisAsesmen = "Tugas 2";
                changeLogs.Add("📋 Jenis Asesmen: Tugas 2");
            }
            else if (System.Text.RegularExpressions.Regex.IsMatch(lower, @"\btugas\s*3\b"))
            {
                result.NewJenisAsesmen = "Tugas 3";
                changeLogs.Add("📋 Jenis Asesmen: Tugas 3");
            }

            // Check for Regeneration keywords
            bool hasRegenerateIntent = System.Text.RegularExpressions.Regex.IsMatch(lower, @"\b(regenerate|buat ulang|generate ulang|acak|refresh|ganti soal|muat ulang|re-roll|rolling|bikin ulang)\b");

            // If any change was detected OR regenerate intent was detected, mark ShouldRegenerate = true
            if (changeLogs.Count > 0 || hasRegenerateIntent)
            {
                // Regeneration is requested for every detected setting, even one equal to the
                // current value, and the seed is advanced once per such message.
                result.ShouldRegenerate = true;
                SoalAiEngine.AdvanceRegenerationSeed();
                var replyBuilder = new System.Text.StringBuilder();
                // With changes, the reply lists each log line as a bullet; with only a regenerate
                // word, it gives a fixed regenerate message.
                if (changeLogs.Count > 0)
                {
                    replyBuilder.AppendLine("✅ **Perubahan Berhasil Diterapkan:**");
                    foreach (var log in changeLogs)
                    {
                        replyBuilder.AppendLine("• " + log);
                    }
                    replyBuilder.AppendLine();
                    replyBuilder.Append("🔄 **Status:** Naskah soal telah otomatis di-regenerate sesuai spesifikasi baru Anda.");
                }
                else
                {
                    replyBuilder.AppendLine("🔄 **Regenerate Berhasil!**");
                    replyBuilder.Append("Butir-butir soal telah diacak dan disusun ulang dengan variasi pertanyaan baru dari bank soal OBE.");
                }
                result.ReplyText = replyBuilder.ToString();
            }
            else
            {
                // Nothing was recognised, so ShouldRegenerate is not set here, the seed is
                // untouched, and the reply only suggests example commands.
                result.ReplyText = "💡 **Instruksi Tidak Dikenali Secara Khusus.**\n\n" +
                                   "Coba sebutkan parameter yang ingin diubah, contohnya:\n" +
                                   "• *'Ubah bahasa ke Inggris'*\n" +
                                   "• *'Ganti jenis soal ke Pilihan Ganda 20 nomor'*\n" +
                                   "• *'Ubah level ke Sulit HOTS'*\n" +
                                   "• *'Regenerate soal'*";
            }

            return result;
        }
    }
}
