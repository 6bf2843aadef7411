using System;

namespace TorleTo.SensingDevices
{
    /// <summary>
    /// Provides event data used to indicate a property has changed.
    /// </summary>
    public class PropertyChangedEventArgs<T> : EventArgs
    {
        /// <summary>
        /// Immutable after construction, so one instance can be shared among all handlers.
        /// </summary>
        private readonly T _value;
        /// <summary>
        /// The new value of the Property.
        /// </summary>
        public T Value
        {
            get { return _value; }
        }
        internal PropertyChangedEventArgs(T value)
        {
            _value = value;
        }
    }
}
