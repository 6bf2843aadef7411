/*
 * Device settings plug-in page that initializes its child device panels when it loads. When it
 * unloads or the plug-in closes, it asks whether to save the hardware configuration if any panel
 * reports a change, and otherwise rereads it to drop the edits.
 */
using System.Windows;
using System.Windows.Controls;
using System.Resources;
using System.Windows.Forms;
using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem;

namespace PeldaRa.PlugIns.Settings.Devices
{
	// Interaction logic for Control.xaml
    public partial class Control : PlugInBase
    {
        public Control()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Called on every load, so the panels are refreshed each time the page is shown.
        /// </summary>
        public void Init()
        {
            spectrometers.Init();
            cameras.Init();
            lightSources.Init();
            siHardware.Init();
            stages.Init();
            cryostats.Init();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Global.IsDevicesOpen = true;
            // Shares this plug-in's Application with Global before the panels are initialized.
            Global.application = Application;
            Init();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Also reached from Closing with null arguments, so sender and e must stay unused.
            try
            {
                Global.IsDevicesOpen = false;
                if (spectrometers.isChanged || cameras.isChanged || lightSources.isChanged || siHardware.isChanged || stages.isChanged || cryostats.isChanged || siPowerBoard.isChanged)
                {
                    if (System.Windows.MessageBox.Show("Hardware-config is changed. Do you want to save?", "Save changes", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes) == MessageBoxResult.Yes)
                    {
                        PeldaRa.Hardware.Hardware.SaveHardware();
                        Logfile.AddString("Saved hardware from devices window");
                    }
                    else
                        PeldaRa.Hardware.Hardware.ReadHardware();
                }
            }
            catch (System.Exception ex)
            {
                // Save, reload or dialog failures are logged and shown, not rethrown, so unloading
                // or closing still completes.
                Logfile.AddString("Saving or reloading hardware from devices window failed: " + ex.Message);
                System.Windows.MessageBox.Show("Hardware-config could not be saved or reloaded: " + ex.Message, "Save changes", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        public override void Closing()
        {
            // Runs the same save-or-reload prompt before the base closing logic.
            UserControl_Unloaded(null, null);
            base.Closing();
        }
    }
}
