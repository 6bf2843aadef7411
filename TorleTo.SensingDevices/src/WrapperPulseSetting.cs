/*
 * Lets the factory's wrapper mechanism build a PulseSetting. The constructor creates the setting
 * at once from the supplied arguments, and GetInstance returns that single object as Object.
 */
using System;
using TorleTo.Interop.PI;
using TorleTo.SupportServices.Threading;

namespace TorleTo.SensingDevices
{
    internal class WrapperPulseSetting : WrapperBase
    {
        PulseSetting instance;

        public WrapperPulseSetting(Int64 cameraHwnd, ParameterName parameter, String name, ReadWritePulseStrategy readWriteObj, SynchronizingDispatcher threadDispatcher)
        {
            // Constructor initialization
            instance = new PulseSetting(cameraHwnd, parameter, name, readWriteObj, threadDispatcher);
        }

        /// <summary>
        /// Every call returns the same instance made in the constructor. It is not rebuilt.
        /// </summary>
        public override Object GetInstance()
        {
            return instance;
        }

    }
}
