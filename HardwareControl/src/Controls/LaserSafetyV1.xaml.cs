/*
 * Shows a laser safety board's state in a WPF panel and sends it text commands. When the control
 * loads, it opens the Device with the Tag string, and if that succeeds it starts a 300 ms
 * dispatcher timer. Unloading stops the timer and closes the device. Each tick sends at most one
 * pending command, clears it, then reads state and inputs and colours the indicator shapes. The
 * buttons and the test loop never call the device themselves; they only write the shared command
 * field, which the next tick picks up.
 */
using BRARARIO.Hardware.PowerBoard;
using BRARARIO.Hardware.PowerBoard.Devices;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace HardwareControl.Controls
{
    /// <summary>
    /// Interaction logic for LaserSafetyV1.xaml
    /// </summary>
    public partial class LaserSafetyV1 : UserControl
    {
        public DeviceLaserSafety Device { get; set; }
        public string ID { get; set; }

        /// <summary>
        /// Ticks run on the UI thread, so the update methods can set the indicator shapes without
        /// dispatching. Whether the timer is enabled also serves as the "device is open" flag.
        /// </summary>
        System.Windows.Threading.DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer();
        /// <summary>
        /// A single pending-command slot: a newer assignment before the next tick replaces the
        /// older one, so only the last value set within a 300 ms window is sent.
        /// </summary>
        string command = null;
        /// <summary>
        /// Set and cleared on the UI thread and read by the background test task as its loop
        /// condition.
        /// </summary>
        bool doTest = false;

        public LaserSafetyV1()
        {
            InitializeComponent();
            this.Loaded += Control_Loaded;
            this.Unloaded += Control_Unloaded;
            // The TimeSpan arguments are days, hours, minutes, seconds and milliseconds, giving
            // 300 ms between polls.
            timer.Interval = new TimeSpan(0, 0, 0, 0, 300);
            timer.Tick += Timer_Tick;
        }

        /// <summary>
        /// Colours each state flag Lime when set and White when clear. All shapes go Transparent
        /// when not polling and Red when the read throws; a null state leaves the previous colours
        /// unchanged.
        /// </summary>
        private void UpdateStatus()
        {
            try
            {
                // On load this is first called before timer.Start, so the shapes are cleared to
                // Transparent and the first real read happens on the first tick, 300 ms later.
                if (timer == null || !timer.IsEnabled)
                {
                    ctrlStatusSafetyCircuit.Fill = ctrlStatusOpenShutter.Fill = ctrlStatusShutterIsOpen.Fill = ctrlStatusInterlockSwitch.Fill = ctrlStatusInterlockSoftware.Fill = Brushes.Transparent;
                    return;
                }
                var status = Device.GetState();
                if (status != null)
                {
                    ctrlStatusSafetyCircuit.Fill = status.Value.SafetyCircuit ? Brushes.Lime : Brushes.White;
                    ctrlStatusOpenShutter.Fill = status.Value.OpenShutter ? Brushes.Lime : Brushes.White;
                    ctrlStatusShutterIsOpen.Fill = status.Value.ShutterIsOpen ? Brushes.Lime : Brushes.White;
                    ctrlStatusInterlockSwitch.Fill = status.Value.InterlockSwitch ? Brushes.Lime : Brushes.White;
                    ctrlStatusInterlockSoftware.Fill = status.Value.InterlockBySoftware ? Brushes.Lime : Brushes.White;
                }
            }
            catch (Exception)
            {
                ctrlStatusSafetyCircuit.Fill = ctrlStatusOpenShutter.Fill = ctrlStatusShutterIsOpen.Fill = ctrlStatusInterlockSwitch.Fill = ctrlStatusInterlockSoftware.Fill = Brushes.Red;
            }
        }

        /// <summary>
        /// Uses the same colour scheme as UpdateStatus, applied to the four input lines and the
        /// interlock input.
        /// </summary>
        private void UpdateInputs()
        {
            try
            {
                if (timer == null || !timer.IsEnabled)
                {
                    ctrlInputs1.Fill = ctrlInputs2.Fill = ctrlInputs3.Fill = ctrlInputs4.Fill = ctrlInputsInterlock.Fill = Brushes.Transparent;
                    return;
                }
                var status = Device.GetInputs();
                if (status != null)
                {
                    ctrlInputs1.Fill = status.Value.Input1 ? Brushes.Lime : Brushes.White;
                    ctrlInputs2.Fill = status.Value.Input2 ? Brushes.Lime : Brushes.White;
                    ctrlInputs3.Fill = status.Value.Input3 ? Brushes.Lime : Brushes.White;
                    ctrlInputs4.Fill = status.Value.Input4 ? Brushes.Lime : Brushes.White;
                    ctrlInputsInterlock.Fill = status.Value.Interlock ? Brushes.Lime : Brushes.White;
                }
            }
            catch (Exception)
            {
                ctrlInputs1.Fill = ctrlInputs2.Fill = ctrlInputs3.Fill = ctrlInputs4.Fill = ctrlInputsInterlock.Fill = Brushes.Red;
            }
        }

        private void Control_Loaded(object sender, RoutedEventArgs e)
        {
            // The handler removes itself, so Open runs once per load. Unloaded closes the device and
            // attaches the handler again, so a later reload reopens it.
            this.Loaded -= Control_Loaded;
            // A Tag that is not a string is passed as null. If Open returns false, the timer never
            // starts and the shapes keep their XAML fill.
            if (Device != null && Device.Open(Tag as string))
            {
                this.ctrlSerialnumber.Text = Device.Serialnumber;
                UpdateStatus();
                UpdateInputs();
                timer.Start();
            }
        }

        private void Control_Unloaded(object sender, RoutedEventArgs e)
        {
            // Stopping the timer before Close means no tick can reach the device after it is
            // closed.
            timer.Stop();
            if (Device != null)
                Device.Close();

            // Removing the handler before adding it keeps exactly one Loaded subscription, even if
            // the handler is still attached.
            this.Loaded -= Control_Loaded;
            this.Loaded += Control_Loaded;
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            if (command != null)
            {
                // The reply is discarded; the command's effect only appears in the state and input
                // reads later in this tick.
                var response = Device.SendAndReceive(command, 1000, 0);
            }
            // The slot is cleared whether or not a command was sent, so each command goes out
            // once.
            command = null;
            UpdateStatus();
            UpdateInputs();
        }

        /// <summary>
        /// All command buttons share this handler and are told apart by comparing sender by
        /// reference.
        /// </summary>
        private void btnCommand_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender == btnShutterOpen)
                {
                    command = "shutter open";
                }
                else if (sender == btnShutterClose)
                {
                    command = "shutter close";
                }
                else if (sender == btnInterlockEnable)
                {
                    command = "interlock 1";
                }
                else if (sender == btnInterlockDisable)
                {
                    command = "interlock 0";
                }
                else if (sender == btnTestStart)
                {
                    doTest = true;
                    btnTestStart.IsEnabled = false;
                    btnTestStop.IsEnabled = true;
                    // Each test cycle sets "shutter open", sleeps 2 s, sets "shutter close" and
                    // sleeps 1 s. With 300 ms ticks each value is sent once, so the shutter is
                    // open for about 2 s of every 3 s.
                    Task.Factory.StartNew(() =>
                    {
                        while (doTest)
                        {
                            command = "shutter open";
                            System.Threading.Thread.Sleep(2000);
                            command = "shutter close";
                            System.Threading.Thread.Sleep(1000);
                        }
                    }).ContinueWith((t) =>
                    {
                        // The loop checks doTest only at the top of a cycle, so the buttons can be
                        // re-enabled up to 3 s after Stop is clicked.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            btnTestStart.IsEnabled = true;
                            btnTestStop.IsEnabled = false;
                        });
                    }, TaskScheduler.FromCurrentSynchronizationContext()
                    );
                }
                else if (sender == btnTestStop)
                {
                    // Only clears the flag; the task exits at its next loop check, and its
                    // continuation swaps the buttons back.
                    doTest = false;
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
