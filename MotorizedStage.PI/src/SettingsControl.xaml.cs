/*
 * Editor panel for one stage's settings: the constructor fills the port list, Init copies the
 * stage's values into the controls, and Exit writes the control values back and saves through the
 * stage. Init must succeed before Exit, since Exit uses the stage without a null check. Per axis,
 * only availability, velocity and position factor are edited; units, offsets and fast mode pass
 * through untouched.
 */
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Library.PlugInSystem.MotorizedStage;
using PeldaRa.Library.Tools;
using PeldaRa.Library.PlugInSystem;

namespace MotorizedStage.PI
{
    /// <summary>
    /// Interaction logic for SettingsControl.xaml
    /// </summary>
    public partial class SettingsControl : SettingsUIBase
    {
        private Stage stage = null;

        public SettingsControl()
        {
            InitializeComponent();

            // "None" is listed first, followed by every serial port name the system reports at
            // construction time; ports attached later do not appear.
            ctrlComPort.Items.Clear();
            ctrlComPort.Items.Add("None");
            foreach (string port in System.IO.Ports.SerialPort.GetPortNames())
            {
                ctrlComPort.Items.Add(port);
                
            }
        }

        public override bool Init(StageBase stage)
        {
            // A null argument yields a null field and a false result, while a non-null object that
            // is not a Stage makes the cast throw.
            this.stage = (Stage)stage;

            if (this.stage == null)
                return false;

            ctrlComPort.Text = this.stage.ConnectionString;
            ctrlName.Text = this.stage.Name;
            ctrlModel.Text = this.stage.Model;
            ctrlSerialnumber.Text = this.stage.Serialnumber;
            ctrlShowButton.IsChecked = this.stage.ShowButton;

            xAxisSettings.IsAvailable = this.stage.Settings.xIsAvailable;
            yAxisSettings.IsAvailable = this.stage.Settings.yIsAvailable;
            zAxisSettings.IsAvailable = this.stage.Settings.zIsAvailable;

            xAxisSettings.ctrlVelocity.Value = this.stage.Settings.xVelocity;
            yAxisSettings.ctrlVelocity.Value = this.stage.Settings.yVelocity;
            zAxisSettings.ctrlVelocity.Value = this.stage.Settings.zVelocity;

            xAxisSettings.ctrlPosFactor.Value = this.stage.Settings.xFactor;
            yAxisSettings.ctrlPosFactor.Value = this.stage.Settings.yFactor;
            zAxisSettings.ctrlPosFactor.Value = this.stage.Settings.zFactor;

            return true;
        }

        public override void Exit()
        {
            stage.ConnectionString = ctrlComPort.Text;
            // The port is written both to the stage's connection string and to its persisted
            // settings so the two agree.
            stage.Settings.CommunicationPort = ctrlComPort.Text;
            stage.Name = ctrlName.Text;
            stage.Model = ctrlModel.Text;
            stage.Serialnumber = ctrlSerialnumber.Text;
            // IsChecked is nullable, and Value throws if the checkbox is in the indeterminate
            // state.
            stage.ShowButton = ctrlShowButton.IsChecked.Value;

            stage.Settings.xIsAvailable = xAxisSettings.IsAvailable;
            stage.Settings.yIsAvailable = yAxisSettings.IsAvailable;
            stage.Settings.zIsAvailable = zAxisSettings.IsAvailable;

            stage.Settings.xVelocity = xAxisSettings.ctrlVelocity.Value;
            stage.Settings.yVelocity = yAxisSettings.ctrlVelocity.Value;
            stage.Settings.zVelocity = zAxisSettings.ctrlVelocity.Value;

            stage.Settings.xFactor = xAxisSettings.ctrlPosFactor.Value;
            stage.Settings.yFactor = yAxisSettings.ctrlPosFactor.Value;
            stage.Settings.zFactor = zAxisSettings.ctrlPosFactor.Value;

            SaveSettings();
        }

        public override void SaveSettings()
        {
            if (stage == null)
                return;

            stage.SaveSettings();
        }

    }
}
