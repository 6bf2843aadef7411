/*
 * Offers a radio-button choice that sets the detector's region of interest to one unbinned
 * rectangle covering the whole recommended sensor area. Init must run first: it stores the parent
 * RegionOfInterest control, whose detector handle and Settings the other members read, then reads
 * the active chip size and refreshes visibility and label. If the saved mode is FullSensor, Init
 * also selects the radio and pushes the region to the camera. Checking the radio records the mode
 * in Settings, writes and commits the region, asks the parent to refresh and then raises
 * OnSelected.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using DetectorPiCam.Classes;

namespace DetectorPiCam.Controls.ROI
{
    /// <summary>
    /// Interaction logic for FullSensor.xaml
    /// </summary>
    public partial class FullSensor : UserControl
    {
        /// <summary>
        /// Raised from ctrlRadio_Checked after the region has been written and the parent
        /// refreshed; the sender is this control and the event args are null.
        /// </summary>
        public event RoutedEventHandler OnSelected;     // Mode switched

        /// <summary>
        /// Set by Init; every member that reaches the detector goes through it, so they assume Init
        /// has already run.
        /// </summary>
        internal RegionOfInterest parentControl = null;
        /// <summary>
        /// The rois parameter whose existence, relevance and recommended constraint decide this
        /// control's visibility, its label and the region it writes.
        /// </summary>
        internal PiCam.PicamParameter parameter = PiCam.PicamParameter.PicamParameter_Rois;

        /// <summary>
        /// Active sensor width and height read in Init; stays 0 x 0 if the parameter is absent or
        /// either dimension cannot be read.
        /// </summary>
        internal Size chipSize = new Size();    // Current chip size

        public FullSensor()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Reads or replaces the region-of-interest settings object held by the parent's detector,
        /// the same object the sibling mode controls read and write.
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
            // Hidden until Update decides; if the parameter is missing or a sensor dimension
            // cannot be read, Init returns early and the control stays hidden and unselected.
            this.Visibility = Visibility.Hidden;
            this.IsSelected = false;
            if (PiCam.DoesParameterExist(this.parentControl.detector.handle, this.parameter))
            {
                int? height = PiCam.GetParameterIntegerValue(this.parentControl.detector.handle, PiCam.PicamParameter.PicamParameter_SensorActiveHeight);
                int? width = PiCam.GetParameterIntegerValue(this.parentControl.detector.handle, PiCam.PicamParameter.PicamParameter_SensorActiveWidth);
                if (height == null || width == null)
                    return;
                this.chipSize = new Size((int)width, (int)height);

                // Update runs before the mode check, so visibility and label are set even when
                // another mode is active.
                this.Update();

                // If that is the selected mode
                if (this.parentControl.detector.Settings.RegionOfInterest.Mode == RegionOfInterestMode.FullSensor)
                {
                    // Select it
                    this.IsSelected = true;
                    // Re-applies the saved mode so the camera matches the stored settings when the
                    // control starts up.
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

            // Collapsed rather than Hidden when not relevant, so the control also gives up its
            // layout space.
            this.Visibility = PiCam.IsParameterRelevant(this.parentControl.detector.handle, this.parameter) ? Visibility.Visible : Visibility.Collapsed;
            PiCam.PicamRoisConstraint? recConstraint = PiCam.GetParameterRoisConstraint(this.parentControl.detector.handle,
                                                                                        this.parameter,
                                                                                        PiCam.PicamConstraintCategory.PicamConstraintCategory_Recommended);
            // The label shows the recommended maximum size, e.g. maxima of 1340 and 400 give "Full
            // Sensor (1340 x 400)"; without a constraint the label keeps its previous text.
            if (recConstraint != null)
                this.ctrlLabel.Text = $"Full Sensor ({(int)recConstraint.Value.width_constraint.maximum} x {(int)recConstraint.Value.height_constraint.maximum})";
        }

        public void SetParameterInDetector()
        {
            PiCam.PicamRoisConstraint? recConstraint = PiCam.GetParameterRoisConstraint(this.parentControl.detector.handle,
                                                                                        this.parameter,
                                                                                        PiCam.PicamConstraintCategory.PicamConstraintCategory_Recommended);
            if (recConstraint != null)
            {
                // Writes one region at origin 0,0 spanning the recommended maximum width and
                // height, with binning 1 in both directions so every pixel is read individually.
                PiCam.SetParameterRoisValue(this.parentControl.detector.handle, new List<PiCam.PicamRoi>
                    {
                        new PiCam.PicamRoi()
                        {
                            x = 0,
                            y = 0,
                            width = (int)recConstraint.Value.width_constraint.maximum,
                            height = (int)recConstraint.Value.height_constraint.maximum,
                            x_binning = 1,
                            y_binning = 1
                        }
                    }
                    );

                bool commit = this.parentControl.detector.CommitParameters();
            }
            // The parent refresh runs even when no constraint was found, so the sibling controls
            // redraw either way.
            this.parentControl.Update();
        }


        #region EventHandlers
        private void ctrlRadio_Checked(object sender, RoutedEventArgs e)
        {
            // The mode is stored before the region is written, so the saved settings name this
            // control as the active one.
            this.parentControl.detector.Settings.RegionOfInterest.Mode = RegionOfInterestMode.FullSensor;
            this.SetParameterInDetector();
            if (this.OnSelected != null)
                this.OnSelected.Invoke(this, null);
        }
        #endregion Event Handler

    }
}
