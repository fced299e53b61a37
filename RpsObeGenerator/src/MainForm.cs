/*
 * Sets up the main window around one RpsData model that the form keeps in a field. The constructor
 * runs in a fixed order: it builds the controls, creates a new model, passes that model to
 * AiEngine.LoadPreset with a fixed preset name, binds the model to the UI, then runs the Word
 * check. The fields hold the controls for each tab, including the question tab, plus the most
 * recent generated file paths.
 */
using System.IO.Compression;
using System.Web.Script.Serialization;
using System.Windows.Forms;

namespace RpsObeGenerator
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// The model the form edits. The constructor assigns it before BindDataToUi runs, so
        /// binding always gets a non-null instance.
        /// </summary>
        private RpsData _rps;
        private Panel panelHeader, panelToolbar;
        private Label lblTitle, lblSubtitle;
        private FlowLayoutPanel flowHeaderButtons;
        private Button btnResetForm, btnImportExcel, btnLoadPreset, btnRunAi, btnSaveDocx, btnOpenWord, btnSaveToLibrary, btnOpenLibrary, btnExportRps, btnImportRps, btnMakeExamToolbar, btnLicenseToolbar;
        private TabControl tabControlMain;
        private TabPage tabIdentitas, tabBahanKajian, tabMingguan, tabTugas, tabRubrik, tabBobot, tabWord, tabSoal;
        private TextBox txtUniv, txtFakultas, txtProdi, txtNamaMk, txtKodeMk, txtRumpun, txtTanggal, txtPengembang, txtNidnPengembang, txtKoordinator, txtNidnKoordinator, txtKaprodi, txtNidnKaprodi, txtDeskripsi;
        private NumericUpDown numSks, numSemester, numJumlahTugas;
        private CheckBox chkIncludeQuiz;
        private ComboBox cmbBahasa, cmbModelUts, cmbModelUas;
        private DataGridView gridCpl, gridCpmk;
        private Button btnAddCpl, btnDelCpl, btnAddCpmk, btnDelCpmk, btnPasteCpmk, btnImportCpmk;
        private RadioButton rbOfflineAi, rbGeminiAi;
        private TextBox txtGeminiKey;
        private ComboBox cmbModel;
        private Button btnCallGemini;
        private ListBox listBahanKajian;
        private TextBox txtNewBahan;
        private Button btnAddBahan, btnDelBahan;
        private TextBox txtPustakaUtama, txtPustakaPendukung, txtMediaSoftware, txtMediaHardware;
        private DataGridView gridMingguan, gridRubrik, gridBobot;
        private Button btnRecalcHours, btnSyncObeAlignment;
        private ComboBox cmbTugasSelector;
        private Button btnAddTugas, btnDelTugas;
        private TextBox txtTugasJudul, txtTugasCpmk;
        private ComboBox cmbTugasCpmkQuick;
        private TextBox txtTugasPustaka, txtTugasDeskripsi, txtTugasIndikator, txtTugasJadwal, txtTugasLain;
        private TextBox txtTugasRujukan;
        private ComboBox cmbRubrikSelector;
        private Label lblTotalBobot, lblIku7;
        private Button btnAutoBalanceBobot, btnExportGradingSheet;
        private Label lblWordStatus;
        private Button btnInstallAddin, btnOpenStartupFolder;
        private RichTextBox rtfGuide;
        private StatusStrip statusStrip;
        private ToolStripStatusLabel statusLabel;
        private ToolStripProgressBar progressBar;

        // Soal Tab Elements
        private ComboBox cmbJenisAsesmenSoal, cmbBentukSoal, cmbSifatUjianSoal, cmbLevelSoal, cmbBahasaSoal;
        private TextBox txtHariTanggalSoal, txtJamWaktuSoal, txtBobotAsesmenSoal;
        private NumericUpDown numJumlahSoal;
        private DataGridView gridSoalCpmk;
        private TextBox txtStudiKasusNarasi, txtSoalPreview;
        private Button btnGenerateSoalAi, btnRegenerateSoal, btnChatAiDialog, btnTambahSoal, btnEditSoal, btnHapusSoal, btnRatakanBobot;
        private TextBox txtQuickChat;
        private Label lblTotalBobotBadge;
        private CheckBox chkShowKunci;
        private Button btnCopyClipboard, btnExportSoalDocx, btnExportLms, btnOpenWordSoal;
        /// <summary>
        /// Starts null. The constructor does not assign it, so any code that reads it has to handle
        /// null.
        /// </summary>
        private NaskahSoalData _currentNaskah;
        private string _lastGeneratedSoalDocxPath;
        private Label lblGridTitleSoal, lblCaseTitleSoal, lblSoalTitlePreview;

        /// <summary>
        /// The explicit null matches the default value for a reference field, so this field starts
        /// out with no generated file recorded.
        /// </summary>
        private string _lastGeneratedFile = null;

        public MainForm()
        {
            // Runs first so that the controls declared above exist before the data binding and the
            // Word check run.
            InitializeComponent();
            _rps = new RpsData();
            // The model is passed to the preset loader before binding. A changed or unknown preset
            // name therefore affects what the form shows when it first opens.
            AiEngine.LoadPreset("Sastra & Bahasa Inggris (Creative Writing)", _rps);
            // Comes after the preset load so the controls show the preset's values rather than
            // those of a freshly created model.
            BindDataToUi();
            CheckWordInstallation();
        }
    }
}
