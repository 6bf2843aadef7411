//------------------------------------------------------------------------ 
// PeldaRaLinkamT96
//
// Driver for Linkam Stages
//------------------------------------------------------------------------ 
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Linq;

namespace Cryostat
{
    /// <summary>
    /// Owns the Linkam SDK session and the list of stages; every Cryostat it creates sends its
    /// commands through this driver's info and handle fields, so all stages share one connection.
    /// </summary>
    public class Driver : PeldaRa.Hardware.Cryostat.DriverBase
    {
        /// <summary>
        /// Only reports progress to the splash window; SDK start-up and loading of stored stages
        /// wait until Open is called.
        /// </summary>
        public Driver() : base()
        {
            PeldaRa.Library.Global.SendTextToSplashWindow("Init 'Linkam T96' Driver");
        }

        #region privates

        PeldaRa.Library.Tools.UnmanagedMemory memory = new PeldaRa.Library.Tools.UnmanagedMemory();
        /// <summary>
        /// Set in Open to point at info and handle; each Cryostat method builds its own Variant set
        /// instead of reusing these.
        /// </summary>
        public LinkamSDK.CSWrapper.Variant param1 = new LinkamSDK.CSWrapper.Variant();
        public LinkamSDK.CSWrapper.Variant param2 = new LinkamSDK.CSWrapper.Variant();
        public LinkamSDK.CSWrapper.Variant param3 = new LinkamSDK.CSWrapper.Variant();
        public LinkamSDK.CSWrapper.Variant result = new LinkamSDK.CSWrapper.Variant();
        /// <summary>
        /// Connection details filled by Driver.Open; Cryostat.Open passes a pointer to this to the
        /// init_with_usbinfo command, so Driver.Open must have run before any stage is opened.
        /// </summary>
        public LinkamSDK.CSWrapper.CommsInfo info = new LinkamSDK.CSWrapper.CommsInfo();
        /// <summary>
        /// The one handle every Cryostat passes to ProcessMessage; because all instances share it,
        /// closing any stage sends exit over the connection the others use.
        /// </summary>
        public LinkamSDK.CSWrapper.CommsHandle handle = new LinkamSDK.CSWrapper.CommsHandle();
        /// <summary>
        /// Taken from info.usbInfo in Open, right after the comms info has been initialised.
        /// </summary>
        public LinkamSDK.CSWrapper.USBCommsInfo usbInfo = new LinkamSDK.CSWrapper.USBCommsInfo();

        #endregion

        /// <summary>
        /// Polls the heater1 reading 500 times with a 10 ms pause between reads and writes each
        /// value to the console, so it runs for at least 5000 ms; the handle comes from the caller
        /// and the Variants are local, so the driver's own param fields are untouched.
        /// </summary>
        private static bool ProcessEventQueue(ref LinkamSDK.CSWrapper.CommsHandle handle)
        {
            bool bInitialised = false;

            LinkamSDK.CSWrapper.Variant param1, param2, param3, result;

            param1 = new LinkamSDK.CSWrapper.Variant();
            param2 = new LinkamSDK.CSWrapper.Variant();
            param3 = new LinkamSDK.CSWrapper.Variant();
            result = new LinkamSDK.CSWrapper.Variant();

            uint maxEvents = 500;

            while (maxEvents > 0)
            {
                // The reply is cleared before every send, so each pass starts from zero instead of
                // from the last reading.
                result.VUInt64 = 0;

                //       set the command
                param1.VStageValueType = LinkamSDK.CSWrapper.StageValueType.heater1;

                //       unused parameters
                param2.VUInt32 = 0;

                param3.VUInt64 = 0;

                //       send the command
                LinkamSDK.CSWrapper.CommsDriver.ProcessMessage((int)LinkamSDK.CSWrapper.Command.meas_val,

                        handle.GetHandle(),
                        ref result,
                        param1,
             param2,
             param3);

                Console.WriteLine("Heater 1 = {0:F3}", result.VFloat32);

                System.Threading.Thread.Sleep(10);

                maxEvents--;
            }


            return bInitialised;
        }

