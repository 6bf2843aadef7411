/*
 * Models a mirror control card. The constructor that takes a DeviceBase copies the connection and
 * identity of an already found device, marks it as a mirror card and runs Readout. Readout asks
 * the card how many mirrors it has and builds one Mirror per channel, numbered from 1, each
 * loading its settings from its own file. It then sets the lock flag from the first mirror's
 * GetLockID reply.
 */
using System;
using System.Collections.Generic;

namespace BRARARIO.Hardware.PowerBoard.Devices
{
    public class DeviceMirrorCard : DeviceBase
    {
        public List<Mirror> Mirrors = new List<Mirror>();

        public DeviceMirrorCard()
        {
            
        }

        public DeviceMirrorCard(string id)
        {
            ID = id;
        }

        public DeviceMirrorCard(DeviceBase devBase)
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
            DeviceType = eDeviceTypes.MirrorControl;

            Readout();
        }

        public override bool Readout()
        {
            try
            {
                Mirrors.Clear();

                // Readout the number of mirrors
                int mirrors = 4;
                try
                {
                    // Any exception here, from the exchange or from Int32.Parse, is caught and the
                    // count stays at four. A reported count of 0 leaves the list empty, so
                    // Mirrors[0] below throws and Readout logs and returns false.
                    mirrors = Int32.Parse(SendAndReceive("?nummirrors"));
                }
                catch (Exception)
                {
                    mirrors = 4;
                }

                // Read the mirror setups
                for (int i = 0; i < mirrors; i++)
                {
                    Mirror m = new Mirror(this, i + 1);
                    m.LoadSettingsFromFile();
                    Mirrors.Add(m);
                }
                // Check if lock feature is available
                IsLockFeatureAvailable = Mirrors[0].GetLockID() != -1;

                return true;
            }
            catch (Exception ex)
            {
                Logfile.AddString(ID + " - PowerBoard.DeviceMirrorCard.Readout(): " + ex.Message);
                return false;
            }
        }
    }
}
