/*
 * Wraps the system serial port so that callers pass this namespace's own Parity, StopBits and
 * Handshake values, which the constructors and the Handshake property convert to the system enums.
 * Parity and Handshake are converted by a plain cast of the underlying value, while StopBits goes
 * through an explicit switch.
 */
namespace PeldaRa.Library.IO.SerialPort
{
    /// <summary>
    /// The system serial port, opened with this library's Parity, StopBits and Handshake values.
    /// </summary>
    public class Port : System.IO.Ports.SerialPort
    {
        public Port(string portName) : base(portName)
        {
        }

        public Port(string portName, int baudRate) : base(portName, baudRate)
        {
        }

        /// <summary>
        /// A plain cast keeps the same numeric value, so each Parity member must match the numeric
        /// value of its system counterpart.
        /// </summary>
        public Port(string portName, int baudRate, Parity parity, int dataBits, StopBits stopBits)
            : base(portName, baudRate, (System.IO.Ports.Parity)parity, dataBits, ToSystem(stopBits))
        {
        }

        /// <summary>
        /// timeout is the read timeout in ms.
        /// </summary>
        public Port(string portName, int baudRate, Parity parity, int dataBits, StopBits stopBits, int timeout)
            : this(portName, baudRate, parity, dataBits, stopBits)
        {
            ReadTimeout = timeout;
        }

        /// <summary>
        /// Declared with new, so code holding the object as a System.IO.Ports.SerialPort reads the
        /// base property instead.
        /// </summary>
        public new Handshake Handshake
        {
            get { return (Handshake)base.Handshake; }
            set { base.Handshake = (System.IO.Ports.Handshake)value; }
        }

        static System.IO.Ports.StopBits ToSystem(StopBits stopBits)
        {
            switch (stopBits)
            {
                case SerialPort.StopBits.OnePointFive: return System.IO.Ports.StopBits.OnePointFive;
                case SerialPort.StopBits.Two: return System.IO.Ports.StopBits.Two;
                // Any value other than OnePointFive or Two maps to One.
                default: return System.IO.Ports.StopBits.One;
            }
        }
    }

    public class SerialErrorEventArgs : System.EventArgs
    {
    }

    public class SerialPinChangedEventArgs : System.EventArgs
    {
    }

    public class SerialReceivedEventArgs : System.EventArgs
    {
    }
}
