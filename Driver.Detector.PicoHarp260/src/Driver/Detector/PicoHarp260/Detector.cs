/*
 * Drives a time-correlated single-photon-counting device through a native wrapper and turns its
 * output into Frame objects for the host framework. The constructor registers the parameters the
 * host reads. Open connects to the device and loads the stored settings. SetupAcquisition copies
 * the settings-control values into those parameters and programs the device, and AcquireFrame then
 * picks, from two settings indexes, one of three paths: a single count-rate read, a histogram run
 * or a time-tagged record run. Device calls are serialized on lockObject, while Abort sets a
 * volatile flag before taking the lock, so the polling loops inside AcquireFrame, which hold that
 * lock, can end. Settings live in XML files under the cameras settings path: one general file plus
 * one file per acquisition mode.
 */
using System;
using System.Collections.Generic;
using System.IO;
using File = System.IO.File;
using FileInfo = System.IO.FileInfo;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Xaml;

using PeldaRa.Document.Serializable;
using PeldaRa.Hardware.Detector;
using PeldaRa.Library;

using Newtonsoft.Json;
using PeldaRa.Library.Tools;
using PeldaRa.Document;
using System.Text;

using Driver.Detector.PicoHarp260.Controls;

namespace Driver.Detector.PicoHarp260
{
    //Constucts your detector
    public class Detector : DetectorBase
    {
        /// <summary>
        /// One decoded event. Channel is 0 for special channel-0 records and 1 for ordinary
        /// records, as set in AcquireTTTRMode. TimeTagInPS is the overflow-corrected tag multiplied
        /// by the base resolution that the device returns.
        /// </summary>
        public class ValueTTTR
        {
            public int Channel;
            public double TimeTagInPS;
        }

        /// <summary>
        /// Bit fields of one raw 32-bit T2 record. It also keeps the raw word and its eight-digit
        /// lowercase hex form, which appear in the developer JSON dump.
        /// </summary>
        public class ValueT2
        {
            public uint BinaryValue;
            public string BinaryHex;
            public uint ChannelNumber;
            public uint TimeTag;
            public uint Special;

            /// <summary>
            /// Bits 0-24 are the time tag, bits 25-30 the channel and bit 31 the special flag.
            /// Example: 0xFE000005 gives TimeTag 5, ChannelNumber 63 (0x3F, which AcquireTTTRMode
            /// treats as an overflow record) and Special 1.
            /// </summary>
            public static ValueT2 FromBinary(uint binaryValue)
            {
                // A 25-bit tag wraps every 2^25 = 33554432 units, so absolute times need the
                // overflow records handled in AcquireTTTRMode.
                ValueT2 valueT2 = new ValueT2
                {
                    BinaryValue = binaryValue,
                    BinaryHex = binaryValue.ToString("x8"),
                    TimeTag = binaryValue & 0x1FFFFFF,
                    ChannelNumber = (binaryValue >> 25) & 63,
                    Special = binaryValue >> 31,
                };

                return valueT2;
            }

            /// <summary>
            /// Formats as "channel; tag", for example "1; 1000".
            /// </summary>
            public override string ToString()
            {
                return string.Format("{0}; {1}", ChannelNumber, TimeTag);
            }
        }

        /// <summary>
        /// Bit fields of one 32-bit T3 record: the top four bits are the channel, the twelve bits
        /// above the low sixteen are the start-stop time, and the low sixteen bits are the sync
        /// counter.
        /// </summary>
        public class ValueT3
        {
            public int ChannelNumber;
            public int StartStopTime;
            public int SyncCounter;

            /// <summary>
            /// Example: 0x1ABC0123 gives ChannelNumber 1, StartStopTime 0xABC = 2748 and
            /// SyncCounter 0x0123 = 291.
            /// </summary>
            public static ValueT3 FromBinary(uint binaryValue)
            {
                ValueT3 valueT3 = new ValueT3()
                {
                    ChannelNumber = (int)(binaryValue >> 28),
                    StartStopTime = ((int)binaryValue >> 16) & 0xFFF,
                    SyncCounter = (int)binaryValue & 0xFFFF,
                };
                return valueT3;
            }

            public override string ToString()
            {
                // Formats as "channel; start-stop; sync", for example "1; 2748; 291".
                return string.Format("{0}; {1}; {2}", ChannelNumber, StartStopTime, SyncCounter);
            }
        }

        /// <summary>
        /// Sync rate read from the device at the end of SetupAcquisition. AcquireHistogram divides
        /// by it to get the sync period. GetSyncRate returns -1 on error, and that value is stored
        /// unchanged. The starting value of 1 gives a finite period before any setup has run.
        /// </summary>
        private int globalSyncRate = 1;
        /// <summary>
        /// Index of the last nonzero histogram bin, found on the first frame of a series (cntFrames
        /// 0). Later frames reuse it as their width, so every frame in a series has the same size.
        /// </summary>
        private int globalLength = 0; //Lenght for histogram data
        /// <summary>
        /// Replaced by a newly deserialized object on each successful load rather than updated in
        /// place.
        /// </summary>
        internal DetectorSettings Settings = new DetectorSettings();
        /// <summary>
        /// Passed as the first argument to every TH260_ call in this class.
        /// </summary>
        internal int deviceIndex = 0; //The PhotonHarp260 only support's 1 device at the same time
        /// <summary>
        /// Feature bits filled in by Open through TH260_GetFeatures.
        /// </summary>
        internal int Features = 0;
        /// <summary>
        /// Monitor shared by the device programming in SetupAcquisition, by AcquireFrame and by
        /// Abort, so their device calls do not interleave.
        /// </summary>
        internal object lockObject = "";
        /// <summary>
        /// Set by Abort without taking the lock, so a running acquisition loop can end early.
        /// </summary>
        private volatile bool abortRequested = false;

