/*
 * Builds one ReadOnlySetting from its constructor arguments and returns that same instance, typed
 * as object, from every GetInstance call.
 */
using System;
using TorleTo.SupportServices.Threading;
using TorleTo.Interop.PI;

namespace TorleTo.SensingDevices
{
    internal class WrapperReadOnlySetting<T> : WrapperBase
    {
        private readonly ReadOnlySetting<T> instance;

        public WrapperReadOnlySetting(Int64 cameraHandle, ParameterName parameterId, String parameterName, IReadStrategy<T> valueStrategy, SynchronizingDispatcher threadDispatcher)
        {
            instance = new ReadOnlySetting<T>(cameraHandle, parameterId, parameterName, valueStrategy, threadDispatcher);
        }

        public override object GetInstance()
        {
            return (instance);
        }
    }
}
