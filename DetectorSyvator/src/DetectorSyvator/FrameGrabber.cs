/*
 * Wraps a native camera library in static calls, drives one camera per Detector, and lets Driver
 * enumerate the cameras at startup. Driver.SearchDetectors gives each Detector its handle.
 * Detector.Open then reads the binning modes and calls SetupAcquisition, which picks the active
 * mode and allocates the unmanaged frame buffer, so Open must run before any grab. GrabImage polls
 * the camera, converts the frame to three bytes per pixel, and applies rotation, automatic
 * exposure, gain or white balance, and flatfield correction in that order. The Acquire methods
 * turn the result into a bitmap, a Frame or a raw array, reading FrameWidth and FrameHeight as set
 * by that grab.
 */
using DetectorSyvator;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using PeldaRa.Hardware.Detector;
using PeldaRa.Document;
using PeldaRa.Library;
using PeldaRa.Library.Tools;
using PeldaRa.Library.Math;
using System.IO;
using PeldaRa;
using File = System.IO.File;
using FileInfo = System.IO.FileInfo;

namespace DetectorSyvator {
    #region Camera

    /// <summary>
    /// Static pass-throughs to the camera library's wrapper, each taking the camera handle; most
    /// return the library's success flag unchanged.
    /// </summary>
    public class Syvator {

        /// <summary>
        /// Driver.SearchDetectors calls this in a loop, creating one Detector per non-zero handle
        /// until IntPtr.Zero comes back.
        /// </summary>
        public static IntPtr FindCamera() {
            IntPtr handle= wrapper.FindCamera();
            return handle;
        }


        public static void ReleaseCamera(IntPtr handle) {
            wrapper.ReleaseCamera(handle);
        }


        public static MUCam_Type GetType(IntPtr handle) {
            return wrapper.GetType(handle);
        }


        public static bool OpenCamera(IntPtr handle) {
            return wrapper.OpenCamera(handle);
        }

        public static void CloseCamera(IntPtr handle) {
             wrapper.CloseCamera(handle);
        }

        public static MUCam_Format GetFrameFormat(IntPtr handle) {
            return wrapper.GetFrameFormat(handle);
        }

        /// <summary>
        /// Any exception from the library is turned into false, so GrabImage treats it like a frame
        /// that is not ready yet and keeps polling until its one-second deadline.
        /// </summary>
        public unsafe static bool GetFrame(IntPtr handle, byte* buf, uint* ts) {
            try {
                return wrapper.GetFrame(handle, buf, ts);
            }
            catch (Exception) {
                return false;
            }
        }

        public static bool SetBitCount(IntPtr handle, int bits) {
            return wrapper.SetBitCount(handle, bits);
        }

        public static int GetBinningCount(IntPtr handle) {
            return wrapper.GetBinningCount(handle);
        }

        public unsafe static bool GetBinningList(IntPtr handle, int* w, int* h) {
            return wrapper.GetBinningList(handle, w, h);
        }
        public unsafe static bool GetBinningType(IntPtr handle, int* typePnt) {
            return wrapper.GetBinningType(handle, typePnt);
        }


        public static bool SetBinningIndex(IntPtr handle, int index) {
            return wrapper.SetBinningIndex(handle, index);
        }


        public static bool SetROI(IntPtr handle, ref int top, ref int left, ref int bottom, ref int right) {
            int _top = top;
            int _left = left;
            int _bottom = bottom;
            int _right = right;
            return wrapper.SetROI(handle, ref _top, ref _left, ref _bottom, ref _right);
        }

        public static bool SetFlip(IntPtr handle, bool b) {
            return wrapper.SetFlip(handle, b);
        }

        public static bool SetMirror(IntPtr handle, bool b) {
            return wrapper.SetMirror(handle, b);
        }

        public static int GetGainCount(IntPtr handle) {
            return wrapper.GetGainCount(handle);
        }

        public unsafe static bool GetGainList(IntPtr handle, float* list) {
            return wrapper.GetGainList(handle, list);
        }

        public static bool SetRGBGainIndex(IntPtr handle, int r, int g, int b) {
            return wrapper.SetRGBGainIndex(handle, r, b, g);
        }

        public static bool SetRGBGainValue(IntPtr handle, float r, float g, float b, ref int ri, ref int gi, ref int bi) {
            int _ri = ri;
            int _gi = gi;
            int _bi = bi;
            return wrapper.SetRGBGainValue(handle, r, b, g, ref _ri, ref _gi, ref _bi);
        }

        /// <summary>
        /// The caller's min and max are overwritten even when the call returns false, so check the
        /// result before using them.
        /// </summary>
        public static bool GetOffsetRange(IntPtr handle, ref int min, ref int max) {
            int _min = 0;
            int _max = 0;
            bool returnValue = wrapper.GetOffsetRange(handle, ref _min, ref _max);
            min = _min;
            max = _max;
            return returnValue;
        }


        public static bool SetRGBOffset(IntPtr handle, int r, int g, int b) {
            return wrapper.SetRGBOffset(handle, r, g, b);
        }

        /// <summary>
        /// Same pattern as GetOffsetRange; Open copies the range into the settings only when this
        /// returns true.
        /// </summary>
        public static bool GetExposureRange(IntPtr handle, ref float min,ref float max) {
            float _min = 0;
            float _max = 0;
            bool returnValue = wrapper.GetExposureRange(handle, ref _min,ref _max);
            min= _min;
            max= _max;
            return returnValue;
        }



