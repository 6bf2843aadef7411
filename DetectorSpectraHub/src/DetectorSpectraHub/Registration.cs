using PeldaRa.Library.IO;
using PeldaRa.Library.PlugInSystem;

namespace DetectorSpectraHub
{
    /// <summary>
    /// Registration class containing the PeldaRa Registration code.
    /// </summary>
    public class Registration : PlugInBaseRegister
    {
        public void main()
        {
            // Without a usable key the driver is never registered, so the host never sees it.
            if (!Application.IsKeyAvailableWithoutCameraCheck) 
                return;

            RegisterDriverDetectorPlugIn(new Driver()); //register our spectra hub driver
        }
    }
}
