// Stand-in for the Andor SDK 2 .NET wrapper (ATMCD64CS): no camera is attached, so Initialize reports no camera, the camera list is empty and every camera call reports "not initialised".
namespace ATMCD64CS
{
    public class AndorSDK
    {
        // Status codes (the values of the plug-in's own wrapper.cs).
        public const int DRV_SUCCESS = 20002;
        public const int DRV_P1INVALID = 20066;
        public const int DRV_P2INVALID = 20067;
        public const int DRV_P3INVALID = 20068;
        public const int DRV_P4INVALID = 20069;
        public const int DRV_ACQUIRING = 20072;
        public const int DRV_IDLE = 20073;
        public const int DRV_NOT_INITIALIZED = 20075;
        public const int DRV_P5INVALID = 20076;
        public const int DRV_P6INVALID = 20077;
        public const int DRV_ERROR_NOCAMERA = 20990;
        public const int DRV_NOT_SUPPORTED = 20991;

        // Capability bits of AndorCapabilities.ulReadModes and ulTriggerModes.
        public const int AC_READMODE_FULLIMAGE = 0x01;
        public const int AC_READMODE_SINGLETRACK = 0x04;
        public const int AC_READMODE_FVB = 0x08;
        public const int AC_READMODE_MULTITRACK = 0x10;
        public const int AC_READMODE_RANDOMTRACK = 0x20;
        public const int AC_TRIGGERMODE_INTERNAL = 0x01;
        public const int AC_TRIGGERMODE_EXTERNAL = 0x02;
        public const int AC_TRIGGERMODE_EXTERNALEXPOSURE = 0x20;

        public struct AndorCapabilities
        {
            public uint ulSize;
            public uint ulAcqModes;
            public uint ulReadModes;
            public uint ulTriggerModes;
            public uint ulCameraType;
            public uint ulPixelMode;
            public uint ulSetFunctions;
            public uint ulGetFunctions;
            public uint ulFeatures;
            public uint ulPCICard;
            public uint ulEMGainCapability;
            public uint ulFTReadModes;
        }

        /// <summary>
        /// The real SDK gives this code only until Initialize succeeds, and here Initialize never
        /// does.
        /// </summary>
        private const uint NoCamera = DRV_NOT_INITIALIZED;

        /// <summary>
        /// The real Initialize reads its settings from dir and opens the current camera, returning
        /// DRV_SUCCESS when one is found. Here dir is ignored.
        /// </summary>
        public uint Initialize(string dir) => DRV_ERROR_NOCAMERA;
        public uint ShutDown() => NoCamera;
        /// <summary>
        /// The real call counts the cameras attached. Here the count stays zero whatever is
        /// connected.
        /// </summary>
        public uint GetAvailableCameras(ref int totalCameras) { totalCameras = 0; return DRV_SUCCESS; }
        public uint GetCameraHandle(int cameraIndex, ref int cameraHandle) => DRV_P1INVALID;
        public uint SetCurrentCamera(int cameraHandle) => DRV_P1INVALID;
        public uint GetCameraSerialNumber(ref int number) => NoCamera;
        public uint GetHeadModel(ref string name) => NoCamera;
        public uint GetDetector(ref int xpixels, ref int ypixels) => NoCamera;
        public uint GetPixelSize(ref float xSize, ref float ySize) => NoCamera;
        public uint GetStatus(ref int status) => NoCamera;
        public uint AbortAcquisition() => NoCamera;
        public uint StartAcquisition() => NoCamera;
        public uint WaitForAcquisition() => NoCamera;
        public uint GetAcquisitionProgress(ref int acc, ref int series) => NoCamera;
        public uint GetMostRecentImage16(ushort[] arr, uint size) => NoCamera;
        public uint GetNumberNewImages(ref int first, ref int last) => NoCamera;
        public uint GetOldestImage16(ushort[] arr, uint size) => NoCamera;
        public uint GetSizeOfCircularBuffer(ref int index) => NoCamera;
        public uint GetReadOutTime(ref float readoutTime) => NoCamera;
        public uint SetExposureTime(float time) => NoCamera;
        public uint SetKineticCycleTime(float time) => NoCamera;
        public uint SetAcquisitionMode(int mode) => NoCamera;
        public uint SetReadMode(int mode) => NoCamera;
        public uint SetImage(int hbin, int vbin, int hstart, int hend, int vstart, int vend) => NoCamera;
        public uint SetSingleTrack(int centre, int height) => NoCamera;
        public uint SetIsolatedCropMode(int active, int cropHeight, int cropWidth, int vbin, int hbin) => NoCamera;
        public uint SetHighCapacity(int state) => NoCamera;
        public uint SetShutter(int type, int mode, int closingTime, int openingTime) => NoCamera;
        public uint IsTriggerModeAvailable(int mode) => NoCamera;
        public uint SetTriggerMode(int mode) => NoCamera;
        public uint SetFastExtTrigger(int mode) => NoCamera;
        public uint GetNumberADChannels(ref int channels) => NoCamera;
        public uint GetNumberAmp(ref int amp) => NoCamera;
        public uint GetBitDepth(int channel, ref int depth) => NoCamera;
        public uint GetNumberHSSpeeds(int channel, int type, ref int speeds) => NoCamera;
        public uint GetHSSpeed(int channel, int type, int index, ref float speed) => NoCamera;
        public uint SetHSSpeed(int type, int index) => NoCamera;
        public uint GetNumberPreAmpGains(ref int noGains) => NoCamera;
        public uint GetPreAmpGain(int index, ref float gain) => NoCamera;
        public uint IsPreAmpGainAvailable(int channel, int amplifier, int index, int preamp, ref int status) => NoCamera;
        public uint SetPreAmpGain(int index) => NoCamera;
        public uint GetNumberVSSpeeds(ref int speeds) => NoCamera;
        public uint GetVSSpeed(int index, ref float speed) => NoCamera;
        public uint GetFastestRecommendedVSSpeed(ref int index, ref float speed) => NoCamera;
        public uint SetVSSpeed(int index) => NoCamera;
        public uint SetEMGainMode(int mode) => NoCamera;
        public uint GetEMGainRange(ref int low, ref int high) => NoCamera;
        public uint SetEMCCDGain(int gain) => NoCamera;
        public uint GetTemperatureRange(ref int minTemp, ref int maxTemp) => NoCamera;
        public uint GetTemperatureF(ref float temperature) => NoCamera;
        public uint SetTemperature(int temperature) => NoCamera;
        public uint SetFanMode(int mode) => NoCamera;
        public uint SetCoolerMode(int mode) => NoCamera;
        public uint CoolerON() => NoCamera;
        public uint CoolerOFF() => NoCamera;
    }

    // Argument values of SetReadMode, SetAcquisitionMode, SetShutter and SetTriggerMode.
    public enum ReadModeList { AC_READMODE_FULLIMAGE = 0, AC_READMODE_MULTITRACK = 1, AC_READMODE_RANDOMTRACK = 2, AC_READMODE_SINGLETRACK = 3, AC_READMODE_IMAGE = 4 }
    public enum AcquisitionMode { AC_ACQMODE_SINGLE = 1, AC_ACQMODE_KINETIC = 3 }
    public enum ShutterType { TTL_HIGH_TO_OPEN = 1 }
    public enum ShutterMode { FULLY_AUTO = 0, KEEP_OPEN = 1, KEEP_CLOSED = 2 }
    public enum TriggerType { INTERNAL = 0, EXTERNAL = 1, EXTERNAL_EXPOSURE = 7 }
}
