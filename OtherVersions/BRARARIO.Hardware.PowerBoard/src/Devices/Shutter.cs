/*
 * Drives one shutter on a shutter card by sending text commands, prefixed with "s" and the shutter
 * ID, through the parent card's SendAndReceive, then parsing the replies. Position is read and
 * written as 1 for open and 0 for closed. Locking tags the shutter with the board's LockByte, and
 * IsLockedByOtherConnection compares the reported lock ID against that byte. Failures are caught,
 * logged to Logfile and turned into fallback values (None, false, NotImplemented or -1) instead of
 * being thrown.
 */
using System;

namespace BRARARIO.Hardware.PowerBoard.Devices
{
    public class Shutter
    {
        public int ID;
        public DeviceShutterCard ParentDevice;

        /// <summary>
        /// Lock, Unlock and GetLockID clear this at their start and store the exception message
        /// when they fail. GetPosition and SetPosition leave it untouched.
        /// </summary>
        public string LastErrorMessage = "";

        public Shutter(DeviceShutterCard parentDevice, int shutterID)
        {
            ID = shutterID;
            ParentDevice = parentDevice;
        }

        /// <summary>
        /// For card ID 3 and shutter 1, this gives "dev3;shutter1".
        /// </summary>
        public string GetCompleteID()
        {
            return $"dev{ParentDevice.ID};shutter{ID}";
        }

        public eShutterState GetPosition()
        {
            try
            {
                string l = ParentDevice.SendAndReceive($"s{ID} ?", 1000);
                // The reply is split on '=', and the second part must be exactly "1" or "0". A
                // reply without '=', a null reply or any other value throws, is logged, and yields
                // None.
                string[] list = l.Split('=');
                if (list[1] == "1")
                    return eShutterState.Open;
                else if (list[1] == "0")
                    return eShutterState.Close;
                else throw new Exception("reading error");
            }
            catch (Exception ex)
            {
                Logfile.AddString("PowerBoard.Shutter.GetPosition(): " + ex.Message);
                return eShutterState.None;
            }
        }

        public bool SetPosition(eShutterState position)
        {
            try
            {
                // Reading first skips the command when the shutter is already in place. A failed
                // read yields None, which matches only a requested None.
                if (GetPosition() == position)
                    return true;
                // Any requested position other than Open, including None, sends 0.
                string s = (position == eShutterState.Open) ? "1" : "0";
                string l = ParentDevice.SendAndReceive($"s{ID} {s}", 3000, 500);
                if (!l.ToLower().Contains("ok"))
                    throw new Exception("No 'ok' received");
                return true;
            }
            catch (Exception ex)
            {
                Logfile.AddString("PowerBoard.Shutter.GetPosition(): " + ex.Message);
                return false;
            }
        }

        public eLockResult Lock()
        {
            try
            {
                LastErrorMessage = "";
                if (!ParentDevice.IsLockFeatureAvailable)
                    return eLockResult.NotImplemented;
                // "ok" is checked before "failed", so a reply containing both counts as OK. Any
                // other reply throws and ends as NotImplemented with LastErrorMessage set.
                string l = ParentDevice.SendAndReceive($"s{ID}.lock {ParentDevice.parentBoard.LockByte}", 3000);
                if (l.ToLower().Contains("ok"))
                    return eLockResult.OK;
                if (l.ToLower().Contains("failed"))
                    return eLockResult.Failed;
                throw new System.Exception("not implemented");
            }
            catch (System.Exception ex)
            {
                LastErrorMessage = ex.Message;
                Logfile.AddString("PowerBoard.Shutter.Lock(): " + ex.Message);
                return eLockResult.NotImplemented;
            }
        }

        public eLockResult Unlock()
        {
            try
            {
                LastErrorMessage = "";
                if (!ParentDevice.IsLockFeatureAvailable)
                    return eLockResult.NotImplemented;
                // Follows the same reply rules as Lock, using the unlock command.
                string l = ParentDevice.SendAndReceive($"s{ID}.unlock {ParentDevice.parentBoard.LockByte}", 3000);
                if (l.ToLower().Contains("ok"))
                    return eLockResult.OK;
                if (l.ToLower().Contains("failed"))
                    return eLockResult.Failed;
                throw new System.Exception("not implemented");
            }
            catch (System.Exception ex)
            {
                LastErrorMessage = ex.Message;
                Logfile.AddString("PowerBoard.Shutter.Unlock(): " + ex.Message);
                return eLockResult.NotImplemented;
            }
        }

        /// <summary>
        /// True only when a nonzero lock ID differs from our LockByte; an unreadable lock (-1)
        /// counts as not locked.
        /// </summary>
        public bool IsLockedByOtherConnection
        {
            get
            {
                try
                {
                    int i = GetLockID();
                    if (i == 0 || i == -1)
                        return false;
                    // For example, with LockByte 5, a reported ID of 7 gives true and an ID of 5
                    // gives false.
                    if (i != ParentDevice.parentBoard.LockByte)
                        return true;
                    return false;
                }
                catch (System.Exception)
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
                if (!ParentDevice.parentBoard.IsLockFeatureAvailable)
                    return -1;
                // The reply must contain "ok" and split on spaces into exactly two parts, and the
                // first part is parsed as the ID, so "7 ok" gives 7. Any other shape gives -1, and
                // a non-numeric first part throws, is logged, and also gives -1.
                string l = ParentDevice.SendAndReceive($"s{ID}.lock?", 3000);
                if (l.ToLower().Contains("ok"))
                {
                    string[] x = l.Split(' ');
                    if (x.Length == 2)
                    {
                        return int.Parse(x[0]);
                    }
                }
                return -1;
            }
            catch (System.Exception ex)
            {
                LastErrorMessage = ex.Message;
                Logfile.AddString("PowerBoard.Shutter.GetLockID(): " + ex.Message);
                return -1;
            }
        }
    }
}
