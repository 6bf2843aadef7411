/*
 * Binds a Stage's identity, COM port, wobble-button flag and per-axis availability and position
 * factors to a WPF settings panel. Init copies the stage's values into the controls, and Exit
 * writes the edited values back and then persists them through SaveSettings. Exit uses the stored
 * stage directly, so Init must have succeeded first. AxisUnit names two length units.
 */
using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;


using PeldaRa.Library.PlugInSystem.MotorizedStage;


namespace MotorizedStage.PI
{
    /// <summary>
    /// Interaction logic for SettingsControl.xaml
    /// </summary>
    public partial class SettingsControl : SettingsUIBase
    {
        private Stage   stage = null;
        public SettingsControl()
        {
            InitializeComponent();

            ctrlComPort.Items.Clear();
            // Putting "None" first means the port list always offers an entry even when no serial
            // ports are detected.
            ctrlComPort.Items.Add("None");
            foreach (string key in SerialPort.GetPortNames())
            {
                ctrlComPort.Items.Add(key);
            }
        }

        public override bool Init(StageBase stage)
        {
            // A null argument leaves the field null and makes Init return false, while a StageBase
            // that is not a Stage throws InvalidCastException from the cast.
            this.stage = (Stage)stage;
            if ( this.stage == null ) return false;

            ctrlComPort.Text            = this.stage.ConnectionString;
            ctrlName.Text               = this.stage.Name;
            ctrlModel.Text              = this.stage.Model;
            ctrlSerialnumber.Text       = this.stage.Serialnumber;
            ctrlWobble.IsChecked        = this.stage.ShowWobbleButton;

            xAxisSettings.IsAvailable   = this.stage.Settings.xIsAvailable;
            yAxisSettings.IsAvailable   = this.stage.Settings.yIsAvailable;
            zAxisSettings.IsAvailable   = this.stage.Settings.zIsAvailable;

            xAxisSettings.ctrlPosFactor.Value   = this.stage.Settings.xFactor;
            yAxisSettings.ctrlPosFactor.Value   = this.stage.Settings.yFactor;
            zAxisSettings.ctrlPosFactor.Value   = this.stage.Settings.zFactor;

            return true;
        }

        public override void Exit()
        {
            // The same port text goes to both ConnectionString and Settings.CommunicationPort,
            // keeping the two in step.
            stage.ConnectionString          = ctrlComPort.Text;
            stage.Settings.CommunicationPort= ctrlComPort.Text;
            stage.Name                      = ctrlName.Text;
            stage.Model                     = ctrlModel.Text;
            stage.Serialnumber              = ctrlSerialnumber.Text;
            stage.ShowWobbleButton          = ctrlWobble.IsChecked.Value;
            stage.Settings.xIsAvailable     = xAxisSettings.IsAvailable;
            stage.Settings.yIsAvailable     = yAxisSettings.IsAvailable;
            stage.Settings.zIsAvailable     = zAxisSettings.IsAvailable;
            stage.Settings.xFactor          = xAxisSettings.ctrlPosFactor.Value;
            stage.Settings.yFactor          = yAxisSettings.ctrlPosFactor.Value;
            stage.Settings.zFactor          = zAxisSettings.ctrlPosFactor.Value;

            SaveSettings();
        }

        public override void SaveSettings()
        {
            // This guard lets SaveSettings be called before Init has stored a stage.
            if (stage == null) return;
            stage.SaveSettings();
        }
    }


    public enum AxisUnit
    {
        nanometer   = 0,
        micrometer  = 1
    };
}
