/*
 * A stand-alone filter wheel that opens the hardware through a FilterFactory when Open is called
 * and closes it again on Close; all instances share one static ExternalFilter. Three specific
 * error codes from a move mark the device disconnected. ForceReopen reopens the serial link and
 * refreshes the device.
 */
namespace TorleTo.SpectralDevices
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using TorleTo.SupportServices.Threading;

    /// <summary>
    /// A stand-alone filter wheel.
    /// </summary>
    public class FilterWheelDevice : FilterWheel
    {
        private static ExternalFilter filter = new ExternalFilter();
        private FilterFactory filterFactory_;
        private CommandQueue cmdQueue;
        private SynchronizingDispatcher threadDispatcher;

        /// <summary>
        /// Needs a prior Open, since filterFactory_ is created there. The serial number is parsed
        /// as an invariant-culture integer, so a non-numeric serial throws FormatException. The new
        /// handle is stored in both Infor and tag before the factory refresh.
        /// </summary>
        internal List<Action> ForceReopen()
        {
            int filterEnum, reserved1, reserved2;
            var communication = new TorleTo.Interop.Arc.ExternalFilterWheel.Communication();
            if (!communication.OpenSerial(int.Parse(tag.SerialNumber, CultureInfo.InvariantCulture), out filterEnum, out reserved1, out reserved2))
                throw new InvalidOperationException("ForceReopen failed to open FilterWheel!");

            monoEnum = filterEnum;
            return filterFactory_.RefreshDevice(this);
        }

        /// <summary>
        /// A fresh factory is built on each open, and UpdateFilter runs before base.Open marks the
        /// device in use in the file.
        /// </summary>
        public override int Open()
        {
            if (IsOpen || IsOpenElsewhere)
                return -1;

            filterFactory_ = new FilterFactory(ref cmdQueue, DeviceManager.Instance());
            filterFactory_.UpdateFilter(this, threadDispatcher);
            return base.Open();
        }

        /// <summary>
        /// Closes the hardware under the command lock first, then base.Close clears the in-use
        /// flag.
        /// </summary>
        public override void Close()
        {
            CloseFilterWheelDevice();
            base.Close();
        }

        public override void Dispose(bool disposeUnmanaged)
        {
            if (!isDisposed)
            {
                if (disposeUnmanaged && IsOpen)
                    Close();
            }
            isDisposed = true;
        }

        internal FilterWheelDevice(FilterInfor infor, ref CommandQueue cmdQueue, SynchronizingDispatcher threadDispatcher, bool isConnected, bool stayOpen, bool skipXPUpdate, DeviceManager dm)
            : base(infor, ref cmdQueue, filter, threadDispatcher, isConnected, stayOpen, skipXPUpdate, dm)
        {
            this.cmdQueue = cmdQueue;
            this.threadDispatcher = threadDispatcher;
        }

        internal int CloseFilterWheelDevice()
        {
            var errorCode = 0;
            lock (cmdQueue.CommandLock)
            {
                filter.close(Infor.MonoEnum, out errorCode);
            }
            return errorCode;
        }

        internal override int monoEnum
        {
            set
            {
                Infor.MonoEnum = value;
                tag.MonoEnum = value;
            }
        }

        internal sealed override bool ExecuteRequest(out int errorCode, params object[] paramlst)
        {
            var position = (int)paramlst.GetValue(0);
            validate(position);
            var result = filterObj.SetPosition(Infor.MonoEnum, position, out errorCode);
            // With any of these three codes, a device open here is marked disconnected, which also
            // records the change in the cross-process file.
            if (errorCode == 1004 || errorCode == 1002 || errorCode == 3002)
            {
                if (IsOpen)
                    IsConnected = false;
            }
            paramlst.SetValue(readValue(), 0);
            return result;
        }
    }
}
