/*
 * Plugin entry point. Once the licence checks pass, it creates the driver, registers it, and adds
 * one Tools panel per stage of the driver; each panel opens a Control in a floating window.
 */
using System.Windows.Controls;
using PeldaRa.Hardware.Cryostat;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Library.Tools;

namespace Cryostat
{
    public class Registration : PlugInBaseRegister
    {

        public override Image GetIcon(RegisteredPlugIn plugin)
        {
            // Only entries whose UserData is a stage get the icon; all others get none.
            if (plugin.UserData != null && plugin.UserData is CryostatBase)
                return base.GetImageFromURI("pack://application:,,,/Driver.Cryostat.LinkamT95;component/Control.png");
            return null;
        }

        public void main()
        {
            //check if License is available
            if (Application.IsKeyAvailableWithoutCameraCheck == false) return;
            if (!Application.IsFeatureAvailable(eKeyFeature.Cryostat))
                return;

            //Create the driver instance
            Driver driver = new Driver();
            //register the driver
            RegisterDriverCryostatPlugIn(driver);
            //Register the plugins (panel to control the cryostat)
            foreach (var controller in driver.Cryostats)
            {
                var Plugin = base.RegisterPlugIn(controller.Name, "Cryostat", "panelControl", "Control the Cryostat", false, true, (f, q, w) => Method3(f, q, w), controller);
                Plugin.ShowIn = PlugInType.Tools;
            }
        }

        /// <summary>
        /// The data is cast to Cryostat, so any other object throws. Init fills the panel before it
        /// is shown.
        /// </summary>
        public bool Method3(PeldaRa.Document.Document doc, IDocumentControl docWindow, object data)
        {
            //open control
            Control ctrl = new Control();
            ctrl.Init((Cryostat)data);
            base.Application.UserInterface.OpenControlInFloatingWindow("Control", ctrl);
            return true;
        }
    }
}
