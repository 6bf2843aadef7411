/*
 * Settings panel for cosmic ray removal that moves two options between the parent's settings, the
 * UI and the detector. Init copies the saved enabled flag and mode into the checkbox and mode list
 * and applies them to the selected setup's detector. Exit reads the UI back, saves, and applies
 * the values to the acquisition control's selected detector. Both UI handlers call Exit, so each
 * change is saved and applied at once.
 */
using System.Windows;
using System.Windows.Controls;

namespace PeldaRa
{
    namespace OnlineCorrection
    {
        namespace CosmicRayRemoval
        {
            using OnlineCorrection.CosmicRayRemoval;
            using PeldaRa.Hardware.Detector;
            using PeldaRa.Controls.Acquisition;
            using PeldaRa.Library;

            public partial class ClassControl : PeldaRa.Library.PlugInSystem.OnlineCorrectionUIBase
            {
                internal Class parent;
                private DetectorBase selectedDetector = null;
                private PeldaRa.Controls.Acquisition.AcquisitionControl acqControl = null;

                public ClassControl()
                {
                    InitializeComponent();
                }

                public void Init()
                {
                    if ((parent == null) || (parent.AcquisitionControl == null))
                        return;
                    acqControl = parent.AcquisitionControl as AcquisitionControl;
                    // Init needs an acquisition control with a selected setup; without one nothing
                    // is loaded and the mode handler is not attached.
                    if (!(acqControl != null && acqControl.SettingsControl != null) || (acqControl.SettingsControl.SelectedSetup == null))
                        return;

                    ctrlEnabled.IsChecked = parent.settings.IsEnabled;

                    // Mode index 1 stands for AfterAccumulations true, index 0 for false.
                    if (parent.settings.AfterAccumulations)
                        ctrlMode.SelectedIndex = 1;
                    else
                        ctrlMode.SelectedIndex = 0;


                    selectedDetector = acqControl.SettingsControl.SelectedSetup.Detector;
                    if (selectedDetector != null)
                    {
                        selectedDetector.UseCosmicRayRemoval = parent.settings.IsEnabled;
                        selectedDetector.CosmicRayRemovalAfterAccumulations = parent.settings.AfterAccumulations;
                    }

                    // Attached only after SelectedIndex is set above, so loading does not trigger
                    // Exit; removing first avoids a second subscription when Init runs again.
                    ctrlMode.SelectionChanged -= ctrlMode_SelectionChanged;
                    ctrlMode.SelectionChanged += ctrlMode_SelectionChanged;

                }

                public override void Exit()
                {
                    parent.settings.IsEnabled = ctrlEnabled.IsChecked.Value;
                    // Index 0 maps to false and any other index to true.
                    if (ctrlMode.SelectedIndex == 0)
                        parent.settings.AfterAccumulations = false;
                    else
                        parent.settings.AfterAccumulations = true;

                    parent.SaveSettings();

                    if ((parent != null) && (parent.AcquisitionControl != null))
                    {
                        acqControl = parent.AcquisitionControl as AcquisitionControl;
                        if (acqControl != null && acqControl.SelectedDetector != null)
                        {
                            // Here the detector comes from SelectedDetector, while Init uses the
                            // selected setup's Detector.
                            acqControl.SelectedDetector.UseCosmicRayRemoval = parent.settings.IsEnabled;
                            acqControl.SelectedDetector.CosmicRayRemovalAfterAccumulations = parent.settings.AfterAccumulations;
                        }
                    }
                }


                private void ctrlEnabled_Click(object sender, RoutedEventArgs e)
                {
                    Exit();
                }

                private void ctrlMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
                {
                    Exit();
                }
            }
        }
    }
}
