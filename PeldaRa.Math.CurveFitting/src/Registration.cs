/*
 * Registers the curve fitting analysis plug-in; when it is invoked, it opens a panel bound to the
 * given document and window.
 */
using PeldaRa.Library.PlugInSystem;

namespace PeldaRa.Math.CurveFitting
{
    /// <summary>
    /// Registers the curve fitting panel; it opens for the active document window.
    /// </summary>
    public class Registration : PlugInBaseRegister
    {
        public void main()
        {
            // Loads the stored settings before registering, keeping the defaults if the file is
            // missing or unreadable.
            Global.LoadSettings();
            RegisterPlugIn("Curve Fitting", "Analysis", "CurveFitting", "Fit curves to the spectrum of the active document", false, true, ShowUI, null, PlugInType.Analysis);
        }

        public bool ShowUI(PeldaRa.Document.Document doc, IDocumentControl docWindow, object data)
        {
            Control control = new Control { document = doc, docWindow = docWindow };
            Application.UserInterface.OpenControlInFloatingWindow("Curve Fitting", control, null, new System.Windows.Size(900, 500));
            // Returns true on every call once the window has been opened.
            return true;
        }
    }
}
