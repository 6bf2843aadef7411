/*
 * Provides a panel for editing the settings of a laser-safety shutter device on a power board. The
 * caller sets HardwareID and then calls Init. Init parses the ID, looks up the device, loads the
 * device's settings from file and copies them into the controls. AcceptChanges copies the control
 * values back into the same device's settings and writes them to file. The private device field
 * links the two methods, so AcceptChanges does nothing until Init has found a device.
 */
using BRARARIO.Hardware.PowerBoard.Devices;
using System.Windows.Controls;
using PeldaRa.Designer.Objects;
using PeldaRa.Library;

namespace PeldaRa.PlugIns.Settings.AssemblyDesign.PowerboardMotor
{
    /// <summary>
    /// Interaction logic for LaserSafetyShutter.xaml
    /// </summary>
    public partial class LaserSafetyShutter : UserControl
    {
        public bool isChanged = false;

        public string HardwareID = "";
        public PowerBoardMotorObject MotorObject = null;
        private DeviceLaserSafety device;

        public LaserSafetyShutter()
        {
            InitializeComponent();
        }

        public void Init()
        {
            string[] ids = HardwareID.Split(';');
            // The ID must have exactly two ';'-separated parts; otherwise device stays null and
            // AcceptChanges returns without writing.
            if (ids.Length != 2) return;

            // Only the first part is used, with "dev" and "COM" stripped, so "dev5;x" yields 5;
            // int.Parse throws if anything non-numeric remains.
            int ID = int.Parse(ids[0].Replace("dev", "").Replace("COM", ""));
            // The explicit cast passes null through but throws if the found device is of another
            // type.
            device = (DeviceLaserSafety)Global.Hardware.PowerBoards.GetDeviceByID(ID.ToString());
            if (device != null)
            {
                device.LoadSettingsFromFile();
                ctrlName.Text = device.Settings.Name;
                // The combo box order must follow the numeric values of the shutter mode enum,
                // since the index and the enum are converted directly.
                ctrlMode.SelectedIndex = (int)device.Settings.ShutterMode;
                ctrlCloseForLaser.IsChecked = device.Settings.CloseForLaserCrossing;
                ctrlCloseForLaserDistance.Value = device.Settings.CloseForLaserCrossingValue;
                // Converts between the device's unit enum and the library unit enum by numeric
                // value, so both enums must share their numbering.
                ctrlCloseForLaserUnit.SelectedUnit = (PeldaRa.Library.Math.Unit)device.Settings.CloseForLaserCrossingUnit;
                ctrlCloseForFilter.IsChecked = device.Settings.CloseForFilterMovement;
                ctrlCloseForSystem.IsChecked = device.Settings.CloseForSystemMovement;
            }
        }


        public void AcceptChanges()
        {
            if (device == null || device.Settings == null) return;

            device.Settings.Name = ctrlName.Text;
            device.Settings.ShutterMode = (LaserSafetyShutterMode)ctrlMode.SelectedIndex;
            // IsChecked.Value requires each checkbox to hold true or false, not null.
            device.Settings.CloseForLaserCrossing = ctrlCloseForLaser.IsChecked.Value;
            device.Settings.CloseForLaserCrossingValue = ctrlCloseForLaserDistance.Value;
            device.Settings.CloseForLaserCrossingUnit = (LaserSafetyUnit)ctrlCloseForLaserUnit.SelectedUnit;
            device.Settings.CloseForFilterMovement = ctrlCloseForFilter.IsChecked.Value;
            device.Settings.CloseForSystemMovement = ctrlCloseForSystem.IsChecked.Value;
            device.WriteSettingsToFile();
        }

        private void ctrlMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }
    }
}
