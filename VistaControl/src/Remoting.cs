/*
 * Exposes the acquisition window of the running application to remote WCF clients in two ways: as
 * a typed duplex service and as a space-separated text command protocol. Nearly every operation
 * first calls OpenAcquisitionWindow, which captures the caller's callback channel and stores the
 * window in a static field. The operation then reads or writes detector settings, spectrometer
 * slits, wavelength, setup selection or acquisition state through that window's
 * AcquisitionControl. Because a new instance serves each call, state that must outlive a call, the
 * window and the instance subscribed to end-of-acquisition events, is kept static. InitEvent
 * attaches the handler that pushes results through ICallback.DataChanged, and ClearEvent turns
 * remoting off. Failures are appended to a log file beside the executing assembly and turned into
 * null, false, NaN or Idle results.
 */
using ActiproSoftware.Windows.Controls.Docking;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using PeldaRa.Controls.Acquisition;
using PeldaRa.Hardware.Detector;
using VistaControl.Remoting;
using PeldaRa.Document.Serializable;

namespace PeldaRa
{
    /// <summary>
    /// PerCall makes WCF build a new Remoting for every incoming call and drop it afterwards.
    /// Instance fields such as callback therefore hold only what the current call set, and anything
    /// shared across calls lives in static fields.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall)]
    public class Remoting : Server, IService
    {
        #region TCP Server
        /// <summary>
        /// Text protocol of the form "get &lt;name&gt;" or "set &lt;name&gt; &lt;value&gt;". It
        /// returns the value as text for get and "ok" for a successful set. It returns null for an
        /// unknown verb or name, a wrong number of parts, a missing window, detector or settings
        /// control, or an exception. Example: "SET NumFrames 5" becomes ["set","numframes","5"],
        /// assigns NoOfFrames = 5 and returns "ok".
        /// </summary>
        public object SendCommand(string command)
        {
            try
            {
                // The whole command is lowercased, values included. Split(' ') keeps empty parts,
                // so "get  numframes" with two spaces yields three parts and falls through to
                // null.
                string[] commandParts = command.ToLower().Split(' ');
                if (commandParts.Length >= 1)
                {
                    //show acquisition window
                    if (OpenAcquisitionWindow())
                    {
                        //set acquisition settings
                        AcquisitionControl acqControl = acqWindow.Content as AcquisitionControl;
                        if (acqControl != null && acqControl.SelectedDetector!=null && acqControl.SelectedDetector.SettingsControl != null)
                        {
                            SettingsUIBase settingsUI = acqControl.SelectedDetector.SettingsControl;

                            switch (commandParts[0])
                            {
                                case "get"://parameter names must be lowercase!
                                    // Exactly two parts are needed. Booleans come back as "1" or
                                    // "0", doubles through the XML helper and integers through
                                    // ToString; an unknown name breaks out and ends in null.
                                    if (commandParts.Length == 2)
                                    {
                                        switch (commandParts[1])
                                        {
                                            case "exposuretime":
                                                return Library.Tools.XML.DoubleToString(settingsUI.ExposureTimeInMilliseconds,false);
                                            case "useclosedshutter":
                                                if (settingsUI.UseClosedShutter) 
                                                    return "1";
                                                else
                                                    return "0";
                                            case "usetriggermode":
                                                if (settingsUI.UseTriggerMode)
                                                    return "1";
                                                else
                                                    return "0";
                                            case "istriggermodeavailable":
                                                if (acqControl.SelectedDetector.IsTriggerModeAvailable)
                                                    return "1";
                                                else
                                                    return "0";
                                            case "numframes":
                                                return settingsUI.NoOfFrames.ToString();
                                            case "numframesdelay":
                                                return Library.Tools.XML.DoubleToString(settingsUI.NoOfFramesTime,false);
                                            case "numaccumulations":
                                                return settingsUI.NoOfAccumulations.ToString();
                                            case "accumulationsinbackground":
                                                if (settingsUI.AccumulationsInBackground)
                                                    return "1";
                                                else
                                                    return "0";
                                            case "accumulationscalcaverage":
                                                if (settingsUI.AccumulationsCalcAverage)
                                                    return "1";
                                                else
                                                    return "0";
                                        }
                                    }
                                    break;
                                case "set":
                                    // Exactly three parts are needed, so a value containing a
                                    // space makes the command fall through to null.
                                    if (commandParts.Length == 3)
                                    {
                                        string value = commandParts[2];

                                        switch (commandParts[1])
                                        {
                                            case "exposuretime":
                                                settingsUI.ExposureTimeInMilliseconds = Library.Tools.XML.StringToDouble(value);
                                                return "ok";
                                            case "useclosedshutter":
                                                // For every boolean setting only the exact text "1"
                                                // means true; "0", "true", "yes" or anything else
                                                // sets false.
                                                if (value == "1")
                                                    settingsUI.UseClosedShutter = true;
                                                else
                                                    settingsUI.UseClosedShutter = false;
                                                return "ok";
                                            case "usetriggermode":
                                                if (value == "1")
                                                    settingsUI.UseTriggerMode = true;
                                                else
                                                    settingsUI.UseTriggerMode = false;
                                                return "ok";
                                            case "numframes":
                                                // int.Parse throws on text such as "5.0" or an empty
                                                // value. The exception is caught below, so the
                                                // caller gets null instead of "ok".
                                                settingsUI.NoOfFrames = int.Parse(value);
                                                return "ok";
                                            case "numframesdelay":
                                                settingsUI.NoOfFramesTime = Library.Tools.XML.StringToDouble(value);
                                                return "ok";
                                            case "numaccumulations":
                                                settingsUI.NoOfAccumulations = int.Parse(value);
                                                return "ok";
                                            case "accumulationsinbackground":
                                                if (value == "1")
                                                    settingsUI.AccumulationsInBackground = true;
                                                else
                                                    settingsUI.AccumulationsInBackground = false;
                                                return "ok";
                                            case "accumulationscalcaverage":
                                                if (value == "1")
                                                    settingsUI.AccumulationsCalcAverage = true;
                                                else
                                                    settingsUI.AccumulationsCalcAverage = false;
                                                return "ok";
                                        }
                                    }
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The log path is the executing assembly's location with ".exe" replaced by
                // ".log", so Acq.exe gives Acq.log. Each failure appends one line holding the
                // method name and the exception message, and the other operations log the same
                // way.
                string logFile = System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".exe", ".log");
                System.IO.File.AppendAllText(logFile, "SendCommand(): " + e.Message + "\r\n");
            }
            return null;
        }

        /// <summary>
        /// The WCF operation of IService: the text protocol of SendCommand.
        /// </summary>
        public string SendReceive(string text)
        {
            // The as cast lets null pass through unchanged, so any failure in SendCommand reaches
            // the client as a null string.
            return SendCommand(text) as string;
        }
        #endregion
        #region VistaControl

        /// <summary>
        /// Captured from the current WCF operation context by OpenAcquisitionWindow and InitEvent.
        /// It matters beyond its own call only for the instance whose handler stays attached to
        /// OnEndAcquire.
        /// </summary>
        private ICallback callback = null;
        /// <summary>
        /// Static so that the window found by one call is still reachable from the event handler,
        /// which runs later on the instance that called InitEvent.
        /// </summary>
        private static DockingWindow acqWindow = null;
        /// <summary>
        /// The instance whose handler was last attached to OnEndAcquire by InitEvent.
        /// </summary>
        private static Remoting eventSubscriber = null;
        /// <summary>
        /// Returns true only when the application hands back a window whose Content is an
        /// AcquisitionControl. It also overwrites callback through OperationContext.Current, so it
        /// has to run while a WCF operation is in progress.
        /// </summary>
        public bool OpenAcquisitionWindow()
        {
            callback = OperationContext.Current.GetCallbackChannel<ICallback>();
            acqWindow = Library.Global.application.Acquisition.OpenAcquisitionWindow(true, true);
            if (acqWindow == null)
                return false;
            AcquisitionControl acqControl = acqWindow.Content as AcquisitionControl;
            if (acqControl == null)
                return false;
            return true;
        }
        public bool InitEvent()
        {
            // The callback is captured here so that the handler attached below can still reach
            // this client after this call has returned.
            callback = OperationContext.Current.GetCallbackChannel<ICallback>();
            acqWindow = Library.Global.application.Acquisition.OpenAcquisitionWindow(true, true);
            if (acqWindow == null)
                return false;
            AcquisitionControl acqControl = acqWindow.Content as AcquisitionControl;
            if (acqControl == null)
                return false;
            acqControl.UseRemoting = true;
            //"Call them more than once, without having done a -= inbetween, and the code will attach a new instance of your delegate each time, resulting in it triggered multiple times. "
            if (eventSubscriber != null)
                acqControl.OnEndAcquire -= eventSubscriber.Control_OnEndAcquire;
            // Delegate removal compares the target instance as well as the method, so this line
            // removes only a handler bound to this same instance. A handler left by an earlier
            // per-call instance is removed through eventSubscriber just above.
            acqControl.OnEndAcquire -= Control_OnEndAcquire;
            acqControl.OnEndAcquire += Control_OnEndAcquire;
            // Remembering this instance lets the next InitEvent detach it, so repeated InitEvent
            // calls do not stack handlers on the same control.
            eventSubscriber = this;
            return true;
        }
        /// <summary>
        /// Turns remoting mode off and detaches events. It neither captures a callback nor resets
        /// eventSubscriber, so a later InitEvent still tries to detach the stored subscriber first.
        /// </summary>
        public bool ClearEvent()
        {
            acqWindow = Library.Global.application.Acquisition.OpenAcquisitionWindow(true, true);
            if (acqWindow == null)
                return false;
            AcquisitionControl acqControl = acqWindow.Content as AcquisitionControl;
            if (acqControl == null)
                return false;
            acqControl.UseRemoting = false;
            // This runs on its own per-call instance, so by delegate equality it removes only a
            // handler attached by this same instance; ClearEvents on the next line is called in
            // any case.
            acqControl.OnEndAcquire -= Control_OnEndAcquire;
            acqControl.ClearEvents();
            return true;
        }
        /// <summary>
        /// Runs after an acquisition ends, on the instance that called InitEvent. The document is
        /// read inside Dispatcher.Invoke, which blocks until the UI thread has run the lambda, so
        /// the frame is complete before it is sent. If the control, detector, settings control or
        /// acquireSetup is missing, frame stays null and null is still sent while the channel is
        /// open.
        /// </summary>
        private void Control_OnEndAcquire(PeldaRa.Hardware.Detector.AcquireEventArgs e)
        {
            try
            {
                // No client channel was captured on this instance, so there is nowhere to send a
                // frame.
                if (callback == null)
                    return;
                Frame frame = null;
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    AcquisitionControl acqControl = acqWindow.Content as AcquisitionControl;
                    if (acqControl != null && acqControl.SelectedDetector != null && acqControl.SelectedDetector.SettingsControl != null && acqControl.acquireSetup != null)
                    {
                        frame = new Frame();
                        frame.SetupName = acqControl.acquireSetup.Name;
                        // The first frame's TimeStamp is used as a DateTime tick count.
                        frame.RecordTime = new DateTime(acqControl.Document.FirstFrame.TimeStamp);
                        frame.NoOfFrame = e.Data.NoOfFrame;
                        frame.NoOfFrames = e.Data.NoOfFrames;
                        frame.data = acqControl.Document.FirstFrame.Data;
                        frame.xAxis.dimension = acqControl.Document.FirstFrame.xDim;
                        frame.xAxis.calibrationData = acqControl.Document.GetCalibrationArray(false, true, 1);
                        // An empty x calibration label falls back to the generated label; the y
                        // and z labels are copied as they are.
                        if (string.IsNullOrEmpty(acqControl.Document.xCalibration.Label))
                            frame.xAxis.label = acqControl.Document.xCalibration.GetAutoLabel();
                        else
                            frame.xAxis.label = acqControl.Document.xCalibration.Label;
                        frame.yAxis.dimension = acqControl.Document.FirstFrame.yDim;
                        frame.yAxis.label = acqControl.Document.yCalibration.Label;
                        frame.zAxis.dimension = acqControl.Document.zDim;
                        frame.zAxis.label = acqControl.Document.zCalibration.Label;
                        acqControl.CreateDocumentInfo();
                        // The document info goes to text and is parsed back into the serializable
                        // Info type, so only what survives ToString and Info.FromString reaches
                        // the client.
                        string strInfo = acqControl.Document.Info.ToString();
                        frame.FileInfo = Info.FromString(strInfo);
                    }
                });
                // Sending is skipped when the channel is not Opened, for example after the client
                // has gone. Exceptions thrown by the send itself are caught and logged below.
                if (callback.State == CommunicationState.Opened)
                    callback.DataChanged(frame);
            }
            catch (Exception er)
            {
                string logFile = System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".exe", ".log");
                System.IO.File.AppendAllText(logFile, "OnEndAcquire(): " + er.Message + "\r\n");
            }
        }

