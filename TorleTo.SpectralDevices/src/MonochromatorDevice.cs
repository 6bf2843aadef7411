/*
 * Presents one monochromator as a SpectralDevice. Callers open it, then read or drive its
 * wavelength, grating, turret, ports, shutter and filter wheel through properties that throw
 * ObjectDisposedException while the device is not open. Open creates a MonochromatorFactory and
 * hands it this device; the activators, port lists and components those properties read are filled
 * only through the internal Set and add methods, so those must have run before the matching
 * property is used. Change notifications enter through the internal Notify methods and are raised
 * again with this device as sender, and turret and grating changes go through the
 * SynchronizingDispatcher. Direct driver calls such as SendCommand, UpdateGrating and Reset
 * address the instrument by its MonoEnum and turn a nonzero error code into an exception.
 */
#region Using Statements

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Resources;
using System.Text;

using TorleTo.Interop;
using TorleTo.Interop.Arc.Monochromator;
using TorleTo.SupportServices.Threading;

using TorleTo.SpectralDevices.Core.Device;


#endregion // Using Statements

namespace TorleTo.SpectralDevices
    {
    public class MonochromatorDevice : SpectralDevice
    {
        /// <summary>
        /// Mutable port lists behind the read-only views built in the constructor; the add methods
        /// below keep the preferred port of each list at index 0.
        /// </summary>
        internal readonly Collection<OpticalPort> EntranceSlitList = new Collection<OpticalPort>();
        internal readonly Collection<OpticalPort> ExitSlitList = new Collection<OpticalPort>();
        private readonly Collection<Turret> TurretList = new Collection<Turret>();
        /// <summary>
        /// Created in Open and needed by ForceReopen, so it is null until Open has run.
        /// </summary>
        private MonochromatorFactory monochromatorFactory_;
        #region Events
        #region Event Subscription Management

        /// <summary>
        /// Each public event keeps its handlers in a private delegate field below;
        /// EntrancePortChanged and ExitPortChanged are backed by entranceSlitChanged and
        /// exitSlitChanged.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<double>> CenterWavelengthChanged
            {
            add { centerWavelengthChanged += value; }
            remove { centerWavelengthChanged -= value; }
            }
        public event EventHandler<PropertyChangedEventArgs<double>> MeasuredCenterWavelengthChanged
            {
            add { measuredCenterWavelengthChanged += value; }
            remove { measuredCenterWavelengthChanged -= value; }
            }
        public event EventHandler<PropertyChangedEventArgs<Grating>> GratingChanged
            {
            add { gratingChanged += value; }
            remove { gratingChanged -= value; }
            }
        public event EventHandler<PropertyChangedEventArgs<double>> MinimumCenterWavelengthChanged
            {
            add { minimumCenterWavelengthChanged += value; }
            remove { minimumCenterWavelengthChanged -= value; }
            }
        public event EventHandler<PropertyChangedEventArgs<double>> MaximumCenterWavelengthChanged
            {
            add { maximumCenterWavelengthChanged += value; }
            remove { maximumCenterWavelengthChanged -= value; }
            }
        public event EventHandler<PropertyChangedEventArgs<OpticalPort>> EntrancePortChanged
            {
            add { entranceSlitChanged += value; }
            remove { entranceSlitChanged -= value; }
            }
        public event EventHandler<PropertyChangedEventArgs<OpticalPort>> ExitPortChanged
            {
            add { exitSlitChanged += value; }
            remove { exitSlitChanged -= value; }
            }
        public event EventHandler<PropertyChangedEventArgs<Turret>> InstalledTurretChanged
            {
            add { turretChanged += value; }
            remove { turretChanged -= value; }
            }
        #endregion
        #region Raising Subscribed Events

        private EventHandler<PropertyChangedEventArgs<double>> centerWavelengthChanged;
        private EventHandler<PropertyChangedEventArgs<double>> measuredCenterWavelengthChanged;
        private EventHandler<PropertyChangedEventArgs<double>> minimumCenterWavelengthChanged;
        private EventHandler<PropertyChangedEventArgs<double>> maximumCenterWavelengthChanged;
        private EventHandler<PropertyChangedEventArgs<OpticalPort>> entranceSlitChanged;
        private EventHandler<PropertyChangedEventArgs<OpticalPort>> exitSlitChanged;
        private EventHandler<PropertyChangedEventArgs<Turret>> turretChanged;
        private EventHandler<PropertyChangedEventArgs<Grating>> gratingChanged;


        /// <summary>
        /// Every Notify method here ignores the sender it is given and raises with this device as
        /// sender, so subscribers see the monochromator, not the component that reported the
        /// change.
        /// </summary>
        internal void NotifyMinWavelengthChanged(object sender, PropertyChangedEventArgs<double> eventArgs)
            {
            if (minimumCenterWavelengthChanged != null) //No listeners just return
                {
                minimumCenterWavelengthChanged(this, eventArgs);
                }
            }

        internal void NotifyMaxWavelengthChanged(object sender, PropertyChangedEventArgs<double> eventArgs)
            {
            if (maximumCenterWavelengthChanged != null) //No listeners just return
                {
                maximumCenterWavelengthChanged(this, eventArgs);
                }
            }
        internal void NotifyMeasuredCenterWavelengthChanged(object sender, PropertyChangedEventArgs<double> MeasuredCenterWavelength)
            {
            if (measuredCenterWavelengthChanged != null) //No listeners just return
                {
                measuredCenterWavelengthChanged(this, MeasuredCenterWavelength);
                }
            }
        internal void NotifyCenterWavelengthChanged(object sender, PropertyChangedEventArgs<double> CenterWaveLengthChanged)
            {
            if (centerWavelengthChanged != null) //No listeners just return
                {
                centerWavelengthChanged(this, CenterWaveLengthChanged);
                }
            }

        internal void NotifyEntranceSlitChange(object sender, PropertyChangedEventArgs<OpticalPort> entranceSlitChanged)
            {
                if (this.entranceSlitChanged != null) //No listeners just return
                    {
                    this.entranceSlitChanged(this, entranceSlitChanged);
                    }
            }
        internal void NotifyExitSlitChange(object sender, PropertyChangedEventArgs<OpticalPort> exitSlitChanged)
            {
                if (this.exitSlitChanged != null) //No listeners just return
                    {
                    this.exitSlitChanged(this, exitSlitChanged);
                    }
            }
        /// <summary>
        /// Builds the args by reading InstalledTurret, which throws ObjectDisposedException if the
        /// device is not open, then hands FireTurretChanged to the dispatcher's BeginInvoke instead
        /// of calling handlers here. With no listeners or no dispatcher the event is not raised at
        /// all.
        /// </summary>
        internal void NotifyTurretChange(object sender, EventArgs args)
            {
                PropertyChangedEventArgs<Turret> updateEventArgs  =
                new PropertyChangedEventArgs<Turret>(this.InstalledTurret.ActionValue);

                if (this.turretChanged != null) //No listeners just return
                    {
                    if (threadDispatcher != null)
                        {
                        threadDispatcher.BeginInvoke(new Action<PropertyChangedEventArgs<Turret>>(FireTurretChanged), updateEventArgs, null, null);
                        }
                    }
            }
        /// <summary>
        /// Takes object so it can pass through BeginInvoke; the value must be a
        /// PropertyChangedEventArgs&lt;Turret&gt; or the cast throws. Copying the field to a local
        /// first means an unsubscribe between the null check and the call cannot leave a null
        /// delegate to invoke.
        /// </summary>
        internal void FireTurretChanged(object args)
            {
            EventHandler<PropertyChangedEventArgs<Turret>> handler = this.turretChanged;
                   
            if (handler != null)
                {
                    handler(this, (PropertyChangedEventArgs<Turret>)args);
                    }
            }
        /// <summary>
        /// Unlike the turret path, the Grating property is read only when there are listeners; the
        /// same dispatcher rule applies.
        /// </summary>
        internal void NotifyGratingChange(object sender, EventArgs args)
            {
            if (gratingChanged != null)
                {
                PropertyChangedEventArgs<Grating> updateEventArgs =
                new PropertyChangedEventArgs<Grating>(this.Grating.ActionValue);
                if (threadDispatcher != null)
                    {
                    threadDispatcher.BeginInvoke(new Action<PropertyChangedEventArgs<Grating>>(FireGratingChanged), updateEventArgs, null, null);
                    }
                }
            }
        internal void FireGratingChanged(object args)
            {
            EventHandler<PropertyChangedEventArgs<Grating>> handler = this.gratingChanged;

            if (handler != null)
                {
                handler(this, (PropertyChangedEventArgs<Grating>)args);

                }
            }

        #endregion
        #endregion // Events

        #region Monochromator Specific Attributes
        /// <summary>
        /// Holds focal length, half angle and detector angle, which the geometry properties read
        /// and write; Reset takes the MonoEnum from its tag.
        /// </summary>
        private MonochromatorInformation MonoInfo;


        /// <summary>
        /// Stays null until SetShutter is called, so the Shutter property can return null.
        /// </summary>
        private Shutter shutter;
        private TorleTo.Interop.Arc.PICalibration piCal;
        private TorleTo.Interop.Arc.Monochromator.Grating apiGrat;
        private FilterWheelComponent filterWheel;
        private EntranceSlitActivator entranceSlit;
        private ExitSlitActivator exitSlit;
        private CenterWaveLength centerWavelength;
        private TurretActivator turret;
        private GratingActivator grating;

        private readonly ReadOnlyCollection<OpticalPort> availableEntranceSlitCollection;
        private readonly ReadOnlyCollection<OpticalPort> availableExitSlitCollection;
        private readonly ReadOnlyCollection<Turret> availableTurretCollection;


        /// <summary>
        /// Passed by ref into the factory in Open; CloseMonochromator holds its CommandLock around
        /// the close call.
        /// </summary>
        private CommandQueue cmdQueue;
        #endregion // Monochromator Specific Attributes

        /// <summary>
        /// When this is null, turret and grating change events are never raised.
        /// </summary>
        private SynchronizingDispatcher threadDispatcher;

        #region Constructors
        internal MonochromatorDevice(MonochromatorInformation monoInfo, CommandQueue cmdQueue, SynchronizingDispatcher threadDispatcher,
                                      bool isConnected, bool stayOpen, bool skipXpUpdate, DeviceManager devmgr)
            : base(monoInfo.MonoTag, isConnected, stayOpen, skipXpUpdate, devmgr, false)
            {
            // Read-only wrappers over the live lists: later Add, Insert or Clear calls show
            // through them without rebuilding the views.
            availableEntranceSlitCollection = new ReadOnlyCollection<OpticalPort>(this.EntranceSlitList);
            availableExitSlitCollection = new ReadOnlyCollection<OpticalPort>(this.ExitSlitList);
            availableTurretCollection = new ReadOnlyCollection<Turret>(this.TurretList);

            this.MonoInfo = monoInfo;
            this.threadDispatcher = threadDispatcher;
            this.cmdQueue = cmdQueue;
            this.shutter = null;
            this.piCal = new TorleTo.Interop.Arc.PICalibration();
            this.apiGrat = new TorleTo.Interop.Arc.Monochromator.Grating();
            }
        #endregion


        #region Add and Clear Lists
        /// <summary>
        /// A Right port goes to the front and any other is appended; adding a non-Right port A and
        /// then a Right port B gives [B, A].
        /// </summary>
        internal void addExitSlitToList(OpticalPort SlitObj)
            {
            if (SlitObj.Location == OpticalPortLocation.Right)
                {
                ExitSlitList.Insert(0, SlitObj);
                return;
                }

            ExitSlitList.Add(SlitObj);
            }
        /// <summary>
        /// Mirror of addExitSlitToList: a Left port is put first, others are appended in arrival
        /// order.
        /// </summary>
        internal void addEntranceSlitToList(OpticalPort SlitObj)
            {
            if (SlitObj.Location == OpticalPortLocation.Left)
                {
                EntranceSlitList.Insert(0, SlitObj);
                return;
                }

            EntranceSlitList.Add(SlitObj);
            }
        internal void addTurretToList(Turret turretObj)
            {
            TurretList.Add(turretObj);
            }
        /// <summary>
        /// Empties the list the AvailableTurrets view wraps, so readers see no turrets until new
        /// ones are added.
        /// </summary>
        internal void clearTurretList()
            {
            TurretList.Clear();
            }
        #endregion
        #region Activator Setters

        /// <summary>
        /// These setters only store the objects. CenterWavelength, Grating, InstalledTurret and the
        /// estimate methods dereference these fields, so calling them before the matching setter
        /// throws NullReferenceException.
        /// </summary>
        internal void SetTurretActivator(TurretActivator turretActivator)
            {
            turret = turretActivator;
            }

        internal void SetGratingActivator(GratingActivator gratingActivator)
            {
            this.grating = gratingActivator;
            }
        internal void SetExitSlitActivator(ExitSlitActivator initSlit)
            {
            exitSlit = initSlit;
            }
        internal void SetEntranceSlitActivator(EntranceSlitActivator initSlit)
            {
            entranceSlit = initSlit;
            }
        internal void SetCenterWavelength(CenterWaveLength CenterWavelength)
            {
            centerWavelength = CenterWavelength;
            }
        #endregion
        internal void SetFilterWheel(FilterWheelComponent filterWheel)
            {
            this.filterWheel = filterWheel;
            }
        internal void SetShutter(Shutter shutter)
            {
            this.shutter = shutter;
            }

        #region Public Methods
        /// <summary>
        /// Parses the tag's serial number as an integer with invariant culture, so a non-numeric
        /// serial throws FormatException before the port is opened. The MonoEnum returned by the
        /// driver replaces the tag's value, since the calls in this class address the instrument by
        /// it, and then the factory refreshes this device and returns its list of actions. Open
        /// must have run first, because monochromatorFactory_ is only set there.
        /// </summary>
        internal List<Action> ForceReopen()
            {
            TorleTo.Interop.Arc.Monochromator.Communication comMono;
            comMono = new TorleTo.Interop.Arc.Monochromator.Communication();
            Int32 retMonoEnum, errorCode, baudrate;
            if (!comMono.OpenSerial(Int32.Parse(this.tag.SerialNumber, CultureInfo.InvariantCulture), out retMonoEnum, out errorCode, out baudrate))
                {
                throw new InvalidOperationException("ForceReopen failed to open Spectrometer!");
                }
            this.tag.MonoEnum = retMonoEnum;

            return this.monochromatorFactory_.RefreshDevice(this);
            }


        /// <summary>
        /// Geometry values live in MonoInfo; setting FocalLength changes which Accuracy band
        /// applies.
        /// </summary>
        public Double FocalLength
            {
            get
                {
                if (!base.IsOpen)
                    {
                    throw new ObjectDisposedException(tag.SerialNumber);
                    }
                return this.MonoInfo.FocalLength;
                }
            set
                {
                if (!base.IsOpen)
                    {
                    throw new ObjectDisposedException(tag.SerialNumber);
                    }
                this.MonoInfo.FocalLength = value;
                }
            }

        public Double HalfAngle
            {
            get
                {
                if (!base.IsOpen) 
                    {
                    throw new ObjectDisposedException(tag.SerialNumber);
                    }
                return this.MonoInfo.HalfAngle;
                }
            set
                {
                if (!base.IsOpen) 
                    {
                    throw new ObjectDisposedException(tag.SerialNumber);
                    }
                this.MonoInfo.HalfAngle = value;
                }
            }

        public Double DetectorAngle
            {
            get
                {
                if (!base.IsOpen) 
                    {
                    throw new ObjectDisposedException(tag.SerialNumber);
                    }
                return this.MonoInfo.DetectorAngle;
                }
            set
                {
                if (!base.IsOpen) 
                    {
                    throw new ObjectDisposedException(tag.SerialNumber);
                    }
                this.MonoInfo.DetectorAngle = value;
                }
            }

        #endregion

        #region Open and Close

        private System.Object openCloseLockObject = new System.Object();

        /// <summary>
        /// Returns -1 with no other effect when the device is already open here or elsewhere;
        /// otherwise builds the device through a new factory, checks the port lists, opens the base
        /// and returns the driver's MonoEnum.
        /// </summary>
        public override int Open()
            {
            if (this.IsReallyOpen || this.IsOpenElsewhere)
                return -1; // Already open, can't call open twice...

            this.monochromatorFactory_ = new MonochromatorFactory(ref this.cmdQueue, DeviceManager.Instance());
            this.monochromatorFactory_.BuildMonochromator(this, this.threadDispatcher);

            // Models whose name starts with "ins", in any case, are exempt from the exit slit
            // requirement.
            if ((this.ExitSlitList == null && !this.ModelName.ToLower().StartsWith("ins")) ||
                this.EntranceSlitList == null)
                throw new MissingMemberException("Exit or Entrance Slits not defined properly in firmware");

            // Reached only after the build and the slit check have succeeded.
            base.Open();

            return this.tag.MonoEnum;
            }

        /// <summary>
        /// Sends the driver close first and closes the base afterwards.
        /// </summary>
        public override void Close()
            {
      
                CloseMonochromator();

                base.Close();
            }

        #endregion //Open and Close


        #region Internal Methods

        /// <summary>
        /// Holds the command queue lock so the close is not issued while other code holds the same
        /// lock; returns the driver's error code rather than throwing.
        /// </summary>
        internal int CloseMonochromator()
            {
            int retErrorCode;
            TorleTo.Interop.Arc.Monochromator.Communication comMono;
            comMono = new TorleTo.Interop.Arc.Monochromator.Communication();
            lock (this.cmdQueue.CommandLock)
                {
                comMono.Close(this.tag.MonoEnum, out retErrorCode);
                }
            return retErrorCode;

            }
   

        #endregion



        #region Ports and Components

        #region Enumerations

        public ReadOnlyCollection<Turret> AvailableTurrets
            {
            get
                {
                if (!base.IsOpen) 
                    {
                    throw new ObjectDisposedException(tag.SerialNumber);
                    }
                return this.availableTurretCollection;
                }
            }
        public ReadOnlyCollection<OpticalPort> AvailableEntrancePorts
            {
            get
                {
                if (!base.IsOpen) 
                    {
                    throw new ObjectDisposedException(tag.SerialNumber);
                    }
                
                // An empty entrance list throws rather than returning an empty view.
                if (this.availableEntranceSlitCollection == null || this.availableEntranceSlitCollection.Count == 0)
                    {
                    throw new MissingFieldException("There are no available entrance ports defined for this device, it may not be set up correctly in firmware");
                    }

                return this.availableEntranceSlitCollection;
                }
            }
        

        public ReadOnlyCollection<OpticalPort> AvailableExitPorts
            {
            get
                {
                if (!base.IsOpen) 
                    {
                    throw new ObjectDisposedException(tag.SerialNumber);
                    }
                // Same check for exit ports, except that a model name starting with "ins" may
                // return an empty list.
                if ((this.availableExitSlitCollection == null || this.availableExitSlitCollection.Count == 0) && !this.ModelName.ToLower().StartsWith("ins"))
                    {
                    throw new MissingFieldException("There are no available exit ports defined for this monochromator");
                    }
                return this.availableExitSlitCollection;
                }
            }

        #endregion

        public Shutter Shutter
            {
            get
                {
                if (!base.IsOpen)
                    {
                    throw new ObjectDisposedException(tag.SerialNumber);
                    }
                return this.shutter;
                }
            }
        public FilterWheelComponent FilterWheel
            {
            get
                {
                if (!base.IsOpen)
                    {
                    throw new ObjectDisposedException(tag.SerialNumber);
                    }
                return this.filterWheel;
                }
            }
  

        #endregion

        #region Wavelength

        /// <summary>
        /// Returns the ActionProperty owned by the component stored through SetCenterWavelength.
        /// </summary>
        public ActionProperty<double> CenterWavelength
            {
            get
                {
                if (!base.IsOpen) 
                    {
                    throw new ObjectDisposedException(tag.SerialNumber);
                    }
                return this.centerWavelength.CenterWavelength;
                }
            }
        public double EstimateTimeToCenterWavelength(double wavelength)
            {
            if (!base.IsOpen) 
                {
                throw new ObjectDisposedException(tag.SerialNumber);
                }
            return this.centerWavelength.EstimateTimeToCenterWavelength(wavelength);
            }

        public double MeasuredCenterWavelength
            {
            get
                {
                if (!base.IsOpen) 
                    {
                    throw new ObjectDisposedException(tag.SerialNumber);
                    }
                return this.centerWavelength.MeasuredCenterWavelength;
                }
            }

        public double MinimumCenterWavelength
            {
            get
                {
                if (!base.IsOpen) 
                    {
                    throw new ObjectDisposedException(tag.SerialNumber);
                    }
                return this.centerWavelength.MinCenterWavelength;
                }
            }

        public double MaximumCenterWavelength
            {
            get
                {
                if (!base.IsOpen) 
                    {
                    throw new ObjectDisposedException(tag.SerialNumber);
                    }
                return this.centerWavelength.MaxCenterWavelength;
                }
            }

        /// <summary>
        /// Scales a 0.05 nm base by 1200 over the groove density: 600 grooves/mm gives 0.05 * 2 =
        /// 0.1 nm and 2400 gives 0.025 nm. A density of zero or less returns NaN instead of
        /// dividing. The open check comes from reading Grating, which throws when the device is not
        /// open.
        /// </summary>
        public double Repeatability
            {
            get
                {
                Double grooveDensity = this.Grating.ActionValue.GrooveDensity;
                if (grooveDensity <= 0)
                    return Double.NaN;
                Double baseRepeatability = 0.05; //nanometer
                return baseRepeatability * (1200.0 / grooveDensity);
                }
            }

        public double Accuracy
            {
            get
                {
                if (!base.IsOpen) 
                    {
                    throw new ObjectDisposedException(tag.SerialNumber);
                    }
                // Each missing or unusable input ends in ArgumentNullException, including a zero
                // groove density that would otherwise divide by zero.
                if (double.IsNaN(this.FocalLength) || this.Grating == null || double.IsNaN(this.Grating.ActionValue.GrooveDensity) || this.Grating.ActionValue.GrooveDensity == 0)
                    {
                    throw new ArgumentNullException(
                        "Need to initialize a monochromator grating before asking for accuracy");
                    }
                // The base accuracy band falls as focal length rises: below 200 it is 0.25 nm,
                // above 700 it is 0.1 nm, and from 200 to 700 inclusive it is 0.2 nm. It is then
                // scaled by 1200 over the groove density, so focal length 150 with 2400 grooves/mm
                // gives 0.25 * 0.5 = 0.125 nm.
                Double baseAccuracy = 0.2; //nanometer
                if (this.FocalLength < 200.0)
                    baseAccuracy = 0.25;
                else if (this.FocalLength > 700.0)
                    baseAccuracy = 0.1;
                baseAccuracy *= (1200.0 / this.Grating.ActionValue.GrooveDensity);
                
                return baseAccuracy;
                }
            }
   
        #endregion

        #region Grating

        /// <summary>
        /// Reads the grating activator's property, so SetGratingActivator must have been called or
        /// this throws NullReferenceException.
        /// </summary>
        public ActionProperty<Grating> Grating
            {
            get
                {
                if (!base.IsOpen) 
                    {
                    throw new ObjectDisposedException(tag.SerialNumber);
                    }
                return this.grating.Grating;
                }
            }

        public double EstimateTimeToGrating(Grating grating)
            {
            if (!base.IsOpen) 
                {
                throw new ObjectDisposedException(tag.SerialNumber);
                }
            return this.grating.EstimateTimeToGrating(grating);
            }

        #endregion

        #region Turret

        /// <summary>
        /// Depends on SetTurretActivator in the same way; NotifyTurretChange reads this property
        /// too.
        /// </summary>
        public ActionProperty<Turret> InstalledTurret
            {
            get
                {
                if (!base.IsOpen) 
                    {
                    throw new ObjectDisposedException(tag.SerialNumber);
                    }
                return this.turret.ActiveTurret;
                }
            }
        #endregion

        #region Slits

        /// <summary>
        /// A missing activator or port gives an explicit NullReferenceException with a message
        /// instead of failing on dereference.
        /// </summary>
        public ActionProperty<OpticalPort> EntrancePort
            {
            get
                {
                if (!base.IsOpen)
                    {
                    throw new ObjectDisposedException(tag.SerialNumber);
                    }
                if (this.entranceSlit == null || this.entranceSlit.EntranceSlit == null)
                    {
                    throw new NullReferenceException("Entrance port on mono is invalid");
                    }
                return entranceSlit.EntranceSlit;
                }
            }

        public ActionProperty<OpticalPort> ExitPort
            {
            get
                {
                if (!base.IsOpen)
                    {
                    throw new ObjectDisposedException(tag.SerialNumber);
                    }
                if (this.exitSlit == null || this.exitSlit.ExitSlit == null)
                    {
                    throw new NullReferenceException("Exit port on monochromator is null");
                    }
                return exitSlit.ExitSlit;
                }
            }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Acts once: later calls only set isDisposed again. The instrument and the base are closed
        /// only when disposeUnmanaged is true and the device is still open, and the device counts
        /// as disposed either way.
        /// </summary>
        public override void Dispose(bool disposeUnmanaged)
            {
            if (!this.isDisposed)
                {
                if (disposeUnmanaged && this.IsOpen)
                    {
                        CloseMonochromator(); // No need to lock
                        base.Close();
                    }

                }
            this.isDisposed = true;
            }

        #endregion

        /// <summary>
        /// Sends a raw command string on the direct channel and returns the reply, read into a
        /// buffer created with 4096 characters of capacity, with the timeout value 20000 passed to
        /// the driver. Any nonzero error code becomes the same ArgumentException, so the caller
        /// cannot tell which code occurred.
        /// </summary>
        public string SendCommand(string command)
            {
            TorleTo.Interop.Arc.DirectCommunication directCommunication;
            directCommunication = new TorleTo.Interop.Arc.DirectCommunication();
            StringBuilder responseString = new StringBuilder(4096);
            Int32 errorCode;
            const int timeout = 20000;
            directCommunication.SendCommandToInstrument(tag.MonoEnum, command, responseString, timeout, out errorCode);
            if (errorCode == 0)
                return responseString.ToString();
            throw new ArgumentException("Malformed command or communication exception occurred!");
            }


        public void UpdateGrating(int gratingIndex, int groovesPerMm, string blazeDetails, bool blazingNm, bool blazingUm, bool blazingHolographic, bool mirror)
            {
            TorleTo.Interop.Arc.Monochromator.AdvancedGrating rt;
            rt = new AdvancedGrating();
            // Blaze text longer than 314 characters is cut to its first 314 before install, so a
            // 400-character string loses its last 86. A null blazeDetails throws
            // NullReferenceException on Length before the driver is called.
            const int maxBlazeStringLength = 314;

            Int32 errorCode;
            rt.Install(tag.MonoEnum, gratingIndex, groovesPerMm, blazeDetails.Length > maxBlazeStringLength ? blazeDetails.Substring(0, maxBlazeStringLength) : blazeDetails, blazingNm, blazingUm, blazingHolographic, mirror, false, out errorCode);

            if (errorCode == 0)
                return;
            throw new ArgumentException("UpdateGrating exception occurred!");

            }


        /// <summary>
        /// Uses the MonoEnum from MonoInfo's tag, not the base tag field; a nonzero error code
        /// becomes InvalidOperationException.
        /// </summary>
        public void Reset()
            {
            TorleTo.Interop.Arc.Monochromator.Advanced monoAdv;
            monoAdv = new TorleTo.Interop.Arc.Monochromator.Advanced();
            int errorCode;
            monoAdv.Reset(this.MonoInfo.MonoTag.MonoEnum, out errorCode);
            if (errorCode != 0)
                {
                throw new InvalidOperationException("Resetting the spectrometer had an error!");
                }
            }
        }
    }
