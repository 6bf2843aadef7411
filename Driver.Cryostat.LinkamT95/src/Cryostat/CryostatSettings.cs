/*
 * Plain serializable data for one stage: its identity, connection port, temperature target, and
 * rate and pump limits and choices. The defaults hold until a search or a panel overwrites them.
 */
using System;

namespace Cryostat
{
    public class CryostatSettings
    {
        /// <summary>
        /// Holds the stage's GUID as text; Driver.Open skips an entry whose ID does not parse.
        /// </summary>
        public string ID = "";
        public string Name = "Linkam Stage";
        public string CommunicationPort = "";
        public string Manufacturer = "Linkam";
        public string Type = "Cooling/Heating Stage";
        public string Model = "";
        public string Serialnumber = "";
        public string Unit = "°C";
        public double Temperature = 10;
        public double RateMin = 1;
        public double RateMax = 100;
        public double Rate = 10;
        public bool PumpModeAuto = true;
        public int PumpSpeedMin = 0;
        public int PumpSpeedMax = 100;
        public int PumpSpeed = 10;
    }
}
