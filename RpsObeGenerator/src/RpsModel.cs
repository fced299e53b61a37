/*
 * Holds the data records for a generated RPS document as plain objects with public setters and no
 * validation. CplItem and CpmkItem pair a Kode with a Deskripsi, and a CpmkItem names its CPL by a
 * string. MingguItem, TugasItem and RubrikItem are property bags with one integer key or weight
 * each. BobotItem keeps up to eight per-CPMK weights in fixed properties and reaches them through
 * 1-based index accessors.
 */
namespace RpsObeGenerator
{
    public class CplItem
    {
        public string Kode { get; set; }
        public string Deskripsi { get; set; }

        public CplItem() { }
        public CplItem(string kode, string deskripsi)
        {
            Kode = kode;
            Deskripsi = deskripsi;
        }
    }

    public class CpmkItem
    {
        public string Kode { get; set; }
        public string Deskripsi { get; set; }
        /// <summary>
        /// A free-form string; nothing here checks that it matches the Kode of any CplItem.
        /// </summary>
        public string CplTerkait { get; set; }

        public CpmkItem() { }
        public CpmkItem(string kode, string deskripsi, string cplTerkait)
        {
            Kode = kode;
            Deskripsi = deskripsi;
            CplTerkait = cplTerkait;
        }
    }

    public class MingguItem
    {
        public int Minggu { get; set; }
        public string IdCpmk { get; set; }
        public string DeskripsiCpmk { get; set; }
        public string SubCpmk { get; set; }
        public string Indikator { get; set; }
        public string AsesmenBobot { get; set; }
        public string MateriPustaka { get; set; }
        public string MetodeWaktu { get; set; }
        public string Luring { get; set; }
        public string Daring { get; set; }
    }

    public class TugasItem
    {
        public int Nomor { get; set; }
        public string Judul { get; set; }
        public string Pustaka { get; set; }
        public string Cpmk { get; set; }
        public string Deskripsi { get; set; }
        public string BentukLuaran { get; set; }
        public string IndikatorKriteriaBobot { get; set; }
        public string JadwalPelaksanaan { get; set; }
        public string LainLain { get; set; }
        public string DaftarRujukan { get; set; }
    }

    public class RubrikItem
    {
        public int Nomor { get; set; }
        public string PoinPenilaian { get; set; }
        public string Cpmk { get; set; }
        public string Kategori { get; set; }
        public string SangatKompeten { get; set; }
        public string Kompeten { get; set; }
        public string CukupKompeten { get; set; }
        public string KurangKompeten { get; set; }
        public string TidakKompeten { get; set; }
        /// <summary>
        /// An integer weight held independently of any BobotItem; no code here links or totals the
        /// two.
        /// </summary>
        public int Bobot { get; set; }
    }

    public class BobotItem
    {
        public string BentukPenilaian { get; set; }
        /// <summary>
        /// Stored as given; nothing checks that it equals the sum of Cpmk1 to Cpmk8.
        /// </summary>
        public int BobotTotal { get; set; }
        public int Cpmk1 { get; set; }
        public int Cpmk2 { get; set; }
        public int Cpmk3 { get; set; }
        public int Cpmk4 { get; set; }
        public int Cpmk5 { get; set; }
        public int Cpmk6 { get; set; }
        public int Cpmk7 { get; set; }
        public int Cpmk8 { get; set; }

        public BobotItem() { }
        /// <summary>
        /// Only the first five weights can be set here, and Cpmk6 to Cpmk8 keep their default of 0.
        /// For example, new BobotItem("Tugas", 30, 10, 20) gives Cpmk1 = 10 and Cpmk2 = 20, with
        /// all other weights 0.
        /// </summary>
        public BobotItem(string bentuk, int bobot, int c1 = 0, int c2 = 0, int c3 = 0, int c4 = 0, int c5 = 0)
        {
            BentukPenilaian = bentuk;
            BobotTotal = bobot;
            Cpmk1 = c1; Cpmk2 = c2; Cpmk3 = c3; Cpmk4 = c4; Cpmk5 = c5;
        }

        /// <summary>
        /// The index is 1-based. Any value outside 1 to 8, such as 0 or 9, returns 0, which a
        /// caller cannot tell apart from a stored weight of zero.
        /// </summary>
        public int GetCpmkVal(int index)
        {
            switch (index)
            {
                case 1: return Cpmk1;
                case 2: return Cpmk2;
                case 3: return Cpmk3;
                case 4: return Cpmk4;
                case 5: return Cpmk5;
                case 6: return Cpmk6;
                case 7: return Cpmk7;
                case 8: return Cpmk8;
                default: return 0;
            }
        }

        /// <summary>
        /// Uses the same 1-based numbering as GetCpmkVal. An index outside 1 to 8 matches no case,
        /// so the call changes nothing and raises no error.
        /// </summary>
        public void SetCpmkVal(int index, int val)
        {
            switch (index)
            {
                case 1: Cpmk1 = val; break;
                case 2: Cpmk2 = val; break;
                case 3: Cpmk3 = val; break;
                case 4: Cpmk4 = val; break;
                case 5: Cpmk5 = val; break;
                case 6: Cpmk6 = val; break;
                case 7: Cpmk7 = val; break;
                case 8: Cpmk8 = val; break;
            }
        }
    }
}
