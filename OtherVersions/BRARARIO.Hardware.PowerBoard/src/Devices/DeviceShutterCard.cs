/*
 * Represents a shutter card with four shutters numbered 1 to 4. The constructor that takes a
 * DeviceBase copies a found device's connection and identity and runs Readout. Readout adds the
 * shutters to the list and sets the lock flag from the first shutter's GetLockID reply.
 */
using System;
using System.Collections.Generic;

namespace BRARARIO.Hardware.PowerBoard.Devices
{
    public class DeviceShutterCard : DeviceBase
    {
        public List<Shutter> Shutters = new List<Shutter>();

        public DeviceShutterCard()
        {
        }
        public DeviceShutterCard(string id)
        {
            ID = id;
        }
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

            // The result of Readout is discarded here, so a failure shows up only in the log.
            Readout();
        }
        public override bool Readout()
        {
            try
            {
                // The device supports only 4 shutters
                const int numberOfShutters = 4;
                for (int i = 0; i < numberOfShutters; i++)
                {
                    // Shutter numbers start at 1, while the loop index starts at 0.
                    Shutters.Add(new Shutter(this, i + 1));
                }
                // Check if lock feature is available
                IsLockFeatureAvailable = Shutters[0].GetLockID() != -1;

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
