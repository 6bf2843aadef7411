using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using PeldaRa.Hardware.Spectrometer;
using PeldaRa.Library;

namespace Driver.Spectrometer.Kymera
{
    /// <summary>
    /// Device implements the device functionality for the specific driver.
    /// </summary>
    public partial class Device : ISpectrometer
    {
        /// <summary>
        /// Virtual open function called during the plugin creation.
        /// </summary>
        /// <param name="port">The port name associated with the device.</param>
        /// <returns>Returns true if the device has opened.</returns>
        public bool Open(string port)
        {
            // Open only records which index matches the port's serial number; it never calls into
            // the wrapper beyond enumeration, so "open" means "located".
            try
            {
                // A second Open keeps the first port and index; call Close first to switch to
                // another serial number.
                if (isOpen) return true;
                this.portName = port;
                int num_devices = 0;
                eATSpectrographReturnCodes result;
                // If enumeration fails or no serial number equals the port, deviceIndex stays at
                // its previous value (-1 after construction or Close) and Open still reports
                // success.
                if ((result = Device.wrapper.GetNumberDevices(ref num_devices)) == eATSpectrographReturnCodes.ATSPECTROGRAPH_SUCCESS)
                {
                    for (int i = 0; i < num_devices; i++)
                    {
                        string serialNumber = Device.wrapper.GetSerialNumber(i);
                        if (!string.IsNullOrEmpty(serialNumber))
                        {
                            // The port string must match the serial number exactly, case included.
                            if (serialNumber == port)
                            {
                                this.deviceIndex = i;
                                break;
                            }
                            continue;
                        }
                    }
                }


                this.isOpen = true;

                return true;

            }
            catch
            {
                // Only an exception from the wrapper reaches here; a failed lookup does not.
                this.lastErrorString = "Spectrometer( " + this.portName + ") Open " + this.portName + "=failed";
                return false;
            }
        }
        /// <summary>
        /// Dispose function clean all system resources.
        /// </summary>
        /// <returns>Boolean.</returns>
        public bool Close()
        {
            try
            {
                // Resetting the index to -1 makes CheckHardware report false until a later Open
                // finds the unit again.
                this.deviceIndex = -1;
                this.isOpen = false;
                return true;
            }
            catch
            {
                return false;
            }
        }
        public bool IsOpen()
        {
            return isOpen;
        }

        /// <summary>
        /// Virtual get the last error string.
        /// </summary>
        /// <returns>String of specific error.</returns>
        public string GetLastErrorAsString()
        {
            return lastErrorString;
        }
        /// <summary>
        /// Function ckecks the status of the hardware device.
        /// If this fails the open method may be called to restart the device.
        /// The hardware inventory will not necessarily be rebuilt.
        /// </summary>
        public bool CheckHardware()
        {
            try
            {
                // Needs both a matched index and a non-empty port; this only checks stored state
                // and does not talk to the unit.
                if (this.deviceIndex >= 0 && !string.IsNullOrEmpty(this.portName))
                    return true;
                return false;
            }
            catch (Exception ex)
            {
                this.lastErrorString = ex.Message;
                return false;
            }

        }

        /// <summary>
        /// Virtual backlash compensation in the direction specified.
        /// </summary>
        /// <param name="backlashDirection">The backlash direction.</param>
        /// <returns>Returns true if successful.</returns>
        public bool test(BacklashEnum backlashDirection)
        {
            return true;
        }

        /// <summary>
        /// Virtual backlash compensation in the direction specified.
        /// </summary>
        /// <param name="backlashDirection">The backlash direction.</param>
        /// <returns>Returns true if successful.</returns>
        public bool SetBacklashCompensation(BacklashEnum backlashDirection)
        {
            return true;
        }

