/*
 * Owns the single Comms link and the list of stages, and keeps that list in step with the plugin's
 * settings file. Open rebuilds stages from saved entries. SearchControllers probes for a
 * controller and adds it when its model and serial are new. GetAvailableControllers reports which
 * stages can currently be opened, and RemoveController deletes one stage from memory and from the
 * file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PeldaRa.Hardware.Cryostat;
using LinkamCommsDll;
using PeldaRa.Library.Tools;
using PeldaRa.Library;

namespace Cryostat
{
    public class Driver : DriverBase
    {
        internal Comms linkam = null;
        private UnmanagedMemory memory = new UnmanagedMemory();

        public Driver()
        {
            PeldaRa.Library.Global.SendTextToSplashWindow("Init 'Linkam T95' Driver");
            linkam = new Comms();
        }

        public override string DriverName => "Linkam-Driver";


        public override string Description => "Driver for Limkam Cooling/Heating-Stage";


        public override bool Open()
        {
            Global.LoadSettings();
            foreach (var set in Global.Settings.Cryostats)
            {
                try
                {
                    // Settings is the very object held in Global.Settings, so later edits to the
                    // stage's settings change the saved list too. An ID that Guid.Parse rejects
                    // throws, and that entry is skipped.
                    var op = new Cryostat(this)
                    {
                        GUID = Guid.Parse(set.ID),
                        driver = this,
                        DriverName = DriverName,
                        Settings = set
                    };
                    Cryostats.Add(op);
                }
                catch { }
            }
            return true;
        }

        public override bool Close()
        {
            foreach (var cryostat in Cryostats)
            {
                cryostat.Close();
            }
            return true;
        }

        public override int SearchControllers()
        {
            List<string> portNames = new List<string>();
            // USB is the only name in the list, so USB is the only port probed.
            portNames.Insert(0, "USB");
            foreach (var port in portNames)
            {
                // The link is shared, so probing would reopen and then close the link of a stage
                // that is in use.
                if (Cryostats.Any(s => s.IsOpen))
                    continue;

                Cryostat c = new Cryostat(this);
                c.Settings.CommunicationPort = port;
                // The probe stage is closed afterwards, whether it was added or dropped as a
                // duplicate.
                if (c.Open())
                {
                    string model = c.GetControllerName();
                    string serial = c.GetControllerSerial();
                    // Model holds the controller name, so a stage is a duplicate when both
                    // controller name and serial match one already listed.
                    List<CryostatBase> exCryos = Cryostats.Where(s => s.Model == model && s.Serialnumber == serial).ToList();
                    if (exCryos.Count == 0)
                    {
                        c.GUID = Guid.NewGuid();
                        c.Settings.ID = c.GUID.ToString();
                        c.DriverName = DriverName;
                        c.Settings.Serialnumber = serial;
                        c.Settings.Model = model;
                        if (c.GetRateMinMax(out double min, out double max))
                        {
                            c.Settings.RateMin = min;
                            c.Settings.RateMax = max;
                        }
                        if (c.GetPumpSpeedMinMax(out min, out max))
                        {
                            c.Settings.PumpSpeedMin = (int)min;
                            c.Settings.PumpSpeedMax = (int)max;
                        }
                        Cryostats.Add(c);
                    }
                    c.Close();
                }
            }

            // Settings are saved even when nothing new was found, and the count returned covers
            // all stages, not only new ones.
            Global.Settings.Cryostats.Clear();
            foreach (Cryostat c in Cryostats)
            {
                Global.Settings.Cryostats.Add(c.Settings);
            }
            Global.SaveSettings();

            int num = Cryostats.Count;
            return num;
        }

        public override List<CryostatBase> GetAvailableControllers()
        {
            List<CryostatBase> avControllers = new List<CryostatBase>();
            foreach (Cryostat c in Cryostats)
            {
                // A stage counts as available when it opens, and it is closed again straight away.
                if (c.Open())
                {
                    c.Close();
                    avControllers.Add(c);
                }
            }
            return avControllers;
        }

        public override bool RemoveController(string id)
        {
            // Removes every entry with that ID from both lists and returns true even when none
            // matched.
            Cryostats.RemoveAll(c => c.GUID.ToString() == id);
            Global.Settings.Cryostats.RemoveAll(c => c.ID == id);
            Global.SaveSettings();
            return true;
        }
    }
}
