using System;
using System.Threading;

namespace PeldaRa.Library.IO.ArduinoPort
{
    /// <summary>
    /// Serial port of the Arduino-based controllers: sends commands and reads each answer up to a given
    /// end (ReadToOk: "ok") instead of waiting a fixed time.
    /// </summary>
    public class Port : SerialPort.Port
    {
        /// <summary>
        /// DTR and RTS on, 1 s write and 5 s read timeout.
        /// </summary>
        public Port(string portName) : base(portName)
        {
            WriteTimeout = 1000;
            ReadTimeout = 5000;
            DtrEnable = true;
            RtsEnable = true;
            NewLine = Environment.NewLine;
        }

        public string ReadToOk(bool trimEnd = true)
        {
            return ReadToOk(ReadTimeout, trimEnd);
        }

        public string ReadToOk(int readTimeout, bool trimEnd = true)
        {
            return ReadTo("ok", readTimeout, trimEnd);
        }

        /// <summary>
        /// Reads until the text ends with searchString; line breaks are removed and, with trimEnd,
        /// searchString too. "" on timeout or error; what else waits in the buffer is discarded.
        /// </summary>
        public string ReadTo(string searchString, int readTimeout, bool trimEnd = true)
        {
            try
            {
                string text = "";
                DateTime end = DateTime.Now.AddMilliseconds(readTimeout);
                while (!text.EndsWith(searchString))
                {
                    if (DateTime.Now > end) return "";
                    if (BytesToRead > 0) text += (char)ReadByte();
                    else Thread.Sleep(1);
                }
                DiscardInBuffer();
                if (trimEnd) text = text.Substring(0, text.Length - searchString.Length);
                return text.Replace("\n", "").Replace("\r", "");
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Sends command and returns the answer up to endString (without it), waiting waitTime ms before reading.
        /// </summary>
        public string Command(string command, string endString, int timeout, int waitTime = 0)
        {
            DiscardInBuffer();
            WriteLine(command);
            if (waitTime > 0) Thread.Sleep(waitTime);
            return ReadTo(endString, timeout);
        }
    }
}
