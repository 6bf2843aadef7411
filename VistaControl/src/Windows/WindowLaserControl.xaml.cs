/*
 * Shows the lasers and switched outputs of the first power-board connection and lets the user turn
 * each laser on or off. The constructor gathers the seven XAML laser rows into parallel arrays
 * indexed by laser position. On load, row labels come either from the board or from a names file
 * next to the program. Output controls are then added to stackOutputs. UpdateStatus reads every
 * laser's state back into the indicators after load and after each button press.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using PeldaRa.Controls;
using PeldaRa.Controls.General.Windows;
using PeldaRa.Controls.PowerBoard;
using PeldaRa.Library;

namespace PeldaRa.Windows
{
    /// <summary>
    /// Interaction logic for WindowLaserControl.xaml
    /// </summary>
    public partial class WindowLaserControl : PeldaRa.Controls.General.Windows.Window
    {
        
        /// <summary>
        /// Name, row and indicator arrays are parallel: index i in each refers to Lasers[i] of
        /// connection 0, so there are rows for at most seven lasers.
        /// </summary>
        private System.Windows.Controls.TextBlock[] laserNameControls;
        private System.Windows.Controls.DockPanel []stackPanels;
        private System.Windows.Shapes.Rectangle []laserStatusControls;

        public WindowLaserControl()
        {
            InitializeComponent();
            
            laserNameControls = new System.Windows.Controls.TextBlock[] { ctrlLaser1Name, ctrlLaser2Name, ctrlLaser3Name, ctrlLaser4Name,
                                                          ctrlLaser5Name, ctrlLaser6Name, ctrlLaser7Name };
            laserStatusControls = new System.Windows.Shapes.Rectangle[] { ctrlLaser1Status, ctrlLaser2Status, ctrlLaser3Status,ctrlLaser4Status,
                                                            ctrlLaser5Status,ctrlLaser6Status,ctrlLaser7Status};
            stackPanels = new System.Windows.Controls.DockPanel[] { stackLaser1, stackLaser2, stackLaser3, stackLaser4, stackLaser5, stackLaser6, stackLaser7 };

            this.Loaded += Window_Loaded;
            this.Unloaded += Window_Unloaded;
        }

        /// <summary>
        /// All rows start collapsed and are shown again only for lasers that end up with a
        /// non-empty name.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            foreach (System.Windows.Controls.DockPanel dp in stackPanels)
                dp.Visibility = Visibility.Collapsed;

            // pokud jsou jména v souboru, nastav je
            string[] fileNames = GetNamesFromFile();

            // A null result from GetNamesFromFile selects this branch, where names are queried
            // from the board; a readable file selects the branch below.
            if (fileNames==null && Global.application.Hardware.PowerBoards.Connections.Count > 0)
            {
                for (int i = 0; i < Global.application.Hardware.PowerBoards.Connections[0].Lasers.Count; i++)
                {
                    var laser = Global.application.Hardware.PowerBoards.Connections[0].Lasers[i];
                    // GetName is called before Name is read, so the label reflects what the board
                    // reports now.
                    laser.GetName();

                    if (laser.IsEnabled())
                    {
                        string name = laser.Name;
                        if (name.Contains("error"))
                            if (fileNames!=null)
                                name = fileNames[i];

                        laserNameControls[i].Text = name;
                        
                        if (!string.IsNullOrEmpty(name))
                        stackPanels[i].Visibility = Visibility.Visible;
                        
                    }
                    else
                        stackPanels[i].Visibility = Visibility.Collapsed;
                }

                // Whichever names branch runs, it calls UpdateStatus, which reads Connections[0];
                // both branches are reached only when at least one connection exists.
                UpdateStatus();

                Global.application.Hardware.PowerBoards.Connections[0].DiscardInBuffer();
            }
            else if(Global.application.Hardware.PowerBoards.Connections.Count > 0 )
            {
                // budu pracovat se jmény ze souboru
                for (int i = 0; i < Global.application.Hardware.PowerBoards.Connections[0].Lasers.Count; i++)
                {
                    try
                    {
                        // If the file has fewer lines than the board has lasers, fileNames[i]
                        // throws and the catch hides that row. For example, a 3-line file with 5
                        // lasers shows rows 0–2 (if non-empty) and hides rows 3 and 4.
                        string name = fileNames[i];
                        laserNameControls[i].Text = name;
                        stackPanels[i].Visibility = string.IsNullOrEmpty(name) ? Visibility.Collapsed : Visibility.Visible;
                    }
                    catch
                    {
                        stackPanels[i].Visibility = Visibility.Collapsed;
                    }
                }

                // naplň kontrolu stavem výstupů
                this.stackOutputs.Children.Clear();

                // Only in the file branch are the board's OutputControl devices opened and the
                // calibration-lamp control added.
                var outputs = Global.application.Hardware.PowerBoards.Connections[0].GetDevicesByType(BRARARIO.Hardware.PowerBoard.eDeviceTypes.OutputControl);
                foreach (var o in outputs)
                    o.Open(o.ID);

                // the calibration-lamp outputs are those of the types CalibLamp1 to CalibLamp4
                var calibOutputs = new List<BRARARIO.Hardware.PowerBoard.Devices.Output>();
                for (var type = BRARARIO.Hardware.PowerBoard.eOutputType.CalibLamp1; type <= BRARARIO.Hardware.PowerBoard.eOutputType.CalibLamp4; type++)
                    calibOutputs.AddRange(Global.application.Hardware.PowerBoards.Connections[0].GetOutputsByType(type));
                // The combined calibration-lamp control is built only when exactly two such
                // outputs exist. Its first and second buttons get them in CalibLamp1..CalibLamp4
                // type order.
                if (calibOutputs.Count == 2)
                {
                    // přidej oddělovač
                    Separator sep = new Separator() { Margin = new Thickness(2) };
                    this.stackOutputs.Children.Add(sep);

                    Controls.OutputControl.CalibLampControl ctrl_calib = new Controls.OutputControl.CalibLampControl() { button1Output = calibOutputs[0], button2Output = calibOutputs[1] };
                    this.stackOutputs.Children.Add(ctrl_calib);
                }

                UpdateStatus();
            }

            // naplň kontrolu stavem výstupů
            if (Global.application.Hardware.PowerBoards.Connections.Count > 0)
            {
                // the switched outputs are those of the types Switch1 to Switch4
                List<BRARARIO.Hardware.PowerBoard.Devices.Output> outputs = new List<BRARARIO.Hardware.PowerBoard.Devices.Output>();
                // This block runs for both branches, adding one LaserControl per Switch1..Switch4
                // output after any calibration control.
                for (var type = BRARARIO.Hardware.PowerBoard.eOutputType.Switch1; type <= BRARARIO.Hardware.PowerBoard.eOutputType.Switch4; type++)
                    outputs.AddRange(Global.application.Hardware.PowerBoards.Connections[0].GetOutputsByType(type));
                foreach (var o in outputs)
                {
                    LaserControl lc = new LaserControl() { output = o };
                    lc.ctrlName.Text = o.GetName();
                    this.stackOutputs.Children.Add(lc);
                }
            }
        }

        /// <summary>
        /// Returns one name per line, where line i labels laser i. Any read failure, such as a
        /// missing file, yields null.
        /// </summary>
        private string [] GetNamesFromFile()
        {
            try
            {
                string[] names = File.ReadAllLines(Global.StartupPath + @"PowerBoard.LaserNames.txt");
                return names;
            }
            catch (Exception)
            { return null; }
        }

        /// <summary>
        /// Refreshes indicators and lock state for each laser in order until one reports
        /// Interlocked; that laser and the rest are left as they were. For example, states [On,
        /// Off, Interlocked, On] make indicator 0 lime and 1 transparent, stop at 2, and disable
        /// the whole stackLasers panel.
        /// </summary>
        private void UpdateStatus()
        {
            // uprav stav
            bool bEnable = true;
            for (int i = 0; i < Global.application.Hardware.PowerBoards.Connections[0].Lasers.Count; i++)
            {
                var x = Global.application.Hardware.PowerBoards.Connections[0].Lasers[i];
                var  s = x.GetState();
                if (s == BRARARIO.Hardware.PowerBoard.eLaserState.Interlocked)
                {
                    bEnable = false;
                    break;
                }
                else
                    laserStatusControls[i].Fill = s == BRARARIO.Hardware.PowerBoard.eLaserState.On ? Brushes.Lime : Brushes.Transparent;


                // feature lockování laserů
                if (x.parentBoard.IsLockFeatureAvailable)
                {
                    int id = x.GetLockID();
                    // Where the board supports locking, a row stays usable only if the laser's
                    // lock ID is 0 or equals the board's LockByte.
                    stackPanels[i].IsEnabled = id == 0 || id == x.parentBoard.LockByte;
                }
            }

            this.stackLasers.IsEnabled = bEnable;
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        private void buttonOn_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.Button btn = sender as System.Windows.Controls.Button;
            if (btn == null)
                return;

            // The button's Tag must hold the laser index as a string, which is the same index used
            // in the row arrays.
            int i = int.Parse(btn.Tag as string);
            
            Global.application.Hardware.PowerBoards.Connections[0].Lasers[i].SetState(BRARARIO.Hardware.PowerBoard.eLaserState.On);

            // Blocks the UI thread for half a second, so Lock and the UpdateStatus state read
            // happen only after that delay following the On command.
            System.Threading.Thread.Sleep(500);

            // lockování uživatelů
            if (Global.application.Hardware.PowerBoards.Connections[0].Lasers[i].parentBoard.IsLockFeatureAvailable)
            {
                Global.application.Hardware.PowerBoards.Connections[0].Lasers[i].Lock();
            }

            UpdateStatus();
        }

        private void buttonOff_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.Button btn = sender as System.Windows.Controls.Button;
            if (btn == null)
                return;

            int i = int.Parse(btn.Tag as string);
           
            // Mirrors buttonOn_Click: switches the laser off, waits half a second, then releases
            // the lock with Unlock instead of taking it.
            Global.application.Hardware.PowerBoards.Connections[0].Lasers[i].SetState(BRARARIO.Hardware.PowerBoard.eLaserState.Off);
            
            System.Threading.Thread.Sleep(500);

            // lockování uživatelů
            if (Global.application.Hardware.PowerBoards.Connections[0].Lasers[i].parentBoard.IsLockFeatureAvailable)
            {
                Global.application.Hardware.PowerBoards.Connections[0].Lasers[i].Unlock();
            }

            UpdateStatus();
        }
    }
}
