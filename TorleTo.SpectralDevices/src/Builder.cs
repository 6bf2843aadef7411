/*
 * Creates and registers the monochromator, external filter wheel and light source device objects
 * held by a DeviceManager. It uses interop wrappers for the hardware queries and factories to
 * build the objects. The command queue passed to the constructor is shared with ArcInit and the
 * three factories, and each block of direct hardware calls here runs under its CommandLock.
 * CountInstruments must run before ScanPhysicalInstruments, because it sets the loop count.
 * EnumerateLightSources must run before BuildLightSourceDevices and GenerateSourceList, because it
 * fills the serial list they index. BuildPhysicalInstruments works from the cross-process device
 * list instead, and adds template devices for entries not yet known.
 */
using System;
using System.Collections.Generic;
using TorleTo.Interop.Arc;
using TorleTo.Interop.Arc.Monochromator;
using TorleTo.SupportServices.Threading;
using CommandProcessor = TorleTo.SpectralDevices.CommandQueue;
using System.Globalization;
using System.Text;
using System.Linq;
using TorleTo.Interop.Arc.LightSourceDevice;
using TorleTo.Interop.Arc.ExternalFilterWheel;
using TorleTo.SpectralDevices.Core.Device;

namespace TorleTo.SpectralDevices
{
    /// <summary>
    /// Builder is a factory class used to create SpectralDevice's.
    /// The static factory methods and spectral device instance methods
    /// depend on CommandProcessor (once started) for synchronous execution.
    /// </summary>
    internal class Builder
    {
        #region Members

        /// <summary>
        /// Shared with ArcInit and with each factory created in init. Its CommandLock is the lock
        /// taken around the hardware calls this class makes directly.
        /// </summary>
        private CommandQueue cmdQueue;
        private Version dllVersion;
        private ArcInit ArcInitialization;
        private FilterFactory filterFactory;
        private MonochromatorFactory MonoFactory;
        private LightSourceFactory lightSourceFactory;
        
        private DeviceManager devMgr;
        /// <summary>
        /// Set only by CountInstruments and stays 0 until then, so ScanPhysicalInstruments does
        /// nothing if it is called first.
        /// </summary>
        private int numberOfInstruments;

        /// <summary>
        /// Null until EnumerateLightSources first gets a non-empty result. A position in this list
        /// is the curInst index used by GenerateSourceList and stored in the light source Tag.
        /// </summary>
        List<string> lightSourceDeviceSerials;
    
        #endregion

        #region Public Methods

        /// <summary>
        /// Holds the command lock for the whole ForceReopen call and returns its action list
        /// without running it. The lock is released before the list is returned.
        /// </summary>
        internal List<Action> ReopenFilter(FilterWheelDevice device)
        {
            List<Action> actions;
            lock (cmdQueue.CommandLock) // must synchronize on the lock that the command queue uses to ensure atomic block
            {
                actions =  device.ForceReopen();
            }
            return actions;
        }

        /// <summary>
        /// Same pattern as ReopenFilter, applied to a monochromator.
        /// </summary>
        internal List<Action> ReopenMonochrometer(MonochromatorDevice device)
        {
            List<Action> actions;
            lock (cmdQueue.CommandLock) // must synchronize on the lock that the command queue uses to ensure atomic block
            {
                actions = device.ForceReopen();
            }
            return actions;
        }
      
        #endregion
    
        #region Private Wrapper members
        /// <summary>
        /// Pre-open queries for monochromators. ScanPhysicalInstruments uses these when
        /// GetPreOpenValid is true and the ExternalFilterWheel versions on the next line otherwise.
        /// </summary>
        TorleTo.Interop.Arc.Monochromator.Information ArcInfor = new TorleTo.Interop.Arc.Monochromator.Information();
        TorleTo.Interop.Arc.ExternalFilterWheel.Information ArcExtInfor = new TorleTo.Interop.Arc.ExternalFilterWheel.Information();
        TorleTo.Interop.Arc.Monochromator.Communication ArcComm = new TorleTo.Interop.Arc.Monochromator.Communication();
        TorleTo.Interop.Arc.ExternalFilterWheel.Communication ArcExtComm = new TorleTo.Interop.Arc.ExternalFilterWheel.Communication();
        TorleTo.Interop.Arc.Utility MonoUtility = new TorleTo.Interop.Arc.Utility();
        TorleTo.Interop.Arc.DirectCommunication ArcCommDirect = new DirectCommunication();
        /// <summary>
        /// Handed to ArcInit in init, which performs the initialize call and reports the instrument
        /// count.
        /// </summary>
        TorleTo.Interop.Arc.Initialization MonoInit = new Initialization();
        TorleTo.Interop.Arc.LightSourceDevice.Communication ArcSourceCom = new TorleTo.Interop.Arc.LightSourceDevice.Communication();
        #endregion
      
