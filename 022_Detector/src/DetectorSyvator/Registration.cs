// Registration and Global of the Syvator plug-in (missing from the part), as in the sibling detector plug-ins.
using PeldaRa.Library.PlugInSystem;

namespace DetectorSyvator
{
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
