using System.Windows;
using PeldaRa.Document.Serializable;
using PeldaRa.Library;

namespace PeldaRa.Hardware.Spectrometer
{
	public enum EnumMode { Stage1Only, Stage2Only, SpectrographOnly  }
	public enum DriveDirection { Normal, Reversed }

	public enum FilterWheelState { disabled, available }

	/// <summary>
	/// Same members as PeldaRa.Library.Hardware.Spectrometer.Base.SlitState but a distinct type.
	/// </summary>
	public enum SlitState { disabled, manual, isMotorized }
	public delegate void NewMessageEventDelegate(object sender, string message);

	/// <summary>
	/// PeldaRa.Library also declares VoidDelegate; files importing both namespaces must qualify
	/// it.
	/// </summary>
	public delegate void VoidDelegate();
}
