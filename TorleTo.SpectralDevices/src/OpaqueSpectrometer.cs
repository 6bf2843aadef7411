using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

using TorleTo.SupportServices.Logging;
using TorleTo.SupportServices.Threading;
using TorleTo.SpectralDevices.Core.Device;
using TorleTo.SpectralDevices.Core;

using TorleTo.Interop.Arc.Monochromator;

namespace TorleTo.SpectralDevices
{
    /// <summary>
    /// Represents an optical dispersive device.
    /// Spectrometer creation is allowed internally only. Create it through
    /// DeviceManager where it is verified against what is connected to your
    /// PC. Note this is a timed object.
    /// </summary>
    public class OpaqueSpectrometer : SpectralDevice
    {
        #region Constant Declarations
        #endregion

        #region Variable Declarations

        /// <summary>
        /// File name only; GetNoComDoc joins it to the directory of the cross process file, so the
        /// device file must sit beside that file.
        /// </summary>
        internal static string noComFile = "NoComDevices.xml";

        /// <summary>
        /// Nothing shown ever sets this, so CenterWave stays writable unless a subclass or loader
        /// changes it.
        /// </summary>
        private bool fixedCenterWave = false;
        /// <summary>
        /// Index into gratings, not a grating number; it starts at zero, so Grating is the first
        /// loaded grating until changed.
        /// </summary>
        private int currentGrating;

        List<ManualGrating> gratings = new List<ManualGrating>();

        /// <summary>
        /// Mutable backing lists for the read-only views built in the constructor; items added here
        /// show through those views.
        /// </summary>
        internal readonly Collection<OpticalPort> EntranceSlitList = new Collection<OpticalPort>();
        internal readonly Collection<OpticalPort> ExitSlitList = new Collection<OpticalPort>();

        private readonly ReadOnlyCollection<OpticalPort> availableEntranceSlitCollection;
        private readonly ReadOnlyCollection<OpticalPort> availableExitSlitCollection;

        /// <summary>
        /// Keyed by exact property name; GetProperty throws KeyNotFoundException for a name that
        /// was never set.
        /// </summary>
        internal Dictionary<string, double> SpecialProperties = new Dictionary<string, double>();

        // ----------------------------------------------------------------------
        /// <summary>
        /// Double value that expresses focal length
        /// </summary>
        // ----------------------------------------------------------------------
        public double FocalLength { get; set; }

        // ----------------------------------------------------------------------
        /// <summary>
        /// Double value that expresses gamma
        /// </summary>
        // ----------------------------------------------------------------------
        public double Gamma { get; set; }

        // ----------------------------------------------------------------------
        /// <summary>
        /// Double value that expresses detector angle
        /// </summary>
        // ----------------------------------------------------------------------
        public double DetectorAngle { get; set; }

        // ----------------------------------------------------------------------
        /// <summary>
        /// Double value that expresses CenterWave
        /// </summary>
        // ----------------------------------------------------------------------
        public double CenterWave
        {
            get { return centerWave; }
            set
            {
                // Guard keeps a fixed instrument from being moved to another center wavelength.
                if (fixedCenterWave == true) throw new InvalidOperationException("Center wave is fixed for this instrument");
                centerWave = value;
            }
        }
        private double centerWave;

        // ----------------------------------------------------------------------
        /// <summary>
        /// Double value that expresses an offset to be applied to all wavelengths 
        /// when going to a certain position
        /// </summary>
        // ----------------------------------------------------------------------
        public double Offset { get; set; }

        // ----------------------------------------------------------------------
        /// <summary>
        /// Double value that defines gAdjust
        /// </summary>
        // ----------------------------------------------------------------------
        public double GAdjust { get; set; }

        // ----------------------------------------------------------------------
        /// <summary>
        /// Integer value that expresses Current Grating
        /// </summary>
        // ----------------------------------------------------------------------
        public int CurrentGrating
        {
            get
            {
                return currentGrating;
            }
            set
            {
                // No range check here; an index outside gratings only fails later, when Grating is
                // read.
                currentGrating = value;
            }
        }
        // ----------------------------------------------------------------------
        /// <summary>
        /// Boolean value that returns true if the instrument has turret
        /// </summary>
        // ----------------------------------------------------------------------
        public bool AdjustableGrating { get; internal set; }

