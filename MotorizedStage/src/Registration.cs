/*
 * Registers one new stage driver with the host only when IsKeyAvailableWithoutCameraCheck is true;
 * otherwise registers nothing.
 */
using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem;

namespace MotorizedStage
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
