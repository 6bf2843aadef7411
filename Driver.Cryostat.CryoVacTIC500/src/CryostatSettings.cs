/*
 * Per-device record serialized to XML; its initializers are the defaults for a newly found
 * controller.
 */
using System;
namespace Cryostat
{
    public class CryostatSettings
    {
        /// <summary>
        /// Holds the device GUID as text; Driver.Open skips entries it cannot parse.
        /// </summary>
        public string ID = "";
        public string Name = "TIC500";
        public string CommunicationPort = "";

        public string Manufacturer = "CryoVac";
        public string Type = "Cooling/Heating Stage";
        public string Model = "TIC500";
        public string Serialnumber = "";
        public string Unit = "°C";
        public double Temperature = 10;
        public double Rate = 10;
    }
}
