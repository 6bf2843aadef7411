using System;
using System.IO.Ports;
using System.Threading;

namespace Driver.Spectrometer.Solratec
{
    /// <summary>
    /// Erweiterung der SerialPort Klase um das Senden von Befehlen und das Warten auf eine bestimmte Antwort,
    /// statt mit einem festen Timeout zu arbeiten.
    /// </summary>
    public class Port : SerialPort
    {
        /// <summary>
        /// Not volatile, so an Abort from another thread depends on the loop reading the field
        /// again.
        /// </summary>
        bool doLoop = true;
        public void Abort()
        {
            doLoop = false;
        }

        /// <summary>
        /// Unlike Device, this sets DTR and RTS on, with a 1 s write timeout and a 5 s read
        /// timeout.
        /// </summary>
        public Port(string portName)
        {
            PortName = portName;
            WriteTimeout = 1000;
            ReadTimeout = 5000;
            DtrEnable = true;
            RtsEnable = true;
            NewLine = Environment.NewLine;
        }

        /// <summary>
        /// Liest bis Zum Line-Umbruch oder bis ReadTimeout erreicht ist
        /// </summary>
        /// <returns></returns>
        public new string ReadLine()
        {
            return ReadTo(this.NewLine,this.ReadTimeout,true);
        }

        /// <summary>
        /// Liest bis Zum Line-Umbruch oder bis readTimeout erreicht ist
        /// </summary>
        /// <param name="readTimeout">Timeout in msec</param>
        /// <returns></returns>
        public new string ReadLine(int readTimeout)
        {
            return ReadTo(this.NewLine,readTimeout,true);
        }

        /// <summary>
        /// Liest bis ein ok erhalten wird oder bis ReadTimeout erreicht ist.
        /// </summary>
        /// <param name="trimEnd">wird das "ok" am Ende entfernt</param>
        /// <returns></returns>
        public string ReadToOk(bool trimEnd = true)
        {
            return ReadToOk(this.ReadTimeout, trimEnd);
        }

        /// <summary>
        /// Liest bis ein ok erhalten wird oder bis ReadTimeout erreicht ist
        /// </summary>
        /// <param name="readTimeout">Timeout in msec</param>
        /// <param name="trimEnd">wird soll das "ok" am Ende entfernt werden</param>
        /// <returns></returns>
        public string ReadToOk(int readTimeout, bool trimEnd = true)
        {
            return ReadTo("ok", readTimeout, trimEnd);
        }
        
        /// <summary>
        /// Liest bis ein searchString gefunden wird oder bis readTimeout erreicht wird.
        /// </summary>
        /// <param name="readTimeout">Timeout in msec</param>
        /// <param name="trimEnd">soll der searchString am Ende entfernt werden</param>
        /// <returns></returns>
        public string ReadTo(string searchString, int readTimeout, bool trimEnd = true)
        {
            try
            {
                int oldTimeout = this.ReadTimeout;
                this.ReadTimeout = readTimeout;
                string retval = "";
                bool found = false;
                // The deadline comes from the property just set, so it is readTimeout ms from now.
                DateTime dt = DateTime.Now.AddMilliseconds(ReadTimeout);
                doLoop = true;
                while (DateTime.Now < dt && !found && doLoop)
                {
                    if (BytesToRead > 0)
                    {
                        byte[] b = new byte[1];
                        // Each byte is decoded on its own, so multi-byte characters in the port
                        // Encoding come out wrong.
                        b[0]=(byte)ReadByte();
                        retval += Encoding.GetString(b);
                        if (retval.EndsWith(searchString)) found = true;
                    }
                    // Sleep(0) only gives up the time slice, so this loop keeps a core busy while
                    // it waits.
                    Thread.Sleep(0);
                }
                this.DiscardInBuffer();
                this.ReadTimeout = oldTimeout;
                if (!doLoop)
                {
                    Thread.Sleep(1000);
                    doLoop = true;
                    //sollte noch hier stehen. Nach dem entfernen des Abort wird der Reader stehen bleiben. Wenn der Abort nach dem
                    //while-Zyklus liegt,, wird das Programm freigegeben. Wird der Abort in den Zyklus gelegt und man liest viele Bytes
                    //wird die Freigabe verzögert. Lösung: Nach dem Abort wird kurz gewartet und dann freigegeben.
                    return "";
                }
                if (!found)
                {
                    return "";
                }
                // With the default, "12 ok" becomes "12 ", and the space before "ok" is kept.
                if (trimEnd) retval = retval.Substring(0, retval.Length - searchString.Length);
                retval = retval.Replace("\n", "");
                retval = retval.Replace("\r", "");
                return retval;
            }
            catch
            {
                return "";
            }
        }

    /// <summary>
    /// Sendet einen Befehl und liest bis zum endString oder bis timeout erreicht wird
    /// </summary>
    public string Command(string command, string endString, int timeout, int waitTime = 0)
        {
            // Any waitTime delay comes after the write and before the read clock starts. Replies
            // that arrive earlier are still buffered.
            DiscardInBuffer();
            WriteLine(command);
            if (waitTime > 0) Thread.Sleep(waitTime);
            // This reads up to endString.
            string retval = ReadTo(endString, timeout);
            return retval;
        }
    }

}
