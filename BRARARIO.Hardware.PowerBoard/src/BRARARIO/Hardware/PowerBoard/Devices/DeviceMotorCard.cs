/*
 * Represents a motor control card whose Motors list is built by Readout. Unlike the other card
 * types, the constructor that takes a DeviceBase does not call Readout, so Motors stays null until
 * Readout runs. Readout asks the card for its motor count and probes each zero-based channel with
 * a plain Motor to learn its type. It then adds an object of the matching class with its
 * parameters read, loads file settings for every entry and finally sets lock availability from the
 * first motor.
 */
using BRARARIO.Hardware.PowerBoard.Classes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BRARARIO.Hardware.PowerBoard.Devices
{
    public class DeviceMotorCard : DeviceBase
    {
        public DeviceMotorCard()
        {
            
        }
        public DeviceMotorCard(string id)
        {
            ID = id;
        }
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
        public List<Motor> Motors { get; set; }

        public override bool Readout()
        {
            try
            {
                // A new list is assigned instead of clearing the old one, so a list taken from
                // Motors before this call keeps its former entries.
                Motors = new List<Motor>();

                // get number of motors
                int numMotors = 6;
                try
                {
                    // Six is used when the count query throws or its reply is not an integer.
                    numMotors = Int32.Parse(SendAndReceive("?nummotors"));
                }
                catch (Exception)
                {
                    numMotors = 6;
                }

                // Read Motor parameters
                for (int i = 0; i < numMotors; i++)
                {
                    // This probe only serves to query the type; the object added to the list is a
                    // new instance of the matching class, built with the same index.
                    Motor m = new Motor(this,i);
                    switch (m.GetMotorType())
                    {
                        case MotorType.AlignX:
                        case MotorType.AlignY:
                            MotorAlignment ma = new MotorAlignment(this, i);
                            ma.ReadParameters();
                            Motors.Add(ma);
                            break;
                        case MotorType.Linearstage:
                            MotorLinearStage ml = new MotorLinearStage(this, i);
                            ml.ReadParameters();
                            Motors.Add(ml);
                            break;
                        case MotorType.Polarizer:
                            MotorPolarizer mp = new MotorPolarizer(this, i);
                            mp.ReadParameters();
                            Motors.Add(mp);
                            break;
                        case MotorType.Rotarystage:
                            MotorRotaryStage mr = new MotorRotaryStage(this, i);
                            mr.ReadParameters();
                            Motors.Add(mr);
                            break;
                        case MotorType.ND_Filterwheel:
                            MotorFilterwheel mf = new MotorFilterwheel(this, i);
                            mf.ReadParameters();
                            Motors.Add(mf);
                            break;
                        case MotorType.ND_Linear1:
                        case MotorType.ND_Linear2:
                            MotorND_Linear mNDL = new MotorND_Linear(this, i);
                            mNDL.ReadParameters();
                            Motors.Add(mNDL);
                            break;
                        // MotorType.Disabled, which GetMotorType returns when its query fails,
                        // also lands here, so such channels stay in the list as plain Motor
                        // objects.
                        default:
                            m.ReadParameters();
                            Motors.Add(m);
                            break;
                    }
                }
                // Load the settings of Motors from file, if any
                foreach (Motor m in Motors)
                {
                    // The base Motor version returns false without reading anything, so only
                    // overriding classes such as MotorAlignment get file settings here.
                    m.LoadSettingsFromFile();
                }

                // Check if lock feature is available
                IsLockFeatureAvailable = Motors[0].GetLockID() != -1;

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