        /// <summary>
        /// devMgr is assigned before init runs because init passes it to every factory.
        /// </summary>
        public Builder(ref CommandQueue cmdQueue, DeviceManager dm)
        {
            this.cmdQueue = cmdQueue;
            devMgr = dm;
            this.init();
        }
        #region internal instance methods

        /// <summary>
        /// Calling init again replaces the version object, ArcInit and all three factories with new
        /// ones bound to the same queue and device manager.
        /// </summary>
        public void init()
        {
            dllVersion = new Version(MonoUtility);

            ArcInitialization = new ArcInit(MonoInit, ref cmdQueue);

            MonoFactory = new MonochromatorFactory(ref cmdQueue,devMgr);
            filterFactory = new FilterFactory(ref cmdQueue, devMgr);
            lightSourceFactory = new LightSourceFactory(ref cmdQueue, devMgr);           
        }

        /// <summary>
        /// CountInstruments returns the number of instruments as returned by the DLL.
        /// </summary>
        /// <returns>Number of instruments</returns>
        internal int CountInstruments()
        {
            // Runs the DLL initialization again on every call and caches the count for
            // ScanPhysicalInstruments.
            ArcInitialization.ExecuteInitialize();
            numberOfInstruments = ArcInitialization.NumberOfInstruments;
            return numberOfInstruments;
        }

        /// <summary>
        /// Returns the number of serials stored. On a failed search, serials is null and 0 is
        /// returned. On a successful search with a blank result, serials stays a two-element array
        /// of nulls and 0 is returned. In both cases the stored serial list is left as it was.
        /// Example: " A1,B2 " trims to "A1,B2", splits into "A1" and "B2", and returns 2. Pieces
        /// are not trimmed, so "A1, B2" yields " B2".
        /// </summary>
        internal int EnumerateLightSources(out string[] serials)
        {
            int errCode = 0;
            int numSerials=0;
            serials = new string[2];     
            string tempString;
            if (ArcInitialization.ExecuteSearchForLightSourceDevices(ArcSourceCom, out tempString, out errCode))
            {
                
                tempString = tempString.Trim();
                if (tempString.Length > 0)
                {
                    serials = tempString.Split(',');
                    // Replaces the previous search's serials instead of appending, so indexes
                    // refer to the latest search.
                    if (lightSourceDeviceSerials == null) lightSourceDeviceSerials = new List<string>();
                    else lightSourceDeviceSerials.Clear();
                    lightSourceDeviceSerials.AddRange(serials);
                    numSerials=lightSourceDeviceSerials.Count();
                }
            }
            else serials = null; //no serial number list returned
                        
            return numSerials;
        }

