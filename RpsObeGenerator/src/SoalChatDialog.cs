/*
 * Hosts a chat window where typed text or preset chip buttons are sent to
 * SoalChatAssistant.ProcessUserMessage, together with the current settings read through the getter
 * delegates passed to the constructor. When the result asks for regeneration, the OnApplyCommand
 * callback receives it so the owner can apply it. Every reply, successful or not, is appended to a
 * read-only RichTextBox history under a timestamped header. The layout is built in code, and the
 * docking order decides where each panel sits.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace RpsObeGenerator
{
    public class SoalChatDialog : Form
    {
        private Panel pnlHeader;
        private Label lblHeaderTitle;
        private Label lblHeaderSubtitle;
        private RichTextBox rtfChatHistory;
        private FlowLayoutPanel flowChips;
        private Panel pnlBottom;
        private TextBox txtInput;
        private Button btnSend;
        private Button btnClose;
        /// <summary>
        /// Set by the owner after construction; when it is null, recognised commands still get a
        /// reply but nothing is applied.
        /// </summary>
        public Action<SoalChatCommandResult> OnApplyCommand;

        /// <summary>
        /// Read fresh on every send, so the assistant sees the settings as they are at that moment,
        /// not as they were when the dialog opened.
        /// </summary>
        private Func<string> _getBahasa;
        private Func<string> _getBentuk;
        private Func<string> _getLevel;
        private Func<int> _getJumlah;
        private Func<string> _getJenis;

        public SoalChatDialog(Func<string> getBahasa, Func<string> getBentuk, Func<string> getLevel, Func<int> getJumlah, Func<string> getJenis)
        {
            _getBahasa = getBahasa;
            _getBentuk = getBentuk;
            _getLevel = getLevel;
            _getJumlah = getJumlah;
            _getJenis = getJenis;
            // The controls must exist before the welcome text is written into the history box.
            InitializeComponent();
            AppendWelcomeMessage();
        }

        /// <summary>
        /// Docked controls are laid out from the last one added inward. The header and bottom bar
        /// are added last so they take the edges, the chips sit just above the bottom bar, and the
        /// history fills the rest. The same rule puts Close at the far right of the bottom bar with
        /// Send to its left. Enter without Shift sends, and its key press is suppressed.
        /// </summary>
        private void InitializeComponent()
        {
            this.Text = "💬 Asisten Chat AI • Ubah Jenis Soal, Bahasa & Regenerate Naskah";
            this.Size = new Size(780, 620);
            this.MinimumSize = new Size(640, 480);
            this.StartPosition = FormStartPosition.CenterParent;
            this.Font = new Font("Segoe UI", 9F);
            this.BackColor = Color.FromArgb(248, 250, 252);
            this.ShowIcon = false;

            // Header Panel
            pnlHeader = new Panel { Dock = DockStyle.Top, Height = 64, BackColor = Color.FromArgb(30, 27, 75), Padding = new Padding(16, 10, 16, 10) };
            pnlHeader.Paint += (s, e) =>
            {
                using (System.Drawing.Drawing2D.LinearGradientBrush brush = new System.Drawing.Drawing2D.LinearGradientBrush(
                    pnlHeader.ClientRectangle,
                    Color.FromArgb(49, 46, 129),
                    Color.FromArgb(76, 29, 149),
                    45f))
                {
                    e.Graphics.FillRectangle(brush, pnlHeader.ClientRectangle);
                }
            };

            lblHeaderTitle = new Label
            {
                Text = "💬 ASISTEN CHAT AI ASESMEN OBE",
                Font = new Font("Segoe UI", 11.5F, FontStyle.Bold),
                ForeColor = Color.White,
                Dock = DockStyle.Top,
                Height = 24
            };

            lblHeaderSubtitle = new Label
            {
                Text = "Ketik perintah percakapan untuk mengubah bahasa, bentuk soal, jumlah, atau tingkat kesulitan secara otomatis.",
                Font = new Font("Segoe UI", 8.5F),
                ForeColor = Color.FromArgb(224, 231, 255),
                Dock = DockStyle.Top,
                Height = 20
            };

            pnlHeader.Controls.Add(lblHeaderSubtitle);
            pnlHeader.Controls.Add(lblHeaderTitle);

            // Bottom Panel
            pnlBottom = new Panel { Dock = DockStyle.Bottom, Height = 60, BackColor = Color.White, Padding = new Padding(12, 10, 12, 10) };

            txtInput = new TextBox
            {
                Dock = DockStyle.Fill,
                Font = new Font("Segoe UI", 10F),
                BackColor = Color.FromArgb(248, 250, 252)
            };
            txtInput.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Return && !e.Shift)
                {
                    e.SuppressKeyPress = true;
                    SendMessage(txtInput.Text);
                }
            };

            btnSend = new Button
            {
                Text = "🚀 Kirim & Terapkan",
                Dock = DockStyle.Right,
                Width = 160,
                BackColor = Color.FromArgb(124, 58, 237),
                ForeColor = Color.White,
                FlatStyle = FlatStyle.Flat,
                Font = new Font("Segoe UI", 9F, FontStyle.Bold),
                Cursor = Cursors.Hand,
                Margin = new Padding(8, 0, 0, 0)
            };
            btnSend.FlatAppearance.BorderSize = 0;
            btnSend.Click += (s, e) => SendMessage(txtInput.Text);

            btnClose = new Button
            {
                Text = "Tutup",
                Dock = DockStyle.Right,
                Width = 75,
                BackColor = Color.FromArgb(241, 245, 249),
                ForeColor = Color.FromArgb(71, 85, 105),
                FlatStyle = FlatStyle.Flat,
                Font = new Font("Segoe UI", 9F),
                Cursor = Cursors.Hand,
                Margin = new Padding(8, 0, 8, 0)
            };
            btnClose.FlatAppearance.BorderSize = 0;
            btnClose.Click += (s, e) => this.Close();

            var inputContainer = new Panel { Dock = DockStyle.Fill, Padding = new Padding(0, 0, 8, 0) };
            inputContainer.Controls.Add(txtInput);

            pnlBottom.Controls.Add(inputContainer);
            pnlBottom.Controls.Add(btnSend);
            pnlBottom.Controls.Add(btnClose);

            // Quick Chips
            flowChips = new FlowLayoutPanel
            {
                Dock = DockStyle.Bottom,
                Height = 44,
                BackColor = Color.FromArgb(245, 243, 255),
                Padding = new Padding(8, 6, 8, 4),
                WrapContents = false,
                AutoScroll = true
            };

            AddQuickChip("🇬🇧 Ubah ke Bahasa Inggris", "Ubah semua soal ke Bahasa Inggris");
            AddQuickChip("🇮🇩 Ubah ke Bahasa Indonesia", "Ubah semua soal ke Bahasa Indonesia");
            AddQuickChip("🔘 Pilihan Ganda (20 Soal)", "Ganti jenis soal jadi Pilihan Ganda 20 nomor");
            AddQuickChip("✍\uFE0F Esai Analitis (5 Soal)", "Ubah jenis soal menjadi Esai Analitis 5 nomor");
            AddQuickChip("🔀 Soal Campuran (PG + Esai)", "Ubah ke bentuk Campuran Pilihan Ganda dan Esai");
            AddQuickChip("💼 Studi Kasus / PjBL", "Ganti bentuk soal jadi Studi Kasus Proyek Terapan");
            AddQuickChip("🎯 Tingkat Sulit (HOTS)", "Ubah tingkat kesulitan ke Sulit HOTS C4-C6");
            AddQuickChip("🎯 Tingkat Sedang (C3-C4)", "Ubah tingkat kesulitan ke Sedang standar C3-C4");
            AddQuickChip("🔁 Regenerate Soal", "Regenerate dan acak butir soal baru");

            // Chat History Panel
            rtfChatHistory = new RichTextBox
            {
                Dock = DockStyle.Fill,
                ReadOnly = true,
                BackColor = Color.White,
                Font = new Font("Segoe UI", 9.5F),
                BorderStyle = BorderStyle.None,
                Padding = new Padding(12)
            };

            // Add controls in correct Dock order
            this.Controls.Add(rtfChatHistory);
            this.Controls.Add(flowChips);
            this.Controls.Add(pnlBottom);
            this.Controls.Add(pnlHeader);
        }

        private void AddQuickChip(string label, string promptText)
        {
            var btn = new Button
            {
                Text = label,
                AutoSize = true,
                Height = 28,
                BackColor = Color.White,
                ForeColor = Color.FromArgb(109, 40, 217),
                FlatStyle = FlatStyle.Flat,
                Font = new Font("Segoe UI", 8.5F, FontStyle.Bold),
                Cursor = Cursors.Hand,
                Margin = new Padding(2, 1, 6, 1)
            };
            btn.FlatAppearance.BorderColor = Color.FromArgb(221, 214, 254);
            // Each chip sends its fixed prompt text, not its label, through the same path as typed
            // input.
            btn.Click += (s, e) => SendMessage(promptText);
            flowChips.Controls.Add(btn);
        }

        private void AppendWelcomeMessage()
        {
            // Clearing first leaves the welcome as the only content in the history.
            rtfChatHistory.Clear();
            AppendAiBubble("👋 Halo! Saya Asisten AI Asesmen RPS OBE.\n\n" +
                           "Anda dapat meminta saya mengubah naskah soal melalui obrolan langsung, seperti:\n" +
                           "• Mengubah Bahasa (Inggris / Indonesia)\n" +
                           "• Mengubah Bentuk Soal (Pilihan Ganda, Esai, Campuran, Studi Kasus)\n" +
                           "• Mengatur Jumlah Soal & Tingkat Kesulitan (Mudah, Sedang, Sulit HOTS)\n" +
                           "• Melakukan Regenerate butir soal dengan variasi baru.\n\n" +
                           "Silakan pilih tombol pintas di bawah atau ketik permintaan Anda!");
        }

        public void SendMessage(string message)
        {
            // Blank or whitespace-only text is dropped here, before it reaches the assistant, so
            // the assistant's empty-input reply never shows from this dialog.
            if (string.IsNullOrEmpty(message) || string.IsNullOrEmpty(message.Trim())) return;

            string userText = message.Trim();
            // The input box is cleared on every send, including chip clicks, so any draft typed
            // there is discarded.
            txtInput.Clear();
            AppendUserBubble(userText);

            // A missing getter falls back to a fixed default; for example, the count becomes 5
            // when no count getter was given.
            string cBahasa = _getBahasa != null ? _getBahasa() : "Bahasa Indonesia";
            string cBentuk = _getBentuk != null ? _getBentuk() : "Esai / Uraian Analitis (OBE)";
            string cLevel = _getLevel != null ? _getLevel() : "Sedang (Standar C3-C4)";
            int cJumlah = _getJumlah != null ? _getJumlah() : 5;
            string cJenis = _getJenis != null ? _getJenis() : "Ujian Tengah Semester (UTS)";

            SoalChatCommandResult result = SoalChatAssistant.ProcessUserMessage(userText, cBahasa, cBentuk, cLevel, cJumlah, cJenis);

            if (result.Success)
            {
                // The callback runs before the reply is shown, and only when the result is
                // successful and asks for regeneration.
                if (result.ShouldRegenerate)
                {
                    if (OnApplyCommand != null)
                    {
                        OnApplyCommand(result);
                    }
                }
                AppendAiBubble(result.ReplyText);
            }
            else
            {
                AppendAiBubble(result.ReplyText);
            }
        }

        private void AppendUserBubble(string text)
        {
            // Moving the caret to the end with an empty selection makes the font and color set
            // next apply only to the appended text.
            rtfChatHistory.SelectionStart = rtfChatHistory.TextLength;
            rtfChatHistory.SelectionLength = 0;

            rtfChatHistory.SelectionFont = new Font("Segoe UI", 9F, FontStyle.Bold);
            rtfChatHistory.SelectionColor = Color.FromArgb(30, 41, 59); // Dark Slate
            rtfChatHistory.AppendText($"\n👤 Anda ({DateTime.Now.ToString("HH:mm")}):\n");
            
            rtfChatHistory.SelectionFont = new Font("Segoe UI", 9.5F, FontStyle.Regular);
            rtfChatHistory.SelectionColor = Color.FromArgb(15, 23, 42);
            rtfChatHistory.AppendText($"{text}\n");

            rtfChatHistory.ScrollToCaret();
        }

        private void AppendAiBubble(string text)
        {
            rtfChatHistory.SelectionStart = rtfChatHistory.TextLength;
            rtfChatHistory.SelectionLength = 0;

            rtfChatHistory.SelectionFont = new Font("Segoe UI", 9F, FontStyle.Bold);
            rtfChatHistory.SelectionColor = Color.FromArgb(109, 40, 217);
            rtfChatHistory.AppendText($"\n🤖 Asisten AI ({DateTime.Now.ToString("HH:mm")}):\n");

            rtfChatHistory.SelectionFont = new Font("Segoe UI", 9.5F, FontStyle.Regular);
            rtfChatHistory.SelectionColor = Color.FromArgb(51, 65, 85);
            // The assistant's bold markers are removed because the text is appended as plain text,
            // while single "*" italic markers are left in.
            string cleanText = text.Replace("**", "");
            rtfChatHistory.AppendText($"{cleanText}\n");

            rtfChatHistory.ScrollToCaret();
        }
    }
}
