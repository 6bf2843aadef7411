namespace TorleTo.SensingDevices
{
	/// <summary>
	/// Represents a collection of settings for the camera sensor's
	/// temperature.
	/// </summary>
	public class SensorTemperature
	{
		private RangeSetting<double> setPoint;
		private ReadOnlySetting<double> reading;
		private ReadOnlySetting<SensorTemperatureStatus> status;
		private CollectionSetting<bool> disableCoolingFan;
		private ReadOnlySetting<CoolingFanStatus> coolingFanStatus;
		private CollectionSetting<bool> enableSensorWindowHeater;
		private ReadOnlySetting<VacuumStatus> vacuumStatus;
		/// <summary>
		/// As in ReadoutControl, each cast must match the wrapper type passed in, or it throws
		/// InvalidCastException.
		/// </summary>
		internal SensorTemperature(CameraComponentFactory creator)
		{
			// The set point is a writable double range; its limits come from the range constraint
			// manager of the setting.
			setPoint = (RangeSetting<double>)
				creator.CreateObject(Interop.PI.ParameterName.TemperatureSetPoint, "Camera.Sensor.Temperature.SetPoint", typeof(double), typeof(WrapperRangeSetting<>), typeof(ReadWriteDoubleStrategy<>));
			reading = (ReadOnlySetting<double>)
				creator.CreateObject(Interop.PI.ParameterName.TemperatureReading, "Camera.Sensor.Temperature.Reading", typeof(double), typeof(WrapperReadOnlySetting<>), typeof(ReadDoubleStrategy<>));
			// The status enums are read as native integers and cast to their enum type by
			// ReadIntStrategy.
			status = (ReadOnlySetting<SensorTemperatureStatus>)
				creator.CreateObject(Interop.PI.ParameterName.TemperatureStatus, "Camera.Sensor.Temperature.Status", typeof(SensorTemperatureStatus), typeof(WrapperReadOnlySetting<>), typeof(ReadIntStrategy<>));
			// A true value disables the fan; it is written as 1 through the integer strategy, and
			// reading back turns any non-zero value into true.
			disableCoolingFan = (CollectionSetting<bool>)
				creator.CreateObject(Interop.PI.ParameterName.DisableCoolingFan, "Camera.Sensor.Temperature.DisableCoolingFan", typeof(bool), typeof(WrapperCollectionSetting<>), typeof(ReadWriteIntStrategy<>));
			coolingFanStatus = (ReadOnlySetting<CoolingFanStatus>)
				creator.CreateObject(Interop.PI.ParameterName.CoolingFanStatus, "Camera.Sensor.Temperature.CoolingFanStatus", typeof(CoolingFanStatus), typeof(WrapperReadOnlySetting<>), typeof(ReadIntStrategy<>));
			// The heater flag is stored as a native integer; true is written as 1.
			enableSensorWindowHeater = (CollectionSetting<bool>)
				creator.CreateObject(Interop.PI.ParameterName.EnableSensorWindowHeater, "Camera.Sensor.Temperature.EnableSensorWindowHeater", typeof(bool), typeof(WrapperCollectionSetting<>), typeof(ReadWriteIntStrategy<>));
			// The vacuum state can only be read; it is exposed through a read-only wrapper.
			vacuumStatus = (ReadOnlySetting<VacuumStatus>)
				creator.CreateObject(Interop.PI.ParameterName.VacuumStatus, "Camera.Sensor.Temperature.VacuumStatus", typeof(VacuumStatus), typeof(WrapperReadOnlySetting<>), typeof(ReadIntStrategy<>));
		}

		/// <summary>
		/// Gets a <see cref="RangeSetting{T}"/> for cooling temperature of
		/// the camera's sensor.
		/// </summary>
		public RangeSetting<double> SetPoint
		{
			get { return this.setPoint; }
		}

		/// <summary>
		/// Gets a <see cref="ReadOnlySetting{T}"/> indicating actual
		/// temperature of the camera's sensor.
		/// </summary>
		public ReadOnlySetting<double> Reading
		{
			get { return this.reading; }
		}

		/// <summary>
		/// Gets a <see cref="ReadOnlySetting{T}"/> indicating temperature
		/// stability state of the camera's sensor.
		/// </summary>
		public ReadOnlySetting<SensorTemperatureStatus> Status
		{
			get { return this.status; }
		}

		/// <summary>
		/// Specifies if the camera's cooling fan is disabled when set,
		/// otherwise enabled.
		/// </summary>
		public CollectionSetting<bool> DisableCoolingFan
		{
			get { return this.disableCoolingFan; }
		}

		/// <summary>
		/// Gets a <see cref="ReadOnlySetting{T}"/> indicating cooling fan
		/// status of the camera's sensor.
		/// </summary>
		public ReadOnlySetting<CoolingFanStatus> CoolingFanStatus
		{
			get { return this.coolingFanStatus; }
		}

		/// <summary>
		/// Gets a <see cref="CollectionSetting{T}"/> indicating if the
		/// camera's sensor window heater is enabled.
		/// </summary>
		public CollectionSetting<bool> EnableSensorWindowHeater
		{
			get { return this.enableSensorWindowHeater; }
		}

		/// <summary>
		/// Gets a <see cref="ReadOnlySetting{T}"/> indicating the status of
		/// the camera's vacuum. A poor vacuum can cause non-trivial and
		/// irreversible performance loss.
		/// </summary>
		public ReadOnlySetting<VacuumStatus> VacuumStatus
		{
			get { return this.vacuumStatus; }
		}
	}
}
