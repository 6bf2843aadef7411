/*
 * Selects a region-of-interest mode that reads a horizontal band of rows centred on the sensor and
 * bins the band's whole height into a single row. The band height comes from an integer editor or
 * from a popup list of presets, and is saved as RowsBinnedCenterHeight in Settings. Init reads the
 * chip size, refreshes visibility and loads the saved height into the editor. If the saved mode is
 * RowsBinned, Init also selects the radio and writes the band. Any change of height selects this
 * mode, saves it, then writes and commits the region, which also refreshes the parent.
 */
using DetectorPiCam.Classes;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace DetectorPiCam.Controls.ROI
{
    /// <summary>
    /// Interaction logic for RowsBinned.xaml
    /// </summary>
    public partial class RowsBinned : UserControl
    {
        /// <summary>
        /// Raised from radio_Checked after the band has been written, with this control as the
        /// sender and null args.
        /// </summary>
        public event RoutedEventHandler OnSelected;     // Mode switched

        internal RegionOfInterest parentControl = null;
        internal PiCam.PicamParameter parameter = PiCam.PicamParameter.PicamParameter_Rois;

        /// <summary>
        /// The chip height is used both to centre the band and to limit which presets the popup
        /// offers.
        /// </summary>
        internal Size chipSize = new Size();    // Current chip size

        public RowsBinned()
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

        #region Accessors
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
        #endregion Accessors

        public void Init(RegionOfInterest parentControl)
        {
            this.parentControl = parentControl;
            // Stays hidden and unselected if Init returns early because the parameter or a sensor
            // dimension is missing.
            this.Visibility = Visibility.Hidden;
            this.IsSelected = false;
            if (PiCam.DoesParameterExist(this.parentControl.detector.handle, this.parameter))
            {
                int? height = PiCam.GetParameterIntegerValue(this.parentControl.detector.handle, PiCam.PicamParameter.PicamParameter_SensorActiveHeight);
                int? width = PiCam.GetParameterIntegerValue(this.parentControl.detector.handle, PiCam.PicamParameter.PicamParameter_SensorActiveWidth);
                if (height == null || width == null)
                    return;
                this.chipSize = new Size((int)width, (int)height);

                this.Update();

                // The editor is loaded after Update but before SetParameterInDetector below, which
                // reads the band height from the editor.
                this.ctrlRowsBinnedCenter.Value = this.parentControl.detector.Settings.RegionOfInterest.RowsBinnedCenterHeight;

                // If that is the selected mode
                if (this.parentControl.detector.Settings.RegionOfInterest.Mode == RegionOfInterestMode.RowsBinned)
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

            // Collapsed when the rois parameter is not relevant, so the control takes no layout
            // space.
            this.Visibility = PiCam.IsParameterRelevant(this.parentControl.detector.handle, this.parameter) ? Visibility.Visible : Visibility.Collapsed;
            PiCam.PicamRoisConstraint? recConstraint = PiCam.GetParameterRoisConstraint(this.parentControl.detector.handle,
                                                                                        this.parameter,
                                                                                        PiCam.PicamConstraintCategory.PicamConstraintCategory_Recommended);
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

                // Start for center
                int offset = ((int)this.chipSize.Height) / 2 - this.ctrlRowsBinnedCenter.Value / 2;

                // The band spans the full recommended width, unbinned across, and y_binning equals
                // the band height, so each column of the band is summed into one row.
                PiCam.SetParameterRoisValue(this.parentControl.detector.handle, new List<PiCam.PicamRoi>
                {
                    new PiCam.PicamRoi()
                    {
                        x = 0,
                        y = offset,
                        width = (int)recConstraint.Value.width_constraint.maximum,
                        height = this.ctrlRowsBinnedCenter.Value,
                        x_binning = 1,
                        y_binning = this.ctrlRowsBinnedCenter.Value
                    }
                }
                );

                bool commit = this.parentControl.detector.CommitParameters();
            }
            // The parent refresh runs whether or not a constraint was found.
            this.parentControl.Update();
        }

        #region EventHandlers
        private void radio_Checked(object sender, RoutedEventArgs e)
        {
            this.parentControl.detector.Settings.RegionOfInterest.Mode = RegionOfInterestMode.RowsBinned;
            this.SetParameterInDetector();
            if (this.OnSelected != null)
                this.OnSelected.Invoke(this, null);
        }

        private void ctrlRowsBinnedCenter_ValueChangedByReturnKey(object sender, PeldaRa.Controls.General.Editors.IntegerValueChangedEventArgs e)
        {
            // Entering a height makes this the active mode before the band is written.
            this.IsSelected = true;
            this.parentControl.detector.Settings.RegionOfInterest.RowsBinnedCenterHeight = this.ctrlRowsBinnedCenter.Value;
            this.SetParameterInDetector();
        }
        #endregion Event Handler

        private void popupRowsBinnedCenter_PopupOpening(object sender, ActiproSoftware.Windows.CancelRoutedEventArgs e)
        {
            // The list is rebuilt on every opening from the current chip height, so it follows the
            // sensor read in Init.
            this.ctrlRowsBinnedCenterListBox.Items.Clear();
            this.ctrlRowsBinnedCenterListBox.Items.Add(new ListBoxItem() { Content = "1", Tag = 1 });
            // Presets stop at the chip height: a height of 400 offers 1, 10, 100 and 400; a height
            // of 50 offers 1 and 10; a height of 5 offers only 1.
            if (this.chipSize.Height >= 10)
                this.ctrlRowsBinnedCenterListBox.Items.Add(new ListBoxItem() { Content = "10", Tag = 10 });
            else
                return;

            if (this.chipSize.Height >= 100)
                this.ctrlRowsBinnedCenterListBox.Items.Add(new ListBoxItem() { Content = "100", Tag = 100 });
            else
                return;

            // Active Height
            this.ctrlRowsBinnedCenterListBox.Items.Add(new ListBoxItem() { Content = this.chipSize.Height.ToString("#0"), Tag = (int)this.chipSize.Height });
        }

        private void ctrlRowsBinnedCenterListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // This runs before the null check, so even a change to no selection checks the radio.
            this.IsSelected = true;
            ListBoxItem lbi = this.ctrlRowsBinnedCenterListBox.SelectedItem as ListBoxItem;
            if (lbi == null)
                return;

            // The editor receives the preset because SetParameterInDetector reads the band height
            // from the editor.
            this.ctrlRowsBinnedCenter.Value = (int)lbi.Tag;

            // The popup closes once a preset has been picked.
            this.popupRowsBinnedCenter.IsPopupOpen = false;

            this.parentControl.detector.Settings.RegionOfInterest.RowsBinnedCenterHeight = this.ctrlRowsBinnedCenter.Value;
            this.SetParameterInDetector();
        }
    }
}
