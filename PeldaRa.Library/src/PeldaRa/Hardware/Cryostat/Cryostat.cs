/*
 * Declares cryostat status values and a handler delegate that receives state-change arguments.
 */
using System.Windows;

namespace PeldaRa.Hardware.Cryostat
{
	public enum CryostatStatus { Standby, Heating, Cooling, HoldingAtLimit, Error, None, In_Progress }
	public delegate void StateChangedEventHandler(StateChangedArgs e);
}
