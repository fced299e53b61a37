using System;
using System.Diagnostics;
using System.IO;

namespace RpsObeGenerator
{
    /// <summary>
    /// Finds Microsoft Word through COM and hands documents to it. Without COM the .docx is opened
    /// with the program that owns the file type.
    /// </summary>
    public static class WordIntegration
    {
        public static bool IsWordInstalled()
        {
            try
            {
                return Type.GetTypeFromProgID("Word.Application") != null;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The per-user STARTUP folder that Word reads when it starts; the installer writes its
        /// marker file there too.
        /// </summary>
        public static string GetWordStartupFolder()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Microsoft\\Word\\STARTUP");
        }

        public static bool InstallWordStartupAddin(string exePath, out string msg)
        {
            try
            {
                string startup = GetWordStartupFolder();
                if (!Directory.Exists(startup)) Directory.CreateDirectory(startup);
                string integrationFile = Path.Combine(startup, "RPS_OBE_Integration.txt");
                File.WriteAllText(integrationFile, "RPS OBE AI Generator terhubung dengan Office Word.\nJalur Eksekusi: " + exePath + "\nTanggal Pasang: " + DateTime.Now);
                msg = "Penanda integrasi dipasang di folder Startup Word:\n" + integrationFile;
                return true;
            }
            catch (Exception ex)
            {
                msg = "Gagal memasang integrasi Word: " + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Opens the document in Word through COM, or else with the program that owns .docx. A
        /// failure of the second way is thrown to the caller.
        /// </summary>
        public static string OpenInWord(string docxPath)
        {
            try
            {
                Type wordType = Type.GetTypeFromProgID("Word.Application");
                if (wordType != null)
                {
                    dynamic word = Activator.CreateInstance(wordType);
                    word.Visible = true;
                    word.Documents.Open(docxPath);
                    return "Dokumen dibuka di Microsoft Word.";
                }
            }
            catch { }

            Process.Start(new ProcessStartInfo(docxPath) { UseShellExecute = true });
            return "Dokumen dibuka dengan aplikasi Office bawaan.";
        }

        public static void OpenDocxInWord(string docxPath)
        {
            OpenInWord(docxPath);
        }
    }
}