        /// <summary>
        /// Registers each parameter with a display label and a default value. SetupAcquisition
        /// later overwrites the exposure, frame and accumulation parameters from Settings.
        /// SettingsControl is the UI that SetupAcquisition saves from and that
        /// ExposureTimeInMilliseconds re-initialises.
        /// </summary>
        public Detector()
            : base()
        {
            SettingsControl = new SettingsControl();

            AddParameter(eParameters.DataAcquisitionMode, "Acquisition Mode", eAcquisitionMode.SpectralImaging);
            AddParameter(eParameters.PropertyXPixelSize, "Pixel-Size in µm", 1.0);
            AddParameter(eParameters.PropertyYPixelSize, "Pixel-Size in µm", 1.0);
            AddParameter(eParameters.ExposureTimeMilliseconds, "Exposure Time in Milliseconds", 0.0d);
            AddParameter(eParameters.ExposureNoOfFrames, "No Of Frames", 1);
            AddParameter(eParameters.ExposureNoOfFramesDelayTimeDisplay, "Time from one to the other frame", 0.0);
            AddParameter(eParameters.ExposureNoOfFramesDelayTimeDisplayUnit, "Time Unit for delay", "msec");

            AddParameter(eParameters.ExposureNoOfFramesDelayTimeMilliSeconds, "Time from one to the other frame in Milliseconds", 0.0d);
            AddParameter(eParameters.ExposureNoOfAccumulations, "No Of Accumulations", 1);
            AddParameter(eParameters.ExposureAccumulationInBackground, "Accumulations in Background", false);
            AddParameter(eParameters.ExposureAccumulationsCalcAverage, "Calc average if Accumulations are used", false);

            AddParameter(eParameters.ExposureRegionOfInterests, "Region of Interests", new List<RegionDefinition>());

            AddParameter(eParameters.AcquisitionUseExternalTrigger, "The camera is triggered by an external signal", false);

            AddParameter(eParameters.DataColorMode, "Color Mode", ColorMode.Grayscale);
            AddParameter(eParameters.DataRotate, "Rotate 90°", false);
            AddParameter(eParameters.DataFlipHorizontal, "Flip Horizontal", false);
            AddParameter(eParameters.DataFlipVertical, "Flip Vertical", false);
        }

        /// <summary>
        /// Pulls the UI values into Settings, saves them to disk, mirrors them into the framework
        /// parameters, and programs the device under the lock only when DetecorModeIndex is 0. Each
        /// wrapper call is compared with the no-error code, and a failure throws with a short
        /// label. The catch reports that label with the device error text and returns false. In any
        /// other detector mode, device programming is skipped and the method returns true.
        /// </summary>
        public override bool SetupAcquisition()
        {
            bool ret = true;

            int retCode = 0;
            // Must run first, because every parameter copy below reads Settings after the control
            // has written into it.
            SettingsControl.SaveSettings();

            // Writes the general file and the file for the current ModeIndex, which Open later
            // restores through LoadSettingsFromAcquisitionMode.
            SaveSettingsFromAcquisitionMode();

            //Store Settings from user interface
            base.SetParameterValue(eParameters.ExposureTimeMilliseconds, Settings.ExposureTimeMilliseconds, true);
            base.SetParameterValue(eParameters.ExposureFramesInBackground, Settings.FramesInBackground, true);
            base.SetParameterValue(eParameters.ExposureNoOfFrames, Settings.NumberOfFrames, true);
            base.SetParameterValue(eParameters.ExposureNoOfFramesDelayTimeMilliSeconds, Settings.NumberOfFramesDelay, true);
            base.SetParameterValue(eParameters.ExposureNoOfFramesDelayTimeDisplay, Settings.NumberOfFramesDelay, true);
            base.SetParameterValue(eParameters.ExposureNoOfFramesDelayTimeDisplayUnit, Settings.NumberOfFramesDelayUnit, true);
            base.SetParameterValue(eParameters.ExposureNoOfAccumulations, Settings.NumberOfAccumulations, true);
            base.SetParameterValue(eParameters.ExposureAccumulationInBackground, Settings.AccumulationsInBackground, true);
            base.SetParameterValue(eParameters.ExposureAccumulationsCalcAverage, Settings.AccumulationsCalcAverage, true);
            double exposureTime = Settings.ExposureTimeMilliseconds;
            base.SetParameterValue(eParameters.ExposureTimeMilliseconds, exposureTime, true);

            //Set the ROI to the whole array
            if (Settings.DetecorModeIndex == 0)
            {
                // In mode 0 the region's second argument is AcqStopAt - 1, so AcqStopAt 1024
                // passes 1023. This matches the width that Size reports from the same setting.
                SetParameterValue(eParameters.ExposureRegionOfInterests, new List<RegionDefinition>() { new RegionDefinition(0, (ushort)(Settings.AcqStopAt - 1), 1, 0, 0, 1) }, true);
            }
            else
            {
                // In the count-rate mode that argument is 0, matching the 1x1 frame that
                // AcquireSingleShot returns.
                SetParameterValue(eParameters.ExposureRegionOfInterests, new List<RegionDefinition>() { new RegionDefinition(0, 0, 1, 0, 0, 1) }, true);
            }

            try
            {
                if (Settings.DetecorModeIndex == 0)
                {
                    // Held across all programming steps so that Abort and AcquireFrame cannot
                    // issue device calls between them.
                    lock (lockObject)
                    {

                        // The resolution index from Settings is passed straight through as the
                        // binning value. On failure retCode keeps the device code, so the catch
                        // can report its text.
                        retCode =  wrapper.TH260_SetBinning(deviceIndex, Settings.AcqResolutionIndex);

                        if (retCode != (int)wrapper.PH260_ERROR_CODES.PH260_ERROR_NONE)
                            throw new Exception("Resolution: ");
                        System.Threading.Thread.Sleep(200);

                        //Set the acquisition offset time
                        retCode =  wrapper.TH260_SetOffset(deviceIndex, Settings.AcqOffset);
                        if (retCode != (int)wrapper.PH260_ERROR_CODES.PH260_ERROR_NONE)
                            throw new Exception("Acq Offset: ");

                        //Stop setting
                        retCode = wrapper.TH260_SetStopOverflow(deviceIndex, Settings.AcqStopOnOverflow ? 1 : 0, (uint)Settings.AcqStopAt);
                        if (retCode != (int)wrapper.PH260_ERROR_CODES.PH260_ERROR_NONE)
                            throw new Exception("Acq Stop Overflow: ");

                        //Stop setting
                        retCode =  wrapper.TH260_SetStopOverflow(deviceIndex, Settings.AcqStopOnOverflow ? 1 : 0, (uint)Settings.AcqStopAt);
                        if (retCode !=(int)wrapper.PH260_ERROR_CODES.PH260_ERROR_NONE)
                            throw new Exception("Acq Stop at: ");

                        //Channel 0 will be the SYNC signal
                        if (Type.Contains("260 N"))
                        {
                            // Trigger level and edge are programmed only when the model string
                            // read in Open contains "260 N". Other models skip these calls.
                            retCode =  wrapper.TH260_SetSyncEdgeTrg(deviceIndex, Settings.CH0Level, Settings.CH0Edge);
                            if (retCode != (int)wrapper.PH260_ERROR_CODES.PH260_ERROR_NONE)
                                throw new Exception("Channel0 Level/Edge: ");
                        }

                        // The divider is a power of two selected by index: index 0 gives 1 and
                        // index 3 gives 8. GetSerializableInfo reports the same 2^index value.
                        retCode =  wrapper.TH260_SetSyncDiv(deviceIndex, (int)Math.Pow(2, Settings.CH0DividerIndex));
                        if (retCode != (int)wrapper.PH260_ERROR_CODES.PH260_ERROR_NONE)
                            throw new Exception("Sync Divider: ");

                        retCode =  wrapper.TH260_SetSyncChannelOffset(deviceIndex, Settings.CH0Offset);
                        if (retCode != (int)wrapper.PH260_ERROR_CODES.PH260_ERROR_NONE)
                            throw new Exception("Channel0 Offset: ");


                        //Channel 1 will be the input signal
                        if (Type.Contains("260 N"))
                        {
                            // The UI's channel 1 is device input 0. The offset and enable calls
                            // below use the same index.
                            retCode =  wrapper.TH260_SetInputEdgeTrg(deviceIndex, 0, Settings.CH1Level, Settings.CH1Edge);
                            if (retCode != (int)wrapper.PH260_ERROR_CODES.PH260_ERROR_NONE)
                                throw new Exception("Channel1 Level/Edge: ");
                        }

                        retCode =  wrapper.TH260_SetInputChannelOffset(deviceIndex, 0, Settings.CH1Offset);
                        if (retCode != (int)wrapper.PH260_ERROR_CODES.PH260_ERROR_NONE)
                            throw new Exception("Channel1 Offset: ");

                        //We activate channel 1
                        retCode =  wrapper.TH260_SetInputChannelEnable(deviceIndex, 0, 1);
                        if (retCode != (int)wrapper.PH260_ERROR_CODES.PH260_ERROR_NONE)
                            throw new Exception("Channel1 Enable: ");

                        // The histogram length is set only in histogram mode (ModeIndex 0).
                        // actualLength receives the length that the device applied.
                        if (Settings.ModeIndex == 0)
                        {
                            //Set the length for the histogram
                            int actualLength = 0;
                            retCode =  wrapper.TH260_SetHistoLen(deviceIndex, wrapper.MAXLENCODE, ref actualLength);
                            if (retCode != (int)wrapper.PH260_ERROR_CODES.PH260_ERROR_NONE)
                                throw new Exception("Channel1 SetHistogram: ");
                        }

                        System.Threading.Thread.Sleep(200);
                        // Read after a 200 ms pause and cached for the time axis in
                        // AcquireHistogram. A read error leaves -1 here.
                        globalSyncRate = GetSyncRate();
                    }
                }

                return ret;
            }
            catch (Exception e)
            {
                // Wrapped so that an exception raised while reporting cannot escape this catch.
                // The method still returns false.
                try
                {
                    HandleError(retCode, e.Message);
                }
                catch (Exception)
                {
                }

                return false;
            }
        }

