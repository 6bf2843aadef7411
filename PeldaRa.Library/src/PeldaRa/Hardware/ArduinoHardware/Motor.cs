/*
 * Drives one motor channel of an Arduino-based controller board and keeps that motor's
 * configuration, saving it to and loading it from XML attributes chosen by the motor type.
 * Commands go as text through the parent MotorControl's port, each prefixed with a per-motor
 * string. Most command methods share one pattern: return early when the port is null or closed,
 * send a command, and treat a reply containing "ok" as success. A cached last position links
 * SetPosition, ReadPosition, Here, SetStoredPosition and Home, so the backlash decision in
 * SetPosition depends on which of them ran last. Filter-wheel moves and homing close a shutter on
 * another controller first and reopen it afterwards through two shared fields, and polarizer
 * angles become steps through a steps-per-revolution count and per-laser offsets.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Xml;
using System.Drawing;

using Newtonsoft.Json;

using PeldaRa.Library.Tools;
using PeldaRa.Library.Math;
using static PeldaRa.Library.Global;
using PeldaRa.Hardware.LightSource;

namespace PeldaRa.Hardware.ArduinoHardware
{
    /// <summary>
    /// One flat class holds the settings of every motor type, and Type decides which fields take
    /// effect, as the switches in WriteXml and ReadXml show. Newtonsoft.Json sees the public fields
    /// and Type but skips the JsonIgnore fields, which are parent and the two shutter references,
    /// so a deserialized Motor has no parent until one is assigned.
    /// </summary>
    public class Motor
    {
        /// <summary>
        /// Leaves parent null, motorNumber at -1 and motorString empty, so any method that reaches
        /// parent.Port throws a NullReferenceException until parent is set.
        /// </summary>
        public Motor()
        {
        }

        /// <summary>
        /// number is the zero-based channel index on the parent board; it is kept as motorNumber
        /// and also turned into the command and attribute prefix.
        /// </summary>
        public Motor(MotorControl parent, int number)
        {
            this.parent = parent;
            this.motorNumber = number;
            // The prefix is 1-based: motor number 0 sends commands as "motor1.".
            this.motorString = "motor" + (number + 1).ToString() + ".";
            this.Name = "";
        }

        /// <summary>
        /// Owning controller: every command in this class goes through its Port, and GetHardwareID
        /// reads its Serialnumber.
        /// </summary>
        [JsonIgnore]
        public MotorControl parent = null;

        /// <summary>
        /// Zero-based index that GetHardwareID prints unchanged, so the ID uses 0 where the command
        /// prefix uses 1. Example: index 0 gives the ID suffix ";0" and the prefix "motor1.".
        /// </summary>
        public int motorNumber = -1;
        /// <summary>
        /// Prefix of every per-motor command and every XML attribute name in this class. It stays
        /// empty after the parameterless constructor, and commands and attributes then carry no
        /// motor prefix.
        /// </summary>
        public string motorString = "";

        /// <summary>
        /// Shutter closed before the current filter-wheel move or home, kept so the same call can
        /// reopen it, then set back to null. A single close step sets at most one of this field and
        /// alignShutter, because it breaks right after setting either.
        /// </summary>
        [JsonIgnore]
        internal MultiControl multiShutter = null;

        /// <summary>
        /// Same role as multiShutter, but for an AlignmentControl. The reopen blocks test
        /// multiShutter first, so this one is reopened only when multiShutter is null.
        /// </summary>
        [JsonIgnore]
        internal AlignmentControl alignShutter = null;

        public bool ShowInToolsHardwareMenu = true;

        /// <summary>
        /// Read only by the path overload of SetFilterWheelPosition, which then homes before each
        /// wheel move.
        /// </summary>
        public bool HomeBeforeMovement = false;
        public bool HomeAtStartup = false;
        /// <summary>
        /// A successful Home sets this to true; no code in this class sets it back to false.
        /// </summary>
        public bool IsHomed = false;

        public string Name = "";

        /// <summary>
        /// Twelve named slots. LinearStage saves and loads slots 1 to 4, LinearStageLong and
        /// RotaryStage slots 1 to 12, while MoveToPosition, SetStoredPosition and GetStoredPosition
        /// reach only slots 1 to 8.
        /// </summary>
        public string NamePosition1 = "";
        public string NamePosition2 = "";
        public string NamePosition3 = "";
        public string NamePosition4 = "";
        public string NamePosition5 = "";
        public string NamePosition6 = "";
        public string NamePosition7 = "";
        public string NamePosition8 = "";
        public string NamePosition9 = "";
        public string NamePosition10 = "";
        public string NamePosition11 = "";
        public string NamePosition12 = "";

        /// <summary>
        /// Step targets, sent unchanged as "position N". A Polarizer reuses Position1 as its single
        /// saved position under the attribute name "Position".
        /// </summary>
        public int Position1 = 0;
        public int Position2 = 0;
        public int Position3 = 0;
        public int Position4 = 0;
        public int Position5 = 0;
        public int Position6 = 0;
        public int Position7 = 0;
        public int Position8 = 0;
        public int Position9 = 0;
        public int Position10 = 0;
        public int Position11 = 0;
        public int Position12 = 0;

        /// <summary>
        /// A false flag hides its slot from MoveToPosition and SetStoredPosition, but
        /// GetStoredPosition still returns the slot's value.
        /// </summary>
        public bool Position1IsAvailable = true;
        public bool Position2IsAvailable = true;
        public bool Position3IsAvailable = true;
        public bool Position4IsAvailable = true;
        public bool Position5IsAvailable = true;
        public bool Position6IsAvailable = true;
        public bool Position7IsAvailable = true;
        public bool Position8IsAvailable = true;
        public bool Position9IsAvailable = true;
        public bool Position10IsAvailable = true;
        public bool Position11IsAvailable = true;
        public bool Position12IsAvailable = true;

        public bool PositionIsValid = true;

        /// <summary>
        /// Label lists for the two wheels; the two defaults differ in content. FilterWheel and
        /// FilterWheel3 keep 8-entry lists, while FilterWheel2 has both arrays replaced with a
        /// fixed 11-entry list by ReadXml and ReadType.
        /// </summary>
        public string[] Filter1Strings = new string[] { "0", "0.2", "0.4", "0.6", "0.8", "1", "1.5", "2" };
        public string[] Filter2Strings = new string[] { "0", "0.5", "0.1", "1", "2", "3", "4", "infinite" };

        /// <summary>
        /// Saved and loaded only for filter-wheel types, defaulting to "None" in both this
        /// initializer and ReadXml.
        /// </summary>
        public string UsedShutterForInfinite = "None";
        public bool FilterwheelUseLeftOrRightEntrance = false;

        /// <summary>
        /// Shutter settings, saved and loaded only when Type is Shutter. Filter-wheel moves on any
        /// motor read ShutterClosedForFilterwheel from motors[6] of each MultiControl or
        /// AlignmentControl to decide whether to close that controller's shutter.
        /// </summary>
        public eShutterMode ShutterMode = eShutterMode.OpenForExperiment;
        public bool ShutterClosedForFilterwheel = true;
        public bool ShutterClosedForSetupChange = true;
        public bool ShutterClosedForLaserCrossing = true;
        public double ShutterClosedForLaserCrossingValue = 0.0;
        public PeldaRa.Library.Math.Unit ShutterClosedForLaserCrossingUnit = PeldaRa.Library.Math.Unit.Nanometer;

        public string ConnectedMotorID = "";
        
        /// <summary>
        /// Polarizer offset in the same units as the angle passed to SetPolarizerPosition, added
        /// before the division by 360. It is also the fallback for lasers without an entry in
        /// PolarizerOffsets and whenever the per-laser lookup fails.
        /// </summary>
        public double Offset = 0.0;

        /// <summary>
        /// Per-path filter-wheel offsets. The right path uses FilterOffset1 and every other path
        /// FilterOffset2, each cast to int before comparison with the controller's offset. Example:
        /// 12.7 becomes 12 and -3.9 becomes -3.
        /// </summary>
        public double FilterOffset1 = 0.0;
        public double FilterOffset2 = 0.0;
        public string FilterPath1Name = "path 1";
        public string FilterPath2Name = "path 2";

        /// <summary>
        /// Overshoot in steps for downward moves in SetPosition; 0 or a negative value turns
        /// compensation off, because the check requires Backlash &gt; 0.
        /// </summary>
        public int Backlash = 0;

        /// <summary>
        /// Per-laser polarizer offsets keyed by GUID string. SetPolarizerOffset updates an existing
        /// entry before adding one, and GetPolarizerOffset returns the first match.
        /// </summary>
        public List<PolarizerOffset> PolarizerOffsets = new List<PolarizerOffset>();

        /// <summary>
        /// Null until read from the controller. Home refreshes it after each successful homing and
        /// the polarizer methods read it when missing; while it stays null they compute with 1200
        /// steps per revolution.
        /// </summary>
        public int? StepsPerRevolution=null;
        /// <summary>
        /// Last position known to have been reached, used only to choose the approach direction in
        /// SetPosition. It is updated on ok replies, by ReadPosition and Here, and reset to 0 by
        /// Home.
        /// </summary>
        private int _currentPosition = 0;
        /// <summary>
        /// Reply text gathered byte by byte by GetResultString; StartMoveToPosition clears it
        /// before sending.
        /// </summary>
        private string resultString = "";

        /// <summary>
        /// Selects which XML attributes are saved and loaded, the command format of filter-wheel
        /// moves, and the follow-up move after Home. ReadXml sets it; ReadType and GetType only
        /// return a value and leave it unchanged.
        /// </summary>
        public eMotorType Type { get; set; }

        /// <summary>
        /// Builds an identifier from the parent's serial number and the zero-based motorNumber, so
        /// parent must be set.
        /// </summary>
        public string GetHardwareID()
        {
            // Example: serial "A12" and motor 2 give "A12;2".
            string guid = string.Format("{0};{1:d}", parent.Serialnumber, motorNumber);
            return guid;
        }

        /// <summary>
        /// This hides Object.GetType; a call through an object reference reaches Object.GetType
        /// instead. Returns Disabled without querying when the port is closed.
        /// </summary>
        public eMotorType GetType()
        {
            eMotorType type = eMotorType.Disabled;
            if (parent.Port != null && parent.Port.IsOpen)
                type = ReadType();

            return type;
        }

        /// <summary>
        /// Writes the common attributes, then only those belonging to the current Type. ReadXml
        /// must use the same prefixes and names.
        /// </summary>
        public void WriteXml(XmlTextWriter xmlOut)
        {
            xmlOut.WriteAttributeString(motorString + "Type", XML.ConvertToString(Type));
            xmlOut.WriteAttributeString(motorString + "Name", Name);
            xmlOut.WriteAttributeString(motorString + "ShowInToolsHardwareMenu", ShowInToolsHardwareMenu.ToString());
            xmlOut.WriteAttributeString(motorString + "HomeBeforeMovement", HomeBeforeMovement.ToString());
            xmlOut.WriteAttributeString(motorString + "HomeAtStartup", HomeAtStartup.ToString());
            xmlOut.WriteAttributeString(motorString + "PositionIsValid", XML.ConvertToString(PositionIsValid));
            xmlOut.WriteAttributeString(motorString + "ConnectedMotorID", ConnectedMotorID);
            xmlOut.WriteAttributeString(motorString + "Backlash", Backlash.ToString());
            // Types without a case here, such as Disabled and Alignment, write only the common
            // attributes above.
            switch (Type)
            {
                case eMotorType.FilterWheel:
                case eMotorType.FilterWheel2:
                case eMotorType.FilterWheel3:
                    // FilterWheel2 labels are written too, but on load ReadXml replaces them with
                    // its fixed list.
                    xmlOut.WriteAttributeString(motorString + "Filter1Strings", XML.StringArrayToString(Filter1Strings));
                    xmlOut.WriteAttributeString(motorString + "Filter2Strings", XML.StringArrayToString(Filter2Strings));
                    xmlOut.WriteAttributeString(motorString + "UsedShutterForInfinite", UsedShutterForInfinite);
                    xmlOut.WriteAttributeString(motorString + "UseLeftOrRightEntrance", XML.ConvertToString(FilterwheelUseLeftOrRightEntrance));
                    xmlOut.WriteAttributeString(motorString + "FilterOffset1", XML.ConvertToString(FilterOffset1));
                    xmlOut.WriteAttributeString(motorString + "FilterOffset2", XML.ConvertToString(FilterOffset2));
                    xmlOut.WriteAttributeString(motorString + "FilterPath1Name", FilterPath1Name);
                    xmlOut.WriteAttributeString(motorString + "FilterPath2Name", FilterPath2Name);
                    break;
                // LinearStage saves only slots 1 to 4. Slots 5 to 12 keep their in-memory values
                // and are not written.
                case eMotorType.LinearStage:
                    xmlOut.WriteAttributeString(motorString + "NamePosition1", NamePosition1);
                    xmlOut.WriteAttributeString(motorString + "Position1", XML.ConvertToString(Position1));
                    xmlOut.WriteAttributeString(motorString + "Position1IsAvailable", XML.ConvertToString(Position1IsAvailable));
                    xmlOut.WriteAttributeString(motorString + "NamePosition2", NamePosition2);
                    xmlOut.WriteAttributeString(motorString + "Position2", XML.ConvertToString(Position2));
                    xmlOut.WriteAttributeString(motorString + "Position2IsAvailable", XML.ConvertToString(Position2IsAvailable));
                    xmlOut.WriteAttributeString(motorString + "NamePosition3", NamePosition3);
                    xmlOut.WriteAttributeString(motorString + "Position3", XML.ConvertToString(Position3));
                    xmlOut.WriteAttributeString(motorString + "Position3IsAvailable", XML.ConvertToString(Position3IsAvailable));
                    xmlOut.WriteAttributeString(motorString + "NamePosition4", NamePosition4);
                    xmlOut.WriteAttributeString(motorString + "Position4", XML.ConvertToString(Position4));
                    xmlOut.WriteAttributeString(motorString + "Position4IsAvailable", XML.ConvertToString(Position4IsAvailable));
                    break;
                // LinearStageLong and RotaryStage save all twelve slots, each as its name, step
                // value and availability flag.
                case eMotorType.LinearStageLong:
                case eMotorType.RotaryStage:
                    xmlOut.WriteAttributeString(motorString + "NamePosition1", NamePosition1);
                    xmlOut.WriteAttributeString(motorString + "Position1", XML.ConvertToString(Position1));
                    xmlOut.WriteAttributeString(motorString + "Position1IsAvailable", XML.ConvertToString(Position1IsAvailable));
                    xmlOut.WriteAttributeString(motorString + "NamePosition2", NamePosition2);
                    xmlOut.WriteAttributeString(motorString + "Position2", XML.ConvertToString(Position2));
                    xmlOut.WriteAttributeString(motorString + "Position2IsAvailable", XML.ConvertToString(Position2IsAvailable));
                    xmlOut.WriteAttributeString(motorString + "NamePosition3", NamePosition3);
                    xmlOut.WriteAttributeString(motorString + "Position3", XML.ConvertToString(Position3));
                    xmlOut.WriteAttributeString(motorString + "Position3IsAvailable", XML.ConvertToString(Position3IsAvailable));
                    xmlOut.WriteAttributeString(motorString + "NamePosition4", NamePosition4);
                    xmlOut.WriteAttributeString(motorString + "Position4", XML.ConvertToString(Position4));
                    xmlOut.WriteAttributeString(motorString + "Position4IsAvailable", XML.ConvertToString(Position4IsAvailable));
                    xmlOut.WriteAttributeString(motorString + "NamePosition5", NamePosition5);
                    xmlOut.WriteAttributeString(motorString + "Position5", XML.ConvertToString(Position5));
                    xmlOut.WriteAttributeString(motorString + "Position5IsAvailable", XML.ConvertToString(Position5IsAvailable));
                    xmlOut.WriteAttributeString(motorString + "NamePosition6", NamePosition6);
                    xmlOut.WriteAttributeString(motorString + "Position6", XML.ConvertToString(Position6));
                    xmlOut.WriteAttributeString(motorString + "Position6IsAvailable", XML.ConvertToString(Position6IsAvailable));
                    xmlOut.WriteAttributeString(motorString + "NamePosition7", NamePosition7);
                    xmlOut.WriteAttributeString(motorString + "Position7", XML.ConvertToString(Position7));
                    xmlOut.WriteAttributeString(motorString + "Position7IsAvailable", XML.ConvertToString(Position7IsAvailable));
                    xmlOut.WriteAttributeString(motorString + "NamePosition8", NamePosition8);
                    xmlOut.WriteAttributeString(motorString + "Position8", XML.ConvertToString(Position8));
                    xmlOut.WriteAttributeString(motorString + "Position8IsAvailable", XML.ConvertToString(Position8IsAvailable));
                    xmlOut.WriteAttributeString(motorString + "NamePosition9", NamePosition9);
                    xmlOut.WriteAttributeString(motorString + "Position9", XML.ConvertToString(Position9));
                    xmlOut.WriteAttributeString(motorString + "Position9IsAvailable", XML.ConvertToString(Position9IsAvailable));
                    xmlOut.WriteAttributeString(motorString + "NamePosition10", NamePosition10);
                    xmlOut.WriteAttributeString(motorString + "Position10", XML.ConvertToString(Position10));
                    xmlOut.WriteAttributeString(motorString + "Position10IsAvailable", XML.ConvertToString(Position10IsAvailable));
                    xmlOut.WriteAttributeString(motorString + "NamePosition11", NamePosition11);
                    xmlOut.WriteAttributeString(motorString + "Position11", XML.ConvertToString(Position11));
                    xmlOut.WriteAttributeString(motorString + "Position11IsAvailable", XML.ConvertToString(Position11IsAvailable));
                    xmlOut.WriteAttributeString(motorString + "NamePosition12", NamePosition12);
                    xmlOut.WriteAttributeString(motorString + "Position12", XML.ConvertToString(Position12));
                    xmlOut.WriteAttributeString(motorString + "Position12IsAvailable", XML.ConvertToString(Position12IsAvailable));
                    break;
                // Position1 is written under the plain name "Position". The per-laser list is
                // flattened by PolarizerOffset.OffsetsToString and rebuilt by OffsetsFromString in
                // ReadXml.
                case eMotorType.Polarizer:
                    xmlOut.WriteAttributeString(motorString + "Position", XML.ConvertToString(Position1));
                    xmlOut.WriteAttributeString(motorString + "Offset", XML.ConvertToString(Offset));
                    xmlOut.WriteAttributeString(motorString + "PolarizerOffsets", PolarizerOffset.OffsetsToString(PolarizerOffsets));
                    break;
                // The ShutterClosedForFilterwheel value saved here is the one that filter-wheel
                // moves on other motors check through motors[6].
                case eMotorType.Shutter:
                    xmlOut.WriteAttributeString(motorString + "ShutterMode", XML.ConvertToString(ShutterMode));
                    xmlOut.WriteAttributeString(motorString + "ShutterClosedForFilterwheel", XML.ConvertToString(ShutterClosedForFilterwheel));
                    xmlOut.WriteAttributeString(motorString + "ShutterClosedForSetupChange", XML.ConvertToString(ShutterClosedForSetupChange));
                    xmlOut.WriteAttributeString(motorString + "ShutterClosedForLaserCrossing", XML.ConvertToString(ShutterClosedForLaserCrossing));
                    xmlOut.WriteAttributeString(motorString + "ShutterClosedForLaserCrossingValue", XML.ConvertToString(ShutterClosedForLaserCrossingValue));
                    xmlOut.WriteAttributeString(motorString + "ShutterClosedForLaserCrossingUnit", XML.ConvertToString(ShutterClosedForLaserCrossingUnit));
                    break;
            }
        }

        /// <summary>
        /// Fields outside the case for the loaded Type keep their current values, so reading into
        /// an existing Motor leaves settings of other types in place. motorString must already be
        /// set, because every attribute name is built from it.
        /// </summary>
        public void ReadXml(XmlTextReader xmlIn)
        {
            // Each attribute is prefixed with motorString, so several motors can share one XML
            // element. A missing Type reads as Disabled, and then only the common attributes are
            // read.
            Type = (eMotorType)XML.ConvertFromString(typeof(eMotorType), XML.GetAttribute(xmlIn, motorString + "Type", eMotorType.Disabled.ToString()));
            Name = XML.GetAttribute(xmlIn, motorString + "Name", "");
            ShowInToolsHardwareMenu = (bool)XML.ConvertFromString(typeof(bool), XML.GetAttribute(xmlIn, motorString + "ShowInToolsHardwareMenu", "True"));
            HomeBeforeMovement = (bool)XML.ConvertFromString(typeof(bool), XML.GetAttribute(xmlIn, motorString + "HomeBeforeMovement", "False"));
            HomeAtStartup = (bool)XML.ConvertFromString(typeof(bool), XML.GetAttribute(xmlIn, motorString + "HomeAtStartup", "False"));
            PositionIsValid = (bool)XML.ConvertFromString(typeof(bool), XML.GetAttribute(xmlIn, motorString + "PositionIsValid", "True"));
            ConnectedMotorID = XML.GetAttribute(xmlIn, motorString + "ConnectedMotorID", "");
            // int.Parse throws FormatException on a non-numeric Backlash attribute, which ends
            // ReadXml before the type-specific fields are read.
            Backlash = int.Parse(XML.GetAttribute(xmlIn, motorString + "Backlash", "0"));

            switch (Type)
            {
                case eMotorType.FilterWheel:
                case eMotorType.FilterWheel2:
                    // In the default strings, the leading 8 matches the eight entries that follow.
                    Filter1Strings = XML.StringArrayFromString(XML.GetAttribute(xmlIn, motorString + "Filter1Strings", "8|0|0.2|0.4|0.6|0.8|1|1.5|2"));
                    Filter2Strings = XML.StringArrayFromString(XML.GetAttribute(xmlIn, motorString + "Filter2Strings", "8|0|0.5|0.1|1|2|3|4|infinite"));
                    // FilterWheel2 always gets the fixed 11-entry label list; the labels just read
                    // from XML are discarded.
                    if (Type == eMotorType.FilterWheel2)
                    {
                        Filter1Strings = new string[] {"0", "0.1", "0.2", "0.3", "0.4", "0.5", "0.8", "1", "2", "3", "4"};
                        Filter2Strings = new string[] { "0", "0.1", "0.2", "0.3", "0.4", "0.5", "0.8", "1", "2", "3", "4" };
                    }
                    UsedShutterForInfinite = XML.GetAttribute(xmlIn, motorString + "UsedShutterForInfinite", "None");
                    FilterwheelUseLeftOrRightEntrance = (bool)XML.ConvertFromString(typeof(bool), XML.GetAttribute(xmlIn, motorString + "UseLeftOrRightEntrance", "False"));
                    FilterOffset1 = XML.StringToDouble(XML.GetAttribute(xmlIn, motorString + "FilterOffset1", "0"));
                    FilterOffset2 = XML.StringToDouble(XML.GetAttribute(xmlIn, motorString + "FilterOffset2", "0"));
                    FilterPath1Name = XML.GetAttribute(xmlIn, motorString + "FilterPath1Name", "path 1");
                    FilterPath2Name = XML.GetAttribute(xmlIn, motorString + "FilterPath2Name", "path 2");
                    break;
                // FilterWheel3 jumps into the shared filter-wheel block. The FilterWheel2 override
                // there does not apply to it, so FilterWheel3 keeps the labels read from XML.
                case eMotorType.FilterWheel3:
                    goto case eMotorType.FilterWheel;
                // LinearStage loads only slots 1 to 4, matching what WriteXml saves for it.
                case eMotorType.LinearStage:
                    NamePosition1 = XML.GetAttribute(xmlIn, motorString + "NamePosition1", "Pos. 1");
                    Position1 = (int)XML.ConvertFromString(typeof(int), XML.GetAttribute(xmlIn, motorString + "Position1", "0"));
                    Position1IsAvailable = (bool)XML.ConvertFromString(typeof(bool), XML.GetAttribute(xmlIn, motorString + "Position1IsAvailable", "True"));
                    NamePosition2 = XML.GetAttribute(xmlIn, motorString + "NamePosition2", "Pos. 2");
                    Position2 = (int)XML.ConvertFromString(typeof(int), XML.GetAttribute(xmlIn, motorString + "Position2", "0"));
                    Position2IsAvailable = (bool)XML.ConvertFromString(typeof(bool), XML.GetAttribute(xmlIn, motorString + "Position2IsAvailable", "True"));
                    NamePosition3 = XML.GetAttribute(xmlIn, motorString + "NamePosition3", "Pos. 3");
                    Position3 = (int)XML.ConvertFromString(typeof(int), XML.GetAttribute(xmlIn, motorString + "Position3", "0"));
                    Position3IsAvailable = (bool)XML.ConvertFromString(typeof(bool), XML.GetAttribute(xmlIn, motorString + "Position3IsAvailable", "True"));
                    NamePosition4 = XML.GetAttribute(xmlIn, motorString + "NamePosition4", "Pos. 4");
                    Position4 = (int)XML.ConvertFromString(typeof(int), XML.GetAttribute(xmlIn, motorString + "Position4", "0"));
                    Position4IsAvailable = (bool)XML.ConvertFromString(typeof(bool), XML.GetAttribute(xmlIn, motorString + "Position4IsAvailable", "True"));
                    break;
                case eMotorType.LinearStageLong:
                case eMotorType.RotaryStage:
                    NamePosition1 = XML.GetAttribute(xmlIn, motorString + "NamePosition1", "Pos. 1");
                    Position1 = (int)XML.ConvertFromString(typeof(int), XML.GetAttribute(xmlIn, motorString + "Position1", "0"));
                    Position1IsAvailable = (bool)XML.ConvertFromString(typeof(bool), XML.GetAttribute(xmlIn, motorString + "Position1IsAvailable", "True"));
                    NamePosition2 = XML.GetAttribute(xmlIn, motorString + "NamePosition2", "Pos. 2");
                    Position2 = (int)XML.ConvertFromString(typeof(int), XML.GetAttribute(xmlIn, motorString + "Position2", "0"));
                    Position2IsAvailable = (bool)XML.ConvertFromString(typeof(bool), XML.GetAttribute(xmlIn, motorString + "Position2IsAvailable", "True"));
                    NamePosition3 = XML.GetAttribute(xmlIn, motorString + "NamePosition3", "Pos. 3");
                    Position3 = (int)XML.ConvertFromString(typeof(int), XML.GetAttribute(xmlIn, motorString + "Position3", "0"));
                    Position3IsAvailable = (bool)XML.ConvertFromString(typeof(bool), XML.GetAttribute(xmlIn, motorString + "Position3IsAvailable", "True"));
                    NamePosition4 = XML.GetAttribute(xmlIn, motorString + "NamePosition4", "Pos. 4");
                    Position4 = (int)XML.ConvertFromString(typeof(int), XML.GetAttribute(xmlIn, motorString + "Position4", "0"));
                    Position4IsAvailable = (bool)XML.ConvertFromString(typeof(bool), XML.GetAttribute(xmlIn, motorString + "Position4IsAvailable", "True"));
                    NamePosition5 = XML.GetAttribute(xmlIn, motorString + "NamePosition5", "Pos. 5");
                    Position5 = (int)XML.ConvertFromString(typeof(int), XML.GetAttribute(xmlIn, motorString + "Position5", "0"));
                    Position5IsAvailable = (bool)XML.ConvertFromString(typeof(bool), XML.GetAttribute(xmlIn, motorString + "Position5IsAvailable", "True"));
                    NamePosition6 = XML.GetAttribute(xmlIn, motorString + "NamePosition6", "Pos. 6");
                    Position6 = (int)XML.ConvertFromString(typeof(int), XML.GetAttribute(xmlIn, motorString + "Position6", "0"));
                    Position6IsAvailable = (bool)XML.ConvertFromString(typeof(bool), XML.GetAttribute(xmlIn, motorString + "Position6IsAvailable", "True"));
                    NamePosition7 = XML.GetAttribute(xmlIn, motorString + "NamePosition7", "Pos. 7");
                    Position7 = (int)XML.ConvertFromString(typeof(int), XML.GetAttribute(xmlIn, motorString + "Position7", "0"));
                    Position7IsAvailable = (bool)XML.ConvertFromString(typeof(bool), XML.GetAttribute(xmlIn, motorString + "Position7IsAvailable", "True"));
                    NamePosition8 = XML.GetAttribute(xmlIn, motorString + "NamePosition8", "Pos. 8");
                    Position8 = (int)XML.ConvertFromString(typeof(int), XML.GetAttribute(xmlIn, motorString + "Position8", "0"));
                    Position8IsAvailable = (bool)XML.ConvertFromString(typeof(bool), XML.GetAttribute(xmlIn, motorString + "Position8IsAvailable", "True"));
                    NamePosition9 = XML.GetAttribute(xmlIn, motorString + "NamePosition9", "Pos. 9");
                    Position9 = (int)XML.ConvertFromString(typeof(int), XML.GetAttribute(xmlIn, motorString + "Position9", "0"));
                    // Positions 9 to 12 default to unavailable when their attributes are missing;
                    // positions 1 to 8 default to available.
                    Position9IsAvailable = (bool)XML.ConvertFromString(typeof(bool), XML.GetAttribute(xmlIn, motorString + "Position9IsAvailable", "False"));
                    NamePosition10 = XML.GetAttribute(xmlIn, motorString + "NamePosition10", "Pos. 10");
                    Position10 = (int)XML.ConvertFromString(typeof(int), XML.GetAttribute(xmlIn, motorString + "Position10", "0"));
                    Position10IsAvailable = (bool)XML.ConvertFromString(typeof(bool), XML.GetAttribute(xmlIn, motorString + "Position10IsAvailable", "False"));
                    NamePosition11 = XML.GetAttribute(xmlIn, motorString + "NamePosition11", "Pos. 11");
                    Position11 = (int)XML.ConvertFromString(typeof(int), XML.GetAttribute(xmlIn, motorString + "Position11", "0"));
                    Position11IsAvailable = (bool)XML.ConvertFromString(typeof(bool), XML.GetAttribute(xmlIn, motorString + "Position11IsAvailable", "False"));
                    NamePosition12 = XML.GetAttribute(xmlIn, motorString + "NamePosition12", "Pos. 12");
                    Position12 = (int)XML.ConvertFromString(typeof(int), XML.GetAttribute(xmlIn, motorString + "Position12", "0"));
                    Position12IsAvailable = (bool)XML.ConvertFromString(typeof(bool), XML.GetAttribute(xmlIn, motorString + "Position12IsAvailable", "False"));
                    break;
                case eMotorType.Polarizer:
                    // A polarizer keeps its single position in Position1 under the attribute name
                    // "Position", matching WriteXml.
                    Position1 = (int)XML.ConvertFromString(typeof(int), XML.GetAttribute(xmlIn, motorString + "Position", "0"));
                    Offset = XML.StringToDouble(XML.GetAttribute(xmlIn, motorString + "Offset", "0"));
                    PolarizerOffsets = PolarizerOffset.OffsetsFromString(XML.GetAttribute(xmlIn, motorString + "PolarizerOffsets", "0"));
                    break;
                case eMotorType.Shutter:
                    ShutterMode = (eShutterMode)XML.ConvertFromString(typeof(eShutterMode), XML.GetAttribute(xmlIn, motorString + "ShutterMode", eShutterMode.OpenForExperiment.ToString()));
                    ShutterClosedForFilterwheel = (bool)XML.ConvertFromString(typeof(bool), XML.GetAttribute(xmlIn, motorString + "ShutterClosedForFilterwheel", "True"));
                    ShutterClosedForSetupChange = (bool)XML.ConvertFromString(typeof(bool), XML.GetAttribute(xmlIn, motorString + "ShutterClosedForSetupChange", "True"));
                    ShutterClosedForLaserCrossing = (bool)XML.ConvertFromString(typeof(bool), XML.GetAttribute(xmlIn, motorString + "ShutterClosedForLaserCrossing", "True"));
                    ShutterClosedForLaserCrossingValue = XML.StringToDouble(XML.GetAttribute(xmlIn, motorString + "ShutterClosedForLaserCrossingValue", "0"));
                    ShutterClosedForLaserCrossingUnit = (PeldaRa.Library.Math.Unit)XML.ConvertFromString(typeof(PeldaRa.Library.Math.Unit), XML.GetAttribute(xmlIn, motorString + "ShutterClosedForLaserCrossingUnit", PeldaRa.Library.Math.Unit.Nanometer.ToString()));
                    break;
            }
        }

        /// <summary>
        /// Classifies the motor from the controller's free-text reply by substring match. No reply,
        /// or an unknown reply, yields Disabled.
        /// </summary>
        public virtual eMotorType ReadType()
        {
            if (parent.Port == null || !parent.Port.IsOpen)
                return eMotorType.Disabled;

            // Stale bytes are dropped so the type query reads only its own reply.
            parent.DiscardInBuffer();
            string answer = parent.Port.Command(motorString + "type ?", "\r", 1000, 50);

            // Lowercasing makes every match case-insensitive. The checks run in a fixed order, so
            // a reply containing "disabled" gives Disabled whatever else it contains.
            string lower = answer.ToLower();
            if (lower.Contains("disabled"))
                return eMotorType.Disabled;
            if (lower.Contains("filterwheel"))
            {
                // The "filterwheel2child" and "filterwheel3child" checks sit inside the parent
                // checks because their names contain the parent names. Child wheels report
                // Disabled, so they are not treated as separate motors.
                if (lower.Contains("filterwheel2"))
                {
                    // This overwrites any filter labels loaded from XML with the fixed 11-entry
                    // list.
                    this.Filter1Strings = new string[] { "0", "0.1", "0.2", "0.3", "0.4", "0.5", "0.8", "1", "2", "3", "4" };
                    this.Filter2Strings = new string[] { "0", "0.1", "0.2", "0.3", "0.4", "0.5", "0.8", "1", "2", "3", "4" };
                    if (lower.Contains("filterwheel2child"))
                        return eMotorType.Disabled;
                    else
                        return eMotorType.FilterWheel2;
                }
                else if (lower.Contains("filterwheel3"))
                {
                    if (lower.Contains("filterwheel3child"))
                        return eMotorType.Disabled;
                    else
                        return eMotorType.FilterWheel3;
                }
                else
                    return eMotorType.FilterWheel;
            }
            // "linearstagelong" must be tested before "linearstage", which is a substring of it.
            if (answer.ToLower().Contains("linearstagelong"))
                return eMotorType.LinearStageLong;
            if (answer.ToLower().Contains("linearstage"))
                return eMotorType.LinearStage;
            if (answer.ToLower().Contains("rotarystage"))
                return eMotorType.RotaryStage;
            if (answer.ToLower().Contains("polarizer"))
                return eMotorType.Polarizer;
            // Alignment is returned here, but WriteXml and ReadXml have no case for it, so such a
            // motor persists only the common attributes.
            if (answer.ToLower().Contains("alignment"))
                return eMotorType.Alignment;

            return eMotorType.Disabled;
        }

        /// <summary>
        /// "on" and "off" carry no motor prefix, so they address the board as a whole.
        /// </summary>
        public virtual bool Enable()
        {
            string answer = "";
            if (parent.Port == null || !parent.Port.IsOpen)
                return false;

            // Success means the reply contains "ok" in any letter case, so an empty reply fails.
            // SetPosition, Home, Here and the other setters in this class use the same test.
            answer = parent.Port.Command("on", "\r", 500, 50);
            if (answer.ToLower().Contains("ok"))
                return true;

            return false;
        }

        /// <summary>
        /// Counterpart of Enable that sends the unprefixed "off"; SetPosition instead sends "off"
        /// with the motor prefix after each move.
        /// </summary>
        public virtual bool Disable()
        {
            string answer = "";
            if (parent.Port == null || !parent.Port.IsOpen)
                return false;

            answer = parent.Port.Command("off", "\r", 500, 50);
            if (answer.ToLower().Contains("ok"))
                return true;

            return false;
        }

        /// <summary>
        /// On a filter wheel, homing closes a qualifying shutter, sends home, and on ok makes a
        /// fixed follow-up move, reopens the shutter, refreshes StepsPerRevolution, zeroes the
        /// cached position and sets IsHomed. Other types skip the shutter step. Only FilterWheel,
        /// FilterWheel2 and Polarizer get a follow-up move.
        /// </summary>
        public virtual bool Home()
        {
            if (parent.Port == null || !parent.Port.IsOpen)
                return false;

            string answer;

            // Home closes a shutter the same way as the filter-wheel moves do.
            if ((Type == eMotorType.FilterWheel || Type == eMotorType.FilterWheel2 || Type == eMotorType.FilterWheel3) && application.Hardware != null)
            {
                // Controllers are visited in the order of application.Hardware.ArduinoHardware,
                // and when several shutters qualify only the first one found is closed.
                foreach (ArduinoHardware hw in application.Hardware.ArduinoHardware)
                {
                    MultiControl multiControl = hw as MultiControl;
                    AlignmentControl alignmentControl = hw as AlignmentControl;
                    if (multiControl != null && multiControl.IsShutterOpen && multiControl.motors[6].ShutterClosedForFilterwheel)
                    {
                        multiShutter = multiControl;
                        multiShutter.CloseShutter();
                        break;
                    }
                    if (alignmentControl != null && alignmentControl.IsShutterOpen && alignmentControl.motors[6].ShutterClosedForFilterwheel)
                    {
                        alignShutter = alignmentControl;
                        alignShutter.CloseShutter();
                        break;
                    }
                }
            }

            answer = parent.Port.Command(motorString + "home", "\r", 140000, 50);
            if (answer.ToLower().Contains("ok"))
            {
                // SetFilterWheelPosition shares the multiShutter and alignShutter fields. The
                // nested call finds the shutter already closed, reopens the one stored here, and
                // clears the field, so the reopen block below normally finds null.
                if (Type == eMotorType.FilterWheel)
                    SetFilterWheelPosition(8, 8);
                else if (Type == eMotorType.FilterWheel2)
                    SetFilterWheelPosition(10, 10);
                else if (Type == eMotorType.Polarizer)
                    SetPolarizerPosition(0.0);

                // The shutter is reopened only on a successful home. After a failed home, the
                // field keeps the reference and the shutter stays closed until a later move
                // reopens it.
                if (multiShutter != null)
                {
                    multiShutter.OpenShutter();
                    multiShutter = null;
                }
                else if (alignShutter != null)
                {
                    alignShutter.OpenShutter();
                    alignShutter = null;
                }

                // Homing resets the cached position to 0, which backlash decisions in SetPosition
                // rely on, and refreshes the step count used for polarizer angles.
                StepsPerRevolution = ReadStepsPerRevolution();
                _currentPosition = 0;

                IsHomed = true;

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Queried after every successful Home and, when missing, by the polarizer methods.
        /// Example: a reply ending in " 1600" gives 1600, while one whose last token is not a
        /// number gives null.
        /// </summary>
        public virtual int? ReadStepsPerRevolution()
        {
            string answer = "";
            if (parent.Port == null || !parent.Port.IsOpen)
                return null;

            answer = parent.Port.Command(motorString + "stepsperrevolution ?", "\r", 1000, 50);
            string[] numbers = answer.Split(' ');

            int result;
            // The value is the last space-separated token of the reply. An empty or non-numeric
            // reply returns null.
            if (int.TryParse(numbers[numbers.Length - 1], out result))
                return result;

            return null;
        }

        /// <summary>
        /// Parses the reply the same way as ReadStepsPerRevolution. The path overload of
        /// SetFilterWheelPosition compares this value with the path's offset, and a null result
        /// skips both the comparison and the rehoming.
        /// </summary>
        public virtual int? ReadOffset()
        {
            string answer = "";
            if (parent.Port == null || !parent.Port.IsOpen)
                return null;

            answer = parent.Port.Command(motorString + "offset ?", "\r", 1000, 50);
            string[] numbers = answer.Split(' ');

            int result;
            if (int.TryParse(numbers[numbers.Length - 1], out result))
                return result;

            return null;
        }

        /// <summary>
        /// In this class only the path overload of SetFilterWheelPosition calls it, and that
        /// overload homes right afterwards.
        /// </summary>
        public virtual bool SetOffset(int offset)
        {
            string answer = "";
            if (parent.Port == null || !parent.Port.IsOpen)
                return false;

            answer = parent.Port.Command(motorString + "offset " +offset.ToString(), "\r", 500, 50);
            if (answer.ToLower().Contains("ok"))
                return true;

            return false;
        }

        /// <summary>
        /// Returns the raw step count, which GetPolarizerPosition turns into an angle. Unlike
        /// ReadFilterPosition, only the last space-separated token is parsed.
        /// </summary>
        public virtual int? ReadPosition()
        {
            string answer = "";
            if (parent.Port == null || !parent.Port.IsOpen)
                return null;

            answer = parent.Port.Command(motorString + "position ?", "\r", 1000, 50);
            string[] numbers = answer.Split(' ');

            int result;
            if (int.TryParse(numbers[numbers.Length - 1], out result))
            {
                // A successful read also refreshes the cached position used for backlash.
                _currentPosition = result;
                return result;
            }

            return null;
        }

        public virtual bool ReadFilterPosition(ref int pos1, ref int pos2)
        {
            try
            {
                string answer = "";
                if (parent.Port == null || !parent.Port.IsOpen)
                    throw new Exception();

                answer = parent.Port.Command(motorString + "position ?", "\r", 1000, 50);
                // These replacements are case-sensitive: only the exact text "Position" is
                // removed, along with every space and "=".
                answer = answer.Replace(" ", "");
                answer = answer.Replace("=", "");
                answer = answer.Replace("Position", "");

                // Two-character reply: the first digit is wheel 2, the second is wheel 1, both
                // 1-based on the wire. Example: "Position = 35" strips to "35", giving pos2 = 2
                // and pos1 = 4.
                if (answer.Length == 2)
                {
                    char[] c = answer.ToArray();
                    // A non-digit character makes int.Parse throw, and the catch turns that into
                    // false with both positions at 0.
                    pos2 = int.Parse(c[0].ToString()) - 1;
                    pos1 = int.Parse(c[1].ToString()) - 1;
                    return true;
                }
                else if (answer.Contains("|"))
                {
                    // Example: "3|5" gives pos2 = 2 and pos1 = 4 for FilterWheel and FilterWheel2,
                    // but pos2 = 3 and pos1 = 5 for FilterWheel3. Fields after a second '|' are
                    // ignored, while an empty second field makes int.Parse throw and the method
                    // return false.
                    string[] c = answer.Split('|');
                    // In the "a|b" form, FilterWheel3 already reports 0-based indices; the other
                    // wheel types report 1-based ones.
                    if (this.Type == eMotorType.FilterWheel3)
                    {
                        pos2 = int.Parse(c[0]);
                        pos1 = int.Parse(c[1]);
                    }
                    else
                    {
                        pos2 = int.Parse(c[0]) - 1;
                        pos1 = int.Parse(c[1]) - 1;
                    }
                    return true;
                }
                // Any other reply still counts as success, with both wheels at 0. Only a closed
                // port or a parse error returns false.
                pos1 = 0;
                pos2 = 0;
                return true;
            }
            catch (Exception)
            {
                pos1 = 0;
                pos2 = 0;
                return false;
            }
        }

        /// <summary>
        /// position and position2 are sent as given, with no conversion, whereas ReadFilterPosition
        /// converts most replies to 0-based indices.
        /// </summary>
        public virtual bool SetFilterWheelPosition(int position, int? position2 = null)
        {
            string answer = "";
            if (parent.Port == null || !parent.Port.IsOpen)
                return false;

            // Before a wheel moves, the first open shutter whose motors[6] requests closing for
            // filterwheel moves is closed. Only one shutter is closed, because of the break. The
            // shutter is kept in a field so it can be reopened afterwards.
            if ((Type == eMotorType.FilterWheel || Type == eMotorType.FilterWheel2 || Type == eMotorType.FilterWheel3) && application.Hardware != null)
            {
                foreach (ArduinoHardware hw in application.Hardware.ArduinoHardware)
                {
                    MultiControl multiControl = hw as MultiControl;
                    AlignmentControl alignmentControl = hw as AlignmentControl;
                    if (multiControl != null && multiControl.IsShutterOpen && multiControl.motors[6].ShutterClosedForFilterwheel)
                    {
                        multiShutter = multiControl;
                        multiShutter.CloseShutter();
                        break;
                    }
                    if (alignmentControl != null && alignmentControl.IsShutterOpen && alignmentControl.motors[6].ShutterClosedForFilterwheel)
                    {
                        alignShutter = alignmentControl;
                        alignShutter.CloseShutter();
                        break;
                    }
                }
            }

            // FilterWheel with one value sends "position 5". With two it concatenates them, wheel
            // 2 first: position 4 and position2 2 give "position 24", the same order as the
            // two-digit reply that ReadFilterPosition parses.
            if (Type == eMotorType.FilterWheel)
            {
                if (!position2.HasValue) answer = parent.Port.Command(motorString + "position " + position.ToString(), "\r", 120000, 50);
                else answer = parent.Port.Command(motorString + "position " + position2.ToString() + position.ToString(), "\r", 60000, 50);
            }
            else if(Type == eMotorType.FilterWheel2 || Type == eMotorType.FilterWheel3)
            {
                // FilterWheel2 and FilterWheel3 separate the wheels with '|': position 4 and
                // position2 2 give "position 2|4". A null position2 prints as empty, giving
                // "position |4". A non-wheel Type sends nothing, so answer stays empty and the
                // method returns false.
                answer = parent.Port.Command(motorString + "position " + position2.ToString()+"|"+position.ToString(), "\r", 60000, 50);
            }

            // The shutter is reopened whether or not the move answered ok.
            if (multiShutter != null)
            {
                multiShutter.OpenShutter();
                multiShutter = null;
            }
            else if (alignShutter != null)
            {
                alignShutter.OpenShutter();
                alignShutter = null;
            }

            if (answer.ToLower().Contains("ok"))
                return true;

            return false;
        }

        /// <summary>
        /// Closes a qualifying shutter, matches the controller offset to the chosen path,
        /// optionally homes, sends the move, then reopens any shutter still held in the shared
        /// fields.
        /// </summary>
        public virtual bool SetFilterWheelPosition(eFilterWheelPath path, int position, int? position2)
        {
            string answer = "";
            if (parent.Port == null || !parent.Port.IsOpen)
                return false;

            if ((Type == eMotorType.FilterWheel || Type == eMotorType.FilterWheel2 || Type == eMotorType.FilterWheel3) && application.Hardware != null)
            {
                foreach (ArduinoHardware hw in application.Hardware.ArduinoHardware)
                {
                    MultiControl multiControl = hw as MultiControl;
                    AlignmentControl alignmentControl = hw as AlignmentControl;
                    if (multiControl != null && multiControl.IsShutterOpen && multiControl.motors[6].ShutterClosedForFilterwheel)
                    {
                        multiShutter = multiControl;
                        multiShutter.CloseShutter();
                        break;
                    }
                    if (alignmentControl != null && alignmentControl.IsShutterOpen && alignmentControl.motors[6].ShutterClosedForFilterwheel)
                    {
                        alignShutter = alignmentControl;
                        alignShutter.CloseShutter();
                        break;
                    }
                }
            }

            // The controller offset is compared with the selected path's offset, truncated to int.
            // When they differ, the new offset is written and the axis is homed again. That Home
            // call also shares the shutter fields, so a shutter closed above is reopened during
            // it, before the wheel moves.
            int? offset = ReadOffset();
            if(offset.HasValue)
            {
                // Example: the right path with FilterOffset1 = 12.7 gives o = 12. If the
                // controller reports 10, "offset 12" is sent and the axis homes; a report of 12
                // skips both. SetOffset's result is not checked, so Home runs even if the offset
                // write failed.
                int o = (path == eFilterWheelPath.right ? (int)FilterOffset1 : (int)FilterOffset2);
                if (offset.Value != o)
                {
                    SetOffset(o);
                    // On FilterWheel and FilterWheel2 this Home also makes its own follow-up wheel
                    // move before the requested move below.
                    Home();
                }
            }
            // HomeBeforeMovement can cause a second home right after the offset-driven one.
            if (HomeBeforeMovement)
                Home();

            // In this overload FilterWheel always concatenates, and a null position2 prints as
            // empty, so position 4 alone sends "position 4". FilterWheel2 and FilterWheel3 use the
            // same '|' form as the other overload.
            if (Type == eMotorType.FilterWheel)
                answer = parent.Port.Command(motorString + "position " + position2.ToString() + position.ToString(), "\r", 60000, 50);
            else if (Type == eMotorType.FilterWheel2)
                answer = parent.Port.Command(motorString + "position " + position2.ToString() + "|" + position.ToString(), "\r", 60000, 50);
            else if (Type == eMotorType.FilterWheel3)
                answer = parent.Port.Command(motorString + "position " + position2.ToString() + "|" + position.ToString(), "\r", 60000, 50);

            // Reached whether or not the move answered ok. If a Home above already reopened the
            // shutter and cleared the field, nothing happens here.
            if (multiShutter != null)
            {
                multiShutter.OpenShutter();
                multiShutter = null;
            }
            else if (alignShutter != null)
            {
                alignShutter.OpenShutter();
                alignShutter = null;
            }

            if (answer.ToLower().Contains("ok"))
                return true;

            return false;
        }

        /// <summary>
        /// The backlash decision uses the cached position rather than a controller read, so it
        /// depends on which of SetPosition, ReadPosition, Here, SetStoredPosition or Home ran last.
        /// </summary>
        public virtual bool SetPosition(int position)
        {
            string answer = "";
            bool res = false;
            if (parent.Port == null || !parent.Port.IsOpen)
                return false;

            // Backlash compensation: when the target lies below the last known position, the axis
            // first overshoots to target minus Backlash, then climbs back up, so the final
            // approach always runs in the increasing direction. Example: at 500, target 300,
            // Backlash 20: it moves to 280, then to 300. Moving upward, or with Backlash 0, needs
            // only the single move.
            if (Backlash > 0 && _currentPosition > position)
            {
                answer = parent.Port.Command(motorString + "position " + (position - Backlash).ToString(), "\r", 140000, 50);
                // If the overshoot move fails, the cache keeps its old value and the main move is
                // still sent.
                if (answer.ToLower().Contains("ok"))
                    _currentPosition = position - Backlash;
            }
            // On failure the cache is left as it was, or at the overshoot target if that move
            // succeeded.
            answer = parent.Port.Command(motorString + "position " + position.ToString(), "\r", 140000, 50);
            if (answer.ToLower().Contains("ok"))
            {
                _currentPosition = position;
                res = true;
            }
            else
                res = false;


            // The motor is switched off after every move, whether or not the move succeeded; the
            // result still reflects only the main move.
            answer = parent.Port.Command(motorString + "off", "\r", 1000, 50);
            return res;
        }

        /// <summary>
        /// Only named positions 1 to 8 are searched, in order; the first available match wins. The
        /// stored name is lowercased before comparison. With no match, an error is shown and
        /// nothing moves.
        /// </summary>
        public bool MoveToPosition(string positionName)
        {
            // Each branch goes through SetPosition, so backlash handling and the final "off" apply
            // to named moves too.
            if (Position1IsAvailable && NamePosition1.ToLower() == positionName)
                return SetPosition(this.Position1);
            else if (Position2IsAvailable && NamePosition2.ToLower() == positionName)
                return SetPosition(this.Position2);
            else if (Position3IsAvailable && NamePosition3.ToLower() == positionName)
                return SetPosition(this.Position3);
            else if (Position4IsAvailable && NamePosition4.ToLower() == positionName)
                return SetPosition(this.Position4);
            else if (Position5IsAvailable && NamePosition5.ToLower() == positionName)
                return SetPosition(this.Position5);
            else if (Position6IsAvailable && NamePosition6.ToLower() == positionName)
                return SetPosition(this.Position6);
            else if (Position7IsAvailable && NamePosition7.ToLower() == positionName)
                return SetPosition(this.Position7);
            else if (Position8IsAvailable && NamePosition8.ToLower() == positionName)
                return SetPosition(this.Position8);


            application.UserInterface.AddErrorMessage("Motor: SetPosition wrong position name!", "", "Motor");
            return false;
        }

        /// <summary>
        /// Sets the controller's notion of the current position to the given value without moving
        /// the axis, and mirrors it in the cache.
        /// </summary>
        public virtual bool Here(int position)
        {
            string answer = "";
            if (parent.Port == null || !parent.Port.IsOpen)
                return false;

            answer = parent.Port.Command(motorString + "here " + position.ToString(), "\r", 500, 50);
            if (answer.ToLower().Contains("ok"))
            {
                _currentPosition = position;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Turns an angle into steps as (angle + offset) / 360 times steps per revolution, cast to
        /// int. Example: angle 45, offset 5 and 1600 steps give 50 / 360 * 1600 = 222.2, sent as
        /// 222; angle -10 with offset 0 gives -44.4, sent as -44.
        /// </summary>
        public virtual bool SetPolarizerPosition(double angle)
        {
            double offset;
            string answer = "";
            if (parent.Port == null || !parent.Port.IsOpen)
                return false;

            // If this read also fails, StepsPerRevolution stays null and the 1200-step fallback is
            // used below, so the next call tries the read again.
            if (!StepsPerRevolution.HasValue)
                StepsPerRevolution = ReadStepsPerRevolution();

            // Dispatcher.Invoke below blocks until the lambda finishes, so offset holds the chosen
            // value before the command is built. Application.Current is dereferenced outside the
            // try, so a running WPF Application is required.
            offset = this.Offset;
            // The active setup and light source are read on the UI thread. The per-laser offset
            // applies only while the acquisition window is visible. The thrown exception, or any
            // failure resolving the setup or light source, falls back to the motor's own Offset.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    if (!application.Acquisition.IsAcquisitionWindowVisible)
                        throw new Exception();

                    Setup.Setup activeSetup = Setup.Setup.ByName(application.ApplicationSettings.Settings.General.ActiveSetup);
                    LightSource.LightSource lightSource = LightSource.LightSource.ByName((activeSetup).LightSource);
                    offset = GetPolarizerOffset(lightSource.GUID.ToString());
                }
                catch (Exception)
                {
                    offset = this.Offset;
                }
            }));
            if (StepsPerRevolution.HasValue)
                answer = parent.Port.Command(motorString + "position " + ((int)(((angle + offset) / 360) * (double)StepsPerRevolution.Value)).ToString(), "\r", 60000, 50);
            else
                answer = parent.Port.Command(motorString + "position " + ((int)(((angle + offset) / 360) * 1200)).ToString(), "\r", 60000, 50);
            // A non-ok reply also posts an error message to the user interface; the reply text
            // itself is not shown.
            if (answer.ToLower().Contains("ok"))
                return true;
            else
            {
                application.UserInterface.AddMessage(SystemIcons.Error, "Polarizer-Timeout", "No response in communication after movement", "SetPolarizerPosition(double angle)");
                return false;
            }
        }

        /// <summary>
        /// Inverse of SetPolarizerPosition: steps divided by steps per revolution, times 360, minus
        /// the same offset choice. Example: 222 steps, 1600 per revolution and offset 5 give 49.95
        /// - 5 = 44.95. A failed ReadPosition returns null before any offset lookup.
        /// </summary>
        public virtual double? GetPolarizerPosition()
        {
            int? position = ReadPosition();
            if (!position.HasValue)
                return null;

            double offset = this.Offset;
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    if (!application.Acquisition.IsAcquisitionWindowVisible)
                        throw new Exception();

                    Setup.Setup activeSetup = Setup.Setup.ByName(application.ApplicationSettings.Settings.General.ActiveSetup);
                    LightSource.LightSource lightSource = LightSource.LightSource.ByName((activeSetup).LightSource);
                    offset = GetPolarizerOffset(lightSource.GUID.ToString());
                }
                catch (Exception)
                {
                    offset = this.Offset;
                }
            }));

            // Same on-demand read and 1200-step fallback as SetPolarizerPosition.
            if (!StepsPerRevolution.HasValue)
                StepsPerRevolution = ReadStepsPerRevolution();
            if (!StepsPerRevolution.HasValue)
                return (((double)position.Value / 1200) * 360) - offset;
            else
                return ((double)position.Value / (double)StepsPerRevolution.Value * 360) - offset;
        }

        /// <summary>
        /// Updates the offset for a known laser, or appends a new entry. There is at most one entry
        /// per laser GUID as long as entries are added only here.
        /// </summary>
        public virtual void SetPolarizerOffset(string laserGuid, double offset)
        {
            bool inList = false;
            for (int i = 0; i < this.PolarizerOffsets.Count; i++)
                if (PolarizerOffsets[i].LaserGuid == laserGuid)
                {
                    inList = true;
                    PolarizerOffsets[i].Offset = offset;
                    return;
                }

            if (!inList)
            {
                PolarizerOffsets.Add(new PolarizerOffset() { LaserGuid = laserGuid, Offset = offset });
            }
        }

        /// <summary>
        /// Lasers without an entry use the motor-wide Offset.
        /// </summary>
        public virtual double GetPolarizerOffset(string laserGuid)
        {
            // GUIDs are matched with case-sensitive string equality, so the same GUID in a
            // different letter case counts as a different laser.
            for (int i = 0; i < this.PolarizerOffsets.Count; i++)
                if (PolarizerOffsets[i].LaserGuid == laserGuid)
                {
                    return PolarizerOffsets[i].Offset;
                }

            return this.Offset;
        }

        /// <summary>
        /// Non-blocking start: the reply is collected later through GetResultString. When position2
        /// is given, only position2 is sent.
        /// </summary>
        public virtual bool StartMoveToPosition(int position, int? position2 = null)
        {
            if (parent.Port == null || !parent.Port.IsOpen)
                return false;

            // Discarding pending input and clearing resultString keep earlier replies out of what
            // GetResultString collects.
            parent.Port.DiscardInBuffer();
            resultString = "";
            if (!position2.HasValue)
                parent.Port.WriteLine(motorString + "position " + position.ToString());
            else
                parent.Port.WriteLine(motorString + "position " + position2.ToString());
            return true;
        }

        /// <summary>
        /// Reads at most one byte per call, so the caller must poll until the accumulated reply is
        /// complete. resultString is cleared only by StartMoveToPosition.
        /// </summary>
        public string GetResultString()
        {
            // Port is not checked for null or closed here, so polling should follow a
            // StartMoveToPosition call that returned true.
            if (parent.Port.BytesToRead > 0)
            {
                byte[] buffer2 = new byte[1];
                buffer2[0] = (byte)parent.Port.ReadByte();
                this.resultString = this.resultString + parent.Port.Encoding.GetString(buffer2);
            }
            return resultString;
        }

        public virtual bool SetStoredPosition(int index)
        {
            string answer = "";
            if (parent.Port == null || !parent.Port.IsOpen)
                return false;

            int? position = null;
            // Indices 0 to 7 map to Position1 to Position8. Other indices, or unavailable
            // positions, return false without sending anything.
            switch (index)
            {
                case 0:
                    if (Position1IsAvailable)
                        position = Position1;
                    break;
                case 1:
                    if (Position2IsAvailable)
                        position = Position2;
                    break;
                case 2:
                    if (Position3IsAvailable)
                        position = Position3;
                    break;
                case 3:
                    if (Position4IsAvailable)
                        position = Position4;
                    break;
                case 4:
                    if (Position5IsAvailable)
                        position = Position5;
                    break;
                case 5:
                    if (Position6IsAvailable)
                        position = Position6;
                    break;
                case 6:
                    if (Position7IsAvailable)
                        position = Position7;
                    break;
                case 7:
                    if (Position8IsAvailable)
                        position = Position8;
                    break;
            }
            if (position.HasValue)
            {
                // On ok the cache is updated for the next backlash decision. Unlike SetPosition,
                // no overshoot move and no trailing "off" are sent.
                answer = parent.Port.Command(motorString + "position " + position.Value.ToString(), "\r", 60000, 0);
                if (answer.ToLower().Contains("ok"))
                {
                    _currentPosition = position.Value;
                    return true;
                }
                else
                    return false;
            }
            return false;
        }

        /// <summary>
        /// Unlike SetStoredPosition, availability is ignored here; indices outside 0 to 7 return 0.
        /// </summary>
        public int GetStoredPosition(int index)
        {
            switch (index)
            {
                case 0: return Position1;
                case 1: return Position2;
                case 2: return Position3;
                case 3: return Position4;
                case 4: return Position5;
                case 5: return Position6;
                case 6: return Position7;
                case 7: return Position8;
            }
            return 0;
        }

        /// <summary>
        /// Sends an empty line.
        /// </summary>
        public void Stop(bool WaitForAnswer=true)
        {
            if (parent.Port == null || !parent.Port.IsOpen)
                return;

            if(WaitForAnswer) //voir Command(.... besoin d'une réponse volontairement
            {
                // The empty command carries no motor prefix, like "on" and "off", and its reply is
                // fetched and discarded. Without waiting, the empty line is written and the method
                // returns at once.
                string answer = parent.Port.Command("", "\r", 200, 0);
            }
            else
                parent.Port.WriteLine("");

        }
    }
}
