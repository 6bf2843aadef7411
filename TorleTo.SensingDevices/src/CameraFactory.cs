/*
 * Enumerates the cameras reported by the native layer and builds a linked CameraDevice and
 * CameraModel pair for each one whose model TryModelToName returns a name for. Each pair shares
 * one Identification and one SynchronizingDispatcher named after the model and serial number.
 * BuildCameraList then registers the device manager's detection callback and starts native
 * discovery, which can start only once per factory. Every native failure becomes an
 * InvalidOperationException through handleError.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using TorleTo.Interop.PI;
using TorleTo.SupportServices.Threading;
using System.Diagnostics.CodeAnalysis;

namespace TorleTo.SensingDevices
{
    internal class CameraFactory
    {
        /// <summary>
        /// Set to 1 by the first StartCameraDetection and not reset anywhere in this class.
        /// </summary>
        private int CameraDetectionEvent;
        /// <summary>
        /// Keeps the detection delegate referenced after it is handed to cameraRegEvents.
        /// </summary>
        private Delegate RegisterForCameraDetection;

        private readonly InteropCamera InteropCamera;
        private readonly NativeMethods InteropCamInit = new NativeMethods();
        private readonly InteropCameraCallback cameraRegEvents = new InteropCameraCallback();

        private readonly DeviceManager devMgr;

        internal CameraFactory(DeviceManager _devMgr, ref InteropCamera _InteropCamera)
        {
            devMgr = _devMgr;

            InteropCamera = _InteropCamera;
        }

        internal Collection<CameraDevice> BuildCameraList()
        {
            PicamError returnCode;
            var camList = new Collection<CameraDevice>();
            DeviceIdStruct[] deviceIDList;
            int numOfCameras = 0;

            if ((returnCode = InteropCamInit.GetAvailableCameraIDs(out deviceIDList, out numOfCameras)) !=
                PicamError.None)
            {
                handleError("CameraFactory::InteropCamInit.GetAvailableCameraIDs() failed", returnCode);
            }

            // Only the first numOfCameras entries are read, and ids for which TryModelToName
            // returns null are skipped. For example, three ids of which one returns null yield a
            // list of two devices.
            for (int i = 0; i < numOfCameras; i++)
            {
                DeviceIdStruct camID = deviceIDList[i];
                if (null != NativeMethods.TryModelToName(camID.model))
                {
                    string objName = string.Format("{0}: {1}", camID.model, camID.serialNumber);
                    var threadDispatcher = new SynchronizingDispatcher(objName);

                    var CameraId = new Identification(camID, threadDispatcher);

                    CameraDevice foundCamera = CreateCamera(CameraId, threadDispatcher);
                    CameraModel foundCameraModel = CreateModelCamera(CameraId, threadDispatcher);
                    // Device and model point at each other and share the same Identification and
                    // dispatcher instances.
                    foundCamera.Model = foundCameraModel;
                    foundCameraModel.Device = foundCamera;

                    camList.Add(foundCamera);
                }
            }

            // Discovery starts after the list is built. A second BuildCameraList on the same
            // factory reaches StartCameraDetection with the flag already set and throws
            // InvalidOperationException.
            ConnectCameraHelper();

            return camList;
        }

        /// <summary>
        /// Appends to the caller's list rather than replacing it. It uses the same filter and
        /// pairing as BuildCameraList but does not start discovery.
        /// </summary>
        internal void BuildUnavailableCameraList(ref Collection<CameraDevice> cameraLostList)
        {
            DeviceIdStruct[] deviceIDList;
            int numOfUnavailableCameras = 0;
            PicamError returnCode;

            if ((returnCode = InteropCamInit.GetUnavailableCameraIDs(out deviceIDList, out numOfUnavailableCameras)) !=
                PicamError.None)
            {
                handleError("CameraFactory::InteropCamInit.GetUnavailableCameraIDs() failed", returnCode);
            }

            for (int i = 0; i < numOfUnavailableCameras; i++)
            {
                DeviceIdStruct camID = deviceIDList[i];
                if (null != NativeMethods.TryModelToName(camID.model))
                {
                    string objName = string.Format("{0}: {1}", camID.model, camID.serialNumber);
                    var threadDispatcher = new SynchronizingDispatcher(objName);

                    var CameraId = new Identification(camID, threadDispatcher);

                    CameraDevice lostCamera = CreateCamera(CameraId, threadDispatcher);
                    CameraModel lostCameraModel = CreateModelCamera(CameraId, threadDispatcher);
                    lostCamera.Model = lostCameraModel;
                    lostCameraModel.Device = lostCamera;

                    cameraLostList.Add(lostCamera);
                }
            }
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity",
            Justification = "Covered in docu")]
        internal Collection<string> GetAvailableDemoCameraModelsList()
        {
            PicamError returnCode;
            string[] supportedDemoCameraModels;

            // A failing call throws before the array is read. Otherwise the ids are copied into
            // the collection in their native order.
            if ((returnCode = InteropCamInit.GetDemoCameraModelIds(out supportedDemoCameraModels)) != PicamError.None)
            {
                handleError("CameraFactory::InteropCamInit.GetAvailableDemoCameraModels() failed", returnCode);
            }

            var democamList = new Collection<string>();
            for (int i = 0; i < supportedDemoCameraModels.Length; i++)
            {
                democamList.Add(supportedDemoCameraModels[i]);
            }
            return democamList;
        }

        internal void ConnectCameraHelper()
        {
            RegisterForCameraDetection = new RegisterForDiscovery(devMgr.CameraDetection);

            PicamError returnCode;
            if ((returnCode = cameraRegEvents.CameraDetection(RegisterForCameraDetection)) != PicamError.None)
            {
                handleError("CameraFactory ConnectCameraHelper CameraDetection failed", returnCode);
            }

            object stateInfo = null;
            StartCameraDetection(stateInfo);
        }

        internal void StartCameraDetection(Object stateInfo)
        {
            // Interlocked.Exchange sets the flag and returns the old value atomically. Among
            // concurrent callers only one sees 0 and starts discovery; the others throw.
            if (Interlocked.Exchange(ref CameraDetectionEvent, 1) == 0)
            {
                cameraRegEvents.InvokeDiscoverCameras();
            }
            else
            {
                string s = string.Format("ConnectCameraEvents Already in progress.");
                var ex = new InvalidOperationException(s);
                throw ex;
            }
        }

        internal delegate void RegisterForDiscovery(DeviceIdStruct cameraId, long hcam, DiscoveryAction action);

        internal CameraModel CreateModelCamera(Identification camID,
                                                      SynchronizingDispatcher threadDispatcher)
        {
            var model = new CameraModel(camID, threadDispatcher);
            return (model);
        }

        internal CameraDevice CreateCamera(Identification CameraID, SynchronizingDispatcher threadDispatcher)
        {
            // Returns null for a null id. The callers in this class always pass a newly built
            // Identification.
            if (null == CameraID) return null;

            return new CameraDevice(CameraID, threadDispatcher);
        }

        /// <summary>
        /// Always throws, so no code after a failing check runs. The message is the given text
        /// followed by the status code.
        /// </summary>
        private void handleError(string errStr, PicamError retCode)
        {
            string msg = string.Format("{0} Error {1}", errStr, retCode);
            throw new InvalidOperationException(msg);
        }
    }
}
