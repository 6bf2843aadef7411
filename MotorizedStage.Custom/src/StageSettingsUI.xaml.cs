/*
 * Provides the WPF settings panel for a Stage. The constructor fills the port list with "None"
 * followed by the serial ports currently present. Init must run first: it stores the stage and
 * copies its properties into the controls. For each of the X, Y and Z axes, Init also fills a
 * device list with the other motorized stages, tagged by GUID, and the power-board linear-stage
 * motors, tagged by complete ID, then preselects the entry whose tag matches the saved device.
 * Exit writes every control value back into the stage and its Settings, then persists them through
 * SaveSettings.
 */
using System.Collections.Generic;
using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem.MotorizedStage;
using Hardware = BRARARIO.Hardware;
using Devices = BRARARIO.Hardware.PowerBoard.Devices;
using Classes = BRARARIO.Hardware.PowerBoard.Classes;

namespace MotorizedStage.Custom
{
    public partial class SettingsControl : SettingsUIBase
    {
        /// <summary>
        /// Set by Init. SaveSettings does nothing while this is null.
        /// </summary>
        private Stage stage = null;

        /// <summary>
        /// Constructor
        /// </summary>
        public SettingsControl()
        {
            this.InitializeComponent();

            this.ctrlComPort.Items.Clear();
            this.ctrlComPort.Items.Add("None");
            // "None" is added first, so it sits at index 0 ahead of the port names.
            foreach (string s in System.IO.Ports.SerialPort.GetPortNames()) this.ctrlComPort.Items.Add(s);
        }

        /// <summary>
        /// Initializes the settings UI
        /// </summary>
        /// <param name="stage"></param>
        /// <returns></returns>
        public override bool Init(StageBase stage)
        {
            // Set the stage
            this.stage = (Stage)stage;
            // A null argument returns false here. A non-null object that is not a Stage makes the
            // cast above throw instead.
            if (this.stage == null) return false;

            this.ctrlComPort.Text = this.stage.ConnectionString;
            this.ctrlName.Text = this.stage.Name;
            this.ctrlModel.Text = this.stage.Model;
            this.ctrlSerialnumber.Text = this.stage.Serialnumber;
            this.ctrlShowButton.IsChecked = this.stage.ShowButton;
            this.ctrlAutofocusAvailable.IsChecked = this.stage.AutofocusAvailable;
            this.ctrlWobble.IsChecked = this.stage.ShowWobbleButton;

            //set motor types to use
            List<Devices.Motor> availableMotors = PeldaRa.Library.Global.Hardware.PowerBoards.GetMotorsByType(Classes.MotorType.Linearstage);

            // The default of 0 selects the first entry when no saved tag matches. It is reset
            // before each axis.
            int selectedIndex = 0;

            //X axis
            this.xAxisSettings.IsAvailable = this.stage.Settings.xIsAvailable;
            this.xAxisSettings.ctrlStepsPerMillimeter.Value = this.stage.Settings.xStepsPerMillimeter;
            this.xAxisSettings.ctrlDeviceSelection.Items.Clear();
            foreach (StageBase m in PeldaRa.Library.Global.application.Hardware.MotorizedStages)
            {
                // The stage being configured is left out, so only other stages are offered as the
                // device for its axis.
                if (m == stage) continue;
                string tag = m.GUID.ToString();
                // Items.Add returns the new item's index, so a tag match remembers where that item
                // sits. Example: with two stages already listed, a match on the third entry sets
                // selectedIndex to 2.
                int counter = this.xAxisSettings.ctrlDeviceSelection.Items.Add(new ComboBoxItem() { Content = m.Name + "(" + m.ConnectionString + ")", VerticalContentAlignment = System.Windows.VerticalAlignment.Center, Tag = tag });
                if (tag == this.stage.Settings.xDevice) selectedIndex = counter;
            }
            // Motors are appended after the stages, and both kinds are matched against the same
            // saved device string. Whichever entry matches last wins.
            foreach (Devices.Motor m in availableMotors)
            {
                string tag = m.GetCompleteID();
                int counter = this.xAxisSettings.ctrlDeviceSelection.Items.Add(new ComboBoxItem() { Content = m.Name + "(" + tag + ")", VerticalContentAlignment = VerticalAlignment.Center, Tag = tag });
                if (tag == this.stage.Settings.xDevice) selectedIndex = counter;
            }
            // Selection is set only when the list has items. An empty list stays unselected, and
            // Exit then stores null for the device.
            if (this.xAxisSettings.ctrlDeviceSelection.Items.Count > 0) this.xAxisSettings.ctrlDeviceSelection.SelectedIndex = selectedIndex;
            // The saved axis index is applied directly, with no range check against the combo's
            // items.
            this.xAxisSettings.ctrlAxisSelection.SelectedIndex = this.stage.Settings.xDeviceAxisIndex;

            //Y axis
            selectedIndex = 0;
            // The Y axis repeats the X pattern against its own settings fields.
            this.yAxisSettings.IsAvailable = this.stage.Settings.yIsAvailable;
            this.yAxisSettings.ctrlStepsPerMillimeter.Value = this.stage.Settings.yStepsPerMillimeter;
            this.yAxisSettings.ctrlDeviceSelection.Items.Clear();
            foreach (StageBase m in PeldaRa.Library.Global.application.Hardware.MotorizedStages)
            {
                if (m == stage) continue;
                string tag = m.GUID.ToString();
                int counter = this.yAxisSettings.ctrlDeviceSelection.Items.Add(new ComboBoxItem() { Content = m.Name + "(" + m.ConnectionString + ")", VerticalContentAlignment = VerticalAlignment.Center, Tag = tag });
                if (tag == this.stage.Settings.yDevice) selectedIndex = counter;
            }
            foreach (Devices.Motor m in availableMotors)
            {
                string tag = m.GetCompleteID();
                int counter = this.yAxisSettings.ctrlDeviceSelection.Items.Add(new ComboBoxItem() { Content = m.Name + "(" + tag + ")", VerticalContentAlignment = VerticalAlignment.Center, Tag = tag });
                if (tag == this.stage.Settings.yDevice) selectedIndex = counter;
            }
            if (this.yAxisSettings.ctrlDeviceSelection.Items.Count > 0) this.yAxisSettings.ctrlDeviceSelection.SelectedIndex = selectedIndex;
            this.yAxisSettings.ctrlAxisSelection.SelectedIndex = this.stage.Settings.yDeviceAxisIndex;

            //Z axis
            selectedIndex = 0;
            // The Z axis repeats the same pattern with the z settings fields.
            this.zAxisSettings.IsAvailable = this.stage.Settings.zIsAvailable;
            this.zAxisSettings.ctrlStepsPerMillimeter.Value = this.stage.Settings.zStepsPerMillimeter;
            this.zAxisSettings.ctrlDeviceSelection.Items.Clear();
            foreach (StageBase m in PeldaRa.Library.Global.application.Hardware.MotorizedStages)
            {
                if (m == stage) continue;
                string tag = m.GUID.ToString();
                int counter = this.zAxisSettings.ctrlDeviceSelection.Items.Add(new ComboBoxItem() { Content = m.Name + "(" + m.ConnectionString + ")", VerticalContentAlignment = VerticalAlignment.Center, Tag = tag });
                if (tag == this.stage.Settings.zDevice) selectedIndex = counter;
            }
            foreach (Devices.Motor m in availableMotors)
            {
                string tag = m.GetCompleteID();
                int counter = this.zAxisSettings.ctrlDeviceSelection.Items.Add(new ComboBoxItem() { Content = m.Name + "(" + tag + ")", VerticalContentAlignment = VerticalAlignment.Center, Tag = tag });
                if (tag == this.stage.Settings.zDevice) selectedIndex = counter;
            }
            if (this.zAxisSettings.ctrlDeviceSelection.Items.Count > 0) this.zAxisSettings.ctrlDeviceSelection.SelectedIndex = selectedIndex;
            this.zAxisSettings.ctrlAxisSelection.SelectedIndex = this.stage.Settings.zDeviceAxisIndex;
            return true;
        }