        public override string DriverName
        {
            get
            {
                return "Linkam-Driver";
            }
        }

        public override string Description
        {
            get
            {
                return "Driver for Limkam Cooling/Heating-Stage";
            }
        }

        /// <summary>
        /// Starts the SDK, prepares the USB connection info, then rebuilds the stage list from the
        /// settings file; it returns false only when SDK initialisation fails, and a stored entry
        /// that cannot become a Cryostat is skipped without an error.
        /// </summary>
        public override bool Open()
        {
            if (!LinkamSDK.CSWrapper.CommsDriver.Initialise())
                return false;

            // Must come before any Cryostat.Open, because that method hands the address of info to
            // the device as its connection description.
            LinkamSDK.CSWrapper.CommsDriver.InitialiseUSBCommsInfo(ref info, "");

            usbInfo = info.usbInfo;

            // These mirror the pointers that Cryostat.Open sends with init_with_usbinfo.
            param1.VPtr = info.GetHandleAsPointer();
            param2.VPtr = handle.GetHandleAsPointer();
            param3.VUInt64 = 0;
            result.VUInt64 = 0;

            // Replaces Global.Settings with the file contents when the file exists; entries are
            // appended to Cryostats without checking what is already there, so a second Open call
            // adds each stored stage again.
            Global.LoadSettings();

            foreach (var item in Global.Settings.Cryostats)
            {
                try
                {
                    // Settings is the same object as the stored list entry, so later changes such
                    // as a new target temperature are written by the next SaveSettings; Guid.Parse
                    // throws on a null or malformed ID, and the catch below drops that entry.
                    Cryostat o = new Cryostat(this) { GUID = Guid.Parse(item.ID), driver = this, DriverName = this.DriverName, Settings = item };
                    this.Cryostats.Add(o);

                }
                catch { }


            }


            return true;
        }


        /// <summary>
        /// Each stage is closed before CommsDriver.Exit, so its exit message is sent while the SDK
        /// is still initialised; the method reports true whatever the stages return.
        /// </summary>
        public override bool Close()
        {

            foreach (var item in Cryostats)
            {
                item.Close();
            }


            LinkamSDK.CSWrapper.CommsDriver.Exit();

            return true;
        }

        /// <summary>
        /// Probes the USB connection, adds a stage whose model and serial are not yet known, then
        /// rewrites the settings file from the whole in-memory list; the returned count covers
        /// every known stage, not only new ones.
        /// </summary>
        public override int SearchControllers()
        {
            List<string> ports = new List<string>();
            // USB is the only port probed, so at most one new stage is added per call.
            ports.Insert(0, "USB");

            foreach (var item in ports)
            {
                // The handle is shared, so probing would reconnect over a stage that is in use.
                if (Cryostats.Any(c => c.IsOpen))
                    continue;

                // A throwaway probe; it becomes a list member only if its model and serial pair is
                // new.
                var newC = new Cryostat(this);

                newC.Settings.CommunicationPort = item;

                if (newC.Open())
                {
                    string model = newC.GetControllerName();
                    string serial = newC.GetControllerSerial();
                    // Identity is the model plus serial pair; for a stage already listed the probe
                    // is only closed, so the stored GUID and settings stay as they were.
                    var l = Cryostats.Where(s => s.Model == model && s.Serialnumber == serial).ToList();

                    if (l.Count == 0)
                    {
                        newC.GUID = Guid.NewGuid();
                        newC.Settings.ID = newC.GUID.ToString();
                        newC.DriverName = this.DriverName;
                        newC.Settings.Serialnumber = serial;
                        newC.Settings.Model = model;

                        double min, max;

                        // The limits are copied whenever the query did not throw; GetRateMinMax
                        // also reports success when the device refused and it used its fallback
                        // values.
                        if(newC.GetRateMinMax(out min,out max))
                        {
                            newC.Settings.RateMin = min;
                            newC.Settings.RateMax = max;
                        }

                        if(newC.GetPumpSpeedMinMax(out min, out max))
                        {
                            // The cast truncates toward zero, so a reported maximum of 99.7 is
                            // stored as 99.
                            newC.Settings.PumpSpeedMin = (int)min;
                            newC.Settings.PumpSpeedMax = (int)max;
                        }

                        Cryostats.Add(newC);
                    }

    
                    // Closed whether or not it was added, so a newly found stage sits in the list
                    // in the closed state.
                    newC.Close();
                }
            }

            // The file is rebuilt from Cryostats, so a settings entry with no matching Cryostat in
            // memory, such as one skipped for a bad ID, is dropped here.
            Global.Settings.Cryostats.Clear();

            foreach (Cryostat item in Cryostats)
            {
                Global.Settings.Cryostats.Add(item.Settings);
            }

            Global.SaveSettings();
            return Cryostats.Count;
        }

