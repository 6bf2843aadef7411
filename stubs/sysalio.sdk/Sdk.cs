// Stand-in for the SYSALIO camera SDK wrapper (sysalio.sdk) and its error codes: no camera is attached, so every call returns "driver not initialised".
using System;
using System.Text;
using static sysalio.sdk.SYSALIO_SDK_STRUCTURES;

namespace sysalio
{
    /// <summary>
    /// In this stub the error codes are limited to a no-error value and one driver-not-initialised
    /// code, and the real SDK is not consulted when two codes are compared.
    /// </summary>
    public static class sysalio_err
    {
        public const uint SYSALIO_NOERROR = 0;

        public enum SYSALIO_ERROR : uint
        {
            SYSALIO_ERROR_DRIVER_NOTINIT = 0x80002001
        }

        // Callers OR device bits (0x00FF0000) into a code; they do not change which error it is.
        private const uint DeviceBits = 0x00FF0000;

        public static bool CheckErrorCode(uint err, SYSALIO_ERROR code)
        {
            return (err & ~DeviceBits) == ((uint)code & ~DeviceBits);
        }
    }
}

namespace sysalio.sdk
{
    public static class SYSALIO_SDK
    {
        public const ushort SYSALIO_INVALID_VALUE16 = 0xFFFF;
        public const uint SYSALIO_INVALID_VALUE32 = 0xFFFFFFFF;
        public const ulong SYSALIO_INVALID_VALUE64 = 0xFFFFFFFFFFFFFFFF;

        private const uint NotInit = (uint)sysalio_err.SYSALIO_ERROR.SYSALIO_ERROR_DRIVER_NOTINIT;

        /// <summary>Writes the text of an error code, as ASCII with a terminating zero, into text.</summary>
        public static uint SYSALIO_GetErrorTextSDK(uint errorCode, sbyte[] text, uint length)
        {
            // The texts are this stub's own: any code other than no-error or not-initialised gets
            // only its hexadecimal value, not the description text a working SDK returns for its
            // codes.
            string message = errorCode == sysalio_err.SYSALIO_NOERROR ? "No error."
                : sysalio_err.CheckErrorCode(errorCode, sysalio_err.SYSALIO_ERROR.SYSALIO_ERROR_DRIVER_NOTINIT) ? "Driver not initialised: no camera is attached."
                : string.Format("Error 0x{0:X8}.", errorCode);
            byte[] bytes = Encoding.ASCII.GetBytes(message);
            int count = (int)Math.Min((uint)bytes.Length, Math.Min(length, (uint)text.Length) - 1);
            Buffer.BlockCopy(bytes, 0, text, 0, count);
            text[count] = 0;
            return sysalio_err.SYSALIO_NOERROR;
        }

