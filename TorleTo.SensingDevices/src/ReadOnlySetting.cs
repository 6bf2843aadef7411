using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using TorleTo.Interop.PI;
using TorleTo.SupportServices.Threading;

namespace TorleTo.SensingDevices
{
    /// <summary>
    /// ReadOnlySetting provides read access to a setting and notifies callers
    /// when the setting reaches a requested status value.
    /// </summary>
    /// <typeparam name="T"> The type of the setting value</typeparam>
    public class ReadOnlySetting<T> : Setting<T>
    {
        private ParameterName parameterID_;
        private string parameterName_;
        private readonly object callTasksLock_ = new object();
        /// <summary>
        /// Waiters are grouped by the status value they wait for; each key has at least one task,
        /// and the key is removed once it fires or its last waiter cancels.
        /// </summary>
        private readonly Dictionary<T, List<TaskCompletionSource<object>>> callbacks_ = new Dictionary<T, List<TaskCompletionSource<object>>>();
        private IReadStrategy<T> ValueStrategy;
        /// <summary>
        /// Kept in a field so the native callback delegate stays reachable while registered and the
        /// same instance is passed when cancelling.
        /// </summary>
        private Delegate callbackFromPICAM_;

#pragma warning disable 414
        private setDelegate delegateMethod;
#pragma warning restore 414
        internal ReadOnlySetting(long cameraHandle, ParameterName parameterId, string parameterName,
            IReadStrategy<T> valueStrategy,
            SynchronizingDispatcher threadDispatcher)
            : base(cameraHandle, parameterId, parameterName, threadDispatcher)
        {
            this.parameterName_ = parameterName;
            this.parameterID_ = parameterId;
            this.ValueStrategy = valueStrategy;
            callbackFromPICAM_ = new PICamStatusChanged(this.StatusChanged);
        }

        private void StatusChanged(long cameraHandle, ParameterName parameterId,
            int value, PicamError error)
        {
            // The native status arrives as int and is unboxed to T, so T must be int here.
            T callValue = (T)((object) value);
            List<TaskCompletionSource<object>> tasksToNotify = new List<TaskCompletionSource<object>>();
            // Matching tasks are taken out under the lock but completed outside it, so
            // continuations that run inline cannot re-enter while the lock is held.
            lock (callTasksLock_)
            {
                if (callbacks_.ContainsKey(callValue))
                {
                    tasksToNotify.AddRange(callbacks_[callValue]);
                    callbacks_.Remove(callValue);
                }
                else
                {
                    // A status nobody waits for is ignored.
                    return;
                }
            }

            foreach (TaskCompletionSource<object> source in tasksToNotify)
            {
                source.TrySetResult(null);
            }
        }

        
        /// <summary>
        /// Registers the set camera to be notified of a future change to the
        /// ValueForNotify in the Picam Parameter. The notification does not
        /// occur until the requested value is set by some external process.
        /// </summary>
        /// <param name="valueForNotification">
        /// The value that is to be used to notify the set camera.
        /// </param>
        /// <param name="tokenToCancel">
        /// The token by which the caller can cancel notification request for.
        /// the camera.
        /// </param>
        /// <returns>A task that completes when the supplied value is reached,
        /// or is canceled through the token.</returns>
        public Task RegisterForStatusNotification(T valueForNotification, CancellationToken tokenToCancel)
        {
            TaskCompletionSource<object> taskSource = new TaskCompletionSource<object>();
            lock (callTasksLock_)
            {
                // The strategy is registered only for the first waiter on a value; later waiters
                // share that registration.
                if (callbacks_.ContainsKey(valueForNotification))
                {
                    callbacks_[valueForNotification].Add(taskSource);
                }
                else
                {
                    var taskList = new List<TaskCompletionSource<object>>();
                    taskList.Add(taskSource);
                    callbacks_.Add(valueForNotification, taskList);
                    this.ValueStrategy.RegisterForStatusNotification(valueForNotification, this.callbackFromPICAM_);
                }
            }
            // Registered once the task is listed, so a token that is already cancelled runs the
            // callback at once and finds the task to cancel. CancellationToken.None can never be
            // cancelled, so no callback is registered for it.
            if (tokenToCancel != CancellationToken.None)
            {
                tokenToCancel.Register(() => this.CancelStatusNotification(valueForNotification, taskSource));
            }
            return taskSource.Task;
        }

