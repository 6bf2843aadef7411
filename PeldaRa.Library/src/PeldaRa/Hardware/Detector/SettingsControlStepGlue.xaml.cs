/*
 * Settings panel for a detector's acquisition mode and step-glue parameters. Init copies the
 * settings into the controls, and SaveSettings writes the control values back. Init must run
 * first, because SaveSettings writes through the settings object that Init stores. Both methods
 * return false instead of throwing when anything fails.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace PeldaRa.Hardware.Detector
{
    /// <summary>
    /// Interaction logic for SettingsControlStepGlue.xaml
    /// </summary>
    public partial class SettingsControlStepGlue : UserControl
    {
        public SettingsControlStepGlue()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Null until Init runs, so a SaveSettings call before then throws inside its try and
        /// returns false.
        /// </summary>
        SettingsBase detectorSettings = null;

        public bool Init(SettingsBase DetectorSettings)
        {
            try
            {
                detectorSettings = DetectorSettings;

                ctrlMode.SelectedIndex = detectorSettings.AcquisitionModeIndex;
                ctrlFrom.Value = detectorSettings.StepGlue.WavelengthFrom;
                ctrlTo.Value = detectorSettings.StepGlue.WavelengthTo;
                ctrlOverlap.Value = (int)detectorSettings.StepGlue.Overlap;
                ctrlSkipLeft.Value = detectorSettings.StepGlue.SkipLeftPixels;
                ctrlSkipRight.Value = detectorSettings.StepGlue.SkipRightPixels;
                ctrlCorrectBaseline.IsChecked = detectorSettings.StepGlue.CorrectBaseline;
                ctrlCorrectGlue.IsChecked = detectorSettings.StepGlue.CorrectGlue;

                return true;
            }
            catch (Exception ex)
            {

            }
            return false;
        }

        public bool SaveSettings()
        {
            try
            {
                detectorSettings.AcquisitionModeIndex = ctrlMode.SelectedIndex;
                // Step glue is enabled only when the second mode entry (index 1) is selected.
                detectorSettings.StepGlue.IsEnabled = ctrlMode.SelectedIndex == 1;
                detectorSettings.StepGlue.WavelengthFrom = ctrlFrom.Value;
                detectorSettings.StepGlue.WavelengthTo = ctrlTo.Value;
                detectorSettings.StepGlue.Overlap = ctrlOverlap.Value;
                detectorSettings.StepGlue.SkipLeftPixels = ctrlSkipLeft.Value;
                detectorSettings.StepGlue.SkipRightPixels = ctrlSkipRight.Value;
                // IsChecked.Value throws if a checkbox is in the indeterminate state. SaveSettings
                // then returns false after the earlier fields have already been written.
                detectorSettings.StepGlue.CorrectBaseline = ctrlCorrectBaseline.IsChecked.Value;
                detectorSettings.StepGlue.CorrectGlue = ctrlCorrectGlue.IsChecked.Value;
                return true;
            }
            catch (Exception ex)
            { }
            return false;
        }

        /// <summary>
        /// Index 0 collapses the step-glue panel, index 1 shows it, and any other index leaves it
        /// as it is. Setting SelectedIndex in Init also raises this handler whenever the value
        /// changes.
        /// </summary>
        private void ctrlMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            switch (ctrlMode.SelectedIndex)
            {
                case 0:
                    stackStepGlue.Visibility = Visibility.Collapsed;
                    break;
                case 1:
                    stackStepGlue.Visibility = Visibility.Visible;
                    break;
            }
        }
    }
}
