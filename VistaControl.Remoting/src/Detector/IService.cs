using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Windows;
using System.Windows.Media.Imaging;
using PeldaRa.Document;
using PeldaRa.Document.Serializable;
using PeldaRa.Hardware.Detector;

namespace VistaControl.Remoting.Detector
{
    /// <summary>
    /// Enum for supported adjustments.
    /// </summary>
    public enum SettingsParameters
    {
        /// <summary>
        /// The value passed to SetSettingsValue and returned by GetSettingsValue is a plain object.
        /// Its runtime type must be one the data contract serializer already knows, or the call
        /// fails in transport before it reaches the service. The same rule holds for the object
        /// values of the PvCam parameter methods. Each entry selects which camera setting the
        /// untyped value applies to.
        /// </summary>
        ExposureTime,
        /// <summary>
        /// Values are reordered by number, so adding entries at the end keeps existing clients
        /// matching. Inserting or reordering entries changes what every client sends.
        /// </summary>
        Accumulations
    }

    /// <summary>
    /// Service for acquisition.
    /// </summary>
    [ServiceContract(CallbackContract = typeof(ICallback))]
    public interface IService
    {
        /// <summary>
        /// Open all PVCam drivers.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        bool OpenDriver();

        /// <summary>
        /// Close all PVCam drivers.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        bool CloseDriver();

        /// <summary>
        /// Init the camera
        /// </summary>
        /// <param name="cameraName">Camera name to init</param>
        /// <returns></returns>
        [OperationContract]
        bool Open(string cameraName);

        /// <summary>
        /// Close the specific camera.
        /// </summary>
        /// <param name="cameraName"></param>
        /// <returns></returns>
        [OperationContract]
        bool Close(string cameraName);

        /// <summary>
        /// Returns an array of strings with the names of the available detectors.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        string[] GetAvailableDetectorNames();

        /// <summary>
        /// Searches for PVCAM enabled cameras and returns a list with all available cameras ready for use.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        string[] SearchDetectors();

        /// <summary>
        /// Gets the serial number from the given camera.
        /// </summary>
        /// <param name="cameraName"></param>
        [OperationContract]
        string GetSerialNumber(string cameraName);

        /// <summary>
        /// Loads settings for the given camera.
        /// </summary>
        /// <param name="cameraName"></param>
        /// <returns></returns>
        [OperationContract]
        bool LoadSettings(string cameraName);

        /// <summary>
        /// Saves settings for the given camera.
        /// </summary>
        /// <param name="cameraName"></param>
        /// <returns></returns>
        [OperationContract]
        bool SaveSettings(string cameraName);

        /// <summary>
        /// Readouts settings from camera.
        /// </summary>
        /// <param name="cameraName"></param>
        [OperationContract]
        void ReadoutProperties(string cameraName);

        /// <summary>
        /// Get the settings value in a serialized string format.
        ///</summary> 
        [OperationContract]
        string GetSettingsString(string cameraName);

        /// <summary>
        /// Set settings for the given camera.
        /// </summary>
        /// <param name="cameraName"></param>
        /// <param name="settings"></param>
        /// <returns></returns>
        [OperationContract]
        bool SetSettingsFromString(string cameraName, string settings);

        /// <summary>
        /// Setup call for acquisition.
        /// </summary>
        [OperationContract]
        bool SetupAcquisition(string cameraName);

        /// <summary>
        /// Setup call for acquisition.
        /// </summary>
        [OperationContract]
        bool SetupAcquisitionAdvanced(string cameraName, RegionDefinition[] rois, bool onlyForShutter = false, bool getImage = false);

        /// <summary>
        /// Sets devices settings parameters.
        /// </summary>
        /// <param name="parameters"></param>
        /// <param name="value"></param>
        [OperationContract]
        bool SetSettingsValue(string cameraName, SettingsParameters parameters, object value);

        /// <summary>
        /// Get settings value.
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        [OperationContract]
        object GetSettingsValue(string cameraName, SettingsParameters parameters);

        /// <summary>
        /// Check if a parameter is available.
        /// </summary>
        /// <param name="cameraName"></param>
        /// <param name="param_id"></param>
        /// <returns></returns>
        [OperationContract]
        bool IsPvCamParamAvailable(string cameraName, int param_id);

        /// <summary>
        /// Set the pvcam camera parameter. Use this only if you know what you are doing.
        /// </summary>
        /// <param name="cameraName"></param>
        /// <param name="param_id"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        [OperationContract]
        bool SetPvCamParamValue(string cameraName, int param_id, object value);

        /// <summary>
        /// Get the pvcam camera parameter. Use this only if you know what you are doing.
        /// </summary>
        /// <param name="cameraName"></param>
        /// <param name="param_id"></param>
        /// <returns></returns>
        [OperationContract]
        object GetPvCamParamValue(string cameraName, int param_id);

        /// <summary>
        /// Grab a frame from the device.
        /// </summary>
        [OperationContract]
        BitmapSource AcquireImage(string cameraName);

        /// <summary>
        /// Grab a frame from the device.
        /// </summary>
        [OperationContract]
        List<ushort[]> Acquire(string cameraName);

        /// <summary>
        /// Returns a list of frames.
        /// </summary>
        /// <param name="cameraName"></param>
        /// <returns></returns>
        [OperationContract]
        List<Frame> AcquireFrames(string cameraName);

        /// <summary>
        /// Acquires an image and returns a frame.
        /// </summary>
        /// <param name="cameraName"></param>
        /// <returns></returns>
        [OperationContract]
        Frame AcquireImageAsFrame(string cameraName);

        /// <summary>
        /// Abort acquisition.
        /// </summary>
        [OperationContract]
        bool Abort(string cameraName);

        /// <summary>
        /// Returns serializable settings for this device.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        Group GetSerializableInfo(string cameraName);
    }
}