        /// <summary>
        /// The flag is set before taking the lock because a running acquisition loop holds that
        /// lock while it polls. Setting the flag makes the loop exit, which frees the lock. Once
        /// the lock is free, StopMeas is called and any error it returns is reported.
        /// </summary>
        public override void Abort()
        {
            abortRequested = true;
            lock (lockObject)
            {
                int errorCode = wrapper.TH260_StopMeas(deviceIndex);
                HandleError(errorCode, "Abort: ");
            }
        }

        /// <summary>
        /// Holds the lock for the whole acquisition and clears abortRequested first, so an Abort
        /// from an earlier run cannot end this one. DetecorModeIndex 1 reads one count rate.
        /// DetecorModeIndex 0 runs the histogram path when ModeIndex is 0 and the time-tag path for
        /// any other ModeIndex. Any other detector mode returns null.
        /// </summary>
        public override Frame AcquireFrame()
        {
            int retCode = 0;

            lock (lockObject)
            {
                abortRequested = false;
                try
                {
                    if (Settings.DetecorModeIndex == 1)
                        return AcquireSingleShot();

                    if(Settings.DetecorModeIndex == 0)
                    {
                        if (Settings.ModeIndex == 0)
                            return AcquireHistogram();
                        else
                            return AcquireTTTRMode();
                    }

                    return null;
                }
                catch (Exception e)
                {
                    // retCode here is still 0 because the sub-methods report their own device
                    // codes, so this call only posts a message when HandleError treats 0 as an
                    // error.
                    HandleError(retCode, e.Message);

                    return null;
                }
            }
        }

        /// <summary>
        /// Waits 500 ms, then returns the count rate of input 0 as the only value of a 1x1 frame. A
        /// read error puts -1 in that value. The x calibration is turned off because the frame has
        /// no time axis.
        /// </summary>
        public Frame AcquireSingleShot()
        {
            System.Threading.Thread.Sleep(500);
            int countrate = GetCountRate(0);

            Frame frame = new Frame(1, 1);
            frame.Data[0] = countrate;

            Calibration.UseDetector_xCalibration = false;

            return frame;
        }

