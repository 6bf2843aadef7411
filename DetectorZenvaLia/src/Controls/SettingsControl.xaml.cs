/*
 * A WPF settings panel for one detector that hands the detector's settings object to seven
 * sub-controls (ADC, CFD, General, SYNC, TAC, Trigger, DCC) and writes their values back on save.
 * Init casts the detector, pushes its Settings through the Settings property, initializes each
 * sub-control and starts a one-second timer. Each tick reads count rates from the device, unless
 * an acquisition is active, and shows them on a logarithmic percent scale. Exit stops the timer
 * and then saves. The import and export buttons load or store settings files, and an import
 * re-runs Init.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using PeldaRa.Controls.General;
using PeldaRa.Hardware.Detector;
using PeldaRa.Library;
using DetectorZenvaLia.Settings;

namespace DetectorZenvaLia.Controls
{
    /// <summary>
    ///     Interaction logic for SettingsControl.xaml
    /// </summary>
    public partial class SettingsControl : SettingsUIBase
    {
        #region _Variables

        private Detector detector = null;
        private DetectorSettings settings = null;
        private DispatcherTimer dispatcherTimer = new DispatcherTimer();

        #endregion

        #region _Constructor

        public SettingsControl()
        {
            InitializeComponent();

        }

        #endregion

        #region _Properties

        public DetectorSettings Settings
        {
            get { return settings; }
            set
            {
                settings = value;
                // All sub-controls receive the same reference, so they read and edit one shared
                // settings object.
                ctrlADC.Settings = value;
                ctrlCFD.Settings = value;
                ctrlGeneral.Settings = value;
                ctrlSYNC.Settings = value;
                ctrlTAC.Settings = value;
                ctrlTrigger.Settings = value;
                ctrlDCC.Settings = value;
            }
        }

        public SettingsDCC ControlSettingsDCC
        {
            get { return ctrlDCC; }
        }

        #endregion

        #region _Public Methods

        public override bool Init(DetectorBase detector)
        {
            this.detector = (Detector)detector;
            // Settings is assigned before the null check, so a null detector also clears the
            // sub-controls' settings.
            Settings = this.detector != null ? this.detector.Settings : null;
            if (detector == null)
                return false;

            ctrlWarning.Visibility = Visibility.Hidden;
            ctrlADC.Init();
            ctrlCFD.Init();
            ctrlGeneral.Init();
            ctrlSYNC.Init();
            ctrlTAC.Init();
            ctrlTrigger.Init();
            ctrlDCC.Init();

            startTimer();
            return true;
        }

        public override void Exit()
        {
            // Polling stops first, so no further tick reads rates once the panel is leaving.
            dispatcherTimer.Stop();
            SaveSettings();
        }

        public override void SaveSettings()
        {
            // Without a detector there is nothing to write back; otherwise each sub-control saves
            // its own section.
            if (detector == null)
                return;
            ctrlADC.SaveSettings();
            ctrlCFD.SaveSettings();
            ctrlGeneral.SaveSettings();
            ctrlSYNC.SaveSettings();
            ctrlTAC.SaveSettings();
            ctrlTrigger.SaveSettings();
            ctrlDCC.SaveSettings();
        }

        #endregion


        #region _Private Methods

        public void startTimer()
        {
            // Removing the handler before adding it keeps exactly one subscription when Init runs
            // again, for example after an import.
            dispatcherTimer.Tick -= dispatcherTimer_Tick;
            dispatcherTimer.Tick += dispatcherTimer_Tick;
            dispatcherTimer.Interval = new System.TimeSpan(0, 0, 1);
            dispatcherTimer.Start();
        }

        public void stopTimer()
        {
            if (dispatcherTimer != null)
            {
                dispatcherTimer.Stop();
            }
        }

        void dispatcherTimer_Tick(object sender, System.EventArgs e)
        {
            // Rates are not read while an acquisition runs; the status bars keep their last
            // values.
            if (detector.acquisitionIsActive)
                return;

            SPCM.SPCRateValues rates = new SPCM.SPCRateValues();
            short errcode = SPCM.read_rates(detector.deviceIndex, ref rates);
            ctrlStatusSYNC.Value = LogToPercent(rates.sync_rate);
            ctrlStatusCFD.Value = LogToPercent(rates.cfd_rate);
            ctrlStatusTAC.Value = LogToPercent(rates.tac_rate);
            ctrlStatusADC.Value = LogToPercent(rates.adc_rate);
        }

        /// <summary>
        /// Maps a rate onto a log scale where 1 gives 0% and 1e8 gives 100%. For example, 10000
        /// gives 100 * 4 / 8 = 50%. Values of 1 or less return 0, which also keeps zero and
        /// negative values out of the logarithm. Rates above 1e8 yield more than 100.
        /// </summary>
        private double LogToPercent(float val)
        {
            if (val <= 1.0)
                return 0;
            else
                return 100.0 * Math.Log(val) / Math.Log(100000000.0);
        }

        /// <summary>
        /// Shows the warning for any nonzero code and hides it for zero; exceptions thrown while
        /// doing so are swallowed.
        /// </summary>
        private void HandleError(int errcode, string title)
        {
            try
            {
                if (errcode != 0)
                {
                    ctrlWarning.Visibility = Visibility.Visible;
                }
                else
                    ctrlWarning.Visibility = Visibility.Hidden;
            }
            catch (System.Exception)
            {
            }
        }

        private void ctrlEnableOutputs_Click(object sender, RoutedEventArgs e)
        {
            // Sends the checkbox state to the detector's DCC output switch.
            detector.DCC_setOutput(ctrlEnableOutputs.IsChecked.Value);
        }

        private void btnIO_Click(object sender, RoutedEventArgs e)
        {
            System.IO.FileInfo EntryAssembly = new System.IO.FileInfo(Assembly.GetExecutingAssembly().Location);
            string detectorPath = Global.SettingsPluginsPath;

            // The import and export buttons share this handler and are told apart by the sender.
            if (sender == btnImport)
            {
                string filename = PeldaRa.Library.Tools.FileDialogs.OpenFileDialog("", " *.zenvalia", "Settings-File", detectorPath);
                if (!string.IsNullOrEmpty(filename))
                {
                    detector.LoadSettings(filename);
                    // Init is re-run so the sub-controls pick up the newly loaded settings and the
                    // rate timer restarts.
                    Init(detector);
                }
            }
            else if (sender == btnExport)
            {
                string filename = PeldaRa.Library.Tools.FileDialogs.SaveFileDialog("", "*.zenvalia", "Settings-File", detectorPath);
                if (!string.IsNullOrEmpty(filename))
                {
                    detector.SaveSettings(filename);
                }
            }
        }

        #endregion
    }
}
