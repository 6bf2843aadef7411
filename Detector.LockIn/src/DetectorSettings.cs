namespace Detector
{
    /// <summary>
    /// Settings of the SR8xx lock-in detector, saved as XML per serial number. The index fields are the
    /// instrument's setting indexes; the string fields hold the text the settings panel shows for them.
    /// </summary>
    public class DetectorSettings
    {
        public string Serialnumber = "";
        /// <summary>0 single shot, 1 scanning over the wavelength range.</summary>
        public int AcquisitionMode = 0;
        public double AcquistionScanningFrom = 0;
        public double AcquistionScanningTo = 100;
        public double AcquistionScanningStep = 10;
        public int NoOfAccumulations = 1;
        public int ChannelIndex = 0;
        /// <summary>Time constant in milliseconds, taken from TimingTimeConstant by Initialize.</summary>
        public double IntegrationTime = 0;
        public int SignalInputSource = 0;
        public int SignalInputCouple = 0;
        public int SignalInputGround = 0;
        public int TimingTimeConstant = 0;
        public int TimingSensitivity = 0;
        public int TimingLowPassFilter = 0;
        public bool TimingSyncFilter = false;
        public int Channel1Display = 0;
        public int Channel1Ratio = 0;
        public int Channel2Display = 0;
        public int Channel2Ratio = 0;
        public string ChannelIndexString = "";
        public string SignalInputSourceString = "";
        public string SignalInputCoupleString = "";
        public string SignalInputGroundString = "";
        public string TimingTimeConstantString = "";
        public string TimingLowPassFilterString = "";
        public string TimingSyncFilterString = "";
        public string Channel1DisplayString = "";
        public string Channel1RatioString = "";
        public string Channel2DisplayString = "";
        public string Channel2RatioString = "";
    }
}