        /// <summary>
        /// Clears the histogram memory and starts a measurement for the exposure time. It
        /// busy-polls the timer status until the timer reports done or an abort is requested, then
        /// stops the measurement and reads the histogram into a MAXHISTLEN buffer. The frame width
        /// comes from globalLength, and the x axis is calibrated to one sync period in ns, µs or
        /// ms.
        /// </summary>
        public Frame AcquireHistogram()
        {
            int retCode = 0;

            try
            {
                retCode = wrapper.TH260_ClearHistMem(deviceIndex);

                if (retCode != (int)wrapper.PH260_ERROR_CODES.PH260_ERROR_NONE)
                    throw new Exception("AquireStart (TH260_ClearHistMem): ");

                int countrate = 0;
                retCode = wrapper.TH260_GetCountRate(deviceIndex, 0, ref countrate);

                // A failed count-rate read ends the run before the measurement is started.
                if (retCode != 0)
                    throw new Exception("CountRate: ");

                // The cast truncates the exposure time, so 12.7 ms starts a 12 ms measurement.
                retCode = wrapper.TH260_StartMeas(deviceIndex, (int)Settings.ExposureTimeMilliseconds);

                if (retCode != (int)wrapper.PH260_ERROR_CODES.PH260_ERROR_NONE)
                    throw new Exception("AquireStart (TH260_StartMeas): ");

                int ctcdone = 0;
                bool bAcquisitionRunning = true;


                // Polls until the measurement timer reports completion or Abort is requested.
                // There is no timeout otherwise.
                while (bAcquisitionRunning == true)
                {

                    retCode = wrapper.TH260_CTCStatus(deviceIndex, ref ctcdone);

                    if (retCode != (int)wrapper.PH260_ERROR_CODES.PH260_ERROR_NONE)
                    {
                        throw new Exception("AcquireFrame: ");
                    }

                    // Checked on every pass so that an Abort, which sets the flag without the
                    // lock, ends the wait. The counts gathered so far are still read and returned
                    // below.
                    if (ctcdone > 0 || abortRequested)
                        bAcquisitionRunning = false;

                }

                retCode = wrapper.TH260_StopMeas(deviceIndex);

                uint[] countsBuffer = new uint[wrapper.MAXHISTLEN];
                retCode = wrapper.TH260_GetHistogram(deviceIndex, countsBuffer, 0, 0);

                if (retCode != (int)wrapper.PH260_ERROR_CODES.PH260_ERROR_NONE)
                    throw new Exception("AquireStart: ");

                // Reverses the entire MAXHISTLEN buffer, not only the filled bins, before the
                // width search below runs.
                if(Settings.Data.FlipHorizontal)
                    countsBuffer = Enumerable.Reverse(countsBuffer).ToArray();

                //Calculate Frame Size
                int frameSize = Math.Min(Settings.AcqStopAt, countsBuffer.Length);
                // Sync period from the cached rate: a rate of 10,000,000 gives 1/1e7 * 1e9 = 100.
                // With the starting rate of 1 it is 1e9.
                double syncPeriod = 1.0 / globalSyncRate * 1e9;
                frameSize = (int)(syncPeriod * 1000 / Settings.AcqResolutionInPS);


                Frame frame;
                // Only the first frame of a series searches backwards for the last nonzero bin.
                // Example: a last nonzero bin at index 4999 sets globalLength to 4999. If every
                // bin is zero, globalLength keeps its previous value.
                if (cntFrames == 0)
                {
                    for (int i = countsBuffer.Length - 1; i >= 0; i--)
                    {
                        if (countsBuffer[i] != 0)
                        {
                            globalLength = i;
                            break;
                        }
                    }
                }

                frameSize = globalLength;
                frame = new Frame(frameSize, 1);

                // Copies the first frameSize bins, bounded by the buffer length.
                for (int i = 0; i < Math.Min(frameSize, countsBuffer.Length); i++)
                {
                    if (i < countsBuffer.Length)
                        frame.Data[i] = countsBuffer[i];
                }


                Calibration.UseDetector_xCalibration = true;
                // Picks the unit from the period: up to 10000 it stays in ns, up to 1e7 it is
                // divided by 1000 for µs, and above that by 1e6 for ms. Example: 100 gives an axis
                // of 0 to 100 time/ns, and 50000 gives 0 to 50 time/µs.
                if (syncPeriod <= 10000)
                {
                    Calibration.xCalibrationLabel = "time/ns";
                    Calibration.xCalibrationRangeFrom = 0;
                    Calibration.xCalibrationRangeTo = syncPeriod;
                }
                else if (syncPeriod <= 10000000)
                {
                    Calibration.xCalibrationLabel = "time/µs";
                    Calibration.xCalibrationRangeFrom = 0;
                    Calibration.xCalibrationRangeTo = syncPeriod / 1000;
                } else
                {
                    Calibration.xCalibrationLabel = "time/ms";
                    Calibration.xCalibrationRangeFrom = 0;
                    Calibration.xCalibrationRangeTo = syncPeriod / 1000000;
                }
                return frame;
            }
            catch (Exception e)
            {
                HandleError(retCode, e.Message);

                return null;
            }
        }

