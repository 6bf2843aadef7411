using System;

namespace Cryostat.CryoCon
{
    /// <summary>
    /// Klasse zur Verwaltung der Einstellungen für 22C Controller von CryoCon
    /// </summary>
    public class CryostatSettings
    {
        /// <summary>
        /// ID-Number of the controller
        /// </summary>
        public string ID = "";
        /// <summary>
        /// Verber-name of the controller
        /// </summary>
        public string Name = "CryoCon 22C";
        /// <summary>
        /// Communication portname used for serial port stream.
        /// </summary>
        public string CommunicationPort = "";

        /// <summary>
        /// Manufacturer of the controller
        /// </summary>
        public string Manufacturer = "CryoCon";
        /// <summary>
        /// Type of device
        /// </summary>
        public string Type = "Cooling/Heating Stage";
        /// <summary>
        /// Controller-model
        /// </summary>
        public string Model = "22C";
        /// <summary>
        /// Controller serial-number
        /// </summary>
        public string Serialnumber = "";
        /// <summary>
        /// Temperatues unit
        /// </summary>
        public string Unit = "°C";
        /// <summary>
        /// Stored temperature
        /// </summary>
        public double Temperature = 10;
        /// <summary>
        /// Stored heatingrate
        /// </summary>
        public double Rate = 10;
    }
}
