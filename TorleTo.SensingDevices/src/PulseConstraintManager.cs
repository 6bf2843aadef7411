using System;
using System.Collections.ObjectModel;
using System.Linq;

using TorleTo.Interop.PI;
using TorleTo.SupportServices.Threading;

namespace TorleTo.SensingDevices
{
    /// <summary>
    /// Holds a collection of general pulse constraints for a given parameter.
    /// <para> All Solratec Pulse object based parameters use this manager.  </para>
    /// </summary>
    public class PulseConstraintManager : ConstraintManager<Pulse>
    {
        #region internal properties

        readonly Collection<PulseConstraint> collectionPulseConstraint = new Collection<PulseConstraint>();
        readonly Collection<Constraint<Pulse>> typedConstraintCollection = new Collection<Constraint<Pulse>>();

        readonly ReadOnlyCollection<PulseConstraint> readOnlyPulseConstraints;
        readonly ReadOnlyCollection<Constraint<Pulse>> readOnlyTypedConstraintCollection;

       
        private long CameraHandle { get; set; }
        private ParameterName ParameterID { get; set; }

        /// <summary>
        /// Builds PulseConstraint objects for this parameter, both the full set and the
        /// per-category ones.
        /// </summary>
        private ConstraintFactory<Pulse> constraintBuilder;

        /// <summary>
        /// Serializes rebuilding and category reads, which both use the builder's native pointers.
        /// </summary>
        private readonly object intPtrLock = new object(); // in DLL for dependent callbacks

        // Constraint callback
        private Delegate callBack;

        // Interop objects
        InteropCameraCallback InteropCamCallBack = new InteropCameraCallback();
        InteropCameraParameterSetting InteropParam = new InteropCameraParameterSetting();

        #endregion      /* internal */

        #region public interface


        /// <summary>
        /// Contains a collection of general pulse constraints for a given parameter.
        /// </summary>
        public ReadOnlyCollection<PulseConstraint> PulseConstraints { get { lock (intPtrLock) { Initialization(); return new ReadOnlyCollection<PulseConstraint>(readOnlyPulseConstraints.ToList()); } } }


        /// <summary>
        /// A typed event that notifies when dependent constraint properties change based upon another change in a dependent parameter.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<PulseConstraint>> DependentPulseConstraintChanged;


        /// <summary>
        /// Returns the loosest (most permissive) PulseConstraint available with an error result as set by the low level firmware.
        /// </summary>
        public PulseConstraint LoosestErrorConstraint
        {
            // Capable category is returned as the loosest error constraint.
            get { lock (intPtrLock) { return (PulseConstraint)constraintBuilder.BuildConstraint(ConstraintCategory.LoosestError); } }
        }


        /// <summary>
        /// Returns the tightest (most constraining) PulseConstraint available with an error result as set by the low level firmware.
        /// </summary>
        public PulseConstraint TightestErrorConstraint
        {
            // Required category is returned as the tightest error constraint.
            get { lock (intPtrLock) { return (PulseConstraint)constraintBuilder.BuildConstraint(ConstraintCategory.TightestError); } }
        }


        /// <summary>
        /// Returns the tightest (most constraining) PulseConstraint  set by the low level firmware.
        /// </summary>
        public PulseConstraint TightestConstraint
        {
            // Recommended category is returned as the tightest constraint.
            get { lock (intPtrLock) { return (PulseConstraint)constraintBuilder.BuildConstraint(ConstraintCategory.Tightest); } }
        }


        #endregion /* public */

        #region internal interface


        internal PulseConstraintManager(long cameraHandle, ParameterName parameterId, SynchronizingDispatcher threadDispatcher) :
            base(threadDispatcher)
        {
            CameraHandle = cameraHandle;
            ParameterID = parameterId;
            constraintBuilder = new ConstraintFactory<Pulse>(cameraHandle, parameterId, ConstraintType.Pulse, threadDispatcher);

            readOnlyPulseConstraints = new ReadOnlyCollection<PulseConstraint>(collectionPulseConstraint);
            readOnlyTypedConstraintCollection = new ReadOnlyCollection<Constraint<Pulse>>(typedConstraintCollection);

            // Collections are filled before the driver callback is registered, so a change
            // arriving early finds them built.
            Initialization();
            RegisterPulseChange();
        }



