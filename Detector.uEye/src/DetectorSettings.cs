using System;
using System.Collections.Generic;
using System.IO;
using PeldaRa.Hardware.Detector;
using uEye;
using uEye.Defines;
using uEye.Types;
using Tools = PeldaRa.Library.Tools;

namespace Detector
{
    /// <summary>
    /// Class to store the identification and capabilities of a detector.
    /// </summary>
    public class DetectorProperties
    {
        /// <summary>
        /// Loads the properties from a json-file.
        /// </summary>
        /// <param name="filename">Filename with relative or absolute path</param>
        /// <returns>Returns an instance of DetectorProperties if the file was successfully loaded. Otherwise the returned value is null.</returns>
        public static DetectorProperties LoadFromFile(string filename)
        {
            // Any failure, including a missing file or a parse error, ends in the catch block and
            // gives null, so callers must check for null rather than expect an exception.
            try
            {
                // A missing file is turned into an exception so it takes the same null-returning
                // path as a parse failure.
                if (!File.Exists(filename))
                    throw new Exception();

                DetectorProperties properties = Tools.JsonHelpers.CreateFromJsonFile<DetectorProperties>(filename);

                return properties;
            }
            catch (Exception)
            {
                // An unreadable file is moved aside with a ".backup" suffix so a later save can
                // write a fresh file at the original name. If the move fails, for example because
                // a backup already exists, the error is ignored and the file stays in place.
                try
                {
                    if (File.Exists(filename))
                        File.Move(filename, filename + ".backup");
                }
                catch (Exception)
                { }

                return null;
            }
        }