        /// <summary>
        /// Exits the setting UI.
        /// </summary>
        public override void Exit()
        {
            // The port text goes both to the stage's ConnectionString and to
            // Settings.CommunicationPort.
            stage.ConnectionString = this.ctrlComPort.Text;
            stage.Settings.CommunicationPort = this.ctrlComPort.Text;
            stage.Name = this.ctrlName.Text;
            stage.Model = this.ctrlModel.Text;
            stage.Serialnumber = this.ctrlSerialnumber.Text;
            // IsChecked is a nullable bool, and .Value throws if a box is left in the
            // indeterminate state.
            stage.ShowButton = this.ctrlShowButton.IsChecked.Value;
            stage.AutofocusAvailable = this.ctrlAutofocusAvailable.IsChecked.Value;
            stage.ShowWobbleButton = this.ctrlWobble.IsChecked.Value;

            //X axis
            stage.Settings.xIsAvailable = xAxisSettings.IsAvailable;
            stage.Settings.xStepsPerMillimeter = xAxisSettings.ctrlStepsPerMillimeter.Value;
            // The stored value is the selected item's Tag: a GUID string for another stage or a
            // complete ID for a motor, and null when nothing is selected.
            stage.Settings.xDevice = xAxisSettings.ctrlDeviceSelection.SelectedItem == null ? null : (string)(xAxisSettings.ctrlDeviceSelection.SelectedItem as ComboBoxItem).Tag;
            // SelectedIndex is -1 when no axis entry is selected, and that value is stored as is.
            stage.Settings.xDeviceAxisIndex = xAxisSettings.ctrlAxisSelection.SelectedIndex;

            // Y axis
            stage.Settings.yIsAvailable = yAxisSettings.IsAvailable;
            stage.Settings.yStepsPerMillimeter = yAxisSettings.ctrlStepsPerMillimeter.Value;
            stage.Settings.yDevice = yAxisSettings.ctrlDeviceSelection.SelectedItem == null ? null : (string)(yAxisSettings.ctrlDeviceSelection.SelectedItem as ComboBoxItem).Tag;
            stage.Settings.yDeviceAxisIndex = yAxisSettings.ctrlAxisSelection.SelectedIndex;

            // Z axis
            stage.Settings.zIsAvailable = zAxisSettings.IsAvailable;
            stage.Settings.zStepsPerMillimeter = zAxisSettings.ctrlStepsPerMillimeter.Value;
            stage.Settings.zDevice = zAxisSettings.ctrlDeviceSelection.SelectedItem == null ? null : (string)(zAxisSettings.ctrlDeviceSelection.SelectedItem as ComboBoxItem).Tag;
            stage.Settings.zDeviceAxisIndex = zAxisSettings.ctrlAxisSelection.SelectedIndex;

            // Values written above are persisted immediately rather than waiting for a separate
            // save.
            SaveSettings();
        }

        /// <summary>
        /// Save the stage settings
        /// </summary>
        public override void SaveSettings()
        {
            // Before Init has run there is no stage, so saving does nothing.
            if (this.stage == null) return;

            this.stage.SaveSettings();
        }
    }
}
