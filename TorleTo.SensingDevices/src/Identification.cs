namespace TorleTo.SensingDevices
{
    using System;

    using TorleTo.Interop.PI;
    using TorleTo.SupportServices.Threading;

    /// <summary>
    /// Camera Identification.
    /// </summary>
    public class Identification
    {
        /// <summary>
        /// Gets the  Model.
        /// </summary>
        public string Model { get; private set; }

        /// <summary>
        /// Gets the computer  interface.
        /// </summary>
        public string ComputerInterface { get; private set; }

        /// <summary>
        /// Gets the  sensor name.
        /// </summary>
        public string SensorName { get; private set; }

        /// <summary>
        /// Gets the serial number.
        /// </summary>
        public string SerialNumber { get; private set; }

        /// <summary>
        /// Gets the camera identification as a <see cref="DeviceIdStruct"/>.
        /// </summary>       
        /// <value>
        /// A <see cref="DeviceIdStruct"/> representing  Device
        /// identification.
        /// </value>
        /// <remarks>
        /// Intended to be used by users of this library with text boxes so the 
        /// reference to InteropCamera does not have to be at UI level i.e.
        /// TextBox.Text = Device.CameraIDStruc.model;
        /// From the C# code - the first value of the member is zero.
        /// </remarks>
        internal DeviceIdStruct CameraIDStruc { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="Identification" /> class.
        /// </summary>
        /// <param name="cameraID">
        /// The input camera identifier.
        /// </param>
        /// <param name="threadDispatcher">
        /// The thread dispatcher.
        /// </param>
        internal Identification(DeviceIdStruct cameraID, SynchronizingDispatcher threadDispatcher)
        {
            // The raw struct is kept so that EqualsIdentification can compare the driver values
            // rather than the display strings.
            this.CameraIDStruc = cameraID;
            // Model and interface are turned into names once, here; the strings stay fixed for the
            // life of the object.
            this.Model = NativeMethods.ModelToName(cameraID.model);
            this.ComputerInterface = NativeMethods.ComputerInterfaceToName(cameraID.ComputerInterface);
            this.SensorName = cameraID.sensorName;
            this.SerialNumber = cameraID.serialNumber;
        }


        /// <summary>
        /// This is done rather than overriding Object.Equals(Object) because .Net's 
        /// generic types will call the Object.Equals(Object) method instead of using 
        /// the BReakoutComponent.Equals(Object) method. This method is used as the
        /// .Net generic types' Equals calls.
        /// </summary>
        /// <param name="comparisonID">
        /// object of type Identification.
        /// </param>
        /// <returns>
        /// True - devices agree on model, sensor type, serial number and computer interface.
        /// </returns>
        public bool EqualsIdentification(Identification comparisonID)
        {
            // Only these four fields decide equality. A null comparisonID throws a
            // NullReferenceException rather than returning false.
            if (this.CameraIDStruc.model == comparisonID.CameraIDStruc.model &&
                this.CameraIDStruc.sensorName == comparisonID.CameraIDStruc.sensorName &&
                this.CameraIDStruc.serialNumber == comparisonID.CameraIDStruc.serialNumber &&
                this.CameraIDStruc.ComputerInterface == comparisonID.CameraIDStruc.ComputerInterface)
            {
                return true;
            }

            return false;
        }
    }
}
