/*
 * Each method sends one text command to the parent output card through SendAndReceive and turns
 * the reply into a typed result. The name and type are cached in the Name and Type properties when
 * read. Every command method clears LastErrorMessage at the start and fills it with the exception
 * message on failure. Errors are also logged and mapped to a neutral value: an empty string, None,
 * false, NotImplemented or -1. Locking identifies this connection by the parent board's LockByte.
 */
using BRARARIO.Hardware.PowerBoard.Classes;
using System;
using System.Threading;

namespace BRARARIO.Hardware.PowerBoard.Devices
{
    /// <summary>
    /// One switchable output on an output card. The command prefix is "out{ID}" for name, type,
    /// state and locking.
    /// </summary>
    public class Output
    {
        public int ID;
        public DeviceOutputCard ParentDevice;
        public string LastErrorMessage = "";

        public string CompleteID { get; set; } = "";

        public string Name { get; set; } = "";

        public eOutputType Type { get; set; } = eOutputType.None;

        public Output(DeviceOutputCard parentDevice, int outputID)
        {
            ID = outputID;
            ParentDevice = parentDevice;
        }

        public string GetCompleteID()
        {
            // Also stores the result in CompleteID, which stays empty until this is called. Card 1
            // and output 4 give "dev1;output4".
            CompleteID = $"dev{ParentDevice.ID};output{ID}";
            return CompleteID;
        }

        public string GetName()
        {
            try
            {
                LastErrorMessage = "";
                string result = ParentDevice.SendAndReceive($"out{ID}.name?", 1000);
                // The raw reply is taken as the name with no trimming or checking, and is cached
                // in Name.
                Name = result;
                return result;
            }
            catch (Exception e)
            {
                LastErrorMessage = e.Message;
                Logfile.AddString("PowerBoard.Output.GetName(): " + e.Message);
                return "";
            }
        }

        public string SetName(string name)
        {
            try
            {
                LastErrorMessage = "";
                // Returns the card's raw reply, or an empty string on failure; the Name property
                // is not updated here.
                string result = ParentDevice.SendAndReceive($"out{ID}.name {name}", 1000);
                return result;
            }
            catch (Exception e)
            {
                LastErrorMessage = e.Message;
                Logfile.AddString("PowerBoard.Output.SetName(): " + e.Message);
                return "";
            }
        }

        public eOutputType GetType()
        {
            try
            {
                LastErrorMessage = "";
                string result = ParentDevice.SendAndReceive($"out{ID}.type?", 1000);
                // A non-numeric reply throws and gives None. Numbers above 9 become 0, so a reply
                // of "12" is cast as type 0.
                int typeNumber = int.Parse(result);
                if (typeNumber > 9)
                    typeNumber = 0;
                Type = (eOutputType)typeNumber;
                return Type;
            }
            catch (Exception e)
            {
                LastErrorMessage = e.Message;
                Logfile.AddString("PowerBoard.Output.GetType(): " + e.Message);
                return eOutputType.None;
            }
        }

        public bool SetType(eOutputType type)
        {
            try
            {
                LastErrorMessage = "";
                // The reply is not checked; any reply that arrives without an exception counts as
                // success.
                string result = ParentDevice.SendAndReceive($"out{ID}.type {(int)type}", 1000);
                // result is "Ok"
                return true;
            }
            catch (Exception e)
            {
                LastErrorMessage = e.Message;
                Logfile.AddString("PowerBoard.Output.SetType(): " + e.Message);
                return false;
            }
        }

        public eOutputState GetState()
        {
            try
            {
                LastErrorMessage = "";
                string result = ParentDevice.SendAndReceive($"out{ID}.state?", 1000);
                // Only the exact replies "1" and "0" are accepted. Anything else, including
                // surrounding whitespace, throws and yields None.
                if (result == "1")
                    return eOutputState.On;
                if (result == "0")
                    return eOutputState.Off;
                throw new Exception("reading error");
            }
            catch (Exception e)
            {
                LastErrorMessage = e.Message;
                Logfile.AddString("PowerBoard.Output.GetState(): " + e.Message);
                return eOutputState.None;
            }
        }

        public bool SetState(eOutputState state)
        {
            try
            {
                LastErrorMessage = "";
                // Reads first and sends nothing if the state already matches. A failed read
                // returns None, which differs from On and Off, so the command is still sent.
                if (GetState() == state)
                    return true; // it was not needed to change the state
                // Only On sends "1"; any other state, None included, sends "0".
                string value = (state == eOutputState.On) ? "1" : "0";
                // The reply content is not inspected, so success means only that SendAndReceive
                // returned.
                string result = ParentDevice.SendAndReceive($"out{ID}.state {value}", 2000, 500); // needed some sec
                return true;
            }
            catch (Exception e)
            {
                LastErrorMessage = e.Message;
                Logfile.AddString("PowerBoard.Output.SetState(): " + e.Message);
                return false;
            }
        }

        public eLockResult Lock()
        {
            try
            {
                LastErrorMessage = "";
                // Lock and Unlock check the card's IsLockFeatureAvailable, while GetLockID checks
                // the board's. When the feature is unavailable, no command is sent.
                if (ParentDevice.IsLockFeatureAvailable == false)
                    return eLockResult.NotImplemented;

                // Sends the board's LockByte as the owner ID. A reply containing "ok" in any case
                // wins over "failed", and a reply with neither throws and is returned as
                // NotImplemented.
                string result = ParentDevice.SendAndReceive($"out{ID}.lock {ParentDevice.parentBoard.LockByte}", 500);
                if (result.ToLower().Contains("ok"))
                    return eLockResult.OK;
                if (result.ToLower().Contains("failed"))
                    return eLockResult.Failed;
                throw new Exception("not implemented");
            }
            catch (Exception e)
            {

                LastErrorMessage = e.Message;
                Logfile.AddString("PowerBoard.Output.Lock(): " + e.Message);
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

                // Same reply handling as Lock, sent with the ".unlock" command.
                string result = ParentDevice.SendAndReceive($"out{ID}.unlock {ParentDevice.parentBoard.LockByte}", 500);
                if (result.ToLower().Contains("ok"))
                    return eLockResult.OK;
                if (result.ToLower().Contains("failed"))
                    return eLockResult.Failed;
                throw new Exception("not implemented");
            }
            catch (Exception e)
            {

                LastErrorMessage = e.Message;
                Logfile.AddString("PowerBoard.Output.Unlock(): " + e.Message);
                return eLockResult.NotImplemented;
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
                // second being the ID. Any other reply gives -1, and a non-numeric second part
                // throws, which also gives -1.
                string result = ParentDevice.SendAndReceive($"out{ID}.lock?", 500);
                if (result.ToLower().Contains("ok"))
                {
                    // its "Ok 123" we want to return the ID only
                    string[] parts = result.Split(' ');
                    if (parts.Length == 2)
                    {
                        return int.Parse(parts[1]);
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
