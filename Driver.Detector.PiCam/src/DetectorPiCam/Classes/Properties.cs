/*
 * Describes what a connected PICam detector can do, as opposed to what it is set to: its parameter
 * lists, value ranges, enumerated choices, the ADC quality/speed/gain tree and the sensor
 * geometry. ReadoutFromDetector builds a fresh Properties by querying the camera through the PiCam
 * wrapper, stores it on detector.Properties and returns it. It relies on GetRangeFromDetector to
 * turn each range constraint into a Range. LoadFromFile and SaveToFile round-trip the whole object
 * graph as JSON, so the capabilities can be kept without querying the camera again. The small
 * serializable classes further down are plain data holders for each group and for the Range and
 * EnumerationString values the readout produces.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Linq;


using PeldaRa.Library.Tools;

namespace DetectorPiCam.Classes
{
    [Serializable]
    public class Properties
    {
        /// <summary>
        /// Every parameter the camera reports, filled by ReadoutFromDetector and null until then.
        /// SettingsSensor.ReadoutDefaults calls Contains on it, so it must be filled before that
        /// method runs.
        /// </summary>
        public PiCam.PicamParameter[] AvailableParameters = null;
        /// <summary>
        /// The subset of AvailableParameters for which CanSetParameterOnline returned true during
        /// readout, kept in the camera's reported order.
        /// </summary>
        public PiCam.PicamParameter[] AvailableOnlineParameters = null;

        public PropertiesCommon Common = new PropertiesCommon();
        public PropertiesADC ADC = new PropertiesADC();
        public PropertiesReadout Readout = new PropertiesReadout();
        public PropertiesRegionOfInterest RegionOfInterest = new PropertiesRegionOfInterest();
        public PropertiesSensor Sensor = new PropertiesSensor();
        public PropertiesShutter Shutter = new PropertiesShutter();
        public PropertiesTrigger Trigger = new PropertiesTrigger();

        /// <summary>
        /// Returns the deserialized object, or null on any failure. A missing file is pushed into
        /// the catch by the throw and simply yields null. A file that exists but fails to parse is
        /// renamed to filename + ".backup", so a later save cannot overwrite it. If that backup
        /// already exists, File.Move throws, the inner catch swallows the exception and the
        /// unreadable file stays where it is.
        /// </summary>
        static public Properties LoadFromFile(string filename)
        {
            try
            {
                if (!System.IO.File.Exists(filename)) throw new Exception();

                Properties result = JsonHelpers.CreateFromJsonFile<Properties>(filename);
                return result;
            }
            catch (Exception)
            {
                // backup the file in case the next time something goes wrong, we don't loos it

                try
                {
                    if (System.IO.File.Exists(filename)) System.IO.File.Move(filename, filename + ".backup");
                }
                catch (Exception) { }

                return null;
            }
        }

        /// <summary>
        /// Writes this object to filename as JSON. Any exception from the write is swallowed and
        /// reported as false, so the caller has to check the result.
        /// </summary>
        public bool SaveToFile(string filename)
        {
            try
            {
                JsonHelpers.WriteTextObject(filename, this);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Rebuilds the capability model from the live camera. detector.Properties is replaced
        /// before anything is read, so if a query throws part-way the method returns null while the
        /// detector keeps the partly filled object. The ADC section changes the camera's AdcQuality
        /// and AdcSpeed as it walks them, because speeds, bit depths and gains are read for the
        /// current selection. The last values sent are the last quality and speed in the lists, so
        /// a caller that needs a particular ADC setup must apply it again afterwards.
        /// </summary>
        static public Properties ReadoutFromDetector(Detector detector)
        {
            try
            {
                detector.Properties = new Properties();

                detector.Properties.AvailableParameters = PiCam.GetParameters(detector.handle).ToArray();

                List<PiCam.PicamParameter> parameters = new List<PiCam.PicamParameter>();
                // A per-parameter snapshot of type, default, current value, enumeration items and
                // range, gathered during the loop; it stays local to this method and is not stored
                // on the Properties.
                List<ParamStruct> test = new List<ParamStruct>();

                foreach (PiCam.PicamParameter param in detector.Properties.AvailableParameters)
                {
                    ParamStruct p = new ParamStruct();
                    p.ID = param;
                    p.ValueType = PiCam.GetParameterValueType(detector.handle, param);
                    p.DefaultValue = PiCam.GetParameterDefaultValue(detector.handle, param);
                    p.CurrentValue = PiCam.GetParameterValue(detector.handle, param);
                    p.Items = PiCam.GetEnumerationObjects(detector.handle, param);
                    // A null result means the parameter has no Capable range constraint or the
                    // query failed; the three Range fields of the snapshot then stay at 0.
                    Range range = GetRangeFromDetector(detector, param);
                    if (range != null)
                    {
                        p.RangeMinimum = range.Minimum;
                        p.RangeMaximum = range.Maximum;
                        p.RangeIncrement = range.Increment;
                    }

                    test.Add(p);    

                    if (PiCam.CanSetParameterOnline(detector.handle, param)) parameters.Add(param);
                }

                detector.Properties.AvailableOnlineParameters = parameters.ToArray();

                // Common
                // This is the actual range that the exposure time can have, the Settings.ExposureTime is then within that range and it doesn't necessary have to be a round number
                detector.Properties.Common.ExposureTime = GetRangeFromDetector(detector, PiCam.PicamParameter.PicamParameter_ExposureTime);

                // ADC
                // On Pixis systems the Adc Quality isn't available so we need to adjust this
                if (detector.Properties.AvailableParameters.Contains(PiCam.PicamParameter.PicamParameter_AdcQuality))
                {
                    // Creates one Mode per reported quality, in the order returned. Mode.Index
                    // holds the enumeration value, which need not equal the array position n.
                    EnumerationString[] qualities = PiCam.GetEnumerationObjects(detector.handle, PiCam.PicamParameter.PicamParameter_AdcQuality).ToArray();
                    detector.Properties.ADC.Qualities = new Mode[qualities.Length];
                    for (int n = 0; n < qualities.Length; n++)
                    {
                        EnumerationString quality = qualities[n];

                        detector.Properties.ADC.Qualities[n] = new Mode();
                        detector.Properties.ADC.Qualities[n].Name = quality.Name;
                        detector.Properties.ADC.Qualities[n].Index = quality.Value;

                        // before getting the properties set the ADC Quality becaues the properties are dependent on this
                        detector.SetParameterValue(PiCam.PicamParameter.PicamParameter_AdcQuality, quality.Value);

                        // These are the Recommended AdcSpeed values for the quality just set. Each
                        // becomes one Speed entry below, so Speeds has exactly as many entries as
                        // this list.
                        PiCam.PicamCollectionConstraintNet tmp = PiCam.GetParameterCollectionConstraint(detector.handle, PiCam.PicamParameter.PicamParameter_AdcSpeed, PiCam.PicamConstraintCategory.PicamConstraintCategory_Recommended);
                        List<double> values = tmp.values_array;
                        detector.Properties.ADC.Qualities[n].Speeds = new Speed[values.Count];

                        // Bit depths are optional: when the constraint returns a null or empty
                        // list, BitDepth stays null for this quality.
                        tmp = PiCam.GetParameterCollectionConstraint(detector.handle, PiCam.PicamParameter.PicamParameter_AdcBitDepth, PiCam.PicamConstraintCategory.PicamConstraintCategory_Recommended);
                        if (tmp.values_array != null && tmp.values_array.Count > 0)
                        {
                            detector.Properties.ADC.Qualities[n].BitDepth = new int[tmp.values_array.Count];
                            for (int m = 0; m < tmp.values_array.Count; m++)
                            {
                                detector.Properties.ADC.Qualities[n].BitDepth[m] = (int)tmp.values_array[m];
                            }
                        }

                        for (int i = 0; i < values.Count; i++)
                        {
                            detector.Properties.ADC.Qualities[n].Speeds[i] = new Speed();
                            detector.Properties.ADC.Qualities[n].Speeds[i].Value = values[i];
                            detector.Properties.ADC.Qualities[n].Speeds[i].Name = Speed.GetName(values[i]);

                            // before getting the properties set the speed because the properties are dependent on this
                            detector.SetParameterValue(PiCam.PicamParameter.PicamParameter_AdcSpeed, detector.Properties.ADC.Qualities[n].Speeds[i].Value);
                            // Gains are read right after the speed is set, so each Speed carries
                            // the gain choices valid for that speed under the current quality.
                            detector.Properties.ADC.Qualities[n].Speeds[i].Gains = PiCam.GetEnumerationObjects(detector.handle, PiCam.PicamParameter.PicamParameter_AdcAnalogGain);

                            // Creates one BIAS slot per gain, all zero at creation. With three
                            // gains this is int[3] {0, 0, 0}, indexed in step with Gains.
                            detector.Properties.ADC.Qualities[n].Speeds[i].BIASValues = new int[detector.Properties.ADC.Qualities[n].Speeds[i].Gains.Length];
                        }
                    }
                }
                else
                {
                    // Fallback for cameras without AdcQuality: a single Mode named "Normal" with
                    // Index -1, whose speeds are read without changing the quality first.
                    int index = 0;
                    detector.Properties.ADC.Qualities = new Mode[1];
                    detector.Properties.ADC.Qualities[index] = new Mode();
                    detector.Properties.ADC.Qualities[index].Name = "Normal";
                    detector.Properties.ADC.Qualities[index].Index = -1;

                    PiCam.PicamCollectionConstraintNet tmp = PiCam.GetParameterCollectionConstraint(detector.handle, PiCam.PicamParameter.PicamParameter_AdcSpeed, PiCam.PicamConstraintCategory.PicamConstraintCategory_Recommended);
                    List<double> values = tmp.values_array;
                    detector.Properties.ADC.Qualities[index].Speeds = new Speed[values.Count];

                    for (int i = 0; i < values.Count; i++) detector.Properties.ADC.Qualities[index].Speeds[i] = new Speed() { Value = values[i], Name = Speed.GetName(values[i]) };

                    tmp = PiCam.GetParameterCollectionConstraint(detector.handle, PiCam.PicamParameter.PicamParameter_AdcBitDepth, PiCam.PicamConstraintCategory.PicamConstraintCategory_Recommended);
                    if (tmp.values_array != null && tmp.values_array.Count > 0)
                    {
                        detector.Properties.ADC.Qualities[index].BitDepth = new int[tmp.values_array.Count];
                        for (int n = 0; n < tmp.values_array.Count; n++)
                        {
                            detector.Properties.ADC.Qualities[index].BitDepth[n] = (int)tmp.values_array[n];
                        }
                    }

                    // Same per-speed pass as the quality branch: set AdcSpeed, read the gains
                    // valid for it, then size BIASValues to match.
                    for (int i = 0; i < values.Count; i++)
                    {
                        detector.Properties.ADC.Qualities[index].Speeds[i] = new Speed();
                        detector.Properties.ADC.Qualities[index].Speeds[i].Value = values[i];
                        detector.Properties.ADC.Qualities[index].Speeds[i].Name = Speed.GetName(values[i]);

                        // before getting the properties set the speed because the properties are dependent on this
                        detector.SetParameterValue(PiCam.PicamParameter.PicamParameter_AdcSpeed, detector.Properties.ADC.Qualities[index].Speeds[i].Value);
                        detector.Properties.ADC.Qualities[index].Speeds[i].Gains = PiCam.GetEnumerationObjects(detector.handle, PiCam.PicamParameter.PicamParameter_AdcAnalogGain);

                        detector.Properties.ADC.Qualities[index].Speeds[i].BIASValues = new int[detector.Properties.ADC.Qualities[index].Speeds[i].Gains.Length];
                    }
                }
                // EMGain is null when the camera gives no range for EM gain, because
                // GetRangeFromDetector returns null in that case.
                detector.Properties.ADC.EMGain = GetRangeFromDetector(detector, PiCam.PicamParameter.PicamParameter_AdcEMGain);

                // Readout
                detector.Properties.Readout.Modes = PiCam.GetEnumerationObjects(detector.handle, PiCam.PicamParameter.PicamParameter_ReadoutControlMode).ToArray();

                // Sensor
                detector.Properties.Sensor.TemperatureSetPoint = GetRangeFromDetector(detector, PiCam.PicamParameter.PicamParameter_SensorTemperatureSetPoint);

                // Size is assigned only when both dimensions are reported; otherwise it keeps the
                // 0×0 default of the System.Windows.Size struct.
                Nullable<int> height = PiCam.GetParameterIntegerValue(detector.handle, PiCam.PicamParameter.PicamParameter_SensorActiveHeight);
                Nullable<int> width = PiCam.GetParameterIntegerValue(detector.handle, PiCam.PicamParameter.PicamParameter_SensorActiveWidth);
                if((height.HasValue) && (width.HasValue)) detector.Properties.Sensor.Size = new Size(width.Value, height.Value);

                // PixelSize follows the same both-or-nothing rule as Size.
                Nullable<double> pixelwidth = PiCam.GetParameterFloatingPointValue(detector.handle, PiCam.PicamParameter.PicamParameter_PixelWidth);
                Nullable<double> pixelheight = PiCam.GetParameterFloatingPointValue(detector.handle, PiCam.PicamParameter.PicamParameter_PixelHeight);

                if ((pixelwidth.HasValue) && (pixelheight.HasValue)) detector.Properties.Sensor.PixelSize = new Size(pixelwidth.Value, pixelheight.Value);

                detector.Properties.Sensor.MaskedAreaHeight = GetRangeFromDetector(detector, PiCam.PicamParameter.PicamParameter_MaskedHeight);
                detector.Properties.Sensor.MaskedAreaTopMargin = GetRangeFromDetector(detector, PiCam.PicamParameter.PicamParameter_MaskedTopMargin);
                detector.Properties.Sensor.MaskedAreaBottomMargin = GetRangeFromDetector(detector, PiCam.PicamParameter.PicamParameter_MaskedBottomMargin);

                detector.Properties.Sensor.ActiveAreaWidth = GetRangeFromDetector(detector, PiCam.PicamParameter.PicamParameter_ActiveWidth);
                // The active-width default is replaced by the sensor width read above, so it
                // becomes 0 if Size was never set. The cast truncates the double, for example
                // 1340.0 becomes 1340.
                if (detector.Properties.Sensor.ActiveAreaWidth != null) detector.Properties.Sensor.ActiveAreaWidth.DefaultInteger = (int)detector.Properties.Sensor.Size.Width;
                detector.Properties.Sensor.ActiveAreaHeight = GetRangeFromDetector(detector, PiCam.PicamParameter.PicamParameter_ActiveHeight);
                if (detector.Properties.Sensor.ActiveAreaHeight != null) detector.Properties.Sensor.ActiveAreaHeight.DefaultInteger = (int)detector.Properties.Sensor.Size.Height;

                detector.Properties.Sensor.InactiveAreaTopMargin = GetRangeFromDetector(detector, PiCam.PicamParameter.PicamParameter_ActiveTopMargin);
                detector.Properties.Sensor.InactiveAreaBottomMargin = GetRangeFromDetector(detector, PiCam.PicamParameter.PicamParameter_ActiveBottomMargin);
                detector.Properties.Sensor.InactiveAreaLeftMargin = GetRangeFromDetector(detector, PiCam.PicamParameter.PicamParameter_ActiveLeftMargin);
                detector.Properties.Sensor.InactiveAreaRightMargin = GetRangeFromDetector(detector, PiCam.PicamParameter.PicamParameter_ActiveRightMargin);

                // Vertical shift rates come from the Capable collection constraint rather than a
                // range. VerticalShiftTimes stays null when no constraint comes back.
                PiCam.PicamCollectionConstraintNet constraint = PiCam.GetParameterCollectionConstraint(detector.handle, PiCam.PicamParameter.PicamParameter_VerticalShiftRate, PiCam.PicamConstraintCategory.PicamConstraintCategory_Capable);
                if (constraint != null) detector.Properties.Sensor.VerticalShiftTimes = constraint.values_array.ToArray();

                // Shutter
                detector.Properties.Shutter.Modes = PiCam.GetEnumerationObjects(detector.handle, PiCam.PicamParameter.PicamParameter_ShutterTimingMode);
                detector.Properties.Shutter.OpeningDelay = GetRangeFromDetector(detector, PiCam.PicamParameter.PicamParameter_ShutterOpeningDelay);
                detector.Properties.Shutter.ClosingDelay = GetRangeFromDetector(detector, PiCam.PicamParameter.PicamParameter_ShutterClosingDelay);
                // Shutter delay resolutions are read the same way as the vertical shift rates: the
                // Capable collection, left null when there is no constraint.
                constraint = PiCam.GetParameterCollectionConstraint(detector.handle, PiCam.PicamParameter.PicamParameter_ShutterDelayResolution, PiCam.PicamConstraintCategory.PicamConstraintCategory_Capable);
                if (constraint != null) detector.Properties.Shutter.DelayResolutions = constraint.values_array.ToArray();

                // Trigger
                detector.Properties.Trigger.Source = PiCam.GetEnumerationObjects(detector.handle, PiCam.PicamParameter.PicamParameter_TriggerSource);
                detector.Properties.Trigger.Response = PiCam.GetEnumerationObjects(detector.handle, PiCam.PicamParameter.PicamParameter_TriggerResponse);
                detector.Properties.Trigger.Determination = PiCam.GetEnumerationObjects(detector.handle, PiCam.PicamParameter.PicamParameter_TriggerDetermination);
                detector.Properties.Trigger.OutputSignal = PiCam.GetEnumerationObjects(detector.handle, PiCam.PicamParameter.PicamParameter_OutputSignal);

                return detector.Properties;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Refreshes only the shutter part of an existing detector.Properties by repeating the
        /// shutter block of ReadoutFromDetector. It needs detector.Properties to be non-null, and
        /// because it has no try/catch, any exception from the camera calls reaches the caller.
        /// </summary>
        static public void ReadoutShutter(Detector detector)
        {
            detector.Properties.Shutter.Modes = PiCam.GetEnumerationObjects(detector.handle, PiCam.PicamParameter.PicamParameter_ShutterTimingMode).ToArray();
            detector.Properties.Shutter.OpeningDelay = GetRangeFromDetector(detector, PiCam.PicamParameter.PicamParameter_ShutterOpeningDelay);
            detector.Properties.Shutter.ClosingDelay = GetRangeFromDetector(detector, PiCam.PicamParameter.PicamParameter_ShutterClosingDelay);

            PiCam.PicamCollectionConstraintNet constraint = PiCam.GetParameterCollectionConstraint(detector.handle, PiCam.PicamParameter.PicamParameter_ShutterDelayResolution, PiCam.PicamConstraintCategory.PicamConstraintCategory_Capable);
            if (constraint != null) detector.Properties.Shutter.DelayResolutions = constraint.values_array.ToArray();
        }

        /// <summary>
        /// Converts the Capable range constraint of one parameter into a Range and adds the
        /// parameter's default value. Both default getters are tried, and each default field is
        /// overwritten only when its getter returns a value, otherwise it stays 0. A null
        /// constraint is turned into an exception, so it ends in the same catch as any query
        /// failure and the method returns null.
        /// </summary>
        internal static Range GetRangeFromDetector(Detector detector, PiCam.PicamParameter param)
        {
            try
            {
                PiCam.PicamRangeConstraintNet constraint = PiCam.GetParameterRangeConstraint(detector.handle, param, PiCam.PicamConstraintCategory.PicamConstraintCategory_Capable);
                if (constraint != null)
                {
                    Range result = new Range();
                    result.Minimum = constraint.minimum;
                    result.Maximum = constraint.maximum;
                    result.Increment = constraint.increment;

                    Nullable<double> valuedouble = PiCam.GetParameterFloatingPointDefaultValue(detector.handle, param);
                    if (valuedouble.HasValue) result.DefaultDouble = valuedouble.Value;

                    Nullable<int> valueint = PiCam.GetParameterIntegerDefaultValue(detector.handle, param);
                    if (valueint.HasValue) result.DefaultInteger = valueint.Value;

                    return result;
                }
                else
                {
                    throw new Exception();
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    [Serializable]
    public class PropertiesCommon
    {
        // set the default values according to Settings
        public Range ExposureTime = new Range();
    }

    [Serializable]
    public class PropertiesADC
    {
        /// <summary>
        /// One entry per ADC quality, or the single "Normal" fallback entry; each entry carries its
        /// own speed list.
        /// </summary>
        public Mode[] Qualities;
        public Range EMGain = new Range();
    }

    /// <summary>
    /// Index is the AdcQuality enumeration value, or -1 for the fallback mode; Speeds and BitDepth
    /// apply only to this quality.
    /// </summary>
    [Serializable]
    public class Mode
    {
        public string Name;
        public int Index;
        public Speed[] Speeds;
        public int[] BitDepth;
    }

    [Serializable]
    public class Speed
    {
        public double Value = 0.0;
        public EnumerationString[] Gains;
        public string Name = "";

        /// <summary>
        /// Runs parallel to Gains, so BIASValues[k] belongs to Gains[k]; it is null until the
        /// readout sizes it.
        /// </summary>
        public int[] BIASValues = null;

        /// <summary>
        /// Treats Value as MHz. Values of 1.0 and above print as they are with " MHz"; values below
        /// 1.0 are multiplied by 1000 and shown in KHz, so 2 gives "2 MHz" and 0.5 gives "500 KHz".
        /// The number text comes from double.ToString and therefore follows the current culture.
        /// </summary>
        static public string GetName(double Value)
        {
            if (Value >= 1.0) return Value.ToString() + " MHz"; else return (Value * 1000).ToString() + " KHz";
        }
    }

    [Serializable]
    public class PropertiesReadout
    {
        public EnumerationString[] Modes;
    }

    [Serializable]
    public class PropertiesRegionOfInterest
    {
    }
    [Serializable]
    public class PropertiesSensor
    {
        public string Name = "";
        /// <summary>
        /// Active sensor dimensions in pixels, as width × height; 0×0 when the camera did not
        /// report both.
        /// </summary>
        public Size Size;
        public Size PixelSize;
        public string Type = "CCD";
        public string CCDCharacteristics = "";

        public Range TemperatureSetPoint = new Range();

        public Range MaskedAreaHeight = new Range();
        public Range MaskedAreaTopMargin = new Range();
        public Range MaskedAreaBottomMargin = new Range();
        public Range ActiveAreaWidth = new Range();
        public Range ActiveAreaHeight = new Range();
        public Range InactiveAreaTopMargin = new Range();
        public Range InactiveAreaBottomMargin = new Range();
        public Range InactiveAreaLeftMargin = new Range();
        public Range InactiveAreaRightMargin = new Range();

        /// <summary>
        /// Capable vertical shift rates reported by the camera; null when none were reported.
        /// </summary>
        public double[] VerticalShiftTimes = null;

        /// <summary>
        /// ReadoutFromDetector does not fill these four clean ranges.
        /// SettingsSensor.ReadoutDefaults takes their DefaultInteger, which is 0 for a new Range.
        /// </summary>
        public Range CleanCycles = new Range();
        public Range CleanCycleHeight = new Range();
        public Range CleanFinalSectionHeight = new Range();
        public Range CleanFinalSections = new Range();
    }

    [Serializable]
    public class PropertiesShutter
    {
        public EnumerationString[] Modes;
        public Range OpeningDelay = new Range();
        public Range ClosingDelay = new Range();
        public double[] DelayResolutions = null;
    }

    [Serializable]
    public class PropertiesTrigger
    {
        /// <summary>
        /// Each array holds the enumeration choices the camera returned for one trigger parameter.
        /// </summary>
        public EnumerationString[] Source;
        public EnumerationString[] Response;
        public EnumerationString[] OutputSignal;
        public EnumerationString[] Determination;
    }

    //--------------------------------------------------
    // Utility Classes
    //

    [Serializable]
    public class EnumerationString
    {
        /// <summary>
        /// True only for a non-null array with at least one element. Call it before Contains, whose
        /// foreach throws on a null array.
        /// </summary>
        static public bool IsValidArray(EnumerationString[] es)
        {
            if ((es == null) || (es.Length < 1)) return false;

            return true;
        }

        /// <summary>
        /// A linear search by Name using ordinal, case-sensitive string equality; it returns false
        /// for an empty array.
        /// </summary>
        static public bool Contains(EnumerationString[] arr, string s)
        {
            foreach (EnumerationString es in arr)
            {
                if (es.Name == s) return true;
            }

            return false;
        }

        /// <summary>
        /// A linear search by the integer Value; it returns the first match and false for an empty
        /// array.
        /// </summary>
        static public bool Contains(EnumerationString[] arr, int val)
        {
            foreach (EnumerationString es in arr)
            {
                if (es.Value == val) return true;
            }

            return false;
        }

        public string Name = "";
        public int Value = 0;
    }

    /// <summary>
    /// The double-valued counterpart of EnumerationString. Its static helpers take
    /// EnumerationString arrays, so they search entries with int values.
    /// </summary>
    [Serializable]
    public class EnumerationStringDouble
    {
        static public bool IsValidArray(EnumerationString[] es)
        {
            if ((es == null) || (es.Length < 1)) return false;

            return true;
        }

        static public bool Contains(EnumerationString[] arr, string s)
        {
            foreach (EnumerationString es in arr)
            {
                if (es.Name == s) return true;
            }

            return false;
        }

        /// <summary>
        /// Compares the int Value, widened to double, by exact equality: 2.0 matches an entry with
        /// Value 2, while 2.5 matches none.
        /// </summary>
        static public bool Contains(EnumerationString[] arr, double val)
        {
            foreach (EnumerationString es in arr)
            {
                if (es.Value == val) return true;
            }

            return false;
        }

        public string Name = "";
        public double Value = 0;
    }

    /// <summary>
    /// The numeric constraint of one parameter as Minimum, Maximum and Increment. Which of
    /// DefaultInteger and DefaultDouble is meaningful depends on the parameter's value type.
    /// </summary>
    [Serializable]
    public class Range
    {
        public double Minimum = 0.0;
        public double Maximum = 0.0;
        public double Increment = 1.0;
        public int DefaultInteger = 0;
        public double DefaultDouble = 0.0;
    }

    /// <summary>
    /// A snapshot of one camera parameter taken during readout. Unlike the other types here it is
    /// not marked Serializable.
    /// </summary>
    public class ParamStruct
    {
        public PiCam.PicamParameter ID;
        public PiCam.PicamValueType ValueType;
        public EnumerationString[] Items;

        public object DefaultValue;
        public object CurrentValue;

        public double RangeMinimum;
        public double RangeMaximum;
        public double RangeIncrement;

        /// <summary>
        /// Produces "ID;ValueType;CurrentValue" and throws if CurrentValue is null. It declares a
        /// new ToString instead of overriding, so it runs only through a ParamStruct-typed
        /// reference.
        /// </summary>
        public string ToString()
        {
            return ID.ToString() + ";" + ValueType.ToString() + ";" + CurrentValue.ToString();
        }
    }
}
