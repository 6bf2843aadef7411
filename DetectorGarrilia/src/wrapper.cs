/*
 * Declares P/Invoke bindings to the native garrilia.dll camera library, plus a few managed
 * overloads that make its results easier to use from .NET. Most native calls share one shape:
 * value arguments, a ref int statusMSG that receives a status code, a trailing addr passed through
 * unchanged, and a bool or int result. Three helpers turn native char pointers into .NET strings.
 * One helper converts the ConnectionType enum to the raw int the native call takes.
 * GetErrorMessageString maps any statusMSG code to readable text through the ERR table.
 */
using System;
using System.Runtime.InteropServices;

namespace DetectorGarrilia
{
    static public class wrapper
    {

        #region ErrorMessages
        /// <summary>
        /// These codes are the values that come back through statusMSG. Each value is also the
        /// index of its text in ERR, so renumbering a code means reordering ERR to match.
        /// </summary>
        const int MESSAGE_Camera_Ok = 0;
        const int MESSAGE_NoCamera_Connected = 1;
        const int MESSAGE_could_not_open_USBDevice = 2;
        const int MESSAGE_WriteConfigTable_Failed = 3;
        const int MESSAGE_WriteReadRequest_Failed = 4;
        const int MESSAGE_NoTrigger = 5;
        const int MESSAGE_NewCameraDetected = 6;
        const int MESSAGE_UnknownCamID = 7;
        const int MESSAGE_OutofRange = 8;
        const int Message_NoNewData = 9;
        const int Message_Busy = 10;
        const int Message_CoolingTurnedOff = 11;
        const int Message_MeasurementStopped = 12;
        const int Message_BurstModeTooMuchPixels = 13;
        const int Message_TimingTableNotFound = 14;
        const int Message_NotCritical = 15;
        const int Message_IllegalCombinationBinCrop = 16;
        #endregion

        #region Other Defines
        const int maxPixelBurstTransfer = 8823794;
        const int sensorFeature_capacityMode = 0;
        const int sensorFeature_cropX = 1;
        const int sensorFeature_binningX = 2;
        const int sensorFeature_gainSwitch = 3;
        /// <summary>
        /// The values are in the unit the names state (kHz), so the 1 MHz entry is 1000. These are
        /// the values gathered into ReadoutSpeeds.
        /// </summary>
        const int readoutSpeed_50_kHz = 50;
        const int readoutSpeed_100_kHz = 100;
        const int readoutSpeed_250_kHz = 250;
        const int readoutSpeed_500_kHz = 500;
        const int readoutSpeed_1_MHz = 1000;
        const int readoutSpeed_3_MHz = 3000;
        const int readoutSpeed_5_MHz = 5000;
        /// <summary>
        /// These hold the same numbers as the ConnectionType members, so casting an enum member
        /// gives the same code.
        /// </summary>
        const int connectionType_USB = 0;
        const int connectionType_Ethernet = 3;
        #endregion

        /// <summary>
        /// The member values are fixed because the managed SetupCameraInterface overload casts them
        /// straight to int. Changing them changes the value the native library receives.
        /// </summary>
        public enum ConnectionType
        {
            USB = 0,
            Ethernet = 3
        };
        /// <summary>
        /// Lists the seven readout speeds in ascending order. For example, passing ReadoutSpeeds[4]
        /// to SetReadOutSpeed sends 1000.
        /// </summary>
        public static int[] ReadoutSpeeds = {readoutSpeed_50_kHz, readoutSpeed_100_kHz, readoutSpeed_250_kHz, readoutSpeed_500_kHz, readoutSpeed_1_MHz, readoutSpeed_3_MHz, readoutSpeed_5_MHz };

        #region DLLImport

        #region Communication with camera functions
        /// <summary>
        /// No CharSet or CallingConvention is given here, so ipAddress uses DllImport's default
        /// Ansi string marshaling and the platform-default calling convention.
        /// </summary>
        [DllImport("garrilia.dll")]
        public static extern bool SetupCameraInterface(int connectionType, string ipAddress, ref int statusMSG, int addr);

