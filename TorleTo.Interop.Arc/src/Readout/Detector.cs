/*
 * Exposes the native detector readout calls for a readout unit identified by an NCL enum value
 * and, for most calls, a detector number. Each public method forwards to a single private extern
 * and returns its result unchanged; the class keeps no fields. Settings such as integration time,
 * type, polarity, range, high voltage, averaging and units are read and written through separate
 * calls. Readings come from Read, from ReadAll for three detectors at once, or from a
 * start-then-poll non-blocking pair. Text queries fill a caller's StringBuilder sized by its
 * current Capacity, and a null builder returns false with NoInfoToSend.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace TorleTo.Interop.Arc.Readout
{
    public sealed class Detector
    {
        [DllImport("ARC_Instrument_x64.dll")]
        private static extern int ARC_get_Num_Det(int NCL_Enum, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ARC_Valid_Det_Num(
            int NCL_Enum,
            int Det_Num,
            out int Error_Code);

        /// <summary>
        /// Imports that return int carry no I1 attribute: the int is the value itself, here the
        /// integration time in ms, and Error_Code is returned separately.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll")]
        private static extern int ARC_get_ReadOut_ITime_ms(int NCL_Enum, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ARC_set_ReadOut_ITime_ms(
            int NCL_Enum,
            int ITime_ms,
            out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ARC_get_Det_Type(
            int NCL_Enum,
            int Det_Num,
            out int DetType,
            out int Error_Code);

        /// <summary>
        /// CharSet.Ansi tells the marshaller to convert the native single-byte text into the
        /// StringBuilder. All three string imports in this class use this setting.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll", CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ARC_get_Det_Type_CharStr(
            int NCL_Enum,
            int Det_Num,
            StringBuilder sbDetType,
            int sbDetType_sz,
            out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ARC_set_Det_Type(
            int NCL_Enum,
            int Det_Num,
            int DetType,
            out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ARC_set_Det_Photon(
            int NCL_Enum,
            int Det_Num,
            out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ARC_set_Det_Voltage(
            int NCL_Enum,
            int Det_Num,
            out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ARC_set_Det_Current(
            int NCL_Enum,
            int Det_Num,
            out int Error_Code);

        /// <summary>
        /// There is no out value besides Error_Code, so the returned bool is the only result of
        /// this query.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ARC_get_Det_BiPolar(
            int NCL_Enum,
            int Det_Num,
            out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ARC_set_Det_BiPolar(
            int NCL_Enum,
            int Det_Num,
            out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ARC_set_Det_UniPolar(
            int NCL_Enum,
            int Det_Num,
            out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll", CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ARC_get_Det_BiPolar_CharStr(
            int NCL_Enum,
            int Det_Num,
            StringBuilder sbBiPolarStr,
            int sbBiPolarStr_sz,
            out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ARC_get_Det_Range(
            int NCL_Enum,
            int Det_Num,
            out int Range,
            out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ARC_get_Det_Range_Factor(
            int NCL_Enum,
            int Det_Num,
            out int Range_Factor,
            out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ARC_set_Det_Range(
            int NCL_Enum,
            int Det_Num,
            int Range,
            out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ARC_set_Det_HV_off(
            int NCL_Enum,
            int Det_Num,
            out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        private static extern int ARC_get_Det_HV_Volts(
            int NCL_Enum,
            int Det_Num,
            out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ARC_set_Det_HV_Volts(
            int NCL_Enum,
            int Det_Num,
            int HV_Volts,
            out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ARC_set_Det_HV_on(
            int NCL_Enum,
            int Det_Num,
            out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ARC_get_Det_HV_on(
            int NCL_Enum,
            int Det_Num,
            out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ARC_set_Det_NumAvgRead(
            int NCL_Enum,
            int NumReadsAvg,
            out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        private static extern int ARC_get_Det_NumAvgRead(
            int NCL_Enum,
            out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        private static extern int ARC_get_NCL_Det_Units(
            int NCL_Enum,
            out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        private static extern int ARC_get_NCL_Det_Units_Index(
            int NCL_Enum,
            out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll", CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ARC_get_NCL_Det_Units_String(
            int NCL_Enum,
            int Det_Num,
            StringBuilder sbReadUnits,
            int sbReadUnits_sz,
            out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ARC_set_NCL_Det_Units(
            int NCL_Enum,
            int ReadingUnits,
            out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ARC_set_NCL_Det_Units_Index(
            int NCL_Enum,
            int ReadingUnits,
            out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        private static extern double ARC_get_NCL_Det_Saturation(
            int NCL_Enum,
            int Det_Num,
            out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ARC_Det_Read(
            int NCL_Enum,
            int Det_Num,
            out double Read_Value,
            out int Error_Code);

        /// <summary>
        /// Fills three separate doubles in one native call, one for each detector; this signature
        /// fixes the count at three.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ARC_Det_ReadAll(
            int NCL_Enum,
            out double Det1_Value,
            out double Det2_Value,
            out double Det3_Value,
            out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ARC_Det_Start_NonBlock_Read(
            int NCL_Enum,
            int Det_Num,
            out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ARC_Det_NonBlock_Read_Done(
            int NCL_Enum,
            int Det_Num,
            out double Read_Value,
            out int Error_Code);

        public int GetNumberOfDetectors(int nclEnum, out int errorCode)
        {
            return ARC_get_Num_Det(nclEnum, out errorCode);
        }

        public bool ValidDetectorNumber(int nclEnum, int detectorNumber, out int errorCode)
        {
            return ARC_Valid_Det_Num(nclEnum, detectorNumber, out errorCode);
        }

        public int GetITimeMilliseconds(int nclEnum, out int errorCode)
        {
            return ARC_get_ReadOut_ITime_ms(nclEnum, out errorCode);
        }

        public bool SetITimeMilliseconds(int nclEnum, int milliseconds, out int errorCode)
        {
            return ARC_set_ReadOut_ITime_ms(nclEnum, milliseconds, out errorCode);
        }

        /// <summary>
        /// This overloads object.GetType rather than hiding it, because the parameter list differs;
        /// a call with no arguments still reaches object.GetType.
        /// </summary>
        public bool GetType(int nclEnum, int detectorNumber, out int type, out int errorCode)
        {
            return ARC_get_Det_Type(nclEnum, detectorNumber, out type, out errorCode);
        }

        /// <summary>
        /// Unlike the filter wheel wrappers, this method does not call EnsureCapacity: the size
        /// passed is the builder's current Capacity. Example: new StringBuilder(32) tells native
        /// code the buffer holds 32 characters, and a default builder reports 16.
        /// </summary>
        public bool GetTypeText(int nclEnum, int detectorNumber, StringBuilder type, out int errorCode)
        {
            // This check has to come before type.Capacity is read below, because that read would
            // throw NullReferenceException on null. Instead, errorCode is set to NoInfoToSend and
            // false is returned without calling native code.
            if (type == null)
            {
                errorCode = (int)Constants.ErrorCode.NoInfoToSend;
                return false;
            }

            return ARC_get_Det_Type_CharStr(nclEnum, detectorNumber, type, type.Capacity, out errorCode);
        }

        /// <summary>
        /// Takes a numeric type code. SetPhoton, SetVoltage and SetCurrent below each select a mode
        /// through their own entry point, with no code argument.
        /// </summary>
        public bool SetType(int nclEnum, int detectorNumber, int detectorType, out int errorCode)
        {
            return ARC_set_Det_Type(nclEnum, detectorNumber, detectorType, out errorCode);
        }

        public bool SetPhoton(int nclEnum, int detectorNumber, out int errorCode)
        {
            return ARC_set_Det_Photon(nclEnum, detectorNumber, out errorCode);
        }

        public bool SetVoltage(int nclEnum, int detectorNumber, out int errorCode)
        {
            return ARC_set_Det_Voltage(nclEnum, detectorNumber, out errorCode);
        }

        public bool SetCurrent(int nclEnum, int detectorNumber, out int errorCode)
        {
            return ARC_set_Det_Current(nclEnum, detectorNumber, out errorCode);
        }

        /// <summary>
        /// Like the import it wraps, this method returns only a bool and errorCode, so the bool is
        /// the whole answer.
        /// </summary>
        public bool GetBipolar(int nclEnum, int detectorNumber, out int errorCode)
        {
            return ARC_get_Det_BiPolar(nclEnum, detectorNumber, out errorCode);
        }

        /// <summary>
        /// Bipolar and unipolar are set through two separate native calls rather than one call with
        /// a flag.
        /// </summary>
        public bool SetBipolar(int nclEnum, int detectorNumber, out int errorCode)
        {
            return ARC_set_Det_BiPolar(nclEnum, detectorNumber, out errorCode);
        }

        public bool SetUniPolar(int nclEnum, int detectorNumber, out int errorCode)
        {
            return ARC_set_Det_UniPolar(nclEnum, detectorNumber, out errorCode);
        }

        /// <summary>
        /// Follows the same null and Capacity rules as GetTypeText; a default builder reports a
        /// buffer of 16 characters.
        /// </summary>
        public bool GetBipolarText(int nclEnum, int detectorNumber, StringBuilder bipolar, out int errorCode)
        {
            if (bipolar == null)
            {
                errorCode = (int)Constants.ErrorCode.NoInfoToSend;
                return false;
            }

            return ARC_get_Det_BiPolar_CharStr(nclEnum, detectorNumber, bipolar, bipolar.Capacity, out errorCode);
        }

        public bool GetRange(int nclEnum, int detectorNumber, out int range, out int errorCode)
        {
            return ARC_get_Det_Range(nclEnum, detectorNumber, out range, out errorCode);
        }

        /// <summary>
        /// The range factor comes from its own native call, separate from GetRange, and is returned
        /// as an int.
        /// </summary>
        public bool GetRangeFactor(int nclEnum, int detectorNumber, out int rangeFactor, out int errorCode)
        {
            return ARC_get_Det_Range_Factor(nclEnum, detectorNumber, out rangeFactor, out errorCode);
        }

        public bool SetRange(int nclEnum, int detectorNumber, int range, out int errorCode)
        {
            return ARC_set_Det_Range(nclEnum, detectorNumber, range, out errorCode);
        }

        /// <summary>
        /// Switching high voltage off and on uses SetHVOff and SetHVOn; the level itself is set
        /// separately through SetHVVolts.
        /// </summary>
        public bool SetHVOff(int nclEnum, int detectorNumber, out int errorCode)
        {
            return ARC_set_Det_HV_off(nclEnum, detectorNumber, out errorCode);
        }

        /// <summary>
        /// Returns the voltage as the int result, with errorCode returned separately.
        /// </summary>
        public int GetHVVolts(int nclEnum, int detectorNumber, out int errorCode)
        {
            return ARC_get_Det_HV_Volts(nclEnum, detectorNumber, out errorCode);
        }

        public bool SetHVVolts(int nclEnum, int detectorNumber, int hvVolts, out int errorCode)
        {
            return ARC_set_Det_HV_Volts(nclEnum, detectorNumber, hvVolts, out errorCode);
        }

        public bool SetHVOn(int nclEnum, int detectorNumber, out int errorCode)
        {
            return ARC_set_Det_HV_on(nclEnum, detectorNumber, out errorCode);
        }

        /// <summary>
        /// As with GetBipolar, the returned bool is the only result besides errorCode.
        /// </summary>
        public bool GetHVOn(int nclEnum, int detectorNumber, out int errorCode)
        {
            return ARC_get_Det_HV_on(nclEnum, detectorNumber, out errorCode);
        }

        /// <summary>
        /// Applies to the whole NCL unit: this method takes no detector number, unlike the type,
        /// range and voltage setters.
        /// </summary>
        public bool SetNumberOfAverageReads(int nclEnum, int readAverage, out int errorCode)
        {
            return ARC_set_Det_NumAvgRead(nclEnum, readAverage, out errorCode);
        }

        public int GetNumberOfAverageReads(int nclEnum, out int errorCode)
        {
            return ARC_get_Det_NumAvgRead(nclEnum, out errorCode);
        }

        /// <summary>
        /// GetNclUnits and GetNclUnitsIndex take no detector number, whereas GetNclUnitsText does.
        /// </summary>
        public int GetNclUnits(int nclEnum, out int errorCode)
        {
            return ARC_get_NCL_Det_Units(nclEnum, out errorCode);
        }

        public int GetNclUnitsIndex(int nclEnum, out int errorCode)
        {
            return ARC_get_NCL_Det_Units_Index(nclEnum, out errorCode);
        }

        /// <summary>
        /// Follows the same null and Capacity rules as GetTypeText, but also passes detectorNumber
        /// to the units query.
        /// </summary>
        public bool GetNclUnitsText(int nclEnum, int detectorNumber, StringBuilder readUnits, out int errorCode)
        {
            if (readUnits == null)
            {
                errorCode = (int)Constants.ErrorCode.NoInfoToSend;
                return false;
            }

            return ARC_get_NCL_Det_Units_String(nclEnum, detectorNumber, readUnits, readUnits.Capacity, out errorCode);
        }

        public bool SetNclUnits(int nclEnum, int units, out int errorCode)
        {
            return ARC_set_NCL_Det_Units(nclEnum, units, out errorCode);
        }

        /// <summary>
        /// The index form calls a separate native setter from SetNclUnits, although both take a
        /// plain int.
        /// </summary>
        public bool SetNclUnitsIndex(int nclEnum, int units, out int errorCode)
        {
            return ARC_set_NCL_Det_Units_Index(nclEnum, units, out errorCode);
        }

        /// <summary>
        /// Returns the saturation level as a double directly, with no bool status.
        /// </summary>
        public double GetNclSaturation(int nclEnum, int detectorNumber, out int errorCode)
        {
            return ARC_get_NCL_Det_Saturation(nclEnum, detectorNumber, out errorCode);
        }

        /// <summary>
        /// Returns the value in a single call, unlike the StartNonBlockingRead and
        /// NonBlockingReadDone pair below.
        /// </summary>
        public bool Read(int nclEnum, int detectorNumber, out double readValue, out int errorCode)
        {
            return ARC_Det_Read(nclEnum, detectorNumber, out readValue, out errorCode);
        }

        public bool ReadAll(
            int nclEnum,
            out double detector1,
            out double detector2,
            out double detector3,
            out int errorCode)
        {
            return ARC_Det_ReadAll(nclEnum, out detector1, out detector2, out detector3, out errorCode);
        }

        /// <summary>
        /// Starts a read; a later call to NonBlockingReadDone with the same nclEnum and
        /// detectorNumber returns readValue.
        /// </summary>
        public bool StartNonBlockingRead(int nclEnum, int detectorNumber, out int errorCode)
        {
            return ARC_Det_Start_NonBlock_Read(nclEnum, detectorNumber, out errorCode);
        }

        /// <summary>
        /// Poll this after StartNonBlockingRead; the bool and readValue pass through from the
        /// native call unchanged.
        /// </summary>
        public bool NonBlockingReadDone(
            int nclEnum,
            int detectorNumber,
            out double readValue,
            out int errorCode)
        {
            return ARC_Det_NonBlock_Read_Done(
                nclEnum,
                detectorNumber,
                out readValue,
                out errorCode);
        }
    }
}
