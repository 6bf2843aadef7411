/*
 * Registers a new PiCam Driver instance as a detector driver plug-in when main is called.
 */
using DetectorPiCam.Classes;
using TorleTo.Interop.PI;
using System.Windows;
using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem;

namespace DetectorPiCam
{
    public class Registration : PlugInBaseRegister
    {
        public void main()
        {
            RegisterDriverDetectorPlugIn(new Driver());
        }
    }
}
