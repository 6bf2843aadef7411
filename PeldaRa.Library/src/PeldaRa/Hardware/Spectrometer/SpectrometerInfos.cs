/*
 * Argument objects for setting a spectrometer: flags that choose whether the grating, mirrors and
 * slits are set, plus optional values for each slit.
 */
namespace PeldaRa.Hardware.Spectrometer
{
    public class SetSpectrometerArgs
    {
        public bool SetGrating = true;
        public bool SetMirrors = true;
        public bool SetSlits = true;
        public SetSpectrometerSlitArgs CustomSlits = new SetSpectrometerSlitArgs();
    }
    public class SetSpectrometerSlitArgs
    {
        /// <summary>
        /// Each slit value is nullable and stays null unless it is passed to the constructor, whose
        /// parameters all default to null.
        /// </summary>
        public int? SlitEntranceFrontValue = null;
        public int? SlitEntranceSideValue = null;
        public int? SlitExitFrontValue = null;
        public int? SlitExitSideValue = null;


        public SetSpectrometerSlitArgs(int? slitEntranceFrontValue = null, int? slitEntranceSideValue = null, int? slitExitFrontValue = null, int? slitExitSideValue = null)
        {
            SlitEntranceFrontValue = slitEntranceFrontValue;
            SlitEntranceSideValue = slitEntranceSideValue;
            SlitExitFrontValue = slitExitFrontValue;
            SlitExitSideValue = slitExitSideValue;
        }



    }

}
