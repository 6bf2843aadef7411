/*
 * Selects binning of a band of rows around the sensor centre. Init loads the stored band height
 * into the numeric editor and mirrors the stored mode in the radio. The user can type a height and
 * confirm it with Return, or pick one from a popup list of 1, 10, 100 and the full sensor height,
 * limited to what the sensor holds. Both paths check the radio and store the height in
 * RowsBinnedCenterHeight. RegionsControl turns that height into Top and Bottom.
 */
using System.Windows;
using System.Windows.Controls;
using ActiproSoftware.Windows.Controls;
using PeldaRa.Library.Tools;
using PeldaRa.Controls.General;

namespace DetectorSYSALIO.Controls.ROI
{
	public partial class RowsBinned : UserControl
	{
        public event RoutedEventHandler OnSelected;
		
        internal SettingsControl parentControl = null;
        internal Size chipSize = new Size();

        public bool IsSelected
		{
			get { return (bool)this.ctrlRadio.IsChecked; }
			set { this.ctrlRadio.IsChecked = value; }
		}

		public RowsBinned()
		{
			this.InitializeComponent();
		}

        public void Init()
        {
            this.IsSelected = false;
            this.chipSize = new Size((int)parentControl.detector.Size.Width, (int)parentControl.detector.Size.Height);
            this.ctrlRowsBinnedCenter.Value = parentControl.detector.Settings.ROI.RowsBinnedCenterHeight;
            Update();
            if (parentControl.detector.Settings.ROI.Mode == RegionOfInterestMode.RowsBinned)
            {
                this.IsSelected = true;
            }
            else
                this.IsSelected = false;
        }

        public void Update()
        {
            if (parentControl == null)
                return;
        }

        void radio_Checked(object sender, RoutedEventArgs e)
        {
            this.parentControl.detector.Settings.ROI.Mode = RegionOfInterestMode.RowsBinned;

            if (this.OnSelected != null) this.OnSelected(this, null);
        }

        private void ctrlRowsBinnedCenter_ValueChangedByReturnKey(object sender, PeldaRa.Controls.General.Editors.IntegerValueChangedEventArgs e)
        {
            // Typing a height selects this mode as well as storing the height.
            this.IsSelected = true;
            parentControl.detector.Settings.ROI.RowsBinnedCenterHeight = ctrlRowsBinnedCenter.Value;
        }

        private void popupRowsBinnedCenter_PopupOpening(object sender, ActiproSoftware.Windows.CancelRoutedEventArgs e)
        {
            this.ctrlRowsBinnedCenterListBox.Items.Clear();
            this.ctrlRowsBinnedCenterListBox.Items.Add(new ListBoxItem() { Content = "1", Tag = 1 });
            // Each step returns once the chip is shorter than the next size. A 50-row chip offers
            // only 1 and 10, while a 2048-row chip offers 1, 10, 100 and 2048.
            if (chipSize.Height >= 10)
                this.ctrlRowsBinnedCenterListBox.Items.Add(new ListBoxItem() { Content = "10", Tag = 10 });
            else
                return;
            if (chipSize.Height >= 100)
                this.ctrlRowsBinnedCenterListBox.Items.Add(new ListBoxItem() { Content = "100", Tag = 100 });
            else
                return;
            // The last entry is the full chip height, formatted with no decimals.
            this.ctrlRowsBinnedCenterListBox.Items.Add(new ListBoxItem() { Content = chipSize.Height.ToString("#0"), Tag = (int)chipSize.Height });
        }

        private void ctrlRowsBinnedCenterListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.IsSelected = true; 
            ListBoxItem item = this.ctrlRowsBinnedCenterListBox.SelectedItem as ListBoxItem;
            // No item is selected after the list is cleared on reopening. In that case nothing is
            // stored.
            if (item == null)
                return;
            this.ctrlRowsBinnedCenter.Value = (int)item.Tag;
            this.popupRowsBinnedCenter.IsPopupOpen = false;
            parentControl.detector.Settings.ROI.RowsBinnedCenterHeight = ctrlRowsBinnedCenter.Value;
        }
	}
}