        /// <summary>
        /// This method builds the light source list on each light souyrce (although has to be done in multi-query
        /// format
        /// </summary>
        /// <param name="curInst">the number of the light souce for this API, not serial number</param>
        /// <returns>List of Light Sources</returns>
        private List<LightSource> GenerateSourceList(Int32 curInst, List<Tag> tags, 
                out bool isOn, out DateTime calibrationDate)
        {
            // Holds the command lock across the whole sequence of queries so no queued command
            // runs between them. As a side effect it appends one Tag to tags (model, serial, port
            // name "USB", enum curInst), which the caller reads as the list's last element. A
            // device reporting zero sources still gets its Tag and yields an empty list.
            List <LightSource> LightSourceList = new List<LightSource>();
            int errorCode;
            lock (cmdQueue.CommandLock)
            {
                StringBuilder sb = new StringBuilder(256);
                ArcSourceCom.Get_SourceDevice_Model(lightSourceDeviceSerials[curInst], sb, out errorCode);
                tags.Add(new Tag(sb.ToString().Trim(),lightSourceDeviceSerials[curInst],"USB",curInst));
                StringBuilder sbCalDate = new StringBuilder(256);
                ArcSourceCom.Get_SourceDevice_CalibrationDate(lightSourceDeviceSerials[curInst], sbCalDate, out errorCode);
                // The calibration date arrives as six digits, two each for year, month and day,
                // with the year counted from 2000. Any other length gives DateTime.MinValue.
                // Int32.Parse throws on non-digit text, and the DateTime constructor throws on an
                // out-of-range month or day.
                if (sbCalDate.Length == 6)
                {
                    string year, month, day;
                    year = sbCalDate.ToString(0, 2);
                    month = sbCalDate.ToString(2, 2);
                    day = sbCalDate.ToString(4, 2);
                    calibrationDate = new DateTime(Int32.Parse(year, CultureInfo.InvariantCulture) + 2000, Int32.Parse(month, CultureInfo.InvariantCulture),
                        Int32.Parse(day, CultureInfo.InvariantCulture));
                }
                else calibrationDate = DateTime.MinValue;

                ArcSourceCom.IsOn(lightSourceDeviceSerials[curInst], out isOn, out errorCode);
                Int32 numSources;
                ArcSourceCom.Get_SourceDevice_SourceCount(lightSourceDeviceSerials[curInst], out numSources, out errorCode);
                // Source indexes on the device run from 0 to numSources-1.
                for (int iCnt = 0; iCnt < numSources; iCnt++)
                {
                    StringBuilder sb1 = new StringBuilder(256);
                    ArcSourceCom.Get_Source_Name(lightSourceDeviceSerials[curInst], iCnt, sb1, out errorCode);
                    int par_dataSize;
                    // The reported size allocates the spectrum buffer that Get_Source_Data fills;
                    // Get_Source_Data also writes the size back into par_dataSize.
                    ArcSourceCom.Get_Source_DataSize(lightSourceDeviceSerials[curInst], iCnt, out par_dataSize, out errorCode);
                    
                    float[] par_spectrumdata = new float[par_dataSize];
                    float par_minWavelength;
                    float par_maxWavelength;
                    double par_a;
                    double par_b;
                    double par_a2;
                    double par_b2;
                    int par_rangeMin;
                    int par_rangeMax;
                    ArcSourceCom.Get_Source_Data(lightSourceDeviceSerials[curInst], iCnt, out par_dataSize, par_spectrumdata,
                          out par_minWavelength, out par_maxWavelength, out par_a, out par_b, out par_a2, out par_b2,
                          out par_rangeMin, out par_rangeMax, out errorCode);
                    // Each entry takes the trimmed source name plus the spectrum and calibration
                    // values in the order they were received.
                    LightSourceList.Add(new LightSource(sb1.ToString().Trim(), par_spectrumdata, par_minWavelength, 
                        par_maxWavelength, par_a, par_b, par_a2, par_b2, par_rangeMin, par_rangeMax));
                }
            }
            return LightSourceList;
        }
        /// <summary>
        /// Build a list of Instrument Objects from the list of instruments initiated with CountInstruments
        /// </summary>
        internal void BuildLightSourceDevices(DeviceManager deviceManager)
        {
            List<LightSourceDevice> devicesPresent = deviceManager.LightSourceDevices;
            
            // Nothing is built if EnumerateLightSources has not produced serials.
            if (lightSourceDeviceSerials != null && lightSourceDeviceSerials.Count > 0)
            {
                int numDevices = lightSourceDeviceSerials.Count();
                List<Tag> tags = new List<Tag>();
                for (int index = 0; index < numDevices; index++)
                {
                    LightSourceDevice lightSource = deviceManager.FindDeviceBySerialNumber(lightSourceDeviceSerials[index])
                        as LightSourceDevice;
                    // Devices that are known and connected are skipped and get no Tag. This is why
                    // the tag for this pass is read from the end of the list rather than by index.
                    if (lightSource != null && lightSource.IsConnected) continue; // recheck if the source is connected
                    bool isOn;      
                    DateTime calDate;
                    // Queried for every device not currently connected, including known ones that
                    // go to the Revive branch.
                    List <LightSource> LightSources = GenerateSourceList(index, tags, out isOn, out	calDate);
                    Tag sourceTag = tags[tags.Count - 1];
                    if (lightSource == null)
                    {      

                        // The dispatcher name joins serial and port; for example, serial X with
                        // port USB gives "LightSourceDeviceX_USB".
                        SynchronizingDispatcher devThreadDispatcher = new SynchronizingDispatcher
                                         ("LightSourceDevice" + sourceTag.SerialNumber + "_" +
                                                 sourceTag.PortName);
                        List<CrossProcessDevice> crossDevices = DeviceManager.Instance().CrossProcessFileHelper.GetDevices();
                        bool inUseSomewhereElse=false;
                         // Checks the cross-process device list, so a device opened by another
                         // process is created flagged as in use there.
                         inUseSomewhereElse = CrossProcessDevice.InUseAnywhere(sourceTag.SerialNumber,crossDevices);
                        lightSource = lightSourceFactory.CreateLightSourceDevice(index, sourceTag, LightSources,
                                            calDate,isOn,devThreadDispatcher, true,false,false,
                                            inUseSomewhereElse);
                        // Subscribed so that a lost light source is removed from the manager.
                        lightSource.LightSourceDeviceLost += deviceManager.RemoveDevice;
                        lightSource.DeviceDetectedByScan = true;
                        deviceManager.AddDevice(lightSource);
                    }
                    else // the device is alreay there, revive it so it when its connected
                    {
                        deviceManager.Revive(sourceTag.SerialNumber);
                    }
                }
            }
        }
        
