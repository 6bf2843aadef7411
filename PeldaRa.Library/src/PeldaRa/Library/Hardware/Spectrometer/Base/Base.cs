using PeldaRa.Hardware.Spectrometer;

namespace PeldaRa.Library.Hardware.Spectrometer.Base
{
	public enum MirrorState
	{
		isFixed,
		isMotorized
	}
	/// <summary>
	/// Has the same members as PeldaRa.Hardware.Spectrometer.SlitState but is a separate type that
	/// needs an explicit cast.
	/// </summary>
	public enum SlitState
	{
		disabled,
		manual,
		isMotorized
	}
}
