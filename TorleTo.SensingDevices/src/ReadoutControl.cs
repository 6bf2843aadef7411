namespace TorleTo.SensingDevices
{
	/// <summary>
	/// Represents a collection of settings for the camera readout control.
	/// </summary>
	public class ReadoutControl
	{
		/// <summary>
		/// Each field is created once by the factory and never reassigned, so every caller of a
		/// property shares the same setting object.
		/// </summary>
		private CollectionSetting<ReadoutControlMode> controlMode;
		private ReadOnlySetting<ReadoutOrientation> readoutOrientation;
		private ReadOnlySetting<double> timeCalculation;
		private CollectionSetting<int> portCount;
		private RangeSetting<int> kineticsWindowHeight;
		private RangeSetting<int> seNsRWindowHeight;
		private CollectionSetting<double> verticalShiftRate;
		private RangeSetting<long> accumulations;
		private CollectionSetting<bool> nondestructiveReadoutEnabled;
		private RangeSetting<double> nondestructiveReadoutPeriod;
		/// <summary>
		/// Every call passes the native parameter id, a dotted name, the value type, the wrapper
		/// type and the read or write strategy type; the cast on each line must match the wrapper,
		/// or it throws InvalidCastException.
		/// </summary>
		internal ReadoutControl(CameraComponentFactory creator)
		{
			// The mode is an enum carried as an integer, so it uses the integer read-write
			// strategy inside a collection wrapper.
			controlMode = (CollectionSetting<ReadoutControlMode>)
				creator.CreateObject(Interop.PI.ParameterName.ReadoutMode, "Camera.ReadoutControl.Mode", typeof(ReadoutControlMode), typeof(WrapperCollectionSetting<>), typeof(ReadWriteIntStrategy<>));
			// The orientation can only be read, so it is paired with a read-only wrapper and a
			// read-only integer strategy.
			readoutOrientation = (ReadOnlySetting<ReadoutOrientation>)
				creator.CreateObject(Interop.PI.ParameterName.ReadoutOrientation, "Camera.ReadoutControl.Orientation", typeof(ReadoutOrientation), typeof(WrapperReadOnlySetting<>), typeof(ReadIntStrategy<>));
			// The readout time is computed from the current settings and cannot be written, so it
			// gets a read-only double strategy.
			timeCalculation = (ReadOnlySetting<double>)
				creator.CreateObject(Interop.PI.ParameterName.ReadoutTimeCalculation, "Camera.ReadoutControl.Time", typeof(double), typeof(WrapperReadOnlySetting<>), typeof(ReadDoubleStrategy<>));
			portCount = (CollectionSetting<int>)
				creator.CreateObject(Interop.PI.ParameterName.ReadoutPortCount, "Camera.ReadoutControl.PortsUsed", typeof(int), typeof(WrapperCollectionSetting<>), typeof(ReadWriteIntStrategy<>));
			kineticsWindowHeight = (RangeSetting<int>)
				creator.CreateObject(Interop.PI.ParameterName.KineticsWindowHeight, "Camera.ReadoutControl.Kinetics.WindowHeight", typeof(int), typeof(WrapperRangeSetting<>), typeof(ReadWriteIntStrategy<>));
			seNsRWindowHeight = (RangeSetting<int>)
				creator.CreateObject(Interop.PI.ParameterName.SeNsRWindowHeight, "Camera.ReadoutControl.SeNsR.WindowHeight", typeof(int), typeof(WrapperRangeSetting<>), typeof(ReadWriteIntStrategy<>));
			verticalShiftRate = (CollectionSetting<double>)
				creator.CreateObject(Interop.PI.ParameterName.VerticalShiftRate, "Camera.ReadoutControl.VerticalShiftRate", typeof(double), typeof(WrapperCollectionSetting<>), typeof(ReadWriteDoubleStrategy<>));
			// Accumulations is a long, so it uses the large-integer strategy; the plain integer
			// strategy would convert it through Int32.
			accumulations = (RangeSetting<long>)
				creator.CreateObject(Interop.PI.ParameterName.Accumulations, "Camera.ReadoutControl.Accumulations", typeof(long), typeof(WrapperRangeSetting<>), typeof(ReadWriteLargeIntStrategy<>));
            // This flag is a bool stored as a native integer; ReadWriteIntStrategy turns non-zero
            // into true when reading and true into 1 when writing.
            nondestructiveReadoutEnabled = (CollectionSetting<bool>)
                creator.CreateObject(Interop.PI.ParameterName.EnableNondestructiveReadout, "Camera.ReadoutControl.NondestructiveReadout.Enabled", typeof(bool), typeof(WrapperCollectionSetting<>), typeof(ReadWriteIntStrategy<>));
            // The period is a double range, and, as its own summary says, it applies only while
            // the readout is enabled.
            nondestructiveReadoutPeriod = (RangeSetting<double>)
                creator.CreateObject(Interop.PI.ParameterName.NondestructiveReadoutPeriod, "Camera.ReadoutControl.NondestructiveReadout.Period", typeof(double), typeof(WrapperRangeSetting<>), typeof(ReadWriteDoubleStrategy<>));
        }

		/// <summary>
		/// Specifies the readout control mode of the camera. Read only when
		/// the camera is acquiring.
		/// </summary> 
		public CollectionSetting<ReadoutControlMode> Mode
		{
			get { return this.controlMode; }
		}

		/// <summary>
		/// Gets a value that specifies the readout orientation of the
		/// camera's sensor.
		/// </summary>
		public ReadOnlySetting<ReadoutOrientation> ReadoutOrientation
		{
			get { return this.readoutOrientation; }
		}

		/// <summary>
		/// Gets a value that indicates the readout time of the camera's
		/// with the current configuration.
		/// </summary>
		public ReadOnlySetting<double> Time
		{
			get { return this.timeCalculation; }
		}

		/// <summary>
		/// Gets a vlaue that indicates the current number of ports used for
		/// reading the camera's sensor.
		/// </summary>
		public CollectionSetting<int> PortsUsed
		{ 
			get { return this.portCount; }
		}

		/// <summary>
		/// Gets <see cref="RangeSetting{T}"/> for the height of the
		/// windowed sensor region that will be constantly cleaned during
		/// acquisition.
		/// </summary>
		public RangeSetting<int> KineticsWindowHeight
		{
			get { return this.kineticsWindowHeight; }
		}
		/// <summary>
		/// Gets <see cref="RangeSetting{T}"/> for the height of the
		/// extended parallel section of the sensor region that will be the
		/// source of the incidental dark charge for mitigation by PI-MTE's
		/// Noise Eater.
		/// </summary>
		public RangeSetting<int> SeNsRWindowHeight
		{
			get { return this.seNsRWindowHeight; }
		}
		/// <summary>
		/// Gets <see cref="CollectionSetting{T}"/> for the rate of charge
		/// shifting through the camera's sensor.
		/// </summary>
		public CollectionSetting<double> VerticalShiftRate
		{
			get { return this.verticalShiftRate; }
		}
		
		/// <summary>
		/// Gets <see cref="RangeSetting{T}"/> for the number of
		/// repeated image acquisitions to be summed in memory.
		/// </summary>
		public RangeSetting<long> Accumulations
		{
			get { return this.accumulations; }
		}
        /// <summary>
		/// Gets <see cref="CollectionSetting{T}"/> for enabling the
		/// non-destructive, ongoing readout of a region of the camera's
		/// sensor during its presensing before reaching the exposure
		/// trigger event.
		/// </summary>
        public CollectionSetting<bool> NondestructiveReadoutEnabled
        {
            get { return this.nondestructiveReadoutEnabled; }
        }
        /// <summary>
		/// Gets <see cref="RangeSetting{T}"/> for the period of
		/// non-destructive readout when enabled.
		/// </summary>
        public RangeSetting<double> NondestructiveReadoutPeriod
        {
            get { return this.nondestructiveReadoutPeriod; }
        }
    }
}
