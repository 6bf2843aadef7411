/*
 * Edits autofocus settings in a WPF user control. Initialize copies a SettingsAutofocus object
 * into the child controls, and GetSettings builds a new one from their current values, so the two
 * form a load and save round trip. Choosing an autofocus mode swaps the selected item's own
 * control into a content host. A button copies the acquisition cursor's X position into the
 * peak-search cursor field, but only once acqControl has been assigned from outside.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using PeldaRa.Library.PlugInSystem.MotorizedStage;
using PeldaRa.Controls.Acquisition;
using PeldaRa.Controls.General;

namespace PeldaRa.Controls.Hardware.StageControl
{
    public partial class ControlAutofocus : UserControl
    {
        #region Fields

        /// <summary>
        /// Assigned by the owner after construction; while it stays null the cursor-read button has
        /// no effect.
        /// </summary>
        public AcquisitionControl acqControl = null;

        #endregion

        #region Init

        public ControlAutofocus()
        {
            this.InitializeComponent();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Collapsed, not Hidden, so the mode panel gives up its layout space; the getter is true
        /// only for Visible.
        /// </summary>
        public Boolean IsSelectionModeVisible
        {
            get
            {
                return this.stackMode.Visibility == Visibility.Visible;
            }
            set
            {
                if (value) this.stackMode.Visibility = Visibility.Visible;
                else this.stackMode.Visibility = Visibility.Collapsed;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Setting SelectedIndex here can raise SelectionChanged, so the matching mode content is
        /// shown as part of loading.
        /// </summary>
        public void Initialize(SettingsAutofocus settings)
        {
            this.ctrlAutofocusMode.SelectedIndex = settings.Mode_Index;
            this.ctrlModeAfterFramesValue.Value = settings.ModeAfterFramesValue;
            this.ctrlModeTimeDependentValue.Value = settings.ModeTimeValue;

            this.autoRange1.Value = settings.Range1_Value;
            this.autoRange1Points.Value = settings.Range1_Points;

            this.ctrlAutoRange2Enabled.IsChecked = settings.Range2_IsEnabled;
            this.ctrlAutoRange2.Value = settings.Range2_Value;
            this.ctrlAutoRange2Points.Value = settings.Range2_Points;

            this.ctrlAutofocusCheckLessValues.IsChecked = settings.Range2_CheckValuesLowerThenMax;
            this.ctrlAutoNumLessValues.Value = settings.Range2_CheckValuesLowerThenMaxValue;

            this.ctrlAutoFocusCursorPosition.Value = settings.Peaksearch_CursorPosition;
            this.ctrlAutoPeakSearchRange.Value = settings.Peaksearch_RangePixel;
            this.ctrlAutoPeakSearchIntegral.Value = settings.Peaksearch_Integral;
            this.ctrlAutoFocusExposurePercent.Value = settings.ExposureTimePercent;

            this.ctrlAutofocusTakeLastPosition.IsChecked = settings.TakeLastFocusPosition;
            this.ctrlAutofocusSkipFirstFrame.IsChecked = settings.SkipFirstFrame;
        }

        /// <summary>
        /// Builds a fresh object on every call rather than changing the one passed to Initialize.
        /// IsChecked.Value requires each check box to hold true or false, since reading Value of a
        /// null bool? throws InvalidOperationException.
        /// </summary>
        public SettingsAutofocus GetSettings()
        {
            SettingsAutofocus retVal = new SettingsAutofocus();
            retVal.Mode_Index = this.ctrlAutofocusMode.SelectedIndex;
            retVal.ModeAfterFramesValue = this.ctrlModeAfterFramesValue.Value;
            retVal.ModeTimeValue = this.ctrlModeTimeDependentValue.Value;

            retVal.Range1_Value = this.autoRange1.Value;
            retVal.Range1_Points = this.autoRange1Points.Value;

            retVal.Range2_IsEnabled = this.ctrlAutoRange2Enabled.IsChecked.Value;
            retVal.Range2_Value = this.ctrlAutoRange2.Value;
            retVal.Range2_Points = this.ctrlAutoRange2Points.Value;

            retVal.Range2_CheckValuesLowerThenMax = this.ctrlAutofocusCheckLessValues.IsChecked.Value;
            retVal.Range2_CheckValuesLowerThenMaxValue = this.ctrlAutoNumLessValues.Value;

            retVal.Peaksearch_CursorPosition = this.ctrlAutoFocusCursorPosition.Value;
            retVal.Peaksearch_RangePixel = this.ctrlAutoPeakSearchRange.Value;
            retVal.Peaksearch_Integral = this.ctrlAutoPeakSearchIntegral.Value;
            retVal.ExposureTimePercent = this.ctrlAutoFocusExposurePercent.Value;

            retVal.TakeLastFocusPosition = this.ctrlAutofocusTakeLastPosition.IsChecked.Value;
            retVal.SkipFirstFrame = this.ctrlAutofocusSkipFirstFrame.IsChecked.Value;
            return retVal;
        }

        #endregion

        #region Events

        private void ctrlAutofocusMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged can fire while InitializeComponent is still running, before the
            // content host field is assigned.
            if (this.ctrlAutofocusModeContent == null) return;

            // Only General.ComboBoxItem entries carry a control to show; any other selection, or
            // none, empties the host.
            if (this.ctrlAutofocusMode.SelectedItem != null &&
                this.ctrlAutofocusMode.SelectedItem is General.ComboBoxItem)
            {
                this.ctrlAutofocusModeContent.Content = ((General.ComboBoxItem)this.ctrlAutofocusMode.SelectedItem).ComboBoxControl;
            }
            else this.ctrlAutofocusModeContent.Content = null;
        }

        private void autofocusCursorRead_Click(object sender, RoutedEventArgs e)
        {
            // The X coordinate is truncated toward zero and then raised by one, so a cursor at X
            // 41.7 gives 41 and stores 42.
            if (this.acqControl != null)
                this.ctrlAutoFocusCursorPosition.Value = (int)this.acqControl.CursorPosition.X + 1;
        }

        #endregion
    }
}