        /// <summary>
        /// Returns the stages that can be opened right now by opening and closing each one; a stage
        /// that was already open counts as found because Open returns true at once, and it is then
        /// closed by this check.
        /// </summary>
        public override List<PeldaRa.Hardware.Cryostat.CryostatBase> GetAvailableControllers()
        {
            List<PeldaRa.Hardware.Cryostat.CryostatBase> found = new List<PeldaRa.Hardware.Cryostat.CryostatBase>();
            foreach (Cryostat item in this.Cryostats)
            {

                if (item.Open())
                {
                    item.Close();
                    found.Add(item);
                }
            }

            return found;

        }

        /// <summary>
        /// Removes by GUID from memory and from the settings, then saves; the match is exact string
        /// equality against Guid.ToString(), which gives the lowercase hyphenated form, and the
        /// result is true even when nothing matched.
        /// </summary>
        public override bool RemoveController(string id)
        {
            Cryostats.RemoveAll(c => c.GUID.ToString() == id);

            Global.Settings.Cryostats.RemoveAll(c => c.ID == id);
            Global.SaveSettings();
            return true;
        }
    }

    /// <summary>
    /// One Linkam stage; all device traffic goes through ProcessMessage on the owning driver's
    /// handle, with three parameter Variants and one reply Variant built for each call.
    /// </summary>
    public class Cryostat : PeldaRa.Hardware.Cryostat.CryostatBase
    {
        /// <summary>
        /// Persisted per-stage values; when the object comes from Driver.Open or SearchControllers
        /// it is the same instance held in Global.Settings.Cryostats.
        /// </summary>
        internal CryostatSettings Settings = new CryostatSettings();
       
        #region privates
      
        internal Driver driver = null;
        /// <summary>
        /// A string literal, and C# interns literals, so every Cryostat locks the same object;
        /// commands from different stages are serialised, which matches their use of one shared
        /// handle.
        /// </summary>
        internal object lockObject = "lock";

        #endregion privates

        public Cryostat(Driver driver)
        {
            this.driver = driver;
        }

        /// <summary>
        /// Reads the serial into a 255-byte unmanaged buffer whose address and size go in the first
        /// two parameters; if the call reports failure the default "T96" is kept, spaces are
        /// removed from the result ("A B" becomes "AB"), and an exception yields an empty string.
        /// </summary>
        internal string GetControllerSerial()
        {
            PeldaRa.Library.Tools.UnmanagedMemory memory = new PeldaRa.Library.Tools.UnmanagedMemory();
            IntPtr ptr = memory.Allocate(255);
            string serial = "T96";
            try
            {
                LinkamSDK.CSWrapper.Variant cp1, cp2, cp3, cr;

                cp1 = new LinkamSDK.CSWrapper.Variant();
                cp2 = new LinkamSDK.CSWrapper.Variant();
                cp3 = new LinkamSDK.CSWrapper.Variant();
                cr = new LinkamSDK.CSWrapper.Variant();

                cr.VUInt64 = 0;

                cp1.VPtr = ptr;
                cp2.VUInt32 = 255;
                cp3.VUInt64 = 0;

                if (LinkamSDK.CSWrapper.CommsDriver.ProcessMessage((int)LinkamSDK.CSWrapper.Command.ctrl_getserial,
                        driver.handle.GetHandle(),
                        ref cr,
                        cp1,
                        cp2,
                        cp3))
                {
                    serial = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(ptr);
                }

                // Freed on both the normal and the exception path; PtrToStringAnsi has already
                // copied the text into a managed string.
                memory.FreeAll();
                return serial.Replace(" ", "");
            }
            catch { memory.FreeAll(); return ""; }
        }

