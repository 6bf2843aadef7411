/*
 * Runs a PicoHarp300 timing device through `wrapper` calls and turns what it reads into `Frame`
 * objects for the host application. `Open` opens and initializes the device and then loads the XML
 * settings, and `SetupAcquisition` copies those settings into the host parameters and onto the
 * device. `AcquireFrame`, under a lock, sends each acquisition to a single-shot count rate, an
 * on-device histogram, or a FIFO readout whose 32-bit records are decoded as T2 or T3 data. Each
 * successful path sets the shared `Calibration` x-axis. The `doLoop` flag is shared by the polling
 * loops and `Abort`. Device failures become labelled exceptions that `HandleError` reports before
 * the method returns false or null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Controls;
using PeldaRa.Document;
using PeldaRa.Document.Serializable;
using PeldaRa.Hardware.Detector;
using PeldaRa.Library;
using PeldaRa.Library.Tools;
using Group = PeldaRa.Document.Serializable.Group;
using Size = System.Windows.Size;
using Frame = PeldaRa.Document.Frame;
using File = System.IO.File;
using FileInfo = System.IO.FileInfo;
using PlugInSystem = PeldaRa.Library.PlugInSystem;

namespace Detector.PicoHarp300
{
    public partial class Detector : DetectorBase
    {
        /// <summary>
        /// One decoded event: the channel it came from and its absolute time, built by multiplying
        /// the overflow-corrected tag by the base resolution.
        /// </summary>
        public class ValueTTTR
        {
            public int Channel;
            public double TimeTagInPS;
        }
        /// <summary>
        /// A T2 record: the low 28 bits hold the time tag and the top 4 bits the channel. For
        /// example, 0xF0000003 gives ChannelNumber 15 and TimeTag 3.
        /// </summary>
        public class ValueT2
        {
            public int ChannelNumber = 0;
            public UInt32 TimeTag = 0;
            public static ValueT2 FromBinary(UInt32 binaryValue)
            {
                ValueT2 vt = new ValueT2();
                // The 0x0FFFFFFF mask keeps bits 0 to 27, so TimeTag ranges from 0 to 268435455.
                vt.TimeTag = binaryValue & 0x0FFFFFFF;
                // The shift works on an unsigned value, so no sign bits are pulled in and
                // ChannelNumber is always between 0 and 15.
                vt.ChannelNumber = (int)((binaryValue >> 28));
                return vt;
            }
            public override string ToString()
            {
                return string.Format("{0}; {1}", ChannelNumber, TimeTag);
            } 
        }
        /// <summary>
        /// Holds the raw 32-bit record so a decoded T3 value can still be printed as its original
        /// word.
        /// </summary>
        public class ValueT3Base
        {
            public uint allbits;
            public override string ToString()
            {
                return string.Format("{0}", allbits);
            } 
        }
        /// <summary>
        /// A T3 record split into three fields: NumSync in bits 0–15, DTime in bits 16–27 and the
        /// channel in bits 28–31. For example, 0x1234ABCD gives NumSync 43981 (0xABCD), DTime 564
        /// (0x234) and ChannelNumber 1.
        /// </summary>
        public class ValueT3 : ValueT3Base
        {
            public int NumSync = 0;
            public int DTime = 0;
            public int ChannelNumber = 0;
            public static ValueT3 FromBinary(UInt32 binaryValue)
            {
                ValueT3 vt = new ValueT3();
                vt.allbits = binaryValue;
                vt.NumSync = (int)(binaryValue & 0xFFFF);
                vt.DTime = (int)((binaryValue >> 16) & 0xFFF);
                vt.ChannelNumber = (int)((binaryValue >> 28));
                return vt;
            }
            public override string ToString()
            {
                return string.Format("Channel:{0}; DTime:{1}; NumSync:{2}", ChannelNumber, DTime, NumSync);
            } 
        }
        /// <summary>
        /// Reads the same bit positions as ValueT3 but names the middle 12 bits Markers.
        /// ProcessT3Data uses it on channel-15 records, where a Markers value of 0 marks a
        /// sync-counter overflow.
        /// </summary>
        public class ValueT3Special : ValueT3Base
        {
            public int NumSync = 0;
            public int Markers = 0;
            public int ChannelNumber = 0;
            public static ValueT3Special FromBinary(UInt32 binaryValue)
            {
                ValueT3Special vt = new ValueT3Special();
                vt.NumSync = (int)(binaryValue & 0xFFFF);
                vt.Markers = (int)((binaryValue >> 16) & 0xFFF);
                vt.ChannelNumber = (int)((binaryValue >> 28));
                return vt;
            }
            public override string ToString()
            {
                return string.Format("Channel:{0}; Markers:{1}; NumSync:{2}", ChannelNumber, Markers, NumSync);
            }  
        }
        /// <summary>
        /// Shared lock taken by AcquireFrame so that only one acquisition runs on this instance at
        /// a time. Abort does not take it, so it can run while an acquisition is in progress.
        /// </summary>
        internal object lockObject = "";
        /// <summary>
        /// Replaced as a whole by LoadSettings when a settings file is found, and written back by
        /// SaveSettings.
        /// </summary>
        internal DetectorSettings Settings = new DetectorSettings();
        /// <summary>
        /// Device index passed to every wrapper call. It is never changed here, so all calls go to
        /// the device at index 0.
        /// </summary>
        internal int deviceIndex = 0;

        /// <summary>
        /// Copies Settings into the host parameters and then programs the device. Each device call
        /// is checked right away: a nonzero return code throws with a label, and the catch hands
        /// that code to HandleError and returns false.
        /// </summary>
        public override bool SetupAcquisition()
        {
            bool bRetVal = true;
            int retcode = 0;
            // The control's SaveSettings runs before this class's SaveSettings and before the
            // values are copied, so whatever it changes is what gets stored and pushed.
            SettingsControl.SaveSettings();
            SaveSettings();
            SetParameterValue(eParameters.ExposureTimeMilliseconds, Settings.ExposureTimeMilliseconds);
            SetParameterValue(eParameters.ExposureFramesInBackground, Settings.FramesInBackground);
            SetParameterValue(eParameters.ExposureNoOfFrames, Settings.NumberOfFrames);
            SetParameterValue(eParameters.ExposureNoOfFramesDelayTimeMilliSeconds, Settings.NumberOfFramesDelay);
            SetParameterValue(eParameters.ExposureNoOfFramesDelayTimeDisplay, Settings.NumberOfFramesDelay);
            SetParameterValue(eParameters.ExposureNoOfFramesDelayTimeDisplayUnit, Settings.NumberOfFramesDelayUnit);
            SetParameterValue(eParameters.ExposureNoOfAccumulations, Settings.NumberOfAccumulations);
            SetParameterValue(eParameters.ExposureAccumulationInBackground, Settings.AccumulationsInBackground);
            SetParameterValue(eParameters.ExposureAccumulationsCalcAverage, Settings.AccumulationsCalcAverage);

            double exposureTimeInMs = Settings.ExposureTimeMilliseconds;
            SetParameterValue(eParameters.ExposureTimeMilliseconds, exposureTimeInMs);
            // Defines one region that covers bins 0 through AcqStopAt − 1. For example, an
            // AcqStopAt of 65535 gives a region ending at 65534. The end value is cast to ushort,
            // so it wraps if AcqStopAt is 0.
            SetParameterValue(eParameters.ExposureRegionOfInterests, new List<RegionDefinition> { new RegionDefinition(0, (ushort)(Settings.AcqStopAt - 1), 1, 0, 0, 1) });

            try
            {
                retcode = wrapper.PH_SetBinning(deviceIndex, Settings.AcqResolutionIndex);
                if (retcode != 0) { throw new Exception("Resolution: "); }
                System.Threading.Thread.Sleep(200);
                // AcqOffset is passed multiplied by 1000, so an offset of 5 is sent as 5000.
                // GetSerializableInfo labels the unscaled value in ns.
                retcode = wrapper.PH_SetOffset(deviceIndex, Settings.AcqOffset * 1000);
                if (retcode != 0) { throw new Exception("Acq Offset: "); }
                // The bool becomes 1 or 0 for the device call, and AcqStopAt is passed as an
                // unsigned count.
                retcode = wrapper.PH_SetStopOverflow(deviceIndex, Settings.AcqStopOnOverflow ? 1 : 0, (uint)Settings.AcqStopAt);
                if (retcode != 0) { throw new Exception("Acq Stop Overflow: "); }
                retcode = wrapper.PH_SetInputCFD(deviceIndex, 0, Settings.CH0Discriminator, Settings.CH0ZeroCross);
                if (retcode != 0) { throw new Exception("Channel0 Input: "); }
                // The divider index is turned into a power of two, so index 3 sends a divider of
                // 8. GetSerializableInfo reports the same 2^index.
                retcode = wrapper.PH_SetSyncDiv(deviceIndex, (int)(Math.Pow(2, Settings.CH0DividerIndex)));
                if (retcode != 0) { throw new Exception("Sync Divider: "); }
                retcode = wrapper.PH_SetSyncOffset(deviceIndex, Settings.CH0Offset);
                if (retcode != 0) { throw new Exception("Sync Offset: "); }
                retcode = wrapper.PH_SetInputCFD(deviceIndex, 1, Settings.CH1Discriminator, Settings.CH1ZeroCross);
                if (retcode != 0) { throw new Exception("Channel1 Input: "); }
                return bRetVal;
            }
            catch (Exception e)
            {
                // retcode still holds the code from the call that failed, so HandleError can
                // attach the device's error text.
                HandleError(retcode, e.Message);
                return false;
            }
        }

        /// <summary>
        /// Stops a running acquisition. Clearing doLoop ends the polling loop in AcquireHistogram
        /// or AcquireTTTRMode on its next check, and the measurement is then stopped on the device.
        /// </summary>
        public override void Abort()
        {
            doLoop = false;
            int retcode = wrapper.PH_StopMeas(deviceIndex);
            // Dispatcher.Invoke runs the UI update synchronously on the application's dispatcher
            // thread, so Abort can be called from a worker thread. The null check covers the case
            // where no settings control exists.
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if (SettingsControl != null)
                    SettingsControl.IsAcquisitionActive = false;
            }));
        }

        /// <summary>
        /// Chooses the acquisition path from the two mode indexes. DetecorModeIndex 1 gives a
        /// single count-rate reading. Index 0 gives a histogram when ModeIndex is 0 and TTTR mode
        /// otherwise. Any other value returns null.
        /// </summary>
        public override Frame AcquireFrame()
        {
            bool debugmode = Global.application.UserLevel == PlugInSystem.UserLevels.Developer;
            int retcode = 0;
            // Holding lockObject for the whole acquisition means a second caller waits until the
            // current frame is finished.
            lock (lockObject)
            {
                try
                {
                    if (Settings.DetecorModeIndex == 1)
                        return AcquireSingleShot();
                    else if (Settings.DetecorModeIndex == 0)
                    {
                        if (Settings.ModeIndex == 0)
                            return AcquireHistogram();
                        else
                            return AcquireTTTRMode();
                    }
                    else
                        return null;
                }
                catch (Exception e)
                {
                    // retcode is never changed in this method, so the value passed here is always
                    // 0 and HandleError adds no entry. The methods it calls report their own
                    // device errors.
                    HandleError(retcode, e.Message);
                    return null;
                }
            }
        }
        /// <summary>
        /// Waits 500 ms, then returns a 1×1 frame holding the channel-0 count rate. If GetCountRate
        /// fails, the frame holds −1. The x calibration is switched off because a single value has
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
        /// Clears the on-device histogram, reads the channel-0 count rate, and starts a measurement
        /// lasting the exposure time. It then busy-polls the status until it is positive or Abort
        /// clears doLoop. Finally it copies the device histogram into a frame and sets a time-in-ns
        /// axis.
        /// </summary>
        public Frame AcquireHistogram()
        {
            int retcode = 0;
            try
            {
                retcode = wrapper.PH_ClearHistMem(deviceIndex, 0);
                if (retcode != 0) { throw new Exception("AquireStart (PH_ClearHistMem): "); }
                int countrate = 0;
                // The count rate read before the start is used below to derive the axis range.
                retcode = wrapper.PH_GetCountRate(deviceIndex, 0, ref countrate);
                if (retcode != 0) { throw new Exception("CountRate: "); }
                retcode = wrapper.PH_StartMeas(deviceIndex, (int)Settings.ExposureTimeMilliseconds);
                if (retcode != 0) { throw new Exception("AquireStart: "); }

                int status = 0;
                // doLoop is set true right before the loop so that a previous Abort does not end
                // this acquisition at once.
                doLoop = true;
                while (doLoop)
                {
                    // This loop has no sleep, so it polls the device continuously until the status
                    // turns positive.
                    retcode = wrapper.PH_CTCStatus(deviceIndex, ref status);
                    if (retcode != 0)
                    {
                        throw new Exception("AcquireFrame (PH_CTCStatus): ");
                    }
                    if (status > 0)
                        doLoop = false;
                }
                retcode = wrapper.PH_StopMeas(deviceIndex);
                Frame res = new Frame(wrapper.HISTCHA, 1);
                uint[] histogram = new uint[wrapper.HISTCHA];

                // Takes 1e6 divided by the count rate. At 80,000,000 counts per second this gives
                // 0.0125, which becomes an axis end of 12.5 ns below. With a count rate of 0, the
                // double division gives positive infinity.
                double StopAtInSec = ((1.0 / countrate) * 1E6);
                int length = (int)(StopAtInSec * 1000.0 / Settings.AcqResolutionInPS);
                // The frame length ends up as the device's full HISTCHA bin count, whatever value
                // the rate-based length had.
                length = wrapper.HISTCHA;
                res = new Frame(length, 1);
                histogram = new uint[length];

                // The histogram array must hold HISTCHA entries, since the device fills the buffer
                // it is given.
                retcode = wrapper.PH_GetHistogram(deviceIndex, histogram, 0);
                if (retcode != 0) { throw new Exception("AquireStart: "); }
                for (int i2 = 0; i2 < length; i2++)
                {
                    res.Data[i2] = histogram[i2];
                }
                Calibration.UseDetector_xCalibration = true;
                Calibration.xCalibrationLabel = "time/ns";
                Calibration.xCalibrationRangeFrom = 0;
                // The axis runs from 0 to 1000 × StopAtInSec ns, which is the reciprocal of the
                // count rate in ns.
                Calibration.xCalibrationRangeTo = StopAtInSec * 1000.0;
                return res;
            }
            catch (Exception e)
            {
                HandleError(retcode, e.Message);
                return null;
            }
        }
        /// <summary>
        /// Starts a timed FIFO measurement and collects raw 32-bit records until the FIFO is empty
        /// and the status reports the measurement finished. It then decodes them with ProcessT2Data
        /// (ModeIndex 1) or ProcessT3Data (ModeIndex 2). In developer mode the raw words are also
        /// written to tttrmode.bin.
        /// </summary>
        public Frame AcquireTTTRMode()
        {
            bool debug = Global.application.UserLevel == PlugInSystem.UserLevels.Developer;
            int retcode = 0;
            int flags = 0;
            int nactual = 0;
            bool isdone = false;
            // Each FIFO read adds its own full-size array. Unfilled entries stay 0, and both
            // decoders skip zero words.
            List<UInt32[]> buffers = new List<UInt32[]>();
            try
            {
                int countrate0 = 0;
                retcode = wrapper.PH_GetCountRate(deviceIndex, 0, ref countrate0);
                if (retcode != 0) { throw new Exception("CountRate: "); }
                retcode = wrapper.PH_StartMeas(deviceIndex, (int)Settings.ExposureTimeMilliseconds);
                if (retcode != 0) { throw new Exception("AquireStart: "); }

                int ctcstatus = 0;
                doLoop = true;
                FileStream fs = null;
                BinaryWriter bw = null;
                // An Abort during this loop leaves isdone false, so the method returns null after
                // stopping the measurement.
                while (doLoop)
                {
                    // Open file for BINARY saving if in admin (debug) mode
                    if (fs == null & debug)
                    {
                        // FileMode.Create overwrites any earlier dump, so only the most recent
                        // acquisition is kept.
                        fs = new FileStream(Global.StartupPath + "PlugIns\\tttrmode.bin", FileMode.Create);
                        bw = new BinaryWriter(fs);
                    }
                    // Here only a negative return code counts as a failure, unlike the nonzero
                    // checks used elsewhere.
                    retcode = wrapper.PH_GetFlags(deviceIndex, ref flags);
                    if (retcode < 0)
                    {
                        throw new Exception("Aquisition Aborted (PH_GetFlags): ");
                    }
                    // Either of the two low flag bits aborts the acquisition as a FIFO overrun.
                    if ((flags & 3) != 0)
                    {
                        // Setting retcode to 1 makes HandleError show only the message title,
                        // without a device error string.
                        retcode = 1;
                        throw new Exception("Aquisition Aborted(FiFo Overrun) ");
                    }
                    // A fresh array per read keeps earlier buffers unchanged, since each one is
                    // stored by reference in buffers.
                    UInt32[] buffer = new UInt32[wrapper.TTREADMAX];
                    retcode = wrapper.PH_ReadFiFo(deviceIndex, buffer, wrapper.TTREADMAX, ref nactual);
                    if (retcode < 0)
                    {
                        throw new Exception("Aquisition ReadFiFo Error (PH_ReadFiFo): ");
                    }
                    if (nactual > 0)
                    {
                        // The whole array is stored, not only the first nactual words. The
                        // trailing zeros are dropped during decoding.
                        buffers.Add(buffer);
                        if (debug)
                        {
                            foreach (UInt32 u in buffer)
                                bw.Write(u);
                        }
                    }
                    else
                    {
                        // The device status is checked only when a read returns nothing, so
                        // records still in the FIFO are drained before the loop can end.
                        retcode = wrapper.PH_CTCStatus(deviceIndex, ref ctcstatus);
                        if (retcode != 0)
                        {
                            throw new Exception("AquireStart (PH_CTCStatus): ");
                        }
                        if (ctcstatus > 0)
                        {
                            isdone = true;
                            doLoop = false;
                            if (debug)
                            {
                                bw.Close();
                                fs.Close();
                            }
                        }
                    }
                }
                retcode = wrapper.PH_StopMeas(deviceIndex);

                // Reached with isdone false only after Abort, so an aborted acquisition returns no
                // frame.
                if (!isdone) return null;

                double baseResolution = 0;
                int numberOfBins = 0;
                // The base resolution converts the integer tags into times that both decoders call
                // picoseconds. numberOfBins is read but not passed on.
                retcode = wrapper.PH_GetBaseResolution(deviceIndex, ref baseResolution, ref numberOfBins);
                if (retcode != 0)
                {
                    throw new Exception("AquireStart (TH260_GetBaseResolution): ");
                }
                // Any ModeIndex other than 1 or 2 throws. The catch then calls HandleError with
                // retcode 0, so no entry is added.
                if (Settings.ModeIndex == 1)    //T2
                {
                    return ProcessT2Data(buffers, baseResolution);
                }
                else if (Settings.ModeIndex == 2)//T3
                {
                    return ProcessT3Data(buffers, baseResolution);
                }
                else
                    throw new Exception("Wrong Mode Index");
            }
            catch (Exception e)
            {
                HandleError(retcode, e.Message);
                return null;
            }
        }
        /// <summary>
        /// Decodes T2 records into channel-0 and channel-1 event lists with overflow-corrected
        /// times. By default it fills a 10000-bin histogram of the active channel over the exposure
        /// time. With ReduceDataTo1Period set, it instead histograms each channel-1 event's delay
        /// after the most recent channel-0 event over one sync period.
        /// </summary>
        private Frame ProcessT2Data(List<UInt32[]> buffers, double baseResolution)
        {
            // A running offset that channel-15 overflow records increase, so the tags keep rising
            // after the 28-bit field wraps.
            UInt64 oflcorrection = 0;
            UInt64 currentT3Timetags;
            int histogram_size = 10000;
            double totalDataRecordResolution = baseResolution;
            List<ValueTTTR> channel0List = new List<ValueTTTR>();
            List<ValueTTTR> channel1List = new List<ValueTTTR>();
            List<ValueTTTR> channelMixedList = new List<ValueTTTR>();

            Frame result = new Frame(histogram_size, 1);
            // Exposure milliseconds × 1e9 spread over 10000 bins. With a 1000 ms exposure, each
            // bin is 1e8 of the ps-scaled units.
            double timeBin = Settings.ExposureTimeMilliseconds * 1E+9 / histogram_size;

            #region MyRegion
            List<ValueT2> liste = new List<ValueT2>();
            uint numberOfMarkerDuringWayITimeTag;
            foreach (UInt32[] buffer in buffers)
            {
                foreach (UInt32 u in buffer)
                {
                    // Zero words are skipped. This drops the unfilled tail of each FIFO buffer.
                    if (u != 0)
                    {
                        ValueT2 vt = ValueT2.FromBinary(u);
                        liste.Add(vt);
                        if (vt.ChannelNumber == 15)
                        {

                            // On a channel-15 record, the low 4 tag bits decide the case: 0 means
                            // an overflow, which adds a fixed step to the offset; any other value
                            // is a marker, which computes a time but records nothing.
                            numberOfMarkerDuringWayITimeTag = (vt.TimeTag & 0xF);
                            if (numberOfMarkerDuringWayITimeTag == 0)
                            {
                                oflcorrection += 210698240;
                            }
                            else
                            {
                                currentT3Timetags = oflcorrection + vt.TimeTag;
                            }
                        }
                        else if (vt.ChannelNumber > 4)
                        {
                            // Channels 5 to 14 are skipped. Channels 2 to 4 pass this check but
                            // match neither branch below, so they are not recorded.
                            continue;
                        }
                        else
                        {
                            currentT3Timetags = oflcorrection + vt.TimeTag;

                            if (vt.ChannelNumber == 0)
                            {
                                channel0List.Add(new ValueTTTR { Channel = 0, TimeTagInPS = currentT3Timetags * totalDataRecordResolution });
                                channelMixedList.Add(new ValueTTTR { Channel = 0, TimeTagInPS = currentT3Timetags * totalDataRecordResolution });
                                if (Settings.T2ModeSettings.ActiveChannelIndex == 0)
                                {
                                    // The event time divided by the bin width. An event at 3.5e9
                                    // with 1e8-wide bins lands in bin 35. Events at or past the
                                    // end of the exposure go beyond bin 9999 and are dropped.
                                    int index = (int)(currentT3Timetags * totalDataRecordResolution / timeBin);
                                    if (index < histogram_size)
                                    {
                                        result.Data[index]++;
                                    }
                                }
                            }
                            else if (vt.ChannelNumber == 1) // we detect a photon
                            {
                                channel1List.Add(new ValueTTTR { Channel = 1, TimeTagInPS = currentT3Timetags * totalDataRecordResolution });
                                channelMixedList.Add(new ValueTTTR { Channel = 1, TimeTagInPS = currentT3Timetags * totalDataRecordResolution });
                                if (Settings.T2ModeSettings.ActiveChannelIndex == 1)
                                {
                                    int index = (int)(currentT3Timetags * totalDataRecordResolution / timeBin);
                                    if (index < histogram_size)
                                    {
                                        result.Data[index]++;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            #endregion

            #region in Exposure time mode
            // In exposure-time mode the histogram built during decoding is kept, and the axis
            // spans 0 to the exposure time in ms.
            if (!Settings.T2ModeSettings.ReduceDataTo1Period)
            {
                Calibration.UseDetector_xCalibration = true;
                Calibration.xCalibrationLabel = "time/ms";
                Calibration.xCalibrationRangeFrom = 0;
                Calibration.xCalibrationRangeTo = Settings.ExposureTimeMilliseconds;
            }
            #endregion

            #region read data to filled the data in the percisious sync period
            else
            {
                // Two sync events are needed to measure one period. With fewer, a message box is
                // shown and the exception that follows makes the caller return null.
                if (channel0List.Count < 2)
                {
                    string msg = "To less sync signals (lower then 2). Increase the exposure time to make sure, that minimum of 2 sync signals are measured.";
                    MessageBox.Show(msg);
                    throw new Exception(msg);
                }

                List<double> timediffs = new List<double>();
                double value;
                double max = Double.MinValue;
                int count0 = 0;
                int count1 = 0;
                double currentSyncTime = 0;
                // Channel-1 events before the first sync or at or after the last sync are
                // excluded, since they have no complete period around them.
                double rangeFirst = channel0List.First().TimeTagInPS;
                double rangeLast = channel0List.Last().TimeTagInPS;
                // channelMixedList is in record order, so currentSyncTime is always the latest
                // channel-0 time before each channel-1 event.
                foreach (ValueTTTR stamp in channelMixedList)
                {
                    if (stamp.Channel == 0)
                    {
                        currentSyncTime = stamp.TimeTagInPS;
                        count0++;
                    }
                    else
                    {
                        if (stamp.TimeTagInPS < rangeFirst || stamp.TimeTagInPS >= rangeLast)
                            continue;
                        count1++;
                        value = stamp.TimeTagInPS - currentSyncTime;
                        timediffs.Add(value);
                        max = Math.Max(max, value);
                    }
                }

                // The range is then taken as the gap between the first two sync events, divided by
                // 1000. Syncs at 0 and 12,500 give 12.5.
                double StopAtInSec2 = max / 1000;
                // thats strange for first and last period, because there may be more pulses without the sync signal (before and after the sync signal)
                StopAtInSec2 = (channel0List[1].TimeTagInPS - channel0List[0].TimeTagInPS) / 1000;

                result = new Frame(histogram_size, 1);
                // With a 12.5 period, each bin is 0.00125 wide. A delay of 5000 becomes 5 after
                // the division below and falls in bin 4000.
                timeBin = StopAtInSec2 / histogram_size;
                foreach (double timestamp in timediffs)
                {
                    double t = timestamp / 1000.0;
                    int index = (int)(t / timeBin);
                    if (index < histogram_size)
                    {
                        result.Data[index]++;
                    }
                }
                Calibration.UseDetector_xCalibration = true;
                // The unit is chosen from the period size: up to 10000 stays in ns, up to 1e7 is
                // divided by 1000 and shown in µs, and anything larger is divided by 1e6 and shown
                // in ms.
                if (StopAtInSec2 <= 10000.0)
                {
                    Calibration.xCalibrationLabel = "time/ns";
                    Calibration.xCalibrationRangeFrom = 0;
                    Calibration.xCalibrationRangeTo = StopAtInSec2;
                }
                else if (StopAtInSec2 <= 10000000.0)
                {
                    Calibration.xCalibrationLabel = "time/µs";
                    Calibration.xCalibrationRangeFrom = 0;
                    Calibration.xCalibrationRangeTo = StopAtInSec2 / 1000.0;
                }
                else
                {
                    Calibration.xCalibrationLabel = "time/ms";
                    Calibration.xCalibrationRangeFrom = 0;
                    Calibration.xCalibrationRangeTo = StopAtInSec2 / 1000000.0;
                }
            }
            #endregion
            return result;
        }
        /// <summary>
        /// Decodes T3 records into a 10000-bin histogram of the DTime delay within one sync period.
        /// It reads the channel-0 count rate again to get that period, skips channel-0 records, and
        /// counts channels 1 to 4.
        /// </summary>
        private Frame ProcessT3Data(List<UInt32[]> buffers, double baseResolution)
        {
            UInt64 oflcorrection = 0;
            UInt64 currentT3Timetags;
            int histogram_size = 10000;
            double totalDataRecordResolution = baseResolution;
            int cr = 0;
            // This count rate sets both the bin width and the axis end, so it is read after the
            // measurement has stopped rather than taken from the start.
            int retcode = wrapper.PH_GetCountRate(deviceIndex, 0, ref cr);
            if (retcode != 0) { throw new Exception("CountRate: "); }
            // 1e9 divided by the count rate. At 80,000,000 counts per second this gives 12.5, so
            // each of the 10000 bins is 0.00125 wide.
            double StopAtInSec = ((1.0 / cr) * 1E+9);

            List<ValueTTTR> channel1List = new List<ValueTTTR>();
            List<ValueTTTR> channelMixedList = new List<ValueTTTR>();
            int debugCountMarker = 0;
            Frame result = new Frame(histogram_size, 1);
            double timeBin = StopAtInSec / histogram_size;

            List<ValueT3> liste = new List<ValueT3>();
            foreach (UInt32[] buffer in buffers)
            {
                foreach (UInt32 u in buffer)
                {
                    if (u != 0)
                    {
                        ValueT3 vt = ValueT3.FromBinary(u);
                        // The same word is decoded twice. The Markers view is only read for
                        // channel-15 records.
                        ValueT3Special vts = ValueT3Special.FromBinary(u);
                        liste.Add(vt);
                        if (vt.ChannelNumber == 15)
                        {
                            if (vts.Markers == 0)
                            {
                                // 65536 is the number of values the 16-bit NumSync field can hold,
                                // so each overflow record moves the sync count up by one full
                                // range.
                                oflcorrection += 65536;
                                debugCountMarker++;
                            }
                            else
                            {
                                currentT3Timetags = oflcorrection + (UInt32)vt.NumSync;
                            }
                        }
                        else if (vt.ChannelNumber == 0 || vt.ChannelNumber > 4)
                        {
                            // Channel 0 and channels 5 to 14 are excluded, so only channels 1 to 4
                            // reach the histogram.
                            continue;
                        }
                        else
                        {
                            currentT3Timetags = oflcorrection + (UInt32)vt.NumSync;

                            double currentTime = (currentT3Timetags * totalDataRecordResolution);
                            // DTime scaled by the base resolution and by 2^AcqResolutionIndex,
                            // then divided by 1000. DTime 100 with resolution 4 and index 0 gives
                            // 0.4, which is bin 320 when bins are 0.00125 wide.
                            double currentTimeMs = (vt.DTime * baseResolution * Math.Pow(2, Settings.AcqResolutionIndex)) / 1000.0;

                            // Every counted channel goes into channel1List, not only channel 1.
                            // The list is used only for the debug count printed below.
                            channel1List.Add(new ValueTTTR { Channel = vt.ChannelNumber, TimeTagInPS = currentT3Timetags * totalDataRecordResolution });
                            channelMixedList.Add(new ValueTTTR { Channel = vt.ChannelNumber, TimeTagInPS = currentT3Timetags * totalDataRecordResolution });

                            // The index compares DTime × resolution / 1000 with timeBin. Entries
                            // beyond the last bin are dropped.
                            int index = (int)(currentTimeMs / timeBin);
                            if (index < histogram_size)
                            {
                                result.Data[index]++;
                            }
                        }
                    }
                }
            }
            System.Diagnostics.Debug.WriteLine(string.Format("markersCount: {0}   channel1ListCount: {1}", debugCountMarker, channel1List.Count));
            Calibration.UseDetector_xCalibration = true;
            Calibration.xCalibrationLabel = "time/ns";
            Calibration.xCalibrationRangeFrom = 0;
            // The axis ends at one sync period in ns, the same value that set the bin width.
            Calibration.xCalibrationRangeTo = (1.0 / cr) * 1E+9;

            return result;
        }

        /// <summary>
        /// Returns the device's count rate for the given channel, or −1 when the call reports a
        /// nonzero code.
        /// </summary>
        public int GetCountRate(int channel)
        {
            int cr = 0;
            int retcode = wrapper.PH_GetCountRate(deviceIndex, channel, ref cr);
            if (retcode != 0) { return -1; }
            return cr;
        }
        /// <summary>
        /// Acquires one frame. The list holds that frame, or is empty when AcquireFrame returned
        /// null.
        /// </summary>
        public override List<Frame> AcquireFrames()
        {
            List<Frame> frames = new List<Frame>();
            Frame f = AcquireFrame();
            if (f != null)
                frames.Add(f);
            return frames;
        }
        public Detector()
        {
            // The settings control is created before the parameters are registered.
            // SetupAcquisition and the ExposureTimeInMilliseconds setter rely on it being present.
            SettingsControl = new SettingsControl();
            #region Parameters
            // Registers each host parameter with its label and default value. SetupAcquisition
            // later overwrites the exposure-related ones from Settings.
            AddParameter(eParameters.DataAcquisitionMode, "Acquisition Mode", eAcquisitionMode.Snap);
            AddParameter(eParameters.PropertyXPixelSize, "Pixel-Size in µm", 1d);
            AddParameter(eParameters.PropertyYPixelSize, "Pixel-Size in µm", 1d);
            AddParameter(eParameters.ExposureTimeMilliseconds, "Exposure Time in Milliseconds", 0d);
            AddParameter(eParameters.ExposureNoOfFrames, "No Of Frames", 1);
            AddParameter(eParameters.ExposureNoOfFramesDelayTimeDisplay, "Time from one to the other frame", 0d);
            AddParameter(eParameters.ExposureNoOfFramesDelayTimeDisplayUnit, "Time Unit for delay", "msec");
            AddParameter(eParameters.ExposureNoOfFramesDelayTimeMilliSeconds, "Time from one to the other frame in Milliseconds", 0.0);
            AddParameter(eParameters.ExposureNoOfAccumulations, "No Of Accumulations", 1);
            AddParameter(eParameters.ExposureAccumulationInBackground, "Accumulations in Background", false);
            AddParameter(eParameters.ExposureAccumulationsCalcAverage, "Calc average if Accumulations are used", false);
            AddParameter(eParameters.ExposureRegionOfInterests, "Region of Interests", new List<RegionDefinition>());
            AddParameter(eParameters.AcquisitionUseExternalTrigger, "The camera is triggered by an external signal", false);
            AddParameter(eParameters.DataColorMode, "Color Mode", ColorMode.Grayscale);
            AddParameter(eParameters.DataRotate, "Rotate 90°", false);
            AddParameter(eParameters.DataFlipHorizontal, "Flip Horizontal", false);
            AddParameter(eParameters.DataFlipVertical, "Flip Vertical", false);
            #endregion
        }
        public override eDetectorType DetectorType
        {
            get { return eDetectorType.CCD_Spectroscopy; }
        }
        /// <summary>
        /// Controls the polling loops. The acquisition methods set it true before polling, and
        /// Abort or a finished status sets it false.
        /// </summary>
        private bool doLoop = true;
        /// <summary>
        /// The width is the AcqStopAt bin count and the height is always 1. Assigned values are
        /// ignored.
        /// </summary>
        public override Size Size
        {
            get { return new Size((double)(Settings.AcqStopAt), 1); }
            set { }
        }
        public override double? ExposureTimeInMilliseconds
        {
            get
            {
                return Settings.ExposureTimeMilliseconds;
            }
            set
            {
                // value.Value throws InvalidOperationException when null is assigned. Otherwise
                // the settings control is re-initialized so it shows the new time.
                Settings.ExposureTimeMilliseconds = value.Value;
                SettingsControl.Init(this);
            }
        }
        public override bool Open()
        {
            // If the device is already open, true is returned without touching it.
            if (IsOpen) return IsOpen;
            int retcode;
            StringBuilder serial = new StringBuilder();
            // If opening fails, false is returned without a HandleError call. A failure in
            // Initialize is reported.
            retcode = wrapper.PH_OpenDevice(deviceIndex, serial);
            if (retcode == 0)
            {
                // Open always initializes in mode 0. InitializeDevice re-initializes with the mode
                // that matches ModeIndex.
                retcode = wrapper.PH_Initialize(deviceIndex, 0);
                if (retcode == 0)
                {
                    StringBuilder hwType = new StringBuilder();
                    StringBuilder hwPartno = new StringBuilder();
                    StringBuilder hwVersion = new StringBuilder();
                    retcode = wrapper.PH_GetHardwareInfo(deviceIndex, hwType, hwPartno, hwVersion);
                    this.Type = hwType.ToString();
                    this.SerialNumber = hwPartno.ToString();
                    // Name must be set before LoadSettings, because the settings file name is
                    // built from it.
                    this.Name = Type + ";" + SerialNumber;
                }
                else
                {
                    HandleError(retcode, "Error open device");
                    return false;
                }
            }
            else
                return false;
            LoadSettings();
            IsOpen = true;
            return IsOpen;
        }
        /// <summary>
        /// Re-initializes the device in the mode that matches ModeIndex: 0 → 0, 1 → 2, 2 → 3. Any
        /// other index falls back to 0. On success it refreshes Type, SerialNumber and Name; on
        /// failure it reports the error and shows a message box.
        /// </summary>
        public bool InitializeDevice()
        {
            int currentMode = 0;
            switch (Settings.ModeIndex)
            {
                case 0:
                    currentMode = 0;
                    break;
                case 1:
                    currentMode = 2;
                    break;
                case 2:
                    currentMode = 3;
                    break;
            }
            int retcode = wrapper.PH_Initialize(deviceIndex, currentMode);
            if (retcode == 0)
            {
                StringBuilder hwType = new StringBuilder();
                StringBuilder hwPartno = new StringBuilder();
                StringBuilder hwVersion = new StringBuilder();
                retcode = wrapper.PH_GetHardwareInfo(deviceIndex, hwType, hwPartno, hwVersion);
                this.Type = hwType.ToString();
                this.SerialNumber = hwPartno.ToString();
                this.Name = Type + ";" + SerialNumber;
                return true;
            }
            else
            {
                HandleError(retcode, "Error open device");
                System.Windows.MessageBox.Show("Error initializing device!");
                return false;
            }
        }
        /// <summary>
        /// Closes the device and marks it closed. The close call's return code is not checked, so
        /// this always returns true.
        /// </summary>
        public override bool Close()
        {
            wrapper.PH_CloseDevice(deviceIndex);
            IsOpen = false;
            return true;
        }

        /// <summary>
        /// Adds an error entry to the host UI. Code 0 adds nothing, code 1 adds only the title, and
        /// any other code also adds the wrapper's error text. Any exception thrown while reporting
        /// is swallowed.
        /// </summary>
        private void HandleError(int errcode, string title)
        {
            try
            {
                if (errcode != 0)
                {
                    if (errcode == 1)
                        Global.application.UserInterface.AddErrorMessage(title, "", "PicoHarp300");
                    else
                        Global.application.UserInterface.AddErrorMessage(title, wrapper.GetErrorString(errcode), "PicoHarp300");
                }
            }
            catch (Exception)
            {
            }
        }
        public override bool LoadSettings()
        {
            // The default file name is the assembly path with ".dll" replaced by "_<Name>.xml". A
            // non-empty SettingsFilename replaces it.
            string xmlPath = Assembly.GetExecutingAssembly().Location.Replace(".dll", "_" + Name + ".xml");
            if (!string.IsNullOrEmpty(SettingsFilename)) xmlPath = SettingsFilename;
            FileInfo fi = new FileInfo(xmlPath);
            // A settings file found at the original location is moved into the cameras settings
            // folder under the same file name. File.Move throws if a file with that name is
            // already there.
            if (File.Exists(xmlPath))
            {
                string moveTo = Global.SettingsCamerasPath + fi.Name;
                File.Move(xmlPath, moveTo);
                if (File.Exists(xmlPath)) File.Delete(xmlPath);
            }
            // From here on only the cameras settings folder is used, whatever path was chosen
            // above.
            xmlPath = Global.SettingsCamerasPath + fi.Name;

            // If no file exists, false is returned and Settings keeps its current values.
            if (File.Exists(xmlPath))
            {
                Settings = XmlSerializationHelper.Deserialize<DetectorSettings>(xmlPath);
                return true;
            }
            else return false;
        }
        /// <summary>
        /// Uses the same file name as LoadSettings but always writes into the cameras settings
        /// folder.
        /// </summary>
        public override void SaveSettings()
        {
            string xmlPath = Assembly.GetExecutingAssembly().Location.Replace(".dll", "_" + Name + ".xml");
            if (!string.IsNullOrEmpty(SettingsFilename)) xmlPath = SettingsFilename;
            FileInfo fi = new FileInfo(xmlPath);
            xmlPath = Global.SettingsCamerasPath + fi.Name;
            XmlSerializationHelper.Serialize<DetectorSettings>(xmlPath, Settings);
        }
        /// <summary>
        /// Exposes the current Settings object, so LoadSettings' replacement is seen through this
        /// property.
        /// </summary>
        public override SettingsBase SettingsBase => Settings;
        /// <summary>
        /// Builds a named group of the detector's identity, size, exposure parameters and device
        /// settings, with separate subgroups for the sync channel and channel 1.
        /// </summary>
        public override Group GetSerializableInfo()
        {
            Group item = new Group("Detector", true);
            item.AddItem("Name", Name, true);
            item.AddItem("Serialnumber", SerialNumber, true);
            item.AddItem("Detector_Size", XML.PointToString(new System.Windows.Point(Size.Width, Size.Height)), true);
            // The exposure time comes from the host parameter, which SetupAcquisition copies from
            // Settings, so it shows the last value that was set up.
            item.AddItem("Exposure_Time_(ms)", XML.DoubleToString((double)GetParameterValue(eParameters.ExposureTimeMilliseconds, 0d), false), true);
            item.AddItem("No_of_Accumulations", ((int)GetParameterValue(eParameters.ExposureNoOfAccumulations, "1")).ToString(), true);
            item.AddItem("Calc_Average", ((bool)GetParameterValue(eParameters.ExposureAccumulationsCalcAverage, "False")).ToString(), true);
            item.AddItem("No_of_Frames", ((int)GetParameterValue(eParameters.ExposureNoOfFrames, "1")).ToString(), true);

            item.AddItem("Resolution", Settings.AcqResolutionInPS.ToString() + " ps", true);
            item.AddItem("Offset", Settings.AcqOffset.ToString() + " ns", true);

            Group channel0 = item.AddGroup("Channel0/Sync", true);
            channel0.AddItem("Zero_Cross", Settings.CH0ZeroCross.ToString() + " mV", true);
            channel0.AddItem("Discriminator", Settings.CH0Discriminator.ToString() + " mV", true);
            // The divider is shown as 2^CH0DividerIndex, the same value SetupAcquisition sends to
            // the device.
            channel0.AddItem("Divider", Math.Pow(2, Settings.CH0DividerIndex).ToString(), true);
            channel0.AddItem("Offset", Settings.CH0Offset.ToString() + " ps", true);

            Group channel1 = item.AddGroup("Channel1", true);
            channel1.AddItem("Zero_Cross", Settings.CH1ZeroCross.ToString() + " mV", true);
            channel1.AddItem("Discriminator", Settings.CH1Discriminator.ToString() + " mV", true);
            return item;
        }
    }
}
