/*
 * Edits the analog-to-digital converter group of the SPC settings, which is two combo-box
 * selections and one count value. Init copies ADC_ResolutionIndex, ADC_DitherRangeIndex and
 * ADC_CountIncrement from the attached DetectorSettings into the child controls. SaveSettings
 * copies the current control state back. Between those calls the controls themselves hold the
 * values, so the public properties read and write live UI state. Settings must be assigned before
 * Init is called, and while it is null both methods return without doing anything.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DetectorZenvaLia.Settings;
using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem;


namespace DetectorZenvaLia.Controls
{
    /// <summary>
    /// Interaction logic for SettingsADC.xaml
    /// </summary>
    public partial class SettingsADC : UserControl
    {
        /// <summary>
        /// Runtime Einstellungen
        /// </summary>
        public DetectorSettings Settings;
        #region -> Construction / Destruction / Init


        /// <summary>
        /// Default-Konstruktor
        /// </summary>
        public SettingsADC()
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

            // The stored values are positions in the combo lists, not the resolution or dither
            // values themselves, so reordering the XAML items changes what a saved index means.
            ResolutionIndex = Settings.SPC.ADC_ResolutionIndex;
            DitherRange = Settings.SPC.ADC_DitherRangeIndex;
            CountIncrement = Settings.SPC.ADC_CountIncrement;
        }


        /// <summary>
        /// Einstellungen sofort Uebernehmen
        /// </summary>
        public void SaveSettings()
        {
            // Prüfkonditionen
            if (Settings == null)
                return;

            // A combo with nothing selected reports -1, and that value is written into the
            // settings unchanged.
            Settings.SPC.ADC_ResolutionIndex = ResolutionIndex;
            Settings.SPC.ADC_DitherRangeIndex = DitherRange;
            Settings.SPC.ADC_CountIncrement = CountIncrement;
        }


        #endregion -> Construction / Destruction / Init


        #region -> Application


        /// <summary>
        /// Liefert die PeldaRa.Library.PlugInSystem.IApplication Schnittstelle des Hosts.
        /// </summary>
        public IApplication Application
        {
            // Returns the host interface held in the shared Global.application field, the same
            // object for every settings control.
            get { return Global.application; }
        }


        #endregion -> Application


        #region -> Properties


        /// <summary>
        /// Aufloesung (Resolution)
        /// </summary>
        public int ResolutionIndex
        {
            get
            {
                return ctrlResolution.SelectedIndex;
            }
            set
            {
                ctrlResolution.SelectedIndex = value;
            }
        }


        /// <summary>
        /// Dither-Range
        /// </summary>
        public int DitherRange
        {
            get
            {
                return ctrlDitherRange.SelectedIndex;
            }
            set
            {
                ctrlDitherRange.SelectedIndex = value;
            }
        }


        /// <summary>
        /// Count-Increment
        /// </summary>
        public int CountIncrement
        {
            get
            {
                return ctrlCountIncrement.Value;
            }
            set
            {
                ctrlCountIncrement.Value = value;
            }
        }


        #endregion -> Properties
    }
}
