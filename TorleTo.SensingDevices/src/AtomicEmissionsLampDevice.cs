using TorleTo.Interop.PI;
using TorleTo.SupportServices.Threading;


namespace TorleTo.SensingDevices
{
	/// <summary>
	/// Device representing an Atomic Emissions Lamp accessory.
	/// </summary>
	public class AtomicEmissionsLampDevice : AccessoryDevice
	{

		/// <summary>
		/// Initializes a new instance of the AtomicEmissionsLampDevice class.
		/// </summary>
		/// <param name="accessoryId">Accessory identification information.</param>
		/// <param name="threadDispatcher">Synchronizing dispatcher for threading operations.</param>
		public AtomicEmissionsLampDevice(AccessoryIdentification accessoryId,
			SynchronizingDispatcher threadDispatcher)
			: base(accessoryId, threadDispatcher)
		{
		}
	}
}
