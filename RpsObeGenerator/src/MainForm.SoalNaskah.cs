/*
 * Shows the current exam paper in the form and handles the buttons that change or export it. A
 * paper is rendered three ways: rows in the learning-outcome grid, a case-study text box, and a
 * plain-text preview, which can hide answer keys. The paper lives in the shared `_currentNaskah`
 * field, and course details come from `_rps`. Handlers that add, edit, delete or re-weight
 * questions change `SoalList`, renumber where needed, and then render again. Rendering ends by
 * refreshing the total-weight badge. Both export handlers generate a paper from the current form
 * settings first if none exists yet.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace RpsObeGenerator
{
    public partial class MainForm
    {
        /// <summary>
        /// Rebuilds the grid, the case-study box and the preview from the given paper; a null paper
        /// leaves every view unchanged. The badge refreshed at the end reads `_currentNaskah`, not
        /// the argument, so every shown caller passes `_currentNaskah` itself.
        /// </summary>
        private void RenderNaskahSoalToUi(NaskahSoalData naskah)
        {
            if (naskah == null) return;

            // Language is a case-insensitive substring test for "eng": "English" selects English
            // labels, while "Bahasa Indonesia", null or empty selects Indonesian.
            bool isEnglish = !string.IsNullOrEmpty(naskah.Bahasa) &&
                             naskah.Bahasa.IndexOf("eng", StringComparison.OrdinalIgnoreCase) >= 0;

            // Headers are relabelled only when the grid has at least five columns. Column 0 keeps
            // its header and holds the question number added first in each row below.
            if (gridSoalCpmk != null && gridSoalCpmk.Columns.Count >= 5)
            {
                gridSoalCpmk.Columns[1].HeaderText = isEnglish ? "CLO" : "CPMK";
                gridSoalCpmk.Columns[2].HeaderText = isEnglish ? "CLO Description" : "Deskripsi Capaian Pembelajaran (CPMK)";
                gridSoalCpmk.Columns[3].HeaderText = isEnglish ? "Question No." : "Nomor Butir";
                gridSoalCpmk.Columns[4].HeaderText = isEnglish ? "Weight" : "Bobot Poin";
            }

            gridSoalCpmk.Rows.Clear();
            if (naskah.SoalList != null)
            {
                foreach (var s in naskah.SoalList)
                {
                    // For English the ID is relabelled with a case-sensitive replace, so "CPMK-2"
                    // shows as "CLO-2". A null or empty ID is passed through untouched.
                    string cpmkTxt = (isEnglish && !string.IsNullOrEmpty(s.IdCpmk)) ? s.IdCpmk.Replace("CPMK", "CLO") : s.IdCpmk;
                    // Values follow the column order: number, outcome ID, description, item range,
                    // then the weight with a unit, e.g. 20 becomes "20 Pts" or "20 Poin". Rows are
                    // added in list order, so a grid row index equals the `SoalList` index that
                    // the edit and delete handlers rely on.
                    gridSoalCpmk.Rows.Add(s.Nomor, cpmkTxt, s.DeskripsiCpmk, s.NomorButir, s.BobotPoin + (isEnglish ? " Pts" : " Poin"));
                }
            }

            // When the case study is missing or its title is empty, the builder stays empty and
            // the text box is cleared.
            StringBuilder sbKasus = new StringBuilder();
            if (naskah.StudiKasus != null && !string.IsNullOrEmpty(naskah.StudiKasus.Judul))
            {
                sbKasus.AppendLine(naskah.StudiKasus.Judul);
                // Underlines the title with one '=' per character, so a 12-character title gets 12
                // '=' signs.
                sbKasus.AppendLine(new string('=', naskah.StudiKasus.Judul.Length));
                sbKasus.AppendLine();
                sbKasus.AppendLine(naskah.StudiKasus.Narasi);
                sbKasus.AppendLine();

                // Each of the three tables is printed only when it has rows, with its title line
                // first. The tables differ only in the separator used to join a row's cells.
                if (naskah.StudiKasus.Tabel1Rows != null && naskah.StudiKasus.Tabel1Rows.Count > 0)
                {
                    sbKasus.AppendLine(naskah.StudiKasus.Tabel1Judul);
                    foreach (var row in naskah.StudiKasus.Tabel1Rows)
                    {
                        // A row with cells "A" and "B" prints as "• A | B"; the second table would
                        // print "• A : B" and the third "• A => B".
                        sbKasus.AppendLine("• " + string.Join(" | ", row));
                    }
                    sbKasus.AppendLine();
                }
                if (naskah.StudiKasus.Tabel2Rows != null && naskah.StudiKasus.Tabel2Rows.Count > 0)
                {
                    sbKasus.AppendLine(naskah.StudiKasus.Tabel2Judul);
                    foreach (var row in naskah.StudiKasus.Tabel2Rows)
                    {
                        sbKasus.AppendLine("• " + string.Join(" : ", row));
                    }
                    sbKasus.AppendLine();
                }
                // The third table is the last block, so unlike the first two it adds no blank line
                // after its rows.
                if (naskah.StudiKasus.Tabel3Rows != null && naskah.StudiKasus.Tabel3Rows.Count > 0)
                {
                    sbKasus.AppendLine(naskah.StudiKasus.Tabel3Judul);
                    foreach (var row in naskah.StudiKasus.Tabel3Rows)
                    {
                        sbKasus.AppendLine("• " + string.Join(" => ", row));
                    }
                }
            }
            txtStudiKasusNarasi.Text = sbKasus.ToString();

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("==========================================================================");
            if (isEnglish)
            {
                // Null header fields fall back to fixed defaults, and the assessment type is
                // upper-cased, so "Ujian Tengah Semester" prints as "UJIAN TENGAH SEMESTER". Other
                // header fields are appended as they are.
                sb.AppendLine("  EXAMINATION PAPER: " + (naskah.JenisAsesmen ?? "EXAM").ToUpper() + " - " + (naskah.NamaMK ?? ""));
                sb.AppendLine("  Question Format  : " + (naskah.BentukSoal ?? "Essay / Analytical (OBE)"));
                sb.AppendLine("  Difficulty Level : " + (naskah.LevelSoal ?? "Medium"));
                sb.AppendLine("  Language         : English");
                sb.AppendLine("==========================================================================");
                sb.AppendLine("Study Program  : " + naskah.ProgramStudi);
                sb.AppendLine("Course Code    : " + naskah.KodeMK + " (Semester " + naskah.Semester + ")");
                sb.AppendLine("Lecturer       : " + naskah.DosenPengampu);
                sb.AppendLine("Time / Format  : " + naskah.JamWaktu + " (" + naskah.SifatUjian + ")");
                sb.AppendLine("Weight         : " + naskah.BobotAsesmen);
                sb.AppendLine();
                sb.AppendLine("GENERAL INSTRUCTIONS:");
            }
            else
            {
                sb.AppendLine("  NASKAH SOAL: " + (naskah.JenisAsesmen ?? "UJIAN").ToUpper() + " - " + (naskah.NamaMK ?? ""));
                sb.AppendLine("  Bentuk Soal   : " + (naskah.BentukSoal ?? "Esai / Uraian Analitis (OBE)"));
                sb.AppendLine("  Tingkat Level : " + (naskah.LevelSoal ?? "Sedang"));
                sb.AppendLine("  Bahasa Naskah : Bahasa Indonesia");
                sb.AppendLine("==========================================================================");
                sb.AppendLine("Program Studi : " + naskah.ProgramStudi);
                sb.AppendLine("Kode MK       : " + naskah.KodeMK + " (Semester " + naskah.Semester + ")");
                sb.AppendLine("Dosen Pengampu: " + naskah.DosenPengampu);
                sb.AppendLine("Waktu / Sifat : " + naskah.JamWaktu + " (" + naskah.SifatUjian + ")");
                sb.AppendLine("Bobot Asesmen : " + naskah.BobotAsesmen);
                sb.AppendLine();
                sb.AppendLine("PETUNJUK PENGERJAAN:");
            }
            // Instructions are numbered from 1 in list order; this loop assumes
            // `PetunjukPengerjaan` is a list rather than null.
            for (int i = 0; i < naskah.PetunjukPengerjaan.Count; i++)
            {
                sb.AppendLine((i + 1) + ". " + naskah.PetunjukPengerjaan[i]);
            }
            sb.AppendLine();

            if (naskah.SoalList != null)
            {
                foreach (var s in naskah.SoalList)
                {
                    sb.AppendLine("--------------------------------------------------------------------------");
                    if (isEnglish)
                    {
                        string cloTxt = s.IdCpmk != null ? s.IdCpmk.Replace("CPMK", "CLO") : "CLO";
                        // The word "Tugas" is matched case-insensitively even in English mode, so
                        // an assessment type such as "Tugas Besar" titles every block "ASSIGNMENT"
                        // and anything else titles it "QUESTION".
                        string questTitle = (naskah.JenisAsesmen != null && naskah.JenisAsesmen.IndexOf("Tugas", StringComparison.OrdinalIgnoreCase) >= 0) ? "ASSIGNMENT" : "QUESTION";
                        sb.AppendLine(questTitle + " " + s.Nomor + "   |   " + cloTxt + "   |   Weight: " + s.BobotPoin + " Points");
                        sb.AppendLine("--------------------------------------------------------------------------");
                        sb.AppendLine("Indicator: " + s.IndikatorMateri);
                    }
                    else
                    {
                        string questTitle = (naskah.JenisAsesmen != null && naskah.JenisAsesmen.IndexOf("Tugas", StringComparison.OrdinalIgnoreCase) >= 0) ? "PENUGASAN" : "SOAL";
                        sb.AppendLine(questTitle + " " + s.Nomor + "   |   " + s.IdCpmk + "   |   Bobot: " + s.BobotPoin + " Poin");
                        sb.AppendLine("--------------------------------------------------------------------------");
                        sb.AppendLine("Indikator: " + s.IndikatorMateri);
                    }
                    if (!string.IsNullOrEmpty(s.NarasiPengantar))
                    {
                        sb.AppendLine(s.NarasiPengantar);
                    }
                    sb.AppendLine();

                    // Keys and rubrics are shown when the checkbox does not exist or is checked,
                    // so they are hidden only by an unchecked box.
                    bool showKunci = (chkShowKunci == null || chkShowKunci.Checked);

                    for (int i = 0; i < s.ButirPertanyaan.Count; i++)
                    {
                        string butirText = s.ButirPertanyaan[i];
                        if (!showKunci)
                        {
                            // With keys hidden, the item is split on any line ending, and lines
                            // whose trimmed start is "*Kunci" or "*Answer" (any case) are dropped.
                            // The rest is rejoined with CRLF, so "Explain X\n*Answer: Y" becomes
                            // "Explain X".
                            string[] lines = butirText.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None);
                            List<string> filtered = new List<string>();
                            foreach (string line in lines)
                            {
                                if (line.TrimStart().StartsWith("*Kunci", StringComparison.OrdinalIgnoreCase) ||
                                    line.TrimStart().StartsWith("*Answer", StringComparison.OrdinalIgnoreCase))
                                {
                                    continue;
                                }
                                filtered.Add(line);
                            }
                            butirText = string.Join("\r\n", filtered);
                        }

                        // Items that already start with digits and a dot are printed unchanged.
                        // Others get their 1-based position within this question, so "Explain" at
                        // index 0 prints as "1. Explain". "5) Explain" does not match and would
                        // print as "1. 5) Explain".
                        if (Regex.IsMatch(butirText.TrimStart(), @"^\d+\.\s*"))
                        {
                            sb.AppendLine(butirText);
                        }
                        else
                        {
                            sb.AppendLine((i + 1) + ". " + butirText);
                        }
                        sb.AppendLine();
                    }

                    // The rubric is printed only when keys are shown and the question has at least
                    // one rubric line, each line indented with a bullet.
                    if (showKunci && s.RubrikPenskoran != null && s.RubrikPenskoran.Count > 0)
                    {
                        sb.AppendLine(isEnglish ? "   [SCORING CRITERIA / ANALYTIC RUBRIC]:" : "   [RUBRIK PENILAIAN & ALOKASI SKOR]:");
                        foreach (string rb in s.RubrikPenskoran)
                        {
                            sb.AppendLine("   • " + rb);
                        }
                        sb.AppendLine();
                    }
                }
            }

            // The preview is a plain text copy of the paper, and the clipboard button copies
            // exactly this text.
            txtSoalPreview.Text = sb.ToString();
            UpdateTotalBobotBadge();
        }

        /// <summary>
        /// Sums the weights of `_currentNaskah` and colours the badge by how far the total is from
        /// 100. Example: weights 30, 30 and 30 give "Total: 90 Poin (-10)", while 40, 40 and 30
        /// give "Total: 110 Poin (+10)".
        /// </summary>
        private void UpdateTotalBobotBadge()
        {
            if (lblTotalBobotBadge == null) return;

            // With no paper or no questions, the badge shows zero in a neutral colour and no sum
            // is taken.
            if (_currentNaskah == null || _currentNaskah.SoalList == null || _currentNaskah.SoalList.Count == 0)
            {
                lblTotalBobotBadge.Text = "⚪ Total: 0 Poin";
                lblTotalBobotBadge.ForeColor = Color.FromArgb(100, 116, 139);
                return;
            }

            int totalBobot = 0;
            foreach (var s in _currentNaskah.SoalList)
            {
                totalBobot += s.BobotPoin;
            }

            if (totalBobot == 100)
            {
                lblTotalBobotBadge.Text = "🟢 Total: 100 Poin (OBE Pas)";
                lblTotalBobotBadge.ForeColor = Color.FromArgb(16, 149, 106);
            }
            else if (totalBobot < 100)
            {
                int sisa = 100 - totalBobot;
                lblTotalBobotBadge.Text = "⚠\uFE0F Total: " + totalBobot + " Poin (-" + sisa + ")";
                lblTotalBobotBadge.ForeColor = Color.FromArgb(217, 119, 6);
            }
            else
            {
                int lebih = totalBobot - 100;
                lblTotalBobotBadge.Text = "⚠\uFE0F Total: " + totalBobot + " Poin (+" + lebih + ")";
                lblTotalBobotBadge.ForeColor = Color.FromArgb(220, 38, 38);
            }
        }

        /// <summary>
        /// Spreads exactly 100 points over all questions using integer division, and gives the
        /// remainder to the first questions. With 3 questions the base is 33 and the remainder 1,
        /// giving 34, 33, 33. With 7 questions the base is 14 and the remainder 2, giving 15, 15,
        /// 14, 14, 14, 14, 14.
        /// </summary>
        private void BtnRatakanBobot_Click(object sender, EventArgs e)
        {
            if (_currentNaskah == null || _currentNaskah.SoalList == null || _currentNaskah.SoalList.Count == 0)
            {
                MessageBox.Show("Belum ada butir soal dalam naskah untuk diratakan bobotnya.", "Informasi", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            int count = _currentNaskah.SoalList.Count;
            // The count is at least 1 here because of the guard above. With more than 100
            // questions the base is 0, so the first 100 get 1 point each and the rest get 0, which
            // still totals 100.
            int bobotDasar = 100 / count;
            int sisa = 100 % count;

            for (int i = 0; i < count; i++)
            {
                _currentNaskah.SoalList[i].BobotPoin = bobotDasar + (i < sisa ? 1 : 0);
            }
            // The blueprint holds the old weights, so it is built again when next shown.
            _currentNaskah.KisiKisiList = null;

            // Question and item numbers are left as they are. Only the weights change, and
            // rendering again refreshes both the grid and the badge.
            RenderNaskahSoalToUi(_currentNaskah);
            statusLabel.Text = "Bobot seluruh soal berhasil diratakan ke total 100 poin.";
            MessageBox.Show("Bobot seluruh soal berhasil diselaraskan secara proporsional dengan total 100 Poin sesuai standar asesmen OBE!", "Bobot Diratakan", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Copies the preview text as it is shown, so hidden answer keys stay hidden in the copy.
        /// Clipboard errors are caught and reported instead of being allowed to escape the handler.
        /// </summary>
        private void BtnCopyClipboard_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(txtSoalPreview.Text))
            {
                MessageBox.Show("Naskah soal masih kosong. Silakan generate atau tambahkan soal terlebih dahulu.", "Informasi", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            try
            {
                Clipboard.SetText(txtSoalPreview.Text);
                statusLabel.Text = "Naskah soal berhasil disalin ke clipboard.";
                MessageBox.Show("Naskah soal berhasil disalin ke Clipboard!\nFormat teks sudah rapi dan siap ditempel langsung ke Google Classroom, Moodle, Sevima EdLink, Microsoft Forms, atau LMS lainnya.", "Berhasil Disalin ke LMS", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Gagal menyalin ke clipboard:\n" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Adds a question made in the dialog to the end of the paper. The form is saved to data
        /// first, and a paper is then created if none exists, so `SoalList` is available to append
        /// to.
        /// </summary>
        private void BtnTambahSoal_Click(object sender, EventArgs e)
        {
            SaveUiToData();
            EnsureCurrentNaskahInitialized();

            // The question number and starting item number are suggestions passed to the dialog;
            // `RenumberNaskahSoal` assigns the final numbers after the question is added.
            int currentNomor = _currentNaskah.SoalList.Count + 1;
            int startButir = GetNextStartButirNumber(_currentNaskah);
            bool useGemini = rbGeminiAi.Checked;
            string apiKey = txtGeminiKey.Text.Trim();
            // Only the first space-separated word of the model combo text is passed on, so "name
            // (details)" becomes "name".
            string model = cmbModel.Text.Split(' ')[0];

            using (var dlg = new TambahSoalDialog(_rps, currentNomor, startButir, useGemini, apiKey, model))
            {
                if (dlg.ShowDialog(this) == DialogResult.OK && dlg.ResultSoalItem != null)
                {
                    _currentNaskah.SoalList.Add(dlg.ResultSoalItem);
                    // Any added question switches the paper's question format to the mixed label,
                    // whatever it was before.
                    _currentNaskah.BentukSoal = "Campuran (Multi-Bentuk Soal OBE)";
                    RenumberNaskahSoal(_currentNaskah);
                    RenderNaskahSoalToUi(_currentNaskah);
                    statusLabel.Text = "Soal " + dlg.ResultSoalItem.Nomor + " (" + dlg.SelectedBentukSoal + ") berhasil ditambahkan ke naskah soal.";
                    MessageBox.Show("Soal " + dlg.ResultSoalItem.Nomor + " (" + dlg.SelectedBentukSoal + ") berhasil ditambahkan ke naskah soal!\nTotal Soal: " + _currentNaskah.SoalList.Count + " kluster.", "Soal Ditambahkan", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        /// <summary>
        /// Replaces one question with the dialog's edited copy. The question is the selected row if
        /// any, then the row of the current cell, and otherwise the first question.
        /// </summary>
        private void BtnEditSoal_Click(object sender, EventArgs e)
        {
            if (_currentNaskah == null || _currentNaskah.SoalList == null || _currentNaskah.SoalList.Count == 0)
            {
                MessageBox.Show("Belum ada butir soal dalam naskah untuk diedit. Silakan buat naskah atau klik Tambah Soal terlebih dahulu.", "Informasi", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            int selIndex = -1;
            if (gridSoalCpmk.SelectedRows != null && gridSoalCpmk.SelectedRows.Count > 0)
            {
                selIndex = gridSoalCpmk.SelectedRows[0].Index;
            }
            else if (gridSoalCpmk.CurrentCell != null)
            {
                selIndex = gridSoalCpmk.CurrentCell.RowIndex;
            }

            // A missing or out-of-range selection falls back to index 0 here, whereas the delete
            // handler refuses to act on one.
            if (selIndex < 0 || selIndex >= _currentNaskah.SoalList.Count)
            {
                selIndex = 0;
            }

            SoalItem soalToEdit = _currentNaskah.SoalList[selIndex];

            bool useGemini = rbGeminiAi.Checked;
            string apiKey = txtGeminiKey.Text.Trim();
            string model = cmbModel.Text.Split(' ')[0];

            using (var dlg = new TambahSoalDialog(_rps, soalToEdit, useGemini, apiKey, model))
            {
                if (dlg.ShowDialog(this) == DialogResult.OK && dlg.ResultSoalItem != null)
                {
                    // The whole item is replaced rather than changed in place. Renumbering then
                    // restores its position number and item range, whatever the dialog set.
                    _currentNaskah.SoalList[selIndex] = dlg.ResultSoalItem;
                    RenumberNaskahSoal(_currentNaskah);
                    RenderNaskahSoalToUi(_currentNaskah);
                    statusLabel.Text = "Soal " + dlg.ResultSoalItem.Nomor + " berhasil diperbarui.";
                    MessageBox.Show("Soal " + dlg.ResultSoalItem.Nomor + " berhasil diperbarui dalam naskah!", "Sukses Edit", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        /// <summary>
        /// Deletes the selected question after a Yes/No confirmation. Unlike the edit handler, it
        /// does nothing without a valid selection, so the first question is never removed by
        /// default.
        /// </summary>
        private void BtnHapusSoal_Click(object sender, EventArgs e)
        {
            if (_currentNaskah == null || _currentNaskah.SoalList == null || _currentNaskah.SoalList.Count == 0)
            {
                MessageBox.Show("Belum ada butir soal dalam naskah untuk dihapus.", "Informasi", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            int selIndex = -1;
            if (gridSoalCpmk.SelectedRows != null && gridSoalCpmk.SelectedRows.Count > 0)
            {
                selIndex = gridSoalCpmk.SelectedRows[0].Index;
            }
            else if (gridSoalCpmk.CurrentCell != null)
            {
                selIndex = gridSoalCpmk.CurrentCell.RowIndex;
            }

            if (selIndex < 0 || selIndex >= _currentNaskah.SoalList.Count)
            {
                MessageBox.Show("Silakan pilih baris soal pada tabel keterkaitan CPMK yang ingin dihapus.", "Pilih Soal", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            SoalItem s = _currentNaskah.SoalList[selIndex];
            DialogResult res = MessageBox.Show(
                "Apakah Anda yakin ingin menghapus Soal " + s.Nomor + " (" + s.IdCpmk + ")?\n" +
                "Bobot: " + s.BobotPoin + " Poin | Nomor Butir: " + s.NomorButir,
                "Konfirmasi Hapus Soal", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

            if (res == DialogResult.Yes)
            {
                // Removing a question shifts every later question up one place, so renumbering
                // closes the gaps in both question and item numbers.
                _currentNaskah.SoalList.RemoveAt(selIndex);
                RenumberNaskahSoal(_currentNaskah);
                RenderNaskahSoalToUi(_currentNaskah);
                statusLabel.Text = "Soal berhasil dihapus dari naskah.";
                MessageBox.Show("Soal berhasil dihapus dari naskah. Penomoran soal dan butir telah diselaraskan ulang.", "Soal Dihapus", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Creates `_currentNaskah` only when it is null and keeps any existing paper unchanged.
        /// Course fields come from `_rps`, with placeholder text when a field is empty, and paper
        /// settings come from the exam controls on the form.
        /// </summary>
        private void EnsureCurrentNaskahInitialized()
        {
            if (_currentNaskah == null)
            {
                // A semester of 0 or less becomes "1". The lecturer field falls back to the
                // developer field and then to a placeholder. The weight text gets " dari nilai
                // akhir" appended, so "30%" becomes "30% dari nilai akhir".
                _currentNaskah = new NaskahSoalData
                {
                    JenisAsesmen = cmbJenisAsesmenSoal.Text,
                    BentukSoal = cmbBentukSoal != null ? cmbBentukSoal.Text : "Campuran (Multi-Bentuk Soal)",
                    PerguruanTinggi = !string.IsNullOrEmpty(_rps.PerguruanTinggi) ? _rps.PerguruanTinggi : "Perguruan Tinggi",
                    Fakultas = !string.IsNullOrEmpty(_rps.Fakultas) ? _rps.Fakultas : "Fakultas",
                    ProgramStudi = !string.IsNullOrEmpty(_rps.ProgramStudi) ? _rps.ProgramStudi : "Program Studi",
                    NamaMK = !string.IsNullOrEmpty(_rps.NamaMK) ? _rps.NamaMK : "Mata Kuliah",
                    KodeMK = !string.IsNullOrEmpty(_rps.KodeMK) ? _rps.KodeMK : "MK101",
                    DosenPengampu = !string.IsNullOrEmpty(_rps.DosenPengampu) ? _rps.DosenPengampu : (!string.IsNullOrEmpty(_rps.DosenPengembang) ? _rps.DosenPengembang : "Dosen Pengampu"),
                    Semester = _rps.Semester > 0 ? _rps.Semester.ToString() : "1",
                    HariTanggal = txtHariTanggalSoal.Text,
                    JamWaktu = txtJamWaktuSoal.Text,
                    SifatUjian = cmbSifatUjianSoal.Text,
                    BobotAsesmen = txtBobotAsesmenSoal.Text + " dari nilai akhir"
                };
                // `PetunjukPengerjaan` is not set in the initializer, so these calls depend on
                // `NaskahSoalData` creating the list itself. The three default instructions are
                // added only when the paper is new.
                _currentNaskah.PetunjukPengerjaan.Add("Bacalah seluruh petunjuk instruksi dan butir pertanyaan dengan seksama.");
                _currentNaskah.PetunjukPengerjaan.Add("Kerjakan seluruh butir soal secara mandiri, sistematis, dan jelas.");
                _currentNaskah.PetunjukPengerjaan.Add("Untuk butir soal analitis, hubungkan secara tegas teori/metode keilmuan dengan data kasus.");
            }
        }

        /// <summary>
        /// Finds the next free item number. It takes the largest number found anywhere in each
        /// question's `NomorButir` text, and for a question with no range it adds that question's
        /// item count instead. Example: "1 – 3", "4", then an unnumbered question with 2 items give
        /// a maximum of 4, then 6, so the result is 7.
        /// </summary>
        private int GetNextStartButirNumber(NaskahSoalData naskah)
        {
            if (naskah == null || naskah.SoalList == null || naskah.SoalList.Count == 0) return 1;
            int maxButir = 0;
            foreach (var s in naskah.SoalList)
            {
                if (!string.IsNullOrEmpty(s.NomorButir))
                {
                    MatchCollection mc = Regex.Matches(s.NomorButir, @"\d+");
                    foreach (Match m in mc)
                    {
                        int val;
                        if (int.TryParse(m.Value, out val))
                        {
                            if (val > maxButir) maxButir = val;
                        }
                    }
                }
                else if (s.ButirPertanyaan != null && s.ButirPertanyaan.Count > 0)
                {
                    // This running addition depends on order. An unnumbered 2-item question placed
                    // before "1 – 3" gives 2 and then 3, so the result is 4.
                    maxButir += s.ButirPertanyaan.Count;
                }
            }
            // A maximum of 0, meaning no digits and no items, starts numbering at 1.
            return maxButir > 0 ? maxButir + 1 : 1;
        }

        /// <summary>
        /// Numbers questions by position and gives each one the next run of consecutive item
        /// numbers. A question with no items still takes one number. Example: item counts 3, 1 and
        /// 0 give ranges "1 – 3", "4" and "5", using an en dash.
        /// </summary>
        private void RenumberNaskahSoal(NaskahSoalData naskah)
        {
            if (naskah == null || naskah.SoalList == null) return;
            // The blueprint was built for the questions as they were, so it is dropped and built
            // again from the edited paper when it is next shown.
            naskah.KisiKisiList = null;
            int currentButirIndex = 1;

            for (int i = 0; i < naskah.SoalList.Count; i++)
            {
                var s = naskah.SoalList[i];
                s.Nomor = i + 1;

                int butirCount = (s.ButirPertanyaan != null && s.ButirPertanyaan.Count > 0) ? s.ButirPertanyaan.Count : 1;

                int startButir = currentButirIndex;
                int endButir = startButir + butirCount - 1;
                currentButirIndex = endButir + 1;

                s.NomorButir = (butirCount == 1) ? startButir.ToString() : (startButir + " – " + endButir);

                if (s.ButirPertanyaan != null)
                {
                    for (int j = 0; j < s.ButirPertanyaan.Count; j++)
                    {
                        int nomorButir = startButir + j;
                        // Only a leading number followed by '.' or ')' is rewritten, and its
                        // leading whitespace is dropped, so "  7) Explain" becomes "4. Explain".
                        // Items with no leading number stay as they are, and the preview then
                        // numbers them by their position within the question.
                        s.ButirPertanyaan[j] = Regex.Replace(s.ButirPertanyaan[j], @"^\s*\d+[\.\)]", nomorButir + ".");
                    }
                }
            }
        }

        /// <summary>
        /// Turns text into a file-name fragment made of letters, digits, '-' and '_'. Every other
        /// character becomes '_', and the result is trimmed of underscores at both ends. Example:
        /// "A &amp; B" becomes "A___B" and then "A_B"; input made only of symbols, or empty input,
        /// returns the fallback.
        /// </summary>
        private static string SanitizeFileName(string input, string fallback)
        {
            if (string.IsNullOrEmpty(input)) return fallback;
            StringBuilder sb = new StringBuilder();
            foreach (char c in input)
            {
                if (char.IsLetterOrDigit(c) || c == '-' || c == '_')
                {
                    sb.Append(c);
                }
                else
                {
                    sb.Append('_');
                }
            }
            string res = sb.ToString().Trim('_');
            // Collapsing repeats one pass at a time until no "__" remains, so any run of
            // underscores ends up as a single one.
            while (res.Contains("__"))
            {
                res = res.Replace("__", "_");
            }
            return string.IsNullOrEmpty(res) ? fallback : res;
        }

        /// <summary>
        /// Saves the paper as a Word document. If no paper exists yet, one is generated from the
        /// current form settings, with fixed defaults for missing controls, and rendered before the
        /// save dialog opens.
        /// </summary>
        private void BtnExportSoalDocx_Click(object sender, EventArgs e)
        {
            if (_currentNaskah == null)
            {
                string bentuk = cmbBentukSoal != null ? cmbBentukSoal.Text : "Esai / Uraian Analitis (OBE)";
                string levelSoal = cmbLevelSoal != null ? cmbLevelSoal.Text : "Sedang (Standar C3-C4)";
                string bahasa = cmbBahasaSoal != null ? cmbBahasaSoal.Text : "Bahasa Indonesia";
                int jumlah = numJumlahSoal != null ? (int)numJumlahSoal.Value : 5;

                // This generation step is outside the try block below, so an exception here is not
                // caught by this handler's error message.
                _currentNaskah = SoalAiEngine.GenerateNaskahSoal(
                    _rps,
                    cmbJenisAsesmenSoal.Text,
                    txtHariTanggalSoal.Text,
                    txtJamWaktuSoal.Text,
                    cmbSifatUjianSoal.Text,
                    bentuk,
                    levelSoal,
                    bahasa,
                    jumlah,
                    rbGeminiAi.Checked,
                    txtGeminiKey.Text.Trim(),
                    cmbModel.Text.Split(' ')[0]);
                RenderNaskahSoalToUi(_currentNaskah);
            }

            using (SaveFileDialog sfd = new SaveFileDialog())
            {
                sfd.Filter = "Dokumen Word (*.docx)|*.docx";
                string safeMk = SanitizeFileName(_rps.NamaMK, "MataKuliah");
                // Only the text before the first '(' of the assessment type is used, so "UTS
                // (Ujian Tengah Semester)" names the file "Soal_UTS_<course>.docx".
                string jenisSafe = SanitizeFileName(cmbJenisAsesmenSoal.Text.Split('(')[0].Trim(), "Soal");
                sfd.FileName = "Soal_" + jenisSafe + "_" + safeMk + ".docx";
                if (sfd.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        SoalDocxGenerator.GenerateDocx(_currentNaskah, sfd.FileName);
                        // The path is recorded only after the document was generated without an
                        // exception, and before the offer to open it.
                        _lastGeneratedSoalDocxPath = sfd.FileName;
                        statusLabel.Text = "Naskah soal Word berhasil disimpan ke: " + sfd.FileName;
                        if (MessageBox.Show("Naskah soal Word berhasil dibuat!\n\nApakah Anda ingin langsung membukanya di Microsoft Word?", "Ekspor Berhasil", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                        {
                            WordIntegration.OpenDocxInWord(sfd.FileName);
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Gagal mengekspor naskah soal Word:\n" + ex.Message, "Error Ekspor", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Exports the questions as a plain text file for import into a learning system. A missing
        /// paper is generated as in the Word export, but here the case-study text box content is
        /// also passed to the generator as a custom case.
        /// </summary>
        private void BtnExportLms_Click(object sender, EventArgs e)
        {
            if (_currentNaskah == null)
            {
                string bentuk = cmbBentukSoal != null ? cmbBentukSoal.Text : "Esai / Uraian Analitis (OBE)";
                string levelSoal = cmbLevelSoal != null ? cmbLevelSoal.Text : "Sedang (Standar C3-C4)";
                string bahasa = cmbBahasaSoal != null ? cmbBahasaSoal.Text : "Bahasa Indonesia";
                int jumlah = numJumlahSoal != null ? (int)numJumlahSoal.Value : 5;
                string customKasus = txtStudiKasusNarasi != null ? txtStudiKasusNarasi.Text.Trim() : null;

                _currentNaskah = SoalAiEngine.GenerateNaskahSoal(
                    _rps,
                    cmbJenisAsesmenSoal.Text,
                    txtHariTanggalSoal.Text,
                    txtJamWaktuSoal.Text,
                    cmbSifatUjianSoal.Text,
                    bentuk,
                    levelSoal,
                    bahasa,
                    jumlah,
                    rbGeminiAi.Checked,
                    txtGeminiKey.Text.Trim(),
                    cmbModel.Text.Split(' ')[0],
                    customKasus);
                RenderNaskahSoalToUi(_currentNaskah);
            }

            using (SaveFileDialog sfd = new SaveFileDialog())
            {
                sfd.Title = "Ekspor Butir Soal ke Format LMS (Moodle / Edlink / Canvas / Google Forms Quiz)";
                sfd.Filter = "Moodle Aiken Format (*.txt)|*.txt|Moodle GIFT Format (*.gift.txt)|*.gift.txt|Semua File (*.*)|*.*";
                string safeMk = SanitizeFileName(_rps.NamaMK, "MataKuliah");
                string jenisSafe = SanitizeFileName(cmbJenisAsesmenSoal.Text.Split('(')[0].Trim(), "Soal");
                sfd.FileName = "LMS_Quiz_" + jenisSafe + "_" + safeMk + ".txt";
                if (sfd.ShowDialog(this) == DialogResult.OK)
                {
                    try
                    {
                        string lmsText = "";
                        // `FilterIndex` is 1-based. Only the first filter gives Aiken output; the
                        // GIFT filter and the all-files filter both give GIFT output.
                        if (sfd.FilterIndex == 1)
                        {
                            lmsText = SoalLmsExporter.ExportToAiken(_currentNaskah);
                        }
                        else
                        {
                            lmsText = SoalLmsExporter.ExportToGift(_currentNaskah);
                        }
                        // The whole export text is written in one call as UTF-8 and replaces any
                        // existing file at that path.
                        File.WriteAllText(sfd.FileName, lmsText, Encoding.UTF8);
                        statusLabel.Text = "Naskah soal LMS berhasil diekspor ke: " + sfd.FileName;

                        string formatName = sfd.FilterIndex == 1 ? "Moodle Aiken Format" : "Moodle GIFT Format";
                        string msg = "Berkas Soal LMS Berhasil Diekspor!\n\n" +
                                     "Lokasi: " + sfd.FileName + "\n" +
                                     "Format: " + formatName + "\n\n" +
                                     "PANDUAN IMPOR KE LMS:\n" +
                                     "1. Buka Moodle / Edlink / LMS kampus Anda.\n" +
                                     "2. Masuk ke 'Bank Soal' (Question Bank) -> 'Impor' (Import).\n" +
                                     "3. Pilih format berkas: " + (sfd.FilterIndex == 1 ? "Aiken format (khusus Pilihan Ganda)" : "GIFT format (Pilihan Ganda & Esai)") + ".\n" +
                                     "4. Unggah berkas .txt ini. Seluruh butir soal dan kunci jawaban akan otomatis terpasang!";
                        MessageBox.Show(msg, "Ekspor LMS Sukses", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Gagal mengekspor berkas LMS:\n" + ex.Message, "Error Ekspor LMS", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }
    }
}
