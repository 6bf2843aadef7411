using System.Windows;

namespace PeldaRa.Hardware.Cryostat
{
	/// <summary>
	/// None is 5, not 0; a fresh value reads as Standby.
	/// </summary>
	public enum CryostatStatus { Standby, Heating, Cooling, HoldingAtLimit, Error, None, In_Progress,
		// names the cryostat plug-ins use for the same states
		heating = Heating, cooling = Cooling, Set_Temperature = Heating, Cool_Down = Cooling,
		running = HoldingAtLimit, Stabilized = HoldingAtLimit, At_Temperature = HoldingAtLimit, IsTarget = HoldingAtLimit, TARGET_TEMPERATURE_REACHED = HoldingAtLimit,
		offline = Standby, Off = Standby, Stopped = Standby, Not_At_Temperature = Standby, communication_Error = Error, ERROR = Error }
	public delegate void StateChangedEventHandler(StateChangedArgs e);
}
