using System;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using TorleTo.SupportServices.Threading;
using TorleTo.Interop.PI;


namespace TorleTo.SensingDevices
{
	/// <summary>
	/// Give access to Picam Setting. This class is immutable.
	/// </summary>
	/// <remarks>
	/// This class supports reads and commits via the visitor pattern. This has the effect that the lower layer
	/// PicamInterop classes are accessed by the constraint and the setting classes. This allows for good
	/// encapsulation, simplifies the interface to those classes and allows unit test. The indirect communication
	/// to the underlying PicamInterop classes through the visitor pattern ensures that the settings classes will
	/// not break because of changes in the underlying classes.
	/// </remarks>
	public abstract class Setting
	{
        // Friendly name
        private string name;

        // handle back to the camera
        private Int64 cameraHandle;

        // refers to the parameter set by this setting ... i.e. tells the param we want to get/set.
        private ParameterName paramId;

        // Our underlying COM Api access object
		private InteropCamera camInterop = new InteropCamera();
        
		// thread marshaling object
		private SynchronizingDispatcher threadDispatcher;

        /// <summary>
        /// Matches the driver's status callback: camera handle, parameter, new status as an
        /// integer, and error code.
        /// </summary>
        internal delegate void PICamStatusChanged( Int64 cameraHandle,
                                                    TorleTo.Interop.PI.ParameterName parameterId,
                                                    Int32 value,
                                                    PicamError error );
        // For Notifying clients that the IsRelevant value has changed.
        private EventHandler<PropertyChangedEventArgs<Boolean>> isRelevantChange;

        // For Notifying clients that the value has changed.
        private EventHandler<PropertyChangedEventArgs<Object>> valueChange;

        // For Notifying clients that the value Access has changed.
        private EventHandler<PropertyChangedEventArgs<ValueAccess>> accessChange;

		/// <summary>
		/// Notices of changes made outside of this library
		/// </summary>
		private EventHandler<PropertyChangedEventArgs<Object>> valueChangedExtrinsically_ = null;
		/// <summary>
		/// Guards the add and remove of ValueChangedExtrinsically, so registering with the driver
		/// happens together with the first subscriber and unregistering with the last.
		/// </summary>
		private Object handlerLock_ = new Object();

        // Collection of ROIs currently managed by this Setting
        private readonly Collection<RegionOfInterest> collectionRegionsOfInterest = new Collection<RegionOfInterest>();
        
        // This is para to pass to PicamExtrinsic.RegisterForExtrinsic
        internal Delegate CallBack { get; set; }
        /// <summary>
        /// These are kept as properties, presumably so the delegates handed to the driver stay
        /// referenced while it may still call them.
        /// </summary>
        internal Delegate CallBackRelevance { get; set; }
        internal Delegate CallBackAccess { get; set; }
        internal HandleType CachedHandleType { get; private set; }
        internal SettingDynamics CachedExtrinsicDynamics { get; private set; }
        private InteropCameraParameterSetting InteropCamSetting = new InteropCameraParameterSetting();
				
		/// <summary>
		/// A zero camera handle skips the driver queries, so CachedHandleType and
		/// CachedExtrinsicDynamics keep their default values.
		/// </summary>
		internal Setting( Int64 cameraHandle, ParameterName parameterId, string name, SynchronizingDispatcher threadDispatcher)
		{
			this.cameraHandle = cameraHandle;
			this.paramId = parameterId;
			this.name = name;
			this.threadDispatcher = threadDispatcher;
			
			if (cameraHandle != 0 )
			{
				HandleType handleType;
				PicamError retCode = camInterop.GetHandleType(cameraHandle, out handleType);
				if (retCode != PicamError.None)
				{
					handleError("RegisterForExtrinsics failed", retCode);
				}
				this.CachedHandleType = handleType;
				// Reads ExtrinsicDynamics once at construction. Later changes are seen only
				// through the property, not through this cached copy.
				this.CachedExtrinsicDynamics = this.ExtrinsicDynamics;
			}

		}

		/// <summary>
		/// Asks the driver on every read. A failure throws through handleError.
		/// </summary>
		public SettingDynamics ExtrinsicDynamics
		{
			get
			{
				DynamicsMask dynamics = DynamicsMask.None;
				var retCode = InteropExtrinsic.GetParameterExtrinsicDynamics(this.cameraHandle, this.paramId, ref dynamics);
				if (retCode != PicamError.None)
				{
					handleError("GetParameterExtrinsicDynamics failed", retCode);
				}
				return (SettingDynamics)dynamics;
			}
		}

        public SettingDynamics Dynamics
        { 
            get { return GetSettingDynamics(); }
        }

        public ValueAccess ValueAccess
        {
            get { return GetAccess(); }
        }

