/*
 * Linkam stage states; unlike CryostatStatus, this enum has no Error or In_Progress member.
 */
namespace PeldaRa.Library.Hardware.Linkam
{
	public enum eState { Standby, Heating, Cooling, HoldingAtLimit, None }
}
