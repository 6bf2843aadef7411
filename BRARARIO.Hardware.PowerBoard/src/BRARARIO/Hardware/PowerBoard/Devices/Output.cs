/*
 * Represents one output channel of an output card and drives it through text commands of the form
 * out{ID}.<property>, sent with the parent card's SendAndReceive. Each command method clears
 * LastErrorMessage, sends its command and maps the reply to a return value. Any exception,
 * including a reply that cannot be parsed or matched, is caught, its message stored in
 * LastErrorMessage and written to Logfile, and a fallback value returned. GetName and GetType also
 * cache the reply in Name and Type, and the lock commands carry the parent board's LockByte.
 */
using BRARARIO.Hardware.PowerBoard.Classes;
using System;

namespace BRARARIO.Hardware.PowerBoard.Devices
{
    public class Output
    {
        public int ID;
        public DeviceOutputCard ParentDevice;
        /// <summary>
        /// Cleared at the start of each command and set to the exception message when it fails, so
        /// it only describes the most recent call.
        /// </summary>
        public string LastErrorMessage = "";

        public string CompleteID { get; set; } = "";

        public string Name { get; set; } = "";

        /// <summary> stored type of Output </summary>
        public eOutputType Type { get; set; } = eOutputType.None;


        public Output(DeviceOutputCard parentDevice, int outputID)
        {
            ID = outputID;
            ParentDevice = parentDevice;
        }

        public string GetCompleteID()
        {
            // For card 2 and output 3 this gives "dev2;output3"; it is rebuilt on each call and
            // cached in CompleteID.
            CompleteID = $"dev{ParentDevice.ID};output{ID}";
            return CompleteID;
        }

        /// <summary> Read name of Output</summary>
        public string GetName()
        {
            try
            {
                LastErrorMessage = "";

                string cmd = $"out{ID}.name?";
                string ret = ParentDevice.SendAndReceive(cmd, 1000, 0);

                // Name is only updated when the exchange succeeds; on failure it keeps its old
                // value and "" is returned.
                Name = ret;
                return ret;
            }
            catch (Exception e)
            {
                LastErrorMessage = e.Message;
                Logfile.AddString("PowerBoard.Output.GetName(): " + e.Message);
                return "";
            }
        }

        /// <summary> Writes the Name to Ouput</summary>
        public string SetName(string name)
        {
            try
            {
                LastErrorMessage = "";

                // Line breaks are removed so the name stays within one command; a null name yields
                // the command with nothing after the space.
                name = name?.Replace("\r", "").Replace("\n", "");
                string cmd = $"out{ID}.name {name}";
                string ret = ParentDevice.SendAndReceive(cmd, 1000, 0);

                // An empty reply and a failure both return "", so LastErrorMessage tells them
                // apart.
                return ret;
            }
            catch (Exception e)
            {
                LastErrorMessage = e.Message;
                Logfile.AddString("PowerBoard.Output.SetName(): " + e.Message);
                return "";
            }
        }

        /// <summary> Read type of Output </summary>
        /// <returns>The used type, or None on error</returns>
        public eOutputType GetType()
        {
            try
            {
                LastErrorMessage = "";

                string cmd = $"out{ID}.type?";
                string ret = ParentDevice.SendAndReceive(cmd, 1000, 0);
                // int.Parse throws on a non-numeric reply, which ends in None; a value above 9 is
                // stored as 0 before the cast.
                int type = int.Parse(ret);                
                if (type > 9)
                    type = 0;

                Type = (eOutputType)type;
                return Type;
            }
            catch (Exception e)
            {
                LastErrorMessage = e.Message;
                Logfile.AddString("PowerBoard.Output.GetType(): " + e.Message);

                // return none on error
                return eOutputType.None;
            }
        }

        /// <summary> Write the type to Output </summary>
        public bool SetType(eOutputType type)
        {
            try
            {
                LastErrorMessage = "";

                string cmd = $"out{ID}.type {(int)type}";
                // The reply is not checked; true only means the exchange raised no exception.
                string ret = ParentDevice.SendAndReceive(cmd, 1000, 0);
                return true;
            }
            catch (Exception e)
            {
                LastErrorMessage = e.Message;
                Logfile.AddString("PowerBoard.Output.SetType(): " + e.Message);
                return false;
            }
        }

