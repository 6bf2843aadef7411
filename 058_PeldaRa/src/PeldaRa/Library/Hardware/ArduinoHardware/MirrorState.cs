namespace PeldaRa.Library.Hardware.ArduinoHardware
{
	/// <summary>
	/// Unrelated to the spectrometer MirrorState (isFixed, isMotorized) despite the shared name.
	/// </summary>
	public enum MirrorState
	{
		Undefined, Opened, Closed,
		State1 = Opened, State2 = Closed	// names used by another version of the program
	}
}
