/*
 * Declares the driver's own enums and the per-device settings that Device keeps: the port name set
 * by Open, a backlash choice defaulting to ScanUp, and a drive direction whose Reversed value
 * negates wavelengths.
 */
using System.Resources;
using Driver.Spectrometer.Solratec.Properties;

namespace Driver.Spectrometer.Solratec
{
    public enum BacklashEnum { NotUsed = 0, ScanUp = 1, ScanDown = 2 };
    public enum DriveDirection { Normal = 0, Reversed = 1 };
    

    public class Variables
    {
        #region general variables
        public string ComPortSpec = "";
        #endregion

        #region SpecificVariables
        public BacklashEnum BacklashCompensation = BacklashEnum.ScanUp;
        public DriveDirection DriveDirection = DriveDirection.Normal;
        #endregion
    }


}
