/*
 * Holds one motor's configuration and moves it to and from a device over a text command protocol
 * through DeviceBase.SendAndReceive. ReadParameters asks for all values with a single params?
 * query and parses the reply into the properties. SaveParameters sends each value as its own set
 * command and then a save command. The single-value helpers build commands of the form "motor.name
 * ?" and "motor.name value", and they report failure through fallback returns (0, null or false)
 * rather than exceptions. The stored Type string maps to the MotorType enum through
 * GetMotorTypeByString.
 */
using System;
using System.Linq;

namespace BRARARIO.Hardware.PowerBoard.Classes
{
    public class MotorParams : ICloneable
    {
        public string Type { get; set; }
        public int Direction { get; set; }
        public int AutoHome { get; set; }
        public int PowerOffAfterMovement { get; set; }
        public Int64 SpeedHome { get; set; }
        public Int64 Speed { get; set; }
        public Int64 MinSpeed { get; set; }
        public Int64 Acceleration { get; set; }
        public Int64 Deceleration { get; set; }
        public Int64 StepsPerRevolution { get; set; }
        public Int64 Offset { get; set; }
        public Int64 Backlash { get; set; }
        public Int64 MinValue { get; set; }
        public Int64 MaxValue { get; set; }
        public int SwitchEnable { get; set; }
        public int SwapSwitches { get; set; }

        /// <summary>
        /// The defaults describe a disabled motor. ReadParameters overwrites only the keys present
        /// in the reply, so any other property keeps its default or its earlier value.
        /// </summary>
        public MotorParams()
        {
            Type = "disabled";
            Direction = 0;
            AutoHome = 0;
            PowerOffAfterMovement = 1;
            SpeedHome = 1000;
            Speed = 5000;
            MinSpeed = 1000;
            Acceleration = 1000;
            Deceleration = 1000;
            StepsPerRevolution = 4800;
            Offset = 0;
            Backlash = 0;
            MinValue = -1;
            MaxValue = -1;
            SwitchEnable = 0;
            SwapSwitches = 0;
        }

        /// <summary>
        /// Builds a new instance and copies all sixteen properties one by one, so later changes to
        /// the copy do not reach the source.
        /// </summary>
        public object Clone()
        {
            MotorParams p = new MotorParams()
            {
                Type = this.Type,
                Direction = this.Direction,
                AutoHome = this.AutoHome,
                PowerOffAfterMovement = this.PowerOffAfterMovement,
                SpeedHome = this.SpeedHome,
                Speed = this.Speed,
                MinSpeed = this.MinSpeed,
                Acceleration = this.Acceleration,
                Deceleration = this.Deceleration,
                StepsPerRevolution = this.StepsPerRevolution,
                Offset = this.Offset,
                Backlash = this.Backlash,
                MinValue = this.MinValue,
                MaxValue = this.MaxValue,
                SwitchEnable = this.SwitchEnable,
                SwapSwitches = this.SwapSwitches
            };
            return p;
        }

        public bool ReadParameters(DeviceBase device, string motorName)
        {
            // Sets the parent board's HandleEvent flag to false before talking to the device. This
            // step is skipped when the device or its board is null.
            if (device != null)
                if (device.parentBoard != null)
                    device.parentBoard.HandleEvent = false;

            try
            {
                string s = ReadParametersComplete(device, motorName);
                // The reply must have a prefix, a colon, then key=value pairs joined by
                // semicolons. For example, "m1:type=linearstage;dir=1" yields the pairs
                // type=linearstage and dir=1. A null reply, or one without a colon, throws, and
                // the method returns false.
                string[] list = s.Split(':');
                string[] list2 = list[1].Split(';');
                foreach(string s2 in list2)
                {
                    // Keys not matched below are ignored, including an empty segment from a
                    // trailing semicolon. A known key with no '=' or with a non-numeric value
                    // throws, so the method returns false while properties set from earlier pairs
                    // keep their new values.
                    string[] list3 = s2.Split('=');
                    if (list3[0] == "type")
                        Type = list3[1];
                    else if (list3[0] == "dir")
                        Direction = Int32.Parse(list3[1]);
                    else if (list3[0] == "autohome")
                        AutoHome = Int32.Parse(list3[1]);
                    else if (list3[0] == "speed")
                        Speed = Int64.Parse(list3[1]);
                    else if (list3[0] == "speedhome")
                        SpeedHome = Int64.Parse(list3[1]);
                    else if (list3[0] == "acc")
                        Acceleration = Int64.Parse(list3[1]);
                    else if (list3[0] == "spr")
                        StepsPerRevolution = Int64.Parse(list3[1]);
                    else if (list3[0] == "offset")
                        Offset = Int64.Parse(list3[1]);
                    else if (list3[0] == "backlash")
                        Backlash = Int32.Parse(list3[1]);
                    else if (list3[0] == "min")
                        MinValue = Int64.Parse(list3[1]);
                    else if (list3[0] == "max")
                        MaxValue = Int64.Parse(list3[1]);
                    else if (list3[0] == "switchenable")
                        SwitchEnable = Int32.Parse(list3[1]);
                    else if (list3[0] == "swapswitches")
                        SwapSwitches = Int32.Parse(list3[1]);
                    else if (list3[0] == "poweroffafter")
                        PowerOffAfterMovement = Int32.Parse(list3[1]);
                }
                return true;

            }
            catch (System.Exception)
            {

            }

            return false;
        }

