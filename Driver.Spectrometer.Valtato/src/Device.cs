/*
 * Implements ISpectrometer by forwarding each call to the static wrapper API, using the handle
 * devID that Open obtains, so Open must succeed before the other methods give real results. Open
 * opens the device by serial number, caches its info record for the model and serial-number
 * getters, and then selects the first turret and grating. Turret and grating positions are
 * zero-based on this side and one-based on the wrapper side, while slits, shutters and the filter
 * wheel map to small wrapper indexes. Many public methods catch every exception and return a
 * sentinel such as false, -1, NaN or an empty value, and some also store the message in
 * lastErrorString.
 */
using System;
using System.Collections.Generic;

using PeldaRa;
using PeldaRa.Hardware.Spectrometer;

namespace Driver.Spectrometer.Valtato
{
    public class Device : ISpectrometer
    {
        /// <summary>
        /// Handle returned by wrapper.DeviceOpen and passed to every wrapper call; a negative value
        /// means the open failed.
        /// </summary>
        internal int devID = 0;
        /// <summary>
        /// Device info record that stays a default instance until Open reads it, so model and
        /// serial number only mean something after a successful Open.
        /// </summary>
        private wrapper.SPEC_INFO specInfo = new wrapper.SPEC_INFO();
        private int readTimeout = 35000; // 35 seconds
        /// <summary>
        /// Set by Open failures and by exceptions caught in CheckHardware and several setters; it
        /// is never cleared on success, so it may describe an older failure.
        /// </summary>
        private string lastErrorString = "";
        private bool isOpen = false;
        private string logfilename = null;
        /// <summary>
        /// Holds the serial string stored by Open and the DriveDirection that decides whether
        /// wavelengths are negated.
        /// </summary>
        private Variables vars = new Variables();

        public string DriverName { get; set; } = "Valtato";

        /// <summary>
        /// Returns true at once if already open, without reopening; the log file name is still
        /// rebuilt from the new serial number before that check.
        /// </summary>
        public bool Open(string serialnumber)
        {
            try
            {
                logfilename = AppDomain.CurrentDomain.BaseDirectory + "spec_" + serialnumber + ".log";

                if (isOpen)
                {
                    return true;
                }

                Logfile.Remove(logfilename);

                vars.ComPortSpec = serialnumber;

                devID = wrapper.DeviceOpen(serialnumber);

                // A negative devID means the device could not be opened, and Open fails.
                if (devID >= 0)
                {
                    // Both the wrapper's open flag and CheckHardware query IsDeviceOpen; if this
                    // fails, the handle is closed again before returning false.
                    if (wrapper.IsDeviceOpen(devID) && CheckHardware())
                    {
                        // GetDeviceInfo returns a nullable value; when it is null, specInfo keeps
                        // its previous contents.
                        var devInfo = wrapper.GetDeviceInfo(devID);

                        if (devInfo != null)
                        {
                            specInfo = devInfo.Value;
                        }

                        // Position 0 means wrapper turret 1 and grating 1; the turret is set
                        // first, as GetGratingsInfo also selects a turret before reading its
                        // gratings. Neither result is checked, so Open still succeeds if they
                        // fail.
                        SetTurret(0);
                        SetGrating(0);
                    }
                    else
                    {
                        Close();
                        lastErrorString = "Spectrometer( " + vars.ComPortSpec + ") Open " + vars.ComPortSpec + "=failed";
                        return false;
                    }
                }
                else
                {
                    lastErrorString = "Spectrometer( " + vars.ComPortSpec + ") Open " + vars.ComPortSpec + "=failed";
                    return false;
                }

                // Only reached after a successful hardware check; IsOpen reports this flag, not a
                // live query of the device.
                isOpen = true;

                return true;
            }
            catch (Exception)
            {
                // Any exception, including one from DeviceOpen, produces the same failure text.
                lastErrorString = "Spectrometer( " + vars.ComPortSpec + ") Open " + vars.ComPortSpec + "=failed";
                return false;
            }
        }

