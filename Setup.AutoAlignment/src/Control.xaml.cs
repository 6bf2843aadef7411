/*
 * Runs a WPF panel that aligns optical mirrors automatically. It scans pairs of X/Y motors and, at
 * each position, reads either a PM101U powermeter or the spectrometer detector. On Loaded it finds
 * the motors and powermeters named in Global.Settings, enables each alignment group only when its
 * hardware is present, and starts a 500 ms timer that shows live powermeter readings. Each Start
 * handler runs its job on the UI thread. The job hands the scan to a background task and pumps
 * events until the task finishes, so a Stop click can clear the shared doLoop flag mid-scan. Save
 * writes the resulting mirror positions into the selected setup.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Controls.General;
using BRARARIO.Hardware.PowerBoard.Classes;
using BRARARIO.Hardware.PowerBoard.Devices;
using PeldaRa.Library.Math;
using System.Threading.Tasks;
using System.Collections.Generic;
using PM101U;
using PeldaRa.Document;
using PeldaRa.Hardware.Detector;
using PeldaRa.Library;
using System.Windows.Threading;
using Point = System.Windows.Point;
using Size = System.Windows.Size;
using TextBlock = System.Windows.Controls.TextBlock;
using System.Windows.Media.Imaging;
using PeldaRa.Hardware.Setup;
using System.Linq;

namespace Setup.AutoAlignment
{
    public partial class Control : UserControl
    {
        #region Private Fields

        //Detection
        /// <summary>
        /// Current used detector
        /// </summary>
        private PeldaRa.Hardware.Detector.DetectorBase CurrentDetector
        {get;set;} = null;

        /// <summary>
        /// Current used setup
        /// </summary>
        private PeldaRa.Hardware.Setup.Setup CurrentSetup
        {get;set;} = null;

        //Motors
        private Motor motorAlign1X;
        /// <summary>
        /// Together with motorAlign1X, this is the mirror pair for alignment 1. Each pair is looked
        /// up in SearchMotors by mirror name and motor type. When either motor of a pair is null,
        /// that group is disabled or its job stops with a message.
        /// </summary>
        private Motor motorAlign1Y;

        private Motor motorAlign2X;
        private Motor motorAlign2Y;

        /// <summary>
        /// This linear stage is shared by the alignment 2, pinhole and entrance jobs. Each of them
        /// moves it to a named position before scanning, and each stops with a message when it is
        /// null.
        /// </summary>
        private MotorLinearStage motorAlignLin;

        private Motor motorAlignPinholeX;
        private Motor motorAlignPinholeY;

        private Motor motorAlignEntranceX;
        private Motor motorAlignEntranceY;

        //Powermeters
        private List<PM101U.Device> powermeterDevices;
        /// <summary>
        /// These two powermeters are picked by the serial numbers stored in the settings. They are
        /// opened in InitGroup1 and InitGroup2, read by Timer_Tick and the scans, closed on
        /// Unloaded, and null-checked wherever used.
        /// </summary>
        private PM101U.Device devAlign1;
        private PM101U.Device devAlign2;

        //Other
        private DispatcherTimer timer = new DispatcherTimer();
        /// <summary>
        /// This is the shared stop flag. Each Start branch sets it true, each Stop branch sets it
        /// false, and the scan loops and the automatic sequence read it between steps. A Stop click
        /// can only be handled while a job pumps events through DoEvents, so clearing this flag is
        /// how a running scan is interrupted.
        /// </summary>
        private bool doLoop = true;
        #endregion

        #region Constructor

        /// <summary>
        /// Hardware lookup is left to the Loaded handler, so the public AcquisitionControl property
        /// can be assigned after construction and still be used. Unloaded stops polling and
        /// releases the powermeters.
        /// </summary>
        public Control()
        {
            InitializeComponent();

            Loaded += Control_Loaded;
            Unloaded += Control_Unloaded;
        }

        #endregion

        #region Properties

        /// <summary>
        /// This is an optional link to the acquisition window. When it is set before Loaded, it
        /// supplies the detector and setup used by the pinhole and entrance jobs, the wavelength
        /// for the powermeters, and the target of Save and Restore. DoRamanJob refuses to run
        /// without it.
        /// </summary>
        public PeldaRa.Controls.Acquisition.AcquisitionControl AcquisitionControl
        {
            get;
            set;
        }

        #endregion

        #region Event Methods

        /// <summary>
        /// Event method for Loaded
        /// </summary>
        /// <paramname="sender"></param>
        /// <paramname="e"></param>
        private void Control_Loaded(object sender, RoutedEventArgs e)
        {
            // Without an AcquisitionControl, CurrentDetector and CurrentSetup stay null. The
            // powermeters then get no wavelength, the pinhole and entrance jobs stop with an
            // error, and all Save and Restore clicks do nothing.
            if(AcquisitionControl != null)
            {
                CurrentDetector = AcquisitionControl.SelectedDetector;
                CurrentSetup = AcquisitionControl.SettingsControl.SelectedSetup;
            }
            // The order of these calls matters. InitSettings uses powermeterDevices and
            // motorAlignLin, and InitGroup1 and InitGroup2 use the devices and motors found by the
            // two searches.
            SearchMotors();
            SearchPowermeters();
            InitSettings();
            InitGroup1();
            InitGroup2();

            // The tick handler is only wired up when at least one alignment powermeter exists.
            // Timer_Tick still null-checks each device, because only one of the two may be
            // present.
            if(devAlign1 != null || devAlign2 != null)
            {
                timer.Tick += new EventHandler(Timer_Tick);
                timer.Interval = new TimeSpan(0, 0, 0, 0, 500);//500ms
                timer.Start();
            }
        }

        /// <summary>
        /// Event function for Unloaded
        /// </summary>
        /// <paramname="sender"></param>
        /// <paramname="e"></param>
        private void Control_Unloaded(object sender, RoutedEventArgs e)
        {
            // The timer is stopped before the devices are closed, so that no later tick reads a
            // powermeter that has already been closed.
            timer.Stop();
            SaveSettings();
            if(devAlign1 != null)
                devAlign1.Close();
            if(devAlign2 != null)
                devAlign2.Close();
        }
        #endregion

        #region Methods

        /// <summary>
        /// Function to initialize the settings
        /// </summary>
        private void InitSettings()
        {
            //Disable groups if not enabled in settings
            if(!Global.Settings.Align1.IsEnabled)
                ctrlGroup1.Visibility = Visibility.Collapsed;
            if(!Global.Settings.Align2.IsEnabled)
                ctrlGroup2.Visibility = Visibility.Collapsed;
            if(!Global.Settings.AlignPinhole.IsEnabled)
                ctrlGroupPinhole.Visibility = Visibility.Collapsed;
            if(!Global.Settings.AlignEntrance.IsEnabled)
                ctrlGroupRaman.Visibility = Visibility.Collapsed;

            //Init powermeters settings
            ctrlSettings.CtrlAlign1Powermeter.Init(powermeterDevices.ToArray());
            // Both powermeter selectors receive the same list of devices found by
            // SearchPowermeters.
            ctrlSettings.CtrlAlign2Powermeter.Init(powermeterDevices.ToArray());

            //Init other controls of settings
            ctrlSettings.CtrlRefLinearStage.Init();
            ctrlSettings.CtrlAlign1Mirror.Init();
            ctrlSettings.CtrlAlign2Mirror.Init();
            ctrlSettings.CtrlAlignPinholeMirror.Init();
            ctrlSettings.CtrlAlignEntranceMirror.Init();
            // All three linear-position selectors receive the same stage, which is null when
            // SearchMotors found none.
            ctrlSettings.CtrlAlign2LinearPosition.Init(motorAlignLin);
            ctrlSettings.CtrlAlignPinholeLinearPosition.Init(motorAlignLin);
            ctrlSettings.CtrlAlignEntranceLinearPosition.Init(motorAlignLin);

            //Init settings
            ctrlSettings.Init();
            // Each group's settings control is filled from its own Global.Settings group here.
            // When that group's popup closes, ctrlPopupSettings_PopupClosed writes the values back
            // through Exit.
            ctrlSettingsAlign1.Init(Global.Settings.Align1);
            ctrlSettingsAlign2.Init(Global.Settings.Align2);
            ctrlSettingsAlignPinhole.Init(Global.Settings.AlignPinhole);
            ctrlSettingsAlignEntrance.Init(Global.Settings.AlignEntrance);
        }

        /// <summary>
        /// Function to save the settings
        /// </summary>
        private void SaveSettings()
        {
            // This runs on Unloaded and when the general settings popup closes. The settings
            // control's Exit is called before Global.SaveSettings.
            ctrlSettings.Exit();
            Global.SaveSettings();
        }

        /// <summary>
        /// Function to search for compatible motors
        /// </summary>
        private void SearchMotors()
        {
            // The two motors of a pair share the mirror name of their settings group and are told
            // apart by MotorType AlignX or AlignY. FirstOrDefault takes the first match and yields
            // null when nothing matches. GetMotors is queried anew for each lookup.
            motorAlign1X = PeldaRa.Library.Global.Hardware.PowerBoards.GetMotors().FirstOrDefault(
                                mot => mot.Name == Global.Settings.Align1.MirrorName
                                        && mot.GetMotorType() == MotorType.AlignX);
            motorAlign1Y = PeldaRa.Library.Global.Hardware.PowerBoards.GetMotors().FirstOrDefault(
                                mot => mot.Name == Global.Settings.Align1.MirrorName
                                        && mot.GetMotorType() == MotorType.AlignY);

            motorAlign2X = PeldaRa.Library.Global.Hardware.PowerBoards.GetMotors().FirstOrDefault(
                              mot => mot.Name == Global.Settings.Align2.MirrorName
                                      && mot.GetMotorType() == MotorType.AlignX);
            motorAlign2Y = PeldaRa.Library.Global.Hardware.PowerBoards.GetMotors().FirstOrDefault(
                              mot => mot.Name == Global.Settings.Align2.MirrorName
                                      && mot.GetMotorType() == MotorType.AlignY);

            motorAlignPinholeX = PeldaRa.Library.Global.Hardware.PowerBoards.GetMotors().FirstOrDefault(
                                    mot => mot.Name == Global.Settings.AlignPinhole.MirrorName
                                            && mot.GetMotorType() == MotorType.AlignX);
            motorAlignPinholeY = PeldaRa.Library.Global.Hardware.PowerBoards.GetMotors().FirstOrDefault(
                                    mot => mot.Name == Global.Settings.AlignPinhole.MirrorName
                                            && mot.GetMotorType() == MotorType.AlignY);

            motorAlignEntranceX = PeldaRa.Library.Global.Hardware.PowerBoards.GetMotors().FirstOrDefault(
                                     mot => mot.Name == Global.Settings.AlignEntrance.MirrorName
                                             && mot.GetMotorType() == MotorType.AlignX);
            motorAlignEntranceY = PeldaRa.Library.Global.Hardware.PowerBoards.GetMotors().FirstOrDefault(
                                     mot => mot.Name == Global.Settings.AlignEntrance.MirrorName
                                             && mot.GetMotorType() == MotorType.AlignY);

            // MotorType.Linearstage is also checked with as, so motorAlignLin stays null if the
            // found motor is not a MotorLinearStage.
            Motor tmpMotor = PeldaRa.Library.Global.Hardware.PowerBoards.GetMotors().FirstOrDefault(
                                mot => mot.Name == Global.Settings.LinearStageMotorName
                                        && mot.GetMotorType() == MotorType.Linearstage);
            if(tmpMotor != null)
                motorAlignLin = tmpMotor as MotorLinearStage;
        }

        /// <summary>
        /// Function to search for compatible powermeters
        /// </summary>
        private void SearchPowermeters()
        {
            // SearchDevices fills the list shown in the powermeter selectors. The two alignment
            // devices are then taken from the same driver by the serial numbers in the Align1 and
            // Align2 settings.
            Driver powermeterDriver = new Driver();
            powermeterDevices = powermeterDriver.SearchDevices();

            devAlign1 = powermeterDriver.GetDeviceBySerialnumber(Global.Settings.Align1.PowermeterSerial);
            devAlign2 = powermeterDriver.GetDeviceBySerialnumber(Global.Settings.Align2.PowermeterSerial);
        }

        /// <summary>
        /// Function to enable/disable inputs for Alignment 1
        /// </summary>
        private void InitGroup1()
        {
            //Disable
            ctrlGroup1.IsEnabled = false;
            ctrlGroup1.Opacity = 0.5;
            // The header shows the configured serial even when the group stays disabled, so the
            // user can see which powermeter was expected.
            ctrlGroup1.Header = "Alignment 1 #" + Global.Settings.Align1.PowermeterSerial;

            //Check connection states
            if(devAlign1 != null)
            {
                // The group stays disabled at half opacity unless the powermeter opens and both
                // mirror motors were found. The laser wavelength is only sent to the powermeter
                // when a setup is selected.
                if(devAlign1.Open())
                {
                    if(CurrentSetup != null)
                        devAlign1.SetWavelength(CurrentSetup.LaserWavelength);
                    if(motorAlign1X != null && motorAlign1Y != null)
                    {
                        ctrlGroup1.IsEnabled = true;
                        ctrlGroup1.Opacity = 1;
                    }
                }
            }
        }

        /// <summary>
        /// Function to enable/disable inputs for Alignment 2
        /// </summary>
        private void InitGroup2()
        {
            //Disable
            ctrlGroup2.IsEnabled = false;
            ctrlGroup2.Opacity = 0.5;
            ctrlGroup2.Header = "Alignment 2 #" + Global.Settings.Align2.PowermeterSerial;

            //Check if dev is connected
            if(devAlign2 != null)
            {
                // This follows the same rule as InitGroup1, applied to the second powermeter and
                // the alignment 2 mirror motors.
                if(devAlign2.Open())
                {
                    if(CurrentSetup != null)
                        devAlign2.SetWavelength(CurrentSetup.LaserWavelength);
                    if(motorAlign2X != null && motorAlign2Y != null)
                    {
                        ctrlGroup2.IsEnabled = true;
                        ctrlGroup2.Opacity = 1;
                    }
                }
            }
        }

        #endregion

        #region Event Methods

        private void Timer_Tick(object sender, EventArgs e)
        {
            // Each tick reads every assigned powermeter and shows the raw value. A null reading is
            // turned into an exception so that the catch stops the timer. Polling then resumes
            // only when a scan restarts the timer on its way out.
            try
            {
                //Check if it is connected
                if(devAlign1 != null)
                {
                    //Get the current value an display it
                    double? curVal;
                    curVal = devAlign1.GetPower();
                    if(curVal != null)
                    {
                        ctrlAlign1CurrentValue.Text = curVal.Value.ToString();
                    }
                    else
                        throw new Exception();
                }
                if(devAlign2 != null)
                {
                    //Get the current value an display it
                    double? curVal;
                    curVal = devAlign2.GetPower();
                    if(curVal != null)
                    {
                        ctrlAlign2CurrentValue.Text = curVal.Value.ToString();
                    }
                    else
                        throw new Exception();
                }
            }
            catch(Exception)
            {
                timer.Stop();
            }
        }

        /// <summary>
        /// Function for Align 1 Job
        /// </summary>
        private void DoAlign1Job()
        {
            // Alignment 1 needs no linear stage and no detector setup. It scans mirror 1 against
            // powermeter 1 using the Align1 settings and ignores the flag that DoAlignJob returns.
            DoAlignJob("Start Align Laserbeam", motorAlign1X, motorAlign1Y, devAlign1, Global.Settings.Align1, ctrlAlign1CurrentValue);
        }

        /// <summary>
        /// Function for Align 2 Job
        /// </summary>
        private void DoAlign2Job()
        {
            //Check if linear stage is initialized
            if(motorAlignLin == null)
            {
                MessageBox.Show("No linearstage for auto alignment found!");
                return;
            }

            //Move linear stage to given position
            motorAlignLin.MoveTo(Global.Settings.Align2.LinearStagePositionName);

            //Disable buttons
            btn2Start.IsEnabled = false;
            // For alignment 2, the button states are set here, after the linear-stage check, not
            // in btn2Click. When that check fails, btn2Click only resets them afterwards.
            btn2Stop.IsEnabled = true;
            // The scan result is not checked, so the stage is sent to the position named "Open"
            // after every scan that returns.
            DoAlignJob("Start Align Edge-Mirror", motorAlign2X, motorAlign2Y, devAlign2, Global.Settings.Align2, ctrlAlign2CurrentValue);

            //Reset state
            motorAlignLin.MoveTo("Open");
        }

        /// <summary>
        /// Function for Align Pinhole Job
        /// </summary>
        private void DoAlignPinholeJob()
        {
            // Every path out of this try, including the early returns after the missing-hardware
            // messages, runs the finally block. That block turns the cosmic-ray filter off again
            // and repeats detector setup.
            try
            {
                //Checks
                if(motorAlignPinholeX == null || motorAlignPinholeY == null)
                {
                    MessageBox.Show("No motorized mirror found for auto align pinhole!");
                    return;
                }
                if(motorAlignLin == null)
                {
                    MessageBox.Show("No linearstage for auto alignment found!");
                    return;
                }
                //Move linear stage to given position
                motorAlignLin.MoveTo(Global.Settings.AlignPinhole.LinearStagePositionName);

                //Set up detector
                if(CurrentDetector == null)
                    throw new Exception("No detector available");
                // These checks throw rather than return, so the catch shows the message and the
                // finally block still restores the detector.
                if(CurrentSetup == null)
                    throw new Exception("No selected setup");
                //Close spectrometer entrance slit
                PeldaRa.Hardware.Spectrometer.Slit slitSpectrEntrance = CurrentSetup.GetUsedSpectrometers()[0].GetSlitEntrance();
                // Only the first spectrometer of the setup is used. Its entrance slit is set to
                // 3000 before the search and keeps that value throughout the pinhole loop.
                if(slitSpectrEntrance != null)
                    slitSpectrEntrance.Position = 3000;
                //Set filter so removecosmicrays works correctly
                CurrentDetector.SetParameterValue(eParameters.EnableCosmicRayRemovalFilter, true, true);
                //Setup detector
                if(!CurrentDetector.SetupAcquisition())
                    throw new Exception("Detector setup failed");

                //Do search job with every pinhole
                for(int i = 0; i < Global.Settings.AlignPinhole.PinholeIndices.Length; i++)
                {
                    // PinholeIndices and Ranges are paired by index, so Ranges needs at least as
                    // many entries. A missing entry throws, and the catch shows it. Each chosen
                    // range is written into both RangeRough and RangeFine of the pinhole settings,
                    // so every pass for that pinhole uses it. The values remain in Global.Settings
                    // after the job. Example: two indices give two pinhole moves and two scans.
                    Global.ThorlabsPinhole.MoveTo(Global.Settings.AlignPinhole.PinholeIndices[i]);
                    Global.Settings.AlignPinhole.RangeRough = Global.Settings.AlignPinhole.Ranges[i];
                    Global.Settings.AlignPinhole.RangeFine = Global.Settings.AlignPinhole.Ranges[i];
                    // A false result means the scan failed or was stopped and its message has
                    // already been shown. The loop then ends without trying the remaining
                    // pinholes.
                    if(!DoAlignJob(
                                string.Format("Start Align Pinhole {0}µm", Global.Settings.AlignPinhole.Ranges[i]),
                                motorAlignPinholeX,
                                motorAlignPinholeY,
                                CurrentDetector,
                                Global.Settings.AlignPinhole,
                                ctrlAlignPinholeCurrentValue))
                        return;
                    // A stop between pinholes is detected here; it is also caught inside
                    // DoAlignJob, which then shows it and returns false.
                    if(doLoop == false)
                        return;
                }
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                //Setup settings for detector
                if(CurrentDetector != null)
                {
                    // This runs whenever a detector exists, even when CurrentSetup was missing or
                    // detector setup failed. The cosmic-ray filter is therefore switched off again
                    // after every pinhole job that had a detector.
                    CurrentDetector.SetParameterValue(eParameters.EnableCosmicRayRemovalFilter, false, true);
                    CurrentDetector.SetupAcquisition();
                }
            }
        }

        /// <summary>
        /// Function for Align Entrance Job
        /// </summary>
        private void DoAlignEntranceJob()
        {
            // The exposure time in use before the job, restored when the job ends.
            object exposureTime = null;
            try
            {
                //Checks
                if(motorAlignEntranceX == null || motorAlignEntranceY == null)
                {
                    MessageBox.Show("No motorized mirror found for auto align raman!");
                    return;
                }
                if(motorAlignLin == null)
                {
                    MessageBox.Show("No linearstage for auto alignment found!");
                    return;
                }
                //Move linear stage to given position
                motorAlignLin.MoveTo(Global.Settings.AlignEntrance.LinearStagePositionName);

                //Exposure time down
                exposureTime = CurrentDetector.GetParameterValue(eParameters.ExposureTimeMilliseconds);
                // The previous exposure time is read first so that the finally block can restore
                // it. A false result from SetupAcquisition aborts through the catch.
                CurrentDetector.SetParameterValue(eParameters.ExposureTimeMilliseconds, 5.0);
                // The entrance search passes slit value 100 for the X sweep and 3000 for the Y
                // sweep. DoRamanJob shows its own errors and returns false, so its result is not
                // checked here.
                if(!CurrentDetector.SetupAcquisition())
                    throw new Exception("Detector setup failed");

                //Do search job
                DoRamanJob(
                    "Start Align Entrance",
                    motorAlignEntranceX,
                    motorAlignEntranceY,
                    Global.Settings.AlignEntrance,
                    100,
                    3000);
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                //Setup settings for detector
                if(CurrentDetector != null)
                {
                    // exposureTime is still null when the job returned or failed before reading
                    // it, and the exposure is then left as it is. SetupAcquisition runs either
                    // way.
                    if(exposureTime != null)
                        CurrentDetector.SetParameterValue(eParameters.ExposureTimeMilliseconds, exposureTime);
                    CurrentDetector.SetupAcquisition();
                }
            }
        }

        /// <summary>
        /// Function to set mirror 1 position in setup
        /// </summary>
        private void Align1SetInSetup()
        {
            //Get current positions
            double? pos1;
            double? pos2;
            // Nothing is written unless both motors exist. The positions are read from the motors
            // as they stand now, so this records wherever the last scan or manual move left the
            // mirror.
            if(motorAlign1X == null || motorAlign1Y == null)
                return;
            pos1 = motorAlign1X.GetPosition();
            pos2 = motorAlign1Y.GetPosition();

            //Set new values
            PeldaRa.Hardware.Setup.Object obj = CurrentSetup.GetObjectByID(motorAlign1X.GetCompleteID());
            // The setup object is looked up by the X motor's complete ID only. Position1 takes the
            // X reading and Position2 the Y reading, each as plain ToString text. CurrentSetup is
            // not checked here because BtnSave_Click returns early when it is null.
            if(obj != null)
            {
                obj.SetValue("Position1", pos1.Value.ToString());
                obj.SetValue("Position2", pos2.Value.ToString());
            }
        }

        /// <summary>
        /// Function to set mirror 2 position in setup
        /// </summary>
        private void Align2SetInSetup()
        {
            //Get current positions
            double? pos1;
            double? pos2;
            // These are the same steps as Align1SetInSetup, applied to the alignment 2 mirror
            // motors and the setup object of motorAlign2X.
            if(motorAlign2X == null || motorAlign2Y == null)
                return;
            pos1 = motorAlign2X.GetPosition();
            pos2 = motorAlign2Y.GetPosition();

            //Set new values
            PeldaRa.Hardware.Setup.Object obj = CurrentSetup.GetObjectByID(motorAlign2X.GetCompleteID());
            if(obj != null)
            {
                obj.SetValue("Position1", pos1.Value.ToString());
                obj.SetValue("Position2", pos2.Value.ToString());
            }
        }

        /// <summary>
        /// Function to set align pinhole position in setup
        /// </summary>
        private void AlignPinholeSetInSetup()
        {
            //Get current positions
            double? pos1;
            double? pos2;
            // These are the same steps as Align1SetInSetup, applied to the pinhole mirror. The
            // object is found by the ID of motorAlignPinholeX.
            if(motorAlignPinholeX == null || motorAlignPinholeY == null)
                return;
            pos1 = motorAlignPinholeX.GetPosition();
            pos2 = motorAlignPinholeY.GetPosition();

            //Set new values
            PeldaRa.Hardware.Setup.Object obj = CurrentSetup.GetObjectByID(motorAlignPinholeX.GetCompleteID());
            if(obj != null)
            {
                obj.SetValue("Position1", pos1.Value.ToString());
                obj.SetValue("Position2", pos2.Value.ToString());
            }
        }

        /// <summary>
        /// Function to set align entrance position in setup
        /// </summary>
        private void AlignEntranceSetInSetup()
        {
            //Get current positions
            double? pos1;
            double? pos2;
            // These are the same steps as Align1SetInSetup, applied to the entrance mirror. The
            // object is found by the ID of motorAlignEntranceX.
            if(motorAlignEntranceX == null || motorAlignEntranceY == null)
                return;
            pos1 = motorAlignEntranceX.GetPosition();
            pos2 = motorAlignEntranceY.GetPosition();

            //Set new values
            PeldaRa.Hardware.Setup.Object obj = CurrentSetup.GetObjectByID(motorAlignEntranceX.GetCompleteID());
            if(obj != null)
            {
                obj.SetValue("Position1", pos1.Value.ToString());
                obj.SetValue("Position2", pos2.Value.ToString());
            }
        }

        /// <summary>
        /// Event method for PopupClosed
        /// </summary>
        /// <paramname="sender"></param>
        /// <paramname="e"></param>
        private void ctrlPopupSettings_PopupClosed(object sender, RoutedEventArgs e)
        {
            //Which button was the origin
            if(sender == ctrlPopupSettings)
            {
                //Save settings
                SaveSettings();
            }
            else if(sender == ctrlPopupSettingsAlign1)
            {
                // The general settings popup saves through SaveSettings at once. Each group popup
                // only writes its control's values back into its Global.Settings group, and those
                // values reach Global.SaveSettings later, for example on Unloaded.
                ctrlSettingsAlign1.Exit(Global.Settings.Align1);
            }
            else if(sender == ctrlPopupSettingsAlign2)
            {
                ctrlSettingsAlign2.Exit(Global.Settings.Align2);
            }
            else if(sender == ctrlPopupSettingsAlignPinhole)
            {
                ctrlSettingsAlignPinhole.Exit(Global.Settings.AlignPinhole);
            }
            else if(sender == ctrlPopupSettingsAlignEntrance)
            {
                ctrlSettingsAlignEntrance.Exit(Global.Settings.AlignEntrance);
            }
        }

        /// <summary>
        /// Event method for btnClick
        /// </summary>
        /// <paramname="sender"></param>
        /// <paramname="e"></param>
        private void btn1Click(object sender, RoutedEventArgs e)
        {
            // The job runs synchronously inside this handler. The Stop branch can only run while
            // the job pumps events through DoEvents; there it clears doLoop, so the scan loop
            // throws "Aborted" at its next entry.
            if(sender == btn1Start)
            {
                //Disable buttons
                btn1Start.IsEnabled = false;
                btn1Stop.IsEnabled = true;
                // doLoop is reset here so that an earlier Stop does not abort this run
                // immediately.
                doLoop = true;
                //Do job
                DoAlign1Job();
                //Enable buttons
                btn1Start.IsEnabled = true;
                btn1Stop.IsEnabled = false;
            }
            else if(sender == btn1Stop)
            {
                //Enable buttons
                doLoop = false;
                // The buttons are reset at once. The running job then sees doLoop false and
                // unwinds, and the Start branch sets the same states again when DoAlign1Job
                // returns.
                btn1Start.IsEnabled = true;
                btn1Stop.IsEnabled = false;
            }
        }

        /// <summary>
        /// Event method for btnClick
        /// </summary>
        /// <paramname="sender"></param>
        /// <paramname="e"></param>
        private void btn2Click(object sender, RoutedEventArgs e)
        {
            // The Start case sets no button states before the job. DoAlign2Job sets them after its
            // linear-stage check, and they are reset below once it returns.
            if(sender == btn2Start)
            {
                //Do job
                doLoop = true;
                DoAlign2Job();
                //Enable buttons
                btn2Start.IsEnabled = true;
                btn2Stop.IsEnabled = false;
            }
            else if(sender == btn2Stop)
            {
                //Enable buttons
                doLoop = false;
                btn2Start.IsEnabled = true;
                btn2Stop.IsEnabled = false;
            }
        }

        /// <summary>
        /// Event method for btnClick
        /// </summary>
        /// <paramname="sender"></param>
        /// <paramname="e"></param>
        private void btnPinholeClick(object sender, RoutedEventArgs e)
        {
            // In the pinhole job, doLoop is also checked between pinholes. A Stop therefore ends
            // the loop over pinholes as well as the current scan.
            if(sender == btnPinholeStart)
            {
                //Disable buttons
                btnPinholeStart.IsEnabled = false;
                btnPinholeStop.IsEnabled = true;
                doLoop = true;
                //Do job
                DoAlignPinholeJob();
                //Enable buttons
                btnPinholeStart.IsEnabled = true;
                btnPinholeStop.IsEnabled = false;
            }
            else if(sender == btnPinholeStop)
            {
                //Enable buttons
                doLoop = false;
                btnPinholeStart.IsEnabled = true;
                btnPinholeStop.IsEnabled = false;
            }
        }

        /// <summary>
        /// Event method for btnClick
        /// </summary>
        /// <paramname="sender"></param>
        /// <paramname="e"></param>
        private void btnRamanClick(object sender, RoutedEventArgs e)
        {
            // A Stop here reaches DoSingleRamanJob, which checks doLoop before each point of a
            // sweep.
            if(sender == btnRamanStart)
            {
                //Disable buttons
                btnRamanStart.IsEnabled = false;
                btnRamanStop.IsEnabled = true;
                doLoop = true;
                //Do job
                DoAlignEntranceJob();
                //Enable buttons
                btnRamanStart.IsEnabled = true;
                btnRamanStop.IsEnabled = false;
            }
            else if(sender == btnRamanStop)
            {
                //Enable buttons
                doLoop = false;
                btnRamanStart.IsEnabled = true;
                btnRamanStop.IsEnabled = false;
            }
        }

        /// <summary>
        /// Event function for btnClick
        /// </summary>
        /// <paramname="sender"></param>
        /// <paramname="e"></param>
        private void btnAutomatic_Click(object sender, RoutedEventArgs e)
        {
            if(sender == BtnAutomaticStart)
            {
                //Disable buttons
                BtnAutomaticStart.IsEnabled = false;
                BtnAutomaticStop.IsEnabled = true;
                BtnSaveAll.IsEnabled = false;
                doLoop = true;

                // numTasks counts the enabled groups and becomes the progress maximum. Example:
                // with Align1 and AlignPinhole enabled, Maximum is 2 and Value steps to 1 and then
                // 2 as each job starts.
                int numTasks = 0;
                if(Global.Settings.Align1.IsEnabled)
                    numTasks++;
                if(Global.Settings.Align2.IsEnabled)
                    numTasks++;
                if(Global.Settings.AlignPinhole.IsEnabled)
                    numTasks++;
                if(Global.Settings.AlignEntrance.IsEnabled)
                    numTasks++;

                CtrlAutomaticProgressComplete.Value = 0;
                CtrlAutomaticProgressComplete.Maximum = numTasks;

                //Do jobs
                AutomaticListBoxItem item = new AutomaticListBoxItem();
                // Each enabled job adds a status row, and that row shows the success image as soon
                // as the job method returns. The job methods return no value to this handler.
                if(Global.Settings.Align1.IsEnabled)
                {
                    CtrlAutomaticProgressComplete.Value += 1;
                    item = new AutomaticListBoxItem { Text = "Aligning Laserbeam" };
                    ctrlListBoxStatus.Items.Add(item);
                    DoAlign1Job();
                    item.CtrlImageSuccess.Visibility = Visibility.Visible;
                }
                // After a Stop, the sequence ends here. The Stop branch has already reset all
                // three buttons, so returning early leaves them in the stopped state.
                if(doLoop == false)
                    return;

                if(Global.Settings.Align2.IsEnabled)
                {
                    CtrlAutomaticProgressComplete.Value += 1;
                    item = new AutomaticListBoxItem { Text = "Aligning Edge-Filter" };
                    ctrlListBoxStatus.Items.Add(item);
                    DoAlign2Job();
                    item.CtrlImageSuccess.Visibility = Visibility.Visible;
                }
                if(doLoop == false)
                    return;

                if(Global.Settings.AlignPinhole.IsEnabled)
                {
                    CtrlAutomaticProgressComplete.Value += 1;
                    item = new AutomaticListBoxItem { Text = "Aligning Pinhole" };
                    ctrlListBoxStatus.Items.Add(item);
                    DoAlignPinholeJob();
                    item.CtrlImageSuccess.Visibility = Visibility.Visible;
                }
                if(doLoop == false)
                    return;

                if(Global.Settings.AlignEntrance.IsEnabled)
                {
                    CtrlAutomaticProgressComplete.Value += 1;
                    item = new AutomaticListBoxItem { Text = "Aligning Spectrometer-Entrance" };
                    ctrlListBoxStatus.Items.Add(item);
                    DoAlignEntranceJob();
                    item.CtrlImageSuccess.Visibility = Visibility.Visible;
                }

                //Enable buttons
                BtnAutomaticStart.IsEnabled = true;
                // This point is reached only when no Stop came between the jobs. BtnSaveAll is
                // enabled again only on this path, because the Stop branch disables it.
                BtnAutomaticStop.IsEnabled = false;
                BtnSaveAll.IsEnabled = true;
            }
            else if(sender == BtnAutomaticStop)
            {
                //Enable buttons
                doLoop = false;

                BtnAutomaticStart.IsEnabled = true;
                BtnAutomaticStop.IsEnabled = false;
                BtnSaveAll.IsEnabled = false;
            }
        }

        /// <summary>
        /// Event function for btnClick
        /// </summary>
        /// <paramname="sender"></param>
        /// <paramname="e"></param>
        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            // All save actions need a selected setup. A single Save button acts only when its
            // group is enabled in the settings, while Save All handles every enabled group.
            // SaveSetups runs after any click that gets past this check, even when no branch
            // matched.
            if(CurrentSetup == null)
                return;
            if(sender == BtnAlign1Save && Global.Settings.Align1.IsEnabled)
            {
                Align1SetInSetup();
            }
            else if(sender == BtnAlign2Save && Global.Settings.Align2.IsEnabled)
            {
                Align2SetInSetup();
            }
            else if(sender == BtnPinholeSave && Global.Settings.AlignPinhole.IsEnabled)
            {
                AlignPinholeSetInSetup();
            }
            else if(sender == BtnEntranceSave && Global.Settings.AlignEntrance.IsEnabled)
            {
                AlignEntranceSetInSetup();
            }
            else if(sender == BtnSaveAll)
            {
                if(Global.Settings.Align1.IsEnabled)
                    Align1SetInSetup();
                if(Global.Settings.Align2.IsEnabled)
                    Align2SetInSetup();
                if(Global.Settings.AlignPinhole.IsEnabled)
                    AlignPinholeSetInSetup();
                if(Global.Settings.AlignEntrance.IsEnabled)
                    AlignEntranceSetInSetup();
            }
            PeldaRa.Hardware.Hardware.SaveSetups();
        }

        /// <summary>
        /// Event function for btnClick
        /// </summary>
        /// <paramname="sender"></param>
        /// <paramname="e"></param>
        private void BtnRestore_Click(object sender, RoutedEventArgs e)
        {
            // With no setup selected, the click does nothing. Otherwise SetupShouldReset is set
            // before SetSetup(true) is called on the current setup.
            if(CurrentSetup == null)
                return;
            //Restore setup configurations
            CurrentSetup.SetupShouldReset = true;
            CurrentSetup.SetSetup(true);
        }

        /// <summary>
        /// Function to get the value of detector or powermeter
        /// </summary>
        /// <paramname="detector"></param>
        /// <returns></returns>
        private double? GetDetectorValue(object detector)
        {
            // The parameter is typed object so that one scan routine can serve both a PM101U
            // powermeter and a DetectorBase. Any other type yields null, and a null reading aborts
            // a scan.
            PM101U.Device device = detector as PM101U.Device;
            //Check it is a powermeter
            if(device != null)
            {
                //Get power and specifiy output to µW
                double? power = device.GetPower();
                // A null power stays null through the lifted multiplication. Example: a reading of
                // 0.0025 is returned as 2.5.
                double outputFactor = 1000;
                return power * outputFactor;
            }
            //Check if it is a detector
            else if(detector is DetectorBase)
            {
                //Acquire a frame
                PeldaRa.Document.Frame frame = ((DetectorBase)detector).AcquireFrame();
                // Two frames are taken back to back. RemoveCosmicRays is called on the second
                // frame with the first as reference, and the Y value of the highest peak is the
                // reading. A null frame or a missing peak gives null.
                if(frame == null)
                    return null;
                //Acquire a second frame which we can use RemoveCosmicRays
                PeldaRa.Document.Frame frame2 = ((DetectorBase)detector).AcquireFrame();
                if(frame2 == null)
                    return null;
                frame2.RemoveCosmicRays(frame);

                //Get max peak value and position
                Point? value = frame2.SearchMaxPeakPosition();
                if(value == null)
                    return null;
                return value.Value.Y;
            }
            else
                return null;
        }

        /// <summary>
        /// Function to execute basic alignment job
        /// </summary>
        /// <paramname="infoText"></param>
        /// <paramname="motX"></param>
        /// <paramname="motY"></param>
        /// <paramname="detector"></param>
        /// <paramname="settings"></param>
        /// <paramname="valueControl"></param>
        /// <returns></returns>
        private bool DoAlignJob(string infoText, Motor motX, Motor motY, object detector, SettingsUsage settings, TextBlock valueControl)
        {
            //Reset progressbar
            CtrlProgressBar.Value = 0;

            //Checks
            if(motX == null || motY == null)
            {
                MessageBox.Show("Alignment motors missing!");
                return false;
            }

            //Build AcqData frame
            AcqData acqData = new AcqData(
                settings.RangeRough,
                settings.StepsRough,
                new Point(
                    motX.GetPosition().Value,
                    motY.GetPosition().Value));

            //Check if image should be build with fine steps
            bool retVal = false;
            // Mapping rebuilds the grid from the current motor positions and scans it. When
            // FineIsEnabled, it then scans a fine grid centred where the rough scan left the
            // motors, which is its best point, and returns the last scan's flag. Cross keeps the
            // rough grid and scans only its middle row and column. Any other mode scans nothing
            // and returns false.
            switch(settings.Mode)
            {
                case JobModes.Mapping:
                    //Do search job with rough steps
                    acqData = new AcqData(
                        settings.RangeRough,
                        settings.StepsRough,
                        new Point(
                            motX.GetPosition().Value,
                            motY.GetPosition().Value));
                    // SelectAllPositions prepares the whole grid for the scan overload, which
                    // measures only entries holding -1.
                    acqData.SelectAllPositions();
                    retVal = DoAlignJob(
                        infoText,
                        motX,
                        motY,
                        detector,
                        acqData,
                        valueControl);
                    if(settings.FineIsEnabled)
                    {
                        //Do search job with fine steps
                        acqData = new AcqData(
                            settings.RangeFine,
                            settings.StepsFine,
                            new Point(
                                motX.GetPosition().Value,
                                motY.GetPosition().Value));
                        acqData.SelectAllPositions();
                        retVal = DoAlignJob(
                            infoText,
                            motX,
                            motY,
                            detector,
                            acqData,
                            valueControl);
                    }
                    break;
                case JobModes.Cross:
                    // Only entries set to -1 are measured. Example: Stride 5 gives middlePoint 2,
                    // so indices 10 to 14 and 2, 7, 12, 17, 22 are marked. That is nine distinct
                    // points, with index 12 shared.
                    int scanpointsCount = acqData.Stride;
                    //for every point in cross
                    int middlePoint = scanpointsCount / 2;
                    for(int i = 0; i < scanpointsCount; i++)
                    {
                        acqData.ValueArray[middlePoint * scanpointsCount + i] = -1;
                        acqData.ValueArray[scanpointsCount * i + middlePoint] = -1;
                    }
                    return DoAlignJob(
                        infoText,
                        motX,
                        motY,
                        detector,
                        acqData,
                        valueControl);
                default:
                    break;
            }
            return retVal;
        }

        /// <summary>
        /// Function to execute basic alignment job
        /// </summary>
        /// <paramname="infoText"></param>
        /// <paramname="motX"></param>
        /// <paramname="motY"></param>
        /// <paramname="detector"></param>
        /// <paramname="acqData"></param>
        /// <paramname="valueControl"></param>
        /// <returns></returns>
        internal bool DoAlignJob(string infoText, Motor motX, Motor motY, object detector, AcqData acqData, TextBlock valueControl)
        {
            // posX and posY stay null until the start position has been read. The catch therefore
            // moves the motors back only when a start position is known.
            int? posX = null;
            int? posY = null;
            try
            {
                //Disable Plots
                ctrlImageOutput.Visibility = Visibility.Visible;
                ctrlChartOutput.Visibility = Visibility.Collapsed;

                //Stop timer and wait some time before we start
                timer.Stop();
                // The timer was stopped because DispatcherTimer ticks would otherwise be handled
                // during the DoEvents loop below, while the scan reads the same devices. Every
                // exit path starts it again. The 500 ms pause comes before any motor moves.
                System.Threading.Thread.Sleep(500);

                //Checks
                if(motX == null || motY == null)
                    throw new Exception("Alignment motors missing!");
                if(detector == null)
                    throw new Exception("Detector is missing. Check settings!");

                //Get current positions
                posX = (int)motX.GetPosition().Value;
                // Motor positions are truncated to int. The scan compares these values with the
                // grid positions to skip moves on an axis that does not change.
                posY = (int)motY.GetPosition().Value;

                //Write infotext
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    // Dispatcher.Invoke runs the log calls on the UI thread. This method is
                    // entered from a click handler on that thread, so the calls run immediately.
                    PeldaRa.Library.Global.application.UserInterface.AddMessage("---- " + infoText + "----");
                    PeldaRa.Library.Global.application.UserInterface.AddMessage(
                        string.Format(
                            "Current x-position: {0}",
                            posX.Value
                        )
                    );
                    PeldaRa.Library.Global.application.UserInterface.AddMessage(
                        string.Format(
                            "Current y-position: {0}",
                            posY.Value
                        )
                    );
                }));

                //Build data
                double lowestValue = double.MaxValue;
                // These locals are captured by the background task and written there. The UI
                // thread reads them only after isFinished is set. The starting extremes make the
                // first reading replace both lowestValue and highestValue.
                double highestValue = double.MinValue;
                int highestValuePos = 0;
                int xBestPos = 0;
                int yBestPos = 0;

                //Create wait lock
                bool isFinished = false;
                // errorOccured and errorText carry a failure out of the task. The task's own catch
                // consumes the exception, so the continuation always runs and sets isFinished.
                bool errorOccured = false;
                string errorText = "";

                //Do search job
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        //Do search job
                        long prevPosX = posX.Value;
                        long prevPosY = posY.Value;
                        // prevPosX and prevPosY hold where each axis was last sent, so an axis is
                        // only moved when the next marked entry needs a different coordinate.
                        for(int i = 0; i < acqData.ValueArray.Length; i++)
                        {
                            // This check runs before every entry, marked or not. A Stop click
                            // handled by DoEvents makes the next check throw "Aborted", which ends
                            // up as errorText.
                            if(doLoop == false)
                                throw new Exception("Aborted");
                            // Entries not holding -1 are skipped. Each measured entry is
                            // overwritten with its reading, which also gives the bitmap its value
                            // for that entry.
                            if(acqData.ValueArray[i] == -1)
                            {
                                (int newX, int newY) = acqData.GetPositionsFromArrayIndex(i);

                                //Check if previous movement should be done
                                if(newX != prevPosX)
                                {
                                    if(!motX.MoveTo(newX))
                                        throw new Exception("Error moving x-axis");
                                    prevPosX = newX;
                                }

                                if(newY != prevPosY)
                                {
                                    if(!motY.MoveTo(newY))
                                        throw new Exception("Error moving y-axis");
                                    prevPosY = newY;
                                }

                                //Get value
                                double? power = GetDetectorValue(detector);
                                // A null reading makes .Value throw InvalidOperationException. The
                                // task's catch records that as the error, and the motors are later
                                // returned to the start.
                                acqData.ValueArray[i] = power.Value;
                                //Check for lowest
                                if(power.Value < lowestValue)
                                {
                                    //Save lowest value
                                    lowestValue = power.Value;
                                }
                                //Check for highest
                                if(power.Value > highestValue)
                                {
                                    //Save highest value
                                    highestValue = power.Value;
                                    // The comparison is strictly greater-than, so when readings
                                    // are equal the first point scanned stays the best.
                                    highestValuePos = i;
                                    xBestPos = newX;
                                    yBestPos = newY;
                                }

                                // Invoke blocks the worker until the UI thread, spinning in the
                                // DoEvents loop, has redrawn the bitmap, the labels and both
                                // progress bars. Example: entry 12 of 25 sets both bars to 48.
                                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    //Write to image
                                    valueControl.Text = power.Value.ToString();
                                    ctrlImageOutput.Source = acqData.CreateBitmap();
                                    ctrlMinValue.Text = "Min: " + lowestValue.ToString();
                                    ctrlMaxValue.Text = "Max: " + highestValue.ToString();
                                    CtrlProgressBar.Value = (double)i / (double)acqData.ValueArray.Length * 100;
                                    CtrlAutomaticProgressJob.Value = (double)i / (double)acqData.ValueArray.Length * 100;
                                }));
                            }
                        }
                    }
                    catch(Exception ex)
                    {
                        errorOccured = true;
                        errorText = ex.Message;
                    }
                }).ContinueWith(t =>
                {
                    // TaskScheduler.FromCurrentSynchronizationContext queues this continuation on
                    // the UI thread, so this method has to be called from the UI thread. The
                    // DoEvents loop below is what lets the continuation run.
                    isFinished = true;
                    //Do ending (in main thread)
                }, TaskScheduler.FromCurrentSynchronizationContext());

                //Endless loop to keep render thread working
                while(isFinished == false)
                {
                    // This loop spins on the UI thread while pumping events. That keeps the window
                    // responsive and lets the worker's Invoke calls, Stop clicks and the
                    // continuation run.
                    PeldaRa.Library.Global.application.DoEvents();
                }

                //Exception must be thrown here on main thread not sub thread
                if(errorOccured)
                    throw new Exception(errorText);

                //Search finished -> go to best value
                motX.MoveTo(xBestPos);
                // After a complete scan, the motors go to the best grid point found. The results
                // of these MoveTo calls are not checked.
                motY.MoveTo(yBestPos);

                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    PeldaRa.Library.Global.application.UserInterface.AddMessage(
                        string.Format(
                            "Found x-position at {0}",
                            xBestPos
                        )
                    );
                    PeldaRa.Library.Global.application.UserInterface.AddMessage(
                        string.Format(
                            "Found y-position at {0}",
                            yBestPos
                        )
                    );
                }));

                //Resume timer
                timer.Start();
                return true;
            }
            catch(Exception ex)
            {
                // On any failure, including "Aborted", the motors return to where the scan
                // started, the message is shown and polling resumes. The caller receives false.
                if(motX != null && motY != null)
                {
                    if(posX != null && posY != null)
                    {
                        motX.MoveTo(posX.Value);
                        motY.MoveTo(posY.Value);
                    }
                }
                MessageBox.Show(ex.Message);
                //Resume timer
                timer.Start();
                return false;
            }
        }


        /// <summary>
        /// Function to execute raman alignment job
        /// </summary>
        /// <paramname="infoText"></param>
        /// <paramname="motX"></param>
        /// <paramname="motY"></param>
        /// <paramname="settings"></param>
        /// <paramname="slitValueX"></param>
        /// <paramname="slitValueY"></param>
        /// <returns></returns>
        private bool DoRamanJob(string infoText, Motor motX, Motor motY, SettingsUsage settings, int slitValueX, int slitValueY)
        {
            int? posX = null;
            int? posY = null;
            try
            {
                //Disable Plots
                ctrlImageOutput.Visibility = Visibility.Collapsed;
                // This job shows a line chart instead of the grid image, because each sweep covers
                // only one axis.
                ctrlChartOutput.Visibility = Visibility.Visible;

                //Stop timer
                timer.Stop();

                //Checks
                if(AcquisitionControl == null)
                    throw new Exception("No acquisition window open!");
                if(motX == null || motY == null)
                    throw new Exception("Alignment motors missing!");
                if(CurrentSetup == null)
                    throw new Exception("No selected setup");

                //Get current positions
                posX = (int)motX.GetPosition().Value;
                posY = (int)motY.GetPosition().Value;

                //Position to work on
                int xBestPos = posX.Value;
                int yBestPos = posY.Value;
                // The rough step count is used for both rough sweeps. The fine sweeps use
                // StepsFine.
                int numSteps = settings.StepsRough;

                //Write infotext
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    PeldaRa.Library.Global.application.UserInterface.AddMessage("---- " + infoText + "----");
                    PeldaRa.Library.Global.application.UserInterface.AddMessage(
                        string.Format(
                            "Current x-position: {0}",
                            posX.Value
                        )
                    );
                    PeldaRa.Library.Global.application.UserInterface.AddMessage(
                        string.Format(
                            "Current y-position: {0}",
                            posY.Value
                        )
                    );
                }));

                //Set center wavelength
                double toWl = PeldaRa.Library.Math.Conversion.ChangeUnit(520, Unit.Nanometer, Unit.Joule, CurrentSetup.LaserWavelength);
                // The fixed value 520 is converted from Nanometer to Joule, with the laser
                // wavelength passed as reference. The result is sent to SetWavelength before any
                // sweep.
                CurrentSetup.SetWavelength(toWl, true, false);

                //Create finish flag
                bool isFinished = false;
                // Unlike DoAlignJob, the task here has no catch. Its exception is read from the
                // finished task in the continuation and kept in taskError.
                Exception taskError = null;

                //Do job
                Task.Factory.StartNew(() =>
                {
                    //Open first slit aperture
                    PeldaRa.Hardware.Spectrometer.Slit slitSpectrEntrance = CurrentSetup.GetUsedSpectrometers()[0].GetSlitEntrance();
                    try
                    {
                        // Y is swept first with the slit at slitValueY, then X with the slit at
                        // slitValueX. Each sweep leaves its motor at its best point, so the X
                        // sweep runs with Y already at its best position.
                        if(slitSpectrEntrance != null)
                            slitSpectrEntrance.Position = slitValueY;
                        yBestPos = DoSingleRamanJob(motY, (int)motY.GetPosition().Value, settings.RangeRough, numSteps);
                        if(slitSpectrEntrance != null)
                        {
                            slitSpectrEntrance.Position = slitValueX;
                        }
                        xBestPos = DoSingleRamanJob(motX, (int)motX.GetPosition().Value, settings.RangeRough, numSteps);

                        // The fine sweeps repeat Y and then X around the rough results, using
                        // RangeFine and StepsFine, while the slit stays at slitValueX.
                        if(settings.FineIsEnabled)
                        {
                            yBestPos = DoSingleRamanJob(motY, (int)motY.GetPosition().Value, settings.RangeFine, settings.StepsFine);
                            xBestPos = DoSingleRamanJob(motX, (int)motX.GetPosition().Value, settings.RangeFine, settings.StepsFine);
                        }
                    }
                    finally
                    {
                        if(slitSpectrEntrance != null)
                        {
                            // Whether the sweeps succeed or throw, the slit is put back to the
                            // value the spectrometer stage reports, when that value is not null.
                            int? tmpVal = CurrentSetup.GetUsedSpectrometers()[0].Stage.GetEntranceSlitValue();
                            if(tmpVal != null)
                                slitSpectrEntrance.Position = tmpVal.Value;
                        }
                    }
                }).ContinueWith(t =>
                {
                    // GetBaseException unwraps the AggregateException, so the message shown is the
                    // one thrown in the sweep, such as "Aborted".
                    if(t.Exception != null)
                        taskError = t.Exception.GetBaseException();
                    isFinished = true;
                    //Do ending (in main thread)
                }, TaskScheduler.FromCurrentSynchronizationContext());

                //Endless loop to keep render thread working
                while(isFinished == false)
                {
                    // This works like the loop in DoAlignJob: the UI thread spins, pumping events,
                    // until the continuation sets isFinished.
                    PeldaRa.Library.Global.application.DoEvents();
                }

                //Exception must be thrown here on main thread not sub thread
                if(taskError != null)
                    throw new Exception(taskError.Message);

                // xBestPos and yBestPos hold the values set by the task. If a sweep failed, the
                // error is thrown above, so these values are never logged.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    PeldaRa.Library.Global.application.UserInterface.AddMessage(
                        string.Format(
                            "Found x-position at {0}",
                            xBestPos
                        )
                    );
                    PeldaRa.Library.Global.application.UserInterface.AddMessage(
                        string.Format(
                            "Found y-position at {0}",
                            yBestPos
                        )
                    );
                }));

                //Resume timer
                timer.Start();
                return true;
            }
            catch(Exception ex)
            {
                // Both motors return to their start positions on any error, including a Stop,
                // because a sweep may have left them anywhere in its range.
                if(motX != null && motY != null)
                {
                    if(posX != null && posY != null)
                    {
                        motX.MoveTo(posX.Value);
                        motY.MoveTo(posY.Value);
                    }
                }
                MessageBox.Show(ex.Message);
                //Resume timer
                timer.Start();
                return false;
            }
        }

        /// <summary>
        /// Sweeps one motor along a line around startPosition and takes a frame at each point. Each
        /// point is scored by the Y of its highest peak, and the curve is plotted as it grows. At
        /// the end the motor moves to the best position, which is returned. This runs on
        /// DoRamanJob's worker thread and reads CurrentDetector directly.
        /// </summary>
        private int DoSingleRamanJob(Motor mot, int startPosition, int range, int numStep)
        {
            int xBestPos = startPosition;
            // The sweep covers startPosition ± range in steps of 2*range/numStep, using integer
            // division. Example: range 100, numStep 8 gives jumpUnits 25 and nine points, 75 apart
            // on each side of the start. If 2*range is smaller than numStep, jumpUnits is raised
            // to 1; numStep 0 throws DivideByZeroException.
            int defRange = range * 2;
            int jumpUnits = System.Math.Max(1, defRange / numStep);
            // Each point holds a motor position in X. Y starts at 0 and is replaced by each
            // reading, so the chart shows the curve measured so far, with unmeasured points still
            // at 0.
            List<Point> points = new List<Point>();
            for(int i = (startPosition - range); i <= (startPosition + range); i += jumpUnits)
            {
                points.Add(new Point(i, 0));
            }

            //Create loop to get values
            double maxValue = double.MinValue;
            for(int i = 0; i < points.Count; i++)
            {
                // A Stop throws "Aborted". DoRamanJob's continuation turns it into a shown
                // message, and the motors return to their start positions.
                if(doLoop == false)
                    throw new Exception("Aborted");
                //Get calculated Position
                int newX = (int)points[i].X;

                //Move to new position
                if(!mot.MoveTo(newX))
                    throw new Exception("Error moving axis");

                //Do screen first
                PeldaRa.Document.Frame posFrame = null;
                posFrame = CurrentDetector.AcquireFrame();
                // The cast to Point throws when SearchMaxPeakPosition finds no peak, which fails
                // the whole sweep.
                Point posPeakInfo = (Point)posFrame.SearchMaxPeakPosition();
                // The comparison is strictly greater-than, so on equal peaks the earlier position
                // stays the best.
                if(posPeakInfo.Y > maxValue)
                {
                    //Save new maxValue
                    maxValue = posPeakInfo.Y;
                    xBestPos = newX;
                }

                //Write to list
                points[i] = new Point(points[i].X, posPeakInfo.Y);

                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    //Write to image
                    ctrlChartOutput.Clear();
                    ctrlChartOutput.AddData(points.ToArray(), System.Windows.Media.Colors.Orange);
                    ctrlChartOutput.Update();
                    // In this mode the minimum label is fixed at 0, because lowest values are not
                    // tracked.
                    ctrlMinValue.Text = "Min: " + 0.ToString();
                    ctrlMaxValue.Text = "Max: " + maxValue.ToString();
                    // The bars show the share of points finished before this one. Example: point 4
                    // of 9 sets them to about 44.4.
                    CtrlProgressBar.Value = (double)i / (double)points.Count * 100;
                    CtrlAutomaticProgressJob.Value = (double)i / (double)points.Count * 100;
                }));
            }

            // A failed final move throws, and DoRamanJob then returns both motors to their start
            // positions.
            if(!mot.MoveTo(xBestPos))
                throw new Exception("Error moving axis");
            return xBestPos;
        }
        #endregion
    }
}
