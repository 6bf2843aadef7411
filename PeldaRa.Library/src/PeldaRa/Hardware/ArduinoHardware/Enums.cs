namespace PeldaRa.Hardware.ArduinoHardware
{
	#region Enumeration 
	public enum eFilterWheelPath
	{
		right,
		left
	}
	public enum eMotorType
	{
		Disabled,
		LinearStage,
		LinearStageLong,
		RotaryStage,
		FilterWheel,
		FilterWheel2,
		FilterWheel3,
		Polarizer,
		Shutter,
		Alignment,
		/// <summary>Universial UDP (Universial Device Port)</summary>
		UDP,
		OlympusWheel,
		Pinhole,

		// backpack motors and further motor controllers
		backpack_Focus, backpack_Filterslide, backpack_Polarizer, backpack_Shutter,
		GenericMotor, CustomMotor, CopyMotor, NDfilter, MotorController, ExternalControlAdapter, Motor1C
	}
	/// <summary>
	/// The values run 0 to 8, None being 6; the default is AlwaysOpen.
	/// </summary>
	public enum eShutterMode { AlwaysOpen, AlwaysClosed, OpenForExposure, OpenForExperiment, Open, Closed, None, AcquireStart, AcquireStop }
	#endregion
}
