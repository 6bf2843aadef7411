/*
 * Exposes a native light-source SDK through instance methods, each of which forwards its arguments
 * to one private extern and returns the native bool and error code unchanged. The class has no
 * fields, so instances share no managed state; any state lives in the native library. The find and
 * list calls write serial numbers into caller-sized StringBuilder buffers, and most other calls
 * take one serial number as their first argument. Per-source reads take a device serial and an int
 * index, and the data read depends on a size fetched first with Get_Source_DataSize. Every text or
 * array output is a buffer that the caller allocates and owns.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace TorleTo.Interop.Arc.LightSourceDevice
{
    /// <summary>
    /// Light source device control for the ARC_Instrument SDK.
    /// </summary>
    public sealed class Communication
    {
        /// <summary>
        /// Every import in this class names the 64-bit native library, so the host process must run
        /// as 64-bit or the first call throws when the DLL cannot be loaded.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ARC_Set_LightSourceDevice_On(string Serial_Num, out int Error_Code);

        /// <summary>
        /// With CharSet.Ansi, the serial string is converted to a null-terminated single-byte copy
        /// that exists only for the duration of the call.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ARC_Set_LightSourceDevice_Off(string Serial_Num, out int Error_Code);

        /// <summary>
        /// The return value and On are separate outputs, so a caller reads the lamp state from On
        /// and the call outcome from the return value and Error_Code.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ARC_Get_LightSourceDevice_On(string SerialNum, out bool On, out int Error_Code);

        /// <summary>
        /// OnValue is a byte, so the settable range is 0 to 255, and a wider int must be narrowed
        /// explicitly before the call.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ARC_Set_LightSourceDevice_OnValue(string SerialNum, byte OnValue, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ARC_Get_LightSourceDevice_OnValue(string SerialNum, out byte OnValue, out int Error_Code);

        /// <summary>
        /// A StringBuilder under CharSet.Ansi is marshalled as a writable single-byte buffer sized
        /// from its Capacity, and afterwards the text up to the first null is copied back into it.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ARC_FindLightSourceDevices(out int numFound, StringBuilder SerialList, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ARC_PreTestFindLightSourceDevices(out int numFound, StringBuilder SerialList, out int Error_Code);

        /// <summary>
        /// This call uses no buffer and reports only a count, unlike the find calls, which also
        /// fill a serial list.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ARC_Get_Num_SourceDevices(out int numFound, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ARC_Get_SourceDevices_SerialList(StringBuilder SerialList, out int Error_Code);

        /// <summary>
        /// Model follows the same caller-sized StringBuilder rule as the serial-list calls.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ARC_Get_SourceDevice_Model(string SerialNum, StringBuilder Model, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ARC_Get_SourceDevice_CalibrationDate(string SerialNum, StringBuilder CalibrationDateString, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ARC_Get_Source_DataSize(string SerialNum, int Index, out int DataSize, out int Error_Code);

        /// <summary>
        /// The float array is passed as a pointer to its first element; float is blittable, so the
        /// native code writes straight into the caller's array rather than into a copy.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ARC_Get_Source_Data(string SerialNum, int Index, out int dataSize, [MarshalAs(UnmanagedType.LPArray)] float[] Data, 
            out float dataStart, out float dataInc, out double wavelengthIncrement, out double wavelengthMin, out double wavelengthMax, out double wavelength, 
            out int intensityMax, out int intensity, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ARC_Get_Source_Name(string SerialNum, int Index, StringBuilder SourceName, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ARC_Get_SourceDevice_Present(string SerialNum, out bool present, out int Error_Code);

        /// <summary>
        /// The int Index parameters in the per-source imports are not range-checked here, so any
        /// bounds are enforced only by the native side.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ARC_Get_SourceDevice_SourceCount(string SerialNum, out int NumSources, out int Error_Code);

        /// <summary>
        /// Passes straight through to native code. The bool result and errorCode come unchanged
        /// from the driver.
        /// </summary>
        public bool TurnOn(string serialNumber, out int errorCode)
        {
            return ARC_Set_LightSourceDevice_On(serialNumber, out errorCode);
        }

        /// <summary>
        /// Like TurnOn, this does no validation, so a null serialNumber goes to native code as a
        /// null pointer and an empty one as an empty string.
        /// </summary>
        public bool TurnOff(string serialNumber, out int errorCode)
        {
            return ARC_Set_LightSourceDevice_Off(serialNumber, out errorCode);
        }

        /// <summary>
        /// The compiler treats on as assigned whatever the outcome, so check the returned bool
        /// before trusting the state it holds.
        /// </summary>
        public bool IsOn(string serialNumber, out bool on, out int errorCode)
        {
            return ARC_Get_LightSourceDevice_On(serialNumber, out on, out errorCode);
        }

        /// <summary>
        /// onValue reaches the driver as given, and no range beyond the byte type itself is
        /// enforced in managed code.
        /// </summary>
        public bool SetOnValue(string serialNumber, byte onValue, out int errorCode)
        {
            return ARC_Set_LightSourceDevice_OnValue(serialNumber, onValue, out errorCode);
        }

        /// <summary>
        /// This is the read-back counterpart of SetOnValue and uses the same byte type, so a value
        /// written there can be compared directly with the one returned here.
        /// </summary>
        public bool GetOnValue(string serialNumber, out byte onValue, out int errorCode)
        {
            return ARC_Get_LightSourceDevice_OnValue(serialNumber, out onValue, out errorCode);
        }

        /// <summary>
        /// The caller owns serialList and must size it before the call. numFound reports how many
        /// serials were written.
        /// </summary>
        public bool FindLightSourceDevices(out int numFound, StringBuilder serialList, out int errorCode)
        {
            return ARC_FindLightSourceDevices(out numFound, serialList, out errorCode);
        }

        /// <summary>
        /// Same contract as FindLightSourceDevices, including a caller-sized serialList.
        /// </summary>
        public bool PreTestFindLightSourceDevices(out int numFound, StringBuilder serialList, out int errorCode)
        {
            return ARC_PreTestFindLightSourceDevices(out numFound, serialList, out errorCode);
        }

        /// <summary>
        /// Only a count is returned here; the serial numbers themselves come from
        /// get_SourceDevices_SerialList or the find calls.
        /// </summary>
        public bool Get_Num_SourceDevices(out int numFound, out int errorCode)
        {
            return ARC_Get_Num_SourceDevices(out numFound, out errorCode);
        }

        /// <summary>
        /// serialList must already have enough Capacity for every serial number.
        /// </summary>
        public bool get_SourceDevices_SerialList(StringBuilder serialList, out int errorCode)
        {
            return ARC_Get_SourceDevices_SerialList(serialList, out errorCode);
        }

        /// <summary>
        /// model must be created with enough Capacity before the call, because the native side
        /// writes into the existing buffer.
        /// </summary>
        public bool Get_SourceDevice_Model(string serialNum, StringBuilder model, out int errorCode)
        {
            return ARC_Get_SourceDevice_Model(serialNum, model, out errorCode);
        }

        /// <summary>
        /// The date comes back as raw text in the StringBuilder and is not parsed, so a caller that
        /// needs a DateTime must parse it in whatever format the device returns.
        /// </summary>
        public bool Get_SourceDevice_CalibrationDate(string serialNum, StringBuilder calibrationDateString, out int errorCode)
        {
            return ARC_Get_SourceDevice_CalibrationDate(serialNum, calibrationDateString, out errorCode);
        }

        /// <summary>
        /// Use the returned dataSize to allocate the array passed to Get_Source_Data for the same
        /// serial number and index.
        /// </summary>
        public bool Get_Source_DataSize(string serialNum, int index, out int dataSize, out int errorCode)
        {
            return ARC_Get_Source_DataSize(serialNum, index, out dataSize, out errorCode);
        }

        /// <summary>
        /// data must be allocated by the caller with at least dataSize elements. The native side
        /// writes into it and does not resize it.
        /// </summary>
        public bool Get_Source_Data(string serialNum, int index, out int dataSize, float[] data, out float dataStart, out float dataInc, 
            out double wavelengthIncrement, out double wavelengthMin, out double wavelengthMax, out double wavelength, out int intensityMax, out int intensity, out int errorCode)
        {
            // The wrapper never compares data.Length with either size. For example, if
            // Get_Source_DataSize reported 512, pass new float[512] so the writes fit inside the
            // array.
            return ARC_Get_Source_Data(serialNum, index, out dataSize, data, out dataStart, out dataInc, out wavelengthIncrement, out wavelengthMin, out wavelengthMax,
                out wavelength, out intensityMax, out intensity, out errorCode);
        }

        /// <summary>
        /// sourceName must be pre-sized, because the native code writes into its existing buffer.
        /// </summary>
        public bool Get_Source_Name(string serialNum, int index, StringBuilder sourceName, out int errorCode)
        {
            return ARC_Get_Source_Name(serialNum, index, sourceName, out errorCode);
        }

        /// <summary>
        /// present is separate from the returned bool, which means a successful query can still
        /// report the device as absent.
        /// </summary>
        public bool Get_SourceDevice_Present(string serialNum, out bool present, out int errorCode)
        {
            return ARC_Get_SourceDevice_Present(serialNum, out present, out errorCode);
        }

        /// <summary>
        /// numSources is an int count; the index arguments of Get_Source_Name, Get_Source_DataSize
        /// and Get_Source_Data are passed to the driver with no check against it.
        /// </summary>
        public bool Get_SourceDevice_SourceCount(string serialNum, out int numSources, out int errorCode)
        {
            return ARC_Get_SourceDevice_SourceCount(serialNum, out numSources, out errorCode);
        }
    }
}
