/*
 * Registers a new Driver with the plug-in system from main, but only when
 * Application.IsKeyAvailableWithoutCameraCheck is true.
 */
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Library.PlugInSystem.MotorizedStage;

namespace MotorizedStage.PI
{
    public class Registration : PlugInBaseRegister
    {

        public void main()
        {
            if (!Application.IsKeyAvailableWithoutCameraCheck)
                return;

            RegisterDriverMotorizedStagePlugIn(new Driver());
        }
    }
}
