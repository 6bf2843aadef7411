/*
 * One preset-position row of a motor editor. Its properties expose the child checkbox, header,
 * name box and integer editor. Each change in the integer editor looks up the motor by HardwareID,
 * opens its parent and passes the new value to SetPosition.
 */
using System.Windows.Controls;
using PeldaRa.Controls.General.Editors;

namespace PeldaRa.PlugIns.Settings.AssemblyDesign.Motor
{
    /// <summary>
    /// Interaction logic for UserControlPositionSettings.xaml
    /// </summary>
    public partial class UserControlPositionSettings : UserControl
    {
        /// <summary>
        /// Set by the owning stage control. While it matches no motor, value changes only update
        /// the editor.
        /// </summary>
        public string HardwareID = "";

        public bool IsAvailable
        {
            get
            {
                return ctrlCheck.IsChecked.Value;
            }
            set
            {
                ctrlCheck.IsChecked = value;
            }
        }

        public object Header
        {
            get
            {
                return mainControl.Header;
            }
            set
            {
                mainControl.Header = value;
            }
        }
        public string NameString
        {
            get
            {
                return ctrlName.Text;
            }
            set
            {
                ctrlName.Text = value;
            }
        }
        public int Position
        {
            get
            {
                return ctrlPosition.Value;
            }
            set
            {
                ctrlPosition.Value = value;
            }
        }

        public UserControlPositionSettings()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sends the editor's current value rather than anything from the event arguments, and does
        /// so on every change, so stepping through values calls SetPosition for each one.
        /// </summary>
        private void ctrlPosition_ValueChanged(object sender, IntegerValueChangedEventArgs e)
        {
            Hardware.ArduinoHardware.Motor obj = Hardware.ArduinoHardware.ArduinoHardware.GetMotorByHardwareID(HardwareID);
            if (obj == null) return;

            obj.parent.Open();
            obj.SetPosition(ctrlPosition.Value);
        }
    }
}
