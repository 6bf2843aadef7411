/*
 * Holds the instrument's configured hardware as typed lists and moves it between three places: an
 * XML hardware section, live discovery through registered driver plug-ins and serial ports, and
 * configuration files under the settings folder with dated backups. WriteXml emits the sections in
 * a fixed order, and ReadXml depends on that order because its loop stops after Microscopes and
 * the Cryostats that follow. The Readout methods append only devices not yet present, matched by
 * port or by name, so they can run after a configuration has been loaded. The static file methods
 * build every path from GetFilePath or GetBackupPath plus an extension, and publish loaded results
 * through Global.Hardware and Global.SetupFile.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using System.Xml;
using PeldaRa.Library.Tools;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Library.PlugInSystem.MotorizedStage;
using PeldaRa.Hardware.Detector;
using System.Drawing;
using PeldaRa.Library.IO.SerialPort;
using PeldaRa.Document;
using PeldaRa.Hardware.Spectrometer;
using PeldaRa.Hardware.Setup;
using BRARARIO.Hardware.PowerBoard;
using System.IO;
using File = System.IO.File;
using Color = System.Windows.Media.Color;
using PeldaRa.Hardware.Microscope;
using Port = PeldaRa.Library.IO.SerialPort.Port;
using PeldaRa.Hardware.ArduinoHardware;
using PeldaRa.Library;
using System.Linq;
using SinglePointDetector = PeldaRa.Hardware.SinglePointDetector.SinglePointDetector;
using PeldaRa.Hardware.Cryostat;
using System.Windows.Media;

namespace PeldaRa.Hardware
{
    /// <summary>
    /// The lists start empty rather than null, but the public setters let callers replace them
    /// wholesale, including with null; only the first four sections of WriteXml write a null list
    /// as Count 0.
    /// </summary>
    public class Hardware
    {
        /// <summary>
        /// Null until Init runs; each call to Init replaces it with a new Boards collection built
        /// from a fresh scan.
        /// </summary>
        public BRARARIO.Hardware.PowerBoard.Boards PowerBoards;
        
        private List<Spectrometer.Spectrometer> spectrometers = new List<Spectrometer.Spectrometer>();
        /// <summary>
        /// Filled by ReadXml from the Spectrometers section and by ReadoutSpectrometers, which
        /// treats ComPortSpec as the key that decides whether a found device is already known.
        /// </summary>
        public List<Spectrometer.Spectrometer> Spectrometers { get { return spectrometers; } set { spectrometers = value; } }

        private List<DetectorBase> detectors = new List<DetectorBase>();
        /// <summary>
        /// Receives items from both the older Cameras section and the Detectors section in ReadXml,
        /// plus new finds from ReadoutDetectors, which matches existing entries by Name.
        /// </summary>
        public List<DetectorBase> Detectors { get { return detectors; } set { detectors = value; } }

        private List<SinglePointDetector.SinglePointDetector> singlePointDetectors = new List<SinglePointDetector.SinglePointDetector>();
        public List<SinglePointDetector.SinglePointDetector> SinglePointDetectors { get { return singlePointDetectors; } set { singlePointDetectors = value; } }

        private List<LightSource.LightSource> lightSources = new List<LightSource.LightSource>();
        public List<LightSource.LightSource> LightSources { get { return lightSources; } set { lightSources = value; } }

        private List<ArduinoHardware.ArduinoHardware> arduinoHardware = new List<ArduinoHardware.ArduinoHardware>();
        /// <summary>
        /// Holds typed controller objects (MirrorControl, MotorControl, MotorControlV5,
        /// MultiControl, AlignmentControl) chosen from the model string the board reports;
        /// ReadoutArduinoHardware uses ComPort as the key to skip ports already known.
        /// </summary>
        public List<ArduinoHardware.ArduinoHardware> ArduinoHardware { get { return arduinoHardware; } set { arduinoHardware = value; } }

        private List<Microscope.Microscope> microscopes = new List<Microscope.Microscope>();
        /// <summary>
        /// ReadXml clears this list before filling it from a Microscopes section with a positive
        /// Count or from a single Microscope element, so file contents replace the list rather than
        /// extend it.
        /// </summary>
        public List<Microscope.Microscope> Microscopes { get { return microscopes; } set { microscopes = value; } }

        private List<Additional> additionals = new List<Additional>();
        public List<Additional> Additionals { get { return additionals; } set { additionals = value; } }

        private List<StageBase> motorizedStages = new List<StageBase>();
        /// <summary>
        /// Searched by exact Name in GetMotorizedStageByName, which returns the first stage in list
        /// order.
        /// </summary>
        public List<StageBase> MotorizedStages { get { return motorizedStages; } set { motorizedStages = value; } }

        private List<CryostatBase> cryostats = new List<CryostatBase>();
        public List<CryostatBase> Cryostats{ get { return cryostats; } set { cryostats = value; } }

        /// <summary>
        /// Set by ReadXml from the Version attribute of the Hardware element, with 1 when the
        /// attribute is missing; WriteXml never writes this field and always writes the literal 2.
        /// </summary>
        public int Version = 1;                
        public Objective SelectedObjective = null;
        public ComboBox ControlSelectedObjective = null;

        /// <summary>
        /// Raised only through ObjectiveIsChanged; assigning the public SelectedObjective or
        /// ControlSelectedObjective fields does not raise it.
        /// </summary>
        public event RoutedEventHandler SelectedObjectiveChanged;
        /// <summary>
        /// Stays false until Init finds at least one power board connection.
        /// </summary>
        public bool IsPowerBoardAvailable = false;

        /// <summary>
        /// Every new instance runs Initialize on every registered spectrometer driver again, so
        /// creating a Hardware object has plug-in side effects even when it is only used to hold
        /// data read from a file.
        /// </summary>
        public Hardware()
        {
            InitializeSpectrometerDrivers();
        }

        /// <summary>
        /// Initializes every registered spectrometer driver.
        /// </summary>
        public static void InitializeSpectrometerDrivers()
        {
            // Startup Spectrometer PlugIns
            foreach (ISpectrometerDriver driver in PlugIns.PlugInsRegisteredDriversSpectrometers)
            {
                // An exception from one driver leaves the loop, so drivers later in the registry
                // are then not initialized and the exception reaches the caller, including the
                // constructor.
                driver.Initialize();
            }
        }

        /// <summary>
        /// Deletes the power board log first, so every Init starts a new log, then builds and scans
        /// a new Boards collection; the second ReadoutBoards argument is the startup setting for
        /// searching USB devices. Global.application must already exist, because that setting is
        /// read through it.
        /// </summary>
        public void Init()
        {
            BRARARIO.Hardware.PowerBoard.Logfile.RemoveFile();
            PowerBoards = new Boards();
            PowerBoards.ReadoutBoards(true, Global.application.ApplicationSettings.Settings.Startup.StartupHardwareSearchForUSBDevices);
            // PowerBoards was just assigned, so in practice availability depends only on
            // Connections holding at least one entry after the scan.
            IsPowerBoardAvailable = PowerBoards != null && PowerBoards.Connections.Count > 0;
        }

        #region Event
        /// <summary>
        /// Subscribers receive this Hardware as sender and null event arguments, so they must read
        /// the current choice from SelectedObjective themselves; with no subscribers nothing
        /// happens.
        /// </summary>
        public void ObjectiveIsChanged()
        {
            SelectedObjectiveChanged?.Invoke(this, null);                      
        }
        #endregion

        #region XML methods
        /// <summary>
        /// Writes one Hardware element whose child sections appear in a fixed order, each carrying
        /// a Count attribute followed by the items serialized by their own WriteXml. Returns true
        /// after the closing tag. Any exception from a section or an item is swallowed and false is
        /// returned, leaving the writer wherever it stopped, possibly inside an open element.
        /// </summary>
        public bool WriteXml(XmlTextWriter xmlOut)
		{
		    try
		    {
                xmlOut.WriteStartElement("Hardware");
                // The version written is the literal 2, independent of the Version field that
                // ReadXml fills.
                xmlOut.WriteAttributeString("Version", "2");

                #region Spectrometers
                xmlOut.WriteStartElement("Spectrometers");

                // A null list and an empty list both produce Count 0 with no children; ReadXml
                // then reads no items for that section and moves straight on.
                if (Spectrometers == null)
                    xmlOut.WriteAttributeString("Count", "0");
                else
                {
                    xmlOut.WriteAttributeString("Count", Spectrometers.Count.ToString());
                    foreach (Spectrometer.Spectrometer spect in Spectrometers)
                    {
                        spect.WriteXml(xmlOut);
                    }
                }

                xmlOut.WriteEndElement();
                #endregion

                #region Detectors
                xmlOut.WriteStartElement("Detectors");

                if (Detectors == null)
                    xmlOut.WriteAttributeString("Count", "0");
                else
                {
                    xmlOut.WriteAttributeString("Count", Detectors.Count.ToString());
                    foreach (DetectorBase detect in Detectors)
                    {
                        detect.WriteXml(xmlOut);
                    }
                }

                xmlOut.WriteEndElement();
                #endregion

                #region SinglePointDetectors
                xmlOut.WriteStartElement("SinglePointDetectors");

                if (SinglePointDetectors == null)
                    xmlOut.WriteAttributeString("Count", "0");
                else
                {
                    xmlOut.WriteAttributeString("Count", SinglePointDetectors.Count.ToString());
                    foreach (SinglePointDetector.SinglePointDetector spDetect in SinglePointDetectors)
                    {
                        spDetect.WriteXml(xmlOut);
                    }
                }

                xmlOut.WriteEndElement();
                #endregion

                #region LightSources
                xmlOut.WriteStartElement("LightSources");

                if (LightSources == null)
                    xmlOut.WriteAttributeString("Count", "0");
                else
                {
                    xmlOut.WriteAttributeString("Count", LightSources.Count.ToString());
                    foreach (LightSource.LightSource lightSource in LightSources)
                    {
                        lightSource.WriteXml(xmlOut);
                    }
                }

                xmlOut.WriteEndElement();
                #endregion

                #region ArduinoHardware
                xmlOut.WriteStartElement("ArduinoHardware");
                // From this section on the lists are used without a null check; a null list throws
                // inside the try, and WriteXml then returns false with the output incomplete.
                xmlOut.WriteAttributeString("Count", this.ArduinoHardware.Count.ToString());
                    
                foreach (ArduinoHardware.ArduinoHardware hardware in this.ArduinoHardware)
                {
                    hardware.WriteXml(xmlOut);
                }

                xmlOut.WriteEndElement();
                #endregion

                #region Additionals
                xmlOut.WriteStartElement("Additionals");
                xmlOut.WriteAttributeString("Count", Additionals.Count.ToString());

                foreach (Additional additional in Additionals)
                {
                    additional.WriteXml(xmlOut);
                }

                xmlOut.WriteEndElement();
                #endregion

                #region MotorsMotorizedStages
                xmlOut.WriteStartElement("MotorizedStages");
                xmlOut.WriteAttributeString("Count", MotorizedStages.Count.ToString());

                foreach (StageBase stage in MotorizedStages)
                {
                    stage.WriteXml(xmlOut);
                }

                xmlOut.WriteEndElement();
                #endregion

                #region Microscopes
                // Microscopes and then Cryostats must stay the last two sections: ReadXml ends its
                // loop after Microscopes and reaches Cryostats only as the next sibling element.
                xmlOut.WriteStartElement("Microscopes");
                xmlOut.WriteAttributeString("Count", Microscopes.Count.ToString());                
                foreach (Microscope.Microscope microscope in Microscopes)
                {
                    microscope.WriteXml(xmlOut);
                }
                xmlOut.WriteEndElement();
                #endregion

                #region Cryostats
                xmlOut.WriteStartElement("Cryostats");
                xmlOut.WriteAttributeString("Count", Cryostats.Count.ToString());
                foreach (CryostatBase cryostat in Cryostats)
                {
                    cryostat.WriteXml(xmlOut);
                }
                xmlOut.WriteEndElement();
                #endregion

                // Closes the Hardware element opened at the start; each section above closed its
                // own element, so the nesting balances only when no exception occurred.
                xmlOut.WriteEndElement();              

                return true;
		    }
		    catch (Exception ex)
		    {
		        string errorMessage = ex.Message;
		        return false;
		    }
		}

        /// <summary>
        /// Expects the reader on the Hardware element: it reads Version there, steps to the first
        /// section and dispatches on each element name. Each list section reads Count, steps onto
        /// that many child elements, lets a new object read each one and then moves to the
        /// section's end tag. Items are appended to the existing lists, except microscopes, which
        /// are replaced. With Count 0 the reader stays on the section element and the loop
        /// condition advances to the next one.
        /// </summary>
        public void ReadXml(XmlTextReader xmlIn)
		{
		    // Shared by all sections; every case overwrites it from its own Count attribute before
		    // using it.
		    int count = 0;
		    // Setting repeatRead to true ends the do-while after the current case; the loop
		    // continues only while it stays false and MoveToNextElement finds another element.
		    bool repeatRead = false;
		    Version = (int)XML.ConvertFromString(typeof(int), XML.GetAttribute(xmlIn, "Version", "1"));
            XML.MoveToNextElement(xmlIn);

            // The loop ends after the first Microscopes (and the Cryostats that follow it),
            // Microscope or unrecognized element, or when no next element exists. A section
            // written after that point is not read by this loop.
            do
		    {
                switch (xmlIn.Name)
                {
                    case "Spectrometers":
                        // Example: with Count 3 the inner loop advances three times, each time
                        // onto the next item element, before MoveToEndElement moves to the end tag
                        // of Spectrometers.
                        count = (int) XML.ConvertFromString(typeof (int), XML.GetAttribute(xmlIn, "Count", "0"));
                        if (count > 0)
                        {
                            for (int k = 0; k < count; k++)
                            {
                                XML.MoveToNextElement(xmlIn);
                                Spectrometer.Spectrometer spect = new Spectrometer.Spectrometer();
                                spect.ReadXml(xmlIn);
                                spectrometers.Add(spect);
                            }
                            XML.MoveToEndElement(xmlIn, "Spectrometers");
                        }
                        break;

                    // Older layout in which each camera kept its settings as attributes, so each
                    // DetectorBase is filled here field by field instead of through its own
                    // ReadXml, and lands in the same Detectors list as the newer section.
                    case "Cameras":
                        count = (int) XML.ConvertFromString(typeof (int), XML.GetAttribute(xmlIn, "Count", "0"));
                        if (count > 0)
                        {
                            for (int k = 0; k < count; k++)
                            {
                                XML.MoveToNextElement(xmlIn);
                                DetectorBase cam = new DetectorBase();
                                string guid = XML.GetAttribute(xmlIn, "GUID", "");
                                // A missing or empty GUID gets a freshly generated one, so every
                                // legacy entry still has an identity; a non-empty value that is
                                // not a valid GUID makes the Guid constructor throw a
                                // FormatException, which ReadXml does not catch.
                                if (guid == "")
                                    cam.GUID = Guid.NewGuid();
                                else
                                    cam.GUID = new Guid(guid);

                                cam.Name = XML.GetAttribute(xmlIn, "Name", "");
                                // Entries without a Driver attribute get the driver name given as
                                // the default here.
                                cam.DriverName = XML.GetAttribute(xmlIn, "Driver", "PvCam32 Driver");
                                cam.SerialNumber = XML.GetAttribute(xmlIn, "SerialNumber", "");
                                int sizeX = (int) XML.ConvertFromString(typeof (int), XML.GetAttribute(xmlIn, "XPixels", "0"));
                                int sizeY = (int) XML.ConvertFromString(typeof (int), XML.GetAttribute(xmlIn, "YPixels", "0"));
                                cam.Size = new System.Windows.Size(sizeX, sizeY);
                                // Missing pixel sizes become -1 on both axes, while missing pixel
                                // counts above became 0.
                                double pixelSizeX = XML.StringToDouble(
                                    XML.GetAttribute(xmlIn, "XPixelSize", "-1"));
                                double pixelSizeY = XML.StringToDouble(
                                    XML.GetAttribute(xmlIn, "YPixelSize", "-1"));
                                cam.PixelSize = new System.Windows.Size(pixelSizeX, pixelSizeY);
                                cam.OpenAtStartup = (bool) XML.ConvertFromString(typeof (bool),
                                    XML.GetAttribute(xmlIn, "OpenAtStartup", "False"));
                                Detectors.Add(cam);
                            }
                            XML.MoveToEndElement(xmlIn, "Cameras");
                        }
                        break;

                    case "Detectors":
                        count = (int) XML.ConvertFromString(typeof (int), XML.GetAttribute(xmlIn, "Count", "0"));
                        if (count > 0)
                        {
                            for (int k = 0; k < count; k++)
                            {
                                XML.MoveToNextElement(xmlIn);
                                DetectorBase detect = new DetectorBase();
                                detect.ReadXml(xmlIn);
                                Detectors.Add(detect);
                            }
                            XML.MoveToEndElement(xmlIn, "Detectors");
                        }
                        break;

                    case "SinglePointDetectors":
                        count = (int)XML.ConvertFromString(typeof(int), XML.GetAttribute(xmlIn, "Count", "0"));
                        if (count > 0)
                        {
                            for (int k = 0; k < count; k++)
                            {
                                XML.MoveToNextElement(xmlIn);
                                SinglePointDetector.SinglePointDetector spDetect = new SinglePointDetector.SinglePointDetector();
                                spDetect.ReadXml(xmlIn);
                                SinglePointDetectors.Add(spDetect);
                            }
                            XML.MoveToEndElement(xmlIn, "SinglePointDetectors");
                        }
                        break;

                    case "LightSources":
                        count = (int)XML.ConvertFromString(typeof(int), XML.GetAttribute(xmlIn, "Count", "0"));
                        if (count > 0)
                        {
                            for (int k = 0; k < count; k++)
                            {
                                XML.MoveToNextElement(xmlIn);
                                LightSource.LightSource lightSource = new LightSource.LightSource();
                                lightSource.ReadXml(xmlIn);
                                LightSources.Add(lightSource);
                            }
                            XML.MoveToEndElement(xmlIn, "LightSources");
                        }
                        break;

                    case "ArduinoHardware":
                        count = (int)XML.ConvertFromString(typeof(int), XML.GetAttribute(xmlIn, "Count", "0"));
                        if (count > 0)
                        {
                            for (int k = 0; k < count; k++)
                            {
                                XML.MoveToNextElement(xmlIn);
                                // The generic object reads the common fields first, and its Model
                                // picks the concrete class below; that class then reads from the
                                // reader as the first read left it, after which ComPort, Model and
                                // Serialnumber are copied over from the generic read.
                                ArduinoHardware.ArduinoHardware ardHardware = new ArduinoHardware.ArduinoHardware();
                                ardHardware.ReadXml(xmlIn);
                                // The model is compared in lower case, so for example
                                // Multi-Control and multi-control select the same branch.
                                switch (ardHardware.Model.ToLower())
                                {
                                    case "mirror-control":
                                        MirrorControl mirrorControl = new MirrorControl();
                                        mirrorControl.ReadXml(xmlIn);
                                        mirrorControl.ComPort = ardHardware.ComPort;
                                        mirrorControl.Model = ardHardware.Model;
                                        mirrorControl.Serialnumber = ardHardware.Serialnumber;
                                        this.ArduinoHardware.Add(mirrorControl);
                                        break;
                                    case "motor-control":
                                        MotorControl motorControl = new MotorControl();
                                        motorControl.ReadXml(xmlIn);
                                        motorControl.ComPort = ardHardware.ComPort;
                                        motorControl.Model = ardHardware.Model;
                                        motorControl.Serialnumber = ardHardware.Serialnumber;
                                        this.ArduinoHardware.Add(motorControl);
                                        // The controller is opened only when filter wheels are to
                                        // be moved at startup; a failure to open is logged, and
                                        // the object stays in the list either way.
                                        try
                                        {
                                            if (Global.application.ApplicationSettings.Settings.General.MoveFilterWheelsAtStartup)
                                                motorControl.Open();
                                        }
                                        catch (Exception ex)
                                        {
                                            Logfile.AddString("Error opening motor-control for filter movement at startup: " + ex.Message);
                                        }
                                        
                                        break;
                                    case "motor-control v5":
                                        MotorControlV5 motorControlV5 = new MotorControlV5();
                                        motorControlV5.ReadXml(xmlIn);
                                        motorControlV5.ComPort = ardHardware.ComPort;
                                        motorControlV5.Model = ardHardware.Model;
                                        motorControlV5.Serialnumber = ardHardware.Serialnumber;
                                        this.ArduinoHardware.Add(motorControlV5);

                                        break;
                                    // Both model strings create the same MultiControl class; the
                                    // Model copied below keeps the original string on the object.
                                    case "multi-control":
                                    case "multi-controlv4":
                                        MultiControl multiControl = new MultiControl();
                                        multiControl.ReadXml(xmlIn);
                                        multiControl.ComPort = ardHardware.ComPort;
                                        multiControl.Model = ardHardware.Model;
                                        multiControl.Serialnumber = ardHardware.Serialnumber;
                                        this.ArduinoHardware.Add(multiControl);

                                        try
                                        {
                                            // The application null check lets this branch run when
                                            // no application object exists; then the controller is
                                            // not opened here.
                                            if (Global.application != null &&
                                                Global.application.ApplicationSettings.Settings.General
                                                    .MoveFilterWheelsAtStartup)
                                                multiControl.Open();
                                        }
                                        catch (Exception ex)
                                        {
                                            Logfile.AddString("Error opening multi-control for filter movement at startup: " + ex.Message);
                                        }

                                        // Handle Multi-Control
                                        bool moveStartupPossible = false;
                                        // All motors are checked first, so the controller is
                                        // opened for homing only when at least one motor has
                                        // HomeAtStartup set.
                                        foreach (Motor motor in multiControl.motors)
                                        {
                                            if (motor.HomeAtStartup)
                                                moveStartupPossible = true;
                                        }

                                        if (moveStartupPossible)
                                        {
                                            // A failure here is logged, and the remaining sections
                                            // are still read.
                                            try
                                            {
                                                multiControl.Open();
                                                // Only the flagged motors are homed, in list order;
                                                // an exception from one motor skips the rest and
                                                // goes to the log through the catch below.
                                                foreach (Motor motor in multiControl.motors)
                                                {
                                                    if (motor.HomeAtStartup)
                                                        motor.Home();
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                Logfile.AddString("Error homing multi-control motors at startup: " + ex.Message);
                                            }
                                        }

                                        break;
                                    case "alignment-control":
                                        AlignmentControl alignment = new AlignmentControl();
                                        alignment.ReadXml(xmlIn);
                                        alignment.ComPort = ardHardware.ComPort;
                                        alignment.Model = ardHardware.Model;
                                        alignment.Serialnumber = ardHardware.Serialnumber;
                                        this.ArduinoHardware.Add(alignment);
                                        try
                                        {
                                            if (Global.application != null &&
                                                Global.application.ApplicationSettings.Settings.General
                                                    .MoveFilterWheelsAtStartup)
                                                alignment.Open();
                                        }
                                        catch (Exception ex)
                                        {
                                            Logfile.AddString("Error opening alignment-control for filter movement at startup: " + ex.Message);
                                        }

                                        // Handle Alignment-Mirror
                                        bool moveStartup = false;
                                        // Same pattern as the multi-control branch: a homing pass
                                        // runs only if at least one mirror motor has HomeAtStartup
                                        // set, and its failures are logged rather than thrown.
                                        foreach (Motor motor in alignment.motors)
                                        {
                                            if (motor.HomeAtStartup)
                                                moveStartup = true;
                                        }

                                        if (moveStartup)
                                        {
                                            try
                                            {
                                                alignment.Open();
                                                foreach (Motor motor in alignment.motors)
                                                {
                                                    if (motor.HomeAtStartup)
                                                        motor.Home();
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                Logfile.AddString("Error homing alignment-control motors at startup: " + ex.Message);
                                            }
                                        }

                                        break;
                                    // An unknown model is logged and no object is added; the count
                                    // loop still goes on to the next item.
                                    default:
                                        Logfile.AddString("Error open Hardware file: unknown Arduino type!!!");
                                        break;
                                }
                            }
                            XML.MoveToEndElement(xmlIn, "ArduinoHardware");
                        }
                        break;

                    case "Additionals":
                        count = (int) XML.ConvertFromString(typeof (int), XML.GetAttribute(xmlIn, "Count", "0"));
                        if (count > 0)
                        {
                            for (int k = 0; k < count; k++)
                            {
                                XML.MoveToNextElement(xmlIn);
                                Additional additional = new Additional();
                                additional.ReadXml(xmlIn);
                                additionals.Add(additional);
                            }
                            XML.MoveToEndElement(xmlIn, "Additionals");
                        }
                        break;               

                    case "MotorizedStages":
                        count = (int) XML.ConvertFromString(typeof (int), XML.GetAttribute(xmlIn, "Count", "0"));
                        if (count > 0)
                        {
                            for (int k = 0; k < count; k++)
                            {
                                XML.MoveToNextElement(xmlIn);
                                StageBase stage = new StageBase();
                                stage.ReadXml(xmlIn);
                                MotorizedStages.Add(stage);
                            }
                            XML.MoveToEndElement(xmlIn, "MotorizedStages");
                        }
                        break;

                    case "Microscopes":
                        count = (int) XML.ConvertFromString(typeof (int), XML.GetAttribute(xmlIn, "Count", "0"));
                        if (count > 0)
                        {
                            // Clearing happens only when Count is above 0; a Microscopes section
                            // with Count 0 leaves the microscopes already in the list unchanged.
                            microscopes.Clear();
                            for (int k = 0; k < count; k++)
                            {
                                XML.MoveToNextElement(xmlIn);
                                Microscope.Microscope microscope = new Microscope.Microscope();
                                microscope.ReadXml(xmlIn);
                                microscopes.Add(microscope);
                            }
                            XML.MoveToEndElement(xmlIn, "Microscopes");
                        }
                        // The loop ends after this case whether or not a Cryostats element
                        // follows.
                        repeatRead = true;
                        // Cryostats are written after Microscopes. Without them the reader stops
                        // on the end of "Hardware".
                        if (xmlIn.ReadToNextSibling("Cryostats"))
                            goto case "Cryostats";
                        break;

                    // Reached either directly by the loop or through the goto from Microscopes;
                    // after the goto, repeatRead is already true, so the loop ends once the
                    // cryostats are read.
                    case "Cryostats":
                        count = (int) XML.ConvertFromString(typeof (int), XML.GetAttribute(xmlIn, "Count", "0"));
                        if (count > 0)
                        {
                            for (int k = 0; k < count; k++)
                            {
                                XML.MoveToNextElement(xmlIn);
                                CryostatBase cryostat = new CryostatBase();
                                cryostat.ReadXml(xmlIn);
                                cryostats.Add(cryostat);
                            }
                            XML.MoveToEndElement(xmlIn, "Cryostats");
                        }
                        break;

                    // Older layout with one Microscope element and no Count: the list is replaced
                    // by that single microscope, which reads its own element, and the loop ends.
                    case "Microscope":
                        microscopes.Clear();
                        Microscope.Microscope microscope1 = new Microscope.Microscope();                        
                        microscope1.ReadXml(xmlIn);
                        microscopes.Add(microscope1);
                        repeatRead = true;
                        break;
                    default:
                        repeatRead = true;
                        break;
                }
		    } while (!repeatRead && XML.MoveToNextElement(xmlIn));
		}
        #endregion

        #region ReadoutSpectrometers
        /// <summary>
        /// For every registered driver, asks for the IDs of connected devices and builds a
        /// Spectrometer per ID, with the ID stored in ComPortSpec and a device object from the
        /// driver. Each one is opened, confirmed with CheckHardware, read out and closed. Only
        /// confirmed devices whose ComPortSpec is not yet in the list are added, so running it
        /// again adds no duplicates.
        /// </summary>
        public bool ReadoutSpectrometers()
        {
            // Never changed; this method returns false only from the catch block.
            bool ok = true;
            Spectrometer.Spectrometer spect = null;

            try
            {
                foreach (ISpectrometerDriver driver in PlugIns.PlugInsRegisteredDriversSpectrometers)
                {
                    List<string> deviceIDs = driver.GetConnectedDeviceIDs();

                    foreach(string deviceID in deviceIDs)
                    {
                        spect = new Spectrometer.Spectrometer();
                        spect.DriverName = driver.DriverName;
                        spect.ComPortSpec = deviceID;
                        spect.device = driver.CreateDevice();

                        // Open device
                        if (spect.Open() == false)
                        {
                            // A failed Open is reported to the user and that ID is skipped; the
                            // other IDs and drivers are still tried.
                            string message = "Spectrometer with port " + spect.ComPortSpec + " Open() failed";
                            Global.application.UserInterface.AddMessage(System.Drawing.SystemIcons.Error, message);
                            continue;
                        }

                        if (spect.CheckHardware())
                        {
                            // ReadoutHardware runs before Close, while the device is still open;
                            // the spectrometer is closed whether it is added or not.
                            spect.ReadoutHardware();
                            spect.Close();
                            bool add = true;
                            // Example: a device reported on an ID that a configured spectrometer
                            // already holds is read out and closed but discarded, and the existing
                            // entry stays as it was.
                            foreach (Spectrometer.Spectrometer s in this.spectrometers)
                            {
                                if (s.ComPortSpec == spect.ComPortSpec)
                                    add = false;
                            }
                            if (add)
                            {
                                spectrometers.Add(spect);
                            }
                        }
                        else
                            spect.Close();
                    }
                }

                return ok;
            }
            catch (Exception e)
            {                
                // Any exception stops the whole scan, including drivers not yet visited; only the
                // spectrometer being handled is closed, and the message, with the inner
                // exception's message on a new line when present, is shown in a message box.
                if (spect != null)
                    spect.Close();
                string errorMessage = e.Message;
                if (e.InnerException != null)
                    errorMessage += "\r\n" + e.InnerException.Message;
                MessageBox.Show(errorMessage);
                return false;
            }
        }                

        /// <summary>
        /// Exact, case-sensitive match on ComPortSpec; the first match in list order wins, and null
        /// means none matched.
        /// </summary>
        public Spectrometer.Spectrometer GetSpectrometerByComPort(string port)
        {
            foreach (Spectrometer.Spectrometer spect in spectrometers)
            {
                if (spect.ComPortSpec == port)
                    return spect;
            }
            return null;
        }

        public Spectrometer.Spectrometer GetSpectrometerByHardwareID(string id)
        {
            foreach (Spectrometer.Spectrometer spect in this.spectrometers)
            {
                // Matches when id contains the spectrometer's Serialnumber and ComPortSpec joined
                // by a semicolon; for example serial S1 on port COM4 matches any id containing
                // S1;COM4. Because this is a substring test, the first spectrometer in list order
                // whose pair appears anywhere in id is returned.
                if (id.Contains(spect.Serialnumber + ";" + spect.ComPortSpec))
                    return spect;
            }
            return null;
        }        
        #endregion

        public LightSource.LightSource GetLightSourceByName(string name)
        {
            // Delegates to the static lookup on LightSource; this instance's LightSources list is
            // not searched.
            return LightSource.LightSource.ByName(name);
        }

        #region ReadoutArduinoHardware
        /// <summary>
        /// Probes every serial port not already assigned to a known controller: a generic object
        /// opens the port to learn the model, then the matching typed controller is created, opened
        /// on the same port to read its own data, added and closed. Returns true when the scan
        /// finishes; the first exception stops the scan, closes the probe object, logs the message
        /// and returns false.
        /// </summary>
        public bool ReadoutArduinoHardware()
        {
            ArduinoHardware.ArduinoHardware ardHardware = null;
            try
            {
                string[] ports = Port.GetPortNames();

                foreach (string port in ports)
                {
                    bool find = false;
                    foreach (ArduinoHardware.ArduinoHardware hardware in arduinoHardware)
                    {
                        // Ports are compared with the stored ComPort by exact string, so a port
                        // held by any known controller is never probed again.
                        if (hardware.ComPort == port)
                            find = true;
                    }

                    if (!find)
                    {
                        ardHardware = new ArduinoHardware.ArduinoHardware();
                        ardHardware.ComPort = port;

                        // When the generic open fails, the probe is closed and the port is skipped
                        // without an entry.
                        if (ardHardware.Open(port, true))
                        {
                            switch (ardHardware.Model.ToLower())
                            {
                                // A mirror controller is not reopened: its fields, Version
                                // included, are copied from the probe before the probe is closed.
                                case "mirror-control":
                                    MirrorControl mirrorControl = new MirrorControl();
                                    mirrorControl.ComPort = ardHardware.ComPort;
                                    mirrorControl.Model = ardHardware.Model;
                                    mirrorControl.Serialnumber = ardHardware.Serialnumber;
                                    mirrorControl.Version = ardHardware.Version;
                                    arduinoHardware.Add(mirrorControl);
                                    ardHardware.Close();
                                    break;
                                case "motor-control":
                                    // The probe is closed before the typed controller opens the
                                    // same port, because a serial port can be held open by only
                                    // one handle at a time.
                                    ardHardware.Close();
                                    // Boards reporting version 6.1 are closed and not added by
                                    // this scan.
                                    if (ardHardware.Version != "6.1")
                                    {
                                        MotorControl motorControl = new MotorControl();
                                        motorControl.ComPort = ardHardware.ComPort;
                                        motorControl.Open();
                                        motorControl.Model = motorControl.Model;
                                        motorControl.Serialnumber = motorControl.Serialnumber;
                                        motorControl.Version = motorControl.Version;
                                        // This board type is treated as having exactly four
                                        // motors, indices 0 to 3, and each motor's Type is filled
                                        // from that motor's own GetType call.
                                        motorControl.motors[0].Type = motorControl.motors[0].GetType();
                                        motorControl.motors[1].Type = motorControl.motors[1].GetType();
                                        motorControl.motors[2].Type = motorControl.motors[2].GetType();
                                        motorControl.motors[3].Type = motorControl.motors[3].GetType();
                                        arduinoHardware.Add(motorControl);
                                        motorControl.Close();
                                    }
                                    break;
                                case "motor-control v5":
                                    ardHardware.Close();
                                    MotorControlV5 motorControlV5 = new MotorControlV5();
                                    motorControlV5.ComPort = ardHardware.ComPort;
                                    motorControlV5.Open();
                                    motorControlV5.Model = motorControlV5.Model;
                                    motorControlV5.Serialnumber = motorControlV5.Serialnumber;
                                    motorControlV5.Version = motorControlV5.Version;
                                    // Unlike the other controllers, the motor count here comes
                                    // from the board, so the Type loop covers indices 0 to
                                    // GetNumMotors() minus 1.
                                    int noOfMotors = motorControlV5.GetNumMotors();
                                    for (int i = 0; i < noOfMotors; i++)
                                    {
                                        motorControlV5.motors[i].Type = motorControlV5.motors[i].GetType();
                                    }
                                    arduinoHardware.Add(motorControlV5);
                                    motorControlV5.Close();
                                    break;
                                case "multi-control":
                                    ardHardware.Close();
                                    MultiControl multiControl = new MultiControl();
                                    multiControl.ComPort = ardHardware.ComPort;
                                    multiControl.Open();
                                    multiControl.Model = multiControl.Model;
                                    multiControl.Serialnumber = multiControl.Serialnumber;
                                    multiControl.Version = multiControl.Version;
                                    // Multi-control boards are treated as having six motors,
                                    // indices 0 to 5.
                                    multiControl.motors[0].Type = multiControl.motors[0].GetType();
                                    multiControl.motors[1].Type = multiControl.motors[1].GetType();
                                    multiControl.motors[2].Type = multiControl.motors[2].GetType();
                                    multiControl.motors[3].Type = multiControl.motors[3].GetType();
                                    multiControl.motors[4].Type = multiControl.motors[4].GetType();
                                    multiControl.motors[5].Type = multiControl.motors[5].GetType();
                                    arduinoHardware.Add(multiControl);
                                    multiControl.Close();
                                    break;
                                // Handled exactly like multi-control, with the same MultiControl
                                // class and the same six motors.
                                case "multi-controlv4":
                                    ardHardware.Close();
                                    MultiControl multiControlv4 = new MultiControl();
                                    multiControlv4.ComPort = ardHardware.ComPort;
                                    multiControlv4.Open();
                                    multiControlv4.Model = multiControlv4.Model;
                                    multiControlv4.Serialnumber = multiControlv4.Serialnumber;
                                    multiControlv4.Version = multiControlv4.Version;
                                    multiControlv4.motors[0].Type = multiControlv4.motors[0].GetType();
                                    multiControlv4.motors[1].Type = multiControlv4.motors[1].GetType();
                                    multiControlv4.motors[2].Type = multiControlv4.motors[2].GetType();
                                    multiControlv4.motors[3].Type = multiControlv4.motors[3].GetType();
                                    multiControlv4.motors[4].Type = multiControlv4.motors[4].GetType();
                                    multiControlv4.motors[5].Type = multiControlv4.motors[5].GetType();
                                    arduinoHardware.Add(multiControlv4);
                                    multiControlv4.Close();
                                    break;
                                case "alignment-control":
                                    ardHardware.Close();
                                    AlignmentControl alignment = new AlignmentControl();
                                    alignment.ComPort = ardHardware.ComPort;
                                    alignment.Open();
                                    alignment.Model = alignment.Model;
                                    alignment.Serialnumber = alignment.Serialnumber;
                                    alignment.Version = alignment.Version;
                                    // Alignment boards are treated as six motors forming three
                                    // mirrors with an X and a Y axis each; the fixed names set
                                    // here are what GetMotorByName later matches, and these motors
                                    // are kept out of the tools hardware menu.
                                    alignment.motors[0].Type = alignment.motors[0].GetType();                                    
                                    alignment.motors[0].Name = "Alignment-Mirror 1 - X";
                                    alignment.motors[0].ShowInToolsHardwareMenu = false;
                                    alignment.motors[1].Type = alignment.motors[1].GetType();
                                    alignment.motors[1].Name = "Alignment-Mirror 1 - Y";
                                    alignment.motors[1].ShowInToolsHardwareMenu = false;
                                    alignment.motors[2].Type = alignment.motors[2].GetType();
                                    alignment.motors[2].Name = "Alignment-Mirror 2 - X";
                                    alignment.motors[2].ShowInToolsHardwareMenu = false;
                                    alignment.motors[3].Type = alignment.motors[3].GetType();
                                    alignment.motors[3].Name = "Alignment-Mirror 2 - Y";
                                    alignment.motors[3].ShowInToolsHardwareMenu = false;
                                    alignment.motors[4].Type = alignment.motors[4].GetType();
                                    alignment.motors[4].Name = "Alignment-Mirror 3 - X";
                                    alignment.motors[4].ShowInToolsHardwareMenu = false;
                                    alignment.motors[5].Type = alignment.motors[5].GetType();
                                    alignment.motors[5].Name = "Alignment-Mirror 3 - Y";
                                    alignment.motors[5].ShowInToolsHardwareMenu = false;                                    
                                    arduinoHardware.Add(alignment);
                                    alignment.Close();
                                    break;
                            }
                        }
                        else
                        {
                            ardHardware.Close();
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                // Only the probe object is closed here; a typed controller that was open when the
                // exception hit is not closed by this block.
                if (ardHardware != null)
                    ardHardware.Close();
                string errorMessage = ex.Message;
                if (ex.InnerException != null)
                    errorMessage += "\r\n" + ex.InnerException.Message;
                Logfile.AddString("Error readout ArduinoHardware in Devices: " + errorMessage);
                return false;
            }
        }

        /// <summary>
        /// Searches only the motors of AlignmentControl and MultiControl entries, in list order,
        /// with an exact, case-sensitive name match; motors of other controller types are never
        /// returned, and null means none matched.
        /// </summary>
        public Motor GetMotorByName(string name)
        {
            foreach (ArduinoHardware.ArduinoHardware ard in arduinoHardware)
            {
                if (ard is AlignmentControl)
                {
                    AlignmentControl alignment = ard as AlignmentControl;

                    foreach (Motor motor in alignment.motors)
                    {
                        if (motor.Name == name)
                            return motor;
                    }
                }
                else if (ard is MultiControl)
                {
                    MultiControl multiControl = ard as MultiControl;
                    foreach (Motor motor in multiControl.motors)
                    {
                        if (motor.Name == name)
                            return motor;
                    }
                }
            }
            return null;
        }
        #endregion

        /// <summary>
        /// Exact, case-sensitive match on Name; the first stage in list order wins, and null means
        /// none matched.
        /// </summary>
        public StageBase GetMotorizedStageByName(string name)
        {
            foreach (StageBase stage in motorizedStages)
            {
                if (stage.Name == name)
                    return stage;
            }
            return null;
        }
        
        #region Save and read of hardware file
        /// <summary>
        /// Returns the base path without an extension; callers append .hardware, .setups or
        /// .assembly. Example: with active configuration lab the hardware file is SettingsPath
        /// followed by lab.hardware. Without an application object the base name is configuration.
        /// </summary>
        public static string GetFilePath()
        {
            if(Global.application == null)
                return Global.SettingsPath + "configuration";

            return Global.SettingsPath + Global.application.ApplicationSettings.Settings.ActiveConfiguration;
        }

        /// <summary>
        /// Same base name under the Backup subfolder; without an application object it returns the
        /// same path as GetFilePath, so a backup then lands next to the main file rather than in
        /// Backup.
        /// </summary>
        public static string GetBackupPath()
        {
            if(Global.application == null)
                return Global.SettingsPath + "configuration";

            return Global.SettingsPath + @"Backup\" + Global.application.ApplicationSettings.Settings.ActiveConfiguration;
        }

        /// <summary>
        /// Copies the current hardware file to the backup path with a suffix of year, two-digit
        /// month, two-digit day and the short time with colons and backslashes turned into
        /// underscores; for example month 3 is written as 03. Any failure, such as a missing source
        /// file or an existing target with the same name, is ignored silently.
        /// </summary>
        public static void BackupHardware()
        {
            try
            {
                DateTime date = DateTime.Now;
                File.Copy(Hardware.GetFilePath() + ".hardware", Hardware.GetBackupPath() + " " + date.Year + "_" + date.Month.ToString("#00") + "_" + date.Day.ToString("#00") + " " + DateTime.Now.ToShortTimeString().Replace(':', '_').Replace(@"\", "_") + ".hardware");
                //remove old files
                RemoveOldBackupFiles("*.hardware");
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Keeps at most 50 files matching the pattern in the Backup folder: the names are sorted
        /// and the first Count minus 50 of them are deleted. Example: 53 matching files give i = 3,
        /// so entries 0, 1 and 2 are removed. The limit covers all configurations in the folder
        /// together, and errors are ignored.
        /// </summary>
        public static void RemoveOldBackupFiles(string extension)
        {
            try
            {
                //remove old files
                string[] files = Directory.GetFiles(Global.SettingsPath + @"Backup\", extension);
                if (files.Length > 50)
                {
                    List<string> filesCollection = files.ToList();
                    filesCollection.Sort();

                    for (int i = filesCollection.Count - 50, j = 0; j < i; j++)
                    {
                        File.Delete(filesCollection[j]);
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Saves to the active configuration's .hardware file through the overload below.
        /// </summary>
        public static void SaveHardware()
        {
            Hardware.SaveHardware(Hardware.GetFilePath() + ".hardware");            
        }

        /// <summary>
        /// Always writes Global.application.Hardware, not any other instance, through a
        /// DocumentFile to filename; Global.application must be set.
        /// </summary>
        public static void SaveHardware(string filename)
        {
            DocumentFile document = new DocumentFile();
            document.Hardware = Global.application.Hardware;
            document.Save(filename, true, false);              
        }

        /// <summary>
        /// Migrates older file names first: hardware.tvf becomes hardware.xml, and hardware.xml
        /// becomes configuration.hardware with the active configuration switched to configuration.
        /// File.Move throws an IOException when the target exists, and that exception leaves this
        /// method. Afterwards the active configuration's .hardware file is loaded into
        /// Global.Hardware.
        /// </summary>
        public static bool ReadHardware()
        {
            if (File.Exists(Global.SettingsPath + "hardware.tvf"))
            {
                File.Move(Global.SettingsPath + "hardware.tvf", Global.SettingsPath + "hardware.xml");
            }

            if (File.Exists(Global.SettingsPath + "hardware.xml"))
            {
                File.Move(Global.SettingsPath + "hardware.xml", Global.SettingsPath + "configuration.hardware");
                if(Global.application != null)
                    Global.application.ApplicationSettings.Settings.ActiveConfiguration = "configuration";
            }

            // The order matters: the migration above can change ActiveConfiguration, which
            // GetFilePath reads here; the method returns true once the DocumentFile has been
            // constructed.
            DocumentFile file = new DocumentFile(Hardware.GetFilePath() + ".hardware");
            if (file != null)
            {
                Global.Hardware = file.Hardware;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same naming scheme as BackupHardware with the .setups extension, followed by pruning to
        /// 50 setup backups; every failure is ignored silently.
        /// </summary>
        public static void BackupSetups()
        {
            try
            {
                DateTime date = DateTime.Now;
                // Backup file
                string fromFile = Hardware.GetFilePath() + ".setups";
                string toFile = Hardware.GetBackupPath() + " " + date.Year + "_" +
                        date.Month.ToString("#00") + "_" +
                        date.Day.ToString("#00") + " " +
                        DateTime.Now.ToShortTimeString().Replace(':', '_').Replace(@"\", "_") +
                        ".setups";
                File.Copy(fromFile, toFile);

                //remove old files
                RemoveOldBackupFiles("*.setups");
            }
            catch (Exception ex)
            {

            }
        }

        public static void SaveSetups()
        {
            // Writes the setup file currently held in Global.SetupFile to the active
            // configuration's .setups file.
            Global.SetupFile.Save(Hardware.GetFilePath() + ".setups");
        }

        /// <summary>
        /// Migration follows ReadHardware, but each move runs only when the active configuration
        /// has no .setups or .assembly file yet; the targets are always named configuration.setups
        /// and configuration.assembly, and ActiveConfiguration is not changed here.
        /// </summary>
        public static bool ReadSetups()
        {
            if (File.Exists(Global.SettingsPath + "setups.tvf"))
            {
                File.Move(Global.SettingsPath + "setups.tvf", Global.SettingsPath + "setups.xml");
            }

            if (!File.Exists(Hardware.GetFilePath() + ".setups") && File.Exists(Global.SettingsPath + "setups.xml"))
            {
                File.Move(Global.SettingsPath + "setups.xml", Global.SettingsPath + "configuration.setups");
            }

            if (!File.Exists(Hardware.GetFilePath() + ".assembly") && File.Exists(Global.SettingsPath + "AssemblyDesign.xml"))
            {
                File.Move(Global.SettingsPath + "AssemblyDesign.xml", Global.SettingsPath + "configuration.assembly");
            }

            // The loaded setups go to Global.SetupFile; the .assembly file is only moved above,
            // not loaded here.
            SetupFile file = new SetupFile(Hardware.GetFilePath() + ".setups");

            if (file != null)
            {
                Global.SetupFile = file;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Copies the .assembly file with the same dated suffix; unlike the other two backups, no
        /// pruning follows, so assembly backups accumulate. Failures are ignored silently.
        /// </summary>
        public static void BackupAssembly()
        {
            try
            {// Backup file
                DateTime date = DateTime.Now;
                string fromFile = Hardware.GetFilePath() + ".assembly";
                string toFile = Hardware.GetBackupPath() + " " + date.Year + "_" +
                        date.Month.ToString("#00") + "_" +
                        date.Day.ToString("#00") + " " +
                        DateTime.Now.ToShortTimeString().Replace(':', '_').Replace(@"\", "_") +
                        ".assembly";
                File.Copy(fromFile, toFile);
            }
            catch (Exception ex)
            {

            }
        }
        #endregion

        #region Handle detectors
        /// <summary>
        /// Returns whatever the plug-in registry exposes for detector drivers, with no filtering.
        /// </summary>
        public List<DetectorDriverBase> GetCameraDrivers()
        {
            return PlugIns.PlugInsRegisteredDriversDetector;
        }

        /// <summary>
        /// Collects each detector driver's current Detectors list without calling SearchDetectors,
        /// so it returns whatever the drivers last found. On an exception it reports to the user
        /// interface when an application exists and returns null rather than an empty list, so
        /// callers must check for null.
        /// </summary>
        public List<DetectorBase> GetConnectedDetectors()
        {
            try
            {
                List<DetectorBase> cams = new List<DetectorBase>();
                List<DetectorDriverBase> drivers = GetCameraDrivers();
                foreach (DetectorDriverBase driver in drivers)
                {
                    if (driver.Detectors != null && driver.Detectors.Count > 0)
                    {
                        foreach (DetectorBase cam in driver.Detectors)
                        {
                            cams.Add(cam);
                        }
                    }
                }
                return cams;
            }
            catch (Exception ex)
            {
                if (Global.application != null)
                    Global.application.UserInterface.AddMessage(SystemIcons.Error,
                        "Camera - GetConnectedCameras failed", ex.Message, "GetConnectedCameras()");
                return null;
            }
        }

        /// <summary>
        /// Finds the configured detector by exact Name and, when its driver is available, returns
        /// the driver's own detector of that name instead of the configured object; without a
        /// driver the configured object is returned, and null means no configured detector has that
        /// name.
        /// </summary>
        public DetectorBase GetDetectorByName(string name)
        {
            foreach (DetectorBase cam in Detectors)
            {
                if (cam.Name == name)
                {
                    DetectorDriverBase driver = cam.GetDriver();
                    if (driver != null)
                    {
                        return driver.DetectorByName(name);
                    }
                    return cam;
                }                    
            }            
            return null;
        }

        /// <summary>
        /// Asks every registered detector driver to search, then merges its finds into Detectors by
        /// Name. A failure in one driver is reported and the next driver is still searched, so the
        /// method always returns true.
        /// </summary>
        public bool ReadoutDetectors()
        {            
            foreach (DetectorDriverBase driver in PlugIns.PlugInsRegisteredDriversDetector)
            {
                try
                {
                    driver.SearchDetectors();
                    foreach (DetectorBase cameraFound in driver.Detectors)
                    {
                        bool find = false;
                        foreach (DetectorBase camDev in Detectors)
                        {
                            if (camDev.Name == cameraFound.Name)
                            {
                                find = true;
                                // Existing entries keep their GUID, driver name and settings; only
                                // CanUseAsDemoCamera is refreshed from the new find.
                                camDev.CanUseAsDemoCamera = cameraFound.CanUseAsDemoCamera;
                            }
                        }
                        if (!find)
                        {
                            // A new find gets a fresh GUID and the name of the driver that found
                            // it, and the driver's object itself is added to the list.
                            cameraFound.GUID = Guid.NewGuid();
                            cameraFound.DriverName = driver.DriverName;
                            Detectors.Add(cameraFound);
                        }
                    }
                }
                catch (Exception ex)
                {
                    if (Global.application != null)
                        Global.application.UserInterface.AddMessage(SystemIcons.Error,
                            "Hardware - ReadoutDetectors() failed", ex.Message,
                            "Main-Application - " + driver.DriverName);
                }
            }
            return true;
        }
        #endregion

        #region Cryostat Related Methods
        /// <summary>
        /// Returns whatever the plug-in registry exposes for cryostat drivers, with no filtering.
        /// </summary>
        public List<Cryostat.DriverBase> GetCryostatDrivers()
        {
            return PlugIns.PlugInsRegisteredDriversCryostat;
        }
        #endregion
    }
}
