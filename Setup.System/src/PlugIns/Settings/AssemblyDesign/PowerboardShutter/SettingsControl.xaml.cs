/*
 * Hosts the General panel for a power-board shutter designer item. Initialize hands the item to
 * the panel and fills it. The accept handler commits the panel's edits, saves the hardware and
 * marks the assembly design as changed.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

using PeldaRa.Designer;

using PeldaRa.Resources;
using PeldaRa.Library.General;

using BRARARIO.Hardware.PowerBoard.Devices;

namespace PeldaRa.PlugIns.Settings.AssemblyDesign.PowerboardShutter
{
    /// <summary>
    /// Interaction logic for SettingsControl.xaml
    /// </summary>
    public partial class SettingsControl : UserControl
    {
        #region - Member -

        public string HardwareID = "";
        DesignerItem DesignerItem = null;

        #endregion

        public SettingsControl() {
            InitializeComponent();
        }

        public void Initialize(DesignerItem designerItem) {
            DesignerItem = designerItem;
            HardwareID = designerItem.HardwareID;
            // The cast throws if the item is not a PowerBoardMotorObject, so only motor items may
            // be passed here.
            this.General.MotorObject = (PeldaRa.Designer.Objects.PowerBoardMotorObject)designerItem;
            this.General.Init();
        }

        private void OnAcceptChanges(object sender, RoutedEventArgs e) {
            this.General.AcceptChanges();
            PeldaRa.Hardware.Hardware.SaveHardware();
            Global.AssemblyDesign.mainControl.IsChanged = true;
        }
    }
}