        public static bool SetExposure(IntPtr handle, float time) {
            return wrapper.SetExposure(handle, time);
        }

        public static bool IsConnected(IntPtr handle) {
            return wrapper.IsConnected(handle);
        }

        public static bool IsCoolerAvailable(IntPtr handle) {
            return wrapper.IsCoolerAvailable(handle);
        }

        public static bool ActivateCooler(IntPtr handle, bool act) {
            return wrapper.ActivateCooler(handle,act);
        }

        public static int GetFrequencyCount(IntPtr handle) {
            return wrapper.GetFrequencyCount(handle);
        }

        public static bool SetFrequencyIndex(IntPtr handle, int level) {
            return wrapper.SetFrequencyIndex(handle, level);
        }

        public static int GetFrequencyIndex(IntPtr handle) {
            return wrapper.GetFrequencyIndex(handle);
        }

        public static bool SetTriggerType(IntPtr handle, MUCam_Trigger_Type type) {
            return wrapper.SetTriggerType(handle, type);
        }

        /// <summary>
        /// All three outputs start at 0 and are always copied back, whatever the returned flag.
        /// </summary>
        public static bool GetTemperature(IntPtr handle, ref float st, ref float at, ref float rh) {
            float _st=0;
            float _at=0;
            float _rh=0;
            bool returnValue = wrapper.GetTemperature(handle, ref _st, ref _at, ref _rh);
            st = _st;
            at = _at;
            rh = _rh;
            return returnValue;
        }

    }


    #endregion

    #region Detector

    /// <summary>
    /// Camera detector for the host framework. State is set up in order: Handle by the driver,
    /// Binnings by Open, then activeBinning, buffer and bufferSize by SetupAcquisition. Abort tears
    /// that state down again, and GrabImage reads all of it.
    /// </summary>
    public class Detector : DetectorBase {
        /// <summary>
        /// LoadSettings replaces this whole object when a settings file exists, so a reference to
        /// the old instance will not see later changes.
        /// </summary>
        internal DetectorSettings Settings = new DetectorSettings();

        /// <summary>
        /// Owns every unmanaged block this class allocates: the binning lists, the gain list and
        /// the frame buffer. Abort releases all of them at once with FreeAll.
        /// </summary>
        private UnmanagedMemory memory = new UnmanagedMemory();

        /// <summary>
        /// Filled from the camera in Open; SetupAcquisition indexes it by Settings.BinningIndex, so
        /// it must be non-empty first.
        /// </summary>
        internal List<Binning> Binnings = new List<Binning>();

        /// <summary>
        /// Chosen by SetupAcquisition; its Size gives GrabImage the raw frame dimensions before any
        /// rotation.
        /// </summary>
        internal Binning activeBinning = null;

        /// <summary>
        /// Assigned by Driver.SearchDetectors; Close keeps it so Release can still hand it back to
        /// the library.
        /// </summary>
        internal IntPtr Handle;

        /// <summary>
        /// Width times height times bytes per sample times samples per pixel of the active binning,
        /// as computed in SetupAcquisition.
        /// </summary>
        internal int bufferSize = 0;

        /// <summary>
        /// Abort sets this to null, and GrabImage then returns null instead of reading freed
        /// memory.
        /// </summary>
        internal unsafe byte* buffer;

        private bool doLoopGrabImage = true;

        /// <summary>
        /// Set by each successful GrabImage after any rotation; AcquireImage and AcquireFrame read
        /// them right after the grab to size their output.
        /// </summary>
        private int FrameWidth = 0;
        private int FrameHeight = 0;

        private bool _flipVertical = false;

        /// <summary>
        /// One bin per luminance level 0 to 255, cleared and refilled on each frame while automatic
        /// exposure is on.
        /// </summary>
        private double[] histogram = new double[256];

        /// <summary>
        /// Only a default; SetupAcquisition replaces it with the format the camera reports.
        /// </summary>
        MUCam_Format dataFormat= MUCam_Format.MUCAM_FORMAT_COLOR_RGB;

        /// <summary>
        /// Flatfield image resized to the current frame and stored as Bgr24 bytes, so it lines up
        /// byte for byte with the grabbed array. It is null when loading failed.
        /// </summary>
        private byte[] rgbValuesFlatfield = null;

        /// <summary>
        /// Smallest byte in the flatfield; the correction runs only when it is above zero, so no
        /// divisor can be zero.
        /// </summary>
        private double minValueFlatfield = 0;

        /// <summary>
        /// Largest byte in the flatfield, used to scale each flatfield byte to a factor of at most
        /// 1.
        /// </summary>
        private double maxValueFlatfield = 0;

        /// <summary>
        /// Frame size the cached flatfield was built for; GrabImage reloads the flatfield whenever
        /// the frame size differs.
        /// </summary>
        internal int widthFlatfield = 0;

        internal int heightFlatfield = 0;


        /// <summary>
        /// The Constructor.
        /// Create all Detector Parameter
        /// </summary>

		public Detector() : base() {
            // Registers the four parameters with placeholder defaults; SetupAcquisition overwrites
            // ROI, colour mode and exposure once the camera is configured.
            SettingsControl = new SettingsControl();

            AddParameter(eParameters.ExposureTimeMilliseconds, "Exposure Time in Milliseconds", 0.0);
            AddParameter(eParameters.ExposureRegionOfInterests, "Region of Interests", new List<RegionDefinition>());
            AddParameter(eParameters.DataColorMode, "Color Mode", ColorMode.Color_RGB);
            AddParameter(eParameters.ExposureNoOfFrames, "No Of Frames", 1);

        }

