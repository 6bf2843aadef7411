#region "Custom_Directives"

using System.Collections.Generic;

#endregion "Custom_Directives"

namespace PeldaRa.Library.IO.SerialPort
{
    /// <summary>
    /// Communication tools
    /// </summary>
    public class Tools
    {
        /// <summary>
        /// Gets all the available serial ports without taking into account ports COM15 and COM20
        /// </summary>
        /// <returns>Serial port names</returns>
        public static string[] GetPortNamesWithoutCOM20()
        {
            // The exact names COM20 and COM15 are excluded; the comparison is case-sensitive.
            string[] ports = SerialPort.Port.GetPortNames();
            List<string> retPorts = new List<string>();

            foreach (string item in ports)
            {
                if ((item != "COM20") && (item != "COM15"))
                    retPorts.Add(item);
            }

            return retPorts.ToArray();
        }
    }
}
