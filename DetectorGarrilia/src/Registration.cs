using System.Linq;

using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Hardware.Detector;

using System.Windows;
using System.Windows.Controls;
using System.Resources;

namespace DetectorGarrilia
{
    // needed defined function that is called from the core to make this Plug-In known
    // this is the base that we must implement
    // Caution: the class and function definitions can not changed, otherwise
    // core will not be able to load this Plug-In

    public class Registration : PlugInBaseRegister
    {
        /// <summary>
        /// The core calls this to load the plug-in. Constructing the Driver here also sends its
        /// splash text.
        /// </summary>
        public void main()
        {
            // Note: here we can not call the BaseClass methods ,since the Framework is not available yet
            base.RegisterDriverDetectorPlugIn(new Driver());
        }

    }

}
