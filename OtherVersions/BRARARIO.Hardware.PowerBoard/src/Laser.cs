/*
 * Controls one laser through the board's shared channel, putting the laser ID in front of every
 * command. It covers the name, the on/off state, the operation time and its reset, and the lock.
 * IsEnabled treats a laser as present only when Name is not empty, and GetName sets Name from the
 * device reply. Every method goes through parentBoard, so it must be assigned first; if it is
 * null, the exception is caught and each method returns its failure value.
 */
using BRARARIO.Hardware.PowerBoard.Classes;
using BRARARIO.Hardware.PowerBoard.Devices;
using System;
using System.Linq;

namespace BRARARIO.Hardware.PowerBoard
{
    public class Laser
    {
        #region Properties

        /// <summary>
        /// Must be set before any call, since every command is sent through it.
        /// </summary>
        public Board parentBoard;
        public string LastErrorMessage = "";

        public Laser() { }
        public Laser(string laserID) { ID = laserID; }
        #endregion

        #region Settings
        public string ID { get; set; }
        public string Name { get; set; }
        public bool IsEnabled()
        {
            // Depends only on Name, which is filled by GetName or by direct assignment.
            return (string.IsNullOrEmpty(Name) ? false : true);
        }
        #endregion

        public string GetName() //Get the laser name
        {
            try
            {
                string replyString = parentBoard.SendAndReceive(ID + " ?name", 1000);
                // A reply equal to this fixed filler string is stored as an empty name, so
                // IsEnabled reports false for that laser.
                if (replyString == "ÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿ") replyString = "";
                // Name changes only on success; after an exception it keeps its previous value.
                Name = replyString;
                return replyString;
            }
            catch (Exception ex)
            {
                Logfile.AddString("PowerBoard.Laser.GetName(): " + ex.Message);
                return "";
            }
        }
        public bool SetName(string name) //Set the laser name
        {
            try
            {
                string replyString = parentBoard.SendAndReceive(ID + " name=" + name, 1000);
                // Returns true only if the reply contains "ok". Name is not updated here.
                return (replyString.Contains("ok")) ? true : false;
            }
            catch (Exception ex)
            {
                Logfile.AddString("PowerBoard.Laser.SetName(): " + ex.Message);
                return false;
            }
        }
        public eLaserState GetState() //Get the laser is on or off
        {
            string replyString = "";
            try
            {
                replyString = parentBoard.SendAndReceive(ID + " ?state", 1000).ToLower();
                // The reply is lower-cased and "on" is checked before "off". A reply with neither
                // gives None, and so does any exception.
                if (replyString.Contains("on")) return eLaserState.On;
                if (replyString.Contains("off")) return eLaserState.Off;
                return eLaserState.None;
            }
            catch (Exception ex)
            {
                Logfile.AddString("PowerBoard.GetLaserState(): " + ex.Message);
                return eLaserState.None;
            }
        }
        public bool SetState(eLaserState state) //Set the laser on or off
        {
            string replyString = "";
            try
            {
                // Only On and Off send a command, and any other state sends nothing. The reply is
                // not checked, so true means only that no exception occurred.
                if (state == eLaserState.On)
                    replyString = parentBoard.SendAndReceive(ID + " on", 1000).ToLower();
                else if (state == eLaserState.Off)
                    replyString = parentBoard.SendAndReceive(ID + " off", 1000).ToLower();
                return true;
            }
            catch (Exception ex)
            {
                Logfile.AddString("PowerBoard.SetLaserState(): " + ex.Message);
                return false;
            }
        }
        public double GetOperationHours() //Get the hours of operation
        {
            string replyString = "";
            try
            {
                replyString = parentBoard.SendAndReceive(ID + " ?time", 1000).ToLower();
                string[] s = replyString.Split(' ');
                // The minute count is the fourth space-separated token. With fewer than four
                // tokens this throws and the method returns NaN.
                string n = s[3];
                int key = (int)'.';
                double t = 1.1;
                // Formatting 1.1 in the current culture puts the culture's decimal separator at
                // index 1. That separator replaces '.' in the token so double.Parse can read it.
                // Example: in a comma culture, "90.0" becomes "90,0" and parses as 90 minutes.
                char value = t.ToString().ToCharArray()[1];
                double minutes = double.Parse(n.Replace((char)key, value));
                // Example: 90 minutes gives 1.5 hours.
                double hours = minutes / 60;
                return hours;
            }
            catch (Exception ex)
            {
                Logfile.AddString("PowerBoard.GetLaserOperationHours(): " + ex.Message);
                return double.NaN;
            }
        }
        public bool ResetOperationHours() //Set the hours of operation to zero
        {
            string replyString = "";
            try
            {
                // The reply is not checked, so true means only that no exception occurred.
                replyString = parentBoard.SendAndReceive(ID + " reset", 1000).ToLower();
                return true;
            }
            catch (Exception ex)
            {
                Logfile.AddString("PowerBoard.SetLaserState(): " + ex.Message);
                return false;
            }
        }

        #region Lock
        public eLockResult Lock()
        {
            try
            {
                LastErrorMessage = "";
                // Checks the board's flag after LastErrorMessage has been cleared.
                if (!parentBoard.IsLockFeatureAvailable) return eLockResult.NotImplemented;
                string replay = "";
                // The command is the laser ID and ".lock" followed by the LockByte. Example: ID
                // "1" with LockByte 3 sends "1.lock 3".
                replay = parentBoard.SendAndReceive(string.Format("{0}.lock {1}", ID, parentBoard.LockByte), 1000);
                // Ignoring case, "ok" is checked before "failed". Any other reply throws and ends
                // as NotImplemented with LastErrorMessage set.
                if (replay.ToLower().Contains("ok")) return eLockResult.OK;
                if (replay.ToLower().Contains("failed")) return eLockResult.Failed;
                throw new Exception("not implemented");
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                Logfile.AddString("PowerBoard.Lock(): " + ex.Message);
                return eLockResult.NotImplemented;
            }
        }
        public eLockResult Unlock()
        {
            try
            {
                LastErrorMessage = "";
                if (!parentBoard.IsLockFeatureAvailable) return eLockResult.NotImplemented;
                string replay = "";
                replay = parentBoard.SendAndReceive(string.Format("{0}.unlock {1}", ID, parentBoard.LockByte), 1000);
                if (replay.ToLower().Contains("ok")) return eLockResult.OK;
                if (replay.ToLower().Contains("failed")) return eLockResult.Failed;
                throw new Exception("not implemented");
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                Logfile.AddString("PowerBoard.Unlock(): " + ex.Message);
                return eLockResult.NotImplemented;
            }
        }
        public int GetLockID() //get the port if locked
        {
            try
            {
                LastErrorMessage = "";
                if (!parentBoard.IsLockFeatureAvailable) return -1;
                // Parses the reply like the device lock queries: "5 ok" gives 5, and anything else
                // gives -1.
                string replay = parentBoard.SendAndReceive(ID + ".lock?", 1000);
                if (replay.ToLower().Contains("ok"))
                {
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
                Logfile.AddString("PowerBoard.GetLockID(): " + ex.Message);
                return -1;
            }
        }

        #endregion
    }
}
