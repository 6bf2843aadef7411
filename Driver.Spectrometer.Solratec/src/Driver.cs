/*
 * Finds and creates spectrometer devices for the plug-in host. GetConnectedDeviceIDs opens a
 * temporary Device on each serial port in sorted order, keeps the ports whose identity check
 * passes and closes them again. CreateDevice hands out a fresh Device labelled with this driver's
 * name, and CheckSpectrometersForDevice attaches a new, unopened Device to every configured
 * spectrometer registered under that name.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Windows;
using PeldaRa.Hardware.Spectrometer;
using PeldaRa.Library;

namespace Driver.Spectrometer.Solratec
{
	public class Driver : ISpectrometerDriver
    {
		#region Properties
		public string DriverName { get { return "Solratec"; } }
		#endregion

		#region Public Functions
		public bool Initialize()
        {
            return true;
        }
        
        public List<string> GetConnectedDeviceIDs()
        {
            List<string> res = new List<string>();
            Device spectrometer = null;
            try
            {
                string[] ports = SerialPort.GetPortNames();

                Array.Sort(ports);

                foreach (string s in ports)
                {
                    if (s != "COM1") //Com1 is normally graphic debugger port and will not answer....!!!
                    {

                        spectrometer = new Device();
                        // Open already runs CheckHardware on a newly opened port, so the check
                        // below is a second "who" query on a port that has already passed.
                        if (spectrometer.Open(s))
                        {
                            if (spectrometer.CheckHardware())
                            {
                                res.Add(s);
                                spectrometer.Close();
                            }
                        }
                    }
                }
                
            }
            catch (Exception e)
            {
                if (spectrometer != null) spectrometer.Close(); //if open is countered wih error...!!!
                string text = e.Message;
                if (e.InnerException != null) text += "\r\n" + e.InnerException.Message;
                // Any exception stops the scan; ports found before it are still returned after the
                // message box.
                MessageBox.Show(text);
            }

            return res;
        }

        public ISpectrometer CreateDevice()
        {
            return new Device() { DriverName = this.DriverName };
        }

        public void CheckSpectrometersForDevice()
        {
            foreach (PeldaRa.Hardware.Spectrometer.Spectrometer spec in PeldaRa.Library.Global.application.Hardware.Spectrometers)
			{
                if (spec.DriverName == this.DriverName)
                {
                    spec.device = new Device();
                }
			}
        }
		#endregion
    }

}
