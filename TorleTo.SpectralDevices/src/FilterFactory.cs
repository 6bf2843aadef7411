using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

using TorleTo.Interop.Arc.ExternalFilterWheel;
using TorleTo.SupportServices.Logging;
using TorleTo.SupportServices.Threading;

namespace TorleTo.SpectralDevices
{
    /// <summary>
    /// Builds stand-alone filter wheels and reads their state from the hardware. Every hardware
    /// call holds the command lock, so no queued command runs in between.
    /// </summary>
    internal class FilterFactory
    {
        private CommandQueue cmdQueue;
        private readonly DeviceManager devMgr;
        private readonly Communication ArcExtComm = new Communication();
        private readonly TorleTo.Interop.Arc.ExternalFilterWheel.FilterWheel ArcFilter = new TorleTo.Interop.Arc.ExternalFilterWheel.FilterWheel();
        private readonly TorleTo.Interop.Arc.Utility MonoUtility = new TorleTo.Interop.Arc.Utility();

        public FilterFactory(ref CommandQueue cmdQueue, DeviceManager dm)
        {
            this.cmdQueue = cmdQueue;
            devMgr = dm;
        }

        /// <summary>
        /// A wheel found by a scan; its position range is read when it is opened. The instrument
        /// enum is not used, the tag addresses the wheel.
        /// </summary>
        public FilterWheelDevice CreateFilter(int instrumentEnum, Tag tag, SynchronizingDispatcher threadDispatcher, bool isConnected, bool stayOpen, bool skipXPUpdate)
        {
            return new FilterWheelDevice(new FilterInfor(0, 0, 0, tag), ref cmdQueue, threadDispatcher, isConnected, stayOpen, skipXPUpdate, devMgr);
        }

        /// <summary>A wheel known only from the cross process file: not connected, not written back to the file.</summary>
        public FilterWheelDevice CreateFilterTemplate(int instrumentEnum, Tag tag, SynchronizingDispatcher threadDispatcher)
        {
            return CreateFilter(instrumentEnum, tag, threadDispatcher, false, false, true);
        }

        /// <summary>
        /// Opens the wheel by its serial number and reads its position range and current position.
        /// A serial number that is not an integer leaves the device unchanged.
        /// </summary>
        public void UpdateFilter(FilterWheelDevice device, SynchronizingDispatcher threadDispatcher)
        {
            int serial;
            if (!int.TryParse(device.SerialNumber, NumberStyles.Integer, CultureInfo.InvariantCulture, out serial))
                return;

            lock (cmdQueue.CommandLock)
            {
                int filterEnum, model, errorCode;
                if (!ArcExtComm.OpenSerial(serial, out filterEnum, out model, out errorCode))
                    handleError(errorCode);
                device.monoEnum = filterEnum;
                device.IsConnected = true;

                int minimum, maximum, position;
                if (!ArcFilter.GetMinPosition(filterEnum, out minimum, out errorCode))
                    handleError(errorCode);
                if (!ArcFilter.GetMaxPosition(filterEnum, out maximum, out errorCode))
                    handleError(errorCode);
                if (!ArcFilter.GetPosition(filterEnum, out position, out errorCode))
                    handleError(errorCode);
                device.Infor.MinimumFilterPosition = minimum;
                device.Infor.MaximumFilterPosition = maximum;
                device.Infor.CurrentFilterPosition = position;
                device.FilterNumber.SetActionValueDirectly(position);
            }
        }

        /// <summary>
        /// Reads the position after a reopen; a change is written into the model at once and its
        /// notification returned, for the caller to run after leaving its locks.
        /// </summary>
        internal List<Action> RefreshDevice(FilterWheelDevice device)
        {
            var actions = new List<Action>();
            int position, errorCode;
            if (!ArcFilter.GetPosition(device.Infor.MonoEnum, out position, out errorCode))
                handleError(errorCode);
            if (position != device.FilterNumber.ActionValue)
            {
                device.FilterNumber.SetActionValueDirectly(position);
                actions.Add(() => device.NotifyPositionChange(this, EventArgs.Empty));
            }
            return actions;
        }

        private void handleError(int errorCode)
        {
            var buffer = new StringBuilder();
            MonoUtility.ErrorToEnglish(errorCode, buffer);
            var message = String.Format("FilterWheel Error {0} {1}", errorCode, buffer);
            var ioEx = new System.IO.IOException(message);
            Logger.ReportException(message, ioEx);
            throw ioEx;
        }
    }
}
