using System;
using TorleTo.Interop.PI;
using TorleTo.SupportServices.Threading;


namespace TorleTo.SensingDevices
{
	/// <summary>
	/// Device representing a Quartz-Tungsten-Halogen Lamp accessory.
	/// </summary>
	public class QthLampDevice : AccessoryDevice
	{

		/// <summary>
		/// Initializes a new instance of the QthLampDevice class.
		/// </summary>
		/// <param name="accessoryId">Accessory identification information.</param>
		/// <param name="threadDispatcher">Synchronizing dispatcher for threading operations.</param>
		public QthLampDevice(AccessoryIdentification accessoryId,
			SynchronizingDispatcher threadDispatcher)
			: base(accessoryId, threadDispatcher)
		{
		}

		/// <summary>
		/// Attempts to get the calibration points for this accessory from the Picam library.
		/// </summary>
		/// <returns><c>Null</c> if no reference data, else array of CalibrationPoint.</returns>
		public CalibrationPoint[] GetReferenceData()
		{
			// Checked before Handle is passed to the library.
			if (!IsOpen) {
				throw new InvalidProgramException("AccessoryQth must be open in order to get calibration data.");
			}

			PicamCalibrationPoint[] refData;

			PicamError error = InteropAccessory.GetLightSourceReference(Handle, out refData);

			if (error != PicamError.None) {
				// Execution continues past this call if handleError returns, so refData is still
				// checked for null below.
				handleError("GetLightSourceReference failed", error);
			}

			// Return null if no reference data...
			if (refData == null || refData.Length == 0) {
				// Callers get null, never an empty array, whether the library returns null or zero
				// points.
				return null;
			}

			// Convert to array of CalibrationPoint
			CalibrationPoint[] refPoints = new CalibrationPoint[refData.Length];
			for (int i = 0; i < refData.Length; i++)
			{
				// Output keeps the library's order and length, one point per entry.
				refPoints[i] = new CalibrationPoint(refData[i].x, refData[i].y);
			}

			// Return as array of CalibrationPoint...
			return refPoints;
		}

	}
}
