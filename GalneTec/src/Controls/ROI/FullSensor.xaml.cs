/*
 * Offers the full-sensor region-of-interest choice as a radio button whose label shows the chip's
 * pixel dimensions. Init copies the chip size from the detector of the parent RegionOfInterest
 * control, refreshes the label, and checks the radio when the stored mode is FullSensor. Checking
 * the radio sets that mode in the shared settings and raises OnSelected, so the parent can react
 * to the choice.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using GalneTec.Raptor.Classes;

namespace GalneTec.Controls.ROI
{
    /// <summary>
    ///     Interaction logic for FullSensor.xaml
    /// </summary>
    public partial class FullSensor : UserControl
    {
        //---------------------------------------------------------------
        // Events
        //---------------------------------------------------------------

        public event RoutedEventHandler OnSelected;

        //---------------------------------------------------------------
        // Delegates
        //---------------------------------------------------------------

        //---------------------------------------------------------------
        // Members
        //---------------------------------------------------------------

        internal RegionOfInterest parentControl = null;

        /// <summary>
        /// Cached by Init so Update can format the label without going back to the detector.
        /// </summary>
        internal Size chipSize = new Size();

        //---------------------------------------------------------------
        // Constructors
        //---------------------------------------------------------------

        public FullSensor()
        {
            InitializeComponent();
        }

        //---------------------------------------------------------------
        // Properties
        //---------------------------------------------------------------

        public SettingsRegionOfInterest SettingsValue
        {
            get { return parentControl.detector.Settings.RegionOfInterest; }
            set { parentControl.detector.Settings.RegionOfInterest = value; }
        }

        public Boolean IsSelected
        {
            get { return ctrlRadio.IsChecked.Value; }
            set { ctrlRadio.IsChecked = value; }
        }

        //---------------------------------------------------------------
        // Methods
        //---------------------------------------------------------------

        public void Init(RegionOfInterest parentControl)
        {
            this.parentControl = parentControl;

            chipSize = parentControl.detector.Properties.ChipSize;

            Update();

            // Set after Update so the label is ready; turning the radio on here raises
            // ctrlRadio_Checked, which rewrites the same mode and raises OnSelected.
            IsSelected = parentControl.detector.Settings.RegionOfInterest.Mode == RegionOfInterestMode.FullSensor;
        }

        public void Update()
        {
            if (parentControl == null)
                return;

            // Casting to int drops any fraction, so a chip of 2048 by 512 shows "Full Sensor (2048
            // x 512)".
            ctrlLabel.Text = String.Format("Full Sensor ({0} x {1})", (int)chipSize.Width, (int)chipSize.Height);
        }

        public void SetParameterInDetector()
        {
            // Only asks the parent to refresh; the mode itself was already written when the radio
            // was checked.
            parentControl.Update();
        }

        //---------------------------------------------------------------
        // Event handler
        //---------------------------------------------------------------

        private void ctrlRadio_Checked(object sender, RoutedEventArgs e)
        {
            parentControl.detector.Settings.RegionOfInterest.Mode = RegionOfInterestMode.FullSensor;

            // Passes null as the event arguments, so handlers must not rely on them.
            if (OnSelected != null)
                OnSelected(this, null);
        }
    }
}
