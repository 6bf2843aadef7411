// Registration of the Raptor camera driver (missing from the part; nothing registered it), as the Ninox part registers its driver.
using PeldaRa.Library.PlugInSystem;

namespace GalneTec.Raptor
{
    public class Registration : PlugInBaseRegister
    {
        public void main()
        {
            RegisterDriverDetectorPlugIn(new Driver());
        }
    }
}
