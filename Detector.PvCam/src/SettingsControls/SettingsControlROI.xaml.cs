/*
 * A WPF control that edits a detector's region-of-interest settings: full chip or ROI, imaging or
 * spectroscopy mode, software binning, and an ordered list of ROI patterns. Each pattern is a
 * RegionDefinition kept in the Tag of a ListBoxItem. Selecting a pattern copies its fields into
 * the numeric controls, and Add or Apply builds a new RegionDefinition from those controls. Init
 * loads everything from detector.Settings.ROI when the control is loaded, and SaveSettings writes
 * the list back in display order and persists it. The detector field has to be set before loading,
 * because Init and SaveSettings do nothing while it is null.
 */
namespace SettingsControls
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using Detector;
    using PeldaRa.Library;
    using PeldaRa.Library.Math;
    using PeldaRa.Library.PlugInSystem;
    using PeldaRa.Hardware.Detector;
    using PeldaRa.Controls.Document;
    using PeldaRa.Controls.Acquisition;
    using Global = PeldaRa.Library.Global;

    /// <summary>
    /// Interaction logic for SettingsControlROI.xaml
    /// </summary>
    public partial class SettingsControlROI : UserControl
    {
        /// <summary>
        /// Gives access to the global application, which the selection handler uses to reach the
        /// acquisition window.
        /// </summary>
        public IApplication Application
        {
            get { return Global.application; }
        }

        /// <summary>
        /// Assigned by the owner of this control. Its Settings.ROI section is the source that Init
        /// reads and the target that SaveSettings writes.
        /// </summary>
        public Detector detector = null;

        public SettingsControlROI()
        {
            InitializeComponent();
        }

        #region Events

        /// <summary>
        /// Shared by the full-chip and ROI radio buttons. Checked can fire while the XAML is still
        /// loading, before groupROI exists, so that case is ignored.
        /// </summary>
        private void rbROI_Checked(object sender, RoutedEventArgs e)
        {
            if (groupROI == null) return;
            if (rbROIUseFullChip.IsChecked.GetValueOrDefault())
                groupROI.Visibility = Visibility.Collapsed;
            else
                groupROI.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// In imaging mode the Y range is edited as End Y plus Y binning. In spectroscopy mode it
        /// is edited as a Height instead, and the software binning option is shown. Any exception
        /// raised here is ignored.
        /// </summary>
        private void rbROI_Mode_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (rbROIModeImaging.IsChecked.GetValueOrDefault())
                {
                    ctrlGroupPatterns.Visibility = Visibility.Visible;
                    stackROIHeight.Visibility = Visibility.Collapsed;
                    stackROIEndY.Visibility = Visibility.Visible;
                    stackROIBinningY.Visibility = Visibility.Visible;
                }
                else
                {
                    ctrlGroupPatterns.Visibility = Visibility.Visible;
                    roiSoftwareBinning.Visibility = Visibility.Visible;
                    stackROIHeight.Visibility = Visibility.Visible;
                    stackROIEndY.Visibility = Visibility.Collapsed;
                    stackROIBinningY.Visibility = Visibility.Collapsed;
                }
            }
            catch { }
        }

        private void lbROIPatterns_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The Tag of every item is expected to hold a RegionDefinition.
            ListBoxItem selectedItem = (ListBoxItem)lbROIPatterns.SelectedItem;
            if (selectedItem == null)
                return;

            RegionDefinition newROI = (RegionDefinition)selectedItem.Tag;
            ctrlROIStartX.Value = newROI.x1;
            ctrlROIEndX.Value = newROI.x2;
            ctrlROIBinningX.Value = newROI.xbin;

            if (rbROIModeImaging.IsChecked.GetValueOrDefault())
            {
                ctrlROIStartY.Value = newROI.y1;
                ctrlROIEndY.Value = newROI.y2;
                ctrlROIBinningY.Value = newROI.ybin;
                // Height is derived from the inclusive range, so y1=10 and y2=19 gives 10.
                ctrlROIHeight.Value = newROI.y2 - newROI.y1 + 1;
            }
            else
            {
                ctrlROIStartY.Value = newROI.y1;
                // In spectroscopy mode ybin holds the row height, so End Y shows the inclusive end
                // row y1 + height - 1, not the stored y2.
                ctrlROIEndY.Value = newROI.y1 + newROI.ybin - 1;
                ctrlROIBinningY.Value = newROI.ybin;
                // In spectroscopy mode the stored ybin is the row height, so Height and Y binning
                // both show it.
                ctrlROIHeight.Value = newROI.ybin;
            }
        }

        /// <summary>
        /// Selecting the new item raises SelectionChanged, which writes its values back into the
        /// controls. The items are then renumbered so that the new label matches its position.
        /// </summary>
        private void btnROIPatternAdd_Click(object sender, RoutedEventArgs e)
        {
            ListBoxItem item = new ListBoxItem();
            item.Tag = RoiFromControls();

            lbROIPatterns.Items.Add(item);
            lbROIPatterns.SelectedItem = item;

            UpdateRoiList();
        }

        private void btnROIPatternRemove_Click(object sender, RoutedEventArgs e)
        {
            // Only the item at SelectedIndex is removed. The remaining labels keep their old
            // numbers until UpdateRoiList runs again on the next Add or Apply.
            if (lbROIPatterns.SelectedItems.Count > 0)
                lbROIPatterns.Items.RemoveAt(lbROIPatterns.SelectedIndex);
        }

        private void btnROIPatternRemoveAll_Click(object sender, RoutedEventArgs e)
        {
            lbROIPatterns.Items.Clear();
        }

        /// <summary>
        /// Copies the rectangle selected in the acquisition image into the ROI controls and then
        /// applies it. Each failed check throws, and its message ends up in the error box.
        /// </summary>
        private void btnROIFromSelection_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                AcquisitionWindow aw = (AcquisitionWindow)Application.Acquisition.OpenAcquisitionWindow(true, true);
                if ((aw == null) || (aw.AcquisitionControl == null))
                    throw new Exception("No Acquisition window found!");

                if (((DocumentControl)aw.AcquisitionControl).DisplayMode != DisplayMode.ImageXY)
                    throw new Exception("To use ROI selection you have to switch to Image-Mode");

                Selection selectedRectangle = ((DocumentControl)aw.AcquisitionControl).SelectedRectangle;
                if ((selectedRectangle == null) || (!selectedRectangle.IsValid))
                    throw new Exception("No valid selection! Please select a region in the image first.");

                Size chipSize = detector.Settings.Properties.ChipInfo.Size;

                // The selection coordinates are shifted by one and clamped to 1..chip size. For
                // example, Left=0 and Right=99 give StartX=1 and EndX=100.
                ctrlROIStartX.Value = (int)Functions.limit(selectedRectangle.RectangleAxisCoordinates.Left + 1.0, 1.0, (double)chipSize.Width);
                ctrlROIStartY.Value = (int)Functions.limit(selectedRectangle.RectangleAxisCoordinates.Top + 1.0, 1.0, (double)chipSize.Height);
                ctrlROIEndX.Value = (int)Functions.limit(selectedRectangle.RectangleAxisCoordinates.Right + 1.0, 1.0, (double)chipSize.Width);
                ctrlROIEndY.Value = (int)Functions.limit(selectedRectangle.RectangleAxisCoordinates.Bottom + 1.0, 1.0, (double)chipSize.Height);
                // With StartY 5 and EndY 24 the height is 24-5+1=20. The Min caps the difference
                // at the chip height.
                ctrlROIHeight.Value = (int)System.Math.Min(ctrlROIEndY.Value - ctrlROIStartY.Value, chipSize.Height) + 1;
                ctrlROIBinningX.Value = 1;
                ctrlROIBinningY.Value = 1;

                // Either overwrites the selected pattern or adds a new one, then saves.
                btnROIApply_Click(null, null);
            }
            catch(Exception exc)
            {
                MessageBox.Show(exc.Message, "Error-ROI selection", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void btnROIShowSelection_Click(object sender, RoutedEventArgs e)
        {}

        private void btnROIApply_Click(object sender, RoutedEventArgs e)
        {
            // With nothing selected a new pattern is added, and that path already renumbers the
            // list. Otherwise the selected pattern is replaced in place.
            ListBoxItem item = (ListBoxItem)lbROIPatterns.SelectedItem;
            if (item == null)
                btnROIPatternAdd_Click(null, null);
            else
            {
                item.Tag = RoiFromControls();
                UpdateRoiList();
            }
            // The whole pattern list is persisted, not only the edited entry.
            SaveSettings();

            if (detector != null) detector.SetParameterValue(eParameters.SetFullResImage, true, true);
        }

        /// <summary>
        /// Only fills the controls with the full chip range at binning 1. Nothing is stored until
        /// Apply is pressed.
        /// </summary>
        private void btnROIFullChip_Click(object sender, RoutedEventArgs e)
        {
            if (detector.Settings.Properties.ChipInfo != null)
            {
                ctrlROIStartX.Value = 1;
                ctrlROIEndX.Value = (int)detector.Settings.Properties.ChipInfo.Size.Width;
                ctrlROIBinningX.Value = 1;
                ctrlROIStartY.Value = 1;
                ctrlROIEndY.Value = (int)detector.Settings.Properties.ChipInfo.Size.Height;
                ctrlROIBinningY.Value = 1;
                ctrlROIHeight.Value = (int)detector.Settings.Properties.ChipInfo.Size.Height;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Builds a RegionDefinition from the current control values, casting each one to ushort.
        /// </summary>
        private RegionDefinition RoiFromControls()
        {
            RegionDefinition item = new RegionDefinition();

            item.x1 = (ushort)ctrlROIStartX.Value;
            item.x2 = (ushort)ctrlROIEndX.Value;
            item.xbin = (ushort)ctrlROIBinningX.Value;

            if (rbROIModeImaging.IsChecked.GetValueOrDefault())
            {
                item.y1 = (ushort)ctrlROIStartY.Value;
                item.y2 = (ushort)ctrlROIEndY.Value;
                item.ybin = (ushort)ctrlROIBinningY.Value;
            }
            else
            {
                item.y1 = (ushort)ctrlROIStartY.Value;
                // In spectroscopy mode y2 is derived from the start row and the height, as an
                // inclusive end row.
                item.y2 = (ushort)(ctrlROIStartY.Value + ctrlROIHeight.Value - 1);

                // check that y2 is not bigger than chip height
                ushort chipHeight = (ushort)detector.Settings.Properties.ChipInfo.Size.Height;
                // With StartY 100, Height 50 and a chip height of 120, y2 would be 149. Height is
                // then cut to 21, y2 becomes 120 and a warning is shown.
                if (item.y2 > chipHeight)
                {
                    ctrlROIHeight.Value = chipHeight - item.y1 + 1;
                    item.y2 = chipHeight;
                    MessageBox.Show("Height value is to high. It was corrected to maximum value!", "Error ROI", MessageBoxButton.OK, MessageBoxImage.Warning);
                }

                // Takes the height after any correction, so ybin stays consistent with y2.
                item.ybin = (ushort)ctrlROIHeight.Value;
            }
            return item;
        }

        /// <summary>
        /// Labels the items 1-based in list order, which is also the order SaveSettings writes to
        /// the ROIs array.
        /// </summary>
        private void UpdateRoiList()
        {
            int patternIndex = 1;
            foreach (ListBoxItem item in lbROIPatterns.Items)
            {
                item.Content = "Pattern #" + patternIndex.ToString();
                patternIndex++;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Copies the detector's stored ROI settings into the controls.
        /// </summary>
        public void Init()
        {
            if (detector == null) return;

            if (detector.Settings.ROI.UseFullChip)
                rbROIUseFullChip.IsChecked = true;
            else
                rbROIUseROI.IsChecked = true;

            if (detector.Settings.ROI.AcquisitionMode == eAcquisitionMode.Imaging)
                rbROIModeImaging.IsChecked = true;
            else
                rbROIModeSpectroscopy.IsChecked = true;

            roiSoftwareBinning.IsChecked = detector.Settings.ROI.UseSoftwareBinning;

            lbROIPatterns.Items.Clear();
            if (detector.Settings.ROI.ROIs != null)
            {
                foreach (RegionDefinition roi in detector.Settings.ROI.ROIs)
                    lbROIPatterns.Items.Add(new ListBoxItem() { Tag = roi });
                UpdateRoiList();
                // Selecting the first pattern raises SelectionChanged, which fills the numeric
                // controls from it.
                if (lbROIPatterns.Items.Count > 0)
                    lbROIPatterns.SelectedIndex = 0;
            }

            // Checked is raised only when a radio button's state changes. The visibility logic is
            // therefore run explicitly, so it also holds when the stored state matches the current
            // one.
            rbROI_Checked(null, null);
            rbROI_Mode_Checked(null, null);
        }

        public void SaveSettings()
        {
            if (detector == null) return;

            // Reads IsChecked.Value directly, so these buttons are expected to have a definite
            // checked state.
            detector.Settings.ROI.UseFullChip = rbROIUseFullChip.IsChecked.Value;
            if (rbROIModeImaging.IsChecked.GetValueOrDefault())
                detector.Settings.ROI.AcquisitionMode = eAcquisitionMode.Imaging;
            else
                detector.Settings.ROI.AcquisitionMode = eAcquisitionMode.Spectroscopy;
            detector.Settings.ROI.UseSoftwareBinning = roiSoftwareBinning.IsChecked.Value;
            List<RegionDefinition> roiList = new List<RegionDefinition>();
            foreach (ListBoxItem item in lbROIPatterns.Items)
                roiList.Add((RegionDefinition)item.Tag);
            // Replaces the stored array with the patterns in their current display order.
            detector.Settings.ROI.ROIs = roiList.ToArray();

            detector.SaveSettings();
        }

        #endregion

        /// <summary>
        /// Settings are reloaded every time the control is loaded, which discards unsaved edits in
        /// the controls.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Init();
        }
    }
}
