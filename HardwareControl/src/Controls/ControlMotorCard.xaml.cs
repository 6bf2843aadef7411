/*
 * Hosts one motor card device. On load it opens and reads the card, shows the serial number and
 * adds one tab per motor, each holding a ControlMotor that gets the device, the motor's index and
 * this card. On unload the device is closed and the Loaded handler is attached again, so showing
 * the control again reopens the card and rebuilds the tabs. ParametersToCopy holds parameters that
 * one motor tab offers for pasting into another. The buttons save every tab's MotorParams to a
 * JSON settings file or load such a file back, matching entries to tabs in order.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using BRARARIO.Hardware.PowerBoard;
using BRARARIO.Hardware.PowerBoard.Devices;
using BRARARIO.Hardware.PowerBoard.Classes;
using System.IO;
using System.Timers;
using System.Runtime.CompilerServices;
using Microsoft.Win32;
using System.Text.Json;

namespace HardwareControl.Controls
{
    /// <summary>
    /// Interaction logic for ControlMotorCard.xaml
    /// </summary>
    public partial class ControlMotorCard : UserControl
    {
        #region Constructors
        public ControlMotorCard()
        {
            InitializeComponent();

            Loaded += Control_Loaded;
            Unloaded += Control_Unloaded;
        }
        #endregion

        #region Properties
        public DeviceMotorCard? Device { get; set; } = null;
        public string ID { get; set; }
        #endregion

        #region Motherclass event-procedures
        private void Control_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= Control_Loaded;

            // Clearing first means a reload after Unloaded rebuilds the tabs instead of adding
            // duplicates; if Device is null or opening or readout fails, no tabs are shown.
            tabControl.Items.Clear();

            if (Device != null)
            {
                // Because && short-circuits, Readout only runs after Open succeeds.
                if (Device.Open() && Device.Readout())
                {
                    ctrlSerialnumber.Text = Device.Serialnumber;

                    int index = 0;
                    foreach (Motor m in Device.Motors)
                    {
                        // Headers count from 1 while motIndex counts from 0, e.g. the third motor
                        // gets the header "Motor 3" and index 2.
                        TabItem tab = new() { Header = $"Motor {index + 1}", Content = new ControlMotor() { device = Device, motIndex = index, card = this } };
                        tabControl.Items.Add(tab);
                        index++;
                    }
                }
            }
        }

        private void Control_Unloaded(object sender, RoutedEventArgs e)
        {
            if (Device != null)
            {
                Device.Close();
            }

            // Removing before adding keeps exactly one subscription, since removing a handler that
            // is not attached does nothing.
            Loaded -= Control_Loaded;
            Loaded += Control_Loaded;
        }
        #endregion

        public MotorParams? ParametersToCopy = null;

        /// <summary>
        /// Stores the reference and enables Paste on each current ControlMotor tab; nothing here
        /// disables those buttons again.
        /// </summary>
        public void CopyParameters(MotorParams parameters)
        {
            ParametersToCopy = parameters;

            foreach (TabItem tab in tabControl.Items)
            {
                if (tab.Content is ControlMotor cm) cm.btnPaste.IsEnabled = true;
            }
        }

        #region Event procedures

        private void btnCommand_Click(object sender, RoutedEventArgs e)
        {
            if (sender == btnLoadSettings)
            {
                Microsoft.Win32.OpenFileDialog openFileDlg = new Microsoft.Win32.OpenFileDialog();
                openFileDlg.DefaultExt = ".motorsettings";
                openFileDlg.Filter = "Settings file (.motorsettings)|*.motorsettings";
                // ShowDialog returns a nullable bool, so comparing with true treats both a cancel
                // (false) and null as no file chosen.
                if (openFileDlg.ShowDialog() == true)
                {
                    string str = File.ReadAllText(openFileDlg.FileName);
                    List<MotorParams>? param = null;
                    try
                    {
                        // Malformed JSON leaves param null and is ignored without a message; only
                        // JsonException is caught here.
                        param = JsonSerializer.Deserialize<List<MotorParams>>(str);
                    }
                    catch (JsonException)
                    {
                    }

                    // The file is only applied when it has exactly one entry per tab, e.g. a file
                    // with 3 entries is ignored on a 4-motor card; entries are matched by
                    // position.
                    if (param != null && param.Count == tabControl.Items.Count)
                    {
                        int index = 0;
                        foreach (TabItem tab in tabControl.Items)
                        {
                            if (tab.Content is ControlMotor cm)
                            {
                                cm.Parameters = param[index];
                                cm.UpdateControls();
                            }
                            // index advances for every tab, even one that holds no ControlMotor,
                            // so positions stay aligned with the file's entries.
                            index++;
                        }
                    }
                }
            }

            if (sender == btnSaveSettings)
            {
                List<MotorParams> param = new();

                foreach (TabItem tab in tabControl.Items)
                {
                    // The list follows tab order, and the loader above relies on that order when
                    // it matches entries to tabs.
                    param.Add((tab.Content as ControlMotor).Parameters);
                }

                // Serialization runs before the dialog opens, so it happens even if the user then
                // cancels.
                string result = JsonSerializer.Serialize(param, new JsonSerializerOptions() { WriteIndented = true });

                var dlg = new Microsoft.Win32.SaveFileDialog();
                dlg.DefaultExt = ".motorsettings";
                dlg.Filter = "Settings file (.motorsettings)|*.motorsettings";
                if (dlg.ShowDialog() == true)
                {
                    File.WriteAllText(dlg.FileName, result);
                }
            }
        }
        #endregion

    }
}
