// Plug-in registration of the Valtato driver, as its sibling spectrometer drivers (039, 040) register.
using PeldaRa.Library.PlugInSystem;

namespace Driver.Spectrometer.Valtato
{
    public class Registration : PlugInBaseRegister
    {
        public void main()
        {
            Driver driver = new Driver();
            RegisterDriverSpectrometerPlugIn(driver);
            driver.CheckSpectrometersForDevice();
        }
    }
}