        /// <summary> Read Output state</summary>
        /// <returns>the ouput state</returns>
        public eOutputState GetState()
        {
            try
            {
                LastErrorMessage = "";

                string cmd = $"out{ID}.state?";
                string ret = ParentDevice.SendAndReceive(cmd, 1000, 0);
                // Only the exact replies "1" and "0" are accepted; anything else is thrown and
                // ends as None.
                if (ret == "1")
                    return eOutputState.On;
                else if (ret == "0")
                    return eOutputState.Off;
                else
                    throw new Exception("reading error");
            }
            catch (Exception e)
            {
                LastErrorMessage = e.Message;
                Logfile.AddString("PowerBoard.Output.GetState(): " + e.Message);
                return eOutputState.None;
            }
        }

        /// <summary> Write Ouput state</summary>
        public bool SetState(eOutputState state)
        {
            try
            {
                LastErrorMessage = "";

                // Sends nothing when the read state already matches; a failed read gives None,
                // which differs from On and Off, so the write is still sent.
                if (GetState() == state)
                    return true;

                // Any requested state other than On, including None, sends "0".
                string s = (state == eOutputState.On) ? "1" : "0"; 
                string ret = ParentDevice.SendAndReceive($"out{ID}.state {s}", 2000, 500);
                return true;
            }
            catch (Exception e)
            {
                LastErrorMessage = e.Message;
                Logfile.AddString("PowerBoard.Output.SetState(): " + e.Message);
                return false;
            }
        }



        /// <summary> Lock via Syringe Driver </summary>
        public eLockResult Lock()
        {
            try
            {
                LastErrorMessage = "";

                if (!ParentDevice.IsLockFeatureAvailable)
                    return eLockResult.NotImplemented;

                // Lock commands send the board's LockByte.
                string cmd = $"out{ID}.lock {ParentDevice.parentBoard.LockByte}";
                string ret = ParentDevice.SendAndReceive(cmd, 500, 0);

                // Case-insensitive substring matching, testing "ok" before "failed"; any other
                // reply is thrown and, like every exception, returns NotImplemented, so that
                // result covers both a missing feature and a failed exchange.
                if (ret.ToLower().Contains("ok"))
                    return eLockResult.OK;
                else if (ret.ToLower().Contains("failed"))
                    return eLockResult.Failed;
                else
                    throw new Exception("not implemented");
            }
            catch (Exception e)
            {
                LastErrorMessage = e.Message;
                Logfile.AddString("PowerBoard.Output.Lock(): " + e.Message);
                return eLockResult.NotImplemented;
            }
        }

        /// <summary> Unlock via Syringe Driver </summary>
        public eLockResult Unlock()
        {
            try
            {
                LastErrorMessage = "";

                if (!ParentDevice.IsLockFeatureAvailable)
                    return eLockResult.NotImplemented;

                // Same LockByte argument and reply matching as Lock.
                string cmd = $"out{ID}.unlock {ParentDevice.parentBoard.LockByte}";
                string ret = ParentDevice.SendAndReceive(cmd, 500, 0);
                if (ret.ToLower().Contains("ok"))
                    return eLockResult.OK;
                else if (ret.ToLower().Contains("failed"))
                    return eLockResult.Failed;
                else
                    throw new Exception("not implemented");
            }
            catch (Exception e)
            {
                LastErrorMessage = e.Message;
                Logfile.AddString("PowerBoard.Output.Unlock(): " + e.Message);
                return eLockResult.NotImplemented;
            }
        }

        /// <summary> Check ID Syringe Driver </summary>
        public int GetLockID()
        {
            try
            {
                LastErrorMessage = "";

                // This checks the board's flag, whereas Lock and Unlock check the card's.
                if (!ParentDevice.parentBoard.IsLockFeatureAvailable)
                    return -1;

                string cmd = $"out{ID}.lock?";
                string ret = ParentDevice.SendAndReceive(cmd, 500, 0);
                if (ret.ToLower().Contains("ok"))
                {
                    // The reply must contain "ok" and split on spaces into exactly two parts, the
                    // first being the ID: "5 ok" gives 5, while "ok" alone or a longer reply gives
                    // -1, and a non-numeric first part throws and also gives -1.
                    var arr = ret.Split(' ');
                    if (arr.Length == 2)
                    {
                        return int.Parse(arr[0]);
                    }
                }
                return -1;
            }
            catch (Exception e)
            {
                LastErrorMessage = e.Message;
                Logfile.AddString("PowerBoard.Output.GetLockID(): " + e.Message);
                return -1;
            }
        }
    }
}
