using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using ActiproSoftware.Shared.Media.Imaging;
using PeldaRa.Controls;
using PeldaRa.Controls.Acquisition;
using PeldaRa.Controls.Document;
using PeldaRa.Controls.Document.Views;
using PeldaRa.Controls.Editors;
using PeldaRa.Controls.Windows;
using PeldaRa.Document;
using PeldaRa.Document.Serializable;
using PeldaRa.Hardware.ArduinoHardware;
using PeldaRa.Hardware.Detector;
using PeldaRa.Hardware.LightSource;
using PeldaRa.Hardware.Microscope;
using PeldaRa.Hardware.Setup;
using PeldaRa.Library;
using PeldaRa.Library.Math;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Library.Tools;
using System.ComponentModel;
using System.IO;
using BRARARIO.Hardware.PowerBoard.Devices;
using BRARARIO.Hardware.PowerBoard.Classes;
using System.Windows.Threading;
using Object = PeldaRa.Hardware.Setup.Object;
using Group = PeldaRa.Document.Serializable.Group;
using Item = PeldaRa.Document.Serializable.Item;
using Motor = PeldaRa.Hardware.ArduinoHardware.Motor;
using Frame = PeldaRa.Document.Frame;
using ErrorEventArgs = PeldaRa.Hardware.Detector.ErrorEventArgs;
using ErrorEventHandler = PeldaRa.Hardware.Detector.ErrorEventHandler;
using File = System.IO.File;
using Parameter = PeldaRa.Hardware.Setup.Parameter;


namespace PeldaRa.Controls.Acquisition
{
    /// <summary>
    /// A document control that hosts the acquisition toolbar and timer and implements
    /// IAcquisitionControl. The acquisition itself runs in the detector, and this class reacts to
    /// the detector's events.
    /// </summary>
    public class AcquisitionControl : DocumentControl, IAcquisitionControl
    {
        /// <summary>
        /// Created in the constructor, even in design mode, so the properties that read toolbar
        /// elements never see null. Its start, focus and stop buttons and its detectorSelection
        /// drive this control.
        /// </summary>
        private AcquisitionToolBar toolBar;
        /// <summary>
        /// Stays null in design mode. SetAccumulationFrame checks for null, but the detector event
        /// handlers use it directly.
        /// </summary>
        private TimerProgressControl ctrlAcquisitionTimer;

        /// <summary>
        /// Within this class it is set only by AcquisitionControl_Loaded, and only when no
        /// acquisition is running at load time.
        /// </summary>
        public bool isInitialized = false;
        /// <summary>
        /// Selects focus (continuous) or single-shot mode. StartThread passes its negation to the
        /// detector. The start overloads that take a CycleBufferMode leave it unchanged, so they
        /// reuse whatever the last caller set.
        /// </summary>
        private bool runFocus = false;
        /// <summary>
        /// The detector of the acquisition in progress, copied from SelectedDetector in
        /// AcquireStart. The event handlers and shutter methods use this field, so changing the
        /// toolbar selection mid-run does not redirect them. The shutter methods and StartThread
        /// dereference it, so a start must have set it first.
        /// </summary>
        private DetectorBase detector;
        /// <summary>
        /// Read at exit in ImageXY display mode. When it is non-null it is converted into the first
        /// entry of data, and data then replaces the document's frames.
        /// </summary>
        private uint[] rawData = null;
        /// <summary>
        /// Frame list that receives rawData at exit. Its first element must exist whenever rawData
        /// is non-null.
        /// </summary>
        public List<Frame> data;
        public Settings SettingsControl;
        /// <summary>
        /// Counter for per-frame file names in DataFile mode 1. AcquireStartDetector resets it to
        /// 1, and each incremented per-frame save raises it by one.
        /// </summary>
        private int numberOfFrame = 0;
        /// <summary>
        /// The setup used for the current acquisition, read from SettingsControl.SelectedSetup in
        /// SetupAcquisition and AcquireStartDetector. It may be null when only a detector or
        /// camera-only settings are in use. The shutter, calibration, info and save code all read
        /// it.
        /// </summary>
        public Setup acquireSetup = null;


        /// <summary>
        /// When true, Detector_OnEndAcquire still resizes the Document through Check but copies no
        /// frame data, so an outside handler has to fill the frames.
        /// </summary>
        public bool UpdateDataManually = false;
        /// <summary>
        /// When true, Detector_OnEndAcquire skips CurrentView.UpdateData. OnBeforeUpdateView and
        /// OnEndUpdateView are still raised.
        /// </summary>
        public bool DisableDataViewUpdate = false;

        /// <summary>
        /// Static, so the registered callbacks are shared by every AcquisitionControl instance in
        /// the process.
        /// </summary>
        public static List<Func<DetectorBase, bool>> MethodsAfterInit = new List<Func<DetectorBase, bool>>();
        /// <summary>
        /// Static callbacks run at the end of every Detector_OnEndAcquire that delivered frames,
        /// with the Document and its current frame. Their bool results are ignored.
        /// </summary>
        public static List<Func<PeldaRa.Document.Document, Frame, bool>> MethodsAfterAcquisition = new List<Func<PeldaRa.Document.Document, Frame, bool>>();

        /// <summary>
        /// Public state that callers can poll. Begin sets InProgress unless a frame is still
        /// pending, end sets NewFrameAvailable, or Error when no frames arrive, and exit sets
        /// Finished unless the state is Error. A later begin replaces Error with InProgress.
        /// </summary>
        public AcquisitionState AcquisitionState = AcquisitionState.None;

        /// <summary>
        /// When true, every end event is handled as a one-frame acquisition written to frame 0.
        /// </summary>
        public bool UseRemoting = false;

        #region Delegate
        /// <summary>
        /// Wraps the anonymous methods that the error and rest handlers pass to Dispatcher.Invoke.
        /// </summary>
        public delegate void VoidDelegate();
        #endregion Delegate

        #region Constructor/Destructor
        /// <summary>
        /// Builds the toolbar and connects the controls. Event wiring, the timer and the settings
        /// panel are set up only outside the designer.
        /// </summary>
        public AcquisitionControl()
        {
            InitializeComponent();

            // The toolbar exists before the design-mode check, so IsCameraSettingsPopupVisible and
            // the other toolbar properties work in the designer too.
            toolBar = new AcquisitionToolBar();

            bool inDesignMode = DesignerProperties.GetIsInDesignMode(this);

            if (!inDesignMode)
            {
                // All three buttons share one handler, which decides what to do by comparing the
                // sender.
                toolBar.start.Click += new RoutedEventHandler(toolBarButton_Click);
                toolBar.focus.Click += new RoutedEventHandler(toolBarButton_Click);
                toolBar.stop.Click += new RoutedEventHandler(toolBarButton_Click);

                // Index 0 places the acquisition toolbar first in the tray.
                toolBarTray.ToolBars.Insert(0, toolBar);

                ctrlAcquisitionTimer = new TimerProgressControl();

              

                // The timer progress control becomes the user content area of the document
                // control.
                UserContentArea.Content = ctrlAcquisitionTimer;
                // Removing the handler before adding it means running this code again would still
                // leave only one subscription.
                toolBar.detectorSelection.SelectionChanged -= new SelectionChangedEventHandler(Detector_SelectionChanged);
                toolBar.detectorSelection.SelectionChanged += new SelectionChangedEventHandler(Detector_SelectionChanged);

                // The back-reference is set before Init runs. Init runs again each time
                // UseOnlyCameraSettings is assigned.
                SettingsControl = new Settings();
                SettingsControl.AcquisitionControl = this;
                SettingsControl.Init();

                // A new setup selection also selects that setup's detector. A wavelength unit
                // change switches the display unit of the x calibration.
                SettingsControl.ctrlSetupSelection.SelectionChanged += new SelectionChangedEventHandler(ctrlSetupSelection_SelectionChanged);
                SettingsControl.ctrlWavelength.UnitChanged += new PeldaRa.Controls.Editors.UnitChangedEventHandler(ctrlWavelength_UnitChanged);

                // Loaded restores the active setup and enables the buttons, Unloaded detaches the
                // settings panel and unlocks the setup, and GotFocus re-activates the settings
                // window.
                this.Loaded += new RoutedEventHandler(AcquisitionControl_Loaded);
                this.Unloaded += new RoutedEventHandler(AcquisitionControl_Unloaded);
                this.GotFocus += new RoutedEventHandler(AcquisitionControl_GotFocus);

                // Without the key, only the toolbar is disabled. The public start methods make no
                // key check of their own.
                if (!Application.IsKeyAvailable)
                {
                    toolBar.IsEnabled = false;
                    PeldaRa.Controls.Windows.MessageBox.Show("Missing Security-Key. \n\nAcquisition-Functions will not be available!", IconType.Information, WindowStyle.None);
                }

            }

        }
        #endregion Constructor/Destructor

        #region Public Properties/Functions
        /// <summary>
        /// Raised with null event args after the toolbar selects a detector, whether or not opening
        /// it succeeded.
        /// </summary>
        public event RoutedEventHandler OnActiveDetectorChanged;
        /// <summary>
        /// Forwarded from the detector's begin event on the thread that raised it.
        /// </summary>
        public event AcquireBeginEventHandler OnBeginAcquire;
        /// <summary>
        /// Raised from Detector_OnEndAcquire only when the args have IsOnEndAcquireEnable set.
        /// ClearEvents drops all its subscribers.
        /// </summary>
        public event AcquireEndEventHandler OnEndAcquire;
        /// <summary>
        /// Raised near the end of Detector_OnExitAcquire, also when there is no Document.
        /// </summary>
        public event DefaultEventHandler OnExitAcquire;

