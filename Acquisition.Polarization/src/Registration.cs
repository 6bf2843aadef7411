/*
 * Registers four polarization acquisition plugins under the "Polarisation" group, but only when
 * both availability checks in main pass. Each registration's callback calls Open, which opens a
 * new acquisition window and shows the matching plugin control in a floating window, built around
 * that window's acquisition control.
 */
using PeldaRa.Controls.Acquisition;
using PeldaRa.Library.PlugInSystem;

namespace PeldaRa.PlugIns.Acquisition.Polarization
{
    /// <summary>
    /// This class is used for auto registration
    /// </summary>
    public class Registration : PlugInBaseRegister
    {
        public void main()
        {
            // If either check fails, main returns before any registration, so none of the four
            // plugins appear.
            if (!Application.IsKeyAvailableWithoutCameraCheck) return;
            if (!Application.IsFeatureAvailable(eKeyFeature.Polarization)) return;
            RegisterAcquisitionPlugIn("Scanning", "Polarisation", "panel1", "Polarizer Scanning", true, true, d => Open("Polarizer Scanning", w => new Scanning.PlugInControl(w)));
            RegisterAcquisitionPlugIn("Polarizer/Analyzer", "Polarisation", "panel1", "Polarizer and Analyzer Scanning", true, true, d => Open("Polarizer/Analyzer Scanning", w => new ScanningPolAna.PlugInControl(w)));
            RegisterAcquisitionPlugIn("Crossed/Parallel", "Polarisation", "panel1", "Crossed and Parallel Polarization", true, true, d => Open("Crossed/Parallel", w => new CrossedParallel.PlugInControl(w)));
            RegisterAcquisitionPlugIn("Optical Activity", "Polarisation", "panel1", "Optical Activity", true, true, d => Open("Optical Activity", w => new OpticalActivity.PlugInControl(w)));
        }

        // creates the plugin on a new acquisition window and opens it as floating window
        private bool Open(string title, System.Func<IAcquisitionControl, PlugInBase> create)
        {
            // The control is created only after the window exists, because the factory needs its
            // AcquisitionControl.
            AcquisitionWindow acqWind = (AcquisitionWindow)Application.Acquisition.OpenAcquisitionWindow(true, true);
            Application.UserInterface.OpenControlInFloatingWindow(title, create(acqWind.AcquisitionControl));
            // Reaching this line yields true, since the outcome of the two calls above is not
            // checked.
            return true;
        }
    }
}
