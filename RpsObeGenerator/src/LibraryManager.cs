/*
 * Keeps RPS data as JSON files in a per-user local application data folder and reads them back for
 * the library list, export and import. SaveRps writes plain RpsData, while ExportPackage wraps the
 * data in an RpsPackage with metadata and an optional question set. Every read goes through
 * ImportPackage, which accepts either form, so LoadRps, ImportRps and GetSavedRpsList all handle
 * both kinds of file. JavaScriptSerializer does all reading and writing, with its length limit
 * raised to int.MaxValue so that large documents are not refused.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web.Script.Serialization;

namespace RpsObeGenerator
{
    /// <summary>
    /// Summary row for one library file, built by GetSavedRpsList from the loaded data plus the
    /// file's path and last write time.
    /// </summary>
    public class LibraryItem
    {
        public string FileName { get; set; }
        public string FilePath { get; set; }
        public string KodeMK { get; set; }
        public string NamaMK { get; set; }
        public string ProgramStudi { get; set; }
        public int BobotSKS { get; set; }
        public int Semester { get; set; }
        public int JumlahCpmk { get; set; }
        public int JumlahTugas { get; set; }
        public DateTime TanggalSimpan { get; set; }
    }

    public static class LibraryManager
    {
        /// <summary>
        /// Creates the folder if it is missing, so callers get a path that exists at the time of
        /// the call.
        /// </summary>
        public static string GetLibraryDirectory()
        {
            // This is the local, not roaming, application data folder.
            string localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            string libDir = Path.Combine(localAppData, "RPS_OBE_Generator", "Library");
            if (!Directory.Exists(libDir))
            {
                Directory.CreateDirectory(libDir);
            }
            return libDir;
        }

        public static string SaveRps(RpsData rps)
        {
            if (rps == null) throw new ArgumentNullException("rps");

            string libDir = GetLibraryDirectory();
            // A missing code or name falls back to a fixed part; code "IF 101" with name "Basis
            // Data" gives "IF_101_Basis_Data.rps.json". The name has no date or counter, so a
            // later save with the same code and name overwrites the earlier file.
            string safeKode = string.IsNullOrEmpty(rps.KodeMK) ? "MK" : SanitizeFileName(rps.KodeMK);
            string safeNama = string.IsNullOrEmpty(rps.NamaMK) ? "Tanpa_Nama" : SanitizeFileName(rps.NamaMK);
            string fileName = safeKode + "_" + safeNama + ".rps.json";
            string fullPath = Path.Combine(libDir, fileName);

            JavaScriptSerializer js = new JavaScriptSerializer();
            js.MaxJsonLength = int.MaxValue;
            string json = js.Serialize(rps);
            File.WriteAllText(fullPath, json, System.Text.Encoding.UTF8);
            return fullPath;
        }

        public static List<LibraryItem> GetSavedRpsList()
        {
            List<LibraryItem> list = new List<LibraryItem>();
            string libDir = GetLibraryDirectory();
            if (!Directory.Exists(libDir)) return list;

            List<string> allFiles = new List<string>();
            // Both saved files and exported packages dropped into the folder are listed; the
            // Contains check keeps a path matched by both patterns from showing twice.
            allFiles.AddRange(Directory.GetFiles(libDir, "*.rps.json"));
            foreach (string f in Directory.GetFiles(libDir, "*.rps"))
            {
                if (!allFiles.Contains(f)) allFiles.Add(f);
            }

            foreach (string file in allFiles)
            {
                try
                {
                    // Files that are not RPS data come back null and are skipped, and the catch
                    // below drops any file that throws, so one bad file never hides the rest.
                    RpsData rps = LoadRps(file);
                    if (rps != null)
                    {
                        FileInfo fi = new FileInfo(file);
                        // JumlahTugas uses the list size when a list exists, otherwise the target
                        // count when it is positive, otherwise 3; a null TugasList gives 3 with a
                        // target of 0 and 5 with a target of 5.
                        list.Add(new LibraryItem
                        {
                            FileName = Path.GetFileName(file),
                            FilePath = file,
                            KodeMK = rps.KodeMK ?? "-",
                            NamaMK = rps.NamaMK ?? "Tanpa Nama",
                            ProgramStudi = rps.ProgramStudi ?? "-",
                            BobotSKS = rps.BobotSKS,
                            Semester = rps.Semester,
                            JumlahCpmk = rps.CpmkList != null ? rps.CpmkList.Count : 0,
                            JumlahTugas = rps.TugasList != null ? rps.TugasList.Count : (rps.TargetJumlahTugas > 0 ? rps.TargetJumlahTugas : 3),
                            TanggalSimpan = fi.LastWriteTime
                        });
                    }
                }
                catch { }
            }

            // Newest first, ordered by the file's last write time rather than by any date inside
            // the data.
            list.Sort((a, b) => b.TanggalSimpan.CompareTo(a.TanggalSimpan));
            return list;
        }

        public static RpsData LoadRps(string filePath)
        {
            NaskahSoalData ignoredNaskah;
            return ImportPackage(filePath, out ignoredNaskah);
        }

        /// <summary>
        /// Returns false both when the file is missing and when deletion throws.
        /// </summary>
        public static bool DeleteRps(string filePath)
        {
            try
            {
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                    return true;
                }
            }
            catch { }
            return false;
        }

        public static void ExportPackage(RpsData rps, NaskahSoalData naskahSoal, string targetPath)
        {
            if (rps == null) throw new ArgumentNullException("rps");

            // Summary reads like "IF101 - Basis Data (3 SKS, Sem 4)", with "MK" and "Tanpa Nama"
            // standing in for an empty code or name.
            RpsPackage package = new RpsPackage
            {
                FileType = "RPS_OBE_PACKAGE",
                Version = "2.0",
                ExportedAt = DateTime.Now,
                MachineName = Environment.MachineName,
                Summary = string.Format("{0} - {1} ({2} SKS, Sem {3})", 
                    string.IsNullOrEmpty(rps.KodeMK) ? "MK" : rps.KodeMK, 
                    string.IsNullOrEmpty(rps.NamaMK) ? "Tanpa Nama" : rps.NamaMK, 
                    rps.BobotSKS, rps.Semester),
                RpsData = rps,
                NaskahSoal = naskahSoal
            };

            JavaScriptSerializer js = new JavaScriptSerializer();
            js.MaxJsonLength = int.MaxValue;
            string json = js.Serialize(package);
            File.WriteAllText(targetPath, json, System.Text.Encoding.UTF8);
        }

        public static RpsData ImportPackage(string filePath, out NaskahSoalData naskahSoal)
        {
            // Cleared first so that every failure path returns null for both results.
            naskahSoal = null;
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath)) return null;

            try
            {
                string json = File.ReadAllText(filePath, System.Text.Encoding.UTF8);
                JavaScriptSerializer js = new JavaScriptSerializer();
                js.MaxJsonLength = int.MaxValue;

                // Try as RpsPackage first
                try
                {
                    // A plain RpsData file has no top-level RpsData member, so it fails this check
                    // and goes to the second attempt; a package counts only when its RPS has a
                    // name or a code.
                    RpsPackage pkg = js.Deserialize<RpsPackage>(json);
                    if (pkg != null && pkg.RpsData != null && (!string.IsNullOrEmpty(pkg.RpsData.NamaMK) || !string.IsNullOrEmpty(pkg.RpsData.KodeMK)))
                    {
                        naskahSoal = pkg.NaskahSoal;
                        return pkg.RpsData;
                    }
                }
                catch { }

                // Try as plain RpsData
                try
                {
                    RpsData rps = js.Deserialize<RpsData>(json);
                    // JSON that parses but has neither a name nor a code is treated as not an RPS.
                    if (rps != null && (!string.IsNullOrEmpty(rps.NamaMK) || !string.IsNullOrEmpty(rps.KodeMK)))
                    {
                        return rps;
                    }
                }
                catch { }

                return null;
            }
            catch
            {
                // Reached when reading the file itself fails, for example when it is locked.
                return null;
            }
        }

        public static void ExportRps(RpsData rps, string targetPath)
        {
            ExportPackage(rps, null, targetPath);
        }

        public static RpsData ImportRps(string sourcePath)
        {
            NaskahSoalData ignoredNaskah;
            return ImportPackage(sourcePath, out ignoredNaskah);
        }

        /// <summary>
        /// Each character the OS forbids in file names, then each space, becomes '_', and
        /// underscores are trimmed from both ends; "Basis Data/Lanjut" becomes "Basis_Data_Lanjut".
        /// </summary>
        private static string SanitizeFileName(string name)
        {
            char[] invalid = Path.GetInvalidFileNameChars();
            foreach (char c in invalid)
            {
                name = name.Replace(c, '_');
            }
            return name.Replace(" ", "_").Trim('_');
        }
    }
}
