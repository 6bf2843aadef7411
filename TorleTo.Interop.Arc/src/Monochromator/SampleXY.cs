namespace TorleTo.Interop.Arc.Monochromator
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Describes the API for the monochromator Sample XY Stage.
    /// </summary>
    public sealed class SampleXY
    {
        /// <summary>
        /// Presence comes back as the return value itself, so a failed query also reads as false;
        /// check errorCode to tell the two apart.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_get_Mono_XYSample_Present(int Mono_Enum, out int Error_Code);

        /// <summary>
        /// Positions cross the boundary in inches as doubles, as the entry point names state.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_get_Mono_XYSample_XPosition_Inches(int Mono_Enum, out double XPosition, out int Error_Code);

        /// <summary>
        /// The Y position read matches the X one, in inches.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_get_Mono_XYSample_YPosition_Inches(int Mono_Enum, out double YPosition, out int Error_Code);

        /// <summary>
        /// The target X position is given in inches; no range check is made here.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_set_Mono_XYSample_XPosition_Inches(int Mono_Enum, double XPosition, out int Error_Code);

        /// <summary>
        /// The target Y position is given in inches.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_set_Mono_XYSample_YPosition_Inches(int Mono_Enum, double YPosition, out int Error_Code);

        /// <summary>
        /// Homing is done per axis; X and Y have separate entry points.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_Mono_XYSample_HomeX(int Mono_Enum, out int Error_Code);

        /// <summary>
        /// The Y axis is homed on its own.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_Mono_XYSample_HomeY(int Mono_Enum, out int Error_Code);

        /// <summary>
        /// Indicates whether the Monochromator has a Sample XY stage.
        /// </summary>
        /// <param name="monoEnum">The generational enum assigned to the monochromator.</param>
        /// <param name="errorCode">Receives an error code that identifies the cause of any failure.</param>
        /// <returns><c>true</c> if the monochromator has a Sample XY stage; otherwise <c>false</c>.</returns>
        public bool GetPresent(int monoEnum, out int errorCode)
        {
            // False can mean either no stage or a failed call.
            return ARC_get_Mono_XYSample_Present(monoEnum, out errorCode);
        }

        /// <summary>
        /// Returns the current Sample XY stage X position.
        /// </summary>
        /// <param name="monoEnum">The generational enum assigned to the monochromator.</param>
        /// <param name="xPosition">Receives the current Sample XY stage X position.</param>
        /// <param name="errorCode">Receives an error code that identifies the cause of any failure.</param>
        /// <returns><c>true</c> if the current Sample XY stage X position is retrieved; otherwise <c>false</c>.</returns>
        public bool GetXPositionInches(int monoEnum, out double xPosition, out int errorCode)
        {
            // The value is in inches; convert at the caller if other units are needed.
            return ARC_get_Mono_XYSample_XPosition_Inches(monoEnum, out xPosition, out errorCode);
        }

        /// <summary>
        /// Returns the current Sample XY stage Y position.
        /// </summary>
        /// <param name="monoEnum">The generational enum assigned to the monochromator.</param>
        /// <param name="yPosition">Receives the current Sample XY stage Y position.</param>
        /// <param name="errorCode">Receives an error code that identifies the cause of any failure.</param>
        /// <returns><c>true</c> if the current Sample XY stage Y position is retrieved; otherwise <c>false</c>.</returns>
        public bool GetYPositionInches(int monoEnum, out double yPosition, out int errorCode)
        {
            // The value is in inches.
            return ARC_get_Mono_XYSample_YPosition_Inches(monoEnum, out yPosition, out errorCode);
        }

        /// <summary>
        /// Set the Sample XY stage X position.
        /// </summary>
        /// <param name="monoEnum">The generational enum assigned to the monochromator.</param>
        /// <param name="xPosition">The Sample XY stage X position to set.</param>
        /// <param name="errorCode">Receives an error code that identifies the cause of any failure.</param>
        /// <returns><c>true</c> if the Sample XY stage X position is set; otherwise <c>false</c>.</returns>
        public bool SetXPositionInches(int monoEnum, double xPosition, out int errorCode)
        {
            // The value is forwarded unchanged, with no managed-side limit.
            return ARC_set_Mono_XYSample_XPosition_Inches(monoEnum, xPosition, out errorCode);
        }

        /// <summary>
        /// Set the Sample XY stage Y position.
        /// </summary>
        /// <param name="monoEnum">The generational enum assigned to the monochromator.</param>
        /// <param name="yPosition">The Sample XY stage Y position to set.</param>
        /// <param name="errorCode">Receives an error code that identifies the cause of any failure.</param>
        /// <returns><c>true</c> if the Sample XY stage Y position is set; otherwise <c>false</c>.</returns>
        public bool SetYPositionInches(int monoEnum, double yPosition, out int errorCode)
        {
            // The value is forwarded unchanged.
            return ARC_set_Mono_XYSample_YPosition_Inches(monoEnum, yPosition, out errorCode);
        }

        /// <summary>
        /// Home the Sample XY stage X position.
        /// </summary>
        /// <param name="monoEnum">The generational enum assigned to the monochromator.</param>
        /// <param name="errorCode">Receives an error code that identifies the cause of any failure.</param>
        /// <returns><c>true</c> if the Sample XY stage X position is homed; otherwise <c>false</c>.</returns>
        public bool HomeX(int monoEnum, out int errorCode)
        {
            // Only the X axis is homed; Y keeps its position.
            return ARC_Mono_XYSample_HomeX(monoEnum, out errorCode);
        }

        /// <summary>
        /// Home the Sample XY stage Y position.
        /// </summary>
        /// <param name="monoEnum">The generational enum assigned to the monochromator.</param>
        /// <param name="errorCode">Receives an error code that identifies the cause of any failure.</param>
        /// <returns><c>true</c> if the Sample XY stage Y position is homed; otherwise <c>false</c>.</returns>
        public bool HomeY(int monoEnum, out int errorCode)
        {
            // Only the Y axis is homed.
            return ARC_Mono_XYSample_HomeY(monoEnum, out errorCode);
        }
    }
}
