namespace Driver.Detector.NI_USB6002
{
	/// <summary>
	///     Contains device specific settings and is saved to XML-file via serialization.
	/// </summary>
	public class DetectorSettings
	{
		#region Members

		public string Serialnumber = "";

		public string Type = "";

		public string ComPort = "";

		/// <summary>
		/// 0 = voltage, 1 = current
		/// </summary>
		public int InputSignalIndex = 0;

		public int InputChannelIndex = 0;

		/// <summary>
		/// Default voltage range is -10 V to 10 V.
		/// </summary>
		public double VoltageMinimumValue = -10.0;

		public double VoltageMaximumValue = 10.0;

		/// <summary>
		/// Default current range is -0.02 A to 0.02 A, that is ±20 mA, measured across a 500 ohm
		/// shunt.
		/// </summary>
		public double CurrentMinimumValue = -0.02;

		public double CurrentMaximumValue = 0.02;

		public double CurrentShuntResistor = 500.0;

		#endregion

		/// <summary>
		///     Init default values
		/// </summary>
		public DetectorSettings()
		{
		}
	}
}
