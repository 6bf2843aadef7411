/*
 * Chooses which Arduino motor drives each of a microscope's four Raman-box parts: linear stage,
 * filter wheel, beam splitter and notch filter. Init fills four combo boxes with the motors of the
 * matching type and reselects each saved motor whose part is Available. A selection change
 * re-enables the released motor and disables the chosen one in the tools control; UpdateVisibility
 * then shows and initialises a detail control for each part that has a motor. AcceptChanges writes
 * each part's Available flag and motor ID, lets each detail control in use accept its own edits,
 * refreshes the main control's microscope objects and saves the hardware.
 */
using System.Linq;
using System.Windows;

namespace PeldaRa.PlugIns.Settings.AssemblyDesign.Microscope {
    public partial class GeneralRamanBox : System.Windows.Controls.UserControl {
        /// <summary>
        /// Nothing in this class sets this flag.
        /// </summary>
        public bool isChanged = false;
        /// <summary>
        /// Stays null until Init; while it is null, AcceptChanges does nothing.
        /// </summary>
        PeldaRa.Hardware.Microscope.Microscope obj = null;

        public GeneralRamanBox() {
            InitializeComponent();
            // All four combo boxes share one handler and subscribe before Init fills them, so
            // selections that Init restores also pass through it.
            linearStage.SelectionChanged += combo_SelectionChanged;
            filterwheel.SelectionChanged += combo_SelectionChanged;
            beamsplitter.SelectionChanged += combo_SelectionChanged;
            notchfilter.SelectionChanged += combo_SelectionChanged;
        }
        void combo_SelectionChanged(object sender,System.Windows.Controls.SelectionChangedEventArgs e) {
            // Only single-item changes are handled. Each Tag is a motor ID, so switching from
            // motor A to motor B enables A and disables B.
            if (e.RemovedItems.Count == 1) Global.AssemblyDesign.toolsControl.EnableObject((e.RemovedItems[0] as System.Windows.Controls.ComboBoxItem).Tag as string);
            if (e.AddedItems.Count == 1) Global.AssemblyDesign.toolsControl.DisableObject((e.AddedItems[0] as System.Windows.Controls.ComboBoxItem).Tag as string);
            // All four parts are re-evaluated, not just the sender, so every part that has a motor
            // gets its detail control's Init run again.
            this.UpdateVisibility();
        }
        private void UpdateVisibility() {
            // Index 0 and no selection (-1) both mean no motor. HardwareID is cleared so the
            // hidden control keeps no earlier ID.
            if (linearStage.SelectedIndex == 0 || linearStage.SelectedIndex == -1) {
                controlLinearStage.Visibility = Visibility.Collapsed;
                controlLinearStage.HardwareID = "";
            } else {
                controlLinearStage.Visibility = Visibility.Visible;
                controlLinearStage.HardwareID = (linearStage.SelectedItem as System.Windows.Controls.ComboBoxItem).Tag as string;
                controlLinearStage.Init();
            }
            if (filterwheel.SelectedIndex == 0 || filterwheel.SelectedIndex == -1) {
                controlFilterWheel.Visibility = Visibility.Collapsed;
                controlFilterWheel.HardwareID = "";
            } else {
                controlFilterWheel.Visibility = Visibility.Visible;
                controlFilterWheel.HardwareID = (filterwheel.SelectedItem as System.Windows.Controls.ComboBoxItem).Tag as string;
                controlFilterWheel.Init();
            }
            if (beamsplitter.SelectedIndex == 0 || beamsplitter.SelectedIndex == -1) {
                controlBeamSplitter.Visibility = Visibility.Collapsed;
                controlBeamSplitter.HardwareID = "";
            } else {
                controlBeamSplitter.Visibility = Visibility.Visible;
                controlBeamSplitter.HardwareID = (beamsplitter.SelectedItem as System.Windows.Controls.ComboBoxItem).Tag as string;
                controlBeamSplitter.Init();
            }
            if (notchfilter.SelectedIndex == 0 || notchfilter.SelectedIndex == -1) {
                controlNotchFilter.Visibility = Visibility.Collapsed;
                controlNotchFilter.HardwareID = "";
            } else {
                controlNotchFilter.Visibility = Visibility.Visible;
                controlNotchFilter.HardwareID = (notchfilter.SelectedItem as System.Windows.Controls.ComboBoxItem).Tag as string;
                controlNotchFilter.Init();
            }
        }
        /// <summary>
        /// A null microscope is stored and the method returns, which leaves the combo boxes
        /// unfilled and makes AcceptChanges a no-op.
        /// </summary>
        public void Init(PeldaRa.Hardware.Microscope.Microscope obj) {
            this.obj = obj;
            if (obj == null) return;

            // The motor-control list is read once and reused for all four parts.
            System.Collections.Generic.List<PeldaRa.Hardware.ArduinoHardware.MotorControl> lst = PeldaRa.Hardware.ArduinoHardware.ArduinoHardware.GetMotorControls();

            string[] sSplit = obj.RamanBoxLinearStage.ConnectedHarwareID.Split(';');
            // Content is the displayed text and Tag is the ID that is compared and stored. Serial
            // S1 with motor 3 gives the Content "S1;Motor 3" and the Tag "S1;3".
            foreach (PeldaRa.Hardware.ArduinoHardware.MotorControl ctrl in lst) {
                foreach(var motor in ctrl.motors.Where((mot) => mot.Type == PeldaRa.Hardware.ArduinoHardware.eMotorType.LinearStage)) {
                    var o = new System.Windows.Controls.ComboBoxItem();
                    o.Content = ctrl.Serialnumber + ";Motor " + motor.motorNumber.ToString();
                    o.Tag = ctrl.Serialnumber + ";" + motor.motorNumber;
                    linearStage.Items.Add(o);
                    // A saved motor is restored only while its part is Available, so the ID kept
                    // after a "None" choice is not reselected. Setting SelectedItem raises
                    // SelectionChanged, so restoring a saved motor also disables it in the tools
                    // control.
                    if(obj.RamanBoxLinearStage.Available && obj.RamanBoxLinearStage.ConnectedHarwareID == (ctrl.Serialnumber + ";" + motor.motorNumber)) linearStage.SelectedItem = o;
                }
            }

            sSplit = obj.RamanBoxFilterWheel.ConnectedHarwareID.Split(';');
            foreach (PeldaRa.Hardware.ArduinoHardware.MotorControl ctrl in lst) {
                // The filter wheel is filled the same way, but offers only motors of type
                // FilterWheel.
                foreach (var motor in ctrl.motors.Where((mot) => mot.Type == PeldaRa.Hardware.ArduinoHardware.eMotorType.FilterWheel)) {
                    var o = new System.Windows.Controls.ComboBoxItem();
                    o.Content = ctrl.Serialnumber + ";Motor " + motor.motorNumber.ToString();
                    o.Tag = ctrl.Serialnumber + ";" + motor.motorNumber;
                    filterwheel.Items.Add(o);
                    if (obj.RamanBoxFilterWheel.Available && obj.RamanBoxFilterWheel.ConnectedHarwareID == (ctrl.Serialnumber + ";" + motor.motorNumber)) filterwheel.SelectedItem = o;
                }
            }

            foreach (PeldaRa.Hardware.ArduinoHardware.MotorControl ctrl in lst) {
                // Rotary-stage motors are offered to both the beam splitter and the notch filter.
                // Each list gets its own ComboBoxItem, because a WPF element can have only one
                // logical parent.
                foreach (var motor in ctrl.motors.Where((mot) => mot.Type == PeldaRa.Hardware.ArduinoHardware.eMotorType.RotaryStage)) {
                    sSplit = obj.RamanBoxBeamSplitter.ConnectedHarwareID.Split(';');
                    System.Windows.Controls.ComboBoxItem o = new System.Windows.Controls.ComboBoxItem();
                    o.Content = ctrl.Serialnumber + ";Motor " + motor.motorNumber.ToString();
                    o.Tag = ctrl.Serialnumber + ";" + motor.motorNumber;
                    beamsplitter.Items.Add(o);
                    if (obj.RamanBoxBeamSplitter.Available && obj.RamanBoxBeamSplitter.ConnectedHarwareID == (ctrl.Serialnumber + ";" + motor.motorNumber)) beamsplitter.SelectedItem = o;

                    sSplit = obj.RamanBoxNotchFilter.ConnectedHarwareID.Split(';');
                    o = new System.Windows.Controls.ComboBoxItem();
                    o.Content = ctrl.Serialnumber + ";Motor " + motor.motorNumber.ToString();
                    o.Tag = ctrl.Serialnumber + ";" + motor.motorNumber;
                    notchfilter.Items.Add(o);
                    if (obj.RamanBoxNotchFilter.Available && obj.RamanBoxNotchFilter.ConnectedHarwareID == (ctrl.Serialnumber + ";" + motor.motorNumber)) notchfilter.SelectedItem = o;
                }
            }

            // If no saved motor was reselected, no SelectionChanged fires, so this call sets the
            // detail controls to match the selections.
            this.UpdateVisibility();
        }
        public void AcceptChanges() {
            if (obj == null) return;

            // A part left without a motor keeps its old ConnectedHarwareID and only loses
            // Available; Init relies on that flag to avoid reselecting the old motor.
            if (linearStage.SelectedIndex == 0 || linearStage.SelectedIndex == -1) obj.RamanBoxLinearStage.Available = false;
            else {
                obj.RamanBoxLinearStage.Available = true;
                obj.RamanBoxLinearStage.ConnectedHarwareID = (linearStage.SelectedItem as System.Windows.Controls.ComboBoxItem).Tag as string;
                // A detail control accepts its edits only for a part that is in use, after the
                // part's ID has been written.
                controlLinearStage.AcceptChanges();
            }

            if (filterwheel.SelectedIndex == 0 || filterwheel.SelectedIndex == -1) obj.RamanBoxFilterWheel.Available = false;
            else {
                obj.RamanBoxFilterWheel.Available = true;
                obj.RamanBoxFilterWheel.ConnectedHarwareID = (filterwheel.SelectedItem as System.Windows.Controls.ComboBoxItem).Tag as string;
                controlFilterWheel.AcceptChanges();
            }

            if (beamsplitter.SelectedIndex == 0 || beamsplitter.SelectedIndex == -1) obj.RamanBoxBeamSplitter.Available = false;
            else {
                obj.RamanBoxBeamSplitter.Available = true;
                obj.RamanBoxBeamSplitter.ConnectedHarwareID = (beamsplitter.SelectedItem as System.Windows.Controls.ComboBoxItem).Tag as string;
                controlBeamSplitter.AcceptChanges();
            }

            if (notchfilter.SelectedIndex == 0 || notchfilter.SelectedIndex == -1) obj.RamanBoxNotchFilter.Available = false;
            else {
                obj.RamanBoxNotchFilter.Available = true;
                obj.RamanBoxNotchFilter.ConnectedHarwareID = (notchfilter.SelectedItem as System.Windows.Controls.ComboBoxItem).Tag as string;
                controlNotchFilter.AcceptChanges();
            }

            // The main control's microscope objects are refreshed before the hardware is saved.
            Global.AssemblyDesign.mainControl.UpdateMicroscopeObjects();
            PeldaRa.Hardware.Hardware.SaveHardware();
        }
    }
}
