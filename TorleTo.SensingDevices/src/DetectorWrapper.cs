using TorleTo.Interop.PI;
using TorleTo.SupportServices.Threading;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace TorleTo.SensingDevices
{
    /// <summary>
    /// Read-Write Strategy
    /// </summary>
    internal interface IReadWriteStrategy<T>
    {
        /// <summary>
        /// Retrieves current value for parameter.
        /// </summary>
        T GetRWTypedValue();

        /// <summary>
        /// Commits value for parameter to detector.
        /// </summary>
        void SetRWTypedValue(T value);

        /// <summary>
        /// Returns true if the suggested set value violates any constraint rules for the parameter.
        /// </summary>
        bool CanSetRWTypedValue(T value);

        /// <summary>
        /// Returns the default value for the parameter.
        /// </summary>
        T GetDefaultValue();
    }

    /// <summary>
    /// Read-Only Strategy
    /// </summary>
    internal interface IReadStrategy<T>
    {
        /// <summary>
        /// Retrieves current value for parameter.
        /// </summary>
        T GetTypedValue();

        //Readonly and RW
        /// <summary>
        /// True if a status type value can be waited for, i.e. global shutter / exposure status.
        /// </summary>
        bool CanWaitForStatus { get; }

        /// <summary>
        /// For status parameters which can be waited for, get the collection of values from the strategy to wait for.
        /// </summary>
        ReadOnlyCollection<T> StatusPurview { get; }

        /// <summary>
        /// For status parameters which can be waited for, this method will wait for a specified amount of time (in MS) for the value provided.
        /// </summary>
        bool WaitForStatus(T valueToWaitFor, int timeMilliseconds);

        /// <summary>
        /// For status parameters which can be waited for, this method will give an initial time estimate for when the parameter will reach the requested value.
        /// </summary>
        int EstimateTimeForStatus(T valueToWaitFor);

        // Delegate mode.
        bool RegisterForStatusNotification(T valueForNotification, Delegate callbackToRegister);
        /// <summary>
        /// Pairs with RegisterForStatusNotification and takes the same value and delegate that were
        /// registered.
        /// </summary>
        bool CancelStatusNotification(T valueForNotification, Delegate callbackThatWasRegistered);
        /// <summary>
        /// Get Access for parameter.
        /// </summary>
        /// <returns> R/O, R/W or W/O </returns>
        ValueAccess GetAccess();

        /// <summary>
        /// Get the settings dynamics
        /// </summary>
        SettingDynamics GetSettingDynamics();

        /// <summary>
        /// Checks if the parameter is enabled
        /// </summary>
        /// <returns>True if the parameter can be set</returns>
        bool GetIsRelevant(Delegate methodAddress);
    }
}