        /// <summary>
        /// Same buffer protocol as GetControllerSerial, but with ctrl_getname; together with the
        /// serial it forms the identity SearchControllers uses to recognise known stages.
        /// </summary>
        internal string GetControllerName()
        {
            PeldaRa.Library.Tools.UnmanagedMemory memory = new PeldaRa.Library.Tools.UnmanagedMemory();
            IntPtr ptr = memory.Allocate(255);
            string name = "T96";
            try
            {
                LinkamSDK.CSWrapper.Variant cp1, cp2, cp3, cr;

                cp1 = new LinkamSDK.CSWrapper.Variant();
                cp2 = new LinkamSDK.CSWrapper.Variant();
                cp3 = new LinkamSDK.CSWrapper.Variant();
                cr = new LinkamSDK.CSWrapper.Variant();

                cr.VUInt64 = 0;

                cp1.VPtr = ptr;
                cp2.VUInt32 = 255;
                cp3.VUInt64 = 0;

                if (LinkamSDK.CSWrapper.CommsDriver.ProcessMessage((int)LinkamSDK.CSWrapper.Command.ctrl_getname,
                        driver.handle.GetHandle(),
                        ref cr,
                        cp1,
                        cp2,
                        cp3))
                {
                    name = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(ptr);
                }

                memory.FreeAll();
                return name.Replace(" ", "");
            }
            catch { memory.FreeAll(); return ""; }
        }

        /// <summary>
        /// Queries the minimum and then the maximum ramp rate for ramprate1 with the same
        /// parameters; each bound falls back to 10 when its call reports failure, so the result is
        /// true unless an exception occurs, in which case both bounds are 0.
        /// </summary>
        internal bool GetRateMinMax(out double min, out double max)
        {
            try
            {
                LinkamSDK.CSWrapper.Variant cp1, cp2, cp3, cr;

                cp1 = new LinkamSDK.CSWrapper.Variant();
                cp2 = new LinkamSDK.CSWrapper.Variant();
                cp3 = new LinkamSDK.CSWrapper.Variant();
                cr = new LinkamSDK.CSWrapper.Variant();

                cr.VUInt64 = 0;


                cp1.VStageValueType = LinkamSDK.CSWrapper.StageValueType.ramprate1;
                cp2.VUInt32 = 0;
                cp3.VUInt64 = 0;

                if (LinkamSDK.CSWrapper.CommsDriver.ProcessMessage((int)LinkamSDK.CSWrapper.Command.min_val,
                        driver.handle.GetHandle(),
                        ref cr,
                        cp1,
                        cp2,
                        cp3))
                    min = cr.VFloat32;
                else
                    min = 10;

                if (LinkamSDK.CSWrapper.CommsDriver.ProcessMessage((int)LinkamSDK.CSWrapper.Command.max_val,
                        driver.handle.GetHandle(),
                        ref cr,
                        cp1,
                        cp2,
                        cp3))
                    max = cr.VFloat32;
                else
                    max = 10;

                return true;


            }
            catch { min = 0; max = 0; return false; }

        }