        /// <summary>
        /// Calls DeviceClose with the current handle whether or not Open succeeded; isOpen stays
        /// unchanged if the wrapper throws.
        /// </summary>
        public bool Close()
        {
            try
            {
                wrapper.DeviceClose(devID);

                isOpen = false;

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool IsOpen()
        {
            return isOpen;
        }

        public string GetLastErrorAsString()
        {
            return lastErrorString;
        }

        /// <summary>
        /// Asks the wrapper whether devID is still open, so unlike IsOpen it reflects the device's
        /// current state.
        /// </summary>
        public bool CheckHardware()
        {
            try
            {
                return wrapper.IsDeviceOpen(devID);
            }
            catch (Exception e)
            {
                lastErrorString = e.Message;

                return false;
            }
        }

        public bool SetBacklashCompensation(BacklashEnum backlashDirection)
        {
            try
            {
                switch (backlashDirection)
                {
                    case BacklashEnum.ScanUp:
                        break;

                    case BacklashEnum.ScanDown:
                        break;

                    default:
                        break;
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        public string GetModel()
        {
            try
            {
                return specInfo.model;
            }
            catch (Exception)
            {
                return "";
            }
        }

        public string GetSerialNumber()
        {
            try
            {
                return specInfo.sn;
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// The focal length is built from the digits of the model string, e.g. a model "AB300"
        /// gives "300" and then 300; a model with no digits makes int.Parse throw, so the method
        /// returns false. The three angles are fixed values.
        /// </summary>
        public bool GetGeneralInfo(ref double focallength, ref double inclusionAngle, ref double inclusionAngleAdditive, ref double detectorAngle)
        {
            try
            {
                focallength = int.Parse(RemoveLetters(specInfo.model));
                inclusionAngle = 15;
                inclusionAngleAdditive = 15;
                detectorAngle = 3;

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the wrapper's wavelength, negated when DriveDirection is Reversed, so 500
        /// becomes -500; NaN signals a failed read or an exception.
        /// </summary>
        public double GetWavelength()
        {
            try
            {
                double tempWavelength = 0.0;
                float devWavelength = 0;
                if (wrapper.GetCurrentWavelength(devID, out devWavelength))
                {
                    tempWavelength = devWavelength;

                    if (vars.DriveDirection == DriveDirection.Reversed)
                        tempWavelength *= -1;
                }
                else
                {
                    tempWavelength = double.NaN;
                }

                return tempWavelength;
            }
            catch (Exception)
            {
                return double.NaN;
            }
        }

        public bool SetWavelength(double value)
        {
            try
            {
                double tempWavelength = 0.0;

                // This negation mirrors GetWavelength, so a value that is set and then read back
                // keeps its sign; the result is narrowed to float for the wrapper.
                if (vars.DriveDirection == DriveDirection.Reversed)
                    value *= -1;

                tempWavelength = value;

                var set = wrapper.MoveWavelengthAbsolute(devID, (float)tempWavelength);

                return set;
            }
            catch (Exception ex)
            {
                lastErrorString = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// The wrapper counts gratings from 1, so wrapper grating 2 is returned as 1; -1 means the
        /// read failed.
        /// </summary>
        public int GetGrating()
        {
            try
            {
                int grating = 0;

                if (wrapper.GetGrating(devID, out grating))
                {
                    return grating - 1;
                }

                return -1;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        public bool SetGrating(int position)
        {
            try
            {
                // Adds 1 to map the zero-based position onto the wrapper's one-based grating
                // number.
                var setGrating = wrapper.SetGrating(devID, position + 1);

                return setGrating;
            }
            catch (Exception ex)
            {
                lastErrorString = ex.Message;

                return false;
            }
        }

        public List<GratingInfo> GetGratingsInfo()
        {
            try
            {
                List<GratingInfo> gratings = new List<GratingInfo>();

                bool ghsResult;
                bool gisResult;
                float maxWL;
                int grooveDensity;
                long blaze;
                // Each turret is selected in turn. The turret the caller had before is restored
                // after the loop when it could be read.
                int prevTurret;
                bool hadTurret = wrapper.GetCurrentTurret(devID, out prevTurret);
                // Walks turrets 1 to 3 and grating indexes 1 to 3, giving at most nine entries. A
                // turret that cannot be selected is skipped, and a grating is listed only when
                // both its maximum-wavelength query and its groove/blaze query succeed.
                for (int turreti = 1; turreti <= 3; turreti++) //1,2,3
                {
                    if (wrapper.SetCurrentTurret(devID, turreti))
                    {
                        for (int index = 1; index <= 3; index++) //1,2,3
                        {
                            ghsResult = wrapper.GetMaxWavelength(devID, index, out maxWL);
                            gisResult = wrapper.GetGratingInfo(devID, index, out grooveDensity, out blaze);

                            if (ghsResult == true && gisResult == true)
                            {
                                // The range is symmetric around zero, so a maxWL of 1400 gives
                                // Minimum -1400 and Maximum 1400; Turret keeps the wrapper's
                                // one-based number.
                                gratings.Add(new GratingInfo { GrooveDensity = grooveDensity.ToString(), Blaze = blaze.ToString(), Turret = turreti, Minimum = -maxWL, Maximum = maxWL });
                            }
                        }
                    }
                }

                // prevTurret is the wrapper's one-based value, so it is passed back unchanged
                // rather than through SetTurret.
                if (hadTurret)
                    wrapper.SetCurrentTurret(devID, prevTurret);

                return gratings;
            }
            catch (Exception)
            {
                // An exception skips the turret restore, so the device may be left on a different
                // turret.
                return new List<GratingInfo>();
            }
        }

        /// <summary>
        /// Converts the wrapper's one-based turret to zero-based, so 1 becomes 0; -1 means the read
        /// failed.
        /// </summary>
        public int GetTurret()
        {
            try
            {
                int turret;
                if (!wrapper.GetCurrentTurret(devID, out turret)) return -1;

                var pos = turret - 1;

                return pos;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        public bool SetTurret(int position)
        {
            try
            {
                // Uses the same one-based shift as SetGrating: position 0 selects wrapper turret
                // 1.
                var setTurret = wrapper.SetCurrentTurret(devID, position + 1);

                return setTurret;
            }
            catch (Exception ex)
            {
                lastErrorString = ex.Message;

                return false;
            }
        }

        private string GetNameFromMirror(eMirror mirror)
        {
            var mirrorName = "";

            switch (mirror)
            {
                case eMirror.Entrance:
                    mirrorName = "ent-mirror";
                    break;

                case eMirror.Exit:
                    mirrorName = "exit-mirror";
                    break;
            }

            return mirrorName;
        }

        public MirrorState GetMirrorType(eMirror mirror)
        {
            try
            {
                bool isInstalled;

                switch (mirror)
                {
                    case eMirror.Entrance:
                        // The wrapper numbers the entrance mirror 1 and the exit mirror 0. A
                        // failed query is reported as isFixed rather than as an error.
                        if (wrapper.IsMirrorInstalled(devID, 1, out isInstalled))
                        {
                            if (isInstalled)
                                return MirrorState.isMotorized;
                        }

                        break;

                    case eMirror.Exit:
                        if (wrapper.IsMirrorInstalled(devID, 0, out isInstalled))
                        {
                            if (isInstalled)
                                return MirrorState.isMotorized;
                        }

                        break;
                }

                return MirrorState.isFixed;
            }
            catch (Exception)
            {
                return MirrorState.isFixed;
            }
        }

        /// <summary>
        /// Reads the port of the chosen mirror; notAvailable covers a failed query, a mirror value
        /// other than Entrance or Exit, and exceptions.
        /// </summary>
        public MirrorPosition GetMirror(eMirror mirror)
        {
            try
            {
                bool mirrorPosition;

                switch (mirror)
                {
                    case eMirror.Entrance:
                        if (wrapper.GetEntranceMirrorPort(devID, out mirrorPosition))
                        {
                            // true from the wrapper means Front, and false means Side.
                            // SetMirror uses the same mapping in reverse.
                            return mirrorPosition ? MirrorPosition.Front : MirrorPosition.Side;
                        }
                        break;

                    case eMirror.Exit:
                        if (wrapper.GetExitMirrorPort(devID, out mirrorPosition))
                        {
                            return mirrorPosition ? MirrorPosition.Front : MirrorPosition.Side;
                        }
                        break;
                }

                return MirrorPosition.notAvailable;
            }
            catch (Exception)
            {
                return MirrorPosition.notAvailable;
            }
        }

        public bool SetMirror(eMirror mirror, MirrorPosition position)
        {
            try
            {
                // Only Front maps to true; Side and notAvailable both send false, which is the
                // side port.
                var goPos1 = position == MirrorPosition.Front ? true : false;

                switch (mirror)
                {
                    case eMirror.Entrance:
                        var setEntranceMirror = wrapper.SetEntranceMirrorPort(devID, goPos1);

                        return setEntranceMirror;

                    case eMirror.Exit:
                        var setExitMirror = wrapper.SetExitMirrorPort(devID, goPos1);

                        return setExitMirror;
                }

                // Reached for any mirror value other than Entrance or Exit.
                return false;
            }
            catch (Exception e)
            {
                lastErrorString = e.Message;
                return false;
            }
        }

        private string GetNameFromSlit(eSlit slit)
        {
            var slitName = "";

            switch (slit)
            {
                case eSlit.SideEntrance:
                    slitName = "side-ent-slit";
                    break;

                case eSlit.FrontEntrance:
                    slitName = "front-ent-slit";
                    break;

                case eSlit.SideExit:
                    slitName = "side-exit-slit";
                    break;

                case eSlit.FrontExit:
                    slitName = "front-exit-slit";
                    break;
            }

            return slitName;
        }

        /// <summary>
        /// Maps slits onto the wrapper's indexes: SideEntrance 0, SideExit 1, FrontExit 2,
        /// FrontEntrance 3; any other value gives -1.
        /// </summary>
        private int GetSlitIndex(eSlit slit)
        {
            switch (slit)
            {
                case eSlit.FrontEntrance:
                    return 3;

                case eSlit.SideEntrance:
                    return 0;

                case eSlit.FrontExit:
                    return 2;

                case eSlit.SideExit:
                    return 1;

                default:
                    return -1;
            }
        }

        /// <summary>
        /// A slit is Adjustable only when it has a valid index, the query succeeds and the slit is
        /// installed; every other case gives None.
        /// </summary>
        public SlitType GetSlitType(eSlit slit)
        {
            try
            {
                bool isInstalled;

                var index = GetSlitIndex(slit);

                if (index >= 0)
                {
                    if (wrapper.IsSlitInstalled(devID, index, out isInstalled))
                    {
                        if (isInstalled)
                        {
                            return SlitType.Adjustable;
                        }
                    }
                }

                return SlitType.None;
            }
            catch (Exception)
            {
                return SlitType.None;
            }
        }

        /// <summary>
        /// Returns the maximum width in microns for the installed slit model; a slit that is not
        /// installed, a failed query or an unknown model all fall through to 12000.
        /// </summary>
        public int GetSlitMaxValue(eSlit slit)
        {
            try
            {
                bool isInstalled;

                var index = GetSlitIndex(slit);

                if (index >= 0)
                {
                    if (wrapper.IsSlitInstalled(devID, index, out isInstalled))
                    {
                        if (isInstalled)
                        {
                            var model = wrapper.GetSlitModel(devID, index);

                            if (model == "SLIT")
                                return 3000; //micron
                            else if (model == "SR-SLIT")
                                return 3000;
                            else if (model == "SLIT-I24")
                                return 24000;
                        }
                    }
                }

                return 12000; //micron
            }
            catch (Exception)
            {
                return 12000; //micron
            }
        }

        public bool SlitHome(eSlit slit)
        {
            try
            {
                var index = GetSlitIndex(slit);

                return wrapper.HomeSlit(devID, index);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the wrapper's width unchanged, or -1 when the read fails.
        /// </summary>
        public int GetSlit(eSlit slit)
        {
            try
            {
                int width;

                var index = GetSlitIndex(slit);

                if (wrapper.GetSlitWidth(devID, index, out width))
                {
                    return width;
                }

                return -1;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        public bool SetSlit(eSlit slit, int position)
        {
            try
            {
                // The position goes to the wrapper unchanged as the width.
                var setSlitWidth = wrapper.SetSlitWidth(devID, GetSlitIndex(slit), position);

                return setSlitWidth;
            }
            catch (Exception ex)
            {
                lastErrorString = ex.Message;

                return false;
            }
        }

        /// <summary>
        /// Every filter call uses wheel index 0.
        /// </summary>
        public int GetFilterPositions()
        {
            try
            {
                bool isInstalled = false;
                // Six positions are reported only when the query succeeds and a wheel is fitted.
                if (!wrapper.IsFilterwheelInstalled(devID, 0, out isInstalled) || !isInstalled)
                    return 0;

                return 6;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public bool FilterHome()
        {
            try
            {
                return wrapper.HomeFilter(devID, 0);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public int GetFilter()
        {
            try
            {
                int pos = 0;
                // The position is passed through without the one-based shift used for turret and
                // grating, and SetFilter also passes it unchanged.
                if (wrapper.GetFilterPosition(devID, 0, out pos))
                    return pos;

                return -1;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        public bool SetFilter(int position)
        {
            try
            {
                var setFilterPos = wrapper.SetFilterPosition(devID, 0, position);

                return setFilterPos;
            }
            catch (Exception ex)
            {
                lastErrorString = ex.Message;

                return false;
            }
        }

        /// <summary>
        /// Probes shutter indexes 0 to 3 in order and returns the first installed one; a failed
        /// query counts as not installed, and -1 means no shutter was found.
        /// </summary>
        private int GetShutterIndex()
        {
            bool isInstalled = false;

            if (wrapper.IsShutterInstalled(devID, 0, out isInstalled) && isInstalled) // shutter1
                return 0;
            else if (wrapper.IsShutterInstalled(devID, 1, out isInstalled) && isInstalled) // shutter2
                return 1;
            else if (wrapper.IsShutterInstalled(devID, 2, out isInstalled) && isInstalled) // shutter3
                return 2;
            else if (wrapper.IsShutterInstalled(devID, 3, out isInstalled) && isInstalled) // shutter4
                return 3;
            else
                return -1;
        }

        public ShutterPosition GetShutter()
        {
            try
            {
                int index = GetShutterIndex();

                // With no shutter, the state reads as Close rather than as an error.
                if (index == -1)
                    return ShutterPosition.Close;

                bool state;
                if (wrapper.GetShutterStatus(devID, index, out state))
                {
                    return state ? ShutterPosition.Open : ShutterPosition.Close;
                }

                return ShutterPosition.Close;
            }
            catch (Exception)
            {
                return ShutterPosition.Close;
            }
        }

        public bool SetShutter(ShutterPosition position)
        {
            try
            {
                int index = GetShutterIndex();

                // Having no shutter counts as failure, and lastErrorString is not set.
                if (index == -1)
                    return false;

                var setShutterStatus = wrapper.SetShutterStatus(devID, index, position == ShutterPosition.Open);

                return setShutterStatus;
            }
            catch (Exception ex)
            {
                lastErrorString = ex.Message;
                return false;
            }
        }

        public double[] GetCalibration(int numberPixels, double pixelWidth)
        {
            return null;
        }

        /// <summary>
        /// Formats 0.1 with the current culture and takes the character after the leading zero, so
        /// "0.1" gives "." and "0,1" gives ",".
        /// </summary>
        public string DecimalChar()
        {
            return 0.1.ToString().Substring(1, 1);
        }

        /// <summary>
        /// Rewrites the other separator into the current culture's one; with ',' as the separator,
        /// "1.5" becomes "1,5".
        /// </summary>
        public string DecimalCharReplace(string text)
        {
            if (DecimalChar() == ".")
                return text.Replace(",", ".");
            else
                return text.Replace(".", ",");
        }

        /// <summary>
        /// Divides 1680000 by the groove density, so 1200 gives 1400; double division turns a
        /// density of 0 into infinity rather than an exception.
        /// </summary>
        public double GetGratingMaxPosition(double GrooveDensityValue)
        {
            var value = 1680000 / GrooveDensityValue;

            return value;
        }

        /// <summary>
        /// Keeps only the ASCII digits 0 to 9, in their original order.
        /// </summary>
        private string RemoveLetters(string text)
        {
            string result = "";

            char[] str = text.ToCharArray();
            foreach (char ch in str)
            {
                if (ch >= '0' && ch <= '9')
                    result += ch.ToString();
            }

            return result;
        }

        /// <summary>
        /// Returns the text between the end of the first match of search and the next carriage
        /// return, e.g. "x\rWL=500\r" searched for "WL=" gives "500". A match at index 0, no match,
        /// no following "\r" or an empty value all give defaultString.
        /// </summary>
        private string SearchValue(string text, string search, string defaultString)
        {
            var result = defaultString;
            var pos1 = text.IndexOf(search);

            if (pos1 > 0)
            {
                pos1 += search.Length;
                var pos2 = text.IndexOf("\r", pos1);
                if (pos2 > pos1)
                    result = text.Substring(pos1, pos2 - pos1);
                else
                    result = defaultString;
            }
            else
                result = defaultString;

            return result;
        }
    }
}
