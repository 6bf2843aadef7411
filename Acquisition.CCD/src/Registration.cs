/*
 * Registers three CCD acquisition plug-ins under one panel, but only when both key checks pass.
 * Each registration passes a callback that opens a new acquisition window and shows a newly
 * created plug-in control, bound to that window's acquisition control, in a floating window.
 */
using PeldaRa.Controls.Acquisition;
using PeldaRa.Library.PlugInSystem;

namespace PeldaRa.PlugIns.Acquisition.CCD
{
    /// <summary>
    /// This class is used for auto registration
    /// </summary>
    public class Registration : PlugInBaseRegister
    {
        public void main()
        {
            // If either check fails, the method returns before any registration, so none of the
            // three plug-ins is offered.
            if (!Application.IsKeyAvailableWithoutCameraCheck) return;
            if (!Application.IsFeatureAvailable(eKeyFeature.Application)) return;
            RegisterAcquisitionPlugIn("Scanning", "CCD", "panel1", "Wavelength Scanning", true, true, d => Open("Scanning", w => new Scanning.PlugInControl(w)));
            RegisterAcquisitionPlugIn("IVT", "CCD", "panel1", "Intensity vs. Time", true, true, d => Open("IVT", w => new IVT.PlugInControl(w)));
            RegisterAcquisitionPlugIn("Normalize", "CCD", "panel1", "Normalize with a calibration lamp", true, true, d => Open("Normalize", w => new Normalize.PlugInControl(w)));
        }

        // creates the plugin on a new acquisition window and opens it as floating window
        private bool Open(string title, System.Func<IAcquisitionControl, PlugInBase> create)
        {
            // Each open creates a new acquisition window, so every plug-in instance gets its own
            // acquisition control.
            AcquisitionWindow acqWind = (AcquisitionWindow)Application.Acquisition.OpenAcquisitionWindow(true, true);
            Application.UserInterface.OpenControlInFloatingWindow(title, create(acqWind.AcquisitionControl));
            return true;
        }
    }
}
