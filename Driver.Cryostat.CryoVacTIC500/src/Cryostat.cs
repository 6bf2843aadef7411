/*
 * Represents one TIC500 controller, holding its saved settings and a serial port. Open identifies
 * the device from its "description" reply and reads the display unit. Every later command is a
 * text line written to that port, with replies read line by line. Setup, SetTemperature and Stop
 * only write. GetStatus calls GetTemperature first, so one status call sends two queries.
 */
using System;
using System.Linq;

using PeldaRa.Hardware.Cryostat;
using PeldaRa.Library.IO;
using PeldaRa.Library.IO.SerialPort;
using PeldaRa.Library.Tools;

namespace Cryostat
{
    public class Cryostat : CryostatBase
    {
        #region Member

        /// <summary>
        /// The driver replaces this with the same object that sits in Global.Settings, so changes
        /// made here are what gets saved.
        /// </summary>
        internal CryostatSettings Settings = new CryostatSettings();
        internal Driver driver = null;
        internal PeldaRa.Library.IO.SerialPort.Port port = null;

        #endregion

        #region Constructor

        public Cryostat(Driver driver)
        {
            this.driver = driver;
        }

        #endregion

        #region Properties

        public override string Name => "CryoVac TIC500";
        public override string Model => Settings.Model;
        public override string Serialnumber => Settings.Serialnumber;
        public override string ControllerName => Settings.Name;
        public override string Manufacturer => Settings.Manufacturer;

        #endregion

        #region Methodes

        public override bool Open()
        {
            // An instance that is already open returns true without touching the port.
            if (IsOpen) return true;
            try
            {
                port = new Port(Settings.CommunicationPort);
                port.Open();
                if (port.IsOpen)
                {
                    // Clearing both buffers keeps stale bytes from being read as the reply to the
                    // identification query.
                    port.DiscardInBuffer();
                    port.DiscardOutBuffer();

                    port.WriteLine("description");
                    string text = port.ReadLine();
                    // The reply is compared in lower case, and either substring is accepted; any
                    // other reply closes the port and returns false, leaving IsOpen false.
                    if (text.ToLower().Contains("tic 500") || text.ToLower().Contains(", version "))
                    {
                        #region unit
                        port.WriteLine("system.display.units?");
                        text = port.ReadLine();
                        // An empty reply keeps the previous unit; any "?" is then turned into "°",
                        // e.g. "?C" becomes "°C".
                        if (!string.IsNullOrEmpty(text)) Settings.Unit = text.Replace("\r\n", "");
                        Settings.Unit = Settings.Unit.Replace("?", "°");
                        #endregion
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
                // Any exception during opening or identification closes the port and reports
                // failure.
                if (port != null && port.IsOpen) port.Close();
                return false;
            }
        }

        public override bool Close()
        {
            IsOpen = false;
            if (port != null && port.IsOpen) port.Close();
            // Once the port is dropped, GetTemperature returns NaN instead of using a closed port.
            port = null;
            return true;
        }

        public override bool Setup()
        {
            if (Open())
            {
                // Opens on demand; the rate goes out with three decimals, e.g. a rate of 10 sends
                // "out1.pid.ramp 10.000".
                port.WriteLine("out1.pid.ramp " + XML.DoubleToString(Settings.Rate, "#0.000", false));
                return true;
            }
            else return false;
        }

        public override double GetTemperature()
        {
            try
            {
                if (port != null && port.IsOpen)
                {
                    // Returns NaN when no port is open, or when writing, reading or parsing
                    // throws.
                    port.WriteLine("in1?");
                    string text = port.ReadLine();
                    return XML.StringToDouble(text);
                }
                else return Double.NaN;
            }
            catch
            {
                return Double.NaN;
            }
        }

        public override bool SetTemperature(double temperature)
        {
            try
            {
                // The setpoint is stored before writing, so it stays updated even when a write
                // throws and false is returned.
                Settings.Temperature = temperature;
                port.WriteLine("out1.pid.setpoint " + XML.DoubleToString(temperature, "#0.000", false));
                port.WriteLine("out1.pid.mode on");
                return true;
            }
            catch
            {
                return false;
            }
        }

        public override bool Stop()
        {
            port.WriteLine("out1.off");
            return true;
        }

        public override CryostatStatus GetStatus()
        {
            double temp = GetTemperature();

            port.WriteLine("out1.pid.mode?");

            string text = port.ReadLine();
            if (!string.IsNullOrEmpty(text))
            {
                text = text.ToLower().Replace("\r\n", "");
                // With a setpoint of 10, a reading of 10.05 gives HoldingAtLimit, 9.5 gives
                // Heating and 10.5 gives Cooling; a NaN temperature fails all three checks, so
                // "on" then ends as Error, as does any reply other than on or off.
                if (text == "on" && Math.Abs(Settings.Temperature - temp) <= 0.1) return CryostatStatus.HoldingAtLimit;
                if (text == "on" && temp < Settings.Temperature) return CryostatStatus.Heating;
                if (text == "on" && temp > Settings.Temperature) return CryostatStatus.Cooling;
                if (text == "off") return CryostatStatus.Standby;
            }
            return CryostatStatus.Error;
        }

        public override SettingsUIBase SettingsControl
        {
            get
            {
                // A new settings control is built and bound to this cryostat on each access.
                global::Cryostat.SettingsControl ctrl = new global::Cryostat.SettingsControl();
                ctrl.Init(this);
                return ctrl;
            }
        }

        #endregion
    }
}