        /// <summary>
        /// These two events bracket the view update in Detector_OnEndAcquire and fire even when
        /// DisableDataViewUpdate is set.
        /// </summary>
        public event DefaultEventHandler OnBeforeUpdateView;
        public event DefaultEventHandler OnEndUpdateView;

        /// <summary>
        /// With state true the control is idle: start, focus and the selectors are enabled and stop
        /// is disabled. With false the reverse holds. Dispatcher.Invoke runs the change
        /// synchronously on the UI thread, so any thread can call this.
        /// </summary>
        private void SetAcquireButtons(bool state)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                toolBar.start.IsEnabled = state;
                toolBar.focus.IsEnabled = state;
                toolBar.stop.IsEnabled = !state;

                toolBar.detectorSelection.IsEnabled = state;
                if (SettingsControl != null)
                    SettingsControl.ctrlSetupSelection.IsEnabled = state;
            });
        }

        /// <summary>
        /// Writes the frame/accumulation label, or hides it when either argument is -1. For
        /// example, frame 3 with accumulation index 0 shows "F/A: 3/1".
        /// </summary>
        public void SetAccumulationFrame(int frame, int acc)
        {
            if (ctrlAcquisitionTimer == null)
                return;

            if (frame == -1 || acc == -1)
                ctrlAcquisitionTimer.labelAcquisitionAccFrame.Visibility = Visibility.Collapsed;

            else
            {
                ctrlAcquisitionTimer.labelAcquisitionAccFrame.Visibility = Visibility.Visible;
                // The frame is shown 1-based as passed in, and the accumulation is converted here
                // from 0-based to 1-based.
                ctrlAcquisitionTimer.labelAcquisitionAccFrame.Text = "F/A: " + frame.ToString() + "/" + (acc + 1).ToString();
            }
        }

        /// <summary>
        /// Returns without effect when there is no setup. The detector field is dereferenced after
        /// that check, so it must already be set.
        /// </summary>
        private void ShutterCheckOpen(PeldaRa.Hardware.ArduinoHardware.eShutterMode mode)
        {
            if (acquireSetup == null)
                return;

            // MCT detectors never drive the setup shutter.
            if (detector.DetectorType == eDetectorType.MCT)
                return;

            acquireSetup.ShutterCheckOpen(mode);
        }

        /// <summary>
        /// The counterpart of ShutterCheckOpen. The exit handler calls it with the AcquireStop
        /// mode.
        /// </summary>
        private void ShutterCheckClose(PeldaRa.Hardware.ArduinoHardware.eShutterMode mode)
        {
            if (acquireSetup == null)
                return;

            if (detector.DetectorType == eDetectorType.MCT)
                return;

            acquireSetup.ShutterCheckClose(mode);
        }

        /// <summary>
        /// Unlike the check methods, this makes no acquireSetup null check, so for non-MCT
        /// detectors a setup must be present. StartThread calls it for shutter-only detectors.
        /// </summary>
        public void ShutterClose()
        {
            if (detector.DetectorType == eDetectorType.MCT)
                return;

            acquireSetup.SetSystemShutter(ShutterState.closed);
        }

        /// <summary>
        /// Opens the system shutter directly. The same MCT and setup preconditions as ShutterClose
        /// apply.
        /// </summary>
        public void ShutterOpen()
        {
            if (detector.DetectorType == eDetectorType.MCT)
                return;

            acquireSetup.SetSystemShutter(ShutterState.open);
        }

        /// <summary>
        /// Passes through to a hosting AcquisitionWindow. Hosted anywhere else, it always reads
        /// true and assignments are ignored.
        /// </summary>
        public bool CanClose
        {
            get
            {
                if (this.Parent is AcquisitionWindow)
                    return ((AcquisitionWindow)this.Parent).CanClose.Value;
                else
                    return true;
            }
            set
            {
                // The window flag is set to true and laid out, then set to the requested value and
                // laid out again. The final value is therefore always applied after a pass through
                // true, even when it was already false.
                if (this.Parent is AcquisitionWindow)
                {
                    ((AcquisitionWindow)this.Parent).CanClose = true;
                    ((AcquisitionWindow)this.Parent).UpdateLayout();
                    ((AcquisitionWindow)this.Parent).CanClose = value;
                    ((AcquisitionWindow)this.Parent).UpdateLayout();
                }
            }
        }

        /// <summary>
        /// Backed by the visibility of the toolbar's settings element, and Hidden counts as not
        /// visible. While it is visible, Activated leaves the application settings window content
        /// alone and Loaded places SettingsControl into the toolbar popup instead.
        /// </summary>
        public bool IsCameraSettingsPopupVisible
        {
            get
            {
                if (toolBar.settings.Visibility == Visibility.Visible)
                    return true;
                else
                    return false;
            }
            set
            {
                if (value)
                    toolBar.settings.Visibility = Visibility.Visible;
                else
                    toolBar.settings.Visibility = Visibility.Collapsed;
            }
        }

        private bool useOnlyCameraSettings = false;
        /// <summary>
        /// When true, the start paths skip the missing setup and detector check, and Loaded does
        /// not restore the active setup. Every assignment re-runs SettingsControl.Init.
        /// </summary>
        public bool UseOnlyCameraSettings
        {
            get
            {
                return useOnlyCameraSettings;
            }
            set
            {
                useOnlyCameraSettings = value;
                if (SettingsControl != null)
                    SettingsControl.Init();
            }
        }

        /// <summary>
        /// The detector currently chosen in the toolbar. During an acquisition this can differ from
        /// the detector field, which the running handlers use.
        /// </summary>
        public DetectorBase SelectedDetector
        {
            get
            {
                return toolBar.detectorSelection.SelectedDetector;
            }
            set
            {
                toolBar.detectorSelection.SelectedDetector = value;
            }
        }

        /// <summary>
        /// Exposes the ctrlTargetX line element to other code.
        /// </summary>
        public System.Windows.Shapes.Line LineTargetX
        {
            get
            {
                return ctrlTargetX;
            }
        }

        /// <summary>
        /// Exposes the ctrlTargetY line element to other code.
        /// </summary>
        public System.Windows.Shapes.Line LineTargetY
        {
            get
            {
                return ctrlTargetY;
            }
        }
        #endregion Public Properties/Functions

        #region IDocumentControl
        /// <summary>
        /// Installs this control's settings panel as the application settings window content unless
        /// the panel is shown in the toolbar popup. The window is activated in both cases. GotFocus
        /// calls this on every focus gain.
        /// </summary>
        public override void Activated()
        {

            if (!IsCameraSettingsPopupVisible)
            {
                if (Application.UserInterface.SettingsWindowContent != SettingsControl)
                {
                    Application.UserInterface.SettingsWindowContent = SettingsControl;
                }
            }





            Application.UserInterface.ActivateSettingsWindow();
        }

        /// <summary>
        /// Stops the running acquisition. Unloaded calls it only when the control is not hosted in
        /// an AcquisitionWindow.
        /// </summary>
        public void Closing()
        {
            AcquireStop();
        }

        /// <summary>
        /// Refreshes the frame controls whenever the base control reports a new document.
        /// </summary>
        public override void DocumentChanged()
        {
            UpdateFrameControls();
        }
        #endregion IDocumentControl

        #region IAcquisitionControl
        /// <summary>
        /// Prepares the detector without subscribing to events or starting. It returns the
        /// detector's own SetupAcquisition result, or false after posting a message when neither a
        /// setup nor a detector is available.
        /// </summary>
        public bool SetupAcquisition()
        {
            acquireSetup = SettingsControl.SelectedSetup;

            // Acquisition is refused only when both the setup and the detector are missing, unless
            // camera-only settings are in use.
            if ((acquireSetup == null && SelectedDetector == null) && (!UseOnlyCameraSettings))
            {
                Global.application.UserInterface.AddMessage(System.Drawing.SystemIcons.Error, "No setup selected!", "", "AcquisitionControl.AcquireStartDetector");
                return false;
            }


            // Both settings panels are saved before the detector's SetupAcquisition runs.
            if (SettingsControl != null)
                SettingsControl.SaveSettings();
            if (SelectedDetector.SettingsControl != null)
                SelectedDetector.SettingsControl.SaveSettings();



            return (SelectedDetector.SetupAcquisition());
        }

        /// <summary>
        /// Uses OVERWRITE buffering and leaves runFocus as it is, so it repeats the last mode
        /// chosen.
        /// </summary>
        public bool AcquireStart()
        {
            return AcquireStart(CycleBufferMode.OVERWRITE);
        }

        /// <summary>
        /// Forces single-shot mode. With wait set to true, the call blocks after a successful start
        /// until Detector_OnExitAcquire sets isFinished.
        /// </summary>
        public bool AcquireSingleShot(bool wait = false)
        {
            runFocus = false;
            if (wait)
            {
                var res = AcquireStart();

                if (!res)
                    return false;

                // Reset only after AcquireStart has returned, so the loop waits for the exit event
                // that follows this start.
                isFinished = false;
                // This pumps the dispatcher while waiting, so detector events that are marshalled
                // to the UI thread can still run and eventually set isFinished.
                while (!isFinished)
                {
                    Global.application.DoEvents();
                }
                return true;
            }
            else
                return AcquireStart();
        }

        /// <summary>
        /// Maps the bool to OVERWRITE_SAVE_MODE or OVERWRITE and continues in focus mode.
        /// </summary>
        public bool AcquireStartRunFocus(bool forceSaveMode, bool initThread = true, bool startThread = true)
        {
            if (forceSaveMode)
                return AcquireStartRunFocus(CycleBufferMode.OVERWRITE_SAVE_MODE, initThread, startThread);
            else
                return AcquireStartRunFocus(CycleBufferMode.OVERWRITE, initThread, startThread);
        }

        /// <summary>
        /// Sets focus mode and passes all options to the main AcquireStart unchanged.
        /// </summary>
        public bool AcquireStartRunFocus(CycleBufferMode bufferMode = CycleBufferMode.OVERWRITE, bool initThread = true, bool startThread = true)
        {
            runFocus = true;
            return AcquireStart(bufferMode, initThread, startThread);
        }

        /// <summary>
        /// Sets runFocus from runFocusMode, which defaults to false, before choosing the buffer
        /// mode, so this overload starts a single shot unless told otherwise.
        /// </summary>
        public bool AcquireStart(bool forceSaveMode, bool initThread = true, bool startThread = true, bool runFocusMode = false)
        {
            runFocus = runFocusMode;
            if (forceSaveMode)
                return AcquireStart(CycleBufferMode.OVERWRITE_SAVE_MODE, initThread, startThread);
            else
                return AcquireStart(CycleBufferMode.OVERWRITE, initThread, startThread);
        }

        /// <summary>
        /// The main start path. Any exception, from a missing detector to a failed detector setup
        /// or an empty ROI, ends in the catch and returns false. The detector-setup paths post a
        /// user message before throwing; a missing detector posts none.
        /// </summary>
        public bool AcquireStart(CycleBufferMode bufferMode = CycleBufferMode.OVERWRITE, bool initThread = true, bool startThread = true)
        {
            System.Drawing.Icon icon = System.Drawing.SystemIcons.Error;

            try
            {
                // The view is reset before the detector check, so a failed start still clears the
                // view.
                CurrentView.Reset();
                


                // The selected detector is captured into the field, which all later event handlers
                // and StartThread use.
                detector = SelectedDetector;

                if (detector == null)
                    throw new Exception("camera=null");

                // The buffer mode is written here and again in AcquireStartDetector, which is also
                // callable on its own.
                detector.SetParameterValue(eParameters.ExposureCycleBufferMode, bufferMode);

                // MCT detectors are only displayed as an XY image.
                if (detector.DetectorType == eDetectorType.MCT && DisplayMode != DisplayMode.ImageXY)
                    DisplayMode = DisplayMode.ImageXY;



                // Its return value is ignored here, since every failure in it is thrown as an
                // exception.
                AcquireStartDetector(bufferMode, initThread, startThread);




                return true;

            }
            catch (Exception ex)
            {
                // Failures are reported only through the false result. The catch does not reset
                // the toolbar buttons.
                string errString = ex.Message;

                return false;
            }


        }

        /// <summary>
        /// Asks the detector thread to stop and re-enables the buttons right away, without waiting
        /// for the exit event, which enables them again.
        /// </summary>
        public void AcquireStop()
        {
            AcquireStopDetector();
            SetAcquireButtons(true);
        }

        /// <summary>
        /// Uses the detector field, not SelectedDetector, so a direct call requires AcquireStart,
        /// or an earlier run, to have set it. The steps are, in order: save settings, write the
        /// buffer mode, set up the detector, check the ROI, size and clear the Document, subscribe,
        /// and optionally start.
        /// </summary>
        public bool AcquireStartDetector(CycleBufferMode bufferMode = CycleBufferMode.OVERWRITE, bool initThread = true, bool startThread = true)
        {
            // The setup is taken again because this method can be called without going through
            // SetupAcquisition.
            acquireSetup = SettingsControl.SelectedSetup;

            if ((acquireSetup == null && SelectedDetector == null) && (!UseOnlyCameraSettings))
            {
                Global.application.UserInterface.AddMessage(System.Drawing.SystemIcons.Error, "No setup selected!", "", "AcquisitionControl.AcquireStartDetector");
                throw new Exception("setup missing");
            }

            if (SettingsControl != null)
                SettingsControl.SaveSettings();
            if (detector.SettingsControl != null)
                detector.SettingsControl.SaveSettings();

            detector.SetParameterValue(eParameters.ExposureCycleBufferMode, bufferMode); //Still write value to camera

            //Settup Camera
            if (bufferMode == CycleBufferMode.Trigger)
            {
                if (!detector.SetupAcquisitionTriggerMode())
                {
                    string err = "";
                    // The detector's ErrorString becomes the message detail, or an empty string
                    // when it is null.
                    if (detector.ErrorString != null)
                        err = detector.ErrorString;
                    Global.application.UserInterface.AddMessage(System.Drawing.SystemIcons.Error, "Error in acquire-setup. Please check your camera settings or restart your camera!", err, detector.DriverName);
                    throw new Exception("camera.setup");
                }
            }
            else
            {
                if (!detector.SetupAcquisition())
                {
                    string err = "";
                    if (detector.ErrorString != null)
                        err = detector.ErrorString;
                    Global.application.UserInterface.AddMessage(System.Drawing.SystemIcons.Error, "Error in acquire-setup. Please check your camera settings or restart your camera!", err, detector.DriverName);
                    throw new Exception("camera.setup");
                }
            }

            // The parameter must hold a List<RegionDefinition>, or the cast throws and
            // AcquireStart returns false.
            List<RegionDefinition> ROI = (List<RegionDefinition>)detector.GetParameterValue(eParameters.ExposureRegionOfInterests);
            if (ROI == null || ROI.Count < 1)
            {
                Global.application.UserInterface.AddMessage(System.Drawing.SystemIcons.Error, "Error in acquire-setup. Please check your Region of Interest!", "ROI Error", detector.DriverName);
                throw new Exception("camera.setup");
            }

            // Defaults to 1 frame when the parameter is unset. The value must be a boxed int for
            // the cast to succeed.
            int frames = (int)detector.GetParameterValue(eParameters.ExposureNoOfFrames, 1);

            // Restarts the per-frame file counter for this acquisition.
            numberOfFrame = 1;

            // The document is sized from the first region of interest, width by height, with the
            // configured frame count as depth.
            if (Document == null)
                Document = new PeldaRa.Document.Document((int)ROI[0].Width, (int)ROI[0].Height, frames);
            else
                Document.CheckDimensions((int)ROI[0].Width, (int)ROI[0].Height, frames);

            // Clearing runs whether the document was just created or only re-dimensioned, so no
            // data from the previous run remains.
            Document.Clear();
            // These subscriptions are removed only in Detector_OnExitAcquire.
            detector.OnStartAcquire += new AcquireBeginEventHandler(Detector_OnStartAcquire);
            detector.OnBeginAcquire += new AcquireBeginEventHandler(Detector_OnBeginAcquire);
            detector.OnAcquisitionStatusUpdate += new AcquireBeginEventHandler(detector_OnAcquisitionStatusUpdate);
            detector.OnEndAcquire += new AcquireEndEventHandler(Detector_OnEndAcquire);
            detector.OnExitAcquire += new DefaultEventHandler(Detector_OnExitAcquire);
            detector.OnError += new ErrorEventHandler(Detector_OnError);
            detector.OnStartRestTime += new RestEventHandler(Detector_OnStartRestTime); //for Iccd

            // If startThread is false, the caller must call StartThread itself later.
            if (startThread)
                StartThread();

            // Always true. Every failure above leaves through an exception.
            return true;
        }

        /// <summary>
        /// Does nothing before the first start. It neither unsubscribes nor resets the buttons
        /// itself.
        /// </summary>
        public void AcquireStopDetector()
        {
            if (detector != null)
                detector.StopThread();
        }

        /// <summary>
        /// Disables the start controls, sets the shutter and hands control to the detector thread.
        /// It returns the detector's StartThread result.
        /// </summary>
        public bool StartThread()
        {
            SetAcquireButtons(false);

            // Shutter-only detectors have the system shutter set here. The others get the
            // mode-dependent shutter check.
            if ((bool)detector.GetParameterValue(eParameters.paUseShutterOnly, false))
                ShutterClose();
            else
                ShutterCheckOpen(PeldaRa.Hardware.ArduinoHardware.eShutterMode.AcquireStart);

            // The first argument is true for a single shot and false for focus mode.
            return detector.StartThread(!runFocus, false);
        }

        /// <summary>
        /// Saves the current Document with the global hardware and the acquisition setup attached,
        /// reusing its DocumentFile if it has one.
        /// </summary>
        public bool SaveFile(string filename, bool checkOverwrite)
        {
            try
            {
                DocumentFile file = Document.DocFile;
                if (Document.DocFile == null)
                {
                    file = new DocumentFile(Document, null);
                }
                file.Hardware = Global.Hardware;
                file.Setup = acquireSetup;

                // Declining the overwrite prompt skips the save but still returns true. Only an
                // exception returns false.
                if (checkOverwrite && File.Exists(filename))
                {
                    // The user's answer decides whether the existing file is replaced. A No answer
                    // leaves the file untouched.
                    if (System.Windows.MessageBox.Show("The file '" + filename + "' exists. Should it be overwritten?", "Overwrite file?", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
                    {
                        file.Save(filename, true, true);
                    }
                }
                else
                    file.Save(filename, true, true);

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Removes only the OnEndAcquire subscribers. All other events keep theirs.
        /// </summary>
        public void ClearEvents()
        {
            OnEndAcquire = null;
        }

        #endregion IAcquisitionControl

        #region private Functions
        /// <summary>
        /// On load: refresh the base control, restore the active setup named in the application
        /// settings, and move the settings panel into the popup when that popup is visible.
        /// </summary>
        private void AcquisitionControl_Loaded(object sender, RoutedEventArgs e)
        {


            this.Update(false);



            // The setup is looked up by the name stored in the general settings. SelectedSetup
            // receives whatever ByName returns, including null.
            if (!UseOnlyCameraSettings)
                SettingsControl.SelectedSetup = Setup.ByName(Global.application.ApplicationSettings.Settings.General.ActiveSetup);

            if (IsCameraSettingsPopupVisible)
            {
                toolBar.settingsContent.Content = SettingsControl;
            }

            // If an acquisition is already running (stop enabled), the buttons are left as they
            // are and isInitialized stays false.
            if (toolBar.stop.IsEnabled)
                return;
            SetAcquireButtons(true);
            isInitialized = true;
        }

        /// <summary>
        /// Detaches the detector settings panel from this control's logical tree so it can be
        /// hosted again later, stops a standalone acquisition and unlocks the selected setup.
        /// </summary>
        private void AcquisitionControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if(SettingsControl.ctrlDetectorSettings.Content!=null)
            {
                this.RemoveLogicalChild(SettingsControl.ctrlDetectorSettings.Content);
                SettingsControl.ctrlDetectorSettings.Content = null;
            }

            // Inside an AcquisitionWindow the window handles closing, so the acquisition is
            // stopped only when this control is hosted elsewhere.
            if (!(this.Parent is AcquisitionWindow))
                Closing();

            // The selected setup is unlocked only when both the settings panel and a setup exist.
            if (SettingsControl != null && SettingsControl.SelectedSetup != null)
                SettingsControl.SelectedSetup.UnlockSetup();
        }

        private void AcquisitionControl_GotFocus(object sender, RoutedEventArgs e)
        {
            Activated();
        }

        /// <summary>
        /// Selecting a setup selects its detector in the toolbar. That in turn goes through
        /// Detector_SelectionChanged, which opens the detector.
        /// </summary>
        private void ctrlSetupSelection_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (SettingsControl.SelectedSetup == null)
                return;
            toolBar.detectorSelection.SelectedDetector = SettingsControl.SelectedSetup.Detector;
        }

        /// <summary>
        /// Only the display unit of the x calibration changes. The view is then refilled and its
        /// zoom reset, since the axis values change.
        /// </summary>
        private void ctrlWavelength_UnitChanged(PeldaRa.Controls.Editors.UnitChangedEventArgs e)
        {
            if (this.Document != null && this.Document.xCalibration != null)
            {
                this.Document.xCalibration.DisplayUnit = e.Unit;
                CurrentView.UpdateData();
                CurrentView.ResetZoom();
            }
        }

        /// <summary>
        /// Reacts only when an item was added to the selection. The local detector shadows the
        /// field, so the running acquisition's detector is not replaced here.
        /// </summary>
        private void Detector_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                DetectorBase detector = toolBar.detectorSelection.SelectedDetector;

                //clear GUI
                if(SettingsControl.ctrlDetectorSettings.Content!=null)
                {
                    // The previous detector's panel is removed from the logical tree before a new
                    // panel is assigned, so it can later be added again without already having a
                    // parent.
                    this.RemoveLogicalChild(SettingsControl.ctrlDetectorSettings.Content);
                    SettingsControl.ctrlDetectorSettings.Content = null;
                }

                if (detector != null)
                {
                    // If Open fails, the settings panel stays empty, but OnActiveDetectorChanged
                    // is still raised below.
                    if (detector.Open())
                    {
                        detector.SettingsControl.Init(detector);

                        // The settings content is set at SystemIdle priority, after the logical
                        // child above has been removed and the layout has settled.
                        System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                         {
                            SettingsControl.ctrlDetectorSettings.Content = detector.SettingsControl; }), DispatcherPriority.SystemIdle);
                        // The data-file settings are loaded at the same idle priority, queued
                        // right after the panel assignment.
                        System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() => { SettingsControl.ctrlDataFile.LoadSettings(detector); }), DispatcherPriority.SystemIdle);
                    }
                    if (OnActiveDetectorChanged != null)
                        OnActiveDetectorChanged(this, null);
                }
            }
        }

        /// <summary>
        /// Ignores clicks until ChartControl exists and a detector is selected. It then maps the
        /// button to a single shot, focus mode or stop.
        /// </summary>
        private void toolBarButton_Click(object sender, RoutedEventArgs e)
        {
            if (toolBar == null || ChartControl == null)
                return;

            DetectorBase detector = toolBar.detectorSelection.SelectedDetector;

            if (detector == null)
                return;
            if (sender == toolBar.start)
            {
                // The correction check below runs whether or not AcquireStart succeeded, using
                // whatever acquireSetup holds at that point.
                runFocus = false;
                AcquireStart();

                // Stays true unless any online correction's CheckSettings returns false. In that
                // case the corrections expander is opened for the user.
                bool foundNotDefaultSetting = true;
                if (acquireSetup != null)
                {

                    foreach (OnlineCorrectionBase OC in acquireSetup.UsedOnlineCorrections)
                    {
                        if (!OC.CheckSettings())
                            foundNotDefaultSetting = false;
                    }
                }
                if (!foundNotDefaultSetting)
                    SettingsControl.expanderCorrections.IsExpanded = true;
            }
            else if (sender == toolBar.focus)
            {
                // Focus mode runs continuously until stop is pressed.
                runFocus = true;
                AcquireStart();
            }
            else if (sender == toolBar.stop)
                AcquireStop();
        }

        /// <summary>
        /// Runs only for cosmic-ray removal and marks the extra exposure in magenta. The label and
        /// timer work is marshalled synchronously to the UI thread.
        /// </summary>
        private void Detector_OnStartAcquire(AcquireBeginEventArgs e)
        {

            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                // The countdown covers all accumulations of one frame. For example, 200 ms with 3
                // accumulations gives 600 ms.
                double expTime = ((double)e.Detector.GetParameterValue(eParameters.ExposureTimeMilliseconds, 0.0)) * e.NoOfAccumulations;
                double completeTime = (double)e.Detector.GetParameterValue(eParameters.paExpectedAcqTime, 0.0);
                int frames = (int)e.Detector.GetParameterValue(eParameters.ExposureNoOfFrames, 1);

                // The magenta timer is shown only for cosmic-ray removal. That mode makes an extra
                // exposure before the regular one, which switches back to lime.
                if (!e.Detector.UseCosmicRayRemoval)
                    return;

                ctrlAcquisitionTimer.ShapeColor = Colors.Magenta;
                // A single-frame run always restarts the timer. In a multi-frame run the timer is
                // restarted only at the first accumulation (index 0) of each frame, so it keeps
                // running across the later accumulations.
                if (e.NoOfFrames == 1)
                    ctrlAcquisitionTimer.Start(expTime, 0);
                else if (e.NoOfAccumulation == 0)
                {
                    // With no expected total time, or on the last frame, only the exposure
                    // countdown is shown.
                    if (e.NoOfFrame == e.NoOfFrames - 1 || completeTime == 0)                                    //Last frame of acquisition
                        ctrlAcquisitionTimer.Start(expTime, 0);
                    else
                        ctrlAcquisitionTimer.Start(expTime, completeTime);
                }
                // The F/A label is hidden only when the run has one frame and one accumulation.
                if (e.NoOfFrames == 1 && e.NoOfAccumulations == 1)
                    SetAccumulationFrame(-1, -1);
                else
                    SetAccumulationFrame(e.NoOfFrame + 1, e.NoOfAccumulation);
            });
        }

        /// <summary>
        /// Marks the acquisition as running, forwards the event and restarts the lime timer on the
        /// UI thread.
        /// </summary>
        private void Detector_OnBeginAcquire(AcquireBeginEventArgs e)
        {
            // Application.Current is null during shutdown, and then the event is ignored.
            if (System.Windows.Application.Current == null)
                return;

            // NewFrameAvailable is not downgraded here, so a caller polling the state does not
            // miss a frame that has not yet been consumed.
            if (AcquisitionState != AcquisitionState.NewFrameAvailable)
                AcquisitionState = AcquisitionState.InProgress;

            // The parameters are read on the detector's thread before the UI call. The timer uses
            // expTime and completeTime, while frames is not passed on.
            double expTime = ((double)e.Detector.GetParameterValue(eParameters.ExposureTimeMilliseconds, 0.0)) * e.NoOfAccumulations;
            double completeTime = (double)e.Detector.GetParameterValue(eParameters.paExpectedAcqTime, 0.0);
            int frames = (int)e.Detector.GetParameterValue(eParameters.ExposureNoOfFrames, 1);

            // This subscriber runs on the detector's calling thread. Only the timer UI below is
            // marshalled to the dispatcher.
            if (OnBeginAcquire != null)
            {
                OnBeginAcquire(e);
            }

            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                // Lime marks the regular exposure and replaces the magenta shown for cosmic-ray
                // removal.
                ctrlAcquisitionTimer.ShapeColor = Colors.Lime;
                if (e.NoOfFrames == 1)
                    ctrlAcquisitionTimer.Start(expTime, 0);
                else if (e.NoOfAccumulation == 0)
                {
                    if (e.NoOfFrame == e.NoOfFrames - 1 || completeTime == 0)                                    //Last frame of acquisition
                        ctrlAcquisitionTimer.Start(expTime, 0);
                    else
                        ctrlAcquisitionTimer.Start(expTime, completeTime);
                }
                if (e.NoOfFrames == 1 && e.NoOfAccumulations == 1)
                    SetAccumulationFrame(-1, -1);
                else
                    SetAccumulationFrame(e.NoOfFrame + 1, e.NoOfAccumulation);

            });

        }

        /// <summary>
        /// Apart from the timer color, this handler does its work on the thread that raised the
        /// event. That work is copying frames, calibrating, updating the view, saving and running
        /// the hooks.
        /// </summary>
        private void Detector_OnEndAcquire(AcquireEventArgs e)
        {
            if (System.Windows.Application.Current == null)
                return;

            // With cosmic-ray removal the timer turns back to lime once the frame has been
            // delivered.
            if (e.Detector.UseCosmicRayRemoval)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    ctrlAcquisitionTimer.ShapeColor = Colors.Lime;
                });
            }

            // With no frames, the event only records Error. No view update, save, OnEndAcquire or
            // hook follows. e.Data itself is expected to be non-null.
            if (e.Data.Frames == null || e.Data.Frames.Count == 0)
            {
                AcquisitionState = AcquisitionState.Error;
                return;
            }

            // Color mode, image and record time are taken before the frame layout is examined, so
            // they are set for every delivered event.
            Document.ColorMode = e.Data.ColorMode;
            DocumentImage = e.Data.Image;

            // The detector delivers its timestamp in DateTime.ToBinary form.
            Document.RecordTime = DateTime.FromBinary(e.Data.TimeStamp);

            // zdim is the total frame count of the run and currentframe is the zero-based index of
            // this delivery.
            int zdim = e.Data.NoOfFrames;
            int currentframe = e.Data.NoOfFrame;

            int position;

            // Defaults to false when the detector has no frame-kinetics parameter.
            bool frameKinetics = (bool)e.Detector.GetParameterValue(eParameters.paFrameKinects, false);

            if (UseRemoting)
            {
                // In remoting mode every event is treated as a one-frame acquisition written to
                // frame 0.
                zdim = 1;
                currentframe = 0;
            }

            //continue  Acquisition
            if (zdim == e.Data.Frames.Count)
            {
                // Check may return a different Document instance, so the property is reassigned
                // before any frame is written.
                Document = PeldaRa.Document.Document.Check(Document, e.Data.Frames[0].xDim, e.Data.Frames[0].yDim, zdim);
                Document.ColorMode = e.Data.ColorMode;

                position = 0;
                if (position >= Document.zDim)
                    position = Document.zDim - 1;

                if (!UpdateDataManually)
                {
                    for (int i = 0; i < e.Data.Frames.Count; i++)
                    {
                        // Clone gives the document its own array, so the detector's buffer can be
                        // reused without changing stored frames.
                        Document.Frames[i].Data = (double[])e.Data.Frames[i].Data.Clone();
                        Document.Frames[i].TimeStamp = e.Data.Frames[i].TimeStamp;
                    }
                }
            }
            else
            {
                // More than one frame per event without frame kinetics means either several image
                // frames or several spectra that together form one frame.
                if (e.Data.Frames.Count > 1 && !frameKinetics)//new Detector
                {
                    // A yDim above 1 means each delivered frame is an image. The document depth
                    // then becomes the delivered count, and every frame gets the first frame's
                    // timestamp.
                    if (e.Data.Frames[0].yDim > 1)//image
                    {
                        Document = PeldaRa.Document.Document.Check(Document, e.Data.Frames[0].xDim, e.Data.Frames[0].yDim, e.Data.Frames.Count);
                        Document.ColorMode = e.Data.ColorMode;

                        if (!UpdateDataManually)
                        {
                            for (int i = 0; i < e.Data.Frames.Count; i++)
                            {
                                Document.Frames[i].Data = (double[])e.Data.Frames[i].Data.Clone();
                                Document.Frames[i].TimeStamp = e.Data.Frames[0].TimeStamp;
                            }
                        }
                    }
                    else//graph
                    {
                        // This is the graph case. Each delivered spectrum becomes one row (y) of
                        // the document frame at the current frame index, so the document's yDim
                        // equals the number of delivered spectra.
                        Document = PeldaRa.Document.Document.Check(Document, e.Data.Frames[0].xDim, e.Data.Frames.Count, zdim);
                        Document.ColorMode = e.Data.ColorMode;

                        // The target frame is clamped to the last frame. With currentframe 7 and
                        // zDim 5, the spectra go to frame 4.
                        position = currentframe;
                        if (position >= Document.zDim)
                            position = Document.zDim - 1;

                        if (!UpdateDataManually)
                        {
                            for (int i = 0; i < e.Data.Frames.Count; i++)
                            {
                                // SetValueAt takes x then y. For example, 3 spectra of 1024 points
                                // fill a 1024 by 3 frame, and spectrum i becomes row i.
                                for (int j = 0; j < e.Data.Frames[0].xDim; j++)
                                {
                                    // The loop bound is the first spectrum's xDim, so every
                                    // delivered spectrum is expected to have at least that length.
                                    Document.Frames[position].SetValueAt(j, i, e.Data.Frames[i].Data[j]);
                                }
                            }
                            Document.Frames[position].TimeStamp = e.Data.Frames[0].TimeStamp;
                        }
                        position++;
                    }
                }
                else
                {
                    // With frame kinetics, the document keeps the full depth of the run and the
                    // delivered frames are placed by the rules below.
                    if (frameKinetics)//new Detector
                    {
                        Document = PeldaRa.Document.Document.Check(Document, e.Data.Frames[0].xDim, e.Data.Frames[0].yDim, zdim);
                        Document.ColorMode = e.Data.ColorMode;

                        if (!UpdateDataManually)
                        {
                            // With frame kinetics, a single delivered frame goes to the current
                            // frame index. Several delivered frames fill from index 0, and any
                            // beyond the document's frame count are dropped.
                            if (e.Data.Frames.Count == 1)
                            {
                                for (int i = 0; i < e.Data.Frames.Count; i++)
                                {
                                    Document.Frames[currentframe].Data = (double[])e.Data.Frames[i].Data.Clone();
                                    Document.Frames[currentframe].TimeStamp = e.Data.Frames[0].TimeStamp;
                                }
                            }
                            else
                            {
                                for (int i = 0; i < e.Data.Frames.Count; i++)
                                {
                                    if (i < Document.Frames.Count)
                                    {
                                        Document.Frames[i].Data = (double[])e.Data.Frames[i].Data.Clone();
                                        Document.Frames[i].TimeStamp = e.Data.Frames[0].TimeStamp;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // This is the ordinary one-frame-per-event case. For example, with
                        // currentframe 2 and zDim 10, a single delivered frame goes to document
                        // frame 2.
                        Document = PeldaRa.Document.Document.Check(Document, e.Data.Frames[0].xDim, e.Data.Frames[0].yDim, zdim);
                        Document.ColorMode = e.Data.ColorMode;

                        // The start index is clamped to the last document frame, but the loop
                        // below advances position without a bound. More delivered frames than
                        // remain in the document throw.
                        position = currentframe;
                        if (position >= Document.zDim)
                            position = Document.zDim - 1;

                        if (!UpdateDataManually)
                        {
                            for (int i = 0; i < e.Data.Frames.Count; i++)
                            {
                                Document.Frames[position].Data = (double[])e.Data.Frames[i].Data.Clone();
                                Document.Frames[position].TimeStamp = e.Data.Frames[i].TimeStamp;
                                position++;
                            }
                        }
                    }
                }
            }

            // The calibration source has a fixed priority: a calibration object from the detector
            // comes first, then a linear pixel range from the detector, and otherwise the
            // calibration selected in the settings applied to the current setup.
            if (detector.Calibration.UseDetector_xCalibration && detector.Calibration.xCalibrationObject != null)
            {
                // The detector's own calibration object becomes the document's x calibration,
                // shown in the unit selected in the settings panel.
                Document.xCalibration = (xCalibration)detector.Calibration.xCalibrationObject;
                Document.xCalibration.DisplayUnit = SettingsControl.SelectedUnit;
            }


            else if (detector.Calibration.UseDetector_xCalibration && detector.Calibration.xCalibrationRangeFrom != null && detector.Calibration.xCalibrationRangeTo != null)
            {
                // A new calibration is built in pixel units, labelled with the detector's label.
                Document.xCalibration = new xCalibration(Document);
                Document.xCalibration.UseAutoLabel = false;
                Document.xCalibration.Label = detector.Calibration.xCalibrationLabel;
                Document.xCalibration.Unit = Unit.Pixel;
                Document.xCalibration.DisplayUnit = Unit.Pixel;
                // This spreads the detector's From..To range linearly over the document's xDim
                // pixels.
                Document.xCalibration.ValueArray = Document.xCalibration.GetLinearArray((double)detector.Calibration.xCalibrationRangeFrom, (double)detector.Calibration.xCalibrationRangeTo, Document.xDim);
                Document.xCalibration.Type = CalibType.Detector;
            }
            else
            {
                // When either the setup or the selected calibration is null, the document keeps
                // whatever x calibration it already had.
                CalibrationBase calibration = SettingsControl.ctrlCalib.SelectedCalibration;

                if (acquireSetup != null && calibration != null)
                {
                    calibration.CreateCalibration(acquireSetup, detector, Document);

                    // Even after the setup-based calibration is created, the detector's x flag
                    // switches the label to the detector's and the units to pixels.
                    if (detector.Calibration.UseDetector_xCalibration)
                    {
                        Document.xCalibration.UseAutoLabel = false;
                        Document.xCalibration.Label = detector.Calibration.xCalibrationLabel;
                        Document.xCalibration.Unit = Unit.Pixel;
                        Document.xCalibration.DisplayUnit = Unit.Pixel;
                    }
                    else
                    {
                        Document.xCalibration.DisplayUnit = SettingsControl.SelectedUnit;
                    }
                }
            }

            // The y calibration is relabelled only if the document already has one, and the same
            // label becomes the data label.
            if (detector.Calibration.UseDetector_yCalibration && Document.yCalibration != null)
            {
                Document.yCalibration.UseAutoLabel = false;
                Document.yCalibration.Label = detector.Calibration.yCalibrationLabel;
                Document.DataLabel = detector.Calibration.yCalibrationLabel;
                Document.yCalibration.Unit = Unit.Pixel;
                Document.yCalibration.DisplayUnit = Unit.Pixel;
            }

            // The document type follows the active view. For any other view, the previous type is
            // kept.
            if (CurrentView is ViewGraph)
                Document.Type = DocType.Spectra;
            else if (CurrentView is ViewImage)
                Document.Type = DocType.Image;
            else if (CurrentView is View3DXY)
                Document.Type = DocType.Image;

            if (OnBeforeUpdateView != null)
                OnBeforeUpdateView();

            if (!DisableDataViewUpdate)
            {
                // When accumulating, the view is scaled by 1/(n+1), where n is the zero-based
                // accumulation index. At the third accumulation (index 2) the factor is 1/3, so
                // the display shows the running average.
                if (e.Data.NoOfAccumulations > 1 && e.Detector.SettingsBase != null && e.Detector.SettingsBase.View != null)
                    CurrentView.UpdateData(e.Detector.SettingsBase.View.UseMultiplicationFactor, (1.0 / ((double)e.Data.NoOfAccumulation + 1)));
                else
                    CurrentView.UpdateData();
            }

            if (OnEndUpdateView != null)
                OnEndUpdateView();
            // The detector decides per event whether OnEndAcquire subscribers are notified.
            if (e.IsOnEndAcquireEnable)
            {
                if (OnEndAcquire != null)
                {
                    OnEndAcquire(e);
                    
                }

            }

            // Notifies the global view update for this control after the local subscribers have
            // run.
            Global.DocumentViewUpdate(this);

            // Frame metadata is copied only after the view and the OnEndAcquire subscribers have
            // run, so those handlers still see the previous values.
            if (e.FrameValuesChanged)
            {
                Document.Frames[currentframe].Type = e.Data.Frames[0].Type;
                Document.Frames[currentframe].ValueAngle = e.Data.Frames[0].ValueAngle;
                Document.Frames[currentframe].ValueCustom = e.Data.Frames[0].ValueCustom;
                Document.Frames[currentframe].ValueNumber = e.Data.Frames[0].ValueNumber;
                Document.Frames[currentframe].ValuePosition = e.Data.Frames[0].ValuePosition;
                Document.Frames[currentframe].ValueTemperature = e.Data.Frames[0].ValueTemperature;
                Document.Frames[currentframe].ValueWavelength = e.Data.Frames[0].ValueWavelength;
                // The flag is reset on the shared args, so the metadata copy runs once per flagged
                // event.
                e.FrameValuesChanged = false;
            }


            // DataFile mode 1 saves each frame as its own file here. Mode 2 saves the whole
            // document once at exit in Detector_OnExitAcquire.
            if (detector.SettingsBase != null && detector.SettingsBase.DataFile.ModeIndex == 1 && !string.IsNullOrEmpty(detector.SettingsBase.DataFile.Filename) && e.IsSaveFileEnable)
            {
                bool save = true;

                string filename = detector.SettingsBase.DataFile.Filename;
                if (detector.SettingsBase.DataFile.IsIncrementEnabled)
                {
                    filename = GetFilenameWithoutExtension(detector.SettingsBase.DataFile.Filename);
                    // An example name is "name_0003_Frame0001.tvf". The increment value stays
                    // fixed during the acquisition and is only raised at exit. The frame counter
                    // restarts at 1 with every AcquireStartDetector.
                    filename = filename + "_" + detector.SettingsBase.DataFile.IncrementValue.ToString("#0000") + "_Frame" + (numberOfFrame).ToString("#0000") + ".tvf";
                    numberOfFrame++;
                }


                // With confirmation enabled, every existing per-frame file prompts separately.
                if (detector.SettingsBase.DataFile.ConfirmBeforeOverwriting && System.IO.File.Exists(filename))
                {
                    MessageBoxResult result = System.Windows.MessageBox.Show("The file '" + filename + "' already exists. Do you want to overwrite it?", "Overwrite file", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                    switch (result)
                    {
                        case MessageBoxResult.Yes:
                            save = true;
                            break;
                        case MessageBoxResult.No:
                            save = false;
                            break;
                        case MessageBoxResult.Cancel:
                            // Cancel flags the event args for the detector and skips writing the
                            // file.
                            e.Cancel = true;
                            save = false;
                            break;
                    }
                }

                if (save)
                {
                    // The per-frame file holds only the current frame, so its No_of_Frames entry
                    // is forced to 1 below.
                    PeldaRa.Document.Document document = new PeldaRa.Document.Document(Document.Frames[currentframe]);
                    // The per-frame document uses the main document's x calibration object, not a
                    // copy.
                    document.xCalibration = Document.xCalibration;
                    DocumentFile file = new DocumentFile(document, null);
                    file.Hardware = Application.Hardware;
                    file.Setup = acquireSetup;
                    // The per-frame file gets a fresh Info with only record time, setup name and
                    // the setup-derived groups. It does not get the motor, ND-filter and laser
                    // entries that CreateDocumentInfo builds. Its Objects group is only created
                    // here.
                    document.Info = new Info();
                    Group group = document.Info.AddGroup("Document");
                    group.AddItem("Record Time", this.Document.RecordTime.ToShortDateString() + " " + this.Document.RecordTime.ToShortTimeString(), true);

                    if (acquireSetup != null)
                    {
                        group = document.Info.AddGroup("Experiment");
                        group.AddItem("Used Setup", acquireSetup.Name, true);

                        if (acquireSetup.Objects != null && acquireSetup.Objects.Count > 0)
                        {
                            group = document.Info.AddGroup("Objects");
                        }
                    }

                    // Called even when acquireSetup is null.
                    Info.AddGroupsFromSetup(document.Info, acquireSetup, detector);

                    Item item = document.Info.GetItem("Detector", "No_of_Frames");
                    if (item != null)
                        item.Value = "1";

                    file.Save(filename, true, true);
                }
            }

            // This state is set before the post-acquisition hooks run, so those hooks already see
            // NewFrameAvailable.
            AcquisitionState = AcquisitionState.NewFrameAvailable;

            // ValueCustom is cleared after it has been used for saving and view updates, so a
            // stale value does not carry over into the next event unless it is flagged again.
            Document.Frames[currentframe].ValueCustom = null;

            // The hooks run even when UpdateDataManually left the frames unfilled.
            foreach (Func<PeldaRa.Document.Document, Frame, bool> method in MethodsAfterAcquisition)
                method(Document, Document.Frames[currentframe]);
        }

        /// <summary>
        /// Refreshes the current view unless the application is shutting down.
        /// </summary>
        private void Detector_OnUpdateViewControl(AcquireEventArgs e)
        {
            if (System.Windows.Application.Current == null)
                return;

            CurrentView.UpdateData();
        }

        /// <summary>
        /// Replaces Document.Info with groups built from the current state: record time, the setup
        /// name, the hardware state of each setup object, the total ND filter with derived laser
        /// power, the used objective, the setup's own groups and the calibration wavelengths. Each
        /// hardware read is guarded, so a failing device only loses its own entries. The exit
        /// handler calls this on the UI thread.
        /// </summary>
        public void CreateDocumentInfo()
        {
            if (Document == null)
                return;

            Document.Info = new Info();
            Group group = Document.Info.AddGroup("Document");
            group.AddItem("Record Time", this.Document.RecordTime.ToShortDateString() + " " + this.Document.RecordTime.ToShortTimeString(), true);


            if (acquireSetup != null)
            {
                // Unlike the per-frame file, this fetches the Experiment group by name, and the
                // ND-filter and objective entries below are also written to it.
                group = Document.Info.ByName("Experiment", true);
                group.AddItem("Used Setup", acquireSetup.Name, true);

                if (acquireSetup.Objects != null && acquireSetup.Objects.Count > 0)
                {
                    // Hardware states are collected in a group named "Setup-Objects", while the
                    // per-frame file uses "Objects".
                    Group objectsGroup = Document.Info.AddGroup("Setup-Objects");

                    foreach (Object objectClass in acquireSetup.Objects)
                    {
                        // Objects without an ObjectType parameter are skipped. The type is
                        // compared in lower case, so its casing does not matter.
                        Parameter type = objectClass.GetParameter("ObjectType");
                        if (type != null)
                        {
                            // Each object has its own try block, so an exception skips the rest of
                            // that object but not the other objects.
                            try
                            {
                                switch (type.Value.ToLower())
                                {
                                    // Light sources and cameras are reported by their HardwareID
                                    // only.
                                    case "lightsourceobject":
                                        Parameter id = objectClass.GetParameter("HardwareID");
                                        if (id != null)
                                        {
                                            objectsGroup.AddItem("Lightsource", id.Value, true);
                                        }
                                        break;

                                    case "cameraobject":
                                        Parameter cameraId = objectClass.GetParameter("HardwareID");
                                        if (cameraId != null)
                                        {
                                            objectsGroup.AddItem("Detector", cameraId.Value, true);
                                        }
                                        break;

                                    case "motorobject":
                                        Parameter motorID = objectClass.GetParameter("HardwareID");
                                        if (motorID != null)
                                        {
                                            // The motor is read live only when its parent hardware
                                            // opens. Otherwise the values stored in the setup
                                            // object are used.
                                            Motor motor = ArduinoHardware.GetMotorByHardwareID(motorID.Value);
                                            if (((ArduinoHardware)motor.parent).Open())
                                            {
                                                switch (motor.Type)
                                                {
                                                    case eMotorType.Polarizer:
                                                    case eMotorType.GenericMotor:
                                                    case eMotorType.CustomMotor:
                                                        int? position;

                                                        // A null position means the read failed, and no
                                                        // entry is added.
                                                        position = motor.ReadPosition();

                                                        if (position != null)
                                                        {
                                                            // The first available named position equal to the
                                                            // reading is reported. For example, a reading of 2
                                                            // with Position2 equal to 2 and a name set reports
                                                            // NamePosition2. A reading that matches no named
                                                            // position adds no entry.
                                                            if (motor.Position1IsAvailable && motor.Position1 == position && !string.IsNullOrEmpty(motor.NamePosition1))
                                                                objectsGroup.AddItem(motor.Name, motor.NamePosition1, true);
                                                            else if (motor.Position2IsAvailable && motor.Position2 == position && !string.IsNullOrEmpty(motor.NamePosition2))
                                                                objectsGroup.AddItem(motor.Name, motor.NamePosition2, true);
                                                            else if (motor.Position3IsAvailable && motor.Position3 == position && !string.IsNullOrEmpty(motor.NamePosition3))
                                                                objectsGroup.AddItem(motor.Name, motor.NamePosition3, true);
                                                            else if (motor.Position4IsAvailable && motor.Position4 == position && !string.IsNullOrEmpty(motor.NamePosition4))
                                                                objectsGroup.AddItem(motor.Name, motor.NamePosition4, true);
                                                        }
                                                        break;
                                                    case eMotorType.NDfilter:
                                                        // For an ND filter, any polarizer linked to it
                                                        // through ConnectedMotorID is reported at its named
                                                        // position, followed by the filter's own polarizer
                                                        // position.
                                                        List<Motor> polarizer = ArduinoHardware.GetMotorsByType(eMotorType.Polarizer);
                                                        foreach (Motor m in polarizer)
                                                        {
                                                            if (m.ConnectedMotorID == motorID.Value)
                                                            {
                                                                if (m != null)
                                                                {
                                                                    int? langle = m.ReadPosition();
                                                                    if (langle != null)
                                                                    {
                                                                        if (m.Position1IsAvailable && m.Position1 == langle && !string.IsNullOrEmpty(m.NamePosition1))
                                                                            objectsGroup.AddItem(m.Name, m.NamePosition1, true);
                                                                        else if (m.Position2IsAvailable && m.Position2 == langle && !string.IsNullOrEmpty(m.NamePosition2))
                                                                            objectsGroup.AddItem(m.Name, m.NamePosition2, true);
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        // The ND filter's own polarizer position is written
                                                        // with one decimal, as in "45.0".
                                                        objectsGroup.AddItem(motor.Name, motor.GetPolarizerPosition().Value.ToString("#0.0"), true);
                                                        break;
                                                    // Copy motors add no entry.
                                                    case eMotorType.CopyMotor:
                                                        break;
                                                }
                                            }
                                            else
                                            {
                                                // When the hardware cannot be opened, the stored
                                                // "Type" and "Position1" parameters are reported,
                                                // and only when PositionIsValid reads "true" in any
                                                // casing. A missing parameter throws and is ignored.
                                                try
                                                {
                                                    Parameter positionIsValid = objectClass.GetParameter("PositionIsValid");
                                                    if (positionIsValid != null)
                                                    {
                                                        if (positionIsValid.Value.ToLower() == "true")
                                                        {
                                                            objectsGroup.AddItem(objectClass.GetParameter("Type").Value, objectClass.GetParameter("Position1").Value, true);
                                                        }
                                                    }
                                                }
                                                catch (System.Exception)
                                                {
                                                }

                                            }
                                        }

                                        break;
                                    // These motors are looked up by their complete ID, and each
                                    // motor type reports its state differently below.
                                    case "powerboardmotorobject":
                                        Parameter motorIDpower = objectClass.GetParameter("HardwareID");
                                        Parameter typepower = objectClass.GetParameter("Type");

                                        if (motorIDpower != null)
                                        {
                                            BRARARIO.Hardware.PowerBoard.Devices.Motor powerBoardMotor = PeldaRa.Library.Global.Hardware.PowerBoards.GetMotorByCompleteID(motorIDpower.Value);
                                            MotorType mytype = powerBoardMotor.GetMotorType();

                                            switch (mytype)
                                            {

                                                case MotorType.ND_Filterwheel:
                                                    // Filter wheels report their raw position.
                                                    objectsGroup.AddItem(powerBoardMotor.Name, powerBoardMotor.GetPosition().ToString(), true);
                                                    break;
                                                case MotorType.Linearstage:
                                                    objectsGroup.AddItem(powerBoardMotor.Name, powerBoardMotor.GetPosition().ToString(), true);
                                                    // A linear stage also reports the angle of a
                                                    // connected polarizer, with two decimals, when one
                                                    // is configured and found.
                                                    MotorLinearStage mLin = (MotorLinearStage)powerBoardMotor;
                                                    if (!string.IsNullOrEmpty(mLin.Settings.ConnectedMotorID))
                                                    {
                                                        BRARARIO.Hardware.PowerBoard.Devices.Motor connectedMotor = Global.Hardware.PowerBoards.GetMotorByCompleteID(mLin.Settings.ConnectedMotorID);
                                                        if (connectedMotor != null)
                                                        {
                                                            if (connectedMotor.GetMotorType() == MotorType.Polarizer)
                                                            {
                                                                objectsGroup.AddItem(connectedMotor.Name, ((MotorPolarizer)connectedMotor).GetCurrentAngle().ToString("#0.00"), true);
                                                            }
                                                        }
                                                    }
                                                    break;
                                                case MotorType.ND_Linear1:
                                                    // The ND value is reported with two decimals.
                                                    objectsGroup.AddItem(powerBoardMotor.Name, ((MotorND_Linear)powerBoardMotor).GetCurrentNDvalue().ToString("#0.00"), true);
                                                    break;
                                                case MotorType.Polarizer:
                                                    objectsGroup.AddItem(powerBoardMotor.Name, ((MotorPolarizer)powerBoardMotor).GetCurrentAngle().ToString("#0.00"), true);
                                                    break;
                                                case MotorType.AlignX:
                                                case MotorType.AlignY:
                                                    // The alignment motor's X and Y positions are
                                                    // written as "x;y".
                                                    long x = 0; long y = 0; ((MotorAlignment)powerBoardMotor).GetPositions(ref x, ref y);
                                                    // For example, x = 120 and y = -40 are written as
                                                    // "120;-40".
                                                    objectsGroup.AddItem(powerBoardMotor.Name, string.Format("{0};{1}", x, y), true);
                                                    break;
                                                default:
                                                    break;
                                            }
                                        }
                                        break;
                                    default:
                                        break;
                                }
                            }
                            catch (Exception ecp)
                            {
                                // The exception is caught and its message is kept in a local only,
                                // so the loop continues with the next object.
                                string p = ecp.Message;
                            }

                        }
                    }
                }
                try
                {

                    int r1Index = 0;
                    int r2Index = 0;
                    List<Motor> ndFilters = acquireSetup.GetMotorsByType(eMotorType.FilterWheel, true);
                    ndFilters.AddRange(acquireSetup.GetMotorsByType(eMotorType.FilterWheel2, true));
                    ndFilters.AddRange(acquireSetup.GetMotorsByType(eMotorType.FilterWheel, true));
                    // Only the first wheel found is read, in the order FilterWheel,
                    // FilterWheel2, FilterWheel. An empty list throws here, and the catch
                    // below then skips both the ND-filter and the laser-power entries.
                    Motor ndFilter = ndFilters[0];
                    // The filter is read only when its parent hardware opens. Otherwise no ND or
                    // laser-power entries are written.
                    if (((ArduinoHardware)ndFilter.parent).Open())
                    {
                        int? positionND = ndFilter.ReadPosition();
                        // A null or negative reading adds no entry.
                        if (positionND != null && positionND >= 0)
                        {
                            if (positionND == 0)
                            {
                                r1Index = 0;
                                r2Index = 0;
                            }
                            else
                            {
                                // A nonzero position is read as decimal digits, the tens digit
                                // for the second wheel and the units digit for the first, each
                                // 1-based; a single digit leaves the second wheel at its first
                                // entry. A reading of 21 gives r1Index 0 and r2Index 1. A value
                                // of 0 selects the first entry of both wheels.
                                char[] positions = positionND.ToString().ToCharArray();//e.g. 21
                                r1Index = Int32.Parse(positions[positions.Length - 1].ToString()) - 1;//positions[1] is 1
                                r2Index = positions.Length > 1 ? Int32.Parse(positions[0].ToString()) - 1 : 0;//positions[0] is 2
                            }
                            // Each index selects a value string from the matching wheel's list,
                            // parsed as a double. For example, 0.5 and 1.0 give a total r of 1.5.
                            double r1 = XML.StringToDouble(ndFilter.Filter1Strings[r1Index]);
                            double r2 = XML.StringToDouble(ndFilter.Filter2Strings[r2Index]);

                            double r = r1 + r2;
                            // The group written to here is the "Experiment" group fetched above,
                            // not the "Setup-Objects" group.
                            group.AddItem("Total ND-Filter", r.ToString("#0.00"), true);
                            // The light source is looked up by the setup's light-source name.
                            LightSource lightSource = LightSource.ByName(acquireSetup.LightSource);
                            Microscope microscope = acquireSetup.GetUsedMicroscope();

                            // r is a summed optical density, so transmission in percent is 10^-r *
                            // 100. With r = 1.0, c is 10, and the reported power is a tenth of the
                            // configured laser power.
                            double c = Math.Pow(10, r * -1) * 100;
                            if (microscope != null && lightSource != null)
                            {
                                // The laser power is chosen by the active objective index, so the
                                // light source's LaserPower list must have at least as many
                                // entries as the microscope has objectives.
                                double laserPower = lightSource.LaserPower[microscope.ActiveObjectiveIndex];
                                // For example, a laser power of 50 with c = 10 is written as
                                // "5.000mW".
                                group.AddItem("Laser-Power", (((laserPower * c) / 100)).ToString("#0.000") + "mW", true);
                            }
                            else if (microscope == null && lightSource != null)//single objective
                            {
                                // Without a microscope, the first LaserPower entry is used.
                                double laserPower = lightSource.LaserPower[0];
                                group.AddItem("Laser-Power", (((laserPower * c) / 100)).ToString("#0.000") + "mW", true);
                            }
                        }
                    }
                }
                catch (System.Exception)
                {
                }

                // The objective lookup has its own try, so a failure in the ND-filter section does
                // not suppress it.
                try
                {
                    Microscope microscope = acquireSetup.GetUsedMicroscope();
                    if (microscope != null)
                    {
                        group.AddItem("Used Objective", microscope.Objectives[microscope.ActiveObjectiveIndex].Name, true);
                    }
                }
                catch (System.Exception)
                {
                }
            }

            // The setup's own groups are added after the hardware entries. The Calibration group
            // records center, optional subtractive-stage and laser wavelengths with three
            // decimals.
            if (acquireSetup != null)
            {
                Info.AddGroupsFromSetup(Document.Info, acquireSetup, detector);


                group = Document.Info.ByName("Calibration", true);
                group.AddItem("Center_Wavelength", acquireSetup.Wavelength.ToString("#0.000"), true);
                // The subtractive-stage wavelength is written only when the setup uses it
                // separately.
                if (acquireSetup.UseSubtractiveStageSeparate)
                    group.AddItem("Subtractive_Stage_Wavelength", acquireSetup.WavelengthSubtractiveStage.ToString("#0.000"), true);
                group.AddItem("Laser_Wavelength", acquireSetup.LaserWavelength.ToString("#0.000"), true);
            }
        }

        /// <summary>
        /// Finishes an acquisition. It stops the timer, converts raw image data, rebuilds the info,
        /// activates the document, unsubscribes and closes the shutter, all on the UI thread. It
        /// then handles whole-run file saving, the final state and OnExitAcquire on the calling
        /// thread.
        /// </summary>
        private void Detector_OnExitAcquire()
        {
            if (System.Windows.Application.Current == null)
                return;

            if (this.Document != null)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    // The timer is stopped first so the display no longer counts down.
                    ctrlAcquisitionTimer.Stop();

                    // Only the ImageXY mode does extra work, and only when rawData is present.
                    switch (DisplayMode)
                    {
                        case DisplayMode.Graph:
                            break;
                        case DisplayMode.ImageXY:
                            if (rawData != null)
                            {
                                Frame frame = data[0];
                                PeldaRa.Document.Conversion.RawDataToArray(rawData, ref frame);
                                Document.Frames = data;
                            }
                            break;
                    }

                    // The buttons return to the idle state before the info is built.
                    SetAcquireButtons(true);

                    // Reads live motor positions while the UI thread waits.
                    CreateDocumentInfo();

                    // Makes this control's document the application's active document.
                    Application.Document.ActiveDocument = Document;

                    CurrentView.UpdateData();

                    // The handlers are removed inside the dispatcher call, after the final view
                    // update. Every AcquireStartDetector adds them again, so each start must be
                    // paired with an exit, or handlers run more than once.
                    detector.OnStartAcquire -= new AcquireBeginEventHandler(Detector_OnStartAcquire);
                    detector.OnBeginAcquire -= new AcquireBeginEventHandler(Detector_OnBeginAcquire);
                    detector.OnAcquisitionStatusUpdate -= new AcquireBeginEventHandler(detector_OnAcquisitionStatusUpdate);
                    detector.OnEndAcquire -= new AcquireEndEventHandler(Detector_OnEndAcquire);
                    detector.OnExitAcquire -= new DefaultEventHandler(Detector_OnExitAcquire);
                    detector.OnError -= new ErrorEventHandler(Detector_OnError);
                    detector.OnStartRestTime -= new RestEventHandler(Detector_OnStartRestTime); //for Iccd

                    // The shutter is closed after the handlers are detached.
                    ShutterCheckClose(PeldaRa.Hardware.ArduinoHardware.eShutterMode.AcquireStop);
                });

                // Runs after the dispatcher call has returned, on the thread that raised the exit
                // event. Nothing is saved without a filename.
                if (detector.SettingsBase != null && !string.IsNullOrEmpty(detector.SettingsBase.DataFile.Filename))
                {
                    switch (detector.SettingsBase.DataFile.ModeIndex)
                    {
                        case 1:
                            // In mode 1 the files have already been written per frame. This step
                            // only advances the increment so the next acquisition gets new names.
                            detector.SettingsBase.DataFile.IncrementValue = detector.SettingsBase.DataFile.IncrementValue + 1;
                            break;
                        // Mode 2 saves the whole document once. With increments enabled the name
                        // becomes, for example, "name_0004.tvf", and the increment is raised right
                        // away, even if the save is then declined.
                        case 2:
                            bool save = true;

                            string filename = detector.SettingsBase.DataFile.Filename;

                            if (detector.SettingsBase.DataFile.IsIncrementEnabled)
                            {
                                filename = GetFilenameWithoutExtension(detector.SettingsBase.DataFile.Filename);
                                filename = filename + "_" + detector.SettingsBase.DataFile.IncrementValue.ToString("#0000") + ".tvf";
                                detector.SettingsBase.DataFile.IncrementValue = detector.SettingsBase.DataFile.IncrementValue + 1;
                            }



                            if (detector.SettingsBase.DataFile.ConfirmBeforeOverwriting && System.IO.File.Exists(filename))
                            {
                                MessageBoxResult result = System.Windows.MessageBox.Show("The file '" + filename + "' already exists. Do you want to overwrite it?", "Overwrite file", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                                switch (result)
                                {
                                    case MessageBoxResult.Yes:
                                        save = true;
                                        break;
                                    // Unlike the per-frame save, Cancel here behaves the same as
                                    // No.
                                    case MessageBoxResult.Cancel:
                                    case MessageBoxResult.No:
                                        save = false;
                                        break;
                                }
                            }

                            if (save)
                            {
                                // The whole document is saved with the Info from
                                // CreateDocumentInfo. No Hardware or Setup is assigned to this
                                // file.
                                DocumentFile file = new DocumentFile(Document, null);
                                file.Save(filename, true, true);
                            }
                            break;
                    }
                }
                // The settings panel is refreshed after the increment values may have changed.
                SettingsControl.UpdateControls();
            }

            // An Error recorded by an empty delivery is kept, so callers can tell a failed run
            // from a finished one.
            if (AcquisitionState != AcquisitionState.Error)
                AcquisitionState = AcquisitionState.Finished;

            if (OnExitAcquire != null)
                OnExitAcquire();

            // SaveAsNew makes the next manual save of this document ask for a new filename instead
            // of overwriting.
            if (this.Document != null && this.Document.DocFile != null)
            {
                this.Document.DocFile.SaveAsNew = true;
                // The document file keeps the setup used for this acquisition.
                this.Document.DocFile.Setup = acquireSetup;
            }

            long Memory = System.GC.GetTotalMemory(false);
            // A full garbage collection is forced after every acquisition.
            System.GC.Collect();

            // This releases the busy-wait in AcquireSingleShot(true). If the exit event never
            // arrives, that loop never ends.
            isFinished = true;
        }


        private int counter = 0;
        /// <summary>
        /// Set false by AcquireSingleShot(true) and true at the very end of Detector_OnExitAcquire.
        /// </summary>
        private bool isFinished = false;

        /// <summary>
        /// Restarts the lime timer from a status update. Unlike the begin handler, it neither
        /// changes AcquisitionState nor raises OnBeginAcquire. Its last-frame test also ignores a
        /// zero expected time, so a middle frame can start with completeTime 0.
        /// </summary>
        private void detector_OnAcquisitionStatusUpdate(AcquireBeginEventArgs e)
        {
            if (System.Windows.Application.Current == null)
                return;

            double expTime = ((double)e.Detector.GetParameterValue(eParameters.ExposureTimeMilliseconds, 0.0)) * e.NoOfAccumulations;
            double completeTime = (double)e.Detector.GetParameterValue(eParameters.paExpectedAcqTime, 0.0);
            int frames = (int)e.Detector.GetParameterValue(eParameters.ExposureNoOfFrames, 1);


            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                ctrlAcquisitionTimer.ShapeColor = Colors.Lime;
                if (e.NoOfFrames == 1)
                    ctrlAcquisitionTimer.Start(expTime, 0);
                else if (e.NoOfAccumulation == 0)
                {
                    // Only the last frame shows the exposure countdown alone. Every other frame
                    // also passes the expected total time.
                    if (e.NoOfFrame == e.NoOfFrames - 1)                         //Last frame of acquisition
                        ctrlAcquisitionTimer.Start(expTime, 0);
                    else
                        ctrlAcquisitionTimer.Start(expTime, completeTime);
                }

                if (e.NoOfFrames == 1 && e.NoOfAccumulations == 1)
                    SetAccumulationFrame(-1, -1);
                else
                    SetAccumulationFrame(e.NoOfFrame + 1, e.NoOfAccumulation);
            });


        }

        private string GetFilenameWithoutExtension(string filename)
        {
            // Only the last extension is removed: "a.b.tvf" becomes "a.b".
            string extension = System.IO.Path.GetExtension(filename);
            // A name without an extension is returned unchanged.
            if (string.IsNullOrEmpty(extension))
                return filename;
            return filename.Remove(filename.Length - extension.Length);
        }

        /// <summary>
        /// Reports nonzero error codes on the control's dispatcher. It does not change
        /// AcquisitionState, the buttons or the event subscriptions.
        /// </summary>
        private void Detector_OnError(ErrorEventArgs e)
        {
            this.Dispatcher.Invoke(new VoidDelegate(delegate ()
            {
                if (e.ErrorCode != 0)
                {
                    Global.application.UserInterface.AddMessage(System.Drawing.SystemIcons.Error, "Error in Method Acquire. Please restart your camera!", e.ErrorString, "PvCam");
                }
            }));
        }

        private void Detector_OnStartRestTime(RestEventArgs e)
        {
            // Makes an empty synchronous call to the dispatcher. The rest-time args are not used.
            this.Dispatcher.Invoke(new VoidDelegate(delegate ()
            {
            }));
        }
        #endregion private Functions
    }
}
