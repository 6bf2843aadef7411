/*
 * Registers a new Driver instance with the plug-in system when main runs.
 */
using PeldaRa.Library.PlugInSystem;

namespace DetectorAndorCMOS
{
    public class Registration : PlugInBaseRegister
    {
        public void main()
        {
            RegisterDriverDetectorPlugIn(new Driver());
        }
    }
}