        /// <summary>
        /// Starts a timed measurement and reads the FIFO into a list of TTREADMAX-sized buffers
        /// until the timer is done and a read returns nothing. It decodes each nonzero word as a T2
        /// record and rebuilds absolute times from the overflow records. It then bins either
        /// special channel-0 events (ActiveChannelIndex 0) or ordinary records (ActiveChannelIndex
        /// 1) into a 10000-bin frame, and can fold all events onto one sync period.
        /// </summary>
        public Frame AcquireTTTRMode()
        {
            // The developer user level turns on the raw dump to tttrmode.bin, the decoded JSON
            // dump and the count messages.
            bool bDebugMode = Global.application.UserLevel == PeldaRa.Library.PlugInSystem.UserLevels.Developer;
            int retCode = 0;
            int ctcdone = 0;
            int flags = 0;
            int nRecords = 0;
            // Each entry is a whole read buffer. Words past nRecords stay 0 from allocation, and
            // the nonzero test later skips them.
            List<uint[]> records = new List<uint[]>();
            bool bAcquisitionSucceed = false;

            // Running total added to every later 25-bit tag. It grows with each overflow record.
            ulong overflowCorrection = 0;
            // Last overflow-corrected tag. Special records with channels 1-15 update it without
            // producing an event.
            ulong J_tagValue = 0;
            // Number of bins in every frame this method returns.
            int defaultFrameSize = 10000;

            try {
                retCode = wrapper.TH260_StartMeas(deviceIndex, (int)Settings.ExposureTimeMilliseconds);

                if (retCode != (int)wrapper.PH260_ERROR_CODES.PH260_ERROR_NONE)
                    throw new Exception("AquireStart (TH260_StartMeas): ");

                bool bAcquisitionRunning = true;

                FileStream fileStream = null;
                BinaryWriter bw = null;

                // Stops when a FIFO read returns no records and the timer reports completion,
                // so data still buffered after the timer ends is drained first, or on Abort.
                while (bAcquisitionRunning == true)
                {
                    if (abortRequested)
                    {
                        if (bw != null) bw.Close();
                        break;
                    }

                    // The raw dump file is opened on the first pass, and only at developer level.
                    if (fileStream == null && bDebugMode)
                    {
                        fileStream = new FileStream(Global.StartupPath + @"PlugIns\tttrmode.bin", FileMode.Create);
                        bw = new BinaryWriter(fileStream);
                    }

                    retCode = wrapper.TH260_GetFlags(deviceIndex, ref flags);
                    if (retCode < 0)
                    {
                        throw new Exception("Aquisition Aborted: ");
                    }

                    // A full FIFO fails the run. retCode is set to 1 so that the catch passes a
                    // non-zero code to HandleError.
                    if ((flags & (int)wrapper.PH260_Flags.PH260_FLAG_FIFOFULL) > 0)
                    {
                        retCode = 1;
                        throw new Exception("Aquisition Aborted(FiFo Overrun) ");
                    }

                    // A new buffer is allocated for each read because the list keeps the earlier
                    // ones.
                    uint[] buffer = new uint[wrapper.TTREADMAX];
                    retCode = wrapper.TH260_ReadFiFo(deviceIndex, buffer, wrapper.TTREADMAX, ref nRecords);
                    if (retCode < 0)
                    {
                        throw new Exception("Aquisition ReadFiFo Error: ");
                    }

                    // The timer is checked only when a read returns nothing, so the loop keeps
                    // draining while data is still arriving.
                    if (nRecords > 0)
                    {
                        records.Add(buffer);

                        if (bDebugMode == true)
                        {
                            // Appends the nonzero raw words in read order, four bytes each, in the
                            // byte order BinaryWriter uses.
                            foreach (uint item in buffer)
                            {
                                if (item != 0)
                                    bw.Write(item);
                            }
                        }


                    }
                    else
                    {
                        retCode = wrapper.TH260_CTCStatus(deviceIndex, ref ctcdone);
                        if (retCode != (int)wrapper.PH260_ERROR_CODES.PH260_ERROR_NONE)
                        {
                            throw new Exception("AquireStart (TH260_CTCStatus): ");
                        }

                        // Only this path marks success. Leaving the loop through an abort stops
                        // the measurement and returns null.
                        if (ctcdone > 0)
                        {
                            bAcquisitionSucceed = true;
                            bAcquisitionRunning = false;

                            if (bDebugMode == true)
                            {
                                bw.Close();
                                fileStream.Close();
                            }
                        }
                    }
                }


                retCode = wrapper.TH260_StopMeas(deviceIndex);

                //End of Aquisition

                if (bAcquisitionSucceed == false)
                    return null;

                // Skips zero words, which include the unfilled tail of each buffer.
                List<ValueT2> value2s = new List<ValueT2>();



                foreach (uint[] inputBuffer in records)
                {
                    foreach (uint item in inputBuffer)
                    {
                        if (item != 0)
                        {
                            ValueT2 value2 = ValueT2.FromBinary(item);
                            value2s.Add(value2);
                        }
                    }
                }


                if (bDebugMode == true)
                {
                    // The decoded records are written as indented JSON, replacing any earlier
                    // file.
                    using (StreamWriter file = File.CreateText(Global.StartupPath + @"PlugIns\tttr_mode.json"))
                    {
                        JsonSerializer serializer = new JsonSerializer();
                        serializer.Formatting = Formatting.Indented;
                        serializer.TypeNameHandling = TypeNameHandling.None;
                        serializer.Serialize(file, value2s);
                    }

                    Global.application.UserInterface.AddMessage($"numItems = {value2s.Count}");
                }

                if (bAcquisitionSucceed == true)
                {
                    ulong overflowCorrection4Freq = 33554432; // 2^25.Hz / * in units fo the J-Tags. If there is an overflow bit in the photon data stream, increase the nsync counter by one.
                    double overflowCorrection4us = 0;
                    int actualResolution = 0;
                    // The base resolution returned here is the factor that turns corrected tags
                    // into the values stored as TimeTagInPS.
                    retCode = wrapper.TH260_GetBaseResolution(deviceIndex, ref overflowCorrection4us, ref actualResolution);
                    if (retCode != (int)wrapper.PH260_ERROR_CODES.PH260_ERROR_NONE)
                    {
                        throw new Exception("AquireStart (TH260_GetBaseResolution): ");
                    }

                    Frame frame = new Frame(defaultFrameSize, 1);

                    // Bin width for the main frame: exposure times 1e9, divided by 10000. Example:
                    // 1000 ms gives 1000 * 1e9 / 10000 = 1e8 per bin.
                    double stepInNs = Settings.ExposureTimeMilliseconds * 1e9 / defaultFrameSize;
                    // syncItems holds channel-0 special events and channelItems holds ordinary
                    // records. allItems holds both kinds in stream order, which the folding step
                    // below relies on.
                    List<ValueTTTR> syncItems = new List<ValueTTTR>();
                    List<ValueTTTR> channelItems = new List<ValueTTTR>();
                    List<ValueTTTR> allItems = new List<ValueTTTR>();
                    foreach (ValueT2 tttrMeasurement in value2s)
                    {
                        // Channel 63 (0x3F) adds TimeTag * 2^25 to the correction, so an overflow
                        // record with TimeTag 2 adds 67108864. Channels 1-15 only update
                        // J_tagValue. Channel 0 becomes a sync event, and when channel index 0 is
                        // active it also adds a count to the frame.
                        if (tttrMeasurement.Special == 1)
                        {
                          if (tttrMeasurement.ChannelNumber == 0x3F) //Overflow
                          {
                              overflowCorrection += overflowCorrection4Freq * tttrMeasurement.TimeTag;
                          }
                          else if (tttrMeasurement.ChannelNumber >= 1 && tttrMeasurement.ChannelNumber <= 15)
                          {
                              J_tagValue = overflowCorrection + tttrMeasurement.TimeTag;
                          }

                          if (tttrMeasurement.ChannelNumber == 0) //External event
                          {
                              J_tagValue = overflowCorrection + tttrMeasurement.TimeTag;
                              syncItems.Add(new ValueTTTR { Channel = 0, TimeTagInPS = J_tagValue * overflowCorrection4us });
                              allItems.Add(new ValueTTTR { Channel = 0, TimeTagInPS = J_tagValue * overflowCorrection4us });

                              if (Settings.T2ModeSettings.ActiveChannelIndex == 0)
                              {
                                  // Position is time divided by bin width, truncated by the cast.
                                  // Positions past the last bin are dropped.
                                  int position = (int)((J_tagValue * overflowCorrection4us) / stepInNs);
                                  if (position < defaultFrameSize)
                                  {

                                      frame.Data[position]++;
                                  }
                              }
                          }
                        }
                        else
                        {
                            // Non-special records are all counted as channel 1, whatever their
                            // 6-bit channel field holds.
                            J_tagValue = overflowCorrection + tttrMeasurement.TimeTag;
                            channelItems.Add(new ValueTTTR { Channel = 1, TimeTagInPS = J_tagValue * overflowCorrection4us });
                            allItems.Add(new ValueTTTR { Channel = 1, TimeTagInPS = J_tagValue * overflowCorrection4us });

                            if (Settings.T2ModeSettings.ActiveChannelIndex == 1)
                            {
                                int position = (int)((J_tagValue * overflowCorrection4us) / stepInNs);
                                if (position < defaultFrameSize)
                                {

                                    frame.Data[position]++;
                                }
                            }
                        }
                    }

                    if (bDebugMode)
                    {
                        Global.application.UserInterface.AddMessage($"Sync Items: {syncItems.Count}");
                        Global.application.UserInterface.AddMessage($"Channel Items: {channelItems.Count}");
                    }




                    // Default axis: 0 to the exposure time in ms, spread over the 10000 bins.
                    Calibration.UseDetector_xCalibration = true;
                    Calibration.xCalibrationLabel = "time/ms";
                    Calibration.xCalibrationRangeFrom = 0;
                    Calibration.xCalibrationRangeTo = Settings.ExposureTimeMilliseconds;

                    // Folding needs at least two sync events to bound its window. With fewer, the
                    // method shows a message box and throws, so the catch reports the error and
                    // returns null.
                    if (Settings.T2ModeSettings.ReduceDataTo1Period == true)
                    {
                        if (syncItems.Count < 2)
                        {
                            string me = $"To less sync signals (lower then 2). Increase the exposure time to make sure, that minimum of 2 sync signals are measured.";
                            System.Windows.MessageBox.Show(me);
                            throw new Exception(me);
                        }

                        List<double> timeTags = new List<double>();
                        double tmpTimeTag = double.MinValue;
                        double currentSyncCounter = 0;

                        double firstSync = syncItems.First().TimeTagInPS;
                        double lastSync = syncItems.Last().TimeTagInPS;

                        // Walks the events in stream order and remembers the time of the latest
                        // sync. Each event from the first sync up to, but not including, the last
                        // sync gets its offset from that sync, and the largest offset becomes the
                        // folded span. Example: syncs at 0 and 1000 with a photon at 250 give
                        // offsets 0 and 250; the sync at 1000 falls outside the window, so
                        // tmpTimeTag is 250.
                        foreach (ValueTTTR allItem in allItems)
                        {
                            if (allItem.Channel == 0) //It's anSync signal
                            {
                                currentSyncCounter = allItem.TimeTagInPS;
                            }

                            if (allItem.TimeTagInPS >= firstSync && allItem.TimeTagInPS < lastSync)
                            {
                                timeTags.Add(allItem.TimeTagInPS - currentSyncCounter);
                                tmpTimeTag = Math.Max(tmpTimeTag, allItem.TimeTagInPS - currentSyncCounter);
                            }
                        }

                        // The largest offset is divided by 1000 to give the span, and the new
                        // frame splits that span into 10000 steps. Each offset is scaled by the
                        // same 1000 before binning. Example: a span of 250 gives 0.25 and a step
                        // of 0.000025, so offset 125 lands in bin 5000. The largest offset itself
                        // maps to 10000 and fails the bound check.
                        double singleFrameExposureTimeInMs = tmpTimeTag / 1000;

                        frame = new Frame(defaultFrameSize, 1);
                        stepInNs = singleFrameExposureTimeInMs / defaultFrameSize;
                        foreach (double tag in timeTags)
                        {
                            double timeTagInMs = tag / 1000;
                            int position = (int)(timeTagInMs / stepInNs);
                            if (position < defaultFrameSize)
                            {
                                frame.Data[position]++;
                            }
                        }


                        Calibration.UseDetector_xCalibration = true;
                        // Applies the same three-way unit split as the histogram path to the
                        // folded span. Example: 0.25 is under 10000, so the axis is labelled
                        // time/ns with a range of 0 to 0.25.
                        if (singleFrameExposureTimeInMs <= 10000)
                        {
                            Calibration.xCalibrationLabel = "time/ns";
                            Calibration.xCalibrationRangeFrom = 0;
                            Calibration.xCalibrationRangeTo = singleFrameExposureTimeInMs;
                        }
                        else if (singleFrameExposureTimeInMs <= 10000000)
                        {
                            Calibration.xCalibrationLabel = "time/µs";
                            Calibration.xCalibrationRangeFrom = 0;
                            Calibration.xCalibrationRangeTo = singleFrameExposureTimeInMs / 1000;
                        }
                        else
                        {
                            Calibration.xCalibrationLabel = "time/ms";
                            Calibration.xCalibrationRangeFrom = 0;
                            Calibration.xCalibrationRangeTo = singleFrameExposureTimeInMs / 1000000;
                        }
                    }

                    return frame;
                }

                return null;
            }
            catch (Exception e)
            {
                HandleError(retCode, e.Message);

                return null;
            }
        }

