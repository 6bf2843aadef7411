/*
 * Declares an empty public class with no members or behavior.
 */
namespace PeldaRa.Library.Hardware.IntelliCal
{
	public class Device
	{
	}
}
