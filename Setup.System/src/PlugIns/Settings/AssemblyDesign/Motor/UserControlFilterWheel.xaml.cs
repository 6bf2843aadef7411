using System.Windows.Controls;

namespace PeldaRa.PlugIns.Settings.AssemblyDesign.Motor
{
    /// <summary>
    /// Editor of a filter wheel motor: its name, homing, and the name and filters of both paths.
    /// </summary>
    public partial class UserControlFilterWheel : UserControl
    {
        /// <summary>
        /// Key used to look up the motor; set it before calling Init.
        /// </summary>
        public string HardwareID = "";

        public UserControlFilterWheel()
        {
            InitializeComponent();
        }

        public void Init()
        {
            Hardware.ArduinoHardware.Motor obj = Hardware.ArduinoHardware.ArduinoHardware.GetMotorByHardwareID(HardwareID);
            // An unknown id leaves the fields at their XAML defaults.
            if (obj == null) return;

            ctrlName.Text = obj.Name;
            ctrlHomeBeforeMoving.IsChecked = obj.HomeBeforeMovement;
            ctrlPath1Name.Text = obj.FilterPath1Name;
            // Filters round-trip through ';': a name containing ';' comes back as two filters, and
            // an empty box gives one empty entry.
            ctrlFilter1Strings.Text = string.Join(";", obj.Filter1Strings);
            ctrlPath2Name.Text = obj.FilterPath2Name;
            ctrlFilter2Strings.Text = string.Join(";", obj.Filter2Strings);
        }

        public void AcceptChanges()
        {
            Hardware.ArduinoHardware.Motor obj = Hardware.ArduinoHardware.ArduinoHardware.GetMotorByHardwareID(HardwareID);
            if (obj == null) return;

            obj.Name = ctrlName.Text;
            obj.HomeBeforeMovement = ctrlHomeBeforeMoving.IsChecked == true;
            obj.FilterPath1Name = ctrlPath1Name.Text;
            obj.Filter1Strings = ctrlFilter1Strings.Text.Split(';');
            obj.FilterPath2Name = ctrlPath2Name.Text;
            obj.Filter2Strings = ctrlFilter2Strings.Text.Split(';');
        }

        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Hardware.ArduinoHardware.Motor obj = Hardware.ArduinoHardware.ArduinoHardware.GetMotorByHardwareID(HardwareID);
            if (obj == null) return;

            // The parent is opened before homing is sent.
            obj.parent.Open();
            obj.Home();
        }
    }
}
