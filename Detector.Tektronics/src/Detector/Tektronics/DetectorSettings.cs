using System.Xml.Serialization;
using PeldaRa.Hardware.Detector;
using PeldaRa.Library.Tools;
using System.Windows;

namespace Detector.Tektronics
{
    /// <summary>
    /// Detector Settings Class
    /// </summary>
    public class DetectorSettings : SettingsBase
    {
        
        /// <summary>
        /// With this default, Open reports success without connecting.
        /// </summary>
        public string IPAddress = "0.0.0.0";
        public int ChannelIndex = 0;
        public Tektronix.eResolution Resolution = Tektronix.eResolution.x10000;
        /// <summary>
        /// Truncated to an int when handed to the scope.
        /// </summary>
        public double TimimgDelay = 0.0;
    }
}
