/*
 * Builds the motor list of a motor card. The motor count is read from the device, with six as the
 * fallback. Each index is first probed with a plain Motor to read its type, and known types are
 * replaced by a specialised Motor subclass for the same index. Each motor reads its parameters,
 * and saved settings are loaded for every motor only after the whole list exists. The first
 * motor's lock query then sets IsLockFeatureAvailable.
 */
using BRARARIO.Hardware.PowerBoard.Classes;
using System;
using System.Collections.Generic;

namespace BRARARIO.Hardware.PowerBoard.Devices
{
    public class DeviceMotorCard : DeviceBase
    {
        public DeviceMotorCard() { }
        public DeviceMotorCard(string id) { ID = id; }
        /// <summary>
        /// Unlike the mirror and output cards, this constructor does not call Readout, so Motors
        /// stays null until Readout runs.
        /// </summary>
        public DeviceMotorCard(DeviceBase devBase)
        {
            parentBoard = devBase.parentBoard;
            UseComPort = devBase.UseComPort;
            serialPort = devBase.serialPort;
            isOpen = devBase.isOpen;
            ID = devBase.ID;
            Info = devBase.Info;
            Serialnumber = devBase.Serialnumber;
            Model = devBase.Model;
            Version = devBase.Version;
            DeviceType = eDeviceTypes.MotorControl;
        }

        /// <summary>
        /// Null until Readout assigns a new list. Each Readout replaces the list instead of
        /// clearing it.
        /// </summary>
        public List<Motor> Motors { get; set; }
        public override bool Readout()
        {
            try
            {
                Motors = new List<Motor>();
                int nummotors = 6;
                try
                {
                    string n = SendAndReceive("?nummotors", 1000, 0);
                    // Any failure to get or parse the count falls back to 6.
                    nummotors = int.Parse(n);
                }
                catch (Exception)
                {
                    nummotors = 6;
                }
                for (int no = 0; no < nummotors; no++)
                {
                    // Motors are numbered from 0, while mirrors, shutters and outputs start at 1.
                    // This probe instance is kept only when the type falls to the default case.
                    Motor motor = new Motor(this, no);
                    switch (motor.GetMotorType())
                    {
                        // Both alignment axis types get a MotorAlignment for this index.
                        case MotorType.AlignX:
                        case MotorType.AlignY:
                            MotorAlignment alignMotor = new MotorAlignment(this, no);
                            alignMotor.ReadParameters();
                            Motors.Add(alignMotor);
                            break;
                        case MotorType.Linearstage:
                            MotorLinearStage linMotor = new MotorLinearStage(this, no);
                            linMotor.ReadParameters();
                            Motors.Add(linMotor);
                            break;
                        case MotorType.Polarizer:
                            MotorPolarizer polMotor = new MotorPolarizer(this, no);
                            polMotor.ReadParameters();
                            Motors.Add(polMotor);
                            break;
                        case MotorType.Rotarystage:
                            MotorRotaryStage rotMotor = new MotorRotaryStage(this, no);
                            rotMotor.ReadParameters();
                            Motors.Add(rotMotor);
                            break;
                        case MotorType.ND_Filterwheel:
                            MotorFilterwheel ndMotor = new MotorFilterwheel(this, no);
                            ndMotor.ReadParameters();
                            Motors.Add(ndMotor);
                            break;
                        // Both ND linear types map to MotorND_Linear.
                        case MotorType.ND_Linear1:
                        case MotorType.ND_Linear2:
                            MotorND_Linear ndLinMotor = new MotorND_Linear(this, no);
                            ndLinMotor.ReadParameters();
                            Motors.Add(ndLinMotor);
                            break;
                        default:
                            // Unlisted types keep the probe instance and read their parameters on
                            // it.
                            motor.ReadParameters();
                            Motors.Add(motor);
                            break;
                    }
                }
                foreach (var motor in Motors)
                {
                    // Settings load only after every motor has been created and has read its
                    // parameters.
                    motor.LoadSettingsFromFile();
                }
                // With zero motors this index throws, and Readout logs the error and returns
                // false.
                IsLockFeatureAvailable = (Motors[0].GetLockID() == -1) ? false : true;
                return true;
            }
            catch (Exception ex)
            {
                Logfile.AddString(ID + " - PowerBoard.DeviceMotorCardV6.Readout(): " + ex.Message);
                return false;
            }
        }
    }
}
