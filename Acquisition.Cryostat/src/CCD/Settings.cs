/*
 * Defines the XML-serialized settings: a root holding the scanning options and their defaults,
 * whose Identifier is checked before stored settings strings are adopted.
 */
namespace PeldaRa.PlugIns.Acquisition.CCD
{
    public class Settings
    {
        public SettingsScanning Scanning = new SettingsScanning();

        public Settings()
        {
        }
    }

    public class SettingsScanning
    {
        public string Identifier = "Temperature_Scanning";
        public string Filename = "";
        public double From = 0;
        public double To = 0;
        public double Step = 0.1;
        public bool IsAutofocusEnabled = false;
        public int WaitTime = 0;
    }
}