        // ----------------------------------------------------------------------
        /// <summary>
        /// Boolean value that returns true if the instrument adjusts focus
        /// </summary>
        // ----------------------------------------------------------------------
        public bool AdjustableFocus { get; internal set; }

        // ----------------------------------------------------------------------
        /// <summary>
        /// Boolean value that returns true if the instrument has exit mirror
        /// </summary>
        // ----------------------------------------------------------------------
        public bool AdjustableMirror { get; internal set; }

        // ----------------------------------------------------------------------
        /// <summary>
        /// Boolean value that returns true if the instrument has fixed CenterWava
        /// </summary>
        // ----------------------------------------------------------------------
        public bool FixedCenterWave
        {
            get { return fixedCenterWave; }
        }

        // ----------------------------------------------------------------------
        /// <summary>
        /// Boolean value that expresses SpecialOptics
        /// </summary>
        // ----------------------------------------------------------------------
        public bool SpecialOptics { get; internal set; }

        // ----------------------------------------------------------------------
        /// <summary>
        /// Integer value that expresses grating count
        /// </summary>
        // ----------------------------------------------------------------------
        public int GratingCount { get; internal set; }

        // ----------------------------------------------------------------------
        /// <summary>
        /// Spectrometer------ Get Special Properties. For Jobin Yvon only.
        /// </summary>
        /// <param name="propertyName">Property to get</param>
        /// <returns>Value of that property</returns>
        // ----------------------------------------------------------------------
        public double GetProperty(string propertyName)
        {
            // Throws KeyNotFoundException when the name is absent; there is no default value.
            return SpecialProperties[propertyName];
        }

        // ----------------------------------------------------------------------
        /// <summary>
        /// Spectrometer----- Set Special Properties. For Jobin Yvon only.
        /// </summary>
        /// <param name="propertyName">Property to set</param>
        /// <param name="value">New Value</param>
        // ----------------------------------------------------------------------
        public void SetProperty(string propertyName, double value)
        {
            // Adds the key when absent and overwrites it when present.
            SpecialProperties[propertyName] = value;
        }

        // ----------------------------------------------------------------------
        /// <summary>
        /// Gets the list of gratings available on this spectrometer
        /// </summary>
        // ----------------------------------------------------------------------
        public List<ManualGrating> Gratings
        {
            get { return gratings; }
        }

        // ----------------------------------------------------------------------
        /// <summary>
        /// Gets the grating currently installed and in use
        /// </summary>
        // ----------------------------------------------------------------------
        public ManualGrating Grating
        {
            // Throws ArgumentOutOfRangeException when no gratings were loaded or currentGrating is
            // past the end.
            get { return gratings[currentGrating]; }
        }
        #endregion

        #region Constructors
        // ----------------------------------------------------------------------
        /// <summary>
        /// Spectrometer Constructor 
        /// </summary>
        /// <param name="tag">spectrometer tag</param>
        /// <param name="threadDispatcher">spectorometer handle created in DeviceManger</param>
        /// <param name="isConnected">boolean value indicates spectrometer is connected</param>
        /// <param name="stayOpen">boolean value indicates the communication port stays open</param>
        /// <param name="skipXpUpdate">boolean value indicates the cross process update is skipped</param>
        /// <param name="devmgr"> instance of device manager, only one instance is allowed</param>
        // ----------------------------------------------------------------------
        internal OpaqueSpectrometer(Tag tag, SynchronizingDispatcher threadDispatcher, bool isConnected, bool stayOpen, bool skipXpUpdate, DeviceManager devmgr)
            : this(tag, threadDispatcher, isConnected, stayOpen, skipXpUpdate, devmgr, false)
        { }
        #endregion

        #region Destructors