        /// <summary>
        /// Virtual get model of spectrometer.
        /// </summary>
        /// <returns>Returns model in string.</returns>
        public string GetModel()
        {
            try
            {
                string result = "";
                return result;
                
            }
            catch (Exception)
            {
                return "";
            }
        }
        /// <summary>
        /// Virtual get the serial number.
        /// </summary>
        /// <returns>Returns serial number in string.</returns>
        public string GetSerialNumber()
        {
            try
            {
                // Uses the index found by Open; with -1 the result depends on how the wrapper
                // treats an invalid index.
                return Device.wrapper.GetSerialNumber(this.deviceIndex);
                

            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Virtual get the focal length.
        /// </summary>
        /// <param name="focallength">Focal length in mm.</param>
        /// <param name="inclusionAngle">Inclusion angle in degrees.</param>
        /// <param name="inclusionAngleAdditive">Inclusion angle additive in degrees.</param>
        /// <param name="detectorAngle">Detector angle in degrees.</param>
        /// <returns>Returns true if successful.</returns>
        public bool GetGeneralInfo(ref double focallength, ref double inclusionAngle, ref double inclusionAngleAdditive, ref double detectorAngle)
        {
            try
            {
                float focal_length = 0;
                float inclusion_angle = 0;
                float detector_angle = 0;

                // A false return is turned into an exception so it takes the same failure path as
                // a wrapper exception.
                if (!Device.wrapper.GetOpticalParams(this.deviceIndex,ref focal_length,ref inclusion_angle,ref detector_angle))
                    throw new Exception();

                // The wrapper's focal length is multiplied by 1000 to give millimetres, e.g. 0.328
                // becomes 328.
                focallength = (double)(focal_length*1000.0f);
                inclusionAngle = (double)inclusion_angle;
                // The additive angle reports the same inclusion angle as inclusionAngle.
                inclusionAngleAdditive = (double)inclusion_angle;
                detectorAngle = (double)detector_angle;


                return true;

            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the text between the search string and the next carriage return, or
        /// defaultString.
        /// </summary>
        private string SearchValue(string text, string search, string defaultString)
        {
            string result = defaultString;
            int start = text.IndexOf(search);
            // A match at position 0 is treated as not found, as is a missing or immediately
            // following "\r".
            if (start > 0)
            {
                start += search.Length;
                int end = text.IndexOf("\r", start);
                if (end > start)
                    result = text.Substring(start, end - start);
                else
                    result = defaultString;
            }
            else
                result = defaultString;

            return result;
        }
        /// <summary>
        /// Virtual get the wavelength.
        /// </summary>
        /// <returns>Returns wavelength in nm.</returns>
        public double GetWavelength()
        {
            try
            {
                return Device.wrapper.GetWavelength(this.deviceIndex);

            }
            catch (Exception)
            {
                // NaN tells the caller the read failed, since any real wavelength is a number.
                return double.NaN;
            }
        }
        /// <summary>
        /// Virtual go to a wavelength on the spectrometer.
        /// </summary>
        /// <param name="value">Wavelength value in nm.</param>
        /// <returns>Returns true if successful.</returns>
        public bool SetWavelength(double value)
        {
            try
            {
                // The wavelength is narrowed to float for the wrapper, so very small fractions of
                // a nanometre may be lost.
                return Device.wrapper.SetWavelength(this.deviceIndex, (float)value);
            }
            catch(Exception ex)
            {
                this.lastErrorString = ex.Message;
                return false;
            }

        }
        /// <summary>
        /// Virtual get grating position.
        /// </summary>
        /// <returns>Returns grating position.</returns>
        public int GetGrating()
        {
            try
            {
                // The wrapper numbers gratings from 1 and the application from 0; wrapper grating
                // 1 is reported as 0.
                return Device.wrapper.GetGrating(this.deviceIndex) - 1;
            }
            catch (Exception)
            {
                // -1 marks a failed read and cannot clash with a valid zero-based grating.
                return -1;
            }


        }
        /// <summary>
        /// Virtual set grating position.
        /// </summary>
        /// <param name="position">Grating position.</param>
        /// <returns>Returns true if successful.</returns>
        public bool SetGrating(int position)
        {
            try
            {
                // Converts the application's zero-based position back to the wrapper's one-based
                // numbering.
                return Device.wrapper.SetGrating(this.deviceIndex, position+1);
            }
            catch(Exception ex)
            {
                this.lastErrorString = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Virtual get information of grating.
        /// </summary>
        /// <returns>Returns GratingInfo.</returns>
        public List<GratingInfo> GetGratingsInfo()
        {
            try
            {
                List<GratingInfo> info = new List<GratingInfo>();
                int z = 0;
                string turretCode = "";
                // The grating loop is zero-based but each wrapper query adds 1 for its one-based
                // numbering.
                int numberGratings = Device.wrapper.GetNumberGratings(this.deviceIndex);
                for (int iii = 0; iii < numberGratings; iii++)
                {
                    float lineDensityLmm = 0;
                    string blazeNm = "";
                    int order = 0;                                 // not used in manager
                    int type = 0;
                    // A grating whose info query fails is skipped, so list positions may not match
                    // grating numbers.
                    if (Device.wrapper.GetGratingInfo(this.deviceIndex, iii + 1, ref lineDensityLmm, ref blazeNm, ref order, ref type))
                    {
                        float a = 0;
                        float b = 0;

                        // When the limits cannot be read, the range is reported as 0 to 0 rather
                        // than dropping the grating.
                        if (!Device.wrapper.GetWavelengthLimits(this.deviceIndex, iii + 1, ref a, ref b))
                        {
                            a = 0;
                            b = 0;
                        }

                        // z never changes, so every entry gets turret (0 / 3) + 1 = 1.
                        info.Add(new GratingInfo
                        {

                            GrooveDensity = lineDensityLmm.ToString(),
                            Blaze = blazeNm,
                            Turret = (z / 3) + 1,
                            Minimum = a,
                            Maximum = b

                        } );


                    }


                }
                return info;
            }
            catch (Exception)
            {
                return new List<GratingInfo>();
            }
        }
        /// <summary>
        /// Virtual get the turret on the spectrometer.
        /// </summary>
        /// <returns>Returns integer of turret.</returns>
        public int GetTurret()
        {
            try
            {
                return Device.wrapper.GetTurret(this.deviceIndex);
            }
            catch (Exception)
            {
                // 0 is returned on failure.
                return 0;
            }

        }
        /// <summary>
        /// Virtual set the turret on the spectrometer.
        /// </summary>
        /// <param name="position">The turret position.</param>
        /// <returns>Returns true if successful.</returns>
        public bool SetTurret(int position)
        {
            try
            {
                return Device.wrapper.SetTurret(this.deviceIndex, position);
            }
            catch (Exception ex)
            {
                this.lastErrorString = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Helper function gets the name from the mirror type.
        /// </summary>
        /// <param name="mirror">Mirror type.</param>
        /// <returns>Name as string type.</returns>
        private string GetNameFromMirror(eMirror mirror)
        {
            string result = "";
            switch(mirror)
            {
                case eMirror.Entrance:
                    result = "ent-mirror";
                    break;
                case eMirror.Exit:
                    result = "exit-mirror";
                    break;
            }
            return result;
        }
        /// <summary>
        /// Virtual GetMirror gets the mirror type.
        /// </summary>
        /// <param name="mirror">eMirror type.</param>
        /// <returns>Returns MirrorState.</returns>
        public MirrorState GetMirrorType(eMirror mirror)
        {
            try
            {
                int ia = 0;

                if (mirror == eMirror.Entrance)
                    ia = Device.wrapper.FlipperMirrorIsPresent(this.deviceIndex, eATSpectrographFlipper.INPUT_FLIPPER);
                else
                    ia = Device.wrapper.FlipperMirrorIsPresent(this.deviceIndex, eATSpectrographFlipper.OUTPUT_FLIPPER);

                // Only a wrapper value of exactly 1 counts as present.
                if (ia == 1)
                    return MirrorState.isMotorized;

                return MirrorState.isFixed;
            }
            catch (Exception)
            {
                return MirrorState.isFixed;
            }
        }
        /// <summary>
        /// Virtual GetMirror returns the position of the requested mirror.
        /// </summary>
        /// <param name="mirror">Mirror type.</param>
        /// <returns>Returns MirrorPosition.</returns>
        public MirrorPosition GetMirror(eMirror mirror)
        {
            try
            {

                eATSpectrographPortPosition pos = eATSpectrographPortPosition.DIRECT;

                if (mirror == eMirror.Entrance)
                    pos = Device.wrapper.GetFlipperMirror(this.deviceIndex, eATSpectrographFlipper.INPUT_FLIPPER);
                else
                    pos = Device.wrapper.GetFlipperMirror(this.deviceIndex, eATSpectrographFlipper.OUTPUT_FLIPPER);

                // Every position other than DIRECT is reported as side.
                if (pos == eATSpectrographPortPosition.DIRECT)
                    return MirrorPosition.Front;

                return MirrorPosition.Side;
            }
            catch (Exception)
            {
                // Unknown separates a failed read from a real position.
                return MirrorPosition.notAvailable;
            }
        }
        /// <summary>
        /// Virtual SetMirror sets the mirror position.
        /// </summary>
        /// <param name="mirror">Mirror type.</param>
        /// <param name="position">Mirror position type.</param>
        /// <returns>Returns true if successful.</returns>
        public bool SetMirror(eMirror mirror, MirrorPosition position)
        {
            try
            {
                eATSpectrographPortPosition pos = eATSpectrographPortPosition.DIRECT;
                switch (position)
                {
                    case MirrorPosition.Front:
                        pos = eATSpectrographPortPosition.DIRECT;
                        break;

                    case MirrorPosition.Side:
                        pos = eATSpectrographPortPosition.SIDE;
                        break;

                    default:
                        // Positions other than direct or side, such as unknown, are refused
                        // without calling the wrapper.
                        return false;

                }

                if (mirror == eMirror.Entrance)
                    return Device.wrapper.SetFlipperMirror(this.deviceIndex, eATSpectrographFlipper.INPUT_FLIPPER, pos);
                else
                    return Device.wrapper.SetFlipperMirror(this.deviceIndex, eATSpectrographFlipper.OUTPUT_FLIPPER, pos);

            }
            catch (Exception ex)
            {
                this.lastErrorString = ex.Message;
                return false;
            }

        }
        /// <summary>
        /// Helper function gets the name from the slit type.
        /// </summary>
        /// <param name="slit">Slit type.</param>
        /// <returns>Name in string.</returns>
        private string GetNameFromSlit(eSlit slit)
        {
            string result = "";
            switch (slit)
            {
                case eSlit.SideEntrance:
                    result = "side-ent-slit";
                    break;
                case eSlit.FrontEntrance:
                    result = "front-ent-slit";
                    break;
                case eSlit.SideExit:
                    result = "side-exit-slit";
                    break;
                case eSlit.FrontExit:
                    result = "front-exit-slit";
                    break;
            }
            return result;
        }
        private eATSpectrographSlitIndex GetSlitIndexBySlit(eSlit slit)
        {
            switch(slit)
            {
                case eSlit.SideEntrance:
                    return eATSpectrographSlitIndex.INPUT_SIDE;
                case eSlit.FrontEntrance:
                    return eATSpectrographSlitIndex.INPUT_DIRECT;
                case eSlit.FrontExit:
                    return eATSpectrographSlitIndex.OUTPUT_DIRECT;
                case eSlit.SideExit:
                    return eATSpectrographSlitIndex.OUTPUT_SIDE;
                default:
                    // Unrecognised slits fall back to the input side slit, so a bad value moves
                    // that slit.
                    return eATSpectrographSlitIndex.INPUT_SIDE;

            }
        }
        /// <summary>
        /// Virtual GetSlitType returns the slit type given.
        /// </summary>
        /// <param name="slit">Slit type to test for.</param>
        /// <returns>Returns SlitType</returns>
        public SlitType GetSlitType(eSlit slit)
        {
            try
            {
                eATSpectrographSlitIndex slitIndex = GetSlitIndexBySlit(slit);
                // Only a wrapper value of exactly 1 counts as present.
                if (Device.wrapper.SlitIsPresent(this.deviceIndex, slitIndex) == 1)
                    return SlitType.Adjustable;

                return SlitType.None;


            }
            catch (Exception)
            {
                return SlitType.None;
            }
        }
        /// <summary>
        /// Virtual get slit maximum.
        /// </summary>
        /// <param name="slit">Slit type</param>
        /// <returns>Maximum width.</returns>
        public int GetSlitMaxValue(eSlit slit)
        {
            // A fixed maximum is returned for every slit, with the same units as GetSlit and
            // SetSlit.
            return 12000;
        }
        /// <summary>
        /// Virtual slit go to home position.
        /// </summary>
        /// <param name="slit">Slit type.</param>
        /// <returns>Returns true if sucessful.</returns>
        public bool SlitHome(eSlit slit)
        {
            try
            {
                eATSpectrographSlitIndex slitIndex = GetSlitIndexBySlit(slit);

                return Device.wrapper.SlitReset(this.deviceIndex, slitIndex);
            }
            catch (Exception)
            {
                return false;
            }

        }
        /// <summary>
        /// Virtual get slit position.
        /// </summary>
        /// <param name="slit">Slit type.</param>
        public int GetSlit(eSlit slit)
        {
            try
            {
                eATSpectrographSlitIndex slitIndex = GetSlitIndexBySlit(slit);
                // The wrapper width is multiplied by 1000 and truncated, e.g. 0.0505 gives 50.
                return (int)(Device.wrapper.GetSlitWidth(this.deviceIndex, slitIndex)*1000.0d);
            }
            catch (Exception)
            {
                return -1;
            }

        }
        /// <summary>
        /// Virtual set slit to a position
        /// </summary>
        /// <param name="slit">Slit type.</param>
        /// <param name="position">Slit position.</param>
        /// <returns>Returns true if successful.</returns>
        public bool SetSlit(eSlit slit, int position)
        {
            try
            {
                eATSpectrographSlitIndex slitIndex = GetSlitIndexBySlit(slit);
                // Divides by 1000 to undo GetSlit's scaling, e.g. 50 becomes 0.05 for the wrapper.
                return Device.wrapper.SetSlitWidth(this.deviceIndex, slitIndex, position/1000.0f);
            }
            catch (Exception ex)
            {
                this.lastErrorString = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Virtual get filter positions (always same as number in info).
        /// </summary>
        /// <returns>Integer of filter positions.</returns>
        public int GetFilterPositions()
        {
            // Filters are not supported: this reports zero positions, and FilterHome and GetFilter
            // below are fixed answers.
            try
            {
                return 0;
            }
            catch (Exception)
            {
                return 0;
            }


        }
        /// <summary>
        /// Virtual filter home.
        /// </summary>
        /// <returns>Returns true.</returns>
        public bool FilterHome()
        {
            try
            {
                return true;
            }
            catch (Exception)
            {
                return false;
            }

        }
        /// <summary>
        /// Virtual get filter.
        /// </summary>
        /// <returns>Returns integer filter.</returns>
        public int GetFilter()
        {
            try
            {
                return -1;
            }
            catch (Exception)
            {
                return -1;
            }
        }
        /// <summary>
        /// Virtual set filter.
        /// </summary>
        /// <param name="position">Filter index.</param>
        /// <returns>Returns true if successful.</returns>
        public bool SetFilter(int position)
        {
            try
            {
                // Always fails because there is no filter wheel to move.
                return false;
            }
            catch (Exception ex)
            {
                this.lastErrorString = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Virtual GetShutter gets the shutter position in the current port.
        /// </summary>
        /// <returns>Returns ShutterPosition</returns>
        public ShutterPosition GetShutter()
        {
            try
            {
                                
                ShutterPosition result = ShutterPosition.Close;
                // Without a shutter, the result is always reported as closed.
                if (Device.wrapper.ShutterIsPresent(this.deviceIndex) == 1)
                {
                    eATSpectrographShutterMode sp = Device.wrapper.GetShutter(this.deviceIndex);
                    if (sp == eATSpectrographShutterMode.OPEN)
                        return ShutterPosition.Open;

                    return ShutterPosition.Close;
                }
                else
                {
                    return result;
                }
                
            }
            catch (Exception)
            {
                return ShutterPosition.Close;
            }

        }
        /// <summary>
        /// Virtual SetShutter sets the shutter position for current port
        /// </summary>
        /// <param name="position">Shutter position.</param>
        /// <returns>Returns true if successful</returns>
        public bool SetShutter(ShutterPosition position)
        {
            try
            {
                // Without a shutter the request succeeds without doing anything, so callers need
                // no special case.
                if (Device.wrapper.ShutterIsPresent(this.deviceIndex) == 1)
                {
                    if (position == ShutterPosition.Open)
                        return Device.wrapper.SetShutter(this.deviceIndex, eATSpectrographShutterMode.OPEN);
                    else
                        return Device.wrapper.SetShutter(this.deviceIndex, eATSpectrographShutterMode.CLOSED);
                }
                else
                    return true;
            }
            catch (Exception ex)
            {
                this.lastErrorString = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Virtual GetCalibration gets the calibration form the device.
        /// </summary>
        /// <param name="numberPixels">Number of pixels.</param>
        /// <param name="pixelWidth">The pixel width.</param>
        /// <returns>Returns double[] for calibrations.</returns>
        public double[] GetCalibration(int numberPixels, double pixelWidth)
        {
            // Pixel count and width must be set on the device before it can give a calibration; if
            // either step fails, null is returned.
            if (Device.wrapper.SetNumberPixels(this.deviceIndex, numberPixels) 
                && Device.wrapper.SetPixelWidth(this.deviceIndex, (float)pixelWidth*1000.0f))
            {
                // Not wrapped in try, so wrapper exceptions reach the caller here, unlike the
                // other members.
                return Device.wrapper.GetCalibration(this.deviceIndex, numberPixels);
            }
            else
                return null;
        }


        public string DriverName { get; set; } = "Kymera";
        private string lastErrorString = "";
        private bool isOpen = false;
        private string portName = "";
        /// <summary>
        /// -1 means no unit has been matched.
        /// </summary>
        private Int32 deviceIndex = -1;
    }
}
