/*
 * A settings panel for the detector's region of interest. It offers five modes as radio buttons,
 * each with its own binning or position values, and a list of custom regions. Init loads the
 * detector's limits and current settings into the editors, rebuilds the region list and checks the
 * radio for the stored mode. SaveSettings reads everything back into detector.Settings.ROI, taking
 * each region from the Tag of its panel. The edit button opens a modal selection window and
 * reloads the regions after it closes. A nested RegionOfInterestAdvanced control holds the
 * hardware or software binning choice, which it saves when its popup closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using PeldaRa.Controls.General;
using PeldaRa.Controls.General.Editors;
using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Hardware.Detector;
using PeldaRa.Controls.Acquisition;

using DetectorGarrilia.Windows;

using ActiproSoftware.Windows;
using ActiproSoftware.Windows.Controls;

namespace DetectorGarrilia.Controls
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
                return Global.application;
            }
        }

        /// <summary>
        /// Set by Init; UpdateROIs, the bin-height handler and the rows-binned popup read it, and
        /// UpdateROIs and the popup do nothing while it is null.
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
        /// Builds one ROI panel per stored region and tags it with its RegionDefinition;
        /// SaveSettings later reads the regions back from those tags, so the tag is the only link
        /// between a panel and its region.
        /// </summary>
        private void UpdateROIs()
        {
            if (detector == null) return;            

            // Any exception while building the panels is swallowed, leaving whichever panels were
            // added before it.
            try
            {                
                stackROIs.Children.Clear();

                foreach (var item in detector.Settings.ROI.ROIs)
                {
                    StackPanel stack = new ROI(item)
                    {
                        Tag = item,
                    };
                    stackROIs.Children.Add(stack);
                }
            }
            catch (Exception)
            {
                
            }
        }

        public void Init(Detector detector)
        {
            this.detector = detector;
            if (this.detector == null || this.detector.IsOpen == false)
                return;

            // The full-sensor label shows the chip size, e.g. "Full Sensor (Image) 1024 x 256" for
            // a 1024 by 256 chip.
            radioFullSensor.Content = string.Format("Full Sensor (Image) {0} x {1}", detector.Properties.ChipInfo.Size.Width, detector.Properties.ChipInfo.Size.Height);

            ctrlFullSensorBinnedBinWidth.Minimum = 1;
            ctrlFullSensorBinnedBinWidth.Maximum = detector.Properties.BinningXMax;
            ctrlFullSensorBinnedBinWidth.Value = detector.Settings.ROI.FullSensorBinX;

            ctrlFullSensorBinnedBinHeight.Minimum = 1;
            ctrlFullSensorBinnedBinHeight.Maximum = detector.Properties.BinningYMax;
            ctrlFullSensorBinnedBinHeight.Value = detector.Settings.ROI.FullSensorBinY;

            // The value is assigned before the limits on this editor, unlike the editors above,
            // where the limits come first.
            ctrlRowsBinnedCenter.Value = detector.Settings.ROI.RowsBinnedCenterHeight;
            ctrlRowsBinnedCenter.Minimum = 1;
            ctrlRowsBinnedCenter.Maximum = detector.Properties.BinningYMax;

            ctrlSpecialBinHeight.Minimum = 1;
            ctrlSpecialBinHeight.Maximum = detector.Properties.BinningYMax;
            // The handler is attached before the bin height value is assigned, so that assignment
            // can set ctrlSpecialY.Maximum before ctrlSpecialY gets its value.
            ctrlSpecialBinHeight.ValueChanged += CtrlSpecialBinHeight_ValueChanged;

            ctrlSpecialY.Minimum = 1;
            
            ctrlSpecialBinHeight.Value = detector.Settings.ROI.SpecialBinHeight;
            ctrlSpecialY.Value = detector.Settings.ROI.SpecialPosY;
            ctrlSpecialSoftBinY.Value = detector.Settings.ROI.SpecialPosBinY;
            ctrlSpecialAverage.IsChecked = detector.Settings.ROI.SpecialPosBinYAverage;
            UpdateROIs();

            // The mode radio is set after all the values above, so a value-changed handler that
            // checks radioRowsBinned while the values load is overridden by the stored mode.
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
                case RegionOfInterestMode.Special:
                    radioSpecial.IsChecked = true;
                    break;
                default:
                    break;
            }
            
            ctrlAdvanced.Init(this.detector);

            // Called directly with null arguments so the averaging panel's visibility matches the
            // loaded soft-bin value without waiting for a change event.
            ctrlSpecialSoftBinY_ValueChanged(null, null);
        }

        private void CtrlSpecialBinHeight_ValueChanged(object sender, IntegerValueChangedEventArgs e)
        {
            // Integer division gives the number of whole bins that fit; with BinningYMax 256 and
            // bin height 4 the largest position is 64, and with bin height 3 it is 85.
            ctrlSpecialY.Maximum = detector.Properties.BinningYMax / ctrlSpecialBinHeight.Value;
        }

        public void SaveSettings()
        {
            if (detector == null || detector.IsOpen == false)
                return;

            detector.Settings.ROI.FullSensorBinX = ctrlFullSensorBinnedBinWidth.Value;
            detector.Settings.ROI.FullSensorBinY = ctrlFullSensorBinnedBinHeight.Value;

            detector.Settings.ROI.RowsBinnedCenterHeight = ctrlRowsBinnedCenter.Value;

            detector.Settings.ROI.SpecialBinHeight = ctrlSpecialBinHeight.Value;
            detector.Settings.ROI.SpecialPosY = ctrlSpecialY.Value;
            detector.Settings.ROI.SpecialPosBinY = ctrlSpecialSoftBinY.Value;
            detector.Settings.ROI.SpecialPosBinYAverage = ctrlSpecialAverage.IsChecked.Value;

            List<RegionDefinition> rois = new List<RegionDefinition>();

            // Each child is cast to ROI; a Tag that is not a RegionDefinition throws inside the
            // try and that region is skipped.
            foreach (ROI item in stackROIs.Children)
            {
                try
                {
                    RegionDefinition def = (RegionDefinition)item.Tag;
                    rois.Add(def);
                }
                catch (Exception)
                {

                }
            }
            
            detector.Settings.ROI.ROIs = rois.ToArray<RegionDefinition>();

            // The radios are checked in a fixed order and the first checked one wins; if none is
            // checked, the mode falls back to FullSensor.
            if (radioFullSensor.IsChecked.GetValueOrDefault())
                detector.Settings.ROI.Mode = RegionOfInterestMode.FullSensor;
            else if (radioFullSensorBinned.IsChecked.GetValueOrDefault())
                detector.Settings.ROI.Mode = RegionOfInterestMode.FullSensorBinned;
            else if (radioRowsBinned.IsChecked.GetValueOrDefault())
                detector.Settings.ROI.Mode = RegionOfInterestMode.RowsBinned;
            else if (radioCustom.IsChecked.GetValueOrDefault())
                detector.Settings.ROI.Mode = RegionOfInterestMode.Custom;
            else if (radioSpecial.IsChecked.GetValueOrDefault())
                detector.Settings.ROI.Mode = RegionOfInterestMode.Special;
            else
                detector.Settings.ROI.Mode = RegionOfInterestMode.FullSensor;
        }        

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (sender == buttonEdit)
            {
                // ShowDialog blocks until the window closes; afterwards the panel list is rebuilt
                // from the detector's settings and Custom mode is selected.
                WindowRoiSelection selection = new WindowRoiSelection();
                selection.detector = this.detector;
               
                selection.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                // The cast requires the application object to be a Window.
                selection.Owner = (Window)Application;

                selection.ShowDialog();

                UpdateROIs();
                radioCustom.IsChecked = true;
            }
        }

        /// <summary>
        /// Refills the popup list each time it opens, and the only choice offered is BinningYMax.
        /// </summary>
        private void popupRowsBinnedCenter_PopupOpening(object sender, CancelRoutedEventArgs e)
        {
            if (detector == null) return;

            int maxBin = detector.Properties.BinningYMax;

            ctrlRowsBinnedCenterListBox.Items.Clear();

            ctrlRowsBinnedCenterListBox.Items.Add
                (new ListBoxItem
                {
                    Content = (maxBin).ToString(),
                    Tag = maxBin
                });
        }

        private void ctrlRowsBinnedCenterListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBoxItem item = ctrlRowsBinnedCenterListBox.SelectedItem as ListBoxItem;

            if (item == null)
                return;

            // Setting the value also selects the rows-binned mode through
            // ctrlRowsBinnedCenter_ValueChanged.
            ctrlRowsBinnedCenter.Value = (int)item.Tag;

            popupRowsBinnedCenter.IsPopupOpen = false;
        }

        private void ctrlRowsBinnedCenter_ValueChanged(object sender, IntegerValueChangedEventArgs e)
        {
            radioRowsBinned.IsChecked = true;
        }

        private void ctrlAdvanced_PopupClosed(object sender, RoutedEventArgs e)
        {
            // The advanced settings are written as soon as their popup closes, separately from
            // this control's SaveSettings.
            ctrlAdvanced.SaveSettings();
        }

        private void ctrlSpecialSoftBinY_ValueChanged(object sender, IntegerValueChangedEventArgs e)
        {
            // The null checks cover calls made while the XAML is still loading, before these named
            // elements exist.
            if (stackAverage == null)
                return;

            if (ctrlSpecialSoftBinY == null)
                return;

            try
            {
                // Averaging applies only when rows are summed in software, so the panel shows for
                // any soft-bin value other than 1.
                stackAverage.Visibility = (ctrlSpecialSoftBinY.Value != 1) ? Visibility.Visible : Visibility.Collapsed;
            }
            catch (Exception)
            {
            
            }
        }
    }
}
