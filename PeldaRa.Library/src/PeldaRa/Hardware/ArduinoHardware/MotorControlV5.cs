/*
 * A motor controller variant whose six motors are MotorV5 instances indexed 0 to 5, replacing
 * whatever list the base constructor built. XML output nests each motor's element inside the
 * controller element after the identity attributes, and reading restores the motors in the same
 * order. GetNumMotors asks the firmware how many motors are attached.
 */
using System;
using System.Xml;
using static PeldaRa.Library.Global;


namespace PeldaRa.Hardware.ArduinoHardware
    {
    public class MotorControlV5 : MotorControl
        {
        /// <summary>
        /// Constructor
        /// </summary>
        public MotorControlV5()
            {
            // Clearing first leaves the list holding exactly these six motors, each given this
            // controller and its index.
            motors.Clear();
            motors.Add(new MotorV5(this, 0));
            motors.Add(new MotorV5(this, 1));
            motors.Add(new MotorV5(this, 2));
            motors.Add(new MotorV5(this, 3));
            motors.Add(new MotorV5(this, 4));
            motors.Add(new MotorV5(this, 5));
            }

        /// <summary>
        /// Write hardware to a xml file
        /// </summary>
        /// <param name="xmlOut"></param>
        public override void WriteXml(XmlTextWriter xmlOut)
            {
            xmlOut.WriteStartElement("ArduinoHardware");
            xmlOut.WriteAttributeString("GUID", this.GUID.ToString());
            xmlOut.WriteAttributeString("Model", this.Model);
            xmlOut.WriteAttributeString("ComPort", this.ComPort);
            xmlOut.WriteAttributeString("BaudRate", this.BaudRate.ToString());
            xmlOut.WriteAttributeString("Serialnumber", this.Serialnumber);
            xmlOut.WriteAttributeString("Version", this.Version);

            // This order must match ReadXml below, which reads motors 0 to 5 in the same sequence.
            this.motors[0].WriteXml(xmlOut);
            this.motors[1].WriteXml(xmlOut);
            this.motors[2].WriteXml(xmlOut);
            this.motors[3].WriteXml(xmlOut);
            this.motors[4].WriteXml(xmlOut);
            this.motors[5].WriteXml(xmlOut);

            xmlOut.WriteEndElement();
            }

        /// <summary>
        /// Read hardware from a xml file
        /// </summary>
        /// <param name="xmlIn"></param>
        public override void ReadXml(XmlTextReader xmlIn)
            {
            base.ReadXml(xmlIn);

            this.motors[0].ReadXml(xmlIn);
            this.motors[1].ReadXml(xmlIn);
            this.motors[2].ReadXml(xmlIn);
            this.motors[3].ReadXml(xmlIn);
            this.motors[4].ReadXml(xmlIn);
            this.motors[5].ReadXml(xmlIn);
            }

        /// <summary>
        /// Get the number of attached motors
        /// </summary>
        /// <returns></returns>
        public int GetNumMotors()
            {
            try
                {
                // Any failure, such as a timeout or a reply that is not a number, returns 0, so 0
                // also stands for a count that could not be read.
                string result = this.Port.Command("?nummotors", "\r", 1000, 0);
                return int.Parse(result);
                }
            catch (Exception)
                {
                return 0;
                }
            }
        }
    }
