/*
 * Three mirror states, with Undefined as the zero default.
 */
namespace PeldaRa.Library.Hardware.ArduinoHardware
{
	public enum MirrorState
	{
		Undefined, Opened, Closed
	}
}
