using PeldaRa.Library.PlugInSystem;

namespace GalneTec.Raptor
{
    /// <summary>
    /// Registers the Raptor camera driver.
    /// </summary>
    public class Registration : PlugInBaseRegister
    {
        public void main()
        {
            RegisterDriverDetectorPlugIn(new Driver());
        }
    }
}
