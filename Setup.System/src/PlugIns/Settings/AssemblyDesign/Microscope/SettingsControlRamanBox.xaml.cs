/*
 * Hosts the general editor for a microscope's Raman box. Initialize records the designer item's
 * HardwareID, looks up the microscope by that ID and passes it to General. The accept handler
 * commits General's edits, saves the hardware and sets the main control's IsChanged flag.
 */
using System.Windows;
using System.Windows.Controls;

namespace PeldaRa.PlugIns.Settings.AssemblyDesign.Microscope
{
    /// <summary>
    /// Interaction logic for SettingsControlRamanBox.xaml
    /// </summary>
    public partial class SettingsControlRamanBox : UserControl
    {
        public string HardwareID = "";
        PeldaRa.Designer.DesignerItem DesignerItem = null;
        public SettingsControlRamanBox()
        {
            this.InitializeComponent();
        }

        public void Initialize(PeldaRa.Designer.DesignerItem designerItem)
        {
            // There is no null guard here, so the designer item must be non-null; it is
            // dereferenced on the next line.
            DesignerItem = designerItem;
            HardwareID = designerItem.HardwareID;

            if (stack.Children.Count > 1) {
                RemoveLogicalChild(stack.Children[1]);
            }

            PeldaRa.Hardware.Microscope.Microscope existingComponent = PeldaRa.Hardware.Microscope.Microscope.ByID(designerItem.HardwareID);

            General.Init(existingComponent);
        }

        void OnAcceptChanges(object sender, RoutedEventArgs e)
        {
            General.AcceptChanges();

            PeldaRa.Hardware.Hardware.SaveHardware();
            Global.AssemblyDesign.mainControl.IsChanged = true;
        }
    }
}
