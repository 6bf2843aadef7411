/*
 * Controls one laser by sending text commands, prefixed with its ID, straight through the parent
 * Board rather than through a card. parentBoard is a public field that no constructor sets, so it
 * must be assigned first; otherwise each call fails inside its try block, is logged and returns
 * its fallback value. Name is filled only by GetName, and IsEnabled reads that stored value, so
 * GetName has to run before IsEnabled is meaningful. Lock and Unlock send the board's LockByte and
 * map the reply to an eLockResult.
 */
using System;
using System.Linq;

namespace BRARARIO.Hardware.PowerBoard.Devices
{
    /// <summary>
    /// Class of a PowerBoard Laser
    /// </summary>
    public class Laser
    {
        #region Variable

        public Board parentBoard;
        /// <summary>
        /// Lock, Unlock and GetLockID reset this to empty when they start and set it to the
        /// exception message when they fail.
        /// </summary>
        public string LastErrorMessage = "";

        #endregion

        // ----------------------------------------
        //  Constructor
        // ----------------------------------------

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public Laser()
        {

        }
        /// <summary>
        /// Construktor
        /// </summary>
        /// <param name="laserID"></param>
        public Laser(string laserID)
        {
            ID = laserID;
        }

        #endregion

        #region Parameters

        /// <summary>
        /// Gets or sets the PowerBoard Laser ID
        /// </summary>
        public string ID { get; set; }
        /// <summary>
        /// Gets or sets the Laser name
        /// </summary>
        public string Name { get; set; }
        #endregion

        #region Get/Set

        public bool IsEnabled()
        {
            // No device query is made: the laser counts as enabled only when the last GetName call
            // stored a non-empty name.
            return !string.IsNullOrEmpty(Name);
        }

        public string GetName()
        {
            try
            {
                string result = parentBoard.SendAndReceive(ID + " ?name");
                // A reply equal to this fixed string is treated as having no name, which makes
                // IsEnabled return false.
                if (result == "ÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿ")
                    result = "";

                Name = result;
                return result;
            }
            catch (Exception ex)
            {
                Logfile.AddString("PowerBoard.Laser.GetName(): " + ex.Message);
                return "";
            }
        }
        public bool SetName(string name)
        {
            try
            {
                string result = parentBoard.SendAndReceive(ID + " name=" + name);
                // Success means the reply contains "ok". Name is not updated here, so it keeps its
                // old value until the next GetName.
                return result.Contains("ok");
            }
            catch (Exception ex)
            {
                Logfile.AddString("PowerBoard.Laser.SetName(): " + ex.Message);
                return false;
            }
        }

        public eLaserState GetState()
        {
            string result = "";
            try
            {
                result = parentBoard.SendAndReceive(ID + " ?state").ToLower();
                // The lowercased reply is tested for "on" before "off". A reply with neither, or a
                // failed exchange, gives eLaserState.None.
                if (result.Contains("on")) return eLaserState.On;
                if (result.Contains("off")) return eLaserState.Off;
                
                return eLaserState.None;
            }
            catch (Exception ex)
            {
                Logfile.AddString("PowerBoard.GetLaserState(): " + ex.Message);
                return eLaserState.None;
            }
        }

        public bool SetState(eLaserState state)
        {
            string result = "";
            try
            {
                // For eLaserState.None no command is sent. The reply is ignored, so true only
                // means that no exception was thrown.
                if (state == eLaserState.On) result = parentBoard.SendAndReceive(ID + " on").ToLower();
                else if (state == eLaserState.Off) result = parentBoard.SendAndReceive(ID + " off").ToLower();

                return true;
            }
            catch (Exception ex)
            {
                Logfile.AddString("PowerBoard.SetLaserState(): " + ex.Message);
                return false;
            }
        }

        public double GetOperationHours()
        {
            string result = "";
            try
            {
                result = parentBoard.SendAndReceive(ID + " ?time").ToLower();
                var resultParts = result.Split(' ');
                string strTime = resultParts[3];
                // The fourth space-separated word of the reply is parsed after its '.' is replaced
                // by the current culture's decimal separator, which is taken from the formatted
                // 1.1; this lets double.Parse read it under any culture. The value is then divided
                // by 60, so "90.0" gives 1.5. A reply with fewer than four words, or one with no
                // valid number there, returns NaN.
                return double.Parse(strTime.Replace('.',1.1.ToString().ToCharArray()[1]))/60;
            }
            catch (Exception ex)
            {
                Logfile.AddString("PowerBoard.GetLaserOperationHours(): " + ex.Message);
                return double.NaN;
            }
        }

        public bool ResetOperationHours()
        {
            string result = "";
            try
            {
                // The reply is not checked; true is returned whenever the exchange does not throw.
                result = parentBoard.SendAndReceive(ID + " reset").ToLower();
                return true;
            }
            catch (Exception ex)
            {
                Logfile.AddString("PowerBoard.SetLaserState(): " + ex.Message);
                return false;
            }
        }



        #endregion
        public eLockResult Lock()
        {
            try
            {
                LastErrorMessage = "";
                if (!parentBoard.IsLockFeatureAvailable) return eLockResult.NotImplemented;

                string result = parentBoard.SendAndReceive($"{ID}.lock {parentBoard.LockByte}");
                // "ok" is tested before "failed". A reply containing neither throws and ends in
                // the catch block, so it is reported as NotImplemented with its message kept in
                // LastErrorMessage.
                if (result.ToLower().Contains("ok")) return eLockResult.OK;
                if (result.ToLower().Contains("failed")) return eLockResult.Failed;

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

                string result = parentBoard.SendAndReceive($"{ID}.unlock {parentBoard.LockByte}");
                if (result.ToLower().Contains("ok")) return eLockResult.OK;
                if (result.ToLower().Contains("failed")) return eLockResult.Failed;

                throw new Exception("not implemented");
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                Logfile.AddString("PowerBoard.Unlock(): " + ex.Message);
                return eLockResult.NotImplemented;
            }
        }
        public int GetLockID()
        {
            try
            {
                LastErrorMessage = "";
                if (!parentBoard.IsLockFeatureAvailable) return -1;

                // A reply that contains "ok" and splits on spaces into exactly two words yields
                // its first word as the ID, so "7 ok" gives 7. Any other reply, or a first word
                // that is not an integer, gives -1.
                string result = parentBoard.SendAndReceive($"{ID}.lock?");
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
                Logfile.AddString("PowerBoard.GetLockID(): " + ex.Message);
                return -1;
            }
        }
    }

}
