/*
 * Runs an automatic alignment of two mirror motors against the live signal, and has a manual tab
 * for moving and homing each motor. On load it picks the X and Y motors and opens their
 * controller. Start then sweeps Y, then X coarsely, then X finely; each sweep acquires one frame
 * per position and keeps the position of the largest smoothed peak. The sweeps run on a worker
 * task while the UI thread pumps events until a continuation flags completion, and the shared
 * doLoop flag lets Stop end a sweep early. Afterwards the user can save the found positions to the
 * setup or restore the old ones.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using PeldaRa.Hardware.Setup;
using PeldaRa.Library;
using PeldaRa.Library.Tools;
using PeldaRa.Hardware.ArduinoHardware;
using PeldaRa.Document;
using PeldaRa.Controls.Document;
using PeldaRa.Controls;
using PeldaRa.Controls.Acquisition;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using PeldaRa.Controls.General.Windows;
using File = System.IO.File;

namespace Alignment
{
    /// <summary>
    /// Interaction logic for WindowMaxSignal.xaml
    /// </summary>
    public partial class WindowMaxSignal : PeldaRa.Controls.General.Windows.Window
    {
        /// <summary>
        /// Must be assigned by the opener before the window loads; the Loaded handler, the sweeps
        /// and the parameter lookup all read its selected setup, document and cursor through it.
        /// </summary>
        internal AcquisitionControl acqControl = null;
        /// <summary>
        /// Set true by Start and false by Stop; DoRange checks it before each position and returns
        /// null when it is false, which the Start handler turns into a failed search.
        /// </summary>
        private bool doLoop = false;

        private double[] array1 = null;
        private double[] array2 = null;
        private double maxPosition = 0;

        private Motor motorX = null;
        private Motor motorY = null;

        /// <summary>
        /// Positions read when Start is pressed; the failure, unchanged and decline paths all drive
        /// the motors back to these.
        /// </summary>
        private int? motorXOldPosition = 0;
        private int? motorYOldPosition = 0;

        /// <summary>
        /// Best positions so far: seeded with the starting positions, then replaced by each sweep's
        /// result, so each sweep is centred on the previous best.
        /// </summary>
        private int? xMaxPosition = null;
        private int? yMaxPosition = null;

        public WindowMaxSignal()
        {
            InitializeComponent();

            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;

            this.Loaded += new RoutedEventHandler(WindowMaxSignal_Loaded);
        }

        /// <summary>
        /// Picks the motors by their fixed names if both exist. Otherwise it uses the last
        /// alignment motor in the setup as X and the motor numbered one higher on the same
        /// controller as Y. Any failure only shows a message, so the motors can stay null and Start
        /// then refuses to run.
        /// </summary>
        void WindowMaxSignal_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                List<Motor> alignMotors = acqControl.SettingsControl.SelectedSetup.GetMotorsByType(eMotorType.Alignment, true);
                if (alignMotors == null || alignMotors.Count == 0)
                    throw new Exception("There is no alignment mirror in the beampath");

                motorX = Global.application.Hardware.GetMotorByName("Align Mirror-X");
                motorY = Global.application.Hardware.GetMotorByName("Align Mirror-Y");

                if (motorX == null || motorY == null)
                {
                    motorX = alignMotors[alignMotors.Count - 1];
                    motorY = motorX.parent.motors[motorX.motorNumber + 1];
                }

                if (!motorX.parent.Open())
                    throw new Exception("Communication problem with motor control");

                if (motorX == null || motorY == null)
                    throw new Exception("No motors found!");
            }
            catch (Exception ee)
            {
                MessageBox.Show(ee.Message);
            }
        }

        /// <summary>
        /// Records the start positions, runs the three sweeps on a worker task and waits for it
        /// while keeping the UI responsive, then offers to save or restores. Any error, including a
        /// Stop during a sweep, ends in a message box and re-enabled buttons.
        /// </summary>
        private void btnStartClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if (motorX == null || motorY == null)
                    throw new Exception("No motors found!");

                motorXOldPosition = motorX.ReadPosition();
                motorYOldPosition = motorY.ReadPosition();

                if (motorXOldPosition == null) throw new Exception("Communication problem with motor control: Can not read current x-position");
                if (motorYOldPosition == null) throw new Exception("Communication problem with motor control: Can not read current y-position");

                doLoop = true;

                btnStart.IsEnabled = false;
                btnStop.IsEnabled = true;

                bool isFinished = false;

                //lets make the loop
                xMaxPosition = motorXOldPosition;
                yMaxPosition = motorYOldPosition;

                Setup setup = acqControl.SettingsControl.SelectedSetup;

                // The saved alignment is kept as the Position1 (X) and Position2 (Y) parameters of
                // the setup object whose ID matches the X motor's hardware ID.
                PeldaRa.Hardware.Setup.Object mmirrorObject = setup.GetObjectByID(motorX.GetHardwareID());
                PeldaRa.Hardware.Setup.Parameter ppar1 = mmirrorObject.GetParameter("Position1");
                PeldaRa.Hardware.Setup.Parameter ppar2 = mmirrorObject.GetParameter("Position2");

                if (ppar1 == null || ppar2 == null) throw new Exception("Parameters in setup could'nt be found. Please contact Tobias!");

                // Written by the worker task and read here only after isFinished has been set.
                bool failed = false;
                string errString = "";
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        int? iSlitEntranceOldPos = null;

                        // The first used spectrometer's entrance slit is set to 500 for the Y
                        // sweep and put back afterwards; if reading it fails, the error is
                        // swallowed and nothing is restored.
                        try
                        {
                            iSlitEntranceOldPos = setup.GetUsedSpectrometers()[0].GetSlitEntrance().Position;
                            setup.GetUsedSpectrometers()[0].GetSlitEntrance().Position = 500;
                        }
                        catch (Exception)
                        {
                        }

                        //1. lets get the maxPosition for Y
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            ctrlInfoText.Text = "Searching Y-Offset";
                        });

                        // Coarse Y sweep over 21 positions from 100 below to 100 above the start;
                        // for example, a start of 2000 requests positions from 1900 to 2100.
                        yMaxPosition = DoRange(motorY, Arrays.CreatePositionList(yMaxPosition.Value - 100, yMaxPosition.Value + 100, 21).ToArray());

                        if (iSlitEntranceOldPos != null)
                        {
                            try
                            {
                                setup.GetUsedSpectrometers()[0].GetSlitEntrance().Position = iSlitEntranceOldPos.Value;
                            }
                            catch (Exception)
                            {
                            }
                        }

                        // A null result means Stop was pressed or no index matched the maximum;
                        // either case throws, so the catch below restores both motors.
                        if (yMaxPosition != null)
                        {
                            motorY.SetPosition(yMaxPosition.Value);

                            //2.
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                ctrlInfoText.Text = "Searching X-Offset Range 1";
                            });

                            // Coarse X sweep around the starting X, with Y already moved to its
                            // new best.
                            xMaxPosition = DoRange(motorX, Arrays.CreatePositionList(xMaxPosition.Value - 100, xMaxPosition.Value + 100, 21).ToArray());

                            if (xMaxPosition != null)
                            {
                                motorX.SetPosition(xMaxPosition.Value);

                                //3.
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    ctrlInfoText.Text = "Searching X-Offset Range 2";
                                });

                                // Fine X sweep of ±10 around the coarse result, still with 21
                                // positions, so its span is a tenth of the coarse sweep's.
                                xMaxPosition = DoRange(motorX, Arrays.CreatePositionList(xMaxPosition.Value - 10, xMaxPosition.Value + 10, 21).ToArray());

                                if (xMaxPosition != null)
                                {
                                    motorX.SetPosition(xMaxPosition.Value);
                                }
                                else
                                    throw new Exception("Search x-axis Alignment failed!");
                            }
                            else
                                throw new Exception("Search x-axis Alignment failed!");
                        }
                        else
                            throw new Exception("Search y-axis Alignment failed!");
                    }
                    catch (Exception ee)
                    {
                        // On any failure both motors return to the recorded start positions, and
                        // the message reaches the UI thread through errString and failed.
                        motorX.SetPosition(motorXOldPosition.Value);
                        motorY.SetPosition(motorYOldPosition.Value);
                        errString = ee.Message;

                        failed = true;
                    }
                }).ContinueWith(t =>
                {
                    // Runs on the synchronization context captured on the UI thread at the click,
                    // so the flag is set on the same thread as the waiting loop below.
                    isFinished = true;
                }, TaskScheduler.FromCurrentSynchronizationContext());

                // The UI thread spins here and calls DoEvents so that the task's Dispatcher.Invoke
                // calls, the Stop button and the continuation above can be processed; blocking the
                // thread instead would leave those calls waiting.
                while (!isFinished)
                {
                    Global.application.DoEvents();
                }

                if (failed)
                    throw new Exception(errString);

                // Equal positions on both axes mean the sweeps found the starting point again; the
                // motors are still set back to it.
                if (xMaxPosition.Value == motorXOldPosition.Value && yMaxPosition.Value == motorYOldPosition.Value)
                {
                    //alle werte gleich, die alten wieder setzen
                    motorX.SetPosition(motorXOldPosition.Value);
                    motorY.SetPosition(motorYOldPosition.Value);

                    MessageBox.Show("Alignment complete! \nValues did not change.", "Raman Alignment", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    this.Close();
                }
                else
                {
                    // Saving writes X and Y into the two setup parameters, persists the setups and
                    // appends a line to the alignment log; declining restores the start positions
                    // and reapplies the setup.
                    if (MessageBox.Show("Alignment complete! \nNew values found. Do you want to save in setup?", "Raman Alignment", MessageBoxButton.YesNo, MessageBoxImage.Asterisk) == MessageBoxResult.Yes)
                    {
                        //save new values
                        ppar1.Value = xMaxPosition.Value.ToString();
                        ppar2.Value = yMaxPosition.Value.ToString();

                        PeldaRa.Hardware.Hardware.SaveSetups();

                        try
                        {
                            // The file name is built from the setup name with spaces turned into
                            // underscores, so a setup called "Main Setup" gives
                            // align3_Main_Setup.log under the settings path. Each line is
                            // timestamp;x;y, and write errors are ignored.
                            string alignLog = Global.SettingsPath + "align3_" + setup.Name.Replace(" ", "_") + ".log";
                            File.AppendAllLines(alignLog, new string[] { DateTime.Now.ToString() + ";" + xMaxPosition.Value.ToString() + ";" + yMaxPosition.Value.ToString() });
                        }
                        catch (Exception)
                        {
                        }

                        MessageBox.Show("Setup was saved. \nPLease check the system offset now!", "Raman Alignment", MessageBoxButton.OK, MessageBoxImage.Asterisk);

                        this.Close();
                    }
                    else
                    {
                        //alte werte setzen
                        motorX.SetPosition(motorXOldPosition.Value);
                        motorY.SetPosition(motorYOldPosition.Value);

                        setup.SetSetup(true);

                        this.Close();
                    }
                }
            }
            catch (Exception ee)
            {
                // After Stop, doLoop is false and the abort error is shown; while doLoop is still
                // true, the error is shown as a failure.
                if (!doLoop)
                {
                    MessageBox.Show(ee.Message);
                }
                else
                {
                    MessageBox.Show(ee.Message, "Raman Alignment", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }

            // Reached on every path, so the buttons return to the idle state after success,
            // failure or Stop.
            btnStart.IsEnabled = true;
            btnStop.IsEnabled = false;
        }

        /// <summary>
        /// Only clears the flag and resets the buttons; a running sweep notices at its next
        /// position, and the Start handler then restores the motors and shows the error.
        /// </summary>
        private void btnStopClick(object sender, RoutedEventArgs e)
        {
            doLoop = false;

            btnStart.IsEnabled = true;
            btnStop.IsEnabled = false;
        }

        /// <summary>
        /// Moves the motor to each position in the array, acquires one frame at each and records
        /// the height of the peak found near the cursor's X pixel. The heights are smoothed as a
        /// Frame, and the method returns the first position whose smoothed value equals the
        /// maximum. It returns null for a null motor or once doLoop is cleared.
        /// </summary>
        private int? DoRange(Motor motor, double[] array)
        {
            if (motor == null)
                return null;

            Application.Current.Dispatcher.Invoke(() =>
            {
                ctrlInfoProgress.Minimum = 0;
                ctrlInfoProgress.Maximum = array.Length;
                ctrlInfoProgress.Value = 0;
            });

            double[] allValues = new double[array.Length];

            //get maxs for each position
            for (int i = 0; i < array.Length; i++)
            {
                // Invoke waits for the UI thread, so the captured i still holds this iteration's
                // value when it is read; the bar advances before the Stop check.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ctrlInfoProgress.Value = i + 1;
                });

                if (doLoop == false)
                    return null;

                motor.SetPosition((int)array[i]);

                //get max
                AcquireOneFrame();
                // Only the peak's height (Y) is kept; a position where no peak is found keeps 0 in
                // allValues.
                System.Windows.Point? iMax = acqControl.Document.FirstFrame.SearchPeak((int)acqControl.CursorPosition.X, 0, 5);

                if (iMax != null)
                {
                    allValues[i] = iMax.Value.Y;
                }
            }

            //now get the maximum of all
            PeldaRa.Document.Frame frame = new PeldaRa.Document.Frame(allValues);
            frame.Smoothing(null, 5, 1);

            // The maximum and the index search below both use the smoothed data, not the raw
            // allValues.
            double max = frame.Data.Max();

            // Ties go to the lowest index; for example, with smoothed values 5, 9, 9 the second
            // position is returned.
            for (int i = 0; i < allValues.Length; i++)
            {
                if (frame.Data[i] == max)
                {
                    return (int)array[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Triggers a single acquisition on the UI thread and waits for Invoke to return; the
        /// result is always true.
        /// </summary>
        private bool AcquireOneFrame()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                acqControl.AcquireSingleShot();
            });

            return true;
        }

        /// <summary>
        /// Moves X to the editor's value with the panel disabled, and DoEvents gives the UI a
        /// chance to show the disabled panel before the move. An error shows a message, and the
        /// panel is re-enabled either way.
        /// </summary>
        private void ctrlMirrorXPosition_ValueChanged(object sender, PeldaRa.Controls.General.Editors.IntegerValueChangedEventArgs e)
        {
            try
            {
                this.panel.IsEnabled = false;
                Global.application.DoEvents();

                motorX.SetPosition(ctrlMirrorXPosition.Value);
            }
            catch (Exception)
            {
                MessageBox.Show("Could not move Mirror-X motor!");
            }

            this.panel.IsEnabled = true;
        }

        /// <summary>
        /// Homes X, calls Here(0) and copies the read-back position into the editor; a failed read
        /// throws inside the try and shows the homing error.
        /// </summary>
        private void btnMirrorXHome_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.panel.IsEnabled = false;
                Global.application.DoEvents();

                motorX.Home();

                motorX.Here(0);

                ctrlMirrorXPosition.Value = motorX.ReadPosition().Value;
            }
            catch (Exception)
            {
                MessageBox.Show("Could not home Mirror-X motor!");
            }

            this.panel.IsEnabled = true;
        }

        /// <summary>
        /// Same pattern as the X editor, applied to the Y motor.
        /// </summary>
        private void ctrlMirrorYPosition_ValueChanged(object sender, PeldaRa.Controls.General.Editors.IntegerValueChangedEventArgs e)
        {
            try
            {
                this.panel.IsEnabled = false;
                Global.application.DoEvents();

                motorY.SetPosition(ctrlMirrorYPosition.Value);
            }
            catch (Exception)
            {
                MessageBox.Show("Could not move Mirror-Y motor!");
            }

            this.panel.IsEnabled = true;
        }

        private void btnMirrorYHome_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.panel.IsEnabled = false;
                Global.application.DoEvents();

                motorY.Home();

                motorY.Here(0);

                ctrlMirrorYPosition.Value = motorY.ReadPosition().Value;
            }
            catch (Exception)
            {
                MessageBox.Show("Could not home Mirror-Y motor!");
            }

            this.panel.IsEnabled = true;
        }

        /// <summary>
        /// When the second tab (index 1) is selected, both editors are refreshed from the motors'
        /// read positions; an error, such as a null motor or an unreadable position, shows its
        /// message.
        /// </summary>
        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (tabControl.SelectedIndex == 1)
                {
                    ctrlMirrorXPosition.Value = motorX.ReadPosition().Value;
                    ctrlMirrorYPosition.Value = motorY.ReadPosition().Value;
                }
            }
            catch (Exception ee)
            {
                MessageBox.Show(ee.Message);
            }
        }
    }
}
