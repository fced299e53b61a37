/*
 * Plain data records for an import: MkImportItem and CpmkImportItem rows are bundled with CplItem
 * entries in CurriculumPackage lists, and none of them validate their values.
 */
using System.Collections.Generic;

namespace RpsObeGenerator
{
    public class MkImportItem
    {
        public string KodeMK { get; set; }
        public string NamaMK { get; set; }
        public string RumpunMK { get; set; }
        public int BobotSKS { get; set; }
        public int Semester { get; set; }
        public string Fakultas { get; set; }
        public string ProgramStudi { get; set; }
        public string DosenPengembang { get; set; }
        public string NidnPengembang { get; set; }
        public string KoordinatorRmk { get; set; }
        public string Kaprodi { get; set; }
        public string NidnKaprodi { get; set; }
        public string DeskripsiMK { get; set; }

        /// <summary>
        /// BobotSKS starts at 2 and Semester at 1, so a row whose importer never sets them still
        /// holds these nonzero values.
        /// </summary>
        public MkImportItem()
        {
            BobotSKS = 2; // Default value
            Semester = 1; // Default value
        }

        public override string ToString()
        {
            // Null fields format as empty text, so KodeMK "A1" with a null NamaMK gives "A1 -  (2
            // SKS, Sem 1)".
            return string.Format("{0} - {1} ({2} SKS, Sem {3})", KodeMK, NamaMK, BobotSKS, Semester);
        }
    }

    public class CpmkImportItem
    {
        public string KodeMK { get; set; }
        public string KodeCpmk { get; set; }
        public string Deskripsi { get; set; }
        public string CplTerkait { get; set; }
    }

    public class CurriculumPackage
    {
        public List<MkImportItem> DaftarMK { get; set; }
        public List<CplItem> DaftarCpl { get; set; }
        public List<CpmkImportItem> DaftarCpmk { get; set; }

        /// <summary>
        /// The three lists start empty rather than null, so callers can add to them or loop over
        /// them without a null check.
        /// </summary>
        public CurriculumPackage()
        {
            DaftarMK = new List<MkImportItem>();
            DaftarCpl = new List<CplItem>();
            DaftarCpmk = new List<CpmkImportItem>();
        }
    }
}