        // This is exposed only to ConstraintManagers, not to external clients.
        internal SynchronizingDispatcher ThreadDispatcher
        {
            get { return threadDispatcher; }
        }

        // This is needed by the ConstraintManager to know which parameter it's talking to.
        internal ParameterName ParameterId
        {
            get { return paramId; }
        }


		public string Name
		{
			get { return name; }
		}

        public Object Value
        {
            get {return GetValue();}
        }

        public Boolean IsRelevant
        {
            get {return GetIsRelevant();}
        }

        public ConstraintManager ConstraintManager
        {
            get { return GetManager(); }
        }

        /// <summary>
        /// Is the setting relevant on the underlying camera.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<Boolean>> IsRelevantChanged
        {
            add { isRelevantChange += value; }
            remove { isRelevantChange -= value; }
        }

        public event EventHandler<PropertyChangedEventArgs<Object>> ValueChanged
        {
            add { valueChange += value; }
            remove { valueChange -= value; }
        }

        public event EventHandler<PropertyChangedEventArgs<ValueAccess>> ValueAccessChanged
        {
            add { accessChange += value; }
            remove { accessChange -= value; }
        }

		/// <summary>
		/// Notify clients that a value has changed outside of this library, ie. extrinsically
        /// Derived classes should call this method in their event delegate notification method to notify of an extrinsic change.
		/// </summary>
		protected void UpdateValueChangedExtrinsically(Object value)
		{
			// The handler is copied to a local first, so a subscriber removed on another thread
			// cannot make the field null between the check and the call.
			var handler = valueChangedExtrinsically_;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs<Object>(value));
			}
		}
        /// <summary>
        /// Notification of change to the setting made outside of this library. 
        /// </summary>
		public event EventHandler<PropertyChangedEventArgs<Object>> ValueChangedExtrinsically
		{
			add
			{
				lock (handlerLock_)
				{
					// The first subscriber triggers driver registration before it is added. If
					// RegisterForExtrinsics throws, the handler is not added.
					if (valueChangedExtrinsically_ == null )
					{
                        RegisterForExtrinsics();
					}
					valueChangedExtrinsically_ += value;
				}
			}
			remove
			{
				lock (handlerLock_)
				{
                    if (valueChangedExtrinsically_ != null)
					{
						valueChangedExtrinsically_ -= value;

						// Unregisters only when the last subscriber is removed. Removing a handler
						// that was never added leaves a non-null list, so registration stays
						// active.
						if (valueChangedExtrinsically_ == null)
						{
							UnregisterForExtrinsics();
						}
					}
				}
			}
		}



        /// <summary>
        /// The driver's integer status is turned into a bool, so any nonzero value means relevant.
        /// Handlers run on the dispatcher thread, not the callback thread.
        /// </summary>
        internal virtual void OnIsRelevantChanged(Int64 cameraHandle, ParameterName parameterId, Int32 value)
        {
            // Need to pass pData as an argument, otherwise the value may change.
            EventHandler<PropertyChangedEventArgs<Boolean>> handler = isRelevantChange;
            if (handler != null)
            {
                var args = new PropertyChangedEventArgs<Boolean>(Convert.ToBoolean(value));
                // With subscribers but no dispatcher, this throws ArgumentNullException on the
                // callback thread instead of raising the event.
                if (null != this.ThreadDispatcher)
                {
                    this.ThreadDispatcher.BeginInvoke<PropertyChangedEventArgs<Boolean>>(FireRelevantChanged, args, null, null);
                }
                else
                {
                    handleError("ThreadDispatcher NULL in OnIsRelevantChanged()", PicamError.UnexpectedNullPointer);
                }
            }
        }

        internal virtual void OnValueAccessChanged(Int64 cameraHandle, ParameterName parameterId, ValueAccess value)
        {
            // Need to pass pData as an argument, otherwise the value may change.
            EventHandler<PropertyChangedEventArgs<ValueAccess>> handler = accessChange;
            if (handler != null)
            {
                var args = new PropertyChangedEventArgs<ValueAccess>(value);
                if (null != this.ThreadDispatcher)
                {
                    this.ThreadDispatcher.BeginInvoke<PropertyChangedEventArgs<ValueAccess>>(FireAccessChanged, args, null, null);
                }
                else
                {
                    handleError("ThreadDispatcher NULL in OnValueAccessChanged()", PicamError.UnexpectedNullPointer);
                }
            }

        }

        private void FireAccessChanged(Object args)
        {
            // Copy for thread safety
            EventHandler<PropertyChangedEventArgs<ValueAccess>> handler = accessChange;
            if (handler != null)
            {
                // Handlers are called one by one, and an exception from one is rethrown, so the
                // handlers after it are not called.
                foreach (var invoker in handler.GetInvocationList())
                {
                    var eventHandler = (EventHandler<PropertyChangedEventArgs<ValueAccess>>)invoker;
                    try
                    {
                        eventHandler(this, (PropertyChangedEventArgs<ValueAccess>)args);
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }
            }

        }


        private void FireRelevantChanged(Object args)
        {
            // Copy for thread safety
            EventHandler<PropertyChangedEventArgs<Boolean>> handler = isRelevantChange;
            if (handler != null)
            {
                foreach (var invoker in handler.GetInvocationList())
                {
                    var eventHandler = (EventHandler<PropertyChangedEventArgs<Boolean>>)invoker;
                    try
                    {
                        eventHandler(this, (PropertyChangedEventArgs<Boolean>)args);
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Override to handle value changed notification
        /// </summary>
        internal virtual void OnValueChanged(Int64 hcam, ParameterName parameterId, IntPtr _value)
        {
            // A zero pointer raises no event at all, not even one carrying null.
            if (_value.Equals(IntPtr.Zero) )
            {
                return;
            }
            // The pointer is decoded here on the callback thread, before dispatching, so the
            // managed copy does not depend on the driver's memory staying valid.
            Object value = OnValueChangedHandler(hcam, parameterId, _value);

            // Need to pass pData as an argument, otherwise the value may change.
            var args = new PropertyChangedEventArgs<Object>(value);
            if (null != valueChange)
            {
                if (null != this.ThreadDispatcher)
                {
                    this.ThreadDispatcher.BeginInvoke<PropertyChangedEventArgs<Object>>(NotifyValueChanged, args, null, null);
                }
                else
                {
                    handleError("ThreadDispatcher NULL in OnValueChanged(Base ROI)", PicamError.UnexpectedNullPointer);
                }
            }
        }

        // we don't know our type until derived class, so these need to be return an Object and be cast later.
        internal Object OnValueChangedHandler(Int64 hcam, ParameterName parameterId, IntPtr _value)
        {
            // The struct layout is chosen from the runtime type of the current Value. This reads
            // the setting again through GetValue on every notification.
            if (this.Value is RegionOfInterestCollection)
            {
                return OnROIValueChangedHandler(hcam, parameterId, _value);
            }
            if (this.Value is Pulse )
            {
                return OnPulseValueChangedHandler(hcam, parameterId, _value);
            }
            
            // No other types yet ... so nothing to return.
            return null;
            
        }
        
        internal Pulse OnPulseValueChangedHandler(Int64 hcam, ParameterName parameterId, IntPtr _value)
		{

	        // Only copies the pulse. The driver's memory is not released here.
	        InteropPulseStruct pulse = (InteropPulseStruct)Marshal.PtrToStructure(_value, typeof(InteropPulseStruct));
	        Pulse value = new Pulse(pulse.delay, pulse.width);
            return value;
		}

        internal RegionOfInterestCollection OnROIValueChangedHandler(Int64 hcam, ParameterName parameterId, IntPtr _value)
		{

	        InteropRegionsOfInterestStructs regionsOfInterest = (InteropRegionsOfInterestStructs)Marshal.PtrToStructure(_value, typeof(InteropRegionsOfInterestStructs));
	        // The shared list is cleared and refilled on every call, so regions from the previous
	        // notification do not remain.
	        this.collectionRegionsOfInterest.Clear();

	        // A zero array pointer gives an empty collection whatever count says.
	        if ( !regionsOfInterest.InteropRegionOfInterestStruct.Equals(IntPtr.Zero))
	        {
	            int size = Marshal.SizeOf(typeof( RegionOfInterestStruct ));
	            for (int index = 0; index < regionsOfInterest.count; index++)
	            {
	                // Each region's address is the base plus index times the struct size. For
	                // example, with a 24-byte struct the third region (index 2) is at base + 48.
	                var address = new IntPtr(regionsOfInterest.InteropRegionOfInterestStruct.ToInt64() + (index * size));
	                InteropRegionOfInterestStruct regionOfInterest = (InteropRegionOfInterestStruct)Marshal.PtrToStructure(address, typeof(InteropRegionOfInterestStruct));
	                var region = new RegionOfInterest(regionOfInterest.serialOffset, regionOfInterest.serialLength, regionOfInterest.serialBinning,
	                                                         regionOfInterest.parallelOffset, regionOfInterest.parallelLength, regionOfInterest.parallelBinning);
	                this.collectionRegionsOfInterest.Add(region);
	            }
	        }

            // Wraps the shared list. Whether this copies it is decided inside
            // RegionOfInterestCollection.
            var roiCol = new RegionOfInterestCollection(this.collectionRegionsOfInterest);
	        
	        return roiCol;
		}
		
        /// <summary>
        /// Integer values, including enum values, are boxed as Int32. Subscribers must cast them
        /// back to the setting's real type.
        /// </summary>
        internal virtual void OnValueChanged(Int64 hcam, ParameterName parameterId, Int32 _value)
        {
            // we don't know our type until derived class, so cast sensor value just to object.
            Object value = _value;

            // Need to pass pData as an argument, otherwise the value may change.
            var args = new PropertyChangedEventArgs<Object>(value);
            if (null != valueChange)
            {
                if (null != this.ThreadDispatcher)
                {
                    this.ThreadDispatcher.BeginInvoke<PropertyChangedEventArgs<Object>>(NotifyValueChanged, args, null, null);
                }
                else
                {
                    handleError("ThreadDispatcher NULL in OnValueChanged(Enum)", PicamError.UnexpectedNullPointer);
                }
            }
        }
        internal virtual void OnValueChanged(Int64 hcam, ParameterName parameterId, Double _value)
        {
            // we don't know our type until derived class, so cast sensor value just to object.
            Object value = _value;

            // Need to pass pData as an argument, otherwise the value may change.
            var args = new PropertyChangedEventArgs<Object>(value);
            if (null != valueChange)
            {
                if (null != this.ThreadDispatcher)
                {
                    this.ThreadDispatcher.BeginInvoke<PropertyChangedEventArgs<Object>>(NotifyValueChanged, args, null, null);
                }
                else
                {
                    handleError("ThreadDispatcher NULL in OnValueChanged(double)", PicamError.UnexpectedNullPointer);
                }
            }
        }
        internal virtual void OnValueChanged(Int64 hcam, ParameterName parameterId, Int64 _value)
        {
            // we don't know our type until derived class, so cast sensor value just to object.
            Object value = _value;

            // Need to pass pData as an argument, otherwise the value may change.
            var args = new PropertyChangedEventArgs<Object>(value);
            if (null != valueChange)
            {
                if (null != this.ThreadDispatcher)
                {
                    this.ThreadDispatcher.BeginInvoke<PropertyChangedEventArgs<Object>>(NotifyValueChanged, args, null, null);
                }
                else
                {
                    handleError("ThreadDispatcher NULL in OnValueChanged(double)", PicamError.UnexpectedNullPointer);
                }
            }
        }

        /// <summary>
        /// Lets derived classes raise ValueChanged with their own arguments. Like the driver
        /// callbacks, it is dispatched asynchronously.
        /// </summary>
        protected virtual void OnValueChanged(PropertyChangedEventArgs<Object> e)
        {
            if (null != valueChange)
            {
                if (null != this.ThreadDispatcher)
                {
                    this.ThreadDispatcher.BeginInvoke<PropertyChangedEventArgs<Object>>(NotifyValueChanged, e, null, null);
                }
                else
                {
                    handleError("ThreadDispatcher NULL in OnValueChanged(<object> e)", PicamError.UnexpectedNullPointer);
                }
            }
        }

        /// <summary>
        /// Runs on the dispatcher thread. The field is read again here, so the subscribers are
        /// those present at delivery time, not those present when the change was queued.
        /// </summary>
        internal void NotifyValueChanged(Object eventArgs)
        {
            // Copy for thread safety
            EventHandler<PropertyChangedEventArgs<Object>> handler = valueChange;
            if (handler != null)
            {
                foreach (var invoker in handler.GetInvocationList())
                {
                    var eventHandler = (EventHandler<PropertyChangedEventArgs<Object>>)invoker;
                    try
                    {
                        eventHandler(this, (PropertyChangedEventArgs<Object>)eventArgs);
                    }
                    catch (Exception)
                    {
                        throw;
                    }

                }
            }

        }

        /// <summary>
        /// Always throws: codes whose name contains "Invalid" become ArgumentException, the null
        /// code becomes ArgumentNullException, and everything else becomes IOException. Callers
        /// rely on this never returning.
        /// </summary>
        internal static void handleError(String errStr, PicamError retCode)
        {
            string completeMessage = String.Format("{0} Error {1}", errStr, retCode.ToString());
            if (retCode.ToString().Contains("Invalid"))
                throw new ArgumentException(completeMessage);
            else if (PicamError.UnexpectedNullPointer == retCode)
                 throw new ArgumentNullException(completeMessage);
            else
                throw new System.IO.IOException(completeMessage);

        }

		// Visitor pattern Reg/UnReg for extrinsic events.
		public abstract void RegisterForExtrinsics();
		/// <summary>
		/// Called from the ValueChangedExtrinsically accessors while handlerLock_ is held.
		/// </summary>
		public abstract void UnregisterForExtrinsics();

        // Visitor pattern
        protected abstract Object GetValue();

        protected abstract Boolean GetIsRelevant();

        protected abstract ConstraintManager GetManager();

        protected abstract ValueAccess GetAccess();

        protected abstract SettingDynamics GetSettingDynamics();

	}
}
