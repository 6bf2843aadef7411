/*
 * Edits the SYNC input part of the SPC settings: the zero-cross level, the frequency divider and
 * the threshold. Init loads SYNC_ZCLevel, SYNC_FreqDivider and SYNC_Threshold from the attached
 * DetectorSettings into the child controls, and SaveSettings writes the current control values
 * back. Both return immediately while Settings is null. The divider is the one value that is not a
 * plain pass-through: it is stored as a number but shown as a combo selection, and
 * FrequenceDivider translates between the two.
 */
using System.Windows;
using System.Windows.Controls;
using DetectorZenvaLia.Settings;
using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem;


namespace DetectorZenvaLia.Controls
{
    /// <summary>
    /// Interaction logic for SettingsSYNC.xaml
    /// </summary>
    public partial class SettingsSYNC : UserControl
    {
        /// <summary>
        /// Runtime Einstellungen
        /// </summary>
        public DetectorSettings Settings;
        #region -> Construction / Destruction / Init


        /// <summary>
        /// Default-Konstruktor
        /// </summary>
        public SettingsSYNC()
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

            ZCLevel = Settings.SPC.SYNC_ZCLevel;
            // The divider goes through the switch in the FrequenceDivider setter instead of being
            // set on a control value directly.
            FrequenceDivider = Settings.SPC.SYNC_FreqDivider;
            Threshold = Settings.SPC.SYNC_Threshold;
        }


        /// <summary>
        /// Einstellungen sofort Uebernehmen
        /// </summary>
        public void SaveSettings()
        {
            // Prüfkonditionen
            if (Settings == null)
                return;

            Settings.SPC.SYNC_ZCLevel = ZCLevel;
            Settings.SPC.SYNC_FreqDivider = FrequenceDivider;
            Settings.SPC.SYNC_Threshold = Threshold;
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
        /// ZC-Level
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
        /// Frequenz-Divider
        /// </summary>
        public int FrequenceDivider
        {
            get
            {
                // The divider is read from the selected item's Tag string. Each ComboBoxItem in
                // the XAML must therefore carry its divider as Tag text that int.Parse accepts,
                // and the item's position plays no part on this side.
                string tag = (ctrlFreqDivider.SelectedItem as ComboBoxItem).Tag as string;
                return int.Parse(tag);
            }
            set
            {
                // Only the divider values 1, 2 and 4 map to a selection: 1 selects index 0, 2
                // selects index 1 and 4 selects index 2. Any other value falls through the switch
                // and leaves the current selection as it was. For example, a stored 8 keeps
                // whatever item was selected before Init.
                switch (value)
                {
                    case 1:
                        ctrlFreqDivider.SelectedIndex = 0;
                        break;

                    case 2:
                        ctrlFreqDivider.SelectedIndex = 1;
                        break;

                    case 4:
                        ctrlFreqDivider.SelectedIndex = 2;
                        break;
                }
            }
        }


        /// <summary>
        /// Hold-Off
        /// </summary>
        public double Holdoff
        {
            get
            {
                return ctrlHoldoff.Value;
            }
            set
            {
                ctrlHoldoff.Value = value;
            }
        }


        /// <summary>
        /// Threshold
        /// </summary>
        public double Threshold
        {
            get
            {
                return ctrlThreshold.Value;
            }
            set
            {
                ctrlThreshold.Value = value;
            }
        }


        /// <summary>
        /// Delay
        /// </summary>
        public double Delay
        {
            get
            {
                return ctrlDelay.Value;
            }
            set
            {
                ctrlDelay.Value = value;
            }
        }


        #endregion -> Properties
    }
}