        internal void ScanPhysicalInstruments(DeviceManager deviceManager)
        {
            
                // Walks enumeration indexes 0 to numberOfInstruments-1, taking the command lock
                // once per index. GetPreOpenValid decides whether the index is queried as a
                // monochromator or as an external filter wheel. The port, serial and model checks
                // must all succeed, or the index is skipped.
                int iCnt, par_comPort, par_serialNum, par_modelNum;
                
                for (iCnt = 0; iCnt < numberOfInstruments; iCnt++)
                {
                    lock (cmdQueue.CommandLock)
                    {
                        StringBuilder sb = new StringBuilder();
                        int errCode;
                        bool monoPreOpenValid = ArcComm.GetPreOpenValid(iCnt, out errCode);
                        bool monoPreOpenComCheck = monoPreOpenValid ? ArcInfor.GetPreOpenCom(iCnt, out par_comPort, out errCode) : ArcExtInfor.GetPreOpenCom(iCnt, out par_comPort, out errCode);
                        bool monoPreOpenSerialCheck = monoPreOpenValid ? ArcInfor.GetPreOpenSerialNumber(iCnt, out par_serialNum, out errCode) : ArcExtInfor.GetPreOpenSerialNumber(iCnt, out par_serialNum, out errCode);
                        // For a filter wheel, the model-name query fills sb here. For a
                        // monochromator, this only checks the model number, and the name is read
                        // later.
                        bool monoPreOpenModelCheck = monoPreOpenValid ? ArcInfor.GetPreOpenModelNumber(iCnt, out par_modelNum, out errCode) : ArcExtInfor.GetPreOpenModelName(iCnt, sb, out errCode);
                        if (monoPreOpenComCheck)
                        {
                            if (monoPreOpenModelCheck)
                            {
                                if (monoPreOpenSerialCheck)
                                {
                                    // Invariant formatting makes the serial string match the
                                    // lookup key and the Tag, e.g. 12345 becomes "12345".
                                    string serial = par_serialNum.ToString(CultureInfo.InvariantCulture);
                                    // Called on the mono API only for monochromators, since the
                                    // filter branch already filled sb.
                                    if (monoPreOpenValid) ArcInfor.GetPreOpenModelName(iCnt, sb, out errCode);
                                    var device
                                        = deviceManager.FindDeviceBySerialNumber(serial);
                                    // An unknown serial gets its own dispatcher and a new device
                                    // from the matching factory.
                                    if (device == null)
                                    {
                                        Tag tag = new Tag(sb.ToString(), serial, par_comPort.ToString(CultureInfo.InvariantCulture), iCnt);
                                        if (monoPreOpenValid)
                                        {
                                            SynchronizingDispatcher monoThreadDispatcher =
                                                new SynchronizingDispatcher("Mono" + serial + "_" + par_comPort.ToString(CultureInfo.InvariantCulture));
                                            device = MonoFactory.CreateMonochromatorDevice(tag, monoThreadDispatcher, false);
                                        }
                                        else
                                        {
                                            SynchronizingDispatcher filterThreadDispatcher =
                                               new SynchronizingDispatcher("Filter" + par_serialNum.ToString(CultureInfo.InvariantCulture) + "_" + par_comPort.ToString(CultureInfo.InvariantCulture));
                                            device = filterFactory.CreateFilter(0, tag, filterThreadDispatcher, true, false, false);
      
                                        }
                                        // Devices found by this scan are marked connected straight
                                        // away.
                                        device.DeviceDetectedByScan = true;
                                        device.IsConnected = true;
                                        deviceManager.AddDevice(device);
                                    }
                                    else
                                    {
                                        // The enumeration index and port can differ between scans,
                                        // so the known device's tag is refreshed first.
                                        device.tag.MonoEnum = iCnt;
                                        device.tag.PortName = par_comPort.ToString(CultureInfo.InvariantCulture);
                                        // Only a device that is neither connected nor open in
                                        // another process is probed. A successful serial open
                                        // shows it is reachable; the port that OpenSerial wrote
                                        // into par_comPort is closed at once, and a status change
                                        // is reported through the manager. int.Parse throws if the
                                        // stored serial is not numeric.
                                        if (!device.IsConnected && !device.IsOpenElsewhere &&
                                            ArcComm.OpenSerial(int.Parse(device.SerialNumber, CultureInfo.InvariantCulture), out par_comPort,out par_modelNum,out errCode))
                                        {
                                            ArcComm.Close(par_comPort, out errCode);
                                            deviceManager.DeviceStatusChangeHandler(new CrossProcessDevice(device.tag, device.IsOpen, true));
                                        }

                                    }

                                }
                            }
                        }
                    }
                }
        }
        /// <summary>
        /// From the last list of instruments taken composed of Power GetRefDoubles, Create the correct physical instrument
        /// and load it into the spectral Device Manager.  Note that the Old Mono Instrument List is not cleared, this must
        /// be done by the calling code
        /// </summary>
        /// <param name="deviceManager">Device Manager to load the instruments into</param>
        /// <returns>True of the list of Instruments was cleared, False otherwise</returns>
        internal bool BuildPhysicalInstruments(DeviceManager deviceManager)
        {

            // Works only from the cross-process device list, not from hardware queries, so no
            // command lock is taken here.
            List<CrossProcessDevice> crossProcFileMono = DeviceManager.Instance().CrossProcessFileHelper.GetDevices();
            SynchronizingDispatcher threadDispatcher;
            foreach (CrossProcessDevice cpDev in crossProcFileMono)
            {
                // Classification order matters. A model name starting with "ARC-Filter"
                // (case-sensitive) is a filter wheel. Otherwise, a name containing "source" in any
                // case is a light source. Otherwise, a name not starting with "ls" in any case is
                // a monochromator, and the remaining names are skipped. Example: "LS-Source" goes
                // to the light-source branch, and "LS-1" is skipped.
                if (cpDev.Tag.ModelName.StartsWith("ARC-Filter"))
                {
                    var device
                        = (FilterWheelDevice)deviceManager.FindDeviceBySerialNumber(cpDev.Tag.SerialNumber);
                    if (device  == null)
                    {
                        threadDispatcher =
                            new SynchronizingDispatcher("Filter" + cpDev.Tag.SerialNumber + "_" + cpDev.Tag.PortName);
                        device = filterFactory.CreateFilterTemplate(0, cpDev.Tag,threadDispatcher);
                        // Template devices take their in-use state from the cross-process entry
                        // rather than from a hardware probe.
                        device.IsOpenElsewhere = cpDev.InUse;
                        deviceManager.AddDevice(device);
                    }
                    else // must be lost and removed, so bring it back in the off state
                    {
                        deviceManager.DeviceStatusChangeHandler(cpDev);
                    }
                }
                else if (cpDev.Tag.ModelName.ToLower().Contains("source"))
                {
                    var device
                    = (LightSourceDevice)deviceManager.FindDeviceBySerialNumber(cpDev.Tag.SerialNumber);
                    if (device == null)
                    {
                        threadDispatcher =
                            new SynchronizingDispatcher("LightSourceDevice" + cpDev.Tag.SerialNumber + "_" + cpDev.Tag.PortName);
                        device = lightSourceFactory.CreateLightSourceDeviceTemplate(cpDev.Tag, threadDispatcher);
                        device.IsOpenElsewhere = cpDev.InUse;
                        device.DeviceDetectedByScan = false;
                        deviceManager.AddDevice(device);

                          // The lost-device handler is attached after AddDevice here, whereas
                          // BuildLightSourceDevices attaches it before.
                          device.LightSourceDeviceLost += deviceManager.RemoveDevice;
                    }
                    else // must be lost and removed , so bring it back in the off state
                    {
                        deviceManager.DeviceStatusChangeHandler(cpDev);
                    }
                }
                else if (! cpDev.Tag.ModelName.ToLower().StartsWith("ls"))
                {
                    var device
                    = (MonochromatorDevice)deviceManager.FindDeviceBySerialNumber(cpDev.Tag.SerialNumber);
                    if (device == null)
                    {
                        threadDispatcher =
                            new SynchronizingDispatcher("Mono" + cpDev.Tag.SerialNumber + "_" + cpDev.Tag.PortName);
                        // Passes true for the last argument, where ScanPhysicalInstruments passes
                        // false.
                        device = MonoFactory.CreateMonochromatorDevice(cpDev.Tag, threadDispatcher, true);
                        device.IsOpenElsewhere = cpDev.InUse;
                        device.DeviceDetectedByScan = false;
                        deviceManager.AddDevice(device);
                    }
                    else // must be lost and removed, so bring it back in the off state
                    {
                        deviceManager.DeviceStatusChangeHandler(cpDev);
                    }
                }
            }
           
            // Returns false on every path, so the result does not show whether anything was added.
            return false;
        }

        #endregion
    } 
}
