/*
 * Backs the general shutter settings panel. Its AcceptChanges reads no control values: it sets
 * isChanged only when the assembly design has a light source, and it saves the hardware in every
 * case.
 */
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Hardware.ArduinoHardware;
using PeldaRa.Hardware.Spectrometer;

namespace PeldaRa.PlugIns.Settings.AssemblyDesign.Shutter
{
    /// <summary>
    /// Interaction logic for General.xaml
    /// </summary>
    public partial class General : UserControl
    {
        public bool isChanged = false;

        public General()
        {
            InitializeComponent();
        }

        public void Init()
        {
        }

        public void AcceptChanges()
        {
            Hardware.LightSource.LightSource Shutter = Global.AssemblyDesign.lightSource;

            if (Shutter != null)
            {

                isChanged = true;
            }

            // Runs whether or not a light source exists.
            Hardware.Hardware.SaveHardware();
        }

        private void ctrlMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }
    }
}
