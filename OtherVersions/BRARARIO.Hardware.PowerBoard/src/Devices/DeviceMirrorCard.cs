/*
 * Models a mirror card whose mirror count is read from the device, with four as the fallback when
 * the query fails. Readout rebuilds Mirrors with IDs starting at 1 and loads each mirror's
 * settings. It then sets IsLockFeatureAvailable from the first mirror's lock query.
 */
using BRARARIO.Hardware.PowerBoard.Classes;
using System;
using System.Collections.Generic;

namespace BRARARIO.Hardware.PowerBoard.Devices
{
    public class DeviceMirrorCard : DeviceBase
    {
        public List<Mirror> Mirrors = new List<Mirror>();

        public DeviceMirrorCard() { }
        public DeviceMirrorCard(string id) { ID = id; }
        /// <summary>
        /// Copies the connection and identity fields, tags the card as mirror control and runs
        /// Readout right away.
        /// </summary>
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
                int nummirrors = 4;
                try
                {
                    string replayString = SendAndReceive("?nummirrors", 1000, 0);
                    // A timeout, a reply that is not a number or any other exception leaves the
                    // count at 4.
                    nummirrors = int.Parse(replayString);
                }
                catch (Exception)
                {
                    nummirrors = 4;
                }
                for (int no = 0; no < nummirrors; no++)
                {
                    Mirror mirror = new Mirror(this, no + 1);
                    mirror.LoadSettingsFromFile();
                    Mirrors.Add(mirror);
                }
                // A count of zero or less leaves Mirrors empty, so reading the first element
                // throws and Readout logs the error and returns false.
                IsLockFeatureAvailable = (Mirrors[0].GetLockID() == -1) ? false : true;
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
