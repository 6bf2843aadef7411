using System;
using TorleTo.Interop.Arc.Monochromator;
using TorleTo.SupportServices.Logging;
using System.Threading;
using TorleTo.SupportServices.Threading;

namespace TorleTo.SpectralDevices
{
    /// <summary>
    /// Motorized slit object for controlling motorized slit. Slit, MaxWidth, etc.
    /// Slit is a timed object.
    /// </summary>
    public class MotorizedSlit: OpticalPort
    {
        // ----------------------------------------------------------------------
        #region Constant Declarations

        const int minWidth = 10;
        #endregion

        // ----------------------------------------------------------------------
        #region Private Variables

        private Slit APISlit;
        /// <summary>
        /// Holds the requested width; MeasuredWidth is what the device reports, and the two can
        /// differ.
        /// </summary>
        private ActionProperty<int> width;
        private int slitWidth;
        /// <summary>
        /// Zero means unknown; it is cached once the device reports a non-zero maximum.
        /// </summary>
        private int maxWidth;
        private readonly CommandQueue cmdQueue;

        #endregion

        // ----------------------------------------------------------------------
        #region Public Events

        public event EventHandler<PropertyChangedEventArgs<int>> WidthChanged;
        public event EventHandler<PropertyChangedEventArgs<int>> MeasuredWidthChanged;
        #endregion

        // ----------------------------------------------------------------------
        #region Properties

        // ----------------------------------------------------------------------
        /// <summary>
        /// The width of this slit as an action property. Setting it moves
        /// the slit through the command queue.
        /// </summary>
        // ----------------------------------------------------------------------
        public ActionProperty<int> Width
        {
            get { return width; }  // Set for a motorized slit
        }


        // ----------------------------------------------------------------------
        /// <summary>
        /// Estimates the total time in seconds it will take to move this slit to
        /// a particular width. This is a handy function used in safescan.
        /// </summary>
        /// <param name="width">Width</param>
        /// <returns>time in seconds</returns>
        // ----------------------------------------------------------------------
        public double EstimateTimeToWidth(int width)
        {
            // NaN means the estimate could not be made, because the queue was busy or the query
            // failed.
            double estimateTimeToComplete = double.NaN;
            // A zero timeout so estimating never blocks behind a running command; a busy queue
            // returns NaN.
            if (Monitor.TryEnter(cmdQueue.CommandLock, 0))
            {
                try
                {
                    int errorCode;
                    int processTimeInMilliseconds = 0;
                    if (APISlit.GetWidthProcessTime(Infor.monoEnum, Infor.Location, width, out processTimeInMilliseconds, out errorCode))
                    {
                        // Converts milliseconds to seconds: 2500 ms gives 2.5.
                        estimateTimeToComplete = (double)processTimeInMilliseconds / 1000;
                    }
                }
                finally
                {
                    Monitor.Exit(cmdQueue.CommandLock);
                }
            }

            return estimateTimeToComplete;

        }

        // ----------------------------------------------------------------------
        /// <summary>
        /// Minimum width in um this motorized slit will operate at.
        /// </summary>
        // ----------------------------------------------------------------------
        public int MinimumWidth
        {
            get { return minWidth; }
        }


        // ----------------------------------------------------------------------
        /// <summary>
        /// Maximum width in um that this motorized slit will operate at.
        /// </summary>
        // ----------------------------------------------------------------------
        public int MaximumWidth
        {
            get
            {
                // Result is cached here, so while maxWidth is 0 every read queries the device
                // again.
                if (maxWidth == 0)
                {
                    int max = 0;  // Query it
                    int min = 0;
                    // The lock keeps device queries from interleaving with queued commands.
                    lock (cmdQueue.CommandLock)
                    {
                        APISlit.GetMax(Infor.monoEnum, Infor.Location, out max, out min);
                    }
                    
                    maxWidth = max;
                    return max;

                }
                else
                {
                    return maxWidth;
                }
            }
 
        }


        // ----------------------------------------------------------------------
        /// <summary>
        /// The measured width of this slit. This is the width that the
        /// instrument reports. The width it believes is set. However, the control
        /// system does not know this for certain. 
        /// </summary>
        // ----------------------------------------------------------------------
        public int MeasuredWidth
        {
            get
            {
                int errorCode, measuredWidth = 0;

                lock (cmdQueue.CommandLock)
                {
                    // errorCode is ignored; a failed query returns 0.
                    APISlit.GetWidth(Infor.monoEnum, Infor.Location, out measuredWidth, out errorCode);
                }

                return measuredWidth;
           
            }
        }
        #endregion

        // ----------------------------------------------------------------------
        #region Constructors

