/*
 * Settings panel for intensity calibration that records a reference frame and keeps the parent's
 * enabled flag in step with its checkbox. btnAcquire_Click saves the detector's current exposure,
 * saves the correction as disabled and starts a one-frame acquisition. The exit event handler
 * clears the focus-image flag in either outcome. When data and a setup are present, it also writes
 * the first frame to a per-setup .background file whose path goes into the parent's settings.
 * Every change is saved at once, so the parent's DoCorrection picks it up on its next frame.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace PeldaRa
{
    namespace OnlineCorrection
    {
        namespace IntensityCalibration
        {
            using OnlineCorrection.IntensityCalibration;
            using PeldaRa.Hardware.Detector;
            using PeldaRa.Controls.Acquisition;
            using PeldaRa.Library;

            public partial class ClassControl : PeldaRa.Library.PlugInSystem.OnlineCorrectionUIBase
            {
                /// <summary>
                /// Assigned by the parent; ctrlEnabled_Click and the exit handler use it without a
                /// null check.
                /// </summary>
                internal Class parent;
                private DetectorBase selectedDetector = null;
                private PeldaRa.Controls.Acquisition.AcquisitionControl acqControl = null;
                private string filename = "";

                public ClassControl()
                {
                    InitializeComponent();
                }
                public string Filename
                {
                    get
                    {
                        return filename;
                    }
                    set
                    {
                        filename = value;
                        // A path such as ...\OnlineCorrection_Main.background is shown as
                        // Main.background; FileInfo errors from a null or malformed path are
                        // swallowed and the label keeps its text.
                        try
                        {
                            System.IO.FileInfo fi = new System.IO.FileInfo(filename);
                            ctrlFileInfo.Text = fi.Name.Replace("OnlineCorrection_", "");
                        }
                        catch { }
                    }
                }

                /// <summary>
                /// Start acquisition to record a reference frame
                /// </summary>
                private void btnAcquire_Click(object sender, RoutedEventArgs e)
                {
                    if ((parent == null) || (parent.AcquisitionControl == null))
                        return;

                    acqControl = parent.AcquisitionControl as AcquisitionControl;

                    if (acqControl == null)
                        return;


                    selectedDetector = acqControl.SelectedDetector;

                    if (selectedDetector != null)
                    {
                        // Stops any running acquisition before the reference capture starts.
                        acqControl.AcquireStop();

                        // Saved as disabled so a DoCorrection call during the capture, which
                        // rereads the settings file, does not subtract.
                        parent.settings.IsEnabled = false;

                        // Update settings
                        parent.settings.NoOfAccumulations = (int)selectedDetector.GetParameterValue(eParameters.ExposureNoOfAccumulations, 1);
                        // These exposure values are the ones the parent's CheckSettings later
                        // compares with the detector.
                        parent.settings.ExposureTimeMilliseconds = (double)selectedDetector.GetParameterValue(eParameters.ExposureTimeMilliseconds, 0.0);
                        parent.settings.CalcAverage = (bool)selectedDetector.GetParameterValue(eParameters.ExposureAccumulationsCalcAverage, false);
                        parent.SaveSettings();


                        // Detach then attach so repeated presses leave exactly one subscription.
                        acqControl.OnExitAcquire -= acqControl_OnExitAcquire;
                        acqControl.OnExitAcquire += acqControl_OnExitAcquire;

                        if (acqControl.AcquireStart(false, true, false, false))
                        {
                            // The focus-image flag set here is cleared in the exit handler on both
                            // branches.
                            selectedDetector.SetParameterValue(Hardware.Detector.eParameters.CAPTURE_FOCUS_IMAGE, true, true);
                            bool flipLR = (bool)selectedDetector.GetParameterValue(Hardware.Detector.eParameters.DataFlipHorizontal, true);
                            selectedDetector.SetParameterValue(Hardware.Detector.eParameters.ExposureNoOfFrames, 1, true);
                            acqControl.StartThread();
                        }
                        else
                        {
                            // A failed start detaches the handler and restores the enabled state
                            // from the checkbox.
                            acqControl.OnExitAcquire -= acqControl_OnExitAcquire;
                            parent.settings.IsEnabled = ctrlEnabled.IsChecked.Value;
                            parent.SaveSettings();
                        }

                        // After a successful start the correction is still off, so the warning
                        // stays hidden until the capture ends.
                        parent.CheckSettings();
                    }
                }

                private void acqControl_OnExitAcquire()
                {
                    // Queued at Send priority on this control's dispatcher so settings and UI are
                    // updated on the UI thread.
                    this.Dispatcher.BeginInvoke(
                        System.Windows.Threading.DispatcherPriority.Send,
                        new Action(
                            delegate ()
                            {
                                // Detached first so each Acquire press is handled once.
                                acqControl.OnExitAcquire -= acqControl_OnExitAcquire;
                                if ((acqControl.Document != null) && (acqControl.Document.HasData) &&
                                    (selectedDetector != null) && (acqControl.SettingsControl != null) &&
                                    (acqControl.SettingsControl.SelectedSetup != null))
                                {
                                    selectedDetector.SetParameterValue(Hardware.Detector.eParameters.CAPTURE_FOCUS_IMAGE, false, true);

                                    string filename = Library.Global.StartupPath + @"Data\OnlineCorrection_" + acqControl.SettingsControl.SelectedSetup.Name + ".background";
                                    Filename = filename;

                                    // Only the first frame is stored; parent.Setup is switched to
                                    // the selected setup so SaveSettings writes under that setup's
                                    // name, e.g.
                                    // OnlineCorrection_BackgroundSubtraction_Main.settings beside
                                    // OnlineCorrection_Main.background.
                                    acqControl.Document.Frames[0].WriteBinaryFile(filename);
                                    parent.Setup = acqControl.SettingsControl.SelectedSetup;
                                    parent.settings.Filename = filename;
                                    parent.settings.IsEnabled = ctrlEnabled.IsChecked.Value;
                                    parent.SaveSettings();
                                }
                                else
                                {
                                    if (selectedDetector != null)
                                        selectedDetector.SetParameterValue(Hardware.Detector.eParameters.CAPTURE_FOCUS_IMAGE, false, true);
                                    // No reference is written; only the enabled state is restored
                                    // from the checkbox.
                                    parent.settings.IsEnabled = ctrlEnabled.IsChecked.Value;
                                    parent.SaveSettings();
                                }
                            }));
                }
                private void ctrlEnabled_Click(object sender, RoutedEventArgs e)
                {
                    // Saved at once, so DoCorrection follows the checkbox from its next frame.
                    parent.settings.IsEnabled = ctrlEnabled.IsChecked.Value;
                    parent.SaveSettings();
                }
            }
        }
    }
}
