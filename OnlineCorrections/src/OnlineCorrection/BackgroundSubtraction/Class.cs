/*
 * Subtracts a stored reference frame from each incoming frame, as an online correction plug-in
 * whose options are kept per setup. The settings object is shared with ClassControl, which fills
 * in the exposure values and the reference file name. SaveSettings and LoadSettings keep it as
 * JSON in a file named after the current Setup, while SettingsString gives the host an XML form.
 * DoCorrection rereads that file for every frame, so whatever the control last saved applies to
 * the next frame.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using PeldaRa.Library.Tools;
using PeldaRa.Library.PlugInSystem;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PeldaRa.Controls.General;
using PeldaRa.Document;
using Frame = PeldaRa.Document.Frame;
using File = System.IO.File;
using PeldaRa.Controls.Document;
using PeldaRa.Hardware.Detector;
using PeldaRa.Controls.Acquisition;
using PeldaRa.Library;

namespace PeldaRa
{
    namespace OnlineCorrection
    {
        namespace BackgroundSubtraction
        {
            public class Class : OnlineCorrectionBase
            {
                private ClassControl control = new ClassControl();
                /// <summary>
                /// Shared with ClassControl, which writes into it directly; LoadSettings replaces
                /// the whole object, so never hold on to an old instance.
                /// </summary>
                internal BackgroundSubtractionSettings settings = new BackgroundSubtractionSettings();
                private object lockObject = new object();

                public Class()
                {
                    if (control != null)
                        control.parent = this;
                }

                public override string Name
                {
                    get
                    {
                        return "Background Subtraction";
                    }
                }

                public override UserControl SettingsControl
                {
                    get
                    {
                        // Re-set parent
                        if (control != null)
                            control.parent = this;

                        return control;
                    }
                }

                /// <summary>
                /// The XML form here is separate from the JSON file on disk; a null value leaves
                /// the current settings unchanged.
                /// </summary>
                public override string SettingsString
                {
                    get
                    {
                        return XmlSerializationHelper.SerializeToString(settings);
                    }
                    set
                    {
                        if (value != null)
                        {
                            if (value != null)
                            {
                                settings = XmlSerializationHelper.DeserializeFromString<BackgroundSubtractionSettings>(value);
                            }
                        }
                    }
                }

                public override bool Init()
                {
                    // Init reports success either way; the checkbox, file label and warning are
                    // refreshed only when the setup's settings file loads.
                    if (LoadSettings())
                    {
                        control.ctrlEnabled.IsChecked = settings.IsEnabled;
                        control.Filename = settings.Filename;
                        CheckSettings();
                    }
                    return true;
                }

                public override bool CheckSettings()
                {
                    // Starts true, so a disabled correction, no acquisition control or no selected
                    // detector all hide the warning.
                    bool ok = true;

                    if (settings.IsEnabled && control!=null)
                    {
                        AcquisitionControl acqControl = AcquisitionControl as AcquisitionControl;
                        if (acqControl != null)
                        {
                            if (acqControl.SelectedDetector != null)
                            {
                                int noOfAccumulations = (int)acqControl.SelectedDetector.GetParameterValue(eParameters.ExposureNoOfAccumulations, 1);
                                double acquisitionTime = (double)acqControl.SelectedDetector.GetParameterValue(eParameters.ExposureTimeMilliseconds, 0.0);
                                bool calcAverage = (bool)acqControl.SelectedDetector.GetParameterValue(eParameters.ExposureAccumulationsCalcAverage, false);
                                // Any one exposure value differing from the values stored with the
                                // reference shows the warning: a reference taken at 10
                                // accumulations of 100 ms fails once the detector is set to 5
                                // accumulations.
                                if ((noOfAccumulations != settings.NoOfAccumulations) || (acquisitionTime != settings.ExposureTimeMilliseconds) || (calcAverage != settings.CalcAverage))
                                    ok = false;
                            }
                        }

                    }
                    if (ok)
                        control.imageSetupWarning.Visibility = Visibility.Collapsed;
                    else
                        control.imageSetupWarning.Visibility = Visibility.Visible;

                    return ok;
                }

                public override void SaveSettings()
                {
                    // With no Setup there is no file name, so nothing is written.
                    if (Setup == null)
                        return;
                    // For a setup named Main the file is StartupPath +
                    // Data\OnlineCorrection_BackgroundSubtraction_Main.settings; LoadSettings must
                    // build the same path.
                    string filename = Library.Global.StartupPath + @"Data\OnlineCorrection_BackgroundSubtraction_" + Setup.Name + ".settings";
                    TextWriter writer = new StreamWriter(filename);
                    JsonSerializer serializer = new JsonSerializer();
                    JsonWriter jsonWriter = new JsonTextWriter(writer);

                    serializer.Serialize(jsonWriter, settings);
                    // Closing the JsonTextWriter also closes the StreamWriter, since CloseOutput
                    // defaults to true; unlike LoadSettings, IO errors here are not caught.
                    jsonWriter.Close();

                    return;
                }

                public bool LoadSettings()
                {
                    if (Setup == null)
                        return false;

                    // Any failure to open or parse the file returns false and keeps the current
                    // settings object.
                    try
                    {
                        string filename = Library.Global.StartupPath + @"Data\OnlineCorrection_BackgroundSubtraction_" + Setup.Name + ".settings";
                        TextReader reader = new StreamReader(filename);
                        JsonSerializer serializer = new JsonSerializer();
                        JsonReader jsonReader = new JsonTextReader(reader);


                        settings = (BackgroundSubtractionSettings)serializer.Deserialize(jsonReader, typeof(BackgroundSubtractionSettings));

                        jsonReader.Close();
                        return true;
                    }
                    catch
                    {
                        return false;
                    }
                }

                public override bool DoCorrection(ref Frame frame)
                {
                    lock (lockObject)
                    {
                        // Settings are reread from disk under the lock for each frame, so changes
                        // saved by the control need no other notification.
                        if (LoadSettings())
                        {
                            if (settings.IsEnabled)
                            {
                                // Returns true when enabled and the reference file exists, even if
                                // the reference fails to load or differs in size and nothing is
                                // subtracted; false means settings did not load, the correction is
                                // off or the file is missing.
                                if (File.Exists(settings.Filename))
                                {
                                    Frame referenceFrame = Frame.FromBinaryFile(settings.Filename);
                                    if ((referenceFrame != null) && (frame.xDim == referenceFrame.xDim) && (frame.yDim == referenceFrame.yDim))
                                    {
                                        frame.SubtractFrame(referenceFrame);
                                        for (int pos = 0; pos < frame.Data.Length; pos++)
                                        {
                                            double val = Math.Abs(frame.Data[pos]);
                                            // After subtraction, values within 0.001 of zero are
                                            // set to exactly 0: -0.0004 and 0.0009 become 0, while
                                            // 0.002 and -5 are kept.
                                            if (val < 0.001)
                                                frame.Data[pos] = 0;
                                        }
                                    }

                                    return true;
                                }
                            }
                        }
                    }

                    return false;
                }
            }



            /// <summary>
            /// Public fields so both the JSON serializer and the XML helper carry every value; the
            /// three exposure fields describe the detector setup the reference was taken with and
            /// are what CheckSettings compares.
            /// </summary>
            public class BackgroundSubtractionSettings
            {
                public bool IsEnabled = false;
                public bool CalcAverage = false;
                public int NoOfAccumulations = 1;
                public double ExposureTimeMilliseconds = 0;
                public string Filename = "";
            }
        }
    }
}
