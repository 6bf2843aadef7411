/*
 * Opens or closes a monochromator shutter. The ActionProperty, built on the shared command queue,
 * hands each request to ExecuteRequest, which calls SetOpen or SetClosed on the interop shutter
 * with the tag's MonoEnum. Completed changes reach IsOpenChanged subscribers through the
 * dispatcher.
 */
namespace TorleTo.SpectralDevices
{
    using System;
    using TorleTo.SupportServices.Threading;

    /// <summary>
    /// The shutter of a monochromator.
    /// </summary>
    public class Shutter
    {
        private TorleTo.Interop.Arc.Monochromator.Shutter APIShutter;
        private ActionProperty<bool> opened;
        private Tag MonoTag;
        private SynchronizingDispatcher threadDispatcher;

        /// <summary>
        /// Whether the shutter is open.
        /// </summary>
        public ActionProperty<bool> IsOpen
        {
            get { return opened; }
        }

        /// <summary>
        /// Raised when the shutter has opened or closed.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<bool>> IsOpenChanged;

        /// <summary>
        /// The tag is kept by reference and MonoEnum is read at each request, so a later change to
        /// the tag's value is picked up.
        /// </summary>
        internal Shutter(ref CommandQueue cmdQueue, Tag tag, bool open, SynchronizingDispatcher _threadDispatcher)
        {
            MonoTag = tag;
            APIShutter = new TorleTo.Interop.Arc.Monochromator.Shutter();
            opened = new ActionProperty<bool>(cmdQueue, new ActionProperty<bool>.Executor(ExecuteRequest), open, _threadDispatcher);
            opened.PropertyChanged += NotifyOpenChange;
            threadDispatcher = _threadDispatcher;
        }

        internal object Parent { get; set; }

        /// <summary>
        /// Nothing is raised without subscribers or without a dispatcher. The value is captured now
        /// and delivered later by FireOpenedChanged.
        /// </summary>
        internal void NotifyOpenChange(object sender, EventArgs args)
        {
            if (IsOpenChanged != null)
            {
                var changedArgs = new PropertyChangedEventArgs<bool>(opened.ActionValue);
                if (threadDispatcher != null)
                {
                    threadDispatcher.BeginInvoke<PropertyChangedEventArgs<bool>>(new Action<PropertyChangedEventArgs<bool>>(FireOpenedChanged), changedArgs, null, null);
                }
            }
        }

        internal void FireOpenedChanged(object args)
        {
            var handler = IsOpenChanged;
            if (handler != null)
                handler(this, (PropertyChangedEventArgs<bool>)args);
        }

        /// <summary>
        /// paramlst[0] must be a bool: true opens and false closes, and the API call's result is
        /// returned unchanged.
        /// </summary>
        internal bool ExecuteRequest(out int errorCode, params object[] paramlst)
        {
            var open = (bool)paramlst.GetValue(0);
            if (open)
                return APIShutter.SetOpen(MonoTag.MonoEnum, out errorCode);
            return APIShutter.SetClosed(MonoTag.MonoEnum, out errorCode);
        }
    }
}