        // ----------------------------------------------------------------------
        /// <summary>
        /// Main dispose method for getting rid of we want to get rid of.
        /// </summary>
        /// <param name="disposeUnmanaged"></param>
        // ----------------------------------------------------------------------
        public override void Dispose(bool disposeUnmanaged)
        {
            // The guard makes a second Dispose a no-op, so Close runs at most once.
            if (!isDisposed)
            {
                if (disposeUnmanaged && IsOpen)
                {
                    // Passing true makes CloseOpaqueSpectrometer run base.Close.
                    this.CloseOpaqueSpectrometer(true);
                }
            }
            // Set even when nothing was open, so later calls skip closing.
            isDisposed = true;
        }
        #endregion

        #region Properties

        // ----------------------------------------------------------------------
        /// <summary>
        /// Properties implemented internally only. Allow opaque files to 
        /// talk to spectrometer.
        /// </summary>
        // ----------------------------------------------------------------------
        internal List<ManualGrating> SetGratings
        {
            // Replaces the whole list reference; callers holding the old list from Gratings keep
            // seeing that old list.
            set { gratings = value; }
        }
        #endregion

        #region Methods
        // ----------------------------------------------------------------------
        /// <summary>
        /// Isolate for cross process checking
        /// </summary>
        /// <param name="crossProcessUpdate"></param>
        /// <returns>Int---to make it compatible with C usage</returns>
        // ----------------------------------------------------------------------
        internal int CloseOpaqueSpectrometer(bool crossProcessUpdate)
        {
            // With false nothing is closed; the method still returns 0.
            if (crossProcessUpdate == true)
                {
                    base.Close();
                }
            return 0;
        }

        // ----------------------------------------------------------------------
        /// <summary>
        /// Overridden close method for Opaque Spectrographs
        /// </summary>
        /// <param name="crossProcessUpdate"></param>
        // ----------------------------------------------------------------------
        internal void Close(bool crossProcessUpdate)
        {
            CloseOpaqueSpectrometer(crossProcessUpdate);
        }

        // ----------------------------------------------------------------------
        /// <summary>
        /// Returns a readonly collection of the availble entrance ports (slits)
        /// </summary>
        // ----------------------------------------------------------------------
        public ReadOnlyCollection<OpticalPort> AvailableEntrancePorts
        {
            get 
            {
                // An instrument that is not open reports itself as disposed, using its serial
                // number as the object name.
                if (!IsOpen)
                    throw new ObjectDisposedException(this.tag.SerialNumber);

                return availableEntranceSlitCollection; 
            }
        }

        // ----------------------------------------------------------------------
        /// <summary>
        /// Name of the model configuration used by this instrument
        /// </summary>
        // ----------------------------------------------------------------------
        public string ModelConfiguration { get; internal set; }

        // ----------------------------------------------------------------------
        /// <summary>
        /// Returns a readonly collection of the availble exit ports (slits)
        /// </summary>
        // ----------------------------------------------------------------------
        public ReadOnlyCollection<OpticalPort> AvailableExitPorts
        {
            get 
            { 
                if (!IsOpen)
                    throw new ObjectDisposedException(this.tag.SerialNumber);
    
                return availableExitSlitCollection; 
            }
        }

        // ---------------------------------------------------------------------
        /// <summary>
        /// Calculates the focus position in MIC for the current grating
        /// at a given center wavelength
        /// </summary>
        /// <param name="atCenterWave">The center wavelength for which to 
        /// calculate the focus MIC</param>
        /// <returns>The focus MIC value, zero if the grating has no focus coefficients
        /// </returns>
        // ----------------------------------------------------------------------
        public double GetFocusMic(double atCenterWave)
        {
            // Uses the current grating, so it throws when CurrentGrating is out of range.
            return this.Grating.GetFocusMic(atCenterWave);
        }

