/*
 * Edits the detector's region-of-interest settings. Init copies the stored bin sizes, row-binning
 * height, region list and mode into the editors and radio buttons, and SaveSettings writes them
 * back in the same shape. Each region is shown as an ROI child of stackROIs, with its
 * RegionDefinition kept in Tag, so the panel can be rebuilt from the detector and read back from
 * the panel. The edit button opens a modal selection window that works on the detector directly,
 * and the panel is rebuilt afterwards. The binning choice lives in ctrlAdvanced, which saves
 * itself when its popup closes.
 */
using ActiproSoftware.Windows.Controls;
using ActiproSoftware.Windows;
using System;
using DetectorAndor.Windows;
using System.Windows;
using PeldaRa.Library.PlugInSystem;
using System.Windows.Controls;
using DetectorAndorCMOS;
using PeldaRa.Hardware.Detector;
using System.Collections.Generic;
using PeldaRa.Controls.General.Editors;

namespace DetectorAndor.Controls
{
    /// <summary>
    /// Interaction logic for RegionOfInterest.xaml
    /// </summary>
    public partial class RegionOfInterest : UserControl
    {
        public IApplication Application
        {
            get
            {
                return PeldaRa.Library.Global.application;
            }
        }

        /// <summary>
        /// Set by Init. The handlers and SaveSettings read it, and SaveSettings does nothing unless
        /// it is non-null and open.
        /// </summary>
        public Detector detector = null;

        public RegionOfInterest()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Rebuilds the panel from detector.Settings.ROI.ROIs in array order, and the region stored
        /// in Tag is what SaveSettings reads back. If enumeration throws, the exception is
        /// swallowed and the panel keeps the children added so far.
        /// </summary>
        private void UpdateROIs()
        {
            if (detector == null) return;

            try
            {
                stackROIs.Children.Clear();

                foreach (PeldaRa.Hardware.Detector.RegionDefinition region in detector.Settings.ROI.ROIs)
                {
                    stackROIs.Children.Add(new ROI(region) { Tag = region });
                }
            }
            catch (Exception) 
            {
            }
        }

        public void Init(Detector detector)
        {
            this.detector = detector;

            if (this.detector == null || (!this.detector.IsOpen))
                return;

            // Values are loaded only for an open detector; otherwise the editors keep what they
            // showed before, although detector is still stored.
            ctrlFullSensorBinnedBinWidth.Value  = detector.Settings.ROI.FullSensorBinX;
            ctrlFullSensorBinnedBinHeight.Value = detector.Settings.ROI.FullSensorBinY;
            ctrlRowsBinnedCenter.Value          = detector.Settings.ROI.RowsBinnedCenterHeight;
            ctrlRowsBinnedCenter.Minimum        = 1;
            // The row count ranges from one row to the full chip height.
            ctrlRowsBinnedCenter.Maximum        = (int)detector.Properties.ChipInfo.Size.Height;

            UpdateROIs();

            // This runs after the editor values are set. So the radio picked by the stored mode is
            // checked last, even if setting ctrlRowsBinnedCenter raised its ValueChanged handler,
            // which checks radioRowsBinned. A mode outside these four cases leaves the radios as
            // they were.
            switch (detector.Settings.ROI.Mode)
            {
                case RegionOfInterestMode.FullSensor:
                    radioFullSensor.IsChecked = true;
                    break;
                case RegionOfInterestMode.FullSensorBinned:
                    radioFullSensorBinned.IsChecked = true;
                    break;
                case RegionOfInterestMode.RowsBinned:
                    radioRowsBinned.IsChecked = true;
                    break;
                case RegionOfInterestMode.Custom:
                    radioCustom.IsChecked = true;
                    break;
            }

            ctrlAdvanced.Init(this.detector);
        }

