/*
 * Registers a new Ninox Driver with the host when main runs.
 */
using PeldaRa.Library.PlugInSystem;

namespace GalneTec.Ninox
{
    public class Registration : PlugInBaseRegister
    {
        public void main()
        {            
            RegisterDriverDetectorPlugIn(new Driver());
        }
    }
}
