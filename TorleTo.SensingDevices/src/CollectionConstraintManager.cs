using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using TorleTo.Interop.PI;
using SD = System.Diagnostics;
using System.Runtime.InteropServices;
using TorleTo.SupportServices.Threading;

namespace TorleTo.SensingDevices
{
    /// <summary>
    /// Manager for constraints of type T.
    /// If T is of type CollectionConstraint, the managed constraint is CollectionConstraint.
    /// See Remarks.
    /// </summary>
    /// <typeparam name="T">Value type.</typeparam>
    /// <remarks>Currently T = Double or Int32.</remarks>
    /// 
    public class CollectionConstraintManager<T> : ConstraintManager<T>
    {
        private long hcam;
        private ParameterName paramId;
        private InteropCameraCallback InteropCamCallBack = new InteropCameraCallback();
        private Collection<CollectionConstraint<T>> collectionConstraints = new Collection<CollectionConstraint<T>>();
        private Collection<Constraint<T>> typedConstraintCollection = new Collection<Constraint < T >> ();
        private readonly ReadOnlyCollection<CollectionConstraint<T>> readOnlyCollectionConstraints;
        private readonly ReadOnlyCollection<Constraint<T>> ReadOnlyTypedConstraintCollection;
        private Delegate callBack;
        /// <summary>
        /// Guards the three parallel collections so a rebuild and an add never interleave.
        /// </summary>
        private readonly object intPtrLock = new object();
        private ConstraintFactory<T> constraintBuilder;
        private InteropConstraints InteropCam = new InteropConstraints();
        /// <summary>
        /// Event for DependentCollectionConstraintChanged and DependentValueChanged
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<CollectionConstraint<T>>> DependentCollectionConstraintChanged;
        /// <summary>
        /// Event for DependentCollectionConstraintChanged and DependentValueChanged
        /// for the purpose of the ConstraintManager of a dependent A parameter
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<CollectionConstraint<T>>> DependentConstraintChangedForDependence;
        /// <summary>
        /// Constructor, to be called from hardware classes only.
        /// </summary>
        /// <param name="cameraHandle">For camera hardware handle.</param>
        /// <param name="parameterId">Parameter whose values are constrained.</param>
        /// <param name="threadDispatcher">object dispatcher</param>
        /// 
        internal CollectionConstraintManager(Int64 cameraHandle, ParameterName parameterId, SynchronizingDispatcher threadDispatcher)
            : base(threadDispatcher)
        {
            hcam = cameraHandle;
            paramId = parameterId;
            constraintBuilder = new ConstraintFactory<T>(cameraHandle, paramId, ConstraintType.Collector, threadDispatcher);
            // These read-only views wrap the live collections; the properties hand out copies of
            // them, so a later Clear and Add does not reach a caller's enumeration.
            readOnlyCollectionConstraints = new ReadOnlyCollection<CollectionConstraint<T>>(collectionConstraints);
            ReadOnlyTypedConstraintCollection = new ReadOnlyCollection<Constraint<T>>(typedConstraintCollection);
            // Initialization must run after the builder and views exist, because it fills the
            // collections through the builder.
            Initialization();
            registerCollectionChange();
        }

        internal override void Initialization()
        {
            lock (intPtrLock)
            {
                // All three collections are cleared and refilled together so they always hold the
                // same constraints in the same order.
                collectionConstraints.Clear();
                typedConstraintCollection.Clear();
                collectionOfConstraints.Clear();
                constraintBuilder.InitializeConstraintManager(this);
            }
        }


        internal void AddConstraintToCollection(CollectionConstraint<T> collectionConstraint)
        {
            lock (intPtrLock)
            {
                collectionConstraints.Add(collectionConstraint);
                typedConstraintCollection.Add(collectionConstraint);
                collectionOfConstraints.Add(collectionConstraint);
            }
        }

        /// <summary>
        /// registerCollectionChange.
        /// </summary>
        internal void registerCollectionChange()
        {
            // The delegate is stored in a field so it stays referenced while native code holds the
            // callback.
            callBack = new Callback(OnCollectionConstraintChanged);
            PicamError retCode = InteropCamCallBack.RegisterForDependentCollectionConstraintChanged(hcam, paramId, callBack);
            if (retCode != PicamError.None)
            {
                // handleError always throws, so a failed registration makes the constructor fail.
                handleError("CollectionConstrainManager registerCollectionChange() failed", retCode);
            }
        }

        /// <summary>
        /// OnCollectionConstraintChanged.
        /// </summary>
        internal void OnCollectionConstraintChanged(Int64 cameraHandle, ParameterName parameterId, InteropCollectionConstraintStructs collectionConstraintStruct)
        {
            CollectionConstraintStruct csRecord = new CollectionConstraintStruct();
            csRecord.scope = collectionConstraintStruct.scope;
            csRecord.severity = collectionConstraintStruct.severity;
            Int32 valueCount = csRecord.valueCount = collectionConstraintStruct.valueCount;
            csRecord.valuesArray = new Double[valueCount];
            // Copies valueCount doubles out of native memory; with a count of zero the copy is
            // skipped and the array is empty.
            if (valueCount > 0)
            {
                Marshal.Copy(collectionConstraintStruct.valuesArray, csRecord.valuesArray, 0, valueCount);
            }
            CollectionConstraint<T> collectionConstraint = createCollectionConstraint(csRecord);
            var eventChanged = new PropertyChangedEventArgs<CollectionConstraint<T>>(collectionConstraint);
            // Copying the event to a local avoids a race with unsubscription between the null
            // check and the call.
            var dependentEvent = DependentConstraintChangedForDependence;
            if (dependentEvent != null)
            {
                // Dependence listeners are called synchronously on the callback thread, before the
                // dispatched notification.
                dependentEvent(this, eventChanged);
            }
            var eventTypeChange = new PropertyChangedEventArgs<Constraint<T>>(collectionConstraint);
            OnDependentTypedConstraintChanged(eventTypeChange);
            if (DependentCollectionConstraintChanged != null)
            {
                if (threadDispatcher != null)
                {
                    // Public subscribers are notified asynchronously through the dispatcher, not
                    // on the native callback thread.
                    threadDispatcher.BeginInvoke((Action<PropertyChangedEventArgs <CollectionConstraint<T>>>)NotifyConstrainChanged, eventChanged, null, null);
                }
                else
                {
                    // With no dispatcher and at least one subscriber this throws an IOException on
                    // the callback thread.
                    handleError("CollectionConstraintManager::OnCollectionConstraintChanged NULL", PicamError.InvalidParameterValue);
                }

            }
        }

