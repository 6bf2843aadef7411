using System;
using System.Collections.Generic;
using System.Linq;
using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem;

namespace PeldaRa.Hardware.Cryostat
{
    /// <summary>
    /// Static helpers that gather cryostat controllers from all registered cryostat driver
    /// plug-ins.
    /// </summary>
    public class Cryostats
    {
        /// <summary>
        /// Runs a search on every driver. A driver's controllers are included only when its search
        /// reports a count above zero.
        /// </summary>
        public static List<CryostatBase> SearchControllers()
        {
            List<CryostatBase> cryostats = new List<CryostatBase>();
            foreach (DriverBase driver in PlugIns.PlugInsRegisteredDriversCryostat)
            {
                int count = driver.SearchControllers();
                if (count > 0)
                {
                    foreach (CryostatBase controller in driver.Cryostats)
                        cryostats.Add(controller);
                }
            }
            return cryostats;
        }

        /// <summary>
        /// Returns the controllers the drivers already hold, without searching.
        /// </summary>
        public static List<CryostatBase> GetControllers()
        {
            List<CryostatBase> cryostats = new List<CryostatBase>();
            foreach (DriverBase driver in PlugIns.PlugInsRegisteredDriversCryostat)
            {
                foreach (CryostatBase controller in driver.Cryostats)
                {
                    cryostats.Add(controller);
                }
            }
            return cryostats;
        }

        public static List<CryostatBase> GetAvailableControllers()
        {
            List<CryostatBase> cryostats = new List<CryostatBase>();
            foreach (DriverBase driver in PlugIns.PlugInsRegisteredDriversCryostat)
            {
                foreach (CryostatBase controller in driver.GetAvailableControllers())
                {
                    cryostats.Add(controller);
                }
            }
            return cryostats;
        }

        /// <summary>
        /// Finds the driver by DriverName and uses only the first match. Returns false when no
        /// registered driver has that name.
        /// </summary>
        public static bool RemoveController(CryostatBase controller)
        {
            List<DriverBase> driverList = PlugIns.PlugInsRegisteredDriversCryostat.Where(d => d.DriverName == controller.DriverName).ToList();
            if (driverList.Count == 0)
                return false;
            return driverList[0].RemoveController(controller.GUID.ToString());
        }
    }

    /// <summary>
    /// Default driver with no controllers: Open and Close return false, RemoveController returns
    /// true. Plug-ins override these members.
    /// </summary>
    public class DriverBase
    {
        [Newtonsoft.Json.JsonIgnoreAttribute]
        public IApplication Application
        {
            get
            {
                return Global.application;
            }
        }

        /// <summary>
        /// RemoveController on Cryostats picks the first driver with a matching name, so plug-ins
        /// sharing a name resolve to one driver.
        /// </summary>
        public virtual string DriverName
        {
            get { return "Name"; }
        }
        public virtual string Description
        {
            get { return "Driver"; }
        }
        public List<CryostatBase> Cryostats
        {
            get { return cryostats; }
        }

        public bool IsOpen { get; set; }
        public virtual bool Open()
        {
            return false;
        }
        public virtual bool Close()
        {
            return false;
        }
        public virtual List<CryostatBase> GetAvailableControllers()
        {
            return new List<CryostatBase>();
        }
        public virtual int SearchControllers()
        {
            return 0;
        }
        public virtual bool RemoveController(string id)
        {
            return true;
        }
        /// <summary>
        /// Returns the first stage with that ControllerName, or null.
        /// </summary>
        public CryostatBase StageByControllerName(string name)
        {
            foreach (CryostatBase stage in Cryostats)
            {
                if (stage.ControllerName == name)
                    return stage;
            }
            return null;
        }

        private List<CryostatBase> cryostats = new List<CryostatBase>();
    }

    /// <summary>
    /// Hardware Class defining the use of a neutral Cryostat.         
    /// </summary>
    public class CryostatBase
    {
        /// <summary>
        /// Defines a Event, which is raised if the cryostat is set to the Lock mode
        /// </summary>
        public event VoidDelegate OnStageIsLocked;
        /// <summary>
        /// Defines a Event, which is raised if the cryostat is set to the Unlock mode
        /// </summary>
        public event VoidDelegate OnStageIsUnLocked;
        /// <summary>
        /// Defines a Event, which is raised if the cryostat changes the temperature
        /// </summary>
        public event StateChangedEventHandler OnTemperatureChanged;

