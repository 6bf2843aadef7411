/*
 * Represents a filter wheel that sits inside another device. All instances share one static
 * InternalFilter, each starts out open, and each refuses Open and Close so that its state follows
 * the containing object.
 */
namespace TorleTo.SpectralDevices
{
    using System;
    using TorleTo.SupportServices.Threading;

    /// <summary>
    /// A filter wheel built into another device; it is opened and closed through that device.
    /// </summary>
    public class FilterWheelComponent : FilterWheel
    {
        private static InternalFilter filter = new InternalFilter();

        /// <summary>
        /// Passes true for both keepDeviceOpen and skipCrossProcessUpdate, so the base marks it
        /// open without calling UpdateOrAddDevice; the stayOpen argument is not forwarded.
        /// </summary>
        internal FilterWheelComponent(FilterInfor infor, ref CommandQueue cmdQueue, SynchronizingDispatcher threadDispatcher, bool isConnected, bool stayOpen, DeviceManager dm)
            : base(infor, ref cmdQueue, filter, threadDispatcher, isConnected, true, true, dm)
        {
        }

        internal object Parent { get; set; }

        public override int Open()
        {
            throw new InvalidOperationException("You may only call Open() on the containing object");
        }

        public override void Close()
        {
            throw new InvalidOperationException("You may only call Close() on the containing object");
        }
    }
}
