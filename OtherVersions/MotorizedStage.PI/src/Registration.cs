/*
 * Registers one PI.Driver with the plugin system, but only when
 * Application.IsKeyAvailableWithoutCameraCheck is true; otherwise main does nothing.
 */
using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Library.PlugInSystem.MotorizedStage;

namespace MotorizedStage.PI
{
    public class Registration : PlugInBaseRegister
    {
        public void main()
        {
            if (!Application.IsKeyAvailableWithoutCameraCheck) return;
            
            RegisterDriverMotorizedStagePlugIn(new PI.Driver());
        }
    }
}