        // ACQUISITION PARAMETER FUNCTIONS
        public AcquisitionParameters GetAcquisitionParameters()
        {
            // Copies the selected detector's settings into a new AcquisitionParameters with every
            // nullable field filled, so a client can change some values and hand the object to
            // SetAcquisitionParameters. Returns null when the window, detector or settings control
            // is missing or an exception occurs.
            try
            {
                if (OpenAcquisitionWindow())
                {
                    AcquisitionControl acqControl = acqWindow.Content as AcquisitionControl;
                    if (acqControl != null)
                    {
                        if (acqControl.SelectedDetector != null)
                        {
                            if (acqControl.SelectedDetector.SettingsControl != null)
                            {
                                SettingsUIBase settingsUI = acqControl.SelectedDetector.SettingsControl;
                                AcquisitionParameters parameters = new AcquisitionParameters();

                                parameters.exposureTimeMS = (double?)settingsUI.ExposureTimeInMilliseconds;
                                parameters.useShutterClosed = (bool?)settingsUI.UseClosedShutter;
                                parameters.isTriggerModeAvailable = acqControl.SelectedDetector.IsTriggerModeAvailable;
                                parameters.useTriggerMode = (bool?)settingsUI.UseTriggerMode;
                                parameters.Frames.noOfFrames = (int?)settingsUI.NoOfFrames;
                                parameters.Frames.timeBetweenTwoFrames = (double?)settingsUI.NoOfFramesTime;
                                parameters.Accumulations.noOfAccumulations = (int?)settingsUI.NoOfAccumulations;
                                parameters.Accumulations.inBackground = (bool?)settingsUI.AccumulationsInBackground;
                                parameters.Accumulations.calcAverage = (bool?)settingsUI.AccumulationsCalcAverage;

                                return parameters;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                string logFile = System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".exe", ".log");
                System.IO.File.AppendAllText(logFile, "GetAcquisitionParameters(): " + e.Message + "\r\n");
            }
            return null;
        }
        /// <summary>
        /// Returns false when the window, detector or settings control is missing or something
        /// throws.
        /// </summary>
        public bool SetAcquisitionParameters(AcquisitionParameters parameters)
        {
            try
            {
                if (OpenAcquisitionWindow())
                {
                    AcquisitionControl acqControl = acqWindow.Content as AcquisitionControl;
                    if (acqControl != null)
                    {
                        if (acqControl.SelectedDetector != null)
                        {
                            if (acqControl.SelectedDetector.SettingsControl != null)
                            {
                                SettingsUIBase settingsUI = acqControl.SelectedDetector.SettingsControl;
                                // Only fields that have a value are applied, so a partial update
                                // leaves the other settings as they are. It returns true even when
                                // no field has a value. parameters and its Frames and
                                // Accumulations parts must be non-null, or the exception is logged
                                // and false returned.
                                if (parameters.exposureTimeMS.HasValue)
                                    settingsUI.ExposureTimeInMilliseconds = parameters.exposureTimeMS.Value;
                                if (parameters.useShutterClosed.HasValue)
                                    settingsUI.UseClosedShutter = parameters.useShutterClosed.Value;
                                if(parameters.useTriggerMode.HasValue)
                                    settingsUI.UseTriggerMode = parameters.useTriggerMode.Value;
                                if (parameters.Frames.noOfFrames.HasValue)
                                    settingsUI.NoOfFrames = parameters.Frames.noOfFrames.Value;
                                if (parameters.Frames.timeBetweenTwoFrames.HasValue)
                                    settingsUI.NoOfFramesTime = parameters.Frames.timeBetweenTwoFrames.Value;
                                if (parameters.Accumulations.noOfAccumulations.HasValue)
                                    settingsUI.NoOfAccumulations = parameters.Accumulations.noOfAccumulations.Value;
                                if (parameters.Accumulations.inBackground.HasValue)
                                    settingsUI.AccumulationsInBackground = parameters.Accumulations.inBackground.Value;
                                if (parameters.Accumulations.calcAverage.HasValue)
                                    settingsUI.AccumulationsCalcAverage = parameters.Accumulations.calcAverage.Value;

                                return true;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                string logFile = System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".exe", ".log");
                System.IO.File.AppendAllText(logFile, "SetAcquisitionParameters(): " + e.Message + "\r\n");
            }
            return false;
        }

        // SPECTROMETER FUNCTIONS
        public SpectrometerParameters GetSpectrometerParameters()
        {
            // Builds one entry per used stage of the selected setup. Returns null when no setup is
            // selected or something throws.
            try
            {
                if (OpenAcquisitionWindow())
                {
                    AcquisitionControl acqControl = acqWindow.Content as AcquisitionControl;
                    if (acqControl != null)
                    {
                        if (acqControl.SettingsControl != null && acqControl.SettingsControl.SelectedSetup != null)
                        {
                            SpectrometerParameters spectrometerParameters = new VistaControl.Remoting.SpectrometerParameters();
                            List<PeldaRa.Hardware.Setup.Stage> stages = acqControl.SettingsControl.SelectedSetup.UsedStages;
                            // StageNumber is the zero-based position in UsedStages, the same index
                            // by which SetSpectrometerParameters pairs stages.
                            int stageNumber = 0;
                            foreach(var stage in stages)
                            {
                                SpectrometerParametersStage spskstage = new SpectrometerParametersStage();
                                spskstage.StageNumber = stageNumber;
                                PeldaRa.Hardware.Spectrometer.Slit entranceSlit = stage.GetEntranceSlit();
                                PeldaRa.Hardware.Spectrometer.Slit exitSlit = stage.GetExitSlit();
                                int? entranceSlitValue = stage.GetEntranceSlitValue();
                                int? exitSlitValue = stage.GetExitSlitValue();
                                // A slit counts as motorized only when it exists, its state is
                                // isMotorized and the stage returns a value. Otherwise only
                                // IsMotorized = false is set, and MaxValue and Value keep whatever
                                // the new object starts with.
                                if (entranceSlit != null && entranceSlit.State == PeldaRa.Hardware.Spectrometer.SlitState.isMotorized && entranceSlitValue!=null)
                                {
                                    spskstage.EntranceSlit.IsMotorized = true;
                                    spskstage.EntranceSlit.MaxValue = entranceSlit.MaxWidth;
                                    spskstage.EntranceSlit.Value = (int)entranceSlitValue;
                                }
                                else
                                    spskstage.EntranceSlit.IsMotorized = false;
                                if (exitSlit != null && exitSlit.State == PeldaRa.Hardware.Spectrometer.SlitState.isMotorized && exitSlitValue!=null)
                                {
                                    spskstage.ExitSlit.IsMotorized = true;
                                    spskstage.ExitSlit.MaxValue = exitSlit.MaxWidth;
                                    spskstage.ExitSlit.Value = (int)exitSlitValue;
                                }
                                else
                                    spskstage.ExitSlit.IsMotorized = false;

                                spectrometerParameters.Stages.Add(spskstage);
                                stageNumber++;
                            }
                            return spectrometerParameters;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                string logFile = System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".exe", ".log");
                System.IO.File.AppendAllText(logFile, "GetSpectrometerParameters(): " + e.Message + "\r\n");
            }
            return null;
        }
        /// <summary>
        /// Stages are paired by index. For example, two used stages and three sent entries return
        /// false with nothing changed.
        /// </summary>
        public bool SetSpectrometerParameters(SpectrometerParameters parameters)
        {
            try
            {
                if (OpenAcquisitionWindow())
                {
                    AcquisitionControl acqControl = acqWindow.Content as AcquisitionControl;
                    if (acqControl != null)
                    {
                        if (acqControl.SettingsControl != null && acqControl.SettingsControl.SelectedSetup != null)
                        {
                            List<PeldaRa.Hardware.Setup.Stage> stages = acqControl.SettingsControl.SelectedSetup.UsedStages;
                            if (parameters.Stages.Count != stages.Count)
                                return false;
                            for(int i = 0; i < stages.Count; i++)
                            {
                                PeldaRa.Hardware.Spectrometer.Slit entranceSlit = stages[i].GetEntranceSlit();
                                PeldaRa.Hardware.Spectrometer.Slit exitSlit = stages[i].GetExitSlit();
                                // Only motorized slits are written. The client's IsMotorized flag
                                // is not consulted, and a slit that is not motorized keeps its
                                // width.
                                if (entranceSlit != null && entranceSlit.State == PeldaRa.Hardware.Spectrometer.SlitState.isMotorized)
                                    stages[i].SetEntranceSlitValue(parameters.Stages[i].EntranceSlit.Value);
                                if (exitSlit != null && exitSlit.State == PeldaRa.Hardware.Spectrometer.SlitState.isMotorized)
                                    stages[i].SetExitSlitValue(parameters.Stages[i].ExitSlit.Value);
                                
                            }
                            // The spectrometers are updated once, after every stage has been
                            // written.
                            acqControl.SettingsControl.UpdateSpectrometers();
                            return true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                string logFile = System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".exe", ".log");
                System.IO.File.AppendAllText(logFile, "SetSpectrometerParameters(): " + e.Message + "\r\n");
                return false;
            }
            return false;
        }
        /// <summary>
        /// Sets the target wavelength and asks the settings control to move to it. True means both
        /// calls returned without an exception; false means the window could not be opened or
        /// something threw.
        /// </summary>
        public bool MoveToWavelength(double wavelengthInNanometer)
        {
            try
            {
                if (OpenAcquisitionWindow())
                {
                    AcquisitionControl acqControl = acqWindow.Content as AcquisitionControl;
                    acqControl.SettingsControl.WavelengthPosition = wavelengthInNanometer;
                    acqControl.SettingsControl.MoveToSelectedPosition();
                    return true;
                }
            }
            catch (Exception e)
            {
                string logFile = System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".exe", ".log");
                System.IO.File.AppendAllText(logFile, "MoveToWavelength(): " + e.Message + "\r\n");
            }
            return false;
        }
        /// <summary>
        /// On failure this returns NaN, so test the result with double.IsNaN, since NaN never
        /// equals itself.
        /// </summary>
        public double GetCurrentWavelength()
        {
            try
            {
                if (OpenAcquisitionWindow())
                {
                    AcquisitionControl acqControl = acqWindow.Content as AcquisitionControl;
                    if (acqControl != null)
                        return acqControl.SettingsControl.WavelengthPosition;
                    return 0;
                }
            }
            catch (Exception e)
            {
                string logFile = System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".exe", ".log");
                System.IO.File.AppendAllText(logFile, "GetCurrentWavelength(): " + e.Message + "\r\n");
            }
            return double.NaN;
        }

        // ACQUISITION FUNCTIONS
        public bool StartSingleAcquisition()
        {
            // Returns true once AcquireSingleShot has returned without an exception, and false
            // when the window is missing or something throws.
            try
            {
                if (OpenAcquisitionWindow())
                {
                    AcquisitionControl acqControl = acqWindow.Content as AcquisitionControl;
                    acqControl.AcquireSingleShot(false);
                    return true;
                }
            }
            catch (Exception e)
            {
                string logFile = System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".exe", ".log");
                System.IO.File.AppendAllText(logFile, "StartSingleAcquisition(): " + e.Message + "\r\n");
            }
            return false;
        }
        public bool StartContiniousAcquisition()
        {
            try
            {
                // Returns true once AcquireStart has returned and false on failure; errors are
                // logged the same way as for the single shot.
                if (OpenAcquisitionWindow())
                {
                    AcquisitionControl acqControl = acqWindow.Content as AcquisitionControl;
                    acqControl.AcquireStart(false, true, true, true);
                    return true;
                }
            }
            catch (Exception e)
            {
                string logFile = System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".exe", ".log");
                System.IO.File.AppendAllText(logFile, "StartSingleAcquisition(): " + e.Message + "\r\n");
            }
            return false;
        }
        public bool StopAcquisition()
        {
            try
            {
                // True once AcquireStop has returned; false when the window is missing or
                // something throws.
                if (OpenAcquisitionWindow())
                {
                    AcquisitionControl acqControl = acqWindow.Content as AcquisitionControl;
                    acqControl.AcquireStop();
                    return true;
                }
            }
            catch (Exception e)
            {
                string logFile = System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".exe", ".log");
                System.IO.File.AppendAllText(logFile, "StopAcquisition(): " + e.Message + "\r\n");
            }
            return false;
        }
        public VistaControl.Remoting.AcquisitionState GetAcquisitionState()
        {
            try
            {
                if (OpenAcquisitionWindow())
                {
                    AcquisitionControl acqControl = acqWindow.Content as AcquisitionControl;
                    // The explicit cast converts by underlying number, not by name, so the two
                    // AcquisitionState enums must keep matching values.
                    VistaControl.Remoting.AcquisitionState state = (VistaControl.Remoting.AcquisitionState)acqControl.AcquisitionState;
                    return state;
                }
            }
            catch (Exception e)
            {
                string logFile = System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".exe", ".log");
                System.IO.File.AppendAllText(logFile, "GetAcquisitionState(): " + e.Message + "\r\n");
            }
            // Idle is also the failure result, so a client cannot tell a failed query from a real
            // idle state.
            return VistaControl.Remoting.AcquisitionState.Idle;
        }
        public void ClearAcquisitionState()
        {
            try
            {
                if (OpenAcquisitionWindow())
                {
                    AcquisitionControl acqControl = acqWindow.Content as AcquisitionControl;
                    // Resets the control's own state to None; a later GetAcquisitionState reports
                    // whatever remoting value shares None's number.
                    acqControl.AcquisitionState = PeldaRa.Controls.Acquisition.AcquisitionState.None;
                }
            }
            catch (Exception e)
            {
                string logFile = System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".exe", ".log");
                System.IO.File.AppendAllText(logFile, "ClearAcquisitionState(): " + e.Message + "\r\n");
            }
        }
        public Frame GetActualData()
        {
            try
            {
                // A snapshot of the document's first frame with its axis data. Unlike the frame
                // sent from Control_OnEndAcquire, it carries no setup name, record time, frame
                // counters or info. Returns null when there is no document or it holds no data.
                if (OpenAcquisitionWindow())
                {
                    AcquisitionControl acqControl = acqWindow.Content as AcquisitionControl;
                    if (acqControl.Document == null || !acqControl.Document.HasData)
                        return null;
                    Frame frame = new Frame();
                    frame.data = acqControl.Document.FirstFrame.Data;
                    frame.xAxis.dimension = acqControl.Document.FirstFrame.xDim;
                    frame.xAxis.calibrationData = acqControl.Document.GetCalibrationArray(false, true, 1);
                    if (string.IsNullOrEmpty(acqControl.Document.xCalibration.Label))
                        frame.xAxis.label = acqControl.Document.xCalibration.GetAutoLabel();
                    else
                        frame.xAxis.label = acqControl.Document.xCalibration.Label;
                    frame.yAxis.dimension = acqControl.Document.FirstFrame.yDim;
                    frame.yAxis.label = acqControl.Document.yCalibration.Label;
                    frame.zAxis.dimension = acqControl.Document.zDim;
                    frame.zAxis.label = acqControl.Document.zCalibration.Label;
                    return frame;
                }
            }
            catch(Exception e)
            {
                string logFile = System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".exe", ".log");
                System.IO.File.AppendAllText(logFile, "GetActualData(): " + e.Message + "\r\n");
            }
            return null;
        }
        // SETUP FUNCTIONS
        public string[] GetSetupStrings()
        {
            // Reads the setup file directly, without opening the acquisition window. Returns null
            // when there are no setups. If enumeration throws, the names gathered before the
            // failure are still returned as an array.
            List<string> setupNames = new List<string>();
            try
            {
                foreach (PeldaRa.Hardware.Setup.Setup setup in Library.Global.application.SetupFile.Setups)
                {
                    setupNames.Add(setup.Name);
                }
                if (setupNames.Count == 0)
                    return null;
            }
            catch (Exception e)
            {
                string logFile = System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".exe", ".log");
                System.IO.File.AppendAllText(logFile, "GetSetupStrings(): " + e.Message + "\r\n");
            }

            return setupNames.ToArray();
        }
        public bool SelectSetupByString(string setupName)
        {
            try
            {
                if (OpenAcquisitionWindow())
                {
                    AcquisitionControl acqControl = acqWindow.Content as AcquisitionControl;
                    // An unknown name gives null and so false. This only assigns SelectedSetup;
                    // SetSetup is the call that runs SetSetup(true) on it.
                    PeldaRa.Hardware.Setup.Setup setup = Library.Global.application.SetupFile.ByName(setupName);
                    if (setup == null)
                        return false;
                    acqControl.SettingsControl.SelectedSetup = setup;
                    return true;
                }
            }
            catch (Exception e)
            {
                string logFile = System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".exe", ".log");
                System.IO.File.AppendAllText(logFile, "SelectSetupByString(): " + e.Message + "\r\n");
            }

            return false;
        }
        /// <summary>
        /// Returns true whenever nothing throws, including when there is no control, settings
        /// control or selected setup, so true does not prove that a setup was applied.
        /// </summary>
        public bool SetSetup()
        {
            try
            {
                if (OpenAcquisitionWindow())
                {
                    AcquisitionControl acqControl = acqWindow.Content as AcquisitionControl;
                    if (acqControl != null)
                    {
                        if (acqControl.SettingsControl != null)
                        {
                            if (acqControl.SettingsControl.SelectedSetup != null)
                            {
                                acqControl.SettingsControl.SelectedSetup.SetSetup(true);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                string logFile = System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".exe", ".log");
                System.IO.File.AppendAllText(logFile, "SetSetup(): " + e.Message + "\r\n");
                return false;
            }
            return true;
        }
        public void DisplayEnabled(bool isEnabled)
        {
            try
            {
                // The whole body runs on the UI thread through Dispatcher.Invoke. An exception
                // inside the lambda is rethrown by Invoke on the calling thread and logged below.
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                 {
                     if (OpenAcquisitionWindow())
                     {
                         AcquisitionControl acqControl = acqWindow.Content as AcquisitionControl;
                         if (acqControl != null)
                         {
                             acqControl.DisplayEnabled = isEnabled;
                         }
                     }
                 });
            }
            catch (Exception e)
            {
                string logFile = System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".exe", ".log");
                System.IO.File.AppendAllText(logFile, "DisplayEnabled(" + isEnabled.ToString() + "):" + e.Message + "\r\n");
            }
        }
        #endregion
    }
}