        private void CancelStatusNotification(T valueForNotification, TaskCompletionSource<object> toCancel)
        {
            lock (callTasksLock_)
            {
                if (!callbacks_.ContainsKey(valueForNotification))
                {
                    return;
                }
                // Only when the cancelled task is the sole waiter is the value dropped and the
                // strategy registration cancelled.
                if ((callbacks_[valueForNotification].Count == 1) && (callbacks_[valueForNotification][0] == toCancel))
                {
                    callbacks_.Remove(valueForNotification);
                    this.ValueStrategy.CancelStatusNotification(valueForNotification, this.callbackFromPICAM_);
                }
                else
                {
                    callbacks_[valueForNotification].Remove(toCancel);
                }
                // TrySetCanceled has no effect if the task already completed because the status
                // was reached first.
                toCancel.TrySetCanceled();
            }
        }

        /// <summary>
        /// Estimates the time for a status change for the requested value.
        /// </summary>
        /// <param name="valueToEstimate">The value to estimate a change for.</param>
        /// <returns>The estimated time in milliseconds for the set to change to
        /// the requested value.</returns>
        public int EstimateTimeForStatus(T valueToEstimate)
        {
            return ValueStrategy.EstimateTimeForStatus(valueToEstimate);
        }

        /// <summary>
        /// Provides whether or not the Set can wait for a status change to
        /// complete.
        /// </summary>
        public bool CanWaitForStatus
        {
            get { return ValueStrategy.CanWaitForStatus; }
        }

        /// <summary>
        /// The list of values that the ReadOut can produced.
        /// </summary>
        public ReadOnlyCollection<T> StatusPurview
        {
            get
            {
                return ValueStrategy.StatusPurview;
            }
        }
        
        /// <summary>
        /// Waits for a status to occur using the requested value. The set will
        /// be waited for in the calling thread and a timeout may be specified.
        /// </summary>
        /// <param name="valueToWaitFor">
        /// The value to wait for in the Set.
        /// </param>
        /// <param name="timeMilliseconds">
        /// The time to wait, in milliseconds.
        /// </param>
        /// <returns>True if the value was reached, false if the wait timed out.</returns>
        public bool WaitForStatus(T valueToWaitFor, int timeMilliseconds)
        {
            return ValueStrategy.WaitForStatus(valueToWaitFor, timeMilliseconds);
        }

        public delegate void StatusChangedDelegate(T Value, Exception exception);
        
        /// <summary>
        /// Builds a setting with no camera handle or parameter id; value, access and relevance all
        /// come from the strategy.
        /// </summary>
        internal ReadOnlySetting(string parameterName, IReadStrategy<T> _ValueStrategy,
            SynchronizingDispatcher threadDispatcher)
            : base(0, 0, parameterName, threadDispatcher)
        {
            this.parameterName_ = parameterName;
            this.ValueStrategy = _ValueStrategy;
        }

        protected override T GetTypedValue()
        {
            return ValueStrategy.GetTypedValue();
        }
        
        protected override bool GetIsRelevant()
        {
            // Held in a field so the base relevance query can be handed to the strategy as a
            // delegate.
            delegateMethod = base.GetIsRelevant;
            return ValueStrategy.GetIsRelevant(delegateMethod);
        }

        protected override ConstraintManager<T> GetConstraintManager()
        {
            // Read-only settings have no constraints, so ConstraintManager is always null here.
            return null;
        }

        protected override ValueAccess GetAccess()
        {
            return ValueStrategy.GetAccess();
        }

        protected override SettingDynamics GetSettingDynamics()
        {
            return ValueStrategy.GetSettingDynamics();
        }

        private delegate bool setDelegate();
    }
}
