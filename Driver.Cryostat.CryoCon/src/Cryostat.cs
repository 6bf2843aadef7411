/*
 * Serial-port driver for a single CryoCon 22C controller built on CryostatBase. Its identity and
 * unit properties all read from a CryostatSettings object, which the driver may replace with a
 * stored instance. Open connects at 115200 baud, requires an *IDN? reply naming cryo-con and 22c,
 * fills manufacturer, model, serial and unit, and marks the device open, while Close drops the
 * port. Temperature, setpoint, stop and status are plain text command lines. GetStatus combines a
 * temperature read with the control state to classify the device.
 */
using System;
using System.Linq;
using System.Windows;
using PeldaRa.Hardware.Cryostat;
using PeldaRa.Library.IO.SerialPort;

namespace Cryostat.CryoCon
{
    /// <summary>
    /// Cryostat controller for the 22C from CryoCon
    /// </summary>
    public class Cryostat : CryostatBase
    {
        /// <summary>
        /// The driver replaces this with a stored instance when loading, and saving adds the same
        /// objects to Global.Settings.Cryostats, so both places share one settings object per
        /// controller.
        /// </summary>
        internal CryostatSettings Settings = new CryostatSettings();
        internal Driver driver = null;

        // the port connection
        internal Port port = null;

        public Cryostat(Driver driver)
        {
            this.driver = driver;
        }

        /// <summary>
        /// Gets the Name of the controller
        /// </summary>
        public override string Name => ($"{Settings.Manufacturer} {Settings.Model}");
        /// <summary>
        /// Gets the model of the detector
        /// </summary>
        public override string Model => Settings.Model;
        /// <summary>
        /// Gets Serialnumber of the device
        /// </summary>
        public override string Serialnumber => Settings.Serialnumber;
        /// <summary>
        /// Gets the name of the controller
        /// </summary>
        public override string ControllerName => Settings.Name;
        /// <summary>
        /// Gets the Manufacturer of the statge
        /// </summary>
        public override string Manufacturer => Settings.Manufacturer;

        /// <summary>
        /// Gets the unit of the controller
        /// </summary>
        public override string Unit => Settings.Unit;

        public override bool Open()
        {
            // IsOpen is set only after a verified identification, so repeated calls reuse the
            // existing port.
            if (IsOpen) return true;
            else
            {
                try
                {
                    // A new Port is built on each attempt from the configured port name; an
                    // unusable name or busy port lands in the catch and returns false.
                    port = new Port(Settings.CommunicationPort, 115200);
                    port.Open();
                    if (port.IsOpen)
                    {
                        // Discarding both buffers first keeps stale bytes from being read as the
                        // identification reply.
                        port.DiscardInBuffer();
                        port.DiscardOutBuffer();
                        port.WriteLine("*IDN?");
                        string response = port.ReadLine();
                        response=response.Replace("\r", "");
                        response = response.Replace("\n", "");
                        // Both substrings are checked case-insensitively; any other instrument on
                        // the port leads to the port being closed and false returned.
                        if (response.ToLower().Contains("cryo-con") && response.ToLower().Contains("22c"))
                        {
                            // The reply is split on commas as manufacturer, model and serial; a
                            // reply with fewer than three fields throws here, and the catch closes
                            // the port.
                            string[] split = response.Split(',');
                            Settings.Manufacturer = split[0];
                            Settings.Model= split[1];
                            Settings.Serialnumber = split[2];
                        // get temperature unit
                            port.WriteLine("input a:units?");
                            response = port.ReadLine();
                            // Line breaks are stripped from the unit reply, and any '?' in it
                            // becomes a degree sign, so a reply of "?C" yields "°C".
                            Settings.Unit = response.Replace("\r", "").Replace("\n", "");
                            if (!string.IsNullOrEmpty(response)) 
                                Settings.Unit = response.Replace("\r\n", "");
                            Settings.Unit = Settings.Unit.Replace("?", "°");
                            IsOpen = true;
                            return true;
                        }
                        port.Close();
                        return false;
                    }
                    return false;
                }
                catch (Exception)
                {
                    // A failure after the port opened closes it again and leaves IsOpen false.
                    if (port != null && port.IsOpen) port.Close();
                    return false;
                }
            }
        }

        /// <summary>
        /// Closes the interface
        /// </summary>
        /// <returns></returns>
        public override bool Close()
        {
            // Clearing IsOpen and nulling the port makes the next Open build a fresh connection
            // and repeat the identification.
            IsOpen = false;
            if (port != null && port.IsOpen) port.Close();
            port = null;
            return true;
        }

        public override bool Setup()
        {
            // Setup does nothing beyond making sure the connection is open.
            if (Open())
            {
                return true;
            }
            else
                return false;
        }

        public override double GetTemperature()
        {
            try
            {
                // NaN stands for a closed port or a failed read, and callers must handle it in
                // place of a number.
                if (port != null && port.IsOpen)
                {
                    port.WriteLine("input? a");
                    string response = port.ReadLine();
                    return PeldaRa.Library.Tools.XML.StringToDouble(response);
                }
                return double.NaN;
            }
            catch
            {
                return double.NaN;
            }
        }
        public override bool SetTemperature(double temperature)
        {
            try
            {
                // The setpoint is stored before sending so GetStatus compares against it, and it
                // stays stored even if a write below throws.
                Settings.Temperature = temperature;
                // The loop 1 setpoint is formatted with three decimals, so 10 is sent as 10.000,
                // and "control" then switches regulation on. With no port, the write throws and
                // the method returns false.
                port.WriteLine($"loop 1:setpt {PeldaRa.Library.Tools.XML.DoubleToString(temperature, "#0.000", false)}");
                port.WriteLine("control");
                return true;
            }
            catch
            {
                return false;
            }
        }

        public override bool Stop()
        {
            // Without an open port nothing is sent and false is returned.
            if (port == null || !port.IsOpen) return false;
            port.WriteLine("stop");
            return true;
        }

        public override CryostatStatus GetStatus()
        {
            try
            {
                double current = GetTemperature();
                port.WriteLine("control?");
                // Line breaks and spaces are dropped and the text is lower-cased, so " ON\r\n"
                // compares as "on".
                string control = port.ReadLine().Replace("\r","").Replace("\n", "").Replace(" ", "").ToLower();
                // The hold check comes first. With a setpoint of 10, a reading of 9.95 is within
                // 0.1 and gives HoldingAtLimit, while 9.8 gives Heating. With control on, a NaN
                // reading fails all three comparisons and ends as Error.
                if (control == "on" && Math.Abs(Settings.Temperature - current) <= 0.1) return CryostatStatus.HoldingAtLimit;
                if (control == "on" && current < Settings.Temperature) return CryostatStatus.Heating;
                if (control == "on" && current > Settings.Temperature) return CryostatStatus.Cooling;
                if (control == "off") return CryostatStatus.Standby;
            }
            catch (Exception) { }
            // Any control reply other than on or off, or any exception, gives Error.
            return CryostatStatus.Error;
        }

        public override SettingsUIBase SettingsControl
        {
            get
            {
                // Each read of the property builds a new settings panel bound to this controller.
                SettingsUIBase ctrl = new SettingsControl();
                ctrl.Init(this);
                return ctrl;
            }
        }
       
    }
}
