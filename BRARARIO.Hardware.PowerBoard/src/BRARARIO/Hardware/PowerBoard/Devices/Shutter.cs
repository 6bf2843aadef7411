/*
 * Models one shutter channel on a shutter card. Position, lock and name requests become text
 * commands of the form "s{ID} ..." sent through the parent card's SendAndReceive. A per-shutter
 * settings object is saved and loaded through Board under a file name built from the card and
 * shutter IDs. Each method catches its own errors, logs them through Logfile and returns a neutral
 * result (None, false, NotImplemented or -1), so callers get return values rather than exceptions.
 * Lock ownership is judged by comparing lock IDs with the parent board's LockByte.
 */
using BRARARIO.Hardware.PowerBoard.Classes;
using System;

namespace BRARARIO.Hardware.PowerBoard.Devices
{
    public class Shutter
    {
        public int ID;
        public DeviceShutterCard ParentDevice;
        /// <summary>
        /// Cleared at the start of Lock, Unlock and GetLockID and set to the exception message when
        /// one of them fails; the other methods leave it as it is.
        /// </summary>
        public string LastErrorMessage = "";


        public ShutterSettings Settings = new ShutterSettings();

        public Shutter(DeviceShutterCard parentDevice, int shutterID)
        {
            ID = shutterID;
            ParentDevice = parentDevice;
        }

        public string Name
        {
            get; set;
        }


        public string GetCompleteID()
        {
            // Example: card ID 2 and shutter ID 3 give "dev2;shutter3", which is also the stem of
            // the settings file name "dev2;shutter3.settings".
            return $"dev{ParentDevice.ID};shutter{ID}";
        }
        internal string GetSettingsFilename()
        {
            string filename = GetCompleteID() + ".settings";
            return filename;
        }

        public bool WriteSettingsToFile()
        {
            return Board.WriteSettingsToFile(GetSettingsFilename(), Settings);
        }

        public bool LoadSettingsFromFile()
        {
            // A null result from Board means no usable file. The fallback gives the shutter its
            // complete ID as its name and returns false, so callers can tell that defaults are in
            // use.
            Settings = Board.LoadSettingsFromFile<ShutterSettings>(GetSettingsFilename());
            if (Settings == null)
            {
                Settings = new ShutterSettings();
                Settings.Name = GetCompleteID();
                return false;
            }
            return true;
        }

        public string GetName()
        {
            try
            {
                string name = "";

                // in File? wins
                if (string.IsNullOrEmpty(name))
                    if (Settings != null)
                        name = Settings.Name;

                return name;
            }
            catch (Exception e)
            {
                Logfile.AddString("PowerBoard.Shutter.GetName(): " + e.Message);
                return "";
            }
        }


        public bool SetName(string name)
        {
            try
            {
                // The name goes both into the settings object, which is what gets saved and what
                // GetName returns, and into the Name property.
                if (Settings != null)
                    Settings.Name = name;

                Name = name;
     

                return true;
            }
            catch (Exception e)
            {
                Logfile.AddString("PowerBoard.Shutter.SetName(): " + e.Message);
                return false;
            }
        }

        public eShutterState GetPosition()
        {
            try
            {
                // The reply is split on '=', and the part after the first '=' must be exactly "1"
                // or "0", so "s3=1" gives Open. A reply with no '=' makes parts[1] throw, and like
                // any other unreadable reply it ends in None.
                string res = ParentDevice.SendAndReceive($"s{ID} ?", 1000);
                string[] parts = res.Split('=');
                if (parts[1] == "1")
                    return eShutterState.Open;
                if (parts[1] == "0")
                    return eShutterState.Close;
                throw new Exception("reading error");
            }
            catch (Exception e)
            {
                Logfile.AddString("PowerBoard.Shutter.GetPosition(): " + e.Message);
                return eShutterState.None;
            }
        }

