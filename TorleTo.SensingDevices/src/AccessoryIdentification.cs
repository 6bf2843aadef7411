namespace TorleTo.SensingDevices
{
    using System;

    using TorleTo.Interop.PI;
    using TorleTo.SupportServices.Threading;   

    /// <summary>
    /// Identification for Device Accessory.
    /// </summary>
    public class AccessoryIdentification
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
        /// Gets the serial number.
        /// </summary>
        public string SerialNumber { get; private set; }

        /// <summary>
        /// Gets the camera identification as a <see cref="AccessoryIDStruct"/>.
        /// </summary>       
        /// <value>
        /// A <see cref="AccessoryIDStruct"/> representing  Device
        /// identification.
        /// </value>
        /// <remarks>
        /// Intended to be used by users of this library with text boxes so the 
        /// reference to InteropCamera does not have to be at UI level i.e.
        /// TextBox.Text = Device.CameraIDStruc.model;
        /// From the C# code - the first value of the member is zero.
        /// </remarks>
        internal AccessoryIDStruct AccessoryId { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="AccessoryIdentification" /> class.
        /// </summary>
        /// <param name="accessoryID">
        /// The input camera identifier.
        /// </param>
        /// <param name="threadDispatcher">
        /// The thread dispatcher.
        /// </param>
        internal AccessoryIdentification(AccessoryIDStruct accessoryID, SynchronizingDispatcher threadDispatcher)
        {
            // The raw struct is kept so that equality compares the driver values rather than the
            // display names.
            this.AccessoryId = accessoryID;
            this.Model = NativeMethods.ModelToName(this.AccessoryId.model);
            this.ComputerInterface = NativeMethods.ComputerInterfaceToName(this.AccessoryId.computerInterface);
            this.SerialNumber = this.AccessoryId.serialNumber;
        }


        /// <summary>
        /// This is done rather than overriding Object.Equals(Object) because .Net's 
        /// generic types will call the Object.Equals(Object) method instead of using 
        /// the BReakoutComponent.Equals(Object) method. This method is used as the
        /// .Net generic types' Equals calls.
        /// </summary>
        /// <param name="comparisonID">
        /// object of type AccessoryIdentification.
        /// </param>
        /// <returns>
        /// True - devices agree on model, serial number and computer interface.
        /// </returns>
        public bool EqualsIdentification(AccessoryIdentification comparisonID)
        {
            // Accessories carry no sensor name, so only model, serial number and interface decide
            // equality. A null argument throws.
            if (this.AccessoryId.model == comparisonID.AccessoryId.model &&
                this.AccessoryId.serialNumber == comparisonID.AccessoryId.serialNumber &&
                this.AccessoryId.computerInterface == comparisonID.AccessoryId.computerInterface)
            {
                return true;
            }

            return false;
        }
    }
}
