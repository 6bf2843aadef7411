namespace PeldaRa.Hardware.ArduinoHardware
{
	#region Enumeration 
	public enum eFilterWheelPath
	{
		right,
		left,
		Path1 = right, Path2 = left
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

		// further types and names used by other versions of the program
		backpack_Focus, backpack_Filterslide, backpack_Polarizer, backpack_Shutter,
		GenericMotor, CustomMotor, CopyMotor, NDfilter, MotorController, ExternalControlAdapter, Motor1C, Motor_1 = Motor1C,
		None = Disabled, Linear = LinearStage, LinearStage_V2 = LinearStageLong, Linear_Long = LinearStageLong, Rotary = RotaryStage,
		Filterwheel = FilterWheel, Filter = FilterWheel, FilterWheel_1 = FilterWheel, NDfilterWheel = FilterWheel,
		FilterWheel_2 = FilterWheel2, FilterWheel_Long = FilterWheel2, Filter2 = FilterWheel2, DoubleNDfilterWheel = FilterWheel2,
		FilterWheel_3 = FilterWheel3, FilterWheel_Very_Long = FilterWheel3,
		PolarizerMotor = Polarizer, Polarization_Rotary = Polarizer, AlignmentMirror = Alignment,
		Whitelight = UDP, Destripe_Filter = OlympusWheel
	}
	/// <summary>
	/// The values run 0 to 6; None is last, so the default is AlwaysOpen.
	/// </summary>
	public enum eShutterMode { AlwaysOpen, AlwaysClosed, OpenForExposure, OpenForExperiment, Open, Closed, None, AcquireStart, AcquireStop, Auto = AlwaysOpen, Manual = AlwaysClosed }
	#endregion
}