        /// <summary>
        /// The server connect and disconnect calls report only a bool. There is no statusMSG for
        /// detail.
        /// </summary>
        [DllImport("garrilia.dll")]
        public static extern bool ConnectToMultiCameraServer();
        [DllImport("garrilia.dll")]
        public static extern bool ConnectToSingleCameraServer(int addr);
        [DllImport("garrilia.dll")]
        public static extern bool DisconnectCameraServer(int addr);
        /// <summary>
        /// Returns the count directly as an int rather than through a ref argument.
        /// </summary>
        [DllImport("garrilia.dll", CharSet = CharSet.Unicode,
        SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int GetNumberOfConnectedCams();
        /// <summary>
        /// Raw form: modelStr receives a native char pointer, not a string. The managed
        /// ConnectCamera overload below converts it.
        /// </summary>
        [DllImport("garrilia.dll", CharSet = CharSet.Unicode,
        SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool ConnectCamera(ref int modelId, ref IntPtr modelStr, ref int statusMSG, int addr);
        [DllImport("garrilia.dll", CharSet = CharSet.Unicode,
        SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool DisconnectCamera(ref int statusMSG, int addr);
        [DllImport("garrilia.dll", CharSet = CharSet.Unicode,
        SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool InitCamera(ref int StatusMSG, int addr);
        #endregion

        #region Settings
        /// <summary>
        /// Each setter reports success as its bool result and writes a status code into statusMSG.
        /// Pass that code to GetErrorMessageString for text.
        /// </summary>
        [DllImport("garrilia.dll", CharSet = CharSet.Unicode,
        SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool SetExposure(int exposureTime, ref int statusMSG, int addr);
        [DllImport("garrilia.dll", CharSet = CharSet.Unicode,
        SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool SetReadOutSpeed(int readOutSpeed, ref int StatusMSG, int addr);
        [DllImport("garrilia.dll", CharSet = CharSet.Unicode,
        SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool SetBinningMode(int binningX, int binningY, ref int StatusMSG, int addr);
        [DllImport("garrilia.dll", CharSet = CharSet.Unicode,
        SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool SetShutterTimings(int openTime, int closeTime, ref int statusMSG, int addr);
        [DllImport("garrilia.dll", CharSet = CharSet.Unicode,
        SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool OpenShutter(int state, ref int statusMSG, int addr);
        [DllImport("garrilia.dll", CharSet = CharSet.Unicode,
        SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool SyncOutput(bool syncHigh, ref int statusMSG, int addr);
        [DllImport("garrilia.dll", CharSet = CharSet.Unicode,
        SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool SetupBurstMode(int numberOfMeasurements, ref int statusMSG, int addr);
        /// <summary>
        /// ActivateBurstMode and ActivateCropMode return int, not bool, unlike their Setup
        /// counterparts. Callers must not treat the result as a success flag.
        /// </summary>
        [DllImport("garrilia.dll", CharSet = CharSet.Unicode,
        SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int ActivateBurstMode(bool status, ref int statusMSG, int addr);
        [DllImport("garrilia.dll", CharSet = CharSet.Unicode,
        SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool SetupCropMode2D(int col, int line, ref int statusMSG, int addr);
        [DllImport("garrilia.dll", CharSet = CharSet.Unicode,
        SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int ActivateCropMode(bool status, ref int statusMSG, int addr);
        [DllImport("garrilia.dll", CharSet = CharSet.Unicode,
        SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool SetupNominalImageFormat(bool enable,ref int statusMSG,int addr);
        [DllImport("garrilia.dll", CharSet = CharSet.Unicode,
        SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool SetupGain(int gainSetting, ref int statusMSG, int addr);
        [DllImport("garrilia.dll", CharSet = CharSet.Unicode,
        SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool SetupCapacityMode(bool capacityMode, ref int statusMSG, int addr);
        /// <summary>
        /// SetupTransferOptions and SetBusyTimeout take neither addr nor statusMSG, so they carry
        /// no per-camera argument and report only through their bool.
        /// </summary>
        [DllImport("garrilia.dll", CharSet = CharSet.Unicode,
        SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool SetupTransferOptions(bool safeFifoMode, bool saveUsbMode);
        [DllImport("garrilia.dll", CharSet = CharSet.Unicode,
        SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool SetupSensorOutputMode(int sensorOutputMode, int addr);
        /// <summary>
        /// Returns an int rather than a bool, alongside the status code in statusMSG.
        /// </summary>
        [DllImport("garrilia.dll", CharSet = CharSet.Unicode,
        SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int ClearFifo(ref int statusMSG, int addr);
        [DllImport("garrilia.dll", CharSet = CharSet.Unicode,
        SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool SetBitDepth(int bytesPerPixel, ref int statusMSG, int addr);
        [DllImport("garrilia.dll", CharSet = CharSet.Unicode,
        SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool SetExtTriggerTimeOut(int extTriggerTimeOut, int addr);
        [DllImport("garrilia.dll", CharSet = CharSet.Unicode,
        SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool SetBusyTimeout(int timeout);
        [DllImport("garrilia.dll", CharSet = CharSet.Unicode,
        SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool SetLEDStatus(bool status, ref int statusMSG, int addr);
        #endregion

        #region Information Functions
        /// <summary>
        /// Private: callers use the parameterless GetDLLVersion below, which checks size before
        /// reading the pointer.
        /// </summary>
        [DllImport("garrilia.dll", CharSet = CharSet.Unicode,
        SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private static extern IntPtr GetDLLVersion(ref int size);
        [DllImport("garrilia.dll", CharSet = CharSet.Unicode,
        SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int GetFirmwareVersion(int addr);
        /// <summary>
        /// Fills width, height and bytesPerPixel through ref arguments. The bool result says
        /// whether they were set.
        /// </summary>
        [DllImport("garrilia.dll", CharSet = CharSet.Unicode,
        SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool GetImageSize(ref int width, ref int height, ref int bytesPerPixel, int addr);
        [DllImport("garrilia.dll", CharSet = CharSet.Unicode,
        SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int GetSizeOfPixel(int addr);
        [DllImport("garrilia.dll", CharSet = CharSet.Unicode,
        SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool DllIsBusy(int addr);
        [DllImport("garrilia.dll", CharSet = CharSet.Unicode,
        SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int GetMaxExposureTime(int addr);
        [DllImport("garrilia.dll", CharSet = CharSet.Unicode,
        SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int GetMaxBinningX(ref int statusMSG, int addr);
        [DllImport("garrilia.dll", CharSet = CharSet.Unicode,
        SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int GetMaxBinningY(ref int statusMSG, int addr);
        [DllImport("garrilia.dll", CharSet = CharSet.Unicode,
        SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool SupportedSensorFeature(int feature,ref int statusMSG ,int addr);
        [DllImport("garrilia.dll", CharSet = CharSet.Unicode,
        SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int GetNumberOfSensorOutputModes(int addr);
        /// <summary>
        /// Private: returns a raw char pointer per index. GetSensorOutputModeString wraps it.
        /// </summary>
        [DllImport("garrilia.dll", CharSet = CharSet.Unicode,
        SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private static extern IntPtr GetSensorOutputModeStrings(int index, int addr);
        /// <summary>
        /// The only call here that returns a float.
        /// </summary>
        [DllImport("garrilia.dll", CharSet = CharSet.Unicode,
        SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern float GetLastMeasTimeNeeded(int addr);
        #endregion

        #region Cooling Functions
        /// <summary>
        /// Returns an int and also fills minTemperature and maxTemperature through ref arguments.
        /// </summary>
        [DllImport("garrilia.dll", CharSet = CharSet.Unicode,
        SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int TemperatureControl_Init(int coolingHardware, ref int minTemperature, ref int maxTemperature, ref int statusMSG, int addr);
        [DllImport("garrilia.dll", CharSet = CharSet.Unicode,
        SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool TemperatureControl_GetTemperature(int thermistor, ref int temperature, ref int statusMSG, int addr);
        [DllImport("garrilia.dll", CharSet = CharSet.Unicode,
        SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool TemperatureControl_SetTemperature(int temperature, ref int statusMSG, int addr);
        [DllImport("garrilia.dll", CharSet = CharSet.Unicode,
        SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool TemperatureControl_SwitchOff(ref int statusMSG, int addr);
        #endregion

        #region Readout
        /// <summary>
        /// The non-blocking path splits acquisition into this call and
        /// GetMeasurementData_DynBitDepth. The blocking variant takes the same four flags plus a
        /// timeout and the data pointer in one call.
        /// </summary>
        [DllImport("garrilia.dll", CharSet = CharSet.Unicode,
        SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool StartMeasurement_DynBitDepth(bool correctBias, bool showSync, bool showShutter, bool triggerMode, ref int statusMSG, int addr);
        /// <summary>
        /// pInDataStart is a raw pointer. The caller must supply memory it owns and keep it valid
        /// for the duration of the call, and nothing in this wrapper checks its size.
        /// </summary>
        [DllImport("garrilia.dll", CharSet = CharSet.Unicode,
        SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool GetMeasurementData_DynBitDepth(IntPtr pInDataStart, ref int statusMSG, int addr);
        [DllImport("garrilia.dll", CharSet = CharSet.Unicode,
        SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool PerformMeasurement_Blocking_DynBitDepth(bool correctBias, bool showSync, bool showShutter, bool triggerMode, int triggerTimeOut, IntPtr pInDataStart, ref int statusMSG, int addr);
        [DllImport("garrilia.dll", CharSet = CharSet.Unicode,
        SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool StopMeasurement(int addr);
        #endregion

        #endregion

        #region Helper Functions
        /// <summary>
        /// Indexed by status code, with 17 entries for codes 0 through 16. Entry 5 is the text for
        /// code 5, and so on.
        /// </summary>
        private static string[] ERR = { "OK", "No Connection", "Error opening USB device", "Error while writing to camera", "Error while reading from camera", "External trigger timed out", "New camera detected", "Unknown camera", "Parameter out of range", "No image acquired", "Camera is busy", "Cooling turned off", "Acquisition stopped", "Burst mode settings result in too large image", "Read out speed not available", "Not critical error" , "Illegal combination of crop and binning" };
        public static string GetErrorMessageString(int msgNumber)
        {
            // Guards the lookup. For example, -1 or 17 returns "Unknown Message" instead of
            // throwing IndexOutOfRangeException, while 5 returns "External trigger timed out".
            if (msgNumber < 0 || msgNumber >= ERR.Length)
                return "Unknown Message";

            return ERR[msgNumber];
        }

        public static bool SetupCameraInterface(ConnectionType connectionType, string ipAddress, ref int statusMSG, int addr)
        {
            // After the cast the argument is an int, so overload resolution picks the extern
            // SetupCameraInterface rather than this method. No recursion occurs.
            int conType = (int)connectionType;
            return SetupCameraInterface(conType, ipAddress, ref statusMSG, addr);
        }



        public static bool ConnectCamera(ref int modelId, ref string modelStr, ref int statusMSG, int addr)
        {
            // Locals receive the native results first. The caller's ref arguments are then
            // assigned from them after the call returns.
            int mID = 0;
            IntPtr mStr = IntPtr.Zero;
            int status = 0;
            // Passing ref IntPtr selects the extern overload, not this ref string one.
            bool res = ConnectCamera(ref mID, ref mStr, ref status, addr);
            modelId = mID;
            // PtrToStringAnsi copies up to the first null byte. If the native side leaves mStr as
            // IntPtr.Zero, modelStr becomes null.
            modelStr = Marshal.PtrToStringAnsi(mStr);
            // statusMSG and modelId are written whether res is true or false.
            statusMSG = status;
            return res;
        }
        public static string GetDLLVersion()
        {
            int size = 0;
            IntPtr pV = GetDLLVersion(ref size);
            // A size of 0 returns an empty string without touching pV. Otherwise size is not used
            // as a length, and the string ends at the first null byte.
            if (size == 0)
                return "";
            return Marshal.PtrToStringAnsi(pV);
        }
        public static string GetSensorOutputModeString(int index,int addr)
        {
            IntPtr pString = GetSensorOutputModeStrings(index,addr);
            // No check is made on the pointer. An IntPtr.Zero result yields null rather than an
            // empty string.
            return Marshal.PtrToStringAnsi(pString);
        }
        #endregion
    }
}
