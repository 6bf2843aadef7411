/*
 * Floating panel that edits one stage's setpoint, rate and pump settings and shows its live
 * status. Init copies the stored settings into the inputs. Loaded opens the link and starts a
 * one-second poll of status and temperature. The set-temperature handler saves the inputs, pushes
 * them to the stage and starts heating, and Stop halts it. SaveSettings writes the inputs back
 * into the stage's settings object and stores the settings of every stage of the driver; Exit and
 * the Save button both go through it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Document;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Hardware.Cryostat;
using System.Windows.Threading;

namespace Cryostat
{
    public partial class Control : PlugInBase
    {
        internal Cryostat cryostat = null;
        internal DispatcherTimer timer = null;
        public Control()
        {
            InitializeComponent();
            Loaded += Control_Loaded;
            Unloaded += Control_Unloaded;
        }

        /// <summary>
        /// Accepts any CryostatBase but casts it to Cryostat, so another type throws here. A null
        /// stage leaves the inputs at their XAML defaults, and the method returns true either way.
        /// </summary>
        public bool Init(CryostatBase cryostat)
        {
            this.cryostat = (Cryostat)cryostat;
            if (this.cryostat != null)
            {
                ctrlSetTemp.Value = this.cryostat.Settings.Temperature;
                ctrlRate.Minimum = this.cryostat.Settings.RateMin;
                ctrlRate.Maximum = this.cryostat.Settings.RateMax;
                ctrlRate.Value = this.cryostat.Settings.Rate;
                if (this.cryostat.Settings.PumpModeAuto)
                    ctrlPumpAutoMode.IsChecked = true;
                else
                    ctrlPumpManualMode.IsChecked = true;
                ctrlPumpSpeed.Minimum = this.cryostat.Settings.PumpSpeedMin;
                ctrlPumpSpeed.Maximum = this.cryostat.Settings.PumpSpeedMax;
                ctrlPumpSpeed.Value = this.cryostat.Settings.PumpSpeed;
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
                cryostat.Settings.Temperature = ctrlSetTemp.Value;
                cryostat.Settings.Rate = ctrlRate.Value;
                cryostat.Settings.PumpSpeed = ctrlPumpSpeed.Value;
                cryostat.Settings.PumpModeAuto = ctrlPumpAutoMode.IsChecked.Value;
                // The global list is rebuilt from all stages of the driver, so saving from one
                // panel also stores the current settings of every other stage.
                Global.Settings.Cryostats.Clear();
                foreach (Cryostat c in cryostat.driver.Cryostats)
                {
                    Global.Settings.Cryostats.Add(c.Settings);
                }
                Global.SaveSettings();
            }
        }

        private void Control_Loaded(object sender, RoutedEventArgs e)
        {//open comm port
            if (cryostat.Open())
            {
                // The timer is created only if the link opened. ContextIdle runs each poll only
                // when the dispatcher has nothing more urgent to do.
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
            // Saving first makes Settings.Temperature equal the input, which is the value sent to
            // the stage below.
            SaveSettings();
            if (cryostat.Open())
            {
                cryostat.Setup();
                doLoop = true;
                isFinished = false;
                if (cryostat.SetTemperature(cryostat.Settings.Temperature))
                {
                    btnStart.IsEnabled = false;
                    btnStop.IsEnabled = true;
                }
            }
        }

        private void btnStop_Click(object sender, RoutedEventArgs e)
        {
            cryostat.Stop();
            // A null timer means Loaded could not open the link, so the buttons and the status
            // label are left as they were.
            if (timer != null)
            {
                doLoop = false;
                btnStart.IsEnabled = true;
                btnStop.IsEnabled = false;
                ctrlInfoStatus.Content = "Stopped";
            }
        }

        private bool doLoop = false;
        private bool isFinished = false;
        private void timer_Tick(object sender, EventArgs e)
        {
            // Any failure while polling is swallowed, leaving the last shown status and
            // temperature on screen; underscores in the status name become spaces.
            try
            {
                ctrlInfoStatus.Content = cryostat.GetStatus().ToString().Replace("_", " ");
                ctrlInfoTemp.Content = cryostat.GetTemperature().ToString("#0.0");
            }
            catch { }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            SaveSettings();
        }
    }
}
