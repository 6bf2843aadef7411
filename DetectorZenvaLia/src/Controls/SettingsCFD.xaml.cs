/*
 * Edits the constant-fraction discriminator part of the SPC settings through numeric child
 * controls. Init loads CFD_LimitLow and CFD_ZCLevel from the attached DetectorSettings into
 * ctrlLimitLow and ctrlZCLevel, and SaveSettings writes the current control values back. Both do
 * nothing while Settings is null, so it has to be set first. The properties are thin pass-throughs
 * to each control's Value, so this class keeps no copy of its own.
 */
using System.Windows;
using System.Windows.Controls;
using DetectorZenvaLia.Settings;
using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem;


namespace DetectorZenvaLia.Controls
{
    /// <summary>
    /// Interaction logic for SettingsCFD.xaml
    /// </summary>
    public partial class SettingsCFD : UserControl
    {
        /// <summary>
        /// Runtime Einstellungen
        /// </summary>
        public DetectorSettings Settings;
        #region -> Construction / Destruction / Init


        /// <summary>
        /// Default-Konstruktor
        /// </summary>
        public SettingsCFD()
        {
            // InitializeComponent creates the named child controls from the XAML, and every
            // property below dereferences them, so none may be used before the constructor has
            // run.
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

            LimitLow = Settings.SPC.CFD_LimitLow;
            ZCLevel = Settings.SPC.CFD_ZCLevel;
        }


        /// <summary>
        /// Einstellungen sofort Uebernehmen
        /// </summary>
        public void SaveSettings()
        {
            // Prüfkonditionen
            if (Settings == null)
                return;

            // Values go straight from the controls to Settings.SPC without being adjusted here, so
            // the saved numbers are exactly what the controls report at the moment of the call.
            Settings.SPC.CFD_LimitLow = LimitLow;
            Settings.SPC.CFD_ZCLevel = ZCLevel;
        }


        #endregion -> Construction / Destruction / Init


        #region -> Application


        /// <summary>
        /// Liefert die PeldaRa.Library.PlugInSystem.IApplication Schnittstelle des Hosts.
        /// </summary>
        public IApplication Application
        {
            // Returns the shared host interface held in Global.application.
            get { return Global.application; }
        }


        #endregion -> Application


        #region -> Properties


        /// <summary>
        /// Limit (low)
        /// </summary>
        public double LimitLow
        {
            get
            {
                return ctrlLimitLow.Value;
            }
            set
            {
                ctrlLimitLow.Value = value;
            }
        }


        /// <summary>
        /// Limit (high)
        /// </summary>
        public double LimitHigh
        {
            get
            {
                return ctrlLimitHigh.Value;
            }
            set
            {
                ctrlLimitHigh.Value = value;
            }
        }

        /// <summary>
        /// ZCLevel
        /// </summary>
        public double ZCLevel
        {
            get
            {
                return ctrlZCLevel.Value;
            }
            set
            {
                ctrlZCLevel.Value = value;
            }
        }


        /// <summary>
        /// Hold-Off
        /// </summary>
        public double Hold
        {
            get
            {
                return ctrlHold.Value;
            }
            set
            {
                ctrlHold.Value = value;
            }
        }
        #endregion -> Properties       
    }
}
