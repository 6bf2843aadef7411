/*
 * Hosts the mirror General panel: Initialize hands the designer item to that panel as a mirror
 * object and loads it, and the accept handler writes the panel back, saves the hardware and sets
 * the main control's IsChanged flag.
 */
using System.Windows;
using System.Windows.Controls;


using PeldaRa.Designer;
using PeldaRa.PlugIns.Settings.AssemblyDesign.Mirror;
using PeldaRa.Hardware.Spectrometer;

namespace PeldaRa.PlugIns.Settings.AssemblyDesign.Mirror
{
    /// <summary>
    /// Interaction logic for SettingsControl.xaml
    /// </summary>
    public partial class SettingsControl : UserControl
    {
        #region Properties
        public string HardwareID = "";

        private DesignerItem DesignerItem = null;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SettingsControl"/> class.
        /// </summary>
        public SettingsControl()
        {
            InitializeComponent();
        }

        #endregion

        #region Methods

        public void Initialize(DesignerItem designerItem)
        {
            this.DesignerItem = designerItem;
            this.HardwareID = designerItem.HardwareID;

            // The cast throws InvalidCastException unless the designer item is a MirrorObject.
            this.General.MirrorObject = (PeldaRa.Designer.Objects.MirrorObject)designerItem;
            this.General.Init();
        }



        #region Event handlers

        private void OnAcceptChanges(object sender, RoutedEventArgs e)
        {
            this.General.AcceptChanges();
            // Runs after AcceptChanges so the save includes the panel's edits;
            // General.AcceptChanges also calls SaveHardware itself.
            PeldaRa.Hardware.Hardware.SaveHardware();


            Global.AssemblyDesign.mainControl.IsChanged = true;
        }

        #endregion

        #endregion
    }
}
