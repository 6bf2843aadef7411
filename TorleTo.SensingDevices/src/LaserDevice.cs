using TorleTo.SupportServices.Threading;


namespace TorleTo.SensingDevices
{
	/// <summary>
	/// Device representing a Laser accessory.
	/// </summary>
	public class LaserDevice : AccessoryDevice
	{

		/// <summary>
		/// Initializes a new instance of the LaserDevice class.
		/// </summary>
		/// <param name="accessoryId">Accessory identification information.</param>
		/// <param name="threadDispatcher">Synchronizing dispatcher for threading operations.</param>
		public LaserDevice(AccessoryIdentification accessoryId,
			SynchronizingDispatcher threadDispatcher)
			: base(accessoryId, threadDispatcher)
		{
		}
	}
}
