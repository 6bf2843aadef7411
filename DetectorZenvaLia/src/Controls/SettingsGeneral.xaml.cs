/*
 * Edits the general exposure time of the detector. Init loads ExposureTimeMilliseconds and
 * ExposureTimeUnit from the attached DetectorSettings into ctrlExposureTime, and SaveSettings
 * stores both back. Neither method does anything while Settings is null.
 */
using System.Windows;
using System.Windows.Controls;
using DetectorZenvaLia.Settings;
using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem;


namespace DetectorZenvaLia.Controls
{
    /// <summary>
    /// Interaction logic for SettingsGeneral.xaml
    /// </summary>
    public partial class SettingsGeneral : UserControl
    {
        /// <summary>
        /// Runtime Einstellungen
        /// </summary>
        public DetectorSettings Settings;
        #region -> Construction / Destruction / Init


        /// <summary>
        /// Default-Konstruktor
        /// </summary>
        public SettingsGeneral()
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

            // The amount travels in milliseconds through ValueInMilliseconds, and the unit the
            // control shows it in is stored and restored as a separate setting.
            ExposureTime = Settings.General.ExposureTimeMilliseconds;
            ctrlExposureTime.Unit = Settings.General.ExposureTimeUnit;
        }


        /// <summary>
        /// Einstellungen sofort Uebernehmen
        /// </summary>
        public void SaveSettings()
        {
            // Prüfkonditionen
            if (Settings == null)
                return;

            Settings.General.ExposureTimeMilliseconds = ExposureTime;
            Settings.General.ExposureTimeUnit = ctrlExposureTime.Unit;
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
        /// Exposure-Time
        /// </summary>
        public double ExposureTime
        {
            get
            {
                // ExposureTime covers only the millisecond value. The unit is not part of this
                // property and is handled directly in Init and SaveSettings.
                return ctrlExposureTime.ValueInMilliseconds;
            }
            set
            {
                ctrlExposureTime.ValueInMilliseconds = value;
            }
        }


        #endregion -> Properties
    }
}