        /// <summary>
        /// Polls the camera until a frame arrives or one second has passed without one, and returns
        /// null on timeout or when no buffer is allocated. A frame is copied to managed memory,
        /// wrapped in a bitmap for its pixel format, optionally rotated, stored frozen in
        /// LastBitmapSource, and copied back as three bytes per pixel. Exposure, gain and flatfield
        /// steps then work on that array in place.
        /// </summary>
        private unsafe byte[] GrabImage() {
            // Reset on entry; only the timeout branch clears it.
            doLoopGrabImage = true;

            int count = 0;

            // The deadline is checked only after a failed GetFrame, so a successful grab returns
            // however long polling took.
            DateTime dtEnd = DateTime.Now.AddSeconds(1);
            while (doLoopGrabImage) {
                // Abort nulls the buffer; checking inside the loop stops polling as soon as that
                // happens.
                if ((IntPtr)buffer == IntPtr.Zero)
                    return null;

                uint timestamp = 0;
                if (Syvator.GetFrame(Handle, buffer, &timestamp)) {
                    // The pixels are copied out so the result no longer depends on the unmanaged
                    // buffer, which the next GetFrame overwrites and Abort can free.
                    byte[] imageArray = new byte[bufferSize];
                    System.Runtime.InteropServices.Marshal.Copy((IntPtr)buffer, imageArray, 0, bufferSize);

                    // Raw dimensions come from the active binning; rotation below may swap them.
                    FrameWidth = (int)activeBinning.Size.Width;
                    FrameHeight = (int)activeBinning.Size.Height;

                    BitmapSource bitmapSource = null;

                    switch (dataFormat) {
                        case MUCam_Format.MUCAM_FORMAT_COLOR_BGR:
                            // Stride is width times 3 for the 24-bit formats.
                            bitmapSource = BitmapSource.Create(FrameWidth, FrameHeight, 96, 96, PixelFormats.Bgr24, null, imageArray, FrameWidth * 3);
                            break;
                        case MUCam_Format.MUCAM_FORMAT_COLOR_RGB:
                            bitmapSource = BitmapSource.Create(FrameWidth, FrameHeight, 96, 96, PixelFormats.Rgb24, null, imageArray, FrameWidth * 3);
                            break;
                        case MUCam_Format.MUCAM_FORMAT_MONOCHROME:
                            // Monochrome frames hold one byte per pixel and are converted to
                            // Bgr24, so every later step can assume three bytes per pixel.
                            bitmapSource = new FormatConvertedBitmap(BitmapSource.Create(FrameWidth, FrameHeight, 96, 96, PixelFormats.Gray8, null, imageArray, FrameWidth), PixelFormats.Bgr24, null, 0);
                            // Enlarged because the copy below writes three bytes per pixel; for
                            // example, a 640 by 480 frame goes from 307200 to 921600 bytes.
                            imageArray = new byte[FrameWidth * FrameHeight * 3];
                            break;
                        default:
                            bitmapSource = BitmapSource.Create(FrameWidth, FrameHeight, 96, 96, PixelFormats.Bgr24, null, imageArray, FrameWidth * 3);
                            break;
                    }

                    // Rotating swaps width and height, so the frame size is re-read from the
                    // rotated bitmap.
                    if (Settings.RotateImageRight) {
                        bitmapSource = Bitmaps.RotateRight(bitmapSource);
                        FrameWidth = bitmapSource.PixelWidth;
                        FrameHeight = bitmapSource.PixelHeight;
                    }

                    if (Settings.RotateImageLeft) {
                        bitmapSource = Bitmaps.RotateLeft(bitmapSource);
                        FrameWidth = bitmapSource.PixelWidth;
                        FrameHeight = bitmapSource.PixelHeight;
                    }

                    // Freezing lets the bitmap be read from threads other than the grabbing one.
                    LastBitmapSource = bitmapSource;
                    if (LastBitmapSource.CanFreeze)
                        LastBitmapSource.Freeze();

                    // copy result to imageArray
                    bitmapSource.CopyPixels(imageArray, bitmapSource.PixelWidth * 3, 0);

                    //****************************
                    //Automatic Exposure Time calculation
                    if (Settings.UseAutomaticExposureTime) {
                        // Clears the shared histogram left over from the previous frame.
                        for (int i=0; i<histogram.Length;i++) 
                            histogram[i] = 0;

                        // The two pre-increments plus the loop increment step i by three, so each
                        // pass reads one pixel. The weights sum to about 1, keeping the index
                        // within 0 to 255; for example, 200, 100, 50 gives 59.78 + 58.7 + 5.7 =
                        // 124.
                        for (int i = 0; i < imageArray.Length; i++) {
                            int r = imageArray[i];
                            int g = imageArray[++i];
                            int b = imageArray[++i];
                            int index = (int)(r * 0.2989 + g * 0.587 + b * 0.114);

                            if (index < 0) index = 0;
                            if (index >= imageArray.Length) index = imageArray.Length - 1;

                            histogram[index]++;
                        }

                        // The peak is searched in a smoothed copy of the histogram, not in the raw
                        // bins.
                        double[] signal = VistaControl.Library.Arrays.SmoothingArray(histogram, 3, 10);
                        // Array.IndexOf returns the first bin holding the maximum, so ties go to
                        // the darker level.
                        int? peakIndex = Array.IndexOf(signal, signal.Max());
                        if (peakIndex is not null) {
                            //mean value is too high
                            if (peakIndex > 200) {
                                Settings.ExposureTime.Value = Settings.ExposureTime.Value - 5;
                                if (Settings.ExposureTime.Value < Settings.ExposureTime.MinValue)
                                    Settings.ExposureTime.Value = Settings.ExposureTime.MinValue;

                                // The new exposure reaches the camera now and affects only later
                                // frames; the control is updated asynchronously at background
                                // priority.
                                Syvator.SetExposure(Handle, (float)Settings.ExposureTime.Value);
                                //Change Control
                                System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(delegate () { (SettingsControl as SettingsControl).ctrlExposureTime.Value=Settings.ExposureTime.Value; }), System.Windows.Threading.DispatcherPriority.Background);
                            }
                            //mean value is too low
                            else if (peakIndex < 100) {
                                Settings.ExposureTime.Value = Settings.ExposureTime.Value + 5;
                                if (Settings.ExposureTime.Value > Settings.ExposureTime.MaxValue)
                                    Settings.ExposureTime.Value = Settings.ExposureTime.MaxValue;

                                // Same as the decrease path, in the other direction.
                                Syvator.SetExposure(Handle, (float)Settings.ExposureTime.Value);
                                //Change Control
                                System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(delegate () { (SettingsControl as SettingsControl).ctrlExposureTime.Value = Settings.ExposureTime.Value; }), System.Windows.Threading.DispatcherPriority.Background);
                            }
                        }
                    }

                    //****************************
                    //Gamma Correction
                    if (Settings.GammaCorrection.isEnabled) {
                             // Per-channel factors; despite the setting's name, they are applied
                             // below as linear multipliers.
                             double gr = Settings.GammaCorrection.ValueRed;
                             double gg = Settings.GammaCorrection.ValueGreen;
                             double gb = Settings.GammaCorrection.ValueBlue;

                            // Without separate colours, one shared value is used for all three
                            // channels.
                            if (!Settings.GammaCorrection.useSeperateColors) {
                                gr = Settings.GammaCorrection.Value;
                                gg = Settings.GammaCorrection.Value;
                                gb = Settings.GammaCorrection.Value;
                            }


                        // Pixel count after rotation; the array holds three bytes for each pixel.
                        int size = FrameHeight * FrameWidth;
                        // One-shot white balance. It finds the brightest pixel by luminance,
                        // reading byte 2 as red and byte 0 as blue, and the first pixel reaching
                        // the highest value wins ties.
                        if (Settings.GammaCorrection.useSeperateColors && Settings.UseWhiteBalance) {
                            // Find global maximum brightness pixel
                            byte rMax = 0, gMax = 0, bMax = 0;
                            uint maxVal = 0;

                            for (int i = 0; i < size; i++) {
                                int idx = i * 3;
                                byte r = imageArray[idx + 2];
                                byte g = imageArray[idx + 1];
                                byte b = imageArray[idx];

                                uint brightness = (uint)(r * 0.2989 + g * 0.587 + b * 0.114);
                                if (brightness > maxVal) {
                                    maxVal = brightness;
                                    rMax = r;
                                    gMax = g;
                                    bMax = b;
                                }
                            }
                            // White-balance gains scale the brightest pixel to 255 in each
                            // channel; e.g. a brightest red of 200 gives 255 / 200 = 1.275. A zero
                            // channel gives no usable gain, so the current gains are kept.
                            if (rMax > 0 && gMax > 0 && bMax > 0) {
                                gr = 255.0 / (rMax);
                                gg = 255.0 / (gMax);
                                gb = 255.0 / (bMax);
                            }
                            // The gains are written back even when the zero check kept the old
                            // ones, so settings and controls stay in step.
                            Settings.GammaCorrection.ValueRed = gr;
                            Settings.GammaCorrection.ValueGreen = gg;
                            Settings.GammaCorrection.ValueBlue = gb;
                            // Invoke is synchronous, so the grab waits until the UI has redrawn
                            // the gamma controls.
                            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() => {
                                if (SettingsControl is not null) {
                                    ((SettingsControl)SettingsControl).InitGammaValuesOnly();
                                }
                            }));

                            // Cleared so the balance is taken once per request; later frames reuse
                            // the stored gains.
                            Settings.UseWhiteBalance= false;
                        }

