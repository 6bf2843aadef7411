/*
 * Keeps the list of known TIC500 controllers in step with the plugin's XML settings. Open builds
 * one Cryostat per saved entry, sharing each settings object with Global.Settings.
 * SearchControllers probes every serial port, adds controllers with an unseen serial number and
 * saves the list. GetAvailableControllers returns those that answer now. RemoveController deletes
 * one by id from memory and from the file.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PeldaRa.Library.Tools;
using PeldaRa.Hardware.Cryostat;

namespace Cryostat
{
    public class Driver : DriverBase
    {
        #region Member

        UnmanagedMemory memory = new UnmanagedMemory();

        #endregion

        public Driver()
        {
            PeldaRa.Library.Global.SendTextToSplashWindow("Init 'CryoVac TIC500' Driver");
        }

        #region Properties

        public override string DriverName => "CryoVac TIC500-Driver";

        public override string Description => "Driver for CryoVac TIC500 Cooling/Heating-Stage";


        #endregion

        #region Methodes

        public override bool Open()
        {
            Global.LoadSettings();

            // An entry whose ID is not a valid GUID, such as the empty default, throws in
            // Guid.Parse and is skipped.
            foreach (var setting in Global.Settings.Cryostats)
            {
                try
                {
                    // Settings is the same object as the list entry, so later edits need no
                    // copying back before saving.
                    Cryostat cryostat = new Cryostat(this)
                    {
                        GUID = Guid.Parse(setting.ID),
                        driver = this,
                        DriverName = this.DriverName,
                        Settings = setting
                    };
                    this.Cryostats.Add(cryostat);
                }
                catch { }
            }
            return true;
        }

        public override bool Close()
        {
            foreach(var cryo in this.Cryostats)
            {
                cryo.Close();
            }
            return true;
        }

        public override int SearchControllers()
        {
            List<string> ports = System.IO.Ports.SerialPort.GetPortNames().ToList();

            foreach (var port in ports)
            {
                Cryostat cryo = new Cryostat(this);
                cryo.Settings.CommunicationPort = port;
                // Only a port where Open identifies a TIC500 goes further; the description is then
                // requested again to extract the serial number.
                if (cryo.Open())
                {
                    #region collet informations
                    string model = "";

                    model = "TIC 500";
                    cryo.port.WriteLine("description");
                    string text = cryo.port.ReadLine();
                    // When the reply splits into exactly two parts at "S/N", the second part
                    // without spaces and line break is the serial, e.g. " 12 34\r\n" gives "1234";
                    // otherwise the serial stays empty.
                    string[] lines = Strings.Split(text, "S/N");
                    string serial = "";
                    if (lines.Length == 2) serial = lines[1].Replace(" ", "").Replace("\r\n", "");
                    #endregion

                    // A match on model and serial means the device is already known; the new
                    // instance is then only closed and dropped, and the stored entry, including
                    // its port, stays unchanged.
                    var lstCryo = this.Cryostats.Where(s => s.Model == model && s.Serialnumber == serial).ToList();
                    if (lstCryo.Count == 0)
                    {
                        cryo.GUID = Guid.NewGuid();
                        cryo.Settings.ID = cryo.GUID.ToString();
                        cryo.DriverName = DriverName;
                        cryo.Settings.Serialnumber = serial;
                        cryo.Settings.Model = model;

                        this.Cryostats.Add(cryo);
                    }

                    // Added instances are closed as well, so the search leaves no identified
                    // device open.
                    cryo.Close();
                }
            }

            #region update settings
            Global.Settings.Cryostats.Clear();
            foreach (Cryostat cryo in this.Cryostats)
            {
                Global.Settings.Cryostats.Add(cryo.Settings);
            }
            Global.SaveSettings();
            #endregion

            // The count covers all known controllers, including previously saved ones, not only
            // those found in this search.
            int ret = this.Cryostats.Count;
            return ret;
        }

        public override List<CryostatBase> GetAvailableControllers()
        {
            List<CryostatBase> list = new List<CryostatBase>();
            foreach (Cryostat cryo in this.Cryostats)
            {
                // A controller counts as available when it can be opened and identified; it is
                // closed again before being listed.
                if(cryo.Open())
                {
                    cryo.Close();
                    list.Add(cryo);
                }
            }
            return list;
        }

        public override bool RemoveController(string id)
        {
            // Both lists are matched by the GUID string; an unknown id removes nothing but still
            // rewrites the file.
            this.Cryostats.RemoveAll(c => c.GUID.ToString() == id);
            Global.Settings.Cryostats.RemoveAll(c => c.ID == id);
            Global.SaveSettings();
            return true;
        }
        #endregion
    }
}
