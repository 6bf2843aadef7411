/*
 * Shows a power board's serial number, temperature and humidity, and hosts the ControlLaser
 * children in wrapMain. On load it hands itself to each laser control, connects to the board and,
 * if that succeeds, starts a one-second DispatcherTimer. Each tick runs under lockObject, the same
 * lock the laser buttons take. A tick clears pending input, refreshes temperature and humidity,
 * then refreshes every laser row. Unloading stops the timer; parentBoard must be set before the
 * control loads.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Runtime.CompilerServices;
using System.Windows.Threading;
using BRARARIO.Hardware.PowerBoard;

namespace HardwareControl.Controls
{
    /// <summary>
    /// Interaction logic for PowerBoardV4.xaml
    /// </summary>
    public partial class PowerBoardV4 : UserControl
    {
        #region Constructors
        public PowerBoardV4()
        {
            InitializeComponent();

            Loaded += Control_Loaded;
            Unloaded += Control_Unloaded;

            // 1000 ms gives one tick per second; DispatcherTimer ticks run on the UI thread, so
            // the handlers can update controls directly.
            timer.Interval = new TimeSpan(0, 0, 0, 0, 1000);
            timer.Tick += Timer_Tick;
        }
        #endregion

        public Board parentBoard = null;

        DispatcherTimer timer = new DispatcherTimer();

        public object lockObject = "";

        private void UpdateStatus()
        {
            try
            {
                if (timer == null || !timer.IsEnabled) return;
                if (parentBoard == null) return;

                // A NaN reading leaves the previous text on screen, so a failed read does not
                // blank the display; e.g. 23.456 shows as 23.5 °C.
                double temp = parentBoard.GetTemperature();

                if (!double.IsNaN(temp))
                {

                    ctrlTemperature.Text = $"{temp:#0.0} °C";
                }

                double hum = parentBoard.GetHumidity();
                if (!double.IsNaN(hum))
                {

                    ctrlHumidity.Text = $"{hum:#0.0} %";
                }
            }
            catch (Exception) { }
        }

        #region Motherclass event-procedures
        private void Control_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= Control_Loaded;

            if (parentBoard == null) return;

            // Each laser row gets this control as parentControl, which gives it access to the
            // board and to the shared lock.
            foreach (ControlLaser cl in wrapMain.Children) cl.parentControl = this;

            // The address and port the readout found the board at, else the first board's from
            // Board1.settings (192.168.1.10 and 5000 when that file names none).
            Settings settings = Board.LoadSettingsFromFile<Settings>("Board1.settings");
            // The port is only set here when the board has no IP yet; missing settings or a port
            // of zero or less fall back to Board.DefaultPort.
            if (parentBoard.IP == null) parentBoard.Port = settings?.Connection_Port > 0 ? settings.Connection_Port : Board.DefaultPort;
            if (parentBoard.OpenConnection(parentBoard.IP ?? settings?.Connection_IP ?? "192.168.1.10", 5000))
            {
                // The serial number is only queried after the connection opens, and the timer only
                // starts on success, so a failed connection leaves the display unchanged.
                ctrlSerialnumber.Text = parentBoard.SendAndReceive("?serial");

                UpdateStatus();

                timer.Start();
            }
        }

        private void Control_Unloaded(object sender, RoutedEventArgs e)
        {
            // Stopping the timer also makes UpdateStatus return early, since it checks IsEnabled.
            timer.Stop();
        }
        #endregion

        #region Event procedures

        private void Timer_Tick(object? sender, EventArgs e)
        {
            if (parentBoard == null) return;

            lock (lockObject)
            {
                // Pending input is discarded before this tick's reads, and holding the lock keeps
                // laser button commands out until the tick finishes.
                parentBoard.DiscardInBuffer();

                UpdateStatus();

                foreach (ControlLaser cl in wrapMain.Children)
                {
                    cl.UpdateControls();
                }
            }
        }

        #endregion
    }

    

}
