/*
 * Exposes a camera parameter whose legal values form a collection. Value reads, writes, write
 * checks and defaults are forwarded to an injected IReadWriteStrategy. Constraint queries go to a
 * CollectionConstraintManager built for the same camera handle, parameter and dispatcher. The base
 * ReadWriteSetting reaches this class only through the protected overrides below.
 */
using TorleTo.Interop.PI;
using TorleTo.SupportServices.Threading;

namespace TorleTo.SensingDevices
{
    /// <summary>
    /// Used as RangeSetting Sub-Object for CollectionConstraint
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class CollectionSetting<T> : ReadWriteSetting<T>
    {
        private CollectionConstraintManager<T> constraintManager;
        private ParameterName paramId;
        private IReadWriteStrategy<T> ReadWriteObj;
        
        /*  Make constructor internal and provide only constructor signiture
         *  matching the parent class.
         */
        internal CollectionSetting(long cameraHandle, ParameterName parameterId,
                             string objectName,
                             IReadWriteStrategy<T> readWriteObj, SynchronizingDispatcher threadDispatcher)
            : base(cameraHandle, parameterId, objectName, threadDispatcher)
        {
            this.paramId = parameterId;
            this.ReadWriteObj = readWriteObj;
            // The manager is built here rather than passed in, so each setting owns one bound to
            // the same handle and parameter that the strategy reads and writes.
            this.constraintManager = new CollectionConstraintManager<T>(cameraHandle, parameterId, threadDispatcher);
        }

        public CollectionConstraintManager<T> ConstraintManager
        {
            get
            {
                return this.constraintManager;
            }
        }

        /// <summary>
        /// Returns the collection manager through the base ConstraintManager&lt;T&gt; type, so the
        /// base class sees this setting's collection constraints.
        /// </summary>
        protected override ConstraintManager<T> GetManager()
        {
            return this.ConstraintManager;
        }

        /// <summary>
        /// This is a pure pass-through; conversion to T and the exceptions for interop errors both
        /// come from the strategy.
        /// </summary>
        protected override T GetRWTypedValue()
        {
            return this.ReadWriteObj.GetRWTypedValue();
        }

        protected override void SetRWTypedValue(T value)
        {
            this.ReadWriteObj.SetRWTypedValue(value);
        }

        protected override bool CanSetRWTypedValue(T value)
        {
            return this.ReadWriteObj.CanSetRWTypedValue(value);
        }

        protected override T GetDefaultValue()
        {
            return this.ReadWriteObj.GetDefaultValue();
        }

    }
}
