/*
 * Drives a continuous two-disc ND filter whose density follows linearly from motor step positions,
 * plus a pair of linked editors for ND value and laser power. On construction it reads the steps
 * per revolution and the current disc positions, derives the total ND, and listens for objective
 * changes that move the laser-power maximum. Editing either editor recomputes the other through
 * the valueChanged guard. "move" homes the motor if needed, splits the requested ND across both
 * discs and sends the step positions; "home" and "infinite" act on the motor or on the shutter's
 * parent control.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Library;

namespace PeldaRa.Hardware.ArduinoHardware.Motors
{
    /// <summary>
    /// Interaction logic for FilterWheel3.xaml
    /// </summary>
    public partial class FilterWheel3 : UserControl
    {
        public Motor motor = null;
        private Motor ShutterForInfinite = null;

        private int pos1 = 0;
        private int pos2 = 0;
        /// <summary>
        /// Default steps per revolution; ReadFilterPositions replaces it with the value the motor
        /// reports.
        /// </summary>
        int stepsperrevolution = 17600;
        /// <summary>
        /// Target step position used for a disc whose ND share is exactly zero.
        /// </summary>
        int zeroPosition = -5200;
        /// <summary>
        /// Re-entrancy guard: it is set while one editor's value is pushed into the other, so that
        /// editor's change handler does nothing.
        /// </summary>
        bool valueChanged = false;

        public FilterWheel3()
        {
            InitializeComponent();
            ctrlNDWarning.Visibility = System.Windows.Visibility.Hidden;
        }

        public FilterWheel3(Motor motor)
        {
            InitializeComponent();
            ctrlNDWarning.Visibility = System.Windows.Visibility.Hidden;
            this.motor = motor;
            if (motor.parent.Open())
            {
                // ReadFilterPositions already calls UpdateTotalND on success, so the ND shown is
                // refreshed twice here.
                if (ReadFilterPositions())
                {
                    UpdateTotalND();
                }
            }
            ShutterForInfinite = ArduinoHardware.GetMotorByHardwareID(motor.UsedShutterForInfinite);

            if (ShutterForInfinite != null)
                btnInfinite.Visibility = System.Windows.Visibility.Visible;
            else
                btnInfinite.Visibility = System.Windows.Visibility.Collapsed;

            // Removing before adding keeps this instance subscribed at most once to objective
            // changes.
            Global.application.Hardware.SelectedObjectiveChanged -= Hardware_SelectedObjectiveChanged;
            Global.application.Hardware.SelectedObjectiveChanged += Hardware_SelectedObjectiveChanged;

            // The laser-power editor's upper limit is the full power for the current objective.
            ctrlLaserPowerValue.Maximum = GetLaserPowerFromObjective();

            this.Loaded += FilterWheel3_Loaded;
        }

        void FilterWheel3_Loaded(object sender, RoutedEventArgs e)
        {
            // The handler returns early when either editor is missing; otherwise it fills in laser
            // power from the ND value read in the constructor.
            if (ctrlNDValue == null || ctrlLaserPowerValue == null) return;
            // Update Ui
            double p = CalcLaserPowerFromNDValue(ctrlNDValue.Value);
            valueChanged = true;
            ctrlLaserPowerValue.Value = p;
            valueChanged = false;
            UpdateInfo(ctrlNDValue.Value);
        }

        void Hardware_SelectedObjectiveChanged(object sender, RoutedEventArgs e)
        {
            ctrlLaserPowerValue.Maximum = GetLaserPowerFromObjective();
        }

        public bool ReadFilterPositions()
        {
            int? spr = motor.ReadStepsPerRevolution();
            // Without a steps value the disc positions are not read and the method reports false.
            if (!spr.HasValue) return false;
            stepsperrevolution = spr.Value;
            if (motor.ReadFilterPosition(ref pos1, ref pos2))
            {
                UpdateTotalND();
                return true;
            }
            return false;
        }

        public double CalcNDValueByMotorPosition(double motorPosition, double spr)
        {
            // Linear map from steps to ND: 0 steps gives 0.04 and one full revolution gives 4.0.
            // For example, 8800 of 17600 steps gives 2.02.
            double ndvalue = (motorPosition / spr * 3.96) + 0.04;
            return ndvalue;
        }

        public void CalcMotorPositionsByNDValue(double NDValue, double spr, out int p1, out int p2)
        {
            double ND1 = NDValue;
            double ND2 = 0.0;

            // The first disc takes up to ND 4 and the second takes the rest. For example, ND 5.0
            // splits into 4.0 at 17600 steps and 1.0 at 4266 steps, as the cast truncates.
            if (ND1 > 4)
            {
                ND2 = ND1 - 4;
                ND1 = 4;
            }

            // Zero ND goes to zeroPosition; shares between 0 and 0.04 give small negative
            // positions, such as 0.02 giving -88.
            if (ND1 == 0)
                p1 = zeroPosition;
            else
                p1 = (int)(((ND1 - 0.04) / 3.96) * (double)spr);

            if (ND2 == 0)
                p2 = zeroPosition;
            else
                p2 = (int)(((ND2 - 0.04) / 3.96) * (double)spr);
        }

        /// <summary>
        /// Uses the active objective's entry in the light source's power table, or entry 0 without
        /// a microscope, and returns 0 when there is no active setup or no light source.
        /// </summary>
        private double GetLaserPowerFromObjective()
        {
            var setup = Setup.Setup.ByName(Global.application.ApplicationSettings.Settings.General.ActiveSetup);
            if (setup != null)
            {
                var ls = PeldaRa.Hardware.LightSource.LightSource.ByName(setup.LightSource);
                var ms = setup.GetUsedMicroscope();
                if (ms != null && ls != null)
                {
                    return ls.LaserPower[ms.ActiveObjectiveIndex];
                }
                else if (ms == null && ls != null)
                {
                    return ls.LaserPower[0];
                }
            }
            return 0;
        }

        // 1.0 --> 0.1, 2.0 --> 0.01, 3.0 --> 0.001, ...
        private double CalcTransmissionFromNDValue(double ndValue)
        {
            return Math.Pow(10, ndValue * -1);
        }

        private double CalcNDValueFromLaserPower(double laserPowerMilliWatt)
        {
            double lpMax = GetLaserPowerFromObjective();
            // ND is -log10 of the power fraction: 10 mW out of 100 mW gives ND 1.0.
            double ndValue = -Math.Log10(laserPowerMilliWatt / lpMax);
            return ndValue;
        }

        private double CalcLaserPowerFromNDValue(double ndValue)
        {
            double lpMax = GetLaserPowerFromObjective();
            // Inverse of the ND calculation above: ND 2 on 50 mW gives 0.5 mW.
            double lp = lpMax * Math.Pow(10, -ndValue);
            return lp;
        }

        public void UpdateInfo(double NDValue)
        {
            try
            {
                double ndv = NDValue;
                // The warning shows for ND strictly between 0 and 0.04, which lies below a single
                // disc's value at step 0.
                this.ctrlNDWarning.Visibility = (ndv > 0 && ndv < 0.04) ? Visibility.Visible : Visibility.Hidden;

                double tr = Math.Pow(10, ndv * -1) * 100;
                this.totalND.Text = "Transmission: " + tr.ToString("#0.00000") + "%";
            }
            catch
            {
                this.totalND.Text = "Total ND: infinite";
            }
        }

        public void UpdateTotalND()
        {
            try
            {
                double nd1 = CalcNDValueByMotorPosition(pos1, stepsperrevolution);
                // Negative positions, including zeroPosition, count as no density on that disc.
                if (pos1 < 0) nd1 = 0;
                double nd2 = CalcNDValueByMotorPosition(pos2, stepsperrevolution);
                if (pos2 < 0) nd2 = 0;
                double nd = nd1 + nd2;
                ctrlNDValue.Value = nd;

                double tr = Math.Pow(10, nd * -1) * 100;
                this.totalND.Text = "Transmission: " + tr.ToString("#0.00000") + "%";
            }
            catch
            {
                this.totalND.Text = "Total ND: infinite";
            }
        }

        private void ctrlNDValue_ValueChanged(object sender, PeldaRa.Controls.General.Editors.DoubleValueChangedEventArgs e)
        {
            // Only a user edit passes the guard; the laser power it pushes sets the guard, so the
            // laser handler does not write back.
            if (!valueChanged)
            {
                double lp = CalcLaserPowerFromNDValue(e.Value);
                valueChanged = true;
                ctrlLaserPowerValue.Value = lp;
                valueChanged = false;
                UpdateInfo(e.Value);
            }
        }

        private void ctrlNDValue_ValueChangedByReturnKey(object sender, PeldaRa.Controls.General.Editors.DoubleValueChangedEventArgs e)
        {
        }

        private void ctrlLaserPower_ValueChanged(object sender, PeldaRa.Controls.General.Editors.DoubleValueChangedEventArgs e)
        {
            if (!valueChanged)
            {
                double nd = CalcNDValueFromLaserPower(e.Value);
                valueChanged = true;
                ctrlNDValue.Value = nd;
                valueChanged = false;
                UpdateInfo(nd);
            }
        }

        private void ctrlLaserPower_ValueChangedByReturnKey(object sender, PeldaRa.Controls.General.Editors.DoubleValueChangedEventArgs e)
        {
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            string tag = (string)button.Tag;
            // All three buttons stay disabled while the selected action runs and are enabled again
            // at the end.
            this.btnInfinite.IsEnabled = false;
            this.btnMove.IsEnabled = false;
            this.btnHome.IsEnabled = false;
            switch (tag)
            {
                case "infinite":
                    if (ShutterForInfinite != null)
                    {
                        MultiControl multi = ShutterForInfinite.parent as MultiControl;
                        AlignmentControl align = ShutterForInfinite.parent as AlignmentControl;
                        if (multi != null)
                        {
                            multi.CloseShutter();
                        }
                        else if (align != null)
                        {
                            align.CloseShutter();
                        }
                    }
                    break;
                case "move":
                    try
                    {
                        // The motor is homed first if needed; a failed homing shows a message and
                        // is thrown into the catch below, which logs it and skips the move.
                        if (!motor.IsHomed)
                        {
                            if (!Home())
                            {
                                MessageBox.Show("Error ND-Filter: Can not be homed!");
                                throw new Exception("Error ND-Filter: Can not be homed!");
                            }
                        }
                        // The computed positions are stored in pos1 and pos2 as well as sent to
                        // the motor.
                        CalcMotorPositionsByNDValue(ctrlNDValue.Value, stepsperrevolution, out pos1, out pos2);
                        motor.SetFilterWheelPosition(pos1, pos2);
                        // The shutter is reopened after a move, which undoes an earlier
                        // "infinite".
                        if (btnInfinite.Visibility == Visibility.Visible && ShutterForInfinite != null)
                        {
                            MultiControl multi = ShutterForInfinite.parent as MultiControl;
                            AlignmentControl align = ShutterForInfinite.parent as AlignmentControl;
                            if (multi != null)
                            {
                                multi.OpenShutter();
                            }
                            else if (align != null)
                            {
                                align.OpenShutter();
                            }
                        }
                    }
                    catch (Exception error)
                    {
                        Logfile.AddString("Error ND-Filterwheel3: " + error.Message); 
                    }
                    break;
                case "home":
                    Home();
                    break;
                default:
                    break;
            }
            this.btnInfinite.IsEnabled = true;
            this.btnMove.IsEnabled = true;
            this.btnHome.IsEnabled = true;
        }

        private bool Home()
        {
            // Homing is attempted only when the port opens; otherwise it reports false.
            if (motor.parent.Open())
            {
                return motor.Home();
            }
            return false;
        }
    }
}
