/*
 * Keeps four Motor objects, created with indices 0 to 3, and saves them with the board's identity
 * into a single "ArduinoHardware" XML element. WriteXml writes the attributes and then each
 * motor's own XML in index order. ReadXml lets the base class read the attributes and then has
 * each motor read in the same order, so the two methods must stay in step.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Xml;
using System.Windows;

namespace PeldaRa.Hardware.ArduinoHardware
{
    public class MotorControl : ArduinoHardware
    {
        public List<Motor> motors = new List<Motor>();

        public MotorControl()
        {
            motors.Add(new Motor(this, 0));
            motors.Add(new Motor(this, 1));
            motors.Add(new Motor(this, 2));
            motors.Add(new Motor(this, 3));
        }

        public override void WriteXml(XmlTextWriter xmlOut)
        {
            xmlOut.WriteStartElement("ArduinoHardware");
            xmlOut.WriteAttributeString("GUID", GUID.ToString());
            xmlOut.WriteAttributeString("Model", Model);
            xmlOut.WriteAttributeString("ComPort", ComPort);
            xmlOut.WriteAttributeString("Serialnumber", Serialnumber);
            xmlOut.WriteAttributeString("Version", Version);

            // Motors are written in fixed order 0 to 3; ReadXml consumes them in this same order.
            motors[0].WriteXml(xmlOut);
            motors[1].WriteXml(xmlOut);
            motors[2].WriteXml(xmlOut);
            motors[3].WriteXml(xmlOut);
            xmlOut.WriteEndElement();
        }

        public override void ReadXml(XmlTextReader xmlIn)
        {
            base.ReadXml(xmlIn);
            motors[0].ReadXml(xmlIn);
            motors[1].ReadXml(xmlIn);
            motors[2].ReadXml(xmlIn);
            motors[3].ReadXml(xmlIn);
        }
    }
}
