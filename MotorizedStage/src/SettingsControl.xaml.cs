/*
 * WPF panel that edits one Stage and its StageSettings. The constructor fills the port list. Init
 * copies the stage's values into the controls, and Exit copies them back and saves through
 * Stage.SaveSettings. Init must succeed before Exit, because Exit uses the stage field without a
 * check.
 */
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Library.Tools;
using System.IO.Ports;
using PeldaRa.Library.PlugInSystem.MotorizedStage;

namespace MotorizedStage
{
    /// <summary>
    /// Interaktionslogik für SettingsControl.xaml
    /// </summary>
    public partial class SettingsControl : SettingsUIBase
    {
        #region Members

        /// <summary>
        /// Set by Init and null before that. SaveSettings tests it, but Exit does not.
        /// </summary>
        private Stage stage = null;

        #endregion
        #region Constructors

        public SettingsControl()
        {
            InitializeComponent();


            // "None" is always the first entry. Stage.Open treats that port name as demo mode.
            this.ctrlComPort.Items.Clear();
            this.ctrlComPort.Items.Add("None");
            // The port list is read once, when the control is built. Each Stage builds its control
            // in a field initializer, so ports attached later do not appear in that Stage's list.
            foreach (string port in SerialPort.GetPortNames())
            {
                this.ctrlComPort.Items.Add(port);
            }

        }

        #endregion
        #region Methods

        #region Init / Exit
        /// <summary>
        /// The direct cast throws for a non-Stage argument; the null check catches only a null
        /// input.
        /// </summary>
        public override bool Init(StageBase stage)
        {
            this.stage = (Stage)stage;
            if (this.stage == null) return false;

            // Shows ConnectionString. Exit writes the box text to both ConnectionString and
            // Settings.CommunicationPort.
            ctrlComPort.Text = this.stage.ConnectionString;
            // Shows the stored demo flag only, not stage.IsDemoMode, which Stage.Open also sets
            // from the port name and the application's demo mode.
            this.ctrlDemoMode.IsChecked = this.stage.Settings.IsDemoMode;
            this.ctrlName.Text = this.stage.Name;
            this.ctrlModel.Text = this.stage.Model;
            this.ctrlSerialnumber.Text = this.stage.Serialnumber;
            this.ctrlShowButton.IsChecked = this.stage.ShowButton;
            // Reads IsTriggerModeAvailable, but Exit writes Settings.IsFastModeAvailable, so the
            // loaded and saved properties differ.
            this.ctrlFastModeAvailable.IsChecked = this.stage.IsTriggerModeAvailable;
            // The value is in microseconds and defaults to 20 in StageSettings.
            this.ctrlTriggerDelay.Value = this.stage.TriggerDelayTimeMicroseconds;
            this.ctrlPowerSwitchesAvailable.IsChecked = this.stage.PowerSwitchesAvailable;
            this.ctrlAutofocusAvailable.IsChecked = this.stage.AutofocusAvailable;

            // Changing this box raises ctrlAFCAvailable_Click, which shows the restart notice.
            this.ctrlAFCAvailable.IsChecked = this.stage.AFCAvailable;
            this.ctrlAFC_IP.Text = this.stage.AFC_IP;

            // The one backlash checkbox shows only the X flag. Exit writes it to both X and Y, and
            // Z is never touched.
            this.ctrlBacklashAvailable.IsChecked = this.stage.Settings.xUseBacklash;
            // A single backlash amount shared by all axes.
            this.ctrlBacklashValue.Value = this.stage.Settings.BacklashValue;

            // One controller command per line. The commands are sent the next time the stage
            // opens.
            this.ctrlInitStrings.Text = this.stage.Settings.InitStrings;

            // Each axis control gets the same eight values from its own x, y or z fields. Exit
            // reads them back in the same order.
            this.xAxisSettings.IsAvailable = this.stage.Settings.xIsAvailable;
            this.xAxisSettings.ClosedLoopMode = this.stage.Settings.xClosedLoopMode;
            this.xAxisSettings.Factor = this.stage.Settings.xFactor;
            this.xAxisSettings.SpeedNormal = this.stage.Settings.xSpeedNormal;
            this.xAxisSettings.SpeedFast = this.stage.Settings.xSpeedFast;
            this.xAxisSettings.SpeedJoystick = this.stage.Settings.xSpeedJoystick;
            // The enums go through int because the axis control exposes Unit and LimitSwitchMode
            // as integers; the casts back in Exit must use the same enum types.
            this.xAxisSettings.Unit = (int)this.stage.Settings.xUnit;
            this.xAxisSettings.LimitSwitchMode = (int)this.stage.Settings.xLimitSwitch;

            this.yAxisSettings.IsAvailable = this.stage.Settings.yIsAvailable;
            this.yAxisSettings.ClosedLoopMode = this.stage.Settings.yClosedLoopMode;
            this.yAxisSettings.Factor = this.stage.Settings.yFactor;
            this.yAxisSettings.SpeedNormal = this.stage.Settings.ySpeedNormal;
            this.yAxisSettings.SpeedFast = this.stage.Settings.ySpeedFast;
            this.yAxisSettings.SpeedJoystick = this.stage.Settings.ySpeedJoystick;
            this.yAxisSettings.Unit = (int)this.stage.Settings.yUnit;
            this.yAxisSettings.LimitSwitchMode = (int)this.stage.Settings.yLimitSwitch;

            this.zAxisSettings.IsAvailable = this.stage.Settings.zIsAvailable;
            this.zAxisSettings.ClosedLoopMode = this.stage.Settings.zClosedLoopMode;
            this.zAxisSettings.Factor = this.stage.Settings.zFactor;
            this.zAxisSettings.SpeedNormal = this.stage.Settings.zSpeedNormal;
            this.zAxisSettings.SpeedFast = this.stage.Settings.zSpeedFast;
            this.zAxisSettings.SpeedJoystick = this.stage.Settings.zSpeedJoystick;
            this.zAxisSettings.Unit = (int)this.stage.Settings.zUnit;
            this.zAxisSettings.LimitSwitchMode = (int)this.stage.Settings.zLimitSwitch;

            return true;
        }

