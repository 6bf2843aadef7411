/*
 * Edits the setup of one polarizer motor in a user control. Init stores the motor and setup
 * object, looks up their parameters by name, and fills in the name, the set-position check box and
 * position 1. AcceptChanges later writes the check box and position back in two places: into the
 * setup parameters as text, and onto the designer item whose ID matches the HardwareID parameter.
 * Init must run first, because AcceptChanges reads the parameters it caches. Both methods swallow
 * every exception, so a failure partway through keeps whatever was assigned before it.
 */
using System;
using System.Windows.Controls;

namespace PeldaRa.PlugIns.Settings.SystemSetup.Controls.PowerBoard
{
    /// <summary>
    /// Interaction logic for Polarizer.xaml
    /// </summary>
    public partial class Polarizer : UserControl
    {
        public BRARARIO.Hardware.PowerBoard.Devices.MotorPolarizer Motor;
        public PeldaRa.Hardware.Setup.Object SetupObject = null;
        /// <summary>
        /// Cached by Init; AcceptChanges writes the check box state into this parameter as text.
        /// </summary>
        public PeldaRa.Hardware.Setup.Parameter paramSetValue;
        Hardware.Setup.Parameter paramID;
        Hardware.Setup.Parameter paramPos1;
        Hardware.Setup.Parameter paramPos2;

        public Polarizer()
        {
            InitializeComponent();

            System.Windows.Style style = System.Windows.Application.Current.FindResource(ActiproSoftware.Windows.Themes.SharedResourceKeys.ExpanderStyleKey) as System.Windows.Style;
            System.Windows.Style buttonStyle = System.Windows.Application.Current.FindResource(ActiproSoftware.Windows.Themes.SharedResourceKeys.ToolBarEmbeddedButtonBaseStyleKey) as System.Windows.Style;

            // A resource reference, unlike a one-time lookup, updates the background if the theme
            // brush behind the key changes.
            this.SetResourceReference(System.Windows.Controls.Control.BackgroundProperty, ActiproSoftware.Windows.Themes.AssetResourceKeys.ControlBackgroundNormalBrushKey);

            System.Windows.Media.Brush foregroundBrush = System.Windows.Application.Current.FindResource(ActiproSoftware.Windows.Themes.AssetResourceKeys.ExpanderHeaderForegroundNormalBrushKey) as System.Windows.Media.Brush;
            System.Windows.Media.Brush colorBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(0, 102, 204));
        }

        public void Init(BRARARIO.Hardware.PowerBoard.Devices.MotorPolarizer motor, PeldaRa.Hardware.Setup.Object setupObject)
        {
            this.Motor = motor;
            this.SetupObject = setupObject;

            try
            {
                this.ctrlName.Text = motor.Name;

                // AcceptChanges uses this hardware ID as the key to find the matching designer
                // item.
                this.paramID = setupObject.GetParameter("HardwareID");

                this.paramSetValue = setupObject.GetParameter("SetPositionDuringSetup");
                this.paramPos1 = setupObject.GetParameter("Position1");
                this.paramPos2 = setupObject.GetParameter("Position2");

                // Only "True" or "False" is understood. Other text leaves the box unchecked, and
                // the position is still restored.
                bool setValue;
                this.ctrlSetPositionDuringSetup.IsChecked = bool.TryParse(this.paramSetValue.Value, out setValue) && setValue;
                this.ctrlPos1.Value = PeldaRa.Library.Tools.XML.StringToDouble(this.paramPos1.Value);
            }
            catch (Exception)
            {
            }
        }

        public void AcceptChanges()
        {
            try
            {
                PeldaRa.Designer.DesignerItem designerItem;

                // If Init never cached paramID, this line throws, the exception is caught below,
                // and nothing is saved.
                designerItem = Global.SystemSetup.mainControl.designer.DesignerItemByID(this.paramID.Value);

                // If no item matches, nothing is written, not even the setup parameters.
                if (designerItem == null)
                    return;

                PeldaRa.Designer.Objects.PowerBoardMotorObject pbMotor = designerItem as PeldaRa.Designer.Objects.PowerBoardMotorObject;

                // With a checked state set, ToString gives "True" or "False", the text that Init's
                // TryParse reads back.
                this.paramSetValue.Value = this.ctrlSetPositionDuringSetup.IsChecked.ToString();
                pbMotor.PositionIsValid = this.ctrlSetPositionDuringSetup.IsChecked.Value;

                // The setup parameter gets the value as text and the designer item gets it as a
                // number, so both hold the same position.
                this.paramPos1.Value = PeldaRa.Library.Tools.XML.DoubleToString(this.ctrlPos1.Value, false);
                pbMotor.Position1 = this.ctrlPos1.Value;
            }
            catch (Exception)
            {
            }
        }
    }
}
