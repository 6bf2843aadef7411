/*
 * Drives a light source as a SpectralDevice with two control paths. On/off goes through an
 * ActionProperty<bool>, whose command queue calls back ExecuteRequestSet with the requested value.
 * Illumination, Open and CloseDevice instead call the Arc communication object directly while
 * holding the queue's CommandLock. When the property raises PropertyChanged,
 * IsOnChangedEventHandler posts FireIsOnChanged to the dispatcher, so IsOnChanged subscribers run
 * on that thread. Open loads the property's cached value from the hardware before delegating to
 * the base class.
 */
using System;
using System.Collections.Generic;
using TorleTo.SupportServices.Threading;
using TorleTo.SpectralDevices.Core.Device;
namespace TorleTo.SpectralDevices
{
    public class LightSourceDevice : SpectralDevice
    {
        private CommandQueue cmdQueue_;
        private SynchronizingDispatcher threadDispatcher_;
        private ActionProperty<bool> isOn_;
        private  TorleTo.Interop.Arc.LightSourceDevice.Communication ArcSourceCom = new TorleTo.Interop.Arc.LightSourceDevice.Communication();

        internal LightSourceDevice(Tag srcTag, List<LightSource> lightSources,
                                   DateTime calibrationDate, bool isOnNow,
                                   CommandQueue cmdQueue, SynchronizingDispatcher threadDispatcher,
                                   bool isConnected, bool stayOpen, bool skipXpUpdate, DeviceManager devmgr, bool inUseAnywhere)
            :base(srcTag, isConnected, stayOpen, skipXpUpdate, devmgr, inUseAnywhere)
        {
            this.threadDispatcher_ = threadDispatcher;
            this.cmdQueue_ = cmdQueue;

            AvailableSources = lightSources;
            CalibrationDate = calibrationDate;

            // ExecuteRequestSet becomes the property's Executor; the queued command passes the
            // value given to ActionValue or SetActionValueAsync as paramlst[0].
            isOn_ = new ActionProperty<bool>(cmdQueue, ExecuteRequestSet,
                                            isOnNow, threadDispatcher);

            // Subscribes to the property's internal change notification so it can be re-raised as
            // the public IsOnChanged event.
            isOn_.PropertyChanged += IsOnChangedEventHandler;

        }
        internal void IsOnChangedEventHandler(object sender, EventArgs args)
        {
            if (IsOnChanged != null)
            {
                // Reading ActionValue takes the property's InputLock; the event is then posted
                // rather than raised inline, and nothing is raised when threadDispatcher_ is null.
                PropertyChangedEventArgs<bool> evt = new PropertyChangedEventArgs<bool>(this.isOn_.ActionValue);
                if (threadDispatcher_ != null)
                    threadDispatcher_.BeginInvoke<PropertyChangedEventArgs<bool>>(FireIsOnChanged, evt, null, null);
            }
        }
        internal void FireIsOnChanged(object args)
        {
            EventHandler<PropertyChangedEventArgs<bool>> receiver = IsOnChanged;
            if (receiver != null)
            {
                receiver.Invoke(this, (PropertyChangedEventArgs<bool>)args);
            }
        }
        public string Name
        {
            get;
            private set;
        }
        public DateTime CalibrationDate
        {
            get;
            private set;
        }
        internal event EventHandler LightSourceDeviceLost;
        /// <summary>
        /// Turns the lamp off first, then raises LightSourceDeviceLost with null event args.
        /// </summary>
        internal void InvalidSource(object filterObj, EventArgs args)
        {
            CloseDevice();
            if (LightSourceDeviceLost != null)
            {
                LightSourceDeviceLost(this, null);
            }
        }

        public ActionProperty<bool> IsOn
        {
            get
            {
                // Access is refused with ObjectDisposedException, carrying the serial number,
                // whenever the device is not open.
                if (!IsOpen) throw new ObjectDisposedException(tag.SerialNumber);
                return isOn_;
            }
        }

        public event EventHandler<PropertyChangedEventArgs<bool>> IsOnChanged;

