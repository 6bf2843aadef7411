/*
 * Registers five settings panels with the plug-in host. Each registration passes a callback that
 * builds its panel control and opens it as a document through the application's user interface,
 * with the same name used as the document title.
 */
using System.Windows.Controls;
using PeldaRa.Library.PlugInSystem;

namespace PeldaRa.PlugIns.Settings
{
    /// <summary>
    /// Registers the settings panels in the application's Setup tab; each opens as a document.
    /// </summary>
    public class Registration : PlugInBaseRegister
    {
        public void main()
        {
            // The callbacks ignore their arguments and construct a new control on every open, so
            // no panel instance is reused between openings.
            RegisterPlugIn("System Setup", "Settings", "Setup", "Setups of the system", false, true, (doc, docWindow, data) => Open("System Setup", new SystemSetup.Control()), null, PlugInType.Setup, false);
            RegisterPlugIn("Assembly Design", "Settings", "Setup", "Design of the system's hardware", false, true, (doc, docWindow, data) => Open("Assembly Design", new AssemblyDesign.Control()), null, PlugInType.Setup, false);
            RegisterPlugIn("Devices", "Settings", "Hardware", "Devices of the system", false, true, (doc, docWindow, data) => Open("Devices", new Devices.Control()), null, PlugInType.Setup, false);
            RegisterPlugIn("Configurations", "Settings", "Hardware", "Hardware configurations", false, true, (doc, docWindow, data) => Open("Configurations", new Configurations.Control()), null, PlugInType.Setup, false);
            RegisterPlugIn("Alignment", "Settings", "Alignment", "Alignment reference of a setup", false, true, (doc, docWindow, data) => Open("Alignment", new Alignment.Control()), null, PlugInType.Setup, false);
        }

        /// <summary>
        /// Returns the host's result for opening the document.
        /// </summary>
        private bool Open(string title, Control control)
        {
            return Application.UserInterface.OpenControlAsDocument(title, control);
        }
    }
}