        // ---------------------------------------------------------------------
        /// <summary>
        /// Calculates the wavelength MIC value for the current grating from a 
        /// first order equation for a given center wavelength
        /// </summary>
        /// <param name="atCenterWave">The center wavelength for which to get the 
        /// wavelength MIC value</param>
        ///<returns>The wavelength MIC value, zero if the grating has no wavelength coefficients
        /// </returns>
        // ----------------------------------------------------------------------
        public double GetWaveMic(double atCenterWave)
        {
            return this.Grating.GetWaveMic(atCenterWave);

        }

        // ----------------------------------------------------------------------
        /// <summary>
        /// Highest value of mic that you can set and still be able to find zero 
        /// order at the given grating
        /// </summary>
        // ----------------------------------------------------------------------
        public double FocusMicRange { get; internal set; }

         #endregion

        #region Implementation

        // ----------------------------------------------------------------------
        /// <summary>
        /// Opaque spectrometer constructor
        /// </summary>
        /// <param name="tag">spectrometer tag</param>
        /// <param name="threadDispatcher">spectorometer handle created in DeviceManger</param>
        /// <param name="isConnected">boolean value indicates spectrometer is connected</param>
        /// <param name="stayOpen">boolean value indicates the communication port stays open</param>
        /// <param name="skipXpUpdate">boolean value indicates the cross process update is skipped</param>
        /// <param name="devmgr"> instance of device manager, only one instance is allowed</param>
        /// <param name="leaveUsed"> internally import used opaque devices</param>
        // ----------------------------------------------------------------------
        internal OpaqueSpectrometer(Tag tag, SynchronizingDispatcher threadDispatcher, bool isConnected, 
            bool stayOpen, bool skipXpUpdate, DeviceManager devmgr, bool leaveUsed)
            : base(tag, isConnected, stayOpen, skipXpUpdate, devmgr,leaveUsed)
        {
            // The views wrap the live lists, so ports added later through the initializers still
            // appear in them.
            availableEntranceSlitCollection = new ReadOnlyCollection<OpticalPort>(EntranceSlitList);
            availableExitSlitCollection = new ReadOnlyCollection<OpticalPort>(ExitSlitList);
        }
        // ----------------------------------------------------------------------
        /// <summary>
        /// Implemented internally only. ported over the existing files to include grating data
        /// </summary>
        // ----------------------------------------------------------------------
        internal void SetWaveMicCoefficients(List<double> wmc)
        {
            // Acts only on the current grating; the others keep their own coefficients.
            this.Grating.SetWaveMicCoefficients(wmc);
        }

        // ----------------------------------------------------------------------
        /// <summary>
        /// Implemented internally only. ported over the existing files to include grating data
        /// </summary>
        // ----------------------------------------------------------------------
        internal void SetFocMicCoefficients(List<double> fmc)
        {
            this.Grating.SetFocMicCoefficients(fmc);
        }
        # endregion

        #region Internal Static Methods In OpaqueSpectrometer
        // ----------------------------------------------------------------------
        /// <summary>
        /// Loads the no com devices document next to the cross process file.
        /// Returns null if the file does not exist.
        /// </summary>
        // ----------------------------------------------------------------------
        internal static XDocument GetNoComDoc()
        {
            XDocument doc = null;
            
            string noComPath = DeviceManager.GetCrossProcessPath();

            // GetDirectoryName is applied to the cross process path, so that value must be a file
            // path, not a directory.
            noComPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(noComPath), OpaqueSpectrometer.noComFile);

            if (System.IO.File.Exists(noComPath))
            {
                // A malformed file makes XDocument.Load throw an XmlException, which this method
                // does not catch.
                doc = XDocument.Load(noComPath);
            }

            // Null means no device file, and callers skip the scan.
            return doc;
        }

