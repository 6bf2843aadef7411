using System;
using System.IO.Ports;

namespace Setup.AutoAlignment.Pinhole
{
    /// <summary>
    /// The 16-position motorized pinhole wheel on its (virtual) serial port; "pos=n" turns the wheel to position n.
    /// </summary>
    public class ThorlabsMPH16
    {
        private SerialPort port = null;

        public bool IsOpen { get { return port != null && port.IsOpen; } }

        /// <summary>
        /// Opens COM[comPort]; false when the port is missing or in use.
        /// </summary>
        public bool Open(int comPort)
        {
            try
            {
                port = new SerialPort("COM" + comPort, 115200, Parity.None, 8, StopBits.One);
                port.NewLine = "\r";
                port.Open();
                return true;
            }
            catch (Exception)
            {
                port = null;
                return false;
            }
        }

        public bool MoveTo(int position)
        {
            if (!IsOpen)
                return false;
            port.WriteLine("pos=" + position);
            return true;
        }
    }
}
