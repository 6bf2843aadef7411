using System.Windows.Controls;
using PeldaRa.Designer.Objects;
using PeldaRa.Hardware.ArduinoHardware;
using PeldaRa.Hardware.Setup;
using PeldaRa.Library.Tools;

namespace PeldaRa.PlugIns.Settings.SystemSetup
{
    /// <summary>
    /// Editor for a motor object of a setup: whether the setup moves the motor, and to which of its
    /// named positions (index 0 to 3, as in the motor popup of the designer).
    /// </summary>
    public class MotorExpander : UserControl
    {
        public Motor Motor = null;

        private PeldaRa.Hardware.Setup.Object setupObject = null;
        private CheckBox checkPositionIsValid = new CheckBox() { Content = "use this position" };
        private PeldaRa.Controls.General.ComboBox comboPosition = Global.GetComboBox(120, 22);

        public int LinearStageIndex
        {
            get { return comboPosition.SelectedIndex; }
            set { comboPosition.SelectedIndex = value; }
        }

        public MotorExpander(PeldaRa.Hardware.Setup.Object obj, Motor motor)
        {
            setupObject = obj;
            Motor = motor;

            comboPosition.Items.Add(motor.NamePosition1);
            comboPosition.Items.Add(motor.NamePosition2);
            comboPosition.Items.Add(motor.NamePosition3);
            comboPosition.Items.Add(motor.NamePosition4);

            StackPanel stack = new StackPanel();
            stack.Children.Add(checkPositionIsValid);
            stack.Children.Add(Global.GetStackPanel(Global.GetLabel("Position", 100, 24), comboPosition));

            PeldaRa.Controls.General.Expander expander = new PeldaRa.Controls.General.Expander() { HeaderText = motor.Name, IsExpanded = true, Content = stack };
            Content = expander;

            Parameter p = obj.GetParameter("PositionIsValid");
            if (p != null) checkPositionIsValid.IsChecked = bool.Parse(p.Value);
            p = obj.GetParameter("Position1");
            if (p != null) LinearStageIndex = (int)XML.StringToDouble(p.Value);
        }

        /// <summary>
        /// Writes the choice to the motor on the designer, from which the setup is saved.
        /// </summary>
        public void AcceptChanges()
        {
            Parameter hardwareID = setupObject.GetParameter("HardwareID");
            if (hardwareID == null) return;
            MotorObject motorObject = Global.SystemSetup.mainControl.designer.DesignerItemByID(hardwareID.Value) as MotorObject;
            if (motorObject == null) return;

            motorObject.PositionIsValid = checkPositionIsValid.IsChecked == true;
            motorObject.Position1 = LinearStageIndex;
        }
    }
}
