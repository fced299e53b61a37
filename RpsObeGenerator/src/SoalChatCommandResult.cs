/*
 * Carries the outcome of a chat command: success and reply text, flags for regenerating or for a
 * help or greeting reply, and replacement settings that stay null unless set. Success starts true.
 */
namespace RpsObeGenerator
{
    public class SoalChatCommandResult
    {
        public bool Success { get; set; }
        public string ReplyText { get; set; }

        // Parsing directives
        public bool ShouldRegenerate { get; set; } = false;
        public bool IsHelpOrGreeting { get; set; } = false;

        public string NewBahasa { get; set; }
        public string NewBentukSoal { get; set; }
        public string NewLevel { get; set; }
        public int? NewJumlahSoal { get; set; }
        public string NewJenisAsesmen { get; set; }

        public SoalChatCommandResult()
        {
            Success = true;
            ShouldRegenerate = false;
        }
    }
}
