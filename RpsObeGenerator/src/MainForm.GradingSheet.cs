/*
 * Handles two toolbar concerns of the main form. The grading-sheet button copies the screen into
 * _rps, asks for a path and passes _rps to ExcelHelper.ExportObeAssessmentSheet, then offers to
 * open the file. The license button's text and colours follow LicenseManager.Status.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;

namespace RpsObeGenerator
{
    public partial class MainForm : Form
    {
        private void BtnExportGradingSheet_Click(object sender, EventArgs e)
        {
            try
            {
                // Runs first so the export reflects what is on screen rather than earlier saved
                // values.
                SaveUiToData();

                using (SaveFileDialog sfd = new SaveFileDialog())
                {
                    string safeKode = SanitizeFileName(_rps.KodeMK, "MK");
                    string safeNama = SanitizeFileName(_rps.NamaMK, "MataKuliah");
                    // Built from the sanitized course code and name; Trim('_') strips underscores
                    // left at either end.
                    sfd.FileName = string.Format("Form_Nilai_OBE_{0}_{1}.xlsx", safeKode, safeNama).Trim('_');
                    sfd.Filter = "Excel Workbook (*.xlsx)|*.xlsx";
                    sfd.Title = "Ekspor Form Penilaian Mahasiswa & Ketercapaian CPL OBE (.xlsx)";

                    if (sfd.ShowDialog() == DialogResult.OK)
                    {
                        ExcelHelper.ExportObeAssessmentSheet(sfd.FileName, _rps);
                        statusLabel.Text = "Form Nilai OBE berhasil diekspor: " + Path.GetFileName(sfd.FileName);

                        DialogResult res = MessageBox.Show(
                            "Form Penilaian Mahasiswa & Matriks Ketercapaian CPL OBE (.xlsx) berhasil dibuat!\n\n" +
                            "File ini mencakup 3 Sheet interaktif:\n" +
                            "1. Penilaian_Mahasiswa (Formula bobot otomatis & capaian per CPMK)\n" +
                            "2. Matriks_Bobot_OBE (Sinkronisasi CPL-CPMK & Pembagian Bobot)\n" +
                            "3. Ketercapaian_CPL (Rekapitulasi ketuntasan CPL akreditasi prodi)\n\n" +
                            "Apakah Anda ingin langsung membuka file Excel sekarang?",
                            "Ekspor Berhasil",
                            MessageBoxButtons.YesNo,
                            MessageBoxIcon.Information);

                        if (res == DialogResult.Yes)
                        {
                            // With UseShellExecute the workbook opens in whatever program the
                            // system associates with .xlsx.
                            Process.Start(new ProcessStartInfo(sfd.FileName) { UseShellExecute = true });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, from saving the fields to writing the file, ends here with its
                // message; nothing is retried.
                MessageBox.Show("Gagal mengekspor file Excel:\n\n" + ex.Message, "Error Ekspor", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void UpdateLicenseToolbarButton()
        {
            // With no button there is nothing to style.
            if (btnLicenseToolbar == null) return;
            var status = LicenseManager.Status;
            // Only LicensedActive gives the green "Resmi" look; every other status gives the red
            // locked look.
            if (status == LicenseStatus.LicensedActive)
            {
                btnLicenseToolbar.Text = "Lisensi: Resmi";
                btnLicenseToolbar.BackColor = Color.FromArgb(236, 253, 245);
                btnLicenseToolbar.ForeColor = Color.FromArgb(5, 150, 105);
                btnLicenseToolbar.FlatAppearance.BorderColor = Color.FromArgb(167, 243, 208);
            }
            else
            {
                btnLicenseToolbar.Text = "Akses Terkunci";
                btnLicenseToolbar.BackColor = Color.FromArgb(254, 242, 242);
                btnLicenseToolbar.ForeColor = Color.FromArgb(220, 38, 38);
                btnLicenseToolbar.FlatAppearance.BorderColor = Color.FromArgb(254, 202, 202);
            }
        }
    }
}
