/*
 * Builds LightSourceDevice objects that all share one command queue and device manager. The
 * template method makes a device with no light sources, switched off, with the current time as its
 * calibration date. It reports construction errors to the console and returns null. The full
 * method passes the caller's arguments straight through and lets exceptions propagate.
 */
using System;
using System.Collections.Generic;
using TorleTo.SupportServices.Threading;

namespace TorleTo.SpectralDevices
{
    class LightSourceFactory
    {

        CommandQueue commandQueue_;
        DeviceManager deviceManager_;

        TorleTo.Interop.Arc.LightSourceDevice.Communication ArcSourceCom = new
        TorleTo.Interop.Arc.LightSourceDevice.Communication();

        volatile object queueLock_;

        public LightSourceFactory(ref CommandQueue commandQueue, DeviceManager deviceManager)
        {
            deviceManager_ = deviceManager;
            commandQueue_ = commandQueue;
            // The lock is cached from the shared queue so it is the same object other components
            // lock.
            queueLock_ = commandQueue.CommandLock;
        }

        public LightSourceDevice CreateLightSourceDeviceTemplate(Tag tag, 
                                                                 SynchronizingDispatcher threadDispatcher)
        {
            LightSourceDevice v = null;

            try
            {
                DateTime time = DateTime.Now;
                bool on = false;

                List<LightSource> lightSources = new List<LightSource>();

                // The flags are passed by position: false, false, true, then false for the last
                // parameter. A change to the device constructor's parameter order would silently
                // alter their meaning.
                v= new LightSourceDevice(tag, lightSources, 
                    time, on, commandQueue_, threadDispatcher, false, 
                    false, true, deviceManager_, false);

                return v;
            }
            catch (Exception e)
            {
                // If construction throws, the message is written to the console and v is still
                // null, so callers must check for null.
                Console.WriteLine("Failed to create object for in-use-elsewhere LightSourceDevice: " + e.Message);
            }

            return v;
        }

        public LightSourceDevice CreateLightSourceDevice(int InstEnum,
            Tag tag,
            List<LightSource> lightSources, DateTime CalibrationDate, bool On,
            SynchronizingDispatcher threadDispatcher,
            bool setIsConnected, bool stayOpen, bool skipXPUpdate, bool inUseAnywhere)
        {
            return new LightSourceDevice(tag, lightSources, CalibrationDate, On,
                                          commandQueue_, threadDispatcher, setIsConnected, 
                                          stayOpen, skipXPUpdate, deviceManager_, inUseAnywhere);
        }
    }
}
