namespace TorleTo.SensingDevices
{
    /// <summary>A range of camera registers to protect or log, with the access it is checked for.</summary>
    public class CameraDeviceRegisterRange
    {
        public CameraDeviceRegisterRange(RegisterAccess access, uint startAddress, uint endAddress, uint valueForRead = 0)
        {
            Access = access;
            StartAddress = startAddress;
            EndAddress = endAddress;
            ValueForRead = valueForRead;
        }

        public RegisterAccess Access { get; private set; }

        public uint StartAddress { get; private set; }

        public uint EndAddress { get; private set; }

        /// <summary>The value expected when a register in the range is read.</summary>
        public uint ValueForRead { get; private set; }
    }
}
