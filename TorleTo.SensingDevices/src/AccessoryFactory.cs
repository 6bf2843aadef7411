/*
 * Discovers accessory devices through the native accessory interop and turns each reported ID into
 * a typed device object. The constructor first checks that the native library reports itself
 * initialized, and throws if it does not. BuildAccessoryList and BuildUnavailableAccessoryList use
 * the same steps: fetch the ID structs, drop models that TryModelToName cannot name, give each
 * device its own SynchronizingDispatcher, and map the model to a device class in CreateAccessory.
 * After the available list is built, ConnectAccessoryHelper registers
 * DeviceManager.AccessoryDetection as the discovery callback and starts discovery, which a private
 * flag allows only once per instance. Native error codes become InvalidOperationException through
 * handleError.
 */
using TorleTo.Interop.PI;
using TorleTo.SupportServices.Threading;
using System;
using System.Collections.ObjectModel;
using System.Threading;

namespace TorleTo.SensingDevices
{
    internal class AccessoryFactory
    {
        // Member Variables -----------------------------------
        private DeviceManager deviceManager_;
        private NativeMethods InteropCamInit = new NativeMethods();
        private InteropCameraCallback cameraRegEvents = new InteropCameraCallback();
        /// <summary>
        /// Zero until discovery starts, then 1; only StartAccessoryDetection touches it, through
        /// Interlocked.Exchange, and no code in this class sets it back.
        /// </summary>
        private int accessoryDetectionInProgress_;

        // Method Delegates -------------------------------------
        internal delegate void RegisterForDiscovery(AccessoryIDStruct accessoryId, Int64 hcam, DiscoveryAction action);
        /// <summary>
        /// Holds the discovery delegate passed to native code, so the delegate object stays
        /// referenced for as long as this factory does.
        /// </summary>
        private Delegate RegisterForAccessoryDetection;

        // Constructors ----------------------------------------
        #region Constructors

        internal AccessoryFactory(DeviceManager deviceManager)
        {
            deviceManager_ = deviceManager;
            // Runs before any list is built, so a factory whose native library is not initialized
            // never finishes construction.
            CheckForInitialization();
        }

        #endregion

        // Private/Internal Methods ----------------------------------------------
        #region Private/Internal Methods

        private void CheckForInitialization()
        {
            int isInitialized;
            PicamError retCode = InteropCamInit.IsInitialize(out isInitialized);
            // Both a failing call and a successful call that reports zero count as not
            // initialized.
            if (retCode != PicamError.None || isInitialized == 0)
            {
                handleError("AccessoryFactory::CheckForInitialization() failed", retCode);
            }
        }

        internal Collection<AccessoryDevice> BuildAccessoryList()
        {
            Collection<AccessoryDevice> availableAccessories = new Collection<AccessoryDevice>();

            AccessoryIDStruct[] arrayAccessoryIDStructs;
            PicamError ret = InteropAccessory.GetAvailableAccessoryIDs(out arrayAccessoryIDStructs);
            if (ret != PicamError.None)
            {
                handleError("AccessoryFactory::InteropAccessory.GetAvailableAccessories() failed", ret);
            }

            // A null array is treated as no accessories; the list comes back empty, but discovery
            // is still started below.
            if (arrayAccessoryIDStructs != null)
            {
                for (int i=0; i < arrayAccessoryIDStructs.Length; ++i)
                {
                    AccessoryIDStruct accessoryIDStruct = arrayAccessoryIDStructs[i];
                    String tryModelToName = NativeMethods.TryModelToName(accessoryIDStruct.model);
                    // IDs whose model TryModelToName cannot name are skipped without error; a
                    // named model that CreateAccessory does not list still throws there.
                    if (tryModelToName != null)
                    {
                        // The dispatcher name is "model: serial", for example "FergieQTH: 123". One
                        // dispatcher is made per device.
                        String dispatcherName = String.Format("{0}: {1}", accessoryIDStruct.model.ToString(), accessoryIDStruct.serialNumber);
                        // Create new dispatcher for the device
                        SynchronizingDispatcher threadDispatcher = new SynchronizingDispatcher(dispatcherName);

                        AccessoryIdentification accessoryID = new AccessoryIdentification(accessoryIDStruct, threadDispatcher);
                        AccessoryDevice accessory = CreateAccessory(accessoryID, threadDispatcher);
                        availableAccessories.Add(accessory);
                    }
                }
            }
            // Registration and discovery start only after every current device is built; because
            // StartAccessoryDetection throws once the flag is set, a second BuildAccessoryList on
            // the same factory throws here instead of returning.
            ConnectAccessoryHelper();
            return availableAccessories;
        }

