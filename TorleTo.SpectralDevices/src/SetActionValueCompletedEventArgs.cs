namespace TorleTo.SpectralDevices
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// This is the EventArgs as provided to the AsyncCompleted event handlers.
    /// The ActionValue is the value set into the device.
    /// </summary>
    /// <typeparam name="T">Type of the ActionValue, usually corresponds to the action it's attached to.</typeparam>
    public class SetActionValueCompletedEventArgs<T> : AsyncCompletedEventArgs
    {
        private readonly T value;

        /// <summary>
        /// This is the value set into the device.
        /// </summary>
        public T ActionValue
        {
            // Reading the value rethrows the stored error, or throws if the operation was
            // cancelled, so handlers should check Error and Cancelled first.
            get
            {
                RaiseExceptionIfNecessary();
                return value;
            }
        }

        internal SetActionValueCompletedEventArgs(T value, Exception exception, bool cancelled) : base(exception, cancelled, null)
        {
            this.value = value;
        }
    }
}
