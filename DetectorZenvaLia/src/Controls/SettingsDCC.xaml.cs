/*
 * Edits the DCC section of the detector settings: a gain for connector 3 plus the cooling switch,
 * current and voltage. Init copies the four DCC values from the attached DetectorSettings into the
 * child controls, and SaveSettings copies them back in the same order. With Settings null both
 * return at once, so the owner assigns Settings before calling Init. Between those calls the check
 * box and the numeric controls are the only holders of the edited values.
 */
using System.Windows;
using System.Windows.Controls;
using DetectorZenvaLia.Settings;
using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem;


namespace DetectorZenvaLia.Controls
{
    /// <summary>
    /// Interaction logic for SettingsDCC.xaml
    /// </summary>
    public partial class SettingsDCC : UserControl
    {
        /// <summary>
        /// Runtime Einstellungen
        /// </summary>
        public DetectorSettings Settings;
        #region -> Construction / Destruction / Init


        /// <summary>
        /// Default-Konstruktor
        /// </summary>
        public SettingsDCC()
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

            // Each assignment runs the matching property setter, which pushes the value into its
            // control. CoolingEnabled sets IsChecked from a plain bool, so this path leaves the
            // box either checked or unchecked.
            Connector3Gain = Settings.DCC.Connector3Gain;
            CoolingEnabled = Settings.DCC.CoolingEnabled;
            CoolingAmpere = Settings.DCC.CoolingAmpere;
            CoolingVoltage = Settings.DCC.CoolingVoltage;
        }


        /// <summary>
        /// Einstellungen sofort Uebernehmen
        /// </summary>
        public void SaveSettings()
        {
            // Prüfkonditionen
            if (Settings == null)
                return;

            // SaveSettings reads the controls through the same properties, so the saved state is
            // exactly what the user sees at the time of the call.
            Settings.DCC.Connector3Gain = Connector3Gain;
            Settings.DCC.CoolingEnabled = CoolingEnabled;
            Settings.DCC.CoolingAmpere = CoolingAmpere;
            Settings.DCC.CoolingVoltage = CoolingVoltage;
        }


        #endregion -> Construction / Destruction / Init


        #region -> Application


        /// <summary>
        /// Liefert die PeldaRa.Library.PlugInSystem.IApplication Schnittstelle des Hosts.
        /// </summary>
        public IApplication Application
        {
            // Returns the host interface kept in Global.application.
            get { return Global.application; }
        }


        #endregion -> Application


        #region -> Properties


        /// <summary>
        /// Verstärkung Con3
        /// </summary>
        public double Connector3Gain
        {
            get
            {
                return ctrlConnector3Gain.Value;
            }
            set
            {
                ctrlConnector3Gain.Value = value;
            }
        }


        /// <summary>
        /// Kühlung verwenden
        /// </summary>
        public bool CoolingEnabled
        {
            get
            {
                // IsChecked is a nullable bool, and the cast unwraps it into a plain bool, so the
                // getter expects the box to be checked or unchecked rather than indeterminate.
                return (bool)ctrlCoolingEnabled.IsChecked;
            }
            set
            {
                ctrlCoolingEnabled.IsChecked = value;
            }
        }


        /// <summary>
        /// Kühlstrom
        /// </summary>
        public double CoolingAmpere
        {
            get
            {
                return ctrlCoolingAmpere.Value;
            }
            set
            {
                ctrlCoolingAmpere.Value = value;
            }
        }


        /// <summary>
        /// Kühlspannung
        /// </summary>
        public double CoolingVoltage
        {
            get
            {
                return ctrlCoolingVoltage.Value;
            }
            set
            {
                ctrlCoolingVoltage.Value = value;
            }
        }

        #endregion -> Properties
        
        #region -> Event-Callbacks


        private void ctrlCoolingEnabled_Click(object sender, RoutedEventArgs e)
        {

        }


        #endregion -> Event-Callbacks
    }
}
