/*
 * A FilterWheel3 motor's settings are written as XML inside an ArduinoHardware element, then read
 * into a new Motor built with the same null and 0 arguments. Its type, filter strings, shutter
 * string, first filter offset and second path name must come back.
 */
using System.IO;
using System.Xml;
using PeldaRa.Hardware.ArduinoHardware;
using Xunit;

namespace PeldaRa.Tests.Core.Hardware
{
    /// <summary>
    /// A controller motor's settings in the hardware file (Motor.WriteXml and ReadXml).
    /// </summary>
    public class MotorSettingsTests
    {
        [Fact]
        public void FilterWheel3SettingsAreReadBack()
        {
            Motor motor = new Motor(null, 0) { Type = eMotorType.FilterWheel3, UsedShutterForInfinite = "A12;6", FilterOffset1 = 12, FilterPath2Name = "side" };
            motor.Filter1Strings[2] = "0.3";

            StringWriter text = new StringWriter();
            XmlTextWriter xmlOut = new XmlTextWriter(text);
            xmlOut.WriteStartElement("ArduinoHardware");
            motor.WriteXml(xmlOut);
            xmlOut.WriteEndElement();
            xmlOut.Flush();

            XmlTextReader xmlIn = new XmlTextReader(new StringReader(text.ToString()));
            // MoveToContent leaves the reader on the ArduinoHardware wrapper, so ReadXml is handed
            // the reader there rather than on the motor's own element.
            xmlIn.MoveToContent();
            Motor read = new Motor(null, 0);
            read.ReadXml(xmlIn);

            Assert.Equal(eMotorType.FilterWheel3, read.Type);
            // The whole Filter1Strings array is compared, though only index 2 was changed.
            Assert.Equal(motor.Filter1Strings, read.Filter1Strings);
            Assert.Equal("A12;6", read.UsedShutterForInfinite);
            Assert.Equal(12, read.FilterOffset1);
            Assert.Equal("side", read.FilterPath2Name);
        }
    }
}