        /// <summary>
        /// Copies every control back into the stage and saves. It assumes Init succeeded, because
        /// stage is dereferenced without a null check.
        /// </summary>
        public override void Exit()
        {
            // CommunicationPort is part of the settings file name, so a new port makes
            // SaveSettings write to a file with the new name.
            stage.ConnectionString = ctrlComPort.Text;
            stage.Settings.CommunicationPort = ctrlComPort.Text;
            // IsChecked.Value throws if a checkbox is in the indeterminate null state.
            stage.Settings.IsDemoMode = ctrlDemoMode.IsChecked.Value;
            stage.Name = this.ctrlName.Text;
            // Model and Serialnumber go to the stage's own properties. The file name comes from
            // Settings.Serialnumber, which this method does not set.
            this.stage.Model = this.ctrlModel.Text;
            this.stage.Serialnumber = this.ctrlSerialnumber.Text;
            this.stage.ShowButton = this.ctrlShowButton.IsChecked.Value;
            this.stage.Settings.IsFastModeAvailable = this.ctrlFastModeAvailable.IsChecked.Value;
            // Stored through the Stage property, which writes
            // Settings.TriggerDelayTimeMicroseconds.
            this.stage.TriggerDelayTimeMicroseconds = this.ctrlTriggerDelay.Value;
            this.stage.PowerSwitchesAvailable = this.ctrlPowerSwitchesAvailable.IsChecked.Value;
            this.stage.AutofocusAvailable = this.ctrlAutofocusAvailable.IsChecked.Value;
            this.stage.AFCAvailable = ctrlAFCAvailable.IsChecked.Value;
            this.stage.AFC_IP = ctrlAFC_IP.Text;

            this.stage.Settings.xUseBacklash = ctrlBacklashAvailable.IsChecked.Value;
            this.stage.Settings.yUseBacklash = ctrlBacklashAvailable.IsChecked.Value;
            this.stage.Settings.BacklashValue = this.ctrlBacklashValue.Value;

            // Saved as typed. Stage.Open splits the text on '\n' and skips empty lines.
            this.stage.Settings.InitStrings = this.ctrlInitStrings.Text;

            this.stage.Settings.xIsAvailable = this.xAxisSettings.IsAvailable;
            this.stage.Settings.xClosedLoopMode = this.xAxisSettings.ClosedLoopMode;
            this.stage.Settings.xFactor = this.xAxisSettings.Factor;
            this.stage.Settings.xSpeedNormal = this.xAxisSettings.SpeedNormal;
            this.stage.Settings.xSpeedFast = this.xAxisSettings.SpeedFast;
            this.stage.Settings.xSpeedJoystick = this.xAxisSettings.SpeedJoystick;
            // A cast from int to an enum accepts any number, so a value outside the enum is stored
            // unchanged.
            this.stage.Settings.xUnit = (MicroscopeAxisUnit)this.xAxisSettings.Unit;
            this.stage.Settings.xLimitSwitch = (MicroscopeLimitSwitchType)this.xAxisSettings.LimitSwitchMode;

            this.stage.Settings.yIsAvailable = this.yAxisSettings.IsAvailable;
            this.stage.Settings.yClosedLoopMode = this.yAxisSettings.ClosedLoopMode;
            this.stage.Settings.yFactor = this.yAxisSettings.Factor;
            this.stage.Settings.ySpeedNormal = this.yAxisSettings.SpeedNormal;
            this.stage.Settings.ySpeedFast = this.yAxisSettings.SpeedFast;
            this.stage.Settings.ySpeedJoystick = this.yAxisSettings.SpeedJoystick;
            this.stage.Settings.yUnit = (MicroscopeAxisUnit)this.yAxisSettings.Unit;
            this.stage.Settings.yLimitSwitch = (MicroscopeLimitSwitchType)this.yAxisSettings.LimitSwitchMode;

            this.stage.Settings.zIsAvailable = this.zAxisSettings.IsAvailable;
            this.stage.Settings.zClosedLoopMode = this.zAxisSettings.ClosedLoopMode;
            this.stage.Settings.zFactor = this.zAxisSettings.Factor;
            this.stage.Settings.zSpeedNormal = this.zAxisSettings.SpeedNormal;
            this.stage.Settings.zSpeedFast = this.zAxisSettings.SpeedFast;
            this.stage.Settings.zSpeedJoystick = this.zAxisSettings.SpeedJoystick;
            this.stage.Settings.zUnit = (MicroscopeAxisUnit)this.zAxisSettings.Unit;
            this.stage.Settings.zLimitSwitch = (MicroscopeLimitSwitchType)this.zAxisSettings.LimitSwitchMode;

            // Persisting happens through the stage; SaveSettings returns silently when no stage
            // was set.
            this.SaveSettings();
        }
        #endregion

        /// <summary>
        /// Writes only this stage's own XML file. The driver-level list is written by Driver.Close
        /// through Global.SaveSettings.
        /// </summary>
        public override void SaveSettings()
        {
            if (this.stage == null) return;
            this.stage.SaveSettings();


        }

        #endregion

        private void ctrlAFCAvailable_Click(object sender, RoutedEventArgs e)
        {
            // A change to AFCAvailable only takes effect after a restart, so the user is told on
            // each click.
            MessageBox.Show("After changing this property you have to restart the software to take effect.");
        }
    }
}
