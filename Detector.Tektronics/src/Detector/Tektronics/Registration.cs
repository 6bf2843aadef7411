/*
 * main registers a new Driver only when Application.IsKeyAvailableWithoutCameraCheck is true.
 */
using PeldaRa.Library.PlugInSystem;

namespace Detector.Tektronics
{
    public class Registration : PlugInBaseRegister
    {
        public void main()
        {
            if (!Application.IsKeyAvailableWithoutCameraCheck) return;

            RegisterDriverDetectorPlugIn(new Driver());
        }
    }
}
