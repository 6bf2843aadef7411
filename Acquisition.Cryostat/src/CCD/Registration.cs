using System.Windows.Controls;
using PeldaRa.Controls.Acquisition;
using PeldaRa.PlugIns.Acquisition.CCD.Scanning;
using PeldaRa.Library.PlugInSystem;

namespace PeldaRa.PlugIns.Acquisition.CCD
{
    /// <summary>
    /// This class is used for auto registration
    /// </summary>
    public class Registration : PlugInBaseRegister
    {
        public override Image GetIcon(RegisteredPlugIn plugin)
        {
            switch (plugin.Name)
            {
                case "Scanning":
                    // The icon is loaded from this assembly's resources as a WPF pack URI.
                    return GetImageFromURI("pack://application:,,,/Acquisition.Cryostat;component/Scanning/Icon.png");
            }
            return null;
        }

        /// <summary>
        /// main method is called automatically to register by name
        /// </summary>
        public void main()
        {
            // Registration is skipped unless a key is available and the plug-in window feature is
            // licensed.
            if (!Application.IsKeyAvailableWithoutCameraCheck) return;
            if (!Application.IsFeatureAvailable(eKeyFeature.Cryostat)) return;
            RegisterAcquisitionPlugIn("Scanning", "Cryostat", "panel1", "Scanning", true, true, MethodScanning);
        }

        //-----------------------------------------------------------------
        //-----------------------------------------------------------------
        // MethodScanning creates the plugin and open it as floating window
        public bool MethodScanning(IAcquisitionControl docWindow)
        {
            //Create new AquireWindow 
            AcquisitionWindow acqWind = (AcquisitionWindow)Application.Acquisition.OpenAcquisitionWindow(true, true);
            //Create plugin 
            PlugInControl plugInControl = new PlugInControl(acqWind.AcquisitionControl);
            // Place control into window
            Application.UserInterface.OpenControlInFloatingWindow("Scanning", plugInControl);
            return true;
        }
    }
}