        public bool SetPosition(eShutterState position)
        {
            try
            {
                // Reads the position first, so no command is sent when the shutter is already
                // where requested. A failed read gives None, which differs from Open and Close, so
                // the command still goes out.
                if (GetPosition() == position)
                    return true; // it was not needed to change the position

                // Only Open maps to "1"; every other requested state, Close included, sends "0".
                string value = ((int)position==(int)eShutterState.Open) ? "1" : "0";
                // Uses longer wait values than the 1000 of the position query. The reply counts as
                // success only if it contains "ok" in any letter case.
                string result = ParentDevice.SendAndReceive($"s{ID} {value}", 3000, 500);
                if (!result.ToLower().Contains("ok"))
                    throw new Exception("No 'ok' received");
                return true;
            }
            catch (Exception e)
            {
                Logfile.AddString("PowerBoard.Shutter.GetPosition(): " + e.Message);
                return false;
            }
        }

        public eLockResult Lock()
        {
            try
            {
                LastErrorMessage = "";
                // Lock and Unlock check the card's IsLockFeatureAvailable, while GetLockID checks
                // the board's.
                if (ParentDevice.IsLockFeatureAvailable == false)
                    return eLockResult.NotImplemented;

                // The board's LockByte identifies this connection; IsLockedByOtherConnection later
                // compares the ID from GetLockID against this same value.
                string result = ParentDevice.SendAndReceive($"s{ID}.lock {ParentDevice.parentBoard.LockByte}", 3000);
                // "ok" is tested before "failed", so a reply containing both counts as OK. A reply
                // containing neither throws, is caught below and is returned as NotImplemented.
                if (result.ToLower().Contains("ok"))
                    return eLockResult.OK;
                if (result.ToLower().Contains("failed"))
                    return eLockResult.Failed;
                throw new Exception("not implemented");
            }
            catch (Exception e)
            {

                LastErrorMessage = e.Message;
                Logfile.AddString("PowerBoard.Shutter.Lock(): " + e.Message);
                return eLockResult.NotImplemented;
            }
        }

        public eLockResult Unlock()
        {
            try
            {
                LastErrorMessage = "";
                if (ParentDevice.IsLockFeatureAvailable == false)
                    return eLockResult.NotImplemented;

                // Same reply rules as Lock, sent with the ".unlock" command.
                string result = ParentDevice.SendAndReceive($"s{ID}.unlock {ParentDevice.parentBoard.LockByte}", 3000);
                if (result.ToLower().Contains("ok"))
                    return eLockResult.OK;
                if (result.ToLower().Contains("failed"))
                    return eLockResult.Failed;
                throw new Exception("not implemented");
            }
            catch (Exception e)
            {

                LastErrorMessage = e.Message;
                Logfile.AddString("PowerBoard.Shutter.Unlock(): " + e.Message);
                return eLockResult.NotImplemented;
            }
        }


        /// <summary>
        /// will return true, if it is locked by a different connection.
        /// will return false, if not locked at all or it is locked by this connection
        /// </summary>
        public bool IsLockedByOtherConnection
        {
            get
            {
                try
                {
                    int id = GetLockID();
                    if (id == -1)
                        return false; // We did not get an ID, we assume the function is not implemented in the device
                    if (id == 0)
                        return false; // ID=0 means "not locked"
                    if (id != ParentDevice.parentBoard.LockByte)
                        return true; // ID not zero and not our own connection means "locked by other"
                    return false; // ID not zero but same as our connection means "locked by us"
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        public int GetLockID()
        {
            try
            {
                LastErrorMessage = "";
                if (ParentDevice.parentBoard.IsLockFeatureAvailable == false)
                    return -1;

                // The reply must contain "ok" and split on spaces into exactly two parts, the
                // first being the lock ID. Any other reply gives -1, and a non-numeric first part
                // throws, which also gives -1.
                string result = ParentDevice.SendAndReceive($"s{ID}.lock?", 1000);
                if (result.ToLower().Contains("ok"))
                {
                    // its "123 ok" we want to return the ID only
                    string[] parts = result.Split(' ');
                    if (parts.Length == 2)
                    {
                        return int.Parse(parts[0]);
                    }
                }
                return -1;
            }
            catch (Exception e)
            {
                LastErrorMessage = e.Message;
                Logfile.AddString("PowerBoard.Shutter.GetLockID(): " + e.Message);
                return -1;
            }
        }

    }
}
