/*
 * Registers a new Syvator Driver with the plug-in host, but only when the host reports a key that
 * is available without a camera check.
 */
using PeldaRa.Library.PlugInSystem;

namespace DetectorSyvator
{
    /// <summary>
    /// Registers the Syvator detector driver.
    /// </summary>
    public class Registration : PlugInBaseRegister
    {
        public void main()
        {
            if (!Application.IsKeyAvailableWithoutCameraCheck)
                return;

            RegisterDriverDetectorPlugIn(new Driver());
        }
    }

    public static class Global
    {
        public static Driver Driver = null;
    }
}
