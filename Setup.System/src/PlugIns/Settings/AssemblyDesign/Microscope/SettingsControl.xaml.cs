/*
 * Hosts the general microscope editor for one designer item. Initialize looks up the microscope by
 * the item's HardwareID and passes it to General. The accept handler commits General's edits,
 * saves the hardware and sets the main control's IsChanged flag.
 */
using System.Windows;
using System.Windows.Controls;

namespace PeldaRa.PlugIns.Settings.AssemblyDesign.Microscope
{
    /// <summary>
    /// Interaction logic for SettingsControl.xaml
    /// </summary>
    public partial class SettingsControl : UserControl
    {
        public string HardwareID = "";
        PeldaRa.Designer.DesignerItem DesignerItem = null;
        public SettingsControl()
        {
            this.InitializeComponent();
        }

        public void Initialize(PeldaRa.Designer.DesignerItem designerItem)
        {
            if (stack.Children.Count > 1) {
                RemoveLogicalChild(stack.Children[1]);
            }

            // A null item returns early, before DesignerItem and HardwareID are updated, so both
            // keep their previous values and General is not reinitialised.
            if (designerItem == null) return;

            DesignerItem = designerItem;
            HardwareID = designerItem.HardwareID;
            // The lookup uses HardwareID, as the Raman box version does.
            Hardware.Microscope.Microscope existingComponent = Hardware.Microscope.Microscope.ByID(designerItem.HardwareID);

            General.Init(existingComponent);
        }

        void OnAcceptChanges(object sender, RoutedEventArgs e)
        {
            General.AcceptChanges();

            // The hardware is saved here after General's own accept, whatever General did itself.
            Hardware.Hardware.SaveHardware();
            Global.AssemblyDesign.mainControl.IsChanged = true;
        }
    }
}