        // ----------------------------------------------------------------------
        /// <summary>
        /// Finds valid opaque monos, no com monos
        /// </summary>
        /// <param name="dm"> instance of device manager, only one instance is allowed</param>
        /// <param name="alert">alert level</param>
        // ----------------------------------------------------------------------
        internal static void FindOpaqueDevices(DeviceManager dm, bool alert)
        {
            // myComputer is never read again in this method.
            string myComputer = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            
            //-- Cross Reference Devices from NoComDevices.xml file
            XDocument doc = GetNoComDoc();

            //-- Get all the used devices from the DeviceManager
            List<CrossProcessDevice> usedDevices = DeviceManager.Instance().CrossProcessFileHelper.GetDevices();

            //-- See if we have a valid document.. If user point to wrong file.. There is a problem
            if (doc != null)
            {
                GratingInfor gratingInfor;
                string modelName;
                string sn;
                string currentGrating;
                string model;
                
                int numGratings;

                // Each child of spectographs is one instrument, and its element name is the model
                // name.
                foreach (XElement xe in doc.Descendants("devices").Descendants("spectographs").Elements())
                {
                    var gratings = new List<ManualGrating>();

                    // Stays empty when the element has no modelConfiguration attribute.
                    string modelConfigName = "";
         
                    // The list was just created, so this clear has no effect.
                    gratings.Clear();
                    
                    modelName = xe.Name.ToString();

                    //-- Get the serial number  of the instrument
                    sn = xe.Attribute("sn").Value;
                    
                    //-- Get the current grating on this instrument
                    currentGrating = xe.Attribute("grating").Value;

                    // If this instrument has a singleton model class name (modelConfiguration) attribute, use it
                    if (xe.Attribute("modelConfiguration") != null)
                        modelConfigName = xe.Attribute("modelConfiguration").Value;

                    // range of focus that can be set for the currently installed grating
                    string focusRange = xe.Descendants("micRange").ElementAt(0).Value;

                    //-- Get the status of this instrument (connected or not)
                    string connected = xe.Descendants("connected").ElementAt(0).Value;

                    //-- Get model paramters. Used to calulate center wavelength
                    string f = xe.Descendants("modelParams").ElementAt(0).Attribute("f").Value;
                    // Kept as strings and parsed later with XmlConvert, which uses invariant
                    // formatting, so the decimal separator must be a period.
                    string g = xe.Descendants("modelParams").ElementAt(0).Attribute("g").Value;
                    string d = xe.Descendants("modelParams").ElementAt(0).Attribute("d").Value;


                    numGratings = 0;

                    // Only models whose element name starts with "ls", in any case, are loaded;
                    // others are skipped silently.
                    if (modelName.ToLower().StartsWith("ls"))
                    {
                        //-- add grating and count numbers of grating
                        foreach (XElement xec in xe.Descendants("grating"))
                        {
                            // The index handed in becomes the grating's position, so grating
                            // indices follow document order starting at 0.
                            numGratings = AddOpaqueGrating(numGratings, gratings, xec, out gratingInfor);
                        }

                        // Checked against the cross process list so another process's open device
                        // is flagged, not claimed.
                        bool openElsewhere = CrossProcessDevice.InUseAnywhere(sn, usedDevices);

                        SpectralDevice sd = dm.FindDeviceBySerialNumber(sn);

                        // A serial number already known to the manager is never added twice; only
                        // its status is refreshed.
                        if (sd == null)
                        {
                            OpaqueSpectrometer os;
                            os = FillNewOpaqueSpectrometer(dm, gratings, modelName, sn, f, g, d, modelConfigName, openElsewhere);

                            // Set again after construction, although the constructor already
                            // received the same flag as leaveUsed.
                            os.IsOpenElsewhere = openElsewhere;

                            os.DeviceDetectedByScan = true;

                            os.CurrentGrating = XmlConvert.ToInt32(currentGrating);
                            os.FocusMicRange = XmlConvert.ToDouble(focusRange);

                            dm.AddDevice(os);
                        }
                        else
                        {
                            // The existing device gets a status update rather than a new instance,
                            // keeping references to it valid.
                            dm.DeviceStatusChangeHandler(
                                new CrossProcessDevice(sd.tag, openElsewhere, true));
                        }
                    }
                }
            }

        }
        #endregion

