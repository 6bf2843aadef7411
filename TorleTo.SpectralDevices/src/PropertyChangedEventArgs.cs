using System;

namespace TorleTo.SpectralDevices
{
    /// <summary>
    /// Provides data for property change events.
    /// </summary>
    /// <typeparam name="T">Type <code>T</code> represent the type of an assignable property or an action property</typeparam>
    public class PropertyChangedEventArgs<T> : EventArgs
    {
        /// <summary>
        /// Readonly, so a handler cannot change the value seen by later handlers.
        /// </summary>
        private readonly T value;

        ///<summary>
        ///gets a value representing selected property value
        ///</summary>
        public T Value 
        {
            get { return this.value; }
        }

        internal PropertyChangedEventArgs(T Value)
        {
            this.value = Value;
        }

    }
}
