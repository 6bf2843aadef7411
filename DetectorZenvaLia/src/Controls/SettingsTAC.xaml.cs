/*
 * Edits the time-to-amplitude converter part of the SPC settings: range, gain, offset and the low
 * and high limits. Init copies the five TAC values from the attached DetectorSettings into the
 * child controls, and SaveSettings copies them back in the same order. While Settings is null both
 * return without touching anything. Each property forwards straight to its control's Value, so the
 * controls are the only store for edited values between the two calls.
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
    /// Interaction logic for SettingsTAC.xaml
    /// </summary>
    public partial class SettingsTAC : UserControl
    {
        /// <summary>
        /// Runtime Einstellungen
        /// </summary>
        public DetectorSettings Settings;
        #region -> Construction / Destruction / Init


        /// <summary>
        /// Default-Konstruktor
        /// </summary>
        public SettingsTAC()
        {
            // InitializeComponent builds the named controls from the XAML. Init and every property
            // need them, so the control must be constructed before Settings is attached and Init
            // is called.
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

            Range = Settings.SPC.TAC_Range;
            // Gain is an int and goes to a control whose Value is an int, unlike the double values
            // around it.
            Gain = Settings.SPC.TAC_Gain;
            Offset = Settings.SPC.TAC_Offset;
            LimitLow = Settings.SPC.TAC_LimitLow;
            LimitHigh = Settings.SPC.TAC_LimitHigh;
        }


        /// <summary>
        /// Einstellungen sofort Uebernehmen
        /// </summary>
        public void SaveSettings()
        {
            // Prüfkonditionen
            if (Settings == null)
                return;

            Settings.SPC.TAC_Range = Range;
            Settings.SPC.TAC_Gain = Gain;
            Settings.SPC.TAC_Offset = Offset;
            // Values are written exactly as the controls report them and are not adjusted or
            // cross-checked in this class.
            Settings.SPC.TAC_LimitLow = LimitLow;
            Settings.SPC.TAC_LimitHigh = LimitHigh;
        }


        #endregion -> Construction / Destruction / Init


        #region -> Application


        /// <summary>
        /// Liefert die PeldaRa.Library.PlugInSystem.IApplication Schnittstelle des Hosts.
        /// </summary>
        public IApplication Application
        {
            // Returns the host interface from the shared Global.application.
            get { return Global.application; }
        }


        #endregion -> Application


        #region -> Properties


        /// <summary>
        /// Range
        /// </summary>
        public double Range
        {
            get
            {
                return ctrlRange.Value;
            }
            set
            {
                ctrlRange.Value = value;
            }
        }


        /// <summary>
        /// Gain
        /// </summary>
        public int Gain
        {
            get
            {
                return ctrlGain.Value;

            }
            set
            {
                ctrlGain.Value = value;
            }
        }


        /// <summary>
        /// Offset
        /// </summary>
        public double Offset
        {
            get
            {
                return ctrlOffset.Value;
            }
            set
            {
                ctrlOffset.Value = value;
            }
        }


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
        #endregion -> Properties       
    }
}