        #region Internal Static Methods Inside OpaqueSpectrometer
        static OpaqueSpectrometer FillNewOpaqueSpectrometer(DeviceManager dm, List<ManualGrating> gratings, string mName, string serNo, string f, string g, string d, string modelConfigName, bool inUseElsewhere)
        {
            // The port name and mono enum are placeholders because these instruments cannot
            // communicate.
            Tag tag = new Tag(mName, serNo, "0", -1);
            //---- Setting the attribute of slits
            SlitInfor entrSlitAttri = new SlitInfor(OpticalPortLocation.EntranceSlitAssembly, "Entrance", OpticalPortType.ManualSlit, tag);
            SlitInfor exitSlitAttri = new SlitInfor(OpticalPortLocation.ExitSlitAssembly, "Exit", OpticalPortType.FocalPlane, tag);

              
            // Null dispatcher means these ports raise no dispatched events.
            OpticalPort entrPort = new OpticalPort(entrSlitAttri,null);
            OpticalPort exitPort = new OpticalPort(exitSlitAttri,null);

            // Built with isConnected true and stayOpen false; XmlConvert throws FormatException on
            // a bad f, g or d.
            OpaqueSpectrometer tempDevice = new
                OpaqueSpectrometer(tag, null, true, false, false, dm, inUseElsewhere)
                    {
                        FocalLength = XmlConvert.ToDouble(f),
                        Gamma = XmlConvert.ToDouble(g),
                        DetectorAngle = XmlConvert.ToDouble(d),
                        AdjustableFocus = true,
                        AdjustableGrating = true,
                        AdjustableMirror = false,
                        ModelConfiguration = modelConfigName,
                        EntranceSlitList = { entrPort },
                        ExitSlitList = { exitPort },
                        SetGratings = gratings,
                    };

            return tempDevice;
        }

        /// <summary>
        /// Returns idx + 1 so the caller can chain calls while counting gratings.
        /// </summary>
        static int AddOpaqueGrating(int idx, List<ManualGrating> gratings, XElement xec, out GratingInfor info)
        {
            // new a list to add wavemic coeffs
            var waveMicCoeffs = new List<double>();
            var focusMicCoeffs = new List<double>();
            //-- get grating element attribute
            string blaze = xec.Attribute("blaze").Value;
            // The explicit cast throws when density is missing; a density of 0 makes maxAt
            // infinite, not an exception.
            int groove = (int)xec.Attribute("density");

            string coat = (string)xec.Attribute("coatings");

            string minWave = (string)xec.Descendants("wavelength").ElementAt(0).Attribute("min");
            string maxWave = (string)xec.Descendants("wavelength").ElementAt(0).Attribute("max");
            // Coefficient text must be "a,b"; only the first two values are used and extra ones
            // are ignored.
            string waveMic = (string)xec.Descendants("waveMic").ElementAt(0);

            string focusMic = (string)xec.Descendants("focusMic").ElementAt(0);

            // Caclulate the center wave at max mic fpr this grating
            double maxAt = 1400 * (1200.0 / groove);
            info = new GratingInfor(blaze, groove, idx, maxAt);
            var grating = new ManualGrating(info);
         
            var wavecoeffs = waveMic.Split(',');
            var focuscoeffs = focusMic.Split(',');
            // Fewer than two comma parts throws IndexOutOfRangeException, so a grating with a
            // single coefficient aborts the whole scan.
            focusMicCoeffs.Add(XmlConvert.ToDouble(focuscoeffs[0]));
            focusMicCoeffs.Add(XmlConvert.ToDouble(focuscoeffs[1]));
            grating.SetFocMicCoefficients(focusMicCoeffs);
            waveMicCoeffs.Add(XmlConvert.ToDouble(wavecoeffs[0]));
            waveMicCoeffs.Add(XmlConvert.ToDouble(wavecoeffs[1]));
            grating.SetWaveMicCoefficients(waveMicCoeffs);
            grating.Coatings = coat;
            grating.MaxWave = XmlConvert.ToDouble(maxWave);
            grating.MinWave = XmlConvert.ToDouble(minWave);
            gratings.Add(grating);
            idx++;
            return idx;
        }
        # endregion
    }
}
