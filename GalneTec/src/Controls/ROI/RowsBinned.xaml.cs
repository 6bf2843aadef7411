/*
 * Offers the rows-binned region-of-interest choice, together with the RowsBinnedCenterHeight value
 * from the settings. The height can be typed into the ctrlRowsBinnedCenter editor or picked from a
 * popup list of preset heights that ends with the full chip height. Init loads the chip size, the
 * height and the mode from the detector of the parent RegionOfInterest control. Any committed
 * height selects this mode and stores the height in the shared settings, and checking the radio
 * raises OnSelected.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ActiproSoftware.Windows;
using GalneTec.Raptor.Classes;
using PeldaRa.Controls.General.Editors;

namespace GalneTec.Controls.ROI
{
    /// <summary>
    ///     Interaction logic for RowsBinned.xaml
    /// </summary>
    public partial class RowsBinned : UserControl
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
        /// Cached by Init; supplies the last popup entry, and the editor's maximum when that entry
        /// is picked.
        /// </summary>
        internal Size chipSize = new Size();

        //---------------------------------------------------------------
        // Constructors
        //---------------------------------------------------------------

        public RowsBinned()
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

            // Set before the radio so that, if checking it raises OnSelected, listeners see the
            // stored height already in the editor.
            ctrlRowsBinnedCenter.Value = parentControl.detector.Settings.RegionOfInterest.RowsBinnedCenterHeight;

            IsSelected = parentControl.detector.Settings.RegionOfInterest.Mode == RegionOfInterestMode.RowsBinned;
        }

        public void Update()
        {
            if (parentControl == null)
                return;
        }

        //---------------------------------------------------------------
        // Event handler
        //---------------------------------------------------------------

        private void radio_Checked(object sender, RoutedEventArgs e)
        {
            parentControl.detector.Settings.RegionOfInterest.Mode = RegionOfInterestMode.RowsBinned;

            if (OnSelected != null)
                OnSelected(this, null);
        }

        private void ctrlRowsBinnedCenter_ValueChangedByReturnKey(object sender, IntegerValueChangedEventArgs e)
        {
            // Selecting first lets radio_Checked set the mode and raise OnSelected before the
            // typed height is stored.
            IsSelected = true;

            parentControl.detector.Settings.RegionOfInterest.RowsBinnedCenterHeight = ctrlRowsBinnedCenter.Value;
        }

        private void popupRowsBinnedCenter_PopupOpening(object sender, CancelRoutedEventArgs e)
        {
            // The list is rebuilt on every opening so the last entry follows the current chip
            // size; clearing it can raise the selection handler with no item.
            ctrlRowsBinnedCenterListBox.Items.Clear();
            ctrlRowsBinnedCenterListBox.Items.Add(new ListBoxItem() { Content = "1", Tag = 1 });
            ctrlRowsBinnedCenterListBox.Items.Add(new ListBoxItem() { Content = "2", Tag = 2 });
            ctrlRowsBinnedCenterListBox.Items.Add(new ListBoxItem() { Content = "4", Tag = 4 });
            ctrlRowsBinnedCenterListBox.Items.Add(new ListBoxItem() { Content = "8", Tag = 8 });
            ctrlRowsBinnedCenterListBox.Items.Add(new ListBoxItem() { Content = "16", Tag = 16 });
            ctrlRowsBinnedCenterListBox.Items.Add(new ListBoxItem() { Content = "32", Tag = 32 });
            ctrlRowsBinnedCenterListBox.Items.Add(new ListBoxItem() { Content = "64", Tag = 64 });
            // The last entry is the whole chip height, for example "512" with tag 512 on a 512-row
            // chip; the int cast of the tag drops any fraction.
            ctrlRowsBinnedCenterListBox.Items.Add(new ListBoxItem() { Content = chipSize.Height.ToString("#0"), Tag = (int)chipSize.Height });
        }

        private void ctrlRowsBinnedCenterListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBoxItem item = ctrlRowsBinnedCenterListBox.SelectedItem as ListBoxItem;

            // Clearing the list raises this with no item; only a chosen height selects this mode.
            if (item == null)
                return;

            IsSelected = true;

            // Presets up to 64 leave the editor usable, while the full-height entry disables it.
            // Setting this before Value lets ctrlRowsBinnedCenter_IsEnabledChanged raise Maximum
            // to the chip height before that height is assigned.
            ctrlRowsBinnedCenter.IsEnabled = (int)item.Tag <= 64;

            ctrlRowsBinnedCenter.Value = (int)item.Tag;

            popupRowsBinnedCenter.IsPopupOpen = false;

            // Reads the editor back rather than the tag, so the stored height is whatever the
            // editor holds after the assignment.
            parentControl.detector.Settings.RegionOfInterest.RowsBinnedCenterHeight = ctrlRowsBinnedCenter.Value;
        }

        private void ctrlRowsBinnedCenter_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Maximum follows the enabled state: 64 while typing is allowed, and the chip height
            // when the full-height entry has disabled typing. The handler runs only on an actual
            // change, so picking 8 after 16 leaves Maximum at 64.
            ctrlRowsBinnedCenter.Maximum = ctrlRowsBinnedCenter.IsEnabled ? 64 : (int)chipSize.Height;
        }
    }
}