        /// <summary>
        /// From here to the end, each call ignores its arguments, writes nothing to its ref or
        /// array parameters and returns the not-initialised code. A working driver would act on the
        /// opened camera and fill those outputs.
        /// </summary>
        public static uint SYSALIO_OpenCamera(ref IntPtr handle, ushort cameraNumber) => NotInit;
        public static uint SYSALIO_OpenCameraEx(ref IntPtr handle, IntPtr openStruct) => NotInit;
        public static uint SYSALIO_CloseCamera(IntPtr handle) => NotInit;
        public static uint SYSALIO_ResetSettingsToDefault(IntPtr handle) => NotInit;
        public static uint SYSALIO_ArmCamera(IntPtr handle) => NotInit;
        public static uint SYSALIO_GetCameraType(IntPtr handle, ref SYSALIO_CameraType cameraType) => NotInit;
        public static uint SYSALIO_GetCameraName(IntPtr handle, sbyte[] name, ushort length) => NotInit;
        public static uint SYSALIO_GetCameraDescription(IntPtr handle, ref SYSALIO_Description description) => NotInit;
        public static uint SYSALIO_GetCameraDescriptionEx(IntPtr handle, ref SYSALIO_Description3 description, ushort type) => NotInit;
        public static uint SYSALIO_GetCameraSetup(IntPtr handle, IntPtr type, IntPtr setup, ref ushort length) => NotInit;
        public static uint SYSALIO_SetCameraSetup(IntPtr handle, ushort type, uint[] setup, ushort length) => NotInit;
        public static uint SYSALIO_GetTimingStruct(IntPtr handle, ref SYSALIO_Timing timing) => NotInit;
        public static uint SYSALIO_GetStorageStruct(IntPtr handle, ref SYSALIO_Storage storage) => NotInit;
        public static uint SYSALIO_GetSensorFormat(IntPtr handle, ref ushort format) => NotInit;
        public static uint SYSALIO_GetIRSensitivity(IntPtr handle, ref ushort sensitivity) => NotInit;
        public static uint SYSALIO_GetSensorDarkOffset(IntPtr handle, ref ushort offset) => NotInit;
        public static uint SYSALIO_GetColorCorrectionMatrix(IntPtr handle, double[] matrix) => NotInit;
        public static uint SYSALIO_GetBitAlignment(IntPtr handle, ref ushort alignment) => NotInit;
        public static uint SYSALIO_SetBitAlignment(IntPtr handle, ushort alignment) => NotInit;
        public static uint SYSALIO_GetTemperature(IntPtr handle, ref short ccdTemp, ref short camTemp, ref short powTemp) => NotInit;
        public static uint SYSALIO_GetCoolingSetpointTemperature(IntPtr handle, ref short temperature) => NotInit;
        public static uint SYSALIO_SetCoolingSetpointTemperature(IntPtr handle, short temperature) => NotInit;
        public static uint SYSALIO_GetIntensifiedGatingMode(IntPtr handle, ref ushort gatingMode, ref ushort reserved) => NotInit;
        public static uint SYSALIO_SetIntensifiedGatingMode(IntPtr handle, ushort gatingMode, ushort reserved) => NotInit;
        public static uint SYSALIO_SetIntensifiedMCP(IntPtr handle, ushort voltage, ushort flags, ushort reserved, uint phosphorDecay, uint reserved1, uint reserved2) => NotInit;
        public static uint SYSALIO_SetCDIMode(IntPtr handle, ushort mode) => NotInit;
        public static uint SYSALIO_GetDoubleImageMode(IntPtr handle, ref ushort mode) => NotInit;
        public static uint SYSALIO_GetRecordingState(IntPtr handle, ref ushort state) => NotInit;
        public static uint SYSALIO_SetRecordingState(IntPtr handle, ushort state) => NotInit;
        public static uint SYSALIO_SetStorageMode(IntPtr handle, ushort mode) => NotInit;
        public static uint SYSALIO_SetRecorderSubmode(IntPtr handle, ushort mode) => NotInit;
        public static uint SYSALIO_GetActiveRamSegment(IntPtr handle, ref ushort segment) => NotInit;
        public static uint SYSALIO_SetActiveRamSegment(IntPtr handle, ushort segment) => NotInit;
        public static uint SYSALIO_SetCameraRamSegmentSize(IntPtr handle, uint[] sizes) => NotInit;
        public static uint SYSALIO_GetNumberOfImagesInSegment(IntPtr handle, ushort segment, ref uint validImageCount, ref uint maxImageCount) => NotInit;
        public static uint SYSALIO_GetMetaDataMode(IntPtr handle, ref ushort mode, ref ushort size, ref ushort version) => NotInit;
        public static uint SYSALIO_SetMetaDataMode(IntPtr handle, ushort mode, ref ushort size, ref ushort version) => NotInit;
        public static uint SYSALIO_GetTimestampMode(IntPtr handle, ref ushort mode) => NotInit;
        public static uint SYSALIO_SetTimestampMode(IntPtr handle, ushort mode) => NotInit;
        public static uint SYSALIO_GetDelayExposureTime(IntPtr handle, ref uint delay, ref uint exposure, ref ushort delayBase, ref ushort exposureBase) => NotInit;
        public static uint SYSALIO_SetDelayExposureTime(IntPtr handle, uint delay, uint exposure, ushort delayBase, ushort exposureBase) => NotInit;
        public static uint SYSALIO_GetROI(IntPtr handle, ref ushort x0, ref ushort y0, ref ushort x1, ref ushort y1) => NotInit;
        public static uint SYSALIO_SetROI(IntPtr handle, ushort x0, ushort y0, ushort x1, ushort y1) => NotInit;
        public static uint SYSALIO_GetBinning(IntPtr handle, ref ushort horizontal, ref ushort vertical) => NotInit;
        public static uint SYSALIO_SetBinning(IntPtr handle, ushort horizontal, ushort vertical) => NotInit;
        public static uint SYSALIO_GetPixelRate(IntPtr handle, ref uint pixelRate) => NotInit;
        public static uint SYSALIO_SetPixelRate(IntPtr handle, uint pixelRate) => NotInit;
        public static uint SYSALIO_GetTriggerMode(IntPtr handle, ref ushort mode) => NotInit;
        public static uint SYSALIO_SetTriggerMode(IntPtr handle, ushort mode) => NotInit;
        public static uint SYSALIO_GetAcquireMode(IntPtr handle, ref ushort mode) => NotInit;
        public static uint SYSALIO_SetAcquireMode(IntPtr handle, ushort mode) => NotInit;
        public static uint SYSALIO_GetNoiseFilterMode(IntPtr handle, ref ushort mode) => NotInit;
        public static uint SYSALIO_SetNoiseFilterMode(IntPtr handle, ushort mode) => NotInit;
        public static uint SYSALIO_GetHWIOSignalCount(IntPtr handle, ref ushort count) => NotInit;
        public static uint SYSALIO_GetHWIOSignalDescriptor(IntPtr handle, ushort signalNumber, ref SYSALIO_Single_Signal_Desc descriptor) => NotInit;
        public static uint SYSALIO_GetHWIOSignal(IntPtr handle, ushort signalNumber, ref SYSALIO_Signal signal) => NotInit;
        public static uint SYSALIO_SetHWIOSignal(IntPtr handle, ushort signalNumber, ref SYSALIO_Signal signal) => NotInit;
    }
}
