/*
 * Names the two length units a stage axis can be set to.
 */
namespace MotorizedStage.PI
{
    public enum AxisUnit
	{ 
		nanometer,
		micrometer,
	}

}
