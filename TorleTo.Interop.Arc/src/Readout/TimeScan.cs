namespace TorleTo.Interop.Arc.Readout
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Describes the API for Time Scan Acquisition.
    /// </summary>
    public sealed class TimeScan
    {
        /// <summary>
        /// These calls take an instrument enum rather than a monochromator enum.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_start_TimeScan_SingleChannel(int Enum, int Det_Num, int Interval, int NumberPoints, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_stream_TimeScan_SingleChannel(int Enum, int Det_Num, out int Error_Code);
        
        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_start_TimeScan_AllChannels(int Enum, int Interval, int NumberPoints, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_stream_TimeScan_AllChannels(int Enum, out int Error_Code);

        /// <summary>
        /// This import has no return marshaling; it returns a plain int, so failure shows only
        /// through errorCode.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll")]
        private static extern int ARC_get_TimeScan_CurPointNum(int Enum, int Det_Num, out int Error_Code);

        /// <summary>
        /// The point value returns a raw double, so errorCode is the only failure signal; the value
        /// carries no success flag.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll")]
        private static extern double ARC_get_TimeScan_PointValue(int Enum, int Det_Num, int Point_Num, out int Error_Code);

        /// <summary>
        /// One stop call covers both single-channel and all-channel scans.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_stop_TimeScan(int Enum, out int Error_Code);

        /// <summary>
        /// Start TimeScan measurement acquisition on a single channel.
        /// </summary>
        /// <param name="instrumentEnum">The generational instrument enum provided by the ARC Connect method.</param>
        /// <param name="detectorNumber">The detector number (0 for FVB).</param>
        /// <param name="interval">The integration time for each data point in milliseconds.</param>
        /// <param name="numberOfPoints">The number of time scan points to collect.</param>
        /// <param name="errorCode">Receives an error code that identifies the cause of any failure.</param>
        /// <returns><c>true</c> if the acquisition starts successfully; otherwise <c>false</c>.</returns>
        public bool StartTimeScanSingleChannel(int instrumentEnum, int detectorNumber, int interval, int numberOfPoints, out int errorCode)
        {
            // Interval is in milliseconds per point; for example 100 ms with 50 points spans about
            // 5 seconds.
            return ARC_start_TimeScan_SingleChannel(instrumentEnum, detectorNumber, interval, numberOfPoints, out errorCode);
        }

        /// <summary>
        /// Start streaming TimeScan measurement acquisition on a single channel.
        /// </summary>
        /// <param name="instrumentEnum">The generational instrument enum provided by the ARC Connect method.</param>
        /// <param name="detectorNumber">The detector number (0 for FVB).</param>
        /// <param name="errorCode">Receives an error code that identifies the cause of any failure.</param>
        /// <returns><c>true</c> if the acquisition starts successfully; otherwise <c>false</c>.</returns>
        public bool StreamTimeScanSingleChannel(int instrumentEnum, int detectorNumber, out int errorCode)
        {
            // Streaming takes no interval or point count, unlike the start call.
            return ARC_stream_TimeScan_SingleChannel(instrumentEnum, detectorNumber, out errorCode);
        }

        /// <summary>
        /// Start TimeScan measurement acquisition on all channels.
        /// </summary>
        /// <param name="instrumentEnum">The generational instrument enum provided by the ARC Connect method.</param>
        /// <param name="interval">The integration time for each data point in milliseconds.</param>
        /// <param name="numberOfPoints">The number of time scan points to collect.</param>
        /// <param name="errorCode">Receives an error code that identifies the cause of any failure.</param>
        /// <returns><c>true</c> if the acquisition starts successfully; otherwise <c>false</c>.</returns>
        public bool StartTimeScanAllChannels(int instrumentEnum, int interval, int numberOfPoints, out int errorCode)
        {
            // All channels share one interval and point count.
            return ARC_start_TimeScan_AllChannels(instrumentEnum, interval, numberOfPoints, out errorCode);
        }

        /// <summary>
        /// Start streaming TimeScan measurement acquisition on all channels.
        /// </summary>
        /// <param name="instrumentEnum">The generational instrument enum provided by the ARC Connect method.</param>
        /// <param name="errorCode">Receives an error code that identifies the cause of any failure.</param>
        /// <returns><c>true</c> if the acquisition starts successfully; otherwise <c>false</c>.</returns>
        public bool StreamTimeScanAllChannels(int instrumentEnum, out int errorCode)
        {
            // Streaming covers all channels with no point limit given here.
            return ARC_stream_TimeScan_AllChannels(instrumentEnum, out errorCode);
        }

        /// <summary>
        /// Returns the point within the TimeScan measurement that acquisition is currently on.
        /// </summary>
        /// <param name="instrumentEnum">The generational instrument enum provided by the ARC Connect method.</param>
        /// <param name="detectorNumber">The detector number (0 for FVB).</param>
        /// <param name="errorCode">Receives an error code that identifies the cause of any failure.</param>
        /// <returns>The point within the TimeScan measurement that acquisition is currently on.</returns>
        public int GetTimeScanCurrentPointNumber(int instrumentEnum, int detectorNumber, out int errorCode)
        {
            // Check errorCode before using the result; the return value alone does not show a
            // failure.
            return ARC_get_TimeScan_CurPointNum(instrumentEnum, detectorNumber, out errorCode);
        }

        /// <summary>
        /// Returns a data point from the TimeScan measurement.
        /// </summary>
        /// <param name="instrumentEnum">The generational instrument enum provided by the ARC Connect method.</param>
        /// <param name="detectorNumber">The detector number (0 for FVB).</param>
        /// <param name="pointNumber">The index point number.</param>
        /// <param name="errorCode">Receives an error code that identifies the cause of any failure.</param>
        /// <returns>The data item from the TimeScan.</returns>
        public double GetTimeScanPointValue(int instrumentEnum, int detectorNumber, int pointNumber, out int errorCode)
        {
            // The point index passes through unchanged; its base and range are the native side's
            // to enforce.
            return ARC_get_TimeScan_PointValue(instrumentEnum, detectorNumber, pointNumber, out errorCode);
        }

        /// <summary>
        /// Halt TimeScan measurement acquisition.
        /// </summary>
        /// <param name="instrumentEnum">The generational instrument enum provided by the ARC Connect method.</param>
        /// <param name="errorCode">Receives an error code that identifies the cause of any failure.</param>
        /// <returns><c>true</c> if the acquisition is halted; otherwise <c>false</c>.</returns>
        public bool StopTimeScan(int instrumentEnum, out int errorCode)
        {
            // One stop halts whichever scan mode is active on the instrument.
            return ARC_stop_TimeScan(instrumentEnum, out errorCode);
        }
    }
}