        /// <summary>
        /// Returns the device's sync rate, or -1 when the call reports an error.
        /// </summary>
        public int GetSyncRate()
        {
            int syncrate = 0;

            int errorcode = wrapper.TH260_GetSyncRate(deviceIndex, ref syncrate);

            if (errorcode != (int)wrapper.PH260_ERROR_CODES.PH260_ERROR_NONE) return -1;

            return syncrate;
        }

        /// <summary>
        /// Returns the count rate of the given input index, or -1 when the call reports an error.
        /// </summary>
        public int GetCountRate(int channel)
        {
            int countrate = 0;

            int errorcode = wrapper.TH260_GetCountRate(deviceIndex, channel, ref countrate);

            if (errorcode != (int)wrapper.PH260_ERROR_CODES.PH260_ERROR_NONE) return -1;

            return countrate;
        }


        /// <summary>
        /// Wraps a single AcquireFrame call. A null result gives an empty list instead of a list
        /// holding null.
        /// </summary>
        public override List<Frame> AcquireFrames()
        {
            List<Frame> frames = new List<Frame>();

            Frame frame = AcquireFrame();

            if (frame != null) frames.Add(frame);

            return frames;
        }

        /// <summary>
        /// Builds the metadata group stored with acquired data: identity, size, exposure,
        /// resolution and the setup of both channels. The sync rate is queried live from the
        /// device, so a read error appears as -1.
        /// </summary>
        public override Group GetSerializableInfo()
        {
            Group group = new Group("Detector", true);

            group.AddItem("Name", Name);
            group.AddItem("Serialnumber", SerialNumber);
            group.AddItem("Detector_Size", XML.PointToString(new Point(Size.Width, Size.Height)));
            group.AddItem("Exposure_Time_(ms)", XML.DoubleToString((double)(GetParameterValue(eParameters.ExposureTimeMilliseconds, 0.0d)), false));
            group.AddItem("No_of_Accumulations", ((int)GetParameterValue(eParameters.ExposureNoOfAccumulations, "1")).ToString());
            group.AddItem("Calc_Average", ((bool)GetParameterValue(eParameters.ExposureAccumulationsCalcAverage, "False")).ToString());
            group.AddItem("No_of_Frames", ((int)GetParameterValue(eParameters.ExposureNoOfFrames, "1")).ToString());
            group.AddItem("Resolution", Settings.AcqResolutionInPS.ToString() + " ps");
            group.AddItem("Offset", Settings.AcqOffset.ToString() + " ns");

            //Channel 0
            Group group0 = group.AddGroup("Channel0/Sync");
            group0.AddItem("Sync Rate", GetSyncRate().ToString());
            group0.AddItem("Edge", Settings.CH0Edge.ToString());
            group0.AddItem("Level", Settings.CH0Level.ToString() + " mV");
            group0.AddItem("Divider", Math.Pow(2, Settings.CH0DividerIndex).ToString());
            group0.AddItem("Offset", Settings.CH0Offset.ToString() + " ps");


            //Channel 1
            Group group1 = group.AddGroup("Channel1");
            group1.AddItem("Edge", Settings.CH1Edge.ToString());
            group1.AddItem("Level", Settings.CH1Level.ToString() + " mV");
            group1.AddItem("Offset", Settings.CH1Offset.ToString() + " ps");

            return group;
        }

