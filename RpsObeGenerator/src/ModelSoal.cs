/*
 * Plain data types for an assessment paper. NaskahSoalData holds the header fields, two
 * instruction lists, one case-study block, the question list and a blueprint (kisi-kisi) list.
 * SoalItem, StudiKasusItem and KisiKisiItem carry the per-entry details. The constructors create
 * every list property empty, so callers can add items without null checks. String fields stay null
 * unless they are assigned or given a constructor default. SoalLmsExporter reads SoalList, NamaMK,
 * JenisAsesmen and BentukSoal from this model.
 */
using System;
using System.Collections.Generic;

namespace RpsObeGenerator
{
    public class SoalItem
    {
        public int Nomor { get; set; }
        public string IdCpmk { get; set; }
        public string DeskripsiCpmk { get; set; }
        /// <summary>
        /// The GIFT export divides this weight evenly across ButirPertanyaan using integer
        /// division. For example, 25 points over 3 entries prints as 8 per entry.
        /// </summary>
        public int BobotPoin { get; set; }
        public string NomorButir { get; set; }
        public string IndikatorMateri { get; set; }
        public string LevelKognitif { get; set; }
        public string NarasiPengantar { get; set; }
        /// <summary>
        /// Each entry is the full text of one sub-question. SoalLmsExporter splits it into lines,
        /// reads lettered lines such as "A." or "A)" as options, and reads a line starting with
        /// "*Kunci" or "*Answer" as the key. The layout of this text therefore decides whether an
        /// entry exports as multiple choice.
        /// </summary>
        public List<string> ButirPertanyaan { get; set; }
        public List<string> RubrikPenskoran { get; set; }

        public SoalItem()
        {
            ButirPertanyaan = new List<string>();
            RubrikPenskoran = new List<string>();
        }
    }

    public class StudiKasusItem
    {
        public string Judul { get; set; }
        public string Narasi { get; set; }
        public string Tabel1Judul { get; set; }
        /// <summary>
        /// Each row is a string array; nothing here fixes the number of columns or ties the rows to
        /// Tabel1Judul.
        /// </summary>
        public List<string[]> Tabel1Rows { get; set; }
        public string Tabel2Judul { get; set; }
        public List<string[]> Tabel2Rows { get; set; }
        public string Tabel3Judul { get; set; }
        public List<string[]> Tabel3Rows { get; set; }

        public StudiKasusItem()
        {
            Tabel1Rows = new List<string[]>();
            Tabel2Rows = new List<string[]>();
            Tabel3Rows = new List<string[]>();
        }
    }

    public class NaskahSoalData
    {
        public string JenisAsesmen { get; set; }
        public string PerguruanTinggi { get; set; }
        public string Fakultas { get; set; }
        public string ProgramStudi { get; set; }
        public string NamaMK { get; set; }
        public string KodeMK { get; set; }
        public string DosenPengampu { get; set; }
        public string Semester { get; set; }
        public string HariTanggal { get; set; }
        public string JamWaktu { get; set; }
        public string SifatUjian { get; set; }
        public string BobotAsesmen { get; set; }
        public string BentukSoal { get; set; }
        public string LevelSoal { get; set; }
        public string Bahasa { get; set; }
        /// <summary>
        /// The default of 5 is only a stored value. The exporters iterate SoalList and do not read
        /// this count, so it can differ from SoalList.Count.
        /// </summary>
        public int JumlahSoal { get; set; }
        public List<string> Perhatian { get; set; }
        public List<string> PetunjukPengerjaan { get; set; }
        public StudiKasusItem StudiKasus { get; set; }
        public List<SoalItem> SoalList { get; set; }
        public List<KisiKisiItem> KisiKisiList { get; set; }
        /// <summary>
        /// Taken from the local clock when the object is constructed. Export headers print
        /// DateTime.Now at export time instead of this value.
        /// </summary>
        public DateTime TanggalDibuat { get; set; }

        public NaskahSoalData()
        {
            // These defaults describe a midterm essay paper of medium level in Indonesian. NamaMK
            // and the other unset strings start null, and the exporters substitute fallback text
            // for NamaMK and JenisAsesmen.
            JenisAsesmen = "Ujian Tengah Semester (UTS)";
            BentukSoal = "Esai / Uraian Analitis";
            LevelSoal = "Sedang";
            Bahasa = "Indonesia";
            JumlahSoal = 5;
            Perhatian = new List<string>();
            PetunjukPengerjaan = new List<string>();
            StudiKasus = new StudiKasusItem();
            SoalList = new List<SoalItem>();
            KisiKisiList = new List<KisiKisiItem>();
            TanggalDibuat = DateTime.Now;
        }
    }

    public class KisiKisiItem
    {
        public int Nomor { get; set; }
        public string KodeCpl { get; set; }
        public string DeskripsiCpl { get; set; }
        public string KodeCpmk { get; set; }
        public string DeskripsiCpmk { get; set; }
        public string PokokBahasan { get; set; }
        public string IndikatorSoal { get; set; }
        public string LevelBloom { get; set; }
        public string BentukSoal { get; set; }
        public string NomorButir { get; set; }
        public int BobotPoin { get; set; }

        public KisiKisiItem()
        {
            // The default maps the item to CPL 01 / CPMK 1 at Bloom level C3 with 25 points. Nomor
            // starts at 0 and the text fields start null.
            KodeCpl = "CPL 01";
            KodeCpmk = "CPMK 1";
            LevelBloom = "C3";
            BentukSoal = "Esai";
            BobotPoin = 25;
        }
    }
}
