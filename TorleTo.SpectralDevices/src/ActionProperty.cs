using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TorleTo.SupportServices.Logging;
using TorleTo.SupportServices.Threading;
using System.Diagnostics;
using System.Threading;
using TorleTo.Interop.Arc;
namespace TorleTo.SpectralDevices
{
    public partial class ActionProperty<T>:IActionProperty
    {

        /// <summary>
        /// SetActionValueStarted Event, triggered when a \ set ActionProperty starts executing
        /// </summary>
        public event EventHandler<SetActionValueStartedEventArgs<T>> SetActionValueStarted;
        /// <summary>
        /// SetActionValueCompleted Event, triggered when a \ set ActionProperty completes execution
        /// </summary>
        public event EventHandler<SetActionValueCompletedEventArgs<T>> SetActionValueCompleted;

        /// <summary>
        /// Written without taking InputLock here; ActionValue reads under InputLock, so writers
        /// from the worker side should hold GetLock() for the reader to see a consistent value.
        /// </summary>
        private T                    currentValue;  // The value of the ActionProperty
        /// <summary>
        /// 1 while a set command is queued or running, 0 otherwise. Read via
        /// Interlocked.CompareExchange(ref busy, 0, 0), which returns the value without changing
        /// it.
        /// </summary>
        private int busy;
        /// <summary>
        /// Records whether the pending command came from the blocking setter. Completion code uses
        /// it to decide whether a cancel is rethrown as OperationCanceledException.
        /// </summary>
        private volatile bool IsSync;
        /// <summary>
        /// Holds the last error built by ErrorHandler. The blocking setter rethrows it after the
        /// wait ends.
        /// </summary>
        private Exception IOError;
        private CommandQueue cmdQueue;
        private Command command;
        private SynchronizingDispatcher threadDispatcher;

        /// <summary>
        /// Replaces the cached value without queueing a command or raising any event. Used to
        /// resync with the hardware state read on Open.
        /// </summary>
        internal void SetActionValueDirectly(T Value)
        {
            currentValue = Value;
        }

        /// <summary>
        /// Returns the current value of the ActionProperty
        /// If the ActionProperty is busy, this call will 
        /// wait until it is done
        /// </summary>
        /// <returns>ActionPropery current T value</returns>
        public T ActionValue
        {
            get
            {
                // Shares InputLock with the setters and Cancel, so a read never interleaves with
                // queueing or cancelling a command.
                lock (InputLock)
                {
                    return currentValue;
                }
            }
            // Blocking set: queues the command, then waits up to 180000 ms (3 minutes) for
            // SyncClient. If the wait times out, the method returns without throwing unless
            // IOError was set.
            set
            {
                // atomic checks test->set
                if (Interlocked.CompareExchange(ref this.busy, 1, 0) == 1)
                {
                    InvalidOperationException e =
                        new InvalidOperationException();
                    Logger.ReportException("Failed to set action property because it is busy.", e);
                    throw e;
                }
                lock (InputLock)
                {
                    // For a value type T such as bool, this test is always false; it only rejects
                    // null when T is a reference type.
                    if (value == null)
                    {
                        ArgumentNullException e =
                            new ArgumentNullException();
                        Interlocked.Exchange(ref this.busy, 0);
                        Logger.ReportException("ActionProperty::ActionValue ", e);
                        throw e;
                    }
                    // atomic test-single If->set
                    Interlocked.Exchange(ref this.busy, 1);
                    // Must be set before the command is queued, because the worker may run the
                    // command and consult IsSync immediately.
                    IsSync = true;
                    this.command = new Command(ExecuteRequest, new object[] { value });
                    cmdQueue.AddCommand(command);
                }
                // SyncClient is manual-reset, so it is reset here after a successful wait;
                // otherwise the next blocking set would return at once.
                if (SyncClient.WaitOne(180000, true))
                    SyncClient.Reset();
                // IOError is cleared when the next command starts, so only this command's error is
                // thrown here.
                if (IOError != null)
                    throw IOError;
            }
        }
        /// <summary>
        /// Asynchronous setter for the ActionProperty
        /// The SetActionValueStarted and SetActionValueCompleted event 
        /// will be fired on completion of this function.
        /// If the ActionProperty is already busy executing a previous
        /// call an InvalidOperationException will be thrown.
        /// </summary>
        /// <param name="value">The new value of the ActionProperty</param>
        public void SetActionValueAsync(T value)
        {
            // atomic checks test->set
            if (Interlocked.CompareExchange(ref this.busy, 1, 0) == 1)
            {
                InvalidOperationException e =
                    new InvalidOperationException();
                Logger.ReportException("Failed to set action property asynchronously because it is busy.", e);
                throw e;
            }
            // Same queueing as the blocking setter, but the caller does not wait. The result is
            // reported only through SetActionValueCompleted.
            lock (InputLock)
            {
                if (value == null)
                {
                    ArgumentNullException e =
                        new ArgumentNullException("Action Property", "Input Error");
                    Interlocked.Exchange(ref this.busy, 0);
                    Logger.ReportException("ActionProperty::SetActionValueAsync", e);
                    throw e;
                }
                // atomic test-single If->set
                Interlocked.Exchange(ref this.busy, 1);
                IsSync = false;
                this.command = new Command(ExecuteRequest, new object[] { value });
                cmdQueue.AddCommand(command);
            }
        }

