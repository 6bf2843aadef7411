/*
 * Offers the full-sensor binned region-of-interest choice, with two integer editors for the
 * horizontal and vertical bin factors and a label showing the resulting binned image size. Init
 * loads the chip size and both factors from the detector of the parent RegionOfInterest control,
 * then checks the radio when the stored mode is FullSensorBinned. Committing either factor with
 * Return selects this mode, stores the factor and recomputes the label, and checking the radio
 * writes the mode and raises OnSelected.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using GalneTec.Raptor.Classes;
using PeldaRa.Controls.General.Editors;

namespace GalneTec.Controls.ROI
{
    /// <summary>
    ///     Interaction logic for FullSensorBinned.xaml
    /// </summary>
    public partial class FullSensorBinned : UserControl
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
        /// Cached by Init and divided by the bin factors in Update to give the label's dimensions.
        /// </summary>
        internal Size chipSize = new Size();

        //---------------------------------------------------------------
        // Constructors
        //---------------------------------------------------------------

        public FullSensorBinned()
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

            // Unchecking first means a later assignment of true is a real change, so Checked fires
            // and OnSelected is raised even if the radio was already on.
            IsSelected = false;

            chipSize = parentControl.detector.Properties.ChipSize;

            ctrlBinWidth.Value = parentControl.detector.Settings.RegionOfInterest.FullSensorBinX;
            ctrlBinHeight.Value = parentControl.detector.Settings.RegionOfInterest.FullSensorBinY;

            Update();

            IsSelected = parentControl.detector.Settings.RegionOfInterest.Mode == RegionOfInterestMode.FullSensorBinned;
        }

        public void Update()
        {
            if (parentControl == null)
                return;

            int width = (int)chipSize.Width
          , height = (int)chipSize.Height;

            // Integer division truncates: a 2048 by 512 chip with FullSensorBinX 3 and
            // FullSensorBinY 2 shows "Full Sensor, Binned (682 x 256)". The factors come from the
            // settings rather than the editors, so the label shows only committed values.
            ctrlLabel.Text = String.Format("Full Sensor, Binned ({0} x {1})", width / parentControl.detector.Settings.RegionOfInterest.FullSensorBinX, height / parentControl.detector.Settings.RegionOfInterest.FullSensorBinY);
        }

        //---------------------------------------------------------------
        // Event handler
        //---------------------------------------------------------------

        private void radio_Checked(object sender, RoutedEventArgs e)
        {
            parentControl.detector.Settings.RegionOfInterest.Mode = RegionOfInterestMode.FullSensorBinned;

            if (OnSelected != null)
                OnSelected(this, null);
        }

        private void ctrlBinWidth_ValueChangedByReturnKey(object sender, IntegerValueChangedEventArgs e)
        {
            // Editing a factor selects this mode first; if the radio was off, radio_Checked sets
            // the mode and raises OnSelected before the factor is stored.
            IsSelected = true;

            parentControl.detector.Settings.RegionOfInterest.FullSensorBinX = ctrlBinWidth.Value;

            Update();
        }

        private void ctrlBinHeight_ValueChangedByReturnKey(object sender, IntegerValueChangedEventArgs e)
        {
            IsSelected = true;

            // Same order as the width handler, applied to the vertical factor.
            parentControl.detector.Settings.RegionOfInterest.FullSensorBinY = ctrlBinHeight.Value;

            Update();
        }
    }
}
