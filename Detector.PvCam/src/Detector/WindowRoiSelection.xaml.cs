/*
 * Lets the user grab a frame from a detector, inspect it, and build a list of region definitions
 * that are written back into the detector's ROI settings. Window_Loaded adds an acquire button,
 * sets the mode selector from the detector's current acquisition mode and fetches a first image
 * through GetImage. Each entry in lbROIPatterns keeps its region in the item's Tag. Selecting an
 * entry copies that region into the edit controls, and RoiFromControls turns the controls back
 * into a region. Apply stores the edited region, then SaveSettings copies every tagged region, the
 * full-chip flag, the mode and the software-binning flag into the detector settings and saves
 * them.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using PeldaRa.Controls.Document;
using PeldaRa.Document;
using PeldaRa.Hardware.Detector;
using PeldaRa.Resources;
using PeldaRa.Controls.General.Editors;
using PeldaRa.Library;
using System.Collections.Generic;

namespace Detector
{
	/// <summary>
	/// Defines a Roi region from a selection
	/// </summary>
	/// <remarks>Window does not really return a ROI but a set of ROIs</remarks>
    public partial class WindowRoiSelection : Window
    {
        /// <summary>
        /// Cleared by each of the three grid handlers before the grid regions are recomputed and
        /// shown.
        /// </summary>
        private bool renderSelections = true;

        /// <summary>
        /// Must be assigned before the window loads. The toolbar button, the mode setup and the
        /// first acquisition happen only when it is non-null, and GetImage is reached only from
        /// those paths.
        /// </summary>
        public DetectorBase detector = null;

        /// <summary>
        /// Constructor
        /// </summary>
        public WindowRoiSelection()
        {
            InitializeComponent();
            // Setup waits for Loaded, so a detector assigned after construction is seen and the
            // named controls already exist.
            Loaded += Window_Loaded;
        }

        /// <summary>
        /// Gets an image from the detector
        /// </summary>
        /// <returns></returns>
        private bool GetImage()
        {
            // Returns false and leaves the current document in place when opening fails or no
            // frame arrives. On success the displayed document is replaced by a new one wrapping
            // the frame.
            if (detector.Open() == true)
            {
                PeldaRa.Document.Frame frame = detector.AcquireImageAsFrame();
                if (frame != null)
                {
                    Document document = new Document(frame);
                    docControl.Document = document;

                    docControl.Update(false);

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Analyses frame to find ranges of interest
        /// </summary>
        void FindRanges()
        {
            // Only the first frame of the document is analysed.
            if (docControl.Document == null || docControl.Document.Frames.Count == 0)
                return;

            PeldaRa.Document.Frame frame = docControl.Document.Frames[0];

            double average = frame.Average;
            MinMax minMax = frame.MinMax;

            List<MinMax> ranges = new List<MinMax>();

            // The threshold is a fraction of the frame maximum. For example, a maximum of 4000
            // with a threshold of 0.25 makes any row whose peak reaches 1000 count as lit.
            double threshold = ctrlSpectroscopyThreshold.Value;

            int? startY = null;
            int? endY = null;

            int edgeY = frame.yDim / 2;

            // Rows are scanned from both ends at once: row yPos from the top sets startY, and row
            // yDim - yPos - 1 from the bottom sets endY. Each is set only once. With yDim 100 and
            // rows 20 to 60 lit, startY is 20 and endY is 60.
            for (int yPos = 0; yPos < frame.yDim; yPos++)
            {
                if (startY == null)
                {
                    double[] arrSumY = frame.GetLine(yPos);
                    double maxY = arrSumY.Max();
                    if (maxY >= minMax.MaxValue * threshold)
                    {
                        startY = yPos;
                    }
                }

                if (endY == null)
                {
                    double[] arrSumY = frame.GetLine(frame.yDim - yPos - 1);
                    double maxY = arrSumY.Max();
                    if (maxY >= minMax.MaxValue * threshold)
                    {
                        endY = frame.yDim - yPos - 1;
                    }
                }
            }

            // Both stay null when no row reaches the cutoff, and the method returns.
            if (startY == null || endY == null)
                return;

            // Makes the end exclusive, so 60 becomes 61.
            endY = endY + 1;
        }

        /// <summary>
        /// Calculates the grid ROIs
        /// </summary>
        /// <returns></returns>
        List<PeldaRa.Hardware.Detector.RegionDefinition> CalcGridRois()
        {
            List<PeldaRa.Hardware.Detector.RegionDefinition> rois = new List<PeldaRa.Hardware.Detector.RegionDefinition>();

            return rois;
        }

        /// <summary>
        /// Show the ROI grid overlay
        /// </summary>
        /// <param name="rois"></param>
        /// <param name="updateControl"></param>
        void ShowGrid(PeldaRa.Hardware.Detector.RegionDefinition[] rois, bool updateControl = true)
        {

        }

        /// <summary>
        /// Generates a ROI from the UI
        /// </summary>
        /// <returns></returns>
        PeldaRa.Hardware.Detector.RegionDefinition RoiFromControls()
        {
            PeldaRa.Hardware.Detector.RegionDefinition roi = new PeldaRa.Hardware.Detector.RegionDefinition();

            // Control values are cast to ushort, so they are expected to lie within 0 to 65535.
            roi.x1 = (ushort)ctrlROIStartX.Value;
            roi.x2 = (ushort)ctrlROIEndX.Value;
            roi.xbin = (ushort)ctrlROIBinningX.Value;

            if (rbROIModeImaging.IsChecked == true)
            {
                roi.y1 = (ushort)ctrlROIStartY.Value;
                roi.y2 = (ushort)ctrlROIEndY.Value;
                roi.ybin = (ushort)ctrlROIBinningY.Value;
            }
            else
            {
                // Spectroscopy bins a band of ctrlROIHeight rows into one row. StartY 10 with
                // height 5 gives y1 10, y2 14 and ybin 5.
                roi.y1 = (ushort)ctrlROIStartY.Value;
                roi.y2 = (ushort)(ctrlROIStartY.Value + ctrlROIHeight.Value - 1);
                roi.ybin = (ushort)ctrlROIHeight.Value;
            }

            return roi;
        }

        /// <summary>
        /// Labels follow list position starting at 1, so three items read Pattern #1 to Pattern #3.
        /// </summary>
        void UpdateRoiList()
        {
            int idx = 1;
            foreach (ListBoxItem item in lbROIPatterns.Items)
            {
                item.Content = "Pattern #" + idx;
                idx++;
            }
        }

        /// <summary>
        /// Save the controls as ROI settings
        /// </summary>
        void SaveSettings()
        {
            if (detector == null)
            	return;

            Detector det = detector as Detector;

            det.Settings.ROI.UseFullChip = (bool)rbROIUseFullChip.IsChecked;

            if (rbROIModeImaging.IsChecked==true)
                det.Settings.ROI.AcquisitionMode = eAcquisitionMode.Imaging;
            else
                det.Settings.ROI.AcquisitionMode = eAcquisitionMode.Spectroscopy;

            det.Settings.ROI.UseSoftwareBinning = (bool)roiSoftwareBinning.IsChecked;

            // The list box order becomes the order of the ROIs array. Every item's Tag must hold a
            // RegionDefinition, as set by the add and apply handlers.
            List<RegionDefinition> rois = new List<RegionDefinition>();
            foreach (ListBoxItem item in lbROIPatterns.Items)
                rois.Add((RegionDefinition)item.Tag);

            det.Settings.ROI.ROIs = rois.ToArray();

            // The settings control is reinitialized only after the new ROI settings are stored and
            // saved.
            det.SaveSettings();
            det.SettingsControl.Init(detector);
        }

        #region Event handlers

        /// <summary>
        /// This is called when the ROI selection window is contained within
        /// docking or tabbed MDI region.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The toolbar button below is created only when a detector is set. It is inserted at
            // index 0, so it becomes the first toolbar.
            docControl.DisplayMode = DisplayMode.ImageXY;

            if (detector != null)
            {
                Button ctrlAcquireStart = new Button();
                ctrlAcquireStart.Content = Images.Acquisition.Start;
                ctrlAcquireStart.ToolTip = "Start the camera and get a single frame";
                ctrlAcquireStart.Focusable = false;
                ctrlAcquireStart.Click += btnAcquireStart_Click;

                ToolBar tb = new ToolBar();
                tb.Items.Add(ctrlAcquireStart);

                docControl.ToolBarTray.ToolBars.Insert(0, tb);

                // The three option groups start hidden.
                groupSpectroscopy.Visibility = Visibility.Collapsed;
                groupImaging.Visibility = Visibility.Collapsed;
                groupManual.Visibility = Visibility.Collapsed;

                // Spectroscopy selects index 0 and imaging index 1. Any other mode leaves the
                // selector untouched. The handler is also called directly with null event
                // arguments, so it must not depend on them.
                eAcquisitionMode am = (eAcquisitionMode)detector.GetParameterValue(eParameters.DataAcquisitionMode, null);
                switch (am)
                {
                    case eAcquisitionMode.Spectroscopy:
                        ctrlModeSelection.SelectedIndex = 0;
                        ctrlModeSelection_SelectionChanged(ctrlModeSelection, null);
                        break;
                    case eAcquisitionMode.Imaging:
                        ctrlModeSelection.SelectedIndex = 1;
                        ctrlModeSelection_SelectionChanged(ctrlModeSelection, null);
                        break;
                }

                GetImage();
            }
        }

        private void btnAcquireStart_Click(object sender, RoutedEventArgs e)
        {
            GetImage();
        }

        private void ctrlModeSelection_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Guards against calls raised while InitializeComponent is still running, before
            // docControl is assigned.
            if (docControl == null)
            	return;

            ComboBox cb = sender as ComboBox;
        }

        private void ctrlSpectroscopyThreshold_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (docControl == null)
            	return;

            // Recomputes the lit row range whenever the threshold changes.
            FindRanges();
        }

        private void OnAcceptChanges(object sender, RoutedEventArgs e)
        {
        }

        private void btnUseFullChip_Click(object sender, RoutedEventArgs e)
        {
        }

        private void rbROI_Mode_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Imaging edits an explicit end row and y binning. Spectroscopy edits a height
                // instead, matching the two branches of RoiFromControls. Any exception, such as
                // one from controls that are still null during initialization, is ignored.
                if (rbROIModeImaging.IsChecked == true)
                {
                    stackROIHeight.Visibility = Visibility.Collapsed;
                    stackROIEndY.Visibility = Visibility.Visible;
                    stackROIBinningY.Visibility = Visibility.Visible;
                }
                else
                {
                    stackROIHeight.Visibility = Visibility.Visible;
                    stackROIEndY.Visibility = Visibility.Collapsed;
                    stackROIBinningY.Visibility = Visibility.Collapsed;
                }
            }
            catch
            {
            }
        }

        private void rbROI_Checked(object sender, RoutedEventArgs e)
        {
            // Null while the window is still being initialized.
            if (groupROI == null)
            	return;

            // Full chip hides the region editor. Otherwise the editor is shown.
            if (rbROIUseFullChip.IsChecked == true)
                groupROI.Visibility = Visibility.Collapsed;
            else
                groupROI.Visibility = Visibility.Visible;
        }

        private void lbROIPatterns_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBoxItem item = (ListBoxItem)lbROIPatterns.SelectedItem;
            if (item == null)
				return;

            // Each Tag holds the region set by the add or apply handlers.
            RegionDefinition rect = (RegionDefinition)item.Tag;

            ctrlROIStartX.Value = rect.x1;
            ctrlROIEndX.Value = rect.x2;
            ctrlROIBinningX.Value = rect.xbin;

            if (rbROIModeImaging.IsChecked == true)
            {
                ctrlROIStartY.Value = rect.y1;
                ctrlROIEndY.Value = rect.y2;
                ctrlROIBinningY.Value = rect.ybin;

                // Height is inclusive: y1 10 and y2 14 give 5.
                ctrlROIHeight.Value = rect.y2 - rect.y1 + 1;
            }
            else
            {
                ctrlROIStartY.Value = rect.y1;
                // In spectroscopy the end row shown is y1 + ybin, for example 10 + 5 = 15. That
                // control is hidden in this mode.
                ctrlROIEndY.Value = rect.y1 + rect.ybin;
                ctrlROIBinningY.Value = rect.ybin;

                ctrlROIHeight.Value = rect.ybin;
            }
        }

        private void btnROIPatternAdd_Click(object sender, RoutedEventArgs e)
        {
            // The new item is selected right away, so the selection handler copies its region back
            // into the controls.
            ListBoxItem item = new ListBoxItem();
            item.Tag = RoiFromControls();
            lbROIPatterns.Items.Add(item);
            lbROIPatterns.SelectedItem = item;

            UpdateRoiList();
        }

        private void btnROIPatternRemove_Click(object sender, RoutedEventArgs e)
        {
            // Only the item at SelectedIndex is removed. Settings change only on the next Apply.
            if (lbROIPatterns.SelectedItems.Count > 0)
                lbROIPatterns.Items.RemoveAt(lbROIPatterns.SelectedIndex);
        }

        private void btnROIPatternRemoveAll_Click(object sender, RoutedEventArgs e)
        {
            // Clears the list only. Stored settings stay unchanged until Apply saves.
            lbROIPatterns.Items.Clear();
        }

        // get from selection
        private void btnROIFromSelection_Click(object sender, RoutedEventArgs e)
        {
        }

        // show
        private void btnROIShowSelection_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btnROIFullChip_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btnROIApply_Click(object sender, RoutedEventArgs e)
        {
            // With nothing selected, Apply adds the controls' region as a new pattern. Otherwise
            // it overwrites the selected item's region. The add handler ignores its arguments, so
            // nulls are passed.
            ListBoxItem item = (ListBoxItem)lbROIPatterns.SelectedItem;
            if (item == null)
            {
                btnROIPatternAdd_Click(null, null);
            }
            else
            {
                item.Tag = RoiFromControls();
                UpdateRoiList();
            }

            // Saves the whole list, not only the edited pattern.
            SaveSettings();
        }

        private void ctrlImagingSpace_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (docControl == null)
            	return;

            // The grid regions are recomputed and passed to ShowGrid with a control update
            // requested. The next two handlers do the same.
            renderSelections = false;

            List<RegionDefinition> rois = CalcGridRois();
            ShowGrid(rois.ToArray(), true);
        }

        private void ctrlImagingGrid_OnValueChanged(object sender, RoutedEventArgs e)
        {
            if (docControl == null)
            	return;

            renderSelections = false;

            List<RegionDefinition> rois = CalcGridRois();
            ShowGrid(rois.ToArray(), true);
        }

        /// <summary>
        /// Runs the same grid steps as the value handlers above, on a button click.
        /// </summary>
        private void ctrlImagingGridGenerate_Click(object sender, RoutedEventArgs e)
        {
            if (docControl == null)
            	return;

            renderSelections = false;

            List<RegionDefinition> rois = CalcGridRois();
            ShowGrid(rois.ToArray(), true);
        }

        private void WindowRoiSelection_OnEndRender(RenderEventArgs e)
        {
        }

        #endregion

        /// <summary>
        /// Overload for editors that raise integer value changes. It shares its name with the
        /// routed-event handler above and is told apart by its argument type.
        /// </summary>
        private void ctrlImagingGrid_OnValueChanged(object sender, IntegerValueChangedEventArgs e)
        {

        }
    }
}
