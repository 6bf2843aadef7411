/*
 * Lets the user choose detector regions of interest on a live image and stores them in the
 * detector's settings. On load it subscribes its handlers, acquires one frame into the document
 * control and sets the mode combo from the saved acquisition mode. The mode combo shows one of the
 * spectroscopy, imaging or manual groups and sets the mouse selection shape on the image view.
 * Changing the spectroscopy threshold runs FindRanges, which selects the band of rows holding
 * signal. ROI patterns are ListBoxItems that carry a RegionDefinition in Tag; Apply writes the
 * editors into a pattern, then SaveSettings copies every pattern to the detector and saves.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;
using DetectorAndorCMOS;
using PeldaRa.Controls.Document;
using PeldaRa.Controls.Document.Views;
using PeldaRa.Document;
using PeldaRa.Hardware.Detector;
using PeldaRa.Library;
using PeldaRa.Resources;
using Frame = PeldaRa.Document.Frame;
using Selection = PeldaRa.Library.PlugInSystem.Selection;

namespace DetectorAndor.Controls
{
    /// <summary>
    /// Interaction logic for WindowRoiSelection.xaml
    /// </summary>
    public partial class WindowRoiSelection : Window
    {
        /// <summary>
        /// Must be assigned before the window loads: when it is null, Loaded skips acquisition and
        /// mode setup, and SaveSettings returns without writing anything.
        /// </summary>
        public Detector detector = null;

        public WindowRoiSelection()
        {
            InitializeComponent();
            Loaded += Window_Loaded;
        }

        /// <summary>
        /// Opens the detector and acquires one frame, then wraps it in a new Document that replaces
        /// the shown one. It returns false and keeps the previous document if opening fails or no
        /// frame arrives.
        /// </summary>
        private bool GetImage()
        {
            if (detector.Open())
            {
                Frame frame = detector.AcquireImageAsFrame();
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
        /// Selects the horizontal band between the first and last rows whose peak reaches a
        /// fraction of the frame maximum. One loop scans from both ends at once, and each side
        /// stops testing once it has found its row.
        /// </summary>
        private void FindRanges()
        {
            if (docControl.Document == null || docControl.Document.Frames.Count == 0) return;
            // Get current image
            Frame frame = docControl.Document.Frames[0];

            // Get statistics for image
            double avg = frame.Average;
            MinMax minmax = frame.MinMax;

            // Find first and last row that contains values above threshold
            List<MinMax> squeezed = new List<MinMax>();
            // A fraction of the frame maximum: with MaxValue 1000 and threshold 0.1, a row
            // qualifies when its own maximum is at least 100.
            double threshold = ctrlSpectroscopyThreshold.Value;
            int? rowBegin = null;
            int? rowEnd = null;
            double[] row;
            double max;
            int middle = frame.yDim / 2;
            for (int i = 0; i < frame.yDim; i++)
            {
                if (rowBegin == null)
                {
                    // search from start
                    row = frame.GetLine(i);
                    max = row.Max();
                    if (max >= minmax.MaxValue * threshold)
                    {
                        rowBegin = i;
                    }
                }
                if (rowEnd == null)
                {
                    // search from end
                    row = frame.GetLine(frame.yDim - i - 1);
                    max = row.Max();
                    if (max >= minmax.MaxValue * threshold)
                    {
                        rowEnd = frame.yDim - i - 1;
                    }
                }
            }
            // Both ends test the same rows, so they are both null only when no row reaches the
            // threshold, and then the selection is left unchanged.
            if (rowBegin == null || rowEnd == null) return;
            rowEnd++;

            // define selection
            ViewImage view = docControl.CurrentView as ViewImage;
            if (view == null) return;
            Selection selection = new Selection();
            // The rectangle spans the full width, columns 0 to xDim-1. For example, qualifying
            // rows 40 to 59 give corners (0,40) and (xDim-1,59).
            Point topLeft = new Point(0, rowBegin.Value);
            Point topRight = new Point(frame.xDim - 1, rowEnd.Value - 1);
            view.SetSelectionRectangleAxisBased(new Rect(topLeft, topRight));
        }


        private List<RegionDefinition> CalcGridRois()
        {
            List<RegionDefinition> rDefs = new List<RegionDefinition>();
            return rDefs;
        }

        private void ShowGrid(RegionDefinition[] rois, bool updateControl = true)
        {
        }

        /// <summary>
        /// Builds a region from the editors, casting each value to ushort. In spectroscopy mode the
        /// band is binned into one row: start 100 and height 20 give y1 100, y2 119 and ybin 20.
        /// </summary>
        private RegionDefinition RoiFromControls()
        {
            RegionDefinition roi = new RegionDefinition();
            roi.x1 = (ushort)ctrlROIStartX.Value;
            roi.x2 = (ushort)ctrlROIEndX.Value;
            roi.xbin = (ushort)ctrlROIBinningX.Value;
            if (rbROIModeImaging.IsChecked.GetValueOrDefault())
            {
                roi.y1 = (ushort)ctrlROIStartY.Value;
                roi.y2 = (ushort)ctrlROIEndY.Value;
                roi.ybin = (ushort)ctrlROIBinningY.Value;
            }
            else
            {
                roi.y1 = (ushort)ctrlROIStartY.Value;
                roi.y2 = (ushort)(ctrlROIStartY.Value + ctrlROIHeight.Value - 1);
                roi.ybin = (ushort)ctrlROIHeight.Value;
            }
            return roi;
        }

        /// <summary>
        /// Relabels every pattern in list order from 1, so the names stay consecutive after an item
        /// is added.
        /// </summary>
        private void UpdateRoiList()
        {
            int i = 1;
            foreach (ListBoxItem item in lbROIPatterns.Items)
            {
                item.Content = "Pattern #" + i.ToString();
                i++;
            }
        }

        /// <summary>
        /// Writes the full-chip flag, the acquisition mode, software binning and all patterns, in
        /// list order, into the detector settings. It then saves them and re-initialises the
        /// detector's settings control with the new values.
        /// </summary>
        private void SaveSettings()
        {
            if (detector == null) return;
            detector.Settings.ROI.UseFullChip = rbROIUseFullChip.IsChecked.Value;
            if (rbROIModeImaging.IsChecked.GetValueOrDefault()) detector.Settings.ROI.AcquisitionMode = eAcquisitionMode.Imaging;
            else detector.Settings.ROI.AcquisitionMode = eAcquisitionMode.Spectroscopy;
            detector.Settings.ROI.UseSoftwareBinning = roiSoftwareBinning.IsChecked.Value;
            List<RegionDefinition> rois = new List<RegionDefinition>();
            foreach (ListBoxItem item in lbROIPatterns.Items) rois.Add((RegionDefinition)item.Tag);
            detector.Settings.ROI.ROIs = rois.ToArray();
            detector.SaveSettings();
            detector.SettingsControl.Init(detector);
        }

        /// <summary>
        /// Removing each handler before adding it keeps a single subscription even if Loaded fires
        /// more than once.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            docControl.DocumentViewChanged -= DocControl_DocumentViewChanged;
            docControl.DisplayModeChanged -= DocControl_DisplayModeChanged;
            ctrlModeSelection.SelectionChanged -= ctrlModeSelection_SelectionChanged;
            docControl.DocumentViewChanged += DocControl_DocumentViewChanged;
            docControl.DisplayModeChanged += DocControl_DisplayModeChanged;
            ctrlModeSelection.SelectionChanged += ctrlModeSelection_SelectionChanged;

            if (detector != null)
            {
                GetImage();

                // init ctrls
                groupSpectroscopy.Visibility = Visibility.Hidden;
                groupImaging.Visibility = Visibility.Hidden;
                groupManual.Visibility = Visibility.Hidden;
                eAcquisitionMode mode = detector.Settings.ROI.AcquisitionMode;
                // Setting SelectedIndex raises SelectionChanged, which shows the matching group;
                // any other mode leaves the combo and all groups as they are.
                switch (mode)
                {
                    case eAcquisitionMode.Spectroscopy:
                        ctrlModeSelection.SelectedIndex = 0;
                        break;
                    case eAcquisitionMode.Imaging:
                        ctrlModeSelection.SelectedIndex = 1;
                        break;
                }
            }
        }

        /// <summary>
        /// A new view does not carry the mode's selection shape, so this reapplies the combo's
        /// current mode to it. It returns early while any named element is missing or the view is
        /// not an image view.
        /// </summary>
        private void DocControl_DocumentViewChanged(DocumentControl sender, PeldaRa.Controls.Document.Views.ViewBase view)
        {
            if (docControl == null) return;
            ComboBox mode = ctrlModeSelection;
            ViewImage img = docControl.CurrentView as ViewImage;
            if (mode == null || groupSpectroscopy == null || groupImaging == null || groupManual == null || img == null) return;
            groupSpectroscopy.Visibility = Visibility.Hidden;
            groupImaging.Visibility = Visibility.Hidden;
            groupManual.Visibility = Visibility.Hidden;
            switch (mode.SelectedIndex)
            {
                case 0:
                    groupSpectroscopy.Visibility = Visibility.Visible;
                    img.SelectionMode = PeldaRa.Controls.Selection.eMouseSelection.Horizontal;
                    rbROIModeSpectroscopy.IsChecked = true;
                    break;
                case 1:
                    groupImaging.Visibility = Visibility.Visible;
                    img.SelectionMode = PeldaRa.Controls.Selection.eMouseSelection.Rectangle;
                    rbROIModeImaging.IsChecked = true;
                    break;
                case 2:
                    groupManual.Visibility = Visibility.Visible;
                    break;
            }
        }

        /// <summary>
        /// When an image view appears, this inserts a toolbar with a single-frame start button in
        /// front. It then calls the mode handler directly, which ignores its arguments, so the null
        /// arguments are safe.
        /// </summary>
        private void DocControl_DisplayModeChanged(object sender, RoutedEventArgs e)
        {
            if (e.Source is ViewImage)
            {
                ViewImage viewImage = docControl.CurrentView as ViewImage;
                Button btnStart = new Button();
                btnStart.Content = Images.Acquisition.Start;
                btnStart.ToolTip = "Start the camera and get a single frame";
                btnStart.Focusable = false;
                btnStart.Click += btnAcquireStart_Click;
                ToolBar tb = new ToolBar();
                tb.Items.Add(btnStart);
                docControl.ToolBarTray.ToolBars.Insert(0, tb);
                ctrlModeSelection_SelectionChanged(null, null);
            }
        }

        private void btnAcquireStart_Click(object sender, RoutedEventArgs e)
        {
            GetImage();
        }

        /// <summary>
        /// Index 0 is spectroscopy, which uses a horizontal band selection, and index 1 is imaging,
        /// which uses a rectangle. Each also checks its mode radio button. Index 2 (manual) only
        /// shows its group and keeps the view's selection shape.
        /// </summary>
        private void ctrlModeSelection_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (docControl == null) return;
            ViewImage img = docControl.CurrentView as ViewImage;
            if (ctrlModeSelection == null || groupSpectroscopy == null || groupImaging == null || groupManual == null || img == null) return;
            groupSpectroscopy.Visibility = Visibility.Hidden;
            groupImaging.Visibility = Visibility.Hidden;
            groupManual.Visibility = Visibility.Hidden;
            switch (ctrlModeSelection.SelectedIndex)
            {
                case 0:
                    groupSpectroscopy.Visibility = Visibility.Visible;
                    img.SelectionMode = PeldaRa.Controls.Selection.eMouseSelection.Horizontal;
                    rbROIModeSpectroscopy.IsChecked = true;
                    break;
                case 1:
                    groupImaging.Visibility = Visibility.Visible;
                    img.SelectionMode = PeldaRa.Controls.Selection.eMouseSelection.Rectangle;
                    rbROIModeImaging.IsChecked = true;
                    break;
                case 2:
                    groupManual.Visibility = Visibility.Visible;
                    break;
            }
        }

        /// <summary>
        /// Recomputes the row band each time the threshold changes, once a document control exists.
        /// </summary>
        private void ctrlSpectroscopyThreshold_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (docControl == null) return;
            FindRanges();
        }

        private void OnAcceptChanges(object sender, RoutedEventArgs e)
        {
        }

        private void btnUseFullChip_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Imaging shows end Y and Y binning, while spectroscopy shows height instead, matching the
        /// way RoiFromControls reads the editors. Any exception is swallowed, so the visibilities
        /// stay as they were.
        /// </summary>
        private void rbROI_Mode_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (rbROIModeImaging.IsChecked.GetValueOrDefault())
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
            catch { }
        }

        /// <summary>
        /// When the full chip is used, the ROI group is collapsed.
        /// </summary>
        private void rbROI_Checked(object sender, RoutedEventArgs e)
        {
            if (groupROI == null) return;
            if (rbROIUseFullChip.IsChecked.GetValueOrDefault()) groupROI.Visibility = Visibility.Collapsed;
            else groupROI.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Does the reverse of RoiFromControls. In spectroscopy mode, y1 100 and ybin 20 show end Y
        /// 119 and height 20. In imaging mode, height is y2 - y1 + 1.
        /// </summary>
        private void lbROIPatterns_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBoxItem lbItem = (ListBoxItem)lbROIPatterns.SelectedItem;
            if (lbItem == null) return;
            RegionDefinition roi = (RegionDefinition)lbItem.Tag;
            ctrlROIStartX.Value = roi.x1;
            ctrlROIEndX.Value = roi.x2;
            ctrlROIBinningX.Value = roi.xbin;
            if (rbROIModeImaging.IsChecked.GetValueOrDefault())
            {
                ctrlROIStartY.Value = roi.y1;
                ctrlROIEndY.Value = roi.y2;
                ctrlROIBinningY.Value = roi.ybin;
                ctrlROIHeight.Value = roi.y2 - roi.y1 + 1;
            }
            else
            {
                ctrlROIStartY.Value = roi.y1;
                ctrlROIEndY.Value = roi.y1 + roi.ybin - 1;
                ctrlROIBinningY.Value = roi.ybin;
                ctrlROIHeight.Value = roi.ybin;
            }
        }

        /// <summary>
        /// Selecting the new item raises SelectionChanged, which reloads the editors from the same
        /// region it was just built from.
        /// </summary>
        private void btnROIPatternAdd_Click(object sender, RoutedEventArgs e)
        {
            ListBoxItem lbItem = new ListBoxItem();
            lbItem.Tag = RoiFromControls();
            lbROIPatterns.Items.Add(lbItem);
            lbROIPatterns.SelectedItem = lbItem;
            UpdateRoiList();
        }

        private void btnROIPatternRemove_Click(object sender, RoutedEventArgs e)
        {
            // Removes the item at SelectedIndex, the first selected one, and leaves the other
            // labels unchanged.
            if (lbROIPatterns.SelectedItems.Count > 0) lbROIPatterns.Items.RemoveAt(lbROIPatterns.SelectedIndex);
        }

        private void btnROIPatternRemoveAll_Click(object sender, RoutedEventArgs e)
        {
            lbROIPatterns.Items.Clear();
        }

        private void btnROIFromSelection_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btnROIShowSelection_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btnROIFullChip_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// With nothing selected this adds a new pattern; otherwise it overwrites the selected
        /// pattern's region. In both cases it then saves all patterns to the detector.
        /// </summary>
        private void btnROIApply_Click(object sender, RoutedEventArgs e)
        {
            ListBoxItem lbItem = (ListBoxItem)lbROIPatterns.SelectedItem;
            if (lbItem == null)
            {
                btnROIPatternAdd_Click(null, null);
            }
            else
            {
                lbItem.Tag = RoiFromControls();
                UpdateRoiList();
            }
            SaveSettings();
        }

        /// <summary>
        /// Recomputes the grid regions from CalcGridRois and passes them to ShowGrid whenever the
        /// spacing changes.
        /// </summary>
        private void ctrlImagingSpace_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (docControl == null) return;
            List<RegionDefinition> rois = CalcGridRois();
            ShowGrid(rois.ToArray());
        }

        /// <summary>
        /// Does the same grid recomputation when the grid value changes.
        /// </summary>
        private void ctrlImagingGrid_OnValueChanged(object sender, RoutedEventArgs e)
        {
            if (docControl == null) return;
            List<RegionDefinition> rois = CalcGridRois();
            ShowGrid(rois.ToArray());
        }

        /// <summary>
        /// Does the same grid recomputation on an explicit generate click.
        /// </summary>
        private void ctrlImagingGridGenerate_Click(object sender, RoutedEventArgs e)
        {
            if (docControl == null) return;
            List<RegionDefinition> rois = CalcGridRois();
            ShowGrid(rois.ToArray());
        }

        private void WindowRoiSelection_OnEndRender(RenderEventArgs e)
        {
        }

        private void ctrlImagingGrid_OnValueChanged(object sender, PeldaRa.Controls.General.Editors.IntegerValueChangedEventArgs e)
        {
        }
    }
}
