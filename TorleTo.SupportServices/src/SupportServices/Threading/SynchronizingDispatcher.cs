namespace TorleTo.SupportServices.Threading
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Threading;

    /// <summary>
    /// Represents a syncronizing dispatcher that manages the execution of commands on
    /// a private thread, and that guarantees that no more than one command is running
    /// at any point in time.
    /// </summary>
    public sealed class SynchronizingDispatcher : IDisposable
    {
        public SynchronizingDispatcher(string name)
        {
            name_ = name;

            // The thread is a background thread so that a dispatcher that is never disposed does
            // not keep the process alive; Dispose still stops it explicitly by queuing a null
            // command.
            thread_ = new Thread(ExecutePendingCommands);
            thread_.Name = Name;
            thread_.IsBackground = true;
            thread_.Start();
        }

        public string Name
        {
            get
            {
                if (disposed_)
                    throw new ObjectDisposedException(GetType().ToString());

                return name_;
            }
        }

        public bool IsBusy
        {
            get
            {
                if (disposed_)
                    throw new ObjectDisposedException(GetType().ToString());

                // Busy covers both queued work (pending_ stays true until the worker finds the
                // queue empty) and synchronous callers currently waiting on or holding the
                // execution lock.
                return pending_ || blockingCount_ > 0;
            }
        }

        #region IDispatcher Members

        /// <summary>
        /// Synchronously invokes an action on the thread managed by the dispatcher.
        /// </summary>
        /// <param name="action">The action to execute.</param>
        public void Invoke(Action action) 
        {
            if (disposed_)
                throw new ObjectDisposedException(GetType().ToString());

            if (action == null)
                throw new ArgumentNullException("action");

            // Invoke does not pass through the queue: the command runs on the calling thread while
            // holding executingLock_, so it is serialized with queued commands but does not run on
            // the dispatcher's own thread.
            ExecuteCommand(new Command(action));
        }

        /// <summary>
        /// Synchronously invokes an action on the thread managed by the dispatcher.
        /// </summary>
        /// <param name="action">The action to execute.</param>
        /// <param name="obj">The first argument to the method.</param>
        public void Invoke<T>(Action<T> action, T obj) 
        {
            if (disposed_)
                throw new ObjectDisposedException(GetType().ToString());

            if (action == null)
                throw new ArgumentNullException("action");

            ExecuteCommand(new Command<T>(action, obj));
        }

        /// <summary>
        /// Synchronously invokes an action on the thread managed by the dispatcher.
        /// </summary>
        /// <param name="action">The action to execute.</param>
        /// <param name="arg1">The first argument to the method.</param>
        /// <param name="arg2">The second argument to the method.</param>
        public void Invoke<T1, T2>(Action<T1, T2> action, T1 arg1, T2 arg2)
        {
            if (disposed_)
                throw new ObjectDisposedException(GetType().ToString());

            if (action == null)
                throw new ArgumentNullException("action");

            ExecuteCommand(new Command<T1, T2>(action, arg1, arg2));
        }

        /// <summary>
        /// Synchronously invokes an action on the thread managed by the dispatcher.
        /// </summary>
        /// <param name="action">The action to execute.</param>
        /// <param name="arg1">The first argument to the method.</param>
        /// <param name="arg2">The second argument to the method.</param>
        /// <param name="arg3">The third argument to the method.</param>
        public void Invoke<T1, T2, T3>(Action<T1, T2, T3> action, T1 arg1, T2 arg2, T3 arg3)
        {
            if (disposed_)
                throw new ObjectDisposedException(GetType().ToString());

            if (action == null)
                throw new ArgumentNullException("action");

            ExecuteCommand(new Command<T1, T2, T3>(action, arg1, arg2, arg3));
        }

        /// <summary>
        /// Synchronously invokes an action on the thread managed by the dispatcher.
        /// </summary>
        /// <param name="action">The action to execute.</param>
        /// <param name="arg1">The first argument to the method.</param>
        /// <param name="arg2">The second argument to the method.</param>
        /// <param name="arg3">The third argument to the method.</param>
        /// <param name="arg4">The fourth argument to the method.</param>
        public void Invoke<T1, T2, T3, T4>(Action<T1, T2, T3, T4> action, T1 arg1, T2 arg2, T3 arg3, T4 arg4)
        {
            if (disposed_)
                throw new ObjectDisposedException(GetType().ToString());

            if (action == null)
                throw new ArgumentNullException("action");

            ExecuteCommand(new Command<T1, T2, T3, T4>(action, arg1, arg2, arg3, arg4));
        }

        /// <summary>
        /// Tries to synchronously invoke an action on the thread managed by the dispatcher.
        /// </summary>
        /// <param name="action">The action to execute.</param>
        /// <param name="timeout">The timeout within which to execute the command.</param>
        /// <returns>True if the action was invoked within the specified timeout, or false otherwise.</returns>
        public bool TryInvoke(Action action, int timeout)
        {
            if (disposed_)
                throw new ObjectDisposedException(GetType().ToString());

            if (action == null)
                throw new ArgumentNullException("action");

            if (timeout < 0)
                throw new ArgumentOutOfRangeException("timeout");

            // A timeout of zero is allowed and means a single attempt to take the execution lock
            // without waiting; the timeout bounds only the wait for the lock, not how long the
            // action itself runs.
            return TryExecuteCommand(new Command(action), timeout);
        }

        /// <summary>
        /// Tries to synchronously invoke an action on the thread managed by the dispatcher.
        /// </summary>
        /// <param name="action">The action to execute.</param>
        /// <param name="obj">The first argument to the method.</param>
        /// <param name="timeout">The timeout within which to execute the command.</param>
        /// <returns>True if the action was invoked within the specified timeout, or false otherwise.</returns>
        public bool TryInvoke<T>(Action<T> action, T obj, int timeout)
        {
            if (disposed_)
                throw new ObjectDisposedException(GetType().ToString());

            if (action == null)
                throw new ArgumentNullException("action");

            if (timeout < 0)
                throw new ArgumentOutOfRangeException("timeout");

            return TryExecuteCommand(new Command<T>(action, obj), timeout);
        }

        /// <summary>
        /// Tries to synchronously invoke an action on the thread managed by the dispatcher.
        /// </summary>
        /// <param name="action">The action to execute.</param>
        /// <param name="arg1">The first argument to the method.</param>
        /// <param name="arg2">The second argument to the method.</param>
        /// <param name="timeout">The timeout within which to execute the command.</param>
        /// <returns>True if the action was invoked within the specified timeout, or false otherwise.</returns>
        public bool TryInvoke<T1, T2>(Action<T1, T2> action, T1 arg1, T2 arg2, int timeout)
        {
            if (disposed_)
                throw new ObjectDisposedException(GetType().ToString());

            if (action == null)
                throw new ArgumentNullException("action");

            if (timeout < 0)
                throw new ArgumentOutOfRangeException("timeout");

            return TryExecuteCommand(new Command<T1, T2>(action, arg1, arg2), timeout);
        }

        /// <summary>
        /// Tries to synchronously invoke an action on the thread managed by the dispatcher.
        /// </summary>
        /// <param name="action">The action to execute.</param>
        /// <param name="arg1">The first argument to the method.</param>
        /// <param name="arg2">The second argument to the method.</param>
        /// <param name="arg3">The third argument to the method.</param>
        /// <param name="timeout">The timeout within which to execute the command.</param>
        /// <returns>True if the action was invoked within the specified timeout, or false otherwise.</returns>
        public bool TryInvoke<T1, T2, T3>(Action<T1, T2, T3> action, T1 arg1, T2 arg2, T3 arg3, int timeout)
        {
            if (disposed_)
                throw new ObjectDisposedException(GetType().ToString());

            if (action == null)
                throw new ArgumentNullException("action");

            if (timeout < 0)
                throw new ArgumentOutOfRangeException("timeout");

            return TryExecuteCommand(new Command<T1, T2, T3>(action, arg1, arg2, arg3), timeout);
        }

        /// <summary>
        /// Tries to synchronously invoke an action on the thread managed by the dispatcher.
        /// </summary>
        /// <param name="action">The action to execute.</param>
        /// <param name="arg1">The first argument to the method.</param>
        /// <param name="arg2">The second argument to the method.</param>
        /// <param name="arg3">The third argument to the method.</param>
        /// <param name="arg4">The fourth argument to the method.</param>
        /// <param name="timeout">The timeout within which to execute the command.</param>
        /// <returns>True if the action was invoked within the specified timeout, or false otherwise.</returns>
        public bool TryInvoke<T1, T2, T3, T4>(Action<T1, T2, T3, T4> action, T1 arg1, T2 arg2, T3 arg3, T4 arg4, int timeout)
        {
            if (disposed_)
                throw new ObjectDisposedException(GetType().ToString());

            if (action == null)
                throw new ArgumentNullException("action");

            if (timeout < 0)
                throw new ArgumentOutOfRangeException("timeout");

            return TryExecuteCommand(new Command<T1, T2, T3, T4>(action, arg1, arg2, arg3, arg4), timeout);
        }

        /// <summary>
        /// Asynchronously invokes an action on the thread managed by the dispatcher.
        /// </summary>
        /// <param name="action">The action to execute.</param>
        /// <param name="asyncCallback">The callback that is invoked when the operation completes.</param>
        /// <param name="asyncState">The user-supplied state object passed to the callback.</param>
        /// <returns>The result of the asynchronous method invocation.</returns>
        public ICancelableAsyncResult BeginInvoke(Action action, AsyncCallback asyncCallback, object asyncState)
        {
            if (disposed_)
                throw new ObjectDisposedException(GetType().ToString());

            if (action == null)
                throw new ArgumentNullException("action");

            // The returned result must be passed to EndInvoke to observe an exception thrown by
            // the action; otherwise the exception is held in the result and never rethrown.
            return PendCommand(new Command(action), asyncCallback, asyncState);
        }

        /// <summary>
        /// Asynchronously invokes an action on the thread managed by the dispatcher.
        /// </summary>
        /// <param name="action">The action to execute.</param>
        /// <param name="obj">The first argument to the method.</param>
        /// <param name="asyncCallback">The callback that is invoked when the operation completes.</param>
        /// <param name="asyncState">The user-supplied state object passed to the callback.</param>
        /// <returns>The result of the asynchronous method invocation.</returns>
        public ICancelableAsyncResult BeginInvoke<T>(Action<T> action, T obj, AsyncCallback asyncCallback = null, object asyncState = null)
        {
            if (disposed_)
                throw new ObjectDisposedException(GetType().ToString());

            if (action == null)
                throw new ArgumentNullException("action");

            return PendCommand(new Command<T>(action, obj), asyncCallback, asyncState);
        }

        /// <summary>
        /// Asynchronously invokes an action on the thread managed by the dispatcher.
        /// </summary>
        /// <param name="action">The action to execute.</param>
        /// <param name="arg1">The first argument to the method.</param>
        /// <param name="arg2">The second argument to the method.</param>
        /// <param name="asyncCallback">The callback that is invoked when the operation completes.</param>
        /// <param name="asyncState">The user-supplied state object passed to the callback.</param>
        /// <returns>The result of the asynchronous method invocation.</returns>
        public ICancelableAsyncResult BeginInvoke<T1, T2>(Action<T1, T2> action, T1 arg1, T2 arg2, AsyncCallback asyncCallback, object asyncState)
        {
            if (disposed_)
                throw new ObjectDisposedException(GetType().ToString());

            if (action == null)
                throw new ArgumentNullException("action");

            return PendCommand(new Command<T1, T2>(action, arg1, arg2), asyncCallback, asyncState);
        }

        /// <summary>
        /// Asynchronously invokes an action on the thread managed by the dispatcher.
        /// </summary>
        /// <param name="action">The action to execute.</param>
        /// <param name="arg1">The first argument to the method.</param>
        /// <param name="arg2">The second argument to the method.</param>
        /// <param name="arg3">The third argument to the method.</param>
        /// <param name="asyncCallback">The callback that is invoked when the operation completes.</param>
        /// <param name="asyncState">The user-supplied state object passed to the callback.</param>
        /// <returns>The result of the asynchronous method invocation.</returns>
        public ICancelableAsyncResult BeginInvoke<T1, T2, T3>(Action<T1, T2, T3> action, T1 arg1, T2 arg2, T3 arg3, AsyncCallback asyncCallback, object asyncState)
        {
            if (disposed_)
                throw new ObjectDisposedException(GetType().ToString());

            if (action == null)
                throw new ArgumentNullException("action");

            return PendCommand(new Command<T1, T2, T3>(action, arg1, arg2, arg3), asyncCallback, asyncState);
        }

        /// <summary>
        /// Asynchronously invokes an action on the thread managed by the dispatcher.
        /// </summary>
        /// <param name="action">The action to execute.</param>
        /// <param name="arg1">The first argument to the method.</param>
        /// <param name="arg2">The second argument to the method.</param>
        /// <param name="arg3">The third argument to the method.</param>
        /// <param name="arg4">The fourth argument to the method.</param>
        /// <param name="asyncCallback">The callback that is invoked when the operation completes.</param>
        /// <param name="asyncState">The user-supplied state object passed to the callback.</param>
        /// <returns>The result of the asynchronous method invocation.</returns>
        public ICancelableAsyncResult BeginInvoke<T1, T2, T3, T4>(Action<T1, T2, T3, T4> action, T1 arg1, T2 arg2, T3 arg3, T4 arg4, AsyncCallback asyncCallback, object asyncState)
        {
            if (disposed_)
                throw new ObjectDisposedException(GetType().ToString());

            if (action == null)
                throw new ArgumentNullException("action");

            return PendCommand(new Command<T1, T2, T3, T4>(action, arg1, arg2, arg3, arg4), asyncCallback, asyncState);
        }

        /// <summary>
        /// Waits for the pending method execution to complete.
        /// </summary>
        /// <param name="asyncResult">The result of the asynchronous method invocation.</param>
        /// <returns>True if the command has been executed, or false if it was canceled.</returns>
        public bool EndInvoke(ICancelableAsyncResult asyncResult)
        {
            if (asyncResult == null)
                throw new ArgumentNullException("asyncResult");

            // Only results created by this dispatcher's PendCommand are accepted, because
            // completion state lives in the private PendingCommandResult type.
            PendingCommandResult commandResult = asyncResult as PendingCommandResult;
            if (commandResult == null)
                throw new ArgumentException("invalid object", "asyncResult");

            commandResult.EndInvoke();
            // A command that threw is not reported here as canceled: EndInvoke rethrows its
            // exception before this line is reached.
            return !commandResult.IsCanceled;
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            // Dispose is idempotent, but the check and the assignment are not atomic, so two
            // threads disposing at once can both get past this check.
            if (disposed_)
                return;

            disposed_ = true;

            // Cancel and clear any pending commands, stop thread.
            lock (commandsPendingLock_)
            {
                // Cancel only marks each queued command as canceled and completes it on the thread
                // pool; a command already dequeued and running is allowed to finish.
                foreach (CommandBase command in commands_)
                {
                    if (command != null)
                        command.PendingCommandResult.Cancel();
                }

                commands_.Clear();

                // add a flag to cause the worker to stop (we need to since the thread
                // might already be pending inside the monitor, in which case the
                // pending_ flag will be ignored
                commands_.Enqueue(null);

                // The worker may be blocked in Monitor.Wait, so it must be pulsed to see the null
                // sentinel; without the pulse the Join below would never return.
                Monitor.Pulse(commandsPendingLock_);
            }

            // Wait for thread to join.
            thread_.Join();
        }

        #endregion

        private void ExecuteCommand(CommandBase command)
        {
            // For operations dispatched synchronously, we track the
            // number of operations blocking the caller (or, indirectly,
            // the thread waiting for the command's completion using EndInvoke).
            Interlocked.Increment(ref blockingCount_);
            try
            {
                // Execute the command on the dispatcher thread.
                lock (executingLock_)
                {
                    command.Execute();
                }
            }
            finally
            {
                Interlocked.Decrement(ref blockingCount_);
            }
        }

        private bool TryExecuteCommand(CommandBase command, int timeout)
        {
            // For operations dispatched synchronously, we track the
            // number of operations blocking the caller (or, indirectly,
            // the thread waiting for the command's completion using EndInvoke).
            Interlocked.Increment(ref blockingCount_);
            try
            {
                // Execute the command on the dispatcher thread.
                bool lockAcquired = Monitor.TryEnter(executingLock_, timeout);
                try
                {
                    if (lockAcquired)
                        command.Execute();
                }
                finally
                {
                    if (lockAcquired)
                        Monitor.Exit(executingLock_);
                }

                // False means the lock was not obtained in time and the action was never run; it
                // does not reflect whether the action succeeded.
                return lockAcquired;
            }
            finally
            {
                Interlocked.Decrement(ref blockingCount_);
            }
        }

        private ICancelableAsyncResult PendCommand(CommandBase command, AsyncCallback asyncCallback, object asyncState)
        {
            // Get ready to wait for command to complete (in case 
            // BeginInvoke is called, in which case we create a proper
            // IAsyncResult that will keep a reference to the command
            // associated with it.
            command.PendingCommandResult = new PendingCommandResult(command, asyncCallback, asyncState);

            // Lock pending queue and add command to it.
            lock (commandsPendingLock_)
            {
                // The dispatcher has been disposed of?
                if (disposed_)
                {
                    // A command submitted after disposal is still returned, but as canceled, so
                    // EndInvoke returns false instead of blocking forever.
                    command.PendingCommandResult.Cancel();
                    return command.PendingCommandResult;
                }

                // Set pending flag.
                pending_ = true;

                // Add command to queue of pending commands.
                commands_.Enqueue(command);

                // Signal pending command to begin execution.
                Monitor.Pulse(commandsPendingLock_);

                return command.PendingCommandResult;
            }                
        }

        private void ExecutePendingCommands()
        {
            for (;;)
            {
                // Wait for the next command, dequeue it, and execute it.
                CommandBase command;
                lock (commandsPendingLock_)
                {
                    // Wait for a command to arrive
                    while (commands_.Count == 0)
                    {
                        // Set flag to keep track of whether we are already up and running.
                        pending_ = false;

                        // Wait for command to arrive.
                        Monitor.Wait(commandsPendingLock_);
                    }

                    command = commands_.Dequeue();
                }

                // A null command is used to indicate that the dispatcher is being
                // disposed of and should exit.
                if (command == null)
                    break;

                // Run command.
                lock (executingLock_)
                {
                    // Execute catches exceptions from the action and stores them in the result, so
                    // a failing queued command does not end this loop.
                    command.Execute();
                }
            }
        }

        private class PendingCommandResult : ICancelableAsyncResult
        {
            public PendingCommandResult(CommandBase command, AsyncCallback asyncCallback, object asyncState)
            {
                command_ = command;
                asyncCallback_ = asyncCallback;
                asyncState_ = asyncState;
            }

            public void SetCommandCompleted(Exception ex, bool canceled)
            {
                // ex_ starts as the private Unassigned marker so that a null exception (a
                // successful run) can still be told apart from "not yet completed"; the
                // compare-exchange makes completion a one-time event.
                Exception assigned = Interlocked.CompareExchange(ref ex_, ex, Unassigned);
                if (!ReferenceEquals(assigned, Unassigned))
                    throw new InvalidOperationException("The pending command can only be set completed once.");

                // status_ is written after ex_, so once IsCompleted is true, EndInvoke reads the
                // final exception value.
                if (ex != null)
                    status_ = StatusAborted;
                else if (canceled)
                    status_ = StatusCanceled;
                else
                    status_ = StatusExecuted;

                // The event exists only if someone already asked for AsyncWaitHandle; a handle
                // created later starts signaled because IsCompleted is already true.
                if (completed_ != null)
                    completed_.Set();

                if (asyncCallback_ != null)
                {
                    try
                    {
                        // Exceptions from the user callback are swallowed so they cannot escape
                        // onto the dispatcher thread or a thread-pool thread and end the process.
                        asyncCallback_(this);
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            public void EndInvoke()
            {
                // The handle is created lazily only when the caller actually has to wait.
                if (!IsCompleted)
                    AsyncWaitHandle.WaitOne();

                // Rethrow exception.
                if (ex_ != null)
                    throw ex_;
            }

            /// <summary>
            /// Cancel only takes effect while the command has not started; once Execute has claimed
            /// it, Cancel does nothing.
            /// </summary>
            public void Cancel()
            {
                command_.Cancel();
            }

            // ICancelableAsyncResult Members

            public bool IsCanceled
            {
                get { return status_ == StatusCanceled; }
            }

            // IAsyncResult Members

            public object AsyncState
            {
                get { return asyncState_; }
            }

            [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification="Ownership of new wait handle belongs to caller.")]
            public WaitHandle AsyncWaitHandle
            {
                get 
                {
                    if (completed_ == null)
                    {
                        // Cache completed flag (we are using an efficient write-once idiom to ensure
                        // completed_ is in a consistent state at all times without explicit, and expensive,
                        // locking (which is complicated by the possibility of an AsyncWaitHandle to be 
                        // returned multiple times.
                        bool completed = IsCompleted;

                        // Creates a new signaled event if completed is true, or an unsignaled event
                        // otherwise).
                        ManualResetEvent completedTmp = new ManualResetEvent(completed);

                        // Store reference to new signaled event inside completed_ member; if another
                        // thread got to it before us, discard new event and use {old} existing event.
                        ManualResetEvent existing = Interlocked.CompareExchange(ref completed_, completedTmp, null);
                        // Another thread published its event first; the one created here is closed
                        // and the shared one is returned.
                        if (existing != null)
                        {
                            completedTmp.Close();
                        }
                        else if (completed != IsCompleted)
                        {
                            // The IsCompleted property changed while we are 
                            // executing this code (in particular, if it changed
                            // from completed == false to IsCompleted == true after
                            // we sampled its value and created an unsignaled event
                            // instead of a signaled one), then we need to make
                            // sure we signal the event object in that particular
                            // case.
                            completed_.Set();
                        }
                    }

                    return completed_;           
                }
            }

            public bool CompletedSynchronously
            {
                get { return false; }
            }

            public bool IsCompleted
            {
                // Completion is driven by status_, which is set only after ex_ has been assigned.
                get { return status_ != StatusPending; }
            }

            private static readonly Exception Unassigned = new Exception();
            private readonly CommandBase command_;
            private readonly AsyncCallback asyncCallback_;
            private readonly object asyncState_;
            private volatile int status_; // 0 = waiting, 1 = completed, 2 = canceled, 3 = aborted
            private volatile ManualResetEvent completed_;
            private volatile Exception ex_ = Unassigned;
            private const int StatusPending = 0;
            private const int StatusExecuted = 1;
            private const int StatusCanceled = 2;
            private const int StatusAborted = 3;
        }

        private abstract class CommandBase
        {
            public void Execute()
            {
                // Are we executing pending operation?
                if (PendingCommandResult == null)
                {
                    // Directly execute operation, no status 
                    // management needed.
                    DoExecute();
                    return;
                }

                // Execute and Cancel race on the same status field; the compare-exchange lets
                // exactly one of them move the command out of pending.
                int prev = Interlocked.CompareExchange(ref status_, StatusExecuted, StatusPending);
                if (prev == StatusCanceled)
                    return; // command was canceled

                if (prev != StatusPending)
                    throw new InvalidOperationException("Cannot execute command more than once.");

                try
                {
                    DoExecute();
                    // A command has two status fields: this one decides execute versus cancel,
                    // while the result's field records executed, canceled or aborted for callers.
                    PendingCommandResult.SetCommandCompleted(null, false);
                }
                catch (Exception ex)
                {
                    PendingCommandResult.SetCommandCompleted(ex, false);
                }          
            }

            public PendingCommandResult PendingCommandResult { get; set; }

            public void Cancel()
            {
                // Only commands created through BeginInvoke can be canceled.
                if (PendingCommandResult == null)
                    throw new InvalidOperationException("Can only cancel a pending command.");

                int prev = Interlocked.CompareExchange(ref status_, StatusCanceled, StatusPending);
                if (prev == StatusPending)
                {
                    // Completion for a cancellation is raised on the thread pool so that the user
                    // callback does not run inside Dispose while it holds the queue lock.
                    ThreadPool.QueueUserWorkItem(o =>
                        {
                            PendingCommandResult.SetCommandCompleted(null, true);
                        });
                }
            }

            protected abstract void DoExecute();
            private volatile int status_; // 0 = waiting, 1 = completed, 2 = canceled
            private const int StatusPending = 0;
            private const int StatusExecuted = 1;
            private const int StatusCanceled = 2;            
        }

        private class Command : CommandBase
        {
            public Command(Action action)
            {
                action_ = action;
            }

            public Action Action
            {
                get { return action_; }
            }

            protected override void DoExecute()
            {
                Action();
            }

            private readonly Action action_;
        }

        private class Command<T> : CommandBase
        {
            public Command(Action<T> action, T obj)
            {
                action_ = action;
                obj_ = obj;
            }

            public Action<T> Action
            {
                get { return action_; }
            }

            public T Obj
            {
                get { return obj_; }
            }

            protected override void DoExecute()
            {
                Action(Obj);
            }

            private readonly Action<T> action_;
            private readonly T obj_;
        }

        private class Command<T1, T2> : CommandBase
        {
            public Command(Action<T1,T2> action, T1 arg1, T2 arg2)
            {
                action_ = action;
                arg1_ = arg1;
                arg2_ = arg2;
            }

            public Action<T1, T2> Action
            {
                get { return action_; }
            }

            public T1 Arg1
            {
                get { return arg1_; }
            }

            public T2 Arg2
            {
                get { return arg2_; }
            }

            protected override void DoExecute()
            {
                Action(Arg1, Arg2);
            }

            private readonly Action<T1, T2> action_;
            private readonly T1 arg1_;
            private readonly T2 arg2_;
        }

        private class Command<T1, T2, T3> : CommandBase
        {
            public Command(Action<T1, T2, T3> action, T1 arg1, T2 arg2, T3 arg3)
            {
                action_ = action;
                arg1_ = arg1;
                arg2_ = arg2;
                arg3_ = arg3;
            }

            public Action<T1, T2, T3> Action
            {
                get { return action_; }
            }

            public T1 Arg1
            {
                get { return arg1_; }
            }

            public T2 Arg2
            {
                get { return arg2_; }
            }

            public T3 Arg3
            {
                get { return arg3_; }
            }

            protected override void DoExecute()
            {
                Action(Arg1, Arg2, Arg3);
            }

            private readonly Action<T1, T2, T3> action_;
            private readonly T1 arg1_;
            private readonly T2 arg2_;
            private readonly T3 arg3_;
        }

        private class Command<T1, T2, T3, T4> : CommandBase
        {
            public Command(Action<T1, T2, T3, T4> action, T1 arg1, T2 arg2, T3 arg3, T4 arg4)
            {
                action_ = action;
                arg1_ = arg1;
                arg2_ = arg2;
                arg3_ = arg3;
                arg4_ = arg4;
            }

            public Action<T1, T2, T3, T4> Action
            {
                get { return action_; }
            }

            public T1 Arg1
            {
                get { return arg1_; }
            }

            public T2 Arg2
            {
                get { return arg2_; }
            }

            public T3 Arg3
            {
                get { return arg3_; }
            }

            public T4 Arg4
            {
                get { return arg4_; }
            }

            protected override void DoExecute()
            {
                Action(Arg1, Arg2, Arg3, Arg4);
            }

            private readonly Action<T1, T2, T3, T4> action_;
            private readonly T1 arg1_;
            private readonly T2 arg2_;
            private readonly T3 arg3_;
            private readonly T4 arg4_;
        }

        private readonly string name_;
        private readonly Thread thread_;
        private volatile bool pending_; 
        /// <summary>
        /// commandsPendingLock_ guards commands_ and the pending_ handoff; executingLock_
        /// serializes command execution. The worker never holds both at once.
        /// </summary>
        private object commandsPendingLock_ = new object();
        private Queue<CommandBase> commands_ = new Queue<CommandBase>();
        private object executingLock_ = new object();
        private volatile int blockingCount_;
        private volatile bool disposed_;
    }
}