        internal void NotifyConstrainChanged(object eventArgs)
        {
            var eventArgsToNotify = eventArgs as PropertyChangedEventArgs<CollectionConstraint<T>>;
            // The event is read again here because subscribers may have changed since the callback
            // was queued.
            var eventChanged = DependentCollectionConstraintChanged;
            if (eventChanged != null)
            {
                eventChanged(this, eventArgsToNotify);
            }
        }
        /// <summary>
        /// SetConstraintCollection.
        /// </summary>
        /// <param name="constrainStruct">The constraint structure Type</param>
        internal void SetConstraintCollection(CollectionConstraintStruct constrainStruct)
        {
            // Unlike AddConstraintToCollection, this adds without taking intPtrLock.
            CollectionConstraint<T> collectionConstraint = createCollectionConstraint(constrainStruct);
            collectionConstraints.Add(collectionConstraint);
            typedConstraintCollection.Add(collectionConstraint);
            collectionOfConstraints.Add(collectionConstraint);
        }

        internal CollectionConstraint<T> createCollectionConstraint(CollectionConstraintStruct constrainStruct)
        {
            return new CollectionConstraint<T>(constrainStruct);
        }

        /// <summary>
        /// CollectionConstraints.
        /// </summary>
        /// <returns>Typed Collection Constraints</returns>
        public ReadOnlyCollection<CollectionConstraint<T>> CollectionConstraints
        {
            get
            {
                // Every read rebuilds the collections from the device, so the returned copy
                // reflects the current constraints.
                lock (intPtrLock)
                {
                    Initialization();
                    return new ReadOnlyCollection<CollectionConstraint<T>>(readOnlyCollectionConstraints.ToList());
                }
            }
        }

        /// <summary>
        /// GetTypedConstraintCollection.
        /// </summary>
        /// <returns>Return Typed Constraints</returns>
        protected override ReadOnlyCollection<Constraint<T>> GetTypedConstraintCollection()
        {
            lock (intPtrLock)
            {
                Initialization();
                return new ReadOnlyCollection<Constraint<T>>(ReadOnlyTypedConstraintCollection.ToList());
            }
        }

        /// <summary>
        /// TightestConstraint.
        /// </summary>
        /// <returns>The collection constraint built for the Required category</returns>
        public CollectionConstraint<T> TightestConstraint
        {
            get
            {
                CollectionConstraint<T> constraint;
                lock (intPtrLock)
                {
                    // The as cast yields null if the factory returns a constraint that is not a
                    // CollectionConstraint.
                    constraint = this.constraintBuilder.BuildConstraint(ConstraintCategory.TightestError) as CollectionConstraint<T>;
                }
                return constraint;
            }
        }
        /// <summary>
        /// TightestErrorConstraint.
        /// </summary>
        /// <returns>The collection constraint built for the TightestError category</returns>
        public CollectionConstraint<T> TightestErrorConstraint
        {
            get
            {
                CollectionConstraint<T> constraint;
                lock (intPtrLock)
                {
                    constraint = this.constraintBuilder.BuildConstraint(ConstraintCategory.TightestError) as CollectionConstraint<T>;
                }
                return constraint;
            }
        }
        /// <summary>
        /// LoosestErrorConstraint.
        /// </summary>
        /// <returns>The collection constraint built for the Capable category</returns>
        public CollectionConstraint<T> LoosestErrorConstraint
        {
            get
            {
                CollectionConstraint<T> constraint;
                lock (intPtrLock)
                {
                    constraint = this.constraintBuilder.BuildConstraint(ConstraintCategory.LoosestError) as CollectionConstraint<T>;
                }
                return constraint;
            }
        }
        /// <summary>
        /// GetTightestTypedConstraint.
        /// </summary>
        /// <returns>TightestConstraint</returns>
        protected override Constraint<T> GetTightestTypedConstraint()
        {
            return TightestConstraint;
        }
        /// <summary>
        /// GetTightestErrorTypedConstraint.
        /// </summary>
        /// <returns>TightestErrorConstraint</returns>
        protected override Constraint<T> GetTightestErrorTypedConstraint()
        {
            return TightestErrorConstraint;
        }
        /// <summary>
        /// GetLoosestErrorTypedConstraint.
        /// </summary>
        /// <returns>LoosestErrorConstraint</returns>
        protected override Constraint<T> GetLoosestErrorTypedConstraint()
        {
            return LoosestErrorConstraint;
        }
        /// <summary>
        /// HandleError.
        /// </summary>
        /// <param name="errStr">The error string</param>
        /// <param name="retCode">.The return code</param>
        internal void handleError(string errStr, PicamError retCode)
        {
            // Every error code is reported as IOException, whatever its kind.
            String errMessage = String.Format("{0} Error {1}", errStr, retCode.ToString());
            IOException ioExcep = new IOException(errMessage);
            throw ioExcep;
        }
    }
}