        /// <summary>
        /// Writes the detector properties information to the specific file as json object.
        /// </summary>
        /// <param name="filename">Filename with relative or absolute path</param>
        /// <returns>True if the file was written. Otherwise false.</returns>
        public bool SaveToFile(string filename)
        {
            // Write errors are swallowed and reported only through the return value.
            try
            {
                Tools.JsonHelpers.WriteTextObject(filename, this);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Reads the detector properties from an instance of a detector.
        /// </summary>
        /// <param name="detector">Instance of a detector.</param>
        /// <returns>Returns an instance of DetectorProperties. If there is an error the returned value is null.</returns>
        public static DetectorProperties ReadoutFromDetector(Detector detector)
        {
            // Without a camera object none of the queries below could run, so null is returned at
            // once and no properties object is created.
            if (detector == null || detector.cam == null)
                return null;

            DetectorProperties properties = new DetectorProperties();

            // Every query must return Status.Success. The first one that fails aborts the whole
            // readout and null is returned, so a partly filled instance never reaches the caller.
            try
            {
                // get camera id
                int id;
                if (detector.cam.Device.GetCameraID(out id) != Status.Success)
                    throw new Exception();
                // The same local variable is reused for the device ID, so the camera ID has to be
                // stored before the next call overwrites it.
                properties.CameraID = id;

                // get device id
                if (detector.cam.Device.GetDeviceID(out id) != Status.Success)
                    throw new Exception();
                properties.DeviceID = id;

                // get camera information
                if (detector.cam.Information.GetCameraInfo(out properties.CamInfo) != Status.Success)
                    throw new Exception();

                // get sensor information
                if (detector.cam.Information.GetSensorInfo(out properties.SensorInfo) != Status.Success)
                    throw new Exception();

                // get available image formats
                if (detector.cam.Size.ImageFormat.GetList(out properties.ImageFormatInfos) != Status.Success)
                    throw new Exception();

                // get available binning modes
                if (detector.cam.Size.Binning.GetSupported(out properties.Binnings) != Status.Success)
                    throw new Exception();

                // get available subsampling modes
                if (detector.cam.Size.Subsampling.GetSupported(out properties.Subsamplings) != Status.Success)
                    throw new Exception();

                // get the pixelclock range
                if (detector.cam.Timing.PixelClock.GetRange(out properties.PixelClockRange) != Status.Success)
                    throw new Exception();

                // get the exposure range
                if (detector.cam.Timing.Exposure.GetRange(out properties.ExposureTimeRange) != Status.Success)
                    throw new Exception();

                // The serial number is copied from the camera information so it is kept as its own
                // top-level field in the JSON file. This must come after the GetCameraInfo call.
                properties.SerialNumber = properties.CamInfo.SerialNumber;

                return properties;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Checks if the given combination of image format and binning mode fits 
        /// on the sensor
        /// </summary>
        /// <param name="format">Image format information</param>
        /// <param name="binning">Binning mode</param>
        /// <returns>True if combination fits. Otherwise false.</returns>
        public bool CheckFormat(ImageFormatInfo format, int binning)
        {
            // Only the remainder is used; the quotient from DivRem is discarded.
            int remainder = 0;

            // The format argument is never read; only the full sensor size is tested. A binning
            // factor must divide both sensor width and height exactly, e.g. 1280 x 1024 passes for
            // 2 and 4 but fails for 3 (1280 / 3 leaves 2). A binning of zero throws
            // DivideByZeroException.
            Math.DivRem(SensorInfo.MaxSize.Width, binning, out remainder);

            if (remainder > 0)
                return false;

            Math.DivRem(SensorInfo.MaxSize.Height, binning, out remainder);

            if (remainder > 0)
                return false;

            return true;
        }

        /// <summary>
        /// Generates a new image format.
        /// </summary>
        /// <param name="maxSize">Gives the maximum size of an image a sensor can read out.</param>
        /// <param name="binning">Binning factor.</param>
        /// <param name="id">A free image format Id. Has to be unique.</param>
        /// <returns>Returns an instance of ImageFormatInfo.</returns>
        public ImageFormatInfo GenerateFormat(Size<int> maxSize, int binning, int id)
        {
            ImageFormatInfo format = new ImageFormatInfo();

            // Binning is disabled in the format itself; the reduced size is carried only by Size,
            // and the factor is kept only in the name.
            format.BinningMode = BinningMode.Disable;
            format.FormatID = id;
            // Integer division drops any remainder, so a size that is not a multiple of the
            // binning is rounded down, e.g. 1280 / 3 gives 426. Call CheckFormat first to avoid
            // this. A binning of zero throws DivideByZeroException.
            format.Size = new Size<int>(maxSize.Width / binning, maxSize.Height / binning);
            // A default point puts the image area at the sensor origin.
            format.Position = new Point<int>();
            format.FormatName = $"{format.Size.Width} x {format.Size.Height} Binning {binning}x";
            // The capture mode is set from a raw flag value rather than a named enum member, so it
            // stays the same for every generated format.
            format.CaptureMode = (CaptureMode)0x00000333;

            return format;
        }

        /// <summary>
        /// Gets the binning factor from binning/subsampling mode.
        /// </summary>
        /// <param name="mode">Binning/subsampling mode</param>
        /// <returns>Binning factor</returns>
        public int GetBinningFactor(int mode)
        {
            // The checks run in this fixed order and the first matching bit pair wins, so a mode
            // carrying several flags yields the factor of the earliest test, not the largest. Note
            // that the 0x0C mask is tested after 0x30, so the return value does not follow bit
            // position. Any mode with none of these bits, including zero, gives a factor of 1.
            if ((mode & 0x00000003) != 0)
                return 2;
            if ((mode & 0x00000030) != 0)
                return 3;
            if ((mode & 0x0000000C) != 0)
                return 4;
            if ((mode & 0x000000C0) != 0)
                return 5;
            if ((mode & 0x00000300) != 0)
                return 6;
            if ((mode & 0x00000C00) != 0)
                return 8;
            if ((mode & 0x00003000) != 0)
                return 16;

            return 1;
        }

        /// <summary>
        /// ID of the camera.
        /// </summary>
        public int CameraID = 0;

        /// <summary>
        /// Device ID of the device.
        /// </summary>
        public int DeviceID = 0;

        /// <summary>
        /// Serial number of the camera
        /// </summary>
        public string SerialNumber = "";

        /// <summary>
        /// Camera information
        /// </summary>
        public CameraInfo CamInfo = new CameraInfo();

        /// <summary>
        /// Sensor information.
        /// </summary>
        public SensorInfo SensorInfo = new SensorInfo();

        /// <summary>
        /// List of available resolution settings.
        /// - ResolutionSize gives the resulting size of resulting image depending on binning and subsampling.
        /// - Binning/Subsampling is an additional image format setting.
        /// </summary>
        public ImageFormatInfo[] ImageFormatInfos = null;

        /// <summary>
        /// PixelClock range in [MHz].
        /// </summary>
        public Range<int> PixelClockRange = null;

        /// <summary>
        /// ExposureTime range in [ms].
        /// </summary>
        public Range<double> ExposureTimeRange = null;

        /// <summary>
        /// List of modes generated from binning setting.
        /// </summary>
        public BinningMode Binnings = BinningMode.Disable;

        /// <summary>
        /// List of modes generated from subsampling setting.
        /// </summary>
        public SubsamplingMode Subsamplings = SubsamplingMode.Disable;
    }

    /// <summary>
    /// Class to store setting values.
    /// </summary>
    public class Settings
    {
        /// <summary>
        /// Size of the window.
        /// </summary>
        public System.Windows.Size WindowSize = new System.Windows.Size(800.0, 600.0);

        /// <summary>
        /// Last selected device.
        /// </summary>
        public string LastSelectedDetector = "";
    }

    /// <summary>
    /// DetectorSettings class to store detector settings.
    /// </summary>
    public class DetectorSettings : SettingsBase
    {
        /// <summary>
        /// Value of the selected resolutions.
        /// </summary>
        public int ResolutionIndex = 0;

        /// <summary>
        /// Value of the selected binning mode/factor.
        /// </summary>
        public int Binning = 0;

        /// <summary>
        /// Value of the selected subsampling mode/factor.
        /// </summary>
        public int Subsampling = 0;

        /// <summary>
        /// The exposure time [ms].
        /// </summary>
        public Param ExposureTime = new Param() { MinValue = 0.0, MaxValue = 100.0, Value = 20.0 };

        /// <summary>
        /// Enable/Disable automatic exposure time control.
        /// </summary>
        public bool UseAutomaticExposureTime = false;

        /// <summary>
        /// The gain value in percent.
        /// </summary>
        public int GainValue = 100;

        /// <summary>
        /// The pixelclock value.
        /// </summary>
        public int PixelclockValue = 35;

        /// <summary>
        /// The gain list in dB
        /// Range: 0-36
        /// </summary>
        public List<float> GainList = new List<float>();

        /// <summary>
        /// Enable/Disable image rotattion
        /// </summary>
        public bool RotateImage = false;

        /// <summary>
        /// Enable/Disable image flipping(Horizontal)
        /// </summary>
        public bool FlipHorizontal = false;

        /// <summary>
        /// Enable/Disable image flipping(Vertical)
        /// </summary>
        public bool FlipVertical = false;

        /// <summary>
        /// Enable/Disable image conversion to grayscale
        /// </summary>
        public bool Grayscale = false;

        /// <summary>
        /// Settings of the white balance parameters.
        /// </summary>
        public SettingsWhiteBalance WhiteBalance = new SettingsWhiteBalance();

        /// <summary>
        /// Settings of the gamma correction parameters.
        /// </summary>
        public SettingsGammaCorrection GammaCorrection = new SettingsGammaCorrection();

        /// <summary>
        /// Settings of the background correction parameters.
        /// </summary>
        public SettingsBackground Background = new SettingsBackground();

        /// <summary>
        /// Settings of the flatfield correction parameters.
        /// </summary>
        public SettingsFlatfield Flatfield = new SettingsFlatfield();

        /// <summary>
        /// Enable/Disable white balance.
        /// </summary>
        public bool DoWhiteBalance = false;

        /// <summary>
        /// Enable/Disable gamma correction.
        /// </summary>
        public bool DoGammaCorrection = false;
    }

    /// <summary>
    /// Class to store information of the binning mode.
    /// </summary>
    public class Binning
    {
        /// <summary>
        /// Useful string.
        /// </summary>
        public string Text { get { return Type + " (" + Size.Width.ToString("#0") + " x " + Size.Height.ToString("#0") + ")"; } }

        /// <summary>
        /// The remaining size of the image after binning.
        /// </summary>
        public System.Windows.Size Size = new System.Windows.Size();

        /// <summary>
        /// Number/index of the binning mode. This number will be forwarded to the detector plugin.
        /// </summary>
        public int Index = 0;

        /// <summary>
        /// A certain binning mode.
        /// </summary>
        public string Type = "";
    }

    /// <summary>
    /// Class to store gamma correction settings.
    /// </summary>
    public class SettingsGammaCorrection
    {
        /// <summary>
        /// Enable/Disable gamma correction.
        /// </summary>
        public bool isEnabled = false;

        /// <summary>
        /// Enable/Disable use of seperate gamma values for each color.
        /// </summary>
        public bool useSeperateColors = false;

        /// <summary>
        /// Common gamma value.
        /// </summary>
        public double Value = 1.0;

        /// <summary>
        /// Red gamma value.
        /// </summary>
        public double ValueRed = 1.0;

        /// <summary>
        /// Green gamma value.
        /// </summary>
        public double ValueGreen = 1.0;

        /// <summary>
        /// Blue gamma value.
        /// </summary>
        public double ValueBlue = 1.0;
    }

    /// <summary>
    /// Class to store white balance settings.
    /// </summary>
    public class SettingsWhiteBalance
    {
        /// <summary>
        /// Enable/Disable white balance.
        /// </summary>
        public bool isEnabled = false;

        /// <summary>
        /// Value of the white color.
        /// </summary>
        public double Value = 1.0;

        /// <summary>
        /// Red calibration factor.
        /// </summary>
        public double FactorRed = 1.0;

        /// <summary>
        /// Green calibration factor.
        /// </summary>
        public double FactorGreen = 1.0;

        /// <summary>
        /// Blue calibration factor.
        /// </summary>
        public double FactorBlue = 1.0;
    }

    /// <summary>
    /// Class to store background settings.
    /// </summary>
    public class SettingsBackground
    {
        /// <summary>
        /// Enable/Disable background correction.
        /// </summary>
        public bool isEnabled = false;

        /// <summary>
        /// Background filename.
        /// </summary>
        public string Filename = "";

        /// <summary>
        /// Radius of background smoothing.
        /// </summary>
        public int SmoothingRadius = 5;

        /// <summary>
        /// Iterations of background smoothing.
        /// </summary>
        public int SmoothingIterations = 5;
    }

    /// <summary>
    /// Class to store flatfield settings.
    /// </summary>
    public class SettingsFlatfield
    {
        /// <summary>
        /// Enable/Disable flatfield correction.
        /// </summary>
        public bool isEnabled = false;

        /// <summary>
        /// Flatfield filename.
        /// </summary>
        public string Filename = "";

        /// <summary>
        /// Radius of flatfield smoothing.
        /// </summary>
        public int SmoothingRadius = 5;

        /// <summary>
        /// Iterations of flatfield smoothing.
        /// </summary>
        public int SmoothingIterations = 5;
    }

    /// <summary>
    /// A parameter used for handling a value range.
    /// </summary>
    public class Param
    {
        /// <summary>
        /// Minimum value of param.
        /// </summary>
        public double MinValue;

        /// <summary>
        /// Maximum value of param.
        /// </summary>
        public double MaxValue;

        /// <summary>
        /// Actual value of param.
        /// </summary>
        public double Value;
    }
}
