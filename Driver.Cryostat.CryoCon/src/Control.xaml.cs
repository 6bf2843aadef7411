/*
 * WPF panel that drives one CryoCon cryostat. Init casts the given controller, opens it and fills
 * the setpoint and unit fields from its stored settings. Once the panel is loaded, a one-second
 * dispatcher timer polls status and temperature into labels until the panel unloads. The start
 * button saves settings, opens and sets up the device and sends the stored setpoint, and stop
 * halts the device and re-enables start. Saving copies the setpoint into the controller's
 * settings, then rebuilds the global list from every controller the driver holds and persists it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Controls.General.Editors;
using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem;

namespace Cryostat.CryoCon
{

    /// <summary>
    /// Interaction logic for Control.xaml
    /// </summary>
    public partial class Control : PlugInBase
    {
        internal Cryostat cryostat = null;

        bool doLoop;
        internal System.Windows.Threading.DispatcherTimer timer = null;
        bool isFinished = false;
        public Control()
        {
            InitializeComponent();

            this.Loaded += new RoutedEventHandler(MainControl_Loaded);
            this.Unloaded += new RoutedEventHandler(MainControl_Unloaded);
        }

        /// <summary>
        /// Initialisation
        /// </summary>
        /// <param name="cryostat"></param>
        /// <returns></returns>
        public bool Init(PeldaRa.Hardware.Cryostat.CryostatBase cryostat)
        {
            // The direct cast throws for any other CryostatBase type; a null argument passes
            // through and skips the field setup, yet Init still returns true.
            this.cryostat = (Cryostat)cryostat;
            if (this.cryostat != null && this.cryostat.Open())
            {
                ctrlSetTemp.Value = this.cryostat.Settings.Temperature;
                ctrlTempUnit.Content = this.cryostat.Settings.Unit;
            }
            return true;
        }

        /// <summary>
        /// Beenden
        /// </summary>
        public void Exit()
        {
            SaveSettings();
        }

        /// <summary>
        /// Speichern
        /// </summary>
        public void SaveSettings()
        {
            if (cryostat != null)
            {
                // The setpoint field is copied back first, so the saved settings and the value the
                // start button later sends both match what the panel shows.
                cryostat.Settings.Temperature = ctrlSetTemp.Value;
                // Temperatur etc. für die Controller speichern
                Global.Settings.Cryostats.Clear();
                // The global list is rebuilt from all controllers of the shared driver, not just
                // this one, so saving from one panel persists every controller's settings.
                foreach (Cryostat detector in cryostat.driver.Cryostats)
                {
                    Global.Settings.Cryostats.Add(detector.Settings);
                }
                Global.SaveSettings();
            }
        }

        private void MainControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Init must have set a non-null cryostat before the panel loads, because the unit is
            // read here without a check.
            valueUnit.Text = cryostat.Settings.Unit;
            if (cryostat.Open())
            {
                // ContextIdle priority lets ticks run only after pending UI work. The timer is
                // created only if the device opened, so after a failed open the labels are never
                // polled.
                timer = new System.Windows.Threading.DispatcherTimer(
                System.Windows.Threading.DispatcherPriority.ContextIdle, this.Dispatcher);
                timer.Interval = new TimeSpan(0, 0, 1);
                timer.Tick += new EventHandler(timer_Tick);
                timer.Start();
            }
        }

        private void MainControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Stopping on unload ends serial polling once the panel leaves the visual tree; the
            // timer object itself is kept.
            if (timer != null) timer.Stop();
        }
        /// <summary>
        /// Funktion Start / Reset der Temperatur
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSetTemperature_Click(object sender, RoutedEventArgs e)
        {
            SaveSettings();
            // SaveSettings runs first so the value typed in the setpoint field is what
            // SetTemperature sends below.
            if (cryostat.Open())
            {
                cryostat.Setup();
                doLoop = true;
                isFinished = false;

                if (cryostat.SetTemperature(cryostat.Settings.Temperature))
                {
                    // The buttons switch only when the setpoint command was sent without an
                    // exception.
                    btnStart.IsEnabled = false;
                    btnStop.IsEnabled = true;

                }
            }
        }

        private void btnStop_Click(object sender, RoutedEventArgs e)
        {
            // Loop beenden
            cryostat.Stop();
            // The stop command is always sent, but the buttons and status text change only when
            // the timer exists, that is, when the device opened on load. The next tick overwrites
            // "Stopped" with the polled status.
            if (timer != null)
            {
                doLoop = false;
                btnStart.IsEnabled = true;
                btnStop.IsEnabled = false;
                ctrlInfoStatus.Content = "Stopped";
                
            }
        }


        /// <summary>
        /// Funktion zum Speichern der Einstellungen
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            SaveSettings();
        }

        /// <summary>
        /// Aktualisierung der Ist-Temperatur
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void timer_Tick(object sender, EventArgs e)
        {
            try
            {
                // Any underscores in the status enum name become spaces. The temperature gets one
                // decimal, so 12.345 shows as 12.3. Any exception leaves both labels unchanged
                // until the next tick.
                ctrlInfoStatus.Content = cryostat.GetStatus().ToString().Replace("_", " ");
                ctrlInfoTemp.Content = cryostat.GetTemperature().ToString("#0.0");
            }
            catch
            {

            }

        }


    }
}
