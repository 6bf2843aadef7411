/*
 * Models an output card with four outputs numbered from 1, plus one command that switches all
 * outputs off at once. The copy constructor runs Readout, which rebuilds Outputs. Readout then
 * sets IsLockFeatureAvailable from the first output's lock query.
 */
using BRARARIO.Hardware.PowerBoard.Classes;
using System;
using System.Collections.Generic;

namespace BRARARIO.Hardware.PowerBoard.Devices
{
    public class DeviceOutputCard : DeviceBase
    {
        /// <summary>
        /// Starts as an empty list, so Readout can clear it even on the first call.
        /// </summary>
        public List<Output> Outputs { get; set; } = new List<Output>();
        public DeviceOutputCard() { }
        public DeviceOutputCard(string id) { ID = id; }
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

        public override bool Readout()
        {
            try
            {
                Outputs.Clear();
                // The count is fixed at four, and output numbers start at 1.
                int countOutputs = 4;
                for (int no = 0; no < countOutputs; no++)
                {
                    Output output = new Output(this, no + 1);
                    output.GetCompleteID();
                    output.GetName();
                    output.GetType();
                    Outputs.Add(output);
                }
                // -1 means the lock feature is not available. Any exception is logged and Readout
                // returns false.
                IsLockFeatureAvailable = (Outputs[0].GetLockID() == -1) ? false : true;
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
                // The reply is not checked, so the method returns true whenever SendAndReceive
                // finishes without an exception.
                string answer = SendAndReceive("alloff", 2000, 500);
                return true;
            }
            catch (Exception ex)
            {
                Logfile.AddString(ID + " - PowerBoard.DeviceOutputCard.Close(): " + ex.Message);
                return false;
            }
        }
    }
}