        /// <summary>
        /// Follows the same steps as BuildAccessoryList for lost devices, but appends to the
        /// caller's collection and does not touch discovery.
        /// </summary>
        internal void BuildUnavailableAccessoryList(ref Collection<AccessoryDevice> accessoryLostList)
        {
            AccessoryIDStruct[] arrayAccessoryIDStructs;
            PicamError ret = InteropAccessory.GetUnavailableAccessoryIDs(out arrayAccessoryIDStructs);
            if (ret != PicamError.None)
            {
                handleError("AccessoryFactory::InteropAccessory.GetUnavailableAccessories() failed", ret);
            }

            if (arrayAccessoryIDStructs != null)
            {
                for (int i = 0; i < arrayAccessoryIDStructs.Length; ++i)
                {
                    AccessoryIDStruct accessoryIDStruct = arrayAccessoryIDStructs[i];
                    String tryModelToName = NativeMethods.TryModelToName(accessoryIDStruct.model);
                    if (tryModelToName != null)
                    {                   
                        String dispatcherName = String.Format("{0}: {1}", accessoryIDStruct.model.ToString(), accessoryIDStruct.serialNumber);

                        // Create new dispatcher for the device
                        SynchronizingDispatcher threadDispatcher = new SynchronizingDispatcher(dispatcherName);

                        AccessoryIdentification accessoryID = new AccessoryIdentification(accessoryIDStruct, threadDispatcher);
                        AccessoryDevice accessory = CreateAccessory(accessoryID, threadDispatcher);
                        accessoryLostList.Add(accessory);
                    }
                }
            }
        }

        internal void ConnectAccessoryHelper()
        {
            // Binds the callback to the DeviceManager given to the constructor; a failed
            // registration throws before discovery is started.
            RegisterForAccessoryDetection = new RegisterForDiscovery(deviceManager_.AccessoryDetection);
            PicamError retCode = InteropAccessory.RegisterForAccessoryDiscovery(RegisterForAccessoryDetection);
            if (retCode != PicamError.None)
            {
                handleError("CameraFactory ConnectCameraHelper CameraDetection failed", retCode);
            }
            StartAccessoryDetection();
        }

        internal void StartAccessoryDetection()
        {
            // Exchange sets the flag and returns the old value atomically, so among concurrent
            // callers only the one that sees 0 starts discovery.
            if (Interlocked.Exchange(ref accessoryDetectionInProgress_, 1) == 0)
            {
                InteropAccessory.StartDiscoveringAccessories();
                return;
            }

            // cannot serialize accessory detections, only one should ever be in process at a time
            String message = String.Format("Accessory Detection is already in progress.");
            InvalidOperationException ex = new InvalidOperationException(message);
            throw ex;
        }

        /// <summary>
        /// Maps model to device class; for example, FergieLaser532 and FergieLaser785 both yield
        /// LaserDevice. A null identification returns null, and BuildAccessoryList would add that
        /// null to its collection as is.
        /// </summary>
        internal AccessoryDevice CreateAccessory(AccessoryIdentification accessoryID, SynchronizingDispatcher threadDispatcher)
        {
            if (accessoryID == null)
            {
                return null;
            }
            switch (accessoryID.AccessoryId.model)
            {
                case Model.FergieQTH:
                    return new QthLampDevice(accessoryID, threadDispatcher);
                case Model.FergieLaser785:
                    return new LaserDevice(accessoryID, threadDispatcher);
                case Model.FergieLaser532:
                    // only the laser driver communicates and can provide attention commands so the list is generic of Laser if found is a driver
                    return new LaserDevice(accessoryID, threadDispatcher);
                case Model.FergieAEL:
                    return new AtomicEmissionsLampDevice(accessoryID, threadDispatcher);
                default:
                    throw new InvalidOperationException("Unknown Accessory Model!");
            }
        }

       /// <summary>
       /// Always throws, so callers never reach the code after a failed native call; the message is
       /// errStr followed by " Error " and the code's name.
       /// </summary>
       private void handleError(string errStr, PicamError retCode)
        {
            String message = String.Format("{0} Error {1}", errStr, retCode.ToString());
            throw new InvalidOperationException(message);
        }

        #endregion
    }
}
