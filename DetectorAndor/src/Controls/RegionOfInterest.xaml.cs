/*
 * Selects and stores the detector's region-of-interest mode and its parameters: full sensor, full
 * sensor with X/Y binning, binned rows with a centre height, or custom regions. Init loads the
 * binning values, the rows-binned height (limited to the chip height), the custom regions and the
 * mode radio, then initialises the advanced popup. SaveSettings reads these back and rebuilds the
 * region array from the ROI child controls' Tag values. Custom regions are edited in a modal
 * selection window, after which the list is rebuilt and custom mode is selected. Picking a preset
 * height or editing the height selects rows-binned mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Controls.General.Editors;
using PeldaRa.Library;
using PeldaRa.Controls.General;
using PeldaRa.Hardware.Detector;
using PeldaRa.Controls.Acquisition;
using PeldaRa.Controls.Document;

namespace DetectorAndor.Controls
{
    /// <summary>
    /// Interaktionslogik für RegionOfInterest.xaml
    /// </summary>
    public partial class RegionOfInterest : UserControl
    {
        public IApplication Application
        {
            get { return PeldaRa.Library.Global.application; }
        }

        public Detector detector = null;

        public RegionOfInterest()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Creates one ROI control per region in detector.Settings.ROI.ROIs and keeps the region in
        /// Tag so SaveSettings can recover it. An exception leaves whatever children were added
        /// before it.
        /// </summary>
        void UpdateROIs()
        {
            if (detector == null)
                return;

            try
            {
                stackROIs.Children.Clear();
                foreach (PeldaRa.Hardware.Detector.RegionDefinition region in detector.Settings.ROI.ROIs)
                {
                    stackROIs.Children.Add(new ROI(region) { Tag = region });
                }
            }
            catch (Exception ex)
            {

            }
        }

        public void Init(Detector detector)
        {
            this.detector = detector;

            if (this.detector == null || !this.detector.IsOpen)
                return;

            ctrlFullSensorBinnedBinWidth.Value = detector.Settings.ROI.FullSensorBinX;
            ctrlFullSensorBinnedBinHeight.Value = detector.Settings.ROI.FullSensorBinY;

            ctrlRowsBinnedCenter.Value = detector.Settings.ROI.RowsBinnedCenterHeight;
            // The binned-rows height may range from 1 to the chip height in rows.
            ctrlRowsBinnedCenter.Minimum = 1;
            ctrlRowsBinnedCenter.Maximum =(int)detector.Properties.ChipInfo.Size.Height;

            UpdateROIs();

            // The radio is set after the height value so that the stored mode wins even if
            // assigning the height raised ctrlRowsBinnedCenter_ValueChanged, which checks
            // radioRowsBinned.
            switch(detector.Settings.ROI.Mode)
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
            if (detector == null || !detector.IsOpen)
                return;

            detector.Settings.ROI.FullSensorBinX = ctrlFullSensorBinnedBinWidth.Value;
            detector.Settings.ROI.FullSensorBinY = ctrlFullSensorBinnedBinHeight.Value;
            detector.Settings.ROI.RowsBinnedCenterHeight = ctrlRowsBinnedCenter.Value;

            List<PeldaRa.Hardware.Detector.RegionDefinition> list = new List<RegionDefinition>();
            // Regions are recovered from each child's Tag in display order; a Tag that fails the
            // cast is skipped.
            foreach(ROI roi in stackROIs.Children)
            {
                try
                {
                    PeldaRa.Hardware.Detector.RegionDefinition region = (PeldaRa.Hardware.Detector.RegionDefinition)roi.Tag;
                    list.Add(region);
                }
                catch (Exception ex)
                {

                }
            }
            detector.Settings.ROI.ROIs = list.ToArray();
        

           


            // Radios are tested in order and the first checked one wins; if none is checked,
            // FullSensor is stored.
            if (radioFullSensor.IsChecked.GetValueOrDefault())
                detector.Settings.ROI.Mode = RegionOfInterestMode.FullSensor;
            else
            if (radioFullSensorBinned.IsChecked.GetValueOrDefault())
                detector.Settings.ROI.Mode = RegionOfInterestMode.FullSensorBinned;
            else
            if (radioRowsBinned.IsChecked.GetValueOrDefault())
                detector.Settings.ROI.Mode = RegionOfInterestMode.RowsBinned;
            else
            if (radioCustom.IsChecked.GetValueOrDefault())
                detector.Settings.ROI.Mode = RegionOfInterestMode.Custom;
            else
                detector.Settings.ROI.Mode = RegionOfInterestMode.FullSensor;

        
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (sender == buttonEdit)
            {
                // The dialog opens centred on the application window as owner. After it closes,
                // the list is rebuilt from detector.Settings and custom mode is selected, however
                // the dialog was closed.
                DetectorAndor.Windows.WindowRoiSelection window = new Windows.WindowRoiSelection();
                window.detector = detector;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                window.Owner = (Window)Application;
                window.ShowDialog();

                UpdateROIs();
                radioCustom.IsChecked = true;
            }
        }

        /// <summary>
        /// Offers preset heights that fit the chip: 1 always, 10 if the chip has at least 10 rows,
        /// then 100 and the full height if it has at least 100. A chip height of 64 gives 1 and 10;
        /// 256 gives 1, 10, 100 and 256.
        /// </summary>
        private void popupRowsBinnedCenter_PopupOpening(object sender, ActiproSoftware.Windows.CancelRoutedEventArgs e)
        {
            if (detector == null)
                return;

            int Height = (int)detector.Properties.ChipInfo.Size.Height;

            ctrlRowsBinnedCenterListBox.Items.Clear();
            ctrlRowsBinnedCenterListBox.Items.Add(new ListBoxItem() { Content = "1", Tag = 1 });
            if (Height < 10)
                return;
            ctrlRowsBinnedCenterListBox.Items.Add(new ListBoxItem() { Content = "10", Tag = 10 });
            if (Height < 100)
                return;
            ctrlRowsBinnedCenterListBox.Items.Add(new ListBoxItem() { Content = "100", Tag = 100 });
            ctrlRowsBinnedCenterListBox.Items.Add(new ListBoxItem() { Content = Height.ToString(), Tag = Height });
        }

        private void ctrlRowsBinnedCenterListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Each item's Tag holds its height as a boxed int, which the cast below unboxes; the
            // popup closes after a pick.
            ListBoxItem item = ctrlRowsBinnedCenterListBox.SelectedItem as ListBoxItem;
            if (item == null)
                return;
            ctrlRowsBinnedCenter.Value = (int)item.Tag;
            popupRowsBinnedCenter.IsPopupOpen = false;
        }

        /// <summary>
        /// Any height change, including a preset pick, selects rows-binned mode.
        /// </summary>
        private void ctrlRowsBinnedCenter_ValueChanged(object sender, IntegerValueChangedEventArgs e)
        {
            radioRowsBinned.IsChecked = true;
        }

        /// <summary>
        /// The advanced popup's values are saved as soon as it closes, separately from this page's
        /// SaveSettings.
        /// </summary>
        private void ctrlAdvanced_PopupClosed(object sender, RoutedEventArgs e)
        {
            ctrlAdvanced.SaveSettings();
        }
    }
}
