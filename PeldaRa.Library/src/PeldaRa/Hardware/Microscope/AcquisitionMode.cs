/*
 * Selects whether the microscope acquires single points or whole lines.
 */
using System.Windows;

namespace PeldaRa.Hardware.Microscope
{
	public enum AcquisitionMode
	{
		Point,
		Line
	}
}
