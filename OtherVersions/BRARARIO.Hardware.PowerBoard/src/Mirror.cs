/*
 * Represents one mirror on a mirror card, addressed through the card's channel as "m" plus its ID,
 * which starts at 1. GetPosition and SetPosition convert between eMirrorState and the output level
 * 1 or 0. Both apply InvertOutput, so a position that is written and then read back agrees.
 * Settings are kept in a file named after the card and mirror IDs. Lock and Unlock check the
 * card's IsLockFeatureAvailable, GetLockID checks the board's flag, and the card sets its own flag
 * from the first mirror's GetLockID.
 */
using BRARARIO.Hardware.PowerBoard.Classes;
using BRARARIO.Hardware.PowerBoard.Devices;
using System;

namespace BRARARIO.Hardware.PowerBoard
{
    public class Mirror
    {
        #region Properties 

        /// <summary>
        /// Set by DeviceMirrorCard starting at 1; it appears in every command as m{ID}.
        /// </summary>
        public int ID;
        public DeviceMirrorCard ParentDevice;
        public MirrorSettings Settings = new MirrorSettings();

        public string LastErrorMessage = "";

        public Mirror(DeviceMirrorCard parentDevice, int mirrorID)
        {
            ID = mirrorID;
            ParentDevice = parentDevice;
        }
        #endregion

        #region Properties
        public string GetCompleteID()
        {
            // Example: card ID "3" and mirror 2 give "dev3;mirror2".
            return string.Format("dev{0};mirror{1}", ParentDevice.ID, ID);
        }
        #endregion

        #region Settings
        /// <summary>
        /// The semicolon becomes an underscore, giving "dev3_mirror2.settings".
        /// </summary>
        internal string GetSettingsFilename() { return GetCompleteID().Replace(";", "_") + ".settings"; }
        public bool WriteSettingsToFile() { return Board.WriteSettingsToFile(GetSettingsFilename(), Settings); }
        public bool LoadSettingsFromFile()
        {
            // A null load result resets Settings to defaults and returns false, so Settings is
            // never null afterwards.
            Settings = Board.LoadSettingsFromFile<MirrorSettings>(GetSettingsFilename());
            if (Settings == null)
            {
                Settings = new MirrorSettings();
                return false;
            }
            else
                return true;
        }
        #endregion

        #region specific methods
        public eMirrorState GetPosition() // get the status of the logic output. Returns Open==HIGH or Close==LOW
        {
            try
            {
                string replyString = ParentDevice.SendAndReceive(string.Format("m{0} ?", ID), 3000, 0);
                // The level is the text after '='; example: "m2=1" gives Open. A reply without '='
                // throws, and so does any value other than "1" or "0"; both cases return None.
                string[] s = replyString.Split('=');
                eMirrorState state = eMirrorState.None;
                if (s[1] == "1") state = eMirrorState.Open;
                else if (s[1] == "0") state = eMirrorState.Close;
                else throw new Exception("reading error");
                // Inversion is applied after decoding, so with InvertOutput a raw 1 reads as
                // Close.
                if (Settings.InvertOutput)
                {
                    state = (state == eMirrorState.Open) ? eMirrorState.Close : eMirrorState.Open;
                }
                return state;
            }
            catch (Exception ex)
            {
                Logfile.AddString("PowerBoard.MirrorV6.GetPosition(): " + ex.Message);
                return eMirrorState.None;
            }
        }
        public bool SetPosition(eMirrorState position) //  set the status of the logic output. Pos==Open==HIGH or Pos==Close==LOW
        {
            try
            {
                // Inverting before encoding matches GetPosition: with InvertOutput,
                // SetPosition(Open) sends "0", which GetPosition reads back as Open. Any value
                // that is not Open after this step sends "0", including None when there is no
                // inversion.
                if (Settings.InvertOutput)
                {
                    position = (position == eMirrorState.Open) ? eMirrorState.Close : eMirrorState.Open;
                }
                string cmdString = (position == eMirrorState.Open) ? "1" : "0";
                // The reply is not checked, so true means only that no exception occurred.
                string replyString = ParentDevice.SendAndReceive(string.Format("m{0} {1}", ID, cmdString), 4000, 0);
                return true;
            }
            catch (Exception ex)
            {
                Logfile.AddString("PowerBoard.MirrorV6.GetPosition(): " + ex.Message);
                return false;
            }
        }
        #endregion

        #region Lock
        public eLockResult Lock()
        {
            try
            {
                LastErrorMessage = "";
                // Checks the card's flag, not the board's as GetLockID does.
                if (!ParentDevice.IsLockFeatureAvailable) return eLockResult.NotImplemented;
                string replay = "";
                // LockByte is taken from the board through the card. Example: mirror 2 with
                // LockByte 3 sends "m2.lock 3".
                replay = ParentDevice.SendAndReceive(string.Format("m{0}.lock {1}", ID, ParentDevice.parentBoard.LockByte), 3000, 0);
                // Ignoring case, "ok" is checked before "failed". Any other reply throws and
                // returns NotImplemented with LastErrorMessage set.
                if (replay.ToLower().Contains("ok")) return eLockResult.OK;
                if (replay.ToLower().Contains("failed")) return eLockResult.Failed;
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
                string replay = "";
                replay = ParentDevice.SendAndReceive(string.Format("m{0}.unlock {1}", ID, ParentDevice.parentBoard.LockByte), 3000, 0);
                if (replay.ToLower().Contains("ok")) return eLockResult.OK;
                if (replay.ToLower().Contains("failed")) return eLockResult.Failed;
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
                // When the board flag is false this returns -1 without a query, and
                // DeviceMirrorCard.Readout then sets the card's flag to false.
                if (!ParentDevice.parentBoard.IsLockFeatureAvailable) return -1;
                string replay = ParentDevice.SendAndReceive(string.Format("m{0}.lock?", ID), 3000, 0);
                if (replay.ToLower().Contains("ok"))
                {
                    // Example: "5 ok" yields 5, while a lone "ok" or a first part that is not a
                    // number gives -1.
                    string[] s = replay.Split(' ');
                    if (s.Length == 2)
                    {
                        return (int.Parse(s[0]));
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
        #endregion
    }

    /// <summary>
    /// Defaults to no inversion, which is used whenever no settings file loads.
    /// </summary>
    public class MirrorSettings
    {
        public MirrorSettings()
        {
            InvertOutput = false;
        }
        public bool InvertOutput { get; set; }
    }
}
