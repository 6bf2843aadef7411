/*
 * Builds and refreshes the object model of a serially attached monochromator through the Arc
 * interop wrappers. BuildMonochromator opens the instrument by serial number while holding the
 * command queue's lock. It then reads identity and geometry values and builds the turret and
 * grating, slit, filter wheel, center wavelength and shutter components, in that order.
 * RefreshDevice later re-reads the hardware state, writes changed values into the existing
 * components and returns deferred notifications. The ActiveTurret field is shared state:
 * GetActiveTurret writes it, and both grating-turret construction and refresh read it. Any interop
 * failure goes through handleError, which logs and throws.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System;
using TorleTo.SupportServices.Logging;
using TorleTo.SupportServices.Threading;

namespace TorleTo.SpectralDevices
{
    internal class MonochromatorFactory
    {
        /// <summary>
        /// Taken from the command queue's CommandLock, so opening the device here is serialized
        /// with commands the queue sends through the same lock.
        /// </summary>
        private volatile object QueueLock;
        private CommandQueue cmdQueue;
        /// <summary>
        /// Mono and MonoInfor hold the device and information objects made by the most recent
        /// CreateMonochromatorDevice call.
        /// </summary>
        private MonochromatorDevice Mono;
        private MonochromatorInformation MonoInfor;
        TorleTo.Interop.Arc.Monochromator.Information ArcInfor = new TorleTo.Interop.Arc.Monochromator.Information();
        TorleTo.Interop.Arc.Monochromator.Communication ArcComm = new TorleTo.Interop.Arc.Monochromator.Communication();
        TorleTo.Interop.Arc.Utility MonoUtility = new TorleTo.Interop.Arc.Utility();
        TorleTo.Interop.Arc.Monochromator.Grating MonoGrating = new TorleTo.Interop.Arc.Monochromator.Grating();
        TorleTo.Interop.Arc.Monochromator.AdvancedGrating MonoAdvGrating = new TorleTo.Interop.Arc.Monochromator.AdvancedGrating();
        TorleTo.Interop.Arc.Monochromator.Slit MonoSlit = new TorleTo.Interop.Arc.Monochromator.Slit();
        TorleTo.Interop.Arc.Monochromator.Filter MonoFilter = new TorleTo.Interop.Arc.Monochromator.Filter();
        TorleTo.Interop.Arc.Monochromator.Shutter MonoShutter = new TorleTo.Interop.Arc.Monochromator.Shutter();
        TorleTo.Interop.Arc.Monochromator.Wavelength Wavelength = new TorleTo.Interop.Arc.Monochromator.Wavelength();

        private DeviceManager devMgr;
        /// <summary>
        /// Filled only by GetActiveTurret. CreateGratingAndTurrets reads it to choose the turret
        /// that gets the activators, and RefreshDevice reads it to find the installed turret.
        /// </summary>
        int ActiveTurret;
        TorleTo.Interop.Arc.Monochromator.DiverterMirror ApiMirror = new TorleTo.Interop.Arc.Monochromator.DiverterMirror();

        /// <summary>
        /// Stores the shared queue, its lock and the device manager. Every component built later
        /// receives this same queue.
        /// </summary>
        public MonochromatorFactory(ref CommandQueue cmdQueue, DeviceManager dm) 
        {
            this.cmdQueue = cmdQueue;
            QueueLock = cmdQueue.CommandLock;
            devMgr = dm;
        }

        public MonochromatorDevice CreateMonochromatorDevice(
            Tag tag,
            TorleTo.SupportServices.Threading.SynchronizingDispatcher threadDispatcher,
            bool isTemplate)
        {
            // Each call replaces the stored Mono and MonoInfor with new objects built from the
            // tag.
            MonoInfor = new MonochromatorInformation(tag);
            // The ternaries resolve to fixed flags: a non-template device gets true, false, false
            // and a template gets false, false, true.
            Mono = new MonochromatorDevice(MonoInfor, cmdQueue, threadDispatcher, isTemplate ? false : true, isTemplate ? false : false, isTemplate ? true : false, devMgr);
            return Mono;
        }

        /// <summary>
        /// Hardware is only touched when the tag's serial number parses as an integer and the
        /// device is not already open. A serial of "abc" or an open device returns with no effect
        /// and no error.
        /// </summary>
        public void BuildMonochromator(MonochromatorDevice monoDev,
            TorleTo.SupportServices.Threading.SynchronizingDispatcher threadDispatcher)
        {
            int errCode, sn, ret;
            int monoEnum = 0;
            if (!int.TryParse(monoDev.tag.SerialNumber, out sn))
                return;
            if (monoDev.IsOpen)
            { return; }
            // A device not yet found by a scan triggers a device manager scan before the serial
            // open is attempted.
            if (!monoDev.DeviceDetectedByScan)
            { devMgr.ScanForDevices();}
            // The lock stays held for the whole build, so the open, the reads and every component
            // constructor run while queue commands are held off. The lock is released even when
            // handleError throws.
            lock (QueueLock)
            {
                if (!ArcComm.OpenSerial(sn, out monoEnum, out ret, out errCode))
                {
                    // Only error code 1009 gets one retry of the open. Any other failure, or a
                    // failed retry, is thrown through handleError.
                    if (errCode == 1009)
                    {
                        if (!ArcComm.OpenSerial(sn, out monoEnum, out ret, out errCode))
                        { handleError(errCode); }
                    }
                    else
                    { handleError(errCode); }
                }
                // The handle returned by the open is copied to both the device and its tag. All
                // later calls, including RefreshDevice, address the instrument through
                // tag.MonoEnum.
                monoDev.monoEnum = monoEnum;
                monoDev.tag.MonoEnum = monoEnum;
                monoDev.IsConnected = true;
                monoDev.IsOpen = true;
                monoDev.DeviceDetectedByScan = true;
                try
                {
                if (ArcComm.ValidEnum(monoEnum, out errCode))
                {
                    GetMonoModelName(monoEnum, monoDev);
                    GetMonoPort(monoEnum, monoDev);
                    GetMonoFocalLength(monoEnum, monoDev);
                    GetHalfAngle(monoEnum, monoDev);
                    GetDetectorAngle(monoEnum, monoDev);
                    // GetActiveTurret must run before CreateGratingAndTurrets, because it fills
                    // the ActiveTurret field that the turret loop compares against.
                    GetActiveTurret(monoEnum, monoDev);
                }
                else
                { handleError(errCode); }
                // The grating activator must exist before CreateCenterWaveLength runs, because
                // that method subscribes to mono.Grating.PropertyChanged.
                CreateGratingAndTurrets(monoDev, monoEnum, threadDispatcher);
                CreateSlits(monoDev, monoEnum, threadDispatcher);
                CreateFilters(monoDev, monoEnum, threadDispatcher);
                CreateCenterWaveLength(monoDev, monoEnum, threadDispatcher);
                CreateShutter(monoDev, monoEnum, threadDispatcher);
                }
                catch
                {
                    ArcComm.Close(monoEnum, out errCode);
                    monoDev.IsOpen = false;
                    throw;
                }
            }
        }

        /// <summary>
        /// Polls each hardware setting and compares it with the value stored in the matching
        /// component. A changed value is written with SetActionValueDirectly, and its notification
        /// is queued as an Action instead of being raised here. Reading and interop failures throw
        /// through handleError.
        /// </summary>
        internal List<Action> RefreshDevice(MonochromatorDevice monoDev)
        {
            int errCode;
            // use this to accumulate actions, and then run then after wee exit the locks
            List<Action> actionList = new List<Action>();
            // Get Active Turret
            if (GetActiveTurret(monoDev.tag.MonoEnum, monoDev))
            {
                Turret currentTurret = monoDev.AvailableTurrets.Single(s => s.TurretEnum == ActiveTurret);
                if (currentTurret != monoDev.InstalledTurret.ActionValue)
                {
                    monoDev.InstalledTurret.SetActionValueDirectly(currentTurret);
                    actionList.Add(() => { monoDev.NotifyTurretChange(this, EventArgs.Empty); });
                }
            }

            // Get Initial Grating
            int NewGrating;
            if (GetInitialGrating(monoDev.tag.MonoEnum, out NewGrating))
            {
                // CreateGrating returns a new object, so the matching instance already in the
                // installed turret is found by comparing blaze, density and grating number. Single
                // throws when that turret holds no such grating.
                Grating tempGrating = CreateGrating(monoDev.tag.MonoEnum, NewGrating);
                Grating currentGrating = monoDev.InstalledTurret.ActionValue.AvailableGratings
                    .Single(s =>s.Infor.Blaze == tempGrating.Infor.Blaze
                        && s.Infor.Density == tempGrating.Infor.Density
                        && s.Infor.GratingEnum == tempGrating.Infor.GratingEnum
                        );
                if (currentGrating != monoDev.Grating.ActionValue)
                {
                    monoDev.Grating.SetActionValueDirectly(currentGrating);
                    actionList.Add(() => { monoDev.NotifyGratingChange(this, EventArgs.Empty); });
                }
            }

            // Get Center wave Length
            double currentCenterWave = 0;
            if (Wavelength.GetWavelengthNanometers(monoDev.tag.MonoEnum, out currentCenterWave, out errCode))
            {
                double maxCenterWave, minCenterWave;
                // The limits are read on every refresh, even when the wavelength has not changed,
                // so a failed limit read throws here either way.
                if (!Wavelength.GetWavelengthCutoffNanometers(monoDev.tag.MonoEnum, out maxCenterWave, out errCode))
                { handleError(errCode); }
                if (!Wavelength.GetWavelengthMinNanometers(monoDev.tag.MonoEnum, out minCenterWave, out errCode))
                { handleError(errCode); }
                // Clamping is applied only when the reading differs from the stored value. For
                // example, with limits 0 and 1200 nm, a reading of 1250 is stored and reported as
                // 1200.
                if (currentCenterWave != monoDev.CenterWavelength.ActionValue)
                {
                    if (currentCenterWave > maxCenterWave)
                    { currentCenterWave = maxCenterWave; }
                    if (currentCenterWave < minCenterWave)
                    { currentCenterWave = minCenterWave; }
                    monoDev.CenterWavelength.SetActionValueDirectly(currentCenterWave);
                    // The closure captures currentCenterWave after clamping, so both the requested
                    // and measured wavelength notifications carry the clamped value.
                    actionList.Add(() =>
                    {
                        monoDev.NotifyCenterWavelengthChanged(this, new PropertyChangedEventArgs<double>(currentCenterWave));
                        monoDev.NotifyMeasuredCenterWavelengthChanged(this, new PropertyChangedEventArgs<double>(currentCenterWave));
                    });
                }
            }
            else
            {
                handleError(errCode);
            }

            // Read the active Entrance slit
            OpticalPortLocation entranceLocation;
            // The entrance side is read from the diverter mirror at index 1. When the reported
            // location differs, the port with that location is taken from EntranceSlitList, and
            // Single throws if none matches.
            if (ApiMirror.GetDiverterPosition(monoDev.tag.MonoEnum, 1, out entranceLocation, out errCode))
            {
                if (entranceLocation != monoDev.EntrancePort.ActionValue.Location)
                {
                    OpticalPort entrancePort =
                        monoDev.EntranceSlitList.Single(s => s.Location == entranceLocation);
                    monoDev.EntrancePort.SetActionValueDirectly(entrancePort);
                    actionList.Add(() =>
                    {
                        monoDev.NotifyEntranceSlitChange(this, new PropertyChangedEventArgs<OpticalPort>(entrancePort));
                    });
                }
            }
            else
            { handleError(errCode); }

            // entrance motorized slits
            foreach(var opticalPort in monoDev.EntranceSlitList)
            {
                // Only motorized slits have a width to poll; manual ports fail the as-cast and are
                // skipped.
                MotorizedSlit currentSlit = opticalPort as MotorizedSlit;
                if(currentSlit != null)
                {
                    int currentWidth;
                    if(!MonoSlit.GetWidth(monoDev.tag.MonoEnum, opticalPort.Infor.Location,out currentWidth, out errCode))
                    { handleError(errCode); }
                    if(currentSlit.Width.ActionValue != currentWidth)
                    {
                        currentSlit.Width.SetActionValueDirectly(currentWidth);
                        // currentSlit is declared inside the loop body, so each queued action
                        // notifies the slit from its own iteration.
                        actionList.Add(() =>
                        {
                            currentSlit.NotifySlitWidthChange(this, EventArgs.Empty);
                        });
                    }
                }
            }

            // Read the active exit slit
            OpticalPortLocation exitLocation;
            // The exit side comes from the slit API rather than the diverter mirror. It uses the
            // same match-by-location rule against ExitSlitList.
            if (MonoSlit.GetExitSlit(monoDev.tag.MonoEnum,out exitLocation, out errCode))
            {
                if (exitLocation != monoDev.ExitPort.ActionValue.Location)
                {
                    OpticalPort exitPort =
                        monoDev.ExitSlitList.Single(s => s.Location == exitLocation);
                    monoDev.ExitPort.SetActionValueDirectly(exitPort);
                    actionList.Add(() =>
                    {
                        monoDev.NotifyExitSlitChange(this, new PropertyChangedEventArgs<OpticalPort>(exitPort));
                    });
                }
            }
            else
            { handleError(errCode); }

            // exit motorized slits
            foreach (var opticalPort in monoDev.ExitSlitList)
            {
                MotorizedSlit currentSlit = opticalPort as MotorizedSlit;
                if (currentSlit != null)
                {
                    int currentWidth;
                    if (!MonoSlit.GetWidth(monoDev.tag.MonoEnum, opticalPort.Infor.Location, out currentWidth, out errCode))
                    { handleError(errCode); }
                    if (currentSlit.Width.ActionValue != currentWidth)
                    {
                        currentSlit.Width.SetActionValueDirectly(currentWidth);
                        actionList.Add(() =>
                        {
                            currentSlit.NotifySlitWidthChange(this, EventArgs.Empty);
                        });
                    }
                }
            }

            // filter wheel
            if (MonoFilter.GetPresent(monoDev.tag.MonoEnum,out errCode))
            {
                int currentPosition;
                if(MonoFilter.GetPosition(monoDev.tag.MonoEnum,out currentPosition,out errCode))
                {
                    if(currentPosition != monoDev.FilterWheel.FilterNumber.ActionValue)
                    {
                        monoDev.FilterWheel.FilterNumber.SetActionValueDirectly(currentPosition);
                        actionList.Add(() =>
                        {
                            monoDev.FilterWheel.NotifyPositionChange(this, EventArgs.Empty);
                        });
                    }
                }
                else
                { handleError(errCode); }
            }

            // Get Shutter state
            bool currentShutter;
            // The shutter is polled only when GetValid succeeds. The error code from GetOpen is
            // not examined here, unlike in CreateShutter.
            if (MonoShutter.GetValid(monoDev.tag.MonoEnum, out errCode))
            {
                currentShutter = MonoShutter.GetOpen(monoDev.tag.MonoEnum, out errCode);
                if(currentShutter != monoDev.Shutter.IsOpen.ActionValue)
                {
                    monoDev.Shutter.IsOpen.SetActionValueDirectly(currentShutter);
                    actionList.Add(() =>
                    {
                        monoDev.Shutter.NotifyOpenChange(this, EventArgs.Empty);
                    });
                }
            }

            // Empty when nothing changed. Each entry raises one change notification when the
            // caller runs it.
            return actionList;
        }

        /// <summary>
        /// Builds a shutter component only when the API reports one. Without one, the device's
        /// shutter is never set by this method.
        /// </summary>
        public void CreateShutter(MonochromatorDevice mono, int monoEnum,TorleTo.SupportServices.Threading.SynchronizingDispatcher threadDispatcher)
        {
            int errCode;
            bool open = false;
            Shutter TempShutter = null;

            if (MonoShutter.GetValid(monoEnum, out errCode))
            {
                // A true result with a nonzero code is still treated as a failure and thrown.
                if (errCode != 0) { handleError(errCode); }

                open = MonoShutter.GetOpen(monoEnum, out errCode);
                if (errCode != 0) { handleError(errCode); }

                TempShutter = new Shutter(ref cmdQueue, mono.tag, open, threadDispatcher);
                mono.SetShutter(TempShutter);
            }

        }

        /// <summary>
        /// Returns quietly when no wheel is present. Otherwise it reads the wheel's minimum,
        /// maximum and current positions, and any failed read throws.
        /// </summary>
        public void CreateFilters(MonochromatorDevice mono, int monoEnum, TorleTo.SupportServices.Threading.SynchronizingDispatcher threadDispatcher)
        {
            int errCode;
            if (!MonoFilter.GetPresent(monoEnum, out errCode))
            { return; }
            int minPosition;
            if (!MonoFilter.GetMinPosition(monoEnum, out minPosition, out errCode))
            { handleError(errCode); }
            int maxPosition;
            if (!MonoFilter.GetMaxPosition(monoEnum, out maxPosition, out errCode))
            { handleError(errCode); }
            int currPosition;
            if (!MonoFilter.GetPosition(monoEnum, out currPosition, out errCode))
            { handleError(errCode); }
            // The wheel gets its own Tag built from three empty strings and the device handle,
            // rather than the monochromator's tag.
            Tag newTag = new Tag(String.Empty, String.Empty,String.Empty,  monoEnum);
            FilterInfor filterInfor = new FilterInfor(maxPosition, minPosition, currPosition, newTag);

            FilterWheelComponent filterDevice = new FilterWheelComponent(filterInfor, ref cmdQueue, threadDispatcher, true, false, this.devMgr);
            mono.SetFilterWheel(filterDevice);
        }

        /// <summary>
        /// Walks the four port locations in a fixed order: front entrance, side entrance, front
        /// exit, side exit. It creates a component for each one that is not open space, adds it to
        /// the device's entrance or exit list unless an equal entry is already there, and installs
        /// an activator for the port currently in use on each side.
        /// </summary>
        public void CreateSlits(MonochromatorDevice mono, int monoEnum,TorleTo.SupportServices.Threading.SynchronizingDispatcher threadDispatcher)
        {
            bool isMotorized = false;
            OpticalPortLocation portLocation, exitPortLocation;
            int errCode, width = 0;
            OpticalPortType portType;
            OpticalPortShutterType? portShutterType;
            OpticalPort manualMonoSlit = null;
            MotorizedSlit MotorizedMonoSlit = null;
            SlitInfor tempMonoSlit;
            System.Text.StringBuilder portDescription = new System.Text.StringBuilder();
            System.Text.StringBuilder diverterDescription = new System.Text.StringBuilder();
            // The current entrance location, read from diverter index 1, and the current exit
            // location are read once before the loop. They decide which port receives the
            // activator.
            ApiMirror.GetDiverterPosition(monoEnum, 1, out portLocation, out errCode);
            ApiMirror.GetDiverterPositionDescription(monoEnum, 1, diverterDescription, out errCode);
            MonoSlit.GetExitSlit(monoEnum, out exitPortLocation, out errCode);
            List<OpticalPortLocation> ports = new List<OpticalPortLocation>();
            ports.Add(OpticalPortLocation.FrontEntrance);
            ports.Add(OpticalPortLocation.SideEntrance);
            ports.Add(OpticalPortLocation.FrontExit);
            ports.Add(OpticalPortLocation.SideExit);
            foreach (OpticalPortLocation tempPortLoc in ports)
            {
                if (!MonoSlit.GetDescription(tempPortLoc, portDescription, out errCode))
                { handleError(errCode); }
                if (!MonoSlit.GetType(monoEnum, tempPortLoc, out portType, out errCode))
                { handleError(errCode); }
                if (!MonoSlit.GetShutterType(monoEnum, tempPortLoc, out portShutterType, out errCode))
                { handleError(errCode); }
                // Open-space locations produce no port object, no list entry and no activator.
                if (portType != OpticalPortType.OpenSpace)
                {
                    tempMonoSlit = new SlitInfor(tempPortLoc, portDescription.ToString(), portType, mono.tag, portShutterType);
                    // A continuously motorized slit becomes a MotorizedSlit with its current width
                    // read from the hardware. manualMonoSlit points to the same object, so the
                    // code after this branch can use it for either kind.
                    if (OpticalPortType.ContinuouslyMotorizedSlit == portType)
                    {
                        isMotorized = true;
                        if (!MonoSlit.GetWidth(monoEnum, tempPortLoc, out width, out errCode))
                        { handleError(errCode); }
                        MotorizedMonoSlit = new MotorizedSlit(ref cmdQueue, width, threadDispatcher, tempMonoSlit);
                        manualMonoSlit = MotorizedMonoSlit;
                    }
                    else
                    {
                        isMotorized = false;
                        manualMonoSlit = new OpticalPort(tempMonoSlit, threadDispatcher);
                    }

                    // Found stops duplicates when the device is rebuilt. An entry whose Infor
                    // compares equal is kept, and for motorized slits only its width is reset to
                    // the new reading.
                    bool Found = false;
                    if (tempPortLoc == OpticalPortLocation.SideEntrance || tempPortLoc == OpticalPortLocation.FrontEntrance)
                    {
                        if (isMotorized)
                        {
                            foreach (OpticalPort p in mono.EntranceSlitList)
                            {
                                if (p.Infor.Compare(MotorizedMonoSlit.Infor) == true)
                                {
                                    ((MotorizedSlit)p).ResetWidth(width);
                                    Found = true;
                                    break;
                                }
                            }
                            if (!Found)
                            { mono.addEntranceSlitToList(MotorizedMonoSlit); }
                        }
                        else
                        {
                            foreach (OpticalPort p in mono.EntranceSlitList)
                            {
                                if (p.Infor.Compare(manualMonoSlit.Infor) == true)
                                { Found = true; break; }
                            }
                            if (!Found)
                            { mono.addEntranceSlitToList(manualMonoSlit); }
                        }
                        // The activator receives the port built in this iteration. Its change
                        // event is forwarded to the device's entrance-slit notification.
                        if (portLocation == tempPortLoc)
                        {
                            EntranceSlitActivator TempEntranceSlitActivator = new EntranceSlitActivator(ref cmdQueue, mono.tag, manualMonoSlit, mono.AvailableEntrancePorts, threadDispatcher);
                            TempEntranceSlitActivator.EntranceSlitChange += new EventHandler<PropertyChangedEventArgs<OpticalPort>>(mono.NotifyEntranceSlitChange);
                            mono.SetEntranceSlitActivator(TempEntranceSlitActivator);
                        }
                    }
                    else
                    {
                        if (isMotorized)
                        {
                            foreach (OpticalPort p in mono.ExitSlitList)
                            {
                                if (p.Infor.Compare(MotorizedMonoSlit.Infor) == true)
                                {
                                    ((MotorizedSlit)p).ResetWidth(width);
                                    Found = true;
                                    break;
                                }
                            }
                            if (!Found)
                            { mono.addExitSlitToList(MotorizedMonoSlit); }
                        }
                        else
                        {
                            foreach (OpticalPort p in mono.ExitSlitList)
                            {
                                if (p.Infor.Compare(manualMonoSlit.Infor) == true)
                                { Found = true; break; }
                            }
                            if (!Found)
                            { mono.addExitSlitToList(manualMonoSlit); }
                        }
                        // Only the exit location reported by GetExitSlit gets an exit activator.
                        // If no port matches that location, no activator is set.
                        if (exitPortLocation == tempPortLoc)
                        {
                            ExitSlitActivator TempExitSlitActivator = new ExitSlitActivator(ref cmdQueue, mono.tag, manualMonoSlit, mono.AvailableExitPorts, threadDispatcher);
                            TempExitSlitActivator.ExitSlitChange += new EventHandler<PropertyChangedEventArgs<OpticalPort>>(mono.NotifyExitSlitChange);
                            mono.SetExitSlitActivator(TempExitSlitActivator);
                        }

                    }

                }
            }
        }

        /// <summary>
        /// Gratings are numbered globally from 1 and dealt out in order to turrets numbered from 1,
        /// up to gratingsPerTurret each. For example, 2 turrets, 6 gratings and 3 per turret give
        /// turret 1 gratings 1, 2 and 3, and turret 2 gratings 4, 5 and 6. With 4 gratings instead,
        /// turret 2 holds only grating 4, because curGrating 5 exceeds maxGratings and the inner
        /// loop is skipped.
        /// </summary>
        private void CreateGratingAndTurrets (MonochromatorDevice monoDev, int monoEnum,TorleTo.SupportServices.Threading.SynchronizingDispatcher threadDispatcher)
        {
            int curGrating = 1; // grating loop counter start with 1 for first grating
            int maxTurrets, maxGratings, gratingsPerTurret, initGrating;
            Turret tempTurret=null;
            // Get Number of Turrets and put them in a many to one container. 1 - many  
            GetNumOfTurrets(monoEnum, out maxTurrets);
            GetNumOfGratings(monoEnum, out maxGratings);
            Grating tempGrating,initGratingObj;

            GetNumOfGratingsToTurret(monoEnum, out gratingsPerTurret);
            GetInitialGrating(monoEnum, out initGrating);
            // An active turret number above the reported turret count throws an ArgumentException
            // with no message, before the turret list is cleared.
            if (ActiveTurret > maxTurrets)
            {
                System.ArgumentException argEx = new System.ArgumentException();
                throw argEx;
            }
            // The list is cleared first, so repeated builds replace the turrets instead of
            // appending to them.
            monoDev.clearTurretList();
            // The initial grating is built once and reused in the loops, so the grating activator
            // and the turret list share the same instance.
            initGratingObj = CreateGrating(monoEnum, initGrating); // create the initial grating here so we only do this one time
            for (int i = 1; i <= maxTurrets; i++)
            {
                // For turret 1,... create n number of gratings
                if (curGrating != initGrating)
                { tempGrating = CreateGrating(monoEnum, curGrating); }
                else
                { tempGrating = initGratingObj; }
                // Create our first Turret
                tempTurret = new Turret(i, threadDispatcher);

                // The turret activator is built before the grating activator, which subscribes to
                // mono.InstalledTurret. The activator is built with the turret's current grating,
                // not the turret's first grating.
                if (ActiveTurret == i)
                {
                    BuildTurretActivator(monoDev, ref cmdQueue, monoEnum, tempTurret, threadDispatcher);

                    //add initial grating rather than first grating so turret with user defined intiail state can be displayed properly
                    // Create the grating activator and put it in mono device
                    BuildGratingActivator(monoDev, ref cmdQueue, monoEnum, initGratingObj, tempTurret, threadDispatcher);
                }
                // Add grating to turret 1
                tempTurret.addGratingToList(tempGrating);

                // Add turret to mono
                monoDev.addTurretToList(tempTurret);

                // Get other Gratings and put them in the same turret. many - many
                curGrating++;
                if (curGrating <= maxGratings)
                {
                    // j starts at 2 because the turret's first grating was added above. The break
                    // at 492 stops once the last grating number has been added, so a turret never
                    // receives a number beyond maxGratings.
                    for (int j = 2; j <= gratingsPerTurret; j++)
                    {
                        // for turret 1, ..., grating 1 to n
                        if (curGrating != initGrating)
                        { tempGrating = CreateGrating(monoEnum, curGrating); }
                        else
                        { tempGrating = initGratingObj; }
                        // Add grating to turret 1
                        tempTurret.addGratingToList(tempGrating);
                        if (curGrating >= maxGratings) { break; }
                        curGrating++;
                    }
                }
           }

        }
        /// <summary>
        /// Asks the interop layer for the wavelength cutoff implied by a grating density. Any
        /// nonzero error code becomes an InvalidOperationException instead of going through
        /// handleError.
        /// </summary>
        private double MaxCenterWave(int monoEnum, double gratingDensity)
        {
            // A new Wavelength wrapper is created for each call instead of using the Wavelength
            // field.
            TorleTo.Interop.Arc.Monochromator.Wavelength wavelengthApi = new TorleTo.Interop.Arc.Monochromator.Wavelength();
            double cutOffWavelengthNM = 0.0;
            int errCode;

            wavelengthApi.GetWavelengthCutoffNanometersFromDensity(monoEnum,gratingDensity, out cutOffWavelengthNM, out errCode);
            if (errCode != 0)
            {
                throw new System.InvalidOperationException("Resetting the spectrometer had an error!");
            }
            return cutOffWavelengthNM;
        }

        /// <summary>
        /// Builds a grating from three hardware reads: density, blaze text and the density-based
        /// cutoff. So every call, including each one from RefreshDevice, makes several interop
        /// calls.
        /// </summary>
        internal Grating CreateGrating(int monoEnum, int GratingCnt)
        {
            int Density;
            GetGratingDensity(monoEnum, GratingCnt, out Density);

            System.Text.StringBuilder Blaze = new System.Text.StringBuilder();
            GetGratingBlaze(monoEnum, GratingCnt, Blaze);

            GratingInfor tempGratingInfor = new GratingInfor(Blaze.ToString(), Density, GratingCnt, MaxCenterWave(monoEnum, Density));
            return new Grating(tempGratingInfor);
        }

        /// <summary>
        /// Wires the grating activator both ways. Grating changes notify the device, and
        /// installed-turret changes are passed to the activator's handler.
        /// </summary>
        private void BuildGratingActivator(MonochromatorDevice mono, ref CommandQueue cmdQueue, int monoEnum, Grating GratingObj,Turret TurretObj,TorleTo.SupportServices.Threading.SynchronizingDispatcher threadDispatcher)
        {
            GratingActivator TempGratingActivator = new GratingActivator(ref cmdQueue, mono.tag, GratingObj, TurretObj, threadDispatcher);
            TempGratingActivator.Grating.PropertyChanged += new EventHandler<EventArgs>(mono.NotifyGratingChange);
            // Reads mono.InstalledTurret, which is why BuildTurretActivator is called before this
            // method.
            mono.InstalledTurret.PropertyChanged += new EventHandler<EventArgs>(TempGratingActivator.TurretPropertyChangedHandler);
            mono.SetGratingActivator(TempGratingActivator);
        }

        /// <summary>
        /// Creates the turret activator for the given turret and forwards its ActiveTurret changes
        /// to the device's turret notification before installing it on the device.
        /// </summary>
        private void BuildTurretActivator(MonochromatorDevice mono,  ref CommandQueue cmdQueue, int monoEnum, Turret TurretObj, TorleTo.SupportServices.Threading.SynchronizingDispatcher threadDispatcher)
        {
            TurretActivator TempTurretActivator = new TurretActivator(ref cmdQueue, mono.tag, TurretObj, threadDispatcher);
            TempTurretActivator.ActiveTurret.PropertyChanged += new EventHandler<EventArgs>(mono.NotifyTurretChange);
            mono.SetTurretActivator(TempTurretActivator);
        }

        /// <summary>
        /// Reads the cutoff and minimum limits, then builds the center wavelength component only if
        /// the current wavelength can be read. A failed limit read throws before anything is built.
        /// </summary>
        private void CreateCenterWaveLength(MonochromatorDevice mono, int monoEnum,TorleTo.SupportServices.Threading.SynchronizingDispatcher threadDispatcher)
        {
            CenterWaveLength CenterWaveComp;
            int errCode;
            double currentWaveLength, maxWaveLength, minWaveLength;
            if (!Wavelength.GetWavelengthCutoffNanometers(monoEnum, out maxWaveLength, out errCode))
            { handleError(errCode); }
            if (!Wavelength.GetWavelengthMinNanometers(monoEnum, out minWaveLength, out errCode))
            { handleError(errCode); }
            if (Wavelength.GetWavelengthNanometers(monoEnum, out currentWaveLength, out errCode))
            {
                CenterWaveComp = new CenterWaveLength(ref cmdQueue, mono.tag, currentWaveLength, minWaveLength,maxWaveLength, threadDispatcher);
                CenterWaveComp.CenterWavelengthChanged += new EventHandler<PropertyChangedEventArgs<double>>(mono.NotifyCenterWavelengthChanged);
                CenterWaveComp.MeasuredCenterWavelengthChanged += new EventHandler<PropertyChangedEventArgs<double>>(mono.NotifyMeasuredCenterWavelengthChanged);
                CenterWaveComp.MaxCenterWavelengthChanged += new EventHandler<PropertyChangedEventArgs<double>>(mono.NotifyMaxWavelengthChanged);
                CenterWaveComp.MinCenterWavelengthChanged += new EventHandler<PropertyChangedEventArgs<double>>(mono.NotifyMinWavelengthChanged);
                mono.SetCenterWavelength(CenterWaveComp);
                // Subscribing to mono.Grating lets the component react to grating changes. This
                // needs the grating activator from CreateGratingAndTurrets to exist already.
                mono.Grating.PropertyChanged += new EventHandler<EventArgs>(CenterWaveComp.GratingPropertyChangedHandler);
            }
            // After a failed current wavelength read, the nonzero code is thrown here, so no
            // device is left without a component and without an error.
            if (errCode != 0)
            { handleError(errCode); }
        }

        #region // for grating
        /// <summary>
        /// This and the other Get helpers return true or throw through handleError, so callers
        /// never see false. The out value is written by the interop call.
        /// </summary>
        private bool GetInitialGrating(int monoEnum, out int initGrating)
        {
            int errCode;
            if (!MonoGrating.GetGrating(monoEnum, out initGrating, out errCode))
            { handleError(errCode); }
            return true;
        }
        private bool GetGratingBlaze(int monoEnum, int grating, System.Text.StringBuilder Blaze)
        {
            int errCode;
            if (!MonoGrating.GetBlazeDescription(monoEnum, grating, Blaze, out errCode))
            { handleError(errCode); }
            return true;
        }
        private bool GetGratingDensity(int monoEnum, int grating, out int Density)
        {
            int errCode;
            if (!MonoGrating.GetGratingDensity(monoEnum, grating, out Density, out errCode))
            { handleError(errCode); }
            return true;
        }
        private bool GetNumOfGratings(int monoEnum, out int maxGrating)
        {
            int errCode;
            if (!MonoGrating.GetGratingMaximum(monoEnum, out maxGrating, out errCode))
            { handleError(errCode); }
            return true;
        }
        private bool GetNumOfTurrets(int monoEnum, out int maxTurrets)
        {
            int errCode;
            if (!MonoGrating.GetTurretMaximum(monoEnum, out maxTurrets, out errCode))
            { handleError(errCode); }
            return true;
        }
        private bool GetNumOfGratingsToTurret(int monoEnum, out int gratingsPerTurret)
        {
            int errCode;
            if (!MonoGrating.GetNumberOfTurretGratings(monoEnum, out gratingsPerTurret, out errCode))
            { handleError(errCode); }
            return true;
        }
        /// <summary>
        /// Writes the result into the shared ActiveTurret field rather than returning it. The mono
        /// argument is not used.
        /// </summary>
        private bool GetActiveTurret(int monoEnum, MonochromatorDevice mono)
        {
            int errCode;
            if (!MonoGrating.GetTurret(monoEnum, out ActiveTurret, out errCode))
            { handleError(errCode); }
            return true;
        }
        #endregion
        #region // for Monochromator
        private bool GetDetectorAngle(int monoEnum, MonochromatorDevice monoDev)
        {
            double detectorAngle;
            int errCode;
            if (!ArcInfor.GetDetectorAngle(monoEnum, out detectorAngle, out errCode))
            { handleError(errCode); }
            monoDev.DetectorAngle = detectorAngle;
            return true;
        }
        private bool GetHalfAngle(int monoEnum, MonochromatorDevice monoDev)
        {
            double halfAngle;
            int errCode;
            if (!ArcInfor.GetHalfAngle(monoEnum, out halfAngle, out errCode))
            { handleError(errCode); }
            monoDev.HalfAngle = halfAngle;
            return true;
        }
        private bool GetMonoFocalLength(int monoEnum, MonochromatorDevice monoDev)
        {
            double focalLength;
            int errCode;
            if (!ArcInfor.GetFocalLength(monoEnum, out focalLength, out errCode))
            { handleError(errCode); }
            monoDev.FocalLength = focalLength;
            return true;
        }
        /// <summary>
        /// Stores the numeric COM port as text in the tag, so port 3 becomes "3".
        /// </summary>
        private bool GetMonoPort(int monoEnum, MonochromatorDevice mono)
        {
            int port = 0;
            int errCode;
            if (!ArcInfor.GetCom(monoEnum, out port, out errCode))
            { handleError(errCode); }
            mono.tag.PortName = port.ToString();
            return true;
        }
        private bool GetMonoModelName(int monoEnum, MonochromatorDevice mono)
        {
            System.Text.StringBuilder name = new System.Text.StringBuilder();
            int errCode;
            if (!ArcInfor.GetModelName(monoEnum, name, out errCode))
            { handleError(errCode); }
            mono.tag.ModelName = name.ToString();
            return true;
        }
        #endregion
        /// <summary>
        /// Turns an error code into a message through the utility's ErrorToEnglish text, logs it,
        /// and throws it as an IOException. This method never returns normally, which is why every
        /// caller can go on as if its read succeeded.
        /// </summary>
        private void handleError(int errorCode)
        {
            System.Text.StringBuilder buffer = new System.Text.StringBuilder();
            MonoUtility.ErrorToEnglish(errorCode,  buffer);
            string message = String.Format("Monochromator ::createMono Error {0} {1}",errorCode, buffer);
            System.IO.IOException ioEx = new System.IO.IOException(message);
            Logger.ReportException(message, ioEx);
            throw ioEx;
        }
    }
}
