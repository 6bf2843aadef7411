/*
 * Shows the full-sensor region-of-interest option as a radio button whose label reports the active
 * sensor area. Init stores the owning RegionOfInterest control, refreshes the label and then
 * checks the radio if the current mode is FullSensor. Checking the radio writes FullSensor mode
 * into the detector settings and raises OnSelected. The Checked handler does not call
 * SetParameterInDetector; that method asks the parent to refresh when something else calls it.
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
    /// Interaction logic for FullSensor.xaml
    /// </summary>
    public partial class FullSensor : UserControl
    {
        public event RoutedEventHandler OnSelected;

        /// <summary>
        /// Set by Init. Update does nothing while this is null, but SettingsValue and the Checked
        /// handler dereference it directly.
        /// </summary>
        internal RegionOfInterest parentControl = null;

        internal Size chipSize = new Size();

        //**************************************************************************************

        /// <summary>
        /// Get/Set the Region from the Setttings.
        /// </summary>
        public SettingsRegionOfInterest SettingsValue
        {
            get { return parentControl.detector.Settings.RegionOfInterest; }
            set { parentControl.detector.Settings.RegionOfInterest = value; }
        }

        //**************************************************************************************

        public bool IsSelected
        {
            get { return ctrlRadio.IsChecked.Value; }
            set { ctrlRadio.IsChecked = value; }
        }

        //**************************************************************************************

        public FullSensor()
        {
            InitializeComponent();
        }

        //**************************************************************************************

        public void Init(RegionOfInterest parentControl)
        {
            this.parentControl = parentControl;

            // Get the the Chip Size from the device
            chipSize = new Size(
                parentControl.detector.Settings.Sensor.ActiveAreaWidth,
                parentControl.detector.Settings.Sensor.ActiveAreaHeight);

            Update();

            // Runs after Update so the label is already current. If this checks the radio, it
            // raises Checked, which writes FullSensor back and fires OnSelected.
            IsSelected = ((parentControl.detector.Settings.RegionOfInterest.Mode == RegionOfInterestMode.FullSensor) ? true : false);
        }

        //**************************************************************************************

        public void Update()
        {
            if (parentControl == null) return;

            chipSize = new Size(
                parentControl.detector.Settings.Sensor.ActiveAreaWidth, 
                parentControl.detector.Settings.Sensor.ActiveAreaHeight);

            // The casts truncate the sizes; an active area of 2048 by 1024 gives "Full Sensor
            // (2048 x 1024)".
            ctrlLabel.Text = String.Format("Full Sensor ({0} x {1})", (int)chipSize.Width, (int)chipSize.Height);
        }

        //**************************************************************************************

        public void SetParameterInDetector()
        {
            // Update the UI
            parentControl.Update();
        }

        //**************************************************************************************
        #region Event Handlers

        private void ctrlRadio_Checked(object sender, RoutedEventArgs e)
        {
            // Set the mode to FullSensor
            parentControl.detector.Settings.RegionOfInterest.Mode = RegionOfInterestMode.FullSensor;

            // Raised with null arguments after the mode has been written.
            if (OnSelected != null) OnSelected(this, null);
        }

        #endregion Event Handler
    }
}