        /// <summary>
        /// Queries the cooling_speed limits; min ends as 0 on both branches, max comes from the
        /// reply or falls back to 100, and an exception gives 0 and 0 with false.
        /// </summary>
        internal bool GetPumpSpeedMinMax(out double min, out double max)
        {
            try
            {
                LinkamSDK.CSWrapper.Variant cp1, cp2, cp3, cr;

                cp1 = new LinkamSDK.CSWrapper.Variant();
                cp2 = new LinkamSDK.CSWrapper.Variant();
                cp3 = new LinkamSDK.CSWrapper.Variant();
                cr = new LinkamSDK.CSWrapper.Variant();

                cr.VUInt64 = 0;


                cp1.VStageValueType = LinkamSDK.CSWrapper.StageValueType.cooling_speed;
                cp2.VUInt32 = 0;
                cp3.VUInt64 = 0;

                if (LinkamSDK.CSWrapper.CommsDriver.ProcessMessage((int)LinkamSDK.CSWrapper.Command.min_val,
                        driver.handle.GetHandle(),
                        ref cr,
                        cp1,
                        cp2,
                        cp3))
                    min = 0;
                else
                    min = 0;

                // Parameters are set again before the second query, so max_val gets the same
                // request that min_val did.
                cr.VUInt64 = 0;

                cp1.VStageValueType = LinkamSDK.CSWrapper.StageValueType.cooling_speed;
                cp2.VUInt32 = 0;
                cp3.VUInt64 = 0;

                if (LinkamSDK.CSWrapper.CommsDriver.ProcessMessage((int)LinkamSDK.CSWrapper.Command.max_val,
                        driver.handle.GetHandle(),
                        ref cr,
                        cp1,
                        cp2,
                        cp3))
                    max = cr.VFloat32;
                else
                    max = 100;

                return true;
            }
            catch { min = 0; max = 0; return false; }
        }


        #region implementation of CryostatBase

        /// <summary>
        /// Built from the stored model, so it reads "Linkam " alone until SearchControllers has
        /// recorded one.
        /// </summary>
        public override string Name => "Linkam " + Model;

        public override string Model => this.Settings.Model;

        public override string Serialnumber => this.Settings.Serialnumber;

        public override string ControllerName => this.Settings.Name;

        public override string Manufacturer => this.Settings.Manufacturer;

        /// <summary>
        /// Connects through init_with_usbinfo, then confirms the link with an errorStatus query;
        /// IsOpen is set only from that query's reply, so a failed connection or a refused query
        /// leaves it false.
        /// </summary>
        public override bool Open()
        {
            if (IsOpen)
                return true;

            try
            {
                LinkamSDK.CSWrapper.Variant cp1, cp2, cp3, cr;

                cp1 = new LinkamSDK.CSWrapper.Variant();
                cp2 = new LinkamSDK.CSWrapper.Variant();
                cp3 = new LinkamSDK.CSWrapper.Variant();
                cr = new LinkamSDK.CSWrapper.Variant();

                // Pointers to the driver's info and handle, so Driver.Open must already have
                // filled info; this command is sent with 0 in place of the handle that every later
                // call takes from driver.handle.
                cp1.VPtr = driver.info.GetHandleAsPointer();
                cp2.VPtr = driver.handle.GetHandleAsPointer();
                cp3.VUInt64 = 0;
                cr.VUInt64 = 0;


                LinkamSDK.CSWrapper.CommsDriver.ProcessMessage((int)LinkamSDK.CSWrapper.Command.init_with_usbinfo,
                                                                           0,
                                                                           ref cr,
                                                                           cp1,
                                                                           cp2,
                                                                           cp3);

                LinkamSDK.CSWrapper.ConnectionStatus con = cr.VConnectionStatus;

                // The reply is read as a connection status, and only connected == 1 counts as
                // success.
                if(con.flags.connected != 1)
                    return false;

                cr.VUInt64 = 0;

                cp1.VBoolean = true;
                cp2.VUInt32 = 0;
                cp3.VUInt64 = 0;

                if (LinkamSDK.CSWrapper.CommsDriver.ProcessMessage((int)LinkamSDK.CSWrapper.Command.errorStatus,
                    driver.handle.GetHandle(),
                    ref cr,
                    cp1,
                    cp2,
                    cp3))
                {
                    // The 100 ms pause comes after the query and before IsOpen is set, so every
                    // successful open takes at least that long.
                    System.Threading.Thread.Sleep(100);
                    IsOpen = cr.VBoolean;
                    return cr.VBoolean;
                }

                return false;
            }
            catch { return false; }
        }