        override public eDetectorType DetectorType
        { 
            get { return eDetectorType.TimeCorrelatedSinglePhotonCounting; }
        }

        /// <summary>
        /// Width follows AcqStopAt and height is 1. The setter ignores assignments because the size
        /// is derived from Settings.
        /// </summary>
        override public System.Windows.Size Size
        {
            get { return new System.Windows.Size(Settings.AcqStopAt, 1); }
            set { }
        }

        /// <summary>
        /// Setting the exposure writes it into Settings and re-initialises the settings control
        /// from this detector, so the UI shows the new value.
        /// </summary>
        override public double? ExposureTimeInMilliseconds
        {
            get { return Settings.ExposureTimeMilliseconds; }
            set
            {
                Settings.ExposureTimeMilliseconds = (double)value;
                SettingsControl.Init(this);
            }
        }

        //Open the device
        public override bool Open()
        {
            // A device that is already open returns at once. Otherwise the device is opened and
            // initialised in histogram mode whatever ModeIndex holds, model and serial number are
            // read to build Name as "model;serial", and the feature bits are read. Settings are
            // loaded only after that, because their file names depend on Name. An open or
            // initialise failure returns false and leaves IsOpen unchanged.
            if(IsOpen) return true;

            StringBuilder model = new StringBuilder();

            int retCode = wrapper.TH260_OpenDevice(deviceIndex, model);

            if (retCode == (int)wrapper.PH260_ERROR_CODES.PH260_ERROR_NONE)
            {
                //Initialize device
                retCode = wrapper.TH260_Initialize(deviceIndex, (int)wrapper.MeasMode.Histogram);

                if (retCode == (int)wrapper.PH260_ERROR_CODES.PH260_ERROR_NONE)
                {
                    StringBuilder Model = new StringBuilder();
                    StringBuilder Version = new StringBuilder();
                    StringBuilder SerialNumber = new StringBuilder();

                    retCode = wrapper.TH260_GetHardwareInfo(deviceIndex, Model, SerialNumber, Version);

                    Type = Model.ToString();
                    this.SerialNumber = SerialNumber.ToString();
                    Name = Type + ";" + this.SerialNumber;
                    retCode = wrapper.TH260_GetFeatures(deviceIndex, ref Features);
                }
                else return false;
            }
            else return false;

            LoadSettings();

            LoadSettingsFromAcquisitionMode();

            IsOpen = true;
            return IsOpen;
        }

        /// <summary>
        /// Re-initialises the device in the measurement mode for ModeIndex: 0 is histogram, 1 is T2
        /// and 2 is T3, and any other value passes 0. It also refreshes Type, SerialNumber and
        /// Name. On failure it reports the error, shows a message box and returns false.
        /// </summary>
        public bool InitializeDevice()
        {
            int measurementMode = 0;
            switch(Settings.ModeIndex)
            {
                case 0:
                    measurementMode = (int)wrapper.MeasMode.Histogram;
                    break;

                case 1:
                    measurementMode = (int)wrapper.MeasMode.T2;
                    break;

                case 2:
                    measurementMode = (int)wrapper.MeasMode.T3;
                    break;
            }


            int retCode = wrapper.TH260_Initialize(deviceIndex, measurementMode);

            if (retCode == (int)wrapper.PH260_ERROR_CODES.PH260_ERROR_NONE)
            {
                StringBuilder Model = new StringBuilder();
                StringBuilder Version = new StringBuilder();
                StringBuilder SerialNumber = new StringBuilder();

                retCode = wrapper.TH260_GetHardwareInfo(deviceIndex, Model, SerialNumber, Version);

                Type = Model.ToString();
                this.SerialNumber = SerialNumber.ToString();
                Name = Type + ";" + this.SerialNumber;
                return true;
            }
            else
            {
                HandleError(retCode, "Error open device");
                System.Windows.MessageBox.Show("Error initializing device!");
                return false;
            }
        }

