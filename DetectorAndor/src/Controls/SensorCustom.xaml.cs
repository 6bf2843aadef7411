/*
 * Edits the custom sensor timing and masking for a detector: the vertical shift rate, the masked
 * area height and top margin, and cropped mode. Init fills the shift-rate list from the detector's
 * reported rates, selects the stored index, then loads the masked-area and cropped values.
 * SaveSettings copies the editors back into the general settings. The button restores defaults:
 * the fastest recommended vertical shift speed, a masked height equal to the full chip height, a
 * top margin of 1, and cropped mode off.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ATMCD64CS;
using PeldaRa.Hardware.Detector;
using PeldaRa.Hardware;
using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem;

namespace DetectorAndor.Controls
{
    public partial class SensorCustom : UserControl
    {
        #region IDE generated properties (XAML creator)

        public IApplication Application => PeldaRa.Library.Global.application;

        #endregion

        #region Member variables
        /// <summary>
        /// This is always true, so the sensor panel shows this control's button after an Init with
        /// an open detector.
        /// </summary>
        public bool IsEditable { get { return true; } }

        public Detector detector = null;

        #endregion

        #region Constructors / Destructor

        public SensorCustom()
        {
            InitializeComponent();
        }

        #endregion

        #region Loaded events

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        #endregion

        #region Control initialise

        public void Init(Detector detector)
        {
            this.detector = detector;

            try
            {
                // Timing
                foreach (float f in detector.Properties.VerticalShiftRates)
                    ctrlCustomTimingVerticalShiftTime.Items.Add(f.ToString("#0.0"));

                // The stored index is a position in VerticalShiftRates, because the list gets one
                // item per rate, in that order.
                ctrlCustomTimingVerticalShiftTime.SelectedIndex = detector.Settings.General.SelectedVerticalShiftRateIndex;

                ctrlMaskedAreaHeight.Value = detector.Settings.General.SensorCustomMaskedHeight;
                ctrlMaskedAreaTopMargin.Value = detector.Settings.General.SensorCustomMaskedTop;

                ctrlUseCroppedMode.IsChecked = detector.Settings.General.SensorUseCroppedMode;
            }
            catch (Exception) { }
        }

        public void SaveSettings()
        {
            if ((detector == null) || (!detector.IsOpen)) return;

            try
            {
                // Timing
                detector.Settings.General.SelectedVerticalShiftRateIndex = ctrlCustomTimingVerticalShiftTime.SelectedIndex;

                detector.Settings.General.SensorCustomMaskedHeight = ctrlMaskedAreaHeight.Value;
                detector.Settings.General.SensorCustomMaskedTop = ctrlMaskedAreaTopMargin.Value;

                detector.Settings.General.SensorUseCroppedMode = ctrlUseCroppedMode.IsChecked.Value;
            }
            catch (Exception) { }
        }

        #endregion

        #region General events

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (detector == null) return;

            int value = 0;
            float f = 0;

            // The SDK returns the index of the fastest recommended speed in value. That index is
            // applied to the settings and the list only when the call returns DRV_SUCCESS;
            // otherwise the selection is left as it was.
            uint result = detector.andor.GetFastestRecommendedVSSpeed(ref value, ref f);
            if (result == (uint)ATMCD64CS.AndorSDK.DRV_SUCCESS)
            {
                detector.Settings.General.SelectedVerticalShiftRateIndex = value;
                ctrlCustomTimingVerticalShiftTime.SelectedIndex = detector.Settings.General.SelectedVerticalShiftRateIndex;
            }

            // Unlike the shift index, these defaults reach the settings only when SaveSettings
            // runs.
            ctrlMaskedAreaHeight.Value = (int)detector.Properties.ChipInfo.Size.Height;
            ctrlMaskedAreaTopMargin.Value = 1;

            ctrlUseCroppedMode.IsChecked =false;
        }

        #endregion
    }
}