        public void SaveSettings()
        {
            if (detector == null || (!detector.IsOpen))
                return;

            detector.Settings.ROI.FullSensorBinX = ctrlFullSensorBinnedBinWidth.Value;
            detector.Settings.ROI.FullSensorBinY = ctrlFullSensorBinnedBinHeight.Value;

            detector.Settings.ROI.RowsBinnedCenterHeight = ctrlRowsBinnedCenter.Value;

            // Regions are taken from the Tags in panel order. A Tag that does not cast to
            // RegionDefinition is skipped, so the saved array can be shorter than the panel.
            List<RegionDefinition> list = new List<RegionDefinition>();

            foreach (ROI item in stackROIs.Children)
            {
                try
                {
                    RegionDefinition d = (RegionDefinition)item.Tag;
                    list.Add(d);
                }
                catch (Exception)
                { 
                }
            }

            detector.Settings.ROI.ROIs = list.ToArray();

            // The first checked radio in this order wins; with none checked, the mode falls back
            // to FullSensor.
            if (radioFullSensor.IsChecked.GetValueOrDefault())
                detector.Settings.ROI.Mode = RegionOfInterestMode.FullSensor;
            else if (radioFullSensorBinned.IsChecked.GetValueOrDefault())
                detector.Settings.ROI.Mode = RegionOfInterestMode.FullSensorBinned;
            else if (radioRowsBinned.IsChecked.GetValueOrDefault())
                detector.Settings.ROI.Mode = RegionOfInterestMode.RowsBinned;
            else if (radioCustom.IsChecked.GetValueOrDefault())
                detector.Settings.ROI.Mode = RegionOfInterestMode.Custom;
            else
                detector.Settings.ROI.Mode = RegionOfInterestMode.FullSensor;            
        }

        /// <summary>
        /// Only buttonEdit is handled. The window is given the detector itself, so after ShowDialog
        /// returns the panel is rebuilt from the detector's settings and Custom mode is selected,
        /// whatever the window's result.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (sender == buttonEdit) 
            {
                WindowRoiSelection window = new WindowRoiSelection();

                window.detector              = detector;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                // If the application object is not a Window, as gives null and the dialog has no
                // owner.
                window.Owner                 = Application as Window;
                window.ShowDialog();

                UpdateROIs();
                radioCustom.IsChecked = true;
            }
        }

        /// <summary>
        /// Refills the preset list each time the popup opens, based on chip height: 1 always, then
        /// 10 and 100 only if the height reaches them, then the full height. A 2048-row chip gives
        /// 1, 10, 100, 2048; a 50-row chip gives 1, 10 and stops.
        /// </summary>
        private void popupRowsBinnedCenter_PopupOpening(object sender, CancelRoutedEventArgs e)
        {
            if (detector == null) return;

            int height = (int)detector.Properties.ChipInfo.Size.Height;

            ctrlRowsBinnedCenterListBox.Items.Clear();
            ctrlRowsBinnedCenterListBox.Items.Add(new ListBoxItem() { Content = "1", Tag = 1 });

            if (height >= 10)
                ctrlRowsBinnedCenterListBox.Items.Add(new ListBoxItem() { Content = "10", Tag = 10 });
            else
                return;

            if (height >= 100)
                ctrlRowsBinnedCenterListBox.Items.Add(new ListBoxItem() { Content = "100", Tag = 100 });
            else
                return;

            ctrlRowsBinnedCenterListBox.Items.Add(new ListBoxItem() { Content = height.ToString(), Tag = height });
        }

        /// <summary>
        /// Applies the preset from the item's Tag and closes the popup. The Value change in turn
        /// checks radioRowsBinned.
        /// </summary>
        private void ctrlRowsBinnedCenterListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBoxItem item = ctrlRowsBinnedCenterListBox.SelectedItem as ListBoxItem;

            if (item == null)
                return;

            ctrlRowsBinnedCenter.Value          = (int)item.Tag;
            popupRowsBinnedCenter.IsPopupOpen   = false;
        }

        /// <summary>
        /// Any change of the row count, typed or picked from the presets, switches the mode
        /// selection to rows binned.
        /// </summary>
        private void ctrlRowsBinnedCenter_ValueChanged(object sender, IntegerValueChangedEventArgs e)
        {
            radioRowsBinned.IsChecked = true;
        }

        /// <summary>
        /// Advanced binning settings are written here, not by SaveSettings above.
        /// </summary>
        private void ctrlAdvanced_PopupClosed(object sender, RoutedEventArgs e)
        {
            ctrlAdvanced.SaveSettings();
        }
    }
}
