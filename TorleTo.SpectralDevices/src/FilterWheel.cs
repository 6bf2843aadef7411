/*
 * Drives a filter wheel through an IExternalFilter object and exposes its position as an
 * ActionProperty built on the shared command queue. A position request goes through
 * ExecuteRequest, which validates the range, moves the wheel and replaces the requested value with
 * the position read back. Position changes reach FilterNumberChanged subscribers through the
 * dispatcher. EstimateTimeToFilterNumber supplies the property's time estimate without waiting for
 * the command lock.
 */
namespace TorleTo.SpectralDevices
{
    using System;
    using System.Text;
    using System.Threading;
    using TorleTo.SpectralDevices.Core.Device;
    using TorleTo.SupportServices.Threading;

    /// <summary>
    /// Common behaviour of filter wheels, whether stand-alone or built into another device.
    /// </summary>
    public abstract class FilterWheel : SpectralDevice
    {
        private readonly FilterInfor infor;
        /// <summary>
        /// Created in the constructor with ExecuteRequest as executor, the current position as
        /// starting value and EstimateTimeToFilterNumber as estimator.
        /// </summary>
        private readonly ActionProperty<int> FilterPosition;
        private SynchronizingDispatcher threadDispatcher;
        internal IExternalFilter filterObj;
        private readonly CommandQueue cmdQueue;
        private TorleTo.Interop.Arc.Utility MonoUtility = new TorleTo.Interop.Arc.Utility();

        /// <summary>
        /// The filter position of the wheel.
        /// </summary>
        public ActionProperty<int> FilterNumber
        {
            get { return FilterPosition; }
        }

        /// <summary>
        /// Raised when the filter position has changed.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<int>> FilterNumberChanged;

        /// <summary>
        /// Estimated time in seconds to move to the given filter position, NaN when it cannot be estimated now.
        /// </summary>
        public double EstimateTimeToFilterNumber(int number)
        {
            // Throws ObjectDisposedException whenever the device is not open here.
            if (!IsOpen)
                throw new ObjectDisposedException(tag.SerialNumber);

            var seconds = double.NaN;
            // A zero timeout means a busy command queue gives NaN at once instead of blocking. A
            // reply of 2500 ms becomes 2.5 seconds, and a failed query also leaves NaN.
            if (Monitor.TryEnter(cmdQueue.CommandLock, 0))
            {
                try
                {
                    int errorCode;
                    var milliseconds = 0;
                    if (filterObj.GetPositionProcessTime(infor.MonoEnum, number, out milliseconds, out errorCode))
                    {
                        seconds = milliseconds / 1000d;
                    }
                    else
                    {
                        var message = new StringBuilder();
                        MonoUtility.ErrorToEnglish(errorCode, message);
                    }
                }
                finally
                {
                    Monitor.Exit(cmdQueue.CommandLock);
                }
            }
            return seconds;
        }

        /// <summary>
        /// Like MaximumFilterNumber, this is available only while the device is open here.
        /// </summary>
        public int MinimumFilterNumber
        {
            get
            {
                if (!IsOpen)
                    throw new ObjectDisposedException(tag.SerialNumber);
                return infor.MinimumFilterPosition;
            }
        }

        public int MaximumFilterNumber
        {
            get
            {
                if (!IsOpen)
                    throw new ObjectDisposedException(tag.SerialNumber);
                return infor.MaximumFilterPosition;
            }
        }

        public override int Open()
        {
            return base.Open();
        }

        internal FilterInfor Infor
        {
            get { return infor; }
        }

        /// <summary>
        /// Passes false for inUseAnywhere, so the base writes the entry as in use only when
        /// stayOpen is set, unless skipXPUpdate skips the write.
        /// </summary>
        internal FilterWheel(FilterInfor infor, ref CommandQueue cmdQueue, IExternalFilter FilterObj, SynchronizingDispatcher _threadDispatcher, bool isConnected, bool stayOpen, bool skipXPUpdate, DeviceManager dm)
            : base(infor, isConnected, stayOpen, skipXPUpdate, dm, false)
        {
            this.infor = infor;
            this.cmdQueue = cmdQueue;
            filterObj = FilterObj;
            threadDispatcher = _threadDispatcher;
            FilterPosition = new ActionProperty<int>(cmdQueue, new ActionProperty<int>.Executor(ExecuteRequest), infor.CurrentFilterPosition, _threadDispatcher, new ActionProperty<int>.GetTimeToComplete(EstimateTimeToFilterNumber));
            FilterPosition.PropertyChanged += NotifyPositionChange;
        }

        /// <summary>
        /// Raises nothing when there are no subscribers or no dispatcher. Otherwise
        /// FirePositionChanged runs asynchronously with the position read at notification time.
        /// </summary>
        internal void NotifyPositionChange(object sender, EventArgs e)
        {
            if (FilterNumberChanged != null)
            {
                var args = new PropertyChangedEventArgs<int>(FilterPosition.ActionValue);
                if (threadDispatcher != null)
                {
                    threadDispatcher.BeginInvoke<PropertyChangedEventArgs<int>>(new Action<PropertyChangedEventArgs<int>>(FirePositionChanged), args, null, null);
                }
            }
        }

        internal void FirePositionChanged(object args)
        {
            // The handler is copied first, so a subscriber removed in the meantime does not cause
            // a call on null.
            var handler = FilterNumberChanged;
            if (handler != null)
                handler(this, (PropertyChangedEventArgs<int>)args);
        }

        /// <summary>
        /// Both bounds are inclusive: with a range of 1 to 6, positions 0 and 7 throw while 1 and 6
        /// pass.
        /// </summary>
        protected void validate(int filterPosition)
        {
            if (filterPosition < infor.MinimumFilterPosition || filterPosition > infor.MaximumFilterPosition)
                throw new ArgumentOutOfRangeException("filter position", filterPosition, "Exceeded min max input values");
        }

        /// <summary>
        /// Returns the position even when errorCode is positive; the error is not raised.
        /// </summary>
        protected int readValue()
        {
            int position, errorCode;
            filterObj.GetPosition(infor.MonoEnum, out position, out errorCode);
            if (errorCode > 0)
            {
                var message = new StringBuilder();
                MonoUtility.ErrorToEnglish(errorCode, message);
            }
            return position;
        }

        /// <summary>
        /// paramlst[0] carries the requested position in and the read-back position out, so the
        /// executor's caller gets the position read after the move. An out-of-range request throws
        /// before the wheel is touched.
        /// </summary>
        internal virtual bool ExecuteRequest(out int errorCode, params object[] paramlst)
        {
            var position = (int)paramlst.GetValue(0);
            validate(position);
            var result = filterObj.SetPosition(infor.MonoEnum, position, out errorCode);
            paramlst.SetValue(readValue(), 0);
            return result;
        }
    }
}
