//------------------------------------------------------------------------ 
// PeldaRaLinkamT96
//
// Driver for Linkam Stages
//------------------------------------------------------------------------ 
using PeldaRa.Library.Tools;
using PeldaRa.Hardware.Cryostat;
using PeldaRa.Document;
using PeldaRa.Library.PlugInSystem;

namespace Cryostat
{
    public class Registration : PlugInBaseRegister
    {
        /// <summary>
        /// Gives the panel icon only to plugins whose UserData is a CryostatBase, which is what
        /// main attaches to each stage panel; all other plugins get null.
        /// </summary>
        public override System.Windows.Controls.Image GetIcon(PeldaRa.Library.PlugInSystem.RegisteredPlugIn plugin)
        {
            if (plugin.UserData != null && plugin.UserData is PeldaRa.Hardware.Cryostat.CryostatBase)
                return GetImageFromURI("pack://application:,,,/Driver.Cryostat.LinkamT96;component/Control.png");

            return null;

        }

        /// <summary>
        /// Without a key and the Cryostat feature, nothing is registered. The driver is
        /// not even created, so its settings are never loaded.
        /// </summary>
        public void main()
        {

            if (!Application.IsKeyAvailableWithoutCameraCheck)
                return;

            if (!Application.IsFeatureAvailable(eKeyFeature.Cryostat))
                return;

            var drv = new Driver();

            RegisterDriverCryostatPlugIn(drv);


            // Only stages already in drv.Cryostats at this point get a panel; in this driver the
            // list is filled by Driver.Open and SearchControllers.
            foreach (var item in drv.Cryostats)
            {
                // The stage is passed as user data, so Method3 receives it as its data argument
                // and GetIcon recognises the plugin.
                var pl = RegisterPlugIn(item.Name, "Cryostat", "panelControl", "Control the Cryostat", false, true, Method3, item, PlugInType.Tools, true);
                pl.ShowIn = PlugInType.Tools;
            }
        }


        /// <summary>
        /// Casts data to Cryostat, which throws if the plugin was registered with anything else,
        /// and shows a new Control for that stage in a floating window.
        /// </summary>
        public bool Method3(Document Doc, IDocumentControl docWindow, object data)
        {
            var ctrl = new Control();

            ctrl.Init((Cryostat)data);

            Application.UserInterface.OpenControlInFloatingWindow("Control", ctrl);


            return true;
        }
    }
}
