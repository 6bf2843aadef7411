/*
 * Gives motor controls a three-value state of None, Selected or Active, where None is the zero
 * default.
 */
using System.Windows;
using PeldaRa;
using PeldaRa.Hardware.ArduinoHardware;
using PeldaRa.Hardware.ArduinoHardware.Motors.Controls;
using PeldaRa.Library.Classes.Enumerations;

namespace PeldaRa.Hardware.ArduinoHardware.Motors.Controls
{
	#region Enumeration
	public enum State
	{
		None,
		Selected,
		Active
	}
	#endregion
}
