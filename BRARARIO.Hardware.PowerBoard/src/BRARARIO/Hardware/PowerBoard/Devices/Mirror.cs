/*
 * Drives one mirror channel of a DeviceMirrorCard with text commands of the form m{ID}, sent
 * through the parent card; ID is the 1-based channel number the card assigns. Settings are stored
 * per mirror in a file whose name comes from the card and mirror IDs. InvertOutput from those
 * settings is applied both when reading and when setting the position, so callers see the logical
 * state. Lock and Unlock check the card's lock flag, which the card's Readout sets from GetLockID;
 * GetLockID checks the board's flag instead, so it can run before the card flag is known.
 */
using BRARARIO.Hardware.PowerBoard.Classes;
using System;
using System.Linq;

namespace BRARARIO.Hardware.PowerBoard.Devices
{
    /// <summary>
    /// Class of a PowerBoard Mirror
    /// </summary>
    public class Mirror
    {
        #region Variable

        public int ID;
        public DeviceMirrorCard ParentDevice;
        public MirrorSettings Settings = new MirrorSettings();
        public string LastErrorMessage = "";

        #endregion

        // ----------------------------------------
        //  Constructor
        // ----------------------------------------

        #region Constructor

        public Mirror(DeviceMirrorCard parentDevice, int mirrorID)
        {
            ID = mirrorID;
            ParentDevice = parentDevice;
        }

        #endregion

        public string GetCompleteID()
        {
            // For card ID "3" and mirror 2 this gives "dev3;mirror2".
            return $"dev{ParentDevice.ID};mirror{ID}";
        }
        internal string GetSettingsFilename()
        {
            // For example, "dev3;mirror2" becomes "dev3_mirror2.settings".
            return GetCompleteID().Replace(";","_")+".settings";
        }
        public bool WriteSettingsToFile()
        {
            return Board.WriteSettingsToFile(GetSettingsFilename(), Settings);
        }
        public bool LoadSettingsFromFile()
        {
            // When the board loader returns null, defaults are put in place so Settings is never
            // left null, and false reports that nothing was loaded.
            Settings = Board.LoadSettingsFromFile<MirrorSettings>(GetSettingsFilename());
            if (Settings == null)
            {
                Settings = new MirrorSettings();
                return false;
            }
            else return true;
        }

        public eMirrorState GetPosition()
        {
            try
            {
                string result = ParentDevice.SendAndReceive($"m{ID} ?", 3000);
                // The value after '=' decides the state: "1" means Open and "0" means Close. Any
                // other value, or a reply without '=', ends in the catch block and returns
                // eMirrorState.None.
                string[] parts = result.Split('=');
                eMirrorState state = eMirrorState.None;
                if (parts[1] == "1") state = eMirrorState.Open;
                else if (parts[1] == "0") state = eMirrorState.Close;
                else throw new Exception("reading error");

                // Invert output 
                if (Settings.InvertOutput)

                {
                    // Inversion swaps the states whose numeric values are 0 and 1.
                    state = (eMirrorState)((int)state == 0 ? 1 : 0);
                }

                return state;
            }
            catch (Exception ex)
            {
                Logfile.AddString("PowerBoard.MirrorV6.GetPosition(): " + ex.Message);
                return eMirrorState.None;
            }
        }
        public bool SetPosition(eMirrorState position)
        {
            try
            {
                // invert output 
                if (Settings.InvertOutput)
                {
                    position = (eMirrorState)((int)position == 0 ? 1 : 0);
                }

                // Setup the command
                string command = ((int)position == 0) ? "1" : "0";

                // After any inversion, the numeric value 0 sends "1" and every other value sends
                // "0". The reply is not checked, so true only means the exchange did not throw.
                string result = ParentDevice.SendAndReceive($"m{ID} {command}", 4000);
                return true;
            }
            catch (Exception ex)
            {
                Logfile.AddString("PowerBoard.MirrorV6.GetPosition(): " + ex.Message);
                return false;
            }
        }
        public eLockResult Lock()
        {
            try
            {
                LastErrorMessage = "";
                if (!ParentDevice.IsLockFeatureAvailable) return eLockResult.NotImplemented;

                string result = ParentDevice.SendAndReceive($"m{ID}.lock {ParentDevice.parentBoard.LockByte}", 3000);
                // A reply containing neither "ok" nor "failed" throws, so it is reported as
                // NotImplemented with its message kept in LastErrorMessage.
                if (result.ToLower().Contains("ok")) return eLockResult.OK;
                if (result.ToLower().Contains("failed")) return eLockResult.Failed;

                throw new Exception("not implemented");
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                Logfile.AddString("PowerBoard.MirrorV6.Lock(): " + ex.Message);
                return eLockResult.NotImplemented;
            }
        }
        public eLockResult Unlock()
        {
            try
            {
                LastErrorMessage = "";
                if (!ParentDevice.IsLockFeatureAvailable) return eLockResult.NotImplemented;

                string result = ParentDevice.SendAndReceive($"m{ID}.unlock {ParentDevice.parentBoard.LockByte}", 3000);
                if (result.ToLower().Contains("ok")) return eLockResult.OK;
                if (result.ToLower().Contains("failed")) return eLockResult.Failed;

                throw new Exception("not implemented");
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                Logfile.AddString("PowerBoard.MirrorV6.Unlock(): " + ex.Message);
                return eLockResult.NotImplemented;
            }
        }
        public int GetLockID()
        {
            try
            {
                LastErrorMessage = "";
                if (!ParentDevice.parentBoard.IsLockFeatureAvailable) return -1;

                // A reply that contains "ok" and splits on spaces into exactly two words returns
                // the first word as the lock ID; anything else returns -1.
                string result = ParentDevice.SendAndReceive($"m{ID}.lock?", 3000);
                if (result.ToLower().Contains("ok"))
                {
                    var resultParts = result.Split(' ');
                    if (resultParts.Length == 2)
                    {
                        return int.Parse(resultParts[0]);
                    }
                }

                return -1;
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                Logfile.AddString("PowerBoard.MirrorV6.GetLockID(): " + ex.Message);
                return -1;
            }
        }
    }
}
