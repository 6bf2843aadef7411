/*
 * Models a shutter card as four shutters numbered 1 to 4, using the connection and identity fields
 * of DeviceBase. Readout rebuilds the list and loads each shutter's saved settings and name. It
 * then asks the first shutter for its lock ID to set IsLockFeatureAvailable.
 */
using BRARARIO.Hardware.PowerBoard.Classes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BRARARIO.Hardware.PowerBoard.Devices
{
    public class DeviceShutterCard : DeviceBase
    {
        public List<Shutter> Shutters = new List<Shutter>();
        public DeviceShutterCard() { }
        public DeviceShutterCard(string id) { ID = id; }
        /// <summary>
        /// Copies the connection and identity fields from a device that has already been detected
        /// and tags it as a shutter control. Readout is not called here, so Shutters stays empty
        /// until Readout runs.
        /// </summary>
        public DeviceShutterCard(DeviceBase devBase)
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
            DeviceType = eDeviceTypes.ShutterControl;
        }

        public bool CheckIfLockFeatureIsAvailable()
        {
            // First throws on an empty list, so this must run after Readout has filled Shutters.
            // Inside Readout the exception is caught and Readout returns false. A lock ID of -1
            // means the lock feature is not available.
            int state = Shutters.First().GetLockID();
            IsLockFeatureAvailable = (state == -1) ? false : true;
            return IsLockFeatureAvailable;
        }
        public override bool Readout()
        {
            try
            {
                Shutters.Clear();
                // The count is fixed at four, and shutter numbers start at 1, not 0.
                int countShutters = 4;
                for (int no = 0; no < countShutters; no++)
                {
                    Shutter shutter = new Shutter(this, no + 1);
                    shutter.LoadSettingsFromFile();
                    shutter.Name = shutter.GetName();
                    Shutters.Add(shutter);
                }
                CheckIfLockFeatureIsAvailable();
                return true;
            }
            catch (Exception ex)
            {
                Logfile.AddString(ID + " - PowerBoard.DeviceShutterCard.Readout(): " + ex.Message);
                return false;
            }
        }
    }
}
