/*
 * Adds a typed layer over Setting. Values are read through the abstract GetTypedValue and
 * GetConstraintManager. Native value-change callbacks (double, int, long or pointer) are converted
 * to T and raised as two events. Handlers on the dependents event run at once on the calling
 * thread, before ordinary TypedValueChanged handlers are passed to ThreadDispatcher.BeginInvoke.
 * Native extrinsic notifications are attached when the first TypedValueChangedExtrinsically
 * handler subscribes and detached when the last one leaves, under handlerLock_. The native channel
 * depends on T: int, enum and bool use the integer callback, and any other T uses the
 * floating-point one.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using TorleTo.SupportServices.Threading;
using PI = TorleTo.Interop.PI;

namespace TorleTo.SensingDevices
{
    /// <summary>
    /// Setting provides typed access to a camera parameter and notifies callers
    /// when its value changes, including changes made by other clients through
    /// extrinsics.
    /// </summary>
    public abstract class Setting<T>:Setting
    {
        /// <summary>
        /// Provides a C# only access to InteropConstraints.
        /// </summary>
        private PI.InteropConstraints InterCamSetting = new PI.InteropConstraints();
        /// <summary>
        /// Held in a field so the delegate handed to native code stays referenced while it is
        /// registered. The same instance is also passed back when unregistering.
        /// </summary>
        private Delegate extrinsicCallback_;
        private long cameraHandle;
        private PI.ParameterName paramId;
        /// <summary>
        /// Set true even when the parameter does not qualify for extrinsic notification, so later
        /// calls to RegisterForExtrinsics return at once.
        /// </summary>
        private bool connectedToExtrinsics_;
        private readonly object handlerLock_ = new object();
        /// <summary>
        /// Backing delegate for TypedValueChangedExtrinsically; null means no subscribers, and that
        /// state decides when to register and unregister.
        /// </summary>
        private EventHandler<PropertyChangedEventArgs<T>> typeValueChangedExtrinsically_;
        
        internal Setting(long cameraHandle, PI.ParameterName parameterId, string name,
            SynchronizingDispatcher threadDispatcher)
            : base(cameraHandle, parameterId, name, threadDispatcher)
        {
            this.cameraHandle = cameraHandle;
            paramId = parameterId;
        }

        public ConstraintManager<T> ConstraintManager
        {
            get { return GetConstraintManager(); }
        }

        /// <summary>
        /// this get will return the appropriate setting value.
        /// </summary>
        public T Value
        {
            get { return GetTypedValue(); }
        }

        /// <summary>
        /// handle disconnecting from PICam extrinsics if client is no longer interested.
        /// </summary>
        public override void UnregisterForExtrinsics()
        {
            // Uses the same test as RegisterForExtrinsics: the cached dynamics must include Value
            // and the handle must not be read-only.
            if ((CachedExtrinsicDynamics & SettingDynamics.Value) == SettingDynamics.Value &&
                CachedHandleType != PI.HandleType.ReadOnlyHandle)
            {
                // Must pick the same native channel that registration used, so int, enum and bool
                // go through the integer call.
                if (typeof(T) == typeof(int) || typeof(T).IsEnum || typeof(T) == typeof(bool))
                {
                    PI.InteropExtrinsic.UnregisterForExtrinsicIntegerValueChanged(cameraHandle, ParameterId,
                        extrinsicCallback_);
                }
                else
                {
                    PI.InteropExtrinsic.UnregisterForExtrinsicFloatingPointValueChanged(cameraHandle, ParameterId,
                        extrinsicCallback_);
                }
            }

            connectedToExtrinsics_ = false;
        }

        /// <summary>
        /// handle connecting to PICam extrinsics if needed.
        /// </summary>
        public override void RegisterForExtrinsics()
        {
            if (connectedToExtrinsics_)
            {
                return;
            }

            if ((CachedExtrinsicDynamics & SettingDynamics.Value) == SettingDynamics.Value &&
                CachedHandleType != PI.HandleType.ReadOnlyHandle)
            {
                PI.PicamError error;

                if (typeof(T) == typeof(int) || typeof(T).IsEnum || typeof(T) == typeof(bool))
                {
                    // A new delegate replaces the previous one each time registration actually
                    // happens.
                    extrinsicCallback_ = new IntegerHandler(OnExtrinsicIntegerChanged);
                    error = PI.InteropExtrinsic.RegisterForExtrinsicIntegerValueChanged(cameraHandle, ParameterId,
                        extrinsicCallback_);
                    // A failed registration is reported through handleError; the connected flag
                    // below is still set afterwards.
                    if (error != PI.PicamError.None)
                    {
                        handleError(
                            string.Format("RegisterForExtrinsicIntegerValueChanged Failed For Parameter: {0}",
                                ParameterId.ToString()), error);
                    }
                }
                else
                {
                    extrinsicCallback_ = new DoubleHandler(OnExtrinsicDoubleChanged);
                    error = PI.InteropExtrinsic.RegisterForExtrinsicFloatingPointValueChanged(cameraHandle, ParameterId,
                        extrinsicCallback_);
                    if (error != PI.PicamError.None)
                    {
                        handleError(
                            string.Format("RegisterForExtrinsicFloatingPointValueChanged Failed For Parameter: {0}",
                                ParameterId.ToString()), error);
                    }
                }
            }

            connectedToExtrinsics_ = true;
        }

        /// <summary>
        /// Raises the extrinsic event and then passes the same value to the base through
        /// UpdateValueChangedExtrinsically.
        /// </summary>
        private void UpdateExtrinsics(T tvalue)
        {
            PropertyChangedEventArgs<T> eventArgs = new PropertyChangedEventArgs<T>(tvalue);
            // Copied to a local first, so a remove that sets the field to null between the check
            // and the call cannot cause a null invocation.
            var handler = typeValueChangedExtrinsically_;

            if (handler != null)
                handler(this, eventArgs);

            UpdateValueChangedExtrinsically(tvalue);
        }

        private void OnExtrinsicDoubleChanged(long hcam, PI.ParameterName parameterId, double value)
        {
            // The unboxing cast succeeds only when T is exactly double.
            UpdateExtrinsics((T) (object) value);
        }

        private void OnExtrinsicIntegerChanged(long hcam, PI.ParameterName parameterId, int value)
        {
            // For bool, any nonzero value becomes true; for example, 2 gives true and 0 gives
            // false.
            if (typeof(T) == typeof(bool))
            {
                UpdateExtrinsics((T)(object)Convert.ToBoolean(value));
                return;
            }

            // Unboxing works when T is int or an enum whose underlying type is int.
            UpdateExtrinsics((T)(object)value);
        }
        
        /// <summary>
        /// Indicates that the property has been changed by another client through
        /// extrinsics.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<T>> TypedValueChangedExtrinsically
        {
            add
            {
                lock (handlerLock_)
                {
                    // The first subscriber triggers native registration. Doing this inside the
                    // lock keeps two concurrent first subscribers from both registering.
                    if (typeValueChangedExtrinsically_ == null)
                        RegisterForExtrinsics();

                    typeValueChangedExtrinsically_ += value;
                }
            }
            remove
            {
                lock (handlerLock_)
                {
                    if (typeValueChangedExtrinsically_ != null)
                    {
                        typeValueChangedExtrinsically_ -= value;

                        // Removing the last handler leaves the field null, which detaches the
                        // native callback.
                        if (typeValueChangedExtrinsically_ == null)
                            UnregisterForExtrinsics();
                    }
                }
            }
        }
        
        private EventHandler<PropertyChangedEventArgs<T>> typeValueChanged;
        private EventHandler<PropertyChangedEventArgs<T>> typeValueChangedForDependents;

        /// <summary>
        /// Indicates when the value of this Setting has been changed. Clients 
        /// that are not a dependent setting or not a ReadOut strategy should
        /// attach handlers to this event.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<T>> TypedValueChanged
        {
            // Lock-free add: build the combined delegate from a snapshot, then install it only if
            // the field still holds that snapshot. If another thread changed the field in between,
            // CompareExchange returns the newer delegate, which differs from localHandler, so the
            // loop retries with it.
            add
            {
                EventHandler<PropertyChangedEventArgs<T>> commonHandler = typeValueChanged;
                EventHandler<PropertyChangedEventArgs<T>> localHandler;

                do
                {
                    localHandler = commonHandler;

                    EventHandler<PropertyChangedEventArgs<T>> innerHandler =
                        (EventHandler<PropertyChangedEventArgs<T>>) Delegate.Combine(localHandler, value);

                    commonHandler = Interlocked.CompareExchange(ref typeValueChanged, innerHandler, localHandler);
                } while (commonHandler != localHandler);
            }

            // Same compare-and-retry loop as add, using Delegate.Remove; removing a handler that
            // is absent leaves the list unchanged.
            remove
            {
                EventHandler<PropertyChangedEventArgs<T>> commonHandler = typeValueChanged;
                EventHandler<PropertyChangedEventArgs<T>> localHandler;

                do
                {
                    localHandler = commonHandler;

                    EventHandler<PropertyChangedEventArgs<T>> innerHandler =
                        (EventHandler<PropertyChangedEventArgs<T>>) Delegate.Remove(localHandler, value);

                    commonHandler = Interlocked.CompareExchange(ref typeValueChanged, innerHandler, localHandler);
                } while (commonHandler != localHandler);
            }
        }

        /// <summary>
        /// Indicates when the value of this Setting has been changed. Clients 
        /// that are not a dependent setting or not a ReadOut strategy should
        /// attach handlers to the ValueChanged event instead. PropertyChangedEventHandlers 
        /// should only be connected to this event if they are either a dependent 
        /// setting or a ReadOut strategy listening for a set value.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<T>> TypedValueChangedForDependents
        {
            // Same lock-free pattern as TypedValueChanged, applied to the dependents field.
            add
            {
                EventHandler<PropertyChangedEventArgs<T>> commonHandler = typeValueChangedForDependents;
                EventHandler<PropertyChangedEventArgs<T>> localHandler;

                do
                {
                    localHandler = commonHandler;

                    EventHandler<PropertyChangedEventArgs<T>> innerHandler =
                        (EventHandler<PropertyChangedEventArgs<T>>) Delegate.Combine(localHandler, value);

                    commonHandler = Interlocked.CompareExchange(ref typeValueChangedForDependents, innerHandler,
                        localHandler);
                } while (commonHandler != localHandler);
            }

            // Retries until the removal is installed over an unchanged snapshot.
            remove
            {
                EventHandler<PropertyChangedEventArgs<T>> commonHandler = typeValueChangedForDependents;
                EventHandler<PropertyChangedEventArgs<T>> localHandler;

                do
                {
                    localHandler = commonHandler;

                    EventHandler<PropertyChangedEventArgs<T>> innerHandler =
                        (EventHandler<PropertyChangedEventArgs<T>>) Delegate.Remove(localHandler, value);

                    commonHandler = Interlocked.CompareExchange(ref typeValueChangedForDependents, innerHandler,
                        localHandler);
                } while (commonHandler != localHandler);
            }
        }

        /// <summary>
        /// The typed event is raised before the base class is notified.
        /// </summary>
        internal override void OnValueChanged(long hcam, PI.ParameterName parameterId, double value)
        {
            T typeValue = (T) (object) value;

            PropertyChangedEventArgs<T> eventArgs = new PropertyChangedEventArgs<T>(typeValue);
            OnTypedValueChanged(eventArgs);
            base.OnValueChanged(hcam, parameterId, value);
        }

        internal override void OnValueChanged(long hcam, PI.ParameterName parameterId, IntPtr _value)
        {
            // The pointer is turned into a boxed value first. The untyped base event is raised
            // before the typed event, which is the reverse of the other overloads.
            object unBoxedValue = this.OnValueChangedHandler(hcam, parameterId, _value);

            PropertyChangedEventArgs<object> argsForBaseClass = new PropertyChangedEventArgs<object>(unBoxedValue);
            this.OnValueChanged(argsForBaseClass);

            // The unboxing cast requires the boxed value to be exactly T.
            T typeValue = (T) unBoxedValue;

            PropertyChangedEventArgs<T> eventArgs = new PropertyChangedEventArgs<T>(typeValue);
            OnTypedValueChanged(eventArgs);
        }

        internal override void OnValueChanged(long hcam, PI.ParameterName parameterId, int value)
        {
            T typeValue = default(T);

            // default(T) is tested only for its type: default(bool) boxes to false, which is a
            // bool. A reference-type T gives null, which never matches.
            if (typeValue is bool)
            {
                typeValue = (T) (object) Convert.ToBoolean(value);
            }
            else
            {
                typeValue = (T) (object) value;
            }

            PropertyChangedEventArgs<T> eventArgs = new PropertyChangedEventArgs<T>(typeValue);
            OnTypedValueChanged(eventArgs);
            base.OnValueChanged(hcam, parameterId, value);
        }

        internal override void OnValueChanged(long hcam, PI.ParameterName parameterId, long value)
        {
            T typeValue = default(T);

            // Succeeds only when T is long.
            typeValue = (T) (object) value;

            PropertyChangedEventArgs<T> eventArgs = new PropertyChangedEventArgs<T>(typeValue);
            OnTypedValueChanged(eventArgs);
            base.OnValueChanged(hcam, parameterId, value);
        }

        /// <summary>
        /// Dependents are notified synchronously first, so dependent settings and read-out
        /// strategies see the change before any dispatched handler runs.
        /// </summary>
        protected virtual void OnTypedValueChanged(PropertyChangedEventArgs<T> e)
        {
            NotifyValueChangedForDependents(e);

            if (this.typeValueChanged != null)
            {
                // Checked only when ordinary handlers exist; with none attached, no dispatcher is
                // needed.
                if (ThreadDispatcher == null)
                    throw new ArgumentNullException(String.Format("ThreadDispatcher NULL in OnTypedValueChanged()", 0));

                // The handlers are not called here but handed to the dispatcher.
                // NotifyTypedValueChanged re-reads the field when it runs, so handlers removed in
                // the meantime are skipped.
                ThreadDispatcher.BeginInvoke<PropertyChangedEventArgs<T>>(NotifyTypedValueChanged, e, null, null);
            }
        }

        internal void NotifyTypedValueChanged(object eventArgs)
        {
            EventHandler<PropertyChangedEventArgs<T>> handler = typeValueChanged;

            if (handler != null)
            {
                // Handlers are called one by one from a snapshot. An exception from one propagates
                // and stops the remaining handlers.
                Delegate[] _delegates = handler.GetInvocationList();

                foreach (EventHandler<PropertyChangedEventArgs<T>> h in _delegates)
                {
                    try
                    {
                        h(this, (PropertyChangedEventArgs<T>) eventArgs);
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Runs on whichever thread raised the value change, before OnTypedValueChanged dispatches
        /// the ordinary handlers.
        /// </summary>
        internal void NotifyValueChangedForDependents(object eventArgs)
        {
            EventHandler<PropertyChangedEventArgs<T>> handler = typeValueChangedForDependents;

            if (handler != null)
            {
                Delegate[] _delegates = handler.GetInvocationList();

                foreach (EventHandler<PropertyChangedEventArgs<T>> h in _delegates)
                {
                    try
                    {
                        h(this, (PropertyChangedEventArgs<T>) eventArgs);
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }
            }
        }

        protected abstract T GetTypedValue();

        protected abstract ConstraintManager<T> GetConstraintManager();

        /// <summary>
        /// Returns the ValueAccess value held by the base Setting.
        /// </summary>
        protected override ValueAccess GetAccess()
        {
            return this.ValueAccess;
        }

        /// <summary>
        /// Boxes the typed value from GetTypedValue for callers that use the untyped Setting.
        /// </summary>
        protected override object GetValue()
        {
            return this.Value;
        }

        protected override ConstraintManager GetManager()
        {
            return this.ConstraintManager;
        }

        protected override bool GetIsRelevant()
        {
            PI.PicamError paramError;
            int result;

            // Asks the native layer whether the parameter is relevant; any error is passed to
            // handleError.
            if ((paramError = InterCamSetting.IsParameterRelevant(cameraHandle, paramId, out result)) !=
                   PI.PicamError.None) {

                handleError("Setting<T> GetIsRelevent failed", paramError);
            }

            // Nonzero from the native query means relevant.
            return Convert.ToBoolean(result);
        }
    }
}
