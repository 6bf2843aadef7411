/*
 * Drives one IDS uEye camera as a detector in the host framework and turns each captured BGR frame
 * into a WPF bitmap or a packed-colour Frame. Open loads the per-camera properties and settings
 * files, and it needs the camera handle that Driver assigns first. SetupAcquisition pushes the
 * settings to the camera, allocates image memory, starts capture, and caches background and
 * flat-field reference images scaled to the binned size. AcquireImage and AcquireFrame both call
 * GetActiveImageAsArray. That method copies the active buffer, optionally rotates it, applies
 * offset and white-balance factors, subtracts the background, divides by the flat field and can
 * nudge the exposure time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.IO;
using System.Reflection;
using System.Threading;

using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using uEye;
using uEye.Types;
using uEye.Defines;
using uEye.Info;

using PeldaRa.Hardware;
using PeldaRa.Hardware.Detector;
using PeldaRa.Library;
using PeldaRa.Library.Tools;
using PeldaRa.Library.Math;
using PeldaRa.Document;

namespace Detector
{
    /// <summary>
    /// Detector
    /// </summary>
    public class Detector : DetectorBase
    {
        #region Private Member

        /// <summary>
        /// Replaced wholesale by LoadSettings when a settings file exists, so other code should not
        /// keep a reference to the old instance.
        /// </summary>
        internal DetectorSettings Settings = new DetectorSettings();
        /// <summary>
        /// Null until LoadProperties succeeds; SerialNumber returns an empty string while it is
        /// null, and SetupAcquisition reads ImageFormatInfos from it.
        /// </summary>
        internal DetectorProperties Properties = null;

        /// <summary>
        /// Assigned by Driver before Open is called; every camera call in this class assumes it is
        /// set.
        /// </summary>
        internal uEye.Camera cam = null;
        /// <summary>
        /// The image format chosen from Properties by Settings.ResolutionIndex in SetupAcquisition;
        /// its size drives the region of interest and the reference image dimensions.
        /// </summary>
        internal ImageFormatInfo activeResolution;

        /// <summary>
        /// Holds only the status of the most recent camera call that stores it; most of those
        /// results are overwritten without being checked.
        /// </summary>
        Status statusRet;

        /// <summary>
        /// Set by SetupAcquisition; it makes the background and flat-field images flip vertically
        /// so they line up with the flipped camera output.
        /// </summary>
        private bool _flipVertical = false;

        /// <summary>
        /// Reused luminance histogram for automatic exposure, cleared at the start of each pass.
        /// </summary>
        private double[] histogram = new double[256];

        /// <summary>
        /// Bgr24 bytes of the background image, scaled to widthBackground by heightBackground; null
        /// when loading failed.
        /// </summary>
        private byte[] rgbValuesBackground = null;
        /// <summary>
        /// Bgr24 bytes of the flat-field image, scaled to widthFlatfield by heightFlatfield; null
        /// when loading failed.
        /// </summary>
        private byte[] rgbValuesFlatfield = null;

        /// <summary>
        /// The cached reference sizes are compared with each frame's size to decide whether the
        /// references must be rescaled.
        /// </summary>
        internal int widthFlatfield = 0;
        internal int heightFlatfield = 0;
        internal int widthBackground = 0;
        internal int heightBackground = 0;

        /// <summary>
        /// Byte extremes of the cached references: a minimum of 0 disables the matching correction,
        /// and maxValueFlatfield normalises the flat-field divisor.
        /// </summary>
        private double minValueFlatfield = 0;
        private double maxValueFlatfield = 0;
        private double minValueBackground = 0;
        private double maxValueBackground = 0;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public Detector()
        {
            SettingsControl = new SettingsControl();

            // Registers the parameters exposed to the host with their defaults; the region list is
            // replaced in SetupAcquisition and the colour mode is set again after each
            // AcquireFrame.
            AddParameter(eParameters.ExposureTimeMilliseconds, "Exposure Time in Milliseconds", (Double)0);
            AddParameter(eParameters.ExposureRegionOfInterests, "Region of Interests", new List<RegionDefinition>());
            AddParameter(eParameters.DataColorMode, "Color Mode", ColorMode.Color_RGB);
            AddParameter(eParameters.ExposureNoOfFrames, "No Of Frames", 1);
        }

        #endregion

        #region Detector type

        /// <summary>
        /// 
        /// </summary>
        public override eDetectorType DetectorType
        {
            get
            {
                return eDetectorType.CCD;
            }
        }

        /// <summary>
        /// SettingsBase
        /// </summary>
        public override SettingsBase SettingsBase
        {
            get
            {
                return Settings;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public override string SerialNumber
        {
            get
            {
                if (Properties == null)
                    return "";

                return Properties.SerialNumber;
            }
            set
            {
                
            }
        }

        #endregion

        #region Device Open/Close

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public override bool Open()
        {
            try
            {
                // A second Open on an already opened detector returns at once without reloading
                // files.
                if (IsOpen)
                    return true;

                // Properties come first so that the camera's image formats are known before the
                // settings refer to one by index.
                LoadProperties();
                LoadSettings();

                // Non-positive smoothing values from a missing or old settings file are both
                // replaced by 5, even if only one of them was invalid.
                if (Settings.Flatfield.SmoothingRadius <= 0 || Settings.Flatfield.SmoothingIterations <= 0)
                {
                    Settings.Flatfield.SmoothingRadius = 5;
                    Settings.Flatfield.SmoothingIterations = 5;
                }

                // Long exposure is switched off at every open, so the exposure time set later
                // stays in the normal range.
                cam.Timing.Exposure.Long.Enabled = false;

                this.IsOpen = true;

                return true;
            }
            catch (Exception)
            {
                // Any failure while loading or touching the camera leaves the detector marked
                // closed and reports false.
                this.IsOpen = false;

                return false;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public override bool Close()
        {
            // Close always succeeds; without a camera handle it only clears IsOpen.
            if (cam != null)
                cam.Exit();

            this.IsOpen = false;

            return true;
        }

        #endregion

        #region Properties/Settings

        /// <summary>
        /// 
        /// </summary>
        internal bool LoadProperties()
        {
            // The file name is built from the module name with ".dll" replaced by "_" plus the
            // detector name, so "X.dll" for detector "uEye_42" becomes "X_uEye_42.properties"
            // under the cameras settings path.
            Assembly thisExe = System.Reflection.Assembly.GetExecutingAssembly();
            string filename = PeldaRa.Library.Global.SettingsCamerasPath + thisExe.ManifestModule.Name.Replace(".dll", "_" + Name + ".properties");

            if (System.IO.File.Exists(filename))
            {
                Properties = DetectorProperties.LoadFromFile(filename);

                return true;
            }
            else
            {
                // Without a saved file, the properties are read from the hardware and written
                // straight back, so the next open reads the file instead of the hardware.
                Properties = DetectorProperties.ReadoutFromDetector(this);

                if (Properties != null)
                {
                    SaveProperties();

                    return true;
                }

                // False only when neither the file nor the hardware readout produced properties.
                return false;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        internal void SaveProperties()
        {
            // Uses the same naming rule as LoadProperties so that the two stay paired.
            Assembly thisExe = System.Reflection.Assembly.GetExecutingAssembly();
            string filename = PeldaRa.Library.Global.SettingsCamerasPath + thisExe.ManifestModule.Name.Replace(".dll", "_" + Name + ".properties");

            Properties.SaveToFile(filename);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public override bool LoadSettings()
        {
            Assembly thisExe = System.Reflection.Assembly.GetExecutingAssembly();
            string filename = PeldaRa.Library.Global.SettingsCamerasPath + thisExe.ManifestModule.Name.Replace(".dll", "_" + Name + ".settings");

            // When no settings file exists, the current Settings object, which is the defaults on
            // first use, is kept and false is returned.
            if (System.IO.File.Exists(filename))
            {
                Settings = XmlSerializationHelper.Deserialize<DetectorSettings>(filename);
                
                return true;
            }

            return false;
        }

        /// <summary>
        /// 
        /// </summary>
        public override void SaveSettings()
        {
            Assembly thisExe = System.Reflection.Assembly.GetExecutingAssembly();
            string filename = PeldaRa.Library.Global.SettingsCamerasPath + thisExe.ManifestModule.Name.Replace(".dll", "_" + Name + ".settings");

            // Writes to the same per-detector ".settings" name that LoadSettings reads.
            XmlSerializationHelper.Serialize<DetectorSettings>(filename, Settings);
        }

        #endregion

        #region Flatfield

        /// <summary>
        /// 
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        private bool GetBackgroundData(double width, double height)
        {
            // Any failure, such as a missing file, leaves rgbValuesBackground null, which skips
            // background subtraction. The requested size is still recorded, so later frames of
            // that size do not retry.
            try
            {
                // The size is recorded before loading so that GetActiveImageAsArray can tell
                // whether a new frame size needs a rescale.
                widthBackground = (int)width;
                heightBackground = (int)height;

                // Loads the background image (Settings.Background.Filename).
                var doc = Document.FromBinaryFile(Settings.Background.Filename);
                if (_flipVertical)
                {
                    doc.FirstFrame.FlipVertical();
                }
                
                // The first frame is rendered over its full range, from 0 to its MaxValue, then
                // scaled to the target size and converted to Bgr24. Its byte layout then matches
                // the camera buffer one to one.
                var source = doc.FirstFrame.ToBitmapSource(doc.ColorMode, 0, doc.FirstFrame.MaxValue);
                var resized = Bitmaps.Resize(source, width, height, false);

                resized = Bitmaps.ConvertPixelFormat(resized, PixelFormats.Bgr24);
                
                // Bytes per row is the width times the whole bytes per pixel, rounded up; Bgr24
                // has 24 bits, giving 3, so a 640-pixel row takes 1920 bytes.
                int stride = resized.PixelWidth * ((resized.Format.BitsPerPixel + 7) / 8);

                // copy from bitmap
                rgbValuesBackground = new byte[stride * resized.PixelHeight];
                resized.CopyPixels(rgbValuesBackground, stride, 0);

                // The minimum gates the subtraction later: a background that contains any zero
                // byte is never applied.
                minValueBackground = rgbValuesBackground.Min();
                maxValueBackground = rgbValuesBackground.Max();

                return true;
            }
            catch(Exception)
            {
                rgbValuesBackground = null;

                return false;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        private bool GetFlatFieldData(double width, double height)
        {
            // Same pipeline as GetBackgroundData, applied to Settings.Flatfield.Filename; a
            // failure nulls rgbValuesFlatfield so the division is skipped.
            try
            {
                widthFlatfield = (int)width;
                heightFlatfield = (int)height;
            
                var doc = Document.FromBinaryFile(Settings.Flatfield.Filename);

              
                if (_flipVertical)
                {
                    doc.FirstFrame.FlipVertical();
                }

                var source = doc.FirstFrame.ToBitmapSource(doc.ColorMode, 0, doc.FirstFrame.MaxValue);
                var resized = Bitmaps.Resize(source, width, height, false);

                resized = Bitmaps.ConvertPixelFormat(resized, PixelFormats.Bgr24);
                int stride = resized.PixelWidth * ((resized.Format.BitsPerPixel + 7) / 8);

                // copy from bitmap
                rgbValuesFlatfield = new byte[stride * resized.PixelHeight];
                resized.CopyPixels(rgbValuesFlatfield, stride, 0);

                // maxValueFlatfield is the normaliser for the division, and a minimum of 0
                // disables flat-field correction so that no pixel is divided by zero.
                minValueFlatfield = rgbValuesFlatfield.Min();
                maxValueFlatfield = rgbValuesFlatfield.Max();

                return true;
            }
            catch (Exception)
            {
                rgbValuesFlatfield = null;

                return false;
            }
        }

        #endregion

        /// <summary>
        /// 
        /// </summary>
        /// <param name="flip"></param>
        private void SetVerticalFlip(bool flip)
        {
            // Mirrors the camera image top to bottom in hardware; the status is kept in statusRet
            // but not checked.
            statusRet = cam.RopEffect.Set(RopEffectMode.UpDown, flip);
        }


        #region Setup/Abort

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public override bool SetupAcquisition()
        {
            // The base entry point always saves the current settings first and requests no extra
            // vertical flip.
            return SetupAcquisition(true);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="saveSettingsFirst"></param>
        /// <param name="flipVertical"></param>
        /// <returns></returns>
        public bool SetupAcquisition(bool saveSettingsFirst, bool flipVertical = false)
        {
            // Order matters: the format, binning and subsampling fix the image size before memory
            // is allocated for it, and capture starts only after all settings are pushed.
            // Reference images are loaded last at the final binned size. Failures caught here are
            // reported through AddErrorMessage and give false.
            try
            {
                // Stored so that the background and flat-field images loaded at the end get the
                // same extra flip as the camera image.
                _flipVertical = flipVertical;

                if (saveSettingsFirst)
                    SaveSettings();

                // Throws if ResolutionIndex is outside the list, which is caught below and
                // reported.
                activeResolution = Properties.ImageFormatInfos[Settings.ResolutionIndex];

                statusRet = cam.Size.ImageFormat.Set((uint)activeResolution.FormatID);
                if (statusRet != Status.Success)
                    throw new Exception ("Set image format failed");  
					
                cam.Size.Binning.Set((BinningMode)Settings.Binning);
                cam.Size.Subsampling.Set((SubsamplingMode)Settings.Subsampling);

                // Any image buffers left from an earlier setup are freed before a new one is
                // allocated at the current size.
                int[] mem_ids;
                cam.Memory.GetList(out mem_ids);

                cam.Memory.Free(mem_ids);

                statusRet = cam.Memory.Allocate();
                if (statusRet != Status.Success)
                    throw new Exception("Allocate Memory failed");  

                // set exposure time
                cam.Timing.Exposure.Set(Settings.ExposureTime.Value);

                cam.AutoFeatures.Software.Gain.Enabled = false;

                // The master gain is sent as ten times Settings.GainValue, so a setting of 2.5 is
                // sent as 25.
                statusRet = cam.Gain.Hardware.Factor.SetMaster(Settings.GainValue * 10);

                // Set pixel clock
                statusRet = cam.Timing.PixelClock.Set(Settings.PixelclockValue);

                // The region of interest covers the whole output image. With rotation the
                // horizontal span runs over the sensor height and the vertical span over the
                // sensor width, matching the swapped sides produced by GetActiveImageAsArray.
                cam.Color.Correction.Set(ColorCorrectionMode.Enable);

                if (Settings.RotateImage)
                    SetParameterValue(eParameters.ExposureRegionOfInterests, new List<RegionDefinition>() { new RegionDefinition((ushort)0, (ushort)(activeResolution.Size.Height - 1),
                                                                                                                (ushort)1, 0, (ushort)(activeResolution.Size.Width - 1), (ushort)1) }, true);
                else
                    SetParameterValue(eParameters.ExposureRegionOfInterests, new List<RegionDefinition>() { new RegionDefinition((ushort)0, (ushort)(activeResolution.Size.Width - 1),
                                                                                                                (ushort)1, 0, (ushort)(activeResolution.Size.Height - 1), (ushort)1) }, true);
                // Flip
                statusRet = cam.RopEffect.Set(RopEffectMode.LeftRight, Settings.FlipHorizontal);         


                // flip image because of alignment
                bool flip = Settings.FlipVertical;
                // The flipVertical argument inverts the configured vertical flip rather than
                // overriding it: configured true plus argument true gives no flip.
                if (flipVertical)
                    flip = !flip;

                SetVerticalFlip(flip);

                // The camera is frozen and then put into capture mode; AcquireImage later reads
                // whichever buffer the camera reports as active.
                statusRet = cam.Acquisition.Freeze(100);

                cam.Acquisition.Capture((int)Settings.ExposureTime.Value);

                // The reference images must match the reduced image, so the larger of the binning
                // and subsampling factors divides the sensor size; for example 1280 by 1024 with
                // factor 2 gives 640 by 512.
                int binningFactor = Math.Max(GetBinningFactor(Settings.Binning), GetBinningFactor(Settings.Subsampling));

                // The success flags of both loads are ignored; a failed load only disables its
                // correction.
                GetBackgroundData(activeResolution.Size.Width / binningFactor, activeResolution.Size.Height / binningFactor);
                GetFlatFieldData(activeResolution.Size.Width / binningFactor, activeResolution.Size.Height / binningFactor);

                return true;
            }
            catch (Exception ex)
            {
                AddErrorMessage(ex.Message, "", true);

                return false;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public override void Abort()
        {
            // Stops capture, frees all image buffers and saves the settings; SetupAcquisition must
            // run again before the next acquisition.
            cam.Acquisition.Stop();

            int[] mem_ids;
            cam.Memory.GetList(out mem_ids);

            cam.Memory.Free(mem_ids);

            SaveSettings();
        }
        #endregion

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        private byte[] GetActiveImageAsArray(out int width, out int height)
        {
            // Returns the processed image as tightly packed BGR bytes and reports its final size,
            // which is swapped when rotation is on. Returns null with both sizes set to 0 on an
            // exception; on a failed copy it returns null before setting the sizes.
            Status status;

            try
            {
                byte[] bytes;

                // The buffer is locked while its size is read and its contents are copied, then
                // unlocked; only the result of the copy is checked.
                cam.Memory.GetActive(out var mem_id);

                status = cam.Memory.Lock(mem_id);
                status = cam.Memory.GetSize(mem_id, out width, out height);
                status = cam.Memory.CopyToArray(mem_id, out bytes);

                if(status != Status.Success)
                {
                    return null;
                }
                
                status = cam.Memory.Unlock(mem_id);

                // Rotate image
                if (Settings.RotateImage)
                {
                    // Rotates 90 degrees clockwise: source column x becomes destination row x, and
                    // source row y becomes destination column height minus 1 minus y. For width 4
                    // and height 3, source pixel (0,0) lands at row 0, column 2. Rows are assumed
                    // to have no padding beyond width times 3 bytes.
                    byte[] rotBytes = new byte[bytes.Length];
                    int sourceStride = width * 3;
                    int destStride = height * 3;

                    // A local copy of the height is captured by the parallel loop because out
                    // parameters cannot be used inside a lambda.
                    int localHeight = height;

                    Parallel.For(0, width, x =>
                    {
                        for (int y = 0; y < localHeight; ++y)
                        {
                            int sourceIdx = (y * sourceStride) + (x * 3);
                            int destIdx = (x * destStride) + ((localHeight - 1 - y) * 3);

                            rotBytes[destIdx] = bytes[sourceIdx];
                            rotBytes[destIdx + 1] = bytes[sourceIdx + 1];
                            rotBytes[destIdx + 2] = bytes[sourceIdx + 2];
                        }
                    });

                    bytes = rotBytes;

                    // After rotation the output is height by width, so the reported sides are
                    // swapped.
                    System.Int32 tmp = width;
                    width = height;
                    height = tmp;
                }

                // Neutral defaults: an offset of 0 and a factor of 1 leave a channel unchanged, so
                // a disabled correction has no effect in the combined pass below.
                double gammaCorrectionRed = 0;
                double gammaCorrectionGreen = 0;
                double gammaCorrectionBlue = 0;
                double whiteBalanceRed = 1;
                double whiteBalanceGreen = 1;
                double whiteBalanceBlue = 1;

                int pixelCount = height * width;

                // Gamma correction
                if (Settings.GammaCorrection.isEnabled)
                {
                    gammaCorrectionRed = Settings.GammaCorrection.ValueRed;
                    gammaCorrectionGreen = Settings.GammaCorrection.ValueGreen;
                    gammaCorrectionBlue = Settings.GammaCorrection.ValueBlue;

                    // Unless separate colours are selected, the single Value is used for all three
                    // channels and the automatic per-channel estimate is skipped.
                    if (!Settings.GammaCorrection.useSeperateColors)
                    {
                        gammaCorrectionRed = Settings.GammaCorrection.Value;
                        gammaCorrectionGreen = Settings.GammaCorrection.Value;
                        gammaCorrectionBlue = Settings.GammaCorrection.Value;
                    }

                    // One-shot automatic estimate: it runs only while DoGammaCorrection is set and
                    // clears that flag afterwards, so only the next frame is measured.
                    if (Settings.GammaCorrection.useSeperateColors && Settings.DoGammaCorrection)
                    {
                        double[] redHistogram = new double[256];
                        double[] greenHistogram = new double[256];
                        double[] blueHistogram = new double[256];

                        Parallel.For(0, pixelCount, i =>
                        {
                            int pos = i * 3;
                            // Buffer bytes are in blue, green, red order, so red is at offset 2
                            // and blue at offset 0.
                            byte red = bytes[pos + 2];
                            byte green = (byte)(bytes[pos + 1] / 2);
                            byte blue = bytes[pos];

                            redHistogram[red]++;
                            greenHistogram[green]++;
                            blueHistogram[blue]++;
                        });

                        Frame redHist = new Frame(redHistogram);
                        Frame greenHist = new Frame(greenHistogram);
                        Frame blueHist = new Frame(blueHistogram);

                        var redMax = redHist.SearchMaxPeakPosition();
                        var greenMax = greenHist.SearchMaxPeakPosition();
                        var blueMax = blueHist.SearchMaxPeakPosition();

                        // Each offset moves that channel's histogram peak to 64: a peak at 100
                        // gives an offset of -36, and a peak at 40 gives +24. A red peak at 255 is
                        // treated as saturated and gets a fixed -50.
                        if (redMax.Value.X == 255)
                            gammaCorrectionRed = -50;
                        else
                            gammaCorrectionRed = 64 - redMax.Value.X;

                        gammaCorrectionGreen = 64 - greenMax.Value.X;
                        gammaCorrectionBlue = 64 - blueMax.Value.X;


                        // The computed offsets are written back into Settings so that later frames
                        // and saved settings use them.
                        Settings.GammaCorrection.ValueRed = gammaCorrectionRed;
                        Settings.GammaCorrection.ValueGreen = gammaCorrectionGreen;
                        Settings.GammaCorrection.ValueBlue = gammaCorrectionBlue;

                        // Invoke waits until the settings control shows the new values on the UI
                        // thread before processing goes on.
                        System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            if (SettingsControl != null)
                            {
                                ((SettingsControl)SettingsControl).InitGammaValuesOnly();
                            }
                        }));

                        Settings.DoGammaCorrection = false;
                    }
                }

                // White balance
                if (Settings.WhiteBalance.isEnabled)
                {
                    whiteBalanceRed = Settings.WhiteBalance.FactorRed;
                    whiteBalanceGreen = Settings.WhiteBalance.FactorGreen;
                    whiteBalanceBlue = Settings.WhiteBalance.FactorBlue;

                    // One-shot estimate, cleared at the end like the gamma one. It finds the
                    // brightest pixel by luma, using weights 0.2989, 0.587 and 0.114, and scales
                    // each channel so that this pixel becomes grey.
                    if (Settings.DoWhiteBalance)
                    {
                        byte rMax = 0, gMax = 0, bMax = 0;
                        UInt32 maxVal = 0;
                        object maxLock = new object();

                        Parallel.For(0, pixelCount, i =>
                        {
                            int pos = i * 3;
                            byte red = bytes[pos + 2];
                            byte green = bytes[pos + 1];
                            byte blue = bytes[pos];
                            UInt32 value = (UInt32)((red * 0.2989) + (green * 0.587) + (blue * 0.114));

                            // The lock keeps the maximum and its three channel values consistent
                            // across parallel iterations; among pixels of equal luma, whichever
                            // comes first in execution order wins.
                            lock (maxLock)
                            {
                                if (value > maxVal)
                                {
                                    maxVal = value;
                                    rMax = red;
                                    gMax = green;
                                    bMax = blue;
                                }
                            }
                        });

                        // A zero channel would make a division undefined, so the factors taken
                        // from Settings are kept unchanged.
                        if (rMax == 0 || gMax == 0 || bMax == 0)
                        {
                            // A zero channel gives no usable ratio, so the current factors are kept.
                        }
                        else if (rMax > gMax && rMax > bMax)
                        {
                            // The strongest channel becomes the reference with a factor of 1. For
                            // red 200, green 250 and blue 125, the green branch gives red 1.25,
                            // green 1 and blue 2.
                            whiteBalanceRed = (double)rMax / rMax;
                            whiteBalanceGreen = (double)rMax / gMax;
                            whiteBalanceBlue = (double)rMax / bMax;
                        }
                        else if (gMax > rMax && gMax > bMax)
                        {
                            whiteBalanceRed = (double)gMax / rMax;
                            whiteBalanceGreen = (double)gMax / gMax;
                            whiteBalanceBlue = (double)gMax / bMax;
                        }
                        else
                        {
                            whiteBalanceRed = (double)bMax / rMax;
                            whiteBalanceGreen = (double)bMax / gMax;
                            whiteBalanceBlue = (double)bMax / bMax;
                        }

                        // Stored into Settings so that the estimate persists and is shown in the
                        // settings control.
                        Settings.WhiteBalance.FactorRed = whiteBalanceRed;
                        Settings.WhiteBalance.FactorGreen = whiteBalanceGreen;
                        Settings.WhiteBalance.FactorBlue = whiteBalanceBlue;

                        System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            if (SettingsControl != null)
                            {
                                ((SettingsControl)SettingsControl).InitWhiteBalanceValuesOnly();
                            }
                        }));
                        Settings.DoWhiteBalance = false;
                    }
                }

                // Each channel gets its offset added and is then multiplied by its factor, clamped
                // to 0 through 255. For example, blue 100 with offset -36 and factor 2 gives 128.
                if (Settings.WhiteBalance.isEnabled || Settings.GammaCorrection.isEnabled)
                {
                    Parallel.For(0, pixelCount, i =>
                    {
                        int pos = i * 3;
                        bytes[pos] = (byte)Functions.limit((bytes[pos] + gammaCorrectionBlue) * whiteBalanceBlue, 0, 255);
                        bytes[pos + 1] = (byte)Functions.limit((bytes[pos + 1] + gammaCorrectionGreen) * whiteBalanceGreen, 0, 255);
                        bytes[pos + 2] = (byte)Functions.limit((bytes[pos + 2] + gammaCorrectionRed) * whiteBalanceRed, 0, 255);
                    });
                }

                // Background/Flatfield
                if ((Settings.Background.isEnabled && widthBackground != width) || heightBackground != height)
                {
                    GetBackgroundData(width, height);
                }

                if (Settings.Background.isEnabled)
                {
                    // Subtraction happens only when the background exists, has exactly the frame's
                    // byte count and contains no zero byte.
                    if (rgbValuesBackground != null && rgbValuesBackground.Length == bytes.Length && minValueBackground > 0)
                    {
                        Parallel.For(0, bytes.Length, i =>
                        {
                            int value = bytes[i];
                            // The subtracted amount is the background byte itself.
                            double factor = rgbValuesBackground[i];
                            double newValue = value - factor;

                            // The difference is clamped to 0 through 255, so a background byte of
                            // 30 turns a pixel byte of 20 into 0.
                            newValue = Math.Min(newValue, 255);
                            newValue = Math.Max(newValue, 0);

                            bytes[i] = (byte)newValue;
                        });
                    }
                }

                // Flatfield
                if ((Settings.Flatfield.isEnabled && widthFlatfield != width) || heightFlatfield != height)
                {
                    GetFlatFieldData(width, height);
                }

                if (Settings.Flatfield.isEnabled)
                {
                    // The division needs a flat field of matching length with no zero byte, which
                    // keeps the divisor above zero.
                    if (rgbValuesFlatfield != null && rgbValuesFlatfield.Length == bytes.Length && minValueFlatfield > 0)
                    {
                        Parallel.For(0, bytes.Length, i =>
                        {
                            int value = bytes[i];
                            // Each byte is divided by its flat-field byte relative to the
                            // flat-field maximum. With a maximum of 255, a flat byte of 128 gives
                            // a factor of about 0.502, so 100 becomes about 199.
                            double factor = rgbValuesFlatfield[i] / maxValueFlatfield;
                            double newValue = value / factor;

                            // Only the upper bound needs a clamp, because a division of
                            // non-negative values cannot go negative.
                            newValue = Math.Min(newValue, 255);

                            bytes[i] = (byte)newValue;
                        });
                    }
                }

                // Automatic exposure steps the time by one unit per frame. It moves down when the
                // smoothed luminance histogram peaks above 200 and up when it peaks below 100,
                // within the setting's limits; between 100 and 200 it does nothing.
                if (Settings.UseAutomaticExposureTime)
                {
                    for (int i = 0; i < 256; i++)
                        histogram[i] = 0;

                    // The two i++ inside the body plus the loop's own step advance three bytes per
                    // pixel.
                    for (int i = 0; i < bytes.Length; i++)
                    {
                        int red = bytes[i++];
                        int green = bytes[i++];
                        int blue = bytes[i];
                        // Grey pixels skip the weighted sum and use their common value directly.
                        int avg = (red == green && red == blue) ? red : (int)((red * 0.2989) + (green * 0.587) + (blue * 0.114));

                        if (avg < 0) avg = 0;
                        if (avg >= bytes.Length) avg = bytes.Length - 1;

                        histogram[avg]++;
                    }

                    // The histogram is smoothed before its peak is taken, so a single spiky bin
                    // does not decide the direction.
                    double[] smth = VistaControl.Library.Arrays.SmoothingArray(histogram, 3, 10);
                    int? pos = Array.IndexOf(smth, smth.Max());
                    if (pos != null)
                    {
                        if (pos.Value > 200)
                        {
                            Settings.ExposureTime.Value -= 1;
                            if (Settings.ExposureTime.Value < Settings.ExposureTime.MinValue)
                                Settings.ExposureTime.Value = Settings.ExposureTime.MinValue;

                            // The new time is applied to the camera at once and will affect the
                            // following frames.
                            cam.Timing.Exposure.Set(Settings.ExposureTime.Value);

                            // BeginInvoke at SystemIdle updates the exposure control later without
                            // blocking acquisition.
                            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                ((SettingsControl)SettingsControl).ctrlExposureTime.Value = Settings.ExposureTime.Value;
                            }), System.Windows.Threading.DispatcherPriority.SystemIdle);
                        }
                        else if (pos.Value < 100)
                        {
                            Settings.ExposureTime.Value += 1;
                            if (Settings.ExposureTime.Value > Settings.ExposureTime.MaxValue)
                                Settings.ExposureTime.Value = Settings.ExposureTime.MaxValue;

                            cam.Timing.Exposure.Set(Settings.ExposureTime.Value);

                            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                ((SettingsControl)SettingsControl).ctrlExposureTime.Value = Settings.ExposureTime.Value;
                            }), System.Windows.Threading.DispatcherPriority.SystemIdle);
                        }
                    }
                }

                return bytes;
            }
            catch (Exception)
            {
                width = 0;
                height = 0;

                return null;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public override BitmapSource AcquireImage()
        {
            int width = 0;
            int height = 0;
            var bytes = GetActiveImageAsArray(out width, out height);
            if (bytes == null)
                return null;

            // The bytes are wrapped as a Bgr24 bitmap at 96 dpi with a stride of width times 3,
            // which matches the unpadded buffer.
            BitmapSource bmpSource = BitmapSource.Create(width, height, 96, 96, PixelFormats.Bgr24, null, bytes, width * 3);

            // Freezing makes the bitmap read-only, so threads other than the one that created it
            // can use it.
            bmpSource.Freeze();

            return bmpSource;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public override Frame AcquireImageAsFrame()
        {
            return null;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public override Frame AcquireFrame()
        {
            // Packs each pixel into one value with blue in bits 0 to 7, green in 8 to 15 and red
            // in 16 to 23, filled row by row. For example, blue 10, green 20 and red 30 give
            // 1971210.
            Frame frame = null;

            int width = 0;
            int height = 0;
            var bytes = GetActiveImageAsArray(out width, out height);
            if (bytes == null)
                return null;
            
            frame = new Frame(width, height);

            int byteIdx = 0;
            int posX = 0;
            int posY = 0;

            while (byteIdx < bytes.Length)
            {
                // here a bgr image from the detector
                uint bValue = bytes[byteIdx++];
                uint gValue = bytes[byteIdx++];
                uint rValue = bytes[byteIdx++];

                uint valAll = bValue | (gValue << 8) | (rValue << 16);

                frame.SetValueAt(posX, posY, valAll);

                ++posX;
                // After xDim pixels the position wraps to the start of the next row.
                if (posX >= frame.xDim)
                {
                    posX = 0;
                    ++posY;
                }
            }

            // Reports RGB colour mode to the host so that the packed values are interpreted as
            // colour.
            SetParameterValue(eParameters.DataColorMode, ColorMode.Color_RGB, true);
            return frame;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public override List<Frame> AcquireFrames()
        {
            List<Frame> frames = new List<Frame>();

            // Always returns a list, which is empty when the single acquisition failed.
            Frame frame = AcquireFrame();
            if (frame != null)
                frames.Add(frame);

            return frames;
        }

        /// <summary>
        /// Acquire ushort data array
        /// </summary>
        /// <returns></returns>
        public override List<ushort[]> Acquire()
        {
            return null;
        }

        #region Support Methods

        /// <summary>
        /// Returns the binning mode factor
        /// </summary>
        /// <param name="mode"></param>
        /// <returns></returns>
        internal int GetBinningFactor(int mode)
        {
            // Returns the first matching factor, testing 2 up to 16, whether the horizontal or the
            // vertical bit is set. Disable or an unknown value gives 1; Horizontal2 alone gives 2.
            if (mode == (int)BinningMode.Disable)
                return 1;
            if ((mode & (int)BinningMode.Horizontal2 | mode & (int)BinningMode.Vertical2) != 0)
                return 2;
            if ((mode & (int)BinningMode.Horizontal3 | mode & (int)BinningMode.Vertical3) != 0)
                return 3;
            if ((mode & (int)BinningMode.Horizontal4 | mode & (int)BinningMode.Vertical4) != 0)
                return 4;
            if ((mode & (int)BinningMode.Horizontal5 | mode & (int)BinningMode.Vertical5) != 0)
                return 5;
            if ((mode & (int)BinningMode.Horizontal6 | mode & (int)BinningMode.Vertical6) != 0)
                return 6;
            if ((mode & (int)BinningMode.Horizontal8 | mode & (int)BinningMode.Vertical8) != 0)
                return 8;
            if ((mode & (int)BinningMode.Horizontal16 | mode & (int)BinningMode.Vertical16) != 0)
                return 16;

            return 1;
        }

        #endregion
    }
}
