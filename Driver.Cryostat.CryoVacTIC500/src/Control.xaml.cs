/*
 * WPF panel that controls one TIC500 cryostat. Init opens the device and fills the setpoint field
 * and unit label. Once the control is loaded, a one-second dispatcher timer polls status and
 * temperature into the info labels. The Set button saves settings, sends the ramp rate and then
 * the setpoint, and swaps the Start and Stop buttons.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

using PeldaRa.Controls.General.Editors;
using PeldaRa.Hardware.Cryostat;
using PeldaRa.Library.PlugInSystem;
using System.Windows.Threading;
using PeldaRa.Library.Tools;

namespace Cryostat
{ 
    /// <summary>
    /// Interaktionslogik für Control.xaml
    /// </summary>
    public partial class Control : PlugInBase
    {
        #region Member

        /// <summary>
        /// Set by Init, which must run before the control is loaded, because Control_Loaded and the
        /// button handlers use it directly.
        /// </summary>
        internal Cryostat cryostat = null;
        internal DispatcherTimer timer = null;
        private bool doLoop;
        private bool isFinished = false;
        #endregion

        #region Constructor

        public Control()
        {
            InitializeComponent();

            this.Loaded += Control_Loaded;
            this.Unloaded += Control_Unloaded;
        }

        public bool Init(CryostatBase cryostat)
        {
            this.cryostat = (Cryostat)cryostat;
            // Setpoint and unit are copied into the UI only if the device answers Open; the method
            // returns true either way.
            if (this.cryostat != null && this.cryostat.Open())
            {
                this.ctrlSetTemp.Value = this.cryostat.Settings.Temperature;
                this.ctrlTempUnit.Content = this.cryostat.Settings.Unit;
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
                // The list is rebuilt from every cryostat of the driver, not only this one, so
                // saving from this panel keeps the other devices' entries in the file.
                Global.Settings.Cryostats.Clear();
                foreach (Cryostat cryo in cryostat.driver.Cryostats)
                {
                    Global.Settings.Cryostats.Add(cryo.Settings);
                }
                Global.SaveSettings();
            }
        }

        #endregion

        #region Eventhandler

        private void Control_Loaded(object sender, RoutedEventArgs e)
        {
            if (cryostat.Open())
            {
                // ContextIdle runs the tick on the UI thread after pending layout and input work,
                // so labels can be set directly; polling starts only if the device opened.
                timer = new System.Windows.Threading.DispatcherTimer(DispatcherPriority.ContextIdle, this.Dispatcher);
                timer.Interval = new TimeSpan(0, 0, 1);
                timer.Tick += timer_Tick;
                timer.Start();
            }
        }

        private void Control_Unloaded(object sender, RoutedEventArgs e)
        {
            if (timer != null)  timer.Stop();
        }

        private void btnSetTemperature_Click(object sender, RoutedEventArgs e)
        {
            // Order matters: the setpoint is taken from the UI and saved, Setup sends the ramp
            // rate, then SetTemperature sends the setpoint and switches PID on; the buttons swap
            // only if that reports success.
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
            // The output is switched off unconditionally, but the buttons and status label change
            // only once a timer exists, that is after the control has loaded with an open device.
            if (timer != null)
            {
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
            try
            {
                // Underscores in the status name are shown as spaces, and the temperature gets one
                // decimal, e.g. 9.87 shows as "9.9"; any exception is swallowed, so the labels
                // keep their last text.
                ctrlInfoStatus.Content = cryostat.GetStatus().ToString().Replace("_", " ");
                ctrlInfoTemp.Content = cryostat.GetTemperature().ToString("#0.0");
            }
            catch { }
        }
        #endregion
    }
}
