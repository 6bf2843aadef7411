/*
 * Provides the full-sensor binned choice of the region-of-interest panel. A radio button sets
 * Settings.RegionOfInterest.Mode to FullSensorBinned and raises OnSelected, and X and Y editors
 * set the bin factors. The label shows the binned image size: the active sensor area divided by
 * the bin factors using integer division. Init must be called with the parent RegionOfInterest
 * control before any handler fires, since all of them dereference parentControl.
 */
using System.Windows;
using System.Windows.Controls;
using ActiproSoftware.Windows.Controls;
using GalneTec.Ninox.Classes;
using PeldaRa.Controls.General.Editors;

namespace GalneTec.Ninox.Controls.ROI
{
	public partial class FullSensorBinned : UserControl
    {
        #region Init
        public FullSensorBinned()
		{
			this.InitializeComponent();
        }
        #endregion

        #region helper
        internal RegionOfInterest parentControl = null;
        public SettingsRegionOfInterest SettingsValue
        {
            get { return parentControl.detector.Settings.RegionOfInterest; }
            set { parentControl.detector.Settings.RegionOfInterest = value; }
        }
        #endregion
        
        #region Methods
        /// <summary>
        /// Returns the radio button state
        /// </summary>
        public bool IsSelected 
        {
            get 
            {
                // Nullable.Value throws InvalidOperationException if the radio is ever in the
                // indeterminate (null) state.
                return ctrlRadio.IsChecked.Value;
            }
            set 
            {
                ctrlRadio.IsChecked = value;
            }
        }
        #endregion

        #region Events
        public void Init(RegionOfInterest parentControl)
        { 
            this.parentControl = parentControl;
            
            // Clearing the radio first means that, when this mode is saved, the final assignment
            // in Init moves it from false to true. That transition fires Checked, which writes the
            // mode and raises OnSelected.
            IsSelected = false;

            chipSize = new Size(parentControl.detector.Settings.Sensor.ActiveAreaWidth, parentControl.detector.Settings.Sensor.ActiveAreaHeight); 

            ctrlBinWidth.Value = parentControl.detector.Settings.RegionOfInterest.FullSensorBinX;
            ctrlBinHeight.Value = parentControl.detector.Settings.RegionOfInterest.FullSensorBinY;

            Update();

            IsSelected = parentControl.detector.Settings.RegionOfInterest.Mode == RegionOfInterestMode.FullSensorBinned;
        }
        public void Update()
        {
            if (parentControl == null)
                return;

            chipSize = new Size(parentControl.detector.Settings.Sensor.ActiveAreaWidth, parentControl.detector.Settings.Sensor.ActiveAreaHeight);

            // The casts truncate the Size doubles before integer division. For example, a 2048 x
            // 512 area with bins 4 and 2 shows 512 x 256, and a width of 1000 with bin 3 shows
            // 333. A bin factor of zero throws DivideByZeroException here.
            int width = (int)chipSize.Width;
            int height = (int)chipSize.Height;


            ctrlLabel.Text =string.Format(@"Full Sensor, Binned ({0} x {1})", 
                                 width / parentControl.detector.Settings.RegionOfInterest.FullSensorBinX, 
                                 height / parentControl.detector.Settings.RegionOfInterest.FullSensorBinY);
        }

        public event RoutedEventHandler OnSelected;
        internal Size chipSize = new Size();
        #endregion

        private void radio_Checked(object sender, RoutedEventArgs e)
        {
            parentControl.detector.Settings.RegionOfInterest.Mode = RegionOfInterestMode.FullSensorBinned;
            // Event args are passed as null, so handlers cannot rely on them.
            OnSelected?.Invoke(this, null);
        }

        private void ctrlBinWidth_ValueChangedByReturnKey(object sender, IntegerValueChangedEventArgs e)
        {
            // Editing a bin factor also selects this mode. Checking the radio runs radio_Checked,
            // unless the radio was already checked.
            IsSelected = true;
            parentControl.detector.Settings.RegionOfInterest.FullSensorBinX = ctrlBinWidth.Value;
            Update();
        }

        private void ctrlBinHeight_ValueChangedByReturnKey(object sender, IntegerValueChangedEventArgs e)
        {
            IsSelected = true;
            parentControl.detector.Settings.RegionOfInterest.FullSensorBinY = ctrlBinHeight.Value;
            Update();
        }
    }
}
