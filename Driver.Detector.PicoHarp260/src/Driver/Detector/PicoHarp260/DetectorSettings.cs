/*
 * Holds the stored settings for one detector as public fields, and reads or writes them as a JSON
 * file through JsonHelpers. LoadFromFile returns null instead of throwing when the file is missing
 * or cannot be read, and it moves an unreadable file aside to a .backup copy. SaveToFile reports
 * any failure as false. ChannelSettings and T2ModeSettings hold per-input and T2-mode values as
 * fields of the parent object.
 */
using System;
using System.Collections.Generic;
using System.IO;
using File = System.IO.File;
using System.Windows;
using System.Xml.Serialization;

using PeldaRa.Library.Tools;
using PeldaRa.Hardware;
using PeldaRa.Controls.Editors;
using PeldaRa.Hardware.Detector;

namespace Driver.Detector.PicoHarp260
{
    public class DetectorSettings : SettingsBase
    {
        #region Load/Save
        public static DetectorSettings LoadFromFile(string filename)
        {
            try
            {
                // Throwing here sends a missing file down the same catch path as an unreadable
                // one, so both cases end in null.
                if (!File.Exists(filename))
                    throw new Exception();

                DetectorSettings result = JsonHelpers.CreateFromJsonFile<DetectorSettings>(filename);
                return result;
            }
            catch (Exception)
            {
                // An older backup is deleted first because File.Move throws when the destination
                // already exists. For a missing file this still removes any earlier .backup, and
                // nothing is moved.
                if (File.Exists(filename + ".backup"))
                    File.Delete(filename + ".backup");
                // An unreadable file is renamed to its name plus .backup, so the next call finds
                // no file and returns null again.
                if (File.Exists(filename))
                   File.Move(filename, filename + ".backup");
            
                return null;
            }
        }

        public bool SaveToFile(string filename)
        {
            try
            {
                // Any exception from writing, such as a missing directory or a denied path,
                // becomes a false result.
                JsonHelpers.WriteTextObject(filename, this);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion

        public string Info = "0.0.0.0";

        public int ModeIndex = 0;

        public double ExposureTimeMilliseconds = 0.0;
        public TimeUnit ExposureTimeUnit = TimeUnit.millisecond;

        public int NumberOfAccumulations = 1;
        public bool AccumulationsInBackground = false;
        public bool AccumulationsCalcAverage = false;

        public int NumberOfFrames = 1;
        public bool FramesInBackground = false;
        public double NumberOfFramesDelay = 0.0;
        public TimeUnit NumberOfFramesDelayUnit = TimeUnit.millisecond;

        public int DetecorModeIndex = 0;
        public bool UseLowRes = false;

        public int CH0ZeroCross = 0;
        public int CH0Discriminator = 0;
        public int CH0DividerIndex = 0;
        public int CH0Offset = 0;
        public int CH0Edge = 0;
        public int CH0Level = 0;

        public int CH1ZeroCross = 0;
        public int CH1Discriminator = 0;
        public int CH1Offset = 0;
        public int CH1Edge = 0;
        public int CH1Level = 0;

        public int AcqResolutionIndex = 0;
        public int AcqResolutionIndexLowRes = 0;
        public int AcqResolutionInPS = 4;
        public int AcqOffset = 0;
        public int AcqStopAt = 65535;
        public bool AcqStopOnOverflow = false;


        /// <summary>
        /// The list starts empty, and nothing here sizes it to the channel count, so code that
        /// reads per-input values must add entries first.
        /// </summary>
        public List<ChannelSettings> ChannelSettings = new List<ChannelSettings>();

        public T2ModeSettings T2ModeSettings = new T2ModeSettings();
    }

    public class ChannelSettings
    {
        public int ZeroCross = 0;
        public int Offset = 0;
        public int Edge = 0;
        /// <summary>
        /// A new entry starts with Level -50, while the CH0 and CH1 level fields default to 0.
        /// </summary>
        public int Level = -50;
    }

    public class T2ModeSettings
    {
        public int ActiveChannelIndex = 0;
        public bool ReduceDataTo1Period = true;
    }
}
