namespace TorleTo.SensingDevices
{
    using TorleTo.Interop.PI;
    using TorleTo.SupportServices.Threading;
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading;
    using System.IO;
    using System.Globalization;

    /// <summary>
    /// Provides access to the range of settings available for a setting.
    /// </summary>
    public class RegionsOfInterestConstraintManager : ConstraintManager<RegionOfInterestCollection>
    {

        /// <summary>
        /// The handle.
        /// </summary>
        private long hcam;

        /// <summary>
        /// The param id.
        /// </summary>
        private ParameterName paramId;

        // callBack number keep variable persistent

        /// <summary>
        /// The CB.
        /// </summary>
        private Delegate callBack;

        /// <summary>
        /// Builds a typed ROI constraint.
        /// </summary>
        private ConstraintFactory<RegionOfInterestCollection> constraintBuilder;
                
        /// <summary>
        /// Event for the Event handler.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<RegionsOfInterestConstraint>> DependentRegionsOfInterestConstraintChanged;

        /// <inheritdoc/>
        public event EventHandler<PropertyChangedEventArgs<RegionsOfInterestConstraint>> DependentConstraintChangedForDependence;

        /// <summary>
        /// Defines an unmanaged callback with the interop Library
        /// </summary>
        private InteropCameraCallback InteropCamCallBack = new InteropCameraCallback();

        /// <summary>
        /// Defines an interopConstraints object.
        /// </summary>
        private InteropConstraints InteropCam = new InteropConstraints();

        /// <summary>
        /// The int ptr lock.
        /// </summary>
        private readonly object intPtrLock = new object();

        /// <summary>
        /// The collection regions of interest constraint.
        /// </summary>
        private readonly Collection<RegionsOfInterestConstraint> collectionRegionsOfInterestConstraint =
            new Collection<RegionsOfInterestConstraint>();

        /// <summary>
        /// The typed constraint collection.
        /// </summary>
        private readonly Collection<Constraint<RegionOfInterestCollection>> typedConstraintCollection =
            new Collection<Constraint<RegionOfInterestCollection>>();

        /// <summary>
        /// The read only regions of interest constraint.
        /// </summary>
        private readonly ReadOnlyCollection<RegionsOfInterestConstraint> readOnlyRegionsOfInterestConstraint;

        /// <summary>
        /// The read only typed constraint collection.
        /// </summary>
        private readonly ReadOnlyCollection<Constraint<RegionOfInterestCollection>> readOnlyTypedConstraintCollection;

        /// <summary>
        /// Initializes a new instance of the <see cref="RegionsOfInterestConstraintManager"/> class.
        /// </summary>
        /// <param name="cameraHandle">
        /// The camera Handle.
        /// </param>
        /// <param name="parameterId">
        /// The param ID.
        /// </param>
        /// <param name="threadDispatcher">
        /// The thread dispatcher.
        /// </param>
        internal RegionsOfInterestConstraintManager(long cameraHandle, ParameterName parameterId, SynchronizingDispatcher threadDispatcher)
            : base(threadDispatcher)
        {
            // The handle and parameter id are stored before the builder is created, because the
            // builder takes both from these fields.
            this.hcam = cameraHandle;
            this.paramId = parameterId;
            this.constraintBuilder = new ConstraintFactory<RegionOfInterestCollection>(
              this.hcam, this.paramId, ConstraintType.RegionOfInterest, threadDispatcher);
            // The read-only views wrap the live collections, so each later Clear and Add shows
            // through them without a new view being built.
            this.readOnlyRegionsOfInterestConstraint =
                new ReadOnlyCollection<RegionsOfInterestConstraint>(this.collectionRegionsOfInterestConstraint);
            this.readOnlyTypedConstraintCollection =
                new ReadOnlyCollection<Constraint<RegionOfInterestCollection>>(this.typedConstraintCollection);

            // Initialization runs before the callback is registered, so the collections are filled
            // before any dependent change can arrive from the driver.
            this.Initialization();

            // If registration fails, handleError throws an IOException and the constructor does
            // not complete.
            this.registerROIChange();
        }

        /// <inheritdoc/>
        public ReadOnlyCollection<RegionsOfInterestConstraint> RegionsOfInterestConstraints
        {
            get
            {
                // Every read rebuilds the collections from the driver and returns a copy, so a
                // caller holding an earlier copy keeps its contents.
                lock (this.intPtrLock)
                {
                    this.Initialization();
                    return new ReadOnlyCollection<RegionsOfInterestConstraint>(this.readOnlyRegionsOfInterestConstraint.ToList());
                }

            }
        }