        /// <summary>
        /// The polling thread started by StartThread. threadLoop keeps ThreadWorker running until
        /// StopThread clears it.
        /// </summary>
        private System.Threading.Thread thread = null;
        private bool threadLoop = false;

        /// <summary>
        /// Unique GUID
        /// </summary>
        public Guid GUID = Guid.Empty;
        /// <summary>
        /// Name
        /// </summary>
        public string DriverName = "";
        /// <summary>
        /// Indicates if the cryostat is locked or not
        /// </summary>
        public bool IsLocked = false;

        /// <summary>
        /// Default Constructor
        /// </summary>
        public CryostatBase()
        {
        }

        /// <summary>
        /// Returns the "Model" of the cryostat as string
        /// </summary>
        public virtual string Model { get { return "Model"; } }
        /// <summary>
        /// Returns the Serialnumber of the cryostat as string
        /// </summary>
        public virtual string Serialnumber { get { return "serial"; } }
        /// <summary>
        /// Returns the Name
        /// </summary>
        public virtual string Name { get { return "name"; } }
        /// <summary>
        /// Return the settings control/form for this cryostat
        /// </summary>
        public virtual SettingsUIBase SettingsControl { get { return null; } }
        /// <summary>
        /// Returns the Manufacturer
        /// </summary>
        public virtual string Manufacturer { get { return "Manufacturer"; } }
        /// <summary>
        /// Returns the Controller Name
        /// </summary>
        public virtual string ControllerName { get { return "Name"; } }
        /// <summary>
        /// Returns the temperature Unit
        /// </summary>
        public virtual string Unit { get { return "°C"; } }

        public bool IsDemoMode { get; set; }
        public bool IsOpen { get; set; }

        /// <summary>
        /// Called the first time to initialise the cryostat
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public virtual bool Init(Guid id)
        {
            GUID = id;
            return true;
        }
        /// <summary>
        /// Opens the communication the the cryostat
        /// </summary>
        /// <returns></returns>
        public virtual bool Open()
        {
            return true;
        }
        /// <summary>
        /// Closes the communication the the cryostat
        /// </summary>
        /// <returns></returns>
        public virtual bool Close()
        {
            return true;
        }
        /// <summary>
        /// Loads the setting for the cryostat device
        /// </summary>
        /// <returns></returns>
        public virtual bool LoadSettings()
        {
            return true;
        }
        /// <summary>
        /// Presents the user with the Setup Dialog box for inputing settings for the device.
        /// </summary>
        /// <returns></returns>
        public virtual bool Setup()
        {
            return true;
        }
        public virtual bool SaveSettings()
        {
            return true;
        }

        public virtual void WriteXml(System.Xml.XmlTextWriter xmlOut)
        {
            xmlOut.WriteStartElement("Cryostat");

            xmlOut.WriteAttributeString("GUID", GUID.ToString());
            xmlOut.WriteAttributeString("DriverName", DriverName);
            xmlOut.WriteAttributeString("Model", Model);
            xmlOut.WriteAttributeString("Serialnumber", Serialnumber);

            xmlOut.WriteEndElement();
        }
        public virtual void ReadXml(System.Xml.XmlTextReader xmlIn)
        {
            string id = PeldaRa.Library.Tools.XML.GetAttribute(xmlIn, "GUID", "");
            if (id == "")
                GUID = Guid.NewGuid();
            else
                GUID = new Guid(id);
        }

        /// <summary>
        /// Stops the cryostat
        /// </summary>
        /// <returns></returns>
        public virtual bool Stop()
        {
            return true;
        }

        /// <summary>
        /// Sets the new temperature for the cryostat
        /// </summary>
        /// <param name="temperature"></param>
        /// <returns></returns>
        public virtual bool SetTemperature(double temperature)
        {
            return true;
        }
        /// <summary>
        /// Returns the temperature
        /// </summary>
        /// <returns></returns>
        public virtual double GetTemperature()
        {
            return 0;
        }
        /// <summary>
        /// Returns the Status of the cryostat
        /// </summary>
        /// <returns></returns>
        public virtual CryostatStatus GetStatus()
        {
            return CryostatStatus.None;
        }
        /// <summary>
        /// Locks the cryostat setting a value and disabling edit in the synchronious UI 
        /// </summary>
        public void LockCryostat()
        {
            // Polling stops before IsLocked is set and the event is raised, so no temperature poll
            // runs while locked.
            StopThread();
            IsLocked = true;
            if (OnStageIsLocked != null)
                OnStageIsLocked();
        }
        /// <summary>
        /// Unlocks the cryostat and synchroniouze edit in the synchronious UI
        /// </summary>
        public void UnlockCryostat()
        {
            // Polling restarts before IsLocked is cleared and the unlock event is raised.
            StartThread();
            IsLocked = false;
            if (OnStageIsUnLocked != null)
                OnStageIsUnLocked();
        }

