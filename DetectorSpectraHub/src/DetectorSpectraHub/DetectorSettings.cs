/*
 * Plain per-detector settings record: SettingsControl.Init copies these fields into its controls,
 * and Exit copies them back before the detector saves them.
 */
namespace DetectorSpectraHub
{
    public class DetectorSettings
    {
        public string Serialnumber = "";
        public string Type = "";
        public string ComPort = "";
        public int AcquisitionMode = 0;
        public double AcquistionScanningFrom = 0;
        public double AcquistionScanningTo = 100;
        public double AcquistionScanningStep = 10;
        public int InputSignalIndex = 0;
        public int PolarityIndex = 0;
        public int RangeIndex = 0;
        /// <summary>
        /// Exit writes the visible text of the selected combo-box item here, next to its index, but
        /// Init restores only the index fields.
        /// </summary>
        public string InputSignalString = "";
        public string PolarityString = "";
        public string RangeString = "";
        public int IntegrationTime = 10;
        public int NoOfAccumulations = 1;
        public int Voltage = 1;
        public int VoltageInitTime = 0;
        public bool UseHighVoltage = false;
        public bool TriggerMode = false;
        public int TriggerModeTimeout = 10000;
    }
}