        /// <summary>
        /// Enum represents the control of LightSource
        /// </summary>
        [Flags]
        public enum Illuminators:int
        {
            /// <summary>
            /// Flags values can be combined; None means no LED is selected.
            /// </summary>
            None = 0,
            BLUE_450 = 1,
            RED_750 = 2,
            RED_830 = 4,
            NIR_940 = 8

        }
        public Illuminators Illumination
        {
            get
            {
                int result;
                byte value;
                // Both accessors hold CommandLock, so these direct hardware calls are serialized
                // with Open, CloseDevice and anything else taking that lock.
                lock (cmdQueue_.CommandLock)
                {
                    ArcSourceCom.GetOnValue(SerialNumber, out value, out result);
                }
                return FromValue(value);
            }
            set
            {
                lock (cmdQueue_.CommandLock)
                {
                    int result;
                    ArcSourceCom.SetOnValue(SerialNumber, ToValue(value), out result);
                }
            }
        }

        // mapping from dialog box - note this is opposite of the
        // indiviual commands to turn on the LEDs.  Things were
        // probably daisychained together in the drawings
        private const byte BLUE_450_BITS = (3 << 0);
        private const byte RED_750_BITS = (3 << 2);
        private const byte RED_830_BITS = (3 << 4);
        private const byte NIR_940_BITS = (3 << 6);
        /// <summary>
        /// Starts from 0xFF, meaning every LED off, and XORs away the two-bit pair of each
        /// requested LED, so a cleared pair means on. Example: BLUE_450|NIR_940 gives 0xFF ^ 0x03 ^
        /// 0xC0 = 0x3C.
        /// </summary>
        private byte ToValue(Illuminators leds)
        {
            byte value = 0xFF;

            if ((leds & Illuminators.BLUE_450) == Illuminators.BLUE_450)
                value ^= BLUE_450_BITS;
            if ((leds & Illuminators.RED_750) == Illuminators.RED_750)
                value ^= RED_750_BITS;
            if ((leds & Illuminators.RED_830) == Illuminators.RED_830)
                value ^= RED_830_BITS;
            if ((leds & Illuminators.NIR_940) == Illuminators.NIR_940)
                value ^= NIR_940_BITS;
            return value;
        }
        /// <summary>
        /// Reports an LED as on only when both bits of its pair are clear; a pair with either bit
        /// set counts as off. Example: 0x3C yields BLUE_450|NIR_940.
        /// </summary>
        private Illuminators FromValue(byte value)
        {
            Illuminators leds = 0;

            if ((value & BLUE_450_BITS) == 0) leds |= Illuminators.BLUE_450;
            if ((value & RED_750_BITS) == 0) leds |= Illuminators.RED_750;
            if ((value & RED_830_BITS) == 0) leds |= Illuminators.RED_830;
            if ((value & NIR_940_BITS) == 0) leds |= Illuminators.NIR_940;
            return leds;
        }
        public List<LightSource> AvailableSources;
        /// <summary>
        /// Turns the lamp off through the hardware before the base class closes the device.
        /// </summary>
        public override void Close()
        {
            CloseDevice();
            base.Close();
        }
        public override void Dispose(bool disposeUnmanaged)
        {
            // Only records disposal in isDisposed; a second call changes nothing.
            if (!isDisposed)
            {
                isDisposed = true;
            }
        }
        internal int CloseDevice()
        {
            int result;
            // block while performing API calls to the Light Source
            lock (cmdQueue_.CommandLock)
            {
                // The error code from TurnOff is returned to the caller as this method's result.
                ArcSourceCom.TurnOff(SerialNumber, out result);
            }
            return result;
        }
        /// <summary>
        /// Runs when the command queue executes a set command; paramlst[0] must be a bool or the
        /// unboxing cast throws InvalidCastException. The Arc call supplies both the success flag
        /// and errorCode.
        /// </summary>
        internal bool ExecuteRequestSet(out int errorCode, params object[] paramlst)
        {
            bool result = false;

            bool value = (bool)paramlst.GetValue(0);
            if (value)
            {
                result = ArcSourceCom.TurnOn(SerialNumber, out errorCode);
            }
            else
            {
                result = ArcSourceCom.TurnOff(SerialNumber, out errorCode);
            }

            return result;
        }
        #region SpectralDevice

        public override int Open()
        {
            // Returns -1 without touching the hardware when the device is already open here or
            // elsewhere.
            if (IsReallyOpen || IsOpenElsewhere)
                return -1;
            lock (cmdQueue_.CommandLock)
            {
                int result;
                bool value;
                ArcSourceCom.IsOn(SerialNumber, out value, out result);
                // Writes the cached value directly, bypassing the busy flag and the queue, so no
                // started, completed or changed events fire.
                isOn_.SetActionValueDirectly(value);
            }
            return base.Open();
        }
        #endregion
    }
}