                        //Fast calculation
                        Parallel.For(0, size, i => {
                            int j = i * 3;
                            imageArray[j] = (byte)Math.Min(imageArray[j] * gb, 255);
                            imageArray[j + 1] = (byte)Math.Min(imageArray[j + 1] * gg, 255);
                            imageArray[j + 2] = (byte)Math.Min(imageArray[j + 2] * gr, 255);
                        });
                    }

                    //****************************
                    //Flatfield calculation
                    if (Settings.Flatfield.isEnabled && ((widthFlatfield !=FrameWidth) || (heightFlatfield != FrameHeight))) {
                        GetFlatFieldData(FrameWidth, FrameHeight);
                    }

                    // Applied only when the cached bytes match the frame byte for byte and no
                    // flatfield byte is zero. Each byte is divided by its flatfield byte over the
                    // maximum; for example, flat 128 with max 255 gives 0.502, so a pixel of 100
                    // becomes 199.
                    if (Settings.Flatfield.isEnabled && rgbValuesFlatfield!= null && (rgbValuesFlatfield.Length == imageArray.Length) &&minValueFlatfield>0) {
                        Parallel.For(0, imageArray.Length, i => {
                            int temp = imageArray[i];
                            double tempFlat = rgbValuesFlatfield[i]  / maxValueFlatfield;
                            temp = (int)(temp / tempFlat);
                            imageArray[i] = (byte)Math.Min(temp,255);
                        });
                    }

