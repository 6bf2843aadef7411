/*
 * Extends a motor for a linear stage with an optional scale between raw steps and user units, and
 * with a list of named positions. When UseFactor is set, positions read are multiplied by
 * CorrectionFactor, and positions written are divided by it and truncated to whole steps. Named
 * positions live in two parallel lists in the settings, which are saved and loaded through Board's
 * file helpers.
 */
using System;
using System.Collections.Generic;

namespace BRARARIO.Hardware.PowerBoard.Devices
{
    public class MotorLinearStage : Motor //a motor with extended settings for a linear stage.e.g. factor or different position names
    {
        public MotorLinearStageSettings Settings = new MotorLinearStageSettings();

        public MotorLinearStage(DeviceMotorCard parentDevice, int motIndex)
        {
            ID = motIndex;
            ParentDevice = parentDevice;
            Parameters = new Classes.MotorParams();
        }

        /// <summary>
        /// Example: 2000 raw steps with CorrectionFactor 0.005 read as 10.0; with UseFactor off the
        /// raw value passes through unchanged.
        /// </summary>
        public override double? GetPosition()
        {
            double? currentPosition = base.GetPosition();
            if (Settings.UseFactor == false) return (currentPosition);

            if (currentPosition == null) return (null);

            double positionModified = (double)currentPosition * Settings.CorrectionFactor;
            return (positionModified);
        }

        /// <summary>
        /// The cast truncates toward zero, so 10.004 at factor 0.005 becomes 2000.8 and then 2000.
        /// On a MotorLinearStage reference even a long argument binds to this overload, because C#
        /// prefers applicable methods declared in the derived class.
        /// </summary>
        public bool SetCurrentPosition(double position)
        {
            if (Settings.UseFactor == true) position = position / Settings.CorrectionFactor;
            long newPos = (long)position;
            return (base.SetCurrentPosition(newPos));
        }

        /// <summary>
        /// Same unit conversion and truncation, followed by an absolute MoveTo.
        /// </summary>
        public bool MoveToDouble(double position, bool waitForFinished = false)
        {
            if (Settings.UseFactor == true) position = position / Settings.CorrectionFactor;
            long newPos = (long)position;
            return (MoveTo(newPos, waitForFinished));
        }

        /// <summary>
        /// Named positions are stored as raw steps and sent without the correction factor; -1 from
        /// the lookup means no match.
        /// </summary>
        public bool MoveTo(string positionName, bool waitForFinished = false)
        {
            if (Settings == null) return (false);

            int pos = Settings.GetPositionByName(positionName);
            if (pos == -1) return (false);

            return (MoveTo(pos, waitForFinished));
        }

        public override bool WriteSettingsToFile()
        {
            return (Board.WriteSettingsToFile(GetSettingsFilename(), Settings));
        }

        public override bool LoadSettingsFromFile()
        {
            Settings = Board.LoadSettingsFromFile<MotorLinearStageSettings>(GetSettingsFilename()); //load additional settings
            if (Settings == null)
            {
                Settings = new MotorLinearStageSettings();
                return (false);
            }

            return (true);
        }

        /// <summary>
        /// Appends to both lists together, so each index pairs a name with its position.
        /// </summary>
        public void AddPosition(string name, int position)
        {
            Settings.Positions.Add(position);
            Settings.Names.Add(name);
        }

        /// <summary>
        /// An out-of-range index is swallowed by the empty catch.
        /// </summary>
        public void RemovePosition(int index)
        {
            try
            {
                Settings.Positions.RemoveAt(index);
                Settings.Names.RemoveAt(index);
            }
            catch (Exception)
            {
            }
        }
    }

    public class MotorLinearStageSettings
    {
        public MotorLinearStageSettings()
        {
            HomeBeforeMoving = false;
            Names = new List<string>();
            Positions = new List<int>();
            ConnectedMotorID = "";
        }

        /// <summary>
        /// A leading '*' turns the lookup into a substring match on the rest, so "*park" finds
        /// "left park"; otherwise names must match exactly. The first hit in list order wins, and
        /// lists of different lengths return -1.
        /// </summary>
        public int GetPositionByName(string positionName)
        {
            if (Names.Count != Positions.Count) return (-1);

            for (int f = 0; f < Names.Count; f++)
            {
                if (positionName.StartsWith("*"))
                {
                    string posNameTrimmed = positionName.TrimStart('*');
                    if (Names[f].Contains(posNameTrimmed))
                    {
                        return (Positions[f]);
                    }

                }
                else if (Names[f] == positionName)
                {
                    return (Positions[f]);
                }
            }

            return (-1);
        }

        public string Name { get; set; }
        public bool HomeBeforeMoving { get; set; }
        public bool UseFactor { get; set; }
        public double CorrectionFactor { get; set; }
        public List<string> Names { get; set; }
        public List<int> Positions { get; set; }
        public string ConnectedMotorID { get; set; }
    }
}
