/*
 * Holds the connection IP and port plus device and laser lists. Devices is typed as object, so any
 * kind of entry can be stored.
 */
using BRARARIO.Hardware.PowerBoard.Devices;
using System.Collections.Generic;

namespace BRARARIO.Hardware.PowerBoard
{
    public class Settings
    {

        public string Connection_IP { get; set; }
        public int Connection_Port { get; set; }
        public List<object> Devices { get; set; }
        public List<Laser> Lasers { get; set; }
    }
}