        public void SetMessage(string message)
        {
            // Requires Global.application to be set.
            Global.application.UserInterface.AddMessage(this.ControllerName, message, "Cryostat");
        }

        /// <summary>
        /// Message if the temperature changed
        /// </summary>
        public void TemperatureChanged()
        {
            double temperature = GetTemperature();
        }

        /// <summary>
        /// Returns true if a thread is already running. A new lowest-priority thread is started
        /// when there is none, it has ended, or it is in WaitSleepJoin. Any other state returns
        /// false.
        /// </summary>
        public bool StartThread()
        {
            if (thread != null && thread.IsAlive && thread.ThreadState == System.Threading.ThreadState.Running)
                return true;
            else if (thread == null || !thread.IsAlive || thread.ThreadState == System.Threading.ThreadState.WaitSleepJoin)
            {
                thread = new System.Threading.Thread(ThreadWorker);
                thread.Priority = System.Threading.ThreadPriority.Lowest;
                thread.Start();
                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// Clears the loop flag, aborts the thread, then waits for it to end while pumping UI
        /// events so the interface keeps responding.
        /// </summary>
        public void StopThread()
        {
            threadLoop = false;
            if (thread != null)
                thread.Abort();
            while (thread != null && thread.IsAlive)
            {
                // wait for thread shut down, but let gui react
                Global.application.DoEvents(false);
            }
            thread = null;
        }

        /// <summary>
        /// Calls TemperatureChanged repeatedly with no delay until threadLoop is cleared. Only when
        /// the OS major version is below 6 does it pump UI events in each pass.
        /// </summary>
        private void ThreadWorker(object onlyOnce)
        {
            threadLoop = true;
            while (threadLoop)
            {
                if (Global.OperatingSystem.Version.Major < 6)
                    Global.application.DoEvents(false);
                TemperatureChanged();
            }
        }

        /// <summary>
        /// An empty string returns null. Any other string that is not a GUID throws from the Guid
        /// constructor.
        /// </summary>
        public static CryostatBase ByID(string id)
        {
            if (id == "")
                return null;
            else
                return ByID(new Guid(id));
        }

        public static CryostatBase ByID(System.Guid id)
        {
            foreach (CryostatBase cryostatBase in Global.Hardware.Cryostats)
            {
                if (cryostatBase.GUID == id)
                    return cryostatBase;
            }
            return null;
        }

    }
    /// <summary>
    /// Cryostat State Change EventArgs
    /// </summary>
    public class StateChangedArgs : EventArgs
    {
        /// <summary>
        /// Contains the new state of the currently regarded cryostat
        /// </summary>
        public CryostatStatus state;
        /// <summary>
        /// Contructor
        /// </summary>
        /// <param name="state"></param>
        public StateChangedArgs(CryostatStatus state)
        {
            this.state = state;
        }
    }

    /// <summary>
    /// Base for cryostat settings panels. InitialWidth and InitialHeight default to 0.
    /// </summary>
    public class SettingsUIBase : System.Windows.Controls.UserControl
    {
        public IApplication Application
        {
            get
            {
                return Global.application;
            }
        }

        public virtual bool IsAcquisitionActive { get; set; }

        #region Methods
        public virtual bool Init(CryostatBase cryostat)
        {
            return true;
        }
        public virtual void Exit()
        {
        }
        public virtual void SaveSettings()
        {
        }
        #endregion

        #region Public Member

        public double InitialWidth
        {
            get { return initialWidth; }
            set { initialWidth = value; }
        }
        public double InitialHeight
        {
            get { return initialHeight; }
            set { initialHeight = value; }
        }

        private double initialWidth = 0;
        private double initialHeight = 0;

        #endregion
    }
}
