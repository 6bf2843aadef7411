namespace TorleTo.Interop.Arc
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Describes the API for reading and setting the calibration parameters of gratings installed in spectrometers and monochromators.
    /// This API is a PI-model spectrometer specific API and will fail on other models.
    /// </summary>
    public sealed class PICalibration
    {
        /// <summary>
        /// The out bool is marshaled as one byte as well as the return, so both flags use the same
        /// single-byte convention.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_get_PI_Calibrated(int Mono_Enum, int Grat_num, [MarshalAs(UnmanagedType.U1)] out bool Calibrated, out int Error_Code);

        /// <summary>
        /// Each getter returns its calibration value through an out double; the bool result only
        /// reports whether the native read succeeded.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_get_PI_Offset(int Mono_Enum, int Grat_num, out double PI_Offset, out int Error_Code);

        /// <summary>
        /// The grating adjustment is read per turret position, so each grating keeps its own value.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_get_PI_GAdjust(int Mono_Enum, int Grat_num, out double PI_GAdjust, out int Error_Code);

        /// <summary>
        /// Focal length is stored per grating position even though it describes the spectrometer.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_get_PI_FocalLength(int Mono_Enum, int Grat_num, out double PI_FocalLength, out int Error_Code);

        /// <summary>
        /// Half angle is likewise indexed by grating number.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_get_PI_HalfAngle(int Mono_Enum, int Grat_num, out double PI_HalfAngle, out int Error_Code);

        /// <summary>
        /// Detector angle is read per grating position in the same way.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_get_PI_DetAngle(int Mono_Enum, int Grat_num, out double PI_DetAngle, out int Error_Code);

        /// <summary>
        /// The calibrated flag is passed in as one byte to match the single-byte bool used on the
        /// getter side.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_set_PI_Calibrated(int Mono_Enum, int Grat_num, [MarshalAs(UnmanagedType.U1)] bool Calibrated, out int Error_Code);

        /// <summary>
        /// Setters take the value by value and report success through the bool return and
        /// errorCode.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_set_PI_Offset(int Mono_Enum, int Grat_num, double PI_Offset, out int Error_Code);

        /// <summary>
        /// The grating adjustment is written for one grating position only.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_set_PI_GAdjust(int Mono_Enum, int Grat_num, double PI_GAdjust, out int Error_Code);

        /// <summary>
        /// Focal length is written for one grating position.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_set_PI_FocalLength(int Mono_Enum, int Grat_num, double PI_FocalLength, out int Error_Code);

        /// <summary>
        /// Half angle is written for one grating position.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_set_PI_HalfAngle(int Mono_Enum, int Grat_num, double PI_HalfAngle, out int Error_Code);

        /// <summary>
        /// Detector angle is written for one grating position.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_set_PI_DetAngle(int Mono_Enum, int Grat_num, double PI_DetAngle, out int Error_Code);

        /// <summary>
        /// Indicates whether the grating in the specified position is calibrated.
        /// </summary>
        /// <param name="monoEnum">The generational enum assigned to the spectrometer.</param>
        /// <param name="gratingNumber">Identifies the grating turret position 1, 2, or 3.</param>
        /// <param name="calibrated">Receives a value that indicates whether the grating is calibrated.</param>
        /// <param name="errorCode">Receives an error code that identifies the cause of any failure.</param>
        /// <returns><c>true</c> if the grating calibration value is retrieved; otherwise <c>false</c>.</returns>
        public bool GetCalibrated(int monoEnum, int gratingNumber, out bool calibrated, out int errorCode)
        {
            // The grating number goes through unchanged, so it keeps the native numbering (1, 2 or
            // 3 per the docs) with no offset applied, unlike the slit location conversions.
            return ARC_get_PI_Calibrated(monoEnum, gratingNumber, out calibrated, out errorCode);
        }

        /// <summary>
        /// Returns the grating's calibrated grating multiplier. 
        /// </summary>
        /// <param name="monoEnum">The generational enum assigned to the spectrometer.</param>
        /// <param name="gratingNumber">Identifies the grating turret position 1, 2, or 3.</param>
        /// <param name="offset">Receives the grating's calibrated grating multiplier.</param>
        /// <param name="errorCode">Receives an error code that identifies the cause of any failure.</param>
        /// <returns><c>true</c> if the grating's calibrated grating multiplier is retrieved; otherwise <c>false</c>.</returns>
        public bool GetOffset(int monoEnum, int gratingNumber, out double offset, out int errorCode)
        {
            // When the call returns false, offset holds whatever the native side wrote and should
            // not be used.
            return ARC_get_PI_Offset(monoEnum, gratingNumber, out offset, out errorCode);
        }

        /// <summary>
        /// Returns the grating's calibrated grating linear advance. 
        /// </summary>
        /// <param name="monoEnum">The generational enum assigned to the spectrometer.</param>
        /// <param name="gratingNumber">Identifies the grating turret position 1, 2, or 3.</param>
        /// <param name="gadjust">Receives the grating's calibrated grating linear advance.</param>
        /// <param name="errorCode">Receives an error code that identifies the cause of any failure.</param>
        /// <returns><c>true</c> if the grating's calibrated grating linear advance is retrieved; otherwise <c>false</c>.</returns>
        public bool GetGAdjust(int monoEnum, int gratingNumber, out double gadjust, out int errorCode)
        {
            // The out value is meaningful only when the result is true.
            return ARC_get_PI_GAdjust(monoEnum, gratingNumber, out gadjust, out errorCode);
        }

        /// <summary>
        /// Returns the calibrated focal length of the spectrometer. 
        /// </summary>
        /// <param name="monoEnum">The generational enum assigned to the spectrometer.</param>
        /// <param name="gratingNumber">Identifies the grating turret position 1, 2, or 3.</param>
        /// <param name="focalLength">Receives the calibrated focal length of the spectrometer.</param>
        /// <param name="errorCode">Receives an error code that identifies the cause of any failure.</param>
        /// <returns><c>true</c> if the spectrometer's calibrated focal length is retrieved; otherwise <c>false</c>.</returns>
        public bool GetFocalLength(int monoEnum, int gratingNumber, out double focalLength, out int errorCode)
        {
            // The grating number is passed as is, with no range check, so a position outside the
            // turret is left for the native side to reject.
            return ARC_get_PI_FocalLength(monoEnum, gratingNumber, out focalLength, out errorCode);
        }

        /// <summary>
        /// Returns the calibrated half angle of the spectrometer. 
        /// </summary>
        /// <param name="monoEnum">The generational enum assigned to the spectrometer.</param>
        /// <param name="gratingNumber">Identifies the grating turret position 1, 2, or 3.</param>
        /// <param name="halfAngle">Receives the calibrated half angle of the spectrometer.</param>
        /// <param name="errorCode">Receives an error code that identifies the cause of any failure.</param>
        /// <returns><c>true</c> if the calibrated half angle retrieved; otherwise <c>false</c>.</returns>
        public bool GetHalfAngle(int monoEnum, int gratingNumber, out double halfAngle, out int errorCode)
        {
            // Read the out value only after checking the result.
            return ARC_get_PI_HalfAngle(monoEnum, gratingNumber, out halfAngle, out errorCode);
        }

        /// <summary>
        /// Returns the calibrated detector angle of the spectrometer. 
        /// </summary>
        /// <param name="monoEnum">The generational enum assigned to the spectrometer.</param>
        /// <param name="gratingNumber">Identifies the grating turret position 1, 2, or 3.</param>
        /// <param name="detectorAngle">Receives the calibrated detector angle of the spectrometer.</param>
        /// <param name="errorCode">Receives an error code that identifies the cause of any failure.</param>
        /// <returns><c>true</c> if the calibrated detector angle is retrieved; otherwise <c>false</c>.</returns>
        public bool GetDetectorAngle(int monoEnum, int gratingNumber, out double detectorAngle, out int errorCode)
        {
            // Read the out value only after checking the result.
            return ARC_get_PI_DetAngle(monoEnum, gratingNumber, out detectorAngle, out errorCode);
        }

        /// <summary>
        /// Sets the value that indicates whether the grating is calibrated.
        /// </summary>
        /// <param name="monoEnum">The generational enum assigned to the spectrometer.</param>
        /// <param name="gratingNumber">Identifies the grating turret position 1, 2, or 3.</param>
        /// <param name="calibrated">A value that indicates whether the grating is calibrated.</param>
        /// <param name="errorCode">Receives an error code that identifies the cause of any failure.</param>
        /// <returns><c>true</c> if the grating calibration value is set; otherwise <c>false</c>.</returns>
        public bool SetCalibrated(int monoEnum, int gratingNumber, bool calibrated, out int errorCode)
        {
            // The flag is only recorded here; the other calibration values are not changed by this
            // call.
            return ARC_set_PI_Calibrated(monoEnum, gratingNumber, calibrated, out errorCode);
        }

        /// <summary>
        /// Sets the grating's calibrated grating multiplier. 
        /// </summary>
        /// <param name="monoEnum">The generational enum assigned to the spectrometer.</param>
        /// <param name="gratingNumber">Identifies the grating turret position 1, 2, or 3.</param>
        /// <param name="offset">The grating's calibrated grating multiplier.</param>
        /// <param name="errorCode">Receives an error code that identifies the cause of any failure.</param>
        /// <returns><c>true</c> if the grating's calibrated grating multiplier is set; otherwise <c>false</c>.</returns>
        public bool SetOffset(int monoEnum, int gratingNumber, double offset, out int errorCode)
        {
            // The offset is passed unchanged, with no range check on the managed side.
            return ARC_set_PI_Offset(monoEnum, gratingNumber, offset, out errorCode);
        }

        /// <summary>
        /// Sets the grating's calibrated grating linear advance. 
        /// </summary>
        /// <param name="monoEnum">The generational enum assigned to the spectrometer.</param>
        /// <param name="gratingNumber">Identifies the grating turret position 1, 2, or 3.</param>
        /// <param name="gadjust">The grating's calibrated grating linear advance.</param>
        /// <param name="errorCode">Receives an error code that identifies the cause of any failure.</param>
        /// <returns><c>true</c> if the grating's calibrated grating linear advance is set; otherwise <c>false</c>.</returns>
        public bool SetGAdjust(int monoEnum, int gratingNumber, double gadjust, out int errorCode)
        {
            // The value is forwarded unchanged for the given grating.
            return ARC_set_PI_GAdjust(monoEnum, gratingNumber, gadjust, out errorCode);
        }

        /// <summary>
        /// Sets the calibrated focal length of the spectrometer. 
        /// </summary>
        /// <param name="monoEnum">The generational enum assigned to the spectrometer.</param>
        /// <param name="gratingNumber">Identifies the grating turret position 1, 2, or 3.</param>
        /// <param name="focalLength">The calibrated focal length of the spectrometer.</param>
        /// <param name="errorCode">Receives an error code that identifies the cause of any failure.</param>
        /// <returns><c>true</c> if the spectrometer's calibrated focal length is set; otherwise <c>false</c>.</returns>
        public bool SetFocalLength(int monoEnum, int gratingNumber, double focalLength, out int errorCode)
        {
            // The value is forwarded unchanged; a non-PI model fails here as with the other calls.
            return ARC_set_PI_FocalLength(monoEnum, gratingNumber, focalLength, out errorCode);
        }

        /// <summary>
        /// Sets the calibrated half angle of the spectrometer. 
        /// </summary>
        /// <param name="monoEnum">The generational enum assigned to the spectrometer.</param>
        /// <param name="gratingNumber">Identifies the grating turret position 1, 2, or 3.</param>
        /// <param name="halfAngle">The calibrated half angle of the spectrometer.</param>
        /// <param name="errorCode">Receives an error code that identifies the cause of any failure.</param>
        /// <returns><c>true</c> if the calibrated half angle is set; otherwise <c>false</c>.</returns>
        public bool SetHalfAngle(int monoEnum, int gratingNumber, double halfAngle, out int errorCode)
        {
            // The value is forwarded unchanged.
            return ARC_set_PI_HalfAngle(monoEnum, gratingNumber, halfAngle, out errorCode);
        }

        /// <summary>
        /// Sets the calibrated detector angle of the spectrometer. 
        /// </summary>
        /// <param name="monoEnum">The generational enum assigned to the spectrometer.</param>
        /// <param name="gratingNumber">Identifies the grating turret position 1, 2, or 3.</param>
        /// <param name="detectorAngle">The calibrated detector angle of the spectrometer.</param>
        /// <param name="errorCode">Receives an error code that identifies the cause of any failure.</param>
        /// <returns><c>true</c> if the calibrated detector angle is set; otherwise <c>false</c>.</returns>
        public bool SetDetectorAngle(int monoEnum, int gratingNumber, double detectorAngle, out int errorCode)
        {
            // The value is forwarded unchanged.
            return ARC_set_PI_DetAngle(monoEnum, gratingNumber, detectorAngle, out errorCode);
        }
    }
}
