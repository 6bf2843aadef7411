/*
 * Offers a radio-button choice that sets the region of interest to the whole recommended sensor
 * area, with horizontal and vertical binning factors taken from two integer editors. Init fills
 * the editors from the saved FullSensorBinX and FullSensorBinY, lets Update label the binned
 * output size, and, when the saved mode is FullSensorBinned, selects the radio and writes the
 * region. Pressing return in either editor selects this mode, saves the factor into Settings,
 * rewrites and commits the region and relabels. Visibility is toggled on the inner stackMain panel
 * rather than on the whole control.
 */
using DetectorPiCam.Classes;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace DetectorPiCam.Controls.ROI
{
    /// <summary>
    /// Interaction logic for FullSensorBinned.xaml
    /// </summary>
    public partial class FullSensorBinned : UserControl
    {
        /// <summary>
        /// Raised from radio_Checked after the region has been written, with this control as the
        /// sender and null args.
        /// </summary>
        public event RoutedEventHandler OnSelected;     // Mode switched

        /// <summary>
        /// Set by Init; all detector access goes through it.
        /// </summary>
        internal RegionOfInterest parentControl = null;
        internal PiCam.PicamParameter parameter = PiCam.PicamParameter.PicamParameter_Rois;

        /// <summary>
        /// Active sensor size read in Init; stays 0 x 0 until both dimensions are read.
        /// </summary>
        internal Size chipSize = new Size();    // Current chip size

        public FullSensorBinned()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Reads or replaces the region-of-interest settings object shared with the sibling mode
        /// controls.
        /// </summary>
        public Classes.SettingsRegionOfInterest SettingsValue
        {
            set
            {
                this.parentControl.detector.Settings.RegionOfInterest = value;
            }
            get
            {
                return this.parentControl.detector.Settings.RegionOfInterest;
            }
        }

        public bool IsSelected
        {
            set
            {
                this.ctrlRadio.IsChecked = value;
            }
            get
            {
                return (bool)this.ctrlRadio.IsChecked;
            }
        }

        public void Init(RegionOfInterest parentControl)
        {
            this.parentControl = parentControl;
            // Only the inner panel is hidden, so the control keeps its own layout slot until
            // Update collapses the panel.
            this.stackMain.Visibility = Visibility.Hidden;
            this.IsSelected = false;
            if (PiCam.DoesParameterExist(this.parentControl.detector.handle, this.parameter))
            {

                int? height = PiCam.GetParameterIntegerValue(this.parentControl.detector.handle, PiCam.PicamParameter.PicamParameter_SensorActiveHeight);
                int? width = PiCam.GetParameterIntegerValue(this.parentControl.detector.handle, PiCam.PicamParameter.PicamParameter_SensorActiveWidth);
                if (height == null || width == null)
                    return;
                this.chipSize = new Size((int)width, (int)height);

                // The editors receive the saved factors before SetParameterInDetector runs below,
                // because that method reads its binning from the editors and not from Settings.
                this.ctrlBinWidth.Value = this.parentControl.detector.Settings.RegionOfInterest.FullSensorBinX;
                this.ctrlBinHeight.Value = this.parentControl.detector.Settings.RegionOfInterest.FullSensorBinY;

                this.Update();

                // If that is the selected mode
                if (this.parentControl.detector.Settings.RegionOfInterest.Mode == RegionOfInterestMode.FullSensorBinned)
                {
                    // Select it
                    this.IsSelected = true;
                    this.SetParameterInDetector();
                }
                else
                    this.IsSelected = false;
            }
        }

        public void Update()
        {
            if (this.parentControl == null)
                return;

            // Collapsed when the rois parameter is not relevant, so the panel takes no layout
            // space.
            this.stackMain.Visibility = PiCam.IsParameterRelevant(this.parentControl.detector.handle, this.parameter) ? Visibility.Visible : Visibility.Collapsed;
            PiCam.PicamRoisConstraint? recConstraint = PiCam.GetParameterRoisConstraint(this.parentControl.detector.handle,
                                                                                        this.parameter,
                                                                                        PiCam.PicamConstraintCategory.PicamConstraintCategory_Recommended);
            if (recConstraint != null)
            {
                int width_minimum = (int)recConstraint.Value.width_constraint.minimum;
                int width_maximum = (int)recConstraint.Value.width_constraint.maximum;
                int height_minimum = (int)recConstraint.Value.height_constraint.minimum;
                int height_maximum = (int)recConstraint.Value.height_constraint.maximum;
                // The label divides the recommended maxima by the saved factors using integer
                // division, e.g. 1340 x 400 with factors 4 and 3 shows "Full Sensor, Binned (335 x
                // 133)".
                this.ctrlLabel.Text = $"Full Sensor, Binned ({width_maximum / this.parentControl.detector.Settings.RegionOfInterest.FullSensorBinX} x {height_maximum / this.parentControl.detector.Settings.RegionOfInterest.FullSensorBinY})";
            }
        }


        public void SetParameterInDetector()
        {
            PiCam.PicamRoisConstraint? recConstraint = PiCam.GetParameterRoisConstraint(this.parentControl.detector.handle,
                                                                                        this.parameter,
                                                                                        PiCam.PicamConstraintCategory.PicamConstraintCategory_Recommended);
            if (recConstraint != null)
            {
                int width_minimum = (int)recConstraint.Value.width_constraint.minimum;
                int width_maximum = (int)recConstraint.Value.width_constraint.maximum;
                int height_minimum = (int)recConstraint.Value.height_constraint.minimum;
                int height_maximum = (int)recConstraint.Value.height_constraint.maximum;
                // One region at 0,0 covering the recommended maximum area; the binning comes from
                // the editor values, so it follows what is currently shown in the editors.
                PiCam.SetParameterRoisValue(this.parentControl.detector.handle, new List<PiCam.PicamRoi>
                {
                    new PiCam.PicamRoi()
                    {
                        x = 0,
                        y = 0,
                        width = (int)recConstraint.Value.width_constraint.maximum,
                        height = (int)recConstraint.Value.height_constraint.maximum,
                        x_binning = this.ctrlBinWidth.Value,
                        y_binning = this.ctrlBinHeight.Value
                    }
                }
                );

                // The parameters set above are committed as a batch through the detector.
                bool commit = this.parentControl.detector.CommitParameters();
            }
            this.parentControl.Update();
        }

        #region EventHandlers
        /// <summary>
        /// Stores the mode first so Settings names this control as active, then writes the region
        /// with the current editor factors.
        /// </summary>
        private void radio_Checked(object sender, RoutedEventArgs e)
        {
            this.parentControl.detector.Settings.RegionOfInterest.Mode = RegionOfInterestMode.FullSensorBinned;
            this.SetParameterInDetector();
            if (this.OnSelected != null)
                this.OnSelected.Invoke(this, null);
        }

        private void ctrlBinWidth_ValueChangedByReturnKey(object sender, PeldaRa.Controls.General.Editors.IntegerValueChangedEventArgs e)
        {
            // Editing a factor makes this the active mode; the region is then written again with
            // the new factor saved in Settings.
            this.IsSelected = true;
            this.parentControl.detector.Settings.RegionOfInterest.FullSensorBinX = this.ctrlBinWidth.Value;
            this.SetParameterInDetector();
            // Update refreshes the label with the new factor; SetParameterInDetector has already
            // refreshed the parent.
            this.Update();
        }

        private void ctrlBinHeight_ValueChangedByReturnKey(object sender, PeldaRa.Controls.General.Editors.IntegerValueChangedEventArgs e)
        {
            this.IsSelected = true;
            this.parentControl.detector.Settings.RegionOfInterest.FullSensorBinY = this.ctrlBinHeight.Value;
            this.SetParameterInDetector();
            this.Update();
        }

        #endregion Event Handler
    }
}
