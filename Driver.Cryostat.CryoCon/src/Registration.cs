using System.Windows.Controls;
using PeldaRa.Hardware.Cryostat;
using PeldaRa.Library.PlugInSystem;
using Cryostat.CryoCon;
using PeldaRa.Library;
using PeldaRa.Document;

namespace Cryostat.CryoCon
{
    /// <summary>
    /// Plugin-System Registration for CryoCon cryostats
    /// In this class will register CryoCon PlugIn on Plugin-Systems
    /// </summary>
    public class Registration :PlugInBaseRegister
    {
        public override Image GetIcon(RegisteredPlugIn plugin)
        {
            if (plugin.UserData != null)
            {
                // Only plug-ins whose user data is a cryostat get the panel icon; all others get
                // no image.
                if (plugin.UserData is CryostatBase)
                    return GetImageFromURI("pack://application:,,,/Driver.Cryostat.CryoCon;component/Control.png");

            }
            return null;
        }

        /// <summary>
        /// This function will called from Plugin-Interface to create new Object
        /// </summary>
        public void main()
        {
            // Constructing the driver only shows a splash message; controllers come from the
            // driver's open step during registration, so the loop below sees the stored devices.
            Driver driver = new Driver();
            base.RegisterDriverCryostatPlugIn(driver);

            // Register all detector
            foreach (CryostatBase pm in driver.Cryostats)
            {
                // One panel entry is registered per controller, with the controller itself passed
                // as user data so Method3 receives it.
                RegisteredPlugIn tmp = RegisterPlugIn(pm.Name, "Cryostat", "panelControl", "Control the Cryostat", false, true, Method3, pm);

                tmp.ShowIn = PlugInType.Analysis;
            }
        }

        public bool Method3(PeldaRa.Document.Document doc, IDocumentControl docWindow, object data)
        {
            Control control = new Control();
            // The data must be a Cryostat from this driver; any other object makes the cast throw.
            control.Init((Cryostat)data);

            Application.UserInterface.OpenControlInFloatingWindow("Control", control, null, null);

            return true;
        }
           
        
    }
}
