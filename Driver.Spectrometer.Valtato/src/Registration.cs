using PeldaRa.Library.PlugInSystem;

namespace Driver.Spectrometer.Valtato
{
    /// <summary>
    /// Registers the Valtato driver and looks for its spectrometers.
    /// </summary>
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