        /// <summary>
        /// Sends "motorName.params?" and returns the raw reply. If the call throws, including when
        /// device is null, it returns null.
        /// </summary>
        public string ReadParametersComplete(DeviceBase device, string motorName)
        {
            try
            {
                string l = device.SendAndReceive($"{motorName}.params?");
                return l;
            }
            catch (System.Exception)
            {

            }
            return null;
        }

        public bool SaveParameters(DeviceBase device, string motorName)
        {
            // Same HandleEvent switch-off as in ReadParameters.
            if (device != null)
                if (device.parentBoard != null)
                    device.parentBoard.HandleEvent = false;
            try
            {
                // Each value is written with its own command in this fixed order, and then
                // "motorName.save" is sent. The helpers' own results are not checked; only the
                // reply to save decides the result, which is true when that reply contains "ok". A
                // null device or a null save reply throws and gives false.
                SaveStringParameter(device, motorName, "type", Type);
                SaveIntParameter(device, motorName, "dir", Direction);
                SaveIntParameter(device, motorName, "autohome", AutoHome);
                SaveIntParameter(device, motorName, "poweroffafter", PowerOffAfterMovement);
                SaveIntParameter(device, motorName, "speed", Speed);
                SaveIntParameter(device, motorName, "speedhome", SpeedHome);
                SaveIntParameter(device, motorName, "acc", Acceleration);
                SaveIntParameter(device, motorName, "spr", StepsPerRevolution);
                SaveIntParameter(device, motorName, "offset", Offset);
                SaveIntParameter(device, motorName, "backlash", Backlash);
                SaveIntParameter(device, motorName, "min", MinValue);
                SaveIntParameter(device, motorName, "max", MaxValue);
                SaveIntParameter(device, motorName, "switchenable", SwitchEnable);
                SaveIntParameter(device, motorName, "swapswitches", SwapSwitches);

                string l = device.SendAndReceive($"{motorName}.save");
                return l.Contains("ok");
            }
            catch (System.Exception)
            {

            }
            return false;
        }



        /// <summary>
        /// Maps the lowercase type strings to MotorType, so "filterwheel" gives ND_Filterwheel.
        /// Matching is case-sensitive, and any other string, including null, gives Disabled.
        /// </summary>
        public static MotorType GetMotorTypeByString(string typeString)
        {
            switch (typeString)
            {
                case "disabled":
                    return MotorType.Disabled;
                case "rotarystage":
                    return MotorType.Rotarystage;
                case "linearstage":
                    return MotorType.Linearstage;
                case "polarizer":
                    return MotorType.Polarizer;
                case "filterwheel":
                    return MotorType.ND_Filterwheel;
                case "nd_linear1":
                    return MotorType.ND_Linear1;
                case "nd_linear2":
                    return MotorType.ND_Linear2;
                case "alignx":
                    return MotorType.AlignX;
                case "aligny":
                    return MotorType.AlignY;
                default:
                    return MotorType.Disabled;
            }
        }

        public MotorType GetMotorType()
        {
            return GetMotorTypeByString(Type);
        }

        /// <summary>
        /// Sends "motorName.valueName ?" (note the space before '?') and parses the text after the
        /// last '='. For the reply "pos=5" it returns 5. A null reply, a failed call or a
        /// non-integer value all give 0, which cannot be told apart from a real 0.
        /// </summary>
        public Int32 ReadIntParameter(DeviceBase device, string motorName, string valueName)
        {
            try
            {
                string l = device.SendAndReceive(motorName + "." + valueName + " ?");
                if(l != null)
                {
                    l = CheckInputString(l);
                    return Int32.Parse(l);
                }
            }
            catch (System.Exception)
            {

            }
            return 0;
        }

        /// <summary>
        /// Sends the same query as ReadIntParameter but returns the text unparsed. A null reply
        /// passes through as null, and a failed call also gives null.
        /// </summary>
        public string ReadStringParameter(DeviceBase device, string motorName, string valueName)
        {
            try
            {
                string l = device.SendAndReceive(motorName + "." + valueName + " ?");
                return CheckInputString(l);
            }
            catch (System.Exception)
            {

            }
            return null;
        }

        /// <summary>
        /// Sends "motorName.valueName value", for example "m1.type linearstage". It returns true
        /// only when the reply contains "ok"; a null reply or a failed call gives false.
        /// </summary>
        public bool SaveStringParameter(DeviceBase device, string motorName, string valueName, string value)
        {
            try
            {
                string l = device.SendAndReceive($"{motorName}.{valueName} {value}");
                return l.Contains("ok");
            }
            catch (System.Exception)
            {

            }
            return false;
        }

        /// <summary>
        /// Works like SaveStringParameter with the number formatted into the command. Int
        /// properties widen to Int64 at the call.
        /// </summary>
        public bool SaveIntParameter
            (DeviceBase device, string motorName, string valueName, Int64 value)
        {
            try
            {
                string l = device.SendAndReceive($"{motorName}.{valueName} {value}");
                return l.Contains("ok");
            }
            catch (System.Exception)
            {

            }
            return false;
        }

        // INPUT: pos=5 /  pos / param0=0
        // OUTPUT: 5
        private string CheckInputString(string s)
        {
            // Only the text after the last '=' is kept, so "a=b=c" gives "c". Null, and text
            // without '=', are returned unchanged.
            if (s != null && s.Contains("="))
            {
                string[] list = s.Split('=');
                return list.Last();
            }
            return s;
        }
    }
}