        /// <inheritdoc/>
        public RegionsOfInterestConstraint LoosestErrorConstraint
        {
            get
            {
                // Enter with a ref flag sets lockTaken only once the lock is really held, so the
                // finally block releases only a lock that was acquired.
                bool lockTaken = false;

                try
                {
                    Monitor.Enter(this.intPtrLock, ref lockTaken);
                    // The loosest error constraint is built from the Error category on each read;
                    // nothing is cached.
                    return (RegionsOfInterestConstraint)this.constraintBuilder.BuildConstraint(ConstraintCategory.LoosestError);
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(this.intPtrLock);
                    }
                }
            }
        }

        /// <inheritdoc/>
        public RegionsOfInterestConstraint TightestErrorConstraint
        {
            get
            {
                bool lockTaken = false;

                try
                {
                    Monitor.Enter(this.intPtrLock, ref lockTaken);
                    // The tightest error constraint is built from the Warning category, not from
                    // Error.
                    return (RegionsOfInterestConstraint)this.constraintBuilder.BuildConstraint(ConstraintCategory.TightestError);
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(this.intPtrLock);
                    }
                }
            }
        }

        /// <inheritdoc/>
        public RegionsOfInterestConstraint TightestConstraint
        {
            get
            {
                bool lockTaken = false;

                try
                {
                    Monitor.Enter(this.intPtrLock, ref lockTaken);
                    // The builder is used under the same lock that Initialization holds, so a
                    // build never overlaps a clear and refill of the collections.
                    return (RegionsOfInterestConstraint)this.constraintBuilder.BuildConstraint(ConstraintCategory.Tightest);
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(this.intPtrLock);
                    }
                }
            }
        }

        /// <inheritdoc/>
        internal override void Initialization()
        {
            // The three collections are cleared and refilled under one lock, so they always hold
            // the same items once the lock is released.
            bool lockTaken = false;
               
            // protect from dependsChanged() getting called at the same time as Validate
            try
            {
                Monitor.Enter(this.intPtrLock, ref lockTaken);
                this.collectionRegionsOfInterestConstraint.Clear();
                this.typedConstraintCollection.Clear();
                this.collectionOfConstraints.Clear();
                // The builder fills the collections by calling AddConstraintToCollection back on
                // this manager, and that call happens while this lock is held.
                this.constraintBuilder.InitializeConstraintManager(this);
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this.intPtrLock);
                }
            }
        }
        /// <inheritdoc/>
        internal void AddConstraintToCollection(RegionsOfInterestConstraint item)
        {
            // Each item goes into all three collections, so their counts stay equal; this method
            // takes no lock itself and relies on its caller for that.
            this.collectionRegionsOfInterestConstraint.Add(item);
            this.typedConstraintCollection.Add(item);
            this.collectionOfConstraints.Add(item);   
        }

        /// <summary>
        /// Registers a callback handler with Interop for the ROI Depends Changed.
        /// </summary>
        internal void registerROIChange()
        {
            // wrap callback for Interop.PICAM 
            this.callBack = new CallbackROI(this.OnROIConstraintChanged);

            // callback with Picam Interop calback library
            PicamError iRC = this.InteropCamCallBack.RegisterForDependentRoisConstraintChanged(
                this.hcam, this.paramId, this.callBack);
            // A failed registration is turned into an IOException whose message carries the native
            // error code.
            if (iRC != PicamError.None)
            {
                this.handleError("RangerConstrainManager registerRangeChange() failed", iRC);
            }
        }

        /// <summary>
        /// Handle ROI callback for depends Changed.
        /// </summary>
        /// <param name="cameraHandle">
        /// input camera handle.
        /// </param>
        /// <param name="parameterId">
        /// depends parameter Id.
        /// </param>
        /// <param name="constraintStruct">
        /// THe parameter constraint.
        /// </param>
        internal void OnROIConstraintChanged(long cameraHandle, ParameterName parameterId, InteropRegionsOfInterestConstraint constraintStruct)
        {
            // Create the new contraint using the InterpConstraintArray
            RegionsOfInterestConstraint localRegionsOfInterestConstraint =
                (RegionsOfInterestConstraint)this.constraintBuilder.BuildConstraint(constraintStruct);

            // PropertyChangedEventArgs holds the new constraint with it adds itself to the event 
            // args when constructed
            PropertyChangedEventArgs<RegionsOfInterestConstraint> eventArgs =
                new PropertyChangedEventArgs<RegionsOfInterestConstraint>(localRegionsOfInterestConstraint);

            // Thread that issues callback from Unmanaged Code (do not want changes in the unmanaged code thread)
            // call back to ConstraintCategoryManager - this just passes the event up to the client manager 
            // (rangersDepComponentaCtory) so the client can catch the event. ConstrainCategoryManager does not manage
            // interop calls, the constraint supplied comes already constructed.
            EventHandler<PropertyChangedEventArgs<RegionsOfInterestConstraint>> localEvent =
                this.DependentConstraintChangedForDependence;
            // The local copy of the delegate avoids a null call if the last handler unsubscribes
            // between the check and the call.
            if (localEvent != null)
            {
                // This handler runs at once on the native callback thread, unlike the client
                // event, which goes through the dispatcher.
                localEvent(this, eventArgs);
            }



            // Typed Event
            PropertyChangedEventArgs<Constraint<RegionOfInterestCollection>> typedEventArgs =
                              new PropertyChangedEventArgs<Constraint<RegionOfInterestCollection>>(
                              localRegionsOfInterestConstraint);

            // Send it up to the next layer
            this.OnDependentTypedConstraintChanged(typedEventArgs);

            // callBack on the synchcontext of the main thread
            // forward further to client
            EventHandler<PropertyChangedEventArgs<RegionsOfInterestConstraint>> localEvent2 =
                this.DependentRegionsOfInterestConstraintChanged;
            // With no subscriber, nothing is queued and no dispatcher check is made.
            if (localEvent2 != null)
            {
                if (null != this.threadDispatcher)
                {
                    // The client event is queued through the dispatcher and delivered later on the
                    // dispatcher's thread, not on the native callback thread.
                    this.threadDispatcher.BeginInvoke<PropertyChangedEventArgs<RegionsOfInterestConstraint>>(
                        this.NotifyConstrainChanged, eventArgs, null, null);
                }
                else
                {
                    string msgErr = String.Format(CultureInfo.InvariantCulture, "ThreadDispatcher NULL in OnROIConstraintChanged()");
                    // A missing dispatcher throws on the native callback thread, and only when a
                    // client has subscribed.
                    this.handleError(msgErr, PicamError.InvalidDemoModel);
                }
            }
        }

        /// <summary>
        /// The notify constrain changed.
        /// </summary>
        /// <param name="eventArgs">
        /// The event args.
        /// </param>
        internal void NotifyConstrainChanged(object eventArgs)
        {
            // forward the depends changed event to the client 
            EventHandler<PropertyChangedEventArgs<RegionsOfInterestConstraint>> localEvent = this.DependentRegionsOfInterestConstraintChanged;
            if (localEvent != null)
            {
                // Handlers are called one by one from the invocation list, and an exception from
                // one stops the handlers after it from running.
                foreach (EventHandler<PropertyChangedEventArgs<RegionsOfInterestConstraint>> inv
                    in localEvent.GetInvocationList())
                {
                    try
                    {
                        inv(this, (PropertyChangedEventArgs<RegionsOfInterestConstraint>)eventArgs);
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// The get typed constraint collection.
        /// </summary>
        /// <returns>
        /// The <see cref="ReadOnlyCollection{T}"/>. A ReadOnlyCollection of this ManagerClass Constraint Type.
        /// </returns>
        protected override ReadOnlyCollection<Constraint<RegionOfInterestCollection>> GetTypedConstraintCollection()
        {
            // As with the public property, each call clears and rebuilds the collections before
            // returning a copy of the view.
            lock (this.intPtrLock)
            {
                this.Initialization();
                return new ReadOnlyCollection<Constraint<RegionOfInterestCollection>>(this.readOnlyTypedConstraintCollection.ToList());
            }
        }

        /// <summary>
        /// The get loosest error typed constraint.
        /// </summary>
        /// <returns>
        /// A constraint of this ManagerClass Constraint Type.
        /// </returns>
        protected override Constraint<RegionOfInterestCollection> GetLoosestErrorTypedConstraint()
        {
            return this.LoosestErrorConstraint;
        }

        /// <summary>
        /// The get tightest error typed constraint.
        /// </summary>
        /// <returns>
        /// A constraint of this ManagerClass Constraint Type.
        /// </returns>
        protected override Constraint<RegionOfInterestCollection> GetTightestErrorTypedConstraint()
        {
            return this.TightestErrorConstraint;
        }

        /// <summary>
        /// The get tightest typed constraint.
        /// </summary>
        /// <returns>
        /// A constraint of this ManagerClass Constraint Type.
        /// </returns>
        protected override Constraint<RegionOfInterestCollection> GetTightestTypedConstraint()
        {
            return this.TightestConstraint;
        }

        internal void handleError(string errStr, PicamError retCode)
        {
            // The message formats the native error code by name, for example "X failed Error "
            // followed by the code.
            string strMsg = String.Format(CultureInfo.CurrentCulture, "{0} Error {1}", errStr, retCode.ToString());
            System.IO.IOException ex = new System.IO.IOException(strMsg);
            // This method always throws, so a caller never continues past a failed native call.
            throw ex;
        }
    }
}
