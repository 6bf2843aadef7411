/*
 * Edits the SPC trigger mode through a single combo box. Init copies Settings.SPC.TriggerMode into
 * ctrlMode, and SaveSettings copies the selection back. Both skip their work while Settings is
 * null.
 */
using System.Windows;
using System.Windows.Controls;
using DetectorZenvaLia.Settings;
using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem;


namespace DetectorZenvaLia.Controls
{
    /// <summary>
    /// Interaction logic for SettingsTrigger.xaml
    /// </summary>
    public partial class SettingsTrigger : UserControl
    {
        /// <summary>
        /// Runtime Einstellungen
        /// </summary>
        public DetectorSettings Settings;
        #region -> Construction / Destruction / Init


        /// <summary>
        /// Default-Konstruktor
        /// </summary>
        public SettingsTrigger()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Initialisierung
        /// </summary>
        public void Init()
        {
            // Prüfkonditionen
            if (Settings == null)
                return;

            ModeIndex = Settings.SPC.TriggerMode;
        }


        /// <summary>
        /// Einstellungen sofort Uebernehmen
        /// </summary>
        public void SaveSettings()
        {
            // Prüfkonditionen
            if (Settings == null)
                return;

            Settings.SPC.TriggerMode = ModeIndex;
        }


        #endregion -> Construction / Destruction / Init


        #region -> Application


        /// <summary>
        /// Liefert die PeldaRa.Library.PlugInSystem.IApplication Schnittstelle des Hosts.
        /// </summary>
        public IApplication Application
        {
            // Returns the host interface shared through Global.application.
            get { return Global.application; }
        }


        #endregion -> Application


        #region -> Properties


        /// <summary>
        /// Mode in combo
        /// </summary>
        public TriggerMode ModeIndex
        {
            get
            {
                // The TriggerMode enum is mapped by its numeric value onto the combo's item
                // position, so the enum's underlying values and the XAML item order must match.
                // For example, a mode with value 2 selects the third item. With nothing selected,
                // SelectedIndex is -1, which still casts to TriggerMode without error.
                return (TriggerMode)ctrlMode.SelectedIndex;
            }
            set
            {
                ctrlMode.SelectedIndex = (int)value;
            }
        }


        #endregion -> Properties
    }
}
