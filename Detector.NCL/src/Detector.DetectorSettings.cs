/*
 * Holds one detector's settings as public fields so that they can round-trip through XML. The
 * index fields follow the list order of the settings controls, the string fields hold those
 * controls' shown text, and IntegrationTime defaults to 10.
 */
using System;

namespace Detector
{
    /// <summary>
    /// Serializable class for the detector settings
    /// </summary>
    public class DetectorSettings
    {
        public String Serialnumber = "";
        public String Type = "";
		public string ComPort = "";
		public Int32 ChannelIndex = 0;
		public Int32 InputSignalIndex = 0;
		public Int32 PolarityIndex = 0;
		public Int32 RangeIndex = 0;
		public String InputSignalString = "";
		public String PolarityString = "";
		public String RangeString = "";

        public Int32 IntegrationTime = 10;
        public Int32 NoOfAccumulations = 1;

        public Int32 Voltage = 1;
        public Boolean UseHighVoltage = false;

        public DetectorSettings()
        {

        }
    }
}
