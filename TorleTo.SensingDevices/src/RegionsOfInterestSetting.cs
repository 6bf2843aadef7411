/*
 * Exposes a camera region-of-interest parameter as a read/write setting. The base class supplies
 * the handle, name and dispatcher. Default reads, current reads, writes and settable checks are
 * passed to the injected strategy, while constraint queries go to a
 * RegionsOfInterestConstraintManager created for the same handle and parameter.
 */
using TorleTo.Interop.PI;
using TorleTo.SupportServices.Threading;
using System;

namespace TorleTo.SensingDevices
{
    /// <summary>
    /// RoisSetting parameter derived from ReadableSetting and add Writable interface implemenation
    /// </summary>
    public class RegionsOfInterestSetting : ReadWriteSetting<RegionOfInterestCollection>
    {
        #region Ranges
        /// <summary>
        /// ConstraintManager
        /// </summary>
        public RegionsOfInterestConstraintManager ConstraintManager
        {
            get { return constraintManager; }
        }
        #endregion
        /// <summary>
        /// Returns the region-specific manager through the generic ConstraintManager type the base
        /// class expects.
        /// </summary>
        protected override ConstraintManager<RegionOfInterestCollection> GetManager()
        {
            return this.ConstraintManager;
        }

        #region local private field
        private ParameterName paramId;
        private RegionsOfInterestConstraintManager constraintManager;
        /// <summary>
        /// The strategy is injected, so this class itself never calls the native layer for values.
        /// </summary>
        private IReadWriteStrategy<RegionOfInterestCollection> ReadWriteObj;
        #endregion


        /// <summary>
        /// RegionsOfInterestSetting constructor
        /// </summary>
        internal RegionsOfInterestSetting(long cameraHandle, ParameterName parameterId, String objectName, IReadWriteStrategy<RegionOfInterestCollection> readWriteObj, SynchronizingDispatcher threadDispatcher) :
            base(cameraHandle, parameterId, objectName, threadDispatcher)
        {
            paramId = parameterId;
            ReadWriteObj = readWriteObj;

            // ConstraintManager constructor initialization
            constraintManager = new RegionsOfInterestConstraintManager(cameraHandle, parameterId, threadDispatcher);
        }

        /// <summary>
        /// The four overrides add no logic of their own. Their results and exceptions come straight
        /// from the strategy.
        /// </summary>
        protected override RegionOfInterestCollection GetDefaultValue()
        {
            return ReadWriteObj.GetDefaultValue();
        }

        protected override RegionOfInterestCollection GetRWTypedValue()
        {
            return ReadWriteObj.GetRWTypedValue();
        }

        protected override void SetRWTypedValue(RegionOfInterestCollection value)
        {
            ReadWriteObj.SetRWTypedValue(value);
        }

        protected override bool CanSetRWTypedValue(RegionOfInterestCollection value)
        {
            return ReadWriteObj.CanSetRWTypedValue(value);
        }
    }
}
