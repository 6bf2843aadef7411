namespace TorleTo.SpectralDevices
{
    using System;

    /// <summary>
    /// Provided to the SetActionValueStarted handlers when a set command starts to run.
    /// </summary>
    /// <typeparam name="T">Type of the value being set.</typeparam>
    public class SetActionValueStartedEventArgs<T> : EventArgs
    {
        internal SetActionValueStartedEventArgs(T value, double estimatedSecondsToComplete)
        {
            ActionValue = value;
            EstimatedSecondsToComplete = estimatedSecondsToComplete;
        }

        /// <summary>The value being set into the device.</summary>
        public T ActionValue { get; private set; }

        /// <summary>Estimated time in seconds the command takes, NaN when it cannot be estimated.</summary>
        public double EstimatedSecondsToComplete { get; private set; }
    }
}