        /// <summary>
        /// syncRoot guards event raising; InputLock guards command state and is handed out by
        /// GetLock().
        /// </summary>
        private readonly object   syncRoot = new object();
        private readonly object   InputLock = new object();
        /// <summary>
        /// True if the ActionProperty is busy executing a set command 
        /// in the worker thread
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return (Interlocked.CompareExchange(ref this.busy, 0, 0) == 1);
            }
        }
        /// <summary>
        /// Attempt to cancel the last outstanding set command on this property
        /// </summary>
        /// <returns>True if successfully canceled, false otherwise</returns>
        public bool Cancel()
        {
            bool result = false;
            // atomic checks test->set
            if (Interlocked.CompareExchange(ref this.busy, 0, 0) == 0)
            {
                InvalidOperationException e = new InvalidOperationException();
                Logger.ReportException("To late to cancel command.", e);
                throw e;
            }
            lock (InputLock)
            {
                try
                {
                    // Queue.Cancel also locks on the queue instance
                    // lock order must always be ActionProperty->Queue to avoid
                    // deadlock
                    result = cmdQueue.Cancel(command);
                    // On success the queued parameter is reported as the final value, with
                    // cancelled set to true.
                    if (result)
                    {
                        // if the cancel succeed, the comman will not be
                        // executed.  It should be invalid to call Cancel()
                        // or to do anything else with this command from this point
                        // forward
                       Interlocked.Exchange(ref this.busy, 0);
                        if (IsSync)
                            SyncClient.Set();
                        // Index 0 is the value placed in the parameter array by the setter.
                        T tmp = (T)command.GetParameters().GetValue(0);
                        InvokeActionValueCompleted(tmp, null, result, false);
                    }
                }
                catch (Exception e)
                {
                    // The only exception at this point should be the fact that
                    // the command is no longer in the command queue.  This
                    // would occur if we attempted to call Cancel too late,
                    // after the command had been triggered.
                    InvokeActionValueCompleted(this.currentValue, e, result, true);
                }
            }
            return result;
        }

        internal event EventHandler DeviceLost;

        internal SynchronizingDispatcher ThreadDispatcher
        {
            get { return threadDispatcher; }
        }

        /// <summary>
        /// Returns true only when a listener exists and the event was queued on the dispatcher.
        /// Called while Cancel holds InputLock.
        /// </summary>
        private bool InvokeActionValueCompleted(T value, Exception e, bool cancelled, bool throwBack)
        {
            bool result = false;
            if (SetActionValueCompleted != null)
            {
                lock (syncRoot)
                {
                    // A cancel of a blocking set throws instead of raising the event. This only
                    // runs when at least one listener is subscribed.
                    if (cancelled && IsSync)
                    {
                        e = new OperationCanceledException("OperationCanceledException", e);
                        throw e;
                    }
                    SetActionValueCompletedEventArgs<T>
                                  actionValueCompletedEvt
                                      = new SetActionValueCompletedEventArgs<T>(value, e, cancelled);
                    // The event is raised on the dispatcher thread, not the caller's, so handlers
                    // run after this method returns.
                    if (threadDispatcher != null)
                        threadDispatcher.BeginInvoke<SetActionValueCompletedEventArgs<T>>
                                                    (FireSetActionValueCompleted, actionValueCompletedEvt,
                                                                               null, null);
                    result = true;
                }
            }
            else
            {
                // if nobody's listening, throw back from Cancel call
                if (throwBack)
                    throw e;
            }
            return result;
        }
        /// <summary>
        /// Each listener runs in its own try block, so one failing handler does not stop the rest;
        /// their exceptions are discarded.
        /// </summary>
        internal void FireSetActionValueCompleted(object args)
        {
            EventHandler<SetActionValueCompletedEventArgs<T>> receiver = SetActionValueCompleted;
            if (receiver != null)
            {
                // For each listener in the invocation list
                foreach (EventHandler<SetActionValueCompletedEventArgs<T>> client in receiver.GetInvocationList())
                {
                    try
                    {
                        // Invoke event
                        client(this, (SetActionValueCompletedEventArgs<T>)args);
                    }
                    catch (Exception)
                    {
                        // Catch any errors thrown later in the chain
                        // by the listeners
                    }
                }
            }
        }
        internal event EventHandler<EventArgs> PropertyChanged;
        /// <summary>
        /// Manual-reset and initially unsignalled; the blocking setter waits on it and then resets
        /// it.
        /// </summary>
        private volatile EventWaitHandle SyncClient =
            new EventWaitHandle(false, EventResetMode.ManualReset);

        internal delegate bool Executor(out int errorInfor, object[] paramlst);
        private event Executor ExecuteClientMethod;

        /// <summary>
        /// The dispatcher is checked only after the other fields are assigned. A null dispatcher
        /// throws ArgumentException, and any other null argument is accepted.
        /// </summary>
        internal ActionProperty(CommandQueue cmdQueue, Executor clientMethod,
                                     T Value, SynchronizingDispatcher _threadDispatcher)
        {
            ExecuteClientMethod = clientMethod;
            this.cmdQueue = cmdQueue;
            this.currentValue = Value;
            if (_threadDispatcher == null)
            {
                throw new ArgumentException("Spectral.ActionProperty invalid threadDispatcher");
            }
            threadDispatcher = _threadDispatcher;
        }

        internal delegate double GetTimeToComplete(T target);
        private GetTimeToComplete getTimeToCompleteCallback;

        internal ActionProperty(CommandQueue cmdQueue, Executor clientMethod,
                                    T Value, 
                                    SynchronizingDispatcher _threadDispatcher,

                                    GetTimeToComplete getTimeToCompleteCallback)
        {
            ExecuteClientMethod = clientMethod;
            this.cmdQueue = cmdQueue;
            this.currentValue = Value;
            if (_threadDispatcher == null)
            {
                throw new ArgumentException("Spectral.ActionProperty Invalid threadDispatcher");
            }
            this.threadDispatcher = _threadDispatcher;
            this.getTimeToCompleteCallback = getTimeToCompleteCallback;
        }

        private void FireSetActionValueStartedEvent(object args)
        {
            EventHandler<SetActionValueStartedEventArgs<T>> receiver = SetActionValueStarted;
            if (receiver != null)
            {
                // Unlike the completed event, an exception in any listener here propagates to the
                // caller.
                receiver.Invoke(this, (SetActionValueStartedEventArgs<T>)args);
            }
        }

        internal void FirePropertyChangedEvent(object args)
        {
            EventHandler<EventArgs> receiver;

            // Handlers run while syncRoot is held. A handler that waits on another thread raising
            // a completed event under syncRoot can deadlock.
            lock (syncRoot)
            {
                receiver = PropertyChanged;
                if (receiver != null)
                {
                    receiver.Invoke(this, (EventArgs)args);
                }
            }
        }

        private TorleTo.Interop.Arc.Utility MonoUtility = new TorleTo.Interop.Arc.Utility();
        /// <summary>
        /// A supplied exception takes precedence. Otherwise an IOException is built from the text
        /// of the error code, with no inner exception since e is null on that branch.
        /// </summary>
        private Exception ErrorHandler(int error, Exception e)
        {
            StringBuilder error_value = new StringBuilder();
            MonoUtility.ErrorToEnglish(error, error_value);
            if (e != null)
            {
                IOError = e;
            }
            else
            {
                IOError = new System.IO.IOException(error_value.ToString(), e);
            }
            return IOError;
        }

        internal object GetLock()
        {
            return InputLock;
        }

        event EventHandler IActionProperty.DeviceLost
        {
            add { DeviceLost += value; }
            remove { DeviceLost -= value; }
        }

        /// <summary>
        /// Must be zero or greater; negative values are rejected by the setter.
        /// </summary>
        double defaultTimeToComplete = 0;
        internal double DefaultTimeToComplete
        {
            get { return defaultTimeToComplete; }
            set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("value");
                }
                defaultTimeToComplete = value;
            }
        }

        Stopwatch timeToCompletionTimer = new Stopwatch();
    }
}
