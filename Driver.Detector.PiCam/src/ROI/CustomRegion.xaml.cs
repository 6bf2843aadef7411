/*
 * Shows the custom regions of interest kept in the detector settings and sends the first of them
 * to the camera as its region parameter. Init must run first, because every other member reaches
 * the detector through parentControl. Init reads the sensor's active size, rebuilds the list and,
 * when the saved mode is Custom, selects this option and writes the region. Editing happens in a
 * modal selection window, and the list is rebuilt from settings after it closes. Checking the
 * radio button switches the mode to Custom, writes and commits the region, then raises OnSelected.
 */
using DetectorPiCam.Classes;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Hardware.Detector;
using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem;

namespace DetectorPiCam.Controls.ROI
{
    /// <summary>
    /// Interaction logic for CustomRegion.xaml
    /// </summary>
    public partial class CustomRegion : UserControl
    {
        /// <summary>
        /// Raised after the radio button is checked and the region has been written, with this
        /// control as sender and null event arguments.
        /// </summary>
        public event RoutedEventHandler OnSelected;
        /// <summary>
        /// Set by Init and null until then; Update returns early while it is null.
        /// </summary>
        internal RegionOfInterest parentControl = null;
        internal PiCam.PicamParameter parameter = PiCam.PicamParameter.PicamParameter_Rois;
        /// <summary>
        /// Active sensor width and height read in Init; it stays an empty Size when either read
        /// returns null.
        /// </summary>
        internal Size chipSize = new Size();

        public CustomRegion()
        {
            InitializeComponent();
        }

        public IApplication Application
        {
            get { return Global.application; }
        }

        public DetectorPiCam.Classes.SettingsRegionOfInterest SettingsValue
        {
            get
            {
                return parentControl.detector.Settings.RegionOfInterest;
            }
            set
            {
                parentControl.detector.Settings.RegionOfInterest = value;
            }
        }

        public bool IsSelected
        {
            get
            {
                return ctrlRadio.IsChecked.Value;
            }
            set
            {
                ctrlRadio.IsChecked = value;
            }
        }

        public void Init(RegionOfInterest parentControl)
        {
            this.parentControl = parentControl;
            // Stays hidden until Update picks Visible or Collapsed, so the control remains hidden
            // when the camera lacks the parameter or the sensor size cannot be read.
            stackMain.Visibility = System.Windows.Visibility.Hidden;
            IsSelected = false;
            if (PiCam.DoesParameterExist(parentControl.detector.handle, parameter))
            {
                int? height = PiCam.GetParameterIntegerValue(parentControl.detector.handle, PiCam.PicamParameter.PicamParameter_SensorActiveHeight);
                int? width = PiCam.GetParameterIntegerValue(parentControl.detector.handle, PiCam.PicamParameter.PicamParameter_SensorActiveWidth);
                // If either size is missing, Init ends here and skips both the list build and the
                // selection state.
                if (height == null || width == null) { return; }

                chipSize = new Size(width.Value, height.Value);
                Update();
                if (parentControl.detector.Settings.RegionOfInterest.Mode == RegionOfInterestMode.Custom)
                {
                    IsSelected = true;
                    SetParameterInDetector();
                }
                else
                    IsSelected = false;
            }

        }

        public void Update()
        {
            if (parentControl == null) { return; }

            stackMain.Visibility = PiCam.IsParameterRelevant(parentControl.detector.handle, parameter) ?
                System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;

            PiCam.PicamRoisConstraint? constraint = PiCam.GetParameterRoisConstraint(parentControl.detector.handle, parameter,
                                                            PiCam.PicamConstraintCategory.PicamConstraintCategory_Recommended);

            // The list is rebuilt from scratch on every call, with one ROI element per stored
            // region, each tagged with its own definition.
            stackROIs.Children.Clear();
            foreach (RegionDefinition roi in parentControl.detector.Settings.RegionOfInterest.CustomRegionOfInterests)
            {
                stackROIs.Children.Add(new ROI(roi) { Tag = roi });
            }
        }


        /// <summary>
        /// The first region in detector.Settings.CustomRegionOfInterests will be transfered to the detector.
        /// </summary>
        public void SetParameterInDetector()
        {
            PiCam.PicamRoisConstraint? constraint = PiCam.GetParameterRoisConstraint(parentControl.detector.handle, parameter,
                                                        PiCam.PicamConstraintCategory.PicamConstraintCategory_Recommended);
            if (parentControl.detector.Settings.RegionOfInterest.CustomRegionOfInterests.Count > 0)
            {
                RegionDefinition roi = parentControl.detector.Settings.RegionOfInterest.CustomRegionOfInterests.First();
                // Stored coordinates are one-based and the camera's are zero-based, so a region
                // starting at x1 = 1, y1 = 10 is sent as x = 0, y = 9. Width, height and binning
                // pass through unchanged, and only this one region goes into the list.
                PiCam.SetParameterRoisValue(parentControl.detector.handle,
                    new System.Collections.Generic.List<PiCam.PicamRoi>() { new PiCam.PicamRoi()
                        { x = roi.x1-1, y = roi.y1-1,
                          width = roi.WidthRaw, height = roi.HeightRaw,
                          x_binning = roi.xbin, y_binning = roi.ybin } });

                bool error = parentControl.detector.CommitParameters();
            }
            // The parent is refreshed even when no region is stored and nothing was written.
            parentControl.Update();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (sender == buttonEdit)
            {
                var wda = new DetectorPiCam.Windows.WindowRoiSelection();
                wda.detector = parentControl.detector;
                wda.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                // The application object becomes the dialog's owner, so it must be a Window for
                // this cast to succeed.
                wda.Owner = (Window)Application;
                wda.ShowDialog();
                if (wda.isSaved)
                {
                    SetParameterInDetector();
                }
                // The list is rebuilt whether or not the dialog saved, and this option is then
                // selected.
                Update();
                IsSelected = true;
            }
        }

        private void ctrlRadio_Checked(object sender, RoutedEventArgs e)
        {
            // The mode is set before the write, so settings and detector agree on Custom before
            // subscribers are notified.
            parentControl.detector.Settings.RegionOfInterest.Mode = RegionOfInterestMode.Custom;
            SetParameterInDetector();
            OnSelected?.Invoke(this, null);
        }
    }
}