        // ----------------------------------------------------------------------
        /// <summary>
        /// Motorized Slit constructor for internal use only.
        /// </summary>
        // ----------------------------------------------------------------------
        internal MotorizedSlit(ref CommandQueue cmdQueue, int SlitWidth, SynchronizingDispatcher _threadDispatcher, SlitInfor slitInfor): base(slitInfor,_threadDispatcher)
        {
            this.cmdQueue = cmdQueue;
            APISlit = new Slit();

            slitWidth = SlitWidth;
            // Must come after APISlit and cmdQueue are assigned, because MaximumWidth queries the
            // device through both.
            maxWidth = MaximumWidth;
            // Uses EstimateTimeToWidth as its time estimator, which gives NaN while the queue is
            // busy.
            width = new ActionProperty<int>(cmdQueue, 
                ExecuteWidth,
                slitWidth, 
                _threadDispatcher,
                EstimateTimeToWidth);

            //-- Register for this properties changes, so we can broadcast.
            width.PropertyChanged += new EventHandler<EventArgs>(this.NotifySlitWidthChange);

        }
        #endregion

        // ----------------------------------------------------------------------
        #region Methods
        internal void NotifySlitWidthChange(Object sender, EventArgs args)
        {
            if (this.WidthChanged != null)
            {
                // Events go out only through the dispatcher; with a null dispatcher subscribers
                // are never called.
                var eargs = new PropertyChangedEventArgs<int>(width.ActionValue);
                //-- No guarantee for any target threads
                if (threadDispatcher != null)
                    threadDispatcher.BeginInvoke<PropertyChangedEventArgs<int>>(FireWidthChanged, eargs);
            }

            if (this.MeasuredWidthChanged != null)
            {
                // Reads the device under the command lock, so this handler can wait for a running
                // command.
                var eargs = new PropertyChangedEventArgs<int>(this.MeasuredWidth);
                //-- No guarantee for any target threads                
                if (threadDispatcher != null)
                    threadDispatcher.BeginInvoke<PropertyChangedEventArgs<int>>(FireMeasuredWidthChanged, eargs);
            }
        }

        // ----------------------------------------------------------------------
        /// <summary>
        /// Fire measured width changed.  
        /// </summary>
        /// <param name="args">measured width arguments</param>
        // ----------------------------------------------------------------------
        internal void FireMeasuredWidthChanged(object args)
        {
            // Copying the field first keeps an unsubscribe between the check and the call from
            // causing a null call.
            EventHandler<PropertyChangedEventArgs<int>> handler = this.MeasuredWidthChanged;
            if (handler != null)
                handler(this, (PropertyChangedEventArgs<int>)args);
        }

        // ----------------------------------------------------------------------
        /// <summary>
        /// Fire width changed from Cross Process Change
        /// </summary>
        /// <param name="args">width changed args</param>
        // ----------------------------------------------------------------------
        internal void FireWidthChanged(object args)
        {
            EventHandler<PropertyChangedEventArgs<int>> handler = this.WidthChanged;
            if (handler != null)
                handler(this, (PropertyChangedEventArgs<int>)args);
        }

        // ----------------------------------------------------------------------
        /// <summary>
        /// Validate the internal width
        /// </summary>
        /// <param name="_width">local widht</param>
        // ----------------------------------------------------------------------
        private void validate(int _width)
        {
            // A slit whose maximum is still 0 refuses every width, so no move happens without a
            // known range.
            if (MaximumWidth == 0)
            {
                var tOutOfRangeException = new ArgumentOutOfRangeException("MotorizedSlit", width, new System.Text.StringBuilder("Slit Max Uninitialized").ToString());
                throw tOutOfRangeException;
            }
            // Bounds are inclusive: with a maximum of 3000, 10 and 3000 pass, while 9 and 3001
            // throw.
            if (_width < minWidth || _width > maxWidth)
            {
                var tOutOfRangeException = new ArgumentOutOfRangeException("MotorizedSlit", width, new System.Text.StringBuilder("Out of Range value").ToString());
                throw tOutOfRangeException;
            }
        }

        // ----------------------------------------------------------------------
        /// <summary>
        /// reset width of the motorized slit
        /// </summary>
        /// <param name="_width">new width</param>
        // ----------------------------------------------------------------------
        internal void ResetWidth(int _width)
        {
            // Changes the stored value without queuing a device move.
            width.SetActionValueDirectly(_width);
        }

        // ----------------------------------------------------------------------
        /// <summary>
        /// Execute the width of the slit for the instrument
        /// </summary>
        /// <param name="errorCode"></param>
        /// <param name="paramlst">parameters width is needed</param>
        /// <returns></returns>
        // ----------------------------------------------------------------------
        private bool ExecuteWidth(out int errorCode, params object[] paramlst)
        {
            errorCode = 0;
            // The first parameter must be a boxed int; any other type throws InvalidCastException.
            int value = (int)paramlst.GetValue(0);
            // Validation runs before the interop call, so out-of-range widths never reach the
            // device.
            validate(value);

            bool setWidth = APISlit.SetWidth(Infor.monoEnum, Infor.Location, value, out errorCode);

            return setWidth;
        }

        #endregion

    }// Silt
}