                    // The array holds three bytes per pixel, in the byte order of the final
                    // bitmap.
                    return imageArray;
                }
                else if (DateTime.Now > dtEnd) {
                    doLoopGrabImage = false;
                    break;
                }
                count++;
            }
            return null;
        }

        #region Interface implementation

        public override eDetectorType DetectorType {
            get {
                return eDetectorType.CCD_Imaging;
            }
        }

        /// <summary>
        /// Returns whatever object Settings holds at the time, which LoadSettings may have
        /// replaced.
        /// </summary>
        public override SettingsBase SettingsBase {
            get {
                return Settings;
            }
        }

        /// <summary>
        /// Returns at once if already open. Otherwise it opens the camera, loads settings, reads
        /// binning modes, applies them through SetupAcquisition, and then reads the exposure range
        /// and gain list. It closes again and returns false when the camera reports no binning
        /// modes.
        /// </summary>
        public override unsafe bool Open() {
            if (IsOpen)
                return true;

            if (!Syvator.OpenCamera(Handle)) {
                IsOpen = false;
                return false;
            }

            LoadSettings();
            // Default flatfield smoothing
            if (Settings.Flatfield.SmoothingRadius <= 0 || Settings.Flatfield.SmoothingIterations <= 0) {
                Settings.Flatfield.SmoothingRadius = 5;
                Settings.Flatfield.SmoothingIterations = 5;
            }


            // Cleared so a reopen does not append duplicate modes.
            Binnings.Clear();

            int num = Syvator.GetBinningCount(Handle);
            // SetupAcquisition indexes Binnings, so opening cannot continue without at least one
            // mode.
            if (num <= 0) {
                Close();
                return false;
            }

            // These lists come from the shared allocator and stay allocated until Abort calls
            // FreeAll.
            int* widths = (int*)memory.Allocate(sizeof(int*) * num);
            int* heights = (int*)memory.Allocate(sizeof(int*) * num);
            int* types = (int*)memory.Allocate(sizeof(int*) * num);

            // The return values are not checked, so the arrays are read whatever the calls report.
            Syvator.GetBinningList(Handle, widths, heights);
            Syvator.GetBinningType(Handle, types);


            for (int i = 0; i < num; i++) {
                Binning b = new Binning {
                    Index = i,
                    Size = new System.Windows.Size(widths[i], heights[i]),
                };

                // Default and sampling modes are labelled by their index, for example "Bin 2";
                // every other type gets "FastDisplay ".
                MUCam_Binning_Type type = (MUCam_Binning_Type)types[i];
                if (type == MUCam_Binning_Type.MUCAM_BINNING_DEFAULT || type == MUCam_Binning_Type.MUCAM_BINNING_SAMPLING)
                    b.Type = "Bin " + i;
                else
                    b.Type = "FastDisplay ";

                Binnings.Add(b);
            }

            // -1 means no mode was chosen yet, so the first mode is used.
            if (Settings.BinningIndex == -1)
                Settings.BinningIndex = 0;
            Size = Binnings[Settings.BinningIndex].Size;

            // Saves the settings, selects the binning and allocates the frame buffer, so it must
            // follow the binning enumeration.
            SetupAcquisition();

            //Exposure Time
            float min = 0, max = 0;
            // The limits are updated only on success; otherwise the loaded limits stay in place.
            if (Syvator.GetExposureRange(Handle, ref min, ref max)) {
                Settings.ExposureTime.MinValue = min;
                Settings.ExposureTime.MaxValue = max;
            }

            //RGB Gain Values
            int gainCount = Syvator.GetGainCount(Handle);
            // One entry per gain level; the block is freed by Abort together with the frame
            // buffer.
            float* gainList = (float*)memory.Allocate(sizeof(float*) * gainCount);

            // The stored list is replaced only when the camera returns its gains.
            if (Syvator.GetGainList(Handle, gainList)) {
                Settings.GainList.Clear();
                for (int index = 0; index < gainCount; index++) {
                    Settings.GainList.Add(gainList[index]);
                }
            }

            IsOpen = true;
            return true;
        }

        /// <summary>
        /// Does nothing without a handle, and always returns true.
        /// </summary>
        public override bool Close() {
            if (Handle != IntPtr.Zero) {
                // Abort closes the camera and frees the buffer. The handle is kept so the camera
                // can be reopened and released later.
                Abort();
                Syvator.CloseCamera(Handle);
                IsOpen = false;
            }
            return true;
        }

        /// <summary>
        /// For external callling
        /// </summary>
        public void Release() {
            // Exceptions are swallowed, so Driver.Close can go on releasing the remaining
            // detectors.
            try {
                Syvator.ReleaseCamera(Handle);
            }
            catch (Exception) {
            }
        }

        public override bool LoadSettings() {
            // The default name replaces ".dll" in the assembly path with "_" plus the detector
            // name and ".xml"; for example, Det.dll with name Cam_0 gives Det_Cam_0.xml. Only the
            // file-name part is kept below.
            string filename = System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".dll", "_" + Name + ".xml");
            if (!string.IsNullOrEmpty(SettingsFilename))
                filename = SettingsFilename;

            var fileInfo = new FileInfo(filename);

            //check for old location...
            if (File.Exists(filename) && !String.Equals(System.IO.Path.GetFullPath(filename), System.IO.Path.GetFullPath(PeldaRa.Library.Global.SettingsCamerasPath + fileInfo.Name), StringComparison.OrdinalIgnoreCase)) {
                string newFilename = PeldaRa.Library.Global.SettingsCamerasPath + fileInfo.Name;
                // A file already in the settings folder is kept; the old copy is deleted.
                if (!File.Exists(newFilename))
                    File.Move(filename, newFilename);
                if (File.Exists(filename))
                    File.Delete(filename);
            }
            // Reading always happens from the settings folder, whatever path was configured.
            filename = PeldaRa.Library.Global.SettingsCamerasPath + fileInfo.Name;

            if (File.Exists(filename)) {
                // Replaces the whole settings object with the deserialized one.
                Settings = XmlSerializationHelper.Deserialize<DetectorSettings>(filename);
                return true;
            }
            // Without a file, the current settings are kept and false is returned.
            return false;
        }

        public override void SaveSettings() {
            // Builds the same file name as LoadSettings and always writes into the settings
            // folder.
            string filename = System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".dll", "_" + Name + ".xml");
            if (!string.IsNullOrEmpty(SettingsFilename))
                filename = SettingsFilename;
            var fileInfo = new FileInfo(filename);

            filename = PeldaRa.Library.Global.SettingsCamerasPath + fileInfo.Name;
            XmlSerializationHelper.Serialize<DetectorSettings>(filename, Settings);
        }

        public override bool SetupAcquisition() {
            // Public entry used by Open; it runs the full setup with no extra vertical flip.
            return SetupAcquisition(true);
        }

        /// <summary>
        /// Saves the settings, then programs the camera from them: binning, 8-bit depth, exposure,
        /// flip, mirror and gain. It sizes and allocates the frame buffer and publishes ROI, colour
        /// mode and exposure as parameters. Open must have filled Binnings first.
        /// </summary>
        public unsafe bool SetupAcquisition(bool saveSettingsFirst, bool flipVertical = false) {
            _flipVertical = flipVertical;

            bool returnValue = true;
            SaveSettings();

            if (Settings.BinningIndex == -1)
                Settings.BinningIndex = 0;

            // Throws if Binnings is empty, which is why Open checks the count before calling this.
            activeBinning = Binnings[Settings.BinningIndex];
            Size = Binnings[Settings.BinningIndex].Size;

            Syvator.SetBinningIndex(Handle, activeBinning.Index);

            //Bit Depth
            int bits = 8;
            // Fixed at 8 bits, so the byte-size check below always yields one byte per sample.
            Syvator.SetBitCount(Handle, bits);

            //Buffersize in Bytes
            int pixelSize = 3;
            // The format is read after binning and bit depth are set; monochrome means one sample
            // per pixel instead of three.
            dataFormat= Syvator.GetFrameFormat(Handle);
            if (dataFormat == MUCam_Format.MUCAM_FORMAT_MONOCHROME) {
                pixelSize = 1;
            }

            int bytes = 1;
            if (bits > 0 && bits <= 8)
                bytes = 1;
            if (bits > 8 && bits <= 16)
                bytes = 2;

            // For example, a 1280 by 960 colour mode needs 1280 * 960 * 1 * 3 = 3,686,400 bytes.
            bufferSize = (int)activeBinning.Size.Width * (int)activeBinning.Size.Height * bytes * pixelSize;
            buffer = (byte*)memory.Allocate(bufferSize);

            //Exposure
            float time = (float)Settings.ExposureTime.Value; 
            
            // Sends the stored exposure; automatic exposure in GrabImage later adjusts it from
            // here.
            Syvator.SetExposure(Handle, time);

            //Flip-Vertical
            bool flip = Settings.FlipVertical;
            // A requested vertical flip inverts the configured flip instead of replacing it.
            if (flipVertical)
                flip = !flip;
            Syvator.SetFlip(Handle, flip);
            //Flip Horizontal
            Syvator.SetMirror(Handle, Settings.FlipHorizontal);

            //Gain
            Syvator.SetRGBGainIndex(Handle, Settings.GainIndex, Settings.GainIndex, Settings.GainIndex);

            //Set default ROI
            if (Settings.RotateImageLeft || Settings.RotateImageRight)
                SetParameterValue(eParameters.ExposureRegionOfInterests, new List<RegionDefinition> { new RegionDefinition(0,(ushort)(activeBinning.Size.Height - 1),1,0,(ushort)(activeBinning.Size.Width - 1),1) }, true);
            else
                SetParameterValue(eParameters.ExposureRegionOfInterests, new List<RegionDefinition> { new RegionDefinition(0,(ushort)(activeBinning.Size.Width - 1),1,0,(ushort)(activeBinning.Size.Height - 1),1) }, true);

            //Color Mode
            if (pixelSize == 3)
                SetParameterValue(eParameters.DataColorMode, ColorMode.Color_RGB, true);
            // Monochrome reports grayscale; three bytes per pixel report RGB.
            if (pixelSize== 1)
                SetParameterValue(eParameters.DataColorMode, ColorMode.Grayscale, true);

            // Publishes the exposure actually sent to the camera.
            SetParameterValue(eParameters.ExposureTimeMilliseconds, (double)time, true);

            return returnValue;
        }

        /// <summary>
        /// Closes the camera and frees every block from the shared allocator, including the binning
        /// and gain lists, then nulls the buffer so GrabImage stops.
        /// </summary>
        public unsafe override void Abort() {
            Syvator.CloseCamera(Handle);
            IsOpen = false;
            bool mem = buffer != null;
            if (mem) {
                memory.FreeAll();
                buffer = null;
            }
        }

        /// <summary>
        /// Rebuilds a Bgr24 bitmap from the grabbed bytes, using the size that grab left in
        /// FrameWidth and FrameHeight, and reports the colour mode as BGR.
        /// </summary>
        public override BitmapSource AcquireImage() {
            byte[] b = GrabImage();
            if (b != null) {
                BitmapSource bmp = BitmapSource.Create(FrameWidth, FrameHeight, 96, 96, System.Windows.Media.PixelFormats.Bgr24, null, b, FrameWidth * 3);

                SetParameterValue(eParameters.DataColorMode, ColorMode.BGR, true);

                // Refreshes the gamma controls while UseWhiteBalance is still set; GrabImage
                // clears that flag once it has applied the balance, which it does only with gamma
                // correction enabled.
                if (Settings.GammaCorrection.useSeperateColors && Settings.UseWhiteBalance) {
                    //Refresh Control
                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(() => {
                        try {
                            var setctrl = SettingsControl as SettingsControl;
                            setctrl.InitGammaValuesOnly();
                        }
                        catch (Exception) { }
                    }));
                }

                return bmp;
            }
            return null;
        }

        /// <summary>
        /// Grabs through AcquireImage and sets the colour mode to BGR, then returns the base
        /// class's result.
        /// </summary>
        public override Frame AcquireImageAsFrame() {
            BitmapSource bmp = AcquireImage();

            SetParameterValue(eParameters.DataColorMode, ColorMode.BGR, true);

            Frame frame = new Frame(FrameWidth, FrameHeight);

            return base.AcquireImageAsFrame();
        }

        /// <summary>
        /// Opens the camera if needed, grabs one image, and fills a Frame row by row, one value per
        /// three-byte pixel. It returns null when opening fails or no frame arrives in time.
        /// </summary>
        public override Frame AcquireFrame() {
            if (!Open())
                return null;

            Frame frame = null;
            byte[] b = GrabImage();
            if (b != null) {
                Stopwatch sw = new Stopwatch();
                sw.Start();
                frame = new Frame(FrameWidth, FrameHeight);

                int index = 0;
                int xPos = 0;
                int yPos = 0;
                // Grayscale folds each pixel into one weighted brightness value, with the weights
                // applied in the order the code lists them.
                if (Settings.Grayscale) {
                    while (index < b.Length)
                    {
                        uint R = b[index++];
                        uint G = b[index++];
                        uint B = b[index++];
                        uint value = (uint)(B * 0.2989 + G * 0.587 + R * 0.114);
                        frame.SetValueAt(xPos, yPos, value);

                        xPos++;
                        // Wraps to the next row after FrameWidth pixels, so the array fills the
                        // frame in row-major order.
                        if (xPos >= frame.xDim)
                        {
                            xPos = 0;
                            yPos++;
                        }
                    }
                    SetParameterValue(eParameters.DataColorMode, ColorMode.Grayscale, true);
                }
                else
                {
                    while (index < b.Length)
                    {
                        uint R = b[index++];
                        uint G = b[index++];
                        uint B = b[index++];
                        // Packs the first byte into bits 0 to 7, the second into bits 8 to 15 and
                        // the third into bits 16 to 23; for example, 10, 20, 30 gives 10 + 5120 +
                        // 1966080 = 1971210.
                        uint value = R | (G << 8) | (B << 16);
                        frame.SetValueAt(xPos, yPos, value);

                        xPos++;
                        if (xPos >= frame.xDim)
                        {
                            xPos = 0;
                            yPos++;
                        }
                    }
                    SetParameterValue(eParameters.DataColorMode, ColorMode.Color_RGB, true);
                    if (Settings.GammaCorrection.useSeperateColors && Settings.UseWhiteBalance) {
                        //Refresh Control
                        System.Windows.Application.Current.Dispatcher.Invoke(new Action(() => {
                            try {
                                
                                var setctrl = SettingsControl as SettingsControl;
                                setctrl.InitGammaValuesOnly();
                            }
                            catch (Exception) {}
                        }));
                    }
                }
                sw.Stop();
            }

            return frame;
        }

        /// <summary>
        /// Returns a list holding one frame, or an empty list when the grab fails.
        /// </summary>
        public override List<Frame> AcquireFrames() {
            List<Frame> ret = new List<Frame>();

            Frame f = this.AcquireFrame();
            if (f != null)
                ret.Add(f);

            return ret;
        }

        /// <summary>
        /// Widens every byte to a ushort, giving three entries per pixel, and returns null when
        /// nothing was grabbed.
        /// </summary>
        public override List<ushort[]> Acquire() {
            byte[] b = GrabImage();

            if (b == null || b.Length == 0)
                return null;
            
            ushort[] temp = new ushort[b.Length];

            for (int i = 0; i < b.Length; i++)
                temp[i] = b[i];

            return new List<ushort[]> { temp };
        }



		/// <summary>
		/// Loads the configured flatfield document, renders its first frame, resizes it to the
		/// frame size, converts it to Bgr24 and caches its bytes with their minimum and maximum.
		/// Any exception clears the cache and returns false.
		/// </summary>
		private bool GetFlatFieldData(double width, double height) {
            try {
                widthFlatfield = (int)width;
                heightFlatfield = (int)height;

                PeldaRa.Document.Document doc = PeldaRa.Document.Document.FromBinaryFile(Settings.Flatfield.Filename);
                // The first frame is rendered over its full range, from 0 to its maximum value.
                BitmapSource orgBitmapSource = doc.FirstFrame.ToBitmapSource(doc.ColorMode, 0, doc.FirstFrame.MaxValue);
                BitmapSource newBitmapSource = Bitmaps.Resize(orgBitmapSource, width, height);
                
                newBitmapSource = PeldaRa.Library.Tools.Bitmaps.ConvertPixelFormat(newBitmapSource, System.Windows.Media.PixelFormats.Bgr24);
                // Despite the name, this is the row stride: width times 3 bytes.
                int bytesPerPixel = (newBitmapSource.PixelWidth * 3);
                rgbValuesFlatfield = new byte[bytesPerPixel * newBitmapSource.PixelHeight];
                newBitmapSource.CopyPixels(rgbValuesFlatfield, bytesPerPixel, 0);

                // Minimum and maximum are taken over all bytes, across every channel.
                minValueFlatfield = rgbValuesFlatfield.Min();
                maxValueFlatfield = rgbValuesFlatfield.Max();

                return true;
            }
            catch (Exception) {
				rgbValuesFlatfield = null;
				return false;
            }
		}
		#endregion
	}

    #endregion

    #region Driver

    /// <summary>
    /// Registers itself as the global driver and creates one Detector per camera the library finds.
    /// </summary>
    public class Driver : DetectorDriverBase {

        public Driver() : base() {
            PeldaRa.Library.Global.SendTextToSplashWindow("Init 'Syvator' Driver");
        }

        public override string DriverName { get { return "Syvator Camera Driver"; } }

        public override string Description { get { return "Driver for Moticam 1000 Camera"; } }

        /// <summary>
        /// Enumeration runs only once; the method always reports success.
        /// </summary>
        public override bool Open() {
            Global.Driver = this;

            SearchDetectors();

            return true;
        }

        /// <summary>
        /// Releases every detector's camera handle; each entry is expected to be a Detector.
        /// </summary>
        public override bool Close() {
            Global.Driver = null;

            foreach (var detector in Detectors)
                (detector as Detector).Release();

            return true;
        }

        public override void GetAvailableDetectors() {
            SearchDetectors();
        }

        /// <summary>
        /// Does nothing once detectors exist. Otherwise it asks the library for cameras until a
        /// zero handle comes back, naming each one by its discovery counter, and overlays any
        /// matching hardware entry's stored details. An exception ends the search but keeps the
        /// detectors already added.
        /// </summary>
        public override void SearchDetectors() {
            if (Detectors.Count > 0)
                return;

            IntPtr newHandle = IntPtr.Zero;
            Detectors.Clear();


            try {
                int newCounter = 0;
                while (((newHandle = Syvator.FindCamera()) != IntPtr.Zero)) {
                    Detector det = new Detector();
                    det.Name = "MotiCam_" + newCounter.ToString();
                    Logfile.AddString(System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".dll", ".logfile"), "Syvator.SearchDetectors.Found: " + det.Name);

                    // Only a type name with exactly two underscores sets the detector type, using
                    // its last part; for example, A_B_C gives C.
                    var type = Syvator.GetType(newHandle);
                    string[] s = type.ToString().Split('_');
                    if (s.Length == 3)
                        det.Type = s[2];

                    det.Handle = newHandle;
                    det.Parent = this;

                    Detectors.Add(det);

                    // look in the hardware list for detector details, overwriting current details
                    DetectorBase detectorBase =null;
                    // Matches configured hardware by name, so renumbered cameras pick up another
                    // entry's stored details.
                    foreach(var detX in Application.Hardware.Detectors) {
                        if (detX.Name == det.Name) {
							detectorBase = detX;
                           break;
						}
                    }
                    if (detectorBase is not null) {
						det.GUID = detectorBase.GUID;
                        det.DriverName = detectorBase.DriverName;
                        det.SerialNumber = detectorBase.SerialNumber;
						det.DetectorType = detectorBase.DetectorType;
						det.Size = detectorBase.Size;
                        det.Usage = detectorBase.Usage;
                        det.DisplayName = detectorBase.DisplayName;
                    }
                    else {
                        // Without a stored entry, the detector is shown under its generated name
                        // as a CCD imaging device.
                        det.DisplayName = det.Name;
						det.DetectorType = eDetectorType.CCD_Imaging;
					}

                    newCounter++;
                }
            }
            catch (Exception e) {
                // The message is written to a log file next to the assembly, under the fixed
                // prefix the code uses.
                string mess = e.Message;

                Logfile.AddString(System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".dll", ".logfile"), "PowerBoard.LoadSettingsFromFile() path: " + mess);
            }


        }
    }

    #endregion

}
