using PeldaRa.Library.PlugInSystem;
using PeldaRa.Controls.Acquisition;

namespace PeldaRa.PlugIns.Acquisition.AFM
{
    /// <summary>
    /// The class name must be "Registration".
    /// It inherits from PlugInBaseRegister.
    /// </summary>
    public class Registration : PlugInBaseRegister
    {
        /// <summary>
        /// Returns the icon of the plugin.
        /// </summary>
        public override System.Windows.Controls.Image GetIcon(RegisteredPlugIn plugin)
        {
            return GetImageFromURI("pack://application:,,,/Acquisition.AFM_ALVOLIN;component/Icon.png");
        }
        public void main()
        {
            if (!Application.IsKeyAvailable)
                return;

            if (!Application.IsFeatureAvailable(eKeyFeature.AFM))
                return;

            //Register a new acquisition plugin
            RegisterAcquisitionPlugIn("Acquisition", "AFM", "ALVOLIN", "ALVOLIN", false, true, MethodScanning);
        }

        public bool MethodScanning(IAcquisitionControl docWindow)
        {
            AcquisitionWindow w = (AcquisitionWindow)Application.Acquisition.OpenAcquisitionWindow(true, true);
            PlugInControl c = new PlugInControl(w.AcquisitionControl);
            Application.UserInterface.OpenControlInFloatingWindow("AFM-Acquisition", c);

            return true;
        }
    }
}