        /// <summary>
        /// IsOpen is cleared first, so the object counts as closed even if the exit message fails;
        /// the result is the reply's boolean, and an exception reports true.
        /// </summary>
        public override bool Close()
        {
            IsOpen = false;

            try
            {
                LinkamSDK.CSWrapper.Variant cp1 = new LinkamSDK.CSWrapper.Variant();
                LinkamSDK.CSWrapper.Variant cp2 = new LinkamSDK.CSWrapper.Variant();
                LinkamSDK.CSWrapper.Variant cp3 = new LinkamSDK.CSWrapper.Variant();
                LinkamSDK.CSWrapper.Variant cr = new LinkamSDK.CSWrapper.Variant();

                LinkamSDK.CSWrapper.CommsDriver.ProcessMessage((int)LinkamSDK.CSWrapper.Command.exit,
                        driver.handle.GetHandle(),
                        ref cr,
                        cp1,
                        cp2,
                        cp3);

                return cr.VBoolean;
            }
            catch (Exception)
            {
                return true;

            }
        }

        /// <summary>
        /// Opens if needed, then under the lock sends the ramp rate, an errorStatus query and, in
        /// manual pump mode only, the pump speed; the replies are not checked, so the method
        /// returns true whenever Open succeeded.
        /// </summary>
        public override bool Setup()
        {
            if (Open())
            {
                lock (lockObject)
                {

                    LinkamSDK.CSWrapper.Variant cp1, cp2, cp3, cr;

                    cp1 = new LinkamSDK.CSWrapper.Variant();
                    cp2 = new LinkamSDK.CSWrapper.Variant();
                    cp3 = new LinkamSDK.CSWrapper.Variant();
                    cr = new LinkamSDK.CSWrapper.Variant();

                    cr.VUInt64 = 0;

                    cp1.VStageValueType = LinkamSDK.CSWrapper.StageValueType.ramprate1;
                    // Sends Settings.Rate for ramprate1 as a float; it is not checked against
                    // RateMin and RateMax here.
                    cp2.VFloat32 = (float)this.Settings.Rate;
                    cp3.VUInt64 = 0;

                    LinkamSDK.CSWrapper.CommsDriver.ProcessMessage((int)LinkamSDK.CSWrapper.Command.rate,
                                driver.handle.GetHandle(),
                                ref cr,
                                cp1,
                                cp2,
                                cp3);

                    cr.VUInt64 = 0;

                    cp1.VBoolean = true;
                    cp2.VUInt32 = 0;
                    cp3.VUInt64 = 0;

                    LinkamSDK.CSWrapper.CommsDriver.ProcessMessage((int)LinkamSDK.CSWrapper.Command.errorStatus,
                        driver.handle.GetHandle(),
                        ref cr,
                        cp1,
                        cp2,
                        cp3);

                    // In auto mode no pump command is sent, so PumpSpeed is ignored.
                    if (!Settings.PumpModeAuto)
                    {
                        cr.VUInt64 = 0;

                        cp1.VUInt32 = (uint)Settings.PumpSpeed;
                        cp2.VFloat32 = 0;
                        cp3.VUInt64 = 0;

                        LinkamSDK.CSWrapper.CommsDriver.ProcessMessage((int)LinkamSDK.CSWrapper.Command.cmd_set_pumpspeed,
                                driver.handle.GetHandle(),
                                ref cr,
                                cp1,
                                cp2,
                                cp3);
                    }



                }

                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Reads the measured heater1 value under the lock; the call's success flag is ignored and
        /// the reply's float is returned as it is, while an exception returns 0.
        /// </summary>
        public override double GetTemperature()
        {
            try
            {
                LinkamSDK.CSWrapper.Variant cp1, cp2, cp3, cr;

                cp1 = new LinkamSDK.CSWrapper.Variant();
                cp2 = new LinkamSDK.CSWrapper.Variant();
                cp3 = new LinkamSDK.CSWrapper.Variant();
                cr = new LinkamSDK.CSWrapper.Variant();

                lock (lockObject)
                {
                    cr.VUInt64 = 0;

                    //       set the command
                    cp1.VStageValueType = LinkamSDK.CSWrapper.StageValueType.heater1;

                    //       unused parameters
                    cp2.VUInt32 = 0;

                    cp3.VUInt64 = 0;

                    //       send the command
                    LinkamSDK.CSWrapper.CommsDriver.ProcessMessage((int)LinkamSDK.CSWrapper.Command.meas_val,
                            driver.handle.GetHandle(),
                                ref cr,
                 cp1,
                 cp2,
                 cp3);
                }

                //       return the measured value
                return cr.VFloat32;
            }
            catch { return 0; }
        }

        /// <summary>
        /// Stores the target before talking to the device, so GetStatus compares against the new
        /// value even if the commands fail; the setpoint is sent through the rate command with the
        /// temp value type, then go_totemp with true starts the move, and only that second call's
        /// result is returned.
        /// </summary>
        public override bool SetTemperature(double temperature)
        {
            try
            {
                Settings.Temperature = temperature;

                LinkamSDK.CSWrapper.Variant cp1, cp2, cp3, cr;

                cp1 = new LinkamSDK.CSWrapper.Variant();
                cp2 = new LinkamSDK.CSWrapper.Variant();
                cp3 = new LinkamSDK.CSWrapper.Variant();
                cr = new LinkamSDK.CSWrapper.Variant();


                lock (lockObject)
                {
                    cr.VUInt64 = 0;

                    cp1.VStageValueType = LinkamSDK.CSWrapper.StageValueType.temp;
                    cp2.VFloat32 = (float)temperature;
                    cp3.VUInt64 = 0;

                    LinkamSDK.CSWrapper.CommsDriver.ProcessMessage((int)LinkamSDK.CSWrapper.Command.rate,
                                      driver.handle.GetHandle(),
                        ref          cr,
                        cp1,
                        cp2,
                        cp3);

                    cr.VUInt64 = 0;

                    cp1.VBoolean = true;
                    cp2.VUInt64 = 0;
                    cp3.VUInt64 = 0;

                    return LinkamSDK.CSWrapper.CommsDriver.ProcessMessage((int)LinkamSDK.CSWrapper.Command.go_totemp,
                        driver.handle.GetHandle(),
                                ref cr,
                                cp1,
                                cp2,
                                cp3);
                }
            }
            catch { return false; }
        }

        /// <summary>
        /// Sends go_totemp with false under the lock; unlike SetTemperature it has no catch, so an
        /// exception from the SDK reaches the caller.
        /// </summary>
        public override bool Stop()
        {
            LinkamSDK.CSWrapper.Variant cp1, cp2, cp3, cr;
            cp1 = new LinkamSDK.CSWrapper.Variant();
            cp2 = new LinkamSDK.CSWrapper.Variant();
            cp3 = new LinkamSDK.CSWrapper.Variant();
            cr = new LinkamSDK.CSWrapper.Variant();

            lock (lockObject)
            {
                cr.VUInt64 = 0;

                cp1.VBoolean = false;
                cp2.VUInt64 = 0;
                cp3.VUInt64 = 0;

                return LinkamSDK.CSWrapper.CommsDriver.ProcessMessage((int)LinkamSDK.CSWrapper.Command.go_totemp,
                    driver.handle.GetHandle(),
                            ref cr,
                            cp1,
                            cp2,
                            cp3);
            }
        }

        /// <summary>
        /// Reads the temperature first, then the controller status, and returns the first state
        /// that matches in a fixed order: Error, HoldingAtLimit, Heating, Cooling, otherwise
        /// Standby.
        /// </summary>
        public override PeldaRa.Hardware.Cryostat.CryostatStatus GetStatus()
        {
            double temp = GetTemperature();

            LinkamSDK.CSWrapper.Variant cp1, cp2, cp3, cr;

            cp1 = new LinkamSDK.CSWrapper.Variant();
            cp2 = new LinkamSDK.CSWrapper.Variant();
            cp3 = new LinkamSDK.CSWrapper.Variant();
            cr = new LinkamSDK.CSWrapper.Variant();

            cr.VUInt64 = 0;
            cp1.VUInt64 = 0;
            cp2.VUInt64 = 0;
            cp3.VUInt64 = 0;

            lock (lockObject)
            {
                LinkamSDK.CSWrapper.CommsDriver.ProcessMessage((int)LinkamSDK.CSWrapper.Command.status,
                                                            driver.handle.GetHandle(),
                                                            ref cr,
                                                            cp1,
                                                            cp2,
                                                            cp3);

                LinkamSDK.CSWrapper.ControllerStatus status = cr.VControllerStatus;
                // Only bit 0 of controllerError is tested; when it is set the state is Error
                // whatever the temperature.
                if ((status.flags.controllerError & 1) != 0)
                {
                    return PeldaRa.Hardware.Cryostat.CryostatStatus.Error;
                }

                status = cr.VControllerStatus;
                // Example: target 10, MaxDifference 1, ramp set point flag 1; a reading of 9.4 is
                // 0.6 away and gives HoldingAtLimit, while 8.5 is 1.5 away and falls through to
                // the Heating check.
                if (status.flags.heater1RampSetPoint == 1 && Math.Abs(Settings.Temperature - temp) <= Settings.MaxDifference)
                    return PeldaRa.Hardware.Cryostat.CryostatStatus.HoldingAtLimit;


                status = cr.VControllerStatus;
                // Heating needs both the heater1Started flag and a reading below target, so with
                // the heater running and a reading of 10.2 against a target of 10 this check
                // fails.
                if (status.flags.heater1Started == 1 && temp < Settings.Temperature)
                    return PeldaRa.Hardware.Cryostat.CryostatStatus.Heating;

                status = cr.VControllerStatus;
                // Cooling needs the lnpCoolingPumpOn flag and a reading above target; a reading
                // equal to the target that did not match HoldingAtLimit ends as Standby.
                if (status.flags.lnpCoolingPumpOn == 1 && temp > Settings.Temperature)
                    return PeldaRa.Hardware.Cryostat.CryostatStatus.Cooling;

                return PeldaRa.Hardware.Cryostat.CryostatStatus.Standby;
            }
        }

        /// <summary>
        /// Each read creates a new control bound to this stage, so callers get a fresh instance
        /// every time.
        /// </summary>
        public override PeldaRa.Hardware.Cryostat.SettingsUIBase SettingsControl
        {
            get
            {
                var ctrl = new SettingsControl();
                ctrl.Init(this);
                return ctrl;
            }
        }

        #endregion implementation of CryostatBase
    }

    /// <summary>
    /// Per-stage values stored through XmlSerializer as public fields; the initialisers give the
    /// values of a new entry and stay in place for any element the file lacks.
    /// </summary>
    public class CryostatSettings
    {
        /// <summary>
        /// The GUID in string form; Driver.Open parses it and RemoveController matches it, so an
        /// entry with an unparsable ID is not loaded.
        /// </summary>
        public string ID = "";
        public string Name = "Linkam Stage";
        /// <summary>
        /// SearchControllers sets this to "USB"; Open does not read it.
        /// </summary>
        public string CommunicationPort = "";
        public string Manufacturer = "Linkam";
        public string Type = "Cooling/Heating Stage";
        public string Model = "";
        public string Serialnumber = "";
        public string Unit = "°C";
        /// <summary>
        /// Target temperature, written by SetTemperature and compared with readings in GetStatus.
        /// </summary>
        public double Temperature = 10.0d;
        /// <summary>
        /// Overwritten by SearchControllers when the rate limit query does not throw.
        /// </summary>
        public double RateMin = 1.0d;
        public double RateMax = 100.0d;
        /// <summary>
        /// Ramp rate sent to the device by Setup.
        /// </summary>
        public double Rate = 10.0d;
        /// <summary>
        /// When true, Setup sends no pump speed, so PumpSpeed matters only in manual mode.
        /// </summary>
        public bool PumpModeAuto = true;
        /// <summary>
        /// Filled by SearchControllers from the truncated cooling_speed limits.
        /// </summary>
        public int PumpSpeedMin = 0;
        public int PumpSpeedMax = 100;
        public int PumpSpeed = 10;
        /// <summary>
        /// This is the tolerance, in the unit given by Unit, that GetStatus uses for HoldingAtLimit.
        /// </summary>
        public double MaxDifference = 1;
    }



}
