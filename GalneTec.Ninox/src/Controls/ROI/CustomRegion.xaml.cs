/*
 * Shows the custom region-of-interest option as a radio button above a stack of ROI controls, one
 * for each region in the detector settings. Init stores the owning RegionOfInterest control and
 * must run before any other member is used, because every setting is reached through
 * parentControl.detector.Settings. Checking the radio sets the mode to Custom, asks the parent to
 * refresh and raises OnSelected. The edit button opens a modal selection window and rebuilds the
 * list after it closes.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem;

using GalneTec.Ninox.Controls;
using GalneTec.Ninox.Classes;

namespace GalneTec.Ninox.Controls.ROI
{
    /// <summary>
    /// Interaction logic for CustomRegion.xaml
    /// </summary>
    public partial class CustomRegion : UserControl
    {
        // Make an alias of the application object
        public IApplication Application
        {
            get { return Global.application; }
        }

        // Events
        public event RoutedEventHandler OnSelected;

        /// <summary>
        /// Owner supplied by Init and null until then; Update returns early while it is null.
        /// </summary>
        internal RegionOfInterest parentControl = null;
        /// <summary>
        /// Active sensor area, reread from the sensor settings by both Init and Update.
        /// </summary>
        internal Size chipSize = new Size();


        //**************************************************************************************

        /// <summary>
        /// Get/Set the Region from the Setttings.
        /// </summary>
        public SettingsRegionOfInterest SettingsValue
        {
            // Reads and writes straight through the parent's detector, so it throws a
            // NullReferenceException if used before Init.
            get { return parentControl.detector.Settings.RegionOfInterest; }
            set { parentControl.detector.Settings.RegionOfInterest = value; }
        }

        //**************************************************************************************

        public bool IsSelected
        {
            // Reading Value on a null IsChecked throws InvalidOperationException, so this expects
            // the radio button to be either checked or unchecked.
            get { return ctrlRadio.IsChecked.Value; }
            set { ctrlRadio.IsChecked = value; }
        }

        //**************************************************************************************

        public CustomRegion()
        {
            InitializeComponent();
        }

        //**************************************************************************************

        public void Init(RegionOfInterest parentControl)
        {
            this.parentControl = parentControl;


            // Need to determine if radio button selected
            IsSelected = (parentControl.detector.Settings.RegionOfInterest.Mode == RegionOfInterestMode.Custom);

            // Get the the Chip Size from the device
            chipSize = new Size(
                parentControl.detector.Settings.Sensor.ActiveAreaWidth,
                parentControl.detector.Settings.Sensor.ActiveAreaHeight);

            // Setting IsSelected to true above raises the radio button's Checked event if it was
            // unchecked. That handler sets Custom mode again and notifies the parent before the
            // list is built here.
            Update();
        }

        //**************************************************************************************

        public void Update()
        {
            if (parentControl == null) return;

            // Get the the Chip Size from the device
            chipSize = new Size(
                parentControl.detector.Settings.Sensor.ActiveAreaWidth,
                parentControl.detector.Settings.Sensor.ActiveAreaHeight);

            // The list is rebuilt from scratch on each call, so removed or reordered regions leave
            // no old controls behind; each child's Tag holds the RegionDefinition it shows.
            stackROIs.Children.Clear();
            foreach (PeldaRa.Hardware.Detector.RegionDefinition region in parentControl.detector.Settings.RegionOfInterest.CustomRegionOfInterests)
            {
                ROI roiControl = new ROI(region);
                roiControl.Tag = region;
                stackROIs.Children.Add(roiControl);
            }
        }

        //**************************************************************************************

        public void SetParameterInDetector()
        {
            // Update the UI
            parentControl.Update();
        }

        //**************************************************************************************
        #region Event Handlers

        /// <summary>
        /// Button mouse down
        /// </summary>
        /// <param name="sender">Object sending event.</param>
        /// <param name="e">Event arguments.</param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Only the edit button is handled; any other sender does nothing.
            if (sender == buttonEdit)
            {
                // Bring up window that will allow the user to select a custom ROI
                GalneTec.Windows.WindowRoiSelection window = new GalneTec.Windows.WindowRoiSelection();

                window.detector = parentControl.detector;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                // The cast needs the application object to be a Window and throws
                // InvalidCastException if it is not. CenterOwner positions the dialog against this
                // owner.
                window.Owner = (Window)Application;
                window.ShowDialog();

                // isSaved separates a saved edit from a cancelled one, and only a save triggers
                // the parent refresh.
                if (window.isSaved)
                {
                    SetParameterInDetector();
                }

                // The list is rebuilt and the radio selected even after a cancel. Selecting the
                // radio raises Checked when it was unchecked, which switches the mode to Custom.
                Update();
                IsSelected = true;
            }
        }

        //**************************************************************************************

        private void ctrlRadio_Checked(object sender, RoutedEventArgs e)
        {
            // Set the mode to Custom
            parentControl.detector.Settings.RegionOfInterest.Mode = RegionOfInterestMode.Custom;
            SetParameterInDetector();

            // OnSelected is raised with null event arguments, so handlers must not read e.
            if (OnSelected != null) OnSelected(this, null);
        }

        #endregion Event Handler
    }
}
