using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using RpsObeGenerator;
using Xunit;
using static RpsObe.Tests.FormDriver;

namespace RpsObe.Tests
{
    public class StartTests
    {
        // Program.Main: with no valid licence the licence dialog shows; closing it ends with the
        // locked message, and the main window is never created.
        [Fact]
        public void GeneratorStartsBehindTheLicenceDialogAndStaysLocked()
        {
            MethodInfo main = typeof(MainForm).Assembly.GetType("RpsObeGenerator.Program").GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
            bool dialogShown = false;
            var shown = Answering(DialogResult.OK, () => main.Invoke(null, null), null,
                f => { dialogShown = f is LicenseDialog; f.Close(); });
            Assert.True(dialogShown);
            Assert.StartsWith("Akses Terkunci", Assert.Single(shown));
            Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), f => f is MainForm);
        }

        [Fact]
        public void InstallerInstallsIntoThePickedFolder()
        {
            string target = Path.Combine(Path.GetTempPath(), "rps_install_" + Guid.NewGuid().ToString("N"));
            using (var setup = new RpsObeInstaller.SetupForm())
            {
                setup.Show();
                Get<TextBox>(setup, "txtInstallPath").Text = target;
                Get<CheckBox>(setup, "chkLaunchNow").Checked = false;
                var shown = Answering(DialogResult.OK, () => Click(setup, "BtnInstall_Click"));
                Assert.StartsWith("Instalasi Selesai", Assert.Single(shown));
            }
            string exe = Path.Combine(target, "RPS_OBE_AI_Generator.exe");
            Assert.Equal(File.ReadAllBytes(typeof(MainForm).Assembly.Location), File.ReadAllBytes(exe));
            // The uninstaller deletes the installed files by name and the folder only when empty,
            // so other data in a picked folder stays.
            string script = File.ReadAllText(Path.Combine(target, "Uninstall.bat"));
            Assert.Contains("del /Q \"" + target + "\\RPS_OBE_AI_Generator.exe\"", script);
            Assert.Contains("rmdir \"" + target + "\"", script);
            Assert.Contains(exe, File.ReadAllText(Path.Combine(WordIntegration.GetWordStartupFolder(), "RPS_OBE_Integration.txt")));
            Directory.Delete(target, true);
        }
    }
}
