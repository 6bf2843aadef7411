using System;
using TorleTo.SupportServices.Threading;
using TorleTo.Interop.PI;

namespace TorleTo.SensingDevices
{
    /// <summary>
    /// Setting class for Pulse value.
    /// </summary>
    /// 
    public class PulseSetting : ReadWriteSetting<Pulse>
    {
        private PulseConstraintManager constraintManager_;
        private ParameterName ParamId { get; set; }
        private ReadWritePulseStrategy ReadWriteObj { get; set; }
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="cameraHandle">camera handle</param>
        /// <param name="parameterId">paramId</param>
        /// <param name="objectName">object name</param>
        /// <param name="readWriteObj">read/write strategy object</param>
        /// <param name="threadDispatcher">object dispatcher</param>
        internal PulseSetting(Int64 cameraHandle, ParameterName parameterId, String objectName,
            ReadWritePulseStrategy readWriteObj, SynchronizingDispatcher threadDispatcher)
            : base(cameraHandle, parameterId, objectName, threadDispatcher)
        {
            ParamId = parameterId;
            ReadWriteObj = readWriteObj;
            // Each PulseSetting owns its own PulseConstraintManager for this parameter.
            constraintManager_ = new PulseConstraintManager(cameraHandle, parameterId, threadDispatcher);
        }
        /// <summary>
        /// ConstraintManager
        /// </summary>
        /// <returns>a PulseConstraintManager</returns>
        public PulseConstraintManager ConstraintManager
        {
            get
            {
                return constraintManager_;
            }
        }
        /// <summary>
        /// GetManager.
        /// </summary>
        /// <returns>constraintManager_.</returns>
        protected override ConstraintManager<Pulse> GetManager()
        {
            // The base class reaches constraints through this override, so both paths share one
            // manager.
            return this.ConstraintManager;
        }
        /// <summary>
        /// GetDefaultValue.
        /// </summary>
        /// <returns>The default pulse value</returns>
        protected override Pulse GetDefaultValue()
        {
            // Reads, writes and validity checks are all delegated to the strategy passed in at
            // construction.
            return this.ReadWriteObj.GetDefaultValue();
        }
        /// <summary>
        /// GetRWTypedValue.
        /// </summary>
        /// <returns>The current pulse value</returns>
        protected override Pulse GetRWTypedValue()
        {
            return this.ReadWriteObj.GetRWTypedValue();
        }
        /// <summary>
        /// SetRWTypedValue.
        /// </summary>
        protected override void SetRWTypedValue(Pulse value)
        {
            this.ReadWriteObj.SetRWTypedValue(value);
        }
        /// <summary>
        /// Can Set RWTypedValue.
        /// </summary>
        /// <returns>True if can be set</returns>
        /// <param name="value">the value to check.</param>
        protected override Boolean CanSetRWTypedValue(Pulse value)
        {
            // Asks the strategy whether the value is acceptable without writing it.
            return ReadWriteObj.CanSetRWTypedValue(value);
        }
    }// End of Class PulseSetting
}