        /// <summary>
        /// Register to recieve information when constraint changes.
        /// </summary>
        internal void RegisterPulseChange() 
        {

            // registration to get dependent constraint in DLL 
            callBack = new CallBackPulse(OnPulseConstraintChanged);
            PicamError retCode;
            if ((retCode = InteropCamCallBack.RegisterForDependentPulseConstraintChanged(CameraHandle, ParameterID, callBack)) != 
                PicamError.None)
                handleError("PulseConstrainManager registerPulseChange() failed", retCode);
        }

        /// <summary>
        /// Update values
        /// </summary>
        internal void OnPulseConstraintChanged(long cameraHandle, ParameterName parameterId, InteropPulseConstraint constraintStruct)
        {
            // Runs on the driver's callback thread without taking intPtrLock.
            PulseConstraint convertConstraint = (PulseConstraint)constraintBuilder.BuildConstraint(
                InteropParam.ConvertPulseInteropConstraint(constraintStruct));

            // execute with proper synchronizer
            PropertyChangedEventArgs<Constraint<Pulse>> temp1 = new PropertyChangedEventArgs<Constraint<Pulse>>(convertConstraint);
            OnDependentTypedConstraintChanged(temp1);

            // call non generic event
            EventHandler<PropertyChangedEventArgs<PulseConstraint>> handler = DependentPulseConstraintChanged;
            if (handler != null)
            {
                 PropertyChangedEventArgs<PulseConstraint> e = new PropertyChangedEventArgs<PulseConstraint>(convertConstraint);
                 // Unlike the typed and untyped events, this event runs on the driver's callback
                 // thread instead of the dispatcher.
                 handler(this, e);
            }
        }


        internal override void Initialization()
        {
            // The three collections are cleared and refilled together under the lock, so readers
            // never see them out of step.
            lock (intPtrLock)
            {
                // need to clear all the constraint collections
                collectionPulseConstraint.Clear();
                typedConstraintCollection.Clear();
                collectionOfConstraints.Clear(); 

                // initialize all
                constraintBuilder.InitializeConstraintManager(this);
            }
        }


        /// <summary>
        /// Accumulate the constraints built
        /// </summary>
        /// <param name="item"></param>
        internal void AddConstraintToCollection(PulseConstraint item)
        {
            // internal collections
            collectionPulseConstraint.Add(item);
            typedConstraintCollection.Add(item);
            collectionOfConstraints.Add(item);
        }


        /// <summary>
        /// implement generic class abstract
        /// </summary>
        /// <returns></returns>
        protected override ReadOnlyCollection<Constraint<Pulse>> GetTypedConstraintCollection()
        {
            // Every read of the typed collection rebuilds it from the driver first and returns a
            // copy of it.
            lock (intPtrLock)
            {
                Initialization();
                return new ReadOnlyCollection<Constraint<Pulse>>(readOnlyTypedConstraintCollection.ToList());
            }
        }


        /// <summary>
        /// implement generic class abstract
        /// </summary>
        /// <returns></returns>
        protected override Constraint<Pulse> GetTightestTypedConstraint()
        {
            return TightestConstraint;
        }


        /// <summary>
        /// implement generic class abstract
        /// </summary>
        /// <returns></returns>
        protected override Constraint<Pulse> GetTightestErrorTypedConstraint()
        {
            return TightestErrorConstraint;
        }


        /// <summary>
        /// implement generic class abstract
        /// </summary>
        /// <returns></returns>
        protected override Constraint<Pulse> GetLoosestErrorTypedConstraint()
        {
            return LoosestErrorConstraint;
        }

        
        /// <summary>
        /// Unlike the base builder's mapping, every failure here is reported as an IOException.
        /// </summary>
        internal void handleError(string errStr, PicamError retCode)
        {

            string error = string.Format("{0} Error {1}", errStr, retCode.ToString());
            System.IO.IOException exceptionIO = new System.IO.IOException(error);
            throw exceptionIO;
        }

        #endregion /* internal */

    }
}
