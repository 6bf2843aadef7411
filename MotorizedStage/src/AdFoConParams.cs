/*
 * Holds the plain data for the autofocus controller: a runtime parameter block with separate up
 * and down settings, and named parameter sets collected into one settings object. AdFoConSettings
 * reads and writes that whole object as a single XML file. Its default path is derived from the
 * running assembly's location, and it falls back to an empty instance when loading fails.
 * AdFoConParamSet exposes each value as a property with Category and Description attributes, which
 * property grids use to group and label entries under general, reference, rough and fine headings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using PeldaRa.Library.PlugInSystem.MotorizedStage;

namespace MotorizedStage
{
    /// <summary>
    /// Autofocus-Controller - Parameters
    /// </summary>
    public class AdFoConParams
    {
        public double zPosition = 0;
        public double laserWavelength = 532;
        public AFCMode mode = AFCMode.Up;
        public AFCFailureMode failureMode = AFCFailureMode.MoveToMiddle;

        /// <summary>
        /// The float literal is widened to double on assignment, so the stored value is exactly 50.
        /// </summary>
        public double objectiveMagnification = 50.0f;
        public int currentDelta = 0;
        /// <summary>
        /// Both direction blocks are created with the object and get opposite stage offsets, +15 up
        /// and -15 down; every other value in them keeps the AdFoConParam defaults.
        /// </summary>
        public AdFoConParam paramUp = new AdFoConParam() { deltaStage = 15 };
        public AdFoConParam paramDown = new AdFoConParam() { deltaStage = -15 };
    }

    /// <summary>
    /// Settings for one search direction; by default the stage offset is +15 and the rough and fine
    /// in-focus ranges are both 300.
    /// </summary>
    public class AdFoConParam
    {
        public double deltaStage = 15;
        public int deltaLaser = 0;
        public int inFocusRangeRough = 300;
        public int inFocusRangeFine = 300;
    }

    public class AdFoConSettings
    {
        /// <summary>
        /// Starts as an empty list rather than null, so a fresh or fallback instance can be
        /// iterated and appended to at once.
        /// </summary>
        public List<AdFoConParamSet> AdFoConParamSetList = new List<AdFoConParamSet>();
        public string LastSelectedParamSet = "";

        /// <summary>
        /// Without an argument it uses the assembly path with every ".dll" replaced by
        /// ".afcSettings", e.g. Plugin.dll becomes Plugin.afcSettings in the same folder; a
        /// non-null filePath replaces that default.
        /// </summary>
        public static AdFoConSettings LoadSettings(string filePath = null)
        {
            try
            {
                string p = System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".dll", ".afcSettings");
                if (filePath != null) p = filePath;
                return PeldaRa.Library.Tools.XmlSerializationHelper.Deserialize<AdFoConSettings>(p);
            }
            catch (Exception)
            {
                // Any exception from path lookup or deserialization yields a new instance with an
                // empty set list and an empty selection name, so the caller gets defaults instead
                // of an error.
                return new AdFoConSettings();
            }
        }
        /// <summary>
        /// Uses the same default-path rule and filePath override as LoadSettings, so a file saved
        /// without a path is the one LoadSettings reads by default.
        /// </summary>
        public static void SaveSettings(AdFoConSettings settings, string filePath = null)
        {
            // Every exception is caught and dropped, so the call returns normally whether or not
            // the file was written.
            try
            {

                string p = System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".dll", ".afcSettings");
                if (filePath != null) p = filePath;
                PeldaRa.Library.Tools.XmlSerializationHelper.Serialize<AdFoConSettings>(p, settings);

            }
            catch (Exception)
            {

            }
        }
    }

    /// <summary>
    /// One named, editable parameter set; each property only reads or writes its backing field,
    /// with no range or consistency checks, so a damping outside 1 to 100 is stored as given.
    /// </summary>
    public class AdFoConParamSet
    {
        private string name = "new";
        private int completeRange = 500;
        private int failureRange = 50;

        private int laserPowerPercentValue = 1;
        private bool laserPowerAutoAdjustEnabled = false;

        private int exposureTime = 0;
        private int binning = 1;

        private int referenceRange = 15;

        /// <summary>
        /// These two fields back Rough_Focus_Range and Fine_Focus_Range, not properties named after
        /// the fields.
        /// </summary>
        private double focusRoughIsInRange = 10f;
        private double focusFineIsInRange = 2f;
        private int roughDamping = 1;
        private int fineDamping = 20;
        private int roughStepSizeFactor = 5;
        private int fineStepSizeFactor = 10;

        private int roughMaxTries = 20;
        private int fineMaxTries = 20;
        private bool fineIsEnabled = true;

        [Category("General"), Description("This is the name of the Parameterset")]
        public string Name
        {
            set { name = value; }
            get { return name; }
        }
        [Category("General"), Description("The Laser-Power as percentage value.")]
        public int LaserPowerPercentValue
        {
            set { laserPowerPercentValue = value; }
            get { return laserPowerPercentValue; }
        }
        [Category("General"), Description("Adjusting laser power automatically if values are too high or low.")]
        public bool LaserPowerAutoAdjustEnabled
        {
            set { laserPowerAutoAdjustEnabled = value; }
            get { return laserPowerAutoAdjustEnabled; }
        }
        [Category("General"), Description("The exposure time for sensor.")]
        public int ExposureTime
        {
            set { exposureTime = value; }
            get { return exposureTime; }
        }
        [Category("General"), Description("The binning used for the array of the sensor.")]
        public int Binning
        {
            set { binning = value; }
            get { return binning; }
        }

        [Category("General"), Description("If the position from start up is reaching the range, the autofocus stops")]
        public int Complete_Range
        {
            set { completeRange = value; }
            get { return completeRange; }
        }
        [Category("General"), Description("If the position from start up is reaching the range, the autofocus stops")]
        public int Failure_Range
        {
            set { failureRange = value; }
            get { return failureRange; }
        }
        [Category("Reference Drive"), Description("The range that is used for reference drive in µm")]
        public int Reference_Range
        {
            set { referenceRange = value; }
            get { return referenceRange; }
        }

        [Category("Rough Search"), Description("The focal range in µm")]
        public double Rough_Focus_Range
        {
            set { focusRoughIsInRange = value; }
            get { return focusRoughIsInRange; }
        }
        [Category("Rough Search"), Description("Damping from 1-100")]
        public int Rough_Damping
        {
            set { roughDamping = value; }
            get { return roughDamping; }
        }
        [Category("Rough Search"), Description("Divisor for step size. Smaller value results in faster movement.")]
        public int Rough_Stepsize_Factor
        {
            set { roughStepSizeFactor = value; }
            get { return roughStepSizeFactor; }
        }
        [Category("Rough Search"), Description("Maximum tries before going to fine search.")]
        public int Rough_MaxTries
        {
            set { roughMaxTries = value; }
            get { return roughMaxTries; }
        }

        [Category("Focus"), Description("Enable fine scan")]
        public bool Fine_IsEnabled
        {
            set { fineIsEnabled = value; }
            get { return fineIsEnabled; }
        }
        [Category("Focus"), Description("The focal range in µm")]
        public double Fine_Focus_Range
        {
            set { focusFineIsInRange = value; }
            get { return focusFineIsInRange; }
        }
        [Category("Focus"), Description("Damping from 1-100")]
        public int Fine_Damping
        {
            set { fineDamping = value; }
            get { return fineDamping; }
        }
        [Category("Focus"), Description("Divisor for step size. Smaller value results in faster movement.")]
        public int Fine_Stepsize_Factor
        {
            set { fineStepSizeFactor = value; }
            get { return fineStepSizeFactor; }
        }
        /// <summary>
        /// Its category is "Fine Search" while the other fine values use "Focus", so a property
        /// grid lists it under a separate heading.
        /// </summary>
        [Category("Fine Search"), Description("Maximum tries before set average position")]
        public int Fine_MaxTries
        {
            set { fineMaxTries = value; }
            get { return fineMaxTries; }
        }

    }

}
