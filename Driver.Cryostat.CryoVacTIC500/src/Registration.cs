/*
 * Plugin entry point. Main creates and registers the driver, then registers one tool plugin per
 * known cryostat; that plugin's callback, Method3, opens a Control for its cryostat in a floating
 * window.
 */
using System.Windows.Controls;

using PeldaRa.Library.IO.SerialPort;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Library.Tools;
using PeldaRa.Document;
using PeldaRa.Hardware;
using PeldaRa.Hardware.Cryostat;

namespace Cryostat
{
    public class Registration : PlugInBaseRegister
    {
        public override Image GetIcon(RegisteredPlugIn plugin)
        {
            // Only plugins that carry a cryostat as user data get the panel icon; all others get
            // none.
            if (plugin.UserData != null && plugin.UserData is CryostatBase)
                return GetImageFromURI("pack://application:,,,/Driver.Cryostat.CryoVacTIC500;component/Control.png");
            else return null;
        }

        public void main()
        {
            Driver cryo = new Driver();
            RegisterDriverCryostatPlugIn(cryo);
            foreach (var c in cryo.Cryostats)
            {
                var plugin = RegisterPlugIn(c.Name, "Cryostat", "panelControl", "Control the Cryostat", false, true, Method3, c, PlugInType.Tools, true);
                plugin.ShowIn = PlugInType.Tools;
            }
        }

        public bool Method3(Document doc, IDocumentControl docWindow, object data)
        {
            Control control = new Control();
            // The data is the cryostat passed at registration, so each plugin opens a panel for
            // its own device.
            control.Init((Cryostat)data);
            
            Application.UserInterface.OpenControlInFloatingWindow("Control", control);
            return true;
        }
    }
}
