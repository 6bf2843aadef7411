/*
 * Represents an output card with four outputs numbered 1 to 4. The constructor that takes a
 * DeviceBase copies a found device's connection and identity and runs Readout. Readout rebuilds
 * Outputs, queries each output in turn and then sets the lock flag from the first output's
 * GetLockID reply. SwitchAllOff sends a single command that covers the whole card.
 */
using BRARARIO.Hardware.PowerBoard.Classes;
using System;
using System.Collections.Generic;

namespace BRARARIO.Hardware.PowerBoard.Devices
{
    // ----------------------------------------
    /// <summary>
    /// Class of a PowerBoard Output Card 
    /// </summary>
    public class DeviceOutputCard : DeviceBase
    {
        /// <summary>
        /// Liste der Outputs auf dem Device
        /// </summary>
        public List<Output> Outputs
        {
            get; set;
        } = new List<Output>() { };

        /// <summary>
        /// Constructs a DeviceOutputCard object
        /// </summary>
        public DeviceOutputCard()
        {

        }

        /// <summary>
        /// Constructs a DeviceOutputCard object
        /// </summary>
        public DeviceOutputCard(string id)
        {
            ID = id;

        }

        /// <summary>
        /// Constructs a DeviceOutputCard object
        /// </summary>
        public DeviceOutputCard(DeviceBase devBase)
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
            DeviceType = eDeviceTypes.OutputControl;
            UseComPort = devBase.UseComPort;
            Readout();
        }
        #region BasicFunctions

        /// <summary>
        /// Liest die Eigenschaften eines Outputboards aus
        /// </summary>
        /// <returns></returns>
        public override bool Readout()
        {
            try
            {
                // Clearing keeps the same list instance, so callers that hold a reference to
                // Outputs see the rebuilt contents.
                Outputs.Clear();

                const int outputs = 4;
                for (int i = 0; i < outputs; i++)
                {
                    Output output = new Output(this, i + 1);
                    // The values returned by these calls are not stored here. An exception from
                    // any of them ends the loop, and Readout then logs and returns false, keeping
                    // only the outputs added so far.
                    output.GetCompleteID();
                    output.GetName();
                    output.GetType();
                    Outputs.Add(output);
                }
                // Check if lock feature is available
                IsLockFeatureAvailable = Outputs[0].GetLockID() != -1;

                return true;
            }
            catch (Exception ex)
            {
                Logfile.AddString(ID + " - PowerBoard.DeviceOutputCard.Readout(): " + ex.Message);
                return false;
            }
        }
        public bool SwitchAllOff()
        {
            try
            {
                // The reply is not checked: true is returned whenever the exchange completes
                // without an exception, and false after logging when it throws.
                string res = SendAndReceive("alloff", 2000, 500);
                return true;
            }
            catch (Exception ex)
            {
                Logfile.AddString(ID + " - PowerBoard.DeviceOutputCard.Close(): " + ex.Message);
                return false;
            }
        }

        #endregion
    }
}
