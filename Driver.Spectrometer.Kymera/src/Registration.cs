using PeldaRa.Library.PlugInSystem;

namespace Driver.Spectrometer.Kymera
{
    /// <summary>
    /// Registration is the system dependent function for the class libraries to register and implement.
    /// The main() function is dynamically called when the plugin is created.
    /// </summary>
    public class Registration : PlugInBaseRegister
    {
        /// <summary>
        /// main() is a dynamically call vid the plugin system when a system manger driver is registered.
        /// </summary>
        public void main()
        {

            
            Driver driver = new Driver();
            // The driver is registered before existing spectrometer entries are given devices of
            // this driver.
            this.RegisterDriverSpectrometerPlugIn(driver);
            driver.CheckSpectrometersForDevice();


        }
    }
}
