using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using PeldaRa.Library.Tools;

namespace Cryostat.CryoCon
{
    /// <summary>
    /// Driver class for managing Cryostat controllers from CryoCon
    /// </summary>
    public class Driver : PeldaRa.Hardware.Cryostat.DriverBase
    {
        /// <summary>
        /// Held for the lifetime of the driver and never used in the shown code.
        /// </summary>
        private UnmanagedMemory memory = new UnmanagedMemory();

        public Driver()
        {
           PeldaRa.Library.Global.SendTextToSplashWindow("Init 'CryoCon' Driver");
        }

        /// <summary>
        /// Gets namne of the cryostat driver
        /// </summary>
        public override string DriverName => "CryoCon-Driver";

        /// <summary>
        /// Gets description of the driver
        /// </summary>
        public override string Description => "Driver for CryoCon Cooling-Stage";

        /// <summary>
        /// Opens the interface und firset step for some initalization
        /// </summary>
        /// <returns></returns>
        public override bool Open()
        {
            // Settings must be loaded before the loop, because each stored entry becomes a
            // controller with its saved ID, port and setpoint.
            Global.LoadSettings();                              // Load settings

            // Create all stored cryostats
            foreach (CryostatSettings set in Global.Settings.Cryostats)
            {
                // An entry whose ID is not a valid GUID makes Guid.Parse throw; the catch skips
                // only that entry, so one damaged record does not stop the rest from loading.
                try {
                    //
                    // Create from Sotrage
                    Cryostat controller = new Cryostat(this)
                    {
                        GUID = Guid.Parse(set.ID),
                        driver = this,
                        DriverName = this.DriverName,
                        Settings = set
                    };
                    // Add Cryostat
                    this.Cryostats.Add(controller);
                }
                catch {
                    
                }
            }
            return true;
        }

        /// <summary>
        /// Closes all open interfaces
        /// </summary>
        /// <returns></returns>
        public override bool Close()
        {
            // Close eachcryostat
            foreach (PeldaRa.Hardware.Cryostat.CryostatBase controller in this.Cryostats)
            {
                controller.Close();
            }
            return true;
        }

        /// <summary>
        /// Puts the serach for new cryostats into execution function
        /// </summary>
        /// <returns></returns>
        public override int SearchControllers()
        {
            // Every serial port on the machine is probed, so the search sends "*IDN?" to devices
            // that may not be controllers; Open rejects any reply lacking "cryo-con" and "22c".
            List<string> portnames = System.IO.Ports.SerialPort.GetPortNames().ToList();
            foreach (string port in portnames)
            {
                Cryostat cryostat = new Cryostat(this);
                cryostat.Settings.CommunicationPort = port;
                // Open or create the connection
                if (cryostat.Open())
                {
                    // get model and serialnumber
                    string model = "M22C";
                    cryostat.port.WriteLine("*IDN?");
                    string res = cryostat.port.ReadLine();
                    // The identity reply is split at "S/N"; only when exactly two parts come back
                    // is the text after it taken as the serial, with spaces and line ends removed.
                    string[] parts = PeldaRa.Library.Tools.Strings.Split(res, "S/N");
                    string serial = cryostat.Settings.Serialnumber;
                    if (parts.Length == 2) serial = parts[1].Replace(" ", "").Replace("\r\n","");
                                      
                    // A device counts as known when model and serial both match, so re-running the
                    // search on the same hardware adds no duplicate.
                    var finds = Cryostats.Where(s => s.Model == model && s.Serialnumber == serial).ToList();
                    //Add to controller list if new
                    if (finds.Count == 0)
                    {
                        // A new device gets a fresh GUID, also stored as the settings ID, which
                        // RemoveController later matches against.
                        cryostat.GUID = Guid.NewGuid();
                        cryostat.Settings.ID = cryostat.GUID.ToString();
                        cryostat.DriverName = DriverName;
                        cryostat.Settings.Serialnumber = serial;
                        cryostat.Settings.Model = model;
                        Cryostats.Add(cryostat);
                    }
                    // The port is closed again even for a known device, so the search leaves no
                    // port held open.
                    cryostat.Close();
                }
            }
            // nach der Suche alle Controller in den Storage sichern.
            Global.Settings.Cryostats.Clear();
            // The stored list is rebuilt from the in-memory list, so anything removed from
            // Cryostats disappears from the file on save.
            foreach (Cryostat detector in Cryostats)
            {
                Global.Settings.Cryostats.Add(detector.Settings);
            }
            Global.SaveSettings();

            return Cryostats.Count;
        }

        /// <summary>
        /// Geets avaialble cryostat controller
        /// </summary>
        /// <returns></returns>
        public override List<PeldaRa.Hardware.Cryostat.CryostatBase> GetAvailableControllers()
        {
            // Only controllers that answer an open with the expected identity are returned; each
            // is closed again right after the check.
            List<PeldaRa.Hardware.Cryostat.CryostatBase> cryostats = new List<PeldaRa.Hardware.Cryostat.CryostatBase>();
            
            // Check aggainst available cryostat
            foreach (Cryostat cryostat in Cryostats)
            {
                // Open or create the connection
                if (cryostat.Open())
                {
                    cryostat.Close();
                    cryostats.Add(cryostat);
                }
            }
            return cryostats;
        }

        /// <summary>
        /// Removes a Cryostat with ID at the driver and storage
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public override bool RemoveController(string id)
        {
            // Entfernen aus der Liste
            Cryostats.RemoveAll(c => c.GUID.ToString() == id);
            // Both the live list and the stored list are cleared of the ID before saving,
            // otherwise the controller would return on the next Open.
            Global.Settings.Cryostats.RemoveAll(c => c.ID == id);

            Global.SaveSettings();

            return true;
        }
    }
}
