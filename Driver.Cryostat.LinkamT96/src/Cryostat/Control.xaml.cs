/*
 * Hosts the operator panel for one cryostat. Init copies the device's stored settings into the
 * controls, and the save paths copy them back and persist the settings of every cryostat on the
 * same driver. Loading the panel opens the device and starts a one-second UI timer that shows
 * status and temperature, and unloading stops that timer. A set-temperature request saves the
 * panel first, then opens, sets up and commands the device, and toggles the start and stop
 * buttons.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Library;
using PeldaRa.Hardware.Cryostat;
using PeldaRa.Library.PlugInSystem;
using System.Windows.Threading;

namespace Cryostat
{
    /// <summary>
    /// Interaction logic for Control.xaml
    /// </summary>
    public partial class Control : PlugInBase
    {
        internal Cryostat cryostat = null;
        /// <summary>
        /// Created only when opening the device succeeds on load, so it stays null if that open
        /// fails.
        /// </summary>
        internal DispatcherTimer timer = null;
        private bool isFinished = false;
        private bool doLoop;

        public Control()
        {
            InitializeComponent();

            Loaded += new RoutedEventHandler(Control_Loaded);
            Unloaded += new RoutedEventHandler(Control_Unloaded);
        }

        public bool Init(CryostatBase cryostat)
        {
            // A null argument stays null and skips the control setup; an argument of another type
            // throws on this cast.
            this.cryostat = (Cryostat)cryostat;
            if (this.cryostat != null)
            {
                ctrlSetTemp.Value = this.cryostat.Settings.Temperature;
                // Limits are assigned before the value, so the stored rate is applied against the
                // configured range.
                ctrlRate.Minimum = this.cryostat.Settings.RateMin;
                ctrlRate.Maximum = this.cryostat.Settings.RateMax;
                ctrlRate.Value = this.cryostat.Settings.Rate;

                // Only one of the two mode buttons is checked; SaveSettings reads back just the
                // auto button.
                if (this.cryostat.Settings.PumpModeAuto)
                    ctrlPumpAutoMode.IsChecked = true;
                else
                    ctrlPumpManualMode.IsChecked = true;

                ctrlPumpSpeed.Minimum = this.cryostat.Settings.PumpSpeedMin;
                ctrlPumpSpeed.Maximum = this.cryostat.Settings.PumpSpeedMax;
                ctrlPumpSpeed.Value = this.cryostat.Settings.PumpSpeed;

                ctrlMaxDifference.Value = this.cryostat.Settings.MaxDifference;
            }

            return true;
        }

        public void Exit()
        {
            SaveSettings();
        }

        public void SaveSettings()
        {
            if (cryostat != null)
            {
                // UI values go into this cryostat's settings object before the global list is
                // rebuilt from it.
                cryostat.Settings.Temperature = ctrlSetTemp.Value;
                cryostat.Settings.Rate = ctrlRate.Value;
                cryostat.Settings.PumpSpeed = ctrlPumpSpeed.Value;
                cryostat.Settings.PumpModeAuto = ctrlPumpAutoMode.IsChecked.Value;
                cryostat.Settings.MaxDifference = ctrlMaxDifference.Value;

                // The global list is rebuilt from every cryostat on the driver, so saving here
                // also persists the current settings of the others.
                Global.Settings.Cryostats.Clear();
                foreach (Cryostat c in cryostat.driver.Cryostats)
                {
                    Global.Settings.Cryostats.Add(c.Settings);
                }
                Global.SaveSettings();
            }
        }
        
        private void Control_Loaded(object sender, RoutedEventArgs e)
        {
            if (cryostat.Open() == true)
            {            
                // ContextIdle priority on the panel's dispatcher runs ticks on the UI thread after
                // pending input and background work, so the tick can write to controls directly.
                timer = new DispatcherTimer(DispatcherPriority.ContextIdle, Dispatcher);
                timer.Interval = new TimeSpan(0, 0, 1);
                timer.Tick += timer_Tick;
                timer.Start();
            }
        }

        private void Control_Unloaded(object sender, RoutedEventArgs e)
        {
            if (timer != null)
                timer.Stop();
        }

        private void btnSetTemperature_Click(object sender, RoutedEventArgs e)
        {
            // Saving first puts the entered target into Settings.Temperature, which SetTemperature
            // then reads; reversing the order would send the previously saved value.
            SaveSettings();
            if (cryostat.Open() == true)
            {
                cryostat.Setup();
                doLoop = true;
                isFinished = false;
                if (cryostat.SetTemperature(cryostat.Settings.Temperature) == true)
                {
                    btnStart.IsEnabled = false;
                    btnStop.IsEnabled = true;
                }
            }
        }

        private void btnStop_Click(object sender, RoutedEventArgs e)
        {
            cryostat.Stop();
            if (timer != null)
            {
                // The stop command is sent even without a timer, but the panel state is only
                // updated when the load-time open succeeded.
                doLoop = false;
                btnStart.IsEnabled = true;
                btnStop.IsEnabled = false;
                ctrlInfoStatus.Content = "Stopped";
            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            SaveSettings();
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            // Any exception from reading the device is swallowed, leaving the last shown values
            // and keeping the timer running.
            try
            {
                // Underscores in status names are shown as spaces, e.g. A_B as A B; the
                // temperature shows one decimal, so 23.46 becomes 23.5.
                ctrlInfoStatus.Content = cryostat.GetStatus().ToString().Replace("_", " ");
                ctrlInfoTemp.Content = cryostat.GetTemperature().ToString("#0.0");
            }
            catch
            {}
        }
    }
}
