
namespace PeldaRa.Hardware.SinglePointDetector
{
	public enum ShutterPosition { open, closed }
	/// <summary>
	/// A separate type from PeldaRa.Hardware.Setup.ShutterState; code importing both needs
	/// qualified names.
	/// </summary>
	public enum ShutterState { disabled, available }
}
