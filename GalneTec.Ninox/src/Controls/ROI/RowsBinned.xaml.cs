/*
 * Provides the rows-binned choice of the region-of-interest panel. A radio button sets the mode to
 * RowsBinned and raises OnSelected. An editor sets how many center rows to bin, stored in
 * RowsBinnedCenterHeight. A popup offers preset heights derived from the active sensor height.
 * Picking a preset or confirming the editor selects this mode and writes the value. Init must run
 * before any handler, since all of them dereference parentControl.
 */
using System.Windows;
using System.Windows.Controls;
using ActiproSoftware.Windows.Controls;
using GalneTec.Ninox.Classes;
using PeldaRa.Controls.General.Editors;

namespace GalneTec.Ninox.Controls.ROI
{
	public partial class RowsBinned : UserControl
    {
        #region Init
        public RowsBinned()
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

            chipSize = new Size(parentControl.detector.Settings.Sensor.ActiveAreaWidth, parentControl.detector.Settings.Sensor.ActiveAreaHeight); 
            
            Update();

            // Unlike FullSensorBinned, the radio is not cleared first. If it already starts
            // checked, the final assignment raises no Checked event.
            ctrlRowsBinnedCenter.Value = parentControl.detector.Settings.RegionOfInterest.RowsBinnedCenterHeight;

            IsSelected = parentControl.detector.Settings.RegionOfInterest.Mode == RegionOfInterestMode.RowsBinned;
        }
        public void Update()
        {
            if (parentControl == null)
                return;

            // Keeps chipSize current, because the popup builds its presets from chipSize.Height.
            chipSize = new Size(parentControl.detector.Settings.Sensor.ActiveAreaWidth, parentControl.detector.Settings.Sensor.ActiveAreaHeight);
        }

        public event RoutedEventHandler OnSelected;
        internal Size chipSize = new Size();
        #endregion

        private void radio_Checked(object sender, RoutedEventArgs e)
        {
            parentControl.detector.Settings.RegionOfInterest.Mode = RegionOfInterestMode.RowsBinned;
            OnSelected?.Invoke(this, null);
        }

        private void ctrlRowsBinnedCenter_ValueChangedByReturnKey(object sender, IntegerValueChangedEventArgs e)
        {
            IsSelected = true;

            parentControl.detector.Settings.RegionOfInterest.RowsBinnedCenterHeight = ctrlRowsBinnedCenter.Value;
        }

        private void popupRowsBinnedCenter_PopupOpening(object sender, ActiproSoftware.Windows.CancelRoutedEventArgs e)
        {
            // The list is rebuilt on each opening, so it follows the current chip height.
            ctrlRowsBinnedCenterListBox.Items.Clear();

            ctrlRowsBinnedCenterListBox.Items.Add(new ListBoxItem() {Content =@"1",Tag = 1 });

            // Sensors shorter than 10 rows get only the 1-row choice. Otherwise 1, 10, 64 and the
            // full height are listed; for example, 512 rows gives 1, 10, 64, 512. The 64 entry is
            // added even for heights between 10 and 63, and a height of exactly 10 or 64 appears
            // twice.
            if (chipSize.Height >= 10)
                ctrlRowsBinnedCenterListBox.Items.Add(new ListBoxItem() { Content = @"10", Tag = 10 });
            else
                return;

            ctrlRowsBinnedCenterListBox.Items.Add(new ListBoxItem() { Content = @"64", Tag = 64 });

           // The format #0 shows the height with no decimals. Tag holds the truncated int that the
           // selection handler unboxes.
           ctrlRowsBinnedCenterListBox.Items.Add(new ListBoxItem() { Content = $"{chipSize.Height:#0}", Tag = (int)chipSize.Height });
        }

        private void ctrlRowsBinnedCenterListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            IsSelected = true;
            // Clearing Items in the opening handler can raise SelectionChanged with nothing
            // selected, hence the null check. Because IsSelected is set before that check, even
            // this path selects rows-binned mode.
            ListBoxItem itm = ctrlRowsBinnedCenterListBox.SelectedItem as ListBoxItem;

            if (itm == null)
                return;

            // The (int) unbox matches the boxed int Tags added in the popup handler.
            ctrlRowsBinnedCenter.Value = (int)itm.Tag;
            popupRowsBinnedCenter.IsPopupOpen = false;

            parentControl.detector.Settings.RegionOfInterest.RowsBinnedCenterHeight = ctrlRowsBinnedCenter.Value;
        }

        private void ctrlRowsBinnedCenter_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

        }
    }
}
