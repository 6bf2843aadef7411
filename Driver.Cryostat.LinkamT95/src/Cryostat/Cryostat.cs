/*
 * Wraps one Linkam stage behind the CryostatBase interface, turning its calls into calls on the
 * Comms object held by the owning Driver, which every stage of that driver shares. Settings
 * carries both the user's choices and the identity and limits found by a search. Open picks USB or
 * a numbered COM port from CommunicationPort and marks the stage open; Setup, SetTemperature and
 * GetStatus then read from Settings. Most reads catch exceptions and return an empty string, 0 or
 * false instead of throwing.
 */
using System;
using PeldaRa.Hardware.Cryostat;
using System.Threading;
using static LinkamCommsDll.Commands;

namespace Cryostat
{
    public class Cryostat : CryostatBase
    {
        internal CryostatSettings Settings = new CryostatSettings();
        internal Driver driver = null;

        public Cryostat(Driver driver)
        {
            this.driver = driver;
        }

        internal string GetControllerSerial()
        {
            try
            {
                return driver.linkam.GetControllerSerial().TrimEnd(' ');
            }
            catch { }
            return "";
        }

        internal string GetControllerName()
        {
            try
            {
                return driver.linkam.GetControllerName().TrimEnd(' ');
            }
            catch { }
            return "";
        }

        /// <summary>
        /// Index 1 is the same one Setup writes the rate to. On failure both outputs are 0 and
        /// false is returned, so SearchControllers keeps the default limits.
        /// </summary>
        internal bool GetRateMinMax(out double min, out double max)
        {
            try
            {
                min = driver.linkam.GetMinValue(1);
                max = driver.linkam.GetMaxValue(1);
                return true;
            }
            catch { }
            min = 0;
            max = 0;
            return false;
        }

        /// <summary>
        /// Reads the limits at index 4 for the pump speed, with the same fallback as GetRateMinMax.
        /// </summary>
        internal bool GetPumpSpeedMinMax(out double min, out double max)
        {
            try
            {
                min = driver.linkam.GetMinValue(4);
                max = driver.linkam.GetMaxValue(4);
                return true;
            }
            catch { }
            min = 0;
            max = 0;
            return false;
        }

        public override string Name { get { return "Linkam T95"; } }

        public override string Model { get { return Settings.Model; } }

        public override string Serialnumber { get { return Settings.Serialnumber; } }

        public override string ControllerName { get { return Settings.Name; } }

        public override string Manufacturer { get { return Settings.Manufacturer; } }

        /// <summary>
        /// While IsOpen is set, repeat calls return true at once. CommunicationPort "USB" selects
        /// the USB path; any other value must look like "COM3", which becomes port 3. A value that
        /// does not parse throws and comes back as false. Only an OpenComms result of 1 counts as
        /// success.
        /// </summary>
        public override bool Open()
        {
            if (IsOpen) return true;
            try
            {
                uint pass = 0;
                if (Settings.CommunicationPort == "USB")
                    pass = driver.linkam.OpenComms(true, 0, 2);
                else
                    pass = driver.linkam.OpenComms(true, 1, uint.Parse(Settings.CommunicationPort.Replace("COM", "")));

                bool r = driver.linkam.SetLnpMode(true);
                Thread.Sleep(100);
                if (pass == 1)
                {
                    IsOpen = true;
                    return true;
                }

                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// IsOpen is cleared before the port is closed, so the stage counts as closed even if
        /// closing reports failure.
        /// </summary>
        public override bool Close()
        {
            IsOpen = false;
            uint pass = 0;
            if (Settings.CommunicationPort == "USB")
                pass = driver.linkam.OpenComms(false, 0, 2);
            else
                pass = driver.linkam.OpenComms(false, 1, uint.Parse(Settings.CommunicationPort.Replace("COM", "")));
            if (pass == 1) return true;
            return false;
        }

        /// <summary>
        /// Opens the link if needed, then sends the rate, the pump mode and, in manual mode only,
        /// the pump speed. The return values of these calls are not checked.
        /// </summary>
        public override bool Setup()
        {
            if (Open())
            {
                //rate
                driver.linkam.SetValue(1, (float)Settings.Rate);
                //set pump mode
                driver.linkam.SetLnpMode(Settings.PumpModeAuto);
                if (!Settings.PumpModeAuto)
                    driver.linkam.SetLnpSpeed((uint)Settings.PumpSpeed);

                return true;
            }
            return false;
        }

        /// <summary>
        /// A failed read returns 0, which cannot be told apart from a real reading of 0.
        /// </summary>
        public override double GetTemperature()
        {
            try
            {
                return driver.linkam.GetValue(0);
            }
            catch { }
            return 0;
        }

        /// <summary>
        /// The target is stored in Settings before it is sent, because GetStatus compares readings
        /// against Settings.Temperature.
        /// </summary>
        public override bool SetTemperature(double temperature)
        {
            try
            {
                Settings.Temperature = temperature;
                driver.linkam.SetValue(2, (float)temperature);
                return driver.linkam.StartHeating(true);
            }
            catch { }
            return false;
        }

        public override bool Stop()
        {
            return driver.linkam.StartHeating(false);
        }

        /// <summary>
        /// Bit 0x01 takes precedence over everything else. With bit 0x04 set, a target of 25.0
        /// gives HoldingAtLimit for a reading of 24.95, Heating for 24.8 and Cooling for
        /// 25.2. Without 0x04 the result is Standby. Exceptions from GetStatus are not
        /// caught here.
        /// </summary>
        public override CryostatStatus GetStatus()
        {
            double temp = GetTemperature();
            var stat = driver.linkam.GetStatus();
            if ((stat & 0x01) != 0)
                return CryostatStatus.Error;
            if ((stat & 0x04) != 0 && Math.Abs(Settings.Temperature - temp) <= 0.1)
                return CryostatStatus.HoldingAtLimit;
            if ((stat & 0x04) != 0 && temp < Settings.Temperature)
                return CryostatStatus.Heating;
            if ((stat & 0x04) != 0 && temp > Settings.Temperature)
                return CryostatStatus.Cooling;
            return CryostatStatus.Standby;
        }

        /// <summary>
        /// Each read builds a new settings panel bound to this stage.
        /// </summary>
        public override SettingsUIBase SettingsControl
        {
            get
            {
                SettingsUIBase control = new SettingsControl();
                control.Init(this);
                return control;
            }
        }
    }
}
