namespace TorleTo.SpectralDevices
{
    using System;

    internal class Tag
    {
        public Tag(string model, string serial, string port, int enumeratedIndex)
        {
            ModelName = model;
            SerialNumber = serial;
            PortName = port;
            MonoEnum = enumeratedIndex;
        }

        /// <summary>
        /// Values are inserted without XML escaping, so a model, serial or port holding '&lt;' or
        /// '&amp;' yields XML that will not parse.
        /// </summary>
        public string ToXml()
        {
            var s = "<ModelName>{0}</ModelName>"; 
            s += "<SerialNumber>{1}</SerialNumber>";
            s += "<PortName>{2}</PortName>";
            // This element name is lower-case; readers must match it exactly.
            s += "<monoEnum>{3}</monoEnum>";
            return String.Format(s, ModelName, SerialNumber, PortName, MonoEnum.ToString());
        }

        /// <summary>
        /// This is the model name.
        /// </summary>
        public string ModelName { get; set; }

        /// <summary>
        /// This is the serial number of the spectral devices.
        /// </summary>
        public string SerialNumber { get; private set; }

        /// <summary>
        /// This is the port this spectral devices is connected to.
        /// </summary>
        public string PortName { get; set;}

        /// <summary>
        /// This is one way for users to identify the devices.
        /// </summary>
        public Int32 MonoEnum { get; set; }

    }
}
