/*
 * Builds one RegionsOfInterestSetting from the camera handle, parameter, name, read-write strategy
 * and dispatcher, and exposes it untyped through GetInstance.
 */
using System;
using TorleTo.SupportServices.Threading;
using TorleTo.Interop.PI;

namespace TorleTo.SensingDevices
{
    internal class WrapperRegionsOfInterestSetting : WrapperBase
    {
        RegionsOfInterestSetting instance;
        public WrapperRegionsOfInterestSetting(Int64 cameraHwnd, ParameterName parameter,
            String name, IReadWriteStrategy<RegionOfInterestCollection> readWriteObj, SynchronizingDispatcher threadDispatcher)
        {
            instance = new RegionsOfInterestSetting(cameraHwnd, parameter, name, readWriteObj, threadDispatcher);
        }
        /// <summary>
        /// Returns the instance created in the constructor, typed as Object, so callers must cast
        /// it back.
        /// </summary>
        public override Object GetInstance()
        {
            return instance;
        }
    }
}
