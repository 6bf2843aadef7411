/*
 * Lists the devices found on power boards over USB or the network, opens the one picked in
 * ctrlComPort, and fills dockMain with a control that matches its device type. Board messages and
 * errors go to the status bar, and the File menu saves the connected devices' settings to JSON or
 * loads them back. deviceType and openedDevice hold the state between clicks: btnCom_Click sets
 * both on a successful open and clears both on close, and UpdateMainControl reads deviceType to
 * choose its control. The combo box must be filled by a refresh before Open has any device to
 * pick.
 */
using HardwareControl.Controls;
using BRARARIO.Hardware.PowerBoard;
using BRARARIO.Hardware.PowerBoard.Devices;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace HardwareControl
{
    /// <summary>
    /// Interaktionslogik für MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {

        

        /// <summary>
        /// Selects which control UpdateMainControl builds; None leaves dockMain empty.
        /// </summary>
        eDeviceTypes deviceType = eDeviceTypes.None;
        internal Boards Boards = new Boards();
        string[]? serialPorts;
        /// <summary>
        /// Remembers the device that was opened, so Close acts on it even after the selection
        /// changes.
        /// </summary>
        DeviceBase? openedDevice;
        public MainWindow()
        {
            InitializeComponent();

            // Only Open is shown until a device has been opened.
            btnComClose.Visibility = Visibility.Hidden;
        
            Loaded += MainWindow_Loaded;

            Global.mainWindow = this;

            

        }

        /// <summary>
        /// The control is chosen from the deviceType field, not from the runtime type of device, so
        /// callers set deviceType first. A null device, or a type with no branch, leaves dockMain
        /// cleared and empty. The power board view gets only the parent board, while the card views
        /// get the device and its ID.
        /// </summary>
        private void UpdateMainControl(object device)
        {


            dockMain.Children.Clear();

            if (device == null)
            {

            }
            else if (deviceType == eDeviceTypes.PowerBoard)
            {
                PowerBoardV4 ctrl = new PowerBoardV4()
                {
                    parentBoard = (device as DeviceBase).parentBoard,
                };
                dockMain.Children.Add(ctrl);
            }
            else if (deviceType == eDeviceTypes.MotorControl)
            {
                ControlMotorCard ctrl = new ControlMotorCard()
                {
                    Device = device as DeviceMotorCard,
                    ID = (device as DeviceBase).ID
                };
                dockMain.Children.Add(ctrl);
            }
            else if (deviceType == eDeviceTypes.MirrorControl)
            {
                ControlMirrorCard ctrl = new ControlMirrorCard()
                {
                    Device = device as DeviceMirrorCard,
                    ID = (device as DeviceBase).ID
                };
                dockMain.Children.Add(ctrl);
            }
            else if (deviceType == eDeviceTypes.LaserSafety)
            {
                LaserSafetyV1 ctrl = new LaserSafetyV1()
                {
                    Device = device as DeviceLaserSafety,
                    ID = (device as DeviceBase).ID
                };
                dockMain.Children.Add(ctrl);
            }
            else if (deviceType == eDeviceTypes.ShutterControl)
            {
                ControlShutterCard ctrl = new ControlShutterCard()
                {
                    Device = device as DeviceShutterCard,
                    ID = (device as DeviceBase).ID
                };

                dockMain.Children.Add(ctrl);
            }
            else if (deviceType == eDeviceTypes.OutputControl)
            {
                ControlOutputCard ctrl = new ControlOutputCard()
                {
                    Device = device as DeviceOutputCard,
                    ID = (device as DeviceBase).ID
                };

                dockMain.Children.Add(ctrl);
            }
           





        }

        /// <summary>
        /// Resets the open/close buttons and deviceType, then rebuilds the combo box with one entry
        /// per device on every board found. For example, boards with 3 and 2 devices give 5
        /// entries.
        /// </summary>
        private void UpdateConnections(bool usb, bool ethernet)
        {
            try
            {
                btnComOpen.Visibility = Visibility.Visible;
                btnComClose.Visibility = Visibility.Hidden;
                deviceType = eDeviceTypes.None;
            }
            catch (Exception ex)
            {
            }

            ctrlComPort.Items.Clear();

            // ReadoutBoards takes ethernet before usb, the reverse of this method's parameter
            // order.
            List<Board> boards = Boards.ReadoutBoards(ethernet, usb);

            foreach (Board board in boards)
            {
                foreach (DeviceBase device in board.ConnectedDevices)
                {
                    ItemCollection items = ctrlComPort.Items;
                    ComboBoxItem item = new ComboBoxItem();
                    item.Content = $"{device.parentBoard.Name} - {device.Serialnumber} - {device.Info}";
                    // The Tag carries the device itself, which btnCom_Click reads back when Open
                    // is pressed.
                    item.Tag = device;
                    item.VerticalContentAlignment = VerticalAlignment.Center;
                    items.Add(item);
                }
            }

            // Selecting the first entry lets Open work without the user choosing one; an empty
            // list leaves nothing selected.
            if(ctrlComPort.Items.Count > 0) ctrlComPort.SelectedIndex = 0;


        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Unhooking makes this setup run only once, even if the window is loaded again.
            Loaded -= MainWindow_Loaded;

            if (DesignerProperties.GetIsInDesignMode(this))
            {

            }
            else
            {
                UpdateMainControl(null);

                // Only boards already present in Boards.Connections at load time get handlers;
                // later refreshes wire up their own boards.
                foreach(Board board in Boards.Connections)
                {
                    board.OnError += Board_OnError;
                    board.OnMessage += Board_OnMessage;
                }
            }
        }

        private void Board_OnMessage(MessageEventArgs e)
        {
            // Dispatcher.Invoke runs the update on the UI thread, so board events raised on other
            // threads can still set the status bar. The raising thread waits until the update is
            // done.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                statusBarText.Foreground = Brushes.Black;
                statusBarText.Text = e.Message;
            });
        }

        /// <summary>
        /// Same as Board_OnMessage, but shows the text in red to mark an error.
        /// </summary>
        private void Board_OnError(MessageEventArgs e)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                statusBarText.Foreground = Brushes.Red;
                statusBarText.Text = e.Message;
            });
        }

        /// <summary>
        /// One handler serves all four buttons and branches on which one sent the click.
        /// </summary>
        private void btnCom_Click(object sender, RoutedEventArgs e)
        {
            if (sender == btnComOpen)
            {
                DeviceBase device = (ctrlComPort.SelectedItem as ComboBoxItem)?.Tag as DeviceBase;
                if (device != null)
                {
                    // When Open returns false, the buttons, deviceType and main view stay as they
                    // were.
                    if (device.Open())
                    {
                        statusBarText.Foreground = Brushes.Black;
                        statusBarText.Text = "open ok";

                        btnComOpen.Visibility = Visibility.Hidden;
                        btnComClose.Visibility = Visibility.Visible;
                      

                        // This must come before UpdateMainControl, which reads the field to pick
                        // the control.
                        deviceType = device.GetDeviceType();
                        openedDevice = device;


                        UpdateMainControl(device);

                    }
                }

               
            }
            else if (sender == btnComClose)
            {
                // The device to close is the one that was opened, whatever is selected now.
                DeviceBase? device = openedDevice;
                // The field is cleared before closing, so a later Close click finds nothing to
                // close twice.
                openedDevice = null;
                if (device != null)
                {
                    device.Close();
                }

                btnComOpen.Visibility = Visibility.Visible;
                btnComClose.Visibility = Visibility.Hidden;

                deviceType = eDeviceTypes.None;
                UpdateMainControl(null);
            }
            else if (sender == btnComRefreshUSB)
            {

                // Scans USB only; the refresh also drops any current view, because the old device
                // entries are gone.
                UpdateConnections(true, false);
                UpdateMainControl(null);

                // Removing before adding keeps boards that were already wired from getting a
                // second handler. Removing a handler that is not attached does nothing.
                foreach (Board board in Boards.Connections)
                {
                    board.OnError -= Board_OnError;
                    board.OnMessage -= Board_OnMessage;

                    board.OnError += Board_OnError;
                    board.OnMessage += Board_OnMessage;
                }
            }
            else if (sender == btnComRefreshNetwork)
            {

                // Same as the USB refresh, but scans the network only.
                UpdateConnections(false, true);
                UpdateMainControl(null);

                foreach (Board board in Boards.Connections)
                {
                    board.OnError -= Board_OnError;
                    board.OnMessage -= Board_OnMessage;

                    board.OnError += Board_OnError;
                    board.OnMessage += Board_OnMessage;
                }
            }
        }

        private void mnuItem_Click(object sender, RoutedEventArgs e)
        {
            if (sender == mnuFileOpen)
            {
                Microsoft.Win32.OpenFileDialog? dlg = new Microsoft.Win32.OpenFileDialog()
                {
                    DefaultExt = ".settings",
                    Filter = "Settings Files (*.settings)|*.settings|All Files (*.*)|*.*",
                };
                // Writes what Save wrote back to the connected devices with the same IDs.
                if (dlg.ShowDialog() == true)
                    statusBarText.Text = Boards.LoadDeviceSettingsFromFile(dlg.FileName) ? "open ok" : "open failed";
            }
            else if (sender == mnuFileSave)
            {
                Microsoft.Win32.SaveFileDialog? dlg = new Microsoft.Win32.SaveFileDialog()
                {
                    DefaultExt = ".settings",
                    Filter = "Settings Files (*.settings)|*.settings|All Files (*.*)|*.*",
                    FileName = "PowerBoard.settings"
                };
                if (dlg.ShowDialog() == true)
                {
                    // Each device reads its current values from hardware before it is serialized.
                    // The list is typed as object so the serializer writes each device's full
                    // runtime type.
                    List<object> devices = new List<object>();
                    foreach(DeviceBase device in Boards.ConnectedDevices)
                    {
                        device.Readout();
                        devices.Add(device);
                    }

                    string jsonString = JsonSerializer.Serialize(devices, new JsonSerializerOptions { WriteIndented = true });
                    File.WriteAllText(dlg.FileName, jsonString);
                }
            }
        }

        /// <summary>
        /// Clears the status text when the status bar's fade animation ends.
        /// </summary>
        private void DoubleAnimation_Completed(object? sender, EventArgs e)
        {
            statusBarText.Text = "";
        }
    }
}