        //Close the device. Should be called before closing the software
        public override bool Close()
        {
            // The close result is not checked. IsOpen is cleared and true is returned in every
            // case.
            wrapper.TH260_CloseDevice(deviceIndex);

            IsOpen = false;
            return true;
        }

        /// <summary>
        /// Does nothing for the no-error code. Otherwise it posts the title and the device's error
        /// text to the UI, and swallows any exception from that reporting, so calls from catch
        /// blocks do not throw again.
        /// </summary>
        private void HandleError(int errcode, string title)
        {
            if (errcode == (int)wrapper.PH260_ERROR_CODES.PH260_ERROR_NONE) return;

            try
            {
                if (errcode != (int)wrapper.PH260_ERROR_CODES.PH260_ERROR_NONE)
                {
                    Global.application.UserInterface.AddErrorMessage(title, 
                        wrapper.GetErrorString(errcode), 
                        "PicoHarp260");
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// The default path is the assembly path with ".dll" replaced by "_&lt;Name&gt;.xml",
        /// unless SettingsFilename is set; for example, Driver.dll with Name "M;7" gives
        /// Driver_M;7.xml. A file found at that path is moved into the cameras settings folder
        /// under the same file name. The file in that folder is then deserialized. When no file
        /// exists, the method returns false and keeps the current Settings.
        /// </summary>
        public override bool LoadSettings()
        {
            string AssemblyPath = Assembly.GetExecutingAssembly().Location.Replace(".dll", "_" + Name + ".xml");
            if (!string.IsNullOrEmpty(SettingsFilename)) AssemblyPath = SettingsFilename;
            FileInfo settingsFileInfo = new FileInfo(AssemblyPath);
            if (File.Exists(AssemblyPath))
            {
                string newFileName = Global.SettingsCamerasPath + settingsFileInfo.Name;
                File.Move(AssemblyPath, newFileName);

                if (File.Exists(AssemblyPath)) File.Delete(AssemblyPath);
            }
            AssemblyPath = Global.SettingsCamerasPath + settingsFileInfo.Name;
            if (File.Exists(AssemblyPath))
            {
                Settings = PeldaRa.Library.Tools.XmlSerializationHelper.Deserialize<DetectorSettings>(AssemblyPath);
                return true;
            }
            else return false;
        }

        /// <summary>
        /// Always writes into the cameras settings folder, keeping only the file-name part of the
        /// default path or of SettingsFilename.
        /// </summary>
        public override void SaveSettings()
        {
            string AssemblyPath = Assembly.GetExecutingAssembly().Location.Replace(".dll", "_" + Name + ".xml");

            if (!string.IsNullOrEmpty(SettingsFilename)) AssemblyPath = SettingsFilename;

            FileInfo settingsFileInfo = new FileInfo(AssemblyPath);
            AssemblyPath = Global.SettingsCamerasPath + settingsFileInfo.Name;

            XmlSerializationHelper.Serialize<DetectorSettings>(AssemblyPath, Settings);
        }

        /// <summary>
        /// Per-mode file that uses the same naming but ends in the given extension instead of xml,
        /// read only from the cameras settings folder. For example, extension T2 gives
        /// Driver_&lt;Name&gt;.T2.
        /// </summary>
        public bool LoadSettingsWithExtension(string extension)
        {

            string AssemblyPath = Assembly.GetExecutingAssembly().Location.Replace(".dll", "_" + Name + "." + extension);
            FileInfo settingsFileInfo = new FileInfo(AssemblyPath);
            AssemblyPath = Global.SettingsCamerasPath + settingsFileInfo.Name;
            if (File.Exists(AssemblyPath))
            {
                Settings = PeldaRa.Library.Tools.XmlSerializationHelper.Deserialize<DetectorSettings>(AssemblyPath);
                return true;
            }
            else return false;
        }

        /// <summary>
        /// Writes the per-mode file that LoadSettingsWithExtension reads, using the same name and
        /// folder.
        /// </summary>
        public void SaveSettingsWithExtension(string extension)
        {
            string AssemblyPath = Assembly.GetExecutingAssembly().Location.Replace(".dll", "_" + Name + "." + extension);

            FileInfo settingsFileInfo = new FileInfo(AssemblyPath);
            AssemblyPath = Global.SettingsCamerasPath + settingsFileInfo.Name;

            XmlSerializationHelper.Serialize<DetectorSettings>(AssemblyPath, Settings);
        }

        /// <summary>
        /// Loads the file matching the current ModeIndex over Settings. Other index values load
        /// nothing.
        /// </summary>
        public void LoadSettingsFromAcquisitionMode()
        {
            switch (Settings.ModeIndex)
            {
                case 0:
                    LoadSettingsWithExtension("histogram");
                    break;
                case 1:
                    LoadSettingsWithExtension("T2");
                    break;
                case 2:
                    LoadSettingsWithExtension("T3");
                    break;
            }
        }

        /// <summary>
        /// Writes the general file first and then the mode file, so both end up holding the same
        /// settings.
        /// </summary>
        public void SaveSettingsFromAcquisitionMode()
        {
            SaveSettings();

            switch (Settings.ModeIndex)
            {
                case 0:
                    SaveSettingsWithExtension("histogram");
                    break;
                case 1:
                    SaveSettingsWithExtension("T2");
                    break;
                case 2:
                    SaveSettingsWithExtension("T3");
                    break;
            }
        }




        /// <summary>
        /// Hands the base class the current Settings object, so each later load changes what the
        /// base class sees.
        /// </summary>
        override public SettingsBase SettingsBase
        {
            get { return Settings; }
        }

    }
}
